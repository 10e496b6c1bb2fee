using LanneRia.Colliders;
using LanneRia.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Squared.Tiled;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xna = Microsoft.Xna.Framework;

namespace LanneRia
{
    public static class FunctionDump
    {
        public static string ReplacePattern(this string textToReplace, string pattern, string replace)
        {
            // Plain ordinal replacement of every occurrence; returns a new string, so the caller
            // must use the return value.
            textToReplace = textToReplace.Replace(pattern, replace);
            return textToReplace;
        }

        public static string RemoveLetters(this string textToReplace)
        {
            // Keeps only the ASCII digits 0 to 9, so signs, decimal points and spaces go as well,
            // e.g. "HP-12.5a" becomes "125".
            textToReplace = Regex.Replace(textToReplace, @"[^0-9]", "");
            return textToReplace;
        }

        public static string RemoveNumbers(string textToReplace)
        {
            // Strips each of the ten digits in turn; all other characters, including '-' and '.',
            // stay, e.g. "Door12B" becomes "DoorB".
            textToReplace = textToReplace.Replace("0", "").Replace("1", "").Replace("2", "").Replace("3", "").Replace("4", "").Replace("5", "").Replace("6", "").Replace("7", "").Replace("8", "").Replace("9", "");
            return textToReplace;
        }

        public static string ReplaceInputPatternKeyboard(this string textToReplace)
        {
            // Removes the "Oem" prefix first, so "OemMinus" shows as "Minus" before the Left/Right
            // shortening runs.
            textToReplace = textToReplace.Replace("Oem", "");
            // A bare "Left" stays whole because a lone "L" would be unclear; any longer text
            // containing "Left", such as "LeftShift", becomes "LShift".
            if (textToReplace != "Left")
            {
                textToReplace = textToReplace.Replace("Left", "L");
            }
            // Checked against the string as already changed by the Left step; a bare "Right"
            // stays, while "RightControl" becomes "RControl".
            if (textToReplace != "Right")
            {
                textToReplace = textToReplace.Replace("Right", "R");
            }
            return textToReplace;
        }

        public static string ReplaceInputPatternPad(this string textToReplace)
        {
            // Shortens gamepad names to the usual pad labels; the thumbstick entries add a
            // trailing space so the following word stays apart, e.g. "LeftThumbstick" followed by
            // "Down" gives "LS Down".
            textToReplace = textToReplace.Replace("LeftThumbstick", "LS ")
                .Replace("RightThumbStick", "RS ")
                .Replace("LeftTrigger", "LT")
                .Replace("RightTrigger", "RT")
                .Replace("LeftShoulder", "LB")
                .Replace("RightShoulder", "RB");
            return textToReplace;
        }

        public static string ReplacePatternTiledKeys(string textToReplace)
        {
            // HOWTODASH is replaced first because its expansion contains the DASHRKEY and DASHLKEY
            // tokens, which the later replacements in this same chain then fill in; moving it
            // further down would leave those tokens raw. The *KEY tokens pick the pad button or
            // keyboard key depending on PlayerInput.IsUsingGamepad, whereas the *BUTTON tokens
            // always show the pad button.
            textToReplace = textToReplace.Replace("HOWTODASH", "按DASHRKEY/DASHLKEY冲刺。")
                .Replace("JUMPKEY", PlayerInput.IsUsingGamepad ? PlayerInput.jump.PadButton.ToString() : PlayerInput.jump.Key.ToString())
                .Replace("LIGHTKEY", PlayerInput.IsUsingGamepad ? PlayerInput.attackLight.PadButton.ToString() : PlayerInput.attackLight.Key.ToString())
                .Replace("HEAVYKEY", PlayerInput.IsUsingGamepad ? PlayerInput.attackHeavy.PadButton.ToString() : PlayerInput.attackHeavy.Key.ToString())
                .Replace("DASHRKEY", PlayerInput.IsUsingGamepad ? PlayerInput.dashR.PadButton.ToString() : PlayerInput.dashR.Key.ToString())
                .Replace("DASHLKEY", PlayerInput.IsUsingGamepad ? PlayerInput.dashL.PadButton.ToString() : PlayerInput.dashL.Key.ToString())
                .Replace("SUBKEY", PlayerInput.IsUsingGamepad ? PlayerInput.sub.PadButton.ToString() : PlayerInput.sub.Key.ToString())
                .Replace("JUMPBUTTON", PlayerInput.jump.PadButton.ToString())
                .Replace("LIGHTBUTTON", PlayerInput.attackLight.PadButton.ToString())
                .Replace("HEAVYBUTTON", PlayerInput.attackHeavy.PadButton.ToString())
                .Replace("DASHRBUTTON", PlayerInput.dashR.PadButton.ToString())
                .Replace("DASHLBUTTON", PlayerInput.dashL.PadButton.ToString())
                .Replace("SUBBUTTON", PlayerInput.sub.PadButton.ToString());
            // The shorteners run over the whole text, not only over the inserted names, so an
            // "Oem", "Left" or "Right" in the surrounding words is shortened too, unless the
            // entire text is exactly "Left" or "Right".
            textToReplace = ReplaceInputPatternPad(textToReplace);
            textToReplace = ReplaceInputPatternKeyboard(textToReplace);
            return textToReplace;
        }

        public static string ReplaceUnsupportedChars(SpriteFont font, string input, string replaceString = "")
        {
            string replaced = "";

            // A null input returns null rather than an empty string, so callers that draw the
            // result must still handle null.
            if (input == null)
            {
                return null;
            }

            // Each character is kept only if the font has a glyph for it; carriage return and line
            // feed are kept even without glyphs so line breaks survive. Anything else becomes
            // replaceString, which by default is empty and so drops the character, e.g. "a€b" with
            // a font lacking € gives "ab", or "a?b" when replaceString is "?".
            foreach (char c in input)
            {
                if (font.Characters.Contains(c) || c == '\r' || c == '\n')
                {
                    replaced += c;
                }
                else
                {
                    replaced += replaceString;
                }
            }

            return replaced;
        }

