using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace LanneRia.GameObjects
{
    /// <summary>
    /// Boss health bar drawn at the bottom center of the screen. Health is rescaled so a full bar
    /// is always 48 units, each drawn 5 pixels wide.
    /// </summary>
    public class BossUI : GameObject
    {
        //Enemy that has the healthbar, for quick reference
        public Enemy boss;

        private float bossHP; //Healthpoints... duh
        private float bossHPStart; //Starting healthpoints
        private float bossHPOld; //Healthpoints to decrease in the health bar (cool detail slash = big boss damage feedback)
        private float multiplier = 1; //Ratio, number to multiply the scale of the healthbar with to scale positions properly

        private float targetHPScale; //Width the healthbar grows to during the initial growth animation
        private bool scaleHP; //If to play initial growth animation

        private float alpha = 1f; //If the healthbar chould get solid transparency change when going appearing
        private bool smoothStop; //If the healthbar fades away after finishing a boss
        private bool appearing; //Healthbar intro where it fades in

        private Texture2D UIHP; //Texture of the player health bar, used only for height
        private Texture2D UIHPend; //Texture of the end piece of the health bar

        //Stuff from the texture
        private Rectangle bar_damaged;
        private Rectangle bar_full;
        private Rectangle bar_empty;

        private Texture2D UIBoss; //Texture of the boss health bar
                                  //Stuff from the texture
        private Rectangle boss_start;
        private Rectangle boss_end;
        private Rectangle boss_damaged;
        private Rectangle boss_full;
        private Rectangle boss_empty;

        public bool bossfight;

        public override void Update()
        {
            if (appearing)
            {
                alpha += 0.02f;
                if (alpha >= 1f)
                {
                    appearing = false;
                    alpha = 1f;
                }
            }
            else if (smoothStop)
            {
                alpha -= 0.02f;
                if (alpha <= 0f)
                    Stop();
            }

            if (!bossfight)
                return;

            if (boss == null) //If boss is not defined, we just kinda... wait.
                return;

            // Health is kept in bar units, not raw HP. For example with startingHP 480 the
            // multiplier is 0.1, so 240 HP shows as 24 of 48.
            bossHP = boss.HP * multiplier;

            // The damaged segment trails the real value, dropping 2% of the full bar per update,
            // so a 48-unit bar drains at most about 0.96 units per update, and it never goes below
            // current health.
            if (bossHPOld > bossHP)
            {
                bossHPOld -= bossHPStart * 0.02f;
                if (bossHPOld < bossHP)
                    bossHPOld = bossHP;
            }

            // Growth animation: 0.5 units per update, so a full bar takes 96 updates to reach 48.
            if (scaleHP)
            {
                targetHPScale += 0.5f;
                if (targetHPScale >= 48f)
                {
                    targetHPScale = 48f;
                    scaleHP = false;
                }
            }
        }

        //Call in interactable sign boss triggers when spawning the boss.
        public void Start(Enemy newBoss)
        {
            // Only one boss fight at a time, and a second Start during a fight is ignored.
            if (bossfight || newBoss == null)
                return;

            GameManager.lockedRoom = true;

            boss = newBoss;
            bossfight = true;
            scaleHP = true;
            targetHPScale = 0;
            // Maps any starting HP onto a 48-unit bar. startingHP of zero gives an infinite
            // multiplier.
            multiplier = 48f / boss.startingHP;
            bossHPStart = boss.startingHP * multiplier;
            // Keeps the ratio divisions in DrawUI from dividing by zero.
            if (bossHPStart <= 0)
                bossHPStart = 1;

            bossHP = boss.HP * multiplier;
            bossHPOld = bossHP;

            // Starts transparent and fades in at 0.02 per update, so full opacity comes after 50
            // updates.
            alpha = 0f;
            smoothStop = false;
            appearing = true;
        }

        /// <summary>
        /// The room unlock runs even when no fight is active. With instantStop false the bar only
        /// fades out, and Update calls Stop again once alpha reaches zero, which clears the state.
        /// </summary>
        public void Stop(bool instantStop = true)
        {
            GameManager.lockedRoom = false;

            if (!bossfight) //Healthbar is not active, quit
                return;

            //Cool epic victory stuff
            #region Cool epic victory stuff

            if (GameManager.BossCentaurKilled)
                SteamManager.AchievementQueue.Add("Centaur");
            if (GameManager.BossCentaurNoDamage)
                SteamManager.AchievementQueue.Add("EpicCentaur");

            if (GameManager.BossRidgeKilled)
                SteamManager.AchievementQueue.Add("Ridge");
            if (GameManager.BossRidgeNoDamage)
                SteamManager.AchievementQueue.Add("EpicRidge");

            if (GameManager.BossMonasteryKilled)
                SteamManager.AchievementQueue.Add("Monastery");
            if (GameManager.BossMonasteryNoDamage)
                SteamManager.AchievementQueue.Add("EpicMonastery");

            if (GameManager.BossFinalKilled)
                SteamManager.AchievementQueue.Add("Final");
            if (GameManager.BossFinalNoDamage)
                SteamManager.AchievementQueue.Add("EpicFinal");

            #endregion

            // Cancels a fade-in in progress, so the fade-out branch in Update can run.
            appearing = false;

            if (instantStop)
            {
                boss = null;
                bossfight = false;
                bossHP = bossHPOld = bossHPStart = 0;
                scaleHP = false;
                targetHPScale = 0;
                alpha = 0f;
                smoothStop = false;
            }
            else
                smoothStop = true;
        }

        public void Initialize()
        {
            // Placeholder values until Start sets boss-based values.
            bossHP = bossHPOld = GameManager.GetPlayer().maxHP; //Some darn old bug maybe? We have health out of nowhere by going to previous room

            UIHP = ContentBank.instance.GetTexture("UI_Healthbar");
            UIHPend = ContentBank.instance.GetTexture("UI_Healthbar_end");
            UIBoss = ContentBank.instance.GetTexture("UI_Bossbar");

            bar_full = new Rectangle(0, 0, 1, UIHP.Height);
            bar_damaged = new Rectangle(1, 0, 1, UIHP.Height);
            bar_empty = new Rectangle(2, 0, 1, UIHP.Height);

            // Atlas layout: two 31x16 end caps stacked, then 1-pixel columns at y 32 for full,
            // damaged and empty. The 1-pixel pieces are stretched by scale.
            boss_start = new Rectangle(0, 0, 31, 16);
            boss_end = new Rectangle(0, 16, 31, 16);
            boss_full = new Rectangle(0, 32, 1, 16);
            boss_damaged = new Rectangle(1, 32, 1, 16);
            boss_empty = new Rectangle(2, 32, 1, 16);

            scaleHP = false;
            alpha = 0f;
            smoothStop = false;
            bossfight = false;
            appearing = false;
            boss = null;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Keeps drawing during the fade-out even though the fight is over.
            if (!smoothStop && !bossfight)
                return;

            DrawUI(spriteBatch);
        }

        private void DrawUI(SpriteBatch spriteBatch)
        {
            Color drawColor = new Color(Color.White, alpha); //White with variable opacity

            Vector2 drawPos = Camera.getScreenUpperLeftCorner();
            drawPos.Y += Resolution.getVirtualHeight;
            drawPos.X += Resolution.getVirtualWidth * 0.5f;
            drawPos.Y -= 28f;
            // Offsets by the left cap width and half the bar width so the whole bar is centered
            // horizontally.
            drawPos.X -= boss_start.Width;

            // While growing, the bar frame uses the animated width, and the full segment is
            // clamped to it so health never overflows the frame.
            float _HPScaleOverride = scaleHP ? targetHPScale : bossHPStart;
            float _HPDrawW = _HPScaleOverride < bossHP ? _HPScaleOverride : bossHP;
            float _texW = _HPScaleOverride * 5f;
            _HPDrawW *= 5f;

            drawPos.X -= _texW * 0.5f;

            spriteBatch.Draw(UIBoss, drawPos, boss_start, drawColor, 0f, Vector2.Zero, new Vector2(1f, 1f), SpriteEffects.None, 0f);
            drawPos.X += boss_start.Width;
            spriteBatch.Draw(UIBoss, drawPos, boss_empty, drawColor, 0f, Vector2.Zero, new Vector2(_texW, 1f), SpriteEffects.None, 0f);
            // Draw order is empty, then damaged, then full, so each layer covers the previous one.
            if (bossHPOld != bossHP)
            {
                if (bossHPOld > bossHP)
                {
                    float _bpsb = bossHPOld / bossHPStart;
                    spriteBatch.Draw(UIBoss, drawPos, boss_damaged, drawColor, 0f, Vector2.Zero, new Vector2(_texW * _bpsb, 1f), SpriteEffects.None, 0f);
                }
                else
                    bossHPOld = bossHP;
            }

            spriteBatch.Draw(UIBoss, drawPos, boss_full, drawColor, 0f, Vector2.Zero, new Vector2(_HPDrawW, 1f), SpriteEffects.None, 0f);
            drawPos.X += _texW;
            spriteBatch.Draw(UIBoss, drawPos, boss_end, drawColor, 0f, Vector2.Zero, new Vector2(1f, 1f), SpriteEffects.None, 0f);
        }
    }
}
