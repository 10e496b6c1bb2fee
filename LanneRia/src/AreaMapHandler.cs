using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace LanneRia
{
    public static class AreaMapHandler
    {
        public static List<AreaMap> maps;
        public static AreaMap currentMap;
        public static MapRoom currentRoom;
        public static bool Initialized;
        public static bool PartlyVisible;
        public static float partlyVisible;
        //Time how long the select is held to reveal further info
        static int selectHeld;
        static bool halt, vanishing;

        public static void HandleMap()
        {
            //Check if map will be revealed
            if (PlayerInput.select.pressed)
            {
                if (PartlyVisible)
                {
                    PartlyVisible = false;
                    vanishing = true;
                }
            }
            if (PlayerInput.select.held)
            {
                if (halt == false && !vanishing)
                {
                    selectHeld++;
                }
            }
            if (selectHeld > 20)
            {
                if (halt == false)
                {
                    PartlyVisible = true;
                    selectHeld = 0;
                    halt = true;
                }
            }
            if(PlayerInput.select.released && !vanishing)
            {
                if (PartlyVisible == false)
                {
                    GameManager.instance.game.GameState = GameStatus.inventory;
                    selectHeld = 0;
                }
                halt = false;
            }
            else if (vanishing && partlyVisible <= 0f)
            {
                vanishing = false;
            }
        }
        public static AreaMap GetAreaMapWithID(int id)
        {
            for (int i = 0; i < maps.Count; i++)
            {
                if (maps[i].AreaID == id)
                {
                    return maps[i];
                }
            }
            return null;
        }
        public static void SetMapsVisible(bool visited, bool allAreas = false)
        {
            if (allAreas)
            {
                foreach (AreaMap map in maps)
                {
                    foreach (MapRoom room in map.Rooms)
                    {
                        room.isVisible = true;
                        if (visited)
                        {
                            room.isVisited = true;
                        }
                    }
                }
            }
            else
            {
                if (currentMap != null)
                {
                    foreach (MapRoom room in currentMap.Rooms)
                    {
                        room.isVisible = true;
                        if (visited)
                        {
                            room.isVisited = true;
                        }
                    }
                }
            }
        }
        public static void HideMap()
        {
            if (currentMap != null)
            {
                foreach (MapRoom room in currentMap.Rooms)
                {
                    if (room.roomID != RoomManager.instance.currentRoom.areaRoomID)
                    {
                        room.isVisible = false;
                        room.isVisited = false;
                    }
                }
            }
        }
        public static void ChangeMap()
        {
            if (Initialized)
            {
                //Save Id values from room
                byte areaId = RoomManager.instance.currentRoom.areaID;
                byte roomId = RoomManager.instance.currentRoom.areaRoomID;
                //Check if any of camareas are overriding this
                byte trueMapId = Camera.CamArea.AreaMapID;
                byte trueRoomId = Camera.CamArea.AreaRoomID;
                if (trueMapId != 255)
                {
                    if (trueRoomId != 255)
                    {
                        areaId = trueMapId;
                        roomId = trueRoomId;
                    }
                }
                //Change current map into the map of this area
                currentMap = AreaMapHandler.GetAreaMapWithID(areaId);
                currentRoom = null;
                if (currentMap != null)
                {
                    //Go through all the rooms and find the correct room to show
                    for (int i = 0; i < currentMap.Rooms.Count; i++)
                    {
                        if (currentMap.Rooms[i].roomID == roomId)
                        {
                            currentRoom = currentMap.Rooms[i];
                            //Reveal the room
                            currentRoom.isVisible = true;
                            currentRoom.isVisited = true;
                            break;
                        }
                    }
                }
                CheckIfAllRoomsVisited();
            }
        }
        public static void Draw(SpriteBatch spriteBatch)
        {
            //Draws the map on the screen
            if(currentMap != null)
            {
                currentMap.Draw(spriteBatch);
                if (PartlyVisible)
                {
                    partlyVisible += 0.01f;
                    if (partlyVisible >= 0.33f)
                    {
                        partlyVisible = 0.33f;
                    }
                }
                else
                {
                    partlyVisible -= 0.01f;
                    if (partlyVisible <= 0f)
                    {
                        partlyVisible = 0f;
                    }
                }
            }
        }
        public static void Initialize(string mapPath)
        {
            maps = new List<AreaMap>();
            currentMap = null;
            PartlyVisible = false;
            LoadMaps(mapPath);
        }
        public static List<VisitedRoom> GetMapData()
        {
            List<VisitedRoom> maps = new List<VisitedRoom>();
            foreach (AreaMap map in AreaMapHandler.maps)
            {
                foreach (MapRoom room in map.Rooms)
                {
                    VisitedRoom o = new VisitedRoom
                    {
                        roomID = room.roomID,
                        visited = room.isVisited,
                        visible = room.isVisible,
                        areaID = map.AreaID
                    };
                    maps.Add(o);
                }
            }
            return maps;
        }
        public static void LoadMapData(List<VisitedRoom> mapData)
        {
            //Save data is loaded
            foreach(VisitedRoom room in mapData)
            {
                AreaMap map = GetAreaMapWithID(room.areaID);
                if(map != null)
                {
                    foreach(MapRoom room2 in map.Rooms)
                    {
                        if(room2.roomID == room.roomID)
                        {
                            room2.isVisible = room.visible;
                            room2.isVisited = room.visited;
                        }
                    }
                }
            }
        }
        public static void ResetMapData()
        {
            //The game map data is reset
            foreach (AreaMap map in AreaMapHandler.maps)
            {
                foreach (MapRoom room in map.Rooms)
                {
                    room.isVisible = map.AreaID == 0;
                    room.isVisited = false;
                }
            }
        }
        public static void CheckIfAllRoomsVisited()
        {
            //Checking whether all rooms have been visited is used for achievements
            bool allVisited = true;
            foreach (AreaMap map in AreaMapHandler.maps)
            {
                foreach (MapRoom room in map.Rooms)
                {
                    if(room.isVisited == false)
                    {
                        allVisited = false;
                        break;
                    }
                }
                if(allVisited == false)
                {
                    break;
                }
            }
            if(allVisited)
            {
                //Show Map Explorer achievement
                SteamManager.AchievementQueue.Add("Explorer");
            }
        }
        static void LoadMaps(string mapPath)
        {
            //Load all area maps from the given folder
            string[] maps = Directory.GetFiles(mapPath, "*" + "Area_" + "*" + ".xml");
            foreach (string path in maps)
            {
                //Temporary list to keep track of rooms connected to this area
                //When the area is complete, it's added to the maps list
                List<MapRoom> roomsFound = new List<MapRoom>();
                //Descendants of the XML file are all elements that contain room information in this case
                IEnumerable<XElement> roomData = XDocument.Load(path).Descendants("r");
                //Keep track of rooms
                int roomCounter = 0;
                int value = 0, roomID = 0, x = 0, y = 0, w = 0, h = 0;
                CultureInfo cultureInfo = CultureInfo.InvariantCulture;
                //Find correct area ID based on the file name
                byte areaID = RNG.ByteFromString(FunctionDump.RemoveLetters(path));
#if DEBUG
                //Use Area ID 0 in debug mode
                areaID = 0;
#endif
                //Go through every element located in the XML file
                foreach (XElement element in roomData)
                {
                    //Door list keeps track of all the doors in this room
                    List<MapDoor> roomDoors = new List<MapDoor>();
                    //First step is bringing the room information: location, size, and ID are taken from the file
                    foreach (XAttribute a in element.Attributes())
                    {
                        int val = 0;
                        if (int.TryParse(a.Value, NumberStyles.Any, cultureInfo, out val))
                        {
                            switch (a.Name.ToString())
                            {
                                case "d":
                                    roomID = val;
                                    break;
                                case "x":
                                    x = val;
                                    break;
                                case "y":
                                    y = val;
                                    break;
                                case "w":
                                    w = val;
                                    break;
                                case "h":
                                    h = val;
                                    break;
                                case "id":
                                    value = val;
                                    break;
                            }
                        }
                    }
                    //Go through all doors that are inside of this room
                    IEnumerable<XElement> doors = element.Descendants("door");
                    int dx = 0, dy = 0, dw = 0, dh = 0;
                    foreach (XElement element2 in doors)
                    {
                        foreach (XAttribute a in element2.Attributes())
                        {
                            int val = 0;
                            if (int.TryParse(a.Value, NumberStyles.Any, cultureInfo, out val))
                            {
                                switch (a.Name.ToString())
                                {
                                    case "dx":
                                        dx = val;
                                        break;
                                    case "dy":
                                        dy = val;
                                        break;
                                    case "dw":
                                        dw = val;
                                        break;
                                    case "dh":
                                        dh = val;
                                        break;
                                }
                            }
                        }
                        //Make a new door in this room
                        //If the door is invalid, no door will be made
                        if (dw != 0 && dh != 0)
                        {
                            roomDoors.Add(new MapDoor(new Vector2(dx, dy), new Vector2(dw, dh)));
                        }
                    }
                    //Next we create a new room
                    roomCounter++;
                    if (value > 255)
                    {
                        value = 255;
                    }
                    if (value < 0)
                    {
                        value = 0;
                    }
                    if (roomID > 255)
                    {
                        roomID = 255;
                    }
                    if (roomID < 0)
                    {
                        roomID = 0;
                    }
                    MapRoom roomToAdd = new MapRoom();
                    roomToAdd.Initialize(areaID == 0, false, (byte)roomID, (byte)value, new Vector2(x, y), new Vector2(w, h), roomDoors);
                    //Finally add room to the temporary list
                    roomsFound.Add(roomToAdd);
                }
                //When all rooms and doors are found, an AreaMap is created
                AreaMap newArea = new AreaMap(roomsFound, "Test", areaID);
                AreaMapHandler.maps.Add(newArea);
            }
        }
    }
    public class AreaMap
    {
        public string AreaName;
        public byte AreaID;
        public List<MapRoom> Rooms;
        long ticks;
        bool drawNormal = true;
        public AreaMap(List<MapRoom> rooms, string name, byte id)
        {
            AreaName = name;
            AreaID = id;
            Rooms = rooms;
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            ticks++;
            foreach (MapRoom room in Rooms)
            {
                if (room.isVisible)
                {
                    //Normal rooms will be shown in gray color
                    Color roomColor = Color.Gray;
                    //Rooms that are visited are other colors based on what they confer
                    if (room.isVisited)
                    {
                        switch (room.roomType)
                        {
                            case 1:
                                roomColor = Color.Blue;//Water / Air
                                break;
                            case 2:
                                roomColor = Color.Red;//Fire
                                break;
                            case 3:
                                roomColor = Color.Yellow;//Earth
                                break;
                            case 4:
                                roomColor = Color.LawnGreen;//Wood
                                break;
                            case 5:
                                roomColor = Color.DarkRed;//Blood
                                break;
                            case 6:
                                roomColor = Color.Indigo;//Shadow
                                break;
                            case 7:
                                roomColor = Color.RoyalBlue;//Feather
                                break;
                            case 8:
                                roomColor = Color.Orange;//NPCS
                                break;
                            case 9:
                                roomColor = Color.Silver;
                                break;
                        }
                    }
                    float rev = AreaMapHandler.PartlyVisible || AreaMapHandler.partlyVisible > 0 ? AreaMapHandler.partlyVisible:1f;
                    Vector2 loc = Camera.getScreenUpperLeftCorner();
                    Vector2 p = room.position;
                    p += loc;
                    Vector2 s = room.size;
                    //Draw the border
                    spriteBatch.Draw(ContentBank.instance.pixel, p, null, new Color(Color.WhiteSmoke, rev), 0f, Vector2.Zero, s, SpriteEffects.None, 0f);
                    p += Vector2.One;
                    s -= Vector2.One * 2;
                    //Blink the color if this is the current room
                    if (AreaMapHandler.currentRoom != null && room.roomID == AreaMapHandler.currentRoom.roomID)
                    {
                        if(ticks%20 == 0)
                        {
                            drawNormal = !drawNormal;
                        }
                        if (drawNormal == false)
                        {
                            roomColor = Color.Lerp(Color.WhiteSmoke, roomColor, 0.5f);
                        }
                    }
                    //Draw the room color
                    spriteBatch.Draw(ContentBank.instance.pixel, p, null, new Color(roomColor, rev), 0f, Vector2.Zero, s, SpriteEffects.None, 0f);
                    if (rev != 0 && rev != 1)
                    {
                        rev *= 0.2f;
                    }
                    //Draw all doors in this room
                    foreach (MapDoor door in room.doors)
                    {
                        spriteBatch.Draw(ContentBank.instance.pixel, door.start+loc, null, new Color(roomColor, rev), 0f, Vector2.Zero, door.size, SpriteEffects.None, 0f);
                    }
                }
            }
        }
    }
    public class MapRoom
    {
        public bool isVisible;
        public bool isVisited;
        public byte roomID;
        public byte roomType;
        public Vector2 position;
        public Vector2 size;
        public List<MapDoor> doors;
        public void Initialize(bool visible, bool visited, byte roomData, byte idInsideArea, Vector2 position0, Vector2 size0, List<MapDoor> doors0)
        {
            isVisible = visible;
            isVisited = visited;
            roomType = roomData;
            roomID = idInsideArea;
            position = position0;
            size = size0;
            doors = doors0;
        }
    }
}
