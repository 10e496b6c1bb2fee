/*
 * Shows blinking eyes that fade into a full cat sprite when the player is horizontally near; the
 * cat idles, sometimes smiles, and fades back out when the player leaves. Two AnimationHandlers
 * run side by side. The eye animation advances only while the cat is fully transparent, and some
 * eye frames both pause the eyes with timed sub-loops and set Appear. Appear moves catColor's
 * alpha up or down by 5 per Update, and the cat animation advances only at full opacity.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia.GameObjects
{
    class Catpoint : GameObject
    {
        private Color eyeColor;
        private Color catColor;

        private AnimationHandler EyeAnimator;
        private AnimationHandler CatAnimator;

        private Player player;

        private bool Appear;

        private int looptimer;

        /// <summary>
        /// catColor starts fully opaque with Appear false, so the cat fades out over 51 Updates
        /// before the eyes start animating; Reset starts from alpha 0 instead.
        /// </summary>
        public Catpoint(Vector2 position)
        {
            Position = position;
            eyeColor = Color.White;
            catColor = Color.White;

            EyeAnimator = new AnimationHandler();
            CatAnimator = new AnimationHandler();

            string CONTENT_LOC = "Content//Textures//Objects//";
            EyeAnimator.AnimationCache.Add("eyes", Animation.Load("catpoint_eyes.xml", CONTENT_LOC));
            CatAnimator.AnimationCache.Add("idle", Animation.Load("catpoint_idle.xml", CONTENT_LOC));
            CatAnimator.AnimationCache.Add("smile", Animation.Load("catpoint_smile.xml", CONTENT_LOC));
            EyeAnimator.SetAnimation("eyes", true, true, 0);
            CatAnimator.SetAnimation("idle", true, true, 0);
            Appear = false;
            looptimer = 0;

            // The player is fetched once here and reused by every Update.
            player = GameManager.GetPlayer();
        }

        public void Reset()
        {
            eyeColor = Color.White;
            catColor = Color.White;
            catColor.A = 0;
            Appear = false;
            looptimer = 0;
            EyeAnimator.SetAnimation("eyes", true, true, 0);
            CatAnimator.SetAnimation("idle", true, true, 0);
        }

        public override void Update()
        {
            // The eyes only animate while the cat is hidden and fully transparent.
            if (!Appear && catColor.A <= 0)
            {
                EyeAnimator.SetAnimation("eyes", true, false, 0);
                EyeAnimator.Animate();
            }
            // Counts down a hold started below; at zero the sub-loop is released and the eye
            // animation carries on.
            if (EyeAnimator.subLoop)
            {
                looptimer--;
                if (looptimer <= 0)
                {
                    EyeAnimator.SuspendSubLoop();
                }
            }
            // On eye frames 8 and 12 the cat shows when the player's collider centre is within 64
            // pixels horizontally of Position.X + 80. With Position.X 100, a centre at 150 is 30
            // away and shows the cat, while one at 250 is 70 away and does not.
            if (EyeAnimator.GetFrameIndex == 8 || EyeAnimator.GetFrameIndex == 12)
            {
                Appear = Math.Abs(player.worldCollider.getCenter.X - (Position.X + 80)) <= 64;
                // Even with the player far away, a smiling cat or an idle cat on any frame other
                // than 0 and 9 stays shown, so the cat only starts fading from those frames.
                if (!Appear)
                {
                    if (CatAnimator.currentAnimName == "catpoint_smile" || (CatAnimator.currentAnimName == "catpoint_idle" && CatAnimator.GetFrameIndex != 0 && CatAnimator.GetFrameIndex != 9))
                    {
                        Appear = true;
                    }
                }

            }
            else if (EyeAnimator.GetFrameIndex == 7 || EyeAnimator.GetFrameIndex == 11)
            {
                // On frames 7 and 11, sets a sub-loop with both bounds at the next frame and holds
                // it for 30 to 60 ticks through looptimer; the Appear check on frame 8 or 12 runs
                // on every held tick.
                int getAt = EyeAnimator.GetFrameIndex + 1;
                EyeAnimator.SuspendSubLoop();
                EyeAnimator.SetSubLoop(getAt, getAt, 600000);
                looptimer = RNG.GetI(30, 60);
            }
            else if (EyeAnimator.GetFrameIndex == 15)
            {
                // Frame 15 sets the hold back to frame 0 for 60 to 120 ticks before the next
                // cycle.
                EyeAnimator.SuspendSubLoop();
                EyeAnimator.SetSubLoop(0, 0, 600000);
                looptimer = RNG.GetI(60, 120);
            }
            if (Appear)
            {
                // Adding in int before comparing keeps the byte alpha from wrapping: at 250 it is
                // set to 255 instead of adding 5, so a full fade-in takes 51 Updates.
                if (catColor.A + 5 < 255)
                {
                    catColor.A += 5;
                }
                else
                {
                    catColor.A = 255;
                }
                
                if (catColor.A >= 255)
                {
                    #region smileStuffs
                    // Once the cat is fully shown, a smile that has reached frame 9 goes back to
                    // idle, and frame 9 of idle has a 1 in 30 chance per Update of starting a
                    // smile.
                    if (CatAnimator.currentAnimName == "catpoint_smile" && CatAnimator.GetFrameIndex == 9)
                    {
                        //Time to stop smiling
                        CatAnimator.SetAnimation("idle", true, true, 0); //Might be better to not reset the animation incase it's in the middle of a blink but meh
                    }
                    else if (CatAnimator.currentAnimName == "catpoint_idle")
                    {
                        CatAnimator.SetAnimation("idle", true, false, 0);
                    }
                    if (CatAnimator.currentAnimName != "catpoint_smile" && CatAnimator.GetFrameIndex == 9)
                    {
                        if (RNG.OneChanceIn(30))
                        {
                            CatAnimator.SetAnimation("smile", true, true, 0);
                        }
                    }
                    #endregion
                    CatAnimator.Animate();
                }
            }
            else
            {
                // The same clamp in the other direction: at alpha 3, subtracting 5 would go below
                // zero, so alpha is set to 0.
                if (catColor.A - 5 > 0)
                {
                    catColor.A -= 5;
                }
                else
                {
                    catColor.A = 0;
                }
            }
        }

        /// <summary>
        /// Both sprites use Position with the same fixed shift from their animator offsets, and
        /// each is skipped at zero alpha. eyeColor stays opaque white, so the eyes are drawn on
        /// every call.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            Vector2 eyeOffset = new Vector2(EyeAnimator.GetOffset().X - 149 + 74, EyeAnimator.GetOffset().Y - 226);
            Vector2 catOffset = new Vector2(CatAnimator.GetOffset().X - 149 + 74, CatAnimator.GetOffset().Y - 226);
            if (eyeColor.A > 0)
            {
                spriteBatch.Draw(EyeAnimator.GetTexture(), Position, EyeAnimator.GetTextureRectangle(), eyeColor, 0f, eyeOffset, 1f, SpriteEffects.None, 0f);
            }

            if (catColor.A > 0)
            {
                spriteBatch.Draw(CatAnimator.GetTexture(), Position, CatAnimator.GetTextureRectangle(), catColor, 0f, catOffset, 1f, SpriteEffects.None, 0f);
            }
        }
    }
}
