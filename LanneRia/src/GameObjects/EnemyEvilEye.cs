/*
 * A floating eye enemy that drifts toward a randomly chosen point on the player's collider and,
 * after a few frames of overlap, runs a looping contact attack. Update drives each frame: Movement
 * steers and moves the eye through FollowPlayer and UpdatePosition, the attack processor runs, and
 * a contact counter starts or ends the attack. The two animations and two attack definitions are
 * static, built once and shared by every instance. Each eye picks one of two variations, which
 * sets its animation, attack element and death sound. Init configures a fresh eye and Reset
 * rerolls its cosmetic and targeting values for reuse.
 */
using System;
using Microsoft.Xna.Framework;
using LanneRia.Colliders;
using System.Collections.Generic;

namespace LanneRia.GameObjects
{
    class EnemyEvilEye : Enemy
    {
        const int MAXHP = 4;

        /// <summary>
        /// Chosen by coin flip in Init; selects the animation, attack and death sound. Reset does
        /// not reroll it, so a reused eye keeps its variation.
        /// </summary>
        public bool variation1 = true;

        /// <summary>
        /// One of the player's collider points (corners, edge midpoints or center) that
        /// FollowPlayer steers toward, rerolled in Init and Reset so that several eyes spread
        /// around the player instead of stacking on one spot.
        /// </summary>
        FloatingEnemyTargetingPoint targetingPoint; 

        // ANIMATIONS
        static Animation anim_idle_variation1,
                         anim_idle_variation2;

        //ATTACKS
        static Attack atk_variation1,
                      atk_variation2;

        /// <summary>
        /// Per-frame movement handed to MoveAsFarAsPossible. It is only ever eased toward a unit
        /// vector or toward zero, so its length stays at most 1.
        /// </summary>
        Vector2 dir;
        /// <summary>
        /// Player center at the last successful sight check; Vector2.Zero means nothing remembered.
        /// </summary>
        Vector2 lastSeenPos;
        /// <summary>
        /// Counts consecutive frames of overlap with the player; any frame without overlap sets it
        /// back to 0.
        /// </summary>
        int touchtime; 
        /// <summary>
        /// Rises from 0 to 1 and becomes the draw alpha, so a new eye fades in.
        /// </summary>
        float fade_in;

        public EnemyEvilEye( Vector2 position, int width, int height, float hp, bool faceRight )
        {
            Init( position, width, height, hp, faceRight );

            // Random per-eye tint with every channel between 0.8 and 1, so eyes differ slightly in
            // color.
            drawColor = new Color( RNG.GetF(0.8f, 1f), RNG.GetF( 0.8f, 1f ), RNG.GetF( 0.8f, 1f ), 1f );
            // Replaces the random phase Init just rolled, so eyes built here start their bob at
            // phase zero; Reset rolls a random phase again.
            t = 0;
            Player = GameManager.GetPlayer();
        }

