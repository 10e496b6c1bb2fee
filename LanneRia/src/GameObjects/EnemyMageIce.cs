/*
 * An ice-immune enemy mage that, once it sees the player, either teleports to a random grounded
 * spot nearby or casts its one spell, placing up to five ice pieces during the cast's held loop.
 * Each tick, UpdateAI runs the patrol-style behaviour or Attacking plus AttackMoves, and
 * AttackMoves drives both TeleportMove and the placement timer. CheckAttacks decides between
 * teleporting and casting, and HandleAnimStates picks the animation that TeleportMove and
 * AttackMoves then read frame by frame. The fields casting, iceInPlace, icePlaceTimer, teleport
 * and teleported carry that state between the methods. CheckMovelist must reset the placement
 * counters before each cast.
 */
namespace LanneRia.GameObjects
{
    using System;
    using Microsoft.Xna.Framework;
    using LanneRia.Colliders;
    using System.Collections.Generic;

    // The ice mage
    class EnemyMageIce : Enemy
    {
        /// <summary>
        /// The default hp of 5 here differs from Init's default of 1, but it is passed on
        /// explicitly, so Init's default only matters for direct Init calls.
        /// </summary>
        public EnemyMageIce(Vector2 position, int width, int height, float hp = 5f, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1f, bool faceRight = true)
        {
            Name = "IceMage";
            invulnerableToFriendlyFire = true;
            immunity.Add(AttackElement.Ice);
            // Two potions with equal 0.5 weights.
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
            attackDistance = 160f;
            speed = 0.333f;
            Weight = 40f;
            drawColor = Color.White;
            fixedGold = 2;
            rewardValue = 2;
            playerFollowTime = 300f;
            timeBetweenActionsTimer = 0;
            timeBetweenActions = 30;
            timeBetweenAttacksTimer = 0;
            timeBetweenAttacks = 90;
            stunThreshold = 10;
            stunCap = 50;

            string s = "Content//Textures//Enemy//EnemyMage//";
            // The run, idle, hit and death keys all load the same idle sheet; only teleport has
            // its own sheet.
            Animator.AnimationCache.Add("run", Animation.Load("mageice_idle.xml", s));
            Animator.AnimationCache.Add("idle", Animation.Load("mageice_idle.xml", s));
            Animator.AnimationCache.Add("hit", Animation.Load("mageice_idle.xml", s));
            Animator.AnimationCache.Add("death", Animation.Load("mageice_idle.xml", s));
            Animator.AnimationCache.Add("teleport", Animation.Load("mageice_teleport.xml", s));


            Attack atk2;

            // mageAttacks is static, so this block runs for the first mage only and every later
            // ice mage shares the same Attack object.
            if (mageAttacks == null)
            {
                mageAttacks = new List<WeightedItem<Attack>>();

                atk2 = new Attack
                {
                    Anim = Animation.Load("mageice_cast1.xml", s),
                    RecoveryFrames = 8,
                    EndBuffer = 4,
                    Name = "icecast1",
                    StartupFrames = 2,
                    EnemyPush = new Vector2(12, 0),
                    LockStart = 0,
                    WhiffStun = 20,
                    CharPush = 0,
                    AtkHeight = AttackHeight.None,
                    HyperArmour = 4f,
                };
                // With LockStart at 0, the lock window spans the whole cast animation.
                atk2.LockEnd = atk2.GetAnimation().GetDuration();
                // This list has a single entry, so any non-null pick from it is this attack.
                mageAttacks.Add(new WeightedItem<Attack>(atk2, 1));
            }

            deathvanishTime = dvanishTimeMax = 35;
            gameobjType = GOType.monster;
            // The outline object is created once per instance and reused by later Init calls, but
            // it is reconfigured every time.
            if (outline == null)
            {
                outline = new OutlineGlow();
            }

            outline.Initialize(this, Color.Cyan, 255, true, 1, 255, 128);
            this.Player = GameManager.GetPlayer();
            fieryDeath = true;
            fieryDeathFires = 6;
        }

        /// <summary>
        /// Clears cast and teleport progress so a reset mage neither resumes half a cast nor a
        /// pending relocation.
        /// </summary>
        public override void Reset()
        {
            outline.DisableGlow(false);
            casting = false;
            iceInPlace = 0;
            icePlaceTimer = 0;
            teleport = false;
            teleported = false;
            base.Reset();
        }

