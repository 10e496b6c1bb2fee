/*
 * Runs a full-screen colour fade as a per-frame state machine. StartFade arms it, and Update, only
 * while the game state is game, waits, raises alpha to 1, holds, fires a one-shot callback with
 * the player, then lowers alpha back to 0 if asked. Draw paints the overlay from the same static
 * fields. All state is static and shared, so calling StartFade again replaces any fade in
 * progress, including its pending callback.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using LanneRia.GameObjects;

namespace LanneRia
{
    public static class FadeBlock
    {
        public static Color fadeColor;
        public static float alpha;
        public static float fadeSpeed;
        public static bool fadeIn;
        public static bool fadeOut;
        public static bool doFadeIn;
        /// <summary>
        /// Frame countdowns: the first delays the start of the fade-out, and the second holds full
        /// opacity before the callback runs.
        /// </summary>
        public static int waitBeforeStarting;
        public static int waitAfterFade;
        private static Action<LanneRia.GameObjects.Player> afterFade;

        public static void Init()
        {
            fadeOut = fadeIn = doFadeIn = false;
            alpha = 0f;
            fadeColor = Color.Black;
            fadeSpeed = 0.02f;
            waitBeforeStarting = waitAfterFade = 0;
        }

        public static void StartFade(bool hasFadeIn, float speed, int waitBeforeStart, int waitBetweenFades, Color fadeCol,
            Action<LanneRia.GameObjects.Player> actionAfterFade = null, bool skipFadeOut = false)
        {
            afterFade = actionAfterFade;
            fadeOut = true;
            doFadeIn = hasFadeIn;
            fadeSpeed = speed;
            waitBeforeStarting = waitBeforeStart;
            waitAfterFade = waitBetweenFades;
            fadeColor = fadeCol;
            // With skipFadeOut the overlay starts opaque, so the first Update after the wait
            // reaches alpha 1 at once and goes straight to the hold.
            if (skipFadeOut)
                alpha = 1f;
            else
                alpha = 0f;
        }

        public static void Update()
        {
            if (GameManager.GameState != GameStatus.game)
                return;

            if (fadeOut)
            {
                if (waitBeforeStarting > 0)
                {
                    waitBeforeStarting--;
                    return;
                }
                // Alpha grows by fadeSpeed per frame, so a speed of 0.02 needs 50 frames to go
                // from 0 to 1.
                alpha += fadeSpeed;
                if (alpha >= 1f)
                {
                    alpha = 1f;
                    if (waitAfterFade > 0)
                    {
                        waitAfterFade--;
                        return;
                    }

                    if (afterFade != null)
                    {
                        afterFade(GameManager.GetPlayer());
                        // Cleared after the call so the callback fires once per StartFade.
                        afterFade = null;
                    }

                    // Without a fade-in both flags end false here, so Draw stops painting even
                    // though alpha stays at 1.
                    fadeOut = false;
                    if (doFadeIn)
                    {
                        fadeIn = true;
                    }
                }
            }
            else if (fadeIn)
            {
                alpha -= fadeSpeed;
                if (alpha < 0f)
                {
                    alpha = 0f;
                    fadeIn = false;
                }
            }
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            if (alpha <= 0f)
                return;
            if (!fadeIn && !fadeOut)
                return;

            // The 1-pixel texture is stretched over the virtual screen plus 16 pixels on every
            // side, so no edge shows.
            Vector2 pos = Camera.getScreenUpperLeftCorner() - Vector2.One * 16;
            Vector2 dim = Resolution.getVirtualScreenSize() + Vector2.One * 32;
            spriteBatch.Draw(ContentBank.instance.pixel, pos
                , null, new Color(fadeColor, alpha), 0f, Vector2.Zero, dim, SpriteEffects.None, 0f); 
        }

    }
}