        /// <summary>
        /// Initialize values
        /// </summary>
        public override void Init( Vector2 position, int width, int height, float hp = 1f, bool faceRight = true)
        {
            // The static animations are loaded only by the first eye to run Init; later eyes reuse
            // them.
            if( anim_idle_variation1 == null)
            {
                anim_idle_variation1 = Animation.Load("enemyEvilEye1.xml", "Content//Textures//Enemy//EnemyAir//");
            }
            if (anim_idle_variation2 == null)
            {
                anim_idle_variation2 = Animation.Load("enemyEvilEye2.xml", "Content//Textures//Enemy//EnemyAir//");
            }

            // Each attack reuses its variation's idle animation as its own, which lets Update drop
            // back to the idle animation at the same frame index when contact ends.
            if (atk_variation1 == null)
            {
                atk_variation1 = new Attack();
                atk_variation1.Anim = anim_idle_variation1;
                atk_variation1.Damage = 0.3f;
                atk_variation1.StunValue = 3;
                atk_variation1.PushOnFrame = 0;
                atk_variation1.EndBuffer = 0;
                atk_variation1.SelfPushOnHit = Vector2.Zero;
                atk_variation1.EnemyPush = Vector2.Zero;
                atk_variation1.CharPush = 0.0f;
                atk_variation1.AtkElement = AttackElement.Curse;
                atk_variation1.GiveStatusOneChanceIn = 6; 
                atk_variation1.FreezeFrame = 0;
                atk_variation1.InvicibilityFrames = 1;
                atk_variation1.Name = "EvilEye1";
                atk_variation1.ShakeDef = 1;
                atk_variation1.Multihit = new List<int>() { 5 };
                atk_variation1.AtkHeight = AttackHeight.None;
            }

            // Same values as the first attack except the element, animation and name.
            if (atk_variation2 == null)
            {
                atk_variation2 = new Attack();
                atk_variation2.Anim = anim_idle_variation2;
                atk_variation2.Damage = 0.3f;
                atk_variation2.StunValue = 3;
                atk_variation2.PushOnFrame = 0;
                atk_variation2.EndBuffer = 0;
                atk_variation2.SelfPushOnHit = Vector2.Zero;
                atk_variation2.EnemyPush = Vector2.Zero;
                atk_variation2.CharPush = 0.0f;
                atk_variation2.AtkElement = AttackElement.Weakness;
                atk_variation2.GiveStatusOneChanceIn = 6; 
                atk_variation2.FreezeFrame = 0;
                atk_variation2.InvicibilityFrames = 1;
                atk_variation2.Name = "EvilEye2";
                atk_variation2.ShakeDef = 1;
                atk_variation2.Multihit = new List<int>() { 5 };
                atk_variation2.AtkHeight = AttackHeight.None;
            }

            Grappleable = false;
            makeHitSound = true;
            bleeds = true;
            hitSparks = true;
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;

            stateGen = CreatureStateGen.alive;
            Width = width;
            Height = height;
            startingPosition = Position = position;
            Name = "EvilEye";
            gameobjType = GOType.monster;
            type = CreatureType.enemyMelee;
            HP = startingHP = hp;
            facingRight = faceRight;
            // With NoCollisions set and CheckCollisions overridden to do nothing, the eye floats
            // through terrain and creatures.
            NoCollisions = true;
            speed = 3f;
            Weight = 40f;
            drawHP = false;
            Velocity = Vector2.Zero;
            Position = position;

            SetHitboxes();

            deathvanishTime = dvanishTimeMax = 35;

            collisions.Reset();
            // The variation must be rolled before the animation is set below, since that call
            // picks the animation from it.
            variation1 = RNG.Coinflip();
            facingRight = RNG.Coinflip();
            forceUpdate = false;
            dontUseMove = true;
            fieryDeath = true;
            fieryDeathFires = 3;
            // Picks one of the FloatingEnemyTargetingPoint values that FollowPlayer switches on.
            targetingPoint = (FloatingEnemyTargetingPoint)RNG.GetI( 0, 8 );

            // Random phase for the bobbing motion in Movement, so eyes do not bob in step.
            t = (uint)RNG.GetI(0, 360);
            noHitStop = true;
            minHurt = 30;
            touchtime = 0; 

            Animator.SetAnimation( variation1 ? anim_idle_variation1 : anim_idle_variation2, true, true, 0, false );

            fixedGold = 0;
            rewardValue = 2;

            canSeePlayerTimer = 0;

            CountsAsKill = false;

            fade_in = 0;

        }

