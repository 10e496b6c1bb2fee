/*
 * Implements a ranged enemy that stays in place and, once it sees the player, either shoots arrows
 * or ducks into a hiding stance that forces parries. CheckAttacks asks CheckMovelist for a move,
 * starts it through the attack processor, and sets the fight state and hyper armour from it.
 * UpdateAI runs AttackMoves, which steers the running animation frame by frame: it fires arrows,
 * rewinds for repeat shots, and moves the hiding subloop's bounds to switch between ducking and
 * peeking. CheckForceParry and BreakGuard both key off frames 3–15 of the hiding animation. The
 * two attacks are static and shared, while timers and shot counts are per instance.
 */
using LanneRia.Colliders;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;


namespace LanneRia.GameObjects
{
    class EnemyBow : Enemy
    {
        /// <summary>
        /// peektimer counts updates spent in the short hiding loop before a peek may start;
        /// hidecooldown counts down in UpdateAI and must reach zero before CheckMovelist picks
        /// hiding again.
        /// </summary>
        private int peektimer, 
            hidecooldown;

        private static Attack shooting, hiding;
        /// <summary>
        /// Arrows allowed per shooting attack before AttackMoves stops rewinding; curShots counts
        /// those fired and is cleared when shooting is chosen or sight is lost.
        /// </summary>
        private int shotsInRow = 3;
        private int curShots;

        /// <summary>
        /// Set when an arrow spawns on frame 47 and cleared on any update before frame 47, so each
        /// pass through that frame spawns at most one arrow.
        /// </summary>
        bool shotted;

        public EnemyBow(Vector2 position, int width, int height, float hp = 5f, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1f, bool faceRight = true)
        {
            Name = "Bowmon";

            Position = startingPosition = position;
            Width = width;
            Height = height;
            HP = startingHP = hp;
            drawHP = true;
            collisions.Reset();
            facingRight = faceRight;
            startFacingRight = facingRight;

            // Detection ranges in pixels: attack distance and vision length 384, vision height 64.
            attackDistance = 384;
            visionHeight = 64;
            visionLength = 384;

            speed = 0.333f;
            Weight = 40f;

            drawColor = Color.White;

            rewardValue = 3;
            fixedGold = 2;

            // UpdateAI compares canSeePlayerTimer against this before the spotting grumble may
            // play.
            playerFollowTime = 300f;

            timeBetweenActionsTimer = 0;
            timeBetweenActions = 30;
            timeBetweenAttacksTimer = 0;
            timeBetweenAttacks = 90;
            stunThreshold = 10;
            stunCap = 50;

            string aPath = "Content//Textures//Enemy//EnemyRanged//";
            // The idle animation goes into this instance's animator cache under the key
            // HandleAnimStates looks up.
            Animator.AnimationCache.Add("idle", Animation.Load("enemyBow_idle.xml", aPath));

            if (shooting == null)
            {
                shooting = new Attack();
                shooting.Anim = Animation.Load("enemyBow_shoot.xml", aPath);
                shooting.RecoveryFrames = 8;
                shooting.EndBuffer = 4;
                shooting.Damage = 1.5f;
                shooting.Name = "shooting";
                shooting.StartupFrames = 2;

                shooting.EnemyPush = new Vector2(0f, 0f);
                shooting.LockStart = 0;
                shooting.LockEnd = shooting.GetAnimation().GetDuration();
                shooting.WhiffStun = 20;
                shooting.CharPush = 0f;
                shooting.AtkHeight = AttackHeight.High;
                // CheckAttacks copies this onto the creature when the attack starts: 2 for
                // shooting, 6 for hiding.
                shooting.HyperArmour = 2f;
            }
            if (hiding == null)
            {
                hiding = new Attack();
                hiding.Anim = Animation.Load("enemyBow_hide.xml", aPath);
                hiding.RecoveryFrames = 8;
                hiding.EndBuffer = 4;
                // Hiding deals no damage; CheckAttacks puts the creature in the parry fight state
                // for it instead.
                hiding.Damage = 0f;
                hiding.Name = "hiding";
                hiding.StartupFrames = 2;

                hiding.EnemyPush = new Vector2(0f, 0f);
                hiding.LockStart = 0;
                hiding.LockEnd = hiding.GetAnimation().GetDuration();
                hiding.WhiffStun = 0;
                hiding.CharPush = 0f;
                hiding.AtkHeight = AttackHeight.None;
                hiding.HyperArmour = 6f;
            }

            deathvanishTime = dvanishTimeMax = 35;
            type = CreatureType.enemyRanged;
            gameobjType = GOType.monster;
            fieryDeath = true;
            fieryDeathFires = 6;

            peektimer = 0;
            hidecooldown = 0;
            Player = GameManager.GetPlayer();

            shotsInRow = 3;
            curShots = 0;
            shotted = false;
        }

