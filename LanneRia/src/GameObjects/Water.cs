/*
 * A rectangular body of water or magma that keeps a frame counter t and draws itself from it.
 * Update advances t and, for magma surfaces, sends up particles. Water is drawn in DrawAlpha and
 * magma in DrawMagma, so each type returns early from the other method. The textures are static
 * and load on the first construction, so every later instance shares them.
 */
using LanneRia.Colliders;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace LanneRia.GameObjects
{
    class Water : WorldObject
    {
        public Rectangle drawRect;
        private int t = 0;
        public bool Surface;
        public bool NoTexture;
        public bool Waterfall;

        /// <summary>
        /// Built fresh on each access from Position, Width and Height.
        /// </summary>
        public Rect Collider => new Rect(Position, Width, Height);

        private static Texture2D surfaceText;
        private static Texture2D reflect1;
        private static Texture2D reflect2;
        private static Texture2D magmasurface;
        public static Texture2D magmalight;

        public LiquidType liqType;

        public Water(Vector2 pos, int w, int h,Color color, bool surf = true, bool notxt=false, bool waterfall=false, LiquidType li =  LiquidType.water)
        {
            Position = pos;
            Width = w;
            Height = h;
            drawColor = color;
            // drawRect is computed only here, so later changes to Position or size do not move
            // what is drawn.
            drawRect = Collision.RectangleFromRect(Collider);
            gameobjType = GOType.backgroundAlpha;
            Surface = surf;
            NoTexture = notxt;
            Waterfall = waterfall;
            liqType = li;
            
            if (surfaceText == null)
            {
                surfaceText = ContentBank.instance.GetTexture("watersurface");
            }
            if(reflect1 == null)
            {
                reflect1 = ContentBank.instance.GetTexture("waterreflect");
            }
            if(reflect2 == null)
            {
                reflect2 = ContentBank.instance.GetTexture("waterreflect2");
            }

            if(magmasurface == null)
            {
                magmasurface = ContentBank.instance.GetTexture("magmasurface");
            }

            if(magmalight == null)
            {
                magmalight = ContentBank.instance.GetTexture("boxFadeUp");
            }

            forceUpdate = true;
        }

        public override void Update()
        {
            
            // t drives every animation below and grows by one per Update.
            t++;

            if (liqType == LiquidType.magma && Surface && RNG.OneChanceIn(4))
            {
                // One particle per 200 pixels of width plus one, so width 450 gives 3, each at a
                // random x along the top edge and drifting upward.
                for(int i = (Width / 200) +1; i > 0; i--)
                {
                    float r = 1;
                    float g = RNG.GetF(0, 1);
                    // Red fixed at 1 and blue at 0 with random green gives colours from red to
                    // yellow.
                    float b = 0;
                    Color col = new Color(r, g, b, RNG.GetF(0.7f, 1));
                    SimpleParticleSystem.CreateSimpleParticle(ContentBank.instance.pixel, col, Position + (new Vector2(1,0)*RNG.GetF(0,Width)), new Vector2(0, RNG.GetF(-0.2f,-0.5f)), 90,40);
                }
            }
        }

        public void DrawMagma(SpriteBatch spriteBatch)
        {
            // Only water returns early, so any other liquid type is drawn here.
            if (liqType == LiquidType.water)
                return;

            // Swings between -0.1 and 0.1 over about 157 frames, so the red channel stays in 0.8
            // to 1.0 and green in 0.1 to 0.3.
            float off = (float)Math.Sin(t / 25f)*0.1f;

            Vector4 color = new Vector4(0.9f+off, 0.2f+off, 0, 0.8f);
            spriteBatch.Draw(ContentBank.instance.pixel, drawRect, new Rectangle(0, 0, 1, 1), new Color(color), 0f, Vector2.Zero, SpriteEffects.None, 0.95f);
            // Storing the tint in drawColor keeps that field in step with what was just drawn.
            this.drawColor = new Color(color);

            if (!Surface)
                return;

            for (int i = 0; i < 5; i++)
            {
                // Each of the five 31-pixel layers slides sideways at its own rate; the amplitudes
                // are 50, 50, 25, about 16.7 and 12.5 pixels for i from 0 to 4.
                float t2 = (float)Math.Sin(t / (200f + i * 30)) * (50f / (i==0?1:i))  ;
                spriteBatch.Draw(magmasurface, new Rectangle(drawRect.Left, drawRect.Top - 2, drawRect.Width, 31), new Rectangle((int)t2, i * 31,drawRect.Width,31), Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.96f - 0.001f*i);
            }
            
            
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            
        }

        public override void DrawAlpha(SpriteBatch spriteBatch)
        {
            // Magma is drawn by DrawMagma instead.
            if (liqType == LiquidType.magma)
                return;

            spriteBatch.Draw(ContentBank.instance.pixel, drawRect, drawColor);
            if (NoTexture == false)
            {
                // Integer division moves the reflections one pixel every 7 frames, in opposite x
                // directions, with source rectangles based on the world position.
                int off = t / 7;
                spriteBatch.Draw(reflect1, drawRect, new Rectangle((int)((Position.X + off) + 0.5f), (int)((Position.Y + off) + 0.5f), drawRect.Width, drawRect.Height), drawColor);
                spriteBatch.Draw(reflect2, drawRect, new Rectangle((int)((Position.X - off) + 0.5f), (int)((Position.Y + off) + 0.5f), drawRect.Width, drawRect.Height), drawColor);
            }

            if (!Surface)
                return;

            Color Cdraw = drawColor;
            float a = drawColor.ToVector4().W;
            // The surface is 1.2 times as opaque as the body, capped at 1: alpha 0.5 becomes 0.6
            // and 0.9 becomes 1.
            a *= 1.2f;
            if (a > 1)
                a = 1;
            Cdraw = new Color(drawColor,a);
            for (int i = 0; i < 3; i++)
            {
                // Three 24-pixel strips from consecutive texture rows scroll at t/3, t/6 and t/9,
                // drawn 2 pixels above the top edge.
                spriteBatch.Draw(surfaceText, new Rectangle(drawRect.Left, drawRect.Top - 2, drawRect.Width, 24), new Rectangle(t / (3 + (i * 3)), 24 * i, drawRect.Width, 24), Cdraw);
            }
            

        }
    }
}
