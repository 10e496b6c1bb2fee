using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanneRia
{ /// <summary>
  /// Obviously being a random number generator
  /// </summary>
    static class RNG
    {
        public static Random rand = new Random();

        /// <summary>
        /// Returns a random integer between "min" and "max", inclusive
        /// </summary>
        /// <returns>The integer.</returns>
        public static int GetI(int min, int max)
        {
            // Random.Next excludes its upper bound, so max + 1 makes max reachable; GetI(1, 6)
            // returns 1 to 6. max equal to int.MaxValue overflows to a negative bound and Next
            // throws.
            return RNG.rand.Next(min, max + 1);
        }

        /// <summary>
        /// Gets a random float between min and max
        /// </summary>
        /// <returns>The float.</returns>
        /// <param name="min">Minimum.</param>
        /// <param name="max">Max.</param>
        public static float GetF(float min, float max)
        {
            // NextDouble is in [0, 1), so max itself is never returned; GetF(2, 4) gives values
            // from 2 up to just under 4.
            return (float)(min + RNG.rand.NextDouble() * (max - min));
        }

        public static bool Coinflip()
        {
            // GetI(0, 1) yields 0 or 1 with equal odds, so true and false each come up half the
            // time.
            return GetI(0, 1) == 0;
        }

        /// <summary>
        /// Returns true with a probability of 1 in X.
        /// </summary>
        /// <param name="X">The reciprocal of the probability you want.
        /// ex: entering "4" would return true 1/4 times </param>
        public static bool OneChanceIn(int X)
        {
            // GetI(0, X - 1) has X equally likely outcomes and only 0 counts; X of 1 always
            // returns true, X of 0 or less makes Next throw.
            return GetI(0, X - 1) == 0;
        }

        public static Vector2 UnitCircle()
        {
            // The angle range is [0, 2π), which covers the full circle, and cos/sin of it always
            // give a vector of length 1.
            float angle = GetF(0, (float)Math.PI * 2f);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        public static T SelectRandom<T>(T[] objs)
        {
            // An empty array makes the bounds 0 and -1, so Next throws before any indexing
            // happens.
            return objs[GetI(0, objs.Length - 1)];
        }

        public static T SelectRandom<T>(this List<T> objs)
        {
            return objs[GetI(0, objs.Count - 1)];
        }

        /// <summary>
        /// This function will take a float in string form and return it as float type.
        /// Will return -1 if the string cannot be converted.
        /// </summary>
        public static float FloatFromString(string floatFromString)
        {
            double neg = -1;
            var culture = System.Globalization.CultureInfo.InvariantCulture;

            // Each culture is tried in turn; the first successful parse wins. Because a failed
            // TryParse sets neg to 0, the -1 below is what signals failure.
            if (!double.TryParse(floatFromString, System.Globalization.NumberStyles.Any, culture, out neg))
            {
                if (!double.TryParse(floatFromString, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo("en-US"), out neg))
                {
                    if (!double.TryParse(floatFromString, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out neg))
                    {
                        if (!double.TryParse(floatFromString, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out neg))
                        {
                            // -1 is also a value that parses, so a caller cannot tell the string
                            // "-1" apart from a failed parse.
                            neg = -1;
                        }
                    }
                }
            }

            return (float)neg;
        }
        public static byte ByteFromString(string byteFromString)
        {
            int neg = -1;
            var culture = System.Globalization.CultureInfo.InvariantCulture;

            // On failure TryParse leaves neg at 0, so an unreadable string gives byte 0.
            int.TryParse(byteFromString, System.Globalization.NumberStyles.Any, culture, out neg);

            // The value is clamped to the byte range before the cast, so "300" gives 255 and "-5"
            // gives 0 and never wraps around.
            if (neg > 255)
            {
                neg = 255;
            }
            else if (neg < 0)
            {
                neg = 0;
            }

            return (byte)neg;
        }

        public static int IntFromString(string byteFromString, int defaultReturn = 0)
        {
            int neg = -1;
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            // Only a successful parse is returned; every other input gives defaultReturn.
            bool gotOne = int.TryParse(byteFromString, System.Globalization.NumberStyles.Any, culture, out neg);
            if (gotOne) { return neg; }
            return defaultReturn;
        }

        public static Vector2 GetOutlinePointFromCircle(float r, float angle, Vector2 center)
        {
            // The angle is in degrees, and 0.017453292 is π/180; 90 degrees with r 10 puts the
            // point 10 units along +Y from center.
            float angleInRadians = 0.017453292f * ((float)angle);
            float shootingOutwardX = r * (float)Math.Cos(angleInRadians) + center.X;
            float shootingOutwardY = r * (float)Math.Sin(angleInRadians) + center.Y;
            return new Vector2(shootingOutwardX, shootingOutwardY);
        }
    }
}
