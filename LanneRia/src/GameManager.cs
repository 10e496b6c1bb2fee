/*
 * Holds the game's global state in one shared instance plus static flags, counters and lists of
 * string keys that other code reads and writes directly. Static helpers reach through the instance
 * to the player, UI, game and pickups, so SetPlayer, SetGameUI, the game field and
 * InitializePickups must be set before Reset, AddGold, CheckHPES or FinalBossKilled run. Gold
 * changes go through SetGold or AddGold, which clamp it to 0..999 with CheckGold. Progress
 * counters and checks add achievement names to SteamManager.AchievementQueue once thresholds are
 * met. FinalBossKilled changes room, saves at that room's checkpoint, sets the credits flag and
 * calls the game's full reset.
 */
using System;
using System.Collections.Generic;
using LanneRia.GameObjects;
using System.Linq;
using LanneRia.Colliders;
using Microsoft.Xna.Framework;


namespace LanneRia{
// Game manager singleton
	public sealed class GameManager{
	
		/// <summary>
		/// Built once during static initialization; its private constructor also assigns the static
		/// fields, so the static lists exist as soon as the class is first used.
		/// </summary>
		public static GameManager instance = new GameManager();

		/// <summary>
		/// Forwards to the game object, so reading or writing it throws until game is assigned.
		/// </summary>
		public static GameStatus GameState{
			get{ return instance.game.GameState; }
			set{ instance.game.GameState = value; }
		}

		// General bools :(
		public static bool pause {get;set;}
		public static bool shopping {get;set;}
		public static bool lockedRoom {get;set;}
		public static bool showTime {get;set;}
		public static bool CartoonLook {get;set;}
		
		// Boss fight bools
		public static bool BossCentaurKilled = false;
		public static bool BossCentaurNoDamage = false;

		public static bool BossRidgeKilled = false;
		public static bool BossRidgeNoDamage = false;

		public static bool BossMonasteryKilled = false;
		public static bool BossMonasteryNoDamage = false;

		public static bool BossFinalKilled = false;
		public static bool BossFinalNoDamage = false;

		public static bool GoToCredits = false;
		public static bool FirstTimeAtCentral = true;

		// Options
		public static bool ImmortalEnemies = false;
		public static bool ShowDemHealths = true;

		// Random bools
		public static bool TalkedToAbilityShop = false;
		public static bool TalkedToItemShop = false;

		// Camera Ultra culling
		public static bool UseCuller = false;
		
		/// <summary>
		/// Set by UltraFlash to a frame count, 24 by default.
		/// </summary>
		public int super_move_pause;
		public Game1 game;

		private float Gravity = 0.5f;
		private LanneRia.GameObjects.Player Player;
		private LanneRia.GameObjects.GameUI gameUI;
		/// <summary>
		/// Defaults behind the NewGameRoomID and NewGameStartPosition properties.
		/// </summary>
		private byte newGameRoomID = 25;
		private Vector2 newGameStartPos = new Vector2(140, 673);

		public bool lowQ = false;
		public int QuickSwapStyle = 1;

		/// <summary>
		/// Keys of world objects already used up; Reset clears these lists rather than replacing
		/// them, so references kept elsewhere stay valid.
		/// </summary>
		public static List<string> CollectedChests;
		public static List<string> KilledUniqueEnemies;
		public static List<string> KilledEnemies;
		public static List<string> TriggeredUniqueTriggers;
		public static List<string> VisitedSaveRooms;

		// Stats
		public static int KillCount = 0;
		public static int TimesSaved = 0;
		public static int Gold = 0;
		public static int GoldSpend = 0;
		public static int GoldAllTime = 0;
		public static int PropsDestroyed = 0;
		public static int SaveRoomCount = 0;
		public static int TimesDied = 0;

		// UniquePickups
		public List<GameObject> pickups;
		
		
		private GameManager(){
			GoldAllTime = Gold = GoldSpend = 0;
			pause = lockedRoom = shopping = false;
			Gravity = 0.5f;

			CollectedChests = new List<string> { };
			KilledUniqueEnemies = new List<string> { };
			KilledEnemies = new List<string> { };
			TriggeredUniqueTriggers = new List<string> { };
			VisitedSaveRooms = new List<string> { };

			KillCount = 0;
			TimesSaved = 0;
			TimesDied = 0;
			PropsDestroyed = 0;
			
			UseCuller = false;
			newGameRoomID = 25;
			
			// The constructor runs before instance is assigned, so this setter sees null and does
			// nothing; newGameStartPos keeps its field initializer value, which is the same
			// vector.
			NewGameStartPosition = new Vector2(140, 673);

			lowQ = false;
			QuickSwapStyle = 1;
			GoToCredits = false;
			FirstTimeAtCentral = true;

			CartoonLook = false;

			ShowDemHealths = true;
			ImmortalEnemies = false;

			TalkedToAbilityShop = false;
			TalkedToItemShop = false;

		}
		
