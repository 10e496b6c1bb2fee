/*
 * Runs a ranged enemy that, while the player is visible, either casts one of two weighted attacks
 * or teleports to a random nearby spot. CheckAttacks picks the action each frame. DoTele sets the
 * teleport flags, and CheckMovelist draws an attack from a static list shared by all instances and
 * arms the casting flag. AttackMoves is reached only from UpdateAI while the player is seen. It
 * runs TeleportMove and spawns the cloud or orb on fixed animation frames, clearing casting so
 * each cast fires once. HandleAnimStates shows the teleport animation while no attack is active,
 * and that animation's frame index times the relocation and the end of the teleport.
 */
namespace LanneRia.GameObjects
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using LanneRia.Colliders;

    /// <summary>
    /// Poison mage: casts a poison cloud (weight 0.6) or a poison orb (weight 0.4), and teleports
    /// like the ice mage.
    /// </summary>
    class EnemyMagePoison : Enemy
    {
        /// <summary>
        /// Set by CheckMovelist when an attack is drawn. Cleared when the orb spawns, on every
        /// frame of a teleport, and in Init and Reset.
        /// </summary>
        bool casting;
        /// <summary>
        /// True from DoTele until TeleportMove sees animation frame 23 or later. While it is set,
        /// CheckAttacks starts nothing new and keeps the mage invisible.
        /// </summary>
        bool teleport;
        /// <summary>
        /// Guards the relocation so it runs once per teleport, even if frame 13 lasts for several
        /// ticks. DoTele resets it.
        /// </summary>
        bool teleported;

        /// <summary>
        /// Static and built once on first Init, shared by every poison mage.
        /// </summary>
        static List<WeightedItem<Attack>> mageAttacks;

        /// <summary>
        /// The default hp of 5 here is what Init receives. Init's own default of 1 applies only
        /// when Init is called directly without an hp argument.
        /// </summary>
        public EnemyMagePoison(Vector2 position, int width, int height, float hp = 5f, bool faceRight = true)
        {
            // All setup is in Init, so a pooled or reused mage can be set up again without
            // constructing a new one.
            Init(position, width, height, hp, faceRight);
        }

        /// <summary>
        /// Sets every field the AI reads, including the starting position, HP and facing that Reset
        /// can return to, so it can run again on an existing object.
        /// </summary>
        public override void Init(Vector2 position, int width, int height, float hp = 1f, bool faceRight = true)
        {
            Name = "PoisonMage";
            invulnerableToFriendlyFire = true;
            immunity.Add(AttackElement.Poison);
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
            // The mage engages from up to 160 px away. The teleport search covers up to 144 px on
            // X from its centre.
            attackDistance = 160f;
            speed = 0.333f;
            Weight = 40f;
            drawColor = Color.White;
            fixedGold = 2;
            rewardValue = 4;
            playerFollowTime = 300f;
            timeBetweenActionsTimer = 0;
            timeBetweenActions = 30;
            timeBetweenAttacksTimer = 0;
            timeBetweenAttacks = 90;
            stunThreshold = 10;
            stunCap = 50;

            // Root folder for every animation of this enemy, including the two cast animations
            // loaded below.
            string s = "Content//Textures//Enemy//EnemyMage//";
            // The run, idle, hit and death states all load the same idle animation. Only teleport
            // and the two casts have their own files.
            Animator.AnimationCache.Add("run", Animation.Load("magepoison_idle.xml", s));
            Animator.AnimationCache.Add("idle", Animation.Load("magepoison_idle.xml", s));
            Animator.AnimationCache.Add("hit", Animation.Load("magepoison_idle.xml", s));
            Animator.AnimationCache.Add("death", Animation.Load("magepoison_idle.xml", s));
            Animator.AnimationCache.Add("teleport", Animation.Load("magepoison_teleport.xml", s));

            Attack atk1, atk2;

            // Only the first mage to initialise builds the list. Later instances skip this block,
            // leaving atk1 and atk2 unassigned and unused.
            if (mageAttacks == null)
            {
                mageAttacks = new List<WeightedItem<Attack>>();
                atk1 = new Attack
                {
                    Anim = Animation.Load("magepoison_cast1.xml", s),
                    RecoveryFrames = 8,
                    EndBuffer = 4,
                    Name = "poisoncast1",
                    StartupFrames = 2,
                    EnemyPush = new Vector2(12, 0),
                    LockStart = 0,
                    WhiffStun = 20,
                    CharPush = 0,
                    AtkHeight = AttackHeight.None,
                    HyperArmour = 4f,
                };
                // LockEnd equals the full animation duration, so the cast stays locked from its
                // first frame (LockStart 0) to its last.
                atk1.LockEnd = atk1.GetAnimation().GetDuration();
                // The weights 0.6 and 0.4 are read by LoopWeightedItem in CheckMovelist.
                mageAttacks.Add(new WeightedItem<Attack>(atk1, 0.6f));
                // The cloud spawns 2 ticks before animation frame 10. This is stored in a static
                // because the attack list is built only once.
                poisoncloudcastframe = atk1.Anim.GetTimeToFrame(10) - 2;

                atk2 = new Attack
                {
                    Anim = Animation.Load("magepoison_cast2.xml", s),
                    RecoveryFrames = 8,
                    EndBuffer = 4,
                    Name = "poisoncast2",
                    StartupFrames = 2,
                    EnemyPush = new Vector2(12, 0),
                    LockStart = 0,
                    WhiffStun = 20,
                    CharPush = 0,
                    AtkHeight = AttackHeight.None,
                    HyperArmour = 4f,
                };
                atk2.LockEnd = atk2.GetAnimation().GetDuration();
                mageAttacks.Add(new WeightedItem<Attack>(atk2, 0.4f));
            }

            // Both the current vanish timer and its maximum start at 35.
            deathvanishTime = dvanishTimeMax = 35;
            gameobjType = GOType.monster;
            // On a second Init of the same object, the existing outline is reused and only
            // initialised again.
            if (outline == null)
            {
                outline = new OutlineGlow();
            }

            outline.Initialize(this, Color.Purple, 255, true, 1, 255, 128);
            // Caches the player, because CheckAttacks reads its attackProcessor every frame.
            this.Player = GameManager.GetPlayer();
            fieryDeath = true;
            fieryDeathFires = 6;
        }

        /// <summary>
        /// Clears cast and teleport flags before the base reset, so a reused mage respawns idle.
        /// </summary>
        public override void Reset()
        {
            outline.DisableGlow(false);
            casting = false;
            teleport = false;
            teleported = false;
            base.Reset();
        }

        /// <summary>
        /// While teleporting the mage is frozen on X and ignores being jumped on or pushed.
        /// </summary>
        protected override void UpdateAI()
        {
            // Set again on every frame, so the push and jump-on immunity lasts exactly as long as
            // the teleport.
            if (teleport)
            {
                Velocity.X = 0;
                ignoreCreatureJumpOn = ignoreCreaturePushing = true;
            }
            else
            {
                ignoreCreatureJumpOn = ignoreCreaturePushing = false;
            }

            // With the player out of sight, the base patrol behaviours run and AttackMoves does
            // not. TeleportMove is reached only through AttackMoves, so the relocation and the end
            // of a teleport happen only on frames when the player is visible.
            if (!canSeePlayer)
            {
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
                AttackMoves();
            }

            #region Horizontal movement
            // A character lock overrides any chosen direction, so a locked mage stands even while
            // horizMove is set.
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
                    // Adds 0.111 to the velocity each frame rather than setting it, so the mage
                    // speeds up over several frames.
                    Velocity.X -= 0.111f;
                }
                else
                {
                    Velocity.X += 0.111f;
                }
            }
            #endregion

            // The spot voice plays only when sight is regained after following, then waits 210
            // frames before it can play again.
            if (oldCanSee <= 0 && canSeePlayer && canSeePlayerTimer >= playerFollowTime && LastSpotSound <= 0)
            {
                // Picks one of three idle voice clips for the spot sound.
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
                // LastSpotSound is set to 210 here and tested against 0 in the condition above, so
                // it is the wait before the next spot voice.
                LastSpotSound = 210;
            }
        }

        /// <summary>
        /// During the subloop the glow is left to AttackMoves.
        /// </summary>
        protected override void OutlineGlowing()
        {
            // Returning early leaves the glow exactly as AttackMoves last set it, so the base glow
            // does not override the pulsing during the chant hold.
            if (attackProcessor.subloop)
            {
                return;
            }
            else
                base.OutlineGlowing();
        }

        /// <summary>
        /// Runs each frame while the player is visible. It glows for any active attack except
        /// during a teleport, and spawns the cloud or orb on set frames.
        /// </summary>
        private void AttackMoves()
        {
            // Runs first so the teleport flag is current before the glow is chosen.
            TeleportMove();
            // Glows and pulses for any active attack outside a teleport. Particles are emitted
            // every frame of the attack.
            if (attackProcessor.Active && !teleport)
            {
                outline.EnableGlow();
                outline.EnablePulsing(255, 100, 5);

                EmitPixels();
            }
            else if (!attackProcessor.Active || !attackProcessor.subloop)
            {
                outline.DisableGlow(true);
            }
            // Attacks are matched by the Name given when the list was built, so renaming an attack
            // breaks its spawn logic here.
            if (attackProcessor.Active && attackProcessor.attack != null)
            {
                switch (attackProcessor.attack.Name)
                {
                    case "poisoncast1":
                        {
                            // Stun above 3 breaks the cloud cast before it can fire.
                            if (stun > 3)
                            {
                                // EndAttack is called, but the rest of this case still runs in the
                                // same frame.
                                attackProcessor.EndAttack(true);
                            }

                            // On the first frame a voice line plays, pitched higher than the spot
                            // voice.
                            if (attackProcessor.frames == 1)
                            {
                                switch (RNG.GetI(1, 3))
                                {
                                    case 1:
                                        AudioManager.PlaySound("MageIdle1", RNG.GetF(0.4f, 0.5f), RNG.GetF(0.15f, 0.25f), worldCollider.getCenter);
                                        break;

                                    case 2:
                                        AudioManager.PlaySound("MageIdle2", RNG.GetF(0.4f, 0.5f), RNG.GetF(0.15f, 0.25f), worldCollider.getCenter);
                                        break;

                                    case 3:
                                        AudioManager.PlaySound("MageIdle3", RNG.GetF(0.4f, 0.5f), RNG.GetF(0.15f, 0.25f), worldCollider.getCenter);
                                        break;
                                }
                            }
                            else if (attackProcessor.frames == poisoncloudcastframe)
                            {
                                AudioManager.PlaySound("PoisonCloud", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f));
                                // The cloud spawns 21 px above the top, 21 px ahead when facing
                                // right or 37 px to the left when facing left. The 16 px width
                                // accounts for the asymmetry.
                                PoisonCloud newProjectile = new PoisonCloud(worldCollider.getTopCenter + new Vector2(facingRight ? 21 : -37, -21), 16,
                                    16, 999f, facingRight, false);
                                // Projectiles join the room as extra enemies, so the room updates
                                // them after the mage's own cast ends.
                                RoomManager.instance.currentRoom.AddExtraEnemy(newProjectile);
                            }
                        }
                        break;
                    case "poisoncast2":
                        {
                            // Frame 1 of the cast queues the hold and the chant once.
                            if (attackProcessor.frames == 1)
                            {
                                // Holds the animation between frames 3 and 6 for 60 ticks while
                                // chanting.
                                attackProcessor.QueueSubloop(Animator.currentAnim.GetTimeToFrame(3) + 2, Animator.currentAnim.GetTimeToFrame(6) - 1, 60);
                                AudioManager.PlaySound("MageChant", RNG.GetF(0.8f, 0.9f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter);
                            }

                            // casting is set when the attack is picked and cleared here, so only
                            // one orb fires per cast.
                            if (Animator.GetFrameIndex >= 6 && casting)
                            {
                                casting = false;
                                // The orb spawns left of centre by 8 px ± 3, whichever way the
                                // mage faces. Subtracting a Y value between -2 and 6 places it
                                // between 6 px above and 2 px below the centre. For example, with
                                // centre (200, 100) the orb spawns at X 197 to 203 and Y 94 to
                                // 102.
                                RoomManager.instance.currentRoom.AddExtraEnemy(new Poison_Orb(worldCollider.getCenter - new Vector2(8f + RNG.GetF(-3, 3),
                        RNG.GetF(-2, 6)), 16, 16, 999f, facingRight));

                                // A 1 in 10 chance of a second orb, with its own random offset.
                                if (RNG.OneChanceIn(10))
                                {
                                    RoomManager.instance.currentRoom.AddExtraEnemy(new Poison_Orb(worldCollider.getCenter -
              new Vector2(8f + RNG.GetF(-3, 3), RNG.GetF(-2, 6)), 16, 16, 999f, facingRight));
                                }
                            }
                        }

                        break;
                }
            }
        }

        public override void Die()
        {
            // The death sound plays before base.Die, at the mage's current state.
            AudioManager.PlaySound("MageDeath", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.1f, 0.1f));
            base.Die();
        }

        private void EmitPixels()
        {
            // In low-quality mode no particles are emitted, for either casting or teleporting.
            if (GameManager.instance.lowQ)
            {
                return;
            }

            FunctionDump.EmitPixelParticles(5, worldCollider, 30, 40, 0.6f, 0.75f, 0.2f, 0.3f, 0.75f, 0.85f, 0.65f, 0.95f, 0, 0, -1f, -0.3f);
        }

        /// <summary>
        /// Same frame-driven teleport as the ice mage. Any pending cast is dropped while it runs,
        /// so no orb fires after teleporting.
        /// </summary>
        private void TeleportMove()
        {
            if (teleport)
            {
                // Cleared on every teleport frame, so an attack armed just before the teleport
                // cannot spawn an orb afterwards.
                casting = false;
                // These steps run only while the current animation is named mageteleport.
                // HandleAnimStates sets the teleport animation, so on the first frame after DoTele
                // nothing here may run yet.
                if (Animator.currentAnimName == "mageteleport")
                {
                    // Particles are emitted over two frame windows, 3 to 9 and 15 to 21, on either
                    // side of the relocation at frame 13.
                    if ((Animator.GetFrameIndex >= 3 && Animator.GetFrameIndex <= 9) || (Animator.GetFrameIndex >= 15 && Animator.GetFrameIndex <= 21))
                    {
                        EmitPixels();
                    }

                    if (Animator.GetFrameIndex == 13 && !teleported)
                    {
                        // The search moves a copy of the collider, so the mage itself stays put
                        // until a spot is accepted.
                        Rect tempBox = Collision.MakeCopyOfRect(worldCollider);
                        float oldX = Position.X;
                        int counter = 0;

                        bool foundPosition;
                        do
                        {
                            foundPosition = false;
                            // X is drawn from centre minus 144 minus width up to centre plus 144.
                            // For example, with centre X 500 and width 16, X ranges from 340 to
                            // 644. Y uses ±96 and the height in the same way.
                            tempBox.setPosition(new Vector2(RNG.GetF(worldCollider.getCenter.X - 144f - worldCollider.getWidth, worldCollider.getCenter.X + 144f), RNG.GetF(worldCollider.getCenter.Y - 96f - worldCollider.getHeight, worldCollider.getCenter.Y + 96f)));

                            // A spot is kept only if the box does not overlap ground and
                            // GroundRect then moves it. If Y is unchanged, GroundRect found
                            // nothing to settle onto, so the spot is rejected.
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

                            // After 15 tries the ground rule is dropped, but the camera and
                            // distance rules still block acceptance.
                            if (counter >= 15)
                            {
                                foundPosition = true;
                            }

                            // The camera check runs after the 15-try relaxation, so the mage never
                            // reappears outside the view.
                            if (!Collision.RectIsInsideCameraBounds(tempBox))
                            {
                                foundPosition = false;
                            }

                            // A new X within 8 px of the old X is rejected, so every teleport
                            // visibly moves the mage.
                            if (Math.Abs(oldX - tempBox.getX) <= 8f)
                            {
                                foundPosition = false;
                            }

                            counter++;
                        } while (!foundPosition);
                        // oldPosition is set too, so collision does not treat the jump as
                        // movement.
                        oldPosition = Position = tempBox.Pos;
                        // A box that still overlaps ground can only come from the relaxed search,
                        // and it is pushed up out of the ground.
                        if (Collision.CollisionWithGround(tempBox, Vector2.Zero))
                        {
                            Collision.ShuntAboveGround(this);
                        }
                        else
                        {
                            Collision.GroundCreature(this);
                            Collision.GroundCreature(this);
                        }
                        // Sets the action timer to its full 30, so there is a pause after
                        // reappearing.
                        timeBetweenActionsTimer = timeBetweenActions;

                        teleported = true;
                        // Turns to face the player, because the new spot may be on the other side
                        // of the player.
                        facingRight = PlayerIsOnRightSide();
                        AudioManager.PlaySound("MageTeleport", RNG.GetF(0.3f, 0.4f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter);
                    }
                    else if (Animator.GetFrameIndex >= 23)
                    {
                        // The teleport ends at animation frame 23, which hands control back to
                        // CheckAttacks and HandleAnimStates.
                        teleport = false;
                    }
                }
            }
        }

        /// <summary>
        /// Starts a teleport. The same sound plays again at the relocation in TeleportMove.
        /// </summary>
        private void DoTele()
        {
            teleport = true;
            teleported = false;
            AudioManager.PlaySound("MageTeleport", RNG.GetF(0.3f, 0.4f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter);
        }

        /// <summary>
        /// Decides between teleporting and casting. Teleporting also clears casting, so a queued
        /// orb is not left pending.
        /// </summary>
        protected override void CheckAttacks()
        {
            Attack prepAttack = null;

            if (teleport)
            {
                // Set again to 3 on every teleport frame, so the mage stays invisible until 3
                // frames after the teleport ends.
                invisFrames = 3;
                casting = false;
                return;
            }

            if (canAttack)
            {
                // Hurt while facing away from the player, so it teleports every time.
                if (((hurt > 0 || HP != oldHP) || (hyperArmourFlash > 0)) && facingRight != PlayerIsOnRightSide())
                {
                    DoTele();
                    return;
                }

                // A 50% check. If the player is attacking or within 64 px on X, it teleports.
                if (RNG.Coinflip())
                {
                    if (Player.attackProcessor.Active || distToPlayerOnX < 64f)
                    {
                        DoTele();
                        return;
                    }
                }

                // A second, separate coin flip teleports on a hit when the mage faces the player.
                // Together the two checks give about a 50% chance.
                if (RNG.Coinflip())
                {
                    if (hurt > 0 || hyperArmourFlash > 0)
                    {
                        DoTele();
                        return;
                    }
                }

                // A 1 in 5 chance of teleporting even when unprovoked.
                if (RNG.OneChanceIn(5))
                {
                    DoTele();
                    return;
                }

                // This also sets casting whenever an attack is drawn, even if neither start call
                // below succeeds.
                CheckMovelist(out prepAttack);

                int x;
                // Starts a fresh attack when possible. Otherwise it tries to cancel into the
                // attack at offset x, and if neither succeeds nothing starts this frame.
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
                // The push is fetched only on the attack's PushOnFrame.
                if (attackProcessor.frames == attackProcessor.attack.PushOnFrame)
                {
                    attackPush = attackProcessor.GetPush();
                }

                // Adds ±10 frames of jitter to the cooldown so mages do not cast in sync.
                timeBetweenAttacksTimer = timeBetweenAttacks + RNG.GetI(-10, 10);
            }
            // ProcessAttacks runs on every path except the teleport return at the top.
            ProcessAttacks();
        }
        protected override void CheckMovelist(out Attack preparedAttack)
        {
            preparedAttack = null;
            // Draws one attack by weight from the shared list. A null draw leaves preparedAttack
            // null and casting unchanged.
            WeightedItem<Attack> preparedWeightedAttack = WeightedItem<Attack>.LoopWeightedItem(mageAttacks);
            if (preparedWeightedAttack != null)
            {
                // Arms the one-shot orb flag checked in AttackMoves.
                casting = true;
                preparedAttack = preparedWeightedAttack.Item;
            }
        }

        protected override void HandleAnimStates()
        {
            // Animations change only when no attack is active and the mage is alive. The attack's
            // own animation runs otherwise.
            if (!attackProcessor.Active && stateGen == CreatureStateGen.alive)
            {
                // The teleport animation overrides hurt, walk and idle for the whole teleport.
                if (teleport)
                {
                    Animator.SetAnimation("teleport", true, false, 0);
                    return;
                }

                // Nothing is set while the mage is airborne, so the previous animation continues.
                if (collisions.airTime <= 0)
                {
                    if (hurt > 0)
                    {
                        // The hit animation is held on frame 2 until the hurt state ends.
                        Animator.SetAnimation(Animator.AnimationCache["hit"], true, false, 0);
                        if (Animator.GetFrameIndex == 2)
                        {
                            // Holds frame 2 for 600000 ticks, so the hold is ended by a later
                            // SetAnimation rather than by its length.
                            Animator.SetSubLoop(2, 2, 600000);
                        }
                    }
                    else if (stateFight == CreatureStateFight.none)
                    {
                        // A walk shows the run animation only after moveTime reaches 1. Before
                        // that the previous animation stays.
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
        /// -1 until the first Init builds the attack list. Before that, no frame count can match
        /// it.
        /// </summary>
        private static int poisoncloudcastframe = -1;

        #endregion

        /// <summary>
        /// The body is empty, so calling it has no effect on any mage.
        /// </summary>
        public static void Poke()
        {

        }
    }
}
