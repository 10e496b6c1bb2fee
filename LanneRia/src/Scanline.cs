/*
 * Draws a scanline texture over the screen, tinted by color and hidden when its alpha is 0.
 */
using LanneRia.Colliders;
using LanneRia.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia
{
    public static class Scanline
    {
        public static Texture2D scanline;
        public static Color color;

        public static void Draw(SpriteBatch spritebatch)
        {
            if (color.A == 0)
                return;
            spritebatch.Draw(scanline, Camera.getScreenUpperLeftCorner() - new Vector2(16, 16), color);
        }

        public static void SetType(int type)
        {
            // Type numbers outside 1 to 6 are ignored and the current texture stays in use.
            if(type >=1 && type <= 6)
            {
                string s = "scanline" + type;
                scanline = ContentBank.instance.GetTexture(s);
            }
        }

    }
}
