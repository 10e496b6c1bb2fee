/*
 * A breakable world object built on Enemy, tracking its damage in the animation frame rather than
 * a health bar. The constructor sets the physics and collision flags and copies them into the
 * *Start fields, which ResetBools restores both on Reset and when a nearby prop dies. Each Update
 * applies gravity while move is set, and CheckCollisions turns move off after five grounded
 * frames, so a settled prop stays pinned until it is woken again. AnimateProp picks a frame from
 * the fraction of HP lost. Die records non-respawning props, plays an optional "destroy"
 * animation, wakes nearby props and throws rewards, and barrels also burst into debris particles
 * during Update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;
using Microsoft.Xna.Framework.Audio;
using LanneRia.GameObjects;

namespace LanneRia.GameObjects
{
   	/// <summary>
   	/// Registered as a monster of creature type prop, so it reuses Enemy's hit, death and update
   	/// handling.
   	/// </summary>
   	internal class Prop : Enemy
    {
        /// <summary>
        /// When false, Update and MovementShakingAndStuff hold vertical velocity at zero, and the
        /// constructor starts the prop with move off.
        /// </summary>
        public bool Gravity;
		public bool HasCollision;
		/// <summary>
		/// Forced false by the constructor whenever canWalkThrough is false.
		/// </summary>
		public bool Dropable;
		public bool Damageable;
		/// <summary>
		/// The inverse of CanBePierced; Spear.Update treats props with this set as walls to stick
		/// into.
		/// </summary>
		public bool solidCollision;


		/// <summary>
		/// Set when no animation XML is given; such props draw nothing, drop no rewards and do not
		/// respawn.
		/// </summary>
		private bool NoAnimation;
        /// <summary>
        /// Number of frames in the "prop" animation, which AnimateProp walks through as HP drops.
        /// </summary>
        private int breakingFrameCount;
        private int currentFrame;

        /// <summary>
        /// While true, Update calls base.Move and CheckCollisions looks for ground; once false the
        /// prop is pinned in place.
        /// </summary>
        public bool move;
        private bool collidingWithAnotherProps;
        private bool collidingWithAnotherPropsOld;
		/// <summary>
		/// Consecutive grounded frames; CheckCollisions stops the prop when this reaches 5.
		/// </summary>
		private int groundTime;
		private PropType proptype;
		/// <summary>
		/// One-shot guards so the barrel break sound and debris each fire only once per life; Reset
		/// clears both.
		/// </summary>
		private bool exploded;
		private bool playedsound;



        /// <summary>
        /// Snapshot of the flags as the constructor left them; ResetBools copies these back.
        /// </summary>
        private bool moveStart;
        private bool gravityStart;
        private bool hasCollisionStart;
        private bool dropableStart;
        private bool damageableStart;
        private bool collPropsStart;
        private bool collPropsOldStart;
        private bool solidCollisionStart;

        /// <summary>
        /// right chooses the facing: 0 faces left, 1 faces right, and any other value, the default
        /// -1 included, flips a coin.
        /// </summary>
        public Prop(Vector2 pos, int w, int h, PropType ptype,
			string propAnimationXML, string propDestroyXML = "", float hp = 3f, bool collision = true, bool canWalkThrough = true,
			bool damageable = true, bool dropable = false, bool gravity = true, int right = -1)
        {
            drawZ = 0.1f;
            if (right == 0)
            {
                this.facingRight = false;
            }
            else if (right == 1)
            {
                this.facingRight = true;
            }
            else
            {
                this.facingRight = RNG.Coinflip();
            }

            this.Position = pos;
            this.oldPosition = pos;
            cleanPos = pos;
            startingPosition = pos;
            this.Width = w;
            this.Height = h;
            this.HP =  hp;
            this.startingHP = hp;
            this.Gravity = gravity;
            this.DontGetShakeFromAttack = true;


            this.gameobjType = GOType.monster;
            this.type = CreatureType.prop;
            this.proptype = ptype;
			this.HasCollision = collision;
			// A prop that blocks passage can never be droppable, e.g. canWalkThrough false with
			// dropable true still leaves Dropable false.
			this.Dropable = !canWalkThrough ? false : dropable;
			this.Damageable = damageable;
			
			this.CanBePierced = canWalkThrough;
			// Props that cannot be pierced become solid, which is what Spear checks when deciding
			// to stick.
			this.solidCollision = !this.CanBePierced;
			
			this.drawHP = false;
			this.hitSparks = false;
			this.bleeds = false;
			this.ignoreCreatureJumpOn = true;
            this.ignoreCreaturePushing = canWalkThrough;
			this.Weight = 999;
			 Velocity = Vector2.Zero;
			
			 // Overridden to false below for animation-less props, which then rely on the
			 // KilledUniqueEnemies record in Die and Reset to stay gone.
			 shouldRespawn = true;

            if (!string.IsNullOrEmpty(propAnimationXML))
            {
                NoAnimation = false;

                // The "prop" animation supplies the Name used in the kill record and the frame
                // count that AnimateProp maps HP onto.
                Animator.AnimationCache.Add("prop", Animation.Load(propAnimationXML, "Content//Textures//Objects//"));
                Name = Animator.AnimationCache["prop"].Name;
                breakingFrameCount = Animator.AnimationCache["prop"].Frames.Count();
                currentFrame = 0;
                // Animate runs once here so a frame of the "prop" animation is already set when
                // the prop first updates or draws.
                Animator.SetAnimation(Animator.AnimationCache["prop"], true, true, 0, false);
                Animator.Animate();
            }
            else
            {
                NoAnimation = true;
                this.Animator.currentAnim = null;
                shouldRespawn = false;
            }

            if (!string.IsNullOrEmpty(propDestroyXML))
            {
                // Only the presence of the "destroy" key decides, in Die, whether a death
                // animation plays or the prop disappears at once.
                this.Animator.AnimationCache.Add("destroy", Animation.Load(propDestroyXML, "Content//Textures//Objects//"));
            }

            // Only props with gravity start out moving; weightless props are pinned from the
            // start.
            this.move = true;
            if (!this.Gravity)
            {
                this.move = false;
            }
            moveStart = move;
            gravityStart = Gravity;
            dropableStart = Dropable;
			damageableStart = Damageable;
            hasCollisionStart = HasCollision;
            // The chained assignments clear both the live flags and their snapshots in one step.
            collPropsStart = collidingWithAnotherProps = false;
            collPropsOldStart = collidingWithAnotherPropsOld = false;
			solidCollisionStart = solidCollision;
			// Number of coins Rewards throws; it is rolled again on every Reset.
			fixedGold = RNG.GetI(0, 3);
			exploded = false;
			playedsound = false;
			Grappleable = false;
			makeHitSound = false;
			hitSparks = false;
			drawZ = 0f;
        }

        public override void Reset()
        {
            // A non-respawning prop whose key (Name + roomID + startingPosition) is already
            // recorded stays dead and is removed instead of being restored.
            if (!shouldRespawn && GameManager.KilledUniqueEnemies.Contains(Name + roomID + startingPosition))
            {
                dontReset = true;
                this.HP = 0;
                Remove = true;

            }
            else dontReset = false;

            // Full restore of health, position, flags and death state for every prop that is not
            // recorded as permanently killed.
            if (!dontReset)
            {
                t = 0;


                knockback = 0;
                constantPush = Vector2.Zero;
                HP = startingHP;
                Position = startingPosition;
                cleanPos = Position;

                ResetBools();

                Remove = false;
                exploded = false;
                playedsound = false;
                deathvanishTime = dvanishTimeMax;
                stateGen = CreatureStateGen.alive;
				fixedGold = RNG.GetI(0, 3);
                // Animated props restart on the "prop" animation because Die switches to "destroy"
                // when one exists.
                if (!NoAnimation)
                {
                    this.Animator.SetAnimation("prop", true, true, 0);
                }
                else
                {
                    this.Animator.currentAnim = null;
                }
            }
        }

        /// <summary>
        /// Restores the constructor's flags and clears groundTime, so a settled prop that started
        /// with move on is moving again and needs five fresh grounded frames before it pins itself.
        /// Die calls this on nearby props so they can fall if what held them up is gone.
        /// </summary>
        public void ResetBools()
        {
            this.move = moveStart;
            this.Gravity = gravityStart;
            this.Dropable = dropableStart;
			this.Damageable = damageableStart;
            this.HasCollision = hasCollisionStart;
            this.collidingWithAnotherProps = collPropsStart;
            this.collidingWithAnotherPropsOld = collPropsOldStart;
            this.solidCollision = solidCollisionStart;
            this.groundTime = 0;
        }

        /// <summary>
        /// Only visual feedback: a 5-step shake and 6 invisibility frames when the hit did damage
        /// and the prop is damageable; HP is not changed here.
        /// </summary>
        public override void TookHit(bool dmg)
        {
            if (Damageable && dmg)
            {
                this.shakeval = 5;
                this.invisFrames = 6;
            }
        }

        public override void Update()
        {            
            // Props take no push or knockback, so both are cleared every frame before movement
            // runs.
            pushVector = constantPush = Vector2.Zero;
            knockback = 0;

            // Weightless props are held at their height and never count as airborne.
            if (!this.Gravity)
            {
                this.Velocity.Y = 0;
                this.collisions.airTime = 0;
            }

            if (this.move)
            {
                base.Move();
            }
            else
            {
                // A pinned prop always ignores creatures jumping on or pushing it, whatever
                // canWalkThrough was.
                this.ignoreCreatureJumpOn = this.ignoreCreaturePushing = true;
                this.collisions.airTime = 0;
            }

            if (this.stateGen == CreatureStateGen.alive)
            {
                this.MovementShakingAndStuff();
                this.CheckCollisions();
                this.SetVelocityY();
            }
            else
            {
                // Dead props count down deathvanishTime, which Die set to the destroy animation's
                // length, and are removed when it runs out.
                this.Velocity = Vector2.Zero;
                this.deathvanishTime--;
                if (deathvanishTime <= 0)
                {
                    this.Remove = true;
                }
            }

            if (!this.NoAnimation)
            {
                AnimateProp();
                // A barrel at zero HP plays its break sound once, then spawns debris once, when
                // the current animation reaches frame index 4.
                if (proptype == PropType.barrel && !exploded && HP <= 0)
                {
                    if (!playedsound)
                    {
                        AudioManager.PlaySound("BarrelBreak", RNG.GetF(0.8f, 0.9f), RNG.GetF(0, 0.2f), 0);
                        playedsound = true;
                    }
                    if (Animator.GetFrameIndex == 4)
                    {
                        exploded = true;
                        // In low quality mode the debris is skipped, but exploded was already set,
                        // so the check is not repeated.
                        if (!GameManager.instance.lowQ)
                        { 
                            // pos is the sprite's top-left corner at unit scale, moved down by
                            // half the origin height. Each rectangle is both a source region in
                            // the barrelbreak texture and that piece's offset from pos, so every
                            // fragment starts where it sits in the sprite.
                            Vector2 pos = this.spritePosition - spriteOrigin;
                            pos.Y += this.spriteOrigin.Y / 2;
                            //rectangles based on all the sprites of the barrelbreak spritesheet
                            Rectangle r1 = new Rectangle(7, 0, 12, 11);
                            Rectangle r2 = new Rectangle(22, 0, 12, 9);
                            Rectangle r3 = new Rectangle(39, 5, 13, 10);
                            Rectangle r4 = new Rectangle(0, 11, 8, 9);
                            Rectangle r5 = new Rectangle(7, 10, 10, 13);
                            Rectangle r6 = new Rectangle(16, 14, 11, 13);
                            Rectangle r7 = new Rectangle(26, 19 ,7, 11);
                            Rectangle r8 = new Rectangle(33, 10, 5, 8);
                            Rectangle r9 = new Rectangle(36, 20, 9, 12);
                            Rectangle r10 = new Rectangle(46, 19, 8, 12);
                            Rectangle r11 = new Rectangle(2, 23, 5, 8);
                            Rectangle r12 = new Rectangle(10, 27, 11, 14);
                            Rectangle r13 = new Rectangle(25, 31, 9, 11);
                            Rectangle r14 = new Rectangle(37, 33, 15, 9);

                            // Fragments on the left get negative X velocity and those on the right
                            // positive, and every piece starts moving upward; the lower pieces
                            // (r11 to r14) start with less upward speed than the rest.
                            Texture2D tex = ContentBank.instance.GetTexture("barrelbreak");

                            SimpleParticleSystem.CreateSimpleParticle(tex, Color.White, pos + new Vector2(r1.X, r1.Y), new Vector2(RNG.GetF(-3, -1), RNG.GetF(-4, -2)), 30, 20, SpriteEffects.None, true, r1);
                            SimpleParticleSystem.CreateSimpleParticle(tex, Color.White, pos + new Vector2(r2.X, r2.Y), new Vector2(RNG.GetF(-1, 1), RNG.GetF(-4, -3)), 30, 20, SpriteEffects.None, true, r2);
                            SimpleParticleSystem.CreateSimpleParticle(tex, Color.White, pos + new Vector2(r3.X, r3.Y), new Vector2(RNG.GetF(1, 3), RNG.GetF(-4, -2)), 30, 20, SpriteEffects.None, true, r3);
                            SimpleParticleSystem.CreateSimpleParticle(tex, Color.White, pos + new Vector2(r4.X, r4.Y), new Vector2(RNG.GetF(-3, -1), RNG.GetF(-4, -2)), 30, 20, SpriteEffects.None, true, r4);
                            SimpleParticleSystem.CreateSimpleParticle(tex, Color.White, pos + new Vector2(r5.X, r5.Y), new Vector2(RNG.GetF(-3, -1), RNG.GetF(-4, -2)), 30, 20, SpriteEffects.None, true, r5);
                            SimpleParticleSystem.CreateSimpleParticle(tex, Color.White, pos + new Vector2(r6.X, r6.Y), new Vector2(RNG.GetF(-2, -1), RNG.GetF(-4, -2)), 30, 20, SpriteEffects.None, true, r6);
                            SimpleParticleSystem.CreateSimpleParticle(tex, Color.White, pos + new Vector2(r7.X, r7.Y), new Vector2(RNG.GetF(1, 1), RNG.GetF(-4, -2)), 30, 20, SpriteEffects.None, true, r7);
                            SimpleParticleSystem.CreateSimpleParticle(tex, Color.White, pos + new Vector2(r8.X, r8.Y), new Vector2(RNG.GetF(1, 2), RNG.GetF(-4, -2)), 30, 20, SpriteEffects.None, true, r8);
                            SimpleParticleSystem.CreateSimpleParticle(tex, Color.White, pos + new Vector2(r9.X, r9.Y), new Vector2(RNG.GetF(1, 2), RNG.GetF(-4, -2)), 30, 20, SpriteEffects.None, true, r9);
                            SimpleParticleSystem.CreateSimpleParticle(tex, Color.White, pos + new Vector2(r10.X, r10.Y), new Vector2(RNG.GetF(1, 3), RNG.GetF(-4, -2)), 30, 20, SpriteEffects.None, true, r10);
                            SimpleParticleSystem.CreateSimpleParticle(tex, Color.White, pos + new Vector2(r11.X, r11.Y), new Vector2(RNG.GetF(-3, -1), RNG.GetF(-3, -0.5f)), 30, 20, SpriteEffects.None, true, r11);
                            SimpleParticleSystem.CreateSimpleParticle(tex, Color.White, pos + new Vector2(r12.X, r12.Y), new Vector2(RNG.GetF(-2f, -0.5f), RNG.GetF(-2f, -0.5f)), 30, 20, SpriteEffects.None, true, r12);
                            SimpleParticleSystem.CreateSimpleParticle(tex, Color.White, pos + new Vector2(r13.X, r13.Y), new Vector2(RNG.GetF(1, 1), RNG.GetF(-2f, -0.5f)), 30, 20, SpriteEffects.None, true, r13);
                            SimpleParticleSystem.CreateSimpleParticle(tex, Color.White, pos + new Vector2(r14.X, r14.Y), new Vector2(RNG.GetF(1, 3), RNG.GetF(-2f, -0.5f)), 30, 20, SpriteEffects.None, true, r14);
                        }
                    }
                }
                
            }

            // Base creature update runs after the prop logic; t counts frames since the last
            // Reset.
            this.UpdateCreature();

            t++;
        }

        /// <summary>
        /// Pinned props keep oldPosition and cleanPos equal to Position, so they never count as
        /// moving. A moving prop must be falling or at rest and grounded: landing on frame 1 gives
        /// groundTime 1, and on frame 5 it reaches 5 and move is turned off. Any airborne frame
        /// sets the count back to 0.
        /// </summary>
        protected override void CheckCollisions()
        {
            if (!this.move)
            {
                this.oldPosition = Position;
                this.cleanPos = Position;
                Velocity = Vector2.Zero;
                this.collisions.airTime = 0;
                return;
            }
			if (this.Velocity.Y >= 0 && Collision.Grounded(this.worldCollider, this.Velocity, this.dropDown))
			{
				this.cleanPos = this.Position;
				this.groundTime++;
				if (this.groundTime >= 5)
				{
					this.collisions.airTime = 0;
					this.move = false;
					return;
				}
			}
			else
			{
				this.groundTime = 0;
				this.collisions.airTime++;
			}
        }

        #region initializing stuff (for update(), unfortunately there are LOTS of stuff to initializes, just like in Creature, so I made them all collide in this Sub)

        /// <summary>
        /// Clears hurt, stun and flash so props never show creature hit states. Damageable props
        /// count invisibility down, others are held at 10.
        /// </summary>
        private void MovementShakingAndStuff()
        {
            this.hurt =  this.stun =  this.hyperArmourFlash = 0;
            if (this.Damageable)
            {
				if (this.invisFrames > 0)
				{
					this.invisFrames--;
				}
            }
            else
            {
                this.invisFrames = 10;
            }
            if (this.shakeval > 0)
            {
                this.shakeval--;
            }
            if (this.shakeval < 0)
            {
                this.shakeval = 0;
            }

			// Gravity adds 0.5 per frame, capped at 10: from rest the cap is reached after 20
			// frames.
			if (Gravity)
			{
				this.Velocity.Y += 0.5f;
				if (this.Velocity.Y > 10f)
				{
					this.Velocity.Y = 10f;
				}
			}
			else this.Velocity.Y = 0;

		}

       /// <summary>
       /// Maps HP loss to a breaking frame while alive; once dead the current animation, "destroy"
       /// if one exists, just plays.
       /// </summary>
       private void AnimateProp()
        {
            if (this.stateGen == CreatureStateGen.alive)
            {
                // f is the fraction of HP lost, clamped to 0..1. With startingHP 3, HP 1 and 4
                // frames: f = 0.667, round(2.67) = 3, so frame 3 shows.
                float f = 1f - (this.HP / this.startingHP);
                if (f > 1) f = 1;
                if (f < 0) f = 0;
                currentFrame = (int)Math.Round(breakingFrameCount * f);
                // At zero HP, round(4 * 1) = 4 is out of range, so the last frame, 3, is used
                // instead.
                if (currentFrame >= breakingFrameCount) currentFrame = breakingFrameCount - 1;
                if (currentFrame < 0) currentFrame = 0;

                this.Animator.SetFrame(currentFrame);
            }
            this.Animator.Animate();

            // Hitboxes are rebuilt from whichever frame is now showing.
            this.SetHitboxes();
        }

        #endregion

        /// <summary>
        /// Non-respawning props add their key once, so Reset can keep them removed after the room
        /// reloads.
        /// </summary>
        public override void Die()
        {
            if (!shouldRespawn)
            {
                dontReset = true;
                if (!GameManager.KilledUniqueEnemies.Contains(Name + roomID + startingPosition))
                    GameManager.KilledUniqueEnemies.Add(Name + roomID + startingPosition);
            }

            this.shakeval = 0 ;
            this.invisFrames = 0;
            this.hyperArmourFlash = 0;

            this.stateGen = CreatureStateGen.dead;
            this.stateMove = CreatureStateMove.stand;
            this.Velocity = Vector2.Zero;

            // Every other prop whose center is closer than one virtual screen width is put back
            // into its starting state, letting stacked or nearby props fall again.
            foreach (Prop p in RoomManager.instance.currentRoom.GetRoomProps())
            {
                if (p != this && Vector2.Distance(p.worldCollider.getCenter, this.worldCollider.getCenter) < Resolution.getVirtualScreenSize().X)
                {
                    p.ResetBools();
                }
            }

            // With a destroy animation the prop lingers for that animation's duration; without one
            // it is removed on the spot. Either way Rewards still runs.
            if (Animator.AnimationCache.ContainsKey("destroy"))
            {
                GameManager.PropDestroyed();
                this.Animator.SetAnimation(Animator.AnimationCache["destroy"], true, true, 0, false);
                this.Animator.Animate();
                deathvanishTime = Animator.currentAnim.GetDuration();
            }
            else if (NoAnimation)
            {
                deathvanishTime = 0;
                Remove = true;
            }
            else
            {
                deathvanishTime = 0;
                Remove = true;
            }

            Rewards();
        }

		/// <summary>
		/// Animation-less props drop nothing. Otherwise fixedGold coins are thrown from the
		/// collider's center over half its width, plus a food pickup when RNG.OneChanceIn(4)
		/// succeeds.
		/// </summary>
		protected override void Rewards()
		{
			if (NoAnimation) return;
			for (int i = 0; i < fixedGold ; i++)
			{
				Pickup.ThrowPickup(PickupT.Coin, this.worldCollider.getCenter,
					this.worldCollider.getWidth * 0.5f);
			}
			if (RNG.OneChanceIn(4)) Pickup.ThrowPickup(PickupT.Food, this.worldCollider.getCenter,
				this.worldCollider.getWidth * 0.5f);
			
		}

        /// <summary>
        /// Draws the current animation frame, mirrored when the facing differs from the sprite's
        /// own orientation, and with no shake once dead.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (NoAnimation)
            {
                return;
            }

            if (stateGen == CreatureStateGen.dead)
            {
                shakeval = 0; //disable shaking if dead
            }
            

            this.texture = this.Animator.GetTexture();
            SpriteEffects flip = this.facingRight != this.spriteOrientationRight ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            this.HandleFacingSprite();
            // The draw position is moved one pixel left after HandleFacingSprite has placed the
            // sprite.
            this.spritePosition.X--;
            spriteBatch.Draw(this.texture, this.spritePosition, new Rectangle?(this.Animator.GetTextureRectangle()), this.drawColor, this.spriteRotation, this.spriteOrigin, this.spriteScale, flip, this.drawZ);
        
        }
    }
}
