namespace LanneRia
{
    /// <summary>
    /// Units for placing things: one tile in pixels, and update ticks per second
    /// </summary>
    public static class Coord
    {
        public const int HorzCoord = 16;
        public const int VertCoord = 16;
        public const int Second = 60;
    }
}
