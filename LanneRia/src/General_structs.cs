using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace LanneRia
{
    public struct FakeRayCastData
    {
        public Vector2 finalPos;
        public bool collision;
    }

    public struct LeverData
    {
        public byte leverRoom;
        public int leverID;
        public bool toggled;
    }

    public struct Settings
    {
        public int resolutionWidth;
        public int resolutionHeight;

        public bool fullScreen;
        public bool borderlessWindow;

        public float musicVolume;
        public float soundVolume;

        public bool relativeDashing;

        public byte scanlineR, scanlineG, scanlineB, scanlineA;
        public int scanlineType;

        public bool speedrunUI;
        public bool effectsNormal;

        public int quickswap;
    }

    /// <summary>
    /// Just a struct for time, obvs.
    /// </summary>
    public struct TimeData
    {
        public int milliseconds;
        public int seconds;
        public int minutes;
        public int hours;
        public int frames;
    }

    /// <summary>
    /// A struct of room data of the level. 
    /// Used for top down map and fast traveling. Not the room bounds. 
    /// </summary>
    public struct VisitedRoom
    {
        /// <summary>
        /// Bytes limit room and area IDs to 0..255.
        /// </summary>
        public byte roomID;
        public byte areaID;
        public bool visible;//If revealed on the overworld map
        public bool visited;//If discovered once.. not for room resets
    }
}
