using System.Linq;
using LanneRia.GameObjects;
using Microsoft.Xna.Framework;
using Xunit;

namespace LanneRia.Tests
{
    /// <summary>
    /// The world as Game1's loader builds it from Content/Maps.
    /// </summary>
    [Collection("game")]
    public class WorldTests
    {
        readonly GameFixture fixture;
        public WorldTests(GameFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void EveryRoomLoadsAndEveryDoorFindsItsPartner()
        {
            var rooms = RoomManager.instance.rooms;

            Assert.Equal(new byte[] { 20, 35, 36, 37, 40, 53, 71 }, rooms.Select(r => r.roomID).OrderBy(id => id));
            var doors = rooms.SelectMany(r => r.doors).ToList();
            var doorways = rooms.SelectMany(r => r.interactableObjects.OfType<InteractableDoor>()).ToList();
            Assert.Equal(10, doors.Count);
            Assert.Equal(2, doorways.Count);
            Assert.All(doors, d => Assert.True(d.initialized, d.doorName + " to room " + d.doorLeadsToRoomWithID));
            Assert.All(doorways, d => Assert.True(d.initialized, d.doorName));
        }

        [Fact]
        public void TheArenaCreatesEveryKindOfItsGroups()
        {
            var room = RoomManager.instance.getRoomWithID(37);
            var kinds = room.roomObjects.Concat(room.extraObjects).Concat(room.interactableObjects).Select(o => o.GetType().Name).ToHashSet();

            Assert.Subset(kinds, new[] { "KittyCat", "EnemyTall", "EnemyShort", "EnemyBow", "EnemyAxeThrower", "EnemySpear", "EnemySpider",
                "EnemyEvilEye", "EnemyCreep", "EnemyBonehead", "EnemyBat", "EnemyWorm", "EnemyMageFire", "EnemyMageIce", "EnemyMagePoison",
                "EnemyHeavy", "EnemyHeavyRed", "EnemyHeavyHammer", "EnemyBearBig", "EnemyElk", "EnemyFish", "Hazard", "Mine",
                "BoneheadSpawner", "SiikaSpawner", "RapuSpawner", "Water", "BreakableFloor", "Lever", "MovingPlatform",
                "InteractableObjectReset", "InteractableObjectTrigger" }.ToHashSet());
            Assert.Single(room.interactableObjects.OfType<InteractableObjectTrigger>().Single().Ambushers);
            Assert.NotNull(room.extraObjects.OfType<MovingPlatform>().Single().lever1);
            Assert.Single(room.roomRain);
            Assert.Equal(2, DreamDojo.SpawnPoints.Count);
        }

        [Fact]
        public void APatrollingEnemyThatWalksOutThroughADoorTurnsBack()
        {
            fixture.StartNewGame();
            var door = RoomManager.instance.currentRoom.doors.Single(d => d.doorType == DoorType.right).doorCollider;
            var enemy = new EnemyTall(new Vector2(door.getRight, door.getBottom - 63), 32, 63);
            enemy.SetupAI(BaseAI.patrol);
            GameManager.AddExtraObject(enemy);

            Assert.True(fixture.RunUntil(() => !enemy.facingRight, 60));
            enemy.Remove = true;
        }

        [Fact]
        public void TheShopRoomHasBothShopkeepersStandingOnFloor()
        {
            var room = RoomManager.instance.getRoomWithID(35);
            var shops = room.interactableObjects.OfType<Shopkeeper>().Select(s => s.collider).OrderBy(c => c.getX).ToList();

            Assert.Equal(new[] { (488, 1511), (1109, 1303) }, shops.Select(c => (c.getX, c.getY)));
            Assert.All(shops, c => Assert.Contains(room.roomWorldRects, r => r.getTop == c.getBottom && r.getLeft <= c.getCenter.X && r.getRight >= c.getCenter.X));
        }

        [Fact]
        public void AnOrbIsCollectedWhereTheMapPlacesIt()
        {
            fixture.StartNewGame();
            var orb = RoomManager.instance.currentRoom.extraObjects.OfType<UniquePickup>().Single();
            var player = GameManager.GetPlayer();
            float maxHP = player.maxHP;

            player.Position = orb.Position;
            Assert.True(fixture.RunUntil(() => orb.pickedUp, 10));
            Assert.Equal(maxHP + 1, player.maxHP);
            DialogueBox.StopText();
        }
    }
}
