/*
 * Tracks one timed status on a creature. The active statuses live as bits in the creature's shared
 * statusFlags bitmask, which the static helpers set, clear and test. The constructor sets the flag
 * and, for Paralyzed, spawns an indicator particle that follows the creature. Each Update call
 * applies the per-status effect, then counts down time and counts up t, which paces the periodic
 * ticks. The flag is cleared when time runs out or the creature's HP reaches 0. BubbleExplosion
 * spawns a water pillar at the highest water surface and may damage and knock back the creature.
 * InitIcons fills the icon source rectangles and must run before they are read.
 */
using System.Linq;
using LanneRia.Colliders;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia.GameObjects
{
    public class StatusEffect
    {
        private Creature master;

        private Status status;

        /// <summary>
        /// Remaining updates; Update decrements it once per call and clears the flag once it is 0
        /// or below.
        /// </summary>
        public int time;

        /// <summary>
        /// Number of updates since creation; the periodic effects tick when t % 15 == 0, that is,
        /// on the first update and every 15th after it.
        /// </summary>
        public int t;

        //texCoords of icons
        public static Rectangle poisonicon;
        public static Rectangle curseicon;
        public static Rectangle rageicon;
        public static Rectangle berserkicon;
        public static Rectangle weaknessicon;
        public static Rectangle bleedicon;
        public static Rectangle adrenalineicon;
        public static Rectangle frozenicon;
        public static Rectangle burnicon;
        public static Rectangle vampireicon;
        public static Rectangle paralyzedicon;
        public static Rectangle immortalicon;

        public StatusEffect(Status status0, int time0, Creature master0)
        {
            master = master0;
            status = status0;
            time = time0;
            t = 0;
            StatusIndicator();
            AddStatus(status, master);
        }

        public Status Status
        {
            get { return status; }
        }

        public static bool HasStatus(Status statusFlag, Creature creature)
        {
            // True only when every bit of statusFlag is set, so Poison | Curse needs both.
            return (creature.statusFlags & statusFlag) == statusFlag;
        }

        public static void RemoveStatus(Status statusFlag, Creature creature)
        {
            // The bit is shared per creature, so clearing it removes the status whatever other
            // effects with the same status remain.
            creature.statusFlags &= ~statusFlag;
        }

        public static void AddStatus(Status statusFlag, Creature creature)
        {
            creature.statusFlags |= statusFlag;
        }

        public static void InitIcons()
        {
            // Icons sit in rows 18 px tall with 15 px columns, so x is 0, 15, 30, 45 or 60 and y
            // is 0 or 18. Several statuses share the rectangle at (0, 18).
            burnicon = new Rectangle(0, 0, 15, 18);
            bleedicon = new Rectangle(15, 0, 15, 18);
            paralyzedicon = new Rectangle(30, 0, 15, 18);
            frozenicon = new Rectangle(45, 0, 15, 18);
            
            curseicon = new Rectangle(30, 18, 15, 18);
            poisonicon = new Rectangle(45, 18, 15, 18);
            rageicon = new Rectangle(0, 18, 15, 18);
            berserkicon = new Rectangle(0, 18, 15, 18);
            adrenalineicon = new Rectangle(0, 18, 15, 18);
            vampireicon = new Rectangle(0, 18, 15, 18);
            immortalicon = new Rectangle(15, 18, 15, 18);

            weaknessicon = new Rectangle(60, 0, 15, 18);


        }

        /// <summary>
        /// Only Paralyzed produces anything here. Its particle is locked to the creature at offset
        /// (−30, −32) so it follows them.
        /// </summary>
        private void StatusIndicator()
        {
            switch (status)
            {
                case Status.Poison:
                    break;
                case Status.Curse:
                    break;
                case Status.Poison | Status.Curse:
                    break;
                case Status.Rage:
                    break;
                case Status.Weakness:
                    break;
                case Status.Berserk:
                    break;
                case Status.Adrenaline:
                    break;

                case Status.Burn:
                    break;
                case Status.Paralyzed:
                    SimpleParticle g = new SimpleParticle(
                        ContentBank.instance.GetTexture("paralyzed"), Color.White,
                        Vector2.Zero, Vector2.Zero, 60, 6, 3, 60, 56, 6, 1, true);
                    g.LockToMaster(master, new Vector2(
                        -30, -32
                        ));
                    SimpleParticleSystem.AddSimpleParticle(g);
                    break;

            }


        }

        public void Update()
        {

            // On death or expiry, the flag is cleared and time is zeroed before any effect runs; t
            // is not advanced.
            if (master.HP <= 0 || time <= 0)
            {
                RemoveStatus(status, master);
                time = 0;
                return;
            }

            switch (status)
            {
                case Status.Poison:
                    // 0.1 damage every 15 updates, skipped once HP is 0.1 or lower.
                    if (t % 15 == 0 && master.HP > 0.1f)
                    {
                        master.TakeDamage(0.1f, AttackElement.None, false, false);
                    }
                    break;
                case Status.Curse:
                    // A cursed creature has any active attack ended every update.
                    if (master.attackProcessor.Active)
                    {
                        master.attackProcessor.EndAttack(true);
                    }
                    break;

                case Status.Burn:
                    if (t % 15 == 0 && master.HP > 0.1f)
                    {
                        master.TakeDamage(0.1f, AttackElement.None, false, false);
                    }

                    // Flames spawn only on even values of t, that is, every other update.
                    if (t % 2 != 0) break;
                    Texture2D flame = ContentBank.instance.pixel;
                    int frame = 0;
                    int w = 1;
                    int h = 1;
                    // Picks one of four flame sprites, each with its own frame size. Any value
                    // other than 2–4 uses the first.
                    switch (RNG.GetI(1, 4))
                    {
                        case 1:
                        default:
                            flame = ContentBank.instance.GetTexture("smallflame1");
                            frame = 5;
                            w = 8;
                            h = 15;
                            break;
                        case 2:
                            flame = ContentBank.instance.GetTexture("smallflame2");
                            frame = 5;
                            w = 7;
                            h = 17;
                            break;
                        case 3:
                            flame = ContentBank.instance.GetTexture("smallflame3");
                            frame = 5;
                            w = 9;
                            h = 16;
                            break;
                        case 4:
                            flame = ContentBank.instance.GetTexture("smallflame");
                            frame = 5;
                            w = 13;
                            h = 20;
                            break;

                    }

                    // Spawns at a random point inside the creature's collider, centred by half the
                    // sprite size, and drifts upward at between 0.25 and 0.75 per update.
                    Vector2 flamePos = new Vector2(RNG.GetF(master.worldCollider.getLeft, master.worldCollider.getRight) - w * 0.5f, RNG.GetF(master.worldCollider.getTop, master.worldCollider.getBottom) - h * 0.5f);
                    SimpleParticleSystem.CreateSimpleAnimatedParticle(flame, Color.White, flamePos, new Vector2(0, RNG.GetF(-0.25f, -0.75f)), 30, 26, frame, w, h, 6, 0, false, RNG.Coinflip() ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
                        

                    break;


                case Status.Paralyzed:
                    // Stun is refreshed to 2 on each update, so it holds for as long as the effect
                    // lasts.
                    master.stun = 2;


                    break;

                case Status.Bubbled:

                    // For any other creature, time becomes 0, then −1 after the decrement below,
                    // so the flag is cleared in this same update.
                    if (master.type != CreatureType.player) //only player will use this status 
                        time = 0;

                    // Leaving full submersion triggers one explosion; zeroing time then ends the
                    // effect.
                    if (!master.fullyUnderwater)
                    {
                        if (time > 0)
                        {
                            BubbleExplosion(master.Position, master);
                            time = 0;
                        }
                    }

                    break;
                case Status.Bleed:
                    // Bleeding hurts only while the creature is moving or attacking, on the same
                    // 15-update cadence.
                    if ((master.Velocity != Vector2.Zero || master.attackProcessor.Active) && (t % 15 == 0 && master.HP > 0.1f))
                    {
                        master.TakeDamage(0.1f, AttackElement.None, false, false);
                    }
                    break;
                case Status.Frozen:
                    break;
                case Status.Weakness:
                    break;
                case Status.Berserk:
                    break;
                case Status.Adrenaline:
                    break;

                case Status.Vampire:
                    break;
            }

            // The decrement comes after the effect, so an effect created with time N acts on N
            // updates.
            time--;
            t++;

            if (time <= 0)
            {
                RemoveStatus(status, master);
            }

        }

        public static void BubbleExplosion(Vector2 pos, Creature master, bool autodamage = true)
        {
            bool explodesOnHit = false; 

            // Finds the top-most water surface in the current room, which is the smallest Y. It
            // stays at 50000 when the room has no Water.
            int hieghtestWater = 50000;
            foreach (Water water in RoomManager.instance.currentRoom.extraObjects.OfType<Water>())
            {
                if (water.worldCollider.getTop < hieghtestWater)
                    hieghtestWater = water.worldCollider.getTop;
            }

            // The 128×176 pillar is centred on pos.X, with its bottom at the water surface.
            SimpleParticleSystem.CreateSimpleAnimatedParticle(ContentBank.instance.GetTexture("waterpillar1"), Color.White,
                new Vector2(pos.X, hieghtestWater) - new Vector2(64, 176),
                Vector2.Zero, 999, 0, 4, 128, 176, 4, 2);

            // With autodamage and a creature, the hit is unconditional. Otherwise only a hitbox
            // with Data 1 touching the pillar's rectangle counts.
            if (autodamage && master != null)
                explodesOnHit = true;
            else if (master != null)
            {
                foreach (Rect rect in master.Hitboxes)
                {
                    if (rect.Data == 1) //Body hitbox of player
                    {
                        if (Collision.Between(rect, new Rect(new Vector2(pos.X, hieghtestWater) - new Vector2(64, 176), 64, 176, 0)))
                            explodesOnHit = true;

                        if (explodesOnHit)
                            break;
                    }
                }

            }
            
            if (!explodesOnHit)
                return;

            // The hit deals 1.5 blunt damage and queues an upward knockback of 9.
            master.TakeDamage(1.5f, AttackElement.Blunt, false, false);
            master.QueueKnockback(new Vector2(0, -9));

        }

    }
}