        void SetAttack()
        {
            // Update calls this on every frame of contact, and this return keeps an attack that is
            // already running from restarting.
            if( attackProcessor.Active )
            {
                return;
            }

            if( variation1)
            {
                attackProcessor.InitiateAttack( atk_variation1, Animator, 0 );
                // Passes frame 1 through the last-but-one frame and a count of 9999999 to
                // QueueSubloop; the attack then stops only when EndAttack is called on losing
                // contact, on being hurt, on death or from TookHit.
                attackProcessor.QueueSubloop( 1, atk_variation1.GetAnimation().GetDuration() - 1, 9999999 );
            }
            else
            {
                attackProcessor.InitiateAttack( atk_variation2, Animator, 0 );
                attackProcessor.QueueSubloop( 1, atk_variation2.GetAnimation().GetDuration() - 1, 9999999 );
            }
        }

        /// <summary>
        /// Prepares for reuse from objectpool
        /// </summary>
        public override void Reset()
        {
            // Ends any attack before reuse, then restores the idle animation of the variation the
            // eye already has.
            attackProcessor.EndAttack( true );
            Animator.SetAnimation(variation1 ? anim_idle_variation1 : anim_idle_variation2, true, true, 0, false);
            base.Reset();
            // The alpha set here lasts only until the next Update, which writes drawColor.A from
            // fade_in.
            drawColor = new Color(RNG.GetF(.8f, 1f), RNG.GetF(.8f, 1f), RNG.GetF(.8f, 1f), RNG.GetF(.9f, 1f));
            facingRight = RNG.Coinflip();
            targetingPoint = (FloatingEnemyTargetingPoint)RNG.GetI( 0, 8 );
            t = (uint)RNG.GetI(0, 360);
            canSeePlayerTimer = 0f;
            // A large distance makes FollowPlayer treat the player as out of range until
            // distToPlayer holds a real value.
            distToPlayer = 999f;
        }

        /// <summary>
        /// Kill self and throw out item to drop
        /// </summary>
        public override void Die()
        {
            // Plays the variation's own death sound at the collider center with random arguments
            // in 0.7–0.8 and -0.1–0.1 before running the shared death logic.
            AudioManager.PlaySound(variation1 ? "EyeDeath1" : "EyeDeath2", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter, -1f, false);
            base.Die();
        }

        /// <summary>
        /// Update every frame
        /// </summary>
        public override void Update()
        {
            // Goes up 0.1 per frame, so the eye reaches full opacity after about ten frames.
            fade_in += 0.1f;
            if ( fade_in > 1)
            {
                fade_in = 1f;
            }

            drawColor.A = (byte)(255f * fade_in);

            // Being hurt or dead cancels any contact attack.
            if (hurt > 0 || HP <= 0 )
            {
                attackProcessor.EndAttack( true );
            }
            
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushVal = 3;
            collisions.onSlope = collisions.onSlopeOld = false;
            // Movement runs before attacks and base.Update, so both see this frame's position.
            Movement();
            pushVector = constantPush = Vector2.Zero;

            ProcessAttacks();

            base.Update();

            // Both counters go down every frame and can fall below zero; checks on hurt test for >
            // 0.
            hurt--;
            stun--;

            if( Collision.Between( worldCollider, Player.worldCollider ) )
            {
                touchtime++;
                // The attack starts on the third straight frame of overlap, when touchtime reaches
                // 3, so a brief brush against the player does not trigger it.
                if( touchtime > 2 )
                {
                    SetAttack();
                }
            }
            else
            {
                touchtime = 0;
                if (attackProcessor.Active)
                {
                    // The frame index is read before the attack ends so the idle animation resumes
                    // at the same frame and the eye does not visibly jump.
                    int frame = Animator.GetFrameIndex;
                    attackProcessor.EndAttack( true );
                    Animator.SetAnimation( variation1 ? anim_idle_variation1 : anim_idle_variation2, true, true, frame, false );
                }
                else
                {
                    Animator.SetAnimation( variation1 ? anim_idle_variation1 : anim_idle_variation2, true, false, 0, false );
                }
            }

            // Position is final for this frame; old and clean positions are synced to it and
            // leftover velocity and push are cleared.
            oldPosition = cleanPos = Position;
            Velocity = pushVector = Vector2.Zero;
        }