		/// <summary>
		/// Restores a fresh run in place. It needs the player, UI and pickups to be set, and it
		/// ends the current attack before the player is moved back to the start position.
		/// </summary>
		public static void Reset()
		{
			ResetLevers();
			GetPlayer().attackProcessor.EndAttack(true);	// Resets the animation state
			GetPlayer().Position = NewGameStartPosition;	// Start position is the Games beginning chamber
			GetPlayer().facingRight = true;				// Reset the player's facing direction to the right
			GetPlayer().powerups.Reset();					// Remove all powerups
			// Chained assignment runs right to left: maxHP takes startingHP, then HP takes the new
			// maxHP.
			GetPlayer().HP = GetPlayer().maxHP = GetPlayer().startingHP;		// Reset maxHP
			GetPlayer().STM = GetPlayer().maxSTM = GetPlayer().startingSTM;	// Reset maxSTM
			GetPlayer().InitSubs();						// Reset Subs to initial values
			GetPlayer().GetLantern().Deactivate();		// Deactivate the lantern
			TalkedToAbilityShop = false;
			TalkedToItemShop = false;

			KillCount = 0;
			PropsDestroyed = 0;
			TimesSaved = 0;
			TimesDied = 0;
			GoldSpend = GoldAllTime = 0;
			// Zeroes the UI's temporary gold value before SetGold(0), which also clamps Gold
			// through CheckGold.
			instance.gameUI.SetGoldTemp = 0;
			SetGold(0);

			KilledEnemies.Clear();
			KilledUniqueEnemies.Clear();
	
			TriggeredUniqueTriggers.Clear();
			CollectedChests.Clear();
			VisitedSaveRooms.Clear();
			// Needs InitializePickups to have run, since it iterates instance.pickups.
			ResetUniquePickups();
			
			BossFinalKilled = BossMonasteryKilled = BossRidgeKilled = BossCentaurKilled = false;
			FirstTimeAtCentral = true;
			
			GetGameUI().Reset();
			// Runs after the player has been moved so the camera uses the new position.
			Camera.UpdatePosition();
		}

// UniquePickups	
		public void InitializePickups(){
			pickups = new List<GameObject>();
			for (int i = 0; i < 10; i++){
				UniquePickup pu = new UniquePickup(new Vector2(-1000, -1000), 20, 25, Color.Red, 1, true);
				// Offset by one so IDs run 1..10; an ID of 0 matches no pickup.
				pu.ID = (byte)(i + 1);
				pickups.Add(pu);
				UniquePickup npu = new UniquePickup(new Vector2(-1000, -1000), 20, 25, Color.Green, 10, false);
				npu.ID = (byte)(i + 1);
				pickups.Add(npu);
			}
				
		}
		
		/// <summary>
		/// Linear search that returns the first match or null. The foreach casts every element to
		/// UniquePickup, so pickups must hold only that type.
		/// </summary>
		public static UniquePickup GetHealthPickupByID(byte ID){
			foreach (UniquePickup pu in instance.pickups){
				if (pu.ID == ID && pu.givesHP) return pu;
			}
			return null;
		}
		public static UniquePickup GetStaminaPickupByID(byte ID){
			foreach (UniquePickup pu in instance.pickups){
				if (pu.ID == ID && !pu.givesHP) return pu;
			}
			return null;
		}
		public static void ResetUniquePickups(){
			foreach (UniquePickup up in instance.pickups){
				up.Reset();
			}
		}

		/// <summary>
		/// Visits the extra objects of every room and resets only those that are Lever instances.
		/// </summary>
		public static void ResetLevers()
		{
			foreach (Room r in RoomManager.instance.rooms)
			{
				foreach (Lever l in r.extraObjects.OfType<Lever>())
				{
					l.LeverReset();
				}
			}
		}
		
		/// <summary>
		/// Returns null until SetPlayer has been called.
		/// </summary>
		public static Player GetPlayer(){
			if (instance.Player != null){
				return instance.Player;
			}
			return null;
		}

		public static void SetPlayer(Player player){
			GameManager.instance.Player = player;
		}

		public static int GetGold()
		{
			return Gold;
		}

		public static void SetGold(int value)
		{
			Gold = value;

			CheckGold();
		}

