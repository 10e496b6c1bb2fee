/*
 * Base effect object that keeps updating during pause and draws nothing itself. Each frame it
 * counts t up and life down, and it flags itself for removal once life drops below zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia;
using LanneRia.GameObjects;

namespace LanneRia.GameObjects
{
    class EffectObject : GameObject
    {
        protected int life, t, dx;

        public EffectObject(Vector2 pos, Color drawColor_ = default(Color))
        {
            gameobjType = GOType.effect;
            Position = pos;
            oldPosition = pos;
            forceUpdate = true;
            UpdateDuringPause = true;
            Remove = false;
            // default(Color) is transparent black, so leaving the argument out, or passing that
            // colour, yields white.
            drawColor = drawColor_ != default(Color) ? drawColor_ : Color.White;
            drawLayer = 0;
            drawZ = 0f;
            t = 0;
            // Starting at 9999, Remove is set on the 10000th Update unless life is lowered first.
            life = dx = 9999;
            updatedThisFrame = false;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {

        }

        public override void Update()
        {
            life--;
            t++;
            if (life < 0)
                Remove = true;
        }
    }
}
