/*
 * Holds the live state of one room built from a Tiled map and drives its per-frame update and
 * drawing. The constructor takes the pixel size from the map, and the Initialize methods then hand
 * in the object, collision, layer and music lists; Update and the draw methods read those lists,
 * so those calls must come first. The Reset methods save a snapshot on their first call and
 * rebuild the lists from it on later calls. Each Update rebuilds temporary obstacle rectangles,
 * appends them to both roomWorldRects and the static Collision.worldRects, updates objects that
 * pass ShouldUpdate, and then strips the obstacles and every object flagged Remove. Drawing is
 * split into background, game, alpha, foreground, UI, rain and debug passes, which callers run in
 * their own order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Squared.Tiled;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using LanneRia.Colliders;
using LanneRia.GameObjects;
namespace LanneRia {
    class Room {
        // -----------------
        // | OBJECT LAYERS |
        // -----------------
        public List<GameObject> roomObjects, extraObjects;
        /// <summary>
        /// roomWorldRects holds the static ground rectangles, plus this frame's obstacles only
        /// between CreateAdditionalObstacles and RemoveRemovables; obstacles is cleared and
        /// refilled on every Update.
        /// </summary>
        public List<Rect> roomWorldRects, roomWorldSlopes, obstacles;
        public List<InteractableObject> interactableObjects;
        public List<Prop> roomProps;
        public List<CameraArea> cameraAreas;
        /// <summary>
        /// Queues filled by AddExtraEnemy and AddExtraGameObject and emptied at the end of Update,
        /// so new objects join the live lists only after every update loop has finished.
        /// </summary>
        List<Enemy> extraEnemies;
        List<GameObject> extraGameObjects;
        public List<RoomIMGLayer> imgLayers;
        public List<Rain> roomRain;
        /// <summary>
        /// Draw offset for the Tiled layer passes when GameManager.UseCuller is set; SetupCuller
        /// refreshes it.
        /// </summary>
        Vector2 culler;

        // ------------
        // |  Values  |
        // ------------
        public byte roomID, areaID, areaRoomID;
        public Map map;
        GameObject Player;
        public string filePath;
        public List<Door> doors;
        /// <summary>
        /// Filled on the first Reset call and copied back into the live lists on later calls;
        /// GetRange makes a shallow copy, so the snapshot shares object instances with the live
        /// lists, and their state is restored through each object's Reset.
        /// </summary>
        public List<GameObject> roomObjectsBackup, roomExtrasBackup;
        public List<InteractableObject> interactablesBackup;
        public Song roomMusic;
        public RoomType roomType = RoomType.hostile;
        public float roomMusicVolume = 0.66f, roomMusicFadeSpeed = 0.05f;
        public byte roomDarkness = 255;


        /// <summary>
        /// Whole-map textures baked by InitializeTiledLayers and drawn when UseCuller is off;
        /// Shutdown disposes all nine, so it expects InitializeTiledLayers to have filled them.
        /// </summary>
        Texture2D background3, background2, background1, background0,
            foreground3, foreground2, foreground1, foreground0;
        Texture2D backgroundsecret;
        public bool roomIsDark;
        /// <summary>
        /// Opacity of the backgroundsecret layer, kept between 0 and 1; SecretWalls moves it by
        /// 0.075 per frame, so a full fade from 1 to 0 takes 14 frames.
        /// </summary>
        public float SecretAlpha = 1;
        public List<AfterImage> afterImages;
        /// <summary>
        /// Spawn areas for checkpoint cats in ResetRoomExtras; when the list is empty, the first
        /// camera area is used instead.
        /// </summary>
        public List<Rect> AIHelpers;
        /// <summary>
        /// Pixel size of the map, set once in the constructor.
        /// </summary>
        int roomWidth, roomHeight;
        public int RoomWidth {
            get { return roomWidth; }
        }
        public int RoomHeight {
            get { return roomHeight; }
        }
        public bool bossKilled;
        /// <summary>
        /// Recomputed every frame by SecretWalls; true only while the player overlaps a secret
        /// area.
        /// </summary>
        public bool RevealSecrets;
        public bool ShowHiddenBackgroundObjects = false;
        // ------------
        // |  Method  |
        // ------------
        
        /// <summary>
        /// Creates a Room (Can be a boss room or a room with usual requirements
        /// </summary>
        public Room (byte ID, Map Map, RoomType RoomType = RoomType.hostile)
        {
            roomID = ID;
            map = Map;
            filePath = Map.filePath;
            roomType = RoomType;
            // Pixel size is tile count times tile size, e.g. 40 tiles of 16 px gives a width of
            // 640.
            roomWidth = map.Width * map.TileWidth;
            roomHeight = map.Height * map.TileHeight;
        }

        public void Shutdown()
        {
            backgroundsecret.Dispose();
            background0.Dispose();
            background1.Dispose();
            background2.Dispose();
            background3.Dispose();
            foreground0.Dispose();
            foreground1.Dispose();
            foreground2.Dispose();
            foreground3.Dispose();
        }

        /// <summary>
        /// Initialize Room Objects
        /// </summary>
        public void InitializeObjects(List<GameObject> roomObjects_, 
            List<GameObject> extraObjects_, List<InteractableObject> interactableObjects_) {
            roomObjects = roomObjects_;
            extraObjects = extraObjects_;
            interactableObjects = interactableObjects_;

            // The player is fetched once and cached. The Contains check keeps repeated calls from
            // adding the player a second time.
            if (Player == null)
            {
                Player = GameManager.GetPlayer();
            }

            if (!roomObjects.Contains(Player)) 
                roomObjects.Add(Player);
            
            // Pending queued objects and after-images from any earlier setup are discarded here.
            extraEnemies = new List<Enemy>();
            extraGameObjects = new List<GameObject>();

            afterImages = new List<AfterImage>();
        }

        /// <summary>
        /// Initialize Room Collision
        /// </summary>
        public void InitializeCollision(List<Rect> roomWorldRects_, List<Rect> roomWorldSlopes_, List<Door> roomDoors_)
        {
            roomWorldRects = roomWorldRects_;
            roomWorldSlopes = roomWorldSlopes_;
            // Update clears and refills this list, so InitializeCollision must run before the
            // first Update.
            obstacles = new List<Rect>();
            doors = roomDoors_;
        }

        /// <summary>
        /// Initializes Room Layers (Backgrounds)
        /// </summary>
        public void InitializeLayers(List<RoomIMGLayer> imgLayers_)
        {
            imgLayers = imgLayers_;
        }

        /// <summary>
        /// Initializes Music
        /// </summary>
        public void InitializeMusic(Song music, float volume, float fadeSpeed) {
            roomMusic = music;
            roomMusicVolume = volume;
            roomMusicFadeSpeed = fadeSpeed;
        }

        /// <summary>
        /// Initializes Ambushes
        /// </summary>
        public void InitializeAmbushes() 
        {
            // Each enemy whose Ambush value matches a trigger's Ambush is handed to that trigger
            // and taken out of roomObjects, so it stays inactive until the trigger releases it. An
            // enemy that matches two triggers joins both lists, and its second Remove simply finds
            // nothing.
            List<GameObject> removelist = new List<GameObject>();
            foreach (InteractableObjectTrigger iot in interactableObjects.OfType<InteractableObjectTrigger>()) 
                foreach (Enemy e in roomObjects.OfType<Enemy>()) 
                    if (e.Ambush == iot.Ambush) { 
                        iot.Ambushers.Add(e);
                        removelist.Add(e);
                    }
        
            for (int i = 0; i < removelist.Count; i++) {
                // roomObjectsBackup is still null if ResetRoomObjects has not run yet, and only an
                // existing snapshot is pruned.
                if (roomObjects != null)
                    roomObjects.Remove(removelist[i]);
                if (roomObjectsBackup != null)
                    roomObjectsBackup.Remove(removelist[i]);
            }
            removelist.Clear();
        }

        /// <summary>
        /// Initialize the Tiled Helper Layers first time the room is generated
        /// </summary>
        public void InitializeTiledLayers(SpriteBatch spriteBatch, GraphicsDevice gDevice) {
            // Every layer is rendered over the full map rectangle into its own texture, which lets
            // the non-culling draw path draw each layer with one sprite call.
            backgroundsecret = map.GetOneBigTextureFromLayer(spriteBatch, 
                new Rectangle(0, 0, map.Width * map.TileWidth, map.Height * map.TileHeight 
                ), gDevice, "backgroundsecret");

            //Backgrounds
            background3 = map.GetOneBigTextureFromLayer(spriteBatch,
                new Rectangle(0, 0, map.Width * map.TileWidth, map.Height * map.TileHeight
                ), gDevice, "background3");
            background2 = map.GetOneBigTextureFromLayer(spriteBatch,
                new Rectangle(0, 0, map.Width * map.TileWidth, map.Height * map.TileHeight
                ), gDevice, "background2");
            background1 = map.GetOneBigTextureFromLayer(spriteBatch,
                new Rectangle(0, 0, map.Width * map.TileWidth, map.Height * map.TileHeight
                ), gDevice, "background1");
            background0 = map.GetOneBigTextureFromLayer(spriteBatch, 
                new Rectangle(0, 0, map.Width * map.TileWidth, map.Height * map.TileHeight
                ), gDevice, "background0");

            //Foregrounds
            foreground3 = map.GetOneBigTextureFromLayer(spriteBatch,
                new Rectangle(0, 0, map.Width * map.TileWidth, map.Height * map.TileHeight
                ), gDevice, "foreground3");
            foreground2 = map.GetOneBigTextureFromLayer(spriteBatch,
                new Rectangle(0, 0, map.Width * map.TileWidth, map.Height * map.TileHeight
                ), gDevice, "foreground2");
            foreground1 = map.GetOneBigTextureFromLayer(spriteBatch,
                new Rectangle(0, 0, map.Width * map.TileWidth, map.Height * map.TileHeight
                ), gDevice, "foreground1");
            foreground0 = map.GetOneBigTextureFromLayer(spriteBatch,
                new Rectangle(0, 0, map.Width * map.TileWidth, map.Height * map.TileHeight
                ), gDevice, "foreground0");
        }

        /// <summary>
        /// Resets Enemies and places back in the spawn position
        /// </summary>
        public void ResetRoomObjects() {
            // First call: the current objects become the snapshot. The empty list created first is
            // replaced straight away by the GetRange copy.
            if (roomObjectsBackup == null) {
                roomObjectsBackup = new List<GameObject>();
                roomObjectsBackup = roomObjects.GetRange(0, roomObjects.Count);
            }
            else
            {
                // Later calls: roomObjects becomes a fresh copy of the snapshot. Objects removed
                // during play come back, and objects added after the snapshot are dropped. Every
                // creature except the player is then reset to its spawn state.
                roomObjects = new List<GameObject>();
                roomObjects = roomObjectsBackup.GetRange(0, roomObjectsBackup.Count);
                foreach (Creature c in roomObjects.OfType<Creature>())
                {
                    if (c != null)
                    {
                        if (c.type != CreatureType.player)
                        {
                            c.Reset();
                        }
                    }
                }

                // After-images are cleared only when restoring, not on the first call.
                afterImages.Clear();
            }
        }

        public void ResetRoomExtras()
        {
            /* Handle Cats and other respawnable and/or movable mechanics first */
            if (roomExtrasBackup == null) {
                // On a checkpoint's first visit, SaveRoomCount + 4 cats are created (2 saves gives
                // 6). Each sits 24 px above the bottom of camera area 0 at a random x at least 32
                // px in from its sides, so cameraAreas must not be empty.
                if (roomType == RoomType.checkpoint)
                {
                    for (int i = 0; i < GameManager.SaveRoomCount + 4; i++)
                    {
                        Rect r = cameraAreas[0].Area;
                        float y = r.getBottom - 24;
                        KittyCat cat = new KittyCat(new Vector2(RNG.GetF(r.getLeft + 32, r.getRight - 32), y), 10, 10, 999,
                            RNG.Coinflip());
                        // Every cat starts flagged Remove. The next RemoveRemovables drops it from
                        // extraObjects, while it stays in roomExtrasBackup as a pool that later
                        // resets draw from.
                        cat.Remove = true;
                        extraObjects.Add(cat);
                    }
                }

                roomExtrasBackup = new List<GameObject>();
                roomExtrasBackup = extraObjects.GetRange(0, extraObjects.Count);
        }
            else
            {
                // Later calls rebuild extraObjects from the snapshot. The creature reset and the
                // cat placement below run only when the snapshot holds at least one object.
                extraObjects = new List<GameObject>();
                extraObjects = roomExtrasBackup.GetRange(0, roomExtrasBackup.Count);

                if (extraObjects.Count > 0) {
                    foreach (Creature c in extraObjects.OfType<Creature>()) {
                        if (c != null) {
                            if (c.type != CreatureType.player) {
                                c.Reset();
                            }
                        }
                    }

                    if (roomType == RoomType.checkpoint) {
                        // The number of cats shown is the visited save-room count plus a random
                        // roll, raised to at least 1. For example, 3 visited rooms plus a roll of
                        // 1 gives 4. No more cats can show than the pool holds.
                        int spawns = GameManager.VisitedSaveRooms.Count + RNG.GetI(0, 2);
                        if (spawns <= 0) spawns = 1;

                        Rect r = cameraAreas[0].Area;
                        // Every pooled cat is flagged Remove first. Only the first spawns cats are
                        // placed and unflagged, and the rest are discarded by the RemoveAll below.
                        foreach (KittyCat cat in extraObjects.OfType<KittyCat>()) {
                            cat.Remove = true;
                            if (spawns > 0) {
                                // y puts the cat's feet on the bottom edge of the chosen rect.
                                // Position, oldPosition and cleanPos are set together so the cat
                                // does not carry movement from a previous spot, and
                                // ShuntAboveGround then lifts it clear of solid ground.
                                Rect res = AIHelpers.Count > 0 ? RNG.SelectRandom(AIHelpers) : r;
                                float y = res.getBottom - cat.GetHeight;
                                float x = RNG.GetF(res.getLeft + 32, res.getRight - 32);
                                cat.Position = cat.oldPosition = cat.cleanPos =
                                    new Vector2(x, y);
                                Collision.ShuntAboveGround(cat);
                                cat.Remove = false;
                                spawns--;
                            }
                        }
                    }

                    // Removes the unchosen cats and anything else still flagged from the restored
                    // list.
                    extraObjects.RemoveAll(eo => eo.Remove);
                }
            }

            /* Handle other mechanics */
            foreach (Mine m in roomObjects.OfType<Mine>())
                m.Reset();

            foreach (CritterSpawner css in extraObjects.OfType<CritterSpawner>())
                css.Reset();
            foreach (MovingPlatform mp in extraObjects.OfType<MovingPlatform>())
                mp.Reset();
        }

        public void ResetInteractables() {
            // Same snapshot-then-restore pattern as ResetRoomObjects, except that every
            // interactable is reset and none is skipped.
            if (interactablesBackup == null) {
                interactablesBackup = new List<InteractableObject>();
                interactablesBackup = interactableObjects.GetRange(0, interactableObjects.Count);
            }
            else
            {
                // Clear empties the list object held at this point, which callers of
                // InitializeObjects may share, before the field is pointed at a new copy of the
                // backup.
                interactableObjects.Clear();
                interactableObjects = interactablesBackup.GetRange(0, interactablesBackup.Count);
                foreach (InteractableObject io in interactableObjects) {
                    io.Reset();
                }
            }
        }

        public bool ShouldUpdate(GameObject g)
        {
            // While super_move_pause is positive, only objects marked UpdateDuringPause run.
            // Otherwise boss rooms update everything, and other rooms update forced objects plus
            // those within 1.5 virtual screens of the camera on both axes. A 320-px-wide screen,
            // for example, allows an X distance under 480.
            if (!g.UpdateDuringPause && GameManager.instance.super_move_pause > 0)
            {
                g.updatedThisFrame = false;
                return false;
            }
            else
            if (roomType == RoomType.boss || g.forceUpdate ||
                (Math.Abs(g.Position.X - Camera.CameraPosition.X) < Resolution.getVirtualScreenSize().X * 1.5f &&
                Math.Abs(g.Position.Y - Camera.CameraPosition.Y) < Resolution.getVirtualScreenSize().Y * 1.5f))
            {
                // updatedThisFrame is written in every branch. CreateAdditionalObstacles reads it
                // for spears on the next Update, before that frame's checks run.
                g.updatedThisFrame = true;
                return true;
            }
            else
            {
                g.updatedThisFrame = false;
                return false;
            }
        }

        /// <summary>
        /// Update Room
        /// </summary>
        public void Update()
        {
            // Obstacles are added before any object moves so that collisions this frame see them.
            // The index loops re-read Count, so an object added to a list during its own loop is
            // updated in the same pass.
            CreateAdditionalObstacles();
            for (int i = 0; i < interactableObjects.Count; i++) 
                if (ShouldUpdate(interactableObjects[i]))
                    interactableObjects[i].Update();
            for (int i = 0; i < roomObjects.Count; i++) 
                if (ShouldUpdate(roomObjects[i])) 
                    roomObjects[i].Update(); 
            for (int i = 0; i < extraObjects.Count; i++) 
                if (ShouldUpdate(extraObjects[i])) 
                    extraObjects[i].Update();
            for (int i = 0; i < afterImages.Count; i++)
                if (ShouldUpdate(afterImages[i]))
                    afterImages[i].Update();

            // SecretWalls runs before the pause counter drops, so it sees the same pause value
            // that the updates just used.
            SecretWalls();
            // The counter drops by 1 per frame and settles at -1. A value of 3 pauses the updates
            // for 3 frames (3, 2, 1), and objects run again when it reads 0.
            if (GameManager.instance.super_move_pause >= 0)
                GameManager.instance.super_move_pause -= 1;
            UpdateRain();
            UpdateUI();
            Camera.UpdatePosition();
            // Removes this frame's obstacles from the collision lists along with all flagged
            // objects. Doors are updated only after that.
            RemoveRemovables();

            foreach (Door d in doors) 
                d.Update();

            // Queued objects are merged last, so they first update on the next frame.
            AddExtraEnemies();
            AddExtraGameObjects();
        }

        void SecretWalls()
        {
            // Overlap is tested only during gameplay with no pause active. Any other state fades
            // the secret layer back in.
            RevealSecrets = false;
            if (GameManager.GameState == GameStatus.game && GameManager.instance.super_move_pause <= 0) {
                foreach (Rect r in map.SecretObjects) {
                    if (Collision.Between(GameManager.GetPlayer().worldCollider, r))
                    {
                        RevealSecrets = true;
                    }
                }
            }
            if (RevealSecrets) {
                SecretAlpha -= 0.075f;
                if (SecretAlpha <= 0) {
                    SecretAlpha = 0;
                }
            }
            else {
                SecretAlpha += 0.075f;
                if (SecretAlpha >= 1)
                    SecretAlpha = 1;
            }
        }

        /// <summary>
        /// Get All Props in Room
        /// </summary>
        public List<Prop> GetRoomProps() {
            // The prop list is built once from extraObjects and cached. Props added later are not
            // in it, and nothing in this class clears the cache.
            if (roomProps == null) {
                roomProps = new List<Prop>();
                foreach (Prop p in extraObjects.OfType<Prop>())
                    roomProps.Add(p);
            }
            return roomProps;
        }

        /// <summary>
        /// Checks if Player is Colliding with Any Props
        /// </summary>
        public bool CollidingWithProps(Creature collidingCreature, int enlargeX = 2, int enlargeY = -1) {
            // Tests a copy of the creature's collider, enlarged by enlargeX and enlargeY through
            // Rect.Enlarge, against every colliding prop except the creature itself. It stops at
            // the first overlap and returns false when there are no props.
            Rect playerEnlarged = Collision.MakeCopyOfRect(collidingCreature.worldCollider);
            playerEnlarged.Enlarge(enlargeX, enlargeY);
            bool overlap = false;
            foreach (Prop p in GetRoomProps()) {
                if (p.HasCollision && p != collidingCreature) {
                    overlap = Collision.Between(playerEnlarged, p.worldCollider);
                    if (overlap)
                        break;
                }
            }
            return overlap;
        }

        /// <summary>
        /// Re-arranges obstacles prior to Collision
        /// </summary>
        void CreateAdditionalObstacles()
        {
            // Data tags each obstacle's kind for the collision code; the values used here are 1,
            // 14 and 15.
            obstacles.Clear();
            foreach (BreakableFloor bf in extraObjects.OfType<BreakableFloor>()) {
                if (bf.doCollision) {
                    Rect r = bf.worldCollider;
                    r.Data = 1;
                    obstacles.Add(r);
                }
            }

            foreach (MovingPlatform mp in extraObjects.OfType<MovingPlatform>()) {
                obstacles.Add(mp.collider);
            }

            foreach (Spear s in roomObjects.OfType<Spear>()) {
                if (s.standable && s.updatedThisFrame) {
                    Rect r = Collision.MakeCopyOfRect(s.worldCollider);
                    // Only standable spears that passed ShouldUpdate on the previous frame become
                    // platforms, using a copy of their collider shifted by (0, 4).
                    r.setOffset(0, 4);
                    r.Data = 15;
                    obstacles.Add(r);
                }
            }

            foreach (Prop p in extraObjects.OfType<Prop>()) {
                if (p.HasCollision) {
                    // A prop blocks only while it has HP left or cannot be damaged. Moving props
                    // are tagged by Dropable alone. Static props take the first match of Dropable,
                    // non-solid, or grounded (getAirTime <= 0), and otherwise keep the Data of the
                    // copied collider.
                    if (p.HP > 0 || !p.Damageable) {
                        if (p.move) {
                            Rect r = Collision.MakeCopyOfRect(p.worldCollider);
                            r.Data = p.Dropable ? 15 : 14;
                            obstacles.Add(r);
                        }
                        else {
                            Rect r = Collision.MakeCopyOfRect(p.worldCollider);
                            if (p.Dropable)
                                r.Data = 15;
                            else
                            if (!p.Dropable && !p.solidCollision)
                                r.Data = 14;
                            else
                            if (p.getAirTime <= 0)
                                r.Data = 1;
                            obstacles.Add(r);
                        }
                    }
                }
            }

            foreach (Water w in extraObjects.OfType<Water>()) {
                // Water rects are tagged 15 on both Data and Layer.
                Rect r = Collision.MakeCopyOfRect(w.Collider);
                r.Data = 15;
                r.Layer = 15;
                obstacles.Add(r);
            }

            // While the room is locked, every door's collider is added as a blocking obstacle.
            if (GameManager.lockedRoom) {
                foreach (Door d in doors) {
                    Rect r = d.doorCollider;
                    r.Data = 1;
                    obstacles.Add(r);
                }
            }

            // The same rect objects go into both lists, so RemoveRemovables can take them out of
            // each.
            if (obstacles.Count > 0) {
                Collision.worldRects.AddRange(obstacles);
                roomWorldRects.AddRange(obstacles);
            }
        }

        void AddExtraEnemies()
        {
            // When this room is not current, queued enemies are discarded rather than kept.
            // Otherwise they join extraObjects and the global creature list used for collisions.
            if (RoomManager.instance.currentRoom != this) {
                extraEnemies.Clear();
                return;
            }
            if (extraEnemies.Count > 0) {
                foreach (Enemy e in extraEnemies) {
                    extraObjects.Add(e);
                    Collision.worldCreatures.Add(e);
                }
                extraEnemies.Clear();
            }
        }

        void AddExtraGameObjects()
        {
            if (RoomManager.instance.currentRoom != this) {
                extraGameObjects.Clear();
                return;
            }
            if (extraGameObjects.Count > 0) {
                foreach (GameObject go in extraGameObjects) {
                    // Objects typed as interactable go into interactableObjects through an as
                    // cast, and everything else goes into roomObjects.
                    if (go.gameobjType == GOType.interactable)
                        interactableObjects.Add(go as InteractableObject);
                    else
                        roomObjects.Add(go);
                }
                extraGameObjects.Clear();
            }
        }

        void RemoveRemovables() 
        {
            // List.Remove drops only the first equal entry, so each obstacle added once is taken
            // out once.
            for (int i = 0; i < obstacles.Count; i++) {
                roomWorldRects.Remove(obstacles[i]);
                Collision.worldRects.Remove(obstacles[i]);
            }

            roomObjects.RemoveAll(b => b.Remove);
            extraObjects.RemoveAll(b => b.Remove);
            afterImages.RemoveAll(b => b.Remove);
            interactableObjects.RemoveAll(b => b.Remove);
            // Flagged creatures are also purged from the global collision list, not only from this
            // room's lists.
            Collision.worldCreatures.RemoveAll(b => b.Remove);
        }

        /// <summary>
        /// Update Rain
        /// </summary>
        public void UpdateRain() {
            // roomRain is not assigned in this class, so it must be set before Update or DrawRain
            // runs.
            if (roomRain.Count <= 0)
                return;

            for(int i = 0; i < roomRain.Count; i++) {
                roomRain[i].Update();
            }
        }
        
        /// <summary>
        /// Update UI
        /// </summary>
        void UpdateUI() {
            GameManager.GetGameUI().Update();
        }

        public void AddExtraEnemy(Enemy extraEnemy) {
            extraEnemies.Add(extraEnemy);
        }

        public void AddExtraGameObject(GameObject extraObject) {
            extraGameObjects.Add(extraObject);
        }

        public void SetupCuller() {
            // With the culler on, the offset follows the camera's top-left corner. With it off,
            // the previous value is only rounded to whole pixels.
            if (GameManager.UseCuller)
                culler = Camera.getScreenUpperLeftCorner();
            else
                culler = new Vector2((float)System.Math.Round(culler.X, 0), (float)Math.Round(culler.Y, 0));
        }

        void DrawLayer(SpriteBatch spriteBatch, Vector2 culler, string layerName) {
            // Draws the named Tiled layer over the full map rectangle at the origin, passing the
            // culler offset to map.Draw.
            map.Draw(spriteBatch, 
                new Rectangle(0,
                0, map.Width * map.TileWidth, map.Height * map.TileHeight),
                new Vector2(0, 0), true, culler, layerName );
        }
        /// <summary>
        /// Renders Background
        /// </summary>
        public void DrawLayersBackground(SpriteBatch spriteBatch, Game game) {
            // Image layer 0 is drawn before layer 1, and within each layer the list order is kept.
            for (int i = 0; i < imgLayers.Count; i++) {
                RoomIMGLayer l = imgLayers[i];
                if (l.layer == 0)
                    l.Draw(spriteBatch, Camera.getScreenUpperLeftCorner());
            }

            for (int i = 0; i < imgLayers.Count; i++) {
                RoomIMGLayer l = imgLayers[i];
                if (l.layer == 1)
                    l.Draw(spriteBatch, Camera.getScreenUpperLeftCorner());
            }
        }

        public void DrawTiledBackground(SpriteBatch spriteBatch, Game game) {
            // With the culler on, the four background layers are drawn live from the map. With it
            // off, the pre-baked textures are used, and the checkpoint cats are drawn between
            // background2 and background1. The secret layer is drawn at SecretAlpha in both paths,
            // except in a boss room whose boss is killed.
            if (GameManager.UseCuller) {
                DrawLayer(spriteBatch, culler, "background3");
                DrawLayer(spriteBatch, culler, "background2");
                DrawLayer(spriteBatch, culler, "background1");
                DrawLayer(spriteBatch, culler, "background0");
                if (roomType != RoomType.boss || !bossKilled)
                    spriteBatch.Draw(backgroundsecret, Vector2.Zero, new Color(Color.White, SecretAlpha));
            }
            else
            {
                    spriteBatch.Draw(background3, Vector2.Zero, Color.White);
                    spriteBatch.Draw(background2, Vector2.Zero, Color.White);
                    if (roomType == RoomType.checkpoint) {
                        foreach (Checkpoint cpd in interactableObjects.OfType<Checkpoint>()) {
                            cpd.DrawCat(spriteBatch);
                        }
                    }
                    spriteBatch.Draw(background1, Vector2.Zero, Color.White);
                    spriteBatch.Draw(background0, Vector2.Zero, Color.White);
                    if (roomType != RoomType.boss || !bossKilled)
                        spriteBatch.Draw(backgroundsecret, Vector2.Zero, new Color(Color.White, SecretAlpha));
            }

            // Hidden map objects are drawn only while ShowHiddenBackgroundObjects is set.
            if (ShowHiddenBackgroundObjects) {
                if (map.HiddenObjects.Count > 0) {
                    for (int i = 0; i < map.HiddenObjects.Count; i++) {
                        spriteBatch.Draw(map.HiddenObjects[i].texture, map.HiddenObjects[i].drawRectangle, Color.White); 
                    }
                }
            }
        }

        public void DrawGame(SpriteBatch spriteBatch, Game game) {
            DrawGameObjects(spriteBatch);
        }

        public void DrawAlpha(SpriteBatch spriteBatch, Game game) {
            // Enemies and Creatures
            foreach (Creature c in roomObjects.OfType<Creature>())
                c.DrawAlpha(spriteBatch);
            // Creatures from both lists draw their alpha pass, then world objects typed
            // backgroundAlpha, then the map's light textures in their own colours.
            foreach (Creature c in extraObjects.OfType<Creature>())
                c.DrawAlpha(spriteBatch);
            foreach (WorldObject wo in extraObjects.OfType<WorldObject>()) {
                if (wo.gameobjType == GOType.backgroundAlpha)
                    wo.DrawAlpha(spriteBatch);
            }
            foreach (MapTexture mt in map.LightObjects) {
                spriteBatch.Draw(mt.texture, mt.drawRectangle, mt.color);
            }
        }

        public void DrawTiledForeground(SpriteBatch spriteBatch, Game game) {
            // Foreground order is layer 0, layer 1, map foreground objects, then layers 2 and 3,
            // with live layers when culling and baked textures otherwise.
            if (GameManager.UseCuller) {
                DrawLayer(spriteBatch, culler, "foreground0");
                DrawLayer(spriteBatch, culler, "foreground1");
            }
            else {
                spriteBatch.Draw(foreground0, Vector2.Zero, Color.White);
                spriteBatch.Draw(foreground1, Vector2.Zero, Color.White);
            }

            for (int i = 0; i < map.ForegroundObjects.Count; i++) {
                MapTexture mt = map.ForegroundObjects[i];
                spriteBatch.Draw(mt.texture, mt.drawRectangle, mt.color);
            }

            if (GameManager.UseCuller) {
                DrawLayer(spriteBatch, culler, "foreground2");
                DrawLayer(spriteBatch, culler, "foreground3");
            }
            else {
                spriteBatch.Draw(foreground2, Vector2.Zero, Color.White);
                spriteBatch.Draw(foreground3, Vector2.Zero, Color.White);
            }
        }

        /// <summary>
        /// Renders Foreground
        /// </summary>
        public void DrawLayersForeground(SpriteBatch spriteBatch, Game game) {
            // Image layer 2 is drawn before layer 3, after the Tiled foreground, if callers keep
            // that order.
            for (int i = 0; i < imgLayers.Count; i++) {
                RoomIMGLayer l = imgLayers[i];
                if (l.layer == 2)
                    l.Draw(spriteBatch, Camera.getScreenUpperLeftCorner());
            }

            for (int i = 0; i < imgLayers.Count; i++) {
                RoomIMGLayer l = imgLayers[i];
                if (l.layer == 3)
                    l.Draw(spriteBatch, Camera.getScreenUpperLeftCorner());
            }
        }


        void DrawGameObjects(SpriteBatch spriteBatch) 
        {
            // Draw order is interactables, after-images, extraObjects, then roomObjects, so room
            // objects appear above extras. After that, EffectObjects whose GetDrawLayer is 1 get
            // another Draw call.
            List<GameObject> gos = new List<GameObject>();

            for (int i = 0; i < interactableObjects.Count; i++) {
                interactableObjects[i].Draw(spriteBatch);
            }
            for (int i = 0; i < afterImages.Count; i++) {
                afterImages[i].Draw(spriteBatch);
            }

            gos.AddRange(extraObjects);
            gos.AddRange(roomObjects);

            for (int i = 0; i < gos.Count; i++) {
                gos[i].Draw(spriteBatch);
            }

            foreach (EffectObject z in extraObjects.OfType<EffectObject>()) {
                if (z.GetDrawLayer() == 1) {
                    z.Draw(spriteBatch);
                }
            }
        }

        /// <summary>
        /// Draws UI Elements, Indicators, Debug, etc.
        /// </summary>
        public void DrawUI(SpriteBatch spriteBatch) {
            // Status indicators and enemy HP are drawn from both lists. Every interactable then
            // draws its arrow and UI, followed by the player's water-breath gauge and the debug
            // overlay.
            foreach (StatusEffectIndicator o in extraObjects.OfType<StatusEffectIndicator>())
                o.DrawStatus(spriteBatch);
            foreach (StatusEffectIndicator o in roomObjects.OfType<StatusEffectIndicator>())
                o.DrawStatus(spriteBatch);
            foreach (Enemy o in roomObjects.OfType<Enemy>())
                o.DrawHP(spriteBatch);
            foreach (Enemy o in extraObjects.OfType<Enemy>())
                o.DrawHP(spriteBatch);
            for (int i = 0; i < interactableObjects.Count; i++) {
                InteractableObject io = interactableObjects[i];
                io.DrawArrow(spriteBatch);
                io.DrawUI(spriteBatch);
            }

            GameManager.GetPlayer().DrawWaterbreath(spriteBatch);

            DrawDebug(spriteBatch);
        }

        public void DrawRain(SpriteBatch spriteBatch, bool bg) {
            if (roomRain.Count <= 0)
                return;

            for (int i = 0; i < roomRain.Count; i++) {
                // bg is passed to each Rain, which decides which of its parts to draw in that
                // pass.
                roomRain[i].DrawRain(spriteBatch, bg);
            }
        }


        void DrawDebug(SpriteBatch spritebBatch) {
            DrawDebugBorders(spritebBatch);
        }

        /// <summary>
        /// Draws wrapped moving platforms over the end of the screen
        /// </summary>
        public void DrawWrapped(SpriteBatch spriteBatch) {
            // Each moving platform draws its wrapped copy across the screen edge.
            foreach (MovingPlatform m in extraObjects.OfType<MovingPlatform>()) {
                m.DrawWrapped(spriteBatch);
            }
        }

        /// <summary>
        /// Draws Colliders
        /// </summary>
        void DrawDebugBorders(SpriteBatch spriteBatch) {
            // World colliders are drawn red for creatures and purple for breakable floors,
            // interactable colliders orange, ground rects cyan for Data 14, dark cyan for Data 15
            // and blue otherwise, and slopes yellow, each behind its own Debug flag.
            if (Debug.showWorldColliders) {
                foreach (Creature creature in roomObjects.OfType<Creature>())
                    Debug.DrawBorder(spriteBatch, creature.worldCollider, 1, Color.Red);
                foreach (Creature creature in extraObjects.OfType<Creature>())
                    Debug.DrawBorder(spriteBatch, creature.worldCollider, 1, Color.Red);
                foreach (BreakableFloor creature in extraObjects.OfType<BreakableFloor>()) {
                    if (creature != null)
                        Debug.DrawBorder(spriteBatch, creature.worldCollider, 1, Color.Purple);
                }
            }
            if (Debug.showInteractableColliders) {
                foreach (InteractableObject iO in interactableObjects)
                    Debug.DrawBorder(spriteBatch, iO.collider, 1, Color.Orange);
            }
            if (Debug.showGroundColliders) {
                foreach (Rect r in roomWorldRects) {
                    if (r.Data == 14)
                        Debug.DrawBorder(spriteBatch, r, 1, Color.Cyan);
                    else
                    if (r.Data == 15)
                        Debug.DrawBorder(spriteBatch, r, 1, Color.DarkCyan);
                    else
                        Debug.DrawBorder(spriteBatch, r, 1, Color.Blue);
                }

                foreach (Rect r in roomWorldSlopes)
                    Debug.DrawSlopeBorders(spriteBatch, r, 1, Color.Yellow);
            }
        }
    }
}
