/*
 * Leaves a fading copy of a sprite frame in the current room. CreateNewAfterImage builds the copy
 * and appends it to that room's afterImages list. Update first waits out a delay, then lowers the
 * alpha on each call until it reaches zero and sets Remove. Draw renders the stored texture region
 * with the current color. Both durations are given in seconds and turned into per-Update ticks at
 * creation, so the fade pace depends on how often the room calls Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia;
using LanneRia.GameObjects;

namespace LanneRia.GameObjects
{
    public class AfterImage : GameObject
    {
        #region data

        private Color afterImageColor;
        private Texture2D afterImageTexture;
        private Rectangle afterImageSourceRectangle;
        private Vector2 origin;
        private float secondsBeforeDisappearing;
        private float fadeSeconds;
        private float startLifeTime;
        private byte startColorA;
        private bool flip;

        #endregion

        #region init funcs

        /// <summary>
        /// The new instance is reachable only through RoomManager.instance.currentRoom.afterImages,
        /// so a current room must exist when this is called.
        /// </summary>
        public static void CreateNewAfterImage(Color afterImageColor_, Texture2D afterImageTexture_, Vector2 position_, bool flip_, Vector2 origin_, Rectangle afterImageSourceRectangle_, float secondsBeforeDisappearing_ = 0f, float fadeSeconds_ = 0.005f)
        {
            AfterImage afterImage = new AfterImage();
            afterImage.Initialize(afterImageColor_, afterImageTexture_, position_, flip_, origin_, afterImageSourceRectangle_, secondsBeforeDisappearing_, fadeSeconds_);
            RoomManager.instance.currentRoom.afterImages.Add(afterImage);
        }

        private void Initialize(Color afterImageColor_, Texture2D afterImageTexture_, Vector2 position_, bool flip_, Vector2 origin_, Rectangle afterImageSourceRectangle_, float secondsBeforeDisappearing_ = 0f, float fadeSeconds_ = 0.005f)
        {
            afterImageColor = afterImageColor_;
            afterImageTexture = afterImageTexture_;
            afterImageSourceRectangle = afterImageSourceRectangle_;
            Position = position_;
            // Seconds become tick counts at 60 per second, and Update subtracts one per call; for
            // example, 0.5 seconds gives 30 ticks.
            secondsBeforeDisappearing = secondsBeforeDisappearing_ * 60;
            fadeSeconds = fadeSeconds_ * 60;
            // startLifeTime keeps the full fade length as the divisor for the alpha ratio. With
            // the default of 0.005 seconds it is 0.3, so the first fading Update already pushes
            // the ratio below zero and removes the image.
            startLifeTime = fadeSeconds;
            startColorA = afterImageColor.A;
            flip = flip_;
            origin = origin_;
            Remove = false;
        }

        #endregion

        #region per-frame funcs

        public override void Update()
        {
            if (Remove)
                return;
            secondsBeforeDisappearing--;
            if (secondsBeforeDisappearing <= 0f)
            {
                fadeSeconds--;
                // This is the fraction of the fade still left; for example, 15 of 30 ticks left
                // gives 0.5, so a start alpha of 255 becomes 127.
                float colorAScale = fadeSeconds / startLifeTime;
                byte newColorA = (byte)(startColorA * colorAScale);

                // A zero or negative ratio pins alpha to 0 and flags the image for removal. This
                // includes the negative infinity produced when fadeSeconds_ was 0.
                if (colorAScale <= 0)
                {
                    newColorA = 0;
                    Remove = true;
                }

                afterImageColor.A = newColorA;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            SpriteEffects effect = SpriteEffects.None;
            if (flip)
                effect = SpriteEffects.FlipHorizontally;
            // A default, all-zero rectangle means no region was given, so the whole texture is
            // drawn by passing null.
            if (afterImageSourceRectangle != default(Rectangle))
            {
                spriteBatch.Draw(afterImageTexture, this.Position, afterImageSourceRectangle, afterImageColor, 0, origin, 1f, effect, 0.05f);
            }
            else
            {
                spriteBatch.Draw(afterImageTexture, this.Position, null, afterImageColor, 0, origin, 1f, effect, 0.05f);
            }

        }

        #endregion
    }
}
