/*
 * Drives a small melee enemy by overriding hooks of the Enemy base. Each update, UpdateAI either
 * runs an idle routine or calls Attacking, depending on whether the player is seen, and then turns
 * horizMove into walking or stopping. CheckAttacks starts the move that CheckMovelist picks,
 * re-arms the attack cooldown while any attack is held, and then calls ProcessAttacks.
 * HandleAnimStates sets the hit, run or idle animation only while no attack is active. The move
 * list is static: the first Init builds it, and every instance shares it.
 */
using System.Collections.Generic;
using LanneRia.Colliders;
using Microsoft.Xna.Framework;

namespace LanneRia.GameObjects
{
    class EnemyShort : Enemy
    {
        /// <summary>
        /// Stays null until the first Init fills it, so later instances reuse the same Attack
        /// objects and do not load the attack animation again.
        /// </summary>
        static List<WeightedItem<Attack>> shortAttacks;

        /// <summary>
        /// The constructor only forwards to Init, so the hp default of 5 here replaces Init's own
        /// default of 1, which applies only when Init is called directly.
        /// </summary>
        public EnemyShort(Vector2 position, int width, int height, float hp = 5, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
        }

        /// <summary>
        /// Each spawn value is stored twice, as the live value and as a starting copy
        /// (startingPosition, startingHP, startFacingRight). attackDistance comes from the collider
        /// width: a collider 32 wide gives an attack range of 64.
        /// </summary>
        public override void Init(Vector2 position, int width, int height, float hp = 1, bool faceRight = true)
        {
            Name = "Small'N'Hooded";
            this.Position = startingPosition = position;
            this.Width = width;
            this.Height = height;
            HP = startingHP = hp;
            drawHP = true;
            collisions.Reset();
            facingRight = faceRight;
            startFacingRight = facingRight;
            attackDistance = worldCollider.getWidth * 2;
            speed = 0.333f;
            Weight = 40f;
            drawColor = Color.White;
            fixedGold = 0;
            rewardValue = 2;
            playerFollowTime = 300;
            timeBetweenActionsTimer = 0;
            timeBetweenActions = 30;
            timeBetweenAttacksTimer = 0;
            timeBetweenAttacks = 20;

            // Status
            stunThreshold = 10;
            stunCap = 50;

            // Set up animations
            string resourcePath = "Content//Textures//Enemy//EnemyHood//";
            // These keys are the ones HandleAnimStates looks up, so renaming one here means
            // renaming it there as well.
            Animator.AnimationCache.Add("run", Animation.Load("enemy1chibi_walk.xml", resourcePath));
            Animator.AnimationCache.Add("idle", Animation.Load("enemy1chibi_idle.xml", resourcePath));
            Animator.AnimationCache.Add("hit", Animation.Load("enemy1chibi_hurt.xml", resourcePath));

            // Setup moves. Initializing our attack static
            if (shortAttacks == null)
            {
                // The list is built under the null check, so the resourcePath of the first
                // instance to reach this point is the one used for the attack animation.
                shortAttacks = new List<WeightedItem<Attack>>();

                Attack slash = new Attack();
                slash.Anim = Animation.Load("enemy1chibi_attack.xml", resourcePath);
                slash.RecoveryFrames = 8;
                slash.EndBuffer = 4;
                slash.Name = "enemy1chibi_attack";
                slash.StartupFrames = 2;
                slash.EnemyPush = new Vector2(12, 0);
                slash.LockStart = 0; slash.LockEnd = 100;
                slash.WhiffStun = 20;
                slash.CharPush = 1;
                slash.Damage = 0.6f;
                slash.AtkHeight = AttackHeight.Overhead;
                slash.HyperArmour = 2;
                // Slash is the only entry, so CheckMovelist's weighted pick has no other move to
                // return.
                shortAttacks.Add(new WeightedItem<Attack>(slash, 1));
            }

            // DeathTimer
            deathvanishTime = dvanishTimeMax = 35;

            fieryDeath = true;
            fieryDeathFires = 3;

            gameobjType = GOType.monster;
            Player = GameManager.GetPlayer();
        }

