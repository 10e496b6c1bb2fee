/*
 * Spawns bonehead enemies from one area while the player is near it. Update returns early when the
 * player is more than 448 units away horizontally, measured from the area's leading edge. Each
 * time the countdown runs out it resets it with random jitter, places one EnemyBonehead at a
 * random point in or near the area, and adds it to the current room's extra enemies.
 */
using System;
using Microsoft.Xna.Framework;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{

	class BoneheadSpawner : CritterSpawner
	{
        float SpawnYRadius = 30;
	    bool SpawnRight;
		float MaxDist;

		Player player;


		public BoneheadSpawner(Rect spawnArea, bool spawnRight, int spawnTime, int spawnCount, float spawnYRadius, float maxDist)
		{
			this.SpawnArea = spawnArea;
            this.SpawnRight = spawnRight;
            this.SpawnTime = spawnTime;
            this.SpawnCount = spawnCount;
            this.SpawnYRadius = spawnYRadius;
			this.SpawnTimer = spawnTime;
			// The 64 added here is passed on in every spawned enemy's TimeAlive.
			this.MaxDist = maxDist + 64;
			forceUpdate = true;

            player = GameManager.GetPlayer();
		}

		public override void Update()
		{
            if(SpawnRight)
            {
                // The early return also skips the decrement at the end, so the countdown pauses
                // while the player is far away.
                if(Math.Abs(SpawnArea.getRight - player.worldCollider.getLeft) > 448) return;
            }
            else
            {
                if(Math.Abs(SpawnArea.getLeft - player.worldCollider.getRight) > 448) return;
            }

			if(SpawnTimer <= 0)
            {
                int standardWait = this.SpawnTime;
                // Example: SpawnTime 100 gives 100 plus a random offset drawn with bounds -20 and
                // 50.
                SpawnTimer = standardWait + RNG.GetI(-(standardWait / 5), standardWait / 2);
                float randomspawny = RNG.GetF(SpawnArea.getTop, SpawnArea.getBottom);

                // The ±4 x jitter and the ±SpawnYRadius y spread can place the enemy slightly
                // outside SpawnArea.
                Vector2 initpos = new Vector2(RNG.GetF(SpawnArea.getLeft, SpawnArea.getRight) + RNG.GetF(-4, 4), randomspawny + RNG.GetF(-SpawnYRadius, SpawnYRadius));
                EnemyBonehead bv = new EnemyBonehead(initpos, 16, 16, 2, this.SpawnRight);
				// MaxDist is truncated to an int to become the enemy's lifetime.
				bv.TimeAlive = (int)MaxDist;

				RoomManager.instance.currentRoom.AddExtraEnemy(bv);
            }

            SpawnTimer--;
		}
	}
}
