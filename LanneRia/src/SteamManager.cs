using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using System.IO;

namespace LanneRia
{
    public static class SteamManager
    {
        /// <summary>
        /// When true, Initialize, Shutdown and Update return at once and no Steam call is made from
        /// them; Start still calls into Steam.
        /// </summary>
        private static bool NoRequiredSteamFilesRemoveThisBeforeShipping = false; // set to false when building

        // Steam application id of the game
        private const uint SteamAppId = 0u;

        public static bool IsSteamRunning { get; private set; }
        public static Platform CurrentPlatform { get; private set; }
        public static string UserID { get; private set; }
        /// <summary>
        /// List of Steamworks.NET achievements to check and (if needed) unlock on update.
        /// </summary>
        public static List<string> AchievementQueue = new List<string>();

        /// <summary>
        /// Checks that the game was started through Steam and restarts it through the client if not.
        /// 
        /// This should be called from the main entry point (Game1.cs).
        /// </summary>
        /// <param name="game">A Game instance, to see if we should kill ourself.</param>
        public static void Start(Game1 game)
        {
            // Reset before any Steam call so a failed or skipped Initialize leaves IsSteamRunning
            // false and UserID empty rather than stale.
            IsSteamRunning = false;
            UserID = "";
            CurrentPlatform = RunningPlatform();

            var dir = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                // Restart through the Steam client if the game wasn't started by it
                if (SteamAPI.RestartAppIfNecessary(new AppId_t(SteamAppId)))
                {
                    System.Console.WriteLine("Game wasn't started by Steam-client. Restarting.");
                    game.Exit();
                };

            }
            catch (DllNotFoundException e) // We catch this exception here, as it will be the first occurence of it.
            {
                Console.WriteLine("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e);
                game.Exit();
            }
        }
        /// <summary>
        /// Steam Manager initialize with client.
        /// </summary>
        /// <param name="game">A Game instance, to see if we should kill ourself.</param>
        public static void Initialize(Game1 game)
        {
            if (NoRequiredSteamFilesRemoveThisBeforeShipping) { return; }
            // SteamAPI.Init() initializes the Steamworks API. 

            try { if (SteamAPI.Init())
            {
                // Retrieve user information
                IsSteamRunning = true;
                // UserID stays empty unless Init succeeds; callers should not assume it is set.
                var steamId = SteamUser.GetSteamID();
                UserID = steamId.m_SteamID.ToString();

                SteamUtils.SetOverlayNotificationPosition(ENotificationPosition.k_EPositionBottomRight);
                }
            else
            {
                System.Console.WriteLine("SteamAPI.Init() failed!");
            }
        }
            catch (DllNotFoundException e)
            {
                Console.WriteLine(e);
                game.Exit();
            }
        }
        /// <summary>
        /// Steamworks shutdown. 
        ///
        /// This should be called on Game.Exit so that the game closes cleanly.
        /// </summary>
        public static void Shutdown()
        {
            if (NoRequiredSteamFilesRemoveThisBeforeShipping) { return; }
            // Free Steam client from Memory
            SteamAPI.Shutdown();
        }
        /// <summary>
        /// Update manager. This should be called in Game.Update.
        /// This also checks pending achievements and unlocks them if necessary.
        /// </summary>
        public static void Update()
        {
            if (NoRequiredSteamFilesRemoveThisBeforeShipping) { return; }
            // Run any registered Steam Client API callbacks
            if (IsSteamRunning)
            {
                // Callbacks and achievements only run after a successful Init; calling Steam
                // before that would fail.
                SteamAPI.RunCallbacks();
                CheckAchievements();
            }
        }

        /// <summary>
        /// This is the function that parses the AchievementQueue strings
        /// to check for, and unlock achievements.
        ///
        /// This function is called from manager Update.
        /// </summary>
        static void CheckAchievements()
        {
            if (AchievementQueue.Count <= 0)
                return;

            // With debugging enabled queued achievements are discarded, not kept for later, so
            // nothing unlocks during debug sessions.
            if (Debug.debuggingEnabled)
            {
                AchievementQueue.Clear();
                return;
            }

            // Check queued achievements
            if (AchievementQueue.Count > 0)
            {
                // Walks the queue backwards; the queue is cleared afterwards, so every entry is
                // tried exactly once whether or not it was already unlocked.
                for (int i = AchievementQueue.Count - 1; i >= 0; i--)
                {
                    var achievement = AchievementQueue[i];
                    bool ret;
                    // Already unlocked achievements are skipped so SetAchievement is only called
                    // for new ones.
                    SteamUserStats.GetAchievement(achievement, out ret);
                    var unlocked = ret;

                    if (!unlocked)
                    {
                        SteamUserStats.SetAchievement(achievement);
                    }
                }

                AchievementQueue.Clear();
            }

            // StoreStats runs only when the queue was not empty, since the empty case returned
            // early.
            SteamUserStats.StoreStats();
        }

        public static Platform RunningPlatform()
        {
            PlatformID p = Environment.OSVersion.Platform;
            switch (p)
            {
                case PlatformID.MacOSX:
                    return Platform.Mac;
                // Mono reports macOS as Unix, so the presence of the standard macOS top level
                // folders is used to tell it from Linux.
                case PlatformID.Unix:
                    // Non short-circuit & checks all four folders; the result is the same as &&
                    // here.
                    if (Directory.Exists("/Applications")
                        & Directory.Exists("/System")
                        & Directory.Exists("/Users")
                        & Directory.Exists("/Volumes"))
                        return Platform.Mac;
                    else
                        return Platform.Linux;
                default:
                    return Platform.Windows;
            }
        }
    }
}
