/*
 * Runs a fire mage enemy that either casts one of two spells or teleports. Each attack check,
 * CheckAttacks first rolls several teleport chances, then draws a cast through CheckMovelist.
 * While the player is seen, UpdateAI calls AttackMoves, which runs the teleport, glows during cast
 * loops and fires each cast's frame-timed effects. firecast1 turns on casting, which places up to
 * three FireExplosions on the player's centre, one every 20 increments; firecast2 scatters
 * FireBooms around the mage. A teleport starts in DoTele, moves the mage at animation frame 13 in
 * TeleportMove and ends at frame 23; Reset clears all of this state.
 */
using LanneRia.Colliders;
using LanneRia.GameObjects;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace LanneRia.GameObjects
{
    class EnemyMageFire : Enemy
    {
        /// <summary>
        /// Static and shared by every instance, with two casts weighted 0.5 each. AttackMoves
        /// identifies a cast by its Name.
        /// </summary>
        static List<WeightedItem<Attack>> mageAttacks;

        /// <summary>
        /// True while firecast1 is placing bombs. It is cleared once placedbombs reaches
        /// maxbombcount and keeps running after the attack animation ends.
        /// </summary>
        bool casting;
        /// <summary>
        /// Bombs placed by the current cast; CheckMovelist and Reset set it back to 0.
        /// </summary>
        int placedbombs;

        int maxbombcount = 3;

        /// <summary>
        /// Placement waits 20 increments of bombplacetimer. Starting from 0, bombs land on
        /// increments 20, 40 and 60, after which casting turns off.
        /// </summary>
        int bombplacedelay = 20;
        int bombplacetimer = 0;

        /// <summary>
        /// teleport marks a teleport sequence in progress; teleported stops the relocation from
        /// running more than once within it.
        /// </summary>
        bool teleport;
        bool teleported;

        /// <summary>
        /// Toggled after each FireBoom, so every other boom plays its sound. It is set true at the
        /// start of each cast.
        /// </summary>
        bool fboomsound = true;

        public EnemyMageFire(Vector2 position, int width, int height, float hp = 5.0f, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1f, bool faceRight = true)
        {
            this.Name = "FireMage";
            invulnerableToFriendlyFire = true;

            immunity.Add(AttackElement.Fire);

            // Two reward entries, health and stamina potions, weighted 0.5 each.
            ItemRewards.Add(new WeightedItem<ItemEnum>(ItemEnum.PotionHealth, 0.5f));
            ItemRewards.Add(new WeightedItem<ItemEnum>(ItemEnum.PotionStamina, 0.5f));

            PitDropMaxHeight = 32;
            visionLength = 192;
            visionHeight = 64;
            casting = false;
            Position = startingPosition = position;

            Width = width;
            Height = height;
            HP = startingHP = hp;
            drawHP = true;
            collisions.Reset();

            facingRight = faceRight;
            startFacingRight = facingRight;

            attackDistance = 160.0f;
            speed = 0.333f;
            Weight = 40;
            drawColor = Color.White;
            fixedGold = 2;
            rewardValue = 2;
            playerFollowTime = 60 * 5;

            timeBetweenActionsTimer = 0;
            timeBetweenActions = 30;

            timeBetweenAttacksTimer = 0;
            timeBetweenAttacks = 60 * 1 + 30;

            stunThreshold = 10;
            stunCap = 50;

            string path = "Content//Textures//Enemy//EnemyMage//";
            // run, hit and death all reuse the idle animation. HandleAnimStates selects "teleport"
            // by key, while TeleportMove checks the current animation's name "mageteleport".
            Animator.AnimationCache.Add("run", Animation.Load("magefire_idle.xml", path));
            Animator.AnimationCache.Add("idle", Animation.Load("magefire_idle.xml", path));
            Animator.AnimationCache.Add("hit", Animation.Load("magefire_idle.xml", path));
            Animator.AnimationCache.Add("death", Animation.Load("magefire_idle.xml", path));
            Animator.AnimationCache.Add("teleport", Animation.Load("magefire_teleport.xml", path));

            if (mageAttacks == null)
            {
                mageAttacks = new List<WeightedItem<Attack>>();
                Attack a = new Attack();
                a.Anim = Animation.Load("magefire_cast1.xml", path);
                a.RecoveryFrames = 8;
                a.EndBuffer = 4;
                a.Name = "firecast1";
                a.StartupFrames = 2;
                a.EnemyPush = new Vector2(12, 0);
                a.LockStart = 000;
                a.LockEnd = a.GetAnimation().GetDuration();
                a.WhiffStun = 20;
                a.CharPush = 0f;
                a.AtkHeight = AttackHeight.None;
                a.HyperArmour = 4.0f;
                mageAttacks.Add(new WeightedItem<Attack>(a, 0.5f));

                Attack b = new Attack();
                b.Anim = Animation.Load("magefire_cast2.xml", path);
                b.RecoveryFrames = 8;
                b.EndBuffer = 4;
                b.Name = "firecast2";
                b.StartupFrames = 2;
                b.EnemyPush = new Vector2(12, 0);
                b.LockStart = 000;
                b.LockEnd = b.GetAnimation().GetDuration();
                b.WhiffStun = 20;
                b.CharPush = 0f;
                b.AtkHeight = AttackHeight.None;
                b.HyperArmour = 4.0f;
                mageAttacks.Add(new WeightedItem<Attack>(b, 0.5f));
            }

            deathvanishTime = dvanishTimeMax = 35;
            gameobjType = GOType.monster;

            // The outline object is created once and re-initialised with a red glow on every Init.
            if (outline == null)
            {
                outline = new OutlineGlow();
            }

            outline.Initialize(this, Color.Red, 255, true, 1, 255, 128);

            this.Player = GameManager.GetPlayer();

            fieryDeath = true;
            fieryDeathFires = 6;
        }

        public override void Reset()
        {
            fboomsound = true;

            outline.DisableGlow(false);
            casting = false;
            placedbombs = 0;
            bombplacetimer = 0;
            teleport = false;
            teleported = false;
            base.Reset();
        }

        protected override void UpdateAI()
        {
            // While teleporting, horizontal velocity is zeroed and creatures can neither jump on
            // nor push the mage.
            if (teleport)
            {
                Velocity.X = 0;
                ignoreCreatureJumpOn = ignoreCreaturePushing = true;
            }
            else
            {
                ignoreCreatureJumpOn = ignoreCreaturePushing = false;
            }

          

            if (canSeePlayer)
            {
                Attacking();
                AttackMoves();
            }
            else
            {
                switch (baseAI)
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



            if (horizMove == HorizMove.none || charLock)
            {
                stateMove = CreatureStateMove.stand;
                StopMoving();
            }
            else
            {
                stateMove = CreatureStateMove.walk;
                if (horizMove == HorizMove.left)
                {
                    Velocity.X -= (111f / 1000f);
                }
                else
                {
                    Velocity.X += (111f / 1000f);
                }
            }

            if (oldCanSee <= 0 && canSeePlayer && canSeePlayerTimer >= playerFollowTime && LastSpotSound <= 0)
            {
                // Picks one of three idle clips with RNG.GetI(1, 3), then sets the same 210
                // cooldown as other spot sounds.
                switch(RNG.GetI(1, 3))
                {
                    case 1: AudioManager.PlaySound("MageIdle1", RNG.GetF(0.6f, 0.7f), RNG.GetF(-0.15f, 0.15f), worldCollider.getCenter, -1, false); break;
                    case 2: AudioManager.PlaySound("MageIdle2", RNG.GetF(0.6f, 0.7f), RNG.GetF(-0.15f, 0.15f), worldCollider.getCenter, -1, false); break;
                    case 3: AudioManager.PlaySound("MageIdle3", RNG.GetF(0.6f, 0.7f), RNG.GetF(-0.15f, 0.15f), worldCollider.getCenter, -1, false); break;
                }

                LastSpotSound = 120 + 90;
            }

        }

        protected override void OutlineGlowing()
        {
            // The base glow handling is skipped during a cast loop so the pulsing glow set in
            // AttackMoves stays.
            if (attackProcessor.subloop)
            {
                return;
            }
            base.OutlineGlowing();
        }

        void AttackMoves()
        {
            // Runs first on each tick, so a teleport in progress is handled even while a cast is
            // active.
            TeleportMove();

            // While a cast loop runs, the outline pulses and particles are emitted; otherwise the
            // glow is turned off.
            if (attackProcessor.subloop)
            {
                outline.EnableGlow();
                outline.EnablePulsing(255, 100, 5);

                EmitPixels();
            }
            else      
            if (!attackProcessor.Active || !attackProcessor.subloop)
            {
                outline.DisableGlow(true);
            }
            

            if (attackProcessor.Active)
            {
                if (attackProcessor.attack != null)
                {
                    switch (attackProcessor.attack.Name)
                    {
                        case "firecast1":
                            if (attackProcessor.frames == 1)
                            {
                                // On the first frame, queues a loop from just after frame 3 to
                                // just before frame 6, lasting 60, and plays the chant.
                                attackProcessor.QueueSubloop(Animator.currentAnim.GetTimeToFrame(3) + 2, Animator.currentAnim.GetTimeToFrame(6) - 1, 60);
                                AudioManager.PlaySound("MageChant", RNG.GetF(0.8f, 0.9f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter, -1, false);
                            }

                            // From frame 6 on, the cast enables bomb placement while bombs remain.
                            if (Animator.GetFrameIndex >= 6 && placedbombs < maxbombcount)
                            {
                                casting = true;
                            }

                            break;
                        case "firecast2":
                            if (attackProcessor.frames == 1)
                            {
                                // Same as firecast1, but the loop covers frames 5 to 7 and lasts
                                // 90.
                                attackProcessor.QueueSubloop(Animator.currentAnim.GetTimeToFrame(5) + 2, Animator.currentAnim.GetTimeToFrame(7) - 1, 90);
                                AudioManager.PlaySound("MageChant", RNG.GetF(0.8f, 0.9f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter, -1, false);
                            }

                            // Booms start once frame 4 is reached and at most 70 of the 90 loop
                            // remain, so the first 20 pass quietly. After that, one boom spawns on
                            // each tick where t is a multiple of 6.
                            if((Animator.GetFrameIndex >= 4) && (attackProcessor.subloopTimeLeft <= (90 - 20)) && t % 6 == 0)
                            {
                                // The 16x16 boom goes at a random point within 112 of the mage's
                                // centre; subtracting (8, 8) centres it on that point.
                                FireBoom f = new FireBoom(FunctionDump.RandomPointInsideCircle(worldCollider.getCenter - new Vector2(8, 8), 112), 16, 16, 999, RNG.Coinflip());

                                f.doSound = fboomsound;
                                fboomsound = !fboomsound;
                                GameManager.AddExtraObject(f);
                            }
                            break;
                    }
                }
            }


            if (casting)
            {
                bombplacetimer++;
                if (bombplacetimer >= bombplacedelay)
                {
                    if (placedbombs < maxbombcount)
                    {
                        bombplacetimer = 0;

                        // The 32x32 explosion is centred on the player's centre at the moment of
                        // placement and added to the current room as an enemy.
                        FireExplosion f = new FireExplosion(this.Player.worldCollider.getCenter - new Vector2(16, 16), 32, 32, 999, true);
                        RoomManager.instance.currentRoom.AddExtraEnemy(f);
                        placedbombs++;
                        if (placedbombs >= maxbombcount)
                        {
                            casting = false;
                        }
                    }
                }
            }
        }

        public override void Die()
        {
            AudioManager.PlaySound("MageDeath", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.1f, 0.1f), 0, false);
            base.Die();
        }

        void EmitPixels()
        {
            // Particles are skipped entirely in low-quality mode.
            if(GameManager.instance.lowQ) { return; }
            FunctionDump.EmitPixelParticles(5, worldCollider, 30, 40, 0.85f, 1, 0, 0.05f, 0, 0.1f, 0.6f, 0.95f, 0, 0, -1, -0.3f);
        }

        void TeleportMove()
        {
            // Teleport work runs only while the flag is set and the "mageteleport" animation is
            // playing.
            if(teleport && Animator.currentAnimName == "mageteleport")
            {
                // Particles appear during frames 3 to 9 (vanishing) and 15 to 21 (reappearing).
                if ((Animator.GetFrameIndex >= 3 && Animator.GetFrameIndex <= 9) || (Animator.GetFrameIndex >= 15 && Animator.GetFrameIndex <= 21))
                {
                    EmitPixels();
                }

                if (Animator.GetFrameIndex == 13 && !teleported)
                {
                    // Candidate spots are tested on a copy of the collider, so the mage does not
                    // move until a spot is accepted.
                    Rect transferRect = Collision.MakeCopyOfRect(this.worldCollider);

                    float posXForComp = Position.X;
                    int tries = 0;
                    while (true)
                    {
                        bool condition = false;
                        // X is drawn from 144 plus the mage's width left of centre to 144 right of
                        // it; Y from 96 plus its height above centre to 96 below it.
                        transferRect.setPosition(new Vector2(RNG.GetF(this.worldCollider.getCenter.X - 144 - this.worldCollider.getWidth, this.worldCollider.getCenter.X + 144),
                            RNG.GetF(this.worldCollider.getCenter.Y -  96 - this.worldCollider.getHeight, this.worldCollider.getCenter.Y +  96)));
                        // A spot that overlaps ground is rejected. Otherwise the copy is grounded,
                        // and if its Y does not change, the spot is also rejected.
                        if(Collision.CollisionWithGround(transferRect))
                        {
                            condition = false;
                        }
                        else
                        {
                            float prevRectY = transferRect.getY;
                            Collision.GroundRect(transferRect, -1);

                            if (transferRect.getY == prevRectY)
                            {
                                condition = false;
                            }
                            else
                            {
                                condition = true;
                            }
                        }

                        // After 15 tries the ground checks are waived. The spot must still be
                        // inside the camera bounds and more than 8 away on X, so the loop
                        // continues until those hold.
                        if (tries >= 15) { condition = true; }

                        if (!Collision.RectIsInsideCameraBounds(transferRect))
                        {
                            condition = false;
                        }
                        if (Math.Abs(posXForComp - transferRect.getX) <= 8)
                        {
                            condition = false;
                        }

                        if(condition == true)
                        {
                            break;
                        }

                        tries++;
                    }

                    // Both the position and the previous position jump to the chosen spot.
                    this.Position = this.oldPosition = transferRect.Pos;


                    // A spot still inside ground is shunted above it; otherwise the mage is
                    // grounded twice.
                    if (Collision.CollisionWithGround(transferRect))
                    {
                        Collision.ShuntAboveGround(this);
                    }
                    else
                    {
                        Collision.GroundCreature(this, -1);
                        Collision.GroundCreature(this, -1);
                    }

                    // Resetting the action timer to timeBetweenActions (30) delays the next action
                    // after arrival.
                    timeBetweenActionsTimer = timeBetweenActions;

                    teleported = true;

                    // The mage faces the player after arriving and plays the teleport sound a
                    // second time.
                    facingRight = PlayerIsOnRightSide();
                    AudioManager.PlaySound("MageTeleport", RNG.GetF(0.3f, 0.4f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter, -1, false);
                }
                else if(Animator.GetFrameIndex >= 23)
                {
                    teleport = false;
                }
            }
        }

        void DoTele()
        {
            // Clearing teleported lets TeleportMove relocate once in this new sequence.
            this.teleport = true;
            this.teleported = false;
            AudioManager.PlaySound("MageTeleport", RNG.GetF(0.3f, 0.4f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter, -1, false);
        }

        protected override void CheckAttacks()
        {
            Attack a = null;

            // While teleporting, invisFrames is kept at 3 each tick and no attack is considered.
            if (teleport)
            {
                this.invisFrames = 3;
                return;
            }

            if (canAttack)
            {

                // After being hit, or when HP has changed or hyper armour flashed, the mage
                // teleports if it is facing away from the player.
                if (hurt > 0 || HP != oldHP || hyperArmourFlash > 0)
                {
                    //Gets hit.
                    if (facingRight != PlayerIsOnRightSide())
                    {
                        DoTele();
                        return;
                    }
                }

                // Example for a tick with the player 50 away on X and the mage unhurt: this coin
                // flip teleports half the time; failing that, the one-in-five roll below gives 0.5
                // + 0.5 * 0.2 = 0.6 in total.
                if (RNG.Coinflip()) //50% chance to retreat.
                {
                    if (this.Player.attackProcessor.Active || distToPlayerOnX < 64)
                    {
                        DoTele();
                        return;
                    }
                }

                if(RNG.Coinflip())
                {
                    if (hurt > 0 || hyperArmourFlash > 0)
                    {
                        DoTele();
                        return;
                    }
                }

                if (RNG.OneChanceIn(5))
                {
                    DoTele();
                    return;
                }



                // Reached only when no teleport was rolled; a cast is drawn and started if the
                // processor is free or can cancel into it.
                CheckMovelist(out a);

                int input = 0;
                if (attackProcessor.CanNormalAttack())
                {
                    // The first FireBoom of each cast plays its sound.
                    fboomsound = true;
                    attackProcessor.InitiateAttack(a, Animator);
                    stateFight = CreatureStateFight.attack;
                    HyperArmour = a.HyperArmour;
                }
                else if (attackProcessor.CanCancelOutOf(a, out input))
                {
                    fboomsound = true;
                    attackProcessor.InitiateAttack(a, Animator, input);
                    stateFight = CreatureStateFight.attack;
                    HyperArmour = a.HyperArmour;
                }
            }
            else if (!canAttack || a == null)
            {
                stateFight = CreatureStateFight.none;
            }

            if (attackProcessor.attack != null)
            {
                if (attackProcessor.frames == attackProcessor.attack.PushOnFrame)
                {
                    attackPush = attackProcessor.GetPush();
                }
                // Reset on every tick an attack is held, to 90 plus RNG.GetI(-10, 10).
                timeBetweenAttacksTimer = timeBetweenAttacks + RNG.GetI(-10, 10);
            }


            ProcessAttacks();
        }



        protected override void CheckMovelist(out Attack preparedAttack)
        {
            preparedAttack = null;

            WeightedItem<Attack> toDo = WeightedItem<Attack>.LoopWeightedItem(mageAttacks);

            // Drawing a cast restarts the bomb count and timer, so each firecast1 can place up to
            // three new bombs.
            if(toDo != null)
            {
                preparedAttack = toDo.Item;
                placedbombs = 0;
                bombplacetimer = 0;

            }



        }

        protected override void HandleAnimStates()
        {
            if (!attackProcessor.Active)
            {
                if (stateGen == CreatureStateGen.alive)
                {
                    // The teleport animation overrides all others, including in the air; hit, run
                    // and idle are chosen only while on the ground (airTime at or below 0).
                    if(teleport)
                    {
                        Animator.SetAnimation("teleport", true, false, 0);
                    }
                    else
                    {
                        if (collisions.airTime <= 0)
                        {
                            if (hurt > 0)
                            {
                                Animator.SetAnimation(Animator.AnimationCache["hit"], true, false, 0);


                                // As with the heavy enemy, the hit pose is held by looping frame 2
                                // onto itself for 600000.
                                if (Animator.GetFrameIndex == 2)
                                {
                                    Animator.SetSubLoop(2, 2, 600000);
                                }



                            }
                            else
                            {
                                if (stateFight == CreatureStateFight.none)
                                {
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
                }

            }
        }


        public static void Poke()
        {

        }
    }
}
