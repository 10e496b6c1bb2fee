/*
 * Keeps every live particle emitter in one lazily created shared instance. Callers add Emitter
 * objects to emitters. Each Update lets all emitters emit, then updates their particles, then
 * drops emitters flagged for removal. Drawing is split into two passes by whether an emitter uses
 * additive blending. An Emitter spawns particles while duration stays positive and removes itself
 * once duration has run out and its last particle is gone.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
 
namespace LanneRia
{
    public sealed class ParticleSystem
    {
        public List<Emitter> emitters;
        private static ParticleSystem instance;

        private ParticleSystem()
        {
            emitters = new List<Emitter>();
        }
        
        public static ParticleSystem Get()
        {
            if (instance == null)
            {
                instance = new ParticleSystem();
            }
            return instance;
        }

        public void Update()
        {
            int pc = 0;
            foreach (Emitter e in emitters)  //emit new particles first
            {
                e.Emit();
            }
            foreach (Emitter e in emitters)  //update particles
            {
                e.Update();
                pc += e.particles.Count;
            }
            // Removal waits until both loops finish, so the list is not changed while it is being
            // enumerated. Emitters marked by KillParticles also leave the list here.
            emitters.RemoveAll(r => r.remove);  //delete dead emitters
        }

        public void DrawNormal(SpriteBatch spriteBatch)
        {
            // Emitters with any blend state other than Additive, including a null one, belong to
            // this pass. DrawAlpha draws only the additive ones, so each emitter is drawn once
            // across both passes.
            foreach (Emitter e in emitters.FindAll(f => f.blendState != BlendState.Additive))
            {
                e.Draw(spriteBatch);
            }
        }

        public void DrawAlpha(SpriteBatch spriteBatch)
        {
            foreach (Emitter e in emitters.FindAll(f => f.blendState == BlendState.Additive))
            {
                e.Draw(spriteBatch);
            }
        }

        //remove all particle emitting objects. This is called when panning the camera to new room, for example
        public static void KillParticles()
        {
            if (instance != null)
            {
                if (instance.emitters != null)
                {
                    //this isnt done very efficiently, but its ok since there are relatively few particles alive at given time
                    foreach (Emitter e in instance.emitters)
                    {
                        // Only flags the emitters; they leave the list on the next Update.
                        e.remove = true;
                    }
                }
            }
        }
    }



    //------------------------------------------------------------------------------------------------
    //------------------------------------------------------------------------------------------------
    //------------------------------------------------------------------------------------------------


    public class Emitter
    {
        public List<Particle> particles;
        public Texture2D texture;
        public Emission emission;

        public Vector2 Position;
        public Vector2 ParticleOrigin;
        public BlendState blendState;
        public int duration;
        public int w;
        public int h;
        public int animLength;
        public int animRate;
        public int animoffX;
        public int animoffY;
        public bool remove;
        public bool loop;
        public Color col;

        

        public Emitter(Texture2D tex, Vector2 pos, int duration0, int w0, int h0, int animLength0, bool loop0, int animRate0 = 3,
            int animOffX0 = 0, int animOffY0 = 0, Emission emissionPattern = null)
        {
            particles = new List<Particle>();
            texture = tex;
            Position = pos;

            if(emissionPattern != null)
            {
                emission = emissionPattern;
                // The emission gets a back-reference to this emitter, set before any RunEmission
                // call.
                emission.master = this; //assign self to emission property
            }
            duration = duration0;
            remove = false;
            w = w0;
            h = h0;
            animoffX = animOffX0;
            animoffY = animOffY0;
            animLength = animLength0;
            loop = loop0;
            animRate = animRate0;
            col = Color.White;
            
            // ParticleOrigin is the frame centre: a w of 64 and an h of 64 give (32, 32).
            ParticleOrigin = new Vector2(w, h) * 0.5f;
        }

        public void Emit()
        {
            //run the previously defined custom emission pattern on particles
            if (duration > 0)
            {
                if(emission != null)
                {
                    emission.RunEmission();
                }
                else
                {
                    RunBackUpEmission();
                }
            }

            duration--;
            if (duration <= 0 && particles.Count <= 0)
            {
                remove = true;
            }
        }

        public void Update()
        {
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].Update();
            }
            // Particles whose remove flag is set are dropped after the whole list has updated.
            particles.RemoveAll(r => r.remove);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            Vector2 origin = new Vector2(w, h) * 0.5f;
            foreach (Particle p in particles)
            {
                p.Draw(spriteBatch);
            }
        }

        //emission backup if you do not define a custom emitter
        public void RunBackUpEmission()
        {
            // Without an Emission, one White particle per frame is added. Its second argument,
            // animLength * animRate, is 12 for 4 frames at rate 3.
            particles.Add(new Particle(this, animLength * animRate, Vector2.Zero, 0, new Vector2(0, 0), false, animRate, false, false, Color.White, 0, 1, false, false));
        }
    }
}
