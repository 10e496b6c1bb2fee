/*
 * On each Reset it rebuilds the spawner's critters with Rapu creatures. They are placed at random
 * x along the bottom of the spawn area, each given a random facing and the area itself.
 */
using System;
using Microsoft.Xna.Framework;
using LanneRia.Colliders;

namespace LanneRia.GameObjects {
    class RapuSpawner : CritterSpawner
    {
        public RapuSpawner(Rect spawnArea, int spawnCount) {
                Console.WriteLine("Rapuspawner reporting for duty");
                this.SpawnArea = spawnArea;
                this.SpawnCount = spawnCount;
                forceUpdate = true;
        }
        public override void Reset()
        {
            base.Reset();
            // The loop bound is rolled again on every check, since the RNG call sits in the
            // condition. SpawnCount plus an offset with bounds -2 and 2, and never less than 1.
            for(int i = 0; i < Math.Max(1, SpawnCount + RNG.GetI(-2, 2)); i++)
            {
                // x is kept 17 units in from each side, and y is 8 above the area's bottom.
                Vector2 initpos = new Vector2(RNG.GetF(SpawnArea.getLeft + 17, SpawnArea.getRight - 17), (float)SpawnArea.getBottom - 8);
                critters.Add(new Rapu(initpos, RNG.Coinflip(), SpawnArea));
            }
        }
    }
}
