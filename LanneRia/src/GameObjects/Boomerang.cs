/*
 * Thrown boomerang projectile that flies out from the thrower, slows to a stop, then steers back
 * to the player to be caught. Init builds the shared attack and sets the launch velocity from
 * startDir. Update then runs one of two phases: the outbound phase brakes each axis by 0.3 per
 * frame and waits three frames at rest, and the return phase eases its heading toward the player
 * while building extra speed. While returning it may break and drop as a pickup when its attack is
 * blocked or lands, and touching the player collects it. Any damage taken destroys it, and
 * DealtDamageTo adds speed-based damage only during the return.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    class Boomerang : Enemy
    {
        //anim idle
        static Animation anim_idle;
        /// <summary>
        /// Shared by every boomerang and built on the first Init; later instances reuse it as is,
        /// so changing its fields affects all of them.
        /// </summary>
        static Attack atk;

        /// <summary>
        /// Steering direction used only in the return phase; it starts at zero and eases toward the
        /// unit vector pointing at the player.
        /// </summary>
        Vector2 dir = Vector2.Zero;
        /// <summary>
        /// Frames left to wait at zero velocity before the return begins; Init sets it to 3.
        /// </summary>
        int hold;

        bool returning;

        /// <summary>
        /// Extra return speed, kept between 0 and 16; it also scales the bonus damage in
        /// DealtDamageTo.
        /// </summary>
        float accel;

        /// <summary>
        /// Launch pattern read by Init: 0 flat, 1 rising, 2 falling.
        /// </summary>
        int startDir;

        public Boomerang(Vector2 Pos, bool faceRight, int strtDir)
        {
            Width = 20;
            Height = 20;
            oldPosition = Position = Pos;
            // startDir has to be set before Init runs, because Init's switch reads it to pick the
            // launch velocity.
            startDir = strtDir;
            Init(Pos, 20, 20, 999, faceRight);
            
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1, bool faceRight = true)
        {
            // Loaded once and shared across instances, like atk below.
            if (anim_idle == null)
            {
                anim_idle = Animation.Load("crossblade.xml", "Content//Textures//Projectiles//");
            }

            if (atk == null)
            {
                atk = new Attack();
                atk.Anim = anim_idle;
                atk.Damage = 0.25f;
                atk.StunValue = 0;
                atk.PushOnFrame = 0;
                atk.EndBuffer = 0;
                atk.EnemyPush = Vector2.Zero;
                atk.SelfPushOnHit = Vector2.Zero;
                atk.AtkElement = AttackElement.Pierce;
                atk.FreezeFrame = 0;
                atk.InvicibilityFrames = 1;
                atk.Name = "crossblade";
                atk.ShakeDef = 2;
                atk.Multihit = new List<int>() { 1 };
            }

            //make sound effect on hit?
            makeHitSound = true;

            //bleeds?
            bleeds = false;

            //hitsparks when hit?
            hitSparks = false;

            //can pass thru creatures?
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;

            //alive at first, then dying or dead
            stateGen = CreatureStateGen.alive;

            //set size, position, facing dir
            Width = width;
            Height = height;
            Position = position;

            //type name
            Name = "Crossblade";

            //gameObject type
            gameobjType = GOType.monster;

            //hp
            HP = startingHP = hp;
            facingRight = faceRight;
            NoCollisions = true;

            //startingPosition remembered for restart
            startingPosition = Position;

            //movement speeds
            speed = 3f;   //moving left and right

            //weight
            Weight = 40;

            //healthbar?
            drawHP = false;

            //attacks?
            Grappleable = false;

            //set health bar
            Position = position;
            SetHitboxes();

            //vanish time
            deathvanishTime = 0;

            //clear collisions
            collisions.Reset();

            //attacking
            attackProcessor.InitiateAttack(atk, Animator, 0);
            // Queues a sub-loop from frame 1 to two frames before the end with a repeat count of
            // 9999999, then skips to three frames before the end, so playback starts inside that
            // loop.
            attackProcessor.QueueSubloop(1, atk.GetAnimation().GetDuration() - 2, 9999999);
            attackProcessor.SkipTo(Animator, atk.GetAnimation().GetDuration() - 3);
            type = CreatureType.attack;
            drawZ = 0.6f;

            dontUseMove = true;
            doAfterImageEveryXFrame = 2;

            //animation
            UpdateAnimations();

            visionHeight = 1;
            visionLength = 1;

            drawColor = Color.White;

            dontUseMove = true;

            NoCollisions = true;
            forceUpdate = true;
            alwaysUpdateAI = true;

            drawColor = Color.White;

            gameobjType = GOType.player;
            type = CreatureType.player;

            afterImageColor = new Color(Color.Crimson, 0.4f);

            returning = false;
            hold = 3;

            // Horizontal speed is 10 toward the facing side and the vertical part is 0 or ±6; any
            // other startDir leaves Velocity as it was.
            switch (startDir)
            {
                //disable vertical
                case 0:
                    Velocity = new Vector2(facingRight ? 10 : -10, 0);
                    break;
                //start up
                case 1: 
                    Velocity = new Vector2(facingRight ? 10 : -10, -6);
                    break;
                //start down
                case 2:
                    Velocity = new Vector2(facingRight ? 10 : -10, 6);
                    break;
            }

            AudioManager.PlaySound("AxeThrow1", RNG.GetF(0.6f, 0.7f), RNG.GetF(0.2f, 0.3f), worldCollider.getCenter);

            // Return steering starts from rest, so the boomerang eases into its flight home
            // instead of snapping toward the player.
            dir = Vector2.Zero;
        }

        public override void Update()
        {
            // Swoosh sound every 14 ticks of t, with slightly random volume and pitch.
            if (t % 14 == 0)
            {
                AudioManager.PlaySound("BoomerangSwoosh", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter);
            }

            // Vision, stun, hurt and push state are cleared every frame so inherited creature
            // logic does not react or knock it off its path.
            canSeePlayer = canSeePlayerOld = false;
            canSeePlayerTimer = playerFollowTime = 0f;

            doAfterImage = true;

            //get player
            Player = GameManager.GetPlayer();

            stun = hurt = 0;
            pushVector = constantPush = Vector2.Zero;

            oldPosition = cleanPos = Position;

            if (!returning)
            {
                // Position moves before the decay, so the full launch speed is used on the first
                // frame. From 10, X reaches 0 after 34 steps of 0.3, and a ±6 Y after 20; the
                // clamps stop it overshooting past zero.
                Position += Velocity;

                if (facingRight)
                {
                    Velocity.X -= 0.3f;
                    if (Velocity.X <= 0)
                    {
                        Velocity.X = 0;
                    }
                }
                else
                {
                    Velocity.X += 0.3f;
                    if (Velocity.X >= 0)
                    {
                        Velocity.X = 0;
                    }
                }

                if (Velocity.Y > 0)
                {
                    Velocity.Y -= 0.3f;
                    if (Velocity.Y <= 0)
                    {
                        Velocity.Y = 0;
                    }
                }
                else if (Velocity.Y < 0)
                {
                    Velocity.Y += 0.3f;
                    if (Velocity.Y >= 0)
                    {
                        Velocity.Y = 0;
                    }
                }

                // Counts down only on frames where both axes are at rest; with hold at 3 the
                // return begins on the third such frame.
                if (Velocity == Vector2.Zero)
                {
                    hold -= 1;
                }

                if (hold <= 0)
                {
                    hold = 0;
                    returning = true;
                }
            }
            else
            {

                // Unit vector from its center to the player's center; it stays zero when the
                // centers match, because Normalize is skipped for a zero vector.
                Vector2 target = (GameManager.GetPlayer().worldCollider.getCenter - worldCollider.getCenter);
                if (target != Vector2.Zero)
                {
                    target.Normalize();
                }

                // Each frame dir moves 4% of the remaining gap to target; from (0,0) toward (1,0),
                // dir.X is 0.04 after one frame and about 0.078 after two.
                dir.X = MathHelper.Lerp(dir.X, target.X, 0.04f);
                dir.Y = MathHelper.Lerp(dir.Y, target.Y, 0.04f);

                //if pointing towards the player, then increase speed, if pointing towards back of player decrease
                float xPercent = dir.X == target.X ? 100f : Math.Abs(dir.X / target.X * 100);
                float yPercent = dir.Y == target.Y ? 100f : Math.Abs(dir.Y / target.Y * 100); 

                float combinedPercent = xPercent + yPercent;
                combinedPercent *= 0.5f;

                combinedPercent = combinedPercent > 1 ? 1 : combinedPercent;

                // Above 0.75 the extra speed builds by 0.1 per frame and reaches the cap of 16
                // after 160 frames; otherwise it bleeds off by 0.0375 per frame.
                if (combinedPercent > 0.75f)
                {
                    accel += 0.1f;
                }
                else
                {
                    accel -= 0.0375f;
                }
                accel = accel > 16 ? 16 : accel;
                accel = accel < 0 ? 0 : accel;

                // Base return speed is at most 4; the step taken is dir times speed plus accel, so
                // up to 20 along a unit-length dir.
                speed = 4f * combinedPercent;

                // Facing follows the horizontal steering; at exactly 0 the old facing is kept.
                if (dir.X > 0)
                {
                    facingRight = true;
                }
                else if (dir.X < 0)
                {
                    facingRight = false;
                }

                Position += dir * (speed + accel);

                // A blocked strike breaks it 1 time in 10 and a landed one 1 time in 100; either
                // way it is removed and a boomerang item is thrown out at its center.
                if (attackProcessor.Blocked)
                {
                    if (RNG.OneChanceIn(10))
                    {
                        Remove = true;
                        // t is set to the fade threshold that the block below checks.
                        t = 300;

                        //drop as pickup
                        Pickup.ThrowPickupItem(ItemEnum.Boomerang, worldCollider.getCenter);
                    }
                }
                else if (attackProcessor.Hit)
                {
                    if (RNG.OneChanceIn(100))
                    {
                        Remove = true;
                        t = 300;

                        //drop as pickup
                        Pickup.ThrowPickupItem(ItemEnum.Boomerang, worldCollider.getCenter);
                    }
                }
                
                // Catching is only checked in the return phase, so the throw cannot be caught on
                // its way out.
                if (Collision.Between(GameManager.GetPlayer().worldCollider, worldCollider))
                {
                    Collect();
                }
            }

            ProcessAttacks();
            UpdateAnimations();

            // Past 300 ticks the alpha drops by 5 per frame, and the object is removed once alpha
            // is 5 or less.
            if (t > 300)
            {
                drawColor.A -= 5;
                if (drawColor.A <= 5) { Remove = true; }
            }

            //deal with creature state and timers
            ProcessStates();

            //dying animation stuff
            if (stateGen == CreatureStateGen.dying)
            {
                hurt = stun = 0;
            }

            //dead animation stuff
            if (stateGen == CreatureStateGen.dead)
            {
                hurt = stun = 0;
                // deathvanishTime is 0 from Init, so a dead boomerang terminates on its first dead
                // frame.
                deathvanishTime--; if (deathvanishTime <= 0) { Terminate(); }
            }

            OutlineGlowing();

            UpdateCreature();
        }

        public override void DealtDamageTo(Creature defender)
        {
            // Bonus damage scales with accel: 16 gives 0.5 and 8 gives 0.25; outbound hits get
            // none of it.
            if (returning)
            {
                float old = defender.HP;

                float dmg = accel / 16f / 2f;
                defender.TakeDamage(dmg, AttackElement.None, true, true);
                Console.WriteLine(old + " vs " + defender.HP);
            }
            

            // This check runs in both phases; killing anything that is neither an attack nor a
            // prop queues the achievement.
            if (defender.HP <= 0)
            {
                if (defender.type != CreatureType.attack && defender.type != CreatureType.prop)
                {
                    SteamManager.AchievementQueue.Add("SubKill");
                }
            }
        }

        /// <summary>
        /// Empty, so no terrain collision checks run through this method; Update moves Position
        /// directly.
        /// </summary>
        protected override void CheckCollisions()
        {
                  
        }

        /// <summary>
        /// Empty, so the vision flags cleared at the start of Update stay false.
        /// </summary>
        protected override void CheckIfCanSeePlayer()
        {
        }

        

        /// <summary>
        /// Any incoming attack destroys it at once.
        /// </summary>
        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
            TimeToDie();
        }

        /// <summary>
        /// Raw damage destroys it the same way.
        /// </summary>
        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
            TimeToDie();
        }

        /// <summary>
        /// Removes it with a burst of particles in the afterimage color, then gives the player 2
        /// stamina and one boomerang item back.
        /// </summary>
        private void Collect()
        {
            Remove = true;
            ignoreGravity = 999;
            FunctionDump.EmitPixelParticles
            (RNG.GetI(40, 56), worldCollider.getCenter, new Color(afterImageColor, 0.8f), 24, 32, -3, 3, -3, 3);
            GameManager.GetPlayer().ChangeStamina(2);
            GameManager.GetPlayer().GiveItem(ItemEnum.Boomerang, 1);
        }

        /// <summary>
        /// Destruction without giving the item back: particles plus a hitspark whose last argument
        /// is a random multiple of 90.
        /// </summary>
        private void TimeToDie()
        {
            Remove = true;
            ignoreGravity = 999;
            FunctionDump.EmitPixelParticles
            (RNG.GetI(40, 56), worldCollider.getCenter, new Color(afterImageColor, 0.8f), 24, 32, -3, 3, -3, 3);
            Hitspark.CreateHitspark(0, worldCollider.getCenter, RNG.Coinflip(), true, RNG.GetI(0, 3) * 90);
        }

        public static void Poke()
        {
        }
    }
}
