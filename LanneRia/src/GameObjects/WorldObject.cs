/*
 * Defines a plain game object with a position, velocity and size and no behaviour of its own:
 * Update, Draw and DrawAlpha do nothing here, and worldCollider builds its collision rectangle on
 * demand.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace LanneRia.GameObjects
{
    /// <summary>
    /// Type of game object that only really exists to affect creature physics
    /// </summary>
    public class WorldObject : GameObject
    {
        public Vector2 Velocity;

        protected int Width;
        protected int Height;

        public WorldObject(Vector2 position = default, int width = 16, int height = 16, Vector2 velocity = default)
        {
            // Defaulted position and velocity both end up as Vector2.Zero.
            if(position == default)
            {
                Position = Vector2.Zero;
            }
            else
            {
                Position = position;
            }

            if (velocity == default)
            {
                Velocity = Vector2.Zero;
            }
            else
            {
                Velocity = velocity;
            }

            Width = width;
            Height = height;
        }

        public Colliders.Rect worldCollider
        {
            // Builds a new rectangle on every read from the truncated position and Width by
            // Height, with data byte 0.
            get
            {
                return new Colliders.Rect((int)Position.X, (int)Position.Y, Width, Height, (byte)0);
            }
        }

        public override void Update()
        {
            
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            
        }

        /// <summary>
        /// A no-op that subclasses can override.
        /// </summary>
        public virtual void DrawAlpha(SpriteBatch spriteBatch)
        {

        }
    }
}
