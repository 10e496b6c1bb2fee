/*
 * Draws one image layer of a room with parallax and optional texture scrolling. The constructor
 * sizes the drawn area from the virtual screen width, using a larger multiple as |parallaxSpeed|
 * falls below 1. Draw places the layer at the camera offset scaled by parallaxSpeed, samples the
 * texture from offSet, and then advances offSet by scrollSpeed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia
{
    public class RoomIMGLayer
    {
        public Texture2D texRef;
        public byte layer;
        public Color color;

        public float parallaxSpeed;

        public Vector2 offSet;
        public Vector2 scrollSpeed;

        Vector2 endPoint;

        /// <summary>
        /// The drawn size in pixels: the virtual width times a factor, plus 16. It is used for both
        /// the destination and source rectangles, so the texture is not scaled.
        /// </summary>
        int layerWidth;
        int layerHeight;

        public RoomIMGLayer(Texture2D txRef, byte l, float parallaxSpeed0, Color col, Vector2 offSet0 = default(Vector2), Vector2 scrollSpeed0 = default(Vector2))
        {
            texRef = txRef;
            layer = l;
            parallaxSpeed = parallaxSpeed0;
            offSet = offSet0;

            scrollSpeed = scrollSpeed0;

            color = col;


            // For example, a virtual width of 320 with a speed of 0.6 fails the 1 and 0.75 tests,
            // so the factor is 3: 320 × 3 = 960, then +16 gives 976.
            if (parallaxSpeed == 1 || parallaxSpeed == -1)
            {
                layerWidth = (int)(Resolution.getVirtualScreenSize().X);
                layerHeight = (int)(Resolution.getVirtualScreenSize().X);

            }
            else if (parallaxSpeed >= 0.75f || parallaxSpeed <= -0.75f)
            {
                layerWidth = (int)(Resolution.getVirtualScreenSize().X) * 2;
                layerHeight = (int)(Resolution.getVirtualScreenSize().X) * 2;
            }
            else if (parallaxSpeed >= 0.5f || parallaxSpeed <= -0.5f)
            {
                layerWidth = (int)(Resolution.getVirtualScreenSize().X) * 3;
                layerHeight = (int)(Resolution.getVirtualScreenSize().X) * 3;
            }
            else if (parallaxSpeed >= 0.25f || parallaxSpeed <= -0.25f)
            {
                layerWidth = (int)(Resolution.getVirtualScreenSize().X) * 4;
                layerHeight = (int)(Resolution.getVirtualScreenSize().X) * 4;
            }
            else if (parallaxSpeed >= 0 || parallaxSpeed <= 0)
            {
                layerWidth = (int)(Resolution.getVirtualScreenSize().X) * 5;
                layerHeight = (int)(Resolution.getVirtualScreenSize().X) * 5;
            }
            else
            {
                layerWidth = (int)(Resolution.getVirtualScreenSize().X) * 6;
                layerHeight = (int)(Resolution.getVirtualScreenSize().X) * 6;
            }

            // Adds a 16-pixel margin on each axis.
            layerWidth += 16;
            layerHeight += 16;

            endPoint = new Vector2(layerWidth, layerHeight);

        }

        public void Draw(SpriteBatch spBatch, Vector2 offSet2)
        {
            // The destination origin is the camera offset times parallaxSpeed, and the source
            // origin is offSet.
            spBatch.Draw(texRef, new Rectangle((offSet2 * parallaxSpeed).ToPoint(), endPoint.ToPoint()), new Rectangle(offSet.ToPoint(), endPoint.ToPoint()), color);
            // Scrolling advances once per Draw call, so scrollSpeed is in pixels per drawn frame.
            offSet += scrollSpeed;
        }
    }
}
