/*
 * Runs the game's room system: it holds every loaded room, picks the current one, and forwards
 * each frame's update and draw calls to it along with the particle systems and on-screen text. The
 * static instance set in the constructor lets other code reach the current room, list its
 * creatures or refresh texts. ChangeRoomTo is the main transition path: it resets the room being
 * left, swaps in the new one, points the collision system at its geometry and creatures, clears
 * particles, sets up camera and music, and records checkpoints. Update and the Draw methods first
 * call NullChecker, which enters room 0 if no room is current yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia
{
    class RoomManager
    {
        /// <summary>
        /// Game instance passed to the current room's draw calls.
        /// </summary>
        Game1 Game;
        /// <summary>
        /// Counts every call to Update, whether or not the world was advanced; paired with howoften
        /// to skip frames.
        /// </summary>
        int ticks;
        public static readonly bool UnitTestingMode = true;
        public List<Room> rooms = new List<Room>();
        public Room currentRoom;
        /// <summary>
        /// Set by the constructor, so the most recently constructed manager is the one the static
        /// methods use.
        /// </summary>
        public static RoomManager
            instance;
        /// <summary>
        /// Area of the current room, copied from it in ChangeRoomTo and used by GetAreaName to pick
        /// the banner text.
        /// </summary>
        public static int currentAreaID;
        /// <summary>
        /// Area of the room that was left, compared with currentAreaID to decide whether to show
        /// the area banner.
        /// </summary>
        public static int oldAreaID;
        /// <summary>
        /// One-shot flag: when set, the next successful room change shows the area banner even if
        /// the area did not change, then clears it.
        /// </summary>
        public static bool forceShow;
        private static string areaName;
        /// <summary>
        /// World updates run only on ticks divisible by this; 1 means every tick, and
        /// UpdateDebugging raises it to 30 while Left Shift is held.
        /// </summary>
        int howoften = 1;

        /// <summary>
        /// Ticks of slow motion left; counts down by one per Update call, and while above zero only
        /// some ticks advance the world.
        /// </summary>
        public int controlledSlowdown;
        /// <summary>
        /// Counts the updates actually performed, unlike ticks.
        /// </summary>
        public int UpdateTicks;


        public RoomManager(Game1 game)
        {
            Game = game;
            rooms = new List<Room>();
            currentRoom = null;
            instance = this;
            areaName = "教程";
            ShowText.Initialize();
        }

        /// <summary>
        /// Advances the world only when both frame-skip conditions pass; the slowdown counter and
        /// debug keys are handled every tick regardless.
        /// </summary>
        public void Update()
        {
            ticks++;
            // With howoften at 1 the first test always passes, so normally only the slowdown
            // decides; for example, with LeftShift held under debugging, only every 30th tick
            // updates.
            if (ticks % howoften == 0 && controlledSlowdown % controlSlowdownVal() == 0)
            {
                UpdateTicks += 1;
                NullChecker();

                currentRoom.Update();

                ParticleSystem.Get().Update();
                SimpleParticleSystem.Update();

                ShowText.Update();
            }

            // Decremented after the test above, so the divisor for the next tick is computed from
            // the new, smaller value.
            if (controlledSlowdown > 0)
            {
                controlledSlowdown--;
            }

            // Runs after the update, so a change to howoften made here takes effect from the next
            // tick.
            UpdateDebugging();
        }

        /// <summary>
        /// Divisor for the slowdown test: 1 (every tick) when no slowdown is active, otherwise a
        /// third of the remaining ticks, at least 2. Starting at 30 gives divisor 10, so 30
        /// updates; then 29 and 28 (divisor 9) skip and 27 updates, making roughly every third tick
        /// update.
        /// </summary>
        int controlSlowdownVal()
        {
            if (controlledSlowdown <= 0)
                return 1;

            return Math.Max(2, controlledSlowdown / 3);
        }

        /// <summary>
        /// Builds a new list each call from both object lists of the current room, roomObjects
        /// first; returns an empty list before any manager exists.
        /// </summary>
        public static List<GameObjects.Creature> CurrentCreatures()
        {
            if (instance == null)
                return new List<GameObjects.Creature>();

            var output = new List<GameObjects.Creature>();
            output.AddRange(instance.currentRoom.roomObjects.OfType<GameObjects.Creature>());
            output.AddRange(instance.currentRoom.extraObjects.OfType<GameObjects.Creature>());

            return output;
        }
        /// <summary>
        /// Debug keys only work when debugging is enabled. Number keys are edge-triggered: a flag
        /// flips once on the tick the key goes from up to down, not on every tick it is held.
        /// </summary>
        public void UpdateDebugging()
        {
            if (Debug.debuggingEnabled)
            {
                if (PlayerInput.currentKey.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.LeftShift))
                {
                    howoften = 30;
                }
                else
                {
                    howoften = 1;
                }
                if (PlayerInput.currentKey.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.D1) && PlayerInput.oldKey.IsKeyUp(Microsoft.Xna.Framework.Input.Keys.D1))
                {
                    Debug.showFPS = !Debug.showFPS;
                }
                if (PlayerInput.currentKey.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.D2) && PlayerInput.oldKey.IsKeyUp(Microsoft.Xna.Framework.Input.Keys.D2))
                {
                    Debug.showWorldColliders = !Debug.showWorldColliders;
                }
                if (PlayerInput.currentKey.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.D3) && PlayerInput.oldKey.IsKeyUp(Microsoft.Xna.Framework.Input.Keys.D3))
                {
                    Debug.showGroundColliders = !Debug.showGroundColliders;
                }
                if (PlayerInput.currentKey.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.D4) && PlayerInput.oldKey.IsKeyUp(Microsoft.Xna.Framework.Input.Keys.D4))
                {
                    Debug.showCreatureColliders = !Debug.showCreatureColliders;
                }
                if (PlayerInput.currentKey.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.D5) && PlayerInput.oldKey.IsKeyUp(Microsoft.Xna.Framework.Input.Keys.D5))
                {
                    Debug.showInteractableColliders = !Debug.showInteractableColliders;
                }
                if (PlayerInput.currentKey.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.D6) && PlayerInput.oldKey.IsKeyUp(Microsoft.Xna.Framework.Input.Keys.D6))
                {
                    Debug.showRoomInfo = !Debug.showRoomInfo;
                }
                if (PlayerInput.currentKey.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.D7) && PlayerInput.oldKey.IsKeyUp(Microsoft.Xna.Framework.Input.Keys.D7))
                {
                    Debug.showDebugInput = !Debug.showDebugInput;
                }
            }
        }

        /// <summary>
        /// Removes hostile creatures from the current room through Terminate rather than damage.
        /// Players, NPCs and anything named "Lamp" are always spared; props are removed only with
        /// killprops, and bosses are spared when noboss is true.
        /// </summary>
        public void RemoveAllEnemies(bool killprops = false, bool noboss = false)
        {
            if (currentRoom.roomObjects.Count > 0)
            {
                // Iterating from the end keeps the remaining indices valid if a creature leaves
                // the list during Terminate.
                for (int i = currentRoom.roomObjects.Count - 1; i >= 0; i--)
                {
                    if (!(currentRoom.roomObjects[i] is GameObjects.Creature))
                        continue;

                    if ((currentRoom.roomObjects[i] as GameObjects.Creature).type != GameObjects.CreatureType.player &&
                    (currentRoom.roomObjects[i] as GameObjects.Creature).type != GameObjects.CreatureType.npc &&
                    ((currentRoom.roomObjects[i] as GameObjects.Creature).type != GameObjects.CreatureType.prop || killprops) && !((currentRoom.roomObjects[i] as GameObjects.Creature).Name == "Lamp") &&
                    !((currentRoom.roomObjects[i] as GameObjects.Creature).type == GameObjects.CreatureType.boss && noboss))
                    {
                        (currentRoom.roomObjects[i] as GameObjects.Creature).Terminate();
                    }
                }
            }

            // Same filter applied to the room's extra objects.
            if (currentRoom.extraObjects.Count > 0)
            {
                for (int i = currentRoom.extraObjects.Count - 1; i >= 0; i--)
                {
                    if (!(currentRoom.extraObjects[i] is GameObjects.Creature))
                        continue;

                    if ((currentRoom.extraObjects[i] as GameObjects.Creature).type != GameObjects.CreatureType.player &&
                    (currentRoom.extraObjects[i] as GameObjects.Creature).type != GameObjects.CreatureType.npc &&
                    ((currentRoom.extraObjects[i] as GameObjects.Creature).type != GameObjects.CreatureType.prop || killprops) && !((currentRoom.extraObjects[i] as GameObjects.Creature).Name == "Lamp") &&
                    !((currentRoom.extraObjects[i] as GameObjects.Creature).type == GameObjects.CreatureType.boss && noboss))
                    {
                        (currentRoom.extraObjects[i] as GameObjects.Creature).Terminate();
                    }
                }
            }
        }

        /// <summary>
        /// Like RemoveAllEnemies but deals 1000 damage to each matching creature instead of
        /// terminating it, and has no option to spare bosses.
        /// </summary>
        public void KillAllEnemies(bool killprops = false)
        {
            if (currentRoom.roomObjects.Count > 0)
            {
                for (int i = currentRoom.roomObjects.Count - 1; i >= 0; i--)
                {
                    if (!(currentRoom.roomObjects[i] is GameObjects.Creature))
                        continue;

                    var creature = currentRoom.roomObjects[i] as GameObjects.Creature;

                    if (creature.type != GameObjects.CreatureType.player &&
                    creature.type != GameObjects.CreatureType.npc &&
                    (creature.type != GameObjects.CreatureType.prop || killprops) &&
                    !(creature.Name == "Lamp"))
                    {
                        creature.TakeDamage(1000, AttackElement.None, false, true);
                    }
                }
            }

            if (currentRoom.extraObjects.Count > 0)
            {
                for (int i = currentRoom.extraObjects.Count - 1; i >= 0; i--)
                {
                    if (!(currentRoom.extraObjects[i] is GameObjects.Creature))
                        continue;

                    var creature = currentRoom.extraObjects[i] as GameObjects.Creature;

                    if (creature.type != GameObjects.CreatureType.player &&
                    creature.type != GameObjects.CreatureType.npc &&
                    (creature.type != GameObjects.CreatureType.prop || killprops) &&
                    !(creature.Name == "Lamp"))
                    {
                        creature.TakeDamage(1000, AttackElement.None, false, true);
                    }
                }
            }
        }
        /// <summary>
        /// Same damage pass for a room picked by ID, whether or not it is current; does nothing if
        /// no room has that ID.
        /// </summary>
        public void KillAllEnemies(byte room, bool killprops = false)
        {
            var roomID = getRoomWithID(room);
            if (roomID == null)
                return;

            if (roomID.roomObjects.Count > 0)
            {
                for (int i = roomID.roomObjects.Count - 1; i >= 0; i--)
                {
                    if (!(roomID.roomObjects[i] is GameObjects.Creature))
                        continue;

                    var creature = roomID.roomObjects[i] as GameObjects.Creature;

                    if (creature.type != GameObjects.CreatureType.player &&
                    creature.type != GameObjects.CreatureType.npc &&
                    (creature.type != GameObjects.CreatureType.prop || killprops) &&
                    !(creature.Name == "Lamp"))
                    {
                        creature.TakeDamage(1000, AttackElement.None, false, true);
                    }
                }
            }

            if (roomID.extraObjects.Count > 0)
            {
                for (int i = roomID.extraObjects.Count - 1; i >= 0; i--)
                {
                    if (!(roomID.extraObjects[i] is GameObjects.Creature))
                        continue;

                    var creature = roomID.extraObjects[i] as GameObjects.Creature;

                    if (creature.type != GameObjects.CreatureType.player &&
                    creature.type != GameObjects.CreatureType.npc &&
                    (creature.type != GameObjects.CreatureType.prop || killprops) &&
                    !(creature.Name == "Lamp"))
                    {
                        creature.TakeDamage(1000, AttackElement.None, false, true);
                    }
                }
            }
        }

        /// <summary>
        /// Map size converted from tiles to pixels; for example, a 40 by 25 tile map with 16 pixel
        /// tiles gives (640, 400).
        /// </summary>
        public Vector2 GetCurrentRoomBottomRight()
        {
            return (new Vector2(currentRoom.map.Width * currentRoom.map.TileWidth, currentRoom.map.Height * currentRoom.map.TileHeight));
        }

        /// <summary>
        /// The three draw passes each make sure a room is current first, so drawing before any
        /// ChangeRoomTo still enters room 0.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            NullChecker();
            currentRoom.DrawGame(spriteBatch, Game);
        }
        public void DrawAlpha(SpriteBatch spriteBatch)
        {
            NullChecker();
            currentRoom.DrawAlpha(spriteBatch, Game);
        }
        public void DrawUI(SpriteBatch spriteBatch)
        {
            NullChecker();
            currentRoom.DrawUI(spriteBatch);
            // Area banner and other ShowText output are drawn after the room's UI so they appear
            // on top.
            ShowText.Draw(spriteBatch);
        }

        /// <summary>
        /// An area ID with no name, such as 4, gives an empty string, which stops any banner
        /// instead of showing a blank one.
        /// </summary>
        public static void ShowAreaName()
        {
            areaName = GetAreaName();
            if (areaName != "")
            {
                ShowText.SetText(areaName, 0.35f, Color.White, Vector2.Zero, 150, 35);
            }
            else
                ShowText.StopText(false);
        }

        /// <summary>
        /// Maps area IDs to display names; IDs without a case, including 4, give an empty string.
        /// </summary>
        public static string GetAreaName()
        {
            switch (currentAreaID)
            {
                case 0:
                    return "心";
                case 1:
                    return "地穴";
                case 2:
                    return "最终飞升";
                case 3:
                    return "奥术塔";
                case 5:
                    return "修道院";
                case 6:
                    return "牛头人巢穴";
                case 7:
                    return "雨中悬崖";
                default:
                    return "";
            }
        }
    
        /// <summary>
        /// Room IDs are kept unique: a room whose ID is already present is ignored, so
        /// getRoomWithID finds at most one match.
        /// </summary>
        public void AddRoom(Room newRoom)
        {
            if (rooms.Any(Room => Room.roomID == newRoom.roomID))
                return;

            rooms.Add(newRoom);
        }

        /// <summary>
        /// The current room is never removed; asking for it returns without change.
        /// </summary>
        public void RemoveRoom(byte roomID)
        {
            if (roomID == currentRoom.roomID)
                return;

            if (rooms.Any(Room => Room.roomID == roomID))
            {
                rooms.RemoveAll(Room => Room.roomID == roomID);
            }
        }

        /// <summary>
        /// Switches to the room with the given ID. Asking for the current room is ignored unless
        /// forceChange is set; an unknown ID leaves everything unchanged. The steps run in a fixed
        /// order so that later ones see the new room: collision data, particles, camera, music and
        /// the player's RoomChanged call.
        /// </summary>
        public void ChangeRoomTo(byte roomID, bool forceChange = false, bool changeMusic = true, bool restartMusic = false)
        {
            if (currentRoom != null && !forceChange)
            {
                if (currentRoom.roomID == roomID)
                    return;
            }

            var room = rooms.Find(r => r.roomID == roomID);
            if (room != null)
            {
                // The room being left is reset and its area saved before currentRoom is
                // overwritten, since both need the old room.
                if (currentRoom != null)
                {
                    currentRoom.ResetRoomObjects();
                    currentRoom.ResetRoomExtras();
                    currentRoom.ResetInteractables();

                    oldAreaID = currentRoom.areaID;
                }

                Dialogue.instance.posMultiplier = 1;
                Dialogue.instance.StopText();
                DialogueBox.StopText();

                currentRoom = room;

                currentAreaID = currentRoom.areaID;

                // The banner shows only when crossing into another area. On the first change
                // oldAreaID keeps its previous value (0 at start), so a first room in area 0 shows
                // no banner unless forceShow is set.
                if (currentAreaID != oldAreaID || forceShow)
                {
                    forceShow = false;
                    ShowAreaName();
                }

                // The collision system uses this room's rectangle and slope lists directly.
                Colliders.Collision.worldRects = room.roomWorldRects;
                Colliders.Collision.worldSlopes = room.roomWorldSlopes;

                // Creature collisions cover monsters from both object lists plus the player.
                var creatureList = new List<GameObjects.GameObject>();
                List<GameObjects.GameObject> roomCreatures = currentRoom.roomObjects.FindAll(b => (b.gameobjType == GameObjects.GOType.monster));
                roomCreatures.AddRange(currentRoom.extraObjects.FindAll(b => (b.gameobjType == GameObjects.GOType.monster)));
                roomCreatures.Add(GameManager.GetPlayer());
                creatureList = (roomCreatures);

                // Leaving for any non-boss room hides the boss display.
                if (currentRoom.roomType != RoomType.boss)
                    GameManager.GetGameUI().StopBoss(true);

                ParticleSystem.KillParticles();
                SimpleParticleSystem.particles.Clear();

                GameManager.lockedRoom = false;
                GameManager.shopping = false;

                Colliders.Collision.worldCreatures = creatureList;

                Camera.ShakeCamera(0f, .1f);

                // Camera limits come from the player's current collider, so the area containing
                // the player at this moment is chosen.
                SetCameraLimits();

                Camera.TargetPlayer(false, 12);

                AreaMapHandler.ChangeMap();

                if (changeMusic)
                    AudioManager.PlayMusic(room.roomMusic, true, room.roomMusicVolume, room.roomMusicFadeSpeed, restartMusic);
                Camera.UnsetCameraOverride(true);

                GameManager.GetPlayer().RoomChanged();

                Camera.UpdatePosition();

                // Checkpoint rooms are recorded once each, by ID as a string, in the visited save
                // rooms list, and their extra objects are reset on every entry.
                if (currentRoom.roomType == RoomType.checkpoint)
                {
                    if (!GameManager.VisitedSaveRooms.Contains(currentRoom.roomID.ToString()))
                    {
                        GameManager.VisitedSaveRooms.Add(currentRoom.roomID.ToString());
                    }

                    currentRoom.ResetRoomExtras();
                }

                // Entering room 35 the first time shows the area banner once more, even though it
                // may already have been shown above; the flag keeps this to one time.
                if(currentRoom.roomID == 35 && GameManager.FirstTimeAtCentral)
                {
                    GameManager.FirstTimeAtCentral = false;
                    ShowAreaName();
                }
            }
        }

        /// <summary>
        /// Picks the first camera area that overlaps the player's world collider; if none does, the
        /// room's first camera area is used.
        /// </summary>
        public void SetCameraLimits()
        {
            bool foundArea = false;
            for(int i = 0; i < currentRoom.cameraAreas.Count; i++)
            {
                CameraArea prevArea = currentRoom.cameraAreas[i];
                if(Colliders.Collision.Between(prevArea.Area, GameManager.GetPlayer().worldCollider))
                {
                    Camera.SetArea(prevArea);
                    foundArea = true;
                    break;
                }
            }
            if(!foundArea)
            {
                Camera.SetArea(currentRoom.cameraAreas[0]);
            }
        }

        /// <summary>
        /// Linear search returning the first room with the ID, or null when none matches.
        /// </summary>
        public Room getRoomWithID(byte ID)
        {
            foreach(var room in rooms)
            {
                if (room.roomID == ID)
                    return room;
            }

            return null;
        }

        /// <summary>
        /// Enters room 0 with forceChange set and music left unchanged when no room is current;
        /// with no rooms loaded it does nothing.
        /// </summary>
        void NullChecker()
        {
            if (currentRoom == null || currentRoom == null)
            {
                if (rooms.Count != 0)
                    ChangeRoomTo(0, true, false, false);
                else
                    return;
            }
        }

        /// <summary>
        /// Calls Shutdown on every loaded room; the room list itself is kept.
        /// </summary>
        public void Shutdown()
        {
            foreach(var room in rooms)
            {
                room.Shutdown();
            }
        }

        /// <summary>
        /// Refreshes the text of every interactable in every loaded room, not only the current one;
        /// does nothing before a manager is constructed.
        /// </summary>
        public static void UpdateTexts()
        {
            if(instance != null)
            {
                foreach (var room in instance.rooms)
                {
                    foreach (var interactable in room.interactableObjects)
                    {
                        interactable.UpdateText();
                    }
                }
            }
        }

        

    }
}
