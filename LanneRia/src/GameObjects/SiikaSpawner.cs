/*
 * Spawns groups of Siika at random intervals, all moving toward SpawnRight. It marks any of its
 * critters for removal once it is MaxDist or more from the area's centre horizontally. The
 * countdown runs on every Update no matter where the player is.
 */
using System;
using Microsoft.Xna.Framework;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
	
	class SiikaSpawner : CritterSpawner
	{
        float SpawnYRadius = 30;
	    bool SpawnRight;
		float MaxDist;
		
		public SiikaSpawner(Rect spawnArea, bool spawnRight, int spawnTime, int spawnCount, float spawnYRadius, float maxDist)
		{
			this.SpawnArea = spawnArea;
            this.SpawnRight = spawnRight;
            this.SpawnTime = spawnTime;
            this.SpawnCount = spawnCount;
            this.SpawnYRadius = spawnYRadius;
			this.SpawnTimer = spawnTime;
			this.MaxDist = maxDist + 64;
			forceUpdate = true;
		}
		
		public override void Update()
		{
			base.Update();
			
			if(SpawnTimer <= 0)
            {
                // Example: SpawnTime 100 gives 100 plus a random offset drawn with bounds -20 and
                // 50.
                SpawnTimer = this.SpawnTime + RNG.GetI(-(SpawnTime / 5), SpawnTime / 2);
                // One base y per group, so the fish of a group stay within SpawnYRadius of one
                // another.
                float randomspawny = RNG.GetF(SpawnArea.getTop, SpawnArea.getBottom);
                // The bound is rolled again on each check. It is SpawnCount plus an offset with
                // bounds -3 and 4, and never less than 2.
                for(int i = 0; i < Math.Max(2, SpawnCount + RNG.GetI(-3, 4)); i++)
                {
                    Vector2 initpos = new Vector2(RNG.GetF(SpawnArea.getLeft, SpawnArea.getRight) + RNG.GetF(-4, 4), randomspawny + RNG.GetF(-SpawnYRadius, SpawnYRadius));
                    critters.Add(new Siika(initpos, this.SpawnRight));
                }
            }

			for(int i = 0; i < critters.Count; i++)
			{
				// MaxDist includes the 64 added in the constructor. For example, maxDist 200
				// removes a fish 264 units from the centre.
				if(Math.Abs(critters[i].Position.X - this.SpawnArea.getCenter.X) >= MaxDist)
				{
					critters[i].Remove = true;
				}
			}

            SpawnTimer--;
		}
	}
}
