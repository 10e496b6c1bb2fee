/*
 * A single particle owned by an Emitter, which supplies the texture, the draw offset, the origin
 * and the sprite-sheet layout. Update moves, scales and fades the particle, counts its life down,
 * and picks the next sheet frame through GetAnimFrame. Draw then renders that frame at the
 * emitter's position plus the particle's own offset. The remove flag is set when life runs out or
 * when a non-looping animation ends.
 */
using System;
using LanneRia.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia
{
    public class Particle
    {
        public Emitter master;

        public Vector2 Position;

        public float rotation;
        public float acceleration;
        public float spin;
        public float scale;
        public float startScale;

        public Vector2 Velocity;

        private Rectangle rect;

        public bool gravity;
        public bool remove, flip;
        public bool scaleOverLifeTime;
        public int fadeAmount;

        public Color col;

        public int animIndex, t, life, maxlife;

        public bool dontDestroyWhenDoneWithAnimation;

        public Particle(Emitter master0, int life0, Vector2 pos, float rot,
            Vector2 velocity0, bool gravity0, int animRate, bool loopanim, bool flip0,
            Color col0, int fade, float scale0, bool scaleOverLifeTime0, bool dontDestroyWhenDoneWithAnimation0)
        {
            master = master0;
            Position = pos;
            // Rotation arrives in degrees and is stored in radians, as SpriteBatch expects.
            rotation = MathHelper.ToRadians(rot);
            Velocity = velocity0;

            gravity = gravity0;

            // t starts at 1, which moves the first frame change in GetAnimFrame one call earlier.
            t++;

            remove = false;

            flip = flip0;

            fadeAmount = fade;
            col = col0;
            life = maxlife = life0;
            scale = startScale = scale0;

            scaleOverLifeTime = scaleOverLifeTime0;

            dontDestroyWhenDoneWithAnimation = dontDestroyWhenDoneWithAnimation0;
        }

        public Rectangle GetAnimFrame(int w, int h, int texw, int texh)
        {
            t++;
            // Advances one frame every animRate calls. animRate must not be 0, or the modulo
            // throws.
            if (t % master.animRate == 0)
            {
                animIndex++;
                if (animIndex >= master.animLength)
                {
                    // At the end of the strip, a looping animation restarts and
                    // dontDestroyWhenDoneWithAnimation holds the last frame. Otherwise the
                    // particle is flagged for removal.
                    if (master.loop)
                    {
                        animIndex = 0;
                    }
                    else if (dontDestroyWhenDoneWithAnimation)
                    {
                        animIndex = master.animLength - 1;
                    }
                    else
                    {
                        remove = true;
                    }
                }
            }

            // Frames fill the sheet row by row. For example, a 64-wide texture with 16-wide frames
            // has 4 columns, so index 6 sits at row 1, column 2, at x = animoffX + 32 and y =
            // animoffY + h. A w larger than texw gives 0 columns and a division by zero.
            int columns = texw / w;
            int currentrow = animIndex / columns;
            int currentcolumn = animIndex - (columns * currentrow);

            return new Rectangle(master.animoffX + (currentcolumn * w), master.animoffY + (currentrow * h), w, h);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (master != null)
            {
                SpriteEffects effects = SpriteEffects.None;
                if (flip)
                {
                    effects = SpriteEffects.FlipHorizontally;
                }

                if (!this.remove)
                {
                    // Position is an offset from the emitter, so the particle moves with it.
                    spriteBatch.Draw(master.texture, this.Position + master.Position, rect, col, rotation, master.ParticleOrigin, scale, effects, 0);
                }
            }
        }

        public void Update()
        {
            rotation += spin;

            if (gravity)
            {
                // Gravity here is a fixed downward pull of 0.5 per tick.
                Velocity.Y += 0.5f;
            }

            Position = Position + Velocity;

            // This is the fraction of life left; with scaleOverLifeTime the particle shrinks
            // linearly toward 0.
            float percent = ((float)life / (float)maxlife);
            if (scaleOverLifeTime)
            {
                scale = startScale * percent;
            }

            if (fadeAmount > 0 && maxlife - life <= fadeAmount)
            {
                // Alpha falls linearly over the first fadeAmount ticks after spawn. For example,
                // fadeAmount 10 with 5 ticks elapsed gives 255 - 127.5, stored as 127.
                col.A = (byte)(255 - Math.Min(255 * ((float)(maxlife - life) / fadeAmount), 255));
            }

            life--;
            if (life <= 0)
            {
                remove = true;
            }

            // The frame is chosen here, so Draw shows the rectangle computed in the last Update.
            rect = GetAnimFrame(master.w, master.h, master.texture.Width, master.texture.Height);

        } //end Update
    }
}
