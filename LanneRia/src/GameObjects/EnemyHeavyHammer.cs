/*
 * Sets up a melee enemy with two hammer attacks and drives it each frame. UpdateAI either runs the
 * idle behaviour chosen by baseAI or calls Attacking, then turns horizMove into walking velocity
 * and may play a spotting shout. Attacking plays hammer sounds at set animation frames and, during
 * the overhead's impact window, checks a floor box against a grounded player. CheckAttacks gets an
 * attack from CheckMovelist, starts it fresh or as a cancel, then applies push and a randomised
 * cooldown. The attack list is static, built by the first Init and shared by every instance, and
 * HandleAnimStates picks hit, run or idle only while no attack is active.
 */
using LanneRia.Colliders;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanneRia.GameObjects
{
    /// <summary>
    /// Hammer enemy that chooses between a sweep and an overhead slam. The slam also damages and
    /// paralyses a grounded player in a wide strip along the floor.
    /// </summary>
    class EnemyHeavyHammer : Enemy
    {
        /// <summary>
        /// Null until the first Init runs; Attacking and CheckMovelist index into it, so neither
        /// may run before some instance has been initialised.
        /// </summary>
        static List<WeightedItem<Attack>> heavyAttacks;


        /// <summary>
        /// All setup lives in Init, which is public, so it can also be run again on an existing
        /// instance.
        /// </summary>
        public EnemyHeavyHammer(Vector2 position, int width, int height, float hp = 10, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
        }

        public override void Init(Vector2 position, int width, int height, float hp = 10, bool faceRight = true)
        {
            // Collision state is cleared first so nothing left over carries into the new setup.
            collisions.Reset();

            string loadfrom = "Content//Textures//Enemy//EnemyHeavy//";

            Name = "HammerBastard";
            type = CreatureType.enemyMelee;
            Position = startingPosition = position;
            Width = width;
            Height = height;
            HP = startingHP = hp;
            drawHP = true;
            horizMove = HorizMove.none;
            facingRight = faceRight;
            startFacingRight = facingRight;


            rewardValue = 4;
            fixedGold = 2;
            attackDistance = 120;
            speed = 0.222f;
            Weight = 40f;
            drawColor = Color.White;


            playerFollowTime = 300f;

            timeBetweenActionsTimer = 0;
            timeBetweenActions = 30;

            timeBetweenAttacksTimer = 0;
            timeBetweenAttacks = 20;
            stunThreshold = 10;
            stunCap = 50;

            Animator.AnimationCache.Add("run", Animation.Load("enemyFathammerWalk.xml", loadfrom));
            Animator.AnimationCache.Add("idle", Animation.Load("enemyFathammerIdle.xml", loadfrom));
            // The hit animation uses the idle file, so being hurt shows no separate animation.
            Animator.AnimationCache.Add("hit", Animation.Load("enemyFathammerIdle.xml", loadfrom));


            // Its own static list, apart from EnemyHeavy's, shared by all hammer enemies; index 0
            // is Sweep and index 1 is Overhead.
            if (heavyAttacks == null)
            {
                heavyAttacks = new List<WeightedItem<Attack>>();

                Attack def = new Attack();
                def.Anim = Animation.Load("enemyFathammerSweep.xml", loadfrom);
                def.RecoveryFrames = 8;
                def.EndBuffer = 4;
                def.Name = "Sweep";
                def.StartupFrames = 2;
                def.AtkHeight = AttackHeight.None;
                def.EnemyPush = new Vector2(12, 0);
                def.LockStart = 0;
                // LockStart at 0 and LockEnd at the animation's full duration make the lock cover
                // the whole attack.
                def.LockEnd = def.GetAnimation().GetDuration();
                def.WhiffStun = 20;
                def.CharPush = 1f;
                def.Damage = 2f;
                def.HyperArmour = 4f;
                // Both entries carry the same weight of 0.5, so neither attack is favoured.
                heavyAttacks.Add(new WeightedItem<Attack>(def, 0.5f));

                Attack def2 = new Attack();
                def2.Anim = Animation.Load("enemyFathammerOverhead.xml", loadfrom);
                def2.RecoveryFrames = 8;
                def2.EndBuffer = 4;
                def2.Name = "Overhead";
                def2.StartupFrames = 2;
                def2.AtkHeight = AttackHeight.None;
                def2.EnemyPush = new Vector2(12, 0);
                def2.LockStart = 0;
                def2.LockEnd = def2.GetAnimation().GetDuration();
                def2.WhiffStun = 20;
                def2.CharPush = 1f;
                // The overhead matches the sweep in every value but its animation, its name and
                // this damage, 2.5 against 2.
                def2.Damage = 2.5f;
                def2.HyperArmour = 4f;
                heavyAttacks.Add(new WeightedItem<Attack>(def2, 0.5f));
            }
            fieryDeath = true;
            fieryDeathFires = 7;
            deathvanishTime = dvanishTimeMax = 35;
            gameobjType = GOType.monster;

            // Cached once here and dereferenced by Attacking during the overhead's impact window.
            Player = GameManager.GetPlayer();
        }
        public override void Die()
        {
            // Every sound in this class gets the same two random ranges, 0.7 to 0.8 and -0.15 to
            // 0.15.
            AudioManager.PlaySound("FatDeath", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f));
            base.Die();
        }
        public override void Reset()
        {

            base.Reset();
        }
        protected override void UpdateAI()
        {
            // The idle behaviour runs only when the player is not seen and nobody is in vision;
            // otherwise Attacking runs every frame, even with no attack active, and its branches
            // simply match nothing.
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
                    // An unlisted baseAI does nothing here, but the movement step below still acts
                    // on horizMove.
                    default:
                        break;
                }
            }
            else
            {
                Attacking();
            }


            // Unlike EnemyHeavy there are no block fields; only the parry fight state stops
            // walking.
            if (horizMove == HorizMove.none || charLock || stateFight == CreatureStateFight.parry)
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

            // The shout needs a change from not seeing to seeing, at least 300 frames of sight and
            // an expired LastSpotSound; setting it to 210 blocks another shout until it is back to
            // zero or below.
            if (oldCanSee <= 0 && canSeePlayer && canSeePlayerTimer >= playerFollowTime && LastSpotSound <= 0)
            {
                // A coin flip chooses one of two shouts.
                if (RNG.Coinflip())
                    AudioManager.PlaySound("FatShout1", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f));
                else
                    AudioManager.PlaySound("FatShout2", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f));
                LastSpotSound = 210;
            }
        }
        public override void Attacking()
        {
            // The first hammer sound plays at frame 1 of either attack.
            if (attackProcessor.Active && attackProcessor.frames == 1)
            {
                AudioManager.PlaySound("FatHammer1", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f));
            }

            // Attacks are compared by reference, which works because CheckMovelist hands out the
            // very objects stored in the list.
            if (attackProcessor.attack == heavyAttacks[1].Item)
            {
                // GetTimeToFrame turns an animation frame into an attack frame count; if frame 9
                // began at 40 and frame 10 at 46, the sound plays at 40 and the box is checked on
                // 41 to 45.
                if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(9))
                {
                    AudioManager.PlaySound("FatHammer2", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f));
                }
                else if (
                    attackProcessor.frames >= Animator.currentAnim.GetTimeToFrame(9) + 1 &&
                    attackProcessor.frames < Animator.currentAnim.GetTimeToFrame(10) &&
                    Player.getAirTime <= 0)
                {
                    // A 256 by 48 box at the centre X and bottom of this enemy, moved 24 up and 52
                    // or 172 to the left. Facing right, it spans from 52 behind to 204 in front of
                    // the centre, and the same mirrored when facing left.
                    Rect areaCheck = new Rect((int)(worldCollider.getCenter.X), worldCollider.getBottom, 256, 48, new byte());
                    areaCheck.setOffset(facingRight ? -52 : -172, -24);
                    if (Collision.Between(areaCheck, Player.worldCollider))
                    {
                        // This runs on every frame of the window while the player is grounded in
                        // the box, so the damage and paralysis can land more than once.
                        Player.TakeDamage(0.5f, PlayerIsOnRightSide(), AFlag.no_blood);
                        Player.AddStatus(Status.Paralyzed, 90);
                    }
                }
                

            }
            else if (attackProcessor.attack == heavyAttacks[0].Item)
            {
                // The sweep only gets its second sound at animation frame 7 and no area check
                // here.
                if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(7))
                {
                    AudioManager.PlaySound("FatHammer2", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f));
                }
            }

            // The base behaviour runs after the sound and slam checks on every call, whichever
            // branch matched.
            base.Attacking();
        }
        protected override void CheckAttacks()
        {
            Attack preparedAttack = null;
            // Choosing and starting an attack happens only while canAttack is set.
            if (canAttack)
            {
                CheckMovelist(out preparedAttack);
                if (preparedAttack != null)
                {
                    int tmp = 0;
                    // A normal start is tried first; failing that, a cancel is tried, and the
                    // value CanCancelOutOf reports is passed on to InitiateAttack.
                    if (attackProcessor.CanNormalAttack())
                    {
                        attackProcessor.InitiateAttack(preparedAttack, Animator);
                        stateFight = CreatureStateFight.attack;
                        // The attack's hyper armour, 4 for both, is copied onto the enemy when it
                        // starts.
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


            // While an attack is set, the cooldown is reset on every frame to 20 plus a random
            // offset near -6 to 6, so it only counts down once the attack has cleared.
            if (attackProcessor.attack != null)
            {
                // Push is taken once, on the frame equal to the attack's PushOnFrame.
                if (attackProcessor.frames == attackProcessor.attack.PushOnFrame)
                {
                    attackPush = attackProcessor.GetPush();
                }
                timeBetweenAttacksTimer = timeBetweenAttacks + RNG.GetI(-6, 6);
            }
            // Clearing the fight state once the processor is idle lets HandleAnimStates return to
            // run and idle animations.
            if (!attackProcessor.Active || attackProcessor.attack == null)
                stateFight = CreatureStateFight.none;

            // Processing runs last, after any new attack has been started this frame.
            ProcessAttacks();
        }
        /// <summary>
        /// The pick ignores distance and any other condition, and the initial null is overwritten
        /// on every path.
        /// </summary>
        protected override void CheckMovelist(out Attack preparedAttack)
        {
            preparedAttack = null;
            var a = WeightedItem<Attack>.LoopWeightedItem(heavyAttacks);
            preparedAttack = a.Item;
        }
        protected override void BreakGuard()
        {
            base.BreakGuard();
        }
        protected override void ResetBlocking()
        {
            base.ResetBlocking();
        }
        protected override void HandleAnimStates()
        {
            // Nothing is set while an attack is active, so the attack animation started by
            // InitiateAttack is not replaced.
            if (!attackProcessor.Active)
            {
                if (stateGen == CreatureStateGen.alive)
                {
                    if (hurt > 0)
                    {
                        Animator.SetAnimation(Animator.AnimationCache["hit"]);
                        // Once the hit animation reaches frame index 2 it is sub-looped there,
                        // holding that pose while hurt stays above zero.
                        if (Animator.GetFrameIndex == 2)
                        {
                            Animator.SetSubLoop(2, 2, 600000);
                        }
                    }
                    else if (stateFight == CreatureStateFight.none)
                    {
                        // Walking also needs moveTime of at least 1; walking with less leaves the
                        // current animation unchanged.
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
