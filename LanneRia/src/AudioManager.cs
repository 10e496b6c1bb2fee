/*
 * Plays one-shot sound effects, background music and looping ambient sounds through static state
 * shared across the game. Initialize resets that state and probes for audio hardware; when none is
 * found, the play methods and Update return early. The PlaySound overloads scale by MasterSound,
 * drop instances that have outlived their length, and limit repeats of the same effect by name,
 * timing everything in frames counted by Update. PlayMusic only records the next song and its
 * target volume. Update, called once per frame, steps MediaPlayer.Volume by fadeSpeed to fade out,
 * switch songs and fade back in, then drives the rain, lava, lamp and eye loops, whose instances
 * are created on the first UnMute.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using LanneRia.GameObjects;

namespace LanneRia
{
	public static class AudioManager
	{
		/// <summary>
		/// True while the current song is being faded down before a switch; cleared once the volume
		/// reaches zero and the next song starts, after which Update fades back in.
		/// </summary>
		private static bool fadeOut = false;
		/// <summary>
		/// Set for the whole song change, covering both the fade-out and the following fade-in;
		/// Update clears it when the fade-in reaches the target volume.
		/// </summary>
		private static bool changingMusic = false;
		/// <summary>
		/// Amount MediaPlayer.Volume moves per Update call during fades; the setters force it back
		/// to 0.2 when it is zero or negative, so a fade never runs with a step of zero.
		/// </summary>
		private static float fadeSpeed = 0.05f;

		/// <summary>
		/// Target that Update fades MediaPlayer.Volume toward, already multiplied by MasterMusic.
		/// </summary>
		private static float musicVolume = 0.66f; // currently playing music volume
		private static float musicVolumeOriginal = 0.66f; // original music volume, before scaled by Master Music

		/// <summary>
		/// When true, the play methods, Update and EnvironmentalSounds return immediately.
		/// Initialize sets it to false before probing, so a SetNoAudioHardware call made before
		/// Initialize is overwritten.
		/// </summary>
		private static bool noAudioHardware = false;

		public static void SetNoAudioHardware(bool noAudio)
		{
			noAudioHardware = noAudio;
		}
		public static bool GetNoAudioHardware
		{
			get
			{
				return noAudioHardware;
			}
		}

		/// <summary>
		/// Kept between 0 and 1 by clamping in the setters, the play methods and Update.
		/// MasterMusic is folded into musicVolume; MasterSound multiplies the volume of each new
		/// sound and of the ambient loops.
		/// </summary>
		public static float MasterMusic = 1f;
		public static float MasterSound = 1f;

		/// <summary>
		/// One-shot instances started by PlaySound, with their start and end frames. Expired
		/// entries are stopped, disposed and removed only when a later PlaySound runs, or all at
		/// once by KillAllSounds. Initialize creates the list, so it must run before any PlaySound.
		/// </summary>
		private static List<PlayingSound> playingSounds;
		/// <summary>
		/// Song that Update switches to once the fade-out ends; when it is null, that switch stops
		/// playback instead.
		/// </summary>
		private static Song newSong;
		/// <summary>
		/// Song treated as playing; while it is null, Update only advances the frame counter.
		/// </summary>
		private static Song currentSong;
		/// <summary>
		/// Read by Update for its pause state.
		/// </summary>
		private static Game1 game;

		/// <summary>
		/// Frame counter advanced once per Update call. Sound start, end and cooldown times are
		/// counted in these frames. It advances whether or not a song is set.
		/// </summary>
		private static int t = 0;

		public static Microsoft.Xna.Framework.Media.Song getPlayingSong
		{
			get
			{
				return currentSong;
			}
		}

		/// <summary>
		/// Snapshot taken by Mute and copied back by UnMute.
		/// </summary>
		private static float MuteMusic;
		private static float MuteSound;
		private static float MuteVolume;
		private static float MuteVolumeOrig;
		/// <summary>
		/// Saves both master levels and both music volumes, then zeroes them and silences
		/// MediaPlayer at once instead of fading. The ambient loops go silent on the next frame
		/// because they reread MasterSound; one-shots already playing keep their volume.
		/// </summary>
		public static void Mute()
		{
			MuteMusic = MasterMusic;
			MuteSound = MasterSound;
			MasterMusic = MasterSound = 0;

			MuteVolume = musicVolume;
			MuteVolumeOrig = musicVolumeOriginal;
			musicVolume = musicVolumeOriginal = 0;

			MediaPlayer.Volume = 0f;
		}
		/// <summary>
		/// Restores the saved levels but leaves MediaPlayer.Volume at zero, so Update fades music
		/// back up by fadeSpeed per frame. The first call also loads the five ambient effects,
		/// creates one instance of each, and sets CanDoEnvironmental, which EnvironmentalSounds
		/// checks before it touches those instances.
		/// </summary>
		public static void UnMute()
		{
			MasterMusic = MuteMusic;
			MasterSound = MuteSound;

			musicVolume = MuteVolume;
			musicVolumeOriginal = MuteVolumeOrig;

			MediaPlayer.Volume = 0f;

			// load the looping environmental sounds the first time
			if (!CanDoEnvironmental)
			{
				CanDoEnvironmental = true;
				rainsfx = ContentBank.instance.GetSFX("Rain");
				rainsei = rainsfx.CreateInstance();
				lavasfx = ContentBank.instance.GetSFX("Lava");
				lavasei = lavasfx.CreateInstance();
				lamppropsfx = ContentBank.instance.GetSFX("Lamp");
				lamppropsei = lamppropsfx.CreateInstance();
				eyesfx1 = ContentBank.instance.GetSFX("EyeIdle1");
				eyesei1 = eyesfx1.CreateInstance();
				eyesfx2 = ContentBank.instance.GetSFX("EyeIdle2");
				eyesei2 = eyesfx2.CreateInstance();
			}
		}

		public static bool CanDoEnvironmental = false;
		private static SoundEffectInstance lamppropsei;
		private static SoundEffect lamppropsfx;
		private static SoundEffectInstance rainsei;
		private static SoundEffect rainsfx;
		private static SoundEffectInstance lavasei;
		private static SoundEffect lavasfx;
		private static SoundEffectInstance eyesei1;
		private static SoundEffectInstance eyesei2;
		private static SoundEffect eyesfx1;
		private static SoundEffect eyesfx2;

		/// <summary>
		/// Clamps to 0..1 and stores both the unscaled value and the value scaled by MasterMusic.
		/// Nothing is applied to MediaPlayer here; Update moves toward the new target. A newFade of
		/// zero or less keeps the current fade speed.
		/// </summary>
		public static void SetMusicVolume(float newVolume, float newFade = -1)
		{
			// set new volume
			if (newVolume > 1f)
			{
				newVolume = 1f;
			}
			else if (newVolume < 0f)
			{
				newVolume = 0f;
			}
			// set fade
			if (newFade > 0f)
			{
				fadeSpeed = newFade;
			}
			// set volume
			musicVolumeOriginal = newVolume;
			musicVolume = newVolume * MasterMusic;
			// make sure not set to 0
			if (fadeSpeed <= 0f)
			{
				fadeSpeed = 0.2f;
			}
		}
		public static float GetMusicVolume
		{
			get
			{
				return musicVolume;
			}
		}

		/// <summary>
		/// Example: MasterMusic at 0.9 plus 0.1 gives 1.0 after clamping. Rounding to two decimals
		/// stops repeated 0.1 steps from gathering float error. The target is rebuilt from the
		/// unscaled original, so raising master after lowering it restores the earlier level.
		/// </summary>
		public static void AdjustMasterMusicVolume(float amount)
		{
			MasterMusic += amount;
			// adjust music volume for Master Music
			if (MasterMusic > 1f)
			{
				MasterMusic = 1f;
			}
			else if (MasterMusic < 0f)
			{
				MasterMusic = 0f;
			}
			MasterMusic = (float)Math.Round(MasterMusic, 2);
			// make sure not set to 0
			if (fadeSpeed <= 0f)
			{
				fadeSpeed = 0.2f;
			}
			musicVolume = musicVolumeOriginal * MasterMusic;
		}

		public static void SetMasterMusicVolume(float newMasterVolume)
		{
			// adjust music volume for Master Music
			if (newMasterVolume > 1f)
			{
				newMasterVolume = 1f;
			}
			else if (newMasterVolume < 0f)
			{
				newMasterVolume = 0f;
			}
			MasterMusic = newMasterVolume;
			MasterMusic = (float)Math.Round(MasterMusic, 2);
			musicVolume *= MasterMusic;
			// make sure not set to 0
			if (fadeSpeed <= 0f)
			{
				fadeSpeed = 0.2f;
			}

			// Rebuilds the target from the unscaled original, so the result depends only on the
			// new master level and not on the previous one.
			musicVolume = musicVolumeOriginal * MasterMusic;
		}

		/// <summary>
		/// Affects only sounds started afterwards and the ambient loops, which reread MasterSound
		/// every frame; one-shots already playing keep their volume.
		/// </summary>
		public static void AdjustMasterSoundVolume(float amount)
		{
			MasterSound += amount;
			// clamp Master Sound
			if (MasterSound > 1f)
			{
				MasterSound = 1f;
			}
			else if (MasterSound < 0f)
			{
				MasterSound = 0f;
			}
			MasterSound = (float)Math.Round(MasterSound, 2);
		}

		/// <summary>
		/// Must run before any PlaySound because it creates the tracking list. It also resets
		/// fades, forgets both songs without calling MediaPlayer, and restarts the frame counter at
		/// zero.
		/// </summary>
		public static void Initialize(Game1 Game)
		{
			t = 0; // reset audiomanager frame time, maybe eventually could be used for other stuff.
			changingMusic = false;
			fadeOut = false;
			noAudioHardware = false;

			fadeSpeed = 0.2f;
			musicVolume = 0.66f;
			musicVolumeOriginal = 0.66f;

			currentSong = null;
			newSong = null;
			game = Game;

			playingSounds = new List<PlayingSound>();

			// Writing SoundEffect.MasterVolume fails when no audio device is available. Both
			// catches turn that, or any other exception here, into the no-hardware flag.
			try
			{
				SoundEffect.MasterVolume = 1f;
			}
			catch (NoAudioHardwareException)
			{
				Console.WriteLine("No AudioHardware");
				noAudioHardware = true;
			}
            catch
            {
				Console.WriteLine("No AudioHardware");
				noAudioHardware = true;
			}
		}

		/// <summary>
		/// Applies MasterSound here and passes ignoreVolumeSetting as true, so the SoundEffect
		/// overload does not scale by it a second time. If GetSFX returns null, nothing plays.
		/// </summary>
		public static void PlaySound(string sound, float volume = 1f, float pitch = 0f, float pan = 0f, bool ignoreSoundLimits = false)
		{
			if (noAudioHardware)
			{
				return;
			}

			if (volume > 1f)
			{
				volume = 1f;
			}
			else if (volume < 0f)
			{
				volume = 0f;
			}
			// clamp Master Sound
			if (MasterSound > 1f)
			{
				MasterSound = 1f;
			}
			else if (MasterSound < 0f)
			{
				MasterSound = 0f;
			}
			volume *= MasterSound;

			// check to see if sound exists
			SoundEffect snd = ContentBank.instance.GetSFX(sound);
			if (snd != null)
			{
				PlaySound(snd, volume, pitch, pan, true, ignoreSoundLimits);
			}
		}

		/// <summary>
		/// Volume is clamped to 0..1 and scaled by MasterSound unless ignoreVolumeSetting is set.
		/// The instance it plays is tracked so that later calls can limit repeats.
		/// </summary>
		public static void PlaySound(SoundEffect sound, float volume = 1f, float pitch = 0f, float pan = 0f, bool ignoreVolumeSetting = false, bool ignoreSoundLimits = false)
		{
			if (noAudioHardware || sound == null)
			{
				return;
			}

			if (volume > 1f)
			{
				volume = 1f;
			}
			else if (volume < 0f)
			{
				volume = 0f;
			}

			if (MasterSound > 1f)
			{
				MasterSound = 1f;
			}
			else if (MasterSound < 0f)
			{
				MasterSound = 0f;
			}
			if (!ignoreVolumeSetting)
			{
				volume *= MasterSound;
			}

			if (playingSounds.Count > 0)
			{
				// Walks backwards so that RemoveAt does not shift entries not yet visited. An
				// entry expires once t passes its start frame plus its length in frames.
				for (int i = playingSounds.Count - 1; i >= 0; i--)
				{
					if (t > playingSounds[i].DestroyTime)
					{ // if sound death time is less than the current time...
						// stop sound
						playingSounds[i].SoundInstance.Stop();
						playingSounds[i].SoundInstance.Dispose();
						// remove from list
						playingSounds.RemoveAt(i);
					}
				}
				// trim the list
				playingSounds.TrimExcess();
			}

			// count how many times the sound in question is playing, and how long since it last started playing.
			int soundPlayCount = playingSounds.Count(a => a.SoundName == sound.Name);
			bool soundTime = true;
			// With two or more copies tracked, a new copy is refused until 20% of the oldest
			// tracked copy's length has passed since it started. Example: a copy started at frame
			// 100 with a 90-frame length blocks a third copy up to frame 118. A second copy is
			// never delayed, because the check needs a count above one.
			if (soundPlayCount > 1 && !ignoreSoundLimits)
			{
				var soundlast = playingSounds.First(a => a.SoundName == sound.Name);
				if (t <= soundlast.StartTime + (soundlast.DurationInFrames * 0.2f))
				{
					soundTime = false;
				}
			}

			// && binds tighter than ||, so ignoreSoundLimits bypasses both checks. A count of up
			// to five passes, so six copies of one effect can be tracked at once; a count of six
			// is refused.
			if (soundPlayCount <= 5 && soundTime || ignoreSoundLimits)
			{

				// create instance of sound and set volume
				SoundEffectInstance soundInstance = sound.CreateInstance();
				soundInstance.Volume = volume;
				soundInstance.Pitch = pitch;
				soundInstance.Pan = pan;

				// play sound
				soundInstance.Play();

				// add sound to soundplayList
				int duration = (int)sound.Duration.TotalMilliseconds * 60 / 1000;
				playingSounds.Add(new PlayingSound(soundInstance, sound.Name, t + duration, t, duration));
			}
		}

		/// <summary>
		/// Positional variant: volume fades and pan shifts with distance from
		/// Camera.CameraPosition. It uses soundDist, or the virtual screen width when soundDist is
		/// zero or less. It repeats the expiry and repeat limits of the SoundEffect overload
		/// instead of calling it.
		/// </summary>
		public static void PlaySound(string sound, float volume, float pitch, Vector2 position, float soundDist = -1, bool ignoreSoundLimits = false)
		{
			if (noAudioHardware)
			{
				return;
			}

			// clamp Master Sound
			if (MasterSound > 1f)
			{
				MasterSound = 1f;
			}
			else if (MasterSound < 0f)
			{
				MasterSound = 0f;
			}

			// check to see if sound exists
			SoundEffect sfx = ContentBank.instance.GetSFX(sound);
			if (sfx != null)
			{
				// sound volume fading relative to position of Camera
				float origVol = volume;
				float sndPan = 0;

				float dist = Vector2.Distance(Camera.CameraPosition, position);

				if (soundDist <= 0f)
				{
					soundDist = Resolution.getVirtualWidth;
				}

				// Within half of soundDist, the sound plays at the given volume and centred.
				// Beyond that, dist2 = dist / soundDist - 0.4 and volume scales by 1 - 1.25 *
				// dist2. Example: soundDist 400 and dist 300 give dist2 0.35 and a factor of about
				// 0.56. At 1.2 times soundDist the factor reaches 0 and nothing plays.
				if (dist > soundDist * 0.5f)
                {
					float dist2 = (dist / soundDist) - 0.4f;

					volume *= 1f - (dist2 * 1.25f);

					if (volume <= 0f)
					{
						return;
					}

					// Panning starts only when the horizontal gap alone is at least half of
					// soundDist. Pan then equals dist2 toward the source's side, clamped to -1..1.
					if (Math.Abs(position.X - Camera.CameraPosition.X) >= soundDist * 0.5f)
					{ // Pan
						if (position.X > Camera.CameraPosition.X)
						{
							sndPan = 1f * dist2;
						}
						else if (position.X < Camera.CameraPosition.X)
						{
							sndPan = -1f * dist2;
						}
						if (sndPan > 1f)
						{
							sndPan = 1f;
						}
						if (sndPan < -1f)
                        {
							sndPan = -1f;
						}
					}
				}
				else
				{
					volume = origVol;
					sndPan = 0;
				}
				volume *= MasterSound;

				if (playingSounds.Count > 0)
				{
					for (int i = playingSounds.Count - 1; i >= 0; i--)
					{
						if (t > playingSounds[i].DestroyTime)
						{ // if sound death time is less than the current time...
							// stop sound
							playingSounds[i].SoundInstance.Stop();
							playingSounds[i].SoundInstance.Dispose();
							// remove from list
							playingSounds.RemoveAt(i);
						}
					}
					// trim the list
					playingSounds.TrimExcess();
				}

				// count how many times the sound in question is playing, and how long since it last started playing.
				int soundPlayCount = playingSounds.Count(a => a.SoundName == sfx.Name);
				bool soundTime = true;
				if (soundPlayCount > 1 && !ignoreSoundLimits)
				{
					var soundlast = playingSounds.First(a => a.SoundName == sfx.Name);
					if (t <= soundlast.StartTime + (soundlast.DurationInFrames * 0.2f))
                    {
						soundTime = false;
					}
				}

				if (soundPlayCount <= 5 && soundTime || ignoreSoundLimits)
				{
					// create instance of sound and set volume

					SoundEffectInstance soundInstance = sfx.CreateInstance();
					soundInstance.Volume = volume;
					soundInstance.Pitch = pitch;
					soundInstance.Pan = sndPan;

					// play sound
					soundInstance.Play();

					// add sound to soundplayList
					int duration = (int)sfx.Duration.TotalMilliseconds * 60 / 1000;
					playingSounds.Add(new PlayingSound(soundInstance, sfx.Name, t + duration, t, duration));
				}

			}
		}

		/// <summary>
		/// Records the song as newSong and sets the target volume, fade speed and looping before
		/// deciding whether to switch. A repeat call for the song already playing therefore still
		/// changes the target, and Update fades to it. When currentSong is null, the song starts at
		/// once. Otherwise Update fades out first and then plays newSong; this includes a restart
		/// of the same song and a song that MediaPlayer reports as stopped.
		/// </summary>
		public static void PlayMusic(string music, bool looping = true, float volume = 0.66f, float speed = 0.05f, bool restartMusic = false)
		{
			if (noAudioHardware)
			{
				return;
			}

			if (MasterMusic > 1f)
			{
				MasterMusic = 1f;
			}
			else if (MasterMusic < 0f)
			{
				MasterMusic = 0f;
			}
			Song song = ContentBank.instance.GetMusic(music);
			if (song != null)
			{
				newSong = song;
				musicVolumeOriginal = volume;
				volume *= MasterMusic;
				musicVolume = volume;
				fadeSpeed = speed;
				// make sure not set to 0
				if (fadeSpeed <= 0f)
				{
					fadeSpeed = 0.2f;
				}
				MediaPlayer.IsRepeating = looping;

				if (currentSong != null && currentSong == newSong && !restartMusic && MediaPlayer.State != MediaState.Stopped)
				{
					return;
				}

				if (currentSong == null)
				{
					currentSong = newSong;
					MediaPlayer.Play(currentSong);
				}
				else // if no song is playing, play music.  Otherwise, fade out, and once finished, the Update Method will call the ChangeSong method
				{
					fadeOut = true;
					changingMusic = true;
				}
			}
		}

		/// <summary>
		/// Same steps as the string overload, with the Song passed directly; a null Song leaves
		/// every setting unchanged.
		/// </summary>
		public static void PlayMusic(Song music, bool looping = true, float volume = 0.66f, float speed = 0.05f, bool restartMusic = false)
		{
			if (noAudioHardware)
			{
				return;
			}

			if (MasterMusic > 1f)
			{
				MasterMusic = 1f;
			}
			else if (MasterMusic < 0f)
			{
				MasterMusic = 0f;
			}
			Song song = music;
			if (song != null)
			{
				newSong = song;
				musicVolumeOriginal = volume;
				volume *= MasterMusic;
				musicVolume = volume;
				fadeSpeed = speed;
				// make sure not set to 0
				if (fadeSpeed <= 0f)
				{
					fadeSpeed = 0.2f;
				}
				MediaPlayer.IsRepeating = looping;

				if (currentSong != null && currentSong == newSong && !restartMusic && MediaPlayer.State != MediaState.Stopped)
				{
					return;
				}

				if (currentSong == null)
				{
					currentSong = newSong;
					MediaPlayer.Play(currentSong);
				}
				else // otherwise, fade out this song first and let Update switch to the new one
				{
					fadeOut = true;
					changingMusic = true;
				}
			}
		}

		/// <summary>
		/// Sets newSong to null, so the fade-out started here ends with MediaPlayer.Stop and a null
		/// currentSong. With completestop, playback stops at once and the fade flags are cleared,
		/// but currentSong keeps its value, so Update goes on stepping the volume toward zero.
		/// </summary>
		public static void StopMusic(bool completestop = false)
		{
			newSong = null;
			fadeSpeed = 0.1f;
			musicVolume = 0f;
			fadeOut = true;
			changingMusic = true;

			if (completestop)
            {
				changingMusic = false;
				fadeOut = false;
				MediaPlayer.Stop();
            }
		}

		public static void Update()
		{
			// Everything below the frame time, including environmental sounds, is skipped while no
			// song is set.
			if (noAudioHardware)
			{
				return;
			}

			t += 1; // add time to audiomanager

			if (currentSong == null)
			{
				return;
			}

			// adjust music volume for Master Music
			if (MasterMusic > 1f)
			{
				MasterMusic = 1f;
			}
			else if (MasterMusic < 0f)
			{
				MasterMusic = 0f;
			}
			// adjust master sound volume
			if (MasterSound > 1f)
			{
				MasterSound = 1f;
			}
			else if (MasterSound < 0f)
			{
				MasterSound = 0f;
			}

			float currentVol = musicVolume;
			// While paused (unless a fade to black is running) or in the pause state, music is
			// held at about a third of its target. The branches below fade to and from that level.
			if ((GameManager.pause && !GameManager.instance.game.fadeToBlack) || game.GameState == GameStatus.pause)
			{
				currentVol *= 0.334f;
			}

			// current music volume
			if (currentVol < 0f)
			{
				currentVol = 0f;
			}
			else if (currentVol > 1f)
			{
				currentVol = 1f;
			}

			if (changingMusic)
			{ // switching music
				if (fadeOut)
				{ // music is fading out
					// Each frame removes fadeSpeed until one more step would reach zero or go
					// below it. Example: from 0.66 at 0.05 per frame, thirteen steps reach about
					// 0.01, and the next frame sets 0 and starts newSong.
					if (MediaPlayer.Volume > fadeSpeed)
					{ // fadeout
						MediaPlayer.Volume -= fadeSpeed;
					}
					else
					{ // end of fadeout, switch music
						MediaPlayer.Volume = 0f;

						// we have now switched the music, flip the fadeOut off so we can now start fading to the new music.
						currentSong = newSong;

						if (newSong != null)
						{
							MediaPlayer.Play(newSong);
						}
						else
						{
							MediaPlayer.Stop();
						}
						fadeOut = false;
					}
				}
				else
				{ // music is fading in
					// Snaps to the target as soon as one more step would pass it, or when the
					// volume is already above it. Example: from 0 at 0.05 toward 0.66, thirteen
					// steps reach about 0.65, and the next frame sets 0.66 and clears
					// changingMusic.
					if (MediaPlayer.Volume + fadeSpeed > currentVol || MediaPlayer.Volume > currentVol)
					{ // here we force the volume to the music volume so we arent left with slightly different volumes for subsequent songs
						MediaPlayer.Volume = currentVol;
						changingMusic = false;
					}
					else
					{ // fade in..
						MediaPlayer.Volume += fadeSpeed;
					}
				}
			}
			else
			{
				// set MediaPlayer volume for fading unpause
				if (MediaPlayer.Volume < currentVol)
				{
					if (MediaPlayer.Volume + fadeSpeed >= currentVol)
					{
						MediaPlayer.Volume = currentVol;
					}
					else
					{
						MediaPlayer.Volume += fadeSpeed;
					}
				}
				else if (MediaPlayer.Volume > currentVol)
				{
					if (MediaPlayer.Volume - fadeSpeed <= currentVol)
					{
						MediaPlayer.Volume = currentVol;
					}
					else
					{
						MediaPlayer.Volume -= fadeSpeed;
					}
				}
			}
			EnvironmentalSounds();
		}

		/// <summary>
		/// Pushes the target straight to MediaPlayer, with no fade and without the pause reduction
		/// that Update applies.
		/// </summary>
		public static void SetVolumes()
		{
			MediaPlayer.Volume = musicVolume;// now set music player volume
		}

		/// <summary>
		/// Stops and disposes every tracked one-shot instance; music and the ambient loop instances
		/// are not touched.
		/// </summary>
		public static void KillAllSounds()
        {
			// remove all sounds in playingSounds Queue
			for (int i = playingSounds.Count - 1; i >= 0; i--)
			{
				// stop sound
				playingSounds[i].SoundInstance.Stop();
				playingSounds[i].SoundInstance.Dispose();
				// remove from list
				playingSounds.RemoveAt(i);
			}
			playingSounds.Clear();
		}

		/// <summary>
		/// Plays at 0.4 before MasterSound and is subject to the usual repeat limits.
		/// </summary>
		public static void BossDefeated()
        {
			PlaySound("BossDefeated", 0.4f);
		}

		/// <summary>
		/// Outside the game state this returns without stopping anything, so loops that are playing
		/// keep their last volume and pan.
		/// </summary>
		public static void EnvironmentalSounds()
		{
			if (noAudioHardware || !CanDoEnvironmental || GameManager.GameState != GameStatus.game)
			{
				return;
			}

			Lamps();
			Rain();
			Lava();
			Eyes();
		}

		private static void Rain()
        {
			// Density
			float setdens = 0f;
            // Rain strength is the highest density / densityMax across the room's rain areas. With
            // no areas it stays 0 and the loop is stopped.
            foreach (var rain in RoomManager.instance.currentRoom.roomRain)
            {
				float amt = rain.density / rain.densityMax;
				if (amt > setdens)
                {
					setdens = amt;
                }
            }

			if (setdens <= 0f)
			{
				rainsei.Volume = 0f;
				rainsei.Stop();
				rainsei.IsLooped = false;
				return;
			}

			// Distance
			float minimumdist = 999999f;
			float minimumxdist = 999999f;
			Vector2 spawnpos = new Vector2(9999f);
			float dist = 99999f;

			// Takes the nearest point of each rain area to the camera. The closest one sets both
			// the distance used for volume and the side used for pan.
			foreach (var rain in RoomManager.instance.currentRoom.roomRain)
			{
				Vector2 rainpnt = FunctionDump.GetNearestPointInRect(rain.rainArea, Camera.CameraPosition.X, Camera.CameraPosition.Y);

				dist = Vector2.Distance(Camera.CameraPosition, rainpnt);
				if (dist < minimumdist)
                {
                    minimumdist = dist;
					minimumxdist = Math.Abs(Camera.CameraPosition.X - rainpnt.X);
					spawnpos = rainpnt;
				}
            }

			// SOUND
			float sndvol = 1f;
			float originalvol = sndvol;
			float pan = 0f;

			// Full volume within 0.2 of the virtual width. Beyond it, the factor 1 - 3 * dist2
			// falls to 0 at about 0.83 of the width. Example: width 640 and nearest rain 320 away
			// give dist2 0.2, a factor of 0.4, and a pan of plus or minus 0.2 when the horizontal
			// gap is at least 128.
			if (minimumdist > Resolution.getVirtualWidth * 0.2f)
			{
				// This uses the distance to the nearest rain area. The
				// operators group as (dist / width) * 0.4, so at dist = width the volume is scaled
				// by 1 - 1.2, which is below 0, and the loop stops.
				float dist2 = minimumdist / Resolution.getVirtualWidth * 0.4f;

				sndvol *= 1f - (dist2 * 3);

				if (minimumxdist >= Resolution.getVirtualWidth * 0.2f)
				{
					if (spawnpos.X > Camera.CameraPosition.X)
                    {
						pan = 1f * dist2;
                    }
					else if (spawnpos.X < Camera.CameraPosition.X)
                    {
						pan = -1f * dist2;
					}
					if (pan > 1f)
                    {
						pan = 1f;
					}
					if (pan < -1f)
					{
						pan = -1f;
					}
				}
			}
			else
            {
				sndvol = originalvol;
				pan = 0;
			}

			// Rain at half density plays at half of the distance-based level.
			sndvol *= setdens;

			// apply master sound volume
			sndvol *= AudioManager.MasterSound;

			if (sndvol > 1f)
			{
				sndvol = 1f;
			}

			// A result of zero or less stops the loop; the next frame with a positive volume plays
			// it again.
			if (sndvol <= 0f)
			{
				sndvol = 0f;
				rainsei.Stop();
				rainsei.IsLooped = false;
				return;
			}

			rainsei.Volume = sndvol;
			rainsei.Pitch = 0f;
			rainsei.Pan = pan;
			rainsei.Play();
			rainsei.IsLooped = true;
		}

		/// <summary>
		/// Living EnemyEvilEye creatures are split by variation1, and the nearest of each group
		/// drives its own loop: eyesei1 for variation1, eyesei2 otherwise. A group with no living
		/// member keeps a distance of 999999, which drives its volume below zero, so its loop is
		/// stopped.
		/// </summary>
		private static void Eyes()
		{
			// Find min dist
			float minimumdist_A = 999999f;
			float minimumxdist_A = 999999f;
			Vector2 spawnpos_A = new Vector2(9999f);
			float dist_A = 99999f;

			float minimumdist_B = 999999f;
			float minimumxdist_B = 999999f;
			Vector2 spawnpos_B = new Vector2(9999f);
			float dist_B = 99999f;

			foreach (EnemyEvilEye player in RoomManager.CurrentCreatures().OfType<EnemyEvilEye>())
			{
				if (player.HP <= 0)
				{
					continue;
				}

				Vector2 playerpnt = player.worldCollider.getCenter;
				if (player.variation1)
                {
					dist_A = Vector2.Distance(Camera.CameraPosition, playerpnt);
					if (dist_A < minimumdist_A)
					{
						minimumdist_A = dist_A;
						minimumxdist_A = Math.Abs(Camera.CameraPosition.X - playerpnt.X);
						spawnpos_A = playerpnt;
					}
				}
                else
                {
					dist_B = Vector2.Distance(Camera.CameraPosition, playerpnt);
					if (dist_B < minimumdist_B)
					{
						minimumdist_B = dist_B;
						minimumxdist_B = Math.Abs(Camera.CameraPosition.X - playerpnt.X);
						spawnpos_B = playerpnt;
					}
				}
			}

			EyeSounds(true,spawnpos_A, minimumdist_A, minimumxdist_A);
			EyeSounds(false, spawnpos_B, minimumdist_B, minimumxdist_B);
		}

		/// <summary>
		/// Starts from 0.8, at full volume within a quarter of the virtual width. Beyond that,
		/// dist2 = dist / width * 0.5, and the factor 1 - 3 * dist2 reaches 0 at two thirds of the
		/// width. Example: width 640 and distance 320 give dist2 0.25 and a volume of 0.8 * 0.25 =
		/// 0.2 before MasterSound.
		/// </summary>
		private static void EyeSounds(bool typeA,Vector2 closestPos_A, float closestDist_A, float closestX_A)
		{
			// SOUND
			float sndvol = 0.8f;
			float originalvol = sndvol;
			float pan = 0f;

			if (closestDist_A > Resolution.getVirtualWidth * 0.25f)
			{
				float dist2 = closestDist_A / Resolution.getVirtualWidth * 0.5f;

				sndvol *= 1f - (dist2 * 3);

				if (closestX_A >= Resolution.getVirtualWidth * 0.25f)
				{
					if (closestPos_A.X > Camera.CameraPosition.X)
					{
						pan = 1f * dist2;
					}
					else if (closestPos_A.X < Camera.CameraPosition.X)
					{
						pan = -1f * dist2;
					}
					if (pan > 1f)
					{
						pan = 1f;
					}
					if (pan < -1f)
					{
						pan = -1f;
					}
				}
			}
			else
			{
				sndvol = originalvol;
				pan = 0;
			}

			// apply master sound volume
			sndvol *= AudioManager.MasterSound;

			if (sndvol > 1f)
			{
				sndvol = 1f;
			}

			if (sndvol <= 0f)
			{
				sndvol = 0f;

				if (typeA)
				{
					eyesei1.Stop();
					eyesei1.IsLooped = false;
				}
				else
                {
					eyesei2.Stop();
					eyesei2.IsLooped = false;
				}
				return;
			}

			if (typeA)
			{
				eyesei1.Volume = sndvol;
				eyesei1.Pitch = 0f;
				eyesei1.Pan = pan;
				eyesei1.Play();
				eyesei1.IsLooped = true;
			}
            else
            {
				eyesei2.Volume = sndvol;
				eyesei2.Pitch = 0f;
				eyesei2.Pan = pan;
				eyesei2.Play();
				eyesei2.IsLooped = true;
			}
		}

		/// <summary>
		/// Only Water objects whose liqType is magma count. It follows the same curve as rain from
		/// a base of 0.5 and goes silent beyond about 0.83 of the virtual width. With no magma the
		/// distance stays 999999 and the loop is stopped.
		/// </summary>
		private static void Lava()
		{
			// Find min dist
			float minimumdist = 999999f;
			float minimumxdist = 999999f;
			Vector2 spawnpos = new Vector2(9999f);
			float dist = 99999f;

			foreach (var liquid in RoomManager.instance.currentRoom.extraObjects.OfType<Water>())
			{
				if (liquid.liqType != LiquidType.magma) { continue; }

				Vector2 liquidpnt = FunctionDump.GetNearestPointInRect(liquid.Collider, Camera.CameraPosition.X, Camera.CameraPosition.Y);

				dist = Vector2.Distance(Camera.CameraPosition, liquidpnt);
				if (dist < minimumdist)
				{
					minimumdist = dist;
					minimumxdist = Math.Abs(Camera.CameraPosition.X - liquidpnt.X);
					spawnpos = liquidpnt;
				}
			}

			// SOUND
			float sndvol = 0.5f;
			float originalvol = sndvol;
			float pan = 0f;

			if (minimumdist > Resolution.getVirtualWidth * 0.2f)
			{
				float dist2 = minimumdist / Resolution.getVirtualWidth * 0.4f;

				sndvol *= 1f - (dist2 * 3);

				if (minimumxdist >= Resolution.getVirtualWidth * 0.2f)
				{
					if (spawnpos.X > Camera.CameraPosition.X)
					{
						pan = 1f * dist2;
					}
					else if (spawnpos.X < Camera.CameraPosition.X)
					{
						pan = -1f * dist2;
					}
					if (pan > 1f)
					{
						pan = 1f;
					}
					if (pan < -1f)
					{
						pan = -1f;
					}
				}
			}
			else
			{
				sndvol = originalvol;
				pan = 0;
			}

			// apply master sound volume
			sndvol *= AudioManager.MasterSound;

			if (sndvol > 1f)
			{
				sndvol = 1f;
			}

			if (sndvol <= 0f)
			{
				sndvol = 0f;
				lavasei.Stop();
				lavasei.IsLooped = false;
				return;
			}

			lavasei.Volume = sndvol;
			lavasei.Pitch = 0f;
			lavasei.Pan = pan;
			lavasei.Play();
			lavasei.IsLooped = true;
		}

		/// <summary>
		/// Base volume 0.15, full within 0.2 of the virtual width; the factor 1 - 2.5 * dist2
		/// reaches 0 at exactly one width. Distance is measured to each LampProp's lightPos, not to
		/// a rectangle.
		/// </summary>
		private static void Lamps()
		{
			// Find min dist
			float minimumdist = 999999f;
			float minimumxdist = 999999f;
			Vector2 spawnpos = new Vector2(9999f);
			float dist = 99999f;

			foreach (var lamp in RoomManager.instance.currentRoom.extraObjects.OfType<LampProp>())
			{
				dist = Vector2.Distance(Camera.CameraPosition, lamp.lightPos);
				if (dist < minimumdist)
				{
					minimumdist = dist;
					minimumxdist = Math.Abs(lamp.lightPos.X - Camera.CameraPosition.X);
					spawnpos = lamp.lightPos;
				}
			}

			// With no lamps in the room, dist keeps its starting 99999 and the loop is stopped
			// here.
			if (dist >= 9999f)
			{ // nothing is close enough
				lamppropsei.Volume = 0f;
				lamppropsei.Stop();
				lamppropsei.IsLooped = false;
				return;
			}

			// SOUND
			float sndvol = 0.15f;
			float pitch = 0f;
			float origvol = sndvol;
			float pan = 0f;

			if (minimumdist > Resolution.getVirtualWidth * 0.2f)
			{
				float dist2 = minimumdist / Resolution.getVirtualWidth * 0.4f;

				sndvol *= 1f - (dist2 * 2.5f);

				if (minimumxdist >= Resolution.getVirtualWidth * 0.2f)
				{
					if (spawnpos.X > Camera.CameraPosition.X)
					{
						pan = 1f * dist2;
					}
					else if (spawnpos.X < Camera.CameraPosition.X)
					{
						pan = -1f * dist2;
					}
					if (pan > 1f)
					{
						pan = 1f;
					}
					if (pan < -1f)
					{
						pan = -1f;
					}
				}
			}
			else
			{
				sndvol = origvol;
				pan = 0;
			}

			// apply master sound volume
			sndvol *= AudioManager.MasterSound;
			// A zero MasterSound or a lamp more than one width away stops the loop.
			if (sndvol <= 0f)
			{
				lamppropsei.Stop();
				lamppropsei.IsLooped = false;
				return;
			}

			lamppropsei.Volume = sndvol;
			lamppropsei.Pitch = pitch;
			lamppropsei.Pan = pan;
			lamppropsei.Play();
			lamppropsei.IsLooped = true;
		}
	}
}
