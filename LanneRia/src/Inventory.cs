/*
 * Runs the pause inventory screen as a static state machine. While GameManager is in the inventory
 * status, it reads input to move cursors, use or equip sub-weapons and switch pages, then draws a
 * dimmed overlay with the current page and a title bar. Update is the per-frame entry point: in
 * play it hands control to the area map, and while the menu is open it calls UpdateInventory. Draw
 * renders whichever page state selects. The cursor indices subIndex and abiIndex and the pulsing
 * slotAlpha are shared by the update and draw paths, so the drawn cursor follows the last update.
 * Initialize must run before any drawing, since the draw methods use the textures it loads.
 */
using LanneRia.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace LanneRia
{
    /// <summary>
    /// All state lives in static fields, so there is one inventory for the whole game and nothing
    /// to create or pass around.
    /// </summary>
    public static class Inventory
    {
        /// <summary>
        /// Selected page; Update and Draw both switch on it. Input moves it only among the enum
        /// values 1 and 2, while DrawTitleAndStuff labels neighbours across 0 to 2.
        /// </summary>
        public static InventoryState state;
        /// <summary>
        /// subIndex selects one of eight sub-weapon slots: 0 to 3 in the top row and 4 to 7 below.
        /// abiIndex selects one of seventeen skill cells, 0 to 16, laid out in rows of 3, 4, 4, 4
        /// and 2. MoveSubs and MoveSkills keep both inside those ranges.
        /// </summary>
        static int subIndex, abiIndex;

        const int pages = 2;

        /// <summary>
        /// Page artwork fetched by Initialize; the draw methods assume these are already set.
        /// </summary>
        static Texture2D blank, abilityBase, subBase, subSelected, subStatus, subBosses, 
            abilities, abilitiesSelected, skills;
        /// <summary>
        /// Opacity of the pulsing cursor and the equipped-item ring, kept between 0.33 and 1 and
        /// advanced once per inventory update by SlotAlpha.
        /// </summary>
        static float slotAlpha;
        /// <summary>
        /// Direction of the pulse; it flips each time slotAlpha reaches either end.
        /// </summary>
        static bool slotAlphaIncreasing;
        /// <summary>
        /// Calls left to hold slotAlpha at an end before it starts moving again.
        /// </summary>
        static int slotStopTime;

        //Inventory & Map
        const float fontScaleMain = 0.225f, fontScaleSub = 0.150f;
        /// <summary>
        /// Fetches every texture the pages draw from the content bank; call this before the first
        /// Draw.
        /// </summary>
        public static void Initialize()
        {
            state = InventoryState.Map;
            subBase = ContentBank.instance.GetTexture("InventorySubsBase");
            subSelected = ContentBank.instance.GetTexture("InventorySubsSelected");
            subStatus = ContentBank.instance.GetTexture("InventorySubsStatus");
            subBosses = ContentBank.instance.GetTexture("InventorySubsBosses");
            abilityBase = ContentBank.instance.GetTexture("InventoryAbilityBase");
            abilitiesSelected = ContentBank.instance.GetTexture("InventoryAbilitySelected");
            abilities = ContentBank.instance.GetTexture("InventoryAbility");
            skills = ContentBank.instance.GetTexture("InventoryAbilitySkills");
            blank = ContentBank.instance.GetTexture("InventoryBlank");
            // This later assignment overrides the earlier one, so after Initialize the inventory
            // opens on the sub-weapon page.
            state = InventoryState.Subs;
        }

        #region Update
        /// <summary>
        /// With the player at 0 HP or less, it hides the partly shown map and drops out of the
        /// inventory, so neither the map nor the menu takes input. Otherwise it routes to the map
        /// handler in play, or to UpdateInventory while the menu is open.
        /// </summary>
        public static void Update()
        {
            if (GameManager.GetPlayer().HP <= 0)
            {
                AreaMapHandler.PartlyVisible = false;
                if (GameManager.GameState == GameStatus.inventory)
                    GameManager.GameState = GameStatus.game;
                return;
            }
            switch (GameManager.GameState)
            {
                case GameStatus.game: AreaMapHandler.HandleMap(); break;
                case GameStatus.inventory: UpdateInventory(); break;
            }
        }

        /// <summary>
        /// Order matters here. A fade or an open shop closes the inventory before any input is
        /// read. SlotAlpha and the page update run next. The close buttons are checked before
        /// Input, so a frame that closes the menu does not also switch page.
        /// </summary>
        static void UpdateInventory()
        {
            if (GameManager.Fading() || GameManager.shopping)
            {
                if (GameManager.GameState == GameStatus.inventory)
                {
                    GameManager.GameState = GameStatus.game;
                    return;
                }
            }
            SlotAlpha();

            // Reset to 60 on every inventory frame; DrawTitleAndStuff sets the same value before
            // drawing the gold.
            GameManager.GetGameUI().drawGold = 60;

            switch (state)
            {
                case InventoryState.Map: AreaMapHandler.HandleMap(); break;
                case InventoryState.Subs: UpdateSubs(); break;
                case InventoryState.Skills: UpdateSkills(); break;
            }

            // Releasing any of select, start or heavy attack closes the menu and returns without
            // calling Input.
            if (PlayerInput.select.released || PlayerInput.start.released || PlayerInput.attackHeavy.released)
            {
                GameManager.GameState = GameStatus.game;
                return;
            }

            Input();
        }

        /// <summary>
        /// Triangle-wave pulse that moves 0.02 per call and holds 30 calls at each end. Rising from
        /// 0.33 to 1 takes about 34 calls, so one full cycle is roughly 34 + 30 + 34 + 30 = 128
        /// calls.
        /// </summary>
        static void SlotAlpha()
        {
            if (slotStopTime <= 0)
            {
                if (slotAlphaIncreasing)
                {
                    slotAlpha += 0.02f;
                    if (slotAlpha >= 1)
                    {
                        // Clamping to the exact end before flipping stops float steps from
                        // drifting past the range.
                        slotAlpha = 1;
                        slotAlphaIncreasing = !slotAlphaIncreasing;
                        slotStopTime = 30;
                    }
                }
                else
                {
                    slotAlpha -= 0.02f;
                    if (slotAlpha <= 0.33f)
                    {
                        slotAlpha = 0.33f;
                        slotAlphaIncreasing = !slotAlphaIncreasing;
                        slotStopTime = 30;
                    }
                }
            }
            else slotStopTime -= 1;
        }

        /// <summary>
        /// Cycles pages with the dash buttons. Right adds one and wraps anything above 2 to 1; left
        /// subtracts one and wraps anything at or below 0 to 2. For example, 2 right gives 3, which
        /// wraps to 1, and 1 left gives 0, which wraps to 2. Both wraps skip the value 0, so these
        /// buttons alternate between the values 1 and 2.
        /// </summary>
        public static void Input()
        {
            int newState = ((int)state);
            if (PlayerInput.dashR.pressed)
            {
                AudioManager.PlaySound("MenuNext", RNG.GetF(0.6F, 0.7F), RNG.GetF(-0.15f, 0.15f), 0, false);
                newState++;
                if (newState > 2)
                    newState = 1;
            }
            else if (PlayerInput.dashL.pressed)
            {
                AudioManager.PlaySound("MenuLast", RNG.GetF(0.6F, 0.7F), RNG.GetF(-0.15f, 0.15f), 0, false);
                newState--;
                if (newState <= 0) newState = 2;
            }
            if ((int)state != newState)
                state = (InventoryState)(newState);
        }

        public static void UpdateSubs()
        {
            MoveSubs();
        }

        /// <summary>
        /// Moves the slot cursor, then handles using and equipping. Left and right wrap within a
        /// row: 3 right goes to 0, and 4 left goes to 7. Up and down both switch rows by adding or
        /// subtracting 4, which with two rows is the same move. Sub uses the selected item wherever
        /// it sits. Jump uses the item only when it is already equipped, and otherwise falls
        /// through to equip it. Light attack only equips.
        /// </summary>
        public static void MoveSubs()
        {
            if (PlayerInput.InventoryRight())
            {
                if (subIndex == 3)
                    subIndex = 0;
                else if (subIndex == 7)
                    subIndex = 4;
                else subIndex++;
            }
            else if (PlayerInput.InventoryLeft())
            {
                if (subIndex == 0)
                    subIndex = 3;
                else if (subIndex == 4)
                    subIndex = 7;
                else subIndex--;
            }
            else if (PlayerInput.InventoryUp())
            {
                if (subIndex >= 0 && subIndex <= 3) subIndex += 4;
                else if (subIndex >= 4 && subIndex <= 7) subIndex -= 4;
            }
            else if (PlayerInput.InventoryDown())
            {
                if (subIndex >= 0 && subIndex <= 3) subIndex += 4;
                else if (subIndex >= 4 && subIndex <= 7) subIndex -= 4;
            }

            if (PlayerInput.sub.pressed || PlayerInput.jump.pressed)
            {
                //Sub slot guy.
                if (subIndex <= 7)
                {
                    var item = GameManager.GetPlayer().GetSub(subIndex);
                    // With jump pressed, only the equipped item may be used here; a non-equipped
                    // item is left for the equip block below.
                    if (!PlayerInput.jump.pressed || item == GameManager.GetPlayer().curSubweapon)
                    {
                        // Items with a count of zero and the four listed kinds are not used by
                        // this path; for them the press can only reach the equip block.
                        if (item != null && item.count > 0 && item.sub != ItemEnum.Shield && item.sub != ItemEnum.Axe && item.sub != ItemEnum.Lantern && item.sub != ItemEnum.Boomerang)
                        {
                            // An item is still cooling down while lastUse + cooldown is ahead of
                            // GetT (e.g. 100 + 50 = 150 > 120). This return leaves MoveSubs
                            // entirely, so such a press also skips the equip block in the same
                            // frame.
                            if (item.sub == ItemEnum.None || item.lastUse + item.cooldown > GameManager.GetPlayer().GetT())
                                return;

                            // The cooldown is stamped before the switch, so an antidote press with
                            // no negative status still starts its cooldown without spending a
                            // potion.
                            item.lastUse = GameManager.GetPlayer().GetT();
                            switch (item.sub)
                            {
                                case ItemEnum.PotionAntidote:
                                    if (GameManager.GetPlayer().HasNegativeStatus())
                                    {
                                        item.count -= 1;
                                        item.action.Invoke(GameManager.GetPlayer());
                                    }
                                    break;

                                default:
                                    item.count -= 1;
                                    item.action.Invoke(GameManager.GetPlayer());
                                    break;
                            }
                        }
                    }
                }
            }

            // Equips the selected slot when it holds an item that differs from the current one;
            // the sound plays only when the sub-weapon actually changes.
            if (PlayerInput.jump.pressed || PlayerInput.attackLight.pressed)
            {
                if (subIndex <= 7)
                {
                    var item = GameManager.GetPlayer().GetSub(subIndex);
                    if (item != null)
                    {
                        var curItem = GameManager.GetPlayer().curSubweapon;
                        if (item != curItem)
                        {
                            GameManager.GetPlayer().ChangeSub(subIndex);
                            AudioManager.PlaySound("MenuSelect", RNG.GetF(0.6F, 0.7F), RNG.GetF(-0.15f, 0.15f), 0, false);
                        }
                    }
                }
            }
        }

        public static void UpdateSkills()
        {
            MoveSkills();
        }

        /// <summary>
        /// Grid navigation over the seventeen skill cells, row by row: 0-2, 3-6, 7-10, 11-14 and
        /// 15-16. Right and left wrap within the row. Up and down move between rows, and the short
        /// rows are mapped onto columns by hand. The four checks are separate ifs, so several
        /// directions pressed in one frame are all applied in sequence.
        /// </summary>
        public static void MoveSkills()
        {
            if (PlayerInput.InventoryRight())
            {
                if (abiIndex == 2) //This is the edge row
                    abiIndex = 0;
                else if (abiIndex == 6) //This is another edge row
                    abiIndex = 3;
                else if (abiIndex == 10) //Middle row
                    abiIndex = 7;
                else if (abiIndex == 14) //4th row
                    abiIndex = 11;
                else if (abiIndex == 16) //last row (5th)
                    abiIndex = 15;
                else abiIndex++;
            }

            if (PlayerInput.InventoryLeft())
            {
                if (abiIndex == 0) //This is the edge row
                    abiIndex = 2;
                else if (abiIndex == 3) //This is another edge row
                    abiIndex = 6;
                else if (abiIndex == 7) //Middle row
                    abiIndex = 10;
                else if (abiIndex == 11) //4th row
                    abiIndex = 14;
                else if (abiIndex == 15) //last row (5th)
                    abiIndex = 16;
                else abiIndex--;
            }

            // Traces: 0 wraps to 11, while 1 and 2 wrap to 15 and 16. 3, 4 and 5 subtract 3 to
            // reach 0, 1 and 2. 6 subtracts 4 and lands on 2. 15 and 16 go to 12 and 13. Every
            // other cell subtracts 4, e.g. 9 to 5.
            if (PlayerInput.InventoryUp())
            {
                if (abiIndex == 0)
                    abiIndex = 11;
                else if (abiIndex == 1) //Then 15
                    abiIndex = 15;
                else if (abiIndex == 2) //Then 16
                    abiIndex = 16;
                else if (abiIndex == 15 || abiIndex == 16 || abiIndex <= 5)
                    abiIndex -= 3;
                else abiIndex -= 4;
            }

            if (PlayerInput.InventoryDown())
            {
                // Traces: 0-2 go to 3-5, and 3-10 add 4, e.g. 6 to 10 and 8 to 12. 11 wraps to 0
                // and 14 goes to 6. 12 and 13 go to 15 and 16, and 15 and 16 wrap to 1 and 2.
                if (abiIndex <= 2)
                    abiIndex += 3;
                else if (abiIndex <= 10)
                    abiIndex += 4;
                else if (abiIndex == 11)
                    abiIndex = 0;
                else if (abiIndex == 14)
                    abiIndex = 6;
                else if (abiIndex == 12 || abiIndex == 13)
                    abiIndex += 3;
                else if (abiIndex == 15)
                    abiIndex = 1;
                else if (abiIndex == 16)
                    abiIndex = 2;
            }

            // Jump on cell 5 flips the enemy-health display; this does not check
            // PlayerHasTheAbility.
            if (PlayerInput.jump.pressed && abiIndex == 5)
                GameManager.ShowDemHealths = !GameManager.ShowDemHealths;
        }
        #endregion Update

        #region Draw
        /// <summary>
        /// Draws only while the inventory is really shown. A fade in progress forces the game back
        /// to play and draws nothing, and an open shop also draws nothing. The dim layer is the
        /// bank's pixel texture in black at alpha 150, scaled by the virtual screen size plus 32
        /// and placed 16 pixels up and left of the screen corner. The title bar is drawn last, so
        /// it sits over the page.
        /// </summary>
        public static void Draw(SpriteBatch spriteBatch)
        {
            if (GameManager.Fading() && GameManager.GameState != GameStatus.game)
            {
                GameManager.GameState = GameStatus.game;
                return;
            }

            if (GameManager.shopping)
                return;

            //Drawing Inv
            Vector2 upperLeft = Camera.getScreenUpperLeftCorner() - Vector2.One * 16;
            Vector2 drawSize = Resolution.getVirtualScreenSize() + Vector2.One * 32;

            spriteBatch.Draw(ContentBank.instance.pixel, upperLeft, null, new Color(0, 0, 0, 150), 0, Vector2.Zero, drawSize, SpriteEffects.None, 0);

            switch (state)
            {
                case InventoryState.Map: DrawMapFull(spriteBatch); break;
                case InventoryState.Subs: DrawSubs(spriteBatch); break;
                case InventoryState.Skills: DrawSkills(spriteBatch); break;
            }

            DrawTitleAndStuff(spriteBatch);
        }

        /// <summary>
        /// Draws the sub-weapon page in layers: the frame, the item icons with the text panel, the
        /// progress marks, and then the pulsing orange cursor on top. The cursor uses the same slot
        /// formula as DrawItems: 91 + column × 34 across, and 50 down plus 30 for the second row.
        /// For example, subIndex 6 is column 2 of the second row, at (159, 80) from the corner.
        /// </summary>
        public static void DrawSubs(SpriteBatch spriteBatch)
        {
            Vector2 vec = Camera.getScreenUpperLeftCorner();
            spriteBatch.Draw(subBase, vec, Color.White);
            DrawItems(spriteBatch, vec);
            DrawProgress(spriteBatch, vec);
            
            {//subSelected cursor graphic
                vec.X += 91f;
                vec.Y += 50f;
                vec.X += subIndex > 3 ? (subIndex - 4) * 34 : (subIndex) * 34;
                vec.X += subIndex > 7 ? 16 : 0; //Extra space to divide.
                vec.Y += subIndex > 3 ? 30 : 0;
                spriteBatch.Draw(subSelected, vec, new Color(Color.Orange, slotAlpha));
            }
        }

        static void DrawProgress(SpriteBatch spriteBatch, Vector2 start)
        {
            {
                // Health pickup IDs 0 to 10 are probed, and only IDs that exist get a 9×9 mark.
                // The pen moves 11 pixels only after a draw, so missing IDs leave no gap. Source x
                // is 9 when the pickup is picked up and 0 otherwise, and source row 0 holds the
                // health marks.
                Vector2 vec = start + new Vector2(238f, 53f);
                for (byte i = 0; i <= 10; i++)
                {
                    var pickup = GameManager.GetHealthPickupByID(i);
                    if (pickup != null)
                    {
                        spriteBatch.Draw(subStatus, vec, new Rectangle(pickup.pickedUp ? 9 : 0, 0, 9, 9), Color.White);
                        vec.X += 11;
                    }
                }
            }
            {//Stamina stocks
                // Same scheme for stamina pickups: 14 pixels lower, using source row y 9 of
                // subStatus.
                Vector2 vec = start + new Vector2(238f, 67f);
                for (byte i = 0; i <= 10; i++)
                {
                    var pickup = GameManager.GetStaminaPickupByID(i);
                    if (pickup != null)
                    {
                        spriteBatch.Draw(subStatus, vec, new Rectangle(pickup.pickedUp ? 9 : 0, 9, 9, 9), Color.White);
                        vec.X += 11;
                    }
                }
            }
            {//No damage
                // Four boss slots 27 pixels apart. Each draws the same 7×8 mark when its no-damage
                // flag is set, and the pen steps either way so each boss keeps a fixed spot.
                Vector2 vec = start + new Vector2(247, 106);
                for (byte i = 0; i < 4; i++)
                {
                    switch (i)
                    {
                        case 0: if (GameManager.BossCentaurNoDamage) spriteBatch.Draw(subStatus, vec, new Rectangle(7, 18, 7, 8), Color.White); break;
                        case 1: if (GameManager.BossRidgeNoDamage) spriteBatch.Draw(subStatus, vec, new Rectangle(7, 18, 7, 8), Color.White); break;
                        case 2: if (GameManager.BossMonasteryNoDamage) spriteBatch.Draw(subStatus, vec, new Rectangle(7, 18, 7, 8), Color.White); break;
                        case 3: if (GameManager.BossFinalNoDamage) spriteBatch.Draw(subStatus, vec, new Rectangle(7, 18, 7, 8), Color.White); break;
                    }
                    vec.X += 27;
                }
            }
            { //Bosses killed

                // Portrait widths 29, 26, 25 and 26 match their source offsets 0, 29, 55 and 80,
                // so the strip reproduces the texture's layout. As with the marks, the pen
                // advances whether or not the boss is killed.
                Vector2 vec = start + new Vector2(239, 78);
                for (byte i = 0; i < 4; i++)
                {
                    switch (i)
                    {
                        case 0:
                            if (GameManager.BossCentaurKilled)
                                spriteBatch.Draw(subBosses, vec, new Rectangle(0, 0, 29, 29), Color.White);
                            vec.X += 29;
                            break;
                        case 1:
                            if (GameManager.BossRidgeKilled)
                                spriteBatch.Draw(subBosses, vec, new Rectangle(29, 0, 26, 29), Color.White);
                            vec.X += 26;
                            break;
                        case 2:
                            if (GameManager.BossMonasteryKilled)
                                spriteBatch.Draw(subBosses, vec, new Rectangle(55, 0, 25, 29), Color.White);
                            vec.X += 25;
                            break;
                        case 3:
                            if (GameManager.BossFinalKilled)
                                spriteBatch.Draw(subBosses, vec, new Rectangle(80, 0, 26, 29), Color.White);
                            vec.X += 0;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Skills page: the frame, the owned ability icons, the cursor, and then the name and
        /// description of the selected ability if the player owns it. The cursor base (92, 51) sits
        /// two pixels up and left of the icon base used in DrawSkillPics.
        /// </summary>
        public static void DrawSkills(SpriteBatch spriteBatch)
        {
            Vector2 vec = Camera.getScreenUpperLeftCorner();
            spriteBatch.Draw(abilityBase, vec, Color.White);
            DrawSkillPics(spriteBatch);
            
            {//subSelected cursor graphic
                vec.X += 92f;
                vec.Y += 51f;

                // Row offsets mirror DrawSkillPics. The three-cell top row is shifted 17 pixels,
                // and the bottom row takes its column as abiIndex - 14, so 15 and 16 land under
                // columns 1 and 2. For example, abiIndex 12 is in the fourth row at column 1,
                // giving (126, 141) from the corner.
                if (abiIndex <= 2)
                {
                    vec.X += abiIndex * 34 + 17;
                }
                else if (abiIndex <= 6)
                {
                    vec.X += ((abiIndex - 3) * 34);
                    vec.Y += 30;
                }
                else if (abiIndex <= 10)
                {
                    vec.X += ((abiIndex - 7) * 34);
                    vec.Y += 60;
                }
                else if (abiIndex <= 14)
                {
                    vec.X += ((abiIndex - 11) * 34);
                    vec.Y += 90;
                }
                else if (abiIndex <= 16)
                {
                    vec.X += ((abiIndex - 14) * 34);
                    vec.Y += 120;
                }
                spriteBatch.Draw(abilitiesSelected, vec, new Color(Color.Orange, slotAlpha));
            }

            // Locked abilities show no text, so the panel stays empty while the cursor sits on
            // them.
            if (PlayerHasTheAbility(abiIndex))
            {
                Vector2 drawPosition = Camera.getScreenUpperLeftCorner();
                drawPosition.X += 293;
                drawPosition.Y += 59;
                string name = AbilityName(abiIndex);
                FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, name, drawPosition, Color.MonoGameOrange, Color.Black, 0.9f, 0.135f, FontOffset.CenterXLeft);
                
                name = AbilityDescription(abiIndex);
                // The description starts 58 pixels left of the name and 12 pixels below it, at
                // (235, 71) from the corner.
                drawPosition.X -= 58;
                drawPosition.Y += 12;
                FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, name, drawPosition, Menu.instance.drawColor, Color.Black, 0.9f, 0.135f, FontOffset.None);
            }
        }

        /// <summary>
        /// Draws an icon for each owned ability in the same grid cell the cursor uses, taking a
        /// 23×23 tile from the skills sheet at that cell's column and row. The loop runs to 18, but
        /// PlayerHasTheAbility returns false above 16, so at most seventeen icons draw.
        /// </summary>
        public static void DrawSkillPics(SpriteBatch spriteBatch)
        {
            Vector2 vec = Camera.getScreenUpperLeftCorner();
            vec.X += 94;
            vec.Y += 53;
            for (int i = 0; i < 19; i++)
            {
                if (PlayerHasTheAbility(i))
                {
                    int yMult = 1;
                    int xMult = 1;
                    // The pen is restored after each icon, so offsets do not accumulate across
                    // iterations.
                    float oldX = vec.X;
                    float oldY = vec.Y;
                    if (i <= 2) //This is the edge row
                    {
                        // Top-row cells get the same 17-pixel shift as the cursor. For example, i
                        // = 2 is drawn at x 94 + 17 + 68 = 179 using tile (46, 0).
                        vec.X += 17;
                        xMult = i;
                        yMult = 0;
                    }
                    else if (i <= 6)
                    {
                        xMult = i - 3;
                        yMult = 1;
                    }
                    else if (i <= 10)
                    {
                        xMult = i - 7;
                        yMult = 2;
                    }
                    else if (i <= 14)
                    {
                        xMult = i - 11;
                        yMult = 3;
                    }
                    else if (i <= 16)
                    {
                        xMult = i - 14;
                        yMult = 4;
                    }
                    vec.X += (xMult * 34);
                    vec.Y += (yMult * 30);
                    spriteBatch.Draw(skills, vec, GetSkillRect(xMult, yMult), Color.White);
                    vec.X = oldX;
                    vec.Y = oldY;
                }
            }
        }

        /// <summary>
        /// Maps a grid index to one of the player's powerup flags. Index 0 is always available, and
        /// index 6 is granted by either water powerup. Any index outside 0-16 reports false, which
        /// is what hides loop values 17 and 18.
        /// </summary>
        static bool PlayerHasTheAbility(int i)
        {
            switch (i)
            {
                case 0: return true;
                case 1: return GameManager.GetPlayer().powerups.Hammer;
                case 2: return GameManager.GetPlayer().powerups.Spear;
                case 3: return GameManager.GetPlayer().powerups.AirDash;
                case 4: return GameManager.GetPlayer().powerups.DoubleJump;
                case 5: return GameManager.GetPlayer().powerups.DemonEyes;
                case 6: return GameManager.GetPlayer().powerups.WaterBreath || GameManager.GetPlayer().powerups.WaterWalk;
                case 7: return GameManager.GetPlayer().powerups.DashLight;
                case 8: return GameManager.GetPlayer().powerups.DashHeavy;
                case 9: return GameManager.GetPlayer().powerups.HammerCombo;
                case 10: return GameManager.GetPlayer().powerups.HammerAir;
                case 11: return GameManager.GetPlayer().powerups.GroundPound;
                case 12: return GameManager.GetPlayer().powerups.SpearRekka;
                case 13: return GameManager.GetPlayer().powerups.DiveKick;
                case 14: return GameManager.GetPlayer().powerups.DiveKickUber;
                case 15: return GameManager.GetPlayer().powerups.Uppercut;
                case 16: return GameManager.GetPlayer().powerups.UpperSmash;
                default: return false;
            }
        }

        /// <summary>
        /// Display names by grid index, in the same order as PlayerHasTheAbility; an index out of
        /// range gives an empty string.
        /// </summary>
        static string AbilityName(int i)
        {
            switch (i)
            {
                case 0: return "普通攻击";
                case 1: return "重击";
                case 2: return "Spear";
                case 3: return "空中飞跃";
                case 4: return "恶魔之翼";
                case 5: return "恶魔之眼";
                case 6: return "水流精通";
                case 7: return "普通疾冲攻击";
                case 8: return "重型疾冲攻击";
                case 9: return "重型连击攻击";
                case 10: return "空中锤头攻击";
                case 11: return "捶地";
                case 12: return "长矛冲锋";
                case 13: return "俯冲踢击";
                case 14: return "超级踢击";
                case 15: return "上击";
                case 16: return "上锤";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Descriptions carry embedded line breaks to fit the panel. Case 5 is rebuilt on every
        /// call from ShowDemHealths, so its text follows the toggle in MoveSkills from the next
        /// frame on.
        /// </summary>
        static string AbilityDescription(int i)
        {
            switch (i)
            {
                case 0: return "标准攻击，\n最多3连击。\n每一次打击都会\n汲取一点\n敌人精华。";
                case 1: return "召唤大锤。\n可以蓄力打破\n盾牌并且造成更多\n伤害。";
                case 2: return "使用后-\n前-普通攻击投掷长矛。\n你还可以站在\n长矛上面到达\n更高区域，但是维持它们的\n精华\n没办法永远持续下去……";
                case 3: return "允许在\n空中疾冲";
                case 4: return "允许在\n空中二次跳跃。";
                case 5: return "允许你感应\n敌人生命值。\n切换" + (GameManager.ShowDemHealths ? "on" : "关闭");
                case 6: return "允许你行走在\n水面\n以及水底呼吸。";
                case 7: return "疾奔然后使用普通\n攻击切割\n敌人，但是要注意\n装甲敌人……";
                case 8: return "疾奔然后使用重\n击，在疾奔时挥舞\n重锤。";
                case 9: return "使用3连击\n拓展重击方式！";
                case 10: return "你可以在空中\n挥舞重锤！\n摧毁大量\n敌人。";
                case 11: return "在空中时\n按住重击键\n使用。可以用来\n打破特殊楼层。";
                case 12: return "按下-前-\n普通攻击施放\n穿刺\n攻击并且造成\n巨量伤害。";
                case 13: return "在空中时按住\n普通攻击\n使出俯冲踢击。";
                case 14: return "超级俯冲踢击。按住下\n键然后按下\n普通攻击。";
                case 15: return "下-上-\n普通攻击。击飞你的\n敌人！";
                case 16: return "使用下-上-\n重击。可以用来\n击破特殊\n楼层。";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Source tile in the skills sheet, using 23-pixel cells addressed by column and row; for
        /// example, (2, 3) gives x 46, y 69.
        /// </summary>
        static Rectangle GetSkillRect(int xmult, int ymult)
        {
            return new Rectangle(23 * xmult, 23 * ymult, 23, 23);
        }
        #endregion Draw

        #region Stuff and Misc
        /// <summary>
        /// Header: the page's enum name in upper case centred near the top, labels for the
        /// neighbouring pages 90 pixels to either side, and the gold counter.
        /// </summary>
        static void DrawTitleAndStuff(SpriteBatch spriteBatch)
        {
            string name = state.ToString().ToUpper();
            Vector2 drawPosition = Camera.getScreenUpperLeftCorner();
            drawPosition.X += Resolution.getVirtualScreenSize().X * 0.5f;
            drawPosition.Y += 24;

            Vector2 rStr = drawPosition;
            Vector2 lStr = drawPosition;
            // Centring subtracts half the string's measured size at scale 0.25.
            drawPosition -= (ContentBank.instance.mainFont54.MeasureString(name) * 0.5f * 0.25f);
            FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, name, drawPosition, Menu.instance.drawColor, Color.Black, 1f, fontScaleMain, FontOffset.None);
            int newState = ((int)state);


            // Neighbour labels wrap across all three values 0 to 2, unlike Input, which cycles
            // only 1 and 2. With state at 2, the right label names value 0 and the left names
            // value 1.
            newState++;
            if (newState > 2) newState = 0;
            int oldState = ((int)state);
            oldState--;
            if (oldState < 0) oldState = 2;
            InventoryState oldStateE = (InventoryState)(oldState);
            InventoryState newStateE = (InventoryState)(newState);
            string nDS = string.Format("RDASH - {0} >", newStateE.ToString().ToUpper());
            string oDS = string.Format("< {0} - LDASH", oldStateE.ToString().ToUpper());

            rStr.X += 90;
            FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, nDS, rStr, Menu.instance.drawColor, Color.Black, 0.9f, fontScaleSub, FontOffset.None);
            lStr.X -= 90;
            FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, oDS, lStr, Menu.instance.drawColor, Color.Black, 0.9f, fontScaleSub, FontOffset.MoveXLeft);
            GameManager.GetGameUI().drawGold = 60;
            GameManager.GetGameUI().DrawGold(spriteBatch);
        }

        /// <summary>
        /// Draws each sub-weapon icon in list order, builds the text for the slot under the cursor,
        /// and rings the equipped item. Slot i uses the same grid as the cursor, so a weapon's
        /// position in the list decides its position on screen. Icons show when visibleInInventory
        /// is set or count is above zero, and are greyed at a count of zero or below. A hidden or
        /// missing slot leaves itemN and itemD empty, so empty text is drawn.
        /// </summary>
        static void DrawItems(SpriteBatch spriteBatch, Vector2 startPos)
        {
            List<SubWeapon> items = GameManager.GetPlayer().subweapons;
            SubWeapon current = GameManager.GetPlayer().curSubweapon;
            string itemN = "";
            string itemD = "";

            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                {
                    Vector2 vec = startPos;
                    vec.X += 91f;
                    vec.Y += 50f;
                    vec.X += i > 3 ? (i - 4) * 34 : (i) * 34;
                    vec.Y += i > 3 ? 30 : 0;
                    // Icons in the top row and in slot 7 move up and left by one pixel, and slot 5
                    // moves up only; the cursor frame is not shifted.
                    if ((i <= 3) || (i == 7))
                    {
                        vec.X -= 1f;
                        vec.Y -= 1f;
                    }
                    else if (i == 5)
                    {
                        vec.Y -= 1f;
                    }
                    if (item.visibleInInventory || item.count > 0)
                    {
                        Color c = Color.White;
                        if (item.count <= 0)
                            c = new Color(0.3f, 0.3f, 0.3f, 0.8f);

                        spriteBatch.Draw(item.subTexture, vec, c);

                        if (subIndex == i)
                        {
                            itemN = item.name;
                            itemD = item.description;
                            // A count line appears for items with countMax above 1 and for revive
                            // potions. Other items get a blank line instead, so the prompts below
                            // start at the same height.
                            if (item.countMax > 1 || item.sub == ItemEnum.PotionRevive)
                                itemD += string.Format("\n\nOwned {0}/{1}", item.count, item.countMax);
                            else itemD += "\n";
                            // Prompts name the bound pad button or key, depending on
                            // PlayerInput.IsUsingGamepad. The quick-use and use prompts are added
                            // only for the top row, slots 0-3.
                            if (item.sub != GameManager.GetPlayer().curSubweapon.sub)
                            {
                                itemD += "\n按" + (PlayerInput.IsUsingGamepad ? PlayerInput.jump.PadButton.ToString() : PlayerInput.jump.Key.ToString()) + "装备。";
                                if (i <= 3)
                                    itemD += " (Quick Use with " + (PlayerInput.IsUsingGamepad ? PlayerInput.sub.PadButton.ToString() : PlayerInput.sub.Key.ToString()) + ")";
                            }
                            else if (i <= 3) itemD += "\n按" + (PlayerInput.IsUsingGamepad ? PlayerInput.jump.PadButton.ToString() : PlayerInput.jump.Key.ToString()) + " to Use.";
                        }
                        // The ring matches by sub kind, not by object, and reuses the cursor
                        // formula, including the 16-pixel term for indices above 7.
                        if (current.sub == item.sub)
                        {
                            Vector2 vec2 = startPos;
                            vec2.X += 91f;
                            vec2.Y += 50f;
                            vec2.X += i > 3 ? (i - 4) * 34 : (i) * 34;
                            vec2.X += i > 7 ? 16 : 0; //Extra space to divide.
                            vec2.Y += i > 3 ? 30 : 0;
                            spriteBatch.Draw(subSelected, vec2, new Color(Color.MonoGameOrange, slotAlpha));
                        }
                    }
                }
            }

            // The name is drawn at (224, 128) from the corner, and the description 125 pixels left
            // and 7 lower, at (99, 135).
            Vector2 vec3 = startPos;
            vec3.X += 224;
            vec3.Y += 128;
            FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, itemN, vec3, Color.MonoGameOrange, Color.Black, 1f, fontScaleSub, FontOffset.CenterLeft);
            vec3.X -= 125;
            vec3.Y += 7;
            FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, itemD, vec3, Menu.instance.drawColor, Color.Black, 1f, fontScaleSub, FontOffset.None);
        }
        #endregion Stuff and Misc

        #region Map
        /// <summary>
        /// PartlyVisible and partlyVisible are separate members of AreaMapHandler; either one being
        /// set is enough to draw.
        /// </summary>
        public static void DrawMap(SpriteBatch spriteBatch)
        {
            // In play the map shows only while revealed or fading out.
            if (AreaMapHandler.PartlyVisible || AreaMapHandler.partlyVisible > 0)
                AreaMapHandler.Draw(spriteBatch);
        }
        #endregion Map

        /// <summary>
        /// Map page draw used by Draw when state selects the map; unlike DrawMap, it draws without
        /// checking the visibility flags.
        /// </summary>
        public static void DrawMapFull(SpriteBatch spriteBatch)
        {
            AreaMapHandler.Draw(spriteBatch);
        }

    }
}
