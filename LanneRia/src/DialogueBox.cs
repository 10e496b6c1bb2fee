/*
 * Runs a typewriter-style dialogue box and a fading on-screen caption, both drawn around the
 * camera centre. StartText pauses the game and loads a sentence array. Each DialogueBox.Update
 * fades the box in, reveals letters into temp, plays a beep per new letter and advances or closes
 * on player input. Draw re-lays-out temp every frame, handling colour markup, forced breaks and
 * word wrapping. DialogueBoxSentence.CalculateArea repeats the same wrap rules to size each box's
 * height. ShowText is a separate caption with its own delay, fade, hold timer and optional colour
 * blend.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LanneRia
{
    public static class DialogueBox
    {
        /// <summary>
        /// The ContentBank pixel texture; Draw stretches it by textAreaSize to fill the box
        /// background.
        /// </summary>
        static Texture2D blackbox;

        static Vector2 textAreaSize;
        /// <summary>
        /// Sentences shown in order; stringIndex selects the current one and must stay below the
        /// array length whenever Draw or MakeLettersAppear reads it.
        /// </summary>
        static DialogueBoxSentence[] dialogue;

        static Vector2 letterPosition;
        static Color borderColor;
        static Color letterColor;

        /// <summary>
        /// Index into the current sentence's Words for the word being laid out; Draw recounts it
        /// from zero each frame by counting spaces.
        /// </summary>
        static int CurrentWord;

        public static bool Active { get; private set; }

        /// <summary>
        /// The revealed prefix of the current sentence's Text, markup characters included; Draw
        /// re-parses it from the start every frame.
        /// </summary>
        static string temp = "";

        /// <summary>
        /// cooldown paces letter reveal, charIndex is the next character to reveal, oldCharIndex is
        /// charIndex as of the previous Update, and stringIndex is the current sentence. StopText
        /// zeroes all four; StartText does not, so it relies on that reset.
        /// </summary>
        static int cooldown = 0;
        static int charIndex = 0;
        static int oldCharIndex = 0;
        static int stringIndex = 0;

        /// <summary>
        /// Active colour mode: 0 for the sentence's own colour, 1 to 5 for the markup colours
        /// picked in Draw.
        /// </summary>
        static byte ColorSwitch = 0;

        public static bool InShop = false;

        /// <summary>
        /// Fade level of the whole box from 0 to 1, moved by 0.06 per Update.
        /// </summary>
        static float alpha = 0f;

        public static void Initialize()
        {
            blackbox = ContentBank.instance.pixel;
            letterPosition = Vector2.Zero;

            ColorSwitch = 0;
            Active = false;

            textAreaSize = new Vector2(180, 96);
            alpha = 0f;
        }

        /// <summary>
        /// Needs a non-empty array, because the first sentence's TextAreaSize is read at once. A
        /// border equal to default(Color), which is transparent black, falls back to DarkOrange.
        /// Creatures in the current room lose knockback and horizontal velocity and the game is
        /// paused while text is shown.
        /// </summary>
        public static void StartText(DialogueBoxSentence[] dialogue_, Color border = new Color())
        {
            if (border == default(Color))
                borderColor = Color.DarkOrange;
            else
                borderColor = border;
            temp = "";
            dialogue = dialogue_;
            letterPosition = Vector2.Zero;
            ColorSwitch = 0;
            Active = true;
            CurrentWord = 0;
            alpha = 0f;

            textAreaSize = dialogue[0].TextAreaSize;

            foreach (LanneRia.GameObjects.Creature c in RoomManager.CurrentCreatures())
            {
                c.ResetKnockback();
                c.Velocity.X = 0f;
            }
            GameManager.pause = true;
            GameManager.GetPlayer().DialogStarted();
        }
        public static void StopText()
        {
            // Resets the reveal state that StartText leaves alone, so the next dialogue starts
            // from its first sentence and first letter.
            stringIndex = oldCharIndex = charIndex = cooldown = 0;

            Active = false;
            GameManager.pause = false;
            // While GameManager.shopping is true, the game stays paused after the dialogue closes.
            if (GameManager.shopping == true)
            {
                GameManager.pause = true;
            }
        }

        public static void Update()
        {
            // When inactive the box only fades out; Draw keeps drawing until alpha reaches 0.
            if (!Active)
            {
                alpha -= 0.06f;
                if (alpha < 0)
                    alpha = 0;
                return;
            }
            alpha += 0.06f;

            // Text only advances once the fade-in is complete. From 0, alpha passes 1 on the 17th
            // Update (17 × 0.06 = 1.02) and is clamped. Every later Update clamps it again and
            // falls through to DoDaText.
            if (alpha > 1f)
                alpha = 1f;
            else
                return;

            DoDaText();

            // A beep plays on each Update in which charIndex moved on. With jump held, letters
            // come twice as often, so only odd indices beep.
            if (temp != "" && oldCharIndex != charIndex)
            {
                if (!PlayerInput.jump.held)
                    AudioManager.PlaySound("Beep", RNG.GetF(0.15f, 0.16f));
                else
                {
                    if (charIndex % 2 == 1)
                        AudioManager.PlaySound("Beep", RNG.GetF(0.15f, 0.16f));
                }
            }

            oldCharIndex = charIndex;
        }

        /// <summary>
        /// Order matters: ChangeSentence may push stringIndex past the last sentence. The length
        /// check right after it calls StopText, which resets stringIndex to 0 before Draw next
        /// indexes dialogue.
        /// </summary>
        static void DoDaText()
        {
            MakeLettersAppear();

            ChangeSentence();

            if (PlayerInput.start.pressed)
                StopText();

            if (stringIndex >= dialogue.Length)
                StopText();

        }
        /// <summary>
        /// Reveals one character once cooldown reaches 3. Cooldown rises by 1 per Update, or by 2
        /// while jump is held. So a letter appears every third Update normally (1, 2, 3) and every
        /// second Update with jump held (2, 4).
        /// </summary>
        static void MakeLettersAppear()
        {
            if (temp != dialogue[stringIndex].Text)
            {
                if (charIndex < dialogue[stringIndex].Text.Length)
                {
                    cooldown += 1;

                    if (PlayerInput.jump.held)
                        cooldown += 1;

                    if (cooldown >= 3)
                    {
                        cooldown = 0;
                        temp += dialogue[stringIndex].Text[charIndex];


                        charIndex++;
                    }

                    // Light attack reveals the whole sentence at once. charIndex is set to the
                    // last index, which triggers a beep when it differs from the previous index.
                    if (PlayerInput.attackLight.pressed)
                    {
                        temp = dialogue[stringIndex].Text;
                        charIndex = temp.Length - 1;
                    }
                }
            }
        }
        /// <summary>
        /// Jump advances only when the sentence is fully shown; while letters are still appearing,
        /// holding jump only speeds them up. The next sentence's TextAreaSize is copied only when
        /// one exists, leaving the end-of-dialogue case to DoDaText.
        /// </summary>
        static void ChangeSentence()
        {
            if (PlayerInput.jump.pressed && temp == dialogue[stringIndex].Text)
            {
                stringIndex += 1;
                temp = "";
                charIndex = 0;
                if (stringIndex < dialogue.Length)
                    textAreaSize = dialogue[stringIndex].TextAreaSize;
            }
        }
        /// <summary>
        /// The box is centred on the camera and raised 40 units. Markup characters change colour or
        /// break the line without being drawn. Words that would pass maxX, 4 units inside the right
        /// edge, move to a new line.
        /// </summary>
        public static void Draw(SpriteBatch spriteBatch)
        {
            if (alpha <= 0f)
                return;

            Vector2 p = Camera.CameraPosition - textAreaSize * 0.5f;
            p.Y -= 40;

            // Background fill at 20% of the fade alpha, then a border rectangle slightly larger
            // than the fill.
            spriteBatch.Draw(blackbox, p, null, new Color(Color.LightCyan, 0.2f * alpha), 0, Vector2.Zero, textAreaSize, SpriteEffects.None, 0f);
            Debug.DrawBorderRect(spriteBatch, new LanneRia.Colliders.Rect(p - Vector2.One, p + textAreaSize + Vector2.One * 2f), 2, new Color(borderColor, alpha));

            float maxX = p.X + textAreaSize.X - 4;

            Vector2 textPosition = p + new Vector2(5, 3);
            letterPosition = Vector2.Zero;
            // Colour and word state restart here because they are rebuilt from the start of temp
            // on every call.
            letterColor = dialogue[stringIndex].Color;
            ColorSwitch = 0;
            CurrentWord = 0;

            float thisLineWidth = 0f;
            string s = "";
            for (int i = 0; i < temp.Length; i++)
            {
                switch (temp[i])
                {
                    // Each markup character toggles its own mode: the same character again returns
                    // to the sentence colour, while a different one switches straight to its own
                    // colour. For example, "<a<b" draws b in the sentence colour, while "<a>b"
                    // draws a in red and b in green.
                    case '<': ColorSwitch = (ColorSwitch == 1) ? (byte)0 : (byte)1; continue;
                    case '>': ColorSwitch = (ColorSwitch == 2) ? (byte)0 : (byte)2; continue;
                    case '_': ColorSwitch = (ColorSwitch == 3) ? (byte)0 : (byte)3; continue;
                    case '^': ColorSwitch = (ColorSwitch == 4) ? (byte)0 : (byte)4; continue;
                    case '~': ColorSwitch = (ColorSwitch == 5) ? (byte)0 : (byte)5; continue;

                    //Enforced line break
                    case '|':
                        // Forced break: the column state resets and y drops by one line, the
                        // scaled height of a space.
                        s = "";
                        textPosition.X = p.X + 5f;
                        textPosition.Y += dialogue[stringIndex].Font.MeasureString(" ").Y * dialogue[stringIndex].Scale;
                        letterPosition = Vector2.Zero;
                        thisLineWidth = 0f;
                        continue;
                    default: break;
                }

                switch (ColorSwitch)
                {
                    case 0:
                        letterColor = dialogue[stringIndex].Color;
                        break;
                    case 1:
                        letterColor = Color.Red;
                        break;
                    case 2:
                        letterColor = new Color(60, 220, 45, 0xFF);
                        break;
                    case 3:
                        letterColor = Color.Blue;
                        break;
                    case 4:
                        letterColor = Color.Yellow;
                        break;
                    case 5:
                        letterColor = Color.White;
                        break;
                    default:
                        letterColor = dialogue[stringIndex].Color;
                        break;
                }


                // A space ends the current word: s, the part of the word reached so far, is
                // cleared and CurrentWord advances. It is clamped to the last entry of Words so
                // extra spaces cannot index past it. Words is filled only by InitializeWords,
                // which must have run on the sentence.
                if (i > 0)
                {
                    if (temp[i] == ' ')
                    {
                        s = "";
                        CurrentWord += 1;
                        if (CurrentWord >= dialogue[stringIndex].Words.Length)
                            CurrentWord = dialogue[stringIndex].Words.Length - 1;
                    }
                    else
                        s += temp[i];
                }

                // letterPosition holds the previous letter's advance, so the pen moves before this
                // letter is drawn.
                textPosition += letterPosition;

                // Estimates where the current word started by subtracting the font's measure of s,
                // then tests whether the whole scaled word would pass maxX. Because CurrentWord
                // already advanced on a space, the test made at a space checks the following word.
                float nextLetterPosX = textPosition.X + thisLineWidth - dialogue[stringIndex].Font.MeasureString(s).X;

                float currentWordWidth = dialogue[stringIndex].Font.MeasureString(dialogue[stringIndex].Words[CurrentWord]).X * dialogue[stringIndex].Scale;

                bool newline = false;
                if (nextLetterPosX + currentWordWidth > maxX)
                {
                    textPosition.X = p.X + 5f;
                    textPosition.Y += dialogue[stringIndex].Font.MeasureString(" ").Y * dialogue[stringIndex].Scale;
                    newline = true;
                }


                // Sentences with Scale under 0.2 pass 0.7 instead of 1 as the letter-scale
                // argument. The outline is black at half the fade alpha while fading and opaque
                // once alpha is 1.
                float letterScale = dialogue[stringIndex].Scale < 0.2f ? 0.7f : 1f;
                FunctionDump.DrawTextWithOutline(spriteBatch, dialogue[stringIndex].Font, temp[i].ToString(), textPosition,
                    new Color(letterColor, alpha), new Color(Color.Black, alpha < 1f ? alpha * .5f : 1f), letterScale, dialogue[stringIndex].Scale);

                // After a wrap the next letter starts at the line start. Otherwise the advance is
                // the letter's scaled width plus 0.5, and thisLineWidth collects those 0.5 gaps
                // for the wrap estimate.
                if (newline)
                {
                    letterPosition = Vector2.Zero;
                    thisLineWidth = 0f;
                }
                else
                {
                    letterPosition.X = dialogue[stringIndex].Font.MeasureString(temp[i].ToString()).X * dialogue[stringIndex].Scale;
                    letterPosition.X += .5f;

                    thisLineWidth += 0.5f;
                }
            }
        }
    }

    /// <summary>
    /// One page of dialogue: marked-up text, its style, and a box size whose height CalculateArea
    /// fits to the wrapped text. Orig keeps the text as first given.
    /// </summary>
    public class DialogueBoxSentence
    {
        public string Text, Orig;
        public string[] Words;
        public SpriteFont Font;
        public Color Color;
        public float Scale;

        public Vector2 TextAreaSize;

        public Texture2D Image;
        public Vector2 ImageOffset;

        public DialogueBoxSentence(string Text_, SpriteFont Font_, Color Color_, float Scale_ = 0.25f, Texture2D Image_ = null, Vector2 ImageOffset_ = new Vector2())
        {
            Text = Text_;
            Orig = Text;
            Font = Font_;
            Color = Color_;
            Scale = Scale_;

            // The width of 180 stays fixed; only the height is changed, by CalculateArea.
            TextAreaSize = new Vector2(180, 96);

            Image = Image_;
            ImageOffset = (ImageOffset_ == default(Vector2)) ? Vector2.Zero : ImageOffset_;
        }
        /// <summary>
        /// Draw and CalculateArea measure Words[CurrentWord] to decide wrapping, so this must run
        /// once Text is final and before the sentence is drawn. It splits on spaces, runs each
        /// piece through FunctionDump.ReplacePattern for every markup character, then recomputes
        /// the height.
        /// </summary>
        public void InitializeWords()
        {
            Words = Text.Split(' ');
            for (int i = 0; i < Words.Length; i++)
            {
                Words[i] = FunctionDump.ReplacePattern(Words[i], @"<", "");
                Words[i] = FunctionDump.ReplacePattern(Words[i], @">", "");
                Words[i] = FunctionDump.ReplacePattern(Words[i], @"_", "");
                Words[i] = FunctionDump.ReplacePattern(Words[i], @"^", "");
                Words[i] = FunctionDump.ReplacePattern(Words[i], @"~", "");
            }


            CalculateArea();
        }
        /// <summary>
        /// Applies DialogueBox.Draw's wrap rules without drawing. It counts one line height for the
        /// first line and one more for each forced or automatic break. The wrap test compares
        /// against maxX from the same camera-based origin, so the camera position does not change
        /// the count. Example: if a space measures 40 high at Scale 0.25, each line is 10, so three
        /// lines give 30 + 6 = 36.
        /// </summary>
        void CalculateArea()
        {
            Vector2 p = Camera.CameraPosition - TextAreaSize * 0.5f;
            p.Y -= 40;

            float maxX = p.X + TextAreaSize.X - 4;

            Vector2 textPosition = p + new Vector2(5, 3);
            Vector2 letterPosition = Vector2.Zero;
            int CurrentWord = 0;

            string s = "";

            float Height = Font.MeasureString(" ").Y * Scale;
            float thisLineWidth = 0f;

            for (int i = 0; i < Text.Length; i++)
            {
                if (Text[i] == '|')
                {
                    //Enforced line break
                    s = "";
                    textPosition.X = p.X + 5f;
                    textPosition.Y += Font.MeasureString(" ").Y * Scale;
                    Height += Font.MeasureString(" ").Y * Scale;
                    letterPosition = Vector2.Zero;
                    thisLineWidth = 0f;
                }
                else
                {
                    if (i > 0)
                    {
                        if (Text[i] == ' ')
                        {
                            s = "";
                            CurrentWord += 1;
                            if (CurrentWord >= Words.Length)
                                CurrentWord = Words.Length - 1;
                        }
                        else
                            s += Text[i];
                    }

                    textPosition += letterPosition;

                    float nextLetterPosX = textPosition.X + thisLineWidth - Font.MeasureString(s).X;

                    float currentWordWidth = Font.MeasureString(Words[CurrentWord]).X * Scale;

                    bool newline = false;
                    if (nextLetterPosX + currentWordWidth > maxX)
                    {
                        textPosition.X = p.X + 5f;
                        textPosition.Y += Font.MeasureString(" ").Y * Scale;
                        Height += Font.MeasureString(" ").Y * Scale;
                        newline = true;
                    }

                    if (newline)
                    {
                        letterPosition = Vector2.Zero;
                        thisLineWidth = 0f;
                    }
                    else
                    {
                        letterPosition.X = Font.MeasureString(Text[i].ToString()).X * Scale;
                        letterPosition.X += .5f;

                        thisLineWidth += 0.5f;
                    }
                }
            }
            TextAreaSize.Y = Height + 6f;
        }

    }

    /// <summary>
    /// One line of large outlined text above the camera centre that waits, fades in, holds for a
    /// timer and fades out. SetText starts it, SetColorLerp may add a colour blend, and Update must
    /// run each frame for it to progress.
    /// </summary>
    public static class ShowText
    {
        static float showAlpha;
        /// <summary>
        /// True while the text is delayed, fading or holding; Update and Draw do nothing otherwise.
        /// showingFinished switches Update to fading out.
        /// </summary>
        static bool showingAreaName = false;
        static bool showingFinished = false;
        static string showText;
        /// <summary>
        /// Hold length in Updates, counted only while showAlpha is full.
        /// </summary>
        static int showTimer = 210;
        static float showScale = 0.45f;

        static Color showColor;
   
        static Vector2 showOffset;

        /// <summary>
        /// Updates to wait before the fade-in starts.
        /// </summary>
        static int delayed = 0;


        /// <summary>
        /// Optional blend from showColorStart to showColorLerp. It starts once showTimer falls to
        /// colorLerpStart and advances by colorLerpSpeed per Update.
        /// </summary>
        static bool colorLerp = false;
        static int colorLerpStart;
        static float colorLerpSpeed;
        static float colorLerpAmount;
        static Color showColorLerp;

        static Color showColorStart;

        public static void Initialize()
        {
            showScale = 0.45f;
            showText = "";
            showOffset = Vector2.Zero;
            showColor = Color.White;
            colorLerp = false;
            StopText();
        }

        /// <summary>
        /// A timer of 0 or less calls StopText, which marks the text finished at zero alpha, so
        /// Update ends it on the next step without showing it. colorLerp is cleared here, so
        /// SetColorLerp must be called after SetText.
        /// </summary>
        public static void SetText(string text, float scale = 0.45f, Color color = default(Color), Vector2 offset = default(Vector2), int timer = 210, int delay = 0)
        {
            showText = text;
            showScale = scale;
            showingFinished = false;
            showingAreaName = true;
            showAlpha = 0f;
            showTimer = timer;

            delayed = delay;

            if (showTimer <= 0)
                StopText();

            if (color == default(Color))
                color = Color.White;
            showColor = color;

            colorLerp = false;

            showOffset = offset != default(Vector2) ? offset : Vector2.Zero;

            showColorStart = showColor;
        }

        public static void SetColorLerp(Color lerpColor, int start, float speed)
        {
            colorLerp = true;
            showColorLerp = lerpColor;
            colorLerpStart = start;
            colorLerpSpeed = speed;
            colorLerpAmount = 0f;
        }

        /// <summary>
        /// Without instantStop the text fades out from its current alpha at the normal rate; with
        /// it the text vanishes at once. Either way any remaining delay is dropped.
        /// </summary>
        public static void StopText(bool instantStop = false)
        {
            showTimer = 0;
            showingFinished = true;
            delayed = 0;

            if (instantStop)
            {
                showAlpha = 0f;
                showingAreaName = false;
                showingFinished = false;
            }
        }

        
        public static void Update()
        {
            if (showingAreaName)
            {
                if (delayed > 0)
                {
                    delayed--;
                    return;
                }

                // Fade-out at 0.02 per Update, about 50 Updates from full. At zero the timer is
                // restored to its 210 default.
                if (showingFinished)
                {
                    showAlpha -= 0.02f;
                    if (showAlpha <= 0f)
                    {
                        showAlpha = 0f;
                        showingAreaName = false;
                        showingFinished = false;
                        showTimer = 210;
                    }
                }
                else
                {
                    // Fade-in at 0.02 per Update; the hold timer only counts once alpha is 1. With
                    // the defaults that is about 50 Updates in, 210 holding and 50 out.
                    showAlpha += 0.02f;
                    if (showAlpha >= 1f)
                    {
                        showAlpha = 1f;
                        showTimer -= 1;
                        // Example: with colorLerpStart 60 and speed 0.05, the colour reaches the
                        // target 20 Updates after the timer drops to 60.
                        if (colorLerp && showTimer <= colorLerpStart)
                        {
                            colorLerpAmount += colorLerpSpeed;
                            if (colorLerpAmount > 1f)
                                colorLerpAmount = 1f;

                            showColor = Color.Lerp(showColorStart, showColorLerp, colorLerpAmount);
                        }


                        if (showTimer <= 0)
                        {
                            showingFinished = true;
                        }
                    }
                }
            }
        }
        public static void Draw(SpriteBatch spriteBatch)
        {
            if (showingAreaName)
            {
                // Empty text draws nothing; the outline uses 60% of the fade alpha while fading.
                if (showAlpha <= 0f || showText == "")
                    return;
                FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, showText, Camera.CameraPosition + new Vector2(0, -48) + showOffset, new Color(showColor, showAlpha), new Color(Color.Black, showAlpha < 1f ? showAlpha * 0.6f : showAlpha), 1f, showScale, FontOffset.CenterLeft);
            }
        }
    }
}
