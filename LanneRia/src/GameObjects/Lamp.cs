/*
 * Draws a lamp sprite and a pulsing light overlay whose scale bounces between minScale and
 * maxScale, moving by speed each update. Draw() renders the lamp body, and DrawAlpha() renders the
 * overlay centred according to the lamp type. Update() also picks a random angle each tick when
 * rotate is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace LanneRia.GameObjects
{
    class Lamp : WorldObject
    {
        lampType type;

        public Texture2D lamp;
        public Texture2D lampoverlay;
        float rotDegrees, rotRadians;
        float speed;
        bool rotate = true;
        Vector2 objectWH;
        float scale = 1f, maxScale = 1f, minScale = 1f;
        Rectangle frame;
        Color lightColor;
        bool grow;

        public Lamp(Texture2D Lamp, Texture2D Light, Color LightColor, Vector2 position, Rectangle frameRect, Vector2 objectWidthHeight, float Speed = 0.02f, float MinScale = 1f, float MaxScale = 1f, float StartScale = 1f, float startDegrees = 0f, bool Rotate = true,  lampType Type = lampType.lamp) : base (Vector2.Zero, 16, 16, Vector2.Zero)
        {
            type = Type;
            gameobjType = GOType.backgroundAlpha;
            frame = frameRect;
            objectWH = objectWidthHeight;
            lamp = Lamp;
            lampoverlay = Light;
            lightColor = LightColor;

            Position = position;
            scale = StartScale;
            maxScale = MaxScale;
            minScale = MinScale;
            speed = Speed;
        }

        public override void Update()
        {
            // grow starts false, so the pulse shrinks first. With min 0.9, max 1.1, start 1.0 and
            // speed 0.02, scale steps down to 0.92, snaps to 0.9, then climbs. With the defaults
            // of 1 for all three, it snaps to 1 every tick and only flips direction.
            if(grow)
            {
                if (scale + speed < maxScale)
                    scale += speed;
                else
                {
                    scale = maxScale;
                    grow = false;
                }
            }
            else
            {
                if (scale - speed > minScale)
                    scale -= speed;
                else
                {
                    scale = minScale;
                    grow = true;
                }
            }
         
            if (rotate)
            {
                rotDegrees = RNG.GetI(0, 359);
                // 0.017453292 is π/180, converting degrees to radians.
                rotRadians = 0.017453292f * rotDegrees;
            }
            else
                rotDegrees = rotRadians = 0;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (lamp != null && lamp != null)
            {
                spriteBatch.Draw(lamp, Position, null, drawColor, 0, Vector2.Zero, 1, SpriteEffects.None, drawZ);
            }
        }

        public override void DrawAlpha(SpriteBatch spriteBatch)
        {
            // The overlay's origin is the frame centre, so scaling grows around the anchor point.
            // For lamp, the anchor is the lamp texture's centre plus 5 down, which needs lamp set.
            // For window, it is the centre of objectWH plus 16 down. For extra, it is Position
            // lowered by half the frame height. Any other type draws no overlay.
            if(type == lampType.lamp)        
                spriteBatch.Draw(lampoverlay, Position + new Vector2(lamp.Width, lamp.Height) * 0.5f + new Vector2(0, 5), frame, lightColor, 0, new Vector2(frame.Width, frame.Height) * 0.5f, scale, SpriteEffects.None, drawZ);        
            else if(type == lampType.window)
                spriteBatch.Draw(lampoverlay, Position + objectWH * 0.5f + new Vector2(0, 16), frame, lightColor, 0, new Vector2(frame.Width, frame.Height) * 0.5f, scale, SpriteEffects.None, drawZ);
            else if (type == lampType.extra)
                spriteBatch.Draw(lampoverlay, Position + new Vector2(0, frame.Height * 0.5f), frame, lightColor, 0, new Vector2(frame.Width, frame.Height) * 0.5f, scale, SpriteEffects.None, drawZ);
        }
    }
}
