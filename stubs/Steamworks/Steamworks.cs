// Stand-in for Steamworks.NET and the Steam client, which no package registry here serves.
// It plays a running Steam client with one local user (id 76561197960265729): Init succeeds,
// and achievements unlocked through SetAchievement are kept by StoreStats in
// steam_achievements.txt beside the game, one name a line, which Init reads back.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
    }

    public enum ENotificationPosition
    {
        k_EPositionTopLeft,
        k_EPositionTopRight,
        k_EPositionBottomLeft,
        k_EPositionBottomRight,
    }

    public static class SteamAPI
    {
        public static bool RestartAppIfNecessary(AppId_t appId) { return false; }

        public static bool Init()
        {
            SteamUserStats.unlocked.Clear();
            if (File.Exists(SteamUserStats.StatsFile))
                SteamUserStats.unlocked.UnionWith(File.ReadAllLines(SteamUserStats.StatsFile));
            return true;
        }

        public static void Shutdown() { }

        public static void RunCallbacks() { }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return new CSteamID { m_SteamID = 76561197960265729UL }; }
    }

    public static class SteamUtils
    {
        public static void SetOverlayNotificationPosition(ENotificationPosition position) { }
    }

    public static class SteamUserStats
    {
        public static string StatsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "steam_achievements.txt");
        internal static readonly HashSet<string> unlocked = new HashSet<string>();

        public static bool GetAchievement(string name, out bool achieved)
        {
            achieved = unlocked.Contains(name);
            return true;
        }

        public static bool SetAchievement(string name)
        {
            unlocked.Add(name);
            return true;
        }

        public static bool StoreStats()
        {
            File.WriteAllLines(StatsFile, unlocked);
            return true;
        }
    }
}
