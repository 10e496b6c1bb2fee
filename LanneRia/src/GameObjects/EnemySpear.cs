/*
 * Drives a spear enemy with four static moves, chosen by where the player stands relative to it.
 * Each update, UpdateAI runs an idle routine or Attacking. It then calls Attacks, which adds
 * per-move behaviour: the up and down thrusts are held in a sub-loop, and sounds play on set
 * frames. After that it turns horizMove into walking and may play a spotting grumble. Attacking
 * sets canAttack and the facing, which CheckAttacks then uses together with CheckMovelist's pick.
 * CheckAttacks also re-arms the cooldown that Attacking waits on.
 */
using LanneRia.Colliders;
using Microsoft.Xna.Framework;

namespace LanneRia.GameObjects
{
    class EnemySpear : Enemy
    {
        /// <summary>
        /// These fields are shared by every instance and built by InitAttacks only while null.
        /// Attacks tells the running move apart by comparing references against them, so they must
        /// be the same objects that InitiateAttack receives.
        /// </summary>
        static Attack horizThrust,
            upThrust,
            downThrust,
            shove;

        /// <summary>
        /// The constructor only forwards to Init, so the hp default of 5 here replaces Init's own
        /// default of 1.
        /// </summary>
        public EnemySpear(Vector2 position, int width, int height, float hp = 5, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1, bool faceRight = true)
        {
            
            Name = "SpearDude";
            this.Position = startingPosition = position;
            this.Width = width;
            this.Height = height;
            HP = startingHP = hp;
            drawHP = true;
            collisions.Reset();
            facingRight = faceRight;
            startFacingRight = facingRight;
            // Unlike a range taken from the collider, this range is fixed at 144. Attacking
            // compares it with the horizontal distance only.
            attackDistance = 144f;
            speed = 0.333f;
            Weight = 40f;
            drawColor = Color.White;
            rewardValue = 2;
            fixedGold = 2;
            playerFollowTime = 300;
            timeBetweenActionsTimer = 0;
            timeBetweenActions = 30;
            timeBetweenAttacksTimer = 0;
            timeBetweenAttacks = 16;

            // Status
            stunThreshold = 10;
            stunCap = 50;

            // Set up animations
            string resourcePath = "Content//Textures//Enemy//EnemySpear//";
            Animator.AnimationCache.Add("run", Animation.Load("enemySpear_walk.xml", resourcePath));
            Animator.AnimationCache.Add("idle", Animation.Load("enemySpear_idle.xml", resourcePath));
            Animator.AnimationCache.Add("hit", Animation.Load("enemySpear_idle.xml", resourcePath));
            Animator.AnimationCache.Add("death", Animation.Load("enemySpear_idle.xml", resourcePath));

            // InitAttacks must run after resourcePath is known, because only the instance that
            // first finds a move null loads its animation.
            InitAttacks(resourcePath);

            // DeathTimer
            deathvanishTime = dvanishTimeMax = 35;

            gameobjType = GOType.monster;

            visionHeight = 128;

            visionLength = 160;
            Player = GameManager.GetPlayer();

            fieryDeath = true;
            fieryDeathFires = 6;
        }

        /// <summary>
        /// Reset relies on Init having set dvanishTimeMax. It puts the vanish timer and tint back
        /// to their start values after base.Reset has run.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            // DeathTimer
            deathvanishTime = dvanishTimeMax;
            drawColor = Color.White;
        }

        /// <summary>
        /// Each move has its own null check, so the moves are built independently. Every one of
        /// them uses the path of the first call that reaches it.
        /// </summary>
        void InitAttacks(string path)
        {
            // Setup moves. Initializing our attack static
            if (horizThrust == null)
            {
                horizThrust = new Attack();
                horizThrust.Anim = Animation.Load("enemySpear_horizthrust.xml", path);
                horizThrust.RecoveryFrames = 8;
                horizThrust.EndBuffer = 4;
                horizThrust.Name = "horizThrust";
                horizThrust.StartupFrames = 2;
                horizThrust.EnemyPush = new Vector2(12, 0);
                horizThrust.LockStart = 0; horizThrust.LockEnd = 100;
                horizThrust.WhiffStun = 20;
                horizThrust.CharPush = 1;
                horizThrust.AtkHeight = AttackHeight.Overhead;
                horizThrust.AtkElement = AttackElement.Bleed;
                horizThrust.GiveStatusOneChanceIn = 3;
                horizThrust.HyperArmour = 2;

            }
            if (upThrust == null)
            {
                upThrust = new Attack();
                upThrust.Anim = Animation.Load("enemySpear_upthrust.xml", path);
                upThrust.RecoveryFrames = 8;
                upThrust.EndBuffer = 4;
                upThrust.Name = "upThrust";
                upThrust.StartupFrames = 2;
                upThrust.EnemyPush = new Vector2(12, 0);
                upThrust.WhiffStun = 20;
                upThrust.CharPush = 1;
                upThrust.AtkHeight = AttackHeight.Overhead;
                upThrust.AtkElement = AttackElement.Bleed;
                upThrust.GiveStatusOneChanceIn = 3;
                upThrust.HyperArmour = 2;
            }
            if (downThrust == null)
            {
                downThrust = new Attack();
                downThrust.Anim = Animation.Load("enemySpear_downthrust.xml", path);
                downThrust.RecoveryFrames = 8;
                downThrust.EndBuffer = 4;
                downThrust.Name = "downThrust";
                downThrust.StartupFrames = 2;
                downThrust.EnemyPush = new Vector2(12, 0);
                downThrust.WhiffStun = 20;
                downThrust.CharPush = 1;
                downThrust.AtkHeight = AttackHeight.Overhead;
                downThrust.AtkElement = AttackElement.Pierce;
                downThrust.AtkElement = AttackElement.Bleed;
                downThrust.GiveStatusOneChanceIn = 3;
                downThrust.HyperArmour = 2;
            }
            if (shove == null)
            {
                shove = new Attack();
                shove.Anim = Animation.Load("enemySpear_shove.xml", path);
                shove.RecoveryFrames = 8;
                shove.EndBuffer = 4;
                shove.Name = "shove";
                shove.StartupFrames = 2;
                shove.EnemyPush = new Vector2(2.5f, -3f);
                shove.WhiffStun = 20;
                shove.CharPush = 1;
                shove.AtkHeight = AttackHeight.Overhead;
                shove.AtkElement = AttackElement.Blunt;
                shove.MakeEnemyFly = true;
                shove.HyperArmour = 5;
            }
        }