        protected override void UpdateAI()
        {
            // While teleporting the mage holds still horizontally and is skipped by creature
            // jump-on and pushing checks; both flags are turned off again afterwards.
            if (teleport)
            {
                Velocity.X = 0;
                ignoreCreatureJumpOn = ignoreCreaturePushing = true;
            }
            else
            {
                ignoreCreatureJumpOn = ignoreCreaturePushing = false;
            }
            if (!canSeePlayer)
            {
                // Used only while the player is not seen; any baseAI value other than these three
                // leaves movement unchanged this tick.
                switch (baseAI)
                {
                    case BaseAI.stand:
                        {
                            Standing();
                            break;
                        }

                    case BaseAI.patrol:
                        {
                            Patrolling();
                            break;
                        }

                    case BaseAI.guard:
                        {
                            Guarding();
                            break;
                        }

                    default:
                        break;
                }
            }
            else
            {
                Attacking();
                // Runs after Attacking, since it reads attackProcessor state for this tick.
                AttackMoves();
            }

            #region Horizontal movement
            // charLock forces standing even if a direction was chosen.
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
                    // Velocity changes by 0.111 per tick instead of being set, so speeding up
                    // takes several ticks.
                    Velocity.X -= 0.111f;
                }
                else
                {
                    Velocity.X += 0.111f;
                }
            }
            #endregion

