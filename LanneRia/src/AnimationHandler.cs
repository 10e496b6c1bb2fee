/*
 * Plays an Animation tick by tick. SetAnimation picks a start frame and its texture. Each Animate
 * call then either counts down the current frame's remaining ticks or, at zero, moves on through
 * SetFrame, which refreshes the source rectangle and texture and fires that frame's events. At the
 * end of the sequence, a looping animation wraps to frame 0. A non-looping one stops on its last
 * frame, then starts a queued nextAnim or, when cleanAtEnd is set, clears itself. A sub-loop can
 * keep playback between two indices for a limited number of ticks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace LanneRia
{
	public class AnimationHandler
	{
		public Animation currentAnim;

		public Animation nextAnim;

		private int frameIndex;

		/// <summary>
		/// Ticks left on the current frame. SetFrame sets it to Duration, and Animate advances once
		/// it reaches 0, so a frame lasts Duration + 1 calls.
		/// </summary>
		private int remainingDuration;

		public string currentAnimName;

		public bool loopingCurrently;

		public bool playing;

		/// <summary>
		/// Animate clears this at the start of every call. It is true only after the Animate or
		/// SkipToFrame call that moved to another frame index.
		/// </summary>
		public bool frameChanged;

		public bool subLoop;

		public int subloopStart;

		public int subloopEnd;

		private Rectangle animRectangle;

		private Frame currentFrame;

		private Texture2D texture;

		private string prevTxName;

		/// <summary>
		/// Ticks for which the sub-loop still wraps. Animate decrements it on each call, and
		/// wrapping stops at 0 even though subLoop stays true.
		/// </summary>
		private int subloopDur;

		public bool cleanAtEnd;

		/// <summary>
		/// SetAnimation(string) looks animations up here by name, and an unknown name does nothing.
		/// </summary>
		public Dictionary<string, Animation> AnimationCache;

		public int GetFrameIndex
		{
			get
			{
				return this.frameIndex;
			}
		}

		/// <summary>
		/// Clamps the value into 0..current frame Duration and needs a current frame. For example,
		/// 9 on a frame of Duration 4 becomes 4, and -2 becomes 0.
		/// </summary>
		public int SetRemainingDuration
		{
			set
			{
				if(value > this.currentFrame.Duration)
				{
					this.remainingDuration = this.currentFrame.Duration;
				}
				else if(value < 0)
				{
					this.remainingDuration = 0;
				}
				else
				{
					this.remainingDuration = value;
				}
			}
		}

		public AnimationHandler()
		{
			this.currentAnim = null;
			this.nextAnim = null;
			this.frameIndex = 0;
			this.remainingDuration = 0;
			this.currentFrame = null;
			this.prevTxName = "";
			this.animRectangle = new Rectangle(0, 0, 0, 0);
			this.texture = null;
			this.loopingCurrently = false;
			this.playing = false;
			this.AnimationCache = new Dictionary<string, Animation>();
			this.cleanAtEnd = false;
		}

		public Texture2D GetTexture()
		{
			return this.texture;
		}

		public Rectangle GetTextureRectangle()
		{
			return this.animRectangle;
		}

		public Vector2 GetOffset()
		{
			return new Vector2((float)this.currentFrame.Origin_X, (float)this.currentFrame.Origin_Y);
		}

		/// <summary>
		/// Counts ticks played in the current animation: the full Duration + 1 of each earlier
		/// frame plus the elapsed part of this one. With durations 3, 3 at index 1 and 1 tick left,
		/// this gives 4 + 2 = 6.
		/// </summary>
		public int GetAnimationFrameTime()
		{
			int total = 0;
			for(int i = 0; i < this.frameIndex; i++)
			{
				total += this.currentAnim.Frames[i].Duration + 1;
			}
			total += this.currentAnim.Frames[this.frameIndex].Duration - this.remainingDuration;
			return total;
		}

		/// <summary>
		/// Ignores out-of-range indices and a missing current animation. Unlike SetAnimation, it
		/// fires the frame's events.
		/// </summary>
		public void SetFrame(int x)
		{
			if(this.currentAnim != null)
			{
				if(x >= 0 && x < this.currentAnim.Frames.Count)
				{
					this.currentFrame = this.currentAnim.Frames[x];
					this.frameIndex = x;
					this.remainingDuration = this.currentFrame.Duration;
					this.PullData();
					this.ProcessTextureChange();
					if(this.currentFrame != null)
					{
						foreach(string[] ev in this.currentFrame.events)
						{
							this.FireEvent(ev[0], ev[1]);
						}
					}
				}
			}
		}

		public void TotalStop()
		{
			this.currentAnim = null;
			this.nextAnim = null;
			this.currentFrame = null;
			this.texture = null;
			this.loopingCurrently = false;
			this.playing = false;
		}

		/// <summary>
		/// Returns early when the same animation is already playing, unless forceNew is set. With
		/// playNow false the animation is only queued in nextAnim, which Animate starts once a
		/// non-looping current animation ends. currentAnimName and subloopDur change either way. An
		/// invalid startFrame falls back to 0, so the animation needs a frame keyed 0, and the
		/// start frame's events are not fired.
		/// </summary>
		public void SetAnimation(Animation anim, bool playNow = true, bool forceNew = false, int startFrame = 0, bool debug = false)
		{
			if(anim == null)
			{
				Console.WriteLine("NULL ANIMATION.");
				return;
			}
			if(!forceNew && this.playing && anim == this.currentAnim)
			{
				return;
			}
			Animation animation = anim;
			this.currentAnimName = anim.Name;
			this.subloopDur = 600000;
			if(animation != null)
			{
				if(playNow)
				{
					if(debug)
					{
						Console.WriteLine("START ANIM: " + anim.Name);
					}
					this.playing = true;
					this.currentAnim = animation;
					if(startFrame < 0 || startFrame >= this.currentAnim.Frames.Count)
					{
						startFrame = 0;
					}
					this.currentFrame = this.currentAnim.Frames[startFrame];
					this.remainingDuration = this.currentFrame.Duration;
					this.loopingCurrently = this.currentAnim.Loop;
					this.animRectangle.X = this.currentFrame.OffSet_X;
					this.animRectangle.Y = this.currentFrame.OffSet_Y;
					this.animRectangle.Width = this.currentFrame.Width;
					this.animRectangle.Height = this.currentFrame.Height;
					this.subLoop = false;
					this.subloopStart = 0;
					this.subloopEnd = 0;
					this.frameIndex = startFrame;
					this.ProcessTextureChange();
				}
				else
				{
					this.nextAnim = anim;
				}
			}
		}

		/// <summary>
		/// An empty texture name keeps the previous texture.
		/// </summary>
		public void ProcessTextureChange()
		{
			if(!string.IsNullOrEmpty(this.currentFrame.TxName))
			{
				this.texture = ContentBank.instance.GetTexture(this.currentFrame.TxName);
				this.prevTxName = this.currentFrame.TxName;
			}
		}

		public void SetAnimation(string animName, bool playNow = true, bool forceNew = false, int startFrame = 0)
		{
			Animation animation = null;
			if(this.AnimationCache.TryGetValue(animName, out animation))
			{
				this.SetAnimation(animation, playNow, forceNew, startFrame, false);
			}
		}

		/// <summary>
		/// Needs a current animation, because its frame count is read without a null check.
		/// </summary>
		public void SkipToFrame(int frameIndex)
		{
			if(frameIndex >= 0 && frameIndex < this.currentAnim.Frames.Count)
			{
				this.SetFrame(frameIndex);
				this.frameChanged = true;
			}
		}

		public int GetIndexNow()
		{
			return this.frameIndex;
		}

		/// <summary>
		/// Subtracts each frame's Duration + 1 from the tick count and returns the first index
		/// where the count reaches 0 or below. With durations 3, 3, time 4 gives 0 and time 5 gives
		/// 1. Times past the end give the last index.
		/// </summary>
		public int GetIndexAtTime(int frames)
		{
			int index = 0;
			foreach(Frame current in this.currentAnim.Frames.Values)
			{
				frames -= current.Duration + 1;
				if(frames <= 0)
				{
					return index;
				}
				index++;
			}
			return this.currentAnim.Frames.Count - 1;
		}

		/// <summary>
		/// Adds only Duration, without the extra tick per frame, so the result is shorter than
		/// Animation.GetDuration by the frame count.
		/// </summary>
		public int GetAnimationDuration()
		{
			int total = 0;
			foreach(Frame current in this.currentAnim.Frames.Values)
			{
				total += current.Duration;
			}
			return total;
		}

		public int GetDurationNow()
		{
			int total = 0;
			for(int i = 0; i < this.currentAnim.Frames.Values.Count; i++)
			{
				if(this.currentAnim.Frames.Values[i] != this.currentFrame)
				{
					total += this.currentAnim.Frames.Values[i].Duration;
				}
				else
				{
					total += this.currentAnim.Frames.Values[i].Duration - this.remainingDuration;
					break;
				}
			}
			return total;
		}

		/// <summary>
		/// sdur sets how many Animate ticks the wrap stays active. For example, SetSubLoop(2, 4,
		/// 120) cycles frames 2 to 4 for 120 ticks, after which playback continues past 4.
		/// </summary>
		public void SetSubLoop(int startIndex, int endIndex, int sdur = 600000)
		{
			this.subLoop = true;
			this.subloopStart = startIndex;
			this.subloopEnd = endIndex;
			this.subloopDur = sdur;
		}

		public void SuspendSubLoop()
		{
			this.subLoop = false;
		}

		public int GetRemainingFrameDuration()
		{
			return this.remainingDuration;
		}

		public void Animate()
		{
			bool finished = false;
			this.frameChanged = false;
			if(this.remainingDuration <= 0 && this.playing)
			{
				if(this.currentFrame != null)
				{
					this.frameIndex++;
					this.frameChanged = true;
					if(this.subLoop && this.subloopDur > 0)
					{
						// In sub-loop mode the end-of-animation check is skipped, so a subloopEnd
						// past the last frame leads to an index with no frame.
						if(this.frameIndex > this.subloopEnd)
						{
							this.frameIndex = this.subloopStart;
						}
					}
					else if(this.frameIndex >= this.currentAnim.Frames.Count)
					{
						if(!this.loopingCurrently)
						{
							finished = true;
							this.playing = false;
							// SetFrame below reapplies the last frame, so its events fire once
							// more and its remaining ticks reset.
							this.frameIndex = this.currentAnim.Frames.Count - 1;
						}
						else
						{
							this.frameIndex = 0;
						}
					}
					if(this.currentAnim.Frames.ContainsKey(this.frameIndex))
					{
						this.SetFrame(this.frameIndex);
					}
					else
					{
						// A default Frame stands in with no ticks left, so the next call advances
						// again.
						this.remainingDuration = 0;
						this.currentFrame = new Frame(0, "");
					}
				}
			}
			else
			{
				this.remainingDuration--;
			}
			if(this.subloopDur > 0)
			{
				this.subloopDur--;
			}
			// A queued animation takes priority over cleanAtEnd, and it is started only once.
			if(finished && this.nextAnim != null)
			{
				this.SetAnimation(this.nextAnim, true, true, 0, false);
				this.nextAnim = null;
				return;
			}
			if(finished && this.cleanAtEnd)
			{
				this.TotalStop();
				this.cleanAtEnd = false;
			}
		}

		public void PullData()
		{
			this.animRectangle.X = this.currentFrame.OffSet_X;
			this.animRectangle.Y = this.currentFrame.OffSet_Y;
			this.animRectangle.Width = this.currentFrame.Width;
			this.animRectangle.Height = this.currentFrame.Height;
		}

		public Frame GetFrame()
		{
			return this.currentFrame;
		}

		public string GetTextureNameWithoutExtension()
		{
			return this.currentFrame.TxNameWithoutExtension;
		}

		public string GetTextureNameOutline()
		{
			return this.currentFrame.TxNameWithoutExtension + "Outline";
		}

		/// <summary>
		/// arg is parsed as an integer (0 when not numeric) for shake. playsound receives arg as
		/// raw text along with random values from RNG. Unknown names do nothing, and the result is
		/// always false.
		/// </summary>
		public bool FireEvent(string name, string arg)
		{
			int value = 0;
			var culture = System.Globalization.CultureInfo.InvariantCulture;
			int.TryParse(arg, System.Globalization.NumberStyles.Any, culture, out value);
			switch(name)
			{
				case "shake":
					Camera.ShakeCamera((float)value, 0.1f);
					break;
				case "playsound":
					AudioManager.PlaySound(arg, RNG.GetF(0.4f, 0.6f), RNG.GetF(0.5f, 0.6f), 0f, false);
					break;
				case "noot":
					break;
			}
			return false;
		}
	}
}
