/*
 * Describes how an Emitter spawns particles. RunEmission calls the pattern delegate on this
 * instance, or, if there is none, sets a 20-tick life and fires once. The pattern sets fields such
 * as life and maxAmount and calls Fire, which adds a Particle built from the current field values
 * to master's list and counts it in amount.
 */
using Microsoft.Xna.Framework;
using System;

namespace LanneRia
{
    public class Emission
    {
        public Action<Emission> emissionPattern;

        public Vector2 velocity = Vector2.Zero;

        public Emitter master;

        public int maxAmount = 1000;

        public Color color = Color.White;

        public float scale = 1f;

        public float rotation;

        public float speed;
        public float acceleration;
        public Vector2 offSet;

        public bool gravity;
        public bool flip;

        public bool loopAnim;
        public int rate;

        public int life;

        public int fadeOut;

        public int amount;

        public bool scaleOverLifeTime;

        public bool dontDestroyWhenDone;

        public Emission(Action<Emission> emissionPattern0)
        {
            emissionPattern = emissionPattern0;
        }

        void DefaultPattern()
        {
            life = 20;
            Fire();
        }

        public void RunEmission()
        {
            if (emissionPattern == null)
            {
                DefaultPattern();
                return;
            }

            emissionPattern(this);
        }

        /// <summary>
        /// master must be set before this is called, since the particle goes into its particles
        /// list.
        /// </summary>
        public void Fire()
        {
            if (amount > maxAmount) return;

            master.particles.Add(new Particle(master, life, offSet, rotation, velocity, gravity, 3, loopAnim, flip, color, fadeOut, scale, scaleOverLifeTime, dontDestroyWhenDone));
            amount++;
        }

        public Vector2 CalculateVelocity()
        {
            return Vector2.Zero;
        }
    }
}
