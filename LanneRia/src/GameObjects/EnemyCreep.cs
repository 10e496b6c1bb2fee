/*
 * An enemy that crawls one pixel per frame around the edges of solid terrain, turning at walls and
 * corners, and bleeds the player while they overlap. Init builds the shared attack and idle
 * animation once, then sets up two probe rectangles. CreatureSpecificInit nudges the creep up to
 * eight pixels forward to pick its starting direction. Each Update moves it along dir in Movement,
 * applies any pending shunt flag and re-anchors the probes. CheckCollisions, through MovementRight
 * or MovementLeft, can change dir and queue the shunt that the next Movement applies. A 14-frame
 * turntimer blocks a new turn check after each turn.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    class EnemyCreep: Enemy
    {
        /// <summary>
        /// Shared by every creep; the first Init call builds it, and later instances reuse it.
        /// </summary>
        public static Attack atk; //user attack
        public static Animation anim_idle;


        /// <summary>
        /// Current crawl direction. Movement steps one pixel along it each frame. facingRight never
        /// changes after Init; it only selects which set of turning rules applies.
        /// </summary>
        Dir dir;
        /// <summary>
        /// Direction that Reset restores. It is recorded at the end of Init and again after
        /// CreatureSpecificInit has chosen the real starting direction.
        /// </summary>
        Dir dirReset;
        /// <summary>
        /// Counts consecutive frames of overlap with the player and drops to 0 on the first frame
        /// without overlap. The attack starts once it passes 2, so on the third frame of contact.
        /// </summary>
        int touchtime; //needs to touch the player for a little bit before it activates its attack
        /// <summary>
        /// Each turn sets this to 14, and Update lowers it by one every frame. CheckCollisions does
        /// no turn checks while it is above zero, so a fresh turn is not undone by the probes
        /// before the creep has moved off the corner.
        /// </summary>
        int turntimer;

        /// <summary>
        /// Pending snaps queued by the turning rules. The next Movement applies only one of them,
        /// in the order left, right, down, up, and clears it.
        /// </summary>
        bool shuntLeft;
        bool shuntRight;
        bool shuntUp;
        bool shuntDown;

        /// <summary>
        /// ground is the collider inset by one pixel on each side. enlarged is the collider grown
        /// by one pixel on every side. Movement re-anchors both rectangles each frame.
        /// </summary>
        Rect ground, enlarged;

        public EnemyCreep(Vector2 position, int width, int height, float hp, bool faceRight)
        {
            Init(position, width, height, hp, faceRight);
            // Each channel gets a random tint between 0.8 and 1. It is set here, outside Init, so
            // Reset keeps the colour.
            drawColor = new Color(RNG.GetF(0.8f, 1f), RNG.GetF(0.8f, 1f), RNG.GetF(0.8f, 1f), 1f);
            t = 0;
            Player = GameManager.GetPlayer();
            // Init leaves forceUpdate false. This line runs after Init, so creeps built through
            // this constructor end up with it true.
            forceUpdate = true;
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1, bool faceRight = true)
        {
            //Anims
            if(anim_idle == null)
                anim_idle = Animation.Load("enemyCreep.xml", "Content//Textures//Enemy//");

            //Atk
            if(atk == null)
            {
                atk = new Attack();
                atk.Anim = anim_idle;
                atk.Damage = 0.3f;
                atk.StunValue = 3;
                atk.PushOnFrame = 0;
                atk.EndBuffer = 0;
                atk.SelfPushOnHit = Vector2.Zero;
                atk.EnemyPush = Vector2.Zero;
                atk.CharPush = 0f;
                atk.AtkElement = AttackElement.Bleed;
                atk.GiveStatusOneChanceIn = 3;
                atk.FreezeFrame = 0;
                atk.InvicibilityFrames = 1;
                atk.Name = "Creepy";
                atk.ShakeDef = 1;
                atk.Multihit = new List<int> { 5 }; //make it so the player gets bled for only 5 frames of the attack
            }

            //Var
            Grappleable = false;
            makeHitSound = true;
            bleeds = false;
            hitSparks = true;
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;
            stateGen = CreatureStateGen.alive;
            Width = width;
            Height = height;
            startingPosition = Position = position;
            Name = "Platform Creeper";
            gameobjType = GOType.monster;
            type = CreatureType.attack;
            HP = startingHP = hp;
            startFacingRight = facingRight = faceRight;
            NoCollisions = true;
            speed = 3f;
            Weight = 40f;
            drawHP = false;
            Velocity = Vector2.Zero;
            Position = position;    
            SetHitboxes();
            deathvanishTime = dvanishTimeMax = 35;
            collisions.Reset();
            forceUpdate = false;
            dontUseMove = true;

            fieryDeath = true;
            fieryDeathFires = 3;

            fixedGold = 0; //override creature def's reward variables.
            rewardValue = 2; 

            // t is a uint. Update plays the crawl sound whenever t % 27 == 0, so a random start
            // also staggers the sounds between creeps.
            t = (uint)RNG.GetI(0, 360); //start the creep cycle at a random point

            noHitStop = true; //to make Droppers easier to hit
            minHurt = 30;

            touchtime = 0;
            Animator.SetAnimation(anim_idle, true, true);

            #region direction
            // The starting crawl direction follows the facing. CreatureSpecificInit may later
            // replace it with Up or Down.
            if(facingRight)
            {
                dir = Dir.Right;
            }
            else
            {
                dir = Dir.Left;
            }
            #endregion

            //ground probe, also used on roof
            ground = Collision.MakeCopyOfRect(worldCollider);
            // Example: a 16-wide creep gets a 14-wide probe that starts 1 pixel in from its left
            // edge.
            ground.setWidth = GetWidth - 2;
            ground.setOffset(1, 0);

            //enlarged collider to test and see if the creeper can get out of a crevice to turn around
            enlarged = Collision.MakeCopyOfRect(worldCollider);
            // Example: a 16x16 creep gets an 18x18 rectangle. Movement offsets it by (-1, -1), so
            // it overhangs the body by one pixel all round.
            enlarged.setWidth = GetWidth + 2;
            enlarged.setHeight = GetHeight + 2;

            shuntLeft = shuntRight = shuntUp = shuntDown = false;

            dirReset = dir;
        }

        public override void Die()
        {
            AudioManager.PlaySound("CreeperDeath", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f), 0f, false);
            base.Die();
        }

        //This finds out what the edges of the platform this dude is on
        public override void CreatureSpecificInit()
        {
            #region placement
            // Walks the creep up to 8 pixels toward its facing. It stops at the first wall hit,
            // which gives Down, or at the first spot where the enlarged probe fits, which gives
            // Up. In either case the creep snaps to the side and starts the turn cooldown. If
            // neither happens within 8 steps, the creep goes back to startingPosition with a
            // horizontal direction.
            if(facingRight)
            {
                bool success = false;
                for(int i = 0; i < 8; i++)
                {
                    Position = Position + new Vector2(1, 0);
                    if(Collision.HitWall(this, true)) //if there's a wall to the right, remain facing right and change direction
                    {
                        dir = Dir.Down;
                        Position = Collision.ShuntToLeftOrRight(worldCollider, false, -1);
                        turntimer = 14;
                        success = true;
                        break;
                    }
                    if(Collision.HasRoomForRect(enlarged)) //if there's space for a creature above, remain facing right and change direction
                    {
                        dir = Dir.Up;
                        // The creep is lifted one pixel before the side snap when it turns upward.
                        Position = Position + new Vector2(0, -1);
                        Position = Collision.ShuntToLeftOrRight(worldCollider, false, -1);
                        turntimer = 14;
                        success = true;
                        break;
                    }
                }
                if(!success) //if all else fails, then just act normally and don't go anywhere
                {
                    dir = Dir.Right;
                    Position = startingPosition;
                }
            }
            else
            {
                bool success = false;
                for(int i = 0; i < 8; i++)
                {
                    Position = Position + new Vector2(-1, 0);
                    if(Collision.HitWall(this, false))
                    {
                        dir = Dir.Down;
                        Position = Collision.ShuntToLeftOrRight(worldCollider, true, -1);
                        turntimer = 14;
                        success = true;
                        break;
                    }
                    if(Collision.HasRoomForRect(enlarged))
                    {
                        dir = Dir.Up;
                        Position = Position + new Vector2(0, -1);
                        Position = Collision.ShuntToLeftOrRight(worldCollider, true, -1);
                        turntimer = 14;
                        success = true;
                        break;
                    }
                }
                if(!success) //if all else fails, then just act normally and don't go anywhere
                {
                    dir = Dir.Left;
                    Position = startingPosition;
                }
            }
            // Records the direction chosen here so that Reset restores it instead of the plain
            // horizontal one from Init.
            dirReset = dir;
            #endregion
        }

        public override void Update()
        {
            // A hit or death cancels the contact attack. It restarts only after hurt drops to zero
            // or below while contact continues.
            if(hurt > 0 || HP <= 0)
            {
                attackProcessor.EndAttack();
            }

            ignoreCreatureJumpOn = true;
            ignoreCreaturePushVal = 3;
            // Order matters. Movement moves and snaps the creep first, pushes from other sources
            // are then discarded, and only after that do the attack and base updates run.
            Movement();
            pushVector = constantPush = Vector2.Zero;
            ProcessAttacks();
            base.Update();
            // These counters keep falling below zero. Every check on them uses > 0 or <= 0, so
            // negative values behave the same as zero.
            hurt--;
            stun--;
            turntimer--;

            if(Collision.Between(worldCollider, Player.worldCollider))
            {
                touchtime++;
                // SetAttack returns at once while an attack is active, so calling it on every
                // frame of contact starts the attack only once.
                if(touchtime > 2 && hurt <= 0 && HP > 0)
                    SetAttack();
            }
            else
            {
                touchtime = 0;
                // The attack uses the idle animation. Restarting idle at the saved frame index
                // keeps the crawl animation from jumping when contact ends mid-attack.
                if(attackProcessor.Active == true)
                {
                    int frame = Animator.GetFrameIndex;
                    attackProcessor.EndAttack();
                    Animator.SetAnimation(anim_idle, true, true, frame);
                }
                else
                {
                    Animator.SetAnimation(anim_idle, true, false);
                }
            }


            // While alive, the crawl sound plays every 27 ticks of t. It is given the creep's
            // centre and half the virtual screen width.
            if(HP > 0 && t % 27 == 0)
                AudioManager.PlaySound("CreeperCrawl", RNG.GetF(0.6f, 0.65f), RNG.GetF(0, 0.05f), worldCollider.getCenter, Resolution.getVirtualWidth * 0.5f, false);


            // The final position becomes the baseline for the next frame, and any leftover
            // velocity or push is cleared so only Movement moves the creep.
            oldPosition = cleanPos = Position;
            Velocity = pushVector = Vector2.Zero;
        }



        private void SetAttack()
        {
            if(attackProcessor.Active == true)
                return;
            attackProcessor.InitiateAttack(atk, Animator);
            // The subloop runs from frame 1 to one before the end, repeating 9999999 times.
            // Together with Multihit this keeps applying damage while contact lasts.
            attackProcessor.QueueSubloop(1, atk.GetAnimation().GetDuration() - 1, 9999999); //it should hit forever or until attack receives an order to stop
        }

        private void Movement()
        {
            if(HP <= 0) //halt all movement code onward if it's dying or dead.
                return;

            // The step is a fixed one pixel per frame whatever speed holds. Movement stops
            // entirely once HP is zero or below.
            switch(dir)
            {
                case Dir.Right:
                    Position = Position + new Vector2(1, 0);
                    break;
                case Dir.Left:
                    Position = Position + new Vector2(-1, 0);
                    break;
                case Dir.Up:
                    Position = Position + new Vector2(0, -1);
                    break;
                case Dir.Down:
                    Position = Position + new Vector2(0, 1);
                    break;
                default:
                    break;
            }

            #region shunts
            // Snaps queued by the previous turn check are applied here, after the step, so the
            // creep hugs the new surface after it has moved one pixel in the new direction.
            if(shuntLeft)
            {
                Collision.ShuntToWall(this, false);
                shuntLeft = false;
            }
            else if(shuntRight)
            {
                Collision.ShuntToWall(this, true);
                shuntRight = false;
            }
            else if(shuntDown)
            {
                Collision.GroundCreature(this);
                shuntDown = false;
            }
            else if(shuntUp)
            {
                Collision.ShuntToCeiling(this);
                shuntUp = false;
            }
            #endregion

            // The probes follow the new position: ground is offset by (1, 0) and enlarged by (-1,
            // -1).
            cleanPos = oldPosition = Position;
            ground.setPosition(Position);
            ground.setOffset(1, 0);

            enlarged.setPosition(Position);
            enlarged.setOffset(-1, -1);
        }

        protected override void CheckCollisions()
        {

            // While the turn cooldown runs, the creep keeps crawling in its current direction
            // without any turn checks.
            if(turntimer > 0) 
                return;

            #region check for collision
            //Right
            if(facingRight)
            {
                MovementRight();
            }//Left
            else
            {
                MovementLeft();
            }
            #endregion
        }

        #region movement data
        //Movement is organised by [current direction: right, left, up, down] & [direction rotation: right, left]
        private void MovementRight()
        {
            // Each case checks two things. First it checks for contact in the travel direction (a
            // wall, the ground or the ceiling), which turns the creep and snaps it at once.
            // Otherwise it checks whether the enlarged probe fits, which means the surface has
            // ended. That turns the creep and queues a shunt for the next Movement. Both paths set
            // the 14-frame cooldown.
            switch(dir)
            {
                case Dir.Right:
                    if(Collision.HitWall(this, true)) //if there's a wall to the right, remain facing right and change direction
                    {
                        dir = Dir.Down;
                        Position = Collision.ShuntToLeftOrRight(worldCollider, false, -1);
                        turntimer = 14;
                    }
                    else if(Collision.HasRoomForRect(enlarged)) //if there's space for a creature above, remain facing right and change direction
                    {
                        dir = Dir.Up;
                        shuntLeft = true;
                        turntimer = 14;
                    }
                    break;
                case Dir.Left:
                    if(Collision.HitWall(this, false))
                    {
                        dir = Dir.Up;
                        Position = Collision.ShuntToLeftOrRight(worldCollider, true, -1);
                        turntimer = 14;
                    }
                    else if(Collision.HasRoomForRect(enlarged)) //if there's space for a creature above, remain facing right and change direction
                    {
                        dir = Dir.Down;
                        shuntRight = true;
                        turntimer = 14;
                    }
                    break;
                case Dir.Down:
                    // ground is moved one pixel down for this test.
                    if(Collision.Grounded(ground, new Vector2(0, 1), true)) //if there's something to stand on at the back (left), turn around
                    {
                        dir = Dir.Left;
                        Collision.ShuntAboveGround(this);
                        turntimer = 14;
                    }
                    else if(Collision.HasRoomForRect(enlarged)) //if there's space for a creature in front (right), flip and keep going
                    {
                        dir = Dir.Right;
                        shuntUp = true;
                        turntimer = 14;
                    }
                    break;
                case Dir.Up:
                    if(Collision.CollisionsAbove(this))
                    {
                        dir = Dir.Right;
                        Collision.ShuntBelowGround(this);
                        turntimer = 14;
                    }
                    else if(Collision.HasRoomForRect(enlarged)) //if there's space for a creature in front (right), flip and keep going
                    {
                        dir = Dir.Left;
                        shuntDown = true;
                        turntimer = 14;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Uses the same tests as MovementRight but turns the other way. For example, a wall met
        /// while moving right gives Up here but Down there, so the two facings circle terrain in
        /// opposite senses.
        /// </summary>
        private void MovementLeft() //this one is identitical to the Bar-Dude's code pretty much, but with redirectors inserted to turn him left and right
        {
            switch(dir)
            {
                case Dir.Right:
                    if(Collision.HitWall(this, true))
                    {
                        dir = Dir.Up;
                        Position = Collision.ShuntToLeftOrRight(worldCollider, false, -1);
                        turntimer = 14;
                    }
                    else if(Collision.HasRoomForRect(enlarged))
                    {
                        dir = Dir.Down;
                        shuntLeft = true;
                        turntimer = 14;
                    }
                    break;
                case Dir.Left:
                    if(Collision.HitWall(this, false))
                    {
                        dir = Dir.Down;
                        Position = Collision.ShuntToLeftOrRight(worldCollider, true, -1);
                        turntimer = 14;
                    }
                    else if(Collision.HasRoomForRect(enlarged))
                    {
                        dir = Dir.Up;
                        shuntRight = true;
                        turntimer = 14;
                    }
                    break;
                case Dir.Down:
                    if(Collision.Grounded(ground, new Vector2(0, 1), true))
                    {
                        dir = Dir.Right;
                        Collision.ShuntAboveGround(this);
                        turntimer = 14;
                    }
                    else if(Collision.HasRoomForRect(enlarged))
                    {
                        dir = Dir.Left;
                        shuntUp = true;
                        turntimer = 14;
                    }
                    break;
                case Dir.Up:
                    if(Collision.CollisionsAbove(this))
                    {
                        dir = Dir.Left;
                        Collision.ShuntBelowGround(this);
                        turntimer = 14;
                    }
                    else if(Collision.HasRoomForRect(enlarged))
                    {
                        dir = Dir.Right;
                        shuntDown = true;
                        turntimer = 14;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Restores the contact attack, animation and direction state to what Init and
        /// CreatureSpecificInit left, and draws a new random phase for t. drawColor and touchtime
        /// are not touched.
        /// </summary>
        public override void Reset()
        {
            attackProcessor.EndAttack();
            Animator.SetAnimation(anim_idle, true, true);
            base.Reset();
            facingRight = startFacingRight;
            dir = dirReset;
            turntimer = 0;
            shuntLeft = shuntRight = shuntUp = shuntDown = false;
            t = (uint)RNG.GetI(0, 360);
        }

    }
}