        public override void Reset()
        {
            base.Reset();
            // Clears the push-ignoring flags and fight state that hiding turns on, so a reset bow
            // starts out pushable.
            ignoreCreatureJumpOn = false;
            ignoreCreaturePushing = false;
            shotted = false;
            stateFight = CreatureStateFight.none;
        }
        public override bool CheckForceParry(Creature attacker)
        {
            // During hiding frames 3–15, every incoming hit is forced into a parry.
            if (attackProcessor.Active && attackProcessor.attack == hiding && Animator.GetFrameIndex >= 3 && Animator.GetFrameIndex <= 15)
            {
                return true;
            }
            // Otherwise hits from behind are parried. This applies when the attacker's current
            // collider centre, or its previous position plus half its width, lies more than 6
            // pixels behind this centre. Example: facing right with centre X 100, an attacker
            // centred at 93 is forced and one at 95 is not.
            if (facingRight)
            {
                if (attacker.worldCollider.getCenter.X < worldCollider.getCenter.X - 6) return true;
                if (attacker.oldPosition.X + attacker.GetWidth / 2 < worldCollider.getCenter.X - 6) return true;
            }
            else
            {
                if (attacker.worldCollider.getCenter.X > worldCollider.getCenter.X + 6) return true;
                if (attacker.oldPosition.X + attacker.GetWidth / 2 > worldCollider.getCenter.X + 6) return true;
            }
            return false;
        }
        protected override void UpdateAI()
        {
            // The cooldown runs only while hiding is not the current attack, so time spent hidden
            // does not count toward the next hide.
            if (attackProcessor.attack != hiding) hidecooldown--;

            // Losing sight resets the shot count and drops the flags that hiding sets.
            if (!canSeePlayer)
            {
                curShots = 0;
                Standing();
                stateFight = CreatureStateFight.none;
                ignoreCreatureJumpOn = false;
                ignoreCreaturePushing = false;
            }
            else
            {
                Attacking();
                AttackMoves();
            }

            // Movement is stopped on each AI update whether or not the player is seen, so the
            // creature stays in place while its AI runs.
            stateMove = CreatureStateMove.stand;
            StopMoving();
            
            // The grumble plays only on the update sight is regained. It also needs
            // canSeePlayerTimer to have reached playerFollowTime and LastSpotSound to be at zero
            // or below. Setting LastSpotSound to 210 arms that cooldown again.
            if (oldCanSee <= 0 && canSeePlayer)
            {
                if (canSeePlayerTimer >= playerFollowTime && LastSpotSound <= 0)
                {
                    if (RNG.Coinflip()) AudioManager.PlaySound("BowGrumble1", RNG.GetF(0.6f, 0.7f), RNG.GetF(-0.15f, 0.15f), worldCollider.getCenter);
                    else AudioManager.PlaySound("BowGrumble2", RNG.GetF(0.6f, 0.7f), RNG.GetF(-0.15f, 0.15f), worldCollider.getCenter);

                    LastSpotSound = 210;
                }
            }
        }

        public override void Die()
        {
            // The death sound plays without a position, unlike the other sounds here, before base
            // death handling runs.
            AudioManager.PlaySound("BowDeath", RNG.GetF(0.6f, 0.7f), RNG.GetF(-0.15f, 0.15f));
            base.Die();
        }

