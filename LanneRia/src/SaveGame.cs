/*
 * Keeps one save slot's game state in a SaveData value and moves it between the running game and
 * an XML file under Content/Data. WriteData gathers state from GameManager, the player, the rooms,
 * the area map and the SpeedRun timer into data, then writes it out. ReadData loads the file back
 * into data and sets loaded. LoadSave pushes that data into the game, but only if the latest
 * ReadData found a file. SetSaveSlot picks the file name, so it must run before reading or writing
 * if a slot other than the current one is wanted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanneRia.Colliders;
using LanneRia.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XMLHandler;

namespace LanneRia {
    /// <summary>
    /// Save game file, and makes possible to load a save and etc...
    /// </summary>
    public class SaveGame {
        #region Variables
        /// <summary>
        /// The save game instance.
        /// </summary>
        public static SaveGame instance = new SaveGame();

        /// <summary>
        /// Set only by ReadData: true after a file was read, false when the folder exists but the
        /// file does not. LoadSave does nothing while it is false.
        /// </summary>
        private bool loaded;

        /// <summary>
        /// File name inside savePath for the current slot; SetSaveSlot rewrites it, and
        /// fileExists(int) changes it only while checking and then puts it back.
        /// </summary>
        private string saveName = "LanneRiaSave_Slot1.data";
        private string savePath = "Content/Data";
        /// <summary>
        /// Working copy of the save: WriteData fills it field by field, and ReadData replaces it as
        /// a whole.
        /// </summary>
        public SaveData data;
        #endregion

        #region functions for init/loading/saving/deleting

        /// <summary>
        /// Initializes the save file.
        /// </summary>
        public void Initialize() {
            // Starts this object on slot 1, and the static instance now points to this object
            // instead of the one created at startup.
            SetSaveSlot(1);
            instance = this;
            loaded = false;
            data.Pickups.Init();
        }

        public void SetSaveSlot(int slot) {
            // Slot 1 is also the fallback for any number other than 2 or 3, so 0 or 7 both give
            // the slot-1 name. When SteamManager reports Steam running, the user ID goes into the
            // name, giving each Steam user separate files per slot.
            switch (slot) {
                case 1:
                default:
                    if (SteamManager.IsSteamRunning)
                        saveName = "LanneRiaSave_" + SteamManager.UserID + "_Slot1.data";
                    else
                        saveName = "LanneRiaSave_Slot1.data";
                    break;
                case 2:
                    if (SteamManager.IsSteamRunning)
                        saveName = "LanneRiaSave_" + SteamManager.UserID + "_Slot2.data";
                    else
                        saveName = "LanneRiaSave_Slot2.data";
                    break;
                case 3:
                    if (SteamManager.IsSteamRunning)
                        saveName = "LanneRiaSave_" + SteamManager.UserID + "_Slot3.data";
                    else
                        saveName = "LanneRiaSave_Slot3.data";
                    break;
            }
        }

        public SaveData GetData() {
            // Refreshes data from disk first; if no file exists, data keeps whatever it held
            // before. The result is a new struct value, but its List fields point to the same List
            // objects as data, so changing those lists also changes data.
            ReadData();
            return new SaveData {
                RoomID = data.RoomID,
                PlayerPositionX = data.PlayerPositionX,
                PlayerPositionY = data.PlayerPositionY,
                KillCount = data.KillCount,
                PropsDestroyed = data.PropsDestroyed,
                Gold = data.Gold,
                GoldSpend = data.GoldSpend,
                GoldAllTime = data.GoldAllTime,
                TimesSaved = data.TimesSaved,
                TimesDied = data.TimesDied,
                FirstTimeAtCentral = data.FirstTimeAtCentral,
                KilledEnemies = data.KilledEnemies,
                KilledUniqueEnemies = data.KilledUniqueEnemies,
                TriggeredTriggers = data.TriggeredTriggers,
                CollectedChests = data.CollectedChests,
                VisitedSaveRooms = data.VisitedSaveRooms,
                Subs = data.Subs,
                CurrentSub = data.CurrentSub,
                BossData = data.BossData,
                BossDmgData = data.BossDmgData,
                Levers = data.Levers,
                MapData = data.MapData,
                PowerUps = data.PowerUps,
                Pickups = data.Pickups,
                Time = data.Time,
                TalkedToAbilityShop = data.TalkedToAbilityShop,
                TalkedToItemShop = data.TalkedToItemShop
            };
        }

        /// <summary>
        /// Writes the data to the save file.
        /// </summary>
        /// <param name="savePos">The positition values stored in the save file.</param>
        public void WriteData(Vector2 savePos) {
            // Creates Content/Data on the first save so the write at the end has a folder to go
            // into.
            if (!Directory.Exists(savePath)) Directory.CreateDirectory(savePath);

            data.RoomID = RoomManager.instance.currentRoom.roomID;
            // The int casts truncate toward zero, so a position of (12.7, -3.5) is stored as 12
            // and -3.
            data.PlayerPositionX = (int)savePos.X;
            data.PlayerPositionY = (int)savePos.Y;
            data.PowerUps.Init(GameManager.GetPlayer().powerups);
            data.KillCount = GameManager.KillCount;

            data.KilledEnemies = GameManager.KilledEnemies;
            data.KilledUniqueEnemies = GameManager.KilledUniqueEnemies;
            data.TriggeredTriggers = GameManager.TriggeredUniqueTriggers;
            data.CollectedChests = GameManager.CollectedChests;
            data.TimesSaved = GameManager.TimesSaved;
            data.TimesDied = GameManager.TimesDied;
            data.Pickups = GetPickupData();
            data.Gold = GameManager.GetGold();
            data.GoldSpend = GameManager.GoldSpend;
            data.GoldAllTime = GameManager.GoldAllTime;
            // Stored as the enum member's name. LoadSave parses it back with Enum.Parse and
            // ignores it when the parsed value is 0.
            data.CurrentSub = GameManager.GetPlayer().curSubweapon.sub.ToString();

            data.PropsDestroyed = GameManager.PropsDestroyed;

            data.VisitedSaveRooms = GameManager.VisitedSaveRooms;
            data.FirstTimeAtCentral = GameManager.FirstTimeAtCentral;

            data.TalkedToAbilityShop = GameManager.TalkedToAbilityShop;
            data.TalkedToItemShop = GameManager.TalkedToItemShop;

            // Rebuilt from scratch on each save so entries from an earlier write do not stay in
            // the list.
            data.Subs = new List<string>();

            // Each entry is name:count:visible. For example, a subweapon with count 5 that is
            // shown in the inventory becomes "<name>:5:1". LoadSave splits on ':' and reads the
            // three parts in this order.
            for (int i = 0; i < GameManager.GetPlayer().subweapons.Count; i++) {
                string subData;
                subData = GameManager.GetPlayer().subweapons[i].sub.ToString();
                subData += ":";
                subData += GameManager.GetPlayer().subweapons[i].count;
                subData += ":";
                subData += GameManager.GetPlayer().subweapons[i].visibleInInventory ? 1 : 0;
                data.Subs.Add(subData);
            }

            data.MapData = AreaMapHandler.GetMapData();
            data.Levers = GetLeverData();

            // The timer is stored as five separate parts instead of one total, and LoadTimeData
            // copies them back one to one.
            data.Time.frames = SpeedRun.frames;
            data.Time.milliseconds = SpeedRun.milliseconds;
            data.Time.seconds = SpeedRun.seconds;
            data.Time.minutes = SpeedRun.minutes;
            data.Time.hours = SpeedRun.hours;

            // Boss flags are stored by position, not by name: index 0 centaur, 1 ridge, 2
            // monastery, 3 final. LoadSave's switch uses the same order, so a new boss has to be
            // added at the end in both places.
            data.BossData = new List<bool>();
            data.BossData.Add(GameManager.BossCentaurKilled);
            data.BossData.Add(GameManager.BossRidgeKilled);
            data.BossData.Add(GameManager.BossMonasteryKilled);
            data.BossData.Add(GameManager.BossFinalKilled);

            data.BossDmgData = new List<bool>();
            data.BossDmgData.Add(GameManager.BossCentaurNoDamage);
            data.BossDmgData.Add(GameManager.BossRidgeNoDamage);
            data.BossDmgData.Add(GameManager.BossMonasteryNoDamage);
            data.BossDmgData.Add(GameManager.BossFinalNoDamage);

            // Everything above is gathered before this single write. The loaded flag is not
            // changed by saving.
            var savedata = Path.Combine(savePath, saveName);
            XMLSave.SaveData(data, savedata);
        }

        /// <summary>
        /// Collects every Lever from every room's extraObjects with its ID, room ID and toggled
        /// state, so LoadLeverData can match each one again by room and lever ID.
        /// </summary>
        private List<LeverData> GetLeverData() {
            List<LeverData> ld = new List<LeverData>();
            foreach (Room r in RoomManager.instance.rooms) {
                foreach (Lever l in r.extraObjects.OfType<Lever>()) {
                    LeverData leverData = new LeverData();
                    leverData.leverID = l.ID;
                    leverData.leverRoom = l.roomID;
                    leverData.toggled = l.toggled;
                    ld.Add(leverData);
                }
            }
            return ld;
        }

        /// <summary>
        /// Data1 to Data10 map to health pickups with IDs 1 to 10, and Data11 to Data20 map to
        /// stamina pickups with IDs 1 to 10. A pickup that GameManager cannot find is saved as not
        /// picked up. LoadPickupData depends on this same mapping.
        /// </summary>
        private PickupData GetPickupData() {
            return new PickupData {
                Data1 = GameManager.GetHealthPickupByID(1) != null ? GameManager.GetHealthPickupByID(1).pickedUp : false,
                Data2 = GameManager.GetHealthPickupByID(2) != null ? GameManager.GetHealthPickupByID(2).pickedUp : false,
                Data3 = GameManager.GetHealthPickupByID(3) != null ? GameManager.GetHealthPickupByID(3).pickedUp : false,
                Data4 = GameManager.GetHealthPickupByID(4) != null ? GameManager.GetHealthPickupByID(4).pickedUp : false,
                Data5 = GameManager.GetHealthPickupByID(5) != null ? GameManager.GetHealthPickupByID(5).pickedUp : false,
                Data6 = GameManager.GetHealthPickupByID(6) != null ? GameManager.GetHealthPickupByID(6).pickedUp : false,
                Data7 = GameManager.GetHealthPickupByID(7) != null ? GameManager.GetHealthPickupByID(7).pickedUp : false,
                Data8 = GameManager.GetHealthPickupByID(8) != null ? GameManager.GetHealthPickupByID(8).pickedUp : false,
                Data9 = GameManager.GetHealthPickupByID(9) != null ? GameManager.GetHealthPickupByID(9).pickedUp : false,
                Data10 = GameManager.GetHealthPickupByID(10) != null ? GameManager.GetHealthPickupByID(10).pickedUp : false,
                Data11 = GameManager.GetStaminaPickupByID(1) != null ? GameManager.GetStaminaPickupByID(1).pickedUp : false,
                Data12 = GameManager.GetStaminaPickupByID(2) != null ? GameManager.GetStaminaPickupByID(2).pickedUp : false,
                Data13 = GameManager.GetStaminaPickupByID(3) != null ? GameManager.GetStaminaPickupByID(3).pickedUp : false,
                Data14 = GameManager.GetStaminaPickupByID(4) != null ? GameManager.GetStaminaPickupByID(4).pickedUp : false,
                Data15 = GameManager.GetStaminaPickupByID(5) != null ? GameManager.GetStaminaPickupByID(5).pickedUp : false,
                Data16 = GameManager.GetStaminaPickupByID(6) != null ? GameManager.GetStaminaPickupByID(6).pickedUp : false,
                Data17 = GameManager.GetStaminaPickupByID(7) != null ? GameManager.GetStaminaPickupByID(7).pickedUp : false,
                Data18 = GameManager.GetStaminaPickupByID(8) != null ? GameManager.GetStaminaPickupByID(8).pickedUp : false,
                Data19 = GameManager.GetStaminaPickupByID(9) != null ? GameManager.GetStaminaPickupByID(9).pickedUp : false,
                Data20 = GameManager.GetStaminaPickupByID(10) != null ? GameManager.GetStaminaPickupByID(10).pickedUp : false
            };
        }
        #endregion

        /// <summary>
        /// Reads the data to the save file.
        /// </summary>
        public void ReadData() {
            // If the folder does not exist, neither data nor loaded changes, so the result of an
            // earlier read stays in effect.
            if (Directory.Exists(savePath)) {
                var savedata = Path.Combine(savePath, saveName);
                if (File.Exists(savedata)) {
                    XMLLoad<SaveData> xmlLoad = new XMLLoad<SaveData>();
                    // Replaces data as a whole with the deserialized value, so fields written only
                    // in memory since the last save are lost.
                    data = xmlLoad.LoadData(savedata);

                    loaded = true;
                }
                else loaded = false;
            }
        }

        /// <summary>
        /// Loads the save data.
        /// </summary>
        public void LoadSave() {
            // Does nothing unless the latest ReadData found a file, so ReadData or GetData has to
            // be called before this.
            if (loaded) {
                // Resets player and game state first; every step below then overwrites that reset
                // state with the saved values.
                Menu.instance.ResetPlayerDataAndStuff();
                Player p = GameManager.GetPlayer();
                // Sets the current, old and clean positions to the saved point so none of them
                // still holds a position from before the load.
                p.Position = p.oldPosition = p.cleanPos = new Vector2(data.PlayerPositionX, data.PlayerPositionY);
                // HP is filled to maxHP here, and filled again in LoadPickupData after the pickups
                // have raised maxHP.
                p.HP = GameManager.GetPlayer().maxHP;
                p.powerups.Init(data.PowerUps);
                p.facingRight = true;

                for (int i = 0; i < data.Subs.Count; i++) {
                    string loadData = data.Subs[i];
                    string subGettingset = loadData.Split(':')[0];
                    string subCount = loadData.Split(':')[1];
                    bool subVisible = loadData.Split(':')[2] == "1";
                    // The saved name has to match an ItemEnum member, and the entry needs two
                    // colons so that indexes 1 and 2 exist.
                    ItemEnum subie = (ItemEnum)Enum.Parse(typeof(ItemEnum), subGettingset);
                    int countc = RNG.IntFromString(subCount);

                    // Looks up the player's own subweapon of the parsed type and copies the saved
                    // count and visibility onto it.
                    SubWeapon subw = GameManager.GetPlayer().subweapons.First(item => item.sub == subie);
                    if (subw != null) {
                        subw.count = countc;
                        subw.visibleInInventory = subVisible;
                        // A saved count above countMax is lowered to the cap; for example, a saved
                        // 12 with countMax 10 becomes 10.
                        if (subw.count > subw.countMax)
                            subw.count = subw.countMax;
                    }
                }

                // When the parsed value is 0, curSubweapon keeps whatever the reset above left in
                // it.
                ItemEnum ie = (ItemEnum)Enum.Parse(typeof(ItemEnum), data.CurrentSub);
                if ((int)ie != 0) {
                    GameManager.GetPlayer().curSubweapon = GameManager.GetPlayer().subweapons.First(item => item.sub == ie);
                }
                // Pickups, levers, timer and area map are restored through the helpers below and
                // AreaMapHandler.
                LoadPickupData(data.Pickups);
                LoadLeverData(data.Levers);
                LoadTimeData(data.Time);
                AreaMapHandler.LoadMapData(data.MapData);

                GameManager.KillCount = data.KillCount;

                GameManager.KilledEnemies = data.KilledEnemies;
                GameManager.KilledUniqueEnemies = data.KilledUniqueEnemies;
                GameManager.TriggeredUniqueTriggers = data.TriggeredTriggers;
                GameManager.CollectedChests = data.CollectedChests;
                GameManager.TimesSaved = data.TimesSaved;
                GameManager.TimesDied = data.TimesDied;
                GameManager.SetGold(data.Gold);
                GameManager.GoldSpend = data.GoldSpend;
                GameManager.GoldAllTime = data.GoldAllTime;
                GameManager.GetGameUI().Reset();
                GameManager.PropsDestroyed = data.PropsDestroyed;

                GameManager.VisitedSaveRooms = data.VisitedSaveRooms;
                GameManager.FirstTimeAtCentral = data.FirstTimeAtCentral;

                GameManager.TalkedToAbilityShop = data.TalkedToAbilityShop;
                GameManager.TalkedToItemShop = data.TalkedToItemShop;

                // Indexes follow the order WriteData used. Entries past index 3 are ignored, and
                // if the list is shorter, the remaining flags keep their current values.
                for (int i = 0; i < data.BossData.Count; i++) {
                    switch (i) {
                        case 0: GameManager.BossCentaurKilled = data.BossData[i]; break;
                        case 1: GameManager.BossRidgeKilled = data.BossData[i]; break;
                        case 2: GameManager.BossMonasteryKilled = data.BossData[i]; break;
                        case 3: GameManager.BossFinalKilled = data.BossData[i]; break;
                    }
                }

                // Same positional order and rules as the killed-boss flags above.
                for (int i = 0; i < data.BossDmgData.Count; i++) {
                    switch (i) {
                        case 0: GameManager.BossCentaurNoDamage = data.BossDmgData[i]; break;
                        case 1: GameManager.BossRidgeNoDamage = data.BossDmgData[i]; break;
                        case 2: GameManager.BossMonasteryNoDamage = data.BossDmgData[i]; break;
                        case 3: GameManager.BossFinalNoDamage = data.BossDmgData[i]; break;
                    }
                }

                // Every room's objects, extras and interactables are reset before the saved room
                // is entered.
                foreach (Room r in RoomManager.instance.rooms) {
                    r.ResetRoomObjects();
                    r.ResetRoomExtras();
                    r.ResetInteractables();
                }
                // Entered only after the player's position and all rooms have been prepared.
                RoomManager.instance.ChangeRoomTo(data.RoomID, true, true);
                Rect worldCollider = p.worldCollider;
                // If the player's collider does not touch ground at the saved point,
                // GroundCreature is applied to the player; otherwise the position is replaced by
                // the result of ShuntAboveGround.
                if (!Collision.CollisionWithGround(worldCollider))
                    Collision.GroundCreature(p, -1);
                else p.Position = Collision.ShuntAboveGround(p.worldCollider, 0);
            }
        }
        #region Load bosses and pickups data
        /// <summary>
        /// Copies the five saved timer parts back into SpeedRun, matching the fields WriteData read
        /// from.
        /// </summary>
        public void LoadTimeData(TimeData Time) {
            SpeedRun.frames = Time.frames;
            SpeedRun.milliseconds = Time.milliseconds;
            SpeedRun.seconds = Time.seconds;
            SpeedRun.minutes = Time.minutes;
            SpeedRun.hours = Time.hours;
        }

        /// <summary>
        /// For each saved entry, finds the room by ID and sets the first lever there with the
        /// matching ID, then calls its Reset. An entry is skipped if its room is not found or if no
        /// lever in that room has the saved ID.
        /// </summary>
        public void LoadLeverData(List<LeverData> leverData) {

            foreach (LeverData ld in leverData) {
                Room r = RoomManager.instance.getRoomWithID(ld.leverRoom);
                if (r != null) {
                    foreach (Lever l in r.extraObjects.OfType<Lever>()) {
                        if (l.ID == ld.leverID) {
                            l.toggled = ld.toggled;
                            l.Reset();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calls GameManager.ResetUniquePickups first, then replays each saved flag through
        /// GivePickupReward. For example, Data3 true gives health pickup 3 and Data13 true gives
        /// stamina pickup 3. HP and STM are then filled to the new maximums.
        /// </summary>
        public void LoadPickupData(PickupData dataToLoad) {
            GameManager.ResetUniquePickups();
            if (dataToLoad.Data1 == true) {
                GivePickupReward(1, true);
            }
            if (dataToLoad.Data2 == true) {
                GivePickupReward(2, true);
            }
            if (dataToLoad.Data3 == true) {
                GivePickupReward(3, true);
            }
            if (dataToLoad.Data4 == true) {
                GivePickupReward(4, true);
            }
            if (dataToLoad.Data5 == true) {
                GivePickupReward(5, true);
            }
            if (dataToLoad.Data6 == true) {
                GivePickupReward(6, true);
            }
            if (dataToLoad.Data7 == true) {
                GivePickupReward(7, true);
            }
            if (dataToLoad.Data8 == true) {
                GivePickupReward(8, true);
            }
            if (dataToLoad.Data9 == true) {
                GivePickupReward(9, true);
            }
            if (dataToLoad.Data10 == true) {
                GivePickupReward(10, true);
            }
            if (dataToLoad.Data11 == true) {
                GivePickupReward(1, false);
            }
            if (dataToLoad.Data12 == true) {
                GivePickupReward(2, false);
            }
            if (dataToLoad.Data13 == true) {
                GivePickupReward(3, false);
            }
            if (dataToLoad.Data14 == true) {
                GivePickupReward(4, false);
            }
            if (dataToLoad.Data15 == true) {
                GivePickupReward(5, false);
            }
            if (dataToLoad.Data16 == true) {
                GivePickupReward(6, false);
            }
            if (dataToLoad.Data17 == true) {
                GivePickupReward(7, false);
            }
            if (dataToLoad.Data18 == true) {
                GivePickupReward(8, false);
            }
            if (dataToLoad.Data19 == true) {
                GivePickupReward(9, false);
            }
            if (dataToLoad.Data20 == true) {
                GivePickupReward(10, false);
            }
            GameManager.GetPlayer().HP = GameManager.GetPlayer().maxHP;
            GameManager.GetPlayer().STM = GameManager.GetPlayer().maxSTM;
        }
        /// <summary>
        /// Marks the pickup as taken and adds its reward to maxHP or maxSTM. With a reward of 2 and
        /// a maxHP of 10, maxHP becomes 12. An ID with no matching pickup changes nothing.
        /// </summary>
        private void GivePickupReward(byte id, bool rewardIsHP) {
            if (rewardIsHP) {
                if (GameManager.GetHealthPickupByID(id) != null) {
                    GameManager.GetHealthPickupByID(id).pickedUp = true;
                    GameManager.GetPlayer().maxHP += GameManager.GetHealthPickupByID(id).reward;
                }
            } else {
                if (GameManager.GetStaminaPickupByID(id) != null) {
                    GameManager.GetStaminaPickupByID(id).pickedUp = true;
                    GameManager.GetPlayer().maxSTM += GameManager.GetStaminaPickupByID(id).reward;
                }
            }
        }
        #endregion
        /// <summary>
        /// True only when both the folder and the current slot's file exist.
        /// </summary>
        public bool fileExists() {
            if (!Directory.Exists(savePath)) return false;
            if (!File.Exists(Path.Combine(savePath, saveName))) return false;
            return true;
        }
        /// <summary>
        /// Checks another slot without switching to it: the current saveName is kept, replaced by
        /// SetSaveSlot, and put back on each of the three return paths.
        /// </summary>
        public bool fileExists(int slot) {
            string addtTorefRestore = saveName;
            SetSaveSlot(slot);
            if (!Directory.Exists(savePath)) {
                saveName = addtTorefRestore;
                return false;
            }
            if (!File.Exists(Path.Combine(savePath, saveName))) {
                saveName = addtTorefRestore;
                return false;
            }
            saveName = addtTorefRestore;
            return true;
        }

        #region Save Data Structure
        /// <summary>
        /// XMLSave writes this as a whole and XMLLoad reads it back. Subs uses the
        /// name:count:visible format, and BossData and BossDmgData use the fixed boss order from
        /// WriteData. RoomID is a byte, so it holds values from 0 to 255.
        /// </summary>
        public struct SaveData {
            public byte RoomID;
            public int PlayerPositionX;
            public int PlayerPositionY;
            public int KillCount;
            public int PropsDestroyed;
            public int Gold;
            public int GoldSpend;
            public int GoldAllTime;
            public int TimesSaved;
            public int TimesDied;

            public bool FirstTimeAtCentral;
            public bool TalkedToAbilityShop;
            public bool TalkedToItemShop;

            public List<string> KilledEnemies;
            public List<string> KilledUniqueEnemies;
            public List<string> TriggeredTriggers;
            public List<string> CollectedChests;
            public List<string> VisitedSaveRooms;
            public List<string> Subs;
            public string CurrentSub;
            public List<bool> BossData;
            public List<bool> BossDmgData;
            public List<LeverData> Levers;
            public List<VisitedRoom> MapData;

            public PlayerPowerups PowerUps;
            public PickupData Pickups;
            public TimeData Time;
        }
        #endregion
    }
}
