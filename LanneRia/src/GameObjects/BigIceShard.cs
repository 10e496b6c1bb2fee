/*
 * Builds a short-lived ice attack that is spawned as an Enemy of attack type and plays a single
 * shared animation as its hit. Init loads the animation and Attack into static fields on first
 * use, starts the attack at once and queues a subloop that holds the animation between frames 4
 * and 5. For its first 24 updates Update only emits a cast particle and counts, and Draw shows
 * nothing. After that the shard moves, collides and attacks until IceBreaker ends the hold, which
 * happens on timeout, on a late hit or when it takes damage. It is removed once the attack has run
 * its full animation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    public class BigIceshard : Enemy
    {
        /// <summary>
        /// Shared by every shard and loaded on the first Init only.
        /// </summary>
        static Animation anim_idle;

        /// <summary>
        /// Counts the spawn-delay ticks. Update and Draw both stay idle until it reaches 24.
        /// </summary>
        int t2;

        /// <summary>
        /// Built once and shared, so changing a field here changes it for every shard.
        /// </summary>
        static Attack atk;
        public BigIceshard(Vector2 position, int width, int height, float hp = 999, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
            drawColor = Color.White;
        }

        //set the main attributes of the Enemy
        public override void Init(
            Vector2 position, int width, int height, float hp = 1,
            bool faceRight = true)
        {
            immunity.Add(AttackElement.Ice);

            if (anim_idle == null)
            {
                anim_idle = Animation.Load("bigiceshard.xml",
                    "Content//Textures//Enemy//");
            }
            if (atk == null)
            {
                atk = new Attack();
                atk.Anim = anim_idle;
                atk.Damage = 1f;
                atk.StunValue = 6;
                atk.PushOnFrame = 0;
                atk.EndBuffer = 0;
                atk.EnemyPush = new Vector2(2f, -3f);
                atk.SelfPushOnHit = Vector2.Zero;
                atk.MakeEnemyFly = true;
                atk.AtkElement = AttackElement.Ice;
                atk.FreezeFrame = 0;
                atk.InvicibilityFrames = 1;
                atk.Name = "bigbadice";
                atk.ShakeDef = 4;
                atk.AFlags = AFlag.friendlyfire;
            }

            Grappleable = false;

            t2 = 0;
            makeHitSound = false;
            bleeds = false;
            hitSparks = false;
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;

            //basic settings
            stateGen = CreatureStateGen.alive;
            Width = width;
            Height = height;
            Position = position;
            Name = "BigIceShardThing";
            gameobjType = GOType.monster;
            HP = startingHP = hp;
            facingRight = faceRight;
            NoCollisions = true;
            startingPosition = Position;
            speed = 3f;
            Weight = 40f;
            drawHP = false;
            Velocity = Vector2.Zero;
            Position = position;
            SetHitboxes();
            deathvanishTime = dvanishTimeMax = 0;
            collisions.Reset();

            attackProcessor.InitiateAttack(atk, this.Animator);
            // Loops the attack from 2 ticks after frame 4 to 2 ticks before frame 5. IceBreaker
            // clears the subloop so the animation can play through its ending.
            attackProcessor.QueueSubloop(anim_idle.GetTimeToFrame(4) + 2, anim_idle.GetTimeToFrame(5) - 2, 50000);

            type = CreatureType.attack;

            AudioManager.PlaySound("IceBigSpawn", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f), 0f, false);
        }

        //main loop
        public override void Update()
        {
            if (GameManager.pause || GameManager.GameState != GameStatus.game)
            {
                return;
            }
            Player = GameManager.GetPlayer();

            // Fires only on the first update and places the cast particle 8 px above the bottom
            // centre of the collider.
            if (t2 == 0)
            {
                Texture2D tex = ContentBank.instance.GetTexture("icecast");
                ParticleSystem.Get().emitters.Add(new Emitter(tex,
                    worldCollider.getBottomCenter - new Vector2(0f, 8f), 10, 31, 31, 5, false, 6, 0, 0,
                    new Emission(obj =>
                    {
                        obj.velocity = Vector2.Zero;
                        obj.maxAmount = 0;
                        obj.life = 40;
                        obj.flip = false;
                        obj.offSet = Vector2.Zero;

                        obj.Fire();
                    })));
            }
            // During the first 24 updates this returns early, before movement, collision, attacks
            // and base.Update.
            if (t2 < 24)
            {
                t2++;
                return;
            }

            // Cleared every tick so stun, hurt and pushes never carry over from one tick to the
            // next.
            stun = hurt = 0;
            pushVector = constantPush = Vector2.Zero;

            base.Move();
            CheckCollisions();
            this.ProcessAttacks();

            // Breaks at t 180, or earlier if the attack has hit something and the animation is on
            // frame 4 or later.
            if (t >= 180 || (attackProcessor.Hit && Animator.GetFrameIndex >= 4))
            {
                this.IceBreaker();
            }
            // Ends the object once the attack's frame count reaches the animation length,
            // including the frames after IceBreaker's jump.
            if (attackProcessor.frames >= attackProcessor.GetAnimation().GetDuration())
            {
                Remove = true;
            }
            base.Update();
        }
        /// <summary>
        /// Only acts while alive with the subloop still set, so any call after the first does
        /// nothing. It jumps to one tick past frame 5 and clears the hitboxes so the breaking
        /// animation deals no more hits.
        /// </summary>
        private void IceBreaker()
        {
            if (stateGen == CreatureStateGen.alive && attackProcessor.subloop)
            {
                AudioManager.PlaySound("IceBigBreak", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f), 0f, false);
                attackProcessor.subloop = false;
                attackProcessor.setFrames = anim_idle.GetTimeToFrame(5) + 1;
                Hitboxes.Clear();
            }
        }

        public override void DealtDamageTo(Creature defender)
        {
            // Queues the achievement only when the victim's HP is at or below zero and it is not
            // the player, an attack or a prop.
            if (defender.type != CreatureType.player && defender.HP <= 0f && defender.type != CreatureType.attack && defender.type != CreatureType.prop)
            {
                SteamManager.AchievementQueue.Add("MageKill");
            }
        }

        /// <summary>
        /// Both damage overloads break the shard instead of lowering HP.
        /// </summary>
        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
            IceBreaker();
        }

        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
            IceBreaker();
        }

        public static void Poke()
        {
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            // Stays invisible during the 24-tick spawn delay.
            if (t2 < 24) return;
            base.Draw(spriteBatch);
        }
    }
}
