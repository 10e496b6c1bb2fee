/*
 * Drives the shared fixture's running Game1 frame by frame to check the checkpoint save, the death
 * count, the speed-run timer, the monastery boss heart and the area map. Each test starts a fresh
 * game through StartNewGame, directly or via EnterTheMonasteryBossRoom, but static state such as
 * GameManager flags persists across tests. SaveAtCheckpoint calls the checkpoint's non-public
 * Interaction by reflection. Tests that open the save dialogue close it with StopText, and the
 * area map test turns its flag back off, so the next test does not inherit them.
 */
using System.Linq;
using System.Reflection;
using LanneRia.GameObjects;
using Xunit;

namespace LanneRia.Tests
{
    /// <summary>
    /// The checkpoint, the death count, the speed-run timer, the monastery boss flag and
    /// achievement and the area map, each through the running game.
    /// </summary>
    [Collection("game")]
    public class JoinTests
    {
        readonly GameFixture fixture;
        public JoinTests(GameFixture fixture) { this.fixture = fixture; }

        // What pressing Up inside the checkpoint does.
        static void SaveAtCheckpoint()
        {
            // Single throws unless the current room holds exactly one Checkpoint, so this is only
            // called right after a new game starts.
            var checkpoint = RoomManager.instance.currentRoom.interactableObjects.OfType<Checkpoint>().Single();
            typeof(InteractableObject).GetMethod("Interaction", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(checkpoint, null);
        }

        [Fact]
        public void SavingAtACheckpointShowsTheDialogueAfterTheFadeAndThenLetsThePlayerGoOn()
        {
            fixture.StartNewGame();
            SaveAtCheckpoint();

            // The dialogue only counts as shown after the fade, which is why alpha must already be
            // 0 once it is active.
            Assert.True(fixture.RunUntil(() => DialogueBox.Active, 600));
            Assert.Equal(0, fixture.Game.alpha);
            DialogueBox.StopText();
            // Two frames let the close take effect before the pause flag is checked.
            fixture.Frames(2);
            Assert.False(GameManager.pause);
        }

        [Fact]
        public void AFinalDeathIsCountedKeptThroughTheRespawnAndSaved()
        {
            fixture.StartNewGame();
            var player = GameManager.GetPlayer();

            // While Immortal, Die must not count, so TimesDied stays 0 until the status wears off.
            player.AddStatus(Status.Immortal, 600);
            player.Die();
            Assert.Equal(0, GameManager.TimesDied);
            Assert.True(fixture.RunUntil(() => !StatusEffect.HasStatus(Status.Immortal, player), 60));
            player.Die();
            Assert.Equal(1, GameManager.TimesDied);

            // The count must survive the whole respawn, checked once the player is alive and the
            // fade block is clear.
            Assert.True(fixture.RunUntil(() => player.stateGen == CreatureStateGen.alive && FadeBlock.alpha == 0, 2000));
            Assert.Equal(1, GameManager.TimesDied);
            SaveAtCheckpoint();
            // Rereading the save file makes the next assertion check the stored count, not the
            // in-memory one.
            SaveGame.instance.ReadData();
            Assert.Equal(1, SaveGame.instance.data.TimesDied);
            Assert.True(fixture.RunUntil(() => DialogueBox.Active, 600));
            DialogueBox.StopText();
        }

        [Fact]
        public void TheSpeedRunTimerStopsWhileADialogueIsOpen()
        {
            fixture.StartNewGame();
            SaveAtCheckpoint();
            Assert.True(fixture.RunUntil(() => DialogueBox.Active, 600));
            // Thirty frames with the dialogue open leave the time unchanged, and thirty more after
            // closing it must move it.
            var time = SpeedRun.GetTime();
            fixture.Frames(30);
            Assert.Equal(time, SpeedRun.GetTime());

            DialogueBox.StopText();
            fixture.Frames(30);
            Assert.NotEqual(time, SpeedRun.GetTime());
        }

        // A new game, then the monastery boss room; its heart.
        MonBossHeart EnterTheMonasteryBossRoom()
        {
            fixture.StartNewGame();
            RoomManager.instance.ChangeRoomTo(71, true);
            fixture.Frames(2);
            return RoomManager.instance.currentRoom.extraObjects.OfType<MonBossHeart>().Single();
        }

        [Fact]
        public void TheMonasteryHeartsDeathSetsOnlyTheMonasteryBossFlag()
        {
            var heart = EnterTheMonasteryBossRoom();

            heart.Die();

            Assert.True(GameManager.BossMonasteryKilled);
            Assert.False(GameManager.BossRidgeKilled);
        }

        [Fact]
        public void TheMonasteryBossBarFadingOutUnlocksTheMonasteryAchievement()
        {
            var heart = EnterTheMonasteryBossRoom();
            // Losing one HP triggers the heart, which is awaited before it dies so the boss bar is
            // up and can fade out.
            heart.HP--;
            Assert.True(fixture.RunUntil(() => heart.triggered, 60));

            heart.Die();

            // The bar has faded once GetBoss returns null; one more frame passes before the
            // achievement is read.
            Assert.True(fixture.RunUntil(() => GameManager.GetGameUI().GetBoss() == null, 300));
            fixture.Frames(1);
            Steamworks.SteamUserStats.GetAchievement("Monastery", out bool unlocked);
            Assert.True(unlocked);
        }

        [Fact]
        public void TheAreaMapDrawsTheCurrentRoomOnceRevealed()
        {
            fixture.StartNewGame();
            AreaMapHandler.PartlyVisible = true;
            fixture.Frames(10);

            // A new game starts in room 0, so the map's current room must be that one.
            Assert.Equal(0, AreaMapHandler.currentRoom.roomID);
            Assert.True(AreaMapHandler.partlyVisible > 0);
            AreaMapHandler.PartlyVisible = false;
        }
    }
}
