/*
 * Spawns short combat effects. CreateHitspark adds a one-shot sprite-sheet emitter to the shared
 * ParticleSystem. EFF_screen_flash covers the expanded camera area with a tinted rectangle whose
 * alpha fades toward zero once its life is within fadetime.
 */
using Microsoft.Xna.Framework;
using LanneRia.Colliders;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia.GameObjects
{
    class Hitspark
    {
        //defines which spark to use during combat, based on what enemy hit
        public static void CreateHitspark(int splt_type, Vector2 pos, bool flip, bool randomFlip = true, int angle = 0)
        {
            Texture2D tex = null;
            int sizeX = 0;
            int sizeY = 0;
            int fCount = 0;

            // Types outside 0 to 4 spawn nothing. Each case pairs a texture with the frame width,
            // height and frame count that the Emitter receives to slice the sheet.
            if (splt_type >= 0 && splt_type <= 4)
            {
                switch (splt_type)
                {
                    case 0:
                        sizeX = 64;
                        sizeY = 64;
                        fCount = 4;
                        tex = ContentBank.instance.GetTexture("hspark1");
                        break;
                    case 1:
                        sizeX = 140;
                        sizeY = 82;
                        fCount = 4;
                        tex = ContentBank.instance.GetTexture("hspark2");
                        break;
                    case 2:
                        sizeX = 52;
                        sizeY = 42;
                        fCount = 5;
                        tex = ContentBank.instance.GetTexture("hspark3");
                        break;
                    case 3:
                        sizeX = 50;
                        sizeY = 40;
                        fCount = 5;
                        tex = ContentBank.instance.GetTexture("hspark4");
                        break;
                    case 4:
                        sizeX = 78;
                        sizeY = 78;
                        fCount = 9;
                        tex = ContentBank.instance.GetTexture("hspark5");
                        break;
                }
                if(randomFlip)
                {
                    // With randomFlip on, the passed flip is ignored and replaced by a coin flip.
                    flip = RNG.Coinflip();
                }
                if (tex != null)
                {
                    // Duration 1 means the emission lambda runs on the first Emit only, and the
                    // emitter removes itself once its particles are gone. The particle's flip is
                    // the inverse of flip.
                    ParticleSystem.Get().emitters.Add(new Emitter(tex, pos, 1, sizeX, sizeY, fCount, false, 3, 0, 0, new Emission(ob =>
                    {
                        ob.flip = !flip;
                        ob.life = 60;
                        ob.Fire();
                    })));
                }
            }
        }

        public static int ChooseHitspark(HitsparkType sparkType, int variant)
        {
            return 0;
        }
    }


    //screen flashing effect that ends in determined time amount
    class EFF_screen_flash : EffectObject
    {
        int fadetime;
        float alpha;
        float delta;
        public EFF_screen_flash(int fadetime0, int life0 = 100, Color drawColor_ = default) : base(Vector2.Zero, drawColor_)
        {
            drawLayer = 2;
            // dx gets the same starting life. Alpha starts from the colour's own alpha, so a
            // half-transparent colour flashes at half strength.
            life = dx = life0;
            alpha = drawColor_.A / 255f;

            fadetime = fadetime0;
            drawZ = 1;
            if (fadetime <= 0)
            {
                fadetime = 1;
            }
            // The clamp above keeps this from dividing by zero. With alpha 1 and fadetime 20,
            // delta is 0.05, so alpha reaches 0 after 20 fading updates.
            delta = 1f / (float)fadetime * alpha;
            
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Color c = new Color(drawColor, alpha);
            spriteBatch.Draw(ContentBank.instance.pixel, Collision.RectangleFromRect(Camera.CameraAreaExpanded), null, c, 0f, Vector2.Zero, SpriteEffects.None, drawZ);
        }

        public override void Update()
        {
            if(life <= fadetime)
            {
                alpha -= delta;
            }
            // Keeps alpha within 0 to 1 before Draw builds a Color from it.
            if(alpha < 0)
            {
                alpha = 0;
            }
            else if(alpha > 1)
            {
                alpha = 1;
            }
            base.Update();
        }
    }
}
