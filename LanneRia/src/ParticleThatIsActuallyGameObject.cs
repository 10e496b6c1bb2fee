/*
 * A one-off textured sprite that lives as a GameObject. It stays invisible and frozen during a
 * start delay, then drifts by a fixed velocity each tick and can fade out. It sets Remove when
 * either its life or its alpha runs out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.GameObjects;

namespace LanneRia
{
    public class ParticleThatIsActuallyGameObject : GameObject
    {
        private Rectangle sourceRect;
        private Texture2D texture;
        private int life;
        private int delay;
        private bool fadeoverlife;
        private float fadespeed;
        private float alpha;
        private bool noSource;
        private Vector2 velocity;
        public ParticleThatIsActuallyGameObject(Vector2 pos, Texture2D text, int time, int startdelay, Rectangle source = default(Rectangle), Color color = default(Color), bool fade = false, Vector2 vel = default(Vector2))
        {
            Position = pos;
            texture = text;
            sourceRect = source;
            life = time;
            delay = startdelay;
            fadeoverlife = fade;
            // default(Color) is transparent black, so leaving out the color, or passing that
            // value, gives white.
            drawColor = (color == default(Color)) ? Color.White : color;
            alpha = (float)drawColor.A / 255;
            // Spreads the starting alpha over the whole life so the fade ends with the life; for
            // example, alpha 1 and time 60 lose 1/60 per tick.
            fadespeed = alpha / time;
            // A default rectangle means the whole texture is drawn.
            noSource = sourceRect == default(Rectangle);
            velocity = (vel == default(Vector2)) ? Vector2.Zero : vel;
        }

        public override void Update()
        {
            // Delay ticks neither move nor age the particle, and Draw skips them.
            if (delay > 0)
            {
                delay--;
                return;
            }

            life--;

            Position += velocity;

            if (fadeoverlife)
            {
                alpha -= fadespeed;
                if (alpha <= 0)
                {
                    alpha = 0;
                    fadeoverlife = false;
                    Remove = true;
                }
            }

            // Running out of life ends the particle even if it has not finished fading.
            if (life <= 0)
            {
                Remove = true;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (delay > 0) { return; }

            if (noSource)
            {
                spriteBatch.Draw(texture, Position, null, new Color(drawColor, alpha), 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            }
            else
            {
                spriteBatch.Draw(texture, Position, sourceRect, new Color(drawColor, alpha), 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            }
        }
    }
}
