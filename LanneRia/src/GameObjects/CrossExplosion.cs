/*
 * Spawns a ring of evenly spaced beams around a point after an optional delay, over an animated
 * base sprite. During the delay it only sheds yellow particles. After that, the base animation
 * decides when beams fire: they are re-aimed only while it shows frames 6 to 11. The two
 * animations are static, so the first instance loads them and every later instance shares them.
 * The object removes itself when the base animation stops playing, or at once if it was built with
 * no beams.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LanneRia.GameObjects;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    public class CrossExplosion : GameObject
    {
        /// <summary>
        /// One Beam per requested count, created up front and re-aimed through Refresh each frame
        /// instead of being recreated.
        /// </summary>
        List<Beam> beams;
        int delay;
        int beamNum;
        float angle;

        int life;
        int b_fadeout;

        AnimationHandler animator;
        /// <summary>
        /// Set on the first firing frame so the beam sound plays once per explosion.
        /// </summary>
        bool snd;

        static Animation beamShaft;
        static Animation beamBase;
        
        public CrossExplosion(Vector2 position, int delay0 = 0, int life0 = 300, int bNum0 = 4, float angle0 = 0)
        {
            snd = false;
            Position = position;
            delay = delay0;
            beamNum = bNum0;
            angle = angle0;

            // Counts down once per frame after the delay; beams are no longer re-aimed once it
            // falls to b_fadeout or below.
            life = 999;
            b_fadeout = 20;

            animator = new AnimationHandler();
            beams = new List<Beam>();

            var p = "Content//Textures//Enemy//MonasteryBoss//";
            if (beamShaft == null)
                beamShaft = Animation.Load("monboss_beam.xml", p);
            if (beamBase == null)
                beamBase = Animation.Load("monboss_beambase.xml", p);

            for (int a = 0; a < beamNum; a++)
            {
                var b = new Beam(beamShaft, new QuickAnimData(), new QuickAnimData())
                {
                    damage = 2f,
                    fadeout = 20,
                    knock = new Vector2(2, -2),
                    speed = 0f,
                    mona_hack = true
                };
                beams.Add(b);
            }
            Console.WriteLine("BEAMS CREATED: " + beamNum);

            animator.SetAnimation(beamBase, true, true, 0, false);
            animator.SetSubLoop(6, 11, 120);
        }

        public override void Update()
        {
            // Also keeps beamNum nonzero for the spacing division further down.
            if (beamNum <= 0)
            {
                Remove = true;
                return;
            }

            if (delay > 0)
            {
                SimpleParticleSystem.CreateSimpleParticle(
                    ContentBank.instance.pixel, 
                    Color.Yellow, 
                    Position + RNG.UnitCircle() * 5,
                    Vector2.Zero, 8, 3, SpriteEffects.None);
                delay--;
                return;
            }

            // Angle between neighbouring beams; with four beams it is π/2, so beam i points at
            // angle + i·π/2.
            float delta = (float)(Math.PI * 2 / beamNum);
            int i = 0;
            bool canfire = animator.GetIndexNow() >= 6 && animator.GetIndexNow() <= 11;
            if (canfire && !snd)
            {
                snd = true;
                AudioManager.PlaySound("FB_Phase1_BeamHoriz");
            }

            foreach (var b in beams)
            {
                b.pushback_on_creature = true;
                b.hit_water = false;

                // Outside the firing frames, or near the end of life, beams only get Update and
                // keep their last aim.
                if (life > b_fadeout && canfire)
                    b.Refresh(Position, angle + delta * i, Beam.BeamState.Empty);

                b.Update();

                i++;
            }

            animator.Animate();
            life--;

            if (!animator.playing)
            {
                Remove = true;
                Console.WriteLine("Cross explosion removed. It had " + i + " beams.");
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Beams are drawn even during the delay; only the base sprite waits for it to end.
            foreach (var b in beams)
            {
                b.Draw(spriteBatch);
            }

            if (beamBase == null)
                return;

            if (delay > 0)
                return;

            spriteBatch.Draw(
                animator.GetTexture(),
                Position,
                animator.GetTextureRectangle(),
                Color.White,
                0f,
                animator.GetOffset(),
                1f,
                SpriteEffects.None,
                0.99f
                );
        }
    }
}
