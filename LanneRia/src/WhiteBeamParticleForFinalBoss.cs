/*
 * A white vertical beam drawn by stretching a one-pixel texture. It widens by 2 per tick until it
 * passes 84, snaps back to 80 and holds that width for 130 ticks. It then narrows by 3 per tick
 * and removes itself at 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.GameObjects;

namespace LanneRia
{
    public class WhiteBeamParticleForFinalBoss : GameObject
    {
        private Texture2D texture;
        private int stay;
        private int width;

        private bool expand = true;

        private bool bumped;

        public WhiteBeamParticleForFinalBoss(Vector2 pos)
        {
            Position = pos;
            texture = ContentBank.instance.pixel;
            expand = true;
            stay = 130;
            bumped = false;
        }

        public override void Update()
        {
            if (expand)
            {
                width = width + 2;
                if (!bumped)
                {
                    // Starting from width 0, this triggers after 42 ticks at 84, giving a short
                    // overshoot before the beam settles at 80.
                    if (width >= 84)
                    {
                        width = 80;
                        bumped = true;
                    }
                }
                else
                {
                    // Width climbs to 82 and is clamped back to 80 each tick, so stay counts down
                    // once per tick.
                    if (width >= 80)
                    {
                        width = 80;
                        stay--;
                        if (stay <= 0)
                        {
                            expand = false;
                        }
                    }
                }
            }
            else
            {
                // From 80 it takes 27 ticks to reach 0 or below.
                width = width - 3;
                if (width <= 0)
                {
                    width = 0;
                    Remove = true;
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The beam is centred on Position.X and extends 512 pixels upward from Position.Y.
            Rectangle beam = new Rectangle((int)Position.X - width / 2, (int)Position.Y - 512, width, 512);

            spriteBatch.Draw(texture, beam, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0);
        }

    }
}
