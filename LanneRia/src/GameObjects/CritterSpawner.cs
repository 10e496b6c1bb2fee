/*
 * Holds a list of critters and forwards Update and Draw to each one, pruning those flagged Remove
 * after every update pass. Reset empties the list and rearms SpawnTimer.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    internal class CritterSpawner : GameObject
    {
        public List<Critter> critters = new List<Critter>();

        public int SpawnCount;
        public int SpawnTimer;
        public int SpawnTime;

        public Rect SpawnArea;

        public override void Update()
        {
            for (int i = 0; i < critters.Count; i++)
            {
                critters[i].Update();
            }
            // Pruning after the loop keeps indices stable while the critters update.
            critters.RemoveAll(c => c.Remove);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < critters.Count; i++)
            {
                critters[i].Draw(spriteBatch);
            }
        }

        public virtual void Reset()
        {
            forceUpdate = true;
            // The timer is at least 30 ticks or a tenth of SpawnTime, whichever is larger; for
            // example, SpawnTime 600 gives 60. The next line then adds jitter from RNG.GetI(-24,
            // 24).
            SpawnTimer = Math.Max(30, SpawnTime / 10);
            SpawnTimer += RNG.GetI(-24, 24);
            critters.Clear();
        }
    }
}
