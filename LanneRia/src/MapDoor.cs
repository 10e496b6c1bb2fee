/*
 * Stores a door area as a start position and a size, both Vector2, given through the constructor.
 */
using Microsoft.Xna.Framework;
using LanneRia.Colliders;
using LanneRia.GameObjects;

namespace LanneRia
{
    public class MapDoor
    {
        public Vector2 start;
        public Vector2 size;

        public MapDoor(Vector2 start0, Vector2 size0)
        {
            start = start0;
            size = size0;
        }
    }
}
