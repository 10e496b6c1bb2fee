/*
 * Shows a word-wrapped text box for a sign while the player stands on the ground overlapping its
 * collider. Update sets showText directly from the player's air time and a collider overlap test,
 * fades the text alpha in or out and pulses the glow. UpdateText rebuilds the text and word list,
 * then CalculateArea runs the same character-by-character wrapping walk as DrawText, only to
 * measure the box height. DrawText later repeats that walk to draw each character, so the two
 * loops must keep the same layout rules or the box and text will not match.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
	class InteractableSign : InteractableObject
	{
		bool showText;
		float alpha;
		string orig, text;
		string[] words;
		Color mainColor;
		SpriteFont font;
		float scale;
		/// <summary>
		/// Width stays 180; CalculateArea overwrites the height every time the text changes.
		/// </summary>
		Vector2 textAreaSize = new Vector2(180, 96);
		public Texture2D sign;
		public Rectangle signBase, signGlow;
		public Color glowColor;
		public Color border;
		public float glowAlpha;
		public bool glowGrow;

		public InteractableSign(Vector2 position, int width, int height, string signText, Color color)
		{
			sign = ContentBank.instance.GetTexture("sign");
			// The base and glow are two adjacent 38x60 frames in the same sign texture.
			signBase = new Rectangle(0, 0, 38, 60);
			signGlow = new Rectangle(38, 0, 38, 60);
			Position = position;
			Width = width;
			Height = height;
			orig = signText;
			text = signText;
			mainColor = color;
			glowColor = new Color(mainColor, 1);
			glowAlpha = 1f;
			// The border is the glow colour moved 25% toward black.
			border = Color.Lerp(glowColor, Color.Black, 0.25f);
			font = ContentBank.instance.mainFont54;
			scale = 0.15f;
			indicateThatPlayerCanInteract = false;
			arrowup = ContentBank.instance.GetTexture("arrowup");
			t = 0;
			objectType = InteractableObjectType.sign;
			interactionType = InteractionType.touchCollider;
			player = GameManager.GetPlayer();

			showText = false;
			alpha = 0;
			drawZ = 0;
			// Must run after font and scale are set, because CalculateArea measures with them.
			UpdateText();
		}

		public override void Reset()
		{
			alpha = 0;
			showText = false;
			t = 0;
			glowAlpha = 1f;
			glowGrow = true;
			base.Reset();
		}

		public override void Update()
		{
			// Text shows only when the player is grounded and the colliders overlap; nothing here
			// goes through the base interaction check.
			if (player.collisions.airTime > 0 || !LanneRia.Colliders.Collision.Between(this.collider, player.worldCollider)) showText = false;
			else showText = true;
			// At 0.01 per frame the glow takes about 40 frames to go from 0.6 to 1 and 40 to come
			// back.
			if (glowGrow)
			{
				glowAlpha += 0.01f;
				if (glowAlpha >= 1) { glowAlpha = 1; glowGrow = false; }
			}
			else
			{
				glowAlpha -= 0.01f;
				if (glowAlpha <= 0.6f) { glowAlpha = 0.6f; glowGrow = true; }
			}
			if (showText)
			{
				// At 0.03 per frame a full fade in or out takes 34 frames.
				alpha += 0.03f;
				if (alpha > 1) { alpha = 1; }
			}
			else
			{
				alpha -= 0.03f;
				if (alpha < 0) { alpha = 0; }
			}
		}

		protected override void Interaction()
		{
			if (player.collisions.airTime > 0) { showText = false; }
			else { showText = true; }
		}

		public override void UpdateText()
		{
			base.UpdateText();
			// Built from orig each time, so key replacement is always applied to the untouched
			// source text.
			text = FunctionDump.ReplacePatternTiledKeys(orig);
			// Consecutive spaces give empty entries, so the word index, which advances once per
			// space, stays aligned with this array.
			words = text.Split(' ');
			CalculateArea();
		}

		private void CalculateArea()
		{
			// The box is centred on the camera and lifted 40 px; DrawText uses the same placement.
			Vector2 TopLeft = Camera.CameraPosition - textAreaSize * 0.5f;
			TopLeft.Y -= 40;
			float xMax = TopLeft.X + textAreaSize.X - 4;
			Vector2 drawPos = TopLeft + new Vector2(5, 3);
			Vector2 spaceWidth = Vector2.Zero;
			int wordListIndex = 0;
			string lastWord = "";
			// Height starts at one line; each forced or wrapped line adds another.
			float height = font.MeasureString(" ").Y * scale;
			float prevChar = 0;

			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				// A '|' forces a line break and restarts the line's spacing.
				if (ch == '|')
				{
					lastWord = "";
					drawPos.X = TopLeft.X + 5;
					drawPos.Y += font.MeasureString(" ").Y * scale;
					height += font.MeasureString(" ").Y * scale;
					spaceWidth = Vector2.Zero;
					prevChar = 0;
				}
				else
				{
					if (i > 0)
					{
						if (text[i] == ' ')
						{
							lastWord = "";
							wordListIndex++;
							// Clamped so a trailing space cannot push the index past the last
							// word.
							if (wordListIndex >= words.Length)
							{
								wordListIndex = words.Length - 1;
							}
						}
						else
						{
							lastWord += text[i].ToString();
						}
					}
					drawPos += spaceWidth;
					// Subtracts the width of the letters of the current word already placed, so
					// the whole word's width is tested against xMax.
					float compare = drawPos.X + prevChar - font.MeasureString(lastWord).X;
					float wordLength = font.MeasureString(words[wordListIndex]).X * scale;
					bool newLineCheck = false;

					// For example, with TopLeft.X at 0, xMax is 176; a compare of 150 plus a word
					// width of 30 gives 180, so the line wraps.
					if (compare + wordLength > xMax)
					{
						drawPos.X = TopLeft.X + 5;
						drawPos.Y += font.MeasureString(" ").Y * scale;
						height += font.MeasureString(" ").Y * scale;
						newLineCheck = true;
					}
					if (newLineCheck)
					{
						spaceWidth = Vector2.Zero;
						prevChar = 0;
					}
					else
					{
						// Each character advances by its scaled width plus 0.5, and prevChar grows
						// 0.5 per character until the next wrap.
						spaceWidth.X = font.MeasureString(text[i].ToString()).X * scale;
						spaceWidth.X += 0.5f; // next character starts a little further after this one finishes
						prevChar += 0.5f;
					}
				}
			}
			// Adds 6 px of padding to the measured line height.
			textAreaSize.Y = height + 6;
		}

		public Color GetLightColor()
		{
			// With SecretAlpha at 0.5 a glow of 1 becomes 0.5; at 1 it becomes 0.
			if (hidden) return new Color(Color.Black, glowAlpha - glowAlpha * RoomManager.instance.currentRoom.SecretAlpha);
			return new Color(Color.Black, glowAlpha);
		}

		protected override void DrawExtra(SpriteBatch spriteBatch)
		{
			// Dimming for hidden signs edits drawColor and glowAlpha in place, so both are saved
			// here and restored after drawing.
			byte alpha = drawColor.A;
			float glowA = glowAlpha;
			if (hidden)
			{
				// For example, A 255 with SecretAlpha 0.5 gives 127.5, stored as byte 127.
				drawColor.A = (byte)(drawColor.A - drawColor.A * RoomManager.instance.currentRoom.SecretAlpha);
				glowAlpha -= glowAlpha * RoomManager.instance.currentRoom.SecretAlpha;
			}

			if (drawColor.A > 0)
			{
				spriteBatch.Draw(sign, Position - new Vector2(3, 12), signBase, drawColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);
				spriteBatch.Draw(sign, Position - new Vector2(3, 12), signGlow, new Color(glowColor, glowAlpha), 0, Vector2.Zero, 1f, SpriteEffects.None, 0.01f);
			}
			drawColor.A = alpha;
			glowAlpha = glowA;
		}

		public override void DrawUI(SpriteBatch spriteBatch)
		{
			// Drawing continues while alpha fades out, not only while showText is true.
			if (alpha > 0f) DrawText(spriteBatch);
		}

		private void DrawText(SpriteBatch spriteBatch)
		{
			Vector2 TopLeft = Camera.CameraPosition - textAreaSize * 0.5f;
			TopLeft.Y -= 40;

			// The 1x1 pixel texture is scaled to textAreaSize to fill the background.
			spriteBatch.Draw(ContentBank.instance.pixel, TopLeft, null, new Color(Color.LightCyan, 0.1f * alpha), 0f, Vector2.Zero, textAreaSize, 0, 0);
			Debug.DrawBorderRect(spriteBatch, new Rect(TopLeft - Vector2.One, TopLeft + textAreaSize + Vector2.One * 2f), 2, new Color(border, alpha));

			float xMax = TopLeft.X + textAreaSize.X - 4;
			Vector2 drawPos = TopLeft + new Vector2(5, 3);
			Vector2 spaceWidth = Vector2.Zero;
			Color color = mainColor;
			byte mode = 0;
			int wordListIndex = 0;
			string lastWord = "";
			float prevChar = 0;

			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				switch (ch)
				{
					case ('<'):
						// Repeating the same marker returns to regular text, while a different
						// marker switches colour directly; markers are skipped, so they are
						// neither drawn nor advance the position.
						mode = (mode == 1) ? mode = 0 : (byte)1;   // alternates between 0 and 1 --- defaults to 0
						continue;
					case ('>'):
						mode = (mode == 2) ? mode = 0 : (byte)2;
						continue;
					case ('_'):
						mode = (mode == 3) ? mode = 0 : (byte)3;
						continue;
					case ('^'):
						mode = (mode == 4) ? mode = 0 : (byte)4;
						continue;
					case ('~'):
						mode = (mode == 5) ? mode = 0 : (byte)5;
						continue;
					case ('|'):
						lastWord = "";
						drawPos.X = TopLeft.X + 5;
						drawPos.Y += font.MeasureString(" ").Y * scale;
						spaceWidth = Vector2.Zero;
						prevChar = 0;
						continue;
				}
				switch (mode)
				{
					case (0):	// regular text
						color = mainColor;
						break;
					case (1):   // RED
						color = Color.Red;
						break;
					case (2):   // LIME
						color = new Color(60, 220, 45, 255);
						break;
					case (3):   // BLUE
						color = Color.Blue;
						break;
					case (4):   // YELLOW
						color = Color.Yellow;
						break;
					case (5):   // white
						color = Color.White;
						break;
				}

				if (i > 0)
				{
					if (text[i] == ' ')
					{
						lastWord = "";
						wordListIndex++;
						if (wordListIndex >= words.Length)
						{
							wordListIndex = words.Length - 1;
						}
					}
					else
					{
						lastWord += text[i].ToString();
					}
				}
				drawPos += spaceWidth;
				float compare = drawPos.X + prevChar - font.MeasureString(lastWord).X;
				float wordLength = font.MeasureString(words[wordListIndex]).X * scale;
				bool newLineCheck = false;

				if (compare + wordLength > xMax)
				{
					drawPos.X = TopLeft.X + 5;
					drawPos.Y += font.MeasureString(" ").Y * scale;
					newLineCheck = true;
				}
				// While fading, the outline uses half the text alpha; at full alpha it is opaque.
				FunctionDump.DrawTextWithOutline(spriteBatch, font, text[i].ToString(), drawPos, new Color(color, alpha), new Color(Color.Black, alpha < 1 ? alpha * 0.5f : 1), 1f, scale, FontOffset.None);
				if (newLineCheck)
				{
					spaceWidth = Vector2.Zero;
					prevChar = 0;
				}
				else
				{
					spaceWidth.X = font.MeasureString(text[i].ToString()).X * scale;
					spaceWidth.X += 0.5f; // next character starts a little further after this one finishes
					prevChar += 0.5f;
				}
			}
		}
	}
}