        void AttackMoves()
        {
            if (attackProcessor.Active && attackProcessor.attack != null)
            {
                switch (attackProcessor.attack.Name)
                {
                    default:
                        break;
                    case "shooting":
                        ignoreCreatureJumpOn = false;
                        ignoreCreaturePushing = false;
                        stateFight = CreatureStateFight.attack;

                        // Frame 47 spawns the arrow; shotted stops a held frame 47 from spawning a
                        // second one.
                        if (attackProcessor.frames == 47 && !shotted)
                        {
                            shotted = true;
                            Vector2 bowpos = worldCollider.getCenter;
                            // Spawn point is 10 pixels above centre, and 13 left when facing right
                            // or 17 left when facing left; centre (200, 100) facing right gives
                            // (187, 90).
                            bowpos.Y -= 10;

                            if (!facingRight) bowpos.X -= 17;
                            else bowpos.X -= 13;

                            // The arrow joins the current room as an extra enemy, heading toward
                            // the bow's facing side.
                            RoomManager.instance.currentRoom.AddExtraEnemy(new EnemyArrow(bowpos, 30, 5, 999f, facingRight));
                            ++curShots;
                        }
                        else if (attackProcessor.frames < 47)
                        {
                            shotted = false;
                        }

                        // Two ticks before frame 9 begins, the processor and animator jump back to
                        // frame 2 so the draw and fire repeat, but only while fewer than
                        // shotsInRow arrows are counted and the bow still faces the player. Once
                        // the count reaches three, or the player is behind, the animation runs on
                        // to its end.
                        if (curShots < shotsInRow && attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(9) - 2)
                        {
                            
                            if (PlayerIsOnRightSide() && facingRight || !PlayerIsOnRightSide() && !facingRight)
                            {
                                attackProcessor.setFrames = Animator.currentAnim.GetTimeToFrame(2);
                                Animator.SetFrame(2);
                            }
                        }

                        // The draw and release sounds are keyed to the exact tick frames 3 and 7
                        // begin, so each plays once per pass.
                        if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(3))
                        {
                            AudioManager.PlaySound("BowReady", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f), worldCollider.getCenter);
                        }
                        else if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(7))
                        {
                            AudioManager.PlaySound("BowFire", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f), worldCollider.getCenter);
                        }
                        break;
                    case "hiding":
                        ignoreCreatureJumpOn = true;
                        ignoreCreaturePushing = true;
                        stateFight = CreatureStateFight.parry;

                        // On the first hiding frame a subloop is queued from just after frame 6
                        // starts to just before frame 7, the short segment, with a random 280–400
                        // as its third argument.
                        if (attackProcessor.frames == 1)
                        {
                            attackProcessor.QueueSubloop(Animator.currentAnim.GetTimeToFrame(6) + 1, Animator.currentAnim.GetTimeToFrame(7) - 1, RNG.GetI(280, 400));
                        }

