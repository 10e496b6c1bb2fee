/*
 * A short-lived trail sprite whose colour moves from the start colour to the end colour over its
 * life. It is drawn at a fixed depth.
 */
using LanneRia.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia.GameObjects
{
    class Tail : GameObject
    {
        private Color startColor;
        private Color endColor;

        public float lifeTime;
        public float lifeStart;

        QuickAnimData anim;

        private Vector2 spriteOffset;

        public Tail(Vector2 position, Color start, Color end, int life, Texture2D tail, float depth)
        {
            Position = position;
            startColor = start;
            endColor = end;
            lifeTime = lifeStart = life;

            drawColor = startColor;

            // Shifts the sprite up and left by 3.5 px so that Position sits near its middle.
            spriteOffset = new Vector2(3.5f, 3.5f);
            anim = new QuickAnimData(tail, 7, 7, 6, 0, 6, 6, 0, false, false, drawColor);
            anim.SetFrame(1);

            drawZ = depth;
        }

        public override void Update()
        {
            lifeTime--;

            // lfp is the fraction of life used up. For example, with life 10, after four updates
            // lifeTime is 6, so lfp is 0.4. The clamp keeps the colour at endColor once lifeTime
            // goes below zero, because nothing here stops the countdown.
            float lfp = 1f - (lifeTime / lifeStart);
            if (lfp > 1f)
                lfp = 1f;
            else if (lfp < 0)
                lfp = 0;

            drawColor = Color.Lerp(startColor, endColor, lfp);
            anim.Animate();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(anim.tex, Position - spriteOffset, anim.GetRect(), drawColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, drawZ);
        }
    }
}
