/*
 * A full-screen image driven through a small state machine. Update fades it in, holds it for
 * ShowTime ticks, fades it out and then stops in finished. Draw stretches it over the virtual
 * screen from the camera's top-left corner. Reset replays the sequence, and SkipToEnd jumps
 * straight to finished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LanneRia
{
    /// <summary>
    /// Texture that is splashed on the screen for some amount of time.
    /// </summary>
    public class SplashImage
    {
        public SplashState state;

        public byte Alpha = 255;
        private int ShowTimeStart;
        public int ShowTime;

        /// <summary>
        /// These are the alpha changes per tick. A speed of 0 would never leave the fade state.
        /// </summary>
        public byte FadeInSpeed;
        public byte FadeOutSpeed;

        public Texture2D Splash;

        public Color GetColor
        {
            get { return new Color(Color.White, (int)Alpha); }
        }

        public SplashImage(Texture2D splash, int showTime = 180, byte fadeIn = 5, byte fadeOut = 5)
        {
            Splash = splash;

            ShowTimeStart = ShowTime = showTime;
            FadeInSpeed = fadeIn;
            FadeOutSpeed = fadeOut;
            // Starts invisible, overriding the field initializer of 255.
            Alpha = 0;

            state = SplashState.fadeIn;
        }

        public void Update()
        {
            switch (state)
            {
                case SplashState.fadeIn:
                    // The sum is computed as an int, so it is tested before it could wrap the
                    // byte. For example, speed 5 climbs to 250 and the next step snaps to 255,
                    // which takes 51 ticks.
                    if (Alpha + FadeInSpeed < 255)
                    {
                        Alpha += FadeInSpeed;
                    }
                    else
                    {
                        Alpha = 255;
                        state = SplashState.stay;
                    }
                    break;

                case SplashState.stay:
                    // Counts the ticks spent at full alpha; the default is 180.
                    ShowTime--;
                    if (ShowTime <= 0)
                    {
                        ShowTime = 0;
                        state = SplashState.fadeOut;
                    }
                    break;

                case SplashState.fadeOut:
                    // The same int test is used on the way down, so the fade ends exactly at 0.
                    if (Alpha - FadeOutSpeed > 0)
                    {
                        Alpha -= FadeOutSpeed;
                    }
                    else
                    {
                        Alpha = 0;
                        state = SplashState.finished;
                    }
                    break;
                default:
                    break;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (Splash == null)
                return;
            // The destination rectangle ties the image to the camera's current view.
            spriteBatch.Draw(Splash, 
                new Rectangle(
                    Camera.getScreenUpperLeftCorner().ToPoint(), 
                    Resolution.getVirtualScreenSize().ToPoint()), 
                GetColor);
        }

        public void Reset()
        {
            ShowTime = ShowTimeStart;
            Alpha = 0;
            state = SplashState.fadeIn;
        }

        /// <summary>
        /// Leaves ShowTime unchanged; Reset restores it.
        /// </summary>
        public void SkipToEnd()
        {
            Alpha = 0;
            state = SplashState.finished;
        }

    }

}
