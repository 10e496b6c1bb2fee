/*
 * A short-lived bolt sprite that draws a 32×16 texture at a fixed spot, rotated about its centre,
 * and removes itself when its life runs out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LanneRia.GameObjects;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    public class RailGunBolt : GameObject
    {
        static Texture2D tex;
        float rotation;
        int life;

        public RailGunBolt(Vector2 pos, float rot, int life0)
        {
            Position = pos;
            rotation = rot;
            life = life0;

            if (tex == null)
            {
                tex = ContentBank.instance.GetTexture("railgun_bolt");
            }
        }

        public override void Update()
        {
            // Removed once life drops below zero, so a life0 of 3 lasts four updates (2, 1, 0,
            // -1).
            life--;
            if (life < 0)
                Remove = true;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(
                tex,
                new Rectangle((int)Position.X, (int)Position.Y, 32, 16),
                new Rectangle(0, 0, 32, 16),
                Color.White,
                rotation,
                new Vector2(16, 8),
                SpriteEffects.None,
                0.8f
                );
        }
    }
}
