/*
 * Draws the in-game HUD: health and stamina bars in the top-left corner, the equipped sub-weapon
 * with its cooldown and ammo counter, status-effect icons, a gold counter at the top right, and a
 * boss bar through a BossUI. Update copies the player's values into display fields and animates
 * them, and Draw renders from those fields afterwards. Initialize must run before the first draw
 * to load textures and build the corner rectangle. Reset snaps every animated value to the
 * player's current state. The top-left HUD fades to about a third of its opacity while the
 * player's collider overlaps it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    public class GameUI : GameObject
    {
        /// <summary>
        /// Displayed values: HP is stored doubled, the Old fields trail behind the live value to
        /// draw the lost segment, and the target scales let a raised maximum grow into place.
        /// </summary>
        private float playerHP;
        private float playerHPMax,playerHPOld;
        private float targetHPScale;
        private float targetSTMScale;
        private bool scaleHP, scaleSTM;
        private float playerSTM;
        private float playerSTMOld, playerSTMMax;

        /// <summary>
        /// gold is the real amount; goldTemp is the value shown, which rolls toward gold a few
        /// units per frame.
        /// </summary>
        private float gold;
        private float goldTemp;
        /// <summary>
        /// Lets other code set the shown gold directly, for example to the real amount so no roll
        /// plays.
        /// </summary>
        public float SetGoldTemp { set { goldTemp = value; } }
        /// <summary>
        /// Frames left to keep the gold counter visible; DrawGold fades the counter in while this
        /// is positive and out once it reaches zero.
        /// </summary>
        public int drawGold;
        private float drawGoldAlpha;

        private Texture2D UISub;
        private Texture2D UIHP;
        private Texture2D UIHPend;
        private Texture2D UISTM;
        private Texture2D UISTMend;
        /// <summary>
        /// Source rectangles picking pixel columns 0, 1 and 2 of a bar texture, which are then
        /// stretched horizontally into whole bars.
        /// </summary>
        private Rectangle bar_damaged;
        private Rectangle bar_full;
        private Rectangle bar_empty;
        private Rectangle countRect;

        private Texture2D itemCounter;
        private Texture2D goldCounter;

        /// <summary>
        /// HUD opacity multiplier, kept between 0.334 and 1.
        /// </summary>
        private float TopLeftAlpha = 1f;
        /// <summary>
        /// Screen-space area, 184 by 56, covering the top-left HUD, tested against the player each
        /// frame.
        /// </summary>
        private Rect TopLeft;

        private BossUI bossUI = new BossUI();

        public override void Update()
        {
            float oldHp = playerHPMax;
            // HP and its maximum are doubled, and each doubled unit is drawn 5 pixels wide, so one
            // player HP point takes 10 pixels; the previous maximum is kept to detect a change
            // this frame.
            playerHP = (GameManager.GetPlayer().HP) * 2f;
            playerHPMax = (GameManager.GetPlayer().maxHP) * 2f;
            if(oldHp != playerHPMax)
            { 
            // A larger maximum starts the grow animation from the last drawn target, and a smaller
            // one snaps the target down at once.
            if (oldHp < playerHPMax)
            {
                scaleHP = true;
            }
            else
            {
                targetHPScale = playerHPMax;
                    scaleHP = false;
            }
            }
            float oldStm = playerSTMMax;
            playerSTM = (GameManager.GetPlayer().STM); 
            playerSTMMax = GameManager.GetPlayer().maxSTM;
            if (oldStm != playerSTMMax)
            {
                if (oldStm < playerSTMMax)
                {
                    scaleSTM = true;
                }
                else
                {
                    targetSTMScale = playerSTMMax;
                    scaleSTM = false;
                }
            }

            // Clamped to 1 after the change checks, so the ratios in DrawDamagedBars never divide
            // by zero.
            if (playerSTMMax <= 0)
                playerSTMMax = 1;
            if (playerHPMax <= 0)
                playerHPMax = 1;

            gold = GameManager.GetGold();
            // While shopping, or while the shown value is still rolling, the counter is held at
            // least 60 frames from hiding, so it stays up for 60 frames after the roll settles.
            if (GameManager.shopping || goldTemp != gold)
            {
                if (drawGold < 60)
                    drawGold = 60;

            }
            if (drawGold > 0)
                drawGold--;

            // Roll speed grows with the gap: a gap of 700 moves 10 per frame, while a gap of 150
            // moves 3.
            int buillionSpeed = 3;
            if (Math.Abs(gold - goldTemp) > 1500)
                buillionSpeed = 20;
            else if (Math.Abs(gold - goldTemp) > 1000)
                buillionSpeed = 15;
            else if (Math.Abs(gold - goldTemp) > 600)
                buillionSpeed = 10;
            else if (Math.Abs(gold - goldTemp) > 200)
                buillionSpeed = 5;

            // Each branch clamps to gold, so the shown value never overshoots.
            if (goldTemp < gold)
            {
                if (goldTemp + buillionSpeed < gold)
                    goldTemp += buillionSpeed;
                else
                    goldTemp = gold;
            }
            else if (goldTemp > gold)
            {
                if (goldTemp - buillionSpeed > gold)
                    goldTemp -= buillionSpeed;
                else
                    goldTemp = gold;
            }

            // The trail only falls here, by 5% of the maximum per frame; with a doubled maximum of
            // 20 it drops 1 unit (5 pixels) per frame until it meets the current value.
            // DrawDamagedBars raises it when the value goes up.
            if (playerHPOld > playerHP)
            {
                playerHPOld -= playerHPMax * 0.05f;
                if (playerHPOld < playerHP)
                    playerHPOld = playerHP;
            }

            if (playerSTMOld > playerSTM)
            {
                playerSTMOld -= playerSTMMax * 0.05f;
                if (playerSTMOld < playerSTM)
                    playerSTMOld = playerSTM;
            }

            // Extends the drawn maximum by 1% of the new maximum per frame until it passes the
            // maximum, then clamps and stops; a rise from 20 to 24 adds 0.24 per frame and takes
            // 17 frames.
            if (scaleHP)
            {
                targetHPScale += playerHPMax * 0.01f;
                if (targetHPScale > playerHPMax)
                {
                    targetHPScale = playerHPMax;
                    scaleHP = false;
                }
            }
            if (scaleSTM)
            {
                targetSTMScale += playerSTMMax * 0.01f;
                if (targetSTMScale > playerSTMMax)
                {
                    targetSTMScale = playerSTMMax;
                    scaleSTM = false;
                }
            }

            // The corner rectangle follows the camera; while the player overlaps it the HUD fades
            // by 0.05 per frame down to 0.334, and it recovers at the same rate.
            TopLeft.setPosition(Camera.getScreenUpperLeftCorner());
            if (Collision.Between(GameManager.GetPlayer().worldCollider, TopLeft))
            {
                TopLeftAlpha -= 0.05f;
                if (TopLeftAlpha < 0.334f)
                    TopLeftAlpha = 0.334f;
            }
            else
            {
                TopLeftAlpha += 0.05f;
                if (TopLeftAlpha > 1f)
                    TopLeftAlpha = 1f;
            }

            bossUI.Update();
        }

        public void SetBoss(Enemy boss)
        {
            // A null boss stops the boss bar immediately; otherwise the bar starts tracking the
            // given enemy.
            if (boss != null)
                bossUI.Start(boss);
            else
                bossUI.Stop(true);
        }

        /// <summary>
        /// instantStop is passed through, whereas SetBoss(null) always stops instantly.
        /// </summary>
        public void StopBoss(bool instantStop = true)
        {
            bossUI.Stop(instantStop);
        }

        public Enemy GetBoss()
        {
            return bossUI.boss;
        }

        public void Initialize()
        {
            playerHP = playerHPOld = (GameManager.GetPlayer().maxHP);
            playerSTM = playerSTMOld = (GameManager.GetPlayer().maxSTM);

            goldCounter = ContentBank.instance.GetTexture("GoldCounter");
            UISub = ContentBank.instance.GetTexture("UI_Sub");
            UIHP = ContentBank.instance.GetTexture("UI_Healthbar");
            UIHPend = ContentBank.instance.GetTexture("UI_Healthbar_end");
            UISTM = ContentBank.instance.GetTexture("UI_Staminabar");
            UISTMend = ContentBank.instance.GetTexture("UI_Staminabar_end");
            itemCounter = ContentBank.instance.GetTexture("counter");

            // All three rectangles take their height from the health bar texture and are used for
            // the stamina texture too.
            bar_full = new Rectangle(0, 0, 1, UIHP.Height);
            bar_damaged = new Rectangle(1, 0, 1, UIHP.Height);
            bar_empty = new Rectangle(2, 0, 1, UIHP.Height);
            // Each counter glyph is a 6 by 5 cell in the item counter sheet.
            countRect = new Rectangle(0, 0, 6, 5);

            scaleHP = false;
            scaleSTM = false;

            TopLeft = new Rect(Camera.getScreenUpperLeftCorner(), 184, 56, 0);
            bossUI.Initialize();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The gold counter is drawn even while shopping; everything else is hidden then.
            DrawGold(spriteBatch);

            if (GameManager.shopping)
                return;

            bossUI.Draw(spriteBatch);

            DrawUI(spriteBatch);

        }

        private void DrawSub(SpriteBatch spriteBatch, Vector2 drawPos, Color drawCol)
        {
            // Nothing is drawn when no sub-weapon is equipped.
            SubWeapon sub = GameManager.GetPlayer().curSubweapon;
            if (sub.sub == ItemEnum.None)
                return;

            float cooldownAlpha = 1f;
            // During cooldown the icon's alpha is the fraction elapsed: with a cooldown of 60 and
            // 30 ticks since the last use it draws at 0.5, reaching full opacity when the cooldown
            // ends.
            if (sub.lastUse > 0 && sub.cooldown > 0
                && (GameManager.GetPlayer().GetT() < (long)((long)sub.lastUse + sub.cooldown)))
            {
                cooldownAlpha = MathHelper.Distance(sub.lastUse, GameManager.GetPlayer().GetT()) / sub.cooldown;
                if (cooldownAlpha > 1f)
                    cooldownAlpha = 1f;
                else if (cooldownAlpha < 0f)
                    cooldownAlpha = 0f;
            }

            // An empty sub-weapon is drawn in a fixed translucent grey instead of the HUD colour.
            Color col = (sub.count <= 0) ? new Color(0.3f, 0.3f, 0.3f, 0.8f) : new Color(drawCol, cooldownAlpha * TopLeftAlpha);

            spriteBatch.Draw(sub.subTexture, drawPos, col);

            // Draw a little counter for the sub if it has more than 1 count
            if (sub.countMax > 1)
            {
                // Counts 1 to 5 use row 0 and counts 6 to 10 use row 1 of the counter sheet; for a
                // count of 7, X = 36 - 30 = 6 and Y = 5, the second cell of the second row.
                countRect.X = (sub.count - 1) * 6;
                if (sub.count > 5)
                {
                    countRect.Y = 5;
                    countRect.X -= (5 * 6); //Start subtracting new column
                }
                else
                    countRect.Y = 0; // Start from 0

                spriteBatch.Draw(itemCounter, drawPos + new Vector2(22, 23), countRect, drawCol);
            }
        }

        public void DrawGold(SpriteBatch spriteBatch)
        {
            // Alpha moves by 0.02 per draw call, so a full fade in or out takes 50 frames.
            if (drawGold > 0)
            {
                if (drawGoldAlpha + 0.02f < 1f)
                    drawGoldAlpha += 0.02f;
                else
                    drawGoldAlpha = 1f;
            }
            else
            {
                if (drawGoldAlpha - 0.02f > 0f)
                    drawGoldAlpha -= 0.02f;
                else
                    drawGoldAlpha = 0f;
            }
            if (drawGoldAlpha <= 0f)
                return;

            // Anchored 60 pixels left of the screen's right edge and 13 pixels down.
            Vector2 goldDrawPos = Camera.getScreenUpperLeftCorner();
            goldDrawPos.X += Resolution.getVirtualScreenSize().X;
            goldDrawPos -= new Vector2(60, -13);

            spriteBatch.Draw(goldCounter, goldDrawPos - new Vector2(26, 5), new Color(Color.White, drawGoldAlpha));

            goldDrawPos.X += 13;
            goldDrawPos.Y -= 6;
            // Both strings start at the same position, and the leading spaces in the second push
            // the number past the "x"; the outline alpha is halved while the counter is fading.
            FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, "x ", goldDrawPos, new Color(Color.Gold, drawGoldAlpha), new Color(0, 0, 0, drawGoldAlpha < 1f ? drawGoldAlpha * 0.5f : drawGoldAlpha), 1f, 0.25f, FontOffset.None);
            // The 000 format pads to at least three digits, so 7 gold shows as 007.
            FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, String.Format("  {0:000}", goldTemp), goldDrawPos, new Color(Color.Gold, drawGoldAlpha), new Color(0, 0, 0, drawGoldAlpha < 1f ? drawGoldAlpha * 0.5f : drawGoldAlpha), 1f, 0.25f, FontOffset.None);

        }

        private void DrawUI(SpriteBatch spriteBatch)
        {
            // The bars start to the right of the sub-weapon frame, whose width minus one pixel is
            // added here and subtracted again before the frame is drawn.
            Vector2 drawPos = Camera.getScreenUpperLeftCorner() + new Vector2(14, 6);
            Color drawCol = new Color(Color.White, TopLeftAlpha);
            drawPos.X += UISub.Width - 1;
            // While a raised maximum is still growing, the bars use the animated target instead of
            // the new maximum.
            float maxBarScaleHP = scaleHP ? targetHPScale : playerHPMax;
            float maxBarScaleSTM = scaleSTM ? targetSTMScale : playerSTMMax;
            // draw empty bars
            spriteBatch.Draw(UIHP, drawPos, bar_empty, drawCol, 0f, Vector2.Zero, new Vector2(maxBarScaleHP * 5, 1), SpriteEffects.None, 0f);
            // Stamina uses 0.5 pixels per unit against 5 for doubled HP, so 100 stamina spans 50
            // pixels.
            spriteBatch.Draw(UISTM, drawPos, bar_empty, drawCol, 0f, Vector2.Zero, new Vector2(maxBarScaleSTM * 0.5f, 1), SpriteEffects.None, 0f);

            DrawDamagedBars(spriteBatch, drawPos, drawCol); // Draw red if chipped

            // The filled part is capped at the drawn maximum, so it never overruns a bar that is
            // still growing.
            float barDrawScaleHP = maxBarScaleHP < playerHP ? maxBarScaleHP : playerHP;
            float barDrawScaleSTM = maxBarScaleSTM < playerSTM ? maxBarScaleSTM : playerSTM;

            // draw actual bars
            spriteBatch.Draw(UIHP, drawPos, bar_full, drawCol, 0f, Vector2.Zero, new Vector2(barDrawScaleHP * 5, 1), SpriteEffects.None, 0f);
            spriteBatch.Draw(UISTM, drawPos, bar_full, drawCol, 0f, Vector2.Zero, new Vector2(barDrawScaleSTM * 0.5f, 1), SpriteEffects.None, 0f);

            // End caps sit at the drawn maximum width and are painted after the fills.
            spriteBatch.Draw(UIHPend, drawPos + new Vector2(maxBarScaleHP * 5, 0), drawCol);
            spriteBatch.Draw(UISTMend, drawPos + new Vector2(maxBarScaleSTM * 0.5f, 0), drawCol);
            drawPos.X -= UISub.Width - 1;

            spriteBatch.Draw(UISub, drawPos, drawCol);

            DrawSub(spriteBatch, drawPos + new Vector2(9, 9), drawCol);

            // Status icons go in a row under the sub-weapon frame, 16 pixels apart.
            if (GameManager.GetPlayer().statusEffects.Count > 0)
            {
                drawPos.X += 4;
                drawPos.Y += UISub.Height - 2;

                Texture2D status = ContentBank.instance.GetTexture("statusicons");
                float howDoneWithStatus = 1f;

                foreach (var item in GameManager.GetPlayer().statusEffects)
                {
                    // Icons fade in over their first 10 ticks (t) and out over their last 10
                    // (time); t = 4 gives alpha 0.4.
                    if (item.t <= 10)
                        howDoneWithStatus = item.t / 10f;
                    else if (item.time <= 10)
                        howDoneWithStatus = item.time / 10f;
                    else
                        howDoneWithStatus = 1f;

                    if (howDoneWithStatus < 0f)
                        howDoneWithStatus = 0f;
                    else if (howDoneWithStatus > 1f)
                        howDoneWithStatus = 1f;

                    Color alphaCol = new Color(Color.White, howDoneWithStatus * TopLeftAlpha);

                    bool doDraw = true;
                    switch (item.Status)
                    {
                        case Status.Poison:
                            spriteBatch.Draw(status, drawPos, StatusEffect.poisonicon, alphaCol);
                            break;
                        case Status.Bleed:
                            spriteBatch.Draw(status, drawPos, StatusEffect.bleedicon, alphaCol);
                            break;
                        case Status.Burn:
                            spriteBatch.Draw(status, drawPos, StatusEffect.burnicon, alphaCol);
                            break;
                        case Status.Curse:
                            spriteBatch.Draw(status, drawPos, StatusEffect.curseicon, alphaCol);
                            break;
                        case Status.Frozen:
                            spriteBatch.Draw(status, drawPos, StatusEffect.frozenicon, alphaCol);
                            break;
                        case Status.Paralyzed:
                            spriteBatch.Draw(status, drawPos, StatusEffect.paralyzedicon, alphaCol);
                            break;
                        case Status.Weakness:
                            spriteBatch.Draw(status, drawPos, StatusEffect.weaknessicon, alphaCol);
                            break;
                        case Status.Immortal:
                            spriteBatch.Draw(status, drawPos, StatusEffect.immortalicon, alphaCol);
                            break;
                        // Statuses without an icon draw nothing and leave no gap.
                        default:
                            doDraw = false;
                            break;

                    }
                    if (doDraw)
                        drawPos.X += 16;
                }
            }

        }

        private void DrawDamagedBars(SpriteBatch spriteBatch, Vector2 drawPos, Color drawCol)
        {
            // The trail is drawn from the bar start to the trailing value, beneath the full bar
            // that DrawUI paints next, so only the lost part shows.
            if (playerHPOld != playerHP)
            {
                if (playerHPOld > playerHP)
                {
                    // Scaling the maximum by Old / Max reduces to the trailing value, drawn at 5
                    // pixels per unit like the full bar.
                    float playerHpMultiplier = playerHPOld / playerHPMax;
                    spriteBatch.Draw(UIHP, drawPos, bar_damaged, drawCol, 0f, Vector2.Zero, new Vector2(playerHPMax * 5 * playerHpMultiplier, 1), SpriteEffects.None, 0f);
                }
                else
                {
                    // When the value went up, the trail jumps to it, since Update only lowers it.
                    playerHPOld = playerHP;
                }
            }
            if (playerSTMOld != playerSTM)
            {
                if (playerSTMOld > playerSTM)
                {
                    float playerStmMultiplier = playerSTMOld / playerSTMMax;
                    spriteBatch.Draw(UISTM, drawPos, bar_damaged, drawCol, 0f, Vector2.Zero, new Vector2(playerSTMMax * 0.5f * playerStmMultiplier, 1), SpriteEffects.None, 0f);
                }
                else
                {
                    playerSTMOld = playerSTM;
                }
            }
        }

        public void Reset()
        {
            // Copies the player's current values, so the trail equals the live value and the drawn
            // maxima equal the real ones, ending any animation.
            playerHP = playerHPOld = (GameManager.GetPlayer().HP) * 2f;
            playerHPMax = (GameManager.GetPlayer().maxHP) * 2f;
            playerSTM = playerSTMOld = (GameManager.GetPlayer().STM);
            playerSTMMax = GameManager.GetPlayer().maxSTM;

            targetHPScale = playerHPMax;
            targetSTMScale = playerSTMMax;

            playerHPOld = playerHP;
            playerSTMOld = playerSTM;

            scaleHP = scaleSTM = false;

            gold = goldTemp = GameManager.GetGold();
            // Shows the gold counter for 120 frames afterwards.
            drawGold = 120;
        }
    }
}
