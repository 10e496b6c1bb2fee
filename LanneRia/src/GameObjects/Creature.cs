/*
 * Base class for actors in the game world: it holds health, stamina, stun, hurt, hit-stop,
 * knockback and status-effect counters, plus water and collision state and draw settings. Update
 * ticks the frame counter and invisibility, recovers from being stuck in terrain, refreshes water
 * effects and stamina, and rebuilds hitboxes. The other per-frame work sits in separate protected
 * steps: ProcessStates for timers and locks, CheckAttacks for starting moves, and Move for
 * applying velocity and pushes. Damage arrives through the TakeDamage overloads, FudgeHit and chip
 * or block handlers. These lower HP and end in Die, which sets the death state, drops rewards and
 * records the kill.
 */
using LanneRia;
using LanneRia.Colliders;
using LanneRia.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanneRia.GameObjects
{
	public class Creature : GameObject
	{

		public List<AttackElement> immunity = new List<AttackElement>();
		/// <summary>
		/// Entries are ticked and pruned by UpdateStatusEffects; the Clear methods only set an
		/// entry's time to 0, so it is removed on the next update.
		/// </summary>
		public List<StatusEffect> statusEffects = new List<StatusEffect>();
		public bool CanBePierced = true;

		public static Creature TestingDummy;


		public CreatureType type;


		public CreatureStateMove stateMove;
		public CreatureStateFight stateFight;
		/// <summary>
		/// Set to alive by both constructors and by Reset, and to dying or dead by Die. While dying
		/// or dead, the Attack and float/bool TakeDamage overloads ignore hits and ProcessStates
		/// locks the creature.
		/// </summary>
		public CreatureStateGen stateGen;
		public Status statusFlags;

		/// <summary>
		/// airTime counts consecutive frames off the ground, and 0 means grounded. The onLeft,
		/// onRight and onCeiling flags are cleared at the start of Move and filled again by the
		/// collision routines.
		/// </summary>
		public CollisionData collisions;
		public bool ignoreCreaturePushing = false;
		public bool ignoreCreatureJumpOn = false;
		public bool damageOtherCreaturesWhenPushingThemAgainstWall = false;
		public bool ignoreSpeedLimits = false;
		/// <summary>
		/// Decremented in every ProcessStates call. Once it is at or below 45, ignoreSpeedLimits is
		/// cleared as soon as the creature touches a wall, is grounded, or the timer runs out.
		/// </summary>
		public Int16 ignoreSpeedLimitTimer;
		/// <summary>
		/// While this is positive, ProcessStates forces ignoreCreaturePushing on and counts down by
		/// one. At zero it forces the flag off, so setting ignoreCreaturePushing directly only
		/// lasts until the next ProcessStates.
		/// </summary>
		public int ignoreCreaturePushVal = 0;
		/// <summary>
		/// While this is positive it forces charLock; ProcessStates counts it down.
		/// </summary>
		public int charLockdownFrames = 0;

		public string Name;

		/// <summary>
		/// Reset restores HP to this value, and Heal also uses it as the upper limit.
		/// </summary>
		public float startingHP;
		public float HP;
		/// <summary>
		/// Copied from HP at the end of every Update, so comparing HP to it during the next frame
		/// shows damage taken since then.
		/// </summary>
		public float oldHP;
		protected float speed;
		public float maxSTM = 100;
		public float STM;
		/// <summary>
		/// StaminaRegen adds one sixtieth of this value on each Update call.
		/// </summary>
		public float STM_RegenPerSecond;

		/// <summary>
		/// Sets the number of independent reward rolls in Rewards; fixedGold coins are thrown in
		/// addition to these rolls.
		/// </summary>
		public int rewardValue;
		public int fixedGold;

		public List<WeightedItem<ItemEnum>> ItemRewards;
		/// <summary>
		/// Passed to RNG.OneChanceIn when deciding whether Rewards drops an item.
		/// </summary>
		public int ItemChanceToGet = 4;

		/// <summary>
		/// spritePosition and spriteOrigin are recomputed by HandleFacingSprite on every Draw, so
		/// values assigned here are overwritten before use.
		/// </summary>
		public Vector2 spritePosition;
		public Vector2 spriteOffset = Vector2.Zero;
		public Vector2 spriteOrigin;
		public float spriteRotation;
		public float spriteScale;
		public float attackPush = 0;
		/// <summary>
		/// ProcessStates counts this down. While it is positive, HandleFacingSprite jitters the
		/// sprite horizontally by up to 2 px.
		/// </summary>
		public int shakeval = 0;
		public bool DontGetShakeFromAttack;


		public bool hideCreature = false;
		public bool facingRight = true;
		public bool startFacingRight = true;
		public bool spriteOrientationRight = true;

		/// <summary>
		/// Recomputed by every ProcessStates call from stun, hit-stop, lockdown frames, speed-limit
		/// override, movement-locked attacks and grappling. Knockback and the dying or dead state
		/// can then force it on again.
		/// </summary>
		public bool charLock = false;
		public bool unmoveable = false;

		public Vector2 Velocity;
		/// <summary>
		/// Held back until hitStop has run out; ProcessKnockback then applies it and clears it.
		/// </summary>
		public Vector2 queuedKnockback = Vector2.Zero;
		public Vector2 startingPosition;
		public Texture2D texture;

		public bool SuspendMovementAndAttacks = false;

		public Attack GotHitBy = null;
		/// <summary>
		/// Taken from the attack being started, then reduced by incoming damage. While it is
		/// positive, hits flash the sprite instead of setting hurt and stun. CheckAttacks resets it
		/// to 0 when no attack is active.
		/// </summary>
		public float HyperArmour = 0;
		protected float attackPushDecay = 0.1f;
		/// <summary>
		/// Frames of dark-blue tint. Draw counts it down, not Update.
		/// </summary>
		public int hyperArmourFlash = 0;

		public bool dropDown = false;
		/// <summary>
		/// While the timer is positive dropDown stays as set; Update clears dropDown once the timer
		/// reaches 0.
		/// </summary>
		public int dropDownTimer = 0;

		protected int Width;
		protected int Height;
		public int moveTime = 0;
		/// <summary>
		/// Counts consecutive Updates in which Position did not change; the stuck-recovery logic in
		/// Update reads it.
		/// </summary>
		protected int inSamePos;
		public bool noHitStop = false;
		/// <summary>
		/// deathvanishTime over dvanishTimeMax gives the fade ratio Draw uses when the creature is
		/// not alive, and Reset restores the full time.
		/// </summary>
		protected int deathvanishTime;
		protected int dvanishTimeMax;
		public bool ignoreDiagonalMove = false;

		public int ignoreGravity = 0;

		/// <summary>
		/// Update decrements this every frame with no lower limit, so it can go negative. Hits are
		/// accepted once it is below 1.
		/// </summary>
		public int invisFrames = 0;
		/// <summary>
		/// Frames of freeze. While it is positive, animation and attack processing are skipped,
		/// charLock is set and queued knockback waits.
		/// </summary>
		public int hitStop = 0;
		/// <summary>
		/// Frames of red tint. Hits set it to 10 or minHurt, and being grappled holds it at 2 or
		/// more.
		/// </summary>
		public int hurt = 0;

		/// <summary>
		/// Scales critical-hit damage, chip damage and the stun value of attacks. Damage from a
		/// non-critical Attack hit is applied without it.
		/// </summary>
		public float DamageResistance = 1;

		protected int minHurt = 10;


		protected int stunThreshold;
		protected int stunAccumulation = 0;
		/// <summary>
		/// A non-critical hit stuns only when its scaled stun value is at least this number.
		/// </summary>
		protected int stunResistance;
		public int stun = 0;
		protected int stunCap = 40;
		/// <summary>
		/// Update clears this once invisFrames has fallen to 5 or below.
		/// </summary>
		public bool StunBreak = false;

		public bool AnimStateOverride = false;

		public AnimationHandler Animator;

		public AttackProcessor attackProcessor;

		public bool bleeds = true;
		public bool hitSparks = true;
		public bool makeHitSound = true;

		public bool CountsAsKill = true;
		/// <summary>
		/// When this is set, Update skips the stuck detection. Outside code can read it through
		/// NoClip.
		/// </summary>
		protected bool NoCollisions = false;
		public float getSpeed
		{
			get { return speed; }
		}

		public Vector2 pushVector = Vector2.Zero;
		public Vector2 constantPush = Vector2.Zero;
		public int GetWidth
		{
			get { return Width; }
		}

		public int GetHeight
		{
			get { return Height; }
		}

		public int getAirTime
		{
			get { return collisions.airTime; }
		}

		public int getMoveTime
		{
			get { return moveTime; }
		}

		public int constantPushTimer = 0;
		public float Weight { get; set; }

		public bool NoClip
		{
			get { return NoCollisions; }
		}

		public float redden = 0;

		private Rect trueCollider;
		protected bool trueColliderSet = false;

		/// <summary>
		/// Built once and then moved and resized in place on each access, so every caller shares
		/// the same Rect. Update copies it with MakeCopyOfRect before shrinking it.
		/// </summary>
		public Rect worldCollider
		{
			get
			{
				if (!trueColliderSet)
				{
					trueCollider = new Rect(0, Position, Width, Height, 0);
					trueColliderSet = true;
				}
				else
				{
					trueCollider.setPosition(Position);
					trueCollider.setHeight = Height;
					trueCollider.setWidth = Width;
				}
				return trueCollider;
			}
		}

		/// <summary>
		/// World-space copies of the current animation frame's hitboxes, rebuilt by SetHitboxes at
		/// the end of each Update.
		/// </summary>
		public List<Rect> Hitboxes;

		/// <summary>
		/// When this is set, Reset only reapplies starthidden and leaves all other state as it is.
		/// </summary>
		public bool dontReset = false;

		public bool ImmuneToStatusEffects = false;

		public int turncloak = 0;
		/// <summary>
		/// Reset sets this to the starting position. Update snaps the creature back here when the
		/// stuck check finds it overlapping ground.
		/// </summary>
		public Vector2 cleanPos;

		/// <summary>
		/// Frame counter advanced by Update and zeroed by Reset. It sets the after-image cadence
		/// and the even-frame stun decay.
		/// </summary>
		protected uint t = 0;
		/// <summary>
		/// Knockback sets this to 13, and ProcessKnockback holds it at 6 while airborne. Any value
		/// at or above 0 locks movement, so the default 0 and ResetKnockback's 0 each lock for one
		/// more frame before it drops to -1.
		/// </summary>
		protected int knockback = 0;

		public Microsoft.Xna.Framework.Color afterImageColor = Microsoft.Xna.Framework.Color.Red;
		public bool doAfterImage = false;
		/// <summary>
		/// Cleared at the start of each ProcessStates, so AfterImages spawns at most one image
		/// between state updates.
		/// </summary>
		protected bool didAfterImageThisFrame = false;
		public int doAfterImageEveryXFrame = 3;
		public float afterImageFadeStartSeconds = 0.1f;
		public float afterImageFadeTime = 0.3f;
		protected OutlineGlow outline;

		public LightSource lightSource;

		/// <summary>
		/// CheckWater sets these three multipliers on every Update; 1 means no change.
		/// </summary>
		protected float waterGravityMultiplier = 1f;
		protected float waterSpeedMultiplier = 1f;
		protected float waterJumpMultiplier = 1f;

		public int PitDropMaxHeight = 48;

		public bool inWater = false;
		public bool waterfall = false;
		public bool waterWalker = false;

		public bool fullyUnderwater = false;

		public bool invulnerableToFriendlyFire = false;
		public bool inMagma = false;

		public bool Grappleable = true;

		/// <summary>
		/// While this is set, Draw lowers alpha by the room's SecretAlpha. Draw clears it once the
		/// creature is drawn at full alpha and is on camera.
		/// </summary>
		public bool hidden = false;
		public bool starthidden = false;

		/// <summary>
		/// Creates the animator, attack processor, hitbox and reward lists, and a non-pulsing white
		/// outline. HP defaults to 3 and stamina starts full.
		/// </summary>
		public Creature() : base()
		{

			ItemRewards = new List<WeightedItem<ItemEnum>>();

			this.Animator = new AnimationHandler();
			attackProcessor = new AttackProcessor(this);

			collisions.Reset();

			Hitboxes = new List<Rect>();

			spriteScale = 1.0f;
			spriteRotation = 0.0f;

			// spritePosition and startingPosition copy Position as it stands after the base
			// constructor has run.
			spritePosition = Position;

			this.startingHP = this.HP = 3;
			this.STM = maxSTM;
			startingPosition = Position;


			stateGen = CreatureStateGen.alive;

			NoCollisions = false;

			if (outline == null)
			{
				outline = new OutlineGlow();
				outline.Initialize(this, Color.White, 100, false, 1, 255, 0);
				
			}
			outline.DisablePulsing(true);
			outline.DisableGlow(false);
			Velocity.Y = 0.001f;
			Velocity.X = 0.001f;
			redden = 0;

			// Taken from the freshly created animator; Draw fetches it again every frame.
			this.texture = Animator.GetTexture();
		}


		/// <summary>
		/// Sets only position, size and the alive state. The animator, attack processor, outline,
		/// hitbox list and reward list built by the parameterless constructor stay unset here.
		/// </summary>
		public Creature(Vector2 pos, int w, int h)
		{
			Position = pos;
			Width = w;
			Height = h;
			stateGen = CreatureStateGen.alive;
		}

		/// <summary>
		/// The ground test runs only when falling, standing still or on a slope; rising always
		/// counts as airborne. For example, with Velocity.Y = -3, airTime goes up by one and the
		/// ceiling is checked. Wall tests run only when no wall flag is already set.
		/// </summary>
		protected virtual void CheckCollisions()
		{

			if (Velocity.Y >= 0 || collisions.onSlope)
			{
				if (Colliders.Collision.Grounded(worldCollider, Velocity, dropDown, waterWalker))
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
				collisions.airTime += 1;
			}

			if (!collisions.onRight && !collisions.onLeft)
			{
				Colliders.Collision.GetWallCollisions(this, false);
			}

			if (Velocity.Y <= 0 || collisions.onSlope)
			{
				collisions.onCeiling = Colliders.Collision.HitCeiling(this);
			}
		}

		/// <summary>
		/// hidden is reapplied from starthidden before the dontReset check, so hidden creatures
		/// hide again even when the rest of their state is kept.
		/// </summary>
		public virtual void Reset()
		{

			if (starthidden)
			{
				this.hidden = true;
			}

			if (!dontReset)
			{
				drawColor = Color.White;
				// Setting cleanPos, oldPosition and Position together stops the stuck detection
				// from seeing a move on the first frame after the reset.
				cleanPos = oldPosition = this.Position = startingPosition;
				facingRight = startFacingRight;
				this.HP = startingHP;
				this.STM = maxSTM;
				Remove = false;
				this.Velocity = pushVector = Vector2.Zero;
				deathvanishTime = dvanishTimeMax;
				stateGen = CreatureStateGen.alive;
				this.NoCollisions = false;
				// Switches to the idle animation only if the animator has one cached; otherwise
				// the current animation stays.
				if (Animator.AnimationCache.ContainsKey("idle"))
				{
					Animator.SetAnimation("idle");
				}
				
				hurt = 0;
				stun = 0;
				stateFight = CreatureStateFight.none;
				redden = 0;
				t = 0;
			}
		}



		/// <summary>
		/// The base class grants no protection. TakeDamage(Attack) consults this only for fudge
		/// attacks built by FudgeHit.
		/// </summary>
		public virtual bool CheckSpecialProtection(bool IsBlock, Attack atk, Creature attacker) { return false; }


		/// <summary>
		/// Die uses this result to choose between the dead and dying states.
		/// </summary>
		protected virtual bool CheckIfFinallyDead()
		{
			return this.HP <= 0;
		}

		public override void Update()
		{

			t++;
			// This runs before the StunBreak test below, so that test sees this frame's value.
			invisFrames--;

			if (dropDownTimer > 0)
			{
				dropDownTimer--;
			}
			else
			{
				dropDown = false;
			}

			// moveTime counts consecutive frames with horizontal velocity; both other branches
			// reset it to 0.
			if (Velocity.X != 0)
			{
				moveTime++;
			}
			else if (collisions.onLeft || collisions.onRight)
			{
				moveTime = 0;
			}
			else
			{
				moveTime = 0;
			}

			if (invisFrames <= 5 && StunBreak)
			{
				StunBreak = false;
			}

			//sameposition check
			if (!NoCollisions)
			{

				// Exact equality is used, so a sub-pixel move of any size resets the counter.
				if (Position == oldPosition)
				{
					inSamePos++;
				}
				else
				{
					inSamePos = 0;
				}

				//push to ground if possible
				if (getAirTime > 0 && inSamePos > 1 && !attackProcessor.Active)
				{

					// When the creature is airborne, has not moved for more than one frame and no
					// attack is running, it is shunted above ground. It is then lifted 1 px, with
					// oldPosition set to match.
					Colliders.Collision.ShuntAboveGround(this);

					Position.Y = oldPosition.Y = Position.Y - 1;
					inSamePos = 0;
				}
				else if (inSamePos > 2)
				{

					//SHIFT PLAYER SLIGHTLY (1px  in each direction) 
					Rect temp = Colliders.Collision.MakeCopyOfRect(this.worldCollider);
					// Shrinks the copy by 1 px on each side so that merely touching a surface is
					// not counted; only real overlap sends the creature back. For example, a 16x32
					// collider becomes 14x30, offset by (1, 1).
					temp.setOffset(1, 1);
					temp.setWidth = temp.getWidth - 2;
					temp.setHeight = temp.getHeight - 2;

					Vector2 oldpos = new Vector2();

					if (Colliders.Collision.CollisionWithGround(temp, oldpos))
					{
						// Snaps Position and oldPosition back to the last clean position while
						// inSamePos is left as it is.
						this.Position = this.oldPosition = oldpos = this.cleanPos;    //back in time
					}
					else
					{
						inSamePos = 0;
					}
				}
			}
			// The hitboxes are rebuilt last so they follow the position reached after the stuck
			// corrections above.
			CheckWater();
			outline.Update();
			lightSource.UpdateLight();
			StaminaRegen();
			oldHP = HP;
			SetHitboxes();
		}


		/// <summary>
		/// All flags are cleared first. Only the first overlapping Water body in the current room
		/// is used, because the loop stops there.
		/// </summary>
		protected virtual void CheckWater()
		{
			inWater = false;
			waterfall = false;
			fullyUnderwater = false;
			inMagma = false;

			foreach (Water water in RoomManager.instance.currentRoom.extraObjects.OfType<Water>())
			{
				if (Collision.Between(water.Collider, this.worldCollider))
				{
					if(water.liqType == LiquidType.water)
						ClearStatus(Status.Burn);
					if (water.liqType == LiquidType.magma)
						inMagma = true;

					inWater = true;

					if (water.Waterfall)
					{
						waterfall = true;
					}

					// Y grows downward, so this checks that the creature's top is more than 4 px
					// below the surface. For example, a surface top of 100 and a creature top of
					// 110 gives 106 > 100, so the creature is fully underwater. Waterfalls never
					// count.
					if (!waterfall && worldCollider.getTop - 4 > water.Collider.getTop)
					{
						fullyUnderwater = true;
					}

					break;
				}
			}

			// inMagma is only set in the same pass that sets inWater, so the inWater tests in this
			// branch always take their first option. The burn damage is 0.04 per Update. It is
			// passed as chip while HP is above 0.1, which skips TookHit, and it is blocked during
			// invisibility frames.
			if (inMagma)
			{

				AddStatus(Status.Burn, 180);
				TakeDamage(0.04f, AttackElement.Fire, HP > 0.1f, false);

				waterGravityMultiplier = inWater ? 0.1f : 1f;
				waterSpeedMultiplier = inWater ? fullyUnderwater ? 0.22f : 0.66f : 1f;
				waterJumpMultiplier = inWater ? 0.22f : 1f;
			}
			else
			{
				waterGravityMultiplier = inWater ? 0.25f : 1f;
				waterSpeedMultiplier = inWater ? 0.66f : 1f;
				waterJumpMultiplier = inWater ? 0.66f : 1f;
				// A waterfall replaces the plain-water values.
				if(waterfall)
				{
					waterGravityMultiplier = 1.25f;
					waterSpeedMultiplier = 0.77f;
					waterJumpMultiplier = 0.85f;
				}
			}
		}


		/// <summary>
		/// Converts the per-second rate into a per-call amount and caps the result at maxSTM. For
		/// example, 30 per second gives 0.5 per Update.
		/// </summary>
		void StaminaRegen()
		{
			float amount = STM_RegenPerSecond / 60f;

			if (STM + amount > maxSTM)
			{
				STM = maxSTM;
			}
			else
			{
				STM += amount;
			}
		}

		/// <summary>
		/// Clamps the result to the range 0 to maxSTM, so large gains or costs saturate.
		/// </summary>
		public void ChangeStamina(float amount)
		{
			STM += amount;

			if (STM > maxSTM) STM = maxSTM;
			else if (STM < 0) STM = 0;
		}

		/// <summary>
		/// Fires only in the game state, for a creature that was updated this frame, on frames
		/// where t is a multiple of doAfterImageEveryXFrame. With 3, images spawn at t = 3, 6, 9
		/// and so on.
		/// </summary>
		protected virtual void AfterImages()
		{
			if (this.doAfterImage && !didAfterImageThisFrame && GameManager.GameState == GameStatus.game && this.updatedThisFrame)
			{
				if (t % doAfterImageEveryXFrame == 0)
				{
					didAfterImageThisFrame = true;
					AfterImage.CreateNewAfterImage(this.afterImageColor, this.texture, this.Position, !this.facingRight, this.GetSpriteOrigin(), this.Animator.GetTextureRectangle(), this.afterImageFadeStartSeconds, this.afterImageFadeTime);
				}
			}
		}

		/// <summary>
		/// During hit-stop the animation freezes on its current frame.
		/// </summary>
		protected virtual void UpdateAnimations()
		{
			if (this.hitStop <= 0)
				this.Animator.Animate();
		}

		protected virtual void ProcessAttacks()
		{
			if (this.hitStop <= 0)
			{
				attackProcessor.Process(Animator);
			}
		}

		/// <summary>
		/// Status effects are ticked first, then the flag and counter bookkeeping runs, and queued
		/// knockback is handled last.
		/// </summary>
		protected void ProcessStates()
		{

			UpdateStatusEffects();

			didAfterImageThisFrame = false;

			if(ignoreCreaturePushVal <= 0)
			{
				ignoreCreaturePushing = false;
			}
			else
			{
				ignoreCreaturePushing = true;
				this.ignoreCreaturePushVal--;
			}
			
			//Lockdown... Stop the player from doing anything
			if (this.stun > 0 || this.ignoreSpeedLimits || this.attackProcessor.IsMovementLocked() || charLockdownFrames > 0 || this.hitStop > 0
				|| this.attackProcessor.Grappling || attackProcessor.Grappled)
			{
				this.charLock = true;
			}
			else
			{
				this.charLock = false;
			}

			if (stun > 0)
				stun--;

				// This decay is not governed by the stun check above: stunAccumulation drops by
				// one on every even value of t.
				if (t % 2 == 0)
				{
					if (stunAccumulation > 0)
					{
						stunAccumulation--;
					}
				}

			if (hurt > 0)
				hurt--;

			if (this.turncloak > 0)
				this.turncloak--;

			
			// Keeps at least 2 hurt frames, and so the red tint, for as long as the creature is
			// grappled.
			if (this.attackProcessor.Grappled && this.hurt <= 2)
				this.hurt = 2;

			if (charLockdownFrames > 0)
				charLockdownFrames--;

			if (this.shakeval > 0)
				this.shakeval--;
			if (this.shakeval < 0)
				this.shakeval = 0;

			if (hitStop > 0)
			{
				hitStop--;
			}

			// constantPush lasts as long as its timer. When the timer reaches 0 the push is zeroed
			// here and Move stops adding it.
			if (constantPushTimer > 0)
			{
				constantPushTimer--;
			}
			else
			{
				constantPush = Vector2.Zero;
			}

			if (this.stateGen == CreatureStateGen.dead || this.stateGen == CreatureStateGen.dying)
			{
				SuspendMovementAndAttacks = true;
				this.charLock = true;
			}

            // When the game is not paused, this clears the suspension set just above for dying or
            // dead creatures. ProcessKnockback below can set it again.
            if(GameManager.pause)
            {
                SuspendMovementAndAttacks = true;
                stateMove = CreatureStateMove.stand;
            }
            else
            {
                SuspendMovementAndAttacks = false;
            }

			// Keeps decrementing even while ignoreSpeedLimits is off; the check below pins it back
			// to 0.
			ignoreSpeedLimitTimer--;

			if(ignoreSpeedLimitTimer <= 45)
			{
				if(collisions.onLeft || collisions.onRight || getAirTime <= 0 || ignoreSpeedLimitTimer <= 0)
				{
					ignoreSpeedLimits = false;
					ignoreSpeedLimitTimer = 0;
				}
			}

			this.ProcessKnockback();
		}

		/// <summary>
		/// Replaces any knockback still waiting instead of adding to it.
		/// </summary>
		public virtual void QueueKnockback(Vector2 kn)
		{
			this.queuedKnockback = kn;
		}

		/// <summary>
		/// For example, after Knockback sets 13 on the ground, movement stays locked for 14 calls.
		/// While the creature is airborne, each call resets the counter to 6 first, so the lock
		/// holds until it lands and the count runs down.
		/// </summary>
		protected virtual void ProcessKnockback()
		{
			if (this.knockback >= 0)
			{
				if (collisions.airTime > 0)
				{
					this.knockback = 6;
				}
				this.knockback--;
				this.charLock = true;
				this.SuspendMovementAndAttacks = true;
			}
			if(queuedKnockback != new Vector2(0,0) && hitStop <= 0)
			{
				Knockback(queuedKnockback);
				queuedKnockback = Vector2.Zero;
			}
		}

		/// <summary>
		/// The base class prepares no attack, so CheckAttacks only does its cleanup steps.
		/// </summary>
		protected virtual void CheckMovelist(out Attack preparedAttack)
		{
			preparedAttack = null;
		}

		/// <summary>
		/// Pushes from the same frame add up; Move adds the total to Velocity once and zeroes it.
		/// </summary>
		public void Push(Vector2 push)
		{
			this.pushVector += push;
		}


		/// <summary>
		/// Frame hitboxes are centres relative to the frame origin and are placed against the
		/// collider's bottom centre. For example, with Position (100, 200), size 16x32, origin (20,
		/// 40) and a 10x8 box centred at (30, 25), the box lands at (113, 213), or at (93, 213)
		/// when mirrored. With no current animation, the previous list is kept.
		/// </summary>
		public virtual void SetHitboxes()
		{
			if (Animator.currentAnim != null)
			{
				int originX = Animator.GetFrame().Origin_X;
				int originY = Animator.GetFrame().Origin_Y;

				int DifferentFacing = facingRight == spriteOrientationRight ? 0 : 1;

				Hitboxes.Clear();

				if (DifferentFacing == 0)
				{
					foreach (Rect hitbox in Animator.GetFrame().hitboxes)
					{
						Hitboxes.Add(new Rect(hitbox.getData, (int)this.Position.X + hitbox.getX - originX - hitbox.getWidth / 2 + Width / 2,
													 (int)this.Position.Y + hitbox.getY - hitbox.getHeight / 2 - originY + this.Height, 
													 hitbox.getWidth, hitbox.getHeight, 0));
					}
				}
				else
				{
					foreach (Rect hitbox in Animator.GetFrame().hitboxes)
					{
						Hitboxes.Add(new Rect(hitbox.getData, (int)this.Position.X - hitbox.getX + originX - hitbox.getWidth / 2 + Width / 2,
													 (int)this.Position.Y + hitbox.getY - hitbox.getHeight / 2 - originY + this.Height, 
													 hitbox.getWidth, hitbox.getHeight, 0));
					}
				}
			}
		}

		/// <summary>
		/// A push with nonzero X turns the creature to face where the push came from. The current
		/// attack is ended, and at least 2 frames of hurt and flash are set.
		/// </summary>
		public virtual void Knockback(Vector2 PushAmount)
		{
			if (PushAmount.X != 0)
				this.facingRight = PushAmount.X < 0;

			this.Velocity = Vector2.Zero;
			attackProcessor.EndAttack(true);
			hurt = hurt <= 2 ? 2 : hurt;
			hyperArmourFlash = hyperArmourFlash > 2 ? hyperArmourFlash : 2;
			// The length of the sliding push comes from the vertical force. For example,
			// PushAmount.Y = -6 gives (150 + 0.5) / 6, which is 25 frames.
			int attackPushFrames = (int)((25 * Math.Abs(PushAmount.Y) + 0.5f) / 6);
			Push(PushAmount);
			// Uses the accumulated pushVector, including earlier pushes from the same frame. An X
			// push of 4 alone keeps adding 1.2 per frame for those frames.
			this.SetConstantPush(new Vector2(pushVector.X * 0.30f, 0), attackPushFrames);
			knockback = 13;
		}

		public virtual void DrawAlpha(SpriteBatch spriteBatch)
		{
		}

		public override void Draw(SpriteBatch spriteBatch)
		{

			// Creatures that were not updated are skipped, except while super_move_pause is 0 or
			// more.
			if (!this.updatedThisFrame && GameManager.instance.super_move_pause < 0)
			{
				return;
			}

			if (hyperArmourFlash > 0)
				hyperArmourFlash--;

			//Re-Init to prevent nullpointer
			texture = Animator.GetTexture();

			// Keeps the real colour, because the hidden fade below changes drawColor only for this
			// draw; it is restored at the end.
			Color temp = drawColor;

			if (hidden)
			{
				// For example, alpha 255 with a SecretAlpha of 0.75 gives 255 - 191.25, which the
				// byte cast truncates to 63.
				drawColor.A = (byte)(drawColor.A - drawColor.A * RoomManager.instance.currentRoom.SecretAlpha);
			}

			if (this.texture != null)
			{

				SpriteEffects spriteEffects = (facingRight == spriteOrientationRight) ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
				float cartoonZ = MathHelper.Clamp(drawZ + 0.001f, 0, 1);

				// Must run before the draw calls, because it sets the spritePosition and
				// spriteOrigin they use.
				HandleFacingSprite();

				if (!this.hideCreature)
				{

					if (stateGen == CreatureStateGen.alive)
					{
						this.outline.Draw(spriteBatch);

						if (drawColor.A > 0)
						{
							Color drawCol = drawColor;

							// Only one tint applies, in priority order: hyper-armour flash, then
							// hurt, then stun.
							if (this.hyperArmourFlash > 0)
							{
								drawCol = Color.DarkBlue;
							}
							else if (this.hurt > 0)
							{
								drawCol = Color.Red;
							}
							else if (this.stun > 0)
							{
								drawCol = Color.Yellow;
							}

							if (this.invisFrames > 3)
							{
								drawCol.A = (byte)(drawCol.A / 2);

							}

							// Built from drawColor rather than drawCol, so reddening replaces the
							// tints above; XNA clamps each channel into range. For example, redden
							// 0.5 scales red by 1.5 and green and blue by 0.5.
							if (this.redden > 0)
							{
								redden = FunctionDump.Clamp(0, redden, 1);

								drawCol = new Color(drawColor.ToVector4() * new Vector4(1 + redden, 1 - redden, 1 - redden, 1));
							}

							// Cartoon outline: four black copies offset 1px left, right, up and
							// down, just behind the sprite's depth, so they show as its edge.
							if(!GameManager.instance.lowQ && GameManager.CartoonLook)
							{
								Vector2 cartoonPos = this.spritePosition;
								Color boarder = new Color(Color.Black, drawCol.A);
								
								cartoonPos.X -= 1;
								spriteBatch.Draw(texture, cartoonPos, new Rectangle?(this.Animator.GetTextureRectangle()), boarder, spriteRotation, spriteOrigin, spriteScale, spriteEffects, cartoonZ);

								cartoonPos.X += 2;
								spriteBatch.Draw(texture, cartoonPos, new Rectangle?(this.Animator.GetTextureRectangle()), boarder, spriteRotation, spriteOrigin, spriteScale, spriteEffects, cartoonZ);

								cartoonPos.X -= 1;

								cartoonPos.Y -= 1;
								spriteBatch.Draw(texture, cartoonPos, new Rectangle?(this.Animator.GetTextureRectangle()), boarder, spriteRotation, spriteOrigin, spriteScale, spriteEffects, cartoonZ);

								cartoonPos.Y += 2;
								spriteBatch.Draw(texture, cartoonPos, new Rectangle?(this.Animator.GetTextureRectangle()), boarder, spriteRotation, spriteOrigin, spriteScale, spriteEffects, cartoonZ);
							}

							
							spriteBatch.Draw(texture, this.spritePosition, new Rectangle?(this.Animator.GetTextureRectangle()), drawCol, spriteRotation,
											spriteOrigin, spriteScale, spriteEffects, drawZ);
						}
					}
					else
					{
						// The sprite stays fully opaque until the remaining time drops below a
						// third of the maximum. For example, 10 of 60 frames left gives 0.167 x 3,
						// which is 0.5 alpha. With a maximum of 0 the corpse is never faded.
						float targetalpha = 1f;
						if (this.dvanishTimeMax != 0)
						{
							targetalpha = deathvanishTime / (float)dvanishTimeMax;
							targetalpha = Math.Min(1, targetalpha * 3f);

							if (targetalpha < 0)
							{
								targetalpha = 0;
							}

							if (targetalpha > 1)
							{
								targetalpha = 1;
							}
						}

						if (targetalpha > 0)
						{
                            Color drawCol = new Color(drawColor, targetalpha);

							if (!GameManager.instance.lowQ && GameManager.CartoonLook)
							{
								Vector2 cartoonPos = this.spritePosition;
								Color boarder = new Color(Color.Black, drawCol.A);
								
								cartoonPos.X -= 1;
								spriteBatch.Draw(texture, cartoonPos, new Rectangle?(this.Animator.GetTextureRectangle()), boarder, spriteRotation, spriteOrigin, spriteScale, spriteEffects, cartoonZ);

								cartoonPos.X += 2;
								spriteBatch.Draw(texture, cartoonPos, new Rectangle?(this.Animator.GetTextureRectangle()), boarder, spriteRotation, spriteOrigin, spriteScale, spriteEffects, cartoonZ);

								cartoonPos.X -= 1;

								cartoonPos.Y -= 1;
								spriteBatch.Draw(texture, cartoonPos, new Rectangle?(this.Animator.GetTextureRectangle()), boarder, spriteRotation, spriteOrigin, spriteScale, spriteEffects, cartoonZ);

								cartoonPos.Y += 2;
								spriteBatch.Draw(texture, cartoonPos, new Rectangle?(this.Animator.GetTextureRectangle()), boarder, spriteRotation, spriteOrigin, spriteScale, spriteEffects, cartoonZ);

							}

							spriteBatch.Draw(texture, spritePosition, 
                                new Rectangle?(Animator.GetTextureRectangle()), drawCol, spriteRotation,
								spriteOrigin, spriteScale, spriteEffects, drawZ);
						}
					}
				}

			}


			// After-images and extra drawing run even when the creature is hidden or has no
			// texture.
			AfterImages();

			DrawExtra(spriteBatch);

			if (Debug.showCreatureColliders)
			{
				foreach (Rect r in Hitboxes)
				{
					Debug.DrawBorder(spriteBatch, r, 1, Color.Tomato);
				}
			}

			if (hidden)
			{
				// Alpha is unchanged only when the room's SecretAlpha removed nothing, so the
				// creature is revealed once the secret fade is gone and it is within the camera
				// view.
				if (drawColor.A >= temp.A)
				{
					if (FunctionDump.RectIsInsideCamera(worldCollider, true))
					{
						hidden = false;
					}

				}

				drawColor = temp;
			}
			

		
		}

		protected virtual void DrawExtra(SpriteBatch spriteBatch) { }


		/// <summary>
		/// Skipped entirely while parrying. A new attack starts normally if allowed; otherwise it
		/// starts by cancelling the current attack from the frame that check returns. If neither is
		/// possible, the fight state is set to none.
		/// </summary>
		protected virtual void CheckAttacks()
		{
			if (stateFight != CreatureStateFight.parry)
			{
				Attack preparedAttack = null;
				CheckMovelist(out preparedAttack);
          
				if (preparedAttack != null)
				{
					int FrameToStart = 0;
					if (attackProcessor.CanNormalAttack())
					{
						attackProcessor.InitiateAttack(preparedAttack, Animator);
						this.stateFight = CreatureStateFight.attack;
						HyperArmour = preparedAttack.HyperArmour;
					}
					else if (attackProcessor.CanCancelOutOf(preparedAttack, out FrameToStart))
					{
						attackProcessor.InitiateAttack(preparedAttack, this.Animator, FrameToStart);
						this.stateFight = CreatureStateFight.attack;
						HyperArmour = preparedAttack.HyperArmour;
					}
					else
					{
						this.stateFight = CreatureStateFight.none;
					}
				}
			}



			// The attack's push is picked up only on the single frame that matches its
			// PushOnFrame.
			if (attackProcessor.attack != null && attackProcessor.frames == attackProcessor.attack.PushOnFrame)
			{
				attackPush = attackProcessor.GetPush();
			}


			// Hyper armour and the attack state last only as long as an attack is active.
			if (attackProcessor.attack == null || !attackProcessor.Active)
				HyperArmour = 0;

			if (!attackProcessor.Active || attackProcessor.attack == null)
				stateFight = CreatureStateFight.none;


		}
        
		/// <summary>
		/// Mirrors the origin across the texture rectangle when the facing differs from the
		/// sprite's drawn direction. For example, a 64-wide rectangle with offset (24, 48) and a
		/// 16x32 creature gives origin (16, 16), or (32, 16) when flipped.
		/// </summary>
		protected void HandleFacingSprite()
		{
			if (facingRight != spriteOrientationRight)
			{
				this.spritePosition = this.Position;
				this.spriteOrigin = new Vector2(Animator.GetTextureRectangle().Width - Animator.GetOffset().X
													- Width / 2, Animator.GetOffset().Y - Height);
			}
			else
			{
				this.spritePosition = this.Position;
				this.spriteOrigin = new Vector2(Animator.GetOffset().X - Width + Width / 2, Animator.GetOffset().Y - Height);
			}

			if (shakeval > 0 && GameManager.GameState == GameStatus.game)
			{
					spritePosition.X += RNG.GetF(-2, 2);
			}

			// The offset is added after the shake, so both apply together.
			spritePosition += spriteOffset;
		}

		/// <summary>
		/// Uses the same formula as HandleFacingSprite but has no side effects; AfterImages uses
		/// it.
		/// </summary>
		public Vector2 GetSpriteOrigin()
		{
			if (facingRight != spriteOrientationRight)
			{
				return new Vector2(Animator.GetTextureRectangle().Width - Animator.GetOffset().X - Width / 2, Animator.GetOffset().Y - Height);
			}
			else
			{
				return new Vector2(Animator.GetOffset().X - Width + Width / 2, Animator.GetOffset().Y - Height);
			}
		}

		/// <summary>
		/// Healing is capped at startingHP.
		/// </summary>
		public virtual void Heal(float x)
		{

			this.HP += x;
			if (this.HP > startingHP)
			{
				this.HP = startingHP;
			}
		}

		/// <summary>
		/// Reports only values above 0, so the last locked frame at 0 reads as false.
		/// </summary>
		public bool GetKnockback()
		{
			return this.knockback > 0;
		}

		/// <summary>
		/// Repeated calls do nothing once the creature is dying or dead. Invisibility and flash
		/// frames are cleared, and rewards drop for every creature type.
		/// </summary>
		public virtual void Die()
		{
			if (stateGen == CreatureStateGen.dead || stateGen == CreatureStateGen.dying)
				return;

			if (CheckIfFinallyDead())
			{
				stateGen = CreatureStateGen.dead;
			}
			else
			{
				stateGen = CreatureStateGen.dying;
			}

			invisFrames = hyperArmourFlash = 0;

			Rewards();

			// Only creatures that are not the player, props or attacks are recorded, and each Name
			// is added once. The kill counter is raised only if CountsAsKill is set.
			if (type != CreatureType.player)
			{
				if (type != CreatureType.prop && type != CreatureType.attack)
				{
					if (!GameManager.KilledEnemies.Contains(this.Name))
					{
						GameManager.KilledEnemies.Add(this.Name);
					}
					if (CountsAsKill)
					{
						GameManager.EnemyKilled();
					}
				}
			}

		}

		/// <summary>
		/// Heal drops are more likely when the player is low on health; if health is fine, stamina
		/// drops are more likely when stamina is low. For example, at 40% health healthChance is
		/// 0.6, and at full health with 20% stamina staminaChance is 1 - 0.4, which is 0.6. Any
		/// chance left at 0 becomes 0.05.
		/// </summary>
		protected virtual void Rewards()
		{
			for(int i = 0; i < fixedGold; i++)
			{
				Pickup.ThrowPickup(PickupT.Coin, worldCollider.getCenter, 32);
			}

			float healthPC = GameManager.GetPlayer().HP / GameManager.GetPlayer().maxHP;
			float esPC = GameManager.GetPlayer().STM / GameManager.GetPlayer().maxSTM;
			float healthChance = 0f;
			float staminaChance = 0f;
			if (healthPC < 0.66f)
			{
				healthChance = 1f - healthPC;
			}
			else if (esPC < 0.33f)
			{
				staminaChance = 1f - esPC * 2f;
			}
			if (healthChance <= 0f)
			{
				healthChance = 0.05f;
			}
			if (staminaChance <= 0f)
			{
				staminaChance = 0.05f;
			}
			// Each roll tries health first, then stamina with a fresh random number, and otherwise
			// throws a coin.
			for (int i = 0; i < this.rewardValue; i++)
			{
				if (RNG.GetF(0f, 1f) <= healthChance)
				{
					int hpDrops = RNG.GetI(3, 6);
					for (int h = 0; h < hpDrops; h++)
					{
						GameManager.AddExtraObject(new TailPickup(worldCollider.getCenter + new Vector2(RNG.GetF(-16, 16), RNG.GetF(-16, 16)), new Color(212, 14, 0, 255), new Color(64, 13, 17, 50), delegate(Player ptr)
						{
							ptr.Heal(0.2f);
							AudioManager.PlaySound("PickupHP", RNG.GetF(0.3f, 0.4f), RNG.GetF(-0.15f, 0.15f));
						}, RNG.GetF(0.1f, 1f), 64, -1, 30, 0.001f, 0.5f));
					}
				}
				else if (RNG.GetF(0f, 1f) <= staminaChance)
				{
					int hpDrops = RNG.GetI(3, 6);
					for (int h = 0; h < hpDrops; h++)
					{
						GameManager.AddExtraObject(new TailPickup(worldCollider.getCenter + new Vector2(RNG.GetF(-16, 16), RNG.GetF(-16, 16)), new Color(64, 224, 208, 255), new Color(51, 65, 64, 50), delegate(Player ptr)
						{
							ptr.ChangeStamina(2f);
							AudioManager.PlaySound("PickupES", RNG.GetF(0.3f, 0.4f), RNG.GetF(-0.15f, 0.15f));
						}, RNG.GetF(0.1f, 1f), 64, -1, 30, 0.001f, 0.5f));
					}
				}
				else
				{
					Pickup.ThrowPickup(PickupT.Coin, worldCollider.getCenter, 32);
				}
			}
			if (RNG.OneChanceIn(this.ItemChanceToGet))
			{
				if (this.ItemRewards.Count > 0)
				{
					WeightedItem<ItemEnum> itemReward = WeightedItem<ItemEnum>.LoopWeightedItem(this.ItemRewards);
					if (itemReward != null)
					{
						// Rolls that land on None or Exit drop nothing.
						if (itemReward.Item != ItemEnum.None && itemReward.Item != ItemEnum.Exit)
						{
							Pickup.ThrowPickupItem(itemReward.Item, worldCollider.getCenter, 32);
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears every source of push, but knockback set to 0 still locks for one more
		/// ProcessKnockback frame.
		/// </summary>
		public void ResetKnockback()
		{
			this.SetConstantPush(Vector2.Zero, 0);
			this.attackPush = 0;
			this.knockback = 0;
			constantPushTimer = 0;
			constantPush = Vector2.Zero;
			pushVector = Vector2.Zero;
			queuedKnockback = Vector2.Zero;
		}

		protected virtual void ResetBlocking()
		{

		}

		protected virtual void BreakGuard()
		{

		}

		public virtual void DealtDamageTo(Creature defender)
        {
            
        }

		/// <summary>
		/// Fudge attacks can be stopped by CheckSpecialProtection. Nothing happens during
		/// invisibility frames or once the creature is dying or dead, and a grapple the creature is
		/// performing is released first.
		/// </summary>
		public virtual void TakeDamage(Attack atk, bool right, AFlag flags)
		{
			if (atk == null)
				return;

			if (atk.fudge && this.CheckSpecialProtection(false, atk, null))
			{
				return;
			}

			if (invisFrames < 1 && this.stateGen != CreatureStateGen.dead 
				&& this.stateGen != CreatureStateGen.dying)
			{
				GotHitBy = atk;

				if (attackProcessor.attack != null && attackProcessor.Grappling)
				{
					attackProcessor.GrappleDuration = 0;
					attackProcessor.UnsetGrapple(attackProcessor.attack);
				}

				// Critical hits scale damage by DamageResistance and reduce hyper armour by base
				// damage only. Other hits apply the full damage and additional damage, unscaled,
				// to both HP and armour.
				if (FunctionDump.Contains(flags, AFlag.critical))
				{
					HP -= (atk.Damage + atk.AdditionalDamage) * DamageResistance;
					HyperArmour -= atk.Damage * DamageResistance;
				}
				else
				{
					HP -= atk.Damage + atk.AdditionalDamage;
					HyperArmour -= atk.Damage + atk.AdditionalDamage;
				}


				if (!FunctionDump.Contains(flags, AFlag.no_push)) 
				{
					if (right)
					{
						this.Push(new Vector2(atk.EnemyPush.X, 0));
					}
					else
					{
						this.Push(new Vector2(-atk.EnemyPush.X, 0));
					}
				}

				// The element picks the status and its random duration; elements without a case
				// here give no status.
				if (RNG.OneChanceIn(atk.GiveStatusOneChanceIn))
				{
					switch (atk.AtkElement)
					{
						case AttackElement.Poison:
							this.AddStatus(Status.Poison, RNG.GetI(360, 450));
							break;
						case AttackElement.Fire:
							this.AddStatus(Status.Burn, RNG.GetI(180, 300));
							break;
						case AttackElement.Paralyze:
							this.AddStatus(Status.Paralyzed, RNG.GetI(45, 75));
							break;
						case AttackElement.Curse:
							this.AddStatus(Status.Curse, RNG.GetI(270, 360));
							break;
						case AttackElement.Weakness:
							this.AddStatus(Status.Weakness, RNG.GetI(270, 360));
							break;
						case AttackElement.Bleed:
							this.AddStatus(Status.Bleed, RNG.GetI(360, 450));
							break;
					}
				}

				if (this.HP < 0) this.HP = 0;

				// Die runs before stun and knockback are processed, so the rest of this hit still
				// applies to the dying creature.
				if (this.HP <= 0)
				{
					this.Die();
				}

				// For example, a stun value of 20 with DamageResistance 0.5 gives stunPush 10. If
				// stunResistance is 12, a normal hit does not stun, while a critical hit still
				// adds 20 to stunAccumulation and sets stun to 10.
				int stunPush = (int)(atk.StunValue * DamageResistance);
				int critStunPush = atk.StunValue;

				if (FunctionDump.Contains(flags, AFlag.guardbreaker))
				{
					this.BreakGuard();
				}

				this.invisFrames = atk.InvicibilityFrames;

				if (atk.MakeEnemyFly && this.stateFight != CreatureStateFight.parry)
				{
					this.Knockback(new Vector2(right ? atk.EnemyPush.X : -atk.EnemyPush.X, atk.EnemyPush.Y));
				}
				// A guard-breaking hit sets hurt even through hyper armour. However, the attack is
				// ended only when armour is at 0 or below and the current attack is not flagged
				// uninterruptable.
				if (HyperArmour <= 0 || FunctionDump.Contains(flags,AFlag.guardbreaker))
				{
					if (!FunctionDump.Contains(flags, AFlag.critical))
					{
						this.hurt = 10;

						if (stunPush >= stunResistance)
						{
							this.stunAccumulation += stunPush;

							if (stunPush > stun) stun = stunPush;
							if (stun > 0 && HyperArmour <= 0 && !FunctionDump.Contains(attackProcessor.GetFlags(AFlag.empty), AFlag.uninterruptable))
								this.attackProcessor.EndAttack(true);
						}
					}
					else
					{
						this.hurt = 10;

						this.stunAccumulation += critStunPush;

						if (stunPush > stun) stun = stunPush;
						if (stun > 0 && HyperArmour <= 0 && !FunctionDump.Contains(attackProcessor.GetFlags(AFlag.empty), AFlag.uninterruptable))
							this.attackProcessor.EndAttack(true);
					}
				}
				else
				{
					hyperArmourFlash = 8;
				}

				this.TookHit(atk.Damage > 0);

			}
		}

		/// <summary>
		/// A hit of zero or less only stuns for one frame when there is no armour. A positive hit
		/// lowers HP, pushes 1 unit away, and gives 10 invisibility frames.
		/// </summary>
		public virtual void TakeDamage(float damage, bool right, AFlag flags)
		{
			this.GotHitBy = null;
			if (invisFrames < 1 && this.stateGen != CreatureStateGen.dead 
				&& this.stateGen != CreatureStateGen.dying)
			{
				if (attackProcessor.attack != null && attackProcessor.Grappling)
				{
					attackProcessor.GrappleDuration = 0;
					attackProcessor.UnsetGrapple(attackProcessor.attack);
				}


				if(damage <= 0)
				{
					if(HyperArmour <= 0)
					{
						stun = 1;
					}
				}
				else
				{
					this.HP -= damage;

					if (this.HP < 0) this.HP = 0;

					if (this.HP <= 0)
					{
						this.Die();
					}

					if (right)
					{
						this.Push(new Vector2(1, 0));
					}
					else
					{
						this.Push(new Vector2(-1, 0));
					}
					invisFrames = 10;
					if (HyperArmour <= 0)
						this.hurt = minHurt;
				}

				this.TookHit(damage > 0);
			}
		}

		public virtual void DefenderBlocked(bool perfect)
        {

        }
		/// <summary>
		/// Sets a 3-frame stun only if the creature has no hyper armour and is not already stunned.
		/// </summary>
		public virtual void BlockedAttack(bool perfect)
		{
			if (HyperArmour <= 0)
			{
				if (stun <= 0)
					this.stun = 3;
			}

			this.TookHit(false);
		}

		/// <summary>
		/// Applies 20% of the scaled damage, ignores invisibility frames, and floors HP at 0.1, so
		/// chip damage alone never kills. For example, 5 damage at resistance 1 removes 1 HP.
		/// TookHit runs even for dying or dead creatures.
		/// </summary>
		public void TakeChipDamage(Attack atk, bool right)
		{
			GotHitBy = atk;

			if (this.stateGen != CreatureStateGen.dead && this.stateGen != CreatureStateGen.dying)
			{

				if (atk.Damage > 0)
				{
					this.HP -= (atk.Damage + atk.AdditionalDamage) * DamageResistance * 0.20f;
								
				}

				if (this.HP < 0.1f) this.HP = 0.1f;
			}
			this.TookHit(atk.Damage > 0);
		}

		public virtual void Terminate()
		{
			this.Remove = true;
		}

		/// <summary>
		/// Skips hits when HP is already 0 or during invisibility frames unless ignoreInvis is set.
		/// It does not check the dying state, and only positive damage is applied. chip suppresses
		/// TookHit.
		/// </summary>
		public void TakeDamage(float dmg, AttackElement ele, bool chip = false, bool ignoreInvis = false)
		{
			if (this.HP <= 0 || (invisFrames > 0 && !ignoreInvis))
				return;

			if (dmg > 0)
				this.HP -= dmg;

			if (this.HP < 0) this.HP = 0;

			if (this.HP <= 0)
			{
				this.Die();
			}
			GotHitBy = null;
			if (!chip)
			{
				this.TookHit(true);
			}
		}

		protected virtual void HandleAnimStates()
		{

		}

		public virtual void TookHit(bool damage = false)
		{
			this.HandleAnimStates();
		}


		/// <summary>
		/// Dropable-platform state is re-tested only when the creature was already on one or can
		/// walk on water. Wall and ceiling flags are cleared so the movement routines can set them
		/// again.
		/// </summary>
		protected virtual void Move()
		{

			this.collisions.onWater = false;

			this.collisions.onDropableOld = this.collisions.onDropable;

			if (collisions.onDropable || waterWalker)
			{
				this.collisions.onDropable = Colliders.Collision.StandingOnDropablePlatform(this) &&
					!Colliders.Collision.Grounded(this.worldCollider, Velocity, dropDown, false);
			}

			this.collisions.onCeiling = false;
			this.collisions.onLeft = false;
			this.collisions.onRight = false;

			this.collisions.onSlopeOld = collisions.onSlope;

			this.Velocity += this.pushVector;
			pushVector = Vector2.Zero;

			// unmoveable zeroes velocity, including the push just added, but constantPush is added
			// afterwards and can still move the creature.
			if (unmoveable)
				Velocity = Vector2.Zero;

			Velocity += constantPush;

			// Movement is resolved only when there is velocity, the creature is airborne, or an
			// update is forced.
			if (Velocity != Vector2.Zero || this.getAirTime > 0 || this.forceUpdate)
			{

				Colliders.Collision.MoveAsFarAsPossible(this, this.Velocity);
				Colliders.Collision.StopMovingIfBlocked(this);
			}
		}

		public uint GetT()
		{
			return t;
		}

		/// <summary>
		/// Move adds this vector on every call until ProcessStates runs the timer down to 0 and
		/// zeroes it.
		/// </summary>
		public void SetConstantPush(Vector2 constant, int constantTime)
		{
			this.constantPush = constant;
			this.constantPushTimer = constantTime;
		}

		public virtual bool CheckForceParry(Creature attacker)
		{
			return false;
		}

		/// <summary>
		/// Builds a bare Attack marked as fudge and applies it through TakeDamage. Blood, sparks,
		/// sound, TookHit and hit-stop follow only if HP actually dropped, so zero damage or
		/// special protection produces no effects.
		/// </summary>
		public void FudgeHit(float dmg, int stunv, ushort iframe, AttackElement atkElement, int hitsprk, Vector2 pos, bool facingR, int shaked, int freezef, AFlag flags)
		{
			if (invisFrames <= 0)
			{
				Attack atk = new Attack();
				atk.Damage = dmg;
				atk.StunValue = stunv;
				atk.InvicibilityFrames = iframe;
				atk.fudge = true;
				float hpTemp = HP;
				TakeDamage(atk, facingR, flags);

				if (HP < hpTemp)
				{
					int varSplat = RNG.GetI(1,3);
					if (this.bleeds)
					{
						if (!FunctionDump.Contains(flags, AFlag.no_blood))
							Splatter.FormSimpleSplatter(varSplat, pos, facingR, 0);
					}
					if (hitSparks)
					{
						Hitspark.CreateHitspark(hitsprk, pos, facingR, true);
					}
					if (makeHitSound)
					{
						// The player's hurt sound plays for any element other than None. Other
						// creatures pick one of two flesh sounds for Blunt, None or Pierce.
						if (type == CreatureType.player && atkElement != AttackElement.None)
						{
							AudioManager.PlaySound("CharHurt", RNG.GetF(0.4f, 0.6f), RNG.GetF(-0.15f, 0.15f));
						}
						else if (atkElement == AttackElement.Blunt)
						{
							if (RNG.Coinflip())
							{
								AudioManager.PlaySound("HitBluntFlesh1", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f));
							}
							else
							{
								AudioManager.PlaySound("HitBluntFlesh2", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f));
							}
						}
						else if (atkElement == AttackElement.None)
						{
							if (RNG.Coinflip())
							{
								AudioManager.PlaySound("HitSlashFlesh1", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f));
							}
							else
							{
								AudioManager.PlaySound("HitSlashFlesh2", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f));
							}
						}
						else if (atkElement == AttackElement.Pierce)
						{
							if (RNG.Coinflip())
							{
								AudioManager.PlaySound("HitPierceFlesh1", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f));
							}
							else
							{
								AudioManager.PlaySound("HitPierceFlesh2", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f));
							}
						}
					}
					// TookHit runs a second time here, after the call made inside TakeDamage.
					TookHit(dmg > 0);


					if (DontGetShakeFromAttack)
					{
						shakeval = shaked;
					}
					hitStop = freezef;
				}
			}
		}

		/// <summary>
		/// Each effect is updated by index; afterwards every entry whose time is 0 or less is
		/// removed, including those zeroed by the Clear methods.
		/// </summary>
		public void UpdateStatusEffects()
		{
			if (statusEffects.Count > 0)
			{
				for (int i = 0; i < statusEffects.Count; i++)
				{
					statusEffects[i].Update();
				}
				statusEffects.RemoveAll(se => se.time <= 0);
			}
		}

		public void ClearAllStatusEffects()
		{
			for (int i = 0; i < statusEffects.Count; i++)
			{
				statusEffects[i].time = 0;
			}
		}

		/// <summary>
		/// The negative set is Poison, Curse, Weakness, Bleed and Burn, matching HasNegativeStatus;
		/// Paralyzed is not included.
		/// </summary>
		public void ClearNegativeStatusEffects()
		{
			for (int i = 0; i < statusEffects.Count; i++)
			{
				if (statusEffects[i].Status == Status.Poison || statusEffects[i].Status == Status.Curse || statusEffects[i].Status == Status.Weakness
					|| statusEffects[i].Status == Status.Bleed || statusEffects[i].Status == Status.Burn)
				statusEffects[i].time = 0;
			}
		}

		/// <summary>
		/// Only the first matching entry is cleared.
		/// </summary>
		public void ClearStatus(Status status)
		{
			for (int i = 0; i < statusEffects.Count; i++)
			{
				if (statusEffects[i].Status == status)
					{
					statusEffects[i].time = 0;
					break;
					}
			}
		}

		/// <summary>
		/// Ignored for immune or dead creatures. A status already present is not stacked; its time
		/// becomes the longer of the two. For example, an existing 100 with a new 180 gives 180,
		/// while an existing 300 stays 300.
		/// </summary>
		public void AddStatus(Status status, int statusTime)
		{
			if (ImmuneToStatusEffects || HP <= 0)
				return;

			if (StatusEffect.HasStatus(status, this))
			{
				StatusEffect temp = statusEffects.FirstOrDefault(se => se.Status == status);
				temp.time = Math.Max(temp.time, statusTime);
			}
			else
			{
				statusEffects.Add(new StatusEffect(status, statusTime, this));
			}
		}

		/// <summary>
		/// Changes only the first matching entry and floors it at 0; nothing happens if the status
		/// is absent.
		/// </summary>
		public void AdjustStatusTime(Status status, int adjust)
        {
			for (int i = 0; i < statusEffects.Count; i++)
			{
				if (statusEffects[i].Status == status)
				{
					statusEffects[i].time += adjust;
					if (statusEffects[i].time <= 0)
					{
						statusEffects[i].time = 0;
					}
					break;
				}
			}
		}

		public bool HasNegativeStatus()
		{
			
			if (StatusEffect.HasStatus(Status.Poison, this))
				return true;
			if (StatusEffect.HasStatus(Status.Curse, this))
				return true;
			if (StatusEffect.HasStatus(Status.Weakness, this))
				return true;
		    if (StatusEffect.HasStatus(Status.Bleed, this))
				return true;
            if (StatusEffect.HasStatus(Status.Burn, this))
				return true;

			return false;
        }

		public void DebugStatus()
		{
			Console.WriteLine("\nStatus Effects of " + this.Name + ", at Position " + this.Position);
			Console.Write(string.Format("Adrenaline? {0}, ", StatusEffect.HasStatus(Status.Adrenaline, this)));
			Console.Write(string.Format("Berserk? {0}, ", StatusEffect.HasStatus(Status.Berserk, this)));
			Console.Write(string.Format("Bleed? {0}, ", StatusEffect.HasStatus(Status.Bleed, this)));
			Console.Write(string.Format("Burn? {0}, ", StatusEffect.HasStatus(Status.Burn, this)));
			Console.Write(string.Format("Curse? {0}, ", StatusEffect.HasStatus(Status.Curse, this)));
			Console.Write(string.Format("Frozen? {0}, ", StatusEffect.HasStatus(Status.Frozen, this)));
			Console.Write(string.Format("Normal? {0}, ", StatusEffect.HasStatus(Status.Normal, this)));
			Console.Write(string.Format("Paralyzed? {0}, ", StatusEffect.HasStatus(Status.Paralyzed, this)));
			Console.Write(string.Format("Poison? {0}, ", StatusEffect.HasStatus(Status.Poison, this)));
			Console.Write(string.Format("Rage? {0}, ", StatusEffect.HasStatus(Status.Rage, this)));
			Console.Write(string.Format("Vampire? {0}, ", StatusEffect.HasStatus(Status.Vampire, this)));
			Console.Write(string.Format("Weakness? {0}", StatusEffect.HasStatus(Status.Weakness, this)));
			Console.WriteLine("\n");
		}

		public virtual void CreatureSpecificInit()
		{

		}

		public static readonly int hitstopAmount = 4;
	}
}