        public static string ReverseString(string string2reverse)
        {
            // Reverses by UTF-16 code unit, so a string "abc" becomes "cba".
            char[] charArray = string2reverse.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        public static string ReverseStringDreamDojo(string string2reverse)
        {
            // Reverses like ReverseString and then, only while the player faces left, swaps every
            // 'L' with 'R' and back, e.g. "LLR" reverses to "RLL" and becomes "LRR" when facing
            // left. GameManager.GetPlayer() is read for each character, so a player must exist
            // whenever this runs on a non-empty string.
            char[] charArray = string2reverse.ToCharArray();
            Array.Reverse(charArray);
            for (int i = 0; i < charArray.Length; i++)
            {
                if (!GameManager.GetPlayer().facingRight)
                {
                    if (charArray[i] == 'L')
                    {
                        charArray[i] = 'R';
                    }
                    else if (charArray[i] == 'R')
                    {
                        charArray[i] = 'L';
                    }
                }
            }
            return new string(charArray);
        }

        /// <summary>
        /// Parses a Tiled color written as eight hex digits in alpha-red-green-blue order, with or
        /// without a leading '#'. Example: "#FF102030" becomes "FF102030", then "FF-10-20-30", then
        /// bytes 255, 16, 32, 48, and so Color(R 16, G 32, B 48, A 255).
        /// </summary>
        public static Xna.Color ColorFromTiledProperty(string ColorHex)
        {
            ColorHex = FunctionDump.ReplacePattern(ColorHex, "#", "");

            string hex = "";
            // Before characters 2, 4 and 6 a dash is inserted so the later Split yields two-digit
            // groups; characters past the eighth are not split further.
            for (int i = 0; i < ColorHex.Length; i++)
            {
                switch (i)
                {
                    case 2:
                    case 4:
                    case 6:
                        hex += "-";
                        break;
                    default:
                        break;
                }
                hex += ColorHex[i].ToString().ToUpper();
            }

            // Convert.ToByte with base 16 throws FormatException on non-hex text; with fewer than
            // eight digits there are fewer than four groups and indexing rgb[3] throws.
            byte[] rgb = hex.Split('-').Select(x => Convert.ToByte(x, 16)).ToArray();
            // The first group is alpha, so it is passed last to the Color constructor, which takes
            // red, green, blue, alpha.
            return new Xna.Color(rgb[1], rgb[2], rgb[3], rgb[0]);
        }

        public static Xna.Color ColorFromTiledProperty(Squared.Tiled.Object o, Xna.Color defaultColor)
        {
            // "Color" is tried before "color"; when both keys exist, the lower-case one is
            // ignored.
            if (o.Properties.ContainsKey("Color"))
            {
                return FunctionDump.ColorFromTiledProperty(o.Properties["Color"]);
            }
            else if (o.Properties.ContainsKey("color"))
            {
                return FunctionDump.ColorFromTiledProperty(o.Properties["color"]);
            }
            return defaultColor;
        }

        /// <summary>
        /// Same hex format as above, read from a map-level property; with no such key the default,
        /// transparent black unless given, is returned.
        /// </summary>
        public static Xna.Color ColorFromTiledProperty(Squared.Tiled.Map m, string property, Xna.Color defaultColor = default)
        {
            if (m.Properties.ContainsKey(property))
            {
                return FunctionDump.ColorFromTiledProperty(m.Properties[property]);
            }
            return defaultColor;
        }

        public static Xna.Color ColorFromTiledProperty(Squared.Tiled.Object o, string property, Xna.Color defaultColor = default)
        {
            if (o.Properties.ContainsKey(property))
            {
                return FunctionDump.ColorFromTiledProperty(o.Properties[property]);
            }
            return defaultColor;
        }

        /// <summary>
        /// Argument order is min, value, max rather than the usual value first: Clamp(0, 5, 3)
        /// returns 3 and Clamp(0, -1, 3) returns 0. If min exceeds max, the min test wins.
        /// </summary>
        public static float Clamp(float min, float x, float max)
        {
            if (x < min)
            {
                return min;
            }
            if (x > max)
            {
                return max;
            }
            return x;
        }
        
        /// <summary>
        /// Intersects segment v1s→v1e with segment v2s→v2e. On failure vec is left at v1s, so
        /// callers must read it only when true is returned.
        /// </summary>
        public static bool LinesIntersect(Xna.Vector2 v1s, Xna.Vector2 v1e, Xna.Vector2 v2s, Xna.Vector2 v2e, out Xna.Vector2 vec)
        {
            vec = v1s;

            float epsilon = 0.0000001f;
            Xna.Vector2 v1v2 = v1e - v1s;
            Xna.Vector2 v2v2 = v2e - v2s;
            Xna.Vector2 B2A2 = v2s - v1s;

            // v1xv2 is zero when the segments are parallel or collinear, and it is the shared
            // denominator of both parameters below.
            float v1xv2 = CrossProduct(v1v2, v2v2);
            float B2A2xB1B2 = CrossProduct(B2A2, v1v2);

            if (System.Math.Abs(v1xv2) <= epsilon && System.Math.Abs(v1xv2) > epsilon)
                return false;
            else
            {
                // t2 is the position of the crossing along the first segment and t3 along the
                // second, each 0 at the start and 1 at the end. Example: (0,0)-(2,0) against
                // (1,-1)-(1,1) gives v1xv2 = 4, t2 = 2/4 = 0.5 and t3 = 2/4 = 0.5, so vec is
                // (1,0).
                float t2 = CrossProduct(B2A2, v2v2) / v1xv2;
                float t3 = B2A2xB1B2 / v1xv2;
                // Parallel segments fail on the first term, so the infinite or NaN parameters from
                // dividing by a near-zero value are never used. The bounds are inclusive, so
                // segments that only touch at an endpoint count as intersecting.
                if (System.Math.Abs(v1xv2) > epsilon && 0.0f <= t2 && t2 <= 1.0f && 0.0f <= t3 && t3 <= 1.0f)
                {
                    vec = v1s + t2 * v1v2;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Convenience overload for callers that do not need the surface normal; it discards it.
        /// </summary>
        public static bool RaycastAgainstRect(Rect r, Xna.Vector2 pos, Xna.Vector2 end, out Xna.Vector2 colRes)
        {
            Xna.Vector2 n;
            return RaycastAgainstRect(r, pos, end, out colRes, out n);
        }
        public static bool RaycastAgainstRect(Rect r, Xna.Vector2 pos, Xna.Vector2 end, out Xna.Vector2 colRes, out Xna.Vector2 surfN)
        {
            List<Xna.Vector2> interactions = new List<Xna.Vector2>();
            colRes = Xna.Vector2.Zero;
            // Holds a squared distance, so only hits nearer than 1000 units to pos can replace
            // colRes.
            float dist = 1000000;

            surfN = Xna.Vector2.Zero;

            Xna.Vector2 vec;
            //surfaces
            Xna.Vector2[] corners = { r.getBottomLeftCorner,
                r.getBottomRightCorner, r.getTopRightCorner,
                r.getTopLeftCorner};
            //we need to check if rect crosses the r.
            for (int corNum = 0; corNum < 4; corNum++)
            {
                // Wraps index 3 back to 0 so the fourth edge closes the rectangle.
                int corNumUse = (corNum + 1) % 4;
                if (LinesIntersect(pos, end, corners[corNum], corners[corNumUse], out vec))
                {
                    //collided!
                    interactions.Add(vec);
                    // Squared length avoids a square root and ranks hits the same way as the real
                    // distance.
                    float dd = (vec - pos).LengthSquared();
                    // Strict less-than keeps the earlier edge on ties, so a segment passing
                    // exactly through a corner reports the normal of the lower-numbered edge.
                    if (dd < dist)
                    {
                        //save min coll
                        dist = dd;
                        colRes = vec;
                        // Edge index picks the normal: 0 (bottom) gives (0,1), 1 (right) gives
                        // (1,0), 2 (top) gives (0,-1) and 3 (left) gives (-1,0).
                        switch (corNum)
                        {
                            case 0:
                                surfN = new Xna.Vector2(0, 1);
                                break;
                            case 1:
                                surfN = new Xna.Vector2(1, 0);
                                break;
                            case 2:
                                surfN = new Xna.Vector2(0, -1);
                                break;
                            case 3:
                                surfN = new Xna.Vector2(-1, 0);
                                break;
                            default:
                                surfN = new Xna.Vector2(1, 0);
                                break;
                        }
                    }
                }
            }

            // The result only says whether any edge was crossed; a segment that starts and ends
            // wholly inside the rect crosses no edge and returns false.
            if (interactions.Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        //tiled properties
        public static bool BoolFromTiledProperty(Squared.Tiled.Object o, string property, bool defaultValue = false)
        {
            // Case-insensitive, so "True", "TRUE" and "true" all give true; any other text, such
            // as "1" or "yes", gives false rather than the default. The default applies only when
            // the key is missing.
            if (o.Properties.ContainsKey(property))
            {
                return o.Properties[property].ToUpper() == "TRUE";
            }
            return defaultValue;
        }

        public static float FloatFromTiledProperty(Squared.Tiled.Object o, string property, float defaultValue = 0)
        {
            if (o.Properties.ContainsKey(property))
            {
                // Parsing is left to RNG.FloatFromString; the default is used only when the key is
                // absent, not when its text is malformed.
                return RNG.FloatFromString(o.Properties[property]);
            }
            return defaultValue;
        }

        public static float FloatFromTiledProperty(Squared.Tiled.Map m, string property, float defaultValue = 0)
        {
            if (m.Properties.ContainsKey(property))
            {
                return RNG.FloatFromString(m.Properties[property]);
            }
            return defaultValue;
        }

        public static byte ByteFromTiledProperty(Squared.Tiled.Object o, string property, byte defaultValue = 0)
        {
            if (o.Properties.ContainsKey(property))
            {
                return RNG.ByteFromString(o.Properties[property]);
            }
            return defaultValue;
        }

        public static int IntFromTiledProperty(Squared.Tiled.Object o, string property, int defaultValue = 0)
        {
            if (o.Properties.ContainsKey(property))
            {
                // Parsed by RNG.IntFromString with 0 as its second argument; defaultValue is used
                // only when the key is absent.
                return RNG.IntFromString(o.Properties[property], 0);
            }
            return defaultValue;
        }

        public static int IntFromTiledProperty(Squared.Tiled.Map m, string property, int defaultValue = 0)
        {
            if (m.Properties.ContainsKey(property))
            {
                return RNG.IntFromString(m.Properties[property], 0);
            }
            return defaultValue;
        }
        
        /// <summary>
        /// Map-level counterpart of the object byte reader; same absent-key rule.
        /// </summary>
        public static byte ByteFromTiledProperty(Squared.Tiled.Map m, string property, byte defaultValue = 0)
        {
            if (m.Properties.ContainsKey(property))
            {
                return RNG.ByteFromString(m.Properties[property]);
            }
            return defaultValue;
        }

        public static bool HasProperty(Squared.Tiled.Object o, string property)
        {
            return o.Properties.ContainsKey(property);
        }

        /// <summary>
        /// Returns the raw text, unparsed; an absent key gives defaultValue, by default an empty
        /// string.
        /// </summary>
        public static string StringFromTiledProperty(Squared.Tiled.Object o, string property, string defaultValue = "")
        {
            if (o.Properties.ContainsKey(property))
            {
                return o.Properties[property];
            }
            return defaultValue;
        }

        public static string StringFromTiledProperty(Squared.Tiled.Map m, string property, string defaultValue = "")
        {
            if (m.Properties.ContainsKey(property))
            {
                return m.Properties[property];
            }
            return defaultValue;
        }

        /// <summary>
        /// When the key is missing, the result is a one-element array holding an empty string
        /// rather than an empty array, so callers can read index 0 without a length check.
        /// </summary>
        public static string[] StringFromTiledProperty(Squared.Tiled.Object o, string property, char split = ':')
        {
            if (o.Properties.ContainsKey(property))
            {
                return o.Properties[property].Split(split);
            }
            return new string[] { "" };
        }

        /// <summary>
        /// Builds dialogue from keys "sentence0", "sentence1" and so on. Each value is split on ':'
        /// and every piece is followed by a newline, so "Hi:There" becomes "Hi\nThere\n". Only the
        /// capitalised "Color" key sets the text color, defaulting to white.
        /// </summary>
        public static List<dialogueSentence> DialogueFromTiledProperty(Squared.Tiled.Object o)
        {
            List<dialogueSentence> dialog = new List<dialogueSentence>();
            Xna.Color col = Xna.Color.White;
            if (o.Properties.ContainsKey("Color"))
            {
                col = FunctionDump.ColorFromTiledProperty(o.Properties["Color"]);
            }
            // Indices run only below the object's total property count, so sentence numbers must
            // start at 0; e.g. an object holding only "sentence1" has one property, so only
            // "sentence0" is tried. Missing numbers are skipped, not treated as the end.
            for (int sentence = 0; sentence < o.Properties.Count; sentence++)
            {
                string sentenceProp = "sentence" + sentence.ToString();
                if (o.Properties.ContainsKey(sentenceProp))
                {
                    string[] strings = o.Properties[sentenceProp].Split(':');
                    string st = "";
                    for (int sI = 0; sI < strings.Length; sI++)
                    {
                        st += strings[sI];
                        st += "\n";
                    }
                    dialogueSentence ds = new dialogueSentence(st, ContentBank.instance.mainFont54, col, null, 0.25f);
                    dialog.Add(ds);
                }
            }
            // Never returns an empty list; a single placeholder sentence takes the place of absent
            // dialogue, unlike the sentencebase overload, which returns null.
            if (dialog.Count <= 0)
            {
                dialog.Add(new dialogueSentence("Something went wrong", ContentBank.instance.mainFont54, col, null, 0.25f));
            }
            return dialog;
        }

        /// <summary>
        /// Same key scheme as DialogueFromTiledProperty, but the value is passed through unchanged,
        /// without splitting on ':'.
        /// </summary>
        public static List<DialogueBoxSentence> DialogueBoxFromTiledProperty(Squared.Tiled.Object o)
        {
            List<DialogueBoxSentence> dialog = new List<DialogueBoxSentence>();
            Xna.Color col = Xna.Color.White;
            if (o.Properties.ContainsKey("Color"))
            {
                col = FunctionDump.ColorFromTiledProperty(o.Properties["Color"]);
            }
            for (int sentence = 0; sentence < o.Properties.Count; sentence++)
            {
                string sentenceProp = "sentence" + sentence.ToString();
                if (o.Properties.ContainsKey(sentenceProp))
                {
                    DialogueBoxSentence ds = new DialogueBoxSentence(o.Properties[sentenceProp], ContentBank.instance.mainFont54, col, 0.15f);
                    dialog.Add(ds);
                }
            }
            // Placeholder keeps the list non-empty so callers can index its first sentence.
            if (dialog.Count <= 0)
            {
                dialog.Add(new DialogueBoxSentence("Something went wrong", ContentBank.instance.mainFont54, col, 0.25f));
            }
            return dialog;
        }

        /// <summary>
        /// Joins every found "sentenceN" value with '|' and no trailing separator, e.g. sentence0
        /// "A" and sentence2 "B" on an object with at least three properties give "A|B"; with none
        /// found the result is an empty string.
        /// </summary>
        public static string DialogueFromTiledPropertyAsSingleString(Squared.Tiled.Object o)
        {
            string diag = "";
            bool first = true;
            for (int sentence = 0; sentence < o.Properties.Count; sentence++)
            {
                string sentenceProp = "sentence" + sentence.ToString();
                if (o.Properties.ContainsKey(sentenceProp))
                {
                    // The first flag puts the separator only between entries, never before the
                    // first.
                    if (!first)
                    {
                        diag += "|";
                    }
                    diag += o.Properties[sentenceProp];
                    first = false;
                }
            }
            return diag;
        }

        /// <summary>
        /// Same as the single-argument version but with a caller-chosen key prefix, so one object
        /// can carry several dialogues such as "introN" and "afterN".
        /// </summary>
        public static List<dialogueSentence> DialogueFromTiledProperty(Squared.Tiled.Object o, string sentencebase)
        {
            List<dialogueSentence> dialog = new List<dialogueSentence>();
            Xna.Color col = Xna.Color.White;
            if (o.Properties.ContainsKey("Color"))
            {
                col = FunctionDump.ColorFromTiledProperty(o.Properties["Color"]);
            }
            for (int sentence = 0; sentence < o.Properties.Count; sentence++)
            {
                string sentenceProp = sentencebase + sentence.ToString();
                if (o.Properties.ContainsKey(sentenceProp))
                {
                    string[] strings = o.Properties[sentenceProp].Split(':');
                    string st = "";
                    for (int sI = 0; sI < strings.Length; sI++)
                    {
                        st += strings[sI];
                        st += "\n";
                    }
                    dialogueSentence ds = new dialogueSentence(st, ContentBank.instance.mainFont54, col, null, 0.25f);
                    dialog.Add(ds);
                }
            }
            // Returns null, not a placeholder, when no key with this prefix exists, so callers can
            // use null to mean "no such dialogue" and must check for it.
            if (dialog.Count <= 0)
            {
                return null;
            }
            return dialog;
        }

        /// <summary>
        /// Prefix-based counterpart of DialogueBoxFromTiledProperty; values are used unsplit.
        /// </summary>
        public static List<DialogueBoxSentence> DialogueBoxFromTiledProperty(Squared.Tiled.Object o, string sentencebase)
        {
            List<DialogueBoxSentence> dialog = new List<DialogueBoxSentence>();
            Xna.Color col = Xna.Color.White;
            if (o.Properties.ContainsKey("Color"))
            {
                col = FunctionDump.ColorFromTiledProperty(o.Properties["Color"]);
            }
            for (int sentence = 0; sentence < o.Properties.Count; sentence++)
            {
                string sentenceProp = sentencebase + sentence.ToString();
                if (o.Properties.ContainsKey(sentenceProp))
                {
                    DialogueBoxSentence ds = new DialogueBoxSentence(o.Properties[sentenceProp], ContentBank.instance.mainFont54, col, 0.15f);
                    dialog.Add(ds);
                }
            }
            // Null signals that no key with the prefix exists; callers must check before use.
            if (dialog.Count <= 0)
            {
                return null;
            }
            return dialog;
        }

        //font outline rendering
        public static void DrawTextWithOutline(SpriteBatch spriteBatch, SpriteFont fontUsed, string TextToWrite, Vector2 TextPosition, Xna.Color TextColor, Xna.Color OutlineColor, float OutlineWidth = 1.0f, float scale = 1, FontOffset offSet = FontOffset.None)
        {
            // Every draw is shifted 2 pixels down from the requested position before alignment is
            // applied.
            Vector2 fixShaders = new Vector2(0, 2);
            Vector2 TextPositionFixed = TextPosition + fixShaders;
            // On a screen or window 768 pixels wide or less, mainFont27 replaces the given font
            // and the scale is doubled; the width checked follows the current full-screen setting.
            if ((Resolution.getFullScreen && Resolution.getWidth <= 768) || (!Resolution.getFullScreen && Resolution.getWidthWindowed <= 768))
            {
                fontUsed = ContentBank.instance.mainFont27;
                scale *= 2;
            }
            // Alignment uses the size measured with the font actually drawn and is multiplied by
            // scale. Center cases move by half the measured size and Move cases by the full size.
            // Example: text measuring 100×20 at scale 1 with CenterLeft moves by (-50,-10); with
            // MoveXRight it moves by (100,0).
            switch (offSet)
            {
                case FontOffset.CenterLeft:
                    TextPositionFixed -= fontUsed.MeasureString(TextToWrite) * 0.5f * scale;
                    break;
                case FontOffset.CenterRight:
                    TextPositionFixed += fontUsed.MeasureString(TextToWrite) * 0.5f * scale;
                    break;
                case FontOffset.CenterXLeft:
                    TextPositionFixed -= new Vector2(fontUsed.MeasureString(TextToWrite).X * 0.5f, 0) * scale;
                    break;
                case FontOffset.CenterXRight:
                    TextPositionFixed += new Vector2(fontUsed.MeasureString(TextToWrite).X * 0.5f, 0) * scale;
                    break;
                case FontOffset.CenterYUp:
                    TextPositionFixed -= new Vector2(0, fontUsed.MeasureString(TextToWrite).Y * 0.5f) * scale;
                    break;
                case FontOffset.CenterYDown:
                    TextPositionFixed += new Vector2(0, fontUsed.MeasureString(TextToWrite).Y * 0.5f) * scale;
                    break;
                case FontOffset.MoveLeft:
                    TextPositionFixed -= fontUsed.MeasureString(TextToWrite) * scale;
                    break;
                case FontOffset.MoveRight:
                    TextPositionFixed += fontUsed.MeasureString(TextToWrite) * scale;
                    break;
                case FontOffset.MoveXLeft:
                    TextPositionFixed -= new Vector2(fontUsed.MeasureString(TextToWrite).X, 0) * scale;
                    break;
                case FontOffset.MoveXRight:
                    TextPositionFixed += new Vector2(fontUsed.MeasureString(TextToWrite).X, 0) * scale;
                    break;
                case FontOffset.MoveYUp:
                    TextPositionFixed -= new Vector2(0, fontUsed.MeasureString(TextToWrite).Y) * scale;
                    break;
                case FontOffset.MoveYDown:
                    TextPositionFixed += new Vector2(0, fontUsed.MeasureString(TextToWrite).Y) * scale;
                    break;
                default:
                    break;
            }
            // The outline is four copies offset by OutlineWidth left, right, down and up, drawn
            // before the main text so the main text is submitted last and lands on top when the
            // batch draws in submission order. A zero width or fully transparent outline color
            // skips these four calls.
            if (OutlineWidth > 0 && OutlineColor.A != 0)
            {
                spriteBatch.DrawString(fontUsed, TextToWrite, TextPositionFixed + new Vector2(OutlineWidth, 0), OutlineColor, 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
                spriteBatch.DrawString(fontUsed, TextToWrite, TextPositionFixed + new Vector2(-OutlineWidth, 0), OutlineColor, 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
                spriteBatch.DrawString(fontUsed, TextToWrite, TextPositionFixed + new Vector2(0, OutlineWidth), OutlineColor, 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
                spriteBatch.DrawString(fontUsed, TextToWrite, TextPositionFixed + new Vector2(0, -OutlineWidth), OutlineColor, 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
            }
            spriteBatch.DrawString(fontUsed, TextToWrite, TextPositionFixed, TextColor, 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// True only when every bit of flag is set in flags; a flag value of zero always returns
        /// true because masking with zero gives zero.
        /// </summary>
        public static bool Contains(this AFlag flags, AFlag flag)
        {
            return (flags & flag) == flag;
        }

        /// <summary>
        /// Returns the frame offsets 0, freq, 2·freq and so on, below length, e.g. length 10 and
        /// freq 3 give 0, 3, 6, 9. A length of 0 or less gives an empty list; freq must be positive
        /// or the loop never ends.
        /// </summary>
        public static List<int> GetMultiHits(int length, int freq)
        {
            List<int> hits = new List<int>();
            for (int a = 0; a < length; a += freq)
            {
                hits.Add(a);
            }
            return hits;
        }

        /// <summary>
        /// True as soon as one living hostile creature's collider center lies within Distance of
        /// Point, inclusive; player, attack, prop and npc types do not count.
        /// </summary>
        public static bool CheckIfEnemiesAreClose(Vector2 Point, float Distance)
        {
            foreach (var c in RoomManager.instance.currentRoom.roomObjects.OfType<Creature>())
            {
                if (c.HP > 0)
                {
                    if (c.type != CreatureType.player &&
                        c.type != CreatureType.attack &&
                        c.type != CreatureType.prop &&
                        c.type != CreatureType.npc)
                    {
                        //enemy check him
                        float dist = Vector2.Distance(Point, c.worldCollider.getCenter);
                        if (dist <= Distance)
                        {
                            return true;
                        }
                    }
                }
            }
            // Creatures kept in extraObjects are checked with the same rules as those in
            // roomObjects.
            foreach (var c in RoomManager.instance.currentRoom.extraObjects.OfType<Creature>())
            {
                if (c.HP > 0)
                {
                    if (c.type != CreatureType.player &&
                        c.type != CreatureType.attack &&
                        c.type != CreatureType.prop &&
                        c.type != CreatureType.npc)
                    {
                        //enemy check him
                        float dist = Vector2.Distance(Point, c.worldCollider.getCenter);
                        if (dist <= Distance)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same hostile filter as CheckIfEnemiesAreClose, tested against the unexpanded
        /// Camera.CameraArea instead of a distance.
        /// </summary>
        public static bool EnemiesInsideCamera()
        {
            foreach (var c in RoomManager.instance.currentRoom.roomObjects.OfType<Creature>())
            {
                if (c.HP > 0)
                {
                    if (c.type != CreatureType.player &&
                        c.type != CreatureType.attack &&
                        c.type != CreatureType.prop &&
                        c.type != CreatureType.npc)
                    {
                        //enemy check him
                        bool uhh = FunctionDump.RectIsInsideCamera(c.worldCollider, false);
                        if (uhh)
                        {
                            return true;
                        }
                    }
                }
            }
            foreach (var c in RoomManager.instance.currentRoom.extraObjects.OfType<Creature>())
            {
                if (c.HP > 0)
                {
                    if (c.type != CreatureType.player &&
                        c.type != CreatureType.attack &&
                        c.type != CreatureType.prop &&
                        c.type != CreatureType.npc)
                    {
                        //enemy check him
                        bool uhh = FunctionDump.RectIsInsideCamera(c.worldCollider, false);
                        if (uhh)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public static bool IsPointInView(Vector2 p, bool expanded = true)
        {
            // The expanded area is used by default, so points slightly outside the visible area
            // can still count as in view.
            var area = expanded ? Camera.CameraAreaExpanded : Camera.CameraArea;
            // Strict comparisons: a point exactly on an edge of the area is outside.
            return p.X > area.getX && p.Y > area.getY && p.X < (area.getX + area.getWidth) && p.Y < (area.getY + area.getHeight);
        }

        /// <summary>
        /// Unlike the enemy checks, the player is not excluded here, so a collider touching the
        /// living player also returns true.
        /// </summary>
        public static bool CheckIfCollidingWithCreature(Rect collider)
        {
            foreach (var c in RoomManager.instance.currentRoom.roomObjects.OfType<Creature>())
            {
                if (c.HP > 0)
                {
                    if (c.type != CreatureType.attack &&
                        c.type != CreatureType.prop &&
                        c.type != CreatureType.npc)
                    {
                        //enemy check him
                        bool uhh = Collision.Between(collider, c.worldCollider);
                        if (uhh)
                        {
                            return true;
                        }
                    }
                }
            }

            foreach (var c in RoomManager.instance.currentRoom.extraObjects.OfType<Creature>())
            {
                if (c.HP > 0)
                {
                    if (c.type != CreatureType.attack &&
                        c.type != CreatureType.prop &&
                        c.type != CreatureType.npc)
                    {
                        //enemy check him
                        bool uhh = Collision.Between(collider, c.worldCollider);
                        if (uhh)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Every living creature other than attack, prop or npc types whose collider meets dmgArea
        /// is damaged, including the player; the loops do not stop at the first hit.
        /// </summary>
        public static void DamageCreaturesInsideRect(Rect dmgArea, Attack atk, bool chip = false)
        {
            foreach (var c in RoomManager.instance.currentRoom.roomObjects.OfType<Creature>())
            {
                if (c.HP > 0)
                {
                    if (c.type != CreatureType.attack && c.type != CreatureType.prop && c.type != CreatureType.npc)
                    {
                        bool uhh = Collision.Between(dmgArea, c.worldCollider);
                        if (uhh)
                        {
                            // The direction argument is true when the damage area's center lies
                            // left of the creature's position, i.e. the creature is on the right
                            // of the hit.
                            c.TakeDamage(atk, dmgArea.getCenter.X < c.Position.X, atk.AFlags); 
                        }
                    }
                }
            }

            foreach (var c in RoomManager.instance.currentRoom.extraObjects.OfType<Creature>())
            {
                if (c.HP > 0)
                {
                    if (c.type != CreatureType.attack && c.type != CreatureType.prop && c.type != CreatureType.npc)
                    {
                        bool uhh = Collision.Between(dmgArea, c.worldCollider);
                        if (uhh)
                        {
                            c.TakeDamage(atk, dmgArea.getCenter.X < c.Position.X, atk.AFlags); 
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Raw-damage overload: applies a plain amount with AttackElement.None and forwards chip;
        /// the target set is the same as in the Attack overload.
        /// </summary>
        public static void DamageCreaturesInsideRect(Rect dmgArea, float dmg, bool chip = false)
        {
            foreach (var c in RoomManager.instance.currentRoom.roomObjects.OfType<Creature>())
            {
                if (c.HP > 0)
                {
                    if (c.type != CreatureType.attack && c.type != CreatureType.prop && c.type != CreatureType.npc)
                    {
                        bool uhh = Collision.Between(dmgArea, c.worldCollider);
                        if (uhh)
                        {
                            c.TakeDamage(dmg, AttackElement.None, chip, false); 
                        }
                    }
                }
            }

            foreach (Creature c in RoomManager.instance.currentRoom.extraObjects.OfType<Creature>())
            {
                if (c.HP > 0)
                {
                    if (c.type != CreatureType.attack && c.type != CreatureType.prop && c.type != CreatureType.npc)
                    {
                        bool uhh = Collision.Between(dmgArea, c.worldCollider);
                        if (uhh)
                        {
                            c.TakeDamage(dmg, AttackElement.None, chip, false);
                        }
                    }
                }
            }
        }

        public static Texture2D GetItemTextureBasedOnItem(ItemEnum item)
        {
            // Any ItemEnum value without its own case falls back to the "itemDefault" texture.
            switch (item)
            {
                case ItemEnum.Exit:
                    return ContentBank.instance.GetTexture("itemExit");
                case ItemEnum.PotionHealth:
                    return ContentBank.instance.GetTexture("itemPotionHPBig");
                case ItemEnum.PotionStamina:
                    return ContentBank.instance.GetTexture("itemPotionSTMBig");
                case ItemEnum.PotionAntidote:
                    return ContentBank.instance.GetTexture("itemPotionAntidote");
                case ItemEnum.PotionRevive:
                    return ContentBank.instance.GetTexture("itemPotionRevive");
                case ItemEnum.Shield:
                    return ContentBank.instance.GetTexture("itemShield");
                case ItemEnum.Lantern:
                    return ContentBank.instance.GetTexture("itemLantern");
                case ItemEnum.Axe:
                    return ContentBank.instance.GetTexture("itemAxe");
                case ItemEnum.Boomerang:
                    return ContentBank.instance.GetTexture("itemBoomerang");
                default:
                    return ContentBank.instance.GetTexture("itemDefault");
            }
        }

        /// <summary>
        /// For a point outside the rect, each coordinate is clamped to the rect, giving the nearest
        /// boundary point, e.g. (15,-5) against x 0..10, y 0..20 gives (10,0).
        /// </summary>
        public static Vector2 GetNearestPointInRect(Rect rect, float x, float y)
        {
            float rectleft = rect.getX;
            float recttop = rect.getY;
            float rectright = rect.getRight;
            float rectbottom = rect.getBottom;
            bool inside = true;

            if (x < rectleft)
            {
                x = rectleft;
                inside = false;
            }

            if (x > rectright)
            {
                x = rectright;
                inside = false;
            }

            if (y < recttop)
            {
                y = recttop;
                inside = false;
            }

            if (y > rectbottom)
            {
                y = rectbottom;
                inside = false;
            }

            // A point inside is pushed to the nearest edge instead of staying where it is. Ties go
            // to top, then bottom, then left, then right. Example: (2,8) in x 0..10, y 0..20 has
            // top 8, bottom 12, left 2, right 8, so it becomes (0,8).
            if (inside)
            {
                float topdist = Math.Abs(y - recttop);
                float bottomdist = Math.Abs(y - rectbottom);
                float leftdist = Math.Abs(x - rectleft);
                float rightdist = Math.Abs(x - rectright);

                if (topdist <= bottomdist && topdist <= leftdist && topdist <= rightdist)
                    y = recttop;
                else if (bottomdist <= leftdist && bottomdist <= rightdist)
                    y = rectbottom;
                else if (leftdist <= rightdist)
                    x = rectleft;
                else
                    x = rectright;
            }

            return new Vector2(x, y);
        }


        /// <summary>
        /// cs holds the sine and sn the cosine, so the result is the usual rotation by rotation
        /// radians: (1,0) rotated by π/2 gives about (0,1).
        /// </summary>
        public static Vector2 RotateVector(Vector2 vec, float rotation)
        {
            Vector2 v = Vector2.Zero;
            float cs = (float)Math.Sin(rotation);
            float sn = (float)Math.Cos(rotation);
            v.X = vec.X * sn - vec.Y * cs;
            v.Y = vec.X * cs + vec.Y * sn;
            return v;
        }

        /// <summary>
        /// Compares collider centers; equal X counts as the right side, so a creature tested
        /// against itself returns true.
        /// </summary>
        public static bool CreatureIsOnRightSide(Creature creature, Creature creatureToCheckIfIsOnRightSide)
        {
            if (creatureToCheckIfIsOnRightSide.worldCollider.getCenter.X >= creature.worldCollider.getCenter.X)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Catmull-Rom interpolation between p1 and p2, with p0 and p3 shaping the tangents. At t =
        /// 0 the terms reduce to p1 and at t = 1 they sum to p2, so t should stay in 0..1 to stay
        /// on the segment.
        /// </summary>
        public static Vector2 CatMull(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
        {
            Vector2 vector = new Vector2(0, 0);
            float tSquared = t * t;
            float tCubed = tSquared * t;
            vector.X = 0.5f * (2f * p1.X + (-p0.X + p2.X) * t + (2f * p0.X - 5f * p1.X + 4f * p2.X - p3.X) * tSquared + (-p0.X + 3f * p1.X - 3f * p2.X + p3.X) * tCubed);
            vector.Y = 0.5f * (2f * p1.Y + (-p0.Y + p2.Y) * t + (2f * p0.Y - 5f * p1.Y + 4f * p2.Y - p3.Y) * tSquared + (-p0.Y + 3f * p1.Y - 3f * p2.Y + p3.Y) * tCubed);
            return vector;
        }

        /// <summary>
        /// Logistic curve: x = 0 gives 0.5 and, with the default xmult of 6, x = 1 gives about
        /// 0.9975 and x = -1 about 0.0025. A larger xmult makes the step steeper.
        /// </summary>
        public static double Sigmoid(float x, float xmult = 6)
        {
            return 1 / (1 + Math.Pow(Math.E, -x * xmult));
        }

        public static bool RectIsInsideCamera(Rect r, bool expanded = true)
        {
            // Same Collision.Between test used elsewhere, against the expanded camera area unless
            // expanded is false.
            return Collision.Between(r, expanded ? Camera.CameraAreaExpanded : Camera.CameraArea);
        }

        public static void EmitPixelParticles(int amount, Rect area, int minLife = 5, int maxLife = 20, float Rmin = 0, float Rmax = 1, float Gmin = 0, float Gmax = 1, float Bmin = 0, float Bmax = 1, float Amin = 0, float Amax = 1, float velXMin = 0, float velXMax = 0, float velYMin = 0, float velYMax = 0)
        {
            // A null area emits nothing, so callers can pass an optional collider directly.
            if (area == null)
            {
                return;
            }
            // Reversed bounds are swapped before clamping, so (Rmin 2, Rmax -1) becomes (-1, 2)
            // and then (0, 1).
            if (Rmin > Rmax)
            {
                float swap1 = Rmin; Rmin = Rmax; Rmax = swap1;
            }
            if (Gmin > Gmax)
            {
                float swap2 = Gmin; Gmin = Gmax; Gmax = swap2;
            }
            if (Bmin > Bmax)
            {
                float swap3 = Bmin; Bmin = Bmax; Bmax = swap3;
            }
            if (Amin > Amax)
            {
                float swap4 = Amin; Amin = Amax; Amax = swap4;
            }

            // Channels are clamped to 0..1 because the float Color constructor below takes
            // components in that range.
            if (Rmin < 0)
            {
                Rmin = 0;
            }
            if (Rmax > 1)
            {
                Rmax = 1;
            }
            if (Gmin < 0)
            {
                Gmin = 0;
            }
            if (Gmax > 1)
            {
                Gmax = 1;
            }
            if (Bmin < 0)
            {
                Bmin = 0;
            }
            if (Bmax > 1)
            {
                Bmax = 1;
            }
            if (Amin < 0)
            {
                Amin = 0;
            }
            if (Amax > 1)
            {
                Amax = 1;
            }
            // Only when all four velocity bounds are zero does every particle get a vertical
            // velocity from RNG.GetF(-0.25f, -1f) with no horizontal motion; any nonzero bound
            // uses the given ranges instead.
            bool useConstVelUp = (velXMin == 0 && velXMax == 0 && velYMin == 0 && velYMax == 0);
            for (int a = 0; a < amount; a++)
            {
                float RRR = RNG.GetF(Rmin, Rmax);
                float GGG = RNG.GetF(Gmin, Gmax);
                float BBB = RNG.GetF(Bmin, Bmax);
                float AAA = RNG.GetF(Amin, Amax);
                Vector2 velUParticle;
                if (useConstVelUp)
                {
                    velUParticle = new Vector2(0, RNG.GetF(-0.25f, -1f));
                }
                else
                {
                    velUParticle = new Vector2(RNG.GetF(velXMin, velXMax), RNG.GetF(velYMin, velYMax));
                }
                // The lifetime and the lifetime minus 3 are both passed to CreateSimpleParticle;
                // each particle starts at a random position drawn between the rect's left and
                // right and its top and bottom.
                int life = RNG.GetI(minLife, maxLife);
                SimpleParticleSystem.CreateSimpleParticle(ContentBank.instance.pixel, new Microsoft.Xna.Framework.Color(RRR, GGG, BBB, AAA), new Vector2(RNG.GetF(area.getLeft, area.getRight), RNG.GetF(area.getTop, area.getBottom)), velUParticle, life, life - 3);
            }
        }
        /// <summary>
        /// Fixed-color variant; the same null-area and velocity rules apply, but no channel
        /// clamping is needed.
        /// </summary>
        public static void EmitPixelParticles(int amount, Rect area, Xna.Color color, int minLife = 5, int maxLife = 20, float velXMin = 0, float velXMax = 0, float velYMin = 0, float velYMax = 0)
        {
            if (area == null)
            {
                return;
            }
            bool useConstVelUp = (velXMin == 0 && velXMax == 0 && velYMin == 0 && velYMax == 0);
            for (int a = 0; a < amount; a++)
            {
                Vector2 velUParticle;
                if (useConstVelUp)
                {
                    velUParticle = new Vector2(0, RNG.GetF(-0.25f, -1f));
                }
                else
                {
                    velUParticle = new Vector2(RNG.GetF(velXMin, velXMax), RNG.GetF(velYMin, velYMax));
                }
                int life = RNG.GetI(minLife, maxLife);
                SimpleParticleSystem.CreateSimpleParticle(ContentBank.instance.pixel, color, new Vector2(RNG.GetF(area.getLeft, area.getRight), RNG.GetF(area.getTop, area.getBottom)), velUParticle, life, life - 3);
            }
        }

        //override with the point
        public static void EmitPixelParticles(int amount, Xna.Vector2 startPoint, int minLife = 5, int maxLife = 20, float Rmin = 0, float Rmax = 1, float Gmin = 0, float Gmax = 1, float Bmin = 0, float Bmax = 1, float Amin = 0, float Amax = 1, float velXMin = 0, float velXMax = 0, float velYMin = 0, float velYMax = 0)
        {
            if (Rmin > Rmax)
            {
                float swap1 = Rmin; Rmin = Rmax; Rmax = swap1;
            }
            if (Gmin > Gmax)
            {
                float swap2 = Gmin; Gmin = Gmax; Gmax = swap2;
            }
            if (Bmin > Bmax)
            {
                float swap3 = Bmin; Bmin = Bmax; Bmax = swap3;
            }
            if (Amin > Amax)
            {
                float swap4 = Amin; Amin = Amax; Amax = swap4;
            }

            if (Rmin < 0)
            {
                Rmin = 0;
            }
            if (Rmax > 1)
            {
                Rmax = 1;
            }
            if (Gmin < 0)
            {
                Gmin = 0;
            }
            if (Gmax > 1)
            {
                Gmax = 1;
            }
            if (Bmin < 0)
            {
                Bmin = 0;
            }
            if (Bmax > 1)
            {
                Bmax = 1;
            }
            if (Amin < 0)
            {
                Amin = 0;
            }
            if (Amax > 1)
            {
                Amax = 1;
            }
            bool useConstVelUp = (velXMin == 0 && velXMax == 0 && velYMin == 0 && velYMax == 0);
            for (int a = 0; a < amount; a++)
            {
                float RRR = RNG.GetF(Rmin, Rmax);
                float GGG = RNG.GetF(Gmin, Gmax);
                float BBB = RNG.GetF(Bmin, Bmax);
                float AAA = RNG.GetF(Amin, Amax);
                Vector2 velUParticle;
                if (useConstVelUp)
                {
                    velUParticle = new Vector2(0, RNG.GetF(-0.25f, -1f));
                }
                else
                {
                    velUParticle = new Vector2(RNG.GetF(velXMin, velXMax), RNG.GetF(velYMin, velYMax));
                }
                int life = RNG.GetI(minLife, maxLife);
                SimpleParticleSystem.CreateSimpleParticle(ContentBank.instance.pixel, new Microsoft.Xna.Framework.Color(RRR, GGG, BBB, AAA), startPoint, velUParticle, life, life - 3);
            }
        }
        /// <summary>
        /// Point and fixed-color variant; only velocity and lifetime vary between particles.
        /// </summary>
        public static void EmitPixelParticles(int amount, Xna.Vector2 startPoint, Xna.Color col, int minLife = 5, int maxLife = 20, float velXMin = 0, float velXMax = 0, float velYMin = 0, float velYMax = 0)
        {
            bool useConstVelUp = (velXMin == 0 && velXMax == 0 && velYMin == 0 && velYMax == 0);
            for (int a = 0; a < amount; a++)
            {
                Vector2 velUParticle;
                if (useConstVelUp)
                {
                    velUParticle = new Vector2(0, RNG.GetF(-0.25f, -1f));
                }
                else
                {
                    velUParticle = new Vector2(RNG.GetF(velXMin, velXMax), RNG.GetF(velYMin, velYMax));
                }
                int life = RNG.GetI(minLife, maxLife);
                SimpleParticleSystem.CreateSimpleParticle(ContentBank.instance.pixel, col, startPoint, velUParticle, life, life - 3);
            }
        }

        /// <summary>
        /// Weighted RGB distance that ignores alpha; red is weighted (512 + mean red)/256, green 4
        /// and blue (767 - mean red)/256, with integer shifts. Example: black against pure red
        /// gives rmean 127, r 255, (639·65025)&gt;&gt;8 = 162308, so about 402.9.
        /// </summary>
        public static double DifferenceBetweenColors(Xna.Color e1, Xna.Color e2) //R2 euclid
        {
            long rmean = ((long)e1.R + (long)e2.R) / 2;
            long r = ((long)e1.R - (long)e2.R);
            long g = ((long)e1.G - (long)e2.G);
            long b = ((long)e1.B - (long)e2.B);
            return Math.Sqrt((((512 + rmean) * r * r) >> 8) + 4 * g * g + (((767 - rmean) * b * b) >> 8));
        }


        /// <summary>
        /// Sweeps the shared Creature.TestingDummy from start toward the target's collider center
        /// through normal collision and reports whether it ends overlapping the target, so walls
        /// stop the view. The dummy is left at its stopped position, so calls must not overlap.
        /// </summary>
        public static bool FakeRaycastVision(Vector2 start, Creature target)
        {

            //CREATE DUMMY CREATURE
            Creature.TestingDummy.Position = start;
            Vector2 smallVec = (target.worldCollider.getCenter - start);
            float dist = smallVec.Length();
            // Normalize is skipped for a zero vector; multiplying back by dist makes smallVec the
            // full offset to the target.
            if (smallVec != Vector2.Zero)
            {
                smallVec.Normalize();
            }
            smallVec *= dist;
            // dropDown is set to true here, while FakeRaycastFurthesPoint lets the caller choose
            // it.
            Creature.TestingDummy.dropDown = true;
            Creature.TestingDummy.Velocity = smallVec;
            Collision.MoveAsFarAsPossible(Creature.TestingDummy, smallVec);

            return Collision.Between(Creature.TestingDummy.worldCollider, target.worldCollider);
        }

        /// <summary>
        /// Moves the shared dummy from start along dir·dist and returns where it stopped plus the
        /// Grounded result at that spot. dir is not normalised here, so its length scales the
        /// distance.
        /// </summary>
        public static FakeRayCastData FakeRaycastFurthesPoint(Xna.Vector2 start, Xna.Vector2 dir, float dist, bool droppable)
        {
            //CREATE DUMMY CREATURE
            Creature.TestingDummy.Position = start;
            Vector2 smallVec = dir * dist;
            Creature.TestingDummy.Velocity = smallVec;
            Creature.TestingDummy.dropDown = droppable;
            // Collision flags left from earlier uses of the dummy are cleared before moving.
            Creature.TestingDummy.collisions.Reset();
            Collision.MoveAsFarAsPossible(Creature.TestingDummy, smallVec);
            return new FakeRayCastData() { finalPos = Creature.TestingDummy.Position, collision = Collision.Grounded(Creature.TestingDummy.worldCollider, Creature.TestingDummy.Velocity, Creature.TestingDummy.dropDown)};
        }

        /// <summary>
        /// Distance from point to the segment startP→endP, not to the infinite line. Example:
        /// segment (0,0)-(10,0) with point (5,3) gives t 0.5 and distance 3; point (-4,3) gives t
        /// clamped to 0 and distance 5.
        /// </summary>
        public static float Dist_PointToVecPerpendicular(Xna.Vector2 startP, Xna.Vector2 endP, Xna.Vector2 point)
        {

            float l2 = (endP - startP).LengthSquared();
            // A zero-length segment would divide by zero below, so the distance to startP is
            // returned instead.
            if (l2 == 0)
            {
                return (startP - point).Length();
            }
            float t = 0;

            Xna.Vector2 sub = point - startP;
            Xna.Vector2 dot = endP - startP;

            Xna.Vector2.Dot(ref sub, ref dot, out t);
            // Clamping t to 0..1 keeps the projection on the segment, so points beyond either end
            // measure to that endpoint.
            t = Math.Max(0, Math.Min(1, t / l2));
            Xna.Vector2 projection = startP + t * (endP - startP);
            return (point - projection).Length();
        }

        /// <summary>
        /// Z part of the 3D cross product of two plane vectors: positive when v2 turns
        /// counter-clockwise from v1 in a Y-up frame, zero when they are parallel.
        /// </summary>
        public static float CrossProduct(Xna.Vector2 v1, Xna.Vector2 v2)
        {
            float aa = v1.X * v2.Y - v1.Y * v2.X;
            return aa;
        }


        /// <summary>
        /// A type of -1 matches any helper; otherwise only helpers whose Data equals type are
        /// tested. Returns true at the first overlap found.
        /// </summary>
        public static bool CheckIfInsideAIHelper(Rect r, int type = -1)
        {
            if (RoomManager.instance.currentRoom.AIHelpers.Count <= 0)
            {
                return false;
            }
            if (type != -1)
            {
                for (int i = 0; i < RoomManager.instance.currentRoom.AIHelpers.Count; i++)
                {
                    if (RoomManager.instance.currentRoom.AIHelpers[i].Data == type)
                    {
                        if (Collision.Between(RoomManager.instance.currentRoom.AIHelpers[i], r))
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < RoomManager.instance.currentRoom.AIHelpers.Count; i++)
                {
                    if (Collision.Between(RoomManager.instance.currentRoom.AIHelpers[i], r))
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Same search as CheckIfInsideAIHelper, but returns the first overlapping helper in list
        /// order, or null when none overlaps.
        /// </summary>
        public static Rect GetCollidingAIHelper(Rect r, int type = -1)
        {
            if (RoomManager.instance.currentRoom.AIHelpers.Count <= 0)
            {
                return null;
            }
            if (type != -1)
            {
                for (int i = 0; i < RoomManager.instance.currentRoom.AIHelpers.Count; i++)
                {
                    if (RoomManager.instance.currentRoom.AIHelpers[i].Data == type)
                    {
                        if (Collision.Between(RoomManager.instance.currentRoom.AIHelpers[i], r))
                        {
                            return RoomManager.instance.currentRoom.AIHelpers[i];
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < RoomManager.instance.currentRoom.AIHelpers.Count; i++)
                {
                    if (Collision.Between(RoomManager.instance.currentRoom.AIHelpers[i], r))
                    {
                        return RoomManager.instance.currentRoom.AIHelpers[i];
                    }
                }
            }
            return null;
        }

        public static Rect GetFirstAIHelperOfType(int type = -1)
        {
            if (RoomManager.instance.currentRoom.AIHelpers.Count <= 0)
            {
                return null;
            }

            // With type -1 the first helper in the list is returned, whatever its Data.
            if (type == -1)
            {
                return RoomManager.instance.currentRoom.AIHelpers[0];
            }

            // List.Find returns null when no helper has this Data value.
            return RoomManager.instance.currentRoom.AIHelpers.Find(r => r.Data == type);
        }

        /// <summary>
        /// Returns a launch velocity for an arc from origin to target under
        /// GameManager.GetGravity(). The returned Y is negated, so upward is negative Y, and X
        /// takes the sign of the target's side, equal X counting as right.
        /// </summary>
        public static Vector2 CalculateTrajectory(Vector2 target, Vector2 origin)
        {
            float gravity = GameManager.GetGravity();
            float heightDiff = Math.Abs(target.Y - origin.Y);
            float distDiff = Math.Abs(target.X - origin.X);
            float perfectYVelocity = 0;
            float totalJumpTime = 0;
            float perfectXVelocity = 0;
            byte col = 0;
            // Target more than 1 unit higher: the vertical speed sqrt(2·g·h) makes the arc peak at
            // the target height, time to the peak is vy/g, and vx covers the horizontal gap in
            // that time.
            if (target.Y - origin.Y < -1)
            {
                perfectYVelocity = (float)Math.Sqrt(2 * gravity * heightDiff);
                totalJumpTime = perfectYVelocity / gravity;
                perfectXVelocity = distDiff / totalJumpTime;
                col = 1;
            }
            else if (target.Y - origin.Y > 1)
            {
                // Target more than 1 unit lower: no upward speed; the time is the free-fall time
                // sqrt(2·h/g) to drop that height.
                perfectYVelocity = 0;
                totalJumpTime = (float)Math.Sqrt(2 * heightDiff / gravity);
                perfectXVelocity = distDiff / totalJumpTime;
                col = 2;
            }
            else
            {
                // Nearly level: an apex a quarter of the horizontal gap high, with up-and-down
                // time 2·vy/g. This makes vx equal vy, e.g. g 0.5 and gap 80 give h 20, vy ≈ 4.47,
                // time ≈ 17.9, vx ≈ 4.47.
                heightDiff = distDiff / 4;
                perfectYVelocity = (float)Math.Sqrt(2 * gravity * heightDiff);
                totalJumpTime = 2 * perfectYVelocity / gravity;
                perfectXVelocity = distDiff / totalJumpTime;
                col = 0;
            }





            // Horizontal speed is held to 8. Any excess above 8, first capped at 18, adds half of
            // itself to the vertical speed, e.g. vx 12 adds 2. Then small case-specific tweaks
            // apply and vx is set to 8.
            if (perfectXVelocity > 8)
            {
                if (perfectXVelocity > 18)
                {
                    perfectXVelocity = 18;
                }
                perfectYVelocity += (perfectXVelocity - 8) * 0.5f;
                if (col == 1)
                {
                    if (distDiff >= 80)
                    {
                        perfectYVelocity -= 2;
                    }
                    if (heightDiff > 40 && distDiff < 160)
                    {
                        perfectYVelocity += 2;
                    }
                    if (heightDiff < 10 && distDiff > 180)
                    {
                        perfectYVelocity += 1;
                    }
                }
                else if (col == 2)
                {
                    if (distDiff > 180)
                    {
                        perfectYVelocity += 1;
                    }
                }
                perfectXVelocity = 8;
            }


            // Both components are jittered by up to ±0.5, so repeated calls with the same points
            // give slightly different arcs.
            perfectXVelocity += RNG.GetF(-0.5f, 0.5f);
            perfectYVelocity += RNG.GetF(-0.5f, 0.5f);

            return new Vector2(target.X >= origin.X ? perfectXVelocity : -perfectXVelocity, -perfectYVelocity);
        }

        /// <summary>
        /// The square root on the random fraction spreads points evenly over the disc's area when
        /// the fraction is uniform; without it they would bunch toward the center.
        /// </summary>
        public static Vector2 RandomPointInsideCircle(Vector2 origin, float _radius)
        {
            float angle = (float)(RNG.GetF(0f, 1f) * Math.PI * 2);
            float radious = (float)Math.Sqrt(RNG.GetF(0f, 1f)) * _radius;
            float x = origin.X + radious * (float)Math.Cos(angle);
            float y = origin.Y + radious * (float)Math.Sin(angle);
            return new Vector2(x, y);
        }

        /// <summary>
        /// Launch velocity toward target in three cases by height difference, with offsetY
        /// adjusting each. Y is negated at the end so upward is negative, and X takes the target's
        /// side. Any NaN component makes the result Vector2.Zero.
        /// </summary>
        public static Vector2 AnotherTrajectory(Vector2 target, Vector2 origin, float offsetY = 0)
        {
            float gravity = GameManager.GetGravity();
            float heightDiff = (float)Math.Abs(target.Y - origin.Y);
            float distDiff = Math.Abs(target.X - origin.X);
            float perfectYVelocity = 0;
            float totalJumpTime = 0;
            float perfectXVelocity = 0;

            // Floors of 0.1 on height and gravity keep the square roots and divisions below
            // finite.
            if (heightDiff < 0.1f)
            {
                heightDiff = 0.1f;
            }
            if (gravity < 0.1f)
            {
                gravity = 0.1f;
            }
            // Target more than 32 units lower: a fixed upward speed of 4 and 1.5 times the
            // free-fall time. Example: g 0.5, drop 100, gap 60 gives time sqrt(400)·1.5 = 30, vx
            // 2, so (2,-4) when the target is to the right.
            if (target.Y - origin.Y > 32)
            {
                heightDiff += offsetY;
                if (heightDiff < 0.1f)
                {
                    heightDiff = 0.1f;
                }
                perfectYVelocity = 4;
                totalJumpTime = (float)Math.Sqrt(2 * heightDiff / gravity) * 1.5f;
                perfectXVelocity = distDiff / totalJumpTime;
            }
            else if (target.Y - origin.Y < -16)
            {
                // Target more than 16 units higher: 2 more than the speed needed to reach that
                // height, and the time is stretched by 1.5, which slows vx. A nonzero offsetY then
                // lowers vy by offsetY/32.
                perfectYVelocity = (float)Math.Sqrt(2 * gravity * heightDiff) + 2;
                totalJumpTime = perfectYVelocity / gravity * 1.5f;
                perfectXVelocity = distDiff / totalJumpTime;
                if (offsetY != 0)
                {
                    perfectYVelocity -= offsetY / 32;
                }
            }
            else
            {
                heightDiff += offsetY;
                if (heightDiff < 0.1f)
                {
                    heightDiff = 0.1f;
                }
                // Near-level target: the apex is set to a quarter of the horizontal gap. vx is
                // then lowered by 0.5 with a floor of 0.5, and a nonzero offsetY lowers vy by
                // offsetY/64.
                heightDiff = distDiff / 4;
                perfectYVelocity = (float)Math.Sqrt(2 * gravity * heightDiff);
                totalJumpTime = 2 * perfectYVelocity / gravity;
                perfectXVelocity = distDiff / totalJumpTime;
                perfectXVelocity -= 0.5f;
                if (perfectXVelocity < 0.5)
                {
                    perfectXVelocity = 0.5f;
                }
                if (offsetY != 0)
                {
                    perfectYVelocity -= offsetY / 64;
                }
            }

            // A zero result in both components returns Vector2.Zero directly.
            if (perfectYVelocity == 0 && perfectXVelocity == 0)
            {
                return Vector2.Zero;
            }
            // Flips vertical speed so upward launch is negative Y.
            perfectYVelocity *=-1;
            if (target.X >= origin.X)
            {
                // With a zero horizontal gap the level case computes 0/0, so vx is NaN; that NaN
                // survives the 0.5 floor and is caught here, giving Vector2.Zero.
                if (!float.IsNaN(perfectYVelocity) && !float.IsNaN(perfectXVelocity))
                {
                    return new Vector2(perfectXVelocity, perfectYVelocity);
                }
            }
            else
            {
                if (!float.IsNaN(perfectYVelocity) && !float.IsNaN(perfectXVelocity))
                {
                    return new Vector2(-perfectXVelocity, perfectYVelocity);
                }
            }
            return Vector2.Zero;
        }
    }
}
