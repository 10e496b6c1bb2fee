/*
 * Shows a typed-out dialogue box. StartText loads sentences and pauses the game. Update slides a
 * black box up, types the current sentence one character at a time with a beep, and advances on
 * input, while Draw renders the box and the text. StopText unpauses and hides the text but leaves
 * updating on, so the box slides back down until PlaceBlackBox turns updating off.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia
{
    class Dialogue
	{
		/// <summary>
		/// Built on first use of the class, so ContentBank.instance must already exist for the
		/// constructor's texture lookup.
		/// </summary>
		public static Dialogue instance = new Dialogue();

		public bool Active;

		Texture2D blackbox;

		public float posMultiplier;
		public bool inPlace;
		bool shouldDraw;
		public bool shouldUpdate;

		dialogueSentence[] dialogue;
		int cooldown = 0;
		int charIndex;
		int oldCharIndex;
		int stringIndex;
		string temp = "";

        public Dialogue()
        {
			blackbox = ContentBank.instance.GetTexture("pixel");

			shouldDraw = inPlace = false;
			posMultiplier = 1f;

			shouldUpdate = false;
        }

		/// <summary>
		/// dialogue_ needs at least one sentence, because typing reads dialogue[0] as soon as the
		/// box is in place.
		/// </summary>
		public void StartText(dialogueSentence[] dialogue_)
		{
			Active = true;
			inPlace = false;
			shouldDraw = true;
			shouldUpdate = true;

			dialogue = dialogue_;
			GameManager.pause = true;
			GameManager.GetPlayer().DialogStarted();
		}

		public void StopText()
		{
			Active = false;
			shouldDraw = false;
			temp = "";
			cooldown = charIndex = oldCharIndex = stringIndex = 0;
			GameManager.pause = false;
		}

        public void Update()
        {
			if (!shouldUpdate) return;

			PlaceBlackBox();

			DoDaText();

			// A beep sounds only on frames that added a character. With jump held, typing runs
			// faster and only odd character counts beep.
			if (shouldDraw) if (temp != "" && oldCharIndex != charIndex)
				{
					if (!PlayerInput.jump.held)
					{
						AudioManager.PlaySound(
							"Beep",
                        RNG.GetF(0.15f, 0.16f),
							0f,
							0f,
							false
						);
					}
					else if (charIndex % 2 == 1)
					{
						AudioManager.PlaySound(
							"Beep",
                        RNG.GetF(0.15f, 0.16f),
							0f,
							0f,
							false
						);
					}
				}

			oldCharIndex = charIndex;

		}

		void PlaceBlackBox()
		{

			if (shouldDraw)
			{
				if (!inPlace)
				{
					// Starting from 1 at 0.02 per frame this takes about 20 frames; the clamp to
					// 0.6 sets inPlace only on the next frame.
					if (posMultiplier <= 0.6f)
					{
						posMultiplier = 0.6f;
						inPlace = true;
					}
					else if ((posMultiplier - 0.02f) <= 0.6f)
					{
						posMultiplier = 0.6f;
					}
					else
					{
						posMultiplier -= 0.02f;
					}
				}
			}
			else
			{
				if (inPlace)
				{
					if (posMultiplier >= 1f)
					{
						posMultiplier = 1f;
						inPlace = false;
						shouldUpdate = false;
					}
					else
					{
						posMultiplier += 0.02f;
					}
				}
			}
		}

		void DoDaText()
		{
			// Until the box arrives, the typing state is reset every frame, so the text always
			// starts from its first character.
			if (!inPlace)
			{
				temp = "";
				cooldown = charIndex = stringIndex = 0;
				return;
			}

			MakeLettersAppear();

			ChangeSentence();

			if (PlayerInput.start.pressed)
			{
				StopText();
            }

			// Moving past the last sentence closes the dialogue. StopText resets stringIndex to 0
			// and clears shouldDraw, so Draw never reads past the array.
			if (stringIndex >= dialogue.Length)
			{
				StopText();
			}


		}

		void MakeLettersAppear()
		{
			if (temp != dialogue[stringIndex].Text)
			{
				if (instance.inPlace && charIndex < dialogue[stringIndex].Text.Length)
				{
					// Cooldown gains 1 per frame, or 2 with jump held, and a character appears at
					// 3: every third frame normally, every second frame while jump is held.
					cooldown += 1;
					if (PlayerInput.jump.held)
					{
						cooldown += 1;
					}
					if (cooldown >= 3)
					{
						cooldown = 0;
						temp += dialogue[stringIndex].Text[charIndex];
						charIndex += 1;
					}
					if (PlayerInput.attackLight.pressed)
					{
						// Shows the whole sentence at once; since temp now equals Text, the outer
						// check stops further typing.
						temp = dialogue[stringIndex].Text;
						charIndex = temp.Length - 1;
					}
				}
			}
		}

		void ChangeSentence()
		{
			if (PlayerInput.up.pressed || PlayerInput.down.pressed || PlayerInput.jump.pressed)
			{
				// Advancing works only once the sentence is fully shown, so a press during typing
				// does not skip it.
				if (temp == dialogue[stringIndex].Text)
				{
					stringIndex += 1;
					temp = "";
					charIndex = 0;
				}
			}
		}

		public void Draw(SpriteBatch spriteBatch)
        {
			if (!shouldUpdate) return;

			// The box's top edge sits below the camera position by half the screen height times
			// posMultiplier. With a 180-pixel-high view that is 90 pixels at 1 and 54 pixels at
			// 0.6.
			Vector2 boxPos = new Vector2(Camera.CameraPosition.X - Resolution.getVirtualScreenSize().X * .5f, Camera.CameraPosition.Y + Resolution.getVirtualScreenSize().Y *  .5f * posMultiplier);
			Vector2 boxSize = Resolution.getVirtualScreenSize();
			spriteBatch.Draw(blackbox, new Rectangle((int)boxPos.X, (int)boxPos.Y, (int)boxSize.X, (int)boxSize.Y), Color.Black);
			
			if (inPlace && shouldDraw)
            {
				Vector2 dialPos = boxPos + new Vector2(6, 5);
				FunctionDump.DrawTextWithOutline(spriteBatch, dialogue[stringIndex].Font, temp, dialPos, dialogue[stringIndex].Color, Color.Black, 1f, dialogue[stringIndex].Scale, FontOffset.None);
			}
		

        }
	}

	public class dialogueSentence
	{

		public string Text;

		private string OriginalText;

		public SpriteFont Font;

		public Color Color;

		public Texture2D Image;

		public float Scale;

		/// <summary>
		/// Keeps Text as it was at construction, even if Text is changed later.
		/// </summary>
		public string Original
		{
			get { return OriginalText; }
		}

		public dialogueSentence(string Text_, SpriteFont Font_, Color Color_, Texture2D Image_ = null, float Scale_ = .25f)
		{
			Text = Text_;
			Font = Font_;
			Color = Color_;
			Image = Image_;
			OriginalText = Text;
			Scale = Scale_;
		}
	}
}
