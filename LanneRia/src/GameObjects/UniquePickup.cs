/*
 * A one-time health or stamina orb. It bobs, pulses its glow and emits particles until the player
 * touches it. It then raises the player's maximum HP or stamina, refills it, can show a message,
 * and fades its glow out. Update moves it from untouched to pickedUp to finished, and both Update
 * and Draw stop once it is finished; Reset returns it to untouched.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Color = Microsoft.Xna.Framework.Color;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
	public class UniquePickup : WorldObject
	{
		Vector2 drawPos;
		Texture2D texture;
		/// <summary>
		/// The source rectangles are shared by all instances and set by the first constructor call:
		/// the item at x 0 and its glow at x 20, each 20 by 25.
		/// </summary>
		static bool rectsInitialized = false;
		static Rectangle txtRect;
		static Rectangle outRect;
		Colliders.Rect emitter;

		Color glowColor;
		byte glowAlpha;
		bool glowGrowing;
		public bool pickedUp;
		bool finished;

		public byte ID;
		public bool initialized;
		public float reward;
		public bool givesHP;
		public bool hidden;
		int t;

		public DialogueBoxSentence[] dialog;

		/// <summary>
		/// The base gets a default 16 by 16 box, then Position, Width and Height are overwritten
		/// with the arguments; drawPos sits 8 pixels above Position.
		/// </summary>
		public UniquePickup(Vector2 pos, int w, int h, Color colorGlow, float thereward = 1f, bool rewardIsHP = true) : base(default(Vector2), 16, 16, default(Vector2))
		{
			Position = pos;
			Width = w;
			Height = h;
			drawPos = Position;
			drawPos.Y -= 8;
			givesHP = rewardIsHP;
			texture = givesHP ? ContentBank.instance.GetTexture("HealthPickup") : ContentBank.instance.GetTexture("StaminaPickup");
			if (!rectsInitialized)
			{
				rectsInitialized = true;
				txtRect = new Rectangle(0, 0, 20, 25);
				outRect = new Rectangle(20, 0, 20, 25);
			}

			glowColor = colorGlow;
			glowAlpha = 50;
			pickedUp = finished = false;
			reward = thereward;
			initialized = false;
			string HPreward = "<生命值<";
			if (!rewardIsHP)
			{
				HPreward = ">精华>";
			}
			dialog = new DialogueBoxSentence[1];
			dialog[0] = new DialogueBoxSentence($" 你从^魔球^那里吸收了>古代能量>……|最大值{HPreward}增加了！", ContentBank.instance.mainFont54, new Color(255, 165, 0), 0.15f, null, default(Vector2));


			t = 0;
			emitter = new Colliders.Rect(drawPos, 20, 8, 0);
			UpdateText();
		}

		void UpdateText()
		{
			if (dialog != null && dialog.Count() > 0)
			{
				foreach (var d in dialog)
				{
					// The text is rewritten before InitializeWords runs, so the words are built
					// from the replaced text.
					d.Text = FunctionDump.ReplacePatternTiledKeys(d.Text);
					d.InitializeWords();
				}
			}
		}

		public void Reset()
		{
			pickedUp = false;
			finished = false;
			glowAlpha = 50;
			drawPos = Position;
			drawPos.Y -= 8;
			emitter.setPosition(drawPos);
			emitter.setOffset(0, 4);
			t = 0;
		}

		public override void Update()
		{
			if (pickedUp && finished) return;
			t++;
			// The per-frame offsets add up, so drawPos.Y drifts between its start and about 7.5
			// pixels lower (0.15 × 25 × 2) over a cycle of about 157 frames.
			if (!pickedUp) drawPos.Y += (float)Math.Sin(t / 25f) * 0.15f;

			if (!pickedUp)
			{
				// The player can collect only while the game is unpaused and no attack is running.
				if (!GameManager.pause
					&& !GameManager.GetPlayer().attackProcessor.Active
					&& Colliders.Collision.Between(GameManager.GetPlayer().worldCollider, worldCollider))
				{
					GameManager.GetPlayer().attackProcessor.EndAttack(true);
					Collect();
				}


				// glowGrowing starts false, so the first frame takes alpha from 50 to 48 and flips
				// the flag. After that the glow pulses between 48 and 200 in steps of 2.
				if (glowGrowing)
				{
					glowAlpha += 2;
					if (glowAlpha >= 200) glowGrowing = false;
				}
				else
				{
					glowAlpha -= 2;
					if (glowAlpha <= 50) glowGrowing = true;
				}


				EmitFire();
			}
			else if (!finished)
			{
				// Alpha is at least 48 when fading starts and drops by 3 each frame, so it stops
				// between 0 and 3 without wrapping the byte.
				glowAlpha -= 3;
				if (glowAlpha <= 3) finished = true;
			}
		}

		private void EmitFire()
		{
			System.Console.WriteLine((int)drawColor.A);

			if (GameManager.instance.lowQ) return;

			if (hidden && RoomManager.instance.currentRoom.SecretAlpha > 0.8f) return;

			emitter.SetYRaw = (int)drawPos.Y + 4;
			FunctionDump.EmitPixelParticles(2, emitter, glowColor, 30, 40, 0, 0, 0, 0);
		}

		public void Collect(bool showDialog = true, bool playSound = true)
		{
			// A second call returns here, so the reward is applied only once.
			if (pickedUp) return;

			if (!GameManager.instance.lowQ)
			{
				FunctionDump.EmitPixelParticles(RNG.GetI(40, 56), drawPos + new Vector2(20, 25) * .5f, new Color(glowColor, 0.8f), 24, 32, -3, 3, -3, 3);
			}
			if (playSound)
			{
				AudioManager.PlaySound("AbilityGet", 0.15f, 0.2f, 0, false);
			}

			pickedUp = true;
			if (givesHP)
			{
				GameManager.GetPlayer().maxHP += reward;
				GameManager.GetPlayer().Heal(999);
			}
			else
			{
				GameManager.GetPlayer().maxSTM += reward;
				GameManager.GetPlayer().ChangeStamina(999);
			}
			if (showDialog)
			{
				DialogueBox.StartText(dialog, default(Color));
				GameManager.GetPlayer().Velocity = Vector2.Zero;
			}
			GameManager.CheckHPES();
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if (pickedUp && finished) return;
			glowColor = new Color(glowColor, (int)glowAlpha);
			var oldClr = drawColor;
			var oldclrg = glowColor;
			if (hidden)
			{
				// Hidden pickups fade with the room's SecretAlpha: alpha 200 at 0.5 gives 100. The
				// old colours are restored below, so the fade does not build up from one frame to
				// the next.
				drawColor.A = (byte)(drawColor.A - drawColor.A * RoomManager.instance.currentRoom.SecretAlpha);
				glowColor.A = (byte)(glowColor.A - glowColor.A * RoomManager.instance.currentRoom.SecretAlpha);
			}
			if (drawColor.A > 0 && !pickedUp)
			{
				spriteBatch.Draw(texture, drawPos, txtRect, drawColor);
			}
			if (!finished)
			{
				spriteBatch.Draw(texture, drawPos, outRect, glowColor);
			}
			if (hidden)
			{
				drawColor = oldClr;
				glowColor = oldclrg;
			}
		}
	}
}