        #region Collision
        /// <summary>
        /// Left empty on purpose so the base collision checks never run for this enemy.
        /// </summary>
        protected override void CheckCollisions()
        {
        }

        /// <summary>
        /// Only counts the sight timer down once per unpaused frame; the actual sight check happens
        /// in FollowPlayer.
        /// </summary>
        protected override void CheckIfCanSeePlayer()
        {
            if (GameManager.pause)
            {
                return;
            }

            canSeePlayerTimer -= 1;
        }
        #endregion


        /// <summary>
        /// Wake up
        /// </summary>
        public static void Poke()
        {
         
        }

        public override void TookHit( bool dmg = false )
        {
            base.TookHit( dmg );
            // Starts a 30-frame hurt window; Update keeps ending attacks while hurt is above 0.
            hurt = 30;
            attackProcessor.EndAttack( true );
        }


        void FollowPlayer()
        {
            

            if( GameManager.pause )
            {
                return;
            }

            // Beyond 160 units with no recent sighting the eye gives up. dir shrinks by 5% per
            // frame only while both components exceed 0.05; otherwise it becomes zero, so (0.5,
            // 0.02) is zeroed at once.
            if( distToPlayer > 160 && canSeePlayerTimer <= 0 )
            {
                if (Math.Abs(dir.X) > 0.05f && Math.Abs(dir.Y) > 0.05f)
                {
                    dir *= 0.95f;
                }
                else
                {
                    dir = Vector2.Zero;
                }
                lastSeenPos = Vector2.Zero;
                return;
            } 

            Vector2 targetingPos = Player.worldCollider.getCenter;

            // Each non-center point sits 2 units inside the player's collider; MidCenter and any
            // unmatched value keep the center set above.
            switch( targetingPoint )
            {
                case FloatingEnemyTargetingPoint.UpperLeft:
                    targetingPos = Player.worldCollider.getTopLeftCorner;
                    targetingPos += new Vector2( 2, 2 );
                    break;
                case FloatingEnemyTargetingPoint.UpperCenter:
                    targetingPos = Player.worldCollider.getTopCenter;
                    targetingPos += new Vector2( 0, 2 );
                    break;
                case FloatingEnemyTargetingPoint.UpperRight:
                    targetingPos = Player.worldCollider.getTopRightCorner;
                    targetingPos += new Vector2( -2, 2 );
                    break;
                case FloatingEnemyTargetingPoint.MidLeft:
                    targetingPos = Player.worldCollider.getLeftCenter;
                    targetingPos += new Vector2( 2, 0 );
                    break;
                case FloatingEnemyTargetingPoint.MidCenter:
                    targetingPos = Player.worldCollider.getCenter;
                    break;
                case FloatingEnemyTargetingPoint.MidRight:
                    targetingPos = Player.worldCollider.getRightCenter;
                    targetingPos += new Vector2( -2, 0 );
                    break;
                case FloatingEnemyTargetingPoint.LowerLeft:
                    targetingPos = Player.worldCollider.getBottomLeftCorner;
                    targetingPos += new Vector2( 2, -2 );
                    break;
                case FloatingEnemyTargetingPoint.LowerCenter:
                    targetingPos = Player.worldCollider.getBottomCenter;
                    targetingPos += new Vector2( 0, -2 );
                    break;
                case FloatingEnemyTargetingPoint.LowerRight:
                    targetingPos = Player.worldCollider.getBottomRightCorner;
                    targetingPos += new Vector2( -2, -2 );
                    break;
            }
            
            
            // With no active sighting the check runs every frame; while the 120-frame timer counts
            // down it runs only when the timer is a multiple of 10, for example at 110, 100 and
            // 90.
            bool doLos = canSeePlayerTimer <= 0;

            if (!doLos)
            {
                doLos = canSeePlayerTimer % 10 == 0;
            }

            if ( doLos )
            {
                // we dont have a tie in with a real line of sight check so we just do a fake check
                
                if (FunctionDump.FakeRaycastVision(worldCollider.getCenter, Player))
                {
                    lastSeenPos = Player.worldCollider.getCenter;
                    canSeePlayerTimer = 120;
                    // The target is shifted by half the eye's size before the direction from the
                    // eye's center is taken; a zero vector is not normalized because that would
                    // give NaN.
                    Vector2 dirDesired = (targetingPos - new Vector2( Width, Height ) * 0.5f ) - worldCollider.getCenter;
                    if (dirDesired != Vector2.Zero)
                    {
                        dirDesired.Normalize();
                    }
                    // Eases 7% of the way toward the desired direction per call: starting from dir
                    // (0,0) and desired (1,0), dir.X becomes 0.07, then 0.1351.
                    dir.X = MathHelper.Lerp(dir.X, dirDesired.X, 0.07f);
                    dir.Y = MathHelper.Lerp(dir.Y, dirDesired.Y, 0.07f);
                }
                
            }
            else if (canSeePlayerTimer > 0 )
            {
                // Between sight checks the eye steers toward where it last saw the player, without
                // the half-size shift.
                if (lastSeenPos != Vector2.Zero)
                {
                    targetingPos = lastSeenPos;
                    Vector2 dirDesired = targetingPos - worldCollider.getCenter;
                    if (dirDesired != Vector2.Zero)
                    {
                        dirDesired.Normalize();
                    }
                    dir.X = MathHelper.Lerp(dir.X, dirDesired.X, 0.07f);
                    dir.Y = MathHelper.Lerp(dir.Y, dirDesired.Y, 0.07f);
                }
                
            }
            else
            {
                lastSeenPos = Vector2.Zero;
            }
        }

