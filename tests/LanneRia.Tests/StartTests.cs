using Microsoft.Xna.Framework;
using System.IO;
using Xunit;

namespace LanneRia.Tests
{
    [Collection("game")]
    public class StartTests
    {
        readonly GameFixture fixture;
        public StartTests(GameFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void StartUpReachesTheTitleMenuWithTheRoomsLoaded()
        {
            // Start-up runs once inside the shared fixture, before any test.
            Assert.True(fixture.ReachedTitle);
            Assert.Equal(7, RoomManager.instance.rooms.Count);
            // Start-up writes the settings and keybinding files.
            Assert.True(File.Exists("Content/Data/LanneRiaSettings.data"));
            Assert.True(File.Exists("Content/Data/LanneRiaKeybindings.data"));
        }

        [Fact]
        public void NewGamePutsThePlayerAtTheSpawnOfTheStartRoomAndWritesTheSlot()
        {
            fixture.StartNewGame();

            Assert.Equal(36, RoomManager.instance.currentRoom.roomID);
            // The spawn point of r36_start.tmx; the player then settles on the floor below it.
            Assert.Equal(new Vector2(64, 192), GameManager.NewGameStartPosition);
            // Settling only moves the player vertically, so X stays at the spawn.
            Assert.Equal(64, GameManager.GetPlayer().Position.X);
            Assert.InRange(GameManager.GetPlayer().Position.Y, 192, 194);
            Assert.True(SaveGame.instance.fileExists());
            SaveGame.instance.ReadData();
            Assert.Equal(36, SaveGame.instance.data.RoomID);
        }

        [Fact]
        public void ThePlayerStandingInTheStartRoomStepsThroughItsIdleAnimation()
        {
            fixture.StartNewGame();
            var animator = GameManager.GetPlayer().Animator;
            // A frame index above 0 shows that the idle animation advances, not only that it was
            // picked.
            Assert.True(fixture.RunUntil(() => animator.currentAnim == animator.AnimationCache["idle"] && animator.GetFrameIndex > 0, 60));
        }
    }
}
