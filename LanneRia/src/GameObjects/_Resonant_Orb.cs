/*
 * Drives a final-boss orb that drifts sideways in its facing direction, speeds up over time and
 * hits through a multi-hit electric attack. HP is set back to 999 every tick, so the orb cannot be
 * killed through damage. Pushback hits increase the hit count and either speed it up or send it
 * backwards. Three counted hits, or reaching a room edge, make it spawn an aura burst, stop, and
 * remove itself 11 ticks later. It is also removed whenever its attack stops being active.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    public class _Resonant_Orb : Enemy
    {

        static Animation anim_idle;

        /// <summary>
        /// Signed speed along the facing direction. A negative value moves the orb backwards.
        /// </summary>
        float accel;

        static Attack atk;

        /// <summary>
        /// Counts pushback hits. It also scales the acceleration and the shake of the sprite, and
        /// is forced to 5 at a room edge.
        /// </summary>
        int hits;
        /// <summary>
        /// Counts ticks after the explosion is triggered. The aura burst spawns while it is 0.
        /// </summary>
        int expld_delay;

        public _Resonant_Orb(Vector2 position, int width, int height, float hp = 999, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
            drawColor = Color.White;
        }

        //set the main attributes of the Enemy
        public override void Init(
            Vector2 position, int width, int height, float hp = 1,
            bool faceRight = true)
        {

            if (anim_idle == null)
            {
                anim_idle = Animation.Load("fboss_resonanant_orb.xml",
                    "Content//Textures//Enemy//FinalBoss//");
            }
            if (atk == null)
            {
                atk = new Attack();
                atk.Anim = anim_idle;
                atk.Damage = 0.2f;
                atk.StunValue = 8;
                atk.PushOnFrame = 0;
                atk.EndBuffer = 0;
                atk.EnemyPush = Vector2.Zero;
                atk.SelfPushOnHit = Vector2.Zero;
                atk.AFlags = AFlag.unblockable | AFlag.no_blood | AFlag.uninterruptable;
                atk.AtkElement = AttackElement.Electricity;
                atk.HitsparkID = 4;
                atk.FreezeFrame = 0;
                atk.InvicibilityFrames = 1;
                atk.AllowDodge = false;
                atk.Multihit = FunctionDump.GetMultiHits(40, 10);
                atk.Name = "resonance";
                atk.ShakeDef = 10;
            }
            drawZ = 0.7f;
            noHitStop = false;
            makeHitSound = true;
            bleeds = false;
            hitSparks = true;
            ignoreCreatureJumpOn = true;

            //basic settings
            stateGen = CreatureStateGen.alive;
            Width = width;
            Height = height;
            Position = position;
            Name = "Orb of Resonance";
            gameobjType = GOType.monster;
            HP = startingHP = hp;
            facingRight = faceRight;
            NoCollisions = true;
            startingPosition = Position;
            speed = 0.6f;
            Weight = 40f;
            drawHP = false;
            Velocity = Vector2.Zero;
            accel = 0f;
            Position = position;
            SetHitboxes();
            deathvanishTime = 0;
            collisions.Reset();

            // Overrides the hp argument, as Update does on every tick.
            HP = 999f;

            attackProcessor.InitiateAttack(atk, Animator);
            // Loops from 2 ticks after frame 3 to one tick before the end, so the orb keeps its
            // attack running instead of finishing the animation.
            attackProcessor.QueueSubloop(anim_idle.GetTimeToFrame(3) + 2, anim_idle.GetDuration() - 1, 50000);

            this.hits = 0;
            this.expld_delay = 0;

            type = CreatureType.attack;
            AudioManager.PlaySound("FB_OrbSpawn", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f), 0f, false);
            AudioManager.PlaySound("FB_OrbLoop", 1f, 0f, 0f, false);
        }

        //main loop
        public override void Update()
        {
            // Replays the loop sound every 228 ticks after the first one played in Init.
            if (t > 0 && t % 228 == 0)
                AudioManager.PlaySound("FB_OrbLoop", 1f, 0f, 0f, false);

            HP = 999f;
            Player = GameManager.GetPlayer();


            stun = hurt = invisFrames = 0;

            // From tick 11 to 120, speed ramps by 0.01 times (1 + hits) while it is below speed
            // 0.6. With no hits it reaches 0.6 in about 60 ticks. After tick 240 it keeps rising
            // by 0.003 times (1 + hits) with no cap. In between, the speed stays the same.
            if (t > 10 && t <= 120)
            {
                if (this.accel < this.speed)
                    this.accel += (0.01f * (1 + this.hits));
            }
            else if (t > 240)
            {
                this.accel += (0.003f * (1 + this.hits));
            }

            // Within 16 px of the left edge or the room's right edge, this counts as enough hits
            // to explode.
            if (this.Position.X < 16f || this.Position.X > RoomManager.instance.GetCurrentRoomBottomRight().X - 16f)
            {
                this.hits = 5;
            }

            if (this.hits > 2)
            {
                // Spawns the burst only on the first tick of the countdown, with an 8-tick fuse.
                // The orb is removed when expld_delay reaches 11, 11 ticks after the trigger.
                if (this.expld_delay == 0)
                    RoomManager.instance.currentRoom.AddExtraEnemy(new _fb_Auraburst(this.Position, 0, 0, 999, facingRight, 8));

                this.expld_delay++;
                this.accel = 0f;
                if (this.expld_delay > 10)
                    Remove = true;
            }
            Velocity = facingRight ? new Vector2(1f, 0f) * accel : new Vector2(-1f, 0f) * accel;

            base.Move();
            CheckCollisions();
            this.attackProcessor.Process(Animator);

            if (!this.attackProcessor.Active)
            {
                Remove = true;
            }
            base.Update();

            // Shakes the sprite by up to hits pixels in a random direction, so it shakes harder
            // the closer it is to exploding.
            this.spriteOffset = RNG.UnitCircle() * RNG.GetF(0f, hits);
        }

        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
            // Forwards to the float overload, which does the hit counting.
            TakeDamage(atk.Damage, right, flags);
        }

        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
            // Only pushback hits count, and only up to 3. Update zeroes invisFrames each tick, so
            // the 60-tick guard set here lasts only until the next Update.
            if ((flags & AFlag.pushback) != 0 && this.invisFrames < 10 && hits < 3)
            {
                this.invisFrames = 60;
                hits++;
                // Speeds the orb up by 0.2 when right matches its facing. Otherwise it sets speed
                // to -1, so the orb moves backwards at speed 1.
                if (right == facingRight)
                {
                    this.accel += 0.2f;
                }
                else
                {
                    accel = -1f;
                }
            }
        }


    }
}
