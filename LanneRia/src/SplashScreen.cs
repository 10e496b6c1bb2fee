/*
 * Plays a sequence of splash images once. Initialize gathers the textures, Update waits 60 frames,
 * plays each splash, waits 60 frames after each one finishes and then sets Finished after a
 * shorter closing delay, and Draw shows only the current splash. An Index of -1 means the opening
 * delay is still running. Reset restarts the sequence and needs Initialize to have run first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanneRia
{
    public static class SplashScreen
    {
        private static int TimeBetweenSplashes = 60;
        public static int TimeBetweenSplashesTimer;
        private static int Index = -1;
        public static bool Skippable = true;
        public static bool Finished = false;
        public static List<SplashImage> Splashes;

        public static void Initialize()
        {
            Splashes = new List<SplashImage>();
            TimeBetweenSplashesTimer = TimeBetweenSplashes;
            Index = -1;

            bool nextExists = true;
            int IndexToCheck = 1;
            do
            {
                // Looks up splash1, splash2 and so on in the texture cache and stops at the first
                // missing number, so a gap such as a missing splash2 hides every later one.
                string textureName = "splash" + IndexToCheck;
                nextExists = false;
                if (ContentBank.instance.TextureCache.ContainsKey(textureName))
                {
                    Texture2D splash = ContentBank.instance.GetTexture(textureName);
                    IndexToCheck++;
                    var newSplash = new SplashImage(splash, 180, 5, 5);
                    Splashes.Add(newSplash);
                    nextExists = true;
                }
            }
            while (nextExists);
        }

        public static void Update()
        {
            // When the opening delay expires, Index becomes 0 and the first splash is updated in
            // the same frame.
            if (Index <= -1)
            {
                TimeBetweenSplashesTimer--;
                if (TimeBetweenSplashesTimer <= 0)
                {
                    TimeBetweenSplashesTimer = TimeBetweenSplashes;
                    Index++;
                }
                else
                    return;
            }

            if(!Finished)
            {
                if (Index < Splashes.Count && Splashes[Index] != null)
                {
                    Splashes[Index].Update();
                    if (Splashes[Index].state == SplashState.finished)
                    {
                        // After a splash finishes, the timer counts the 60-frame pause before the
                        // next one.
                        TimeBetweenSplashesTimer--;
                        if (TimeBetweenSplashesTimer <= 0)
                        {
                            TimeBetweenSplashesTimer = TimeBetweenSplashes;
                            Index++;
                        }
                    }
                    // A key press jumps the splash to its end and zeroes the timer, so the next
                    // update moves on without the pause once the splash reports finished.
                    if (Skippable && PlayerInput.AnyKeyPressed() && Index < Splashes.Count)
                    {
                        Splashes[Index].SkipToEnd();
                        TimeBetweenSplashesTimer = 0;
                    }
                }
                else
                {
                    // Past the last splash the timer drops by 2 per frame, so the closing delay is
                    // 30 frames when starting from 60.
                    TimeBetweenSplashesTimer -= 2;
                    if (TimeBetweenSplashesTimer <= 0)
                    {
                        TimeBetweenSplashesTimer = TimeBetweenSplashes;
                        Finished = true;
                    }
                }
            }
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            // Nothing is drawn during the opening delay or after the last splash.
            if (Index <= -1)
                return;
            if (Index < Splashes.Count && Splashes[Index] != null)
            {
                Splashes[Index].Draw(spriteBatch);
            }
        }

        public static void Reset()
        {
            Finished = false;
            Index = -1;
            TimeBetweenSplashesTimer = TimeBetweenSplashes;
            foreach (var item in Splashes)
            {
                item.Reset();
            }
        }
    }
}
