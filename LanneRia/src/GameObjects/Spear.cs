/*
 * A thrown spear that flies straight at a fixed height as a continuous attack and turns into a
 * short-lived platform when it strikes something. Update moves it and locks its Y to
 * startingPosition, then checks for walls, slopes and solid props; the first hit goes through
 * HitWall, which stops the spear, shortens the attack and thins the collider. While stuck, it
 * counts down to crumbling once the player stands on it, or after a fixed limit anyway, and
 * Destroy then runs every frame until deathvanishTime is used up. A blocked attack removes it at
 * once, and the empty overrides mean it has no AI and takes no damage.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using LanneRia.Colliders;
using LanneRia.GameObjects;

namespace LanneRia.GameObjects
{
    /// <summary>
    /// A creature of player type so its spearFlying attack is processed like the player's own
    /// attacks.
    /// </summary>
    internal class Spear : Creature
    {
        /// <summary>
        /// Set once by HitWall; it switches Update from flying behaviour to platform behaviour.
        /// </summary>
        public bool stuckOnWall;
        public bool standable;
        public bool playerIsStandingOnThis;
        public bool DestroyThis;
        /// <summary>
        /// Counts down only while the player stands on the stuck spear; at 0 the spear starts to
        /// crumble.
        /// </summary>
        private int TimeBeforeCrumblingDown = 10;
        /// <summary>
        /// Counts down every frame the spear is stuck, whether or not the player stands on it.
        /// </summary>
        private int DestroyAnyWayIn = 300; //if the spear gets stucked on an unaccessible place

        private Rect particleRect;
        private Color particleColor;
        /// <summary>
        /// True while flying; HitWall clears it, which stops the wall checks and the flying trail
        /// particles.
        /// </summary>
        private bool CheckWalls;
        /// <summary>
        /// Shared by all spears and built on the first construction only.
        /// </summary>
        public static Attack spearFlying;

        /// <summary>
        /// The spear is 60 wide and 1 high, a thin line, spawned 4 pixels below pos and then pushed
        /// out of any wall it starts inside.
        /// </summary>
        public Spear(Vector2 pos, Vector2 velocity, bool faceright) : base()
        {
            this.ItemRewards = new List<WeightedItem<ItemEnum>>();

            this.Animator = new AnimationHandler();
            this.attackProcessor = new AttackProcessor(this);

            collisions.Reset();
            this.Hitboxes = new List<Rect>();
            
            HP = startingHP = 3f;
            STM = maxSTM;
            startingPosition = Position;
            stateGen = CreatureStateGen.alive;

            NoCollisions = false;


            // The outline is created only once and then set to glow without pulsing.
            if(outline == null)
            {
                outline = new OutlineGlow();
                outline.Initialize(this, Color.White, 100, false, 1, 255);
            }
            outline.DisablePulsing(true);
            outline.DisableGlow(false);
            redden = 0f;
            Name = "PlayerSpear";
            DestroyThis = false;
            this.type = CreatureType.player;

            ignoreCreatureJumpOn = ignoreCreaturePushing = true;

            gameobjType = GOType.creature;
            // Destroy counts this down, so once DestroyThis is set the spear lasts 20 more frames.
            deathvanishTime = dvanishTimeMax = 20; //You have this much frames to pick ur heroic spear up before it disappears.

            collisions.airTime = 0;
            collisions.onSlope = collisions.onSlopeOld = false;

            this.Width = 60;
            this.Height = 1;
            pos.Y += 4;
            this.facingRight = faceright;
            this.spriteScale = 1f;
            this.spriteRotation = 0f;
            this.spritePosition = Position;
            Position = pos;
            Velocity = velocity;
            stuckOnWall = standable = false;

            if(spearFlying == null)
            {
                spearFlying = new Attack();
                spearFlying.Anim = ContentBank.instance.GetAnim("char_spear");
                spearFlying.Name = "FlyYouFools";
                spearFlying.CharPush = 0f;
                spearFlying.Damage = 1f;
                spearFlying.StunValue = 10;
                spearFlying.BlockStun = 3;
            }
            this.Animator = new AnimationHandler();
            this.Animator.AnimationCache.Add("charSpear", ContentBank.instance.GetAnim("char_spear"));
            this.Animator.AnimationCache.Add("charSpearStuck", ContentBank.instance.GetAnim("char_spearstuck"));

            playerIsStandingOnThis = false;

            Position = Collision.ShuntToLeftOrRight(worldCollider, facingRight);

            // The flying attack starts immediately and stays active until HitWall ends it or it is
            // blocked.
            this.attackProcessor.InitiateAttack(spearFlying, Animator, 0);
            this.attackProcessor.subloop = true;
            this.attackProcessor.subLoopStart = 1;

            Grappleable = false;
            // Separate rect for particle emission, 3 pixels below the collider and moved to
            // Position each time it is used.
            particleRect = Collision.MakeCopyOfRect(this.worldCollider);
            particleRect.setOffset(0, 3);

            doAfterImageEveryXFrame = 2;
            particleColor = new Color(255, 57, 17, 255);
            afterImageColor = new Color(particleColor, 0.4f);

            CheckWalls = true;
            collisions.airTime = 2;

            ignoreDiagonalMove = true;

            // Taken after the shunt: this is the height Update locks the spear to while it flies.
            startingPosition = Position;
			
			drawZ = 0.7f;
        }

        public override void Update()
        {
            didAfterImageThisFrame = false;
            if (Velocity != Vector2.Zero)
            {
                pushVector = Vector2.Zero;
                base.Move();
                // Move may change Y, so it is put back each frame to keep the flight perfectly
                // level.
                Position.Y = startingPosition.Y;
                OutOfScreen(); //check if this object isn't at the end of the level, out of reach for the hero
            }

            // Touching a slope locks the height; on the second consecutive slope frame the spear
            // sticks.
            if (collisions.onSlope)
            {
                Position.Y = startingPosition.Y;
                if(collisions.onSlopeOld)
                {
                    HitWall();
                }
            }

            // Wall detection runs in order: existing wall flags, a fresh wall query, slope
            // overlap, then solid props enlarged with Enlarge(2, 2). Extra HitWall calls in one
            // frame do nothing because HitWall returns once stuck.
            if (CheckWalls)
            {
                if (collisions.onRight || collisions.onLeft)
                {
                    HitWall();
                }
                else
                {
                    Collision.GetWallCollisions(this, true);
                    if (!collisions.onRight && !collisions.onLeft)
                    {
                        if (Collision.CollisionWithSlope(worldCollider))
                        {
                            HitWall();
                        }
                        else
                        {
                            foreach (Prop prop in RoomManager.instance.currentRoom.GetRoomProps())
                            {
                                if (prop.solidCollision)
                                {
                                    Rect r = Collision.MakeCopyOfRect(prop.worldCollider);
                                    r.Enlarge(2, 2);
                                    if (Collision.Between(r, this.worldCollider))
                                    {
                                        HitWall();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (stuckOnWall)
            {
                doAfterImage = false;
                if (!playerIsStandingOnThis)
                {
                    // The player is counted as standing only when grounded, overlapping the spear
                    // horizontally, and with their bottom within 6 pixels of the spear's top.
                    if(GameManager.GetPlayer().collisions.airTime <= 0 && Math.Abs(GameManager.GetPlayer().worldCollider.getBottom - worldCollider.getTop) <= 6
                        && GameManager.GetPlayer().worldCollider.getRight > worldCollider.getLeft && GameManager.GetPlayer().worldCollider.getLeft < worldCollider.getRight)
                    {
                        playerIsStandingOnThis = true;
                        AudioManager.PlaySound("SpearDissolve", RNG.GetF(0.9f, 1f), RNG.GetF(-0.15f, 0.15f));
                    }
                }
                else
                {
                    // The crumble timer only runs after the first grounded contact from above.
                    TimeBeforeCrumblingDown--;
                }

                // If the player never steps on it, DestroyThis is set after 300 stuck frames; if
                // they do, 10 frames later.
                DestroyAnyWayIn--;
                // The DestroyThis check makes the dissolve sound play only once.
                if ((DestroyAnyWayIn <= 0 || TimeBeforeCrumblingDown <= 0) && !DestroyThis)
                {
                    DestroyThis = true;
                    AudioManager.PlaySound("SpearDissolve", RNG.GetF(0.9f, 1f), RNG.GetF(-0.15f, 0.15f));
                }

            }
            else
            {
                // While flying, the height stays locked and afterimages and trail particles are
                // emitted, the particles drifting backwards: X velocity -3..-1 when facing right,
                // 1..3 when facing left.
                Position.Y = startingPosition.Y;
                doAfterImage = true;
                particleRect.setPosition(Position);
                if (CheckWalls)
                {
                    FunctionDump.EmitPixelParticles(5, particleRect, particleColor, 10, 15, facingRight ? -3 : 1, facingRight ? -1 : 3, -1f, 1f);
                }
            }
            this.UpdateAnimations();
            this.SetHitboxes();
            this.ProcessAttacks();

			// A blocked spear shrinks its collider as HitWall does, bursts hit particles twice and
			// is removed at once, skipping the dissolve countdown.
			if (attackProcessor.Blocked)
			{
				Position.Y -= 5;
				startingPosition.Y -= 5;
				Height = 6;
				trueColliderSet = false;
				Position.Y = startingPosition.Y;
				NoCollisions = true;
				HitParticles();
				Velocity = Vector2.Zero;
				HitParticles();
				Remove = true;
			}
			
			


            // Once set, Destroy runs every frame so the countdown continues alongside normal
            // updates.
            if (DestroyThis) Destroy(); //we create an other sub to destroy the spear, so we can still access to the update sub
        }

        /// <summary>
        /// Bursts 50 particles from a 5x5 square at the spear's front end (right end when facing
        /// right) and 10 along its length.
        /// </summary>
        private void DedPartikels()
        {
            particleRect.setPosition(Position);
            Rect r;
            if(facingRight)
            {
                r = new Rect(particleRect.getRight - 5, particleRect.getTop, 5, 5);
            }
            else
            {
                r = new Rect(particleRect.getLeft, particleRect.getTop, 5, 5);
            }

            FunctionDump.EmitPixelParticles(50, r, particleColor, 20, 25, facingRight ? -3 : 0, facingRight?0:3, -1f, 1f);
            FunctionDump.EmitPixelParticles(10, particleRect, particleColor, 20, 25, facingRight ? -3 : 1, facingRight ? -1 : 3, -1f, 1f);
        }

        /// <summary>
        /// A 50-particle burst spread in every direction over the whole spear.
        /// </summary>
        private void DestroiPartikels()
        {
            FunctionDump.EmitPixelParticles(50, particleRect, particleColor, 20, 25, -3, 3, -2, 2);
        }

        /// <summary>
        /// CheckWalls is cleared on every call, but only the first call sticks the spear; later
        /// ones return early. If the flying attack is still active it ends and the stuck animation
        /// plays.
        /// </summary>
        private void HitWall()
        {
            CheckWalls = false;
            if (!stuckOnWall) { stuckOnWall = standable = true; }
            else return;
            Velocity = Vector2.Zero;
            Position = Collision.ShuntToLeftOrRight(worldCollider, facingRight);
            if (attackProcessor.Active)
            {
                this.attackProcessor.EndAttack();
                this.Animator.SetAnimation("charSpearStuck", true, true, 0);
            }

            // The net effect raises both Position.Y and startingPosition.Y by 5: with
            // startingPosition.Y at 100, both end at 95, with a 6 pixel high collider to stand on.
            Position.Y -= 5;
            startingPosition.Y -= 5;
            Height = 6;
            trueColliderSet = false;
            Position.Y = startingPosition.Y;
            NoCollisions = true;
            HitParticles();
        }

        /// <summary>
        /// Emits 50 particles from a 5x5 square at the front end and plays the wall hit sound at a
        /// random volume and pitch.
        /// </summary>
        private void HitParticles()
        {
            particleRect.setPosition(Position);
            Rect r;
            if (facingRight)
            {
                r = new Rect(particleRect.getRight - 5, particleRect.getTop, 5, 5);
            }
            else
            {
                r = new Rect(particleRect.getLeft, particleRect.getTop, 5, 5);
            }
            FunctionDump.EmitPixelParticles(50, r, particleColor, 20, 25, facingRight ? -3 : 0, facingRight ? 0 : 3, -1f, 1f);
			AudioManager.PlaySound("SpearHitWall", RNG.GetF(0.3f, 0.5f), RNG.GetF(-0.15f, 0.15f));
        }

        /// <summary>
        /// Flags the spear for removal once its collider is no longer within the room rectangle
        /// from (0, 0) to the bottom-right corner, so a spear lost out of reach does not stay
        /// forever.
        /// </summary>
        private void OutOfScreen()
        {
            if (!DestroyThis)
            {

                Vector2 roomSize = RoomManager.instance.GetCurrentRoomBottomRight();

                Rect map = new Rect(Vector2.Zero, roomSize);

                if (!Collision.Between(worldCollider, map))
                {
                    DestroyThis = true;
                }
            }
        }

        /// <summary>
        /// Marks the spear dead and counts deathvanishTime down by one per call; starting from 20
        /// it is removed on the 20th call.
        /// </summary>
        public void Destroy()
        {
            this.stateGen = CreatureStateGen.dead;
            this.deathvanishTime--;
            if (deathvanishTime <= 0)
            {
                this.Remove = true;
            }
        }

        /// <summary>
        /// With the debug flag set, each hitbox is outlined before the normal creature drawing.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (Debug.showCreatureColliders)
            {
                foreach (Rect r in this.Hitboxes)
                {
                    Debug.DrawBorder(spriteBatch, r, 1, Color.Tomato);
                }
            }

            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Empty overrides: the spear has no attack selection, collision reaction, movelist or
        /// animation state logic of its own.
        /// </summary>
        protected override void CheckAttacks()
        {
            
        }

        protected override void CheckCollisions()
        {
            
        }

        protected override void CheckMovelist(out Attack preparedAttack)
        {
            preparedAttack = null;
        }

        protected override void HandleAnimStates()
        {
            
        }

        /// <summary>
        /// Both TakeDamage overloads do nothing, so the spear cannot be damaged or killed by
        /// attacks.
        /// </summary>
        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
            
        }

        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
            
        }
    }
}
