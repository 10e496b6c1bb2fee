/*
 * Drives a slow hooded melee enemy with a single attack. UpdateAI calls the base stand, patrol or
 * guard routine while the player is unseen and Attacking once seen, then nudges Velocity by a
 * small step in the walk direction each frame. CheckAttacks starts the attack, applies its push on
 * the attack's push frame and resets the attack cooldown, after which ProcessAttacks runs.
 * HandleAnimStates chooses hit, run or idle animations, but only on the ground and outside an
 * attack. Its attack list is static and built once by the first Init, then shared by every
 * instance.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia.GameObjects
{
    class EnemyTall : Enemy
    {
        /// <summary>
        /// Shared by all instances; filled only when null, so the first Init's load is reused by
        /// the rest.
        /// </summary>
        static List<WeightedItem<Attack>> tallAttacks;
        /// <summary>
        /// The default hp of 5 here overrides Init's default of 1.
        /// </summary>
        public EnemyTall(Vector2 position, int width, int height, float hp = 5f, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1f, bool faceRight = true)
        {
            Name = "Tall'N'Hooded";
            Position = startingPosition = position; //set initial position, and record it
            Width = width;
            Height = height;
            HP = startingHP = hp;
            drawHP = true;
            collisions.Reset();
            facingRight = faceRight;
            startFacingRight = facingRight;
            // Attacks from two collider widths away, for example 40 for a collider 20 wide.
            attackDistance = worldCollider.getWidth * 2;
            // Slow walker; UpdateAI also adds 0.111 per frame while walking.
            speed = 0.333f;
            Weight = 40f;
            drawColor = Color.White;
            
            rewardValue = 1;
            fixedGold = 2;
            playerFollowTime = 300f; //time to spot the player (in update frames)
            timeBetweenActionsTimer = 0;
            timeBetweenActions = 30; //pause between actions (in update frames) (30 = half a second

            timeBetweenAttacksTimer = 0;
            timeBetweenAttacks = 20; //time between attacks (in update frames) (30 = half a seconds

            stunThreshold = 10; //damage needed to stun
            stunCap = 50;

            string path = FilePaths.content + "Textures//Enemy//EnemyHood//";
            Animator.AnimationCache.Add("run", Animation.Load("enemy1walk.xml", path));
            Animator.AnimationCache.Add("idle", Animation.Load("enemy1idle.xml", path));
            Animator.AnimationCache.Add("hit", Animation.Load("enemy1hit.xml", path));

            // Built once; later instances reuse this single attack.
            if (tallAttacks == null)
            {
                tallAttacks = new List<WeightedItem<Attack>>();
                

                // The lock runs from 0 to a fixed 100 rather than the animation's duration.
                Attack tallAtk1 = new Attack
                {
                    Anim = Animation.Load("enemy1attack.xml", path),

                    RecoveryFrames = 8,
                    EndBuffer = 4,
                    Damage = 0.8f,
                    Name = "enemy1attack",
                    StartupFrames = 2,
                    EnemyPush = new Vector2(12f, 0f),
                    LockStart = 0,
                    LockEnd = 100,
                    WhiffStun = 20,
                    CharPush = 1f,
                    AtkHeight = AttackHeight.Overhead,
                    HyperArmour = 2f
                };
                // The only entry, so its weight has nothing to compete with.
                tallAttacks.Add(new WeightedItem<Attack>(tallAtk1, 1f));
            }

            deathvanishTime = dvanishTimeMax = 35; //time before dead body vanishes (in frames) + how long it lasts and a third.
            gameobjType = GOType.monster;

            fieryDeath = true; //this guy bursts into flames when he dies!
            fieryDeathFires = 5;

            Player = GameManager.GetPlayer(); //set this guy's target, for ease
        }

        public override void Die()
        {
            AudioManager.PlaySound("HoodDeath", RNG.GetF(0.8f, 0.90f), RNG.GetF(-0.15f, 0.15f));
            base.Die();
        }

        /// <summary>
        /// Runs once per update: chooses a behaviour, sets the move state, then plays the spotting
        /// and swing sounds.
        /// </summary>
        override protected void UpdateAI()
        {
            if (canSeePlayer == false)
            {
                // Any other baseAI value leaves movement untouched this frame.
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


            // Locked or no horizontal intent makes it stand; otherwise it walks.
            if (horizMove == HorizMove.none || charLock) //not attacking or being attacked
            {
                stateMove = CreatureStateMove.stand;
                StopMoving();
            }
            else
            {
                stateMove = CreatureStateMove.walk;
                // Any direction that is not left counts as right here, adding 0.111 to Velocity.X
                // each frame.
                if (horizMove == HorizMove.left)
                {
                    Velocity.X-= 0.111f;
                }
                else
                {
                    Velocity.X+= 0.111f;
                }
            }

            // Same gate as other enemies: sight just began, the follow time has been reached and
            // the 210-frame sound cooldown is over.
            if (oldCanSee <= 0 && canSeePlayer && canSeePlayerTimer >= playerFollowTime //see the player
                && LastSpotSound <= 0)//time between sounds
            {
                switch (RNG.GetI(1, 2))
                {
                    case 1: AudioManager.PlaySound("HoodIdle1", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f));
                        break;
                    case 2: AudioManager.PlaySound("HoodIdle2", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f));
                        break;
                }
                LastSpotSound = 210;
            }

            // The swing sound plays once, on the attack's first frame.
            if (attackProcessor.Active && attackProcessor.frames == 1) //we're attacking, play sound effect on initial swing
            {
                AudioManager.PlaySound("HoodSwing", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f));
            }
        }

        /// <summary>
        /// Unlike the spider, nothing but canAttack blocks a new attack, and it applies the attack
        /// push itself.
        /// </summary>
        protected override void CheckAttacks()
        {
            Attack prepAttack = null;
            if (canAttack)
            {
                //this is a function in enemy, so that the boss can check for movelists too
                //but the full list can only exist in their respective classes.
                CheckMovelist(out prepAttack);
                int framesToCancel = 0;
                if (attackProcessor.CanNormalAttack())
                {
                    attackProcessor.InitiateAttack(prepAttack, Animator, 0);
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
            // Held on every frame of the attack, so the push is taken once (when frames reaches
            // PushOnFrame) and the cooldown restarts each frame until the attack ends.
            if (attackProcessor.attack != null)
            {
                if (attackProcessor.frames == attackProcessor.attack.PushOnFrame)
                {
                    attackPush = attackProcessor.GetPush();
                }
                timeBetweenAttacksTimer = timeBetweenAttacks + RNG.GetI(-6, 6);//after attacking, reset the counter.
            }
            ProcessAttacks();
        }

        /// <summary>
        /// Weighted pick from tallAttacks, which holds one entry.
        /// </summary>
        protected override void CheckMovelist(out Attack preparedAttack)
        {
            preparedAttack = null;
            var itemJerry = WeightedItem<Attack>.LoopWeightedItem(tallAttacks);
            preparedAttack = itemJerry.Item;
        }

        /// <summary>
        /// Only on the ground, alive and not attacking. Being hurt takes priority over the run and
        /// idle choices.
        /// </summary>
        protected override void HandleAnimStates()
        {
            if (!attackProcessor.Active && stateGen == CreatureStateGen.alive && collisions.airTime <= 0)
            {
                if (hurt > 0)
                {
                    Animator.SetAnimation(Animator.AnimationCache["hit"], true,false,0);
                    // At frame 2 of the hit animation, SetSubLoop(2, 2, 600000) is applied.
                    if (Animator.GetFrameIndex == 2)
                    {
                        Animator.SetSubLoop(2, 2, 600000);
                    }
                }
                else if (stateFight == CreatureStateFight.none)
                {
                    // Walking shows the run animation only once moveTime is at least 1; otherwise
                    // the current animation stays.
                    if (stateMove == CreatureStateMove.walk && moveTime >= 1)
                    {
                        Animator.SetAnimation(Animator.AnimationCache["run"], true, false, 0);
                    }
                    else if (stateMove == CreatureStateMove.stand)
                    {
                        Animator.SetAnimation(Animator.AnimationCache["idle"], true, false, 0);
                    }
                }
            }
        }

        public static void Poke() { }
    }
}
