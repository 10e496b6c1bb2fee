/*
 * A flying bat enemy that hangs idle until the player comes close or into simulated line of sight,
 * then glides toward a chosen point on the player's collider and attacks while touching them.
 * Update drives each frame. Movement calls FollowPlayer to trigger and steer, and UpdatePosition
 * moves the bat by dir times accel. A contact check then starts or cancels a looping attack and
 * picks the idle or fly animation. Every instance shares four static animations and two Attack
 * definitions built by the first Init. Reset rolls a one-in-a-hundred rare variant that swaps in
 * the rare animations, the paralysing attack and the other name.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using LanneRia.Colliders;
using System.Diagnostics.Eventing.Reader;

namespace LanneRia.GameObjects
{
    class EnemyBat : Enemy
    {
        /// <summary>
        /// Loaded once by the first Init that finds them null, then shared by every bat.
        /// </summary>
        private static Animation anim_idle;
        private static Animation rare_idle;
        private static Animation anim_fly;
        private static Animation rare_fly;
        /// <summary>
        /// Built once in Init. Update only chooses between them through IsRare; the rare one deals
        /// 0.5 Paralyze damage against 0.3 Blunt.
        /// </summary>
        private static Attack atk;
        private static Attack rareatk;
        /// <summary>
        /// Heading that eases toward the target direction by 4% per frame in FollowPlayer.
        /// UpdatePosition scales it by accel to move the bat.
        /// </summary>
        Vector2 dir;
        /// <summary>
        /// Which anchor on the player's collider the bat flies toward. It is rolled by casting
        /// RNG.GetI(0, 5) to the enum, on Init, on Reset, every 180 ticks while chasing, and on
        /// each contact frame.
        /// </summary>
        FloatingEnemyTargetingPoint targetingPoint;
        /// <summary>
        /// Consecutive frames of overlap with the player while triggered. It drops to 0 on the
        /// first frame without contact.
        /// </summary>
        int touchtime;
        float accel;
        /// <summary>
        /// Frames left during which FollowPlayer keeps the current heading instead of steering.
        /// Each contact frame sets it to 20.
        /// </summary>
        int dirLock;

        /// <summary>
        /// Latched by FollowPlayer when the player is spotted. Only Reset clears it, so once
        /// triggered the bat chases until reset.
        /// </summary>
        bool triggered;
        /// <summary>
        /// Selects the idle blink pattern, which holds the animation within frames 0–1, over the
        /// full idle animation.
        /// </summary>
        bool blinking;

        /// <summary>
        /// Rolled only in Reset, so a freshly constructed bat uses the normal animations in Init.
        /// </summary>
        bool IsRare;

        /// <summary>
        /// Edge flag that lets the flap sound play once each time the animation enters frame 1, not
        /// on every frame spent there.
        /// </summary>
        bool FlapSound;

        public EnemyBat(Vector2 position, int width, int height, float hp, bool faceRight)
        {
            // Init runs first so that the colour and t assignments below override what Init sets.
            // Each colour channel gets a random tint between 0.8 and 1.
            Init(position, width, height, hp, faceRight);
            this.drawColor = new Color(RNG.GetF(0.8f,1f), RNG.GetF(0.8f, 1f), RNG.GetF(0.8f, 1f), 1f);
            // Discards the random phase Init gave t, so a newly constructed bat starts at tick 0.
            t = 0;
            this.Player = GameManager.GetPlayer();
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1f, bool faceRight = true)
        {
            if (anim_idle == null)
            {
                // rare_fly must be loaded before rareatk is built below, because rareatk.Anim
                // takes it. The order of these loads keeps that true.
                anim_idle = Animation.Load("enemyBat_idle.xml", "Content//Textures//Enemy//EnemyAir//");
            }
            if (anim_fly == null)
            {
                anim_fly = Animation.Load("enemyBat_fly.xml", "Content//Textures//Enemy//EnemyAir//");
            }
            if (rare_idle == null)
            {
                rare_idle = Animation.Load("enemyBatRare_idle.xml", "Content//Textures//Enemy//EnemyAir//");
            }
            if (rare_fly == null)
            {
                rare_fly = Animation.Load("enemyBatRare_fly.xml", "Content//Textures//Enemy//EnemyAir//");
            }
            if (atk == null)
            {
                atk = new Attack();
                atk.Anim = anim_fly;
                atk.Damage = 0.3f;
                atk.StunValue = 3;
                atk.PushOnFrame = 0;
                atk.EndBuffer = 0;
                atk.SelfPushOnHit = new Vector2(0.0f, 0.0f);
                atk.EnemyPush = new Vector2(0.0f, 0.0f);
                atk.CharPush = 0.00f;
                atk.AtkElement = AttackElement.Blunt;
                atk.FreezeFrame = 0;
                atk.InvicibilityFrames = 1;
                atk.Name = "Bat";
                atk.ShakeDef = 1;
                atk.Multihit = new List<int>() { 5 };
            }
            if (rareatk == null)
            {
                rareatk = new Attack();
                rareatk.Anim = rare_fly;
                rareatk.Damage = 0.5f;
                rareatk.StunValue = 3;
                rareatk.PushOnFrame = 0;
                rareatk.EndBuffer = 0;
                rareatk.SelfPushOnHit = new Vector2(0.0f, 0.0f);
                rareatk.EnemyPush = new Vector2(0.0f, 0.0f);
                rareatk.CharPush = 0.00f;
                rareatk.AtkElement = AttackElement.Paralyze;
                rareatk.GiveStatusOneChanceIn = 1;
                rareatk.FreezeFrame = 0;
                rareatk.InvicibilityFrames = 1;
                rareatk.Name = "Bat";
                rareatk.ShakeDef = 1;
                rareatk.Multihit = new List<int>() { 5 };
            }
            Grappleable = false;
            this.makeHitSound = true;
            this.bleeds = true;
            this.hitSparks = true;
            this.ignoreCreatureJumpOn = true;
            this.ignoreCreaturePushing = true;
            this.stateGen = CreatureStateGen.alive;
            this.Width = width;
            this.Height = height;
            this.startingPosition = this.Position = position;
            this.Name = "Bat";
            this.gameobjType = GOType.monster;
            this.type = CreatureType.attack;
            HP = startingHP = hp;
            facingRight = faceRight;
            // Together with the empty CheckCollisions override, this lets the bat fly through
            // terrain and creatures.
            this.NoCollisions = true;
            this.speed = 4f;
            this.Weight = 40;
            this.drawHP = false;

            this.Velocity = Vector2.Zero;

            this.Position = position;
            SetHitboxes();
            this.deathvanishTime = this.dvanishTimeMax = 35;
            this.collisions.Reset();
            forceUpdate = false;
            dontUseMove = true;
            fieryDeath = true;
            fieryDeathFires = 3;
            // A random phase for t offsets the every-180, every-30 and every-6 tick checks and the
            // hover bob between bats.
            t = (uint)RNG.GetI(0, 360);

            this.noHitStop = true;

            minHurt = 30;

            touchtime = 0;

            // IsRare decides which idle animation is shown.
            Animator.SetAnimation(IsRare ? rare_idle : anim_idle, true, true);

            dirLock = 0;

            this.fixedGold = 1;
            this.rewardValue = 2;
            triggered = false;

            targetingPoint = (FloatingEnemyTargetingPoint)RNG.GetI(0, 5);
            blinking = RNG.Coinflip();
            this.facingRight = RNG.Coinflip();
        }

        void SetAttack()
        {
            // Contact calls this on every frame, so an attack already running is left alone rather
            // than restarted.
            if (this.attackProcessor.Active)
            {
                return;
            }
            attackProcessor.InitiateAttack(IsRare ? rareatk : atk, this.Animator);
            // Loops the attack animation from time 1 to one tick before its end with a very large
            // length. The attack keeps cycling while contact lasts and ends only through an
            // EndAttack call in Update or TookHit.
            attackProcessor.QueueSubloop(1, (IsRare ? rareatk : atk).GetAnimation().GetDuration() - 1, 9999999);
        }

        public override void Die()
        {
            if(IsRare)
            {
                // Adds the rare-bat achievement key to the queue before the base death handling
                // runs.
                SteamManager.AchievementQueue.Add("RareBat");
            }
            AudioManager.PlaySound("BatDeath", RNG.GetF(0.6f, 0.7f), RNG.GetF(-0.15f, 0.15f));
            base.Die();
        }

        public override void Reset()
        {
            // A one-in-a-hundred chance of the rare variant, re-rolled on every reset.
            IsRare = RNG.OneChanceIn(100);
            if (IsRare)
            {
                Name = "AlbinoBat";
            }
            else
            {
                Name = "Bat";
            }
            // The attack is ended and the animation replaced before base.Reset. The per-bat fields
            // are re-rolled after it, so these values are the ones left in place.
            attackProcessor.EndAttack(true);
            Animator.SetAnimation(IsRare ? rare_idle : anim_idle,true,true);
            base.Reset();
            t = 0;
            dirLock = 0;
            targetingPoint = (FloatingEnemyTargetingPoint)RNG.GetI(0, 5);
            blinking = RNG.Coinflip();
            this.facingRight = RNG.Coinflip();
            this.triggered = false;
            dir = Vector2.Zero;
            accel = 0;
        }


        public override void Update()
        {
            // Any attack in progress is cancelled while the bat is hurt or dead. An attack still
            // looping can keep running after these checks only if neither applies.
            if(this.hurt > 0 || this.HP <= 0)
            {
                this.attackProcessor.EndAttack(true);
            }

            this.ignoreCreatureJumpOn = true;
            this.ignoreCreaturePushVal = 3;
            Movement();
            // Push forces are cleared after the bat has moved, so nothing external moves it. Its
            // position comes only from Movement.
            this.pushVector = this.constantPush = Vector2.Zero;
            this.ProcessAttacks();
            base.Update();
            // Both counters keep falling below zero. Checks elsewhere only test for values above
            // zero.
            this.hurt--;
            this.stun--;
            if (triggered && Collision.Between(this.worldCollider, Player.worldCollider))
            {
                touchtime++;
                // The attack starts on the second consecutive frame of overlap. A single-frame
                // graze does not start it.
                if(touchtime >= 2)
                {
                    SetAttack();
                    // Each contact frame freezes steering for 20 frames, so the bat drifts through
                    // the player on its current heading before it re-aims.
                    dirLock = 20;
                    targetingPoint = (FloatingEnemyTargetingPoint)RNG.GetI(0, 5);
                }
            }
            else
            {
                touchtime = 0;
                if (triggered)
                {
                    // While chasing without contact, the target anchor changes every 180 ticks, so
                    // the bat circles different sides of the player.
                    if (t % 180 == 0)
                    {
                        targetingPoint = (FloatingEnemyTargetingPoint)RNG.GetI(0, 5);
                    }
                    if (attackProcessor.Active)
                    {
                        // On losing contact mid-attack, the current frame is saved before
                        // EndAttack. The fly animation then resumes from that frame and the wing
                        // cycle does not jump.
                        int temp = Animator.GetFrameIndex;
                        attackProcessor.EndAttack(true);

                        Animator.SetAnimation(IsRare ? rare_fly : anim_fly, true, true, temp);
                    }
                    else
                    {
                        Animator.SetAnimation(IsRare ? rare_fly : anim_fly, true);
                    }
                }
                else
                {
                    Animator.SetAnimation(IsRare ? rare_idle : anim_idle, true);
                    if (blinking)
                    {
                        // Each frame spent on frame 0 has a 1-in-3 chance to pin the animation on
                        // frame 1 through a one-frame subloop.
                        if(Animator.GetFrameIndex == 0 && RNG.OneChanceIn(3))
                        {
                            Animator.subLoop = true;
                            Animator.subloopStart = 1;
                            Animator.subloopEnd = 1;
                        }
                        if(Animator.subLoop)
                        {
                            // A pinned frame is released with a 1-in-5 chance, checked once every
                            // 30 ticks.
                            if(t % 30 == 0 && RNG.OneChanceIn(5))
                            {
                                Animator.SuspendSubLoop();
                            }
                        }
                        else
                        {
                            // Without a pin, the idle is sent back to frame 0 once it passes frame
                            // 1, so blinking stays within frames 0–1.
                            if(Animator.GetFrameIndex >= 2)
                            {
                                Animator.SetFrame(0);
                            }
                        }
                        // Every 30 ticks there is a 1-in-10 chance to leave blink mode and let the
                        // full idle animation play.
                        if(t % 30 == 0 && RNG.OneChanceIn(10))
                        {
                            Animator.subLoop = false;
                            blinking = false;
                        }
                    }
                    else
                    {
                        // Once the full idle animation reaches frame 13, the bat returns to blink
                        // mode.
                        if(Animator.GetFrameIndex >= 13)
                        {
                            blinking = true;
                        }
                    }
                }
            }

            // Base physics sees no movement or velocity carried over from this frame. Position is
            // driven only by Movement.
            oldPosition = cleanPos = Position;
            this.Velocity = this.pushVector = Vector2.Zero;
        }


        /// <summary>
        /// Excludes Tilemap Collision Checking.
        /// </summary>
        protected override void CheckCollisions()
        {


        }

        public static void Poke()
        {
        }

        public override void TookHit(bool dmg = false)
        {
            base.TookHit(dmg);
            // The hurt counter is set to 30 frames. Update keeps cancelling attacks until it has
            // counted back to zero.
            hurt = 30;
            this.attackProcessor.EndAttack(true);
        }

        /// <summary>
        /// Wakes the bat when the player is close or visible. Once triggered, it plays the flap
        /// sound and steers dir toward the chosen anchor on the player, then sets accel and facing.
        /// </summary>
        private void FollowPlayer()
        {
            // The countdown runs every frame, triggered or not.
            if(dirLock > 0)
            {
                dirLock--;
            }
            if(!triggered)
            {
                // Distance is measured between the two colliders' bottom centres.
                distToPlayer = (Player.worldCollider.getBottomCenter - this.worldCollider.getBottomCenter).Length();
                if (distToPlayer <= 144)
                {
                    // Within 32 units the bat triggers at once. Between 32 and 144 it needs the
                    // vision check, which runs only every sixth tick to limit cost.
                    bool trigger = distToPlayer <= 32;
                    if (!trigger)
                    {
                        if (t % 6 == 0)
                        {
                            if (FunctionDump.FakeRaycastVision( this.worldCollider.getCenter, Player))
                            {
                                trigger = true;
                            }
                        }
                    }
                    if (trigger)
                    {
                        triggered = true;
                        AudioManager.PlaySound("BatScreech",RNG.GetF(0.6f,0.7f), RNG.GetF(-0.15f,0.15f));
                        // Returning here means steering starts on the next frame. The screech
                        // plays once per trigger.
                        return;
                    }
                }
            }
            else
            {
                if(Animator.GetFrameIndex == 1)
                {
                    if(FlapSound)
                    {
                        FlapSound = false;
                        AudioManager.PlaySound("BatFlap", RNG.GetF(0.15f, 0.2f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter);
                    }
                }
                else
                {
                    FlapSound = true;
                }
                if(HP > 0 && dirLock <= 0)
                {
                    // Starts at the collider centre, so the center case, and any value not listed
                    // in the switch, aims at the middle.
                    Vector2 pos = Player.worldCollider.getCenter;
                    switch(this.targetingPoint)
                    {
                        case FloatingEnemyTargetingPoint.UpperLeft:
                            pos = Player.worldCollider.getTopLeftCorner;
                            // The 2-unit offsets move each edge or corner anchor inward, so the
                            // target lies inside the player's collider.
                            pos += (new Vector2(2,2));
                            break;
                        case FloatingEnemyTargetingPoint.UpperCenter:
                            pos = Player.worldCollider.getTopCenter;
                            pos += (new Vector2(0, 2));
                            break;
                        case FloatingEnemyTargetingPoint.UpperRight:
                            pos = Player.worldCollider.getTopRightCorner;
                            pos += (new Vector2(-2, 2));
                            break;
                        case FloatingEnemyTargetingPoint.MidLeft:
                            pos = Player.worldCollider.getLeftCenter;
                            pos += (new Vector2(2, 0));
                            break;
                        case FloatingEnemyTargetingPoint.MidCenter:
                            pos = Player.worldCollider.getCenter;
                            break;
                        case FloatingEnemyTargetingPoint.MidRight:
                            pos = Player.worldCollider.getRightCenter;
                            pos += (new Vector2(-2, 0));
                            break;
                        case FloatingEnemyTargetingPoint.LowerLeft:
                            pos = Player.worldCollider.getBottomLeftCorner;
                            pos += (new Vector2(2, -2));
                            break;
                        case FloatingEnemyTargetingPoint.LowerCenter:
                            pos = Player.worldCollider.getBottomCenter;
                            pos += (new Vector2(0, -2));
                            break;
                        case FloatingEnemyTargetingPoint.LowerRight:
                            pos = Player.worldCollider.getBottomRightCorner;
                            pos += (new Vector2(-2, -2));
                            break;
                    }

                    Vector2 newdir = pos - this.worldCollider.getCenter;
                    // When the bat already sits on the target point, newdir stays zero and is not
                    // normalized.
                    if (newdir != Vector2.Zero) newdir.Normalize();
                    // Example: dir.X 0 toward newdir.X 1 becomes 0.04 after one frame and about
                    // 0.34 after ten, so turns are gradual.
                    this.dir.X = MathHelper.Lerp(dir.X, newdir.X, 0.04f);
                    this.dir.Y = MathHelper.Lerp(dir.Y, newdir.Y, 0.04f);
                    // Speed grows as the current heading matches the target. For example, dir.X
                    // 0.2 against newdir.X 0.8 gives 25, and the average is capped at 1, so accel
                    // quickly reaches 5. When a newdir component is 0, the division gives infinity
                    // or NaN; NaN is treated like a full match and capped to 1.
                    float xdiff = Math.Abs((dir.X / newdir.X) * 100);
                    float ydiff = Math.Abs((dir.Y / newdir.Y) * 100);
                    float average = xdiff + ydiff;
                    average *= 0.5f;
                    if(average > 1 || float.IsNaN(average)) average = 1;
                    accel = 5 * average;


                    // A zero dir.X leaves facing unchanged.
                    if (dir.X > 0)
                    {
                        facingRight = true;
                    }
                    else if (dir.X < 0)
                    {
                        facingRight = false;
                    }
                }
            }
        }

        protected override void OutlineGlowing()
        {
        }

        void UpdatePosition()
        {
            // When dead or not updated this frame, the heading is cleared, so movement stops. The
            // bat must build dir up again from zero afterwards.
            if(HP <= 0 || !updatedThisFrame)
            {
                dir = Vector2.Zero;
            }
            // Example: dir (0.5, 0) with accel 5 moves the bat 2.5 units right this frame.
            this.Position += dir * accel;
        }

        void Movement()
        {
            // While paused, neither steering nor the bob runs, so the bat stays where it is.
            if (GameManager.pause)
            {
                return;
            }
            if(HP > 0)
            FollowPlayer();
            if (dir != null)
            {
                if (dir != Vector2.Zero)
                {
                    UpdatePosition();
                }
            }
            if(updatedThisFrame)
            if(triggered)
            {
                // Hover bob of at most 0.2 units per frame, with a period of about 94 ticks (2π ×
                // 15). It is applied only while chasing.
                Position.Y += (float)Math.Sin(t / 15f) * 0.2f;
            }
        }
    }
}