		/// <summary>
		/// A negative amount adds its magnitude to GoldSpend, while zero or more adds to
		/// GoldAllTime. For example, with Gold at 995, AddGold(10) gives 1005, which CheckGold cuts
		/// to 999, and GoldAllTime still rises by 10. Once GoldAllTime reaches 999, "Scrooge" is
		/// queued again on each later gain.
		/// </summary>
		public static void AddGold(int amount)
		{
			Gold += amount;
			if (amount < 0)
			{
				GoldSpend += Math.Abs(amount);
			}
			else
			{
				GoldAllTime += amount;
				if (GoldAllTime >= 999)
				{
					SteamManager.AchievementQueue.Add("Scrooge");
				}
			}

			// Sets the UI's drawGold value to 180 on every change.
			instance.gameUI.drawGold = 180;

			CheckGold();
		}

		/// <summary>
		/// Keeps Gold within 0..999; for example -5 becomes 0 and 1200 becomes 999.
		/// </summary>
		public static void CheckGold()
		{
			if (Gold > 999)
			{
				Gold = 999;
			}
			else if (Gold < 0)
			{
				Gold = 0;
			}
		}

		/// <summary>
		/// Only compares the price with current Gold; it does not deduct anything.
		/// </summary>
		public static bool CheckIfCanBuy(int price)
		{
			return Gold >= price;
		}

		public static GameUI GetGameUI(){
			if (instance.gameUI != null){
				return instance.gameUI;
			}
			return null;
		}

		public static void SetGameUI(GameUI gameUI){
			GameManager.instance.gameUI = gameUI;
		}

		public static float GetGravity(){
			return instance.Gravity;
		}
		
		/// <summary>
		/// Falls back to the same default vector while instance is null.
		/// </summary>
		public static Vector2 NewGameStartPosition{
			get{
				if (instance != null){
					return instance.newGameStartPos;
				}
				return new Vector2(140, 673);
			}
			set{
				if (instance != null){
					instance.newGameStartPos = value;
				}
			}
		}
		
		public static byte NewGameRoomID{
			get{
				if (instance != null){
					return instance.newGameRoomID;
				}
				// This fallback of 1 differs from the field default of 25.
				return 1;
			}
			set{
				if (instance != null){
					instance.newGameRoomID = value;
				}
			}
		}

		/// <summary>
		/// True while either the fade-to-black or the fade-in flag on the game is set.
		/// </summary>
		public static bool Fading(){
			if (instance.game.fadeToBlack || instance.game.doFadeIn) return true;
			return false;
		}

		public static void UltraFlash(int frames = 24)
		{
			instance.super_move_pause = frames; 
		}
		
		/// <summary>
		/// From the 50th destroyed prop on, the achievement is queued on every call.
		/// </summary>
		public static void PropDestroyed()
		{
			PropsDestroyed++;
			if (PropsDestroyed >= 50)
			{
				SteamManager.AchievementQueue.Add("PropDestroy");
			}
		}

		/// <summary>
		/// From the 200th kill on, the achievement is queued on every call.
		/// </summary>
		public static void EnemyKilled()
		{
			KillCount++;
			if (KillCount >= 200)
			{
				SteamManager.AchievementQueue.Add("BloodBath");
			}
		}

		/// <summary>
		/// Checks 16 ability groups. Each owned one queues its own achievement, and any missing one
		/// clears full, so "SkillAll" is queued only when all 16 are owned.
		/// </summary>
		public static void CheckPowerups()
		{
			bool full = true;
			Player p = GetPlayer();

			if (p.powerups.AirDash)
			{
				SteamManager.AchievementQueue.Add("SkillAirDash");
			}
			else
			{
				full = false;
			}

			if (p.powerups.DashLight)
			{
				SteamManager.AchievementQueue.Add("SkillDashLight");
			}
			else
			{
				full = false;
			}

			if (p.powerups.DashHeavy)
			{
				SteamManager.AchievementQueue.Add("SkillDashHeavy");
			}
			else
			{
				full = false;
			}

			if (p.powerups.GroundPound)
			{
				SteamManager.AchievementQueue.Add("SkillGP");
			}
			else
			{
				full = false;
			}

			if (p.powerups.DoubleJump)
			{
				SteamManager.AchievementQueue.Add("SkillDJ");
			}
			else
			{
				full = false;
			}

			// Either water ability is enough for this one.
			if (p.powerups.WaterBreath || p.powerups.WaterWalk)
			{
				SteamManager.AchievementQueue.Add("SkillAqua");
			}
			else
			{
				full = false;
			}

			if (p.powerups.Hammer)
			{
				SteamManager.AchievementQueue.Add("SkillHammer");
			}
			else
			{
				full = false;
			}

			if (p.powerups.HammerCombo)
			{
				SteamManager.AchievementQueue.Add("SkillHammerCombo");
			}
			else
			{
				full = false;
			}

			if (p.powerups.HammerAir)
			{
				SteamManager.AchievementQueue.Add("SkillHammerAir");
			}
			else
			{
				full = false;
			}

			if (p.powerups.Spear)
			{
				SteamManager.AchievementQueue.Add("SkillSpear");
			}
			else
			{
				full = false;
			}

			if (p.powerups.SpearRekka)
			{
				SteamManager.AchievementQueue.Add("SkillRekka");
			}
			else
			{
				full = false;
			}

			if (p.powerups.DiveKick)
			{
				SteamManager.AchievementQueue.Add("SkillKick");
			}
			else
			{
				full = false;
			}

			if (p.powerups.DiveKickUber)
			{
				SteamManager.AchievementQueue.Add("SkillKickUber");
			}
			else
			{
				full = false;
			}

			if (p.powerups.Uppercut)
			{
				SteamManager.AchievementQueue.Add("SkillUppercut");
			}
			else
			{
				full = false;
			}

			if (p.powerups.UpperSmash)
			{
				SteamManager.AchievementQueue.Add("SkillUppersmash");
			}
			else
			{
				full = false;
			}

			if (p.powerups.DemonEyes)
			{
				SteamManager.AchievementQueue.Add("SkillDemonEyes");
			}
			else
			{
				full = false;
			}

			if (full)
			{
				SteamManager.AchievementQueue.Add("SkillAll");
			}
		}

