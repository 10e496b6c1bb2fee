/*
 * A ground enemy that patrols until it sees the player, then charges in a looping run-slash and
 * switches to a jump attack when the player is higher up and ahead. UpdateAI runs the base stand,
 * patrol or guard behaviour or the attack behaviour, then Attacks steers whichever attack is
 * running and adds walking acceleration. CheckAttacks starts the run attack and loops it. During a
 * run the elk keeps pushing forward and turns after 15 frames with the player behind it. The jump
 * attack sets its velocity through Jump and GetJumpVel and ends once the elk lands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia.GameObjects
{
    class EnemyElk: Enemy
    {
        /// <summary>
        /// Both attacks are shared by every elk and built once by the first Init.
        /// </summary>
        public static Attack ElkRun; //attacks
        public static Attack ElkJump;

        /// <summary>
        /// Counts frames during the run attack with the player behind the elk. At 15 the elk turns
        /// around.
        /// </summary>
        int RunAttackTurnTimer;
        /// <summary>
        /// Set by Jump. The jump attack ends only when this is true and airTime is zero or below,
        /// so it cannot end on the ground before take-off.
        /// </summary>
        bool Jumped;
        /// <summary>
        /// Value of attackProcessor.Hit on the previous frame, so the slash sound plays only when a
        /// hit first lands.
        /// </summary>
        bool hitOld;
        /// <summary>
        /// Cooldown in frames between slash sounds; it is set to 30 after each one.
        /// </summary>
        int lastAttackSound;

        public EnemyElk(Vector2 position, int width, int height, float hp = 5, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1, bool faceRight = true)
        {
            #region define
            Name = "Demon Elk";

            Position = startingPosition = position;
            Width = width;
            Height = height;

            HP = startingHP = hp;
            drawHP = true;

            collisions.Reset();
            facingRight = faceRight;
            startFacingRight = facingRight;


            attackDistance = 114;
            visionLength = 114;
            visionHeight = 58;

            speed = 2.75f;
            Weight = 40f;

            drawColor = Color.White;


            fixedGold = 1;
            rewardValue = 3;

            playerFollowTime = 300;

            timeBetweenActionsTimer = 0;
            timeBetweenActions = 18;

            timeBetweenAttacksTimer = 0;
            timeBetweenAttacks = 20;

            stunThreshold = 10;
            stunCap = 50;
            #endregion

            #region anims
            string d = "Content//Textures//Enemy//EnemyMonster//";

            Animator.AnimationCache.Add("idle", (Animation.Load("enemyElk_idle.xml", d)));

            #region atks
            if(ElkRun == null)
            {
                ElkRun = new Attack();
                ElkRun.Anim = (Animation.Load("enemyElk_runatk.xml", d));
                ElkRun.RecoveryFrames = 8;
                ElkRun.EndBuffer = 4;
                ElkRun.Name = "elkrun";
                ElkRun.StartupFrames = 2;
                ElkRun.EnemyPush = new Vector2(4f, 0);
                ElkRun.WhiffStun = 10;
                ElkRun.CharPush = 0;
                ElkRun.Damage = 0.5f;
                ElkRun.AtkHeight = AttackHeight.Low;
                ElkRun.AtkElement = AttackElement.Slash;
                ElkRun.HyperArmour = 2; //mild hyperarmour
                // The two hit windows start at the times of animation frames 0 and 4.
                ElkRun.Multihit = new List<int> { ElkRun.Anim.GetTimeToFrame(0), ElkRun.Anim.GetTimeToFrame(4) }; //make it so his weapon comes out in 2 swings.
            }

            if(ElkJump == null)
            {
                ElkJump = new Attack();
                ElkJump.Anim = (Animation.Load("enemyElk_jumpatk.xml", d));
                ElkJump.RecoveryFrames = 8;
                ElkJump.EndBuffer = 4;
                ElkJump.Name = "elkjump";
                ElkJump.StartupFrames = 2;
                ElkJump.EnemyPush = new Vector2(4, 0);
                ElkJump.WhiffStun = 20;
                ElkJump.CharPush = 1;
                ElkJump.Damage = 1;
                ElkJump.AtkHeight = AttackHeight.Medium;
                ElkJump.AtkElement = AttackElement.Slash;
                ElkJump.HyperArmour = 2;
            }
            #endregion
            #endregion

            #region etc
            ignoreCreatureJumpOn = ignoreCreaturePushing = true;

            deathvanishTime = dvanishTimeMax = 35;

            fieryDeath = true;
            fieryDeathFires = 5;

            turnRandomly = true;
            turnRandomTime = 180;
            // With turnRandomTime at 180 this gives a value between about 150 and 210. The floor
            // of 45 only matters for small turnRandomTime. Reset uses a wider ±45 spread.
            turnRandomTimer = System.Math.Max(45, turnRandomTime + RNG.GetI(-30, 30));

            PitDropMaxHeight = 64;

            Jumped = false;
            RunAttackTurnTimer = 0;

            gameobjType = GOType.monster;

            Player = GameManager.GetPlayer();

            hitOld = false;
            lastAttackSound = oldCanSee = 0;
            #endregion
        }

        public override void Reset()
        {
            base.Reset();

            Jumped = false;

            turnRandomly = true;
            turnRandomTimer = System.Math.Max(45,  (turnRandomTime + RNG.GetI( -45, 45 )));
            RunAttackTurnTimer = 0;
            hitOld = false;
            lastAttackSound = oldCanSee = 0;
        }

        public override void Die()
        {
            AudioManager.PlaySound("ElkDeath", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f), 0f, false);
            base.Die();
        }

        protected override void UpdateAI()
        { 
            #region move
            ignoreCreatureJumpOn = ignoreCreaturePushing = true;

            if(!canSeePlayer)
            {
                // Once the follow timer has run out and the run attack is still playing, the loop
                // is cleared so the current pass of the animation finishes and the attack stops.
                if(canSeePlayerTimer <= 0 && attackProcessor.attack == ElkRun)
                {
                    attackProcessor.subloop = false; //to make him not do the animation over again when he looses the player.
                }
                #region base ai
                switch(baseAI) //fight AI
                {
                    case BaseAI.stand:
                        Standing();
                        break;
                    case BaseAI.patrol:
                        Patrolling();
                        break;
                    case BaseAI.guard:
                        Guarding();
                        break;
                }
                #endregion
            }
            else
            {
                Attacking();
            }

            Attacks();

            // With no horizontal intent, or while charLock is set, the elk stops. Otherwise it
            // gains 0.111 of X velocity per frame toward horizMove.
            if(horizMove == HorizMove.none || charLock)
            {
                stateMove = CreatureStateMove.stand;
                StopMoving();
            }
            else 
            {
                stateMove = CreatureStateMove.walk;

                if(horizMove == HorizMove.left)
                {
                    Velocity.X -= 0.111f;
                }
                else
                {
                    Velocity.X += 0.111f;
                }
            }
            #endregion
            #region sounds
            // Growls only on the frame sight is gained (oldCanSee at zero or below), when the
            // follow timer is at least playerFollowTime and the spot-sound cooldown is done. The
            // cooldown is then set to 210 frames.
            if(oldCanSee <= 0 && canSeePlayer == true && canSeePlayerTimer >= playerFollowTime && LastSpotSound <= 0)
            {
                if(RNG.Coinflip())
                    AudioManager.PlaySound("ElkGrowl1", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f), 0f, false);
                else
                    AudioManager.PlaySound("ElkGrowl2", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f), 0f, false);
                LastSpotSound = 210;
            }
            #endregion
        }

        private void Attacks()
        {
            if(lastAttackSound > 0)
                lastAttackSound--;

            if(attackProcessor.attack == ElkRun) //Dash toward player
            {
                #region sounds
                if(!hitOld && attackProcessor.Hit && lastAttackSound <= 0)
                {
                    if(RNG.Coinflip())
                        AudioManager.PlaySound("ElkSlash1", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f), 0f, false);
                    else
                        AudioManager.PlaySound("ElkSlash2", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f), 0f, false);
                    lastAttackSound = 30;
                }
                hitOld = attackProcessor.Hit;
                #endregion
                #region turning
                // Touching a wall sets the counter straight to 15, so the elk turns on that frame.
                // Otherwise each frame with the player behind adds one, and any frame with the
                // player in front resets it to 0.
                if(collisions.onRight || collisions.onLeft)
                {
                    RunAttackTurnTimer = 15;
                }
                else if(facingRight && !PlayerIsOnRightSide())
                    RunAttackTurnTimer += 1;
                else if(!facingRight && PlayerIsOnRightSide())
                    RunAttackTurnTimer += 1;
                else
                    RunAttackTurnTimer = 0;

                if(RunAttackTurnTimer >= 15)
                {
                    facingRight = !facingRight;
                    RunAttackTurnTimer = 0;
                    // Outside guard mode the random-turn timer restarts, so a random turn does not
                    // follow right after this deliberate turn.
                    if(baseAI != BaseAI.guard)
                        turnRandomTimer = turnRandomTime;
                }
                #endregion          

                Velocity.X = 0; //make these dudes unable to push me around from behind when their attacking

                
                Push(new Vector2(facingRight ? speed : -speed, 0)); //this makes the creature unable to stop when attacking, unless he's cancelled by a jump.

                // When the loop has been cleared and the animation reaches its last frame, both
                // cooldowns are set: 20 frames for attacks and 36 for actions.
                if(attackProcessor.subloop == false && attackProcessor.frames == ElkRun.Anim.GetDuration()) //make it so after the attack, he sloooowly walks away
                {
                    timeBetweenAttacksTimer = timeBetweenAttacks;
                    timeBetweenActionsTimer = timeBetweenActions * 2;
                }
                else if(Player.worldCollider.getBottom < worldCollider.getBottom - 14 && ((facingRight && PlayerIsOnRightSide()) || (!facingRight && !PlayerIsOnRightSide())))
                {
                    attackProcessor.EndAttack();
                    Jumped = false;
                    attackProcessor.InitiateAttack(ElkJump, Animator);
                }
            }
            else if(attackProcessor.attack == ElkJump) //Jump toward player if low on the ground
            {
                // These checks compare the attack's frame counter with the times of animation
                // frames 4 and 5, so each one fires on a single frame.
                if(attackProcessor.frames == ElkJump.Anim.GetTimeToFrame(4)) //queue growl sound a la jump activation
                {
                    if(RNG.Coinflip())
                        AudioManager.PlaySound("ElkGrowl1", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f), 0f, false);
                    else
                        AudioManager.PlaySound("ElkGrowl2", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f), 0f, false);
                }
                else if(attackProcessor.frames == ElkJump.Anim.GetTimeToFrame(5)) //jump and set to land
                {
                    // Holds the animation just past frame 6 until the landing check calls
                    // EndAttack.
                    attackProcessor.QueueSubloop(ElkJump.Anim.GetTimeToFrame(6) + 1, ElkJump.Anim.GetTimeToFrame(6) + 2, 5000); //queue subloop that ends arbitrarily in the air or when he hits the ground
                    Jump();
                }
                else if(Jumped == true && collisions.airTime <= 0) //end the attack when the monster has finished jumping
                {
                    attackProcessor.EndAttack();
                }
            }
        }

        private void Jump() //target the player's x position
        {
            // The vertical gap is taken as an absolute value. Only the bottom-edge comparisons
            // below tell whether the player is higher or lower.
            float DistToPlayerOnY = Math.Abs(Player.worldCollider.getBottom - worldCollider.getBottom);
            Velocity = GetJumpVel(DistToPlayerOnY);

            // Example: a gap of 30 gives a ypush of 5. The value is capped at 8 and set to 0 when
            // the player's bottom Y is smaller than the elk's.
            int ypush = (int)(DistToPlayerOnY / 6 > 8 ? 8 : DistToPlayerOnY / 6);
            if(Player.worldCollider.getBottom < worldCollider.getBottom) //if the creature is above the player
            { 
                ypush = 0; //send no vertical push
            }

            // Example: with Velocity.Y = -6, (150 + 0.5) / 6 truncates to 25, and a ypush of 5
            // makes the forward push last 30 frames.
            int time = (int)((25 * Math.Abs(Velocity.Y) + 0.5f) / 6);
            time = time + ypush;//add in vertical movement   

            SetConstantPush(new Vector2(Velocity.X * 0.3f, 0), time); //rigid push toward the direction of his jump.
            // GetJumpVel keeps horiz at 2 or more and signs it by facingRight, so the X velocity
            // is never zero.
            if(Velocity.X > 0)
            {
                facingRight = true;
            }
            else if(Velocity.X < 0)
            {
                facingRight = false;
            }

            Jumped = true;
        }

        private Vector2 GetJumpVel(float distToPlayerOnY)
        {
            //horiz
            float DistToPlayerOnX = distToPlayerOnX;
            // Example: a horizontal distance of 100 gives horiz 5. Anything past 140 is capped at
            // 7.
            float horiz = DistToPlayerOnX / 20;
            if(horiz > 7)
                horiz = 7;

            //vert
            float vert = Math.Min((distToPlayerOnY / 6), 8);
            // When the player is lower, the jump height follows horiz instead of the vertical gap.
            // The height is then raised to at least 5 before the jitter.
            if(Player.worldCollider.getBottom > worldCollider.getBottom)
                vert = horiz;
            
            if(vert < 5)
                vert = 5;

            // Both parts get up to ±0.75 of random jitter. The horizontal part then has a floor of
            // 2, so even a player standing directly above still gets a forward hop.
            vert += RNG.GetF(-0.75f, 0.75f);

            horiz += RNG.GetF(-0.75f, 0.75f);
            if(horiz < 2)
                horiz = 2;

            // Negative Y is upward.
            return new Vector2(facingRight ? horiz : -horiz, -vert);
        }

        //run attack toward player
        protected override void CheckAttacks()
        {
            Attack preparedAttack = null;

            // The movelist always returns ElkRun, so preparedAttack can only be null when
            // canAttack is false.
            if(canAttack)
            {
                CheckMovelist(out preparedAttack);
                if(attackProcessor.CanNormalAttack())
                {
                    int animFrame = -1;
                    // When the run animation is already playing and the run continues, the current
                    // frame is kept and the new attack skips to it, so the animation does not
                    // restart.
                    if(Animator.currentAnim == ElkRun.Anim && preparedAttack == ElkRun) //if the monster is expected to keep going, then store the frame to create the illusion of continuous movement.
                    {
                        animFrame = Animator.GetFrameIndex;
                    }
                    attackProcessor.InitiateAttack(preparedAttack, Animator);
                    if(animFrame != -1)
                    {
                        attackProcessor.SkipTo(Animator, animFrame);
                    }
                    if(attackProcessor.attack == ElkRun)
                    {
                        // The run loops from frame 1 to one before the end, repeating up to 5000
                        // times. UpdateAI or the jump cancel in Attacks breaks it off earlier.
                        attackProcessor.QueueSubloop(1, ElkRun.Anim.GetDuration() - 1, 5000);
                    }

                    stateFight = CreatureStateFight.attack;
                    HyperArmour = preparedAttack.HyperArmour;
                }
            }
            else if(!canAttack || preparedAttack == null)
            {
                stateFight = CreatureStateFight.none;
            }

            if(attackProcessor.attack != null)
            {
                if(attackProcessor.frames == attackProcessor.attack.PushOnFrame)
                {
                    attackPush = attackProcessor.GetPush();
                }
                // While any attack is set, this timer is reset on every frame to 20 ± 6, so it
                // only starts counting down once the attack has cleared.
                timeBetweenAttacksTimer = timeBetweenAttacks + RNG.GetI(-6, 6);
            }

            ProcessAttacks();
        } 

        protected override void CheckMovelist(out Attack preparedAttack)
        {
            preparedAttack = null;
            // The elk has one move, and the run attack is always the one chosen.
            preparedAttack = ElkRun;
        }

        protected override void HandleAnimStates()
        {
            // Animations are only chosen here when the elk is idle, alive, grounded and not
            // fighting. The walk state reuses the run-attack animation once moveTime reaches 1.
            if(!attackProcessor.Active && stateGen == CreatureStateGen.alive && collisions.airTime <= 0 && stateFight == CreatureStateFight.none)
            {
                if(stateMove == CreatureStateMove.stand)
                    Animator.SetAnimation(Animator.AnimationCache["idle"]);
                else if(stateMove == CreatureStateMove.walk && moveTime >= 1)
                    Animator.SetAnimation(ElkRun.Anim);          
            }
        }

        public static void Poke()
        {

        }
    }
}