                        // A peek needs at least 60 updates in the short loop plus a passing
                        // one-in-45 roll that update; it widens the loop end to just before frame
                        // 15, so the later frames play inside the loop too.
                        if (peektimer >= 60 && attackProcessor.subloop && RNG.OneChanceIn(45)
                            && attackProcessor.subLoopEnd == Animator.currentAnim.GetTimeToFrame(7) - 1)
                        {
                            peektimer = 0;

                            if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(6))
                            {
                                attackProcessor.subLoopStart = Animator.currentAnim.GetTimeToFrame(6) + 1;
                            }
                            attackProcessor.subLoopEnd = Animator.currentAnim.GetTimeToFrame(15) - 1;
                        }
                        else if (attackProcessor.subloop && attackProcessor.subLoopEnd == Animator.currentAnim.GetTimeToFrame(15) - 1)
                        {
                            // While peeking, the loop is released if the player is behind the bow
                            // or 96 or more pixels away vertically, letting the animation run out.
                            if (!facingRight && PlayerIsOnRightSide() || facingRight && !PlayerIsOnRightSide() || Math.Abs(worldCollider.getCenter.Y - Player.worldCollider.getCenter.Y) >= 96f)
                            {
                                attackProcessor.subloop = false;
                            }
                            // Two ticks before frame 15, a peek that was not released jumps back
                            // to frame 5 with the short loop's end restored, returning to the
                            // ducked segment.
                            if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(15) - 2)
                            {
                                attackProcessor.subLoopStart = Animator.currentAnim.GetTimeToFrame(5) + 1;
                                Animator.SetFrame(5);
                                attackProcessor.setFrames = Animator.currentAnim.GetTimeToFrame(5) + 1;
                                attackProcessor.subLoopEnd = Animator.currentAnim.GetTimeToFrame(7) - 1;
                            }
                        }
                        else if (attackProcessor.subloop && attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(6))
                        {
                            // Reaching frame 6's first tick inside the loop moves the start just
                            // past it, putting the short loop's start back after a return from a
                            // peek.
                            attackProcessor.subLoopStart = Animator.currentAnim.GetTimeToFrame(6) + 1;
                        }

                        // The timer climbs only in the short loop; any other update sets it to a
                        // random value from -30 to 10, so about 50 to 90 ducked updates pass
                        // before the next peek roll.
                        if (attackProcessor.subLoopEnd == Animator.currentAnim.GetTimeToFrame(7) - 1) peektimer++;
                        else peektimer = RNG.GetI(-30, 10);

                        // A player 112 or more pixels away on X during frames 4–13 releases the
                        // loop, so the bow leaves hiding once the player backs off.
                        if (distToPlayerOnX >= 112f && Animator.GetFrameIndex >= 4 && Animator.GetFrameIndex <= 13) attackProcessor.subloop = false;
                        break;
                }
            }

        }

        protected override void CheckAttacks()
        {
            Attack preparedAttack = null;
            if (canAttack)
            {
                CheckMovelist(out preparedAttack);
                if (preparedAttack != null)
                {
                    int moveCancelCode = 0;
                    // A started move sets the fight state to attack for shooting and to parry for
                    // hiding, and copies its hyper armour; if a normal start is refused, the move
                    // may still start by cancelling the current attack with the returned cancel
                    // code.
                    if (attackProcessor.CanNormalAttack())
                    {
                        attackProcessor.InitiateAttack(preparedAttack, Animator);
                        if (preparedAttack.Name == "shooting") stateFight = CreatureStateFight.attack;
                        else stateFight = CreatureStateFight.parry;
                        HyperArmour = preparedAttack.HyperArmour;
                    }
                    else if (attackProcessor.CanCancelOutOf(preparedAttack, out moveCancelCode))
                    {
                        attackProcessor.InitiateAttack(preparedAttack, Animator, moveCancelCode);
                        if (preparedAttack.Name == "shooting") stateFight = CreatureStateFight.attack;
                        else stateFight = CreatureStateFight.parry;
                        HyperArmour = preparedAttack.HyperArmour;
                    }
                }
                else
                {
                    stateFight = CreatureStateFight.none;
                }
            }
            else if (!canAttack || preparedAttack == null)
            {
                stateFight = CreatureStateFight.none;
            }

            // While an attack is held, the push is read on its PushOnFrame, and the attack timer
            // is set again on every such update to 90 plus a random offset from -6 to 6.
            if (attackProcessor.attack != null)
            {
                if (attackProcessor.frames == attackProcessor.attack.PushOnFrame)
                    attackPush = attackProcessor.GetPush();
                timeBetweenAttacksTimer = timeBetweenAttacks + RNG.GetI(-6, 6);
            }
            ProcessAttacks();
        }
        protected override void CheckMovelist(out Attack preparedAttack)
        {
            preparedAttack = null;
            // The fight state is cleared first; CheckAttacks sets it again when a move starts.
            stateFight = CreatureStateFight.none;
            if (canSeePlayer)
            {
                // Hiding needs the cooldown spent, the player within 96 pixels on X and a coin
                // flip. The new cooldown is 60 plus -15 to 120, about 45 to 180 updates. A lost
                // flip or a farther player falls through to shooting, which needs the centres
                // within 80 pixels vertically.
                if (hidecooldown <= 0 && distToPlayerOnX <= 96 && RNG.Coinflip())
                {
                    preparedAttack = hiding;
                    peektimer = 0;
                    hidecooldown = 60 + RNG.GetI(-15, 120);
                }
                else if (Math.Abs(worldCollider.getCenter.Y - Player.worldCollider.getCenter.Y) <= 80)
                {
                    preparedAttack = shooting;
                    curShots = 0;
                }
            }
        }

        protected override void HandleAnimStates()
        {
            // Idle is set only while no attack runs and the bow is alive, grounded, in no fight
            // state and standing.
            if (!attackProcessor.Active && stateGen == CreatureStateGen.alive && collisions.airTime <= 0
                && stateFight == CreatureStateFight.none && stateMove == CreatureStateMove.stand)
            {
                Animator.SetAnimation(Animator.AnimationCache["idle"], true);
            }
        }

        protected override void BreakGuard()
        {
            // A guard break in the same frame 3–15 window that forces parries releases the hiding
            // loop, letting the animation play out.
            if (attackProcessor.Active && attackProcessor.attack == hiding && Animator.GetFrameIndex >= 3 && Animator.GetFrameIndex <= 15)
            {
                attackProcessor.subloop = false;
            }
        }

        public static void Poke() { }
    }
}