            // Fires on the tick sight is regained, and only once the player has been followed long
            // enough and the previous spot sound's cooldown has run out.
            if (oldCanSee <= 0 && canSeePlayer && canSeePlayerTimer >= playerFollowTime && LastSpotSound <= 0)
            {
                switch (RNG.GetI(1, 3))
                {
                    case 1:
                        AudioManager.PlaySound("MageIdle1", RNG.GetF(0.6f, 0.7f), RNG.GetF(-0.15f, 0.15f), worldCollider.getCenter);
                        break;

                    case 2:
                        AudioManager.PlaySound("MageIdle2", RNG.GetF(0.6f, 0.7f), RNG.GetF(-0.15f, 0.15f), worldCollider.getCenter);
                        break;

                    case 3:
                        AudioManager.PlaySound("MageIdle3", RNG.GetF(0.6f, 0.7f), RNG.GetF(-0.15f, 0.15f), worldCollider.getCenter);
                        break;
                }
                // Blocks this branch until LastSpotSound is back at zero or below.
                LastSpotSound = 210;
            }
        }

        protected override void OutlineGlowing()
        {
            // During the cast's held loop the outline is left as AttackMoves set it (pulsing
            // cyan), rather than handled by the base behaviour.
            if (attackProcessor.subloop)
            {
                return;
            }
            else
                base.OutlineGlowing();
        }

        private void AttackMoves()
        {
            // Runs first each tick, so relocation and teleport particles happen even when no
            // attack is active.
            TeleportMove();
            if (attackProcessor.subloop && casting)
            {
                outline.EnableGlow();
                outline.EnablePulsing(255, 100, 5);

                EmitPixels();
            }
            else if ((!attackProcessor.Active || !attackProcessor.subloop) || !casting)
            {
                outline.DisableGlow(true);
            }
            if (attackProcessor.Active && attackProcessor.attack != null)
            {
                switch (attackProcessor.attack.Name)
                {
                    case "icecast1":
                        {
                            // On the cast's first frame it picks projectiles (0) or ground shards
                            // (1), then queues a held loop. At the default counts its length value
                            // is 5 × 8 + 12 = 52, enough for five placements 8 ticks apart plus
                            // 12.
                            if (attackProcessor.frames == 1)
                            {
                                magicToPlace = (byte)RNG.GetI(0, 1);
                                attackProcessor.QueueSubloop(Animator.currentAnim.GetTimeToFrame(5) + 2, Animator.currentAnim.GetTimeToFrame(7) - 1, maxIceCount * delayBetweenIce + 12);
                                AudioManager.PlaySound("MageChant", RNG.GetF(0.8f, 0.9f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter);
                            }
                            // Casting starts once the animation reaches frame 4. Once all five
                            // pieces are out it is not restarted, because iceInPlace stays at 5
                            // until CheckMovelist resets it.
                            if (Animator.GetFrameIndex >= 4 && iceInPlace < maxIceCount)
                            {
                                casting = true;
                            }
                        }

                        break;
                }
            }
            else
            {
                // Any tick without an active attack cancels placement, even mid-cast.
                casting = false;
            }

            // icePlaceTimer counts ticks while casting and places one piece every delayBetweenIce
            // ticks. Example: the first piece comes on tick 8 and the fifth on tick 40, after
            // which casting is cleared.
            if (casting)
            {
                icePlaceTimer++;
                if (icePlaceTimer >= delayBetweenIce && iceInPlace < maxIceCount)
                {
                    icePlaceTimer = 0;

                    switch (magicToPlace)
                    {
                        case 0:
                            CastProjectiles();
                            break;

                        case 1:
                            CastBigIce();
                            break;

                        // magicToPlace is only ever set to RNG.GetI(0, 1); any other value falls
                        // back to projectiles.
                        default:
                            CastProjectiles();
                            break;
                    }

                    // Incremented after the cast, because both cast methods use iceInPlace as the
                    // position index of the piece being placed.
                    iceInPlace++;

                    if (iceInPlace >= maxIceCount)
                    {
                        casting = false;
                    }
                }
            }
        }

        private void CastBigIce()
        {
            // A 32×48 box whose bottom sits 48 above the mage's bottom. Each piece steps 24
            // further out, overlapping the previous one by 8. Facing right, piece 0 starts at
            // center.X + 18 and piece 4 at center.X + 114. Facing left, piece 0 starts at center.X
            // − 50 and piece 4 at center.X − 146.
            Rect box = new Rect(new Vector2(worldCollider.getCenter.X + (facingRight ? 18 : -50) - (facingRight ? -24 : 24) * iceInPlace, worldCollider.getBottom - 48),
                32, 48);

            if (!Collision.CollisionWithGround(box, Vector2.Zero))
            {
                // The box is free, so it is grounded with a limit of twice its height (96).
                Collision.GroundRect(box, box.getHeight * 2);
            }
            else
            {
                int tempY = box.getY;
                box.setPosition(Collision.ShuntAboveGround(box, 0));
                // If shunting did not move the box, this piece is skipped, but the caller still
                // counts it toward the five.
                if (box.getY == tempY)
                {
                    return;
                }
            }
            // Spawned as a room enemy with 999 HP, facing the same way as the mage.
            BigIceshard newIce = new BigIceshard(new Vector2(box.getX, box.getY), 32, 48, 999f, facingRight);

            RoomManager.instance.currentRoom.AddExtraEnemy(newIce);
        }

        private void CastProjectiles()
        {
            // The five projectiles form a row 112 above the mage's center, 32 apart, running from
            // behind to in front. Facing right, index 0 is at center.X − 64, index 2 at center.X
            // and index 4 at center.X + 64. Facing left, the row is mirrored and each projectile
            // is shifted 16 further left.
            IceProjectile newProjectile = new IceProjectile(worldCollider.getCenter - new Vector2((facingRight ? -32 : 32) * (iceInPlace - 2), 112), 32, 32, 999f, facingRight);

            if (!facingRight)
            {
                newProjectile.Position.X -= 16;
            }

            RoomManager.instance.currentRoom.AddExtraEnemy(newProjectile);
        }

        public override void Die()
        {
            // Unlike the other sounds here, no world position is passed.
            AudioManager.PlaySound("MageDeath", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.1f, 0.1f));
            base.Die();
        }

        private void EmitPixels()
        {
            // Particles are skipped entirely in low-quality mode.
            if (GameManager.instance.lowQ)
            {
                return;
            }

            FunctionDump.EmitPixelParticles(5, worldCollider, 30, 40, 0.2f, 0.3f, 0.75f, 0.85f, 0.6f, 0.7f, 0.6f, 0.95f, 0, 0, -1f, -0.3f);
        }

        private void TeleportMove()
        {
            // Acts only while the animator's current animation is named "mageteleport".
            if (teleport && Animator.currentAnimName == "mageteleport")
            {
                // Particles show in two frame windows, 3–9 and 15–21, on either side of the
                // relocation at frame 13.
                if ((Animator.GetFrameIndex >= 3 && Animator.GetFrameIndex <= 9) || (Animator.GetFrameIndex >= 15 && Animator.GetFrameIndex <= 21))
                {
                    EmitPixels();
                }

                // teleported makes the relocation happen once per teleport, even if frame 13 lasts
                // several ticks.
                if (Animator.GetFrameIndex == 13 && !teleported)
                {
                    Rect tempBox = Collision.MakeCopyOfRect(worldCollider);
                    float oldX = Position.X;
                    int counter = 0;

                    bool foundPosition;
                    do
                    {
                        foundPosition = false;
                        // Picks a random box position up to 144 left or right of the current
                        // center and 96 above or below it; the width and height are subtracted on
                        // the low side so the box can extend fully past the center.
                        tempBox.setPosition(new Vector2(RNG.GetF(worldCollider.getCenter.X - 144f - worldCollider.getWidth, worldCollider.getCenter.X + 144f), RNG.GetF(worldCollider.getCenter.Y - 96f - worldCollider.getHeight, worldCollider.getCenter.Y + 96f)));
                        
                        // A candidate passes only if it starts out of the ground and GroundRect
                        // then changes its Y.
                        if (!Collision.CollisionWithGround(tempBox, Vector2.Zero))
                        {
                            int tempY = tempBox.getY;
                            Collision.GroundRect(tempBox);
                            if (tempBox.getY == tempY)
                            {
                                foundPosition = false;
                            }
                            else
                            {
                                foundPosition = true;
                            }
                        }
                        else
                        {
                            foundPosition = false;
                        }

                        // counter is checked before it is incremented, so from the 16th try on the
                        // ground test is ignored. The camera-bounds and minimum-move checks below
                        // still apply, and the loop ends only when both pass.
                        if (counter >= 15)
                        {
                            foundPosition = true;
                        }

                        if (!Collision.RectIsInsideCameraBounds(tempBox))
                        {
                            foundPosition = false;
                        }

                        // Rejects spots within 8 pixels horizontally of the old X, so the teleport
                        // visibly moves the mage.
                        if (Math.Abs(oldX - tempBox.getX) <= 8f)
                        {
                            foundPosition = false;
                        }

                        counter++;
                    } while (!foundPosition);
                    oldPosition = Position = tempBox.Pos;
                    // The chosen box may lie in the ground after the 15-try fallback, so it is
                    // either shunted up or grounded.
                    if (Collision.CollisionWithGround(tempBox, Vector2.Zero))
                    {
                        Collision.ShuntAboveGround(this);
                    }
                    else
                    {
                        Collision.GroundCreature(this);
                        Collision.GroundCreature(this);
                    }
                    // Sets timeBetweenActionsTimer to timeBetweenActions (30).
                    timeBetweenActionsTimer = timeBetweenActions;

                    teleported = true;
                    // After landing, the mage turns to face the player.
                    facingRight = PlayerIsOnRightSide();
                    AudioManager.PlaySound("MageTeleport", RNG.GetF(0.3f, 0.4f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter);
                }
                else if (Animator.GetFrameIndex >= 23)
                {
                    // Teleport ends at frame 23. Frame 13 never reaches this branch because of the
                    // else.
                    teleport = false;
                }
            }
        }

        /// <summary>
        /// Starts a teleport. Clearing teleported lets TeleportMove relocate again, and
        /// HandleAnimStates switches to the teleport animation.
        /// </summary>
        private void DoTele()
        {
            teleport = true;
            teleported = false;
            AudioManager.PlaySound("MageTeleport", RNG.GetF(0.3f, 0.4f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter);
        }

        protected override void CheckAttacks()
        {
            Attack prepAttack = null;

            // On every teleport tick invisFrames is set back to 3, and ProcessAttacks is skipped.
            if (teleport)
            {
                invisFrames = 3;
                return;
            }

            if (canAttack)
            {
                // Being hit, losing HP or flashing from hyper armour while facing away from the
                // player always triggers a teleport.
                if (((hurt > 0 || HP != oldHP) || (hyperArmourFlash > 0)) && facingRight != PlayerIsOnRightSide())
                {
                    DoTele();
                    return;
                }
                // Each check below is a separate roll: a coin flip when the player is attacking or
                // within 64 on X, another coin flip when hurt, then a 1-in-5 chance. With no
                // triggers, a tick where it can attack teleports 20% of the time.
                if (RNG.Coinflip())
                {
                    if (Player.attackProcessor.Active || distToPlayerOnX < 64f)
                    {
                        DoTele();
                        return;
                    }
                }

                if (RNG.Coinflip())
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

                // Called before it is known whether the attack can start, so the placement
                // counters are reset on every pick.
                CheckMovelist(out prepAttack);

                int x;
                if (attackProcessor.CanNormalAttack())
                {
                    attackProcessor.InitiateAttack(prepAttack, Animator, 0);
                    stateFight = CreatureStateFight.attack;
                    HyperArmour = prepAttack.HyperArmour;
                }
                else if (attackProcessor.CanCancelOutOf(prepAttack, out x))
                {
                    attackProcessor.InitiateAttack(prepAttack, Animator, x);
                    stateFight = CreatureStateFight.attack;
                    HyperArmour = prepAttack.HyperArmour;
                }
            }
            else if (!canAttack || prepAttack == null)
            {
                stateFight = CreatureStateFight.none;
            }

            if (attackProcessor.attack != null)
            {
                // The push is taken only on the single frame matching PushOnFrame.
                if (attackProcessor.frames == attackProcessor.attack.PushOnFrame)
                {
                    attackPush = attackProcessor.GetPush();
                }

                // Rewritten on every tick that an attack is set, so only the value from the last
                // such tick remains: 90 offset by RNG.GetI(-10, 10).
                timeBetweenAttacksTimer = timeBetweenAttacks + RNG.GetI(-10, 10);
            }
            ProcessAttacks();
        }
        protected override void CheckMovelist(out Attack preparedAttack)
        {
            preparedAttack = null;
            // Resetting iceInPlace and icePlaceTimer is what lets a new cast place all five pieces
            // again.
            WeightedItem<Attack> preparedWeightedAttack = WeightedItem<Attack>.LoopWeightedItem(mageAttacks);
            if (preparedWeightedAttack != null)
            {
                preparedAttack = preparedWeightedAttack.Item;
                iceInPlace = 0;
                icePlaceTimer = 0;
            }
        }

        protected override void HandleAnimStates()
        {

            // Animations are chosen only when no attack drives them and the mage is alive;
            // teleport takes priority over everything else.
            if (!attackProcessor.Active && stateGen == CreatureStateGen.alive)
            {
                if (teleport)
                {
                    Animator.SetAnimation("teleport", true, false, 0);
                    return;
                }

                // In the air, none of the branches below run, so the current animation is kept.
                if (collisions.airTime <= 0)
                {
                    if (hurt > 0)
                    {
                        Animator.SetAnimation(Animator.AnimationCache["hit"], true, false, 0);
                        if (Animator.GetFrameIndex == 2)
                        {
                            // Once the hit animation reaches frame 2, it is held there through a
                            // very long sub-loop.
                            Animator.SetSubLoop(2, 2, 600000);
                        }
                    }
                    else if (stateFight == CreatureStateFight.none)
                    {
                        // The run animation needs moveTime of at least 1. Walking with a lower
                        // moveTime keeps the current animation.
                        if (stateMove == CreatureStateMove.walk && moveTime >= 1)
                        {
                            Animator.SetAnimation(Animator.AnimationCache["run"], true);
                        }
                        else if (stateMove == CreatureStateMove.stand)
                        {
                            Animator.SetAnimation(Animator.AnimationCache["idle"], true);
                        }
                    }
                }
            }
        }

        #region Variables
        /// <summary>
        /// Together with delayBetweenIce, this sets the cast length: 5 pieces, 8 ticks apart.
        /// </summary>
        int maxIceCount = 5;
        bool casting;
        int delayBetweenIce = 8;
        static List<WeightedItem<Attack>> mageAttacks;
        /// <summary>
        /// 0 casts projectiles and 1 casts ground shards. It is chosen on the cast's first frame.
        /// </summary>
        byte magicToPlace;
        /// <summary>
        /// Counts the pieces placed in the current cast and doubles as their position index.
        /// </summary>
        int iceInPlace;
        int icePlaceTimer;
        /// <summary>
        /// teleport stays true from DoTele until animation frame 23. teleported marks whether the
        /// relocation at frame 13 has happened.
        /// </summary>
        bool teleport;
        bool teleported;
        #endregion

        /// <summary>
        /// Empty body; calling it runs no code of its own.
        /// </summary>
        public static void Poke()
        {

        }
    }
}
