/*
 * Runs a slow shielded melee enemy that switches between raising a guard and using one of two
 * weighted attacks. UpdateAI patrols while the player is unseen and otherwise attacks. It stops
 * walking while blocking and plays shout and slash sounds. Each CheckAttacks call first runs
 * CurrentlyBlocking, which advances the block timers and decides whether the guard is up. While
 * the guard is up, CheckMovelist offers no attack, CheckForceParry deflects hits, and TookHit and
 * BlockedAttack keep a running hit count that can break the block. The attack list is static, so
 * it is built by the first Init and shared by every instance.
 */
using LanneRia.Colliders;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanneRia.GameObjects
{
    internal class EnemyHeavy : Enemy
    {
        /// <summary>
        /// Both attacks have weight 0.5; UpdateAI tells them apart by reference to pick the slash
        /// sound.
        /// </summary>
        static List<WeightedItem<Attack>> heavyAttacks;
        bool blocking = false;
        /// <summary>
        /// blockMin is how many frames without a player threat drop the guard, and blockMax is how
        /// long one block may last.
        /// </summary>
        int blockMin = 60;
        int blockMax = 180;
        int blockTimer = 0;
        /// <summary>
        /// Counts down once per CheckAttacks call; a new block can start only once it reaches 0 or
        /// below.
        /// </summary>
        int blockCooldown = 360;
        int blockPlayerNotAttacking = 0;
        /// <summary>
        /// Net count: damaging hits taken while blocking add one, blocked hits take one away. At 4
        /// the guard drops.
        /// </summary>
        int blockhits = 0;

        public EnemyHeavy(Vector2 position, int width, int height, float hp = 10, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
        }

        public override void Init(Vector2 position, int width, int height, float hp = 10, bool faceRight = true)
        {
            // Init puts all block state back to its starting values, so the first block is
            // possible only after 360 calls.
            blocking = false;
            blockMin = 60;
            blockMax = 180;
            blockTimer = 0;
            blockCooldown = 360;
            blockPlayerNotAttacking = 0;
            blockhits = 0;
            collisions.Reset();

            string loadfrom = "Content//Textures//Enemy//EnemyHeavy//";

            Name = "ShieldedBastard";
            type = CreatureType.enemyMelee;
            Position = startingPosition = position;
            Width = width;
            Height = height;
            HP = startingHP = hp;
            drawHP = true;
            horizMove = HorizMove.none;
            facingRight = faceRight;
            startFacingRight = facingRight;

            fixedGold = 2;
            rewardValue = 3;
            // Reach used by CurrentlyBlocking: the player must attack within twice the collider
            // width plus 8 on X to trigger a block.
            attackDistance = worldCollider.getWidth * 2;
            speed = 0.333f;
            Weight = 40f;
            drawColor = Color.White;


            playerFollowTime = 300f;

            timeBetweenActionsTimer = 0;
            timeBetweenActions = 30;


            timeBetweenAttacksTimer = 0;
            timeBetweenAttacks = 20;
            stunThreshold = 10;
            stunCap = 50;

            Animator.AnimationCache.Add("run", Animation.Load("enemy2walk.xml", loadfrom));
            Animator.AnimationCache.Add("idle", Animation.Load("enemy2idle.xml", loadfrom));
            Animator.AnimationCache.Add("hit", Animation.Load("enemy2hit.xml", loadfrom));
            Animator.AnimationCache.Add("block", Animation.Load("enemy2parry.xml", loadfrom));

            // Built once; later instances reuse the same Attack objects, and UpdateAI compares
            // against them by reference.
            if (heavyAttacks == null)
            {
                heavyAttacks = new List<WeightedItem<Attack>>();


                Attack def = new Attack();
                def.Anim = Animation.Load("enemy2attack1.xml", loadfrom);
                def.RecoveryFrames = 2;
                def.EndBuffer = 4;
                def.Name = "enemy2attack1";
                def.StartupFrames = 2;
                def.AtkHeight = AttackHeight.Overhead;
                def.EnemyPush = new Vector2(12, 0);
                def.LockStart = 0;
                // Locks the character for the whole animation; the second attack does the same.
                def.LockEnd = def.GetAnimation().GetDuration();
                def.WhiffStun = 20;
                def.CharPush = 1f;
                def.HyperArmour = 3f;
                heavyAttacks.Add(new WeightedItem<Attack>(def, 0.5f));

                Attack def2 = new Attack();
                def2.Anim = Animation.Load("enemy2attack2.xml", loadfrom);
                def2.RecoveryFrames = 2;
                def2.EndBuffer = 4;
                def2.Name = "enemy2attack2";
                def2.StartupFrames = 2;
                def2.EnemyPush = new Vector2(12, 0);
                def2.AtkHeight = AttackHeight.Low;
                def2.LockStart = 0;
                def2.LockEnd = def2.GetAnimation().GetDuration();
                def2.WhiffStun = 20;
                def2.CharPush = 1f;
                def2.Damage = 1f;
                def2.HyperArmour = 3f;
                heavyAttacks.Add(new WeightedItem<Attack>(def2, 0.5f));
            }



            deathvanishTime = dvanishTimeMax = 35;





            gameobjType = GOType.monster;

            fieryDeath = true;
            fieryDeathFires = 6;

            Player = GameManager.GetPlayer();
        }
        public override void Reset()
        {
            blockTimer = 0;
            // Unlike Init, a reset sets the cooldown to 0, so the enemy can block right away.
            blockCooldown = 0;
            blockhits = 0;
            base.Reset();
        }
        public override void Die()
        {
            AudioManager.PlaySound("HeavyDeath", RNG.GetF(0.5f, 0.6f), RNG.GetF(0.2f, 0.3f));
            base.Die();
        }
        protected override void UpdateAI()
        {
            // Patrol behaviours run only when the player is unseen and nobody is in vision;
            // otherwise the base Attacking runs.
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
                    default:
                        break;
                }
            }
            else
            {
                Attacking();
            }


            // Blocking or a character lock stops the enemy; walking instead adds 0.111 to
            // Velocity.X each frame in the move direction.
            if (horizMove == HorizMove.none || charLock || blocking)
            {
                stateMove = CreatureStateMove.stand;
                StopMoving();
            }
            else
            {
                stateMove = CreatureStateMove.walk;
                if (horizMove == HorizMove.left)
                {
                    Velocity.X -= 0.111f;
                }
                else
                {
                    Velocity.X += 0.111f;
                }
            }
            // Shouts only on the frame the player first becomes visible, after the follow timer
            // reaches playerFollowTime, and only while LastSpotSound is at or below 0. Setting it
            // to 210 blocks repeat shouts.
            if (oldCanSee <= 0 && canSeePlayer && canSeePlayerTimer >= playerFollowTime && LastSpotSound <= 0)
            {
                if(RNG.Coinflip())
                    AudioManager.PlaySound("HeavyShout1", RNG.GetF(0.5f, 0.6f), RNG.GetF(0.2f, 0.3f));
                else
                    AudioManager.PlaySound("HeavyShout2", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.2f, 0.3f));
                LastSpotSound = 210;
            }


            if (attackProcessor.Active)
            {
                // Each slash sound plays once, when the attack's frame counter equals the time to
                // animation frame 4 for the first attack, or frame 5 for the second.
                if (attackProcessor.attack == heavyAttacks[0].Item)
                {
                    if(attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(4))
                    {
                        AudioManager.PlaySound("HeavySlash1", RNG.GetF(0.5f, 0.6f), RNG.GetF(0.2f, 0.3f));
                    }
                }
                else if (attackProcessor.attack == heavyAttacks[1].Item)
                {
                    if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(5))
                    {
                        AudioManager.PlaySound("HeavySlash2", RNG.GetF(0.5f, 0.6f), RNG.GetF(0.2f, 0.3f));
                    }
                }
            }
        }
        public override void Attacking()
        {
            base.Attacking();
        }
        protected override void CheckAttacks()
        {
            Attack preparedAttack = null;
            // Block state is updated before an attack is chosen, so a raised guard stops
            // CheckMovelist in the same call.
            CurrentlyBlocking();
            if (canAttack)
            {
                CheckMovelist(out preparedAttack);
                if (preparedAttack != null)
                {
                    int tmp = 0;
                    // Starts the attack fresh when free; otherwise it tries to cancel into it from
                    // the current attack at the frame CanCancelOutOf returns.
                    if (attackProcessor.CanNormalAttack())
                    {
                        attackProcessor.InitiateAttack(preparedAttack, Animator);
                        stateFight = CreatureStateFight.attack;
                        HyperArmour = preparedAttack.HyperArmour;
                    }
                    else if (attackProcessor.CanCancelOutOf(preparedAttack, out tmp))
                    {
                        attackProcessor.InitiateAttack(preparedAttack, Animator, tmp);
                        stateFight = CreatureStateFight.attack;
                        HyperArmour = preparedAttack.HyperArmour;
                    }
                }
            }
            else if (!canSeePlayer && distToPlayerOnX > 128 && playersInVision.Count <= 0)
            {
                ResetBlocking();
            }


            if (attackProcessor.attack != null)
            {
                // Push is read once, on the attack's PushOnFrame.
                if (attackProcessor.frames == attackProcessor.attack.PushOnFrame)
                {
                    attackPush = attackProcessor.GetPush();
                }
                // The timer is reset every frame while an attack exists, so the gap of 20 plus a
                // random offset counts from when the attack ends.
                timeBetweenAttacksTimer = timeBetweenAttacks + RNG.GetI(-6, 6);
            }
            // The fight state goes back to none once the attack stops running or is gone.
            // The attack state set above lasts while the attack runs.
            if (!attackProcessor.Active || attackProcessor.attack == null)
                stateFight = CreatureStateFight.none;

            ProcessAttacks();
        }
        protected override void CheckMovelist(out Attack preparedAttack)
        {
            preparedAttack = null;
            if (blocking)
                return;


            // Picks a weighted random attack on every call that is not blocked; CheckAttacks
            // decides whether it can start.
            var a = WeightedItem<Attack>.LoopWeightedItem(heavyAttacks);
            preparedAttack = a.Item; 
        }

        public override void TookHit(bool dmg = false)
        {
            // Only damaging hits taken while blocking count toward breaking the guard.
            if(dmg && blocking)
            {
                blockhits++;
            }
            base.TookHit(dmg);
        }
        public override void BlockedAttack(bool perfect)
        {
            if (blocking)
            {
                blockhits--;
            }
            base.BlockedAttack(perfect);
        }

        /// <summary>
        /// Decides whether an attacker's hit is forced into a parry. An attacker whose bottom is
        /// above the one-third line of this collider is never parried. While blocking, attackers on
        /// the far side are always parried. Attackers on the facing side are parried only if they
        /// are at or above centre height and either not crouching or not below this enemy's
        /// Position.Y. Without a block nothing is parried.
        /// </summary>
        public override bool CheckForceParry(Creature attacker)
        {
            if (attacker.worldCollider.getBottom < worldCollider.getOneThird)
            {
                return false;
            }
            if (blocking)
            {
                if (facingRight)
                {
                    if (attacker.worldCollider.getCenter.X > worldCollider.getCenter.X)
                    {
                        if (attacker.Position.Y <= worldCollider.getCenter.Y && (attacker.Position.Y <= Position.Y || attacker.stateMove != CreatureStateMove.crouch))
                            return true;
                        else
                            return false;
                    }
                    else
                        return true;
                }
                else
                {
                    if (attacker.worldCollider.getCenter.X < worldCollider.getCenter.X)
                    {
                        if (attacker.Position.Y <= worldCollider.getCenter.Y && (attacker.Position.Y <= Position.Y || attacker.stateMove != CreatureStateMove.crouch))
                            return true;
                        else
                            return false;
                    }
                    else
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Runs once per CheckAttacks call and returns the block state. The guard goes up when the
        /// player attacks in reach while visible, or when anyone is in vision, provided the
        /// cooldown has run out and the enemy is not attacking. The next cooldown is then 360 plus
        /// a random offset.
        /// </summary>
        bool CurrentlyBlocking()
        {

            blockCooldown--;
            if (blocking)
                blockTimer++;


            // Parsed as (attacking and visible and in reach) or anyone in vision. A player in
            // vision alone is enough.
            if (Player.attackProcessor.Active && canSeePlayer && distToPlayerOnX <= attackDistance + 8 || playersInVision.Count > 0)
            {
                blockPlayerNotAttacking = 0;
                if (blockCooldown <= 0 && !attackProcessor.Active)
                {
                    blockCooldown = 360 + RNG.GetI(-60, 45);
                    blocking = true;
                    blockhits = 0;
                }
            }
            else
            {
                blockPlayerNotAttacking++;
            }


            if (blocking)
            {
                // The guard drops after 4 net hits, or when nobody is in vision and either the
                // block has lasted 180 frames or the player has not threatened for 60. The next
                // cooldown is then 180 plus a random offset.
                if (blockhits >= 4 || ((blockTimer >= blockMax || blockPlayerNotAttacking >= blockMin) && playersInVision.Count <= 0))
                {
                    blockTimer = 0;
                    blockhits = 0;
                    blocking = false;
                    blockCooldown = 180 + RNG.GetI(-45, 45);
                }
            }
            // The enemy's own attack always lowers the guard, so blocking and attacking never
            // overlap.
            if (attackProcessor.Active)
            {
                blocking = false;
                blockhits = 0;
            }
            return blocking;
        }
        /// <summary>
        /// Breaking a raised guard also stuns and hurts the enemy for 60 frames and restarts the
        /// wait between attacks.
        /// </summary>
        protected override void BreakGuard()
        {
            if (blocking)
            {
                ResetBlocking();
                timeBetweenAttacksTimer = timeBetweenAttacks;
                stun = 60;
                hurt = 60;
            }
            base.BreakGuard();
        }
        protected override void ResetBlocking()
        {
            // Shared drop path: clears the timer, sets the short cooldown and restarts the attack
            // wait. Unlike the drop in CurrentlyBlocking, it leaves blockhits as it is.
            blockTimer = 0;
            blocking = false;
            blockCooldown = 180 + RNG.GetI(-45, 45);
            timeBetweenAttacksTimer = timeBetweenAttacks;
            base.ResetBlocking();

        }
        /// <summary>
        /// Picks the animation only when no attack is playing and the enemy is alive, in priority
        /// order: block, hit, then walk or idle. The block and hit animations hold on frame 2
        /// through a long subloop. A stunned block loops frames 2 and 3.
        /// </summary>
        protected override void HandleAnimStates()
        {
            if (!attackProcessor.Active)
            {
                if (stateGen == CreatureStateGen.alive)
                {
                    if (blocking)
                    {
                        Animator.SetAnimation(Animator.AnimationCache["block"]);
                        if (Animator.GetFrameIndex == 2)
                        {
                            if (stun > 0)
                                Animator.SetSubLoop(2, 3, 600000);
                            else
                                Animator.SetSubLoop(2, 2, 600000);
                        }
                    }
                    else if (hurt > 0)
                    {
                        Animator.SetAnimation(Animator.AnimationCache["hit"]);
                        if (Animator.GetFrameIndex == 2)
                        {
                            Animator.SetSubLoop(2, 2, 600000);
                        }
                    }
                    else if (stateFight == CreatureStateFight.none)
                    {
                        // Walking shows the run animation only after moveTime reaches 1. Other
                        // move states keep whatever animation is playing.
                        if (stateMove == CreatureStateMove.walk && moveTime >= 1)
                            Animator.SetAnimation(Animator.AnimationCache["run"]);
                        else if (stateMove == CreatureStateMove.stand)
                            Animator.SetAnimation(Animator.AnimationCache["idle"]);
                    }
                }
            }
        }

        public static void Poke()
        {
            
        }
    }
}
