/*
 * Abstract base for game objects: holds position, tint, removal and update flags, plus a draw
 * layer and depth, and leaves per-frame Update and Draw to subclasses.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace LanneRia.GameObjects
{
    public abstract class GameObject
    {
        public Vector2 Position, oldPosition;
        public Color drawColor = Color.White;
        public bool Remove;
        public GOType gameobjType;
        /// <summary>
        /// Only subclasses can set this; other code reads it through GetDrawLayer, which widens it
        /// to int.
        /// </summary>
        protected byte drawLayer;
        protected float drawZ = .5f;
        public bool forceUpdate;
        public bool updatedThisFrame;
        //Determains whether the gameobject is updated while the game is paused.
        public bool UpdateDuringPause;

        public abstract void Update();
        public abstract void Draw(SpriteBatch spriteBatch);
        public int GetDrawLayer()
        {
            return drawLayer;
        }
    }
}
