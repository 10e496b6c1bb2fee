/*
 * Holds one camera region: a world Rect, minimum and maximum camera positions, a lock flag, and
 * byte map and room IDs, all set only through the constructor.
 */
using System;
using Microsoft.Xna.Framework;
using LanneRia.Colliders;

namespace LanneRia
{
    public struct CameraArea
    {
        public Vector2 CameraMin;
        public Vector2 CameraMax;
        public Boolean CameraLocked;
        public Rect Area;
        public byte AreaMapID;
        public byte AreaRoomID;

        public CameraArea(Rect area, Vector2 min, Vector2 max, Boolean locked, byte MapID, byte RoomID)
        {
            CameraMin = min;
            CameraMax = max;
            CameraLocked = locked;
            Area = area;
            AreaMapID = MapID;
            AreaRoomID = RoomID;
        }
    }
}
