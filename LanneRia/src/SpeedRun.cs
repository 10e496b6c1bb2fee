/*
 * Keeps a play-time clock by counting updates, with 60 updates making one second. It skips pause,
 * menu and any active dialogue. Draw shows the clock in the bottom-left corner when enabled, and
 * MakeBackup and LoadBackup save and restore a single snapshot of it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace LanneRia
{
    public static class SpeedRun
    {
        /// <summary>
        /// Public counters read and formatted by GetTime; the underscored copies hold the snapshot.
        /// </summary>
        public static int frames, milliseconds, seconds, minutes, hours;
        private static int frames_, milliseconds_, seconds_, minutes_, hours_;
        private static Vector2 fixedOffset;

        public static void Reset()
        {
            frames = hours = minutes = seconds = milliseconds = 0;
            fixedOffset = ContentBank.instance.mainFont54.MeasureString(GetTime()) * 0.25f * 0.5f;
        }

        public static void Update()
        {
            if (GameManager.GameState == GameStatus.pause || GameManager.GameState == GameStatus.menu || DialogueBox.Active)
                return;

            frames++;
            // Each unit rolls into the next at 60, so hours is the only counter without an upper
            // bound.
            if (frames >= 60)
            {
                frames = 0;
                seconds++;
                if (seconds >= 60)
                {
                    seconds = 0;
                    minutes++;
                    if (minutes >= 60)
                    {
                        minutes = 0;
                        hours++;
                    }
                }
            }
            // Derived from the frame count: 30 frames gives (30 / 60) × 100 = 50, shown as 050.
            milliseconds = (int)((float)(frames / 60f) * 100f);
        }

        public static string GetTime()
        {
            // Every field is zero-padded: 1 hour, 2 minutes, 3 seconds and 50 gives
            // "01:02:03:050".
            return (String.Format("{0:00}:{1:00}:{2:00}:{3:000}", hours, minutes, seconds, milliseconds));
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            if (GameManager.showTime && GameManager.GameState != GameStatus.menu)
            {
                // Drawn 3 pixels from the left and 16 pixels above the bottom edge of the virtual
                // screen.
                FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, GetTime(), Camera.getScreenUpperLeftCorner() +
                    new Vector2(3, (float)(Resolution.getVirtualHeight - 16)), Color.White, Color.Black, 1f, 0.2f, FontOffset.None);
            }
        }

        public static void MakeBackup()
        {
            // Copies frames too, so a restore resumes at the exact frame within the second.
            frames_ = frames;
            milliseconds_ = milliseconds;
            seconds_ = seconds;
            minutes_ = minutes;
            hours_ = hours;
        }

        public static void LoadBackup()
        {
            frames = frames_;
            milliseconds = milliseconds_;
            seconds = seconds_;
            minutes = minutes_;
            hours = hours_;
        }
    }
}
