/*
 * Runs a small fish enemy that stays inside the room's Water objects, chases the player when close
 * and damages on sustained contact. Each Update calls Movement, which runs FollowPlayer to set the
 * step vector dir, adds a sine bob, moves by dir through UpdatePosition and then clamps the fish
 * back inside the water in PositionCorrection. After that the attack runs and base.Update follows,
 * and a contact check starts or ends the attack. The idle animation and the single Attack are
 * static, so every fish shares them, and the first Init call builds them.
 */
using LanneRia.Colliders;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;


namespace LanneRia.GameObjects
{
    class EnemyFish : Enemy
    {
        /// <summary>
        /// Picks which point on the player's collider the fish swims to. Init and Reset both set it
        /// by casting a random integer to the enum.
        /// </summary>
        FloatingEnemyTargetingPoint targetingPoint;
        /// <summary>
        /// Static, so the load in Init happens once and every fish shares this animation.
        /// </summary>
        static Animation anim_idle;
        static Attack atk;

        /// <summary>
        /// Step added to Position each frame. While chasing it is normalised to length 1; while
        /// drifting it decays and is floored at 0.5 on X.
        /// </summary>
        Vector2 dir = Vector2.Zero;
        /// <summary>
        /// Counts consecutive frames in which the fish and player colliders overlap; it drops to 0
        /// as soon as they separate.
        /// </summary>
        int touchtime = 0;

        /// <summary>
        /// Chase flag plus its value from the previous frame. Either one keeps the chase going
        /// without the facing test in FollowPlayer.
        /// </summary>
        bool goingafterplayer = false;
        bool goingafterplayerold = false;

