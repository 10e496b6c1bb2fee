/*
 * Drives a small jumping enemy that pounces toward the player across horizontal and vertical gaps,
 * then uses one of two close-range attacks once it is near. Each UpdateAI call measures the
 * vertical gap, counts frames spent on slopes, clears the pounce flags after a landing, and calls
 * Standing or Attacking depending on whether the player is seen. It then calls Moves, which
 * launches the stored jump velocity on a set frame of the pounce animation. The flag jumping marks
 * a planned pounce and jumped marks that the launch happened; the landing code clears both
 * together. HandleAnimStates picks pounce frames from how much upward speed is left, and those
 * frame numbers are what the landing checks in UpdateAI test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    /// <summary>
    /// Pounce-and-strike enemy; the jump logic is spread over Attacking and Standing (plan), Moves
    /// and Jump (launch), UpdateAI (landing) and HandleAnimStates (frames).
    /// </summary>
    class EnemySpider : Enemy
    {
        /// <summary>
        /// Shared by every spider and filled only by the first Init that finds it null. Index 0
        /// must stay the swipe, because UpdateAI picks its sound by comparing against index 0 and
        /// CheckMovelist forces index 0 when the player is above.
        /// </summary>
        static List<WeightedItem<Attack>> spideyAttacks;
        bool jumping = false; //are we currently in pounce mode?
        bool jumped = false; //did we jump yet?
        /// <summary>
        /// Set by Attacking or Standing and applied by Jump; X is negative when facing left, and Y
        /// is negative for an upward launch, since a larger bottom Y means lower on screen.
        /// </summary>
        Vector2 jumpVel = Vector2.Zero; //jump velocity
        /// <summary>
        /// Absolute difference between the two colliders' bottom edges, refreshed at the start of
        /// every UpdateAI. It is compared with 32 to choose a high jump or a hop, with 16 in
        /// CheckMovelist, and divided by 6 in Jump.
        /// </summary>
        float distToPlayerOnY = 0f;
        /// <summary>
        /// Consecutive frames on a slope, counting the previous frame's slope flag too; any value
        /// above zero changes the jump speeds in Attacking.
        /// </summary>
        int slopeTime;

        /// <summary>
        /// All setup happens in Init; the default hp here is 5, not Init's default of 1.
        /// </summary>
        public EnemySpider(Vector2 position, int width, int height, float hp = 5f, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
        }

        /// <summary>
        /// Clears the pounce state so a reset spider does not carry on a half-finished jump, then
        /// runs the shared reset.
        /// </summary>
        public override void Reset()
        {
            jumping = jumped = false;
            jumpVel = Vector2.Zero;
            distToPlayerOnY = 0f;
            base.Reset();
        }

        /// <summary>
        /// Sets stats, loads animations, builds the shared attack list on first use and caches the
        /// player reference that UpdateAI reads every frame.
        /// </summary>
        public override void Init(Vector2 position, int width, int height, float hp = 1f, bool faceRight = true)
        {
            Name = "Spiderbro";
            // The spider's own bite below carries the Poison element.
            immunity.Add(AttackElement.Poison);
            visionHeight = 18;
            Grappleable = false;
            Position = startingPosition = position; //set initial position, and record it
            Width = width;
            Height = height;
            HP = startingHP = hp;
            drawHP = true;
            collisions.Reset();
            facingRight = faceRight;
            startFacingRight = facingRight;
            // Range is 1.9 collider widths, so a collider 20 wide attacks from 38 away.
            attackDistance = worldCollider.getWidth * 1.9f;
            speed = 1f;
            Weight = 40f;
            drawColor = Color.White;
            fixedGold = 1;
            rewardValue = 2;
            
            playerFollowTime = 300f; //time to spot the player (in update frames)
            timeBetweenActionsTimer = 0;
            timeBetweenActions = 30; //pause between actions (in update frames) (30 = half a second

            timeBetweenAttacksTimer = 0;
            timeBetweenAttacks = 20; //time between attacks (in update frames) (30 = half a seconds

            stunThreshold = 10; //damage needed to stun
            stunCap = 50;

            string path = FilePaths.content + "Textures//Enemy//EnemyMonster//";
            // The hit and death keys load the same file as idle.
            Animator.AnimationCache.Add("pounce", Animation.Load("enemySpidey_pounce.xml", path));
            Animator.AnimationCache.Add("idle", Animation.Load("enemySpidey_idle.xml", path));
            Animator.AnimationCache.Add("hit", Animation.Load("enemySpidey_idle.xml", path));
            Animator.AnimationCache.Add("death", Animation.Load("enemySpidey_idle.xml", path));

            Animator.SetAnimation("idle", true, true, 0);

            // Built only once, so only the first spider's loads and values are used by every later
            // spider.
            if (spideyAttacks == null)
            {
                spideyAttacks = new List<WeightedItem<Attack>>();

                Attack spideyAttack1 = new Attack();
                spideyAttack1.Anim = Animation.Load("enemySpidey_attack.xml", path);
                spideyAttack1.RecoveryFrames = 8;
                spideyAttack1.EndBuffer = 4;
                spideyAttack1.Name = "spideyattack";
                spideyAttack1.StartupFrames = 2;
                spideyAttack1.SelfPushOnHit = Vector2.Zero;
                spideyAttack1.EnemyPush = new Vector2(6f, 0f);
                spideyAttack1.LockStart = 0;
                // The attack is locked from frame time 0 to the end of its animation.
                spideyAttack1.LockEnd = spideyAttack1.GetAnimation().GetDuration();
                spideyAttack1.WhiffStun = 20;
                spideyAttack1.CharPush = 2f;
                // Push lands two time units before the swipe's fifth frame.
                spideyAttack1.PushOnFrame = (ushort)(spideyAttack1.GetAnimation().GetTimeToFrame(5) - 2);
                spideyAttack1.AtkHeight = AttackHeight.Overhead;
                spideyAttack1.HyperArmour = 2f;
                spideyAttack1.Damage = 0.8f;
                // Both entries have weight 0.5, an even share for the weighted pick.
                spideyAttacks.Add(new WeightedItem<Attack>( 
                    spideyAttack1, 0.5f));

                Attack spideyAttack2 = new Attack();
                spideyAttack2.Anim = Animation.Load("enemySpidey_bite.xml", path);
                spideyAttack2.RecoveryFrames = 8;
                spideyAttack2.EndBuffer = 4;
                spideyAttack2.Name = "spideybite";
                spideyAttack2.StartupFrames = 2;
                spideyAttack2.SelfPushOnHit = Vector2.Zero;
                spideyAttack2.EnemyPush = new Vector2(6f, 0f);
                spideyAttack2.LockStart = 0;
                spideyAttack2.LockEnd = spideyAttack2.GetAnimation().GetDuration();
                spideyAttack2.WhiffStun = 20;
                spideyAttack2.CharPush = 4f;
                // The bite pushes two time units before its fourth frame and, unlike the swipe, is
                // low, poisonous and has more armour (3).
                spideyAttack2.PushOnFrame = (ushort)(spideyAttack2.GetAnimation().GetTimeToFrame(4) - 2);
                spideyAttack2.AtkElement = AttackElement.Poison;
                spideyAttack2.AtkHeight = AttackHeight.Low;
                spideyAttack2.HyperArmour = 3f;
                spideyAttack2.Damage = 0.6f;
                spideyAttacks.Add(new WeightedItem<Attack>(spideyAttack2, 0.5f));

            }
           

            deathvanishTime = dvanishTimeMax = 35; //time before dead body vanishes (in frames) + how long it lasts and a third.
            fieryDeath = true; //this guy bursts into flames when he dies!
            fieryDeathFires = 4;
            gameobjType = GOType.monster;

            jumping = false; //is he currently jumping?
            waterWalker = true;

            // UpdateAI, Attacking and Jump all read Player without a null check, so this must be
            // set before the first update.
            Player = GameManager.GetPlayer(); //set this guy's target, for ease
        }

        /// <summary>
        /// Plays the death sound with randomized parameters before the shared death handling.
        /// </summary>
        public override void Die()
        {
            AudioManager.PlaySound("SpiderDeath", RNG.GetF(0.8f, 0.90f), RNG.GetF(-0.10f, 0.10f));
            base.Die();
        }

        /// <summary>
        /// Runs once per update; the landing checks come before Standing or Attacking so a finished
        /// pounce is cleared before a new one is planned.
        /// </summary>
        override protected void UpdateAI()
        {
            // Set again every frame so these push and jump-on settings stay in force however other
            // code changes them.
            ignoreCreaturePushVal = 2;
            //death for something this small and stuff? sure why not.
            ignoreCreatureJumpOn = ignoreCreaturePushing = true;
            
            //how far away are we on the Y axis?
            distToPlayerOnY = Math.Abs(Player.worldCollider.getBottom - worldCollider.getBottom);
 
            // Using onSlopeOld as well keeps the count going for one frame after leaving a slope.
            if (collisions.onSlope || collisions.onSlopeOld)
                slopeTime++;
            else
                slopeTime = 0;

            //if he's landed after a jump
            if ((collisions.airTime <= 0 &&
                (jumping || jumped))||attackProcessor.Active)
            {
                // Reached on ground contact during a pounce, or on any frame an attack is active.
                // Waiting until frame index 4 or later stops the launch frame, still touching the
                // ground, from ending the pounce at once; resetting both timers makes the spider
                // pause before acting again.
                if (Animator.GetFrameIndex > 3)
                {
                    constantPushTimer = 0;
                    jumping = false; //we're done pouncing!
                    jumped = false;
                    jumpVel = Vector2.Zero;
                    timeBetweenActionsTimer = timeBetweenActions;
                    timeBetweenAttacksTimer = timeBetweenAttacks;
                }

            }
            else if (jumping || jumped)
            {
                // Mid-air fallback: from frame 5 on it checks water or ground directly, ends the
                // pounce the same way and sets airTime to 1.
                if (Animator.GetFrameIndex >= 5)
                {
                    if (collisions.onWater || Collision.Grounded(worldCollider, Velocity, false, waterWalker))
                    {
                        constantPushTimer = 0;
                        jumping = false; //we're done pouncing!
                        jumped = false;
                        jumpVel = Vector2.Zero;
                        timeBetweenActionsTimer = timeBetweenActions;
                        timeBetweenAttacksTimer = timeBetweenAttacks;
                        collisions.airTime = 1;
                    }
                } 
            }

            // Visibility alone chooses the behaviour; this spider does not use the base AI modes.
            if (canSeePlayer == false)
            {
                Standing();
            }
            else
            {
                Attacking();
            }

            // Any lock or a zero horizontal intent makes the spider stand.
            if (horizMove == HorizMove.none || charLock) //not attacking or being attacked
            {
                stateMove = CreatureStateMove.stand;
                StopMoving();
            }
            else
            {
                stateMove = CreatureStateMove.walk;
            }


            // Runs after Attacking or Standing so a pounce planned this frame can launch as soon
            // as its animation frame matches.
            Moves();
            // The spotting sound needs sight to have just begun (oldCanSee not positive), the
            // follow timer to be at least playerFollowTime, and the 210-frame cooldown set below
            // to be over.
            if (oldCanSee <= 0 && canSeePlayer && canSeePlayerTimer >= playerFollowTime //see the player
                && LastSpotSound <= 0)//time between sounds
            {
                // Picks one of four idle sounds at random, played at the spider's centre.
                switch (RNG.GetI(1,4))
                {
                    case 1: AudioManager.PlaySound("SpiderIdle1", RNG.GetF(0.9f, 1f), RNG.GetF(-0.15f, 0.15f),
                                       worldCollider.getCenter);
                        break;
                    case 2:
                        AudioManager.PlaySound("SpiderIdle2", RNG.GetF(0.9f, 1f), RNG.GetF(-0.15f, 0.15f),
                                       worldCollider.getCenter);
                        break;
                    case 3:
                        AudioManager.PlaySound("SpiderIdle3", RNG.GetF(0.9f, 1f), RNG.GetF(-0.15f, 0.15f),
                                       worldCollider.getCenter);
                        break;
                    case 4: AudioManager.PlaySound("SpiderIdle4", RNG.GetF(0.9f, 1f), RNG.GetF(-0.15f, 0.15f),
                                        worldCollider.getCenter);
                        break;
                }
                LastSpotSound = 210;
            }

            // On frame 1 of an attack, the swipe is found by reference to the first list entry;
            // any other attack, which is the bite, plays an idle sound instead.
            if (attackProcessor.Active) //we're attacking!
            {
                if (attackProcessor.attack == spideyAttacks[0].Item)
                {
                    if (attackProcessor.frames == 1) //sound effect on attack startup
                    {

                        AudioManager.PlaySound("SpiderSwipe", RNG.GetF(0.9f, 1f), RNG.GetF(-0.15f, 0.15f));
                        
                    }
                }
                else
                {
                    if (attackProcessor.frames == 1) //it's the bite.
                    {
                        AudioManager.PlaySound("SpiderIdle1", RNG.GetF(0.9f, 1f), RNG.GetF(-0.15f, 0.15f));
                    }
                }
            }
        }

        //moves what he wants to do based on whether he can SEE the player or not!
        public override void Attacking()
        {
            // Cleared first so every early return leaves CheckAttacks with canAttack false.
            canAttack = false;

            if (charLock || timeBetweenAttacksTimer > 0)
                return; //we don't persue since we're being hurtified

            //can we see the player?
            if (canSeePlayer && jumping == false)
            {
                //close enough to attack
                if (distToPlayerOnX <= attackDistance && distToPlayerOnY <= 32f)
                {
                    // In range means horizontal distance within attackDistance and vertical gap at
                    // most 32. Patrollers also need the player to overlap their height with 24 px
                    // of slack: with a spider top at 100, a player bottom of 80 gives 76 < 80,
                    // which passes.
                    if (baseAI != BaseAI.patrol ||
                        (worldCollider.getTop - 24 < Player.worldCollider.getBottom && //for patrollers, make sure the zone isn't too vertical, 
                        worldCollider.getBottom + 24 > Player.worldCollider.getTop))
                    {

                        canAttack = true;
                    }


                    // Stops to strike and turns to face the player.
                    horizMove = HorizMove.none; //we're here to smash, we need to be within range.
                    if (Player.worldCollider.getCenter.X < worldCollider.getCenter.X)
                    {
                        facingRight = false;
                    }
                    else
                    {
                        facingRight = true;
                    }
                }
                else //let's get him within attack distance
                {
                    // Out of range: faces the player and plans a pounce instead of walking.
                    canAttack = false;

                    if (Player.worldCollider.getCenter.X < worldCollider.getCenter.X)
                    {
                        facingRight = false;
                    }
                    else
                    {
                        facingRight = true;
                    }

                    //ultra jump!
                    if (!attackProcessor.Active && !jumped)
                    {
                        // Only plans the jump; Moves performs the launch when the pounce animation
                        // reaches frame 2.
                        jumping = true;
                        jumped = false;
                        float dist = distToPlayerOnX;
                        // Horizontal speed is distance / 20, capped at 7: 100 px gives 5 and 200
                        // px gives 7. On a slope with the player above, it is 2.
                        float xVeloc = dist / 20f;
                        if (xVeloc > 7f) xVeloc = 7f;
                        if (slopeTime > 0 && Player.worldCollider.getBottom < worldCollider.getBottom) xVeloc = 2f;
                        if (distToPlayerOnY > 32f)
                        {
                            float yVeloc = Math.Min(distToPlayerOnY / 6, 8);
                            if (slopeTime > 0 && yVeloc <= 6)
                                yVeloc = 6;
                            if (Player.worldCollider.getBottom > worldCollider.getBottom) //jumping down
                            {
                                yVeloc = xVeloc;
                            }
                            if (yVeloc < 4) yVeloc = 4;

                            yVeloc += RNG.GetF(-0.75f, 0.75f);
                            xVeloc += RNG.GetF(-0.75f, 0.75f);

                            jumpVel = new Vector2(facingRight ? xVeloc : -xVeloc, -yVeloc);
                        }
                        else //just hop
                        {
                            
                            // The hop value is already negative (upward): -6 on a slope, otherwise
                            // minus the horizontal speed, so 100 px away gives -5. Jumping down
                            // uses -4.
                            float yVeloc = slopeTime > 0 ? -6 : -xVeloc;
                            if (Player.worldCollider.getBottom > worldCollider.getBottom) //jumping down
                            {
                                yVeloc = -4;
                            }

                            yVeloc += RNG.GetF(-0.75f, 0.75f);
                            xVeloc += RNG.GetF(-0.75f, 0.75f);

                            jumpVel = new Vector2(facingRight ? xVeloc : -xVeloc, yVeloc);
                        }
                    }
                }

                //can we see a wall ahead?
                if (CheckIfWalkingToWall())
                {
                    // Stops horizontal movement at a wall or a pit ahead; the jump velocity is not
                    // changed here.
                    horizMove = HorizMove.none;
                }
                else if (CheckIfWalkingToWall() && collisions.onCeiling)
                {
                    horizMove = HorizMove.none;
                }
                else if (Collision.PitAhead(this))
                {
                    horizMove = HorizMove.none;
                }
            }
            
        }

        /// <summary>
        /// Idle behaviour while the player is unseen; a stunned or locked spider does nothing.
        /// </summary>
        public override void Standing()
        {
            if (charLock)
                return;
            // Horizontal movement stops at the start of each call.
            horizMove = HorizMove.none; //if we aren't overriding, stop
            //randomly jump around
            if (jumping == false && canSeePlayerTimer <= 0 && !attackProcessor.Active &&
                RNG.OneChanceIn(240) && !jumped)
            {
                // A one-in-240 chance per frame, only when the player is unseen, no attack is
                // active and no pounce is underway. Horizontal speed is 4 to 7 in the facing
                // direction and vertical speed is -8 to -5 (upward).
                jumping = true;
                jumped = false;

                float veloc = facingRight ? RNG.GetF(4, 7) : RNG.GetF(-7, -4);

                float upVeloc = RNG.GetF(-8, -5);

                jumpVel = new Vector2(veloc, upVeloc);
            }
            // Sets the next random turn at least 45 frames away: turnRandomTime plus -120 to 180,
            // then plus any remaining attack cooldown. With turnRandomTime 100 and an offset of
            // -120 the sum is -20, so 45 is used.
            if (turnRandomly && turnRandomTimer <= 0 && !jumping)
            {
                timeBetweenActionsTimer = timeBetweenActions; //put a tad pause on each other thing
                turncooldown = 0;
                TimeBeforeTurnAround = timeBetweenActionsTimer;
                turnRandomTimer = Math.Max(45, (turnRandomTime + (RNG.GetI(-120, 180))));
                turnRandomTimer += timeBetweenAttacksTimer;
            }
        }

        /// <summary>
        /// Launches only while a pounce is planned and no attack is active. The equality test
        /// against frame 2's time matches on one animation tick, and jumped then keeps the pounce
        /// from re-launching.
        /// </summary>
        void Moves()
        {
            if (jumping) //pounce
            {
                if (!attackProcessor.Active)
                {
                    //do the pouncing effect.
                    var frameFrame = Animator.currentAnim.GetTimeToFrame(2);
                    var timeFrame = Animator.GetAnimationFrameTime();
                    if (timeFrame == frameFrame)
                    {
                        jumped = true;
                        Jump();
                        
                    }
                }
            }
        }

        /// <summary>
        /// Ends any active attack, plays a lower idle sound, sets Velocity to the planned jump and
        /// adds a horizontal push that keeps carrying the spider forward.
        /// </summary>
        void Jump()
        {
            //do the pouncing effect.
            attackProcessor.EndAttack(true);

            var rand = RNG.GetI(1, 4);
            switch (rand)
            {
                case 1: AudioManager.PlaySound("SpiderIdle1", RNG.GetF(0.6f, 0.7f), RNG.GetF(-0.15f, 0.15f),
                                       worldCollider.getCenter);
                    break;
                case 2:
                    AudioManager.PlaySound("SpiderIdle2", RNG.GetF(0.6f, 0.7f), RNG.GetF(-0.15f, 0.15f),
                                       worldCollider.getCenter);
                    break;
                case 3:
                    AudioManager.PlaySound("SpiderIdle3", RNG.GetF(0.6f, 0.7f), RNG.GetF(-0.15f, 0.15f),
                                       worldCollider.getCenter);
                    break;
                case 4: AudioManager.PlaySound("SpiderIdle4", RNG.GetF(0.6f, 0.7f), RNG.GetF(-0.15f, 0.15f),
                                        worldCollider.getCenter);
                    break;
            }

            Velocity = jumpVel;
            // Extra push time is gap / 6 capped at 8, cast to an int: a gap of 30 gives 5. It
            // drops to 0 when the player is higher.
            int slowTime = (int)(distToPlayerOnY / 6f > 8 ? 8 : distToPlayerOnY / 6f); // this is the maximum time it takes for him to slow down
            if (Player.worldCollider.getBottom < worldCollider.getBottom)
                slowTime = 0; //if jumping up, he shouldn't slow down.
            // Push time grows with launch height: a Y speed of -6 gives (150 + 0.5) / 6 = 25, plus
            // the slow time. The push is 30% of the jump's X speed.
            int constantPushTime = (int)((25f * Math.Abs(jumpVel.Y) + 0.5f) / 6);
            constantPushTime += slowTime;
            SetConstantPush(new Vector2(jumpVel.X * 0.3f, 0), constantPushTime);
            // Faces the jump direction; a zero X speed keeps the current facing.
            if (Velocity.X > 0)
            {
                facingRight = true;
            }
            else if (Velocity.X < 0)
            {
                facingRight = false;
            }
        }

        /// <summary>
        /// Starts a move only when canAttack is set and no pounce is planned, either fresh or by
        /// cancelling the current move. This branch is skipped when canAttack is true but a pounce
        /// is planned; since prepAttack is then null, the next check sets stateFight to none.
        /// </summary>
        protected override void CheckAttacks()
        {
            Attack prepAttack = null;
            if (canAttack && !jumping)
            {
                //this is a function in enemy, so that the boss can check for movelists too
                //but the full list can only exist in their respective classes.
                CheckMovelist(out prepAttack);
                int framesToCancel = 0;
                if (attackProcessor.CanNormalAttack())
                {
                    attackProcessor.InitiateAttack(prepAttack, Animator, 0); //0 for no frames YET.
                    stateFight = CreatureStateFight.attack;
                    HyperArmour = prepAttack.HyperArmour; //give some armour to it
                }
                //if we can cancel into it, let's do it.
                else if (attackProcessor.CanCancelOutOf(prepAttack, out framesToCancel))
                {
                    attackProcessor.InitiateAttack(prepAttack, Animator, framesToCancel);
                    stateFight = CreatureStateFight.attack;
                    HyperArmour = prepAttack.HyperArmour; //give some armour to it
                }
            }
            else if (!canAttack || prepAttack == null)
            {
                stateFight = CreatureStateFight.none;
            }

            //special rules for him:
            if (attackProcessor.attack != null)
            {
                // Runs on every frame an attack is held, so the cooldown counts down only after it
                // ends; the -6 to 6 jitter varies the rhythm.
                timeBetweenAttacksTimer = timeBetweenAttacks + RNG.GetI(-6, 6);//after attacking, reset the counter.
            }
            ProcessAttacks();
        }

        /// <summary>
        /// Makes a weighted pick from the shared list, but a player more than 16 higher than the
        /// spider always gets the swipe (index 0), which is an overhead.
        /// </summary>
        protected override void CheckMovelist(out Attack preparedAttack)
        {
            preparedAttack = null;
            var itemJerry = WeightedItem<Attack>.LoopWeightedItem(spideyAttacks);
            preparedAttack = itemJerry.Item;
            //alterations for him, when the player is above him.
            if (distToPlayerOnY > 16f && Player.worldCollider.getBottom < worldCollider.getBottom)
            {
                preparedAttack = spideyAttacks[0].Item;
            }
        }

        /// <summary>
        /// Only while alive and not attacking. During a pounce the frame is set from the remaining
        /// share of the launch's upward speed, and UpdateAI's landing checks (frame above 3, or 5
        /// and up) rely on these frames.
        /// </summary>
        protected override void HandleAnimStates()
        {
            if (!attackProcessor.Active)
            {
                if (stateGen == CreatureStateGen.alive)
                {
                    //pouncey to idle custom
                    if (jumping)
                    {
                        Animator.SetAnimation("pounce", true, false, 0);

                        //adjust jumping frames
                        if (Animator.GetFrameIndex >= 2 && jumpVel.Y != 0 && Velocity.Y <= 0.1f)
                        {
                            // jumpVel.Y is checked for zero above, so this division is guarded.
                            // With jumpVel.Y -8 and Velocity.Y -5 the ratio is 0.625, which
                            // selects frame 4.
                            float ratio = Math.Abs(Velocity.Y / jumpVel.Y);
                            if (ratio > 0.8f)
                            {
                                Animator.SetFrame(3);
                            }
                            else if (ratio > 0.6f)
                            {
                                Animator.SetFrame(4);
                            }
                            else if (ratio > 0.4f)
                            {
                                Animator.SetFrame(5);
                            }
                            else if (ratio > 0.2f)
                            {
                                Animator.SetFrame(6);
                            }
                            else
                            {
                                Animator.SetFrame(7);
                            }
                        }
                        else if (Velocity.Y > 0.1f && collisions.airTime > 0)
                        {
                            // Falling while still in the air holds the last pounce frame.
                            Animator.SetFrame(7);
                        }
                    }
                    else if (collisions.airTime <= 0 && stateFight == CreatureStateFight.none)
                    {
                        // Grounded, not pouncing and not fighting means idle.
                        Animator.SetAnimation(Animator.AnimationCache["idle"], true, false, 0);
                    }
                }
            }
        }

        public static void Poke() { }
    }
}