        void UpdatePosition()
        {
            if (GameManager.pause)
            {
                return;
            }

            // A dead eye, or one not updated this frame, loses all stored momentum and has to ease
            // up from zero again.
            if (HP <= 0 || !updatedThisFrame)
            {
                dir = Vector2.Zero;
            }

            oldPosition = Position;
            // dir is used directly as this frame's displacement.
            Collision.MoveAsFarAsPossible(this, dir);
        }

        void Movement()
        {
            if (HP > 0)
            {
                FollowPlayer();
            }

            if (dir != default(Vector2) && dir != Vector2.Zero)
            {
                UpdatePosition();
            }

            // Idle bob: adding 0.2·sin and 0.2·cos of t/15 each frame traces a small circle, about
            // 3 units in radius if t rises by one per frame; facingRight sets the direction of
            // travel around it.
            if (updatedThisFrame && canSeePlayerTimer <= 0 )
            {
                if (facingRight)
                {
                    spriteOffset.Y += (float)Math.Sin((double)((float)t / 15f)) * 0.2f;
                    spriteOffset.X += (float)Math.Cos((double)((float)t / 15f)) * 0.2f;
                }
                else
                {
                    spriteOffset.Y += (float)Math.Sin((double)((float)t / 15f)) * 0.2f;
                    spriteOffset.X -= (float)Math.Cos((double)((float)t / 15f)) * 0.2f;
                }
            }
            else
            {
                // While chasing, or when not updated, the bob offset eases back 10% per frame and
                // snaps to 0 once it is under 0.1.
                if (Math.Abs(spriteOffset.X) > 0.1f)
                {
                    spriteOffset.X = MathHelper.Lerp(spriteOffset.X, 0, 0.1f);
                }
                else
                {
                    spriteOffset.X = 0f;
                }

                if (Math.Abs(spriteOffset.Y) > 0.1f)
                {
                    spriteOffset.Y = MathHelper.Lerp(spriteOffset.Y, 0, 0.1f);
                }
                else
                {
                    spriteOffset.Y = 0f;
                }
            }
        }
    }
}
