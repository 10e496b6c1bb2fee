/*
 * A rectangular rain zone that switches between raining and dry phases on frame timers and ramps
 * the drop spawn rate and a tint overlay up and down. While active it can damage creatures in the
 * area or redden every creature in the room. Update advances the cycle, spawns pairs of foreground
 * and background drops across the area's width, and ages and removes them; all drops are cleared
 * while the area is off camera. Drawing goes through DrawRain, called once for the background
 * layer and once for the foreground, not through Draw.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    class Rain : GameObject
    {
        #region Public Fields
        /// <summary>
        /// Area that drops spawn across, that damage covers and that the tint overlay fills.
        /// </summary>
        public Rect rainArea;
        Rectangle rainAreaRectangle;

        List<RainDrop> rainDropsB;
        List<RainDrop> rainDropsF;
        int t;
        /// <summary>
        /// Current drops spawned per frame, ramped between 0 and densityMax.
        /// </summary>
        public float density = 5f;
        public float densityMax;
        Color rainColorF;
        Color rainColorB;
        #endregion

        #region Rain Logic

        static Texture2D gradient;
        float gradAlpha;
        int onTime;
        int offTime;
        int timer;
        bool raining;
        public float DamagePerSecond;
        int cycles;
        public bool oneTime;
        public bool bloodies;

        public Rain( Rect area, int rainOnTime = -1, int rainOffTime = -1, float DPS = 0, Color rainColF = default(Color), Color rainColB = default(Color), float dens = 1f, bool onetime = false )
        {
            rainArea = area;
            Position = rainArea.Pos;

            t = 0;

            oneTime = onetime;
            DamagePerSecond = DPS;
            // Full-strength spawn rate scales with width: a 320-wide area with dens 1 gives 20
            // drops per frame.
            densityMax = area.getWidth * dens / 16f;
            density = 0;
            onTime = rainOnTime;
            offTime = rainOffTime;
            timer = 0;
            raining = false;
            gradAlpha = 0f;
            // With no off time the zone rains from the start, with the overlay already at full
            // strength and no on/off cycle.
            if (offTime <= 0)
            {
                gradAlpha = 0.1f;
                raining = true;
            }

            rainDropsB = new List<RainDrop>();
            rainDropsF = new List<RainDrop>();

            // default(Color) serves as the "not given" value for both colors.
            if (rainColF == default(Color))
            {
                rainColorF = new Color(.6f, .6f, .9f);
            }
            else
            {

                rainColorF = rainColF;
            }

            if (rainColB == default(Color))
            {

                if (rainColF == default(Color))
                {
                    rainColorB = new Color(.4f, .4f, .7f);
                }
                else
                {

                    // When only the foreground color is given, the background uses it scaled to
                    // 67%, alpha included.
                    rainColorB = (rainColorF) * 0.67f;
                }
            }
            else
            {

                rainColorB = rainColB;
            }

            if (gradient == null)
            {

                gradient = ContentBank.instance.GetTexture("gradient");
            }

            rainAreaRectangle = Collision.RectangleFromRect( rainArea );

            cycles = 0;
            
            if( DamagePerSecond > 0 )
            {
                // Turns the per-second amount into a per-frame amount at 60 frames per second: 30
                // DPS becomes about 0.5 per frame.
                DamagePerSecond *= 0.016667f;
            }
        }

        public override void Draw( SpriteBatch spriteBatch )
        {
        }

        #region Rain Drawing
        public void DrawRain( SpriteBatch spriteBatch, bool bg )
        {
            if( raining )
            {
                // The tint overlay is drawn on both the background and the foreground pass.
                spriteBatch.Draw( gradient, rainAreaRectangle, new Color( rainColorB, gradAlpha ) );

            }

            if (bg)
                for (int i = 0; i < rainDropsB.Count; i++)
                {
                    rainDropsB[i].Draw(spriteBatch);
                }
            else for (int i = 0; i < rainDropsF.Count; i++)
                {
                    rainDropsF[i].Draw(spriteBatch);
                }

            if (Debug.showInteractableColliders)
            {
                Debug.DrawBorder( spriteBatch, rainArea, 1, Color.DarkBlue);
            }



        }
        #endregion

        public override void Update()
        {
            t++;
            // A one-time rain stops for good once a cycle has started, it has gone dry and every
            // drop has fallen.
            if( cycles > 0 && rainDropsB.Count == 0 && rainDropsF.Count == 0 && oneTime && !raining)
            {
                raining = false;
                density = 0;
                return;
            }
            // Phases switch only when offTime is positive; cycles counts each change from dry to
            // raining.
            if (raining && offTime > 0)
            {
                timer++;
                if (timer >= onTime)
                {
                    raining = false;
                    timer = 0;
                }
            }
            else if (!raining && offTime > 0)
            {
                timer++;
                if (timer >= offTime)
                {
                    raining = true;
                    timer = 0;
                    cycles++;
                }
            }

            if (raining)
            {
               

                // The overlay takes 40 frames to go between 0 and 0.1.
                gradAlpha += .0025f;
                if (gradAlpha > .1f)
                {
                    gradAlpha = .1f;
                }
                // Density changes by a fifth of densityMax every third frame, so it goes from 0 to
                // full in about 15 frames.
                if (density < densityMax && t % 3 == 0)
                {
                    density += densityMax * 0.2f;
                    if (density > densityMax)
                    {
                        density = densityMax;
                    }
                }
            }
            else
            {
                gradAlpha -= .0025f;
                if (gradAlpha < 0f)
                {
                    gradAlpha = 0f;
                }
                if (density > 0 && t % 3 == 0)
                {
                    density -= densityMax * 0.2f;
                    if (density < 0)
                    {
                        density = 0;
                    }
                }
            }

            if( DamagePerSecond > 0 && density >= 0.5f )
            {
                DamageCreatures();
            }

            // Blood rain adds 0.005 redness per frame to every creature in the current room, not
            // only those inside the area.
            if( density > densityMax / 3f && bloodies )
            {
                foreach( Creature c in RoomManager.CurrentCreatures() )
                {
                    c.redden += 0.005f;
                }
            }

            // Damage and reddening above still apply while off camera; only drops are cleared and
            // spawning is skipped.
            if (!FunctionDump.RectIsInsideCamera(rainArea, true))
            {
                ClearRain();
                return;
            }

            if (density > 0)
            {
                int temp = 0;
                // A fractional density rounds up: 2.4 spawns 3 drops.
                for (int i = 0; i < density; i++)
                {
                    temp = RNG.GetI( rainArea.getLeft, rainArea.getRight );

                    rainDropsF.Add(new RainDrop( temp, new Color(rainColorF, RNG.GetF(.2f, .3f)), rainArea ) );
                    // Each foreground drop has a background twin at the same x, with its own
                    // random alpha of 0.2–0.3.
                    rainDropsB.Add(new RainDrop( temp,  new Color(rainColorB, RNG.GetF(.2f, .3f)), rainArea ) );

                }
            }

            HandleRainDrops(rainDropsB);
            HandleRainDrops(rainDropsF);
        }

        public void DamageCreatures()
        {
            FunctionDump.DamageCreaturesInsideRect( rainArea, DamagePerSecond, true );
        }

        public void ClearRain()
        {
            if (rainDropsF.Count > 0)
            {
                rainDropsF.Clear();
            }
            if (rainDropsB.Count > 0)
            {
                rainDropsB.Clear();
            }
        }

        private void HandleRainDrops(List<RainDrop> r)
        {
            if (r.Count > 0)
            {
                // Iterating backwards keeps RemoveAt from skipping the element after a removed
                // drop.
                for (int i = r.Count - 1; i >= 0; i--)
                {
                    r[i].Update();
                    if ( r[i].life <= 0 )
                    {
                        r.RemoveAt(i);
                    }
                }
            }
        }
        #endregion
    }
}
