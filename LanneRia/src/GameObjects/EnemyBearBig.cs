/*
 * A large melee bear enemy with three weighted attacks: an overhead swing, a grappling bite and a
 * two-slash maul. All instances share these attacks as static data. UpdateAI runs the patrol,
 * stand or guard behaviour while the player is unseen and Attacking otherwise. It then turns
 * horizMove into walking velocity and growls on sighting. CheckAttacks takes a weighted pick from
 * CheckMovelist and starts it. Attacking scripts the running attack frame by frame, handling
 * sounds, forward lunges through swipePush, chaining the swing into the maul or repeating the
 * maul, and the bite's hold loop counted by grapplehits. Choosing a new attack clears swipePush,
 * grapplehits and usedCombo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    class EnemyBearBig : Enemy
    {
        /// <summary>
        /// Built by the first Init and shared. Attacking tells the attacks apart by position: index
        /// 0 swing, 1 bite, 2 maul. The add order must not change.
        /// </summary>
        private static List<WeightedItem<Attack>> bearattacks;

        /// <summary>
        /// Current forward lunge speed during swing and maul. It is set to 4 and decays every frame
        /// while it is pushed.
        /// </summary>
        float swipePush;

        /// <summary>
        /// Bite hits and successful struggles during a grapple. Reaching 4 ends the hold.
        /// </summary>
        int grapplehits;
        /// <summary>
        /// Allows one combo branch per chosen attack, either swing into maul or one maul repeat.
        /// </summary>
        bool usedCombo;

        public EnemyBearBig(Vector2 position, int width, int height, float hp = 10f, bool faceRight = true)
        {
            this.Init(position, width, height, hp, faceRight);
        }

        public override void Init(Vector2 position, int width, int height, float hp = 10f, bool faceRight = true)
        {
            collisions.Reset();
            this.Name = "Demon Bear";
            this.type = CreatureType.enemyMelee;
            this.Position = this.startingPosition = position;
            this.Width = width;
            this.Height = height;
            this.HP = this.startingHP = hp;
            this.drawHP = true;
            this.horizMove = HorizMove.none;
            this.facingRight = faceRight;
            this.startFacingRight = facingRight;
            fixedGold = 2;
            rewardValue = 3;

            // Horizontal reach checked before the swing or maul chains into another slash.
            attackDistance = 80f;

            this.speed = 0.333f;
            this.Weight = 40;

            drawColor = Color.White;

            // canSeePlayerTimer must reach this value before the spotting growl can play.
            playerFollowTime = 300;

            this.timeBetweenActionsTimer = 0;
            this.timeBetweenActions = 30;

            this.timeBetweenAttacksTimer = 0;
            this.timeBetweenAttacks = 20;

            this.stunThreshold = 10;
            this.stunCap = 50;

            string path = "Content//Textures//Enemy//EnemyMonster//";

            Animator.AnimationCache.Add("run", Animation.Load("enemyBear_walk.xml", path));
            Animator.AnimationCache.Add("idle", Animation.Load("enemyBear_idle.xml", path));
            Animator.AnimationCache.Add("death", Animation.Load("enemyBear_idle.xml", path));

            if (bearattacks == null)
            {
                bearattacks = new List<WeightedItem<Attack>>();

                // Overhead swing with hitbox lock across its whole animation. All three attacks
                // carry an equal weight of 0.35.
                var temp = new Attack();
                temp.Anim = Animation.Load("enemyBear_swing.xml", path);
                temp.RecoveryFrames = 8;
                temp.EndBuffer = 4;
                temp.Name = "bearswing";
                temp.StartupFrames = 2;
                temp.AtkHeight = AttackHeight.Overhead;
                temp.AtkElement = AttackElement.Slash;
                temp.HitsparkID = 2;
                temp.EnemyPush = new Vector2(12, 0);
                temp.LockStart = 0;
                temp.LockEnd = temp.GetAnimation().GetDuration();
                temp.WhiffStun = 20;
                temp.CharPush = 1f;
                temp.Damage = 1.5f;
                temp.HyperArmour = 4f;
                bearattacks.Add(new WeightedItem<Attack>(temp, 0.35f));

                temp = new Attack();
                // The bite deals no damage itself. Its damage comes from the FudgeHit calls in
                // Attacking while the target is held, and GrappleDuration 999 sets the length of
                // the hold loop.
                temp.Anim = Animation.Load("enemyBear_bite.xml", path);
                temp.RecoveryFrames = 8;
                temp.EndBuffer = 4;
                temp.Name = "bearbite";
                temp.StartupFrames = 2;
                temp.EnemyPush = new Vector2(0, 0);
                temp.AtkHeight = AttackHeight.Medium;
                temp.AFlags = AFlag.unblockable;
                temp.AtkElement = AttackElement.Pierce;
                temp.LockStart = 0;
                temp.LockEnd = temp.GetAnimation().GetDuration();
                temp.WhiffStun = 20;
                temp.CharPush = 1f;
                temp.Damage = 0.0f;
                temp.HyperArmour = 4f;
                temp.GrappleDuration = 999;
                temp.CharPush = 0f;
                // One tick before frames 11 and 18, the same frames on which Attacking applies the
                // grapple damage.
                temp.Multihit = new List<int>() { temp.Anim.GetTimeToFrame(11) - 1,
                                                  temp.Anim.GetTimeToFrame(18) - 1 };
                bearattacks.Add(new WeightedItem<Attack>(temp, 0.35f));

                temp = new Attack();
                temp.Anim = Animation.Load("enemyBear_attacks.xml", path);
                temp.RecoveryFrames = 8;
                temp.EndBuffer = 4;
                temp.Name = "bearmaul";
                temp.StartupFrames = 2;
                temp.EnemyPush = new Vector2(12, 0);
                temp.AtkElement = AttackElement.Slash;
                temp.AtkHeight = AttackHeight.Medium;
                temp.HitsparkID = 3;
                temp.WhiffStun = 20;
                temp.CharPush = 1f;
                temp.Damage = 1f;
                temp.HyperArmour = 4f;
                // Hit times for the two slashes, at frames 6 and 10.
                temp.Multihit = new List<int>() { temp.Anim.GetTimeToFrame(6),
                                                  temp.Anim.GetTimeToFrame(10 )};
                bearattacks.Add(new WeightedItem<Attack>(temp, 0.35f));
            }
            // Per-attack state starts cleared. Reset and CheckMovelist clear it again.
            swipePush = 0;
            grapplehits = 0;
            usedCombo = false;

            this.deathvanishTime = this.dvanishTimeMax = 35;
            gameobjType = GOType.monster;
            fieryDeath = true;

            Player = GameManager.GetPlayer();
        }

        public override void Reset()
        {
            grapplehits = 0;
            swipePush = 0;
            usedCombo = false;
            base.Reset();
        }


        protected override void UpdateAI()
        {
            // The idle behaviours run only when the player is neither seen nor in the vision list.
            // Otherwise the bear attacks.
            if (!canSeePlayer && playersInVision.Count <= 0)
            {
                switch (baseAI)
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
            }
            else
            {
                Attacking();
            }
            // Locked, parrying or not told to move means the bear stands and its velocity is
            // stopped.
            if (horizMove == HorizMove.none || charLock || this.stateFight == CreatureStateFight.parry)
            {
                this.stateMove = CreatureStateMove.stand;
                this.StopMoving();

            }
            else
            {
                this.stateMove = CreatureStateMove.walk;
                if (horizMove == HorizMove.left)
                {
                    // Velocity builds by 0.111 per frame in the move direction. Base physics sets
                    // how it is capped or damped.
                    this.Velocity.X -= 0.111f;
                }
                else
                {
                    this.Velocity.X += 0.111f;
                }
            }
            // The growl needs all of oldCanSee at or below zero, the player seen for at least
            // playerFollowTime ticks, and the growl cooldown expired. Playing it starts a 210-tick
            // cooldown.
            if(oldCanSee <= 0)
            {
                if(canSeePlayer)
                {
                    if(canSeePlayerTimer >= playerFollowTime)
                    {
                        if(LastSpotSound <= 0)
                        {
                            if(RNG.Coinflip())
                            {
                                AudioManager.PlaySound("BearGrowl1",RNG.GetF(0.8f,0.9f),RNG.GetF(-0.15f,0.15f));
                            }
                            else
                            {
                                AudioManager.PlaySound("BearGrowl2",RNG.GetF(0.8f,0.9f),RNG.GetF(-0.15f,0.15f));
                            }
                            LastSpotSound = 210;
                        }
                    }
                }
            }
        }

        public override void Attacking()
        {
            // Base logic runs first and may start an attack. The scripting below applies only
            // while one is active.
            base.Attacking();
            if (!attackProcessor.Active)
            {
                return;
            }
            if (attackProcessor.attack == bearattacks[0].Item) //Ground Swipe
            {
                // The overhead sound plays on the sixth tick of the swing.
                if (attackProcessor.frames == 6)
                {
                    AudioManager.PlaySound("BearOverhead",RNG.GetF(0.6f,0.8f),RNG.GetF(-0.15f,0.15f));
                }
                // The lunge starts at 4 on the tick frame 5 begins. Before that, or while stunned,
                // it is held at zero.
                if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(5))
                {
                    swipePush = 4;
                }
                else if (attackProcessor.frames < Animator.currentAnim.GetTimeToFrame(5) || stun > 0)
                {
                    swipePush = 0;
                }
                else if (!usedCombo)
                {
                    // One tick before frame 11, if the bear faces the player within 80 units on X,
                    // a coin flip cancels the swing into the maul. The maul starts just after its
                    // frame 3, so the wind-up is skipped.
                    if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(11) - 1)
                    {
                        if (PlayerIsOnRightSide() && facingRight || !PlayerIsOnRightSide() && !facingRight)
                        {
                            if (distToPlayerOnX <= attackDistance)
                            {
                                if (RNG.Coinflip())
                                {
                                    usedCombo = true;
                                    attackProcessor.EndAttack(true);
                                    attackProcessor.InitiateAttack(bearattacks[2].Item, Animator);
                                    attackProcessor.SkipTo(Animator, attackProcessor.attack.Anim.GetTimeToFrame(3) + 1);
                                }
                            }
                        }
                    }
                }
                // The lunge decays by 0.25 per frame. From 4 it pushes 3.75, 3.5 and so on down to
                // 0.25, a total of 30 over 15 frames, with a final zero push on the 16th.
                if (swipePush > 0)
                {
                    swipePush -= 0.25f;
                    if (swipePush <= 0)
                    {
                        swipePush = 0;
                    }
                    Push(new Vector2(
                        (facingRight) ? swipePush : -swipePush,
                        0
                        ));
                }
            }
            else if(attackProcessor.attack == bearattacks[1].Item) //bite
            {
                // A random growl on the first tick and the bite sound as frame 8 begins.
                if(attackProcessor.frames == 1)
                {
                    if(RNG.Coinflip())
                    {
                        AudioManager.PlaySound("BearGrowl1", RNG.GetF(0.6f, 0.8f), RNG.GetF(-0.15f, 0.15f));
                    }
                    else
                    {
                        AudioManager.PlaySound("BearGrowl2", RNG.GetF(0.6f, 0.8f), RNG.GetF(-0.15f, 0.15f));
                    }
                }
                else if(attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(8))
                {
                    AudioManager.PlaySound("BearBite", RNG.GetF(0.8f, 1.0f), RNG.GetF(-0.15f, 0.15f));
                }

                if(Animator.GetFrameIndex == 6)
                {
                    // One tick before frame 7: with no grabbed target, the bite skips to frame 20,
                    // the release. With a target, frames 8 to 20 loop for the attack's
                    // GrappleDuration.
                    if(attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(7) - 1)
                    {
                        if (attackProcessor.grappleTarget == null)
                        {
                            attackProcessor.SkipTo(Animator, Animator.currentAnim.GetTimeToFrame(20));
                        }
                        else
                        {
                            attackProcessor.QueueSubloop(Animator.currentAnim.GetTimeToFrame(8), Animator.currentAnim.GetTimeToFrame(20) - 1, attackProcessor.attack.GrappleDuration);
                        }
                    }
                }
                else
                {
                    if(attackProcessor.grappleTarget != null)
                    {
                        // While holding, each frame with a left or right press has a 1-in-10
                        // struggle chance. Within that, a 1-in-100 roll sets the count to 4, so
                        // the increment after it releases at once.
                        if(PlayerInput.left.pressed || PlayerInput.right.pressed)
                        {
                            if(RNG.OneChanceIn(10))
                            {
                                if(RNG.OneChanceIn(100))
                                {
                                    this.grapplehits = 4;
                                }
                                grapplehits++;
                                if(grapplehits >= 4)
                                {
                                    StopBiting();
                                }
                            }
                        }
                        // The bite is also released when the held target's HP drops to zero.
                        if (attackProcessor.grappleTarget.HP <= 0)
                        {
                            StopBiting();
                        }
                    }
                }

                if(!attackProcessor.Hit)
                {
                    // Grapple damage lands on frames 11 and 18 while Hit is not already set. It
                    // deals 0.75 at a point jittered up to 8 units around the target's top centre.
                    // The fourth counted hit ends the loop.
                    if(Animator.GetFrameIndex == 11 || Animator.GetFrameIndex == 18)
                    {
                        if(attackProcessor.grappleTarget != null)
                        {
                            grapplehits++;
                            if(grapplehits >= 4)
                            {
                                attackProcessor.subloop = false;
                            }
                            attackProcessor.grappleTarget.FudgeHit(0.75f, 5, 
                                1, AttackElement.Pierce, 3,
                                attackProcessor.grappleTarget.worldCollider.getTopCenter + new Vector2(RNG.GetF(-8,8), RNG.GetF(-8,8)), this.facingRight, 
                                0, 0, AFlag.unblockable);
                            // Marking Hit blocks this branch from applying damage again while it
                            // is set.
                            attackProcessor.Hit = true;
                        }
                    }
                }
                if(!attackProcessor.subloop)
                {
                    if(attackProcessor.grappleTarget != null)
                    {
                        // Two ticks after frame 20, once the loop has ended, the grapple is
                        // cleared and the target is knocked back 3 forward and 2 up.
                        if (attackProcessor.frames == this.Animator.currentAnim.GetTimeToFrame(20) + 2)
                        {
                            attackProcessor.GrappleDuration = 0;
                            attackProcessor.grappleTarget.Knockback(new Vector2((facingRight ? 3 : -3), -2f));
                        }
                    }
                }
                else // target is no longer there
                {
                    // If the loop is still running but the target is gone, the loop stops so the
                    // animation can finish.
                    if(attackProcessor.grappleTarget == null)
                    {
                        attackProcessor.subloop = false;
                    }
                }
            }
            else if(attackProcessor.attack == bearattacks[2].Item) //Swipe combo extension
            {
                // Both maul slashes start a lunge of 4. The slash sound changes depending on
                // whether the current frame index is before 8.
                if(attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(6) ||
                    attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(10))
                {
                    swipePush = 4;
                    if(Animator.GetFrameIndex < 8)
                    {
                        AudioManager.PlaySound("BearSlash1",RNG.GetF(0.8f,1f),RNG.GetF(-0.15f,0.15f));
                    }
                    else
                    {
                        AudioManager.PlaySound("BearSlash2", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f));
                    }
                }
                else if
                    (attackProcessor.frames < Animator.currentAnim.GetTimeToFrame(6) || stun > 0)
                {
                    swipePush = 0;
                }
                else if (!usedCombo)
                {
                    // One tick before frame 14, under the same facing and range test as the swing,
                    // a coin flip jumps back to just after frame 5 and repeats both slashes once.
                    if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(14) - 1)
                    {
                        if (PlayerIsOnRightSide() && facingRight || !PlayerIsOnRightSide() && !facingRight)
                        {
                            if (distToPlayerOnX <= attackDistance)
                            {
                                if (RNG.Coinflip())
                                {
                                    usedCombo = true;
                                    attackProcessor.SkipTo(Animator, attackProcessor.attack.Anim.GetTimeToFrame(5) + 1);
                                }
                            }
                        }
                    }
                }
                if (swipePush > 0)
                {
                    // Outside frames 6 to 15 the lunge is forced to zero. The 0.17 decay lets a
                    // lunge of 4 last about 24 frames inside that window.
                    if (attackProcessor.frames < Animator.currentAnim.GetTimeToFrame(6) || 
                        attackProcessor.frames >= Animator.currentAnim.GetTimeToFrame(15))
                    {
                        swipePush = 0;
                    }
                    swipePush -= 0.17f;
                    if (swipePush <= 0)
                    {
                        swipePush = 0;
                    }
                    Push(new Vector2(
                        (facingRight) ? swipePush : -swipePush,
                        0
                        ));
                }
            }
        }


        void StopBiting()
        {
            // This guard makes the release run only while the hold loop is active, so repeated
            // calls in one bite do nothing.
            if(!attackProcessor.subloop)
            {
                return;
            }
            attackProcessor.subloop = false;
            // Hit is set to stop further grapple damage. The target gets a light horizontal
            // knockback and the animation jumps to frame 20, the release.
            attackProcessor.Hit = true;
            attackProcessor.grappleTarget.Knockback(new Vector2((facingRight ? 1 : -1), 0));
            attackProcessor.GrappleDuration = 0;
            attackProcessor.SkipTo(Animator, Animator.currentAnim.GetTimeToFrame(20));
        }

        protected override void CheckAttacks()
        {
            Attack preparedAttack = null;
            // An attack is picked only when canAttack allows. It starts only if the processor
            // accepts a normal attack, so a pick can be thrown away.
            if (canAttack)
            {
                CheckMovelist(out preparedAttack);
                if (preparedAttack != null)
                {
                    if (this.attackProcessor.CanNormalAttack())
                    {
                        this.attackProcessor.InitiateAttack(preparedAttack, Animator);
                        stateFight = CreatureStateFight.attack;
                        HyperArmour = preparedAttack.HyperArmour;
                        // The maul starts with Hit already set when it is picked directly here.
                        if(preparedAttack == bearattacks[2].Item)
                        {
                            attackProcessor.Hit = true;
                        }
                    }
                }
            }
            if (attackProcessor.attack != null)
            {
                if (attackProcessor.frames == attackProcessor.attack.PushOnFrame)
                {
                    this.attackPush = attackProcessor.GetPush();
                }
                // While an attack exists, the cooldown is held at 20 plus a random offset of up to
                // about 6 either way. The countdown effectively starts after the attack ends.
                this.timeBetweenAttacksTimer = this.timeBetweenAttacks + RNG.GetI(-6, 6);
            }
            if (!attackProcessor.Active || attackProcessor.attack == null)
            {
                stateFight = CreatureStateFight.none;
            }
            ProcessAttacks();
        }
        protected override void CheckMovelist(out Attack preparedAttack)
        {
            // The per-attack lunge, grapple count and combo flag are cleared on every pick, even
            // when CheckAttacks then does not start the attack.
            preparedAttack = null;
            swipePush = 0;
            grapplehits = 0;
            usedCombo = false;
            
            WeightedItem<Attack> item = WeightedItem<Attack>.LoopWeightedItem(bearattacks);

            preparedAttack = item.Item;
        }

        public override void Die()
        {
            AudioManager.PlaySound("BearDeath",RNG.GetF(0.8f,1),RNG.GetF(-0.15f,0.15f));
            base.Die();
        }

        protected override void BreakGuard()
        {
            base.BreakGuard();
        }

        public override void DefenderBlocked(bool perfect)
        {
            // A blocked hit cancels any lunge, so the bear does not keep sliding into the guard.
            swipePush = 0;
            base.DefenderBlocked(perfect);
        }

        protected override void HandleAnimStates()
        {
            // Idle and walk animations are set only while the bear is alive, not attacking and not
            // in a fight state. Walking also needs moveTime of at least 1.
            if (!attackProcessor.Active && stateGen == CreatureStateGen.alive && 
                stateFight == CreatureStateFight.none)
            {
                if (stateMove == CreatureStateMove.walk && this.moveTime >= 1)
                {
                    Animator.SetAnimation(Animator.AnimationCache["run"], true);
                }
                else if (stateMove == CreatureStateMove.stand)
                {
                    Animator.SetAnimation(Animator.AnimationCache["idle"], true);
                }
            }
        }

        public static void Poke()
        {
        }
    }
}
