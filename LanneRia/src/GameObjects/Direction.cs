/*
 * Holds a direction, a tile count and a tile size, which SetupDirection fills together (size
 * defaults to 16).
 */
namespace LanneRia.GameObjects
{
    struct Direction
    {

        public Dir direction;
        public int  tileAmount;
        public int  tile;

        public void SetupDirection(Dir dir, int amount, int tileSize = 16)
        {
            direction = dir;
            tileAmount = amount;
            tile = tileSize;
        }

    }
}
