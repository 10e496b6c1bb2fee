/*
 * Holds a set of contact flags and an air-time counter, with one method that clears them all and
 * another that copies every field from another value.
 */
using LanneRia.Colliders;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia.GameObjects {
    public struct CollisionData {
        public bool onLeft;
        public bool onRight;
        public bool onCeiling;
        public bool onSlope;
        public bool onSlopeOld;
        public bool onDropable;
        public bool onDropableOld;
        public bool onWater;
        public int airTime;

        public void Reset() {
            onLeft = onRight = onCeiling = onSlope = onSlopeOld = onDropable = onDropableOld = onWater = false;
            airTime = 0;
        }

        /// <summary>
        /// Copies all nine fields, including both Old flags, so this value becomes a
        /// field-for-field duplicate of collData.
        /// </summary>
        public void Set(CollisionData collData) {
            onLeft = collData.onLeft;
            onRight = collData.onRight;
            onCeiling = collData.onCeiling;
            onSlope = collData.onSlope;
            onSlopeOld = collData.onSlopeOld;
            onDropable = collData.onDropable;
            onDropableOld = collData.onDropableOld;
            airTime = collData.airTime;
            onWater = collData.onWater;
        }
    }
}
