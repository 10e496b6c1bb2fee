/*
 * A single rain streak in a vertical column at x, stored as distances above the bottom of the rain
 * area. Each update the lower end drops 64 px until it reaches the floor, where it may spawn one
 * splash particle. On later updates the streak length halves and life counts down. Draw converts
 * these distances to screen y and clamps the top to the area.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    class RainDrop : GameObject
    {
        public float dropTop;
        public float dropBot;
        public float dropL;
        public int life;
        public int x;

        Rect rainArea;

        private float r, g, b, a;

        bool hitFloor;

        public RainDrop(int x0, Color drawCol,Rect rA)
        {
            drawColor = drawCol;
            life = 3;
            rainArea = rA;
            // The start distance lies between the area height and four thirds of it. For example,
            // a height of 90 gives 90 to 120, so the streak begins at or above the area top.
            dropBot = RNG.GetF(rainArea.getHeight * 4/3, rainArea.getHeight);
            dropL = RNG.GetF(32, 128);

            dropTop = dropBot + dropL;
            x = x0;

            r = (float)drawCol.R / 255f;
            g = (float)drawCol.G / 255f;
            b = (float)drawCol.B / 255f;
            a = (float)drawCol.A / 255f;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            float top = rainArea.getBottom - dropTop;
            float bot = rainArea.getBottom - dropBot;
            // Clamping keeps the part above the area from being drawn, and the +1 keeps even a
            // zero-length streak one pixel tall.
            float yPos = top < rainArea.getTop ? rainArea.getTop : top;
            float height = Math.Abs(bot - yPos) + 1;

            spriteBatch.Draw(ContentBank.instance.pixel, new Rectangle(x, (int)yPos, 1, (int)height), drawColor);
        }

        public override void Update()
        {
            if(dropBot > 0)
            {
                dropBot -= 64;

                if(dropBot <= 0)
                {
                    dropBot = 0;
                    // hitFloor makes the splash happen once per drop, and then only on a coin flip
                    // and never in low-quality mode.
                    if(!hitFloor)
                    {
                        hitFloor = true;
                        if(GameManager.instance.lowQ == false)
                        {
                            if(RNG.Coinflip())
                            {
                                int lf = RNG.GetI(7, 10);
                                SimpleParticleSystem.CreateSimpleParticle(ContentBank.instance.pixel, new Color(r, g, b, a), new Vector2(x, rainArea.getBottom), new Vector2(RNG.GetF(-2f, 2f), RNG.GetF(-3, -0.5f)), lf, 3, SpriteEffects.None, false, Rectangle.Empty);
                            }
                        }
                    }
                }
            }
            else
            {
                dropBot = 0;
                dropL /= 2;
                life--;
            }

            // Recomputed after either branch so the top always stays one length above the lower
            // end.
            dropTop = dropBot + dropL;
        }
    }
}
