/*
 * Decorative cat NPC that wanders on its own. It picks an AI mode at random and keeps it for a
 * random number of frames: idle and sit brake to a stop, while move speeds up toward the facing
 * side, switches now and then between walking and running, and sometimes jumps. Each Update runs
 * the mode logic first, then movement, gravity, ground checks and velocity clamps, then picks the
 * animation and runs the turn and mode timers. Reset re-randomizes facing, position, tint and
 * mode. The animations are static, so they are loaded once and shared by all cats.
 */
using System;
using Microsoft.Xna.Framework;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    class KittyCat : Creature
    {
        //kitty movement AI
        KittyCatAI kittyAI;

        //kitty animations
        static Animation idle;
        /// <summary>
        /// Shared by all cats; InitAnims loads each one only while it is still null.
        /// </summary>
        static Animation jump;
        static Animation run;
        static Animation sit;
        static Animation walk;

        /// <summary>
        /// In move mode, walking picks the slow gait (speed 1) over running (speed 2).
        /// </summary>
        bool walking;
        /// <summary>
        /// Picks which of the two sub-loops the sit animation plays.
        /// </summary>
        bool licking;

        //AI stuff
        int AIChangeTimer;

        /// <summary>
        /// Frames before the cat may turn again; Turn resets it to 60.
        /// </summary>
        int turnTimer;

        /// <summary>
        /// Velocity right after the last jump, kept so the jump animation can compare the current
        /// rise against it.
        /// </summary>
        Vector2 jumpVelocity;

        public KittyCat(Vector2 position, int width, int height, float hp = 999, bool faceRight = true)
        {
            drawColor = Color.White;
            Init(position, width, height, hp, faceRight);
        }

        public void Init(Vector2 position, int width, int height, float hp = 999, bool faceRight = true)
        {
            HP = startingHP = 999;

            //make sound effect on hit?
            makeHitSound = false;

            //bleeds?
            bleeds = false;

            //hitsparks when hit?
            hitSparks = false;

            //can pass thru creatures?
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;

            //alive at first, then dying or dead
            stateGen = CreatureStateGen.alive;

            //set size, position, facing dir
            Width = width;
            Height = height;
            Position = position;

            //type name
            Name = "Kisse";

            //gameObject type
            gameobjType = GOType.player;

            //creature type
            type = CreatureType.npc;

            //hp
            HP = startingHP = hp;
            facingRight = faceRight;

            //startingPosition remembered for restart
            startingPosition = Position;

            //movement speeds
            speed = 1f;   //moving left and right

            //weight
            Weight = 40;

            //attacks?
            Grappleable = false;

            //clear collisions
            collisions.Reset();

            //start AI
            kittyAI = KittyCatAI.idle;

            //move behaviors
            walking = true;
            licking = false;

            //different AI behaviors last for different amounts of time
            AIChangeTimer = RNG.GetI(60, 1200);

            //facing
            turnTimer = 60;

            //init anims
            InitAnims();
        }

        private void InitAnims()
        {
            string texturePath = "Content//Textures//NPC//";

            if (idle == null)
            {
                idle = Animation.Load("kitty_idle.xml", texturePath);
            }

            if (jump == null)
            {
                jump = Animation.Load("kitty_jump.xml", texturePath);
            }

            if (run == null)
            {
                run = Animation.Load("kitty_run.xml", texturePath);
            }

            if (sit == null)
            {
                sit = Animation.Load("kitty_sit.xml", texturePath);
            }

            if (walk == null)
            {
                walk = Animation.Load("kitty_walk.xml", texturePath);
            }

            //start in idle
            Animator.SetAnimation(idle, true, true, 0, false);
        }

        public override void Reset()
        {
            base.Reset();

            //Random facingRight
            facingRight = RNG.Coinflip();

            //Random position
            Position += new Vector2(RNG.GetF(-5f, 5f), 0);

            // Cleared so the jump animation does not compare against a jump from before the reset.
            jumpVelocity = Vector2.Zero;

            //Random Color
            RandomColor();

            //Random AI
            ChangeAI();

            turnTimer = 60;

            // Set again here because Reset runs base.Reset first.
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;
        }

        private void RandomColor()
        {
            Color col = Color.White;
            // Results 0 to 21 pick a named color; anything higher falls to the default, a random
            // dark tint with each channel between 0.1 and 0.4.
            switch (RNG.GetI(0, 24))
            {
                case 0: col = Color.White; break;
                case 1: col = Color.Orange; break;
                case 2: col = Color.DarkOrange; break;
                case 3: col = new Color(.30f, .30f, .30f); break;
                case 4: col = Color.Gray; break;
                case 5: col = Color.DarkGray; break;
                case 6: col = Color.DarkSalmon; break;
                case 7: col = Color.MintCream; break;
                case 8: col = Color.Snow; break;
                case 9: col = Color.Silver; break;
                case 10: col = Color.SaddleBrown; break;
                case 11: col = Color.MidnightBlue; break;
                case 12: col = Color.Khaki; break;
                case 13: col = Color.Ivory; break;
                case 14: col = Color.Honeydew; break;
                case 15: col = Color.Goldenrod; break;
                case 16: col = Color.DimGray; break;
                case 17: col = Color.Chocolate; break;
                case 18: col = Color.BurlyWood; break;
                case 19: col = Color.Brown; break;
                case 20: col = Color.BlanchedAlmond; break;
                case 21: col = Color.Beige; break;
                default: col = new Color(RNG.GetF(0.1f, 0.4f), RNG.GetF(0.1f, 0.4f), RNG.GetF(0.1f, 0.4f)); break;
            }
            drawColor = col;
        }

        private void Jump(Vector2 jumpVel)
        {
            Velocity.X += jumpVel.X;
            Velocity.Y = jumpVel.Y;

            // Stored after the X add, so it holds the full take-off velocity.
            jumpVelocity = Velocity;

            // Push length grows with jump height: a Y of -4 gives (100 + 0.5) / 6 = 16.75,
            // truncated to 16 frames.
            int framesToMove = (int)((25f * Math.Abs(jumpVel.Y) + 0.5f) / 6f);
            // Adds 30% of the jump's horizontal part as a steady push, so jumpVel (1,-4) pushes
            // 0.3 per frame for 16 frames.
            SetConstantPush(new Vector2(jumpVel.X * 0.3f, 0), framesToMove);
        }

        public override void Update()
        {
            //deal with creature state and timers
            ProcessStates();

            //Ignore other creatures?
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;

            //do stuff depending on the AI mode
            switch (kittyAI)
            {
                // Idle and sit share the braking logic and differ only in animation.
                case KittyCatAI.idle:
                case KittyCatAI.sit:
                    StopMoving();
                    break;
                case KittyCatAI.move:
                    //change move pattern randomly lol
                    if (t % 10 == 0)
                    {
                        // Checked every 10 ticks with a 1 in 100 chance, so the gait flips about
                        // once per 1000 ticks on average.
                        if (RNG.OneChanceIn(100)) walking = !walking;
                    }

                    if (walking)
                    {
                        speed = 1.0f;
                        // Adds speed each frame; SetVelocityY later caps X at speed, so walking
                        // tops out at 1 and running at 2.
                        Velocity.X += facingRight ? 0.2f : -0.2f;
                    }
                    else
                    {
                        speed = 2.0f;
                        Velocity.X += facingRight ? 0.5f : -0.5f;
                    }

                    //occasionally jump or change states
                    if (collisions.airTime <= 0)
                    {
                        // Only while grounded, with a 1 in 500 chance per frame; a running jump is
                        // faster and can be higher than a walking one.
                        if (RNG.OneChanceIn(500))
                        {
                            if (walking) Jump(new Vector2(facingRight ? 1 : -1, RNG.GetF(-4f, -2f)));
                            else Jump(new Vector2(facingRight ? 2 : -2, RNG.GetF(-6f, -3f)));
                        }
                    }
                    break;
            }
            // Applies the velocity set above before gravity and collisions adjust it for the next
            // frame.
            Move();

            //deal with gravity
            if (ignoreGravity <= 0)
            {
                MoveGravity();
            }
            else
            {
                // While ignoreGravity counts down, vertical speed is held at 0 instead of falling.
                Velocity.Y = 0;
                ignoreGravity--;
            }

            //Check collisions
            CheckCollisions();

            //if not falling, set velocity.Y to 0
            SetVelocityY();

            //animation
            HandleAnimStates();

            //dying animation stuff
            if (stateGen == CreatureStateGen.dying)
            {
                hurt = stun = 0;
            }

            //dead animation stuff
            if (stateGen == CreatureStateGen.dead)
            {
                hurt = stun = 0;
                deathvanishTime--; if (deathvanishTime <= 0) { Terminate(); }
            }

            //update animations
            UpdateAnimations();

            //check facing
            if (turnTimer > 0) turnTimer--;

            //AI behavior changes
            AIChangeTimer--;
            if (AIChangeTimer <= 0)
            {
                // Picks a new mode and a new duration once the current one runs out.
                ChangeAI();
            }

            //if camera is not near..... face camera?
            if (!Collision.Between(this.worldCollider, Camera.CameraArea))
            {
                // Outside the camera area the cat faces toward the camera's X every frame, so in
                // move mode it heads back toward the view.
                facingRight = Camera.CameraPosition.X > this.worldCollider.getCenter.X;
            }

            // After the cooldown it turns at a wall, or at random with a 1 in 200 chance per frame
            // unless sitting.
            if (turnTimer <= 0)
            {
                //if in wall or in air, turn around
                if (collisions.onRight || collisions.onLeft)
                {
                    Turn();
                }
                else if (kittyAI != KittyCatAI.sit && RNG.OneChanceIn(200))
                {
                    Turn();
                }
            }

            // Base update runs last, after all of this frame's cat logic.
            base.Update();
        }

        private void Turn()
        {
            facingRight = !facingRight;
            turnTimer = 60;
        }


        //AI section
        private void ChangeAI()
        {
            // Makes up to 5 tries at a mode different from the current one, rerolling the duration
            // each time; if every try matches, the last pick stays. Entering sit also picks
            // licking at random.
            KittyCatAI lastKitty = kittyAI;
            for (int i = 0; i < 5; i++)
            {
                AIChangeTimer = RNG.GetI(60, 3000);
                kittyAI = (KittyCatAI)RNG.GetI(0, 2);

                if (kittyAI != lastKitty)
                {
                    if (kittyAI == KittyCatAI.sit)
                    {
                        licking = RNG.Coinflip();
                    }
                    break;
                }
            }
        }





        protected override void CheckCollisions()
        {
            //in air
            if (Velocity.Y >= 0 || collisions.onSlope)
            {
                // airTime is 0 while grounded and grows by 1 each frame off the ground.
                if (Collision.Grounded(worldCollider, Velocity, dropDown, waterWalker))
                {
                    collisions.airTime = 0;
                }
                else
                {
                    collisions.airTime += 1;
                }
            }
            else
            {
                // Any upward velocity off a slope counts as airborne, so a jump is never cut short
                // by the ground check.
                collisions.airTime += 1;
            }

            //if walking and wall in front of it, reverse direction
            if (kittyAI == KittyCatAI.move && collisions.onSlope && !collisions.onRight && !collisions.onLeft && inSamePos > 1)
            {
                // On a slope with no wall flags but stuck in place (inSamePos above 1), wall
                // collisions are checked again.
                Collision.GetWallCollisions(this, false);
            }
        }

        private void StopMoving()
        {
            // Friction: speed under 0.7 snaps to 0. On the ground 0.66 is taken per frame, so 2
            // becomes 1.34, then 0.68, then 0.
            if (Math.Abs(Velocity.X) < 0.7f)
            {
                Velocity.X = 0;
            }
            else
            {
                if (collisions.airTime <= 0)
                {
                    if (Velocity.X > 0.6f)
                    {
                        Velocity.X -= 0.66f;
                    }
                    else if (Velocity.X < -0.6f)
                    {
                        Velocity.X += 0.66f;
                    }
                }
                else
                {
                    // In the air it brakes only 0.11 per frame, so horizontal momentum mostly
                    // carries through a jump.
                    if (Velocity.X > 0.3f)
                    {
                        Velocity.X -= 0.11f;
                    }
                    else if (Velocity.X < -0.3f)
                    {
                        Velocity.X += 0.11f;
                    }
                }
            }
        }

        private void MoveGravity()
        {
            // Horizontal speed is capped at speed scaled by the water multiplier.
            if (Velocity.X > speed * waterSpeedMultiplier)
            {
                Velocity.X = speed * waterSpeedMultiplier;
            }
            else if (Velocity.X < -speed * waterSpeedMultiplier)
            {
                Velocity.X = -speed * waterSpeedMultiplier;
            }

            // Horizontal motion into a wall on that side is stopped.
            if (Velocity.X < 0 && collisions.onLeft)
            {
                Velocity.X = 0;
            }

            if (Velocity.X > 0 && collisions.onRight)
            {
                Velocity.X = 0;
            }

            // Gravity is scaled in water, and vertical speed is kept within ±20.
            Velocity.Y += GameManager.GetGravity() * waterGravityMultiplier;
            if (Velocity.Y > 20)
            {
                Velocity.Y = 20;
            }
            else if (Velocity.Y < -20)
            {
                Velocity.Y = -20;
            }
        }

        private void SetVelocityY()
        {
            // Grounded cats lose all vertical speed.
            if (collisions.airTime <= 0)
            {
                Velocity.Y = 0;
            }

            if (Velocity.Y < 0)
            {
                // Hitting a ceiling while rising keeps a third of the upward speed, so -6 becomes
                // -2.
                if (Collision.HitCeiling(this))
                {
                    Velocity.Y *= 0.334f;
                }
            }

            // Second cap at plain speed, without the water multiplier.
            if (Velocity.X > speed)
            {
                Velocity.X = speed;
            }
            else if (Velocity.X < -speed)
            {
                Velocity.X = -speed;
            }
        }

        //AI animations
        protected override void HandleAnimStates()
        {
            switch (kittyAI)
            {
                case KittyCatAI.idle:
                    Animator.SetAnimation(idle, true, false, 0, false);
                    break;
                case KittyCatAI.move:
                    // On the ground, speeds up to 1.25 show walk and faster ones show run.
                    if (collisions.airTime <= 0)
                    {
                        if (Velocity.X <= 1.25f && Velocity.X >= -1.25f)
                        {
                            Animator.SetAnimation(walk, true, false, 0, false);
                        }
                        else
                        {
                            Animator.SetAnimation(run, true, false, 0, false);
                        }
                    }
                    else
                    {
                        Animator.SetAnimation(jump, true, false, 0, false);
                        // In the air the jump animation holds on frame 3 unless a frame is chosen
                        // below.
                        Animator.SetSubLoop(3, 3, 600000);

                        // While rising, the frame follows how much of the take-off speed remains:
                        // with jumpVelocity.Y of -4 and a current Y of -3 the ratio is 0.75,
                        // giving frame 1.
                        if (jumpVelocity.Y != 0 && Velocity.Y <= 0.1f)
                        {
                           
                            float mult = Math.Abs(Velocity.Y / jumpVelocity.Y);
                            if (mult > 0.8f)
                            {
                                Animator.SetFrame(0);
                            }
                            else if (mult > 0.6f)
                            {
                                Animator.SetFrame(1);
                            }
                            else if (mult > 0.4f)
                            {
                                Animator.SetFrame(2);
                            }
                            else
                            {
                                Animator.SetFrame(3);
                            }
                        }
                        else if (collisions.airTime > 0)
                        {
                            // Falling uses the last jump frame.
                            Animator.SetFrame(3);
                        }
                    }
                    break;
                case KittyCatAI.sit:
                    Animator.SetAnimation(sit, true, false, 0, false);
                    // The sit sub-loop is set only when none is active, so it is not restarted
                    // every frame.
                    if (!Animator.subLoop)
                    {
                        if (licking)
                        {
                            Animator.SetSubLoop(6, 8, 600000);
                        }
                        else
                        {
                            Animator.SetSubLoop(2, 4, 600000);
                        }
                    }
                    
                    else
                    {
                        // While a sub-loop runs, licking flips with a 1 in 500 chance per frame,
                        // and the animation jumps to a set frame with a new sub-loop.
                        if (RNG.OneChanceIn(500))
                        {
                            licking = !licking;
                            if (licking)
                            {
                                Animator.SkipToFrame(4);
                                Animator.SetSubLoop(2, 4, 600000);
                            }
                            else
                            {
                                Animator.SkipToFrame(5);
                                Animator.SetSubLoop(6, 8, 600000);
                            }
                        }
                    }
                    break;
            }
        }
    }
}