        /// <summary>
        /// The death sound gets randomised parameters on each call, and it is played before
        /// base.Die runs.
        /// </summary>
        public override void Die()
        {
            AudioManager.PlaySound("SpearDeath", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f));
            base.Die();
        }

        protected override void UpdateAI()
        {
            if (!canSeePlayer)
            {
                switch(baseAI)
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

            // Attacks runs before movement is resolved, so a sub-loop can be dropped in the same
            // update that the player moves out of reach.
            Attacks();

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

            // The grumble needs four things at once: oldCanSee at or below zero, canSeePlayer,
            // canSeePlayerTimer at or past playerFollowTime (300), and LastSpotSound run down.
            // Setting LastSpotSound to 210 blocks another grumble until it counts back down.
            if(oldCanSee <= 0 && canSeePlayer && canSeePlayerTimer >= playerFollowTime && LastSpotSound <= 0)
            {
                if (RNG.Coinflip())
                    AudioManager.PlaySound("SpearGrumble1", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f));
                else
                    AudioManager.PlaySound("SpearGrumble2", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f));

                LastSpotSound = 210;
            }
                
        }

        void Attacks()
        {
            if (attackProcessor.attack != null)
            {
                if (attackProcessor.attack == upThrust)
                {
                    // On attack frame 2, the up thrust queues a loop over the times strictly
                    // between frame 5 and frame 8, for a random count from RNG.GetI(180, 300). If
                    // frame 5 starts at time 10 and frame 8 at time 16, the loop covers times 11
                    // to 15.
                    if (attackProcessor.frames == 2)
                        attackProcessor.QueueSubloop(upThrust.GetAnimation().GetTimeToFrame(5) + 1, upThrust.GetAnimation().GetTimeToFrame(8) - 1, RNG.GetI(180, 300));
                    else if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(8))
                    {
                        if (RNG.Coinflip())
                            AudioManager.PlaySound("SpearStab1", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f));
                        else
                            AudioManager.PlaySound("SpearStab2", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f));
                    }


                    // Both subloop and queueSubloop are cleared, so the hold ends and the move
                    // plays past the loop. This happens when the player is within 64 on X, more
                    // than 164 away in total, or on the side the spear is not facing. For example,
                    // facingRight is true but the player is on the left.
                    if (distToPlayerOnX <= 64 || distToPlayer > 164 ||
                        (facingRight == false && PlayerIsOnRightSide() == true || facingRight == true && PlayerIsOnRightSide() == false))
                        attackProcessor.subloop = attackProcessor.queueSubloop = false;
                }
                else if (attackProcessor.attack == downThrust)
                {
                    // The down thrust uses the same scheme, looping the times between frames 10
                    // and 13 and stabbing at frame 13.
                    if (attackProcessor.frames == 2)
                        attackProcessor.QueueSubloop(downThrust.GetAnimation().GetTimeToFrame(10) + 1, downThrust.GetAnimation().GetTimeToFrame(13) - 1, RNG.GetI(180, 300));
                    else if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(13))
                    {
                        if (RNG.Coinflip())
                            AudioManager.PlaySound("SpearStab1", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f));
                        else
                            AudioManager.PlaySound("SpearStab2", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f));
                    }

                    if (distToPlayerOnX <= 64 || distToPlayer > 164 ||
                        (facingRight == false && PlayerIsOnRightSide() == true || facingRight == true && PlayerIsOnRightSide() == false))
                        attackProcessor.subloop = attackProcessor.queueSubloop = false;
                }
                else if (attackProcessor.attack == horizThrust)
                {
                    // The horizontal thrust has no hold; it only plays a stab sound at frame 8.
                    if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(8))
                    {
                        if (RNG.Coinflip())
                            AudioManager.PlaySound("SpearStab1", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f));
                        else
                            AudioManager.PlaySound("SpearStab2", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f));
                    }
                    
                }
                else if(attackProcessor.attack == shove)
                {
                    // The shove plays a grumble rather than a stab, at frame 3.
                    if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(3))
                    {
                        if (RNG.Coinflip())
                            AudioManager.PlaySound("SpearGrumble1", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f));
                        else
                            AudioManager.PlaySound("SpearGrumble2", RNG.GetF(0.8f, 1f), RNG.GetF(-0.15f, 0.15f));
                    }
                }
            }
        }

        public override void Attacking()
        {
            // canAttack is cleared first, so it stays false while the spear is locked, in
            // cooldown, out of range, or unable to see the player.
            canAttack = false;

            if (charLock == true || timeBetweenAttacksTimer > 0)
                return;

            if (canSeePlayer)
            {
                
                if (distToPlayerOnX <= attackDistance)
                {
                    // If the player is within Y (height) bounds of the enemy
                    if ((Player.worldCollider.getTop - 64) < worldCollider.getBottom && Player.worldCollider.getBottom + 64 > worldCollider.getTop)
                    {
                        canAttack = true;
                    }
                    
                    horizMove = HorizMove.none;

                    // Within range the spear stops walking but still turns to face the player.
                    // Attacks later uses this facing to end a held thrust.
                    if (Player.worldCollider.getCenter.X < worldCollider.getCenter.X)
                        facingRight = false;
                    else
                        facingRight = true;
                }
                else
                {
                    canAttack = false;

                    if (Player.worldCollider.getCenter.X < worldCollider.getCenter.X)
                    {
                        horizMove = HorizMove.left;
                        facingRight = false;
                    }
                    else
                    {
                        horizMove = HorizMove.right;
                        facingRight = true;
                    }
                }
            }

            // Walking into a wall or towards a pit stops horizontal movement, even while chasing.
            if(CheckIfWalkingToWall() || (CheckIfWalkingToWall() && collisions.onCeiling  || Collision.PitAhead(this)))
                horizMove = HorizMove.none;
        }

        protected override void CheckAttacks()
        {
            Attack preparedAttack = null;

            if (canAttack)
            {
                CheckMovelist(out preparedAttack);

                // When CheckMovelist finds no fitting move, nothing is started and stateFight
                // keeps its value. Only a false canAttack resets it to none.
                if (preparedAttack != null)
                {
                    int throwaway = 0;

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
            }
            else if ((canAttack == false || preparedAttack == null))
                stateFight = CreatureStateFight.none;


            // The cooldown is re-armed while an attack is held. With timeBetweenAttacks at 16 and
            // an offset from RNG.GetI(-6, 6), it comes to about 10 to 22 once the attack ends.
            if (attackProcessor.attack != null)
            {
                if (attackProcessor.frames == attackProcessor.attack.PushOnFrame)
                {
                    attackPush = attackProcessor.GetPush();
                }

                timeBetweenAttacksTimer = timeBetweenAttacks + RNG.GetI(-6, 6);
            }

            ProcessAttacks();
        }

        protected override void CheckMovelist(out Attack preparedAttack)
        {
            // Set to nothing by default
            preparedAttack = null;

            // At about the same height (colliders overlapping within 8), the choice depends on
            // distance: 72 or more on X gives the horizontal thrust, so 80 picks horizThrust and
            // 50 picks shove. Otherwise, within 94 on X, a player whose top is more than 16 below
            // own bottom (larger Y) gets the down thrust. A player whose bottom is more than 16
            // above own top gets the up thrust.
            if (Player.worldCollider.getBottom > worldCollider.getTop - 8 && Player.worldCollider.getTop < worldCollider.getBottom + 8)
            {
                if (distToPlayerOnX >= 72)
                    preparedAttack = horizThrust;
                else
                    preparedAttack = shove;
            }
            else if (distToPlayerOnX <= 94 && Player.worldCollider.getTop > (worldCollider.getBottom + 16))
                preparedAttack = downThrust;
            else if (distToPlayerOnX <= 94 && Player.worldCollider.getBottom < (worldCollider.getTop - 16))
                preparedAttack = upThrust;
            else
                preparedAttack = null;
        }

        protected override void HandleAnimStates()
        {
            // Attacks bring their own animation, so this method only acts for a living, grounded
            // enemy with no active attack. While hurt, frame index 2 of the hit animation is held
            // in a long sub-loop.
            if (attackProcessor.Active == false && stateGen == CreatureStateGen.alive && collisions.airTime <= 0)
            {
                if (hurt > 0)
                {
                    Animator.SetAnimation(Animator.AnimationCache["hit"]);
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