		/// <summary>
		/// hp and es become true when at least one pickup of that kind is collected; allHP and
		/// allES stay true only if none of that kind is left. With an empty list, both "All"
		/// achievements would be queued.
		/// </summary>
		public static void CheckHPES()
		{
			bool hp = false;
			bool es = false;

			bool allHP = true, allES = true;

			foreach (UniquePickup pu in instance.pickups)
			{
				if (pu.givesHP)
				{
					if (pu.pickedUp)
					{
						hp = true;
					}
					else
					{
						allHP = false;
					}
				}
				else
				{
					if (pu.pickedUp)
					{
						es = true;
					}
					else
					{
						allES = false;
					}
				}
			}

			if (hp)
			{
				SteamManager.AchievementQueue.Add("FirstHP");
			}

			if (es)
			{
				SteamManager.AchievementQueue.Add("FirstES");
			}

			if (allHP)
			{
				SteamManager.AchievementQueue.Add("AllHP");
			}

			if (allES)
			{
				SteamManager.AchievementQueue.Add("AllES");
			}
		}

		/// <summary>
		/// Adds to the current room only, and only when the object is non-null.
		/// </summary>
		public static void AddExtraObject(GameObject extraObject)
		{
			if (extraObject != null && extraObject != null)
			{
				RoomManager.instance.currentRoom.extraObjects.Add(extraObject);
			}
		}

		/// <summary>
		/// The room change comes first, so the checkpoint search below looks at the new room's
		/// interactable objects.
		/// </summary>
		public static void FinalBossKilled()
		{
			RoomManager.instance.ChangeRoomTo(36, true, false, false);
			
			SteamManager.AchievementQueue.Add("Finished");
			if (!GetPlayer().powerups.Hammer)
			{
				SteamManager.AchievementQueue.Add("BanHammer");
			}

			if (TimesSaved <= 0)
			{
				SteamManager.AchievementQueue.Add("BanCat");
			}

			if (TimesDied <= 0)
			{
				SteamManager.AchievementQueue.Add("NoDead");
			}

			// Reads the minutes counter only; 60 minutes or less qualifies.
			if (SpeedRun.minutes <= 60)
			{
				SteamManager.AchievementQueue.Add("SpeedDemon");
			}

			// Move the player to the last standing place he did and save the game there - to be safe
			foreach (Checkpoint c in RoomManager.instance.currentRoom.interactableObjects.OfType<Checkpoint>())
			{
				// Centres the player horizontally on the checkpoint and puts the player's feet at
				// its bottom, then grounds the player and pushes them above the floor.
				GetPlayer().Position.X = c.collider.getCenter.X - (GetPlayer().GetWidth / 2);
				GetPlayer().Position.Y = c.collider.getBottom - GetPlayer().GetHeight;
				LanneRia.Colliders.Collision.GroundCreature(GetPlayer(), -1);
				LanneRia.Colliders.Collision.ShuntAboveGround(GetPlayer());

				BossFinalKilled = true;
				// Saves with Y one unit above the settled position.
				SaveGame.instance.WriteData(new Vector2(GetPlayer().Position.X, GetPlayer().Position.Y - 1));
				break;
			}

			// Set before the reset runs, so the flag is already true when BigBadReset executes.
			GoToCredits = true;

			// restart la game
			instance.game.BigBadReset();
		}
	}
}
