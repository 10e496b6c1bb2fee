/*
 * Draws a growing blood splatter as a red polygon around Position, spread over an arc of arcLength
 * radians centred on direction Dire. PrepVectors builds two rings of spike points once. Each point
 * stores its direction scaled by a spike profile in X and Y, a growth rate in Z and a radius in W.
 * Update grows every W by its Z and sets Remove after 180 frames, and Draw turns the current radii
 * into world points.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia.GameObjects
{
    class BloodArc : GameObject
    {
        /// <summary>
        /// Samples per spike profile for low and high quality; the step between samples is π
        /// divided by this value.
        /// </summary>
        public const int LowDen = 5;
        public const int HighDen = 15;

        private float Dire;
        private float arcLength;
        private float Size;

        private int t;

        private BasicEffect basicEffect;
        private GraphicsDevice graphicsDevice;

        private Vector4[] vIn;
        private Vector4[] vOut;

        public BloodArc(Vector2 pos, float dir, float arcL, float size)
        {
            vIn = new Vector4[0];
            vOut = new Vector4[0];
            arcLength = arcL;

            this.Size = size;
            this.Position = pos;
            this.Dire = dir;
            t = 0;
            PrepVectors();
            graphicsDevice = GameManager.instance.game.GraphicsDevice;
            basicEffect = new BasicEffect(graphicsDevice);
            basicEffect.VertexColorEnabled = true;
            basicEffect.TextureEnabled = true;
            // Maps pixel coordinates over the viewport, with the origin at the top left and y
            // pointing down.
            basicEffect.World = Matrix.CreateOrthographicOffCenter(
                    0f, // left side of the screen
                    graphicsDevice.Viewport.Width, // right side of the screen
                    graphicsDevice.Viewport.Height, // bottom of the screen
                    0f, // top of the screen
                    -1f, // front of the screen
                    100f); // back of the screen
            Remove = false;
        }

        private void PrepVectors()
        {
            float den = GameManager.instance.lowQ ? LowDen : HighDen;
            if (den == 0)
            {
                return;
            }
            float increment = (float)(Math.PI / den);
            // The spike count scales with arc length. For example, arcLength π/2 and a draw of 8
            // give 4 spikes, so peakDiv is π/8 and i takes 0, π/8, π/4 and 3π/8.
            float peakCount = (float)(RNG.GetI(6, 9) * (arcLength / Math.PI));
            if (peakCount == 0)
            {
                return;
            }
            float peakDiv = arcLength / peakCount;
            float amp = RNG.GetF(0, 3);
            List<float> floats = new List<float>();
            List<Vector4> p1 = new List<Vector4>();
            List<Vector4> p0 = new List<Vector4>();
            // The radii below use Size 10, whatever size the constructor received.
            Size = 10;

            float peakDensity = 1;

            // i steps by an angle across the arc, so peakCount spikes span the arc length.
            for (float i = 0; i < arcLength; i += peakDiv)
            {
                floats.Clear();
                peakDensity = 1 + RNG.GetF(-0.5f, 0.5f);
                if (peakDensity == 0)
                {
                    continue;
                }
                // Samples sin² of the profile from 0 to π in steps of π/den, giving about den
                // values per spike; a peakDensity near 1 makes one hump that is highest
                // mid-profile.
                for (float j = 0; j < Math.PI; j += increment)
                {
                    floats.Add((float)Math.Pow(Math.Sin(j * peakDensity), 2));
                }
                foreach (float f in floats)
                {
                    // Every sample of a spike shares the angle Dire - arcLength/2 + i and differs
                    // only in its profile value; Z 0.3 is the growth per frame, and W starts near
                    // Size/2 + 1, about 6.
                    p0.Add(new Vector4((float)Math.Cos(Dire - arcLength / 2 + i) * f, (float)Math.Sin(Dire - arcLength / 2 + i) * f, 0.3f, peakDensity + Size / 2));
                }
            }

            peakCount = (float)(RNG.GetI(6, 9) * (arcLength / Math.PI));
            if (peakCount == 0)
            {
                return;
            }
            peakDiv = arcLength / peakCount;
            for (float i = 0; i < arcLength; i += peakDiv)
            {
                floats.Clear();
                // The outer ring uses a second random spike count, denser cos² profiles around 3,
                // slower growth of 0.15 and a starting radius near Size + 3, about 13.
                peakDensity = 3 + RNG.GetF(-0.5f, 0.5f);
                if (peakDensity == 0)
                {
                    continue;
                }
                for (float j = 0; j < Math.PI; j += increment)
                {
                    floats.Add((float)Math.Pow(Math.Cos(j * peakDensity), 2));
                }
                foreach (float f in floats)
                {
                    p1.Add(new Vector4((float)Math.Cos(Dire - arcLength / 2 + i) * f, (float)Math.Sin(Dire - arcLength / 2 + i) * f, 0.15f, peakDensity + Size));
                }
            }

            vOut = new Vector4[p1.Count];
            vIn = new Vector4[p0.Count];
            p1.CopyTo(vOut);
            p0.CopyTo(vIn);
        }

        /// <summary>
        /// Walks the inner points forward and then the outer points backward, so the outline
        /// returns along the other ring; each point is Position plus its direction scaled by the
        /// current W.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            // Nothing is drawn when PrepVectors returned early and left either ring empty.
            if (vIn.Length == 0 || vOut.Length == 0)
            {
                return;
            }
            List<Vector2> res = new List<Vector2>();

            foreach (Vector4 v in vIn)
            {
                res.Add(Position + new Vector2(v.X, v.Y) * v.W);
            }
            List<Vector4> temp = new List<Vector4>();
            temp.AddRange(vOut);
            temp.Reverse();
            foreach (Vector4 v in temp)
            {
                res.Add(Position + new Vector2(v.X, v.Y) * v.W);
            }

            Debug.DrawPolygon(spriteBatch, Color.Red, res.ToArray());
        }

        /// <summary>
        /// Inner radii grow 0.3 and outer radii 0.15 per frame. An inner point starting at W 6
        /// reaches about 60 by frame 181, when t exceeds 180 and Remove is set.
        /// </summary>
        public override void Update()
        {
            for (int i = 0; i < vOut.Length; i++)
            {
                vOut[i].W += vOut[i].Z;
            }
            for (int i = 0; i < vIn.Length; i++)
            {
                vIn[i].W += vIn[i].Z;
            }
            t++;
            if (t > 180)
            {
                Remove = true;
            }
        }
    }
}
