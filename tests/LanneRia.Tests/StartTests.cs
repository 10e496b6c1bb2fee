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
            Assert.True(fixture.RunUntil(() => fixture.Game.GameState == GameStatus.menu));
            Assert.Equal(7, RoomManager.instance.rooms.Count);
            Assert.True(File.Exists("Content/Data/LanneRiaSettings.data"));
            Assert.True(File.Exists("Content/Data/LanneRiaKeybindings.data"));
        }
    }
}