        public EnemyFish(Vector2 position, int width, int height, float hp, bool faceRight)
        {
            Init(position, width, height, hp, faceRight);

            drawColor = Color.White;
            // Init has already set t to a random phase; this puts a newly built fish's bob back at
            // phase 0, while Reset randomises it again.
            t = 0;
            Player = GameManager.GetPlayer();
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1, bool faceRight = true)
        {
            // Shared statics are built only by the first fish to initialise; later instances reuse
            // them.
            if (anim_idle == null)
            {
                anim_idle = Animation.Load("enemyTinyFish.xml", "Content//Textures//Enemy//EnemyAir//");
            }
            if (atk == null)
            {
                atk = new Attack();
                atk.Anim = anim_idle;
                // The attack reuses the idle animation, which is what lets Update swap between the
                // two while keeping the frame index.
                atk.Damage = 0.5f;
                atk.StunValue = 3;
                atk.PushOnFrame = 0;
                atk.EndBuffer = 0;
                atk.SelfPushOnHit = Vector2.Zero;
                atk.EnemyPush = Vector2.Zero;
                atk.CharPush = 0f;
                atk.AtkElement = AttackElement.Pierce;

                atk.FreezeFrame = 0;
                atk.InvicibilityFrames = 1;
                atk.Name = "Tonnikala";
                atk.ShakeDef = 1;

                atk.Multihit = new List<int>() { 5 };        
            }




            Grappleable = false;
            makeHitSound = true;
            bleeds = true;
            hitSparks = true;
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;
            stateGen = CreatureStateGen.alive;


            Width = width;
            Height = height;
            startingPosition = Position = position;
            Name = "Tonnikala";
            gameobjType = GOType.monster;
            HP = startingHP = hp;
            facingRight = faceRight;
            // The fish ignores normal collisions; its only bounds come from PositionCorrection
            // keeping it in water.
            NoCollisions = true;
            speed = 3f;
            Weight = 40f;
            drawHP = false;
            Velocity = Vector2.Zero;
            Position = position;
            SetHitboxes();

            deathvanishTime = dvanishTimeMax = 35;


            collisions.Reset();

            // The attack starts right away and holds in a subloop from frame 1 to the
            // second-to-last frame, the same call SetAttack makes.
            attackProcessor.InitiateAttack(atk, Animator, 0);
            attackProcessor.QueueSubloop(1, atk.GetAnimation().GetDuration() - 1, 9999999);
            forceUpdate = true;
            dontUseMove = true;
            fieryDeath = true;
            fieryDeathFires = 2;

            targetingPoint = (FloatingEnemyTargetingPoint)RNG.GetI(0, 8);
            // Random phase for the vertical bob that Movement computes from t.
            t = (uint)RNG.GetI(0, 360);
            fixedGold = 0;

            rewardValue = 2;
            CountsAsKill = false;
        }
        void SetAttack()
        {
            // Returns early while an attack runs, so every overlapping frame after the third does
            // not restart it.
            if ( attackProcessor.Active)
                return;
            attackProcessor.InitiateAttack(atk, Animator, 0);
            attackProcessor.QueueSubloop(1, atk.GetAnimation().GetDuration() - 1, 9999999);
        }
        public override void Reset()
        {
            attackProcessor.EndAttack(true);
            Animator.SetAnimation(anim_idle, true, true);
            base.Reset();
            // Each reset gives a random tint: every colour channel lies between 0.6 and 1, and
            // alpha between 0.9 and 1.
            drawColor = new Color(
                RNG.GetF(0.6f, 1f),
                RNG.GetF(0.6f, 1f),
                RNG.GetF(0.6f, 1f),
                RNG.GetF(0.9f, 1f));

            targetingPoint = (FloatingEnemyTargetingPoint)RNG.GetI(0, 8);
            t = (uint)RNG.GetI(0, 360);
            touchtime = 0;


        }
        public override void Update()
        {
            // No contact damage while hurt or dead; TookHit's hurt = 30 keeps the attack off for
            // those frames.
            if (hurt > 0 || HP <= 0) attackProcessor.EndAttack(true);
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushVal = 3;

            Movement();
            // Push values are cleared between movement and attack processing, so outside pushes
            // never move the fish.
            pushVector = constantPush = Vector2.Zero;

            ProcessAttacks();
            base.Update();
            // Both timers drop by one each frame here and can go negative; the code only tests
            // hurt > 0.
            hurt--;stun--;
            if (Collision.Between(worldCollider, Player.worldCollider))
            {
                touchtime++;
                // The attack starts on the third straight overlapping frame, when touchtime
                // reaches 3.
                if (touchtime > 2)
                {
                    SetAttack();
                }
            }
            else
            {
                touchtime = 0;

                if (attackProcessor.Active)
                {
                    // The attack and idle use the same animation, so idle resumes at the current
                    // frame and the sprite does not jump.
                    int frame = Animator.GetFrameIndex;
                    attackProcessor.EndAttack(true);
                    Animator.SetAnimation(anim_idle, true, true, frame);
                }
                else
                {
                    Animator.SetAnimation(anim_idle, true);
                }
            }

            // oldPosition and cleanPos are synced to the final position, and Velocity is zeroed,
            // because all movement goes through dir.
            oldPosition = cleanPos = Position;
            Velocity = pushVector = Vector2.Zero;
            goingafterplayerold = goingafterplayer;
            t++;
        }
        public static void Poke()
        {
            
        }
        /// <summary>
        /// Sets hurt to 30 and cuts off any running attack, so a hit fish stops damaging for those
        /// frames.
        /// </summary>
        public override void TookHit(bool dmg = false)
        {
            base.TookHit(dmg);
            hurt = 30;
            attackProcessor.EndAttack(true);
        }
        /// <summary>
        /// Sets dir toward one of nine points on the player's collider, each moved 2 pixels inward
        /// from the edge. For example, UpperLeft aims at the top-left corner plus (2, 2). Unlisted
        /// values keep the centre.
        /// </summary>
        void FollowPlayer()
        {
            Vector2 targetPoint = Player.worldCollider.getCenter;

            switch (targetingPoint)
            {
                case FloatingEnemyTargetingPoint.UpperLeft:
                    targetPoint = Player.worldCollider.getTopLeftCorner;
                    targetPoint += new Vector2(2, 2);
                    break;
                case FloatingEnemyTargetingPoint.UpperCenter:
                    targetPoint = Player.worldCollider.getTopCenter;
                    targetPoint += new Vector2(0, 2);
                    break;
                case FloatingEnemyTargetingPoint.UpperRight:
                    targetPoint = Player.worldCollider.getTopRightCorner;
                    targetPoint += new Vector2(-2, 2);
                    break;
                case FloatingEnemyTargetingPoint.MidLeft:
                    targetPoint = Player.worldCollider.getLeftCenter;
                    targetPoint += new Vector2(2, 0);
                    break;
                case FloatingEnemyTargetingPoint.MidCenter:
                    targetPoint = Player.worldCollider.getCenter;
                    break;
                case FloatingEnemyTargetingPoint.MidRight:
                    targetPoint = Player.worldCollider.getRightCenter;
                    targetPoint += new Vector2(-2, 0);
                    break;
                case FloatingEnemyTargetingPoint.LowerLeft:
                    targetPoint = Player.worldCollider.getBottomLeftCorner;
                    targetPoint += new Vector2(2, -2);
                    break;
                case FloatingEnemyTargetingPoint.LowerCenter:
                    targetPoint = Player.worldCollider.getBottomCenter;
                    targetPoint += new Vector2(0, -2);
                    break;
                case FloatingEnemyTargetingPoint.LowerRight:
                    targetPoint = Player.worldCollider.getBottomRightCorner;
                    targetPoint += new Vector2(-2, -2);
                    break;
            }

            // Chasing needs the fish alive and within 144 of the player. A new chase also needs
            // the fish to already face the player; once chasing, facing no longer matters while it
            // stays in range.
            if (distToPlayer <= 144 && HP > 0)
            {
                if(goingafterplayer || goingafterplayerold || (PlayerIsOnRightSide() && facingRight) || (!PlayerIsOnRightSide() && !facingRight))
                {
                    goingafterplayer = true;
                    dir = targetPoint - worldCollider.getCenter;
                    // If the fish sits exactly on the target, dir stays zero, and Movement then
                    // skips UpdatePosition.
                    if (dir != Vector2.Zero)
                    {
                        dir.Normalize();
                        if(dir.X > 0)
                        {
                            facingRight = true;
                        }
                        else if(dir.X < 0)
                        {
                            facingRight = false;
                        }
                    }
                }
                else
                {
                    goingafterplayer = false;
                    // Drift keeps 95% of dir each frame. X never falls below 0.5 toward the facing
                    // side, so the fish keeps swimming. Y is zeroed under 0.1; starting at 0.3,
                    // that happens after 22 frames (0.3 × 0.95^22 ≈ 0.097).
                    dir.X *= 0.95f;
                    dir.Y *= 0.95f;
                    if (Math.Abs(dir.X) < 0.5f)
                    {
                        dir.X = facingRight ? 0.5f : -0.5f;
                    }
                    if (Math.Abs(dir.Y) < 0.1f)
                    {
                        dir.Y = 0;
                    }
                }
            }
            else
            {
                goingafterplayer = false;
                dir.X *= 0.95f;
                dir.Y *= 0.95f;
                if (Math.Abs(dir.X) < 0.5f)
                {
                    dir.X = facingRight ? 0.5f : -0.5f;
                }
                if (Math.Abs(dir.Y) < 0.1f)
                {
                    dir.Y = 0;
                }
            }
        }
        void UpdatePosition()
        {

            // A dead fish stops moving, but its position is still synced.
            if (HP <= 0)
                dir = Vector2.Zero;

            Position += dir; oldPosition = cleanPos = Position;
        }
        /// <summary>
        /// Keeps the fish in the water it overlaps. One probe is shifted a full width plus 4 pixels
        /// ahead in the facing direction, and one a full height plus 5 up or down by the sign of
        /// dir.Y. A probe that touches no water means that edge is near.
        /// </summary>
        void PositionCorrection()
        {
            Rect rightFrontCheck = Collision.MakeCopyOfRect(worldCollider);
            rightFrontCheck.setOffset(facingRight ? rightFrontCheck.getWidth + 4 : -rightFrontCheck.getWidth - 4, 0);


            Rect topCheck = Collision.MakeCopyOfRect(worldCollider);
            topCheck.setOffset(0, dir.Y >= 0 ? topCheck.getHeight + 5 : -topCheck.getHeight - 5);

            // -666 marks "no clamp computed yet", so the Y clamp only fires once yx has been set
            // from a water edge.
            float hx = -666;
            float yx = -666;

            foreach (Water w in RoomManager.instance.currentRoom.extraObjects.OfType<Water>())
            {
                if (Collision.Between(w.Collider, worldCollider))
                {
                    if (!CheckIfRectCollidesWithWaters(topCheck))
                    {

                        // Moving up, the fish is held 5 pixels below the water's top; moving down,
                        // its bottom is held 5 pixels above the water's bottom.
                        if (dir.Y < 0)
                        {
                            yx = w.Collider.getTop + 5;
                        }
                        else if (dir.Y > 0)
                        {
                            yx = w.Collider.getBottom - 5 - worldCollider.getHeight;
                        }
                        if (dir.Y < 0 && Position.Y < yx && yx != -666)
                        {
                            Position.Y = yx;
                        }
                        else if (dir.Y > 0 && Position.Y > yx && yx != -666)
                        {
                            Position.Y = yx;
                        }

                    }

                    if (!CheckIfRectCollidesWithWaters(rightFrontCheck))
                    {
                        // Near a side edge, a chasing fish is clamped 4 pixels inside that edge so
                        // it waits for the player; a drifting fish turns around instead.
                        if (goingafterplayer || goingafterplayerold)
                        {
                            if (facingRight)
                            {
                                hx = w.Collider.getRight - worldCollider.getWidth - 4;

                                if (worldCollider.getRight > hx)
                                {
                                    Position.X = hx;
                                }
                            }
                            else
                            {
                                hx = w.Collider.getLeft + 4;

                                if (worldCollider.getLeft < hx)
                                {
                                    Position.X = hx;
                                }
                            }
                        }
                        else
                        {
                            facingRight = !facingRight;
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Returns true as soon as r overlaps any Water in the current room, and false when the
        /// room has none.
        /// </summary>
        bool CheckIfRectCollidesWithWaters(Rect r)
        {
            foreach (Water w in RoomManager.instance.currentRoom.extraObjects.OfType<Water>())
            {
                if (Collision.Between(w.Collider, r))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Empty override, so none of the base collision handling runs for this fish.
        /// </summary>
        protected override void CheckCollisions()
        {
        }
        void Movement()
        {
            // A dead fish skips steering and keeps its last dir, which UpdatePosition then zeroes.
            if (HP > 0)
            {
                FollowPlayer();
            }

            if (updatedThisFrame)
            {
                float holdPosY = Position.Y;

                // The bob adds sin(t/30) × 0.15 per frame. For example, t = 45 gives sin(1.5) ≈
                // 0.997, about 0.15 pixels down. One full cycle takes about 188 frames.
                Position.Y += (float)Math.Sin((float)t / 30) * 0.15f;

                // The bob is undone if it would carry the fish's collider fully out of all water.
                if (!CheckIfRectCollidesWithWaters(worldCollider))
                {
                    Position.Y = holdPosY;
                }
            }
            if(dir != default(Vector2) && dir != Vector2.Zero)
            {
                UpdatePosition();
            }

            // Correction runs even when the fish did not move this frame, so the bob cannot leave
            // it past a water edge.
            PositionCorrection();
        }
    }
}