        protected override void UpdateAI()
        {
            if (!canSeePlayer)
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

            // charLock wins over any horizMove, so the enemy stands during locked frames. When
            // walking, each update adds 0.111 in the chosen direction to Velocity.X rather than
            // setting it.
            if (horizMove == HorizMove.none || charLock == true)
            {
                stateMove = CreatureStateMove.stand;
                StopMoving();
            }
            else
            {
                stateMove = CreatureStateMove.walk;
                if (horizMove == HorizMove.left)
                    Velocity.X -= 0.111f;
                else
                    Velocity.X += 0.111f;
            }
        }

        protected override void CheckAttacks()
        {
            Attack preparedAttack = null;

            if (canAttack)
            {
                CheckMovelist(out preparedAttack);

                int throwaway = 0;

                // CanNormalAttack is tried first. Otherwise CanCancelOutOf decides whether the
                // running attack can be cancelled into the new one, and it returns through
                // throwaway a value that is passed on to InitiateAttack.
                if (attackProcessor.CanNormalAttack())
                {
                    attackProcessor.InitiateAttack(preparedAttack, Animator);
                    stateFight = CreatureStateFight.attack;
                    HyperArmour = preparedAttack.HyperArmour;
                }
                else if (attackProcessor.CanCancelOutOf(preparedAttack, out throwaway))
                {
                    attackProcessor.InitiateAttack(preparedAttack, Animator, throwaway);
                    stateFight = CreatureStateFight.attack;
                    HyperArmour = preparedAttack.HyperArmour;
                }
            }
            else if ((canAttack == false || preparedAttack == null))
                stateFight = CreatureStateFight.none;


            // The cooldown is re-armed on every update while an attack is held, so it only counts
            // down after the attack ends. With timeBetweenAttacks at 20 and an offset from
            // RNG.GetI(-6, 6), it lands at about 14 to 26.
            if (attackProcessor.attack != null)
            {
                if (attackProcessor.frames == attackProcessor.attack.PushOnFrame)
                {
                    attackPush = attackProcessor.GetPush();
                }

                timeBetweenAttacksTimer = timeBetweenAttacks + RNG.GetI(-6, 6);
            }

            // ProcessAttacks runs every update, even when no new attack was started.
            ProcessAttacks();
        }

        protected override void CheckMovelist(out Attack preparedAttack)
        {
            // Set to nothing by default
            preparedAttack = null;

            WeightedItem<Attack> choice = WeightedItem<Attack>.LoopWeightedItem(shortAttacks);
            preparedAttack = choice.Item;
        }

        protected override void HandleAnimStates()
        {
            // Attacks bring their own animation through InitiateAttack, so this method only acts
            // for a living, grounded enemy with no active attack.
            if (attackProcessor.Active == false && stateGen == CreatureStateGen.alive && collisions.airTime <= 0)
            {
                if (hurt > 0)
                {
                    Animator.SetAnimation(Animator.AnimationCache["hit"]);
                    // Once the hurt animation reaches frame index 2, a very long sub-loop on that
                    // single frame holds the pose while hurt stays positive.
                    if (Animator.GetFrameIndex == 2)
                        Animator.SetSubLoop(2, 2, 600000);
                }
                else if (stateFight == CreatureStateFight.none)
                {
                    // Walking with moveTime still below 1 leaves the current animation in place.
                    if (stateMove == CreatureStateMove.walk && moveTime >= 1)
                    {
                        Animator.SetAnimation(Animator.AnimationCache["run"]);
                    }
                    else if (stateMove == CreatureStateMove.stand)
                    {
                        Animator.SetAnimation(Animator.AnimationCache["idle"]);
                    }
                }
            }
        }

        public static void Poke(){}
    }
}
