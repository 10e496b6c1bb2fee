/*
 * Builds a darkness mask for dark rooms: a 480x284 render target is cleared to translucent black,
 * then every light in the room is drawn into it, and the finished target is exposed through the
 * public dark field. The constructor must run first, since it creates the target and sets the
 * static instance. CreateDarkEffect switches the render target, calls DrawCreatures and then
 * DrawPlayer inside one sprite batch, and restores the back buffer. Each light's position uses the
 * same conversion: its offset from the camera is added to the target's centre.
 */
using LanneRia.Colliders;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace LanneRia.GameObjects
{
    class Darkscreen
    {
        /// <summary>
        /// Holds the finished mask after CreateDarkEffect; it stays unset until a dark room has
        /// been rendered at least once.
        /// </summary>
        public Texture2D dark;
        RenderTarget2D darkness;
        Texture2D lightMask;
        GraphicsDevice graphicsDevice;

        public static Darkscreen instance;

        public Darkscreen(GraphicsDevice gDevice)
        {
            this.graphicsDevice = gDevice;
            // Fixed 480x284 size, so the centre used for every light position below is (240, 142).
            darkness = new RenderTarget2D(graphicsDevice, 480, 284);
            lightMask = ContentBank.instance.GetTexture("lighttest");
            instance = this;
        }

        public void CreateDarkEffect(SpriteBatch spriteBatch)
        {
            // Rooms that are not dark, or whose darkness is 0, skip the whole pass and leave the
            // previous mask in dark.
            if (RoomManager.instance.currentRoom != null && RoomManager.instance.currentRoom.roomIsDark && RoomManager.instance.currentRoom.roomDarkness > 0)
            {
                //Render to mask
                graphicsDevice.SetRenderTarget(darkness);
                byte dark = RoomManager.instance.currentRoom.roomDarkness;
                int stop = 0;
                // Each point of the player's hitStop scales the darkness by 0.95, capped at 10
                // steps, with the byte cast truncating each time; darkness 200 with hitStop 3
                // gives 190, 180, then 171.
                for (int i = 0; i < GameManager.GetPlayer().hitStop; i++)
                {
                    stop++;
                    dark = (byte)(dark * 0.95f);
                    if (stop >= 10)
                        break;
                }

                // Clear must follow SetRenderTarget so it fills the mask rather than the back
                // buffer.
                graphicsDevice.Clear(new Color(Color.Black, (int)dark));
                BlendState bs = new BlendState();
                // With the Max function the mask's alpha is combined by keeping the larger value
                // instead of adding.
                bs.AlphaBlendFunction = BlendFunction.Max;
                bs.AlphaSourceBlend = Blend.Zero;
                bs.AlphaDestinationBlend = Blend.Zero;

                spriteBatch.Begin(SpriteSortMode.Deferred, bs, SamplerState.PointClamp, null, null, null, null);

                DrawCreatures(spriteBatch);
                DrawPlayer(spriteBatch);

                spriteBatch.End();

                //Reset render target to default
                graphicsDevice.SetRenderTarget(null);
                // The local byte named dark hides the field, so this. is needed here.
                this.dark = darkness;
            }
        }

        public void Shutdown()
        {
            // After this, CreateDarkEffect would draw into a disposed target.
            darkness.Dispose();
        }

        void DrawPlayer(SpriteBatch spriteBatch)
        {
            Player p = GameManager.GetPlayer();
            // Camera minus player centre, subtracted from the target centre: camera (500, 300) and
            // player (520, 290) give (-20, 10), so the light lands at (260, 132).
            Vector2 cameraPos = Camera.CameraPosition - p.worldCollider.getCenter;
            //Draw Lights to mask
            Vector2 pPos = darkness.Bounds.Center.ToVector2() - cameraPos;
            //Torch always on player
            p.lightSource.DrawLight(spriteBatch, pPos);
            // The lantern light is added only while the lantern is active, at its own draw
            // position instead of the player's centre.
            if (p.GetLantern().GetActive)
            {
                Vector2 cameraPos2 = Camera.CameraPosition - p.GetLantern().GetLightSourceDrawPos();
                Vector2 lPos = darkness.Bounds.Center.ToVector2() - cameraPos2;
                p.GetLantern().lightSource.DrawLight(spriteBatch, lPos);
            }
        }
        
        void DrawCreatures(SpriteBatch spriteBatch)
        {
            // Draw Creature light
            foreach (Creature c in RoomManager.instance.currentRoom.roomObjects.OfType<Creature>())
            {
                // Player and prop creatures are skipped; the player's light comes from DrawPlayer.
                if (c.type != CreatureType.player && c.type != CreatureType.prop)
                {
                    Vector2 cPos = darkness.Bounds.Center.ToVector2();
                    Vector2 cameraPos = Camera.CameraPosition - c.worldCollider.getCenter;
                    cPos -= cameraPos;

                    c.lightSource.DrawLight(spriteBatch,cPos);
                }
            }
            // Draw LampProp light
            foreach (LampProp c in RoomManager.instance.currentRoom.extraObjects.OfType<LampProp>())
            {
                Vector2 cPos = darkness.Bounds.Center.ToVector2();
                Vector2 cameraPos = Camera.CameraPosition - c.Position;
                cPos -= cameraPos;
                cPos += c.LightOffset;
                // Origin at the texture centre keeps the light centred on the offset position
                // while it is scaled to 1.5 times LightScale.
                spriteBatch.Draw(c.Light, cPos, null, Color.Black, 0, new Vector2(c.Light.Width, c.Light.Height) * 0.5f, c.LightScale*1.5f, SpriteEffects.None, 0);
            }
            // Draw light masks
            // Lamps
            foreach (Squared.Tiled.MapTexture m in RoomManager.instance.currentRoom.map.LightObjects)
            {
                Vector2 cPos = darkness.Bounds.Center.ToVector2();
                Vector2 cameraPos = Camera.CameraPosition - m.drawRectangle.Location.ToVector2();
                cPos -= cameraPos;
                // Map lights are placed by their rectangle's top-left corner and keep their map
                // size.
                Rectangle lightCol = new Rectangle(cPos.ToPoint(),m.drawRectangle.Size);
                spriteBatch.Draw(m.texture, lightCol, null, Color.Black);
            }
            // Lava
            foreach (Water c in RoomManager.instance.currentRoom.extraObjects.OfType<Water>())
            {
                if(c.liqType == LiquidType.magma)
                {
                    Vector2 cPos = darkness.Bounds.Center.ToVector2();
                    Vector2 cameraPos = Camera.CameraPosition - c.Position;
                    cPos -= cameraPos;
                    Rectangle lightCol = new Rectangle(cPos.ToPoint(),c.drawRect.Size);
                    spriteBatch.Draw(ContentBank.instance.pixel, lightCol, null, Color.Black);
                    // After the full magma rectangle, a 24-pixel strip directly above it gets the
                    // magmalight texture.
                    lightCol.Y -= 24;
                    lightCol.Height = 24;
                    spriteBatch.Draw(Water.magmalight, lightCol, null, Color.Black);
                }
            }
            // Signs
            foreach (InteractableSign c in RoomManager.instance.currentRoom.interactableObjects.OfType<InteractableSign>())
            {
                Vector2 cPos = darkness.Bounds.Center.ToVector2();
                // The added (3, 12) shifts the 38x60 glow 3 pixels left and 12 up from the sign's
                // position.
                Vector2 cameraPos = Camera.CameraPosition - c.Position + new Vector2(3, 12);
                cPos -= cameraPos;
                Rectangle lightCol = new Rectangle(cPos.ToPoint(), new Point(38, 60));
                spriteBatch.Draw(c.sign, lightCol, c.signGlow, c.GetLightColor());
            }
            
        }

    }
}
