/*
 * Runs a heavy sword enemy with three attacks: two sword swings and a spin, all held in one static
 * weighted list that the first Init builds. While the player is seen, UpdateAI calls Attacking;
 * CheckAttacks draws a move through CheckMovelist and starts it on attackProcessor. Attacking then
 * runs frame-timed events for the active move: slash sounds, a chance to chain the first swing
 * into the second, and the spin's looping middle with a forward push. spinFacingRight is locked in
 * when the spin is drawn, copied to facingRight on every spin tick, and flipped by DefenderBlocked
 * on a perfect block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanneRia.Colliders;

using Microsoft.Xna.Framework;

namespace LanneRia.GameObjects
{
    class EnemyHeavyRed : Enemy
    {
        /// <summary>
        /// Static and shared by every instance. Index order matters: [0] is the first swing, [1]
        /// the second swing and [2] the spin. Attacks are identified by comparing
        /// attackProcessor.attack to these items by reference.
        /// </summary>
        static List<WeightedItem<Attack>> heavyAttacks;

        /// <summary>
        /// Direction the spin travels in. CheckMovelist sets it from facingRight when the spin is
        /// drawn, and DefenderBlocked can reverse it.
        /// </summary>
        bool spinFacingRight = true;

        public EnemyHeavyRed(Vector2 position, int width, int height, float hp = 10.0f, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
        }

        public override void Init(Vector2 position, int width, int height, float hp = 10.0f, bool faceRight = true)
        {
            collisions.Reset();
            this.Name = "LongSworder";
            this.type = CreatureType.enemyMelee;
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

            attackDistance = 112.0f;
            speed = 0.333f;
            Weight = 40;
            drawColor = Color.White;
            playerFollowTime = 60 * 5;

            timeBetweenActionsTimer = 0;
            timeBetweenActions = 30;

            timeBetweenAttacksTimer = 0;
            timeBetweenAttacks = 20;

            stunThreshold = 10;
            stunCap = 50;

            string path = "Content//Textures//Enemy//EnemyHeavy//";
            // HandleAnimStates looks these cache keys up by name.
            Animator.AnimationCache.Add("run", Animation.Load("enemyRedHeavy_walk.xml", path));
            Animator.AnimationCache.Add("idle", Animation.Load("enemyRedHeavy_idle.xml", path));
            Animator.AnimationCache.Add("hit", Animation.Load("enemyRedHeavy_hit.xml", path));

            // The list is built only on the first Init, so every instance shares the same Attack
            // objects and the reference comparisons hold across instances.
            if (heavyAttacks == null)
            {
                heavyAttacks = new List<WeightedItem<Attack>>();
                Attack a = new Attack();
                a.Anim = Animation.Load("enemyRedHeavy_atk1.xml", path);
                a.RecoveryFrames = 8;
                a.EndBuffer = 4;
                a.Name = "redsword1";
                a.StartupFrames = 2;
                a.AtkHeight = AttackHeight.Medium;
                a.EnemyPush = new Vector2(12, 0);
                a.LockStart = 000;
                // The lock covers the whole animation, from time 0 to its full duration.
                a.LockEnd = a.GetAnimation().GetDuration();
                a.WhiffStun = 20;
                a.CharPush = 1.0f;
                a.Damage = 2f;
                a.HyperArmour = 4.0f;
                // Weights are 0.4, 0.3 and 0.3, so the first swing carries the largest share of
                // draws.
                heavyAttacks.Add(new WeightedItem<Attack>(a, 0.4f));

                Attack b = new Attack();
                b.Anim = Animation.Load("enemyRedHeavy_atk2.xml", path);
                b.RecoveryFrames = 8;
                b.EndBuffer = 4;
                b.Name = "redsword2";
                b.StartupFrames = 2;
                b.EnemyPush = new Vector2(12, 0);
                b.AtkHeight = AttackHeight.Medium;
                b.LockStart = 000;
                b.LockEnd = b.GetAnimation().GetDuration();
                b.WhiffStun = 20;
                b.CharPush = 1.0f;
                b.Damage = 2f;
                b.HyperArmour = 4.0f;
                heavyAttacks.Add(new WeightedItem<Attack>(b, 0.3f));

                Attack c = new Attack();
                c.Anim = Animation.Load("enemyRedHeavy_spin.xml", path);
                c.RecoveryFrames = 8;
                c.EndBuffer = 4;
                c.Name = "redspin";
                c.StartupFrames = 2;
                c.EnemyPush = new Vector2(2, 0);
                c.AtkHeight = AttackHeight.Medium;
                c.WhiffStun = 20;
                c.CharPush = 1.0f;
                c.Damage = 0.4f;
                // The spin hits at the start of frames 9 to 12. Four hits of 0.4 damage make 1.6
                // if all land, against 2 for one sword swing.
                c.Multihit = new List<int>() { 
                    c.Anim.GetTimeToFrame(9),
                    c.Anim.GetTimeToFrame(10), 
                    c.Anim.GetTimeToFrame(11), 
                    c.Anim.GetTimeToFrame(12)
                };
                c.HyperArmour = 3.0f;
                heavyAttacks.Add(new WeightedItem<Attack>(c, 0.3f));

            }

            deathvanishTime = dvanishTimeMax = 35;
            gameobjType = GOType.monster;

            fieryDeath = true;
            fieryDeathFires = 7;

            this.Player = GameManager.GetPlayer();
        }

        public override void Reset()
        {
            base.Reset();
        }

        public override void Die()
        {
            AudioManager.PlaySound("HeavyDeath", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f), 0, false);
            base.Die();
        }

        protected override void UpdateAI()
        {
           
                // The enemy attacks if it sees the player or has anyone in its vision list;
                // otherwise it falls back to its base behaviour.
                if (canSeePlayer || playersInVision.Count > 0)
                {
                    // During the spin, hurt and stun are cleared on every AI tick before Attacking
                    // runs, so hits do not interrupt it.
                    if(attackProcessor.attack == heavyAttacks[2].Item)
                    {
                        hurt = stun = 0;
                    }
                        Attacking();
                }
                else
                {
                    switch(baseAI)
                    {
                        case BaseAI.stand:
                        Standing(); break;
                        case BaseAI.patrol:
                        Patrolling(); break;
                        case BaseAI.guard:
                        Guarding(); break;
                        default: break;
                    }
                }

          

            // Movement stops when there is no direction, when the character is locked, or while
            // parrying.
            if(horizMove == HorizMove.none || charLock || stateFight == CreatureStateFight.parry)
            {
                stateMove = CreatureStateMove.stand;
                StopMoving();
            }
            else
            {
                stateMove = CreatureStateMove.walk;
                if(horizMove == HorizMove.left)
                {
                    // Velocity gains a fixed step each tick in the chosen direction rather than
                    // being set outright.
                    Velocity.X -= (111f/1000f);
                }
                else
                {
                    Velocity.X += (111f / 1000f);
                }
            }

            // Shouts only on the tick sight returns (oldCanSee at or below 0), once the follow
            // timer has reached playerFollowTime and the shout cooldown has run out. The cooldown
            // is then set to 210.
            if(oldCanSee <= 0 && canSeePlayer && canSeePlayerTimer >= playerFollowTime && LastSpotSound <= 0)
            {
                if (RNG.Coinflip())
                {
                    AudioManager.PlaySound("HeavyShout1", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f), 0, false);
                }
                else
                {
                    AudioManager.PlaySound("HeavyShout2", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f), 0, false);
                }
                LastSpotSound = 120 + 90;
            }

        }

        public override void Attacking()
        {
            // The base logic runs first; nothing more happens unless an attack is active.
            base.Attacking();

            if(!attackProcessor.Active)
            {
                return;
            }
            


            if(attackProcessor.attack == heavyAttacks[0].Item)
            {
                // Fires once, on the tick the attack's frame counter equals the time at which
                // frame 10 starts.
                if(attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(10))
                {
                    AudioManager.PlaySound("HeavySlash1", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f), 0, false);
                }
                // At animation frame 18 of the first swing, if the enemy faces the player and the
                // player is closer than attackDistance (112) on X, there is one chance in five to
                // chain into the second swing. The chain starts at that swing's frame 8, skipping
                // its windup.
                if(Animator.GetFrameIndex == 18)
                {
                    if(((PlayerIsOnRightSide() && facingRight) || (!PlayerIsOnRightSide() && !facingRight)) && distToPlayerOnX < attackDistance)
                    {
                        if (RNG.OneChanceIn(5))
                        {
                            attackProcessor.InitiateAttack(heavyAttacks[1].Item, Animator);
                            attackProcessor.SkipTo(Animator, heavyAttacks[1].Item.Anim.GetTimeToFrame(8));
                            // Returning stops the second-swing checks from running on the same
                            // tick.
                            return;
                        }
                    }
                }
            }
            else if(attackProcessor.attack == heavyAttacks[1].Item)
            {
                if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(10))
                {
                    AudioManager.PlaySound("HeavySlash2", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f), 0, false);
                    return;
                }
            }
            else if(attackProcessor.attack == heavyAttacks[2].Item)
            {
                // Holding the sight timer at playerFollowTime keeps the enemy in its chasing state
                // for the whole spin.
                canSeePlayerTimer = playerFollowTime;
                // Re-applied every tick, so only spinFacingRight can change the spin's direction.
                facingRight = spinFacingRight;

                if (attackProcessor.frames == 1)
                {
                    // On the first frame, queues a loop from just after frame 9 starts to just
                    // before frame 12 starts, lasting RNG.GetI(120, 180). It also plays one of the
                    // two shouts.
                    attackProcessor.QueueSubloop(Animator.currentAnim.GetTimeToFrame(9) + 1, Animator.currentAnim.GetTimeToFrame(12) - 1, RNG.GetI(120, 180));
                    if (RNG.Coinflip())
                    {
                        AudioManager.PlaySound("HeavyShout1", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f), 0, false);
                    }
                    else
                    {
                        AudioManager.PlaySound("HeavyShout2", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f), 0, false);
                    }
                }
                else if (attackProcessor.subloop)
                {
                    if(attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(9)+1)
                    {
                        // The whirl sound plays whenever the frame counter reaches the start of
                        // the loop.
                        AudioManager.PlaySound("HeavyWhirl", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f), 0, false);
                    }

                    // Touching a wall on either side ends the loop early.
                    if (collisions.onRight || collisions.onLeft)
                    {
                        attackProcessor.subloop = false;
                    }
                }
                
                if(Animator.GetFrameIndex >= 8 && Animator.GetFrameIndex <= 12)
                {
                    // Through frames 8 to 12 the spin pushes forward at speed * 3, which is 0.999
                    // given speed 0.333.
                    SetConstantPush(new Vector2( ((facingRight) ? (speed * 3f) : (-speed * 3f)), 0), 3);
                }
                
            }
        }

        protected override void CheckAttacks()
        {
            Attack a = null;
            if (canAttack)
            {
                {
                    // Draws a move whenever attacking is allowed; the move starts only if the
                    // processor is free or can cancel into it.
                    CheckMovelist(out a);


                    if (a != null)
                    {
                        int input = 0;
                        if (attackProcessor.CanNormalAttack())
                        {
                            attackProcessor.InitiateAttack(a, Animator);
                            stateFight = CreatureStateFight.attack;
                            // The creature takes the attack's hyper armour: 4 for the swings, 3
                            // for the spin.
                            HyperArmour = a.HyperArmour;
                        }
                        else if (attackProcessor.CanCancelOutOf(a, out input))
                        {
                            attackProcessor.InitiateAttack(a, Animator, input);
                            stateFight = CreatureStateFight.attack;
                            HyperArmour = a.HyperArmour;
                        }
                    }
                }
            }
            else if(!canSeePlayer && distToPlayerOnX > 128 && playersInVision.Count <= 0)
            {
                ResetBlocking();
            }

            if (attackProcessor.attack != null)
            {
                // The attack's push is taken once, on its PushOnFrame.
                if (attackProcessor.frames == attackProcessor.attack.PushOnFrame)
                {
                    attackPush = attackProcessor.GetPush();
                }

                // Reset on every tick an attack is held, to 20 plus RNG.GetI(-6, 6).
                timeBetweenAttacksTimer = timeBetweenAttacks + RNG.GetI(-6, 6);
            }
            // An idle processor or a null attack puts the fight state back to none.
            if(!attackProcessor.Active || attackProcessor.attack == null)
            {
                stateFight = CreatureStateFight.none;
            }

            ProcessAttacks();
        }


        protected override void CheckMovelist(out Attack preparedAttack)
        {
            preparedAttack = null;


            // Picks one entry by weight from the shared list.
            WeightedItem<Attack> toDo = WeightedItem<Attack>.LoopWeightedItem(heavyAttacks);

            preparedAttack = toDo.Item;

            if(preparedAttack == heavyAttacks[2].Item)
            {
                // Drawing the spin fixes its direction at this moment; later turning does not
                // change it.
                spinFacingRight = facingRight; //Lock in the way it's facing.
            }
        }

        protected override void BreakGuard()
        {
            base.BreakGuard();
        }


        public override void DefenderBlocked(bool perfect)
        {
            base.DefenderBlocked(perfect);

            // Any block of the spin clears stun. A perfect block reverses the spin when it is
            // heading toward the player's side. For example, with the player on the right and the
            // spin going right, the spin turns left. turncloak then takes the loop time that
            // remains.
            if (attackProcessor.attack == heavyAttacks[2].Item)
            {
                if (perfect)
                {
                    if (PlayerIsOnRightSide() && spinFacingRight)
                    {
                        spinFacingRight = false;
                        turncloak = attackProcessor.subloopTimeLeft;
                    }
                    else if(!PlayerIsOnRightSide() && !spinFacingRight)
                    {
                        spinFacingRight = true;
                        turncloak = attackProcessor.subloopTimeLeft;
                    }
                }
                stun = 0;
            }
        }
        protected override void HandleAnimStates()
        {
            // Animations are chosen here only while no attack is running and the creature is
            // alive.
            if (!attackProcessor.Active)
            {
                if (stateGen == CreatureStateGen.alive)
                {
                    if (hurt > 0)
                    {
                        Animator.SetAnimation(Animator.AnimationCache["hit"], true, false, 0);


                        // Once the hit animation reaches frame 2, it loops frame 2 onto itself for
                        // 600000, holding that pose.
                        if (Animator.GetFrameIndex == 2)
                        {
                            Animator.SetSubLoop(2, 2, 600000);
                        }



                    }
                    else

                        if (stateFight == CreatureStateFight.none)
                        {
                            // The run animation is used only after moveTime reaches 1; standing
                            // uses idle.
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
        }

        public override void DealtDamageTo(Creature defender)
        {
            // Queues the "SpinKill" achievement when any of this enemy's hits kills a creature
            // that is not the player, an attack or a prop.
            if(defender.type != CreatureType.player && defender.HP <= 0 && defender.type != CreatureType.attack && defender.type != CreatureType.prop)
            {
                SteamManager.AchievementQueue.Add("SpinKill");
            }
        }

        public static void Poke()
        {

        }
    }
}
