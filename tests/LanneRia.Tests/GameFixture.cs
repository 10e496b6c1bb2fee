using System;
using System.IO;
using Xunit;

namespace LanneRia.Tests
{
    /// <summary>
    /// One Game1 for the whole run, started as Program starts it, from the folder that holds
    /// Content/ and with no settings, saves or unlocked achievements, and stepped a frame at a time.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public Game1 Game;
        public bool ReachedTitle;

        public GameFixture()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            if (Directory.Exists("Content/Data"))
                Directory.Delete("Content/Data", true);
            File.Delete(Steamworks.SteamUserStats.StatsFile);
            Game = new Game1();
            Game.IsFixedTimeStep = false;
            Game.RunOneFrame();
            ReachedTitle = RunUntil(() => Game.GameState == GameStatus.menu);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.Tick();
        }

        /// <summary>
        /// Steps until the condition holds; false when it still does not after max frames.
        /// </summary>
        public bool RunUntil(Func<bool> condition, int max = 5000)
        {
            for (int i = 0; i < max && !condition(); i++)
                Game.Tick();
            return condition();
        }

        /// <summary>
        /// From the title, slot 1, as the intro's end starts it; steps until play begins.
        /// </summary>
        public void StartNewGame()
        {
            if (Game.GameState == GameStatus.game)
                Game.BigBadReset();
            Assert.True(RunUntil(() => Game.GameState == GameStatus.menu && Game.alpha == 0));
            SaveGame.instance.SetSaveSlot(1);
            Menu.instance.JustStartIt();
            Assert.True(RunUntil(() => Game.GameState == GameStatus.game && Game.alpha == 0));
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
