/*
 * Lets the player pick one of thirteen moves in a training room, shows its name and input pattern
 * on screen, and sets which attack the spawned dummies accept. Update turns M and N presses into
 * an index. SetAttackToLearn(int) maps that index to a name, pattern letters, display words and an
 * Attack. The string overload stores these in shared static fields and, in room 37, replaces the
 * dummies. Draw reads the same fields every frame, and TrainingDummy.TakeDamage compares incoming
 * hits against AttackToLearn.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LanneRia
{
    /// <summary>
    /// Training-room move selector. M and N cycle through the moves. Index -1 means no move, which
    /// hides the prompt and leaves no dummies.
    /// </summary>
    public static class DreamDojo
    {
        /// <summary>
        /// Draw reads these every frame. The letters drive step-by-step matching, and the words are
        /// shown whole once the move is performed.
        /// </summary>
        public static string MoveName;
        public static string MovePatternLetters;
        public static string MovePatternWords;
        /// <summary>
        /// Compared here against the player's current attack, and in TrainingDummy.TakeDamage
        /// against incoming hits, so changing it changes which hits the dummies accept.
        /// </summary>
        public static Attack AttackToLearn;

        /// <summary>
        /// Gates both the on-screen prompt and dummy spawning. Init fills in a move but leaves this
        /// false, so nothing shows until a move is picked through SetAttackToLearn.
        /// </summary>
        static bool Learning;

        /// <summary>
        /// One dummy is spawned per entry, so an empty list spawns none.
        /// </summary>
        public static List<Vector2> SpawnPoints = new List<Vector2>();

        public static void Init()
        {
            MoveName = "上击";
            MovePatternLetters = "DUB";
            MovePatternWords = "下-上-轻攻击";
            AttackToLearn = GameManager.GetPlayer().uppercutG;
            Learning = false;

            // Starting at -1 means the first M press selects index 0.
            curAttack = -1;
        }

        public static void SetAttackToLearn(string moveName, string movePattern, string moveWords, Attack attackToLearn)
        {
            MoveName = moveName;
            MovePatternLetters = movePattern;
            MovePatternWords = moveWords;
            AttackToLearn = attackToLearn;
            // A null or empty name turns learning off. Any other name turns it on, whatever the
            // pattern or attack.
            if (!string.IsNullOrEmpty(MoveName))
                Learning = true;
            else
                Learning = false;


            // Dummies are respawned only in room 37. Elsewhere, only the selected move changes.
            if (RoomManager.instance.currentRoom.roomID == 37)
            {
                //remove all currently spawned dummies
                foreach (var dummy in RoomManager.instance.currentRoom.extraObjects.OfType<GameObjects.Creature>())
                {
                    // Only training dummies are flagged, so other creatures in the room stay.
                    if (dummy.type == GameObjects.CreatureType.trainingdummy)
                        dummy.Remove = true;
                }

                // With learning off, the old dummies are cleared and none replace them, which is
                // how index -1 empties the room.
                if (Learning)
                {
                    // Each dummy is 36 wide and 70 tall with 0.5 HP. The coin flip passed for
                    // facing has no effect, since TrainingDummy.Init rolls its own.
                    for (int i = 0; i < SpawnPoints.Count; i++)
                        GameManager.AddExtraObject(new GameObjects.TrainingDummy(SpawnPoints[i], 36, 70, 0.5f, RNG.Coinflip()));
                }
            }
        }

        /// <summary>
        /// Only the int overload's callers in Update move this index. Calling the string overload
        /// directly leaves it unchanged, so the next M or N press steps from the old index.
        /// </summary>
        static int curAttack = -1;
        public static void SetAttackToLearn(int atk)
        {
            switch (atk)
            {
                // Index -1 lands in default. The empty name clears Learning, while AttackToLearn
                // still gets a non-null value.
                default: SetAttackToLearn("", "", "", GameManager.GetPlayer().shunGoku); break;
                case 0: SetAttackToLearn("普通攻击", "B", "普通攻击", GameManager.GetPlayer().lightAttack); break;
                // A leading space in a pattern stands for "in the air". SpecialCase accepts it
                // while the player is airborne, without any button in the buffer.
                case 1: SetAttackToLearn("空中普通攻击", " B", "（空中）-普通攻击", GameManager.GetPlayer().lightAir); break;
                case 2: SetAttackToLearn("普通疾奔", "WB", "（疾奔）-普通攻击", GameManager.GetPlayer().dashAttack); break;
                case 3: SetAttackToLearn("重击", "C", "重击", GameManager.GetPlayer().heavyAttack); break;
                case 4: SetAttackToLearn("空中重击", " C", "（空中）-重击", GameManager.GetPlayer().heavyAir); break;
                case 5: SetAttackToLearn("重型疾奔", "WC", "（疾奔）-重击", GameManager.GetPlayer().heavyDashAtk); break;
                case 6: SetAttackToLearn("长矛投掷", "LRB", "后-前-普通攻击", GameManager.GetPlayer().spearThrow); break;
                case 7: SetAttackToLearn("长矛冲锋", "DRB", "下-前-普通攻击", GameManager.GetPlayer().rekkaAttack); break;
                case 8: SetAttackToLearn("捶地", " VC", "（空中）-按住-重击", GameManager.GetPlayer().groundPound); break;
                case 9: SetAttackToLearn("上击", "DUB", "下-上-轻攻击", GameManager.GetPlayer().uppercutG); break;
                case 10: SetAttackToLearn("俯冲踢击", " VB", "（空中）-按住-普通攻击", GameManager.GetPlayer().divekickAttack); break;
                case 11: SetAttackToLearn("超级踢击", " DVB", "（空中）-下-按住-普通攻击", GameManager.GetPlayer().divekickUAttack); break;
                case 12: SetAttackToLearn("怒鬼", "DDDLRB", "下-下-下-后-前-普通攻击", GameManager.GetPlayer().shunGoku); break;
            }
        }

        /// <summary>
        /// The move name draws at 0.25, and pattern words use 0.8 of that, which is 0.2.
        /// </summary>
        static float fontScale = 0.25f;
        public static void Update()
        {
            // Comparing this frame's keyboard state with last frame's makes a held key advance
            // only once. If M and N go down in the same frame, only M is handled.
            if (PlayerInput.currentKey.IsKeyDown(Keys.M) && PlayerInput.oldKey.IsKeyUp(Keys.M))
            {
                curAttack += 1;
                // Wraps through 13 moves plus the empty slot: 12 → -1 → 0.
                if (curAttack >= 13)
                    curAttack = -1;
                SetAttackToLearn(curAttack);
            }
            else if (PlayerInput.currentKey.IsKeyDown(Keys.N) && PlayerInput.oldKey.IsKeyUp(Keys.N))
            {
                curAttack -= 1;
                // Stepping down wraps -1 → -2 → 12, mirroring the upward wrap.
                if (curAttack < -1)
                    curAttack = 12;
                SetAttackToLearn(curAttack);
            }
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            if (!Learning)
                return;

            // Shifts left by half the virtual width and down by half its height, then up 36 and
            // right 8. For example, camera (400,300) with a 640×360 virtual screen gives (80,480),
            // then (88,444).
            Vector2 p = Camera.CameraPosition;
            p.X -= Resolution.getVirtualScreenSize().X * .5f;
            p.Y += Resolution.getVirtualScreenSize().Y * .5f;
            p.Y -= 36f;
            p.X += 8f;


            FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, MoveName, p, Color.MonoGameOrange, Color.Black, 1f, fontScale);

            // The pattern line sits 18 units below the name.
            p.Y = p.Y + 18;


            // While the player's current attack counts as the taught one, the whole words line is
            // green and the input buffer is not checked.
            if (CheckCorrectAttack())
            {
                DrawHighlighted(spriteBatch, MovePatternWords, p, new Color(0f, 1f, 0f, 1f));
            }
            else
            {
                DrawHighlighting(spriteBatch, p);
            }
        }

        /// <summary>
        /// The follow-up hits of combo moves count as the base move.
        /// </summary>
        static bool CheckCorrectAttack()
        {
            bool finalret = false;

            finalret = GameManager.GetPlayer().attackProcessor.attack == AttackToLearn;

            if (finalret)
                return true;

            if (AttackToLearn == GameManager.GetPlayer().lightAttack)
                finalret = GameManager.GetPlayer().attackProcessor.attack == GameManager.GetPlayer().lightAttack2 || GameManager.GetPlayer().attackProcessor.attack == GameManager.GetPlayer().lightAttack3;
            else if (AttackToLearn == GameManager.GetPlayer().lightAir)
                finalret = GameManager.GetPlayer().attackProcessor.attack == GameManager.GetPlayer().lightAir2;
            else if (AttackToLearn == GameManager.GetPlayer().heavyAttack)
                finalret = GameManager.GetPlayer().attackProcessor.attack == GameManager.GetPlayer().heavyAttack2 || GameManager.GetPlayer().attackProcessor.attack == GameManager.GetPlayer().heavyAttack3;

            return finalret;
        }

        static void DrawHighlighted(SpriteBatch spriteBatch, string word, Vector2 pos, Color highlight)
        {
            FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, word, pos, highlight, Color.Black, 1f, fontScale * .8f);
        }
        /// <summary>
        /// Takes the newest buffered inputs, at least as many characters as the pattern length, and
        /// reverses them back into the order they were pressed. Each pattern step lights up green
        /// until the first one that fails. Steps satisfied by a held state (air, down, dash) pass
        /// even when the input does not match.
        /// </summary>
        static void DrawHighlighting(SpriteBatch spriteBatch, Vector2 pos)
        {
            string InputString = "";
            if (PlayerInput.ButtonBuffer.Count > 0)
            {
                // Walks the buffer from the newest entry backward, stopping once the collected
                // text is as long as the pattern. For example, a buffer ending "D","U","B" with
                // pattern "DUB" collects "BUD", which is then reversed to "DUB".
                for (int i = PlayerInput.ButtonBuffer.Count - 1; i >= 0; i--)
                {
                    InputString += PlayerInput.ButtonBuffer[i];
                    if (InputString.Length >= MovePatternLetters.Length)
                        break;
                }
            }
            InputString = FunctionDump.ReverseStringDreamDojo(InputString);

            Color drawColor = Menu.instance.drawColor;

            bool recTesting = true;
            for (int i = 0; i < MovePatternLetters.Length; i++)
            {
                string word = GetInputName(MovePatternLetters[i].ToString());
                drawColor = Menu.instance.drawColor;

                // Steps are compared position by position with the collected input. Once a step
                // fails, recTesting stays false and every later step keeps the menu colour.
                if (i < InputString.Length && recTesting)
                {
                    if (InputString[i] == MovePatternLetters[i])
                        drawColor = new Color(0f, 1f, 0f, 1f);
                    else
                    {
                        // For example, with pattern " B" while airborne and last inputs "DB", ' '
                        // against 'D' fails but SpecialCase passes, then 'B' matches, so both
                        // steps are green.
                        if (SpecialCase(MovePatternLetters[i]))
                            drawColor = new Color(0f, 1f, 0f, 1f);
                        else
                            recTesting = false;
                    }
                }
                else if (recTesting)
                {
                    // Steps beyond the collected input, as when the buffer is empty, can pass only
                    // through SpecialCase.
                    if (SpecialCase(MovePatternLetters[i]))
                        drawColor = new Color(0f, 1f, 0f, 1f);
                    else
                        recTesting = false;
                }

                // Every step except the last gets a separator, which is then included in the
                // measured width.
                if (i < MovePatternLetters.Length - 1)
                    word += " - ";

                DrawHighlighted(spriteBatch, word, pos, drawColor);
                // Advances by the drawn width at the same 0.2 scale, so the next step starts right
                // after this one.
                pos.X += ContentBank.instance.mainFont54.MeasureString(word).X * fontScale * .8f;
            }
        }

        /// <summary>
        /// Any character other than space, V, Q or W returns false, so such a step must match the
        /// buffered input exactly.
        /// </summary>
        static bool SpecialCase(char input)
        {
            if (input == ' ')
            {
                // Airborne is read as any positive air time.
                if (GameManager.GetPlayer().getAirTime > 0)
                    return true;
            }
            else if (input == 'V')
            {
                if (PlayerInput.down.held)
                    return true;
            }
            else if (input == 'Q' || input == 'W')
            {
                // Q and W both defer to the player's own dash-attack check, so a dash step lights
                // whenever a dash attack could start.
                if (GameManager.GetPlayer().CheckDashAttackValidity())
                    return true;
            }
            return false;
        }

        static string GetInputName(string s)
        {
            // Letters not listed map to an empty string, so such a step shows only its separator.
            // Q and W share the dash label.
            switch (s)
            {
                default: break;
                case "U": return "Up";
                case "D": return "Down";
                case "R": return "Forward";
                case "L": return "Backward";
                case "A": return "跳";
                case "B": return "普通攻击";
                case "C": return "重击";
                case " ": return "（空中）";
                case "V": return "按住";
                case "W":
                case "Q": return "（疾奔）";
            }
            return "";
        }
    }
}
