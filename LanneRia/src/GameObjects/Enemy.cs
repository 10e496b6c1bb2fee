/*
 * Runs the per-frame behaviour of an enemy creature: it ticks the cooldown timers, decides whether
 * the player is seen, lets the AI hook steer it, then applies movement, gravity and collisions,
 * and finally drives death and the health-bar fade. Update fixes the order: timers, ProcessStates,
 * distances, sight check, AI and attacks (only when able), Move, gravity, collisions,
 * SetVelocityY, animation and then Creature's Update. Enemies that do not respawn are remembered
 * in GameManager.KilledUniqueEnemies under a key of Name, roomID and startingPosition; Die writes
 * this key and Reset reads it. The movement helpers (Patrolling, Standing, Guarding, Attacking)
 * only set horizMove, facing and timers, and Move turns these into motion.
 */
namespace LanneRia.GameObjects
{
	using LanneRia.Colliders;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	
	public class Enemy : Creature
	{
		public Enemy()
		{
		}

		/// <summary>
		/// Forwards to the virtual Init, so any override of Init runs here too.
		/// </summary>
		public Enemy(Vector2 position, int width, int height, float hp = 5f, bool faceRight = true)
		{
			this.Init(position, width, height, hp, faceRight);
		}

		/// <summary>
		/// Upper bound for hpFade; DrawHP divides by it to get the bar's alpha, e.g. hpFade 15
		/// gives a fill alpha of 0.8 × 15/30 = 0.4.
		/// </summary>
		public static float hpFadeMax = 30f;
		protected Creature Player;
		/// <summary>
		/// Compared with the current room in Die to decide whether the death sound plays, and is
		/// part of the unique-kill key.
		/// </summary>
		public byte roomID;
		/// <summary>
		/// When false, a kill is recorded so that Reset keeps this enemy removed.
		/// </summary>
		public bool shouldRespawn;
		protected HorizMove horizMove;
		protected BaseAI baseAI;

		/// <summary>
		/// The random-turn countdown only runs while no attack is active and the pursuit timer is
		/// at or below zero; when it reaches zero, Patrolling, Standing or Guarding schedule a turn
		/// and refill it.
		/// </summary>
		public bool turnRandomly;
		public int turnRandomTimer;
		public int turnRandomTime;

		/// <summary>
		/// Frames of pursuit left; each sighting refills it to playerFollowTime, and
		/// CheckIfCanSeePlayer lowers it by one per frame.
		/// </summary>
		protected float canSeePlayerTimer;
		protected float playerFollowTime;
		protected bool canSeePlayer;
		/// <summary>
		/// canSeePlayer from the previous frame, used to detect the frame on which sight is lost.
		/// </summary>
		protected bool canSeePlayerOld;
		public bool drawHP = true;
		public float distToPlayer;
		public float distToPlayerOnX;
		/// <summary>
		/// Health-bar visibility level, from 0 up to about hpFadeMax, raised near the player and
		/// lowered when far away.
		/// </summary>
		protected float hpFade;
		public List<Creature> playersInVision = new List<Creature>();

		/// <summary>
		/// Frames since the last turn; Patrolling checks for obstacles only at 30 or more, and the
		/// stuck check needs more than 30.
		/// </summary>
		protected int turncooldown;
		protected float attackDistance;
		protected bool canAttack;

		protected int timeBetweenActions;
		protected int timeBetweenActionsTimer;
		protected int timeBetweenAttacks;
		protected int timeBetweenAttacksTimer;
		/// <summary>
		/// Delayed-turn countdown; Update lowers it while it is non-negative and turns the enemy
		/// when it reaches 1.
		/// </summary>
		protected int TimeBeforeTurnAround;

		/// <summary>
		/// Zero means five times the collider width, both in the vision rectangle and in the range
		/// cutoff.
		/// </summary>
		public int visionLength;
		public int visionHeight;

		public int Ambush = -666;

		protected bool alwaysUpdateAI;

		protected bool fieryDeath;
		protected int fieryDeathFires = 10;

		/// <summary>
		/// When true, Move still applies an attack's push but skips Creature's Move.
		/// </summary>
		protected bool dontUseMove;

		/// <summary>
		/// Holds the whole-number part of canSeePlayerTimer as it stood before this frame's sight
		/// check.
		/// </summary>
		protected int oldCanSee;
		/// <summary>
		/// Counts down to zero in Update; Reset clears it.
		/// </summary>
		protected int LastSpotSound;

		/// <summary>
		/// Position and startingPosition are set together, so Guarding's home point and the
		/// unique-kill key use the spawn point. attackDistance is read from worldCollider, which
		/// must already exist here; the action and attack timers start at 0, so a fresh enemy can
		/// act at once.
		/// </summary>
		public virtual void Init(Vector2 position, int width, int height, float hp = 1f, bool faceRight = true)
		{
			this.Name = "Enemy";
			this.collisions.Reset();
			this.Position = this.startingPosition = position;
			this.Width = width;
			this.Height = height;
			this.HP = this.startingHP = hp;
			this.facingRight = faceRight;
			this.startFacingRight = this.facingRight;
			this.drawColor = Color.White;
			this.stunThreshold = 10;
			this.stunCap = 50;
			this.deathvanishTime = this.dvanishTimeMax = 190;
			this.gameobjType = GOType.monster;
			this.Player = GameManager.GetPlayer();
			this.attackDistance = this.worldCollider.getWidth;
			this.timeBetweenActions = 30;
			this.timeBetweenActionsTimer = 0;
			this.timeBetweenAttacks = 30;
			this.timeBetweenAttacksTimer = 0;
		}

		/// <summary>
		/// Setting both turnRandomTime and turnRandomTimer makes the first random turn come after
		/// randomTurningTimer frames of countdown, 180 by default. The outline is built only once,
		/// with its glow off until OutlineGlowing turns it on; Update relies on it being non-null.
		/// </summary>
		public void SetupAI(BaseAI ai, bool randomTurning = false, int randomTurningTimer = 180)
		{
			this.baseAI = ai;
			this.turnRandomly = randomTurning;
			this.turnRandomTime = this.turnRandomTimer = randomTurningTimer;

			if (this.outline == null)
			{
				this.outline = new OutlineGlow();
				this.outline.Initialize(this, Color.White, 100, false, 1, 255, 0);
				this.outline.DisablePulsing(true);
				this.outline.DisableGlow(false);
			}
		}

		/// <summary>
		/// A non-respawning enemy whose key is already recorded stays dead and is flagged Remove,
		/// and its state reset is skipped. Any other enemy has its sight, combat and movement state
		/// cleared. Its action and attack timers start full, so it waits 30 frames by default
		/// before it can act or attack. Creature's Reset runs in both cases.
		/// </summary>
		public override void Reset()
		{
			// The key is the plain concatenation of Name, roomID and startingPosition, and it must
			// match the one built in Die; renaming the enemy or moving its spawn makes it count as
			// a different enemy.
			if (!this.shouldRespawn &&
				GameManager.KilledUniqueEnemies.Contains(string.Concat(new object[]
				{
					this.Name,
					this.roomID,
					this.startingPosition
				})))
			{
				this.dontReset = true;
				this.HP = 0f;
				this.Remove = true;
			}
			else
			{
				this.dontReset = false;
			}
			if (!this.dontReset)
			{
				this.Player = GameManager.GetPlayer();
				this.canSeePlayer = false;
				this.canSeePlayerTimer = this.oldCanSee = 0;
				this.canAttack = false;
				this.charLock = false;
				this.hitStop = 0;
				this.charLockdownFrames = 0;
				this.timeBetweenAttacksTimer = this.timeBetweenAttacks;
				this.timeBetweenActionsTimer = this.timeBetweenActions;
				this.stateMove = CreatureStateMove.stand;
				this.horizMove = HorizMove.none;
				this.attackProcessor.EndAttack(true);
				this.moveTime = 0;
				this.hurt = this.stun = 0;
				LastSpotSound = 0;
				oldCanSee = 0;
				// Runs ProcessStates after the fields are cleared, so the states are worked out
				// from the reset values.
				this.ProcessStates();
			}
			base.Reset();
		}

		public override void Update()
		{
			// Both cooldowns fall by one per frame and stop at zero.
			if (timeBetweenActionsTimer > 0)
				timeBetweenActionsTimer--;
			if (timeBetweenAttacksTimer > 0)
				timeBetweenAttacksTimer--;
			if (turnRandomly && !attackProcessor.Active && canSeePlayerTimer <= 0)
				turnRandomTimer--;
			if (LastSpotSound > 0)
				LastSpotSound--;
			// With immortal enemies on, HP is put back to its starting value every frame, whatever
			// damage came in.
			if (GameManager.ImmortalEnemies)
				HP = startingHP;
			ProcessStates();
			// While the action cooldown is running, charLock is forced on, which makes the
			// movement and attack helpers return early; this line never clears it, but Reset does.
			if (!charLock)
				charLock = timeBetweenActionsTimer > 0;
			// Setting it to 30 turns the enemy on the 29th Update. A value of 1 or less never
			// meets the ==1 test, so no turn happens; afterwards the countdown rests at -1.
			if (TimeBeforeTurnAround >= 0)
			{
				TimeBeforeTurnAround--;
				if (TimeBeforeTurnAround == 1)
					TurnAround();
			}
			// Both distances are worked out before the sight check, because CheckIfCanSeePlayer
			// uses distToPlayer for its range cutoff.
			distToPlayer = (Player.worldCollider.getBottomCenter - worldCollider.getBottomCenter).Length();
			distToPlayerOnX = Math.Abs(Player.worldCollider.getCenter.X - worldCollider.getCenter.X);
			CheckIfCanSeePlayer();
			// Rises by 3 within twice the width or within 120 px, and falls by 1 only beyond twice
			// the width; at 30 it can still rise once more, to 33.
			if (hpFade <= hpFadeMax && (distToPlayer <= Width * 2 || distToPlayer <= 120) )
				hpFade += 3;
			else if(distToPlayer > Width*2 && hpFade > 0)
				hpFade --;
			// When the enemy is hurt, stunned, suspended or not alive, and alwaysUpdateAI is off,
			// the AI is skipped, the movement intent is cleared and the enemy brakes.
			if (alwaysUpdateAI || hurt <= 0 && stun <= 0 && !SuspendMovementAndAttacks && stateGen == CreatureStateGen.alive)
			{
				UpdateAI();
				CheckAttacks();
			}
			else
			{
				horizMove = HorizMove.none;
				StopMoving();
			}
			Move();
			// While ignoreGravity is positive, vertical speed is held at zero and the counter
			// falls by one per frame.
			if (ignoreGravity <= 0)
				MoveGravity();
			else
			{
				Velocity.Y = 0f;
				ignoreGravity--;
			}
			CheckCollisions();
			SetVelocityY();
			HandleAnimStates();
			// Hurt and stun are cleared during dying and dead; a dead enemy counts deathvanishTime
			// down from 190 (set in Init) and then terminates.
			if (stateGen == CreatureStateGen.dying)
				hurt = stun = 0;
			if (stateGen == CreatureStateGen.dead)
			{
				hurt = stun = 0;
				deathvanishTime--;
				if (deathvanishTime <= 0)
				{
					Terminate();
				}
			}
			UpdateAnimations();
			OutlineGlowing();
			base.Update();
		}

		/// <summary>
		/// The purple pulsing glow is switched on only while the enemy is poisoned and the outline
		/// is inactive; in every other case an active outline is switched off.
		/// </summary>
		protected virtual void OutlineGlowing()
		{
			if (StatusEffect.HasStatus(Status.Poison, this) && !outline.Active)
			{
				outline.EnableGlow();
				outline.ChangeGlowColor(Color.Purple, true, 0.1f);
				outline.EnablePulsing(255, 100, 6);
				return;
			}
			if (outline.Active)
			{
				outline.DisableGlow(true);
			}
		}

		/// <summary>
		/// Lets subclasses run Creature's Update directly and skip all of Enemy's frame logic.
		/// </summary>
		protected void UpdateCreature()
			=> base.Update();
		
		protected override void Move()
		{
			// The push is applied only on the exact attack frame equal to PushOnFrame, with its
			// sign set by the facing direction.
			if (attackProcessor.attack != null && attackProcessor.frames == attackProcessor.attack.PushOnFrame)
			{
				Push(new Vector2(facingRight ? attackProcessor.GetPush() : -attackProcessor.GetPush(), 0));
			}
			if (!dontUseMove) base.Move();
		}

		protected override void CheckCollisions()
		{
			// The ground test runs only while falling, resting or on a slope; while rising,
			// airTime keeps growing. An airTime of 0 means grounded for StopMoving and
			// SetVelocityY.
			if (Velocity.Y >= 0f || collisions.onSlope)
			{
				if (Collision.Grounded(this.worldCollider, Velocity, dropDown, waterWalker))
					collisions.airTime = 0;
				else
					collisions.airTime++;
			}
			else
				collisions.airTime++;
			if (Velocity.Y < 0 || collisions.onSlope)
				collisions.onCeiling = Collision.HitCeiling(this);
			// On a slope with no side contact, walls are looked up again once the enemy has stayed
			// in the same position for more than one check.
			if (collisions.onSlope && !collisions.onRight && !collisions.onLeft && inSamePos > 1)
				Collision.GetWallCollisions(this, false);
		}
		/// <summary>
		/// The stuck case needs an unchanged X, a turn cooldown over 30, no pursuit and inSamePos
		/// of at least 3. Each door forces a turn once the collider lies fully past that door's
		/// outer edge; for a right door, the collider's left edge is at or beyond the door's right
		/// edge.
		/// </summary>
		public void CheckIfStuckInPositionsOrGoingOutOfRoom()
		{
			//If enemy was stuck in position
			if (Position.X == oldPosition.X && turncooldown > 30 && !canSeePlayer && inSamePos >= 3)
				ForceTurn();
			foreach (Door door in RoomManager.instance.currentRoom.doors)
			{
				switch (door.doorType)
				{
					case DoorType.right:
						if (worldCollider.getLeft >= door.doorCollider.getRight)
							ForceTurn();
						break;
					case DoorType.left:
						if (worldCollider.getRight <= door.doorCollider.getLeft)
							ForceTurn();
						break;
					case DoorType.up:
						if (worldCollider.getBottom <= door.doorCollider.getTop)
							ForceTurn();
						break;
					case DoorType.down:
						if (worldCollider.getTop >= door.doorCollider.getBottom)
							ForceTurn();
						break;
				}
			}
		}

		/// <summary>
		/// Flips horizMove and facing at once, but only if the enemy is moving; resetting
		/// turncooldown and inSamePos makes the stuck check wait 30 frames again.
		/// </summary>
		public void ForceTurn()
		{
			if (horizMove == HorizMove.left)
			{
				horizMove = HorizMove.right;
				facingRight = true;
			}
			else if (horizMove == HorizMove.right)
			{
				horizMove = HorizMove.left;
				facingRight = false;
			}
			turncooldown = 0;
			inSamePos = 0;
		}

		/// <summary>
		/// Empty hook; Update calls it only on frames when the enemy is able to act.
		/// </summary>
		protected virtual void UpdateAI()
		{

		}

		protected override void CheckAttacks()
		{
		}

		protected override void CheckMovelist(out Attack preparedAttack)
		{
			preparedAttack = null;
		}

		/// <summary>
		/// Zero or less gives 1.5 × playerFollowTime, e.g. 120 becomes 180 frames; a positive value
		/// is used as the frame count directly.
		/// </summary>
		public void Alert(int redalert = 0)
		{
			this.canSeePlayer = true;
			this.canSeePlayerTimer = redalert <= 0 ? playerFollowTime * 1.5f : redalert;
		}

		/// <summary>
		/// The timer drops by one first and is then refilled by any of these: the player is inside
		/// the vision rectangle, touches the body, touches the body enlarged by 4 px, or the enemy
		/// is hurt.
		/// </summary>
		protected virtual void CheckIfCanSeePlayer()
		{
			oldCanSee = (int)canSeePlayerTimer;

			playersInVision.Clear();
			canSeePlayerTimer--;
			if (Collision.Between(vision, Player.worldCollider))
			{
				canSeePlayer = true;
				canSeePlayerTimer = playerFollowTime;
				// On every 30th tick while the player is seen, enemies within 128 px centre to
				// centre are alerted, the calling enemy included, unless they are props, NPCs or
				// attack objects.
				if (t % 30 == 0)
				{
					foreach (Enemy enemy in RoomManager.instance.currentRoom.roomObjects.OfType<Enemy>())
					{
						if ((enemy.type != CreatureType.prop && enemy.type != CreatureType.npc && enemy.type != CreatureType.attack)
							&& Vector2.Distance(worldCollider.getCenter, enemy.worldCollider.getCenter) < 128)
							enemy.Alert();
					}
				}
			}
			if (!canSeePlayer && Collision.Between(worldCollider, Player.worldCollider))
			{
				canSeePlayer = true;
				canSeePlayerTimer = playerFollowTime;
			}
			if (hurt > 0)
			{
				canSeePlayer = true;
				canSeePlayerTimer = playerFollowTime;
			}
			if(!canSeePlayer)
			{
				Rect rect = Collision.MakeCopyOfRect(worldCollider);
				rect.Enlarge(4, 4);
				if (Collision.Between(rect, Player.worldCollider))
				{
					canSeePlayer = true;
					canSeePlayerTimer = playerFollowTime;
				}
			}
			if (canSeePlayerTimer > 0)
			{
				canSeePlayer = true;
				// Range cutoff: with a collider 16 wide and visionLength 0 the limit is 80 + 128 =
				// 208 px. Past it the timer becomes 0, but canSeePlayer stays true until the next
				// frame's decrement.
				float maxDist = visionLength <= 0 ? worldCollider.getWidth * 5 : visionLength; maxDist += 128;
				if (distToPlayer > maxDist) canSeePlayerTimer = 0;
			}
			else
			{
				canSeePlayer = false;
				canSeePlayerTimer = 0;
			}
			// Losing sight fills the action cooldown, so the enemy pauses through charLock before
			// it acts again.
			if (!canSeePlayer && canSeePlayerOld)
				timeBetweenActionsTimer = timeBetweenActions;
			// In locked rooms and boss rooms sight is forced on without refilling the timer.
			if (!canSeePlayer)
				if (GameManager.lockedRoom || RoomManager.instance.currentRoom.roomType == RoomType.boss)
					canSeePlayer = true;

			// Gathers other player-type creatures in view; the main Player is left out of this
			// list.
			foreach (Creature creature in RoomManager.instance.currentRoom.roomObjects.OfType<Creature>())
			{
				if (creature.type == CreatureType.player && creature != Player && Collision.Between(creature.worldCollider, vision))
					playersInVision.Add(creature);
			}
			canSeePlayerOld = canSeePlayer;
		}

		/// <summary>
		/// Speeds under 0.7 snap to zero. On the ground the enemy slows by 0.66 per frame, e.g. 2.0
		/// → 1.34 → 0.68 → 0; in the air it slows by 0.11 per frame.
		/// </summary>
		protected virtual void StopMoving()
		{
			if (Math.Abs(Velocity.X) < 0.7f)
			{
				this.Velocity.X = 0f;
				return;
			}
			if (collisions.airTime <= 0)
			{
				if (this.Velocity.X > 0.6f)
				{
					this.Velocity.X -= 0.66f;
					return;
				}
				if (this.Velocity.X < -0.6f)
				{
					this.Velocity.X += 0.66f;
					return;
				}
			}
			else if (collisions.airTime > 0)
			{
				if (this.Velocity.X > 0.3f)
				{
					this.Velocity.X -= 0.11f;
					return;
				}
				if (this.Velocity.X < -0.3f)
				{
					this.Velocity.X += 0.11f;
					return;
				}
			}
		}

		/// <summary>
		/// Horizontal speed is capped at speed × waterSpeedMultiplier and zeroed when pressing into
		/// a touched wall; after gravity is added, vertical speed is held within ±20.
		/// </summary>
		protected virtual void MoveGravity()
		{
			if (Velocity.X > speed * waterSpeedMultiplier)
				Velocity.X = speed * waterSpeedMultiplier;
			else if (Velocity.X < -speed * waterSpeedMultiplier)
				Velocity.X = -speed * waterSpeedMultiplier;
			if (Velocity.X < 0 && collisions.onLeft)
				Velocity.X = 0;
			if (Velocity.X > 0 && collisions.onRight)
				Velocity.X = 0;

			Velocity.Y += GameManager.GetGravity() * waterGravityMultiplier;
			if (Velocity.Y > 20f)
				Velocity.Y = 20f;
			else if (Velocity.Y < -20f)
				Velocity.Y = -20f;
		}
		
		protected virtual void SetVelocityY()
		{
			if (collisions.airTime <= 0)
				Velocity.Y = 0f;
			// Rising into a ceiling keeps a third of the upward speed instead of stopping dead.
			if (Velocity.Y < 0f && Collision.HitCeiling(this))
				Velocity.Y *= 0.334f;
		}

		public override void TookHit(bool dmg = false)
		{
			// Refills the pursuit timer before Creature's hit handling, so being hit keeps the
			// enemy chasing.
			this.canSeePlayerTimer = playerFollowTime;
			base.TookHit(dmg);
		}

		public override void Die()
		{
			// Returning when the enemy is already dying or dead stops the death logic from running
			// twice.
			if (stateGen == CreatureStateGen.dead || stateGen == CreatureStateGen.dying)
				return;
			if (RoomManager.instance.currentRoom.roomID == this.roomID)
			{
				AudioManager.PlaySound("monsterDie", RNG.GetF(0.8f, 1f), RNG.GetF(0.8f, 1f), 0, false);
			}
			stateMove = CreatureStateMove.stand;
			stateFight = CreatureStateFight.none;
			horizMove = HorizMove.none;
			Velocity = Vector2.Zero;
			base.Die();
			// The kill is recorded only once, and only for non-respawning enemies, with the same
			// key format that Reset checks.
			if (!this.shouldRespawn)
			{
				dontReset = true;
				if (!GameManager.KilledUniqueEnemies.Contains(string.Concat(new object[]
					{
						this.Name,
						this.roomID,
						this.startingPosition
					})))
				{
					GameManager.KilledUniqueEnemies.Add(string.Concat(new object[]
						{
							this.Name,
							this.roomID,
							this.startingPosition
						}));
				}
			}
			if (Animator.AnimationCache.ContainsKey("death"))
				Animator.SetAnimation("death", true, true, 0);
			if (fieryDeath) FieryDeath();
		}

		/// <summary>
		/// Freezes the animation on frame 1 and greys the sprite. Larger enemies that bleed (at
		/// least 18 × 18) get a blood burst. The number of flames is drawn from around
		/// fieryDeathFires and is at least 2.
		/// </summary>
		protected virtual void FieryDeath()
		{
			Animator.subLoop = true;
			Animator.subloopStart = 1;
			Animator.subloopEnd = 1;
			if(bleeds && Width >= 18 && Height >= 18)
				SimpleParticleSystem.ThereWillBeDeath(worldCollider.getCenter);
			drawColor = new Color(0.33f, 0.33f, 0.33f, 1f);
			Texture2D texture = ContentBank.instance.pixel;
			int frames = (int)MathHelper.Max(2, (float) RNG.GetI(fieryDeathFires-1, fieryDeathFires+1));
			for (int i = 0; i < frames; i++)
			{
				// The pixel texture and 1×1 sizes stay in use if the random pick matches no case.
				int animFrames = 0; int width = 1; int height = 1;
				switch (RNG.GetI(1, 4))
				{
					case 1:
						texture = ContentBank.instance.GetTexture("smallflame1");
						animFrames = 5; width = 8; height = 15;
						break;
					case 2:
						texture = ContentBank.instance.GetTexture("smallflame2");
						animFrames = 5; width = 7; height = 17;
						break;
					case 3:
						texture = ContentBank.instance.GetTexture("smallflame3");
						animFrames = 5; width = 9; height = 16;
						break;
					case 4:
						texture = ContentBank.instance.GetTexture("smallflame");
						animFrames = 5; width = 13; height = 20;
						break;

				}
				// Each flame is centred at a random point inside the collider, drifts up at 0.25
				// to 0.75 per frame and may be flipped at random.
				Vector2 spawnPos = new Vector2(RNG.GetF(worldCollider.getLeft, worldCollider.getRight) - width * 0.5f, RNG.GetF(worldCollider.getTop, worldCollider.getBottom) - height * 0.5f);
				SimpleParticleSystem.CreateSimpleAnimatedParticle(texture, Color.White, spawnPos, new Vector2(0, RNG.GetF(-0.25f, -0.75f)), 30, 26,animFrames, width, height, 6, 0, false, RNG.Coinflip() ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
			}
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			// Removed enemies draw nothing; with collider debugging on, the vision rectangle is
			// outlined as well.
			if (Remove) return;
			if (Debug.showCreatureColliders)
			{
				Debug.DrawBorder(spriteBatch, vision, 1, Color.Violet);
			}
			base.Draw(spriteBatch);
		}

		public virtual void DrawHP(SpriteBatch spriteBatch)
		{
			// Needs drawHP, the player's DemonEyes power-up and ShowDemHealths; otherwise hpFade
			// drops to zero, so the bar fades in again from nothing.
			if (!drawHP) return;
			if (!GameManager.GetPlayer().powerups.DemonEyes || !GameManager.ShowDemHealths)
			{
				hpFade = 0;
				return;
			}
			if (HP > 0)
			{
				if (hurt > 0)
					hpFade = hpFadeMax;

				float healthpercentage = 0;

				// A startingHP of zero is replaced with 1 for later frames, and the fill never
				// goes below 5%. With Width 16 and HP 2 of 5, the background is 20×6 and the fill
				// is 18 × 0.4 = 7.2 by 4.
				if (startingHP != 0)
					healthpercentage = HP / startingHP;
				else
					startingHP = 1;

				if (healthpercentage < 0.05f)
					healthpercentage = 0.05f;

				// The fill is a red that shifts slightly at random every frame; both alphas scale
				// with hpFade.
				Color color = new Color(0.8f + RNG.GetF(0, 0.1f), RNG.GetF(0, 0.1f), RNG.GetF(0, 0.1f), 0.8f * hpFade / hpFadeMax);
				Color backcolor = new Color(1f, 1f, 1f, 0.33f * hpFade / hpFadeMax);

				Vector2 pos = new Vector2(Position.X - 2, Position.Y + Height + 3);
				Vector2 size = new Vector2(Width + 4, 6);
				spriteBatch.Draw(ContentBank.instance.pixel, pos, default(Rectangle?), backcolor, 0f, Vector2.Zero, size, SpriteEffects.None, 0);

				pos = pos + Vector2.One;
				size = size - Vector2.One*2;
				size.X *= healthpercentage;
				spriteBatch.Draw(ContentBank.instance.pixel,pos, default(Rectangle?), color, 0, Vector2.Zero, size, SpriteEffects.None, 0f);
			}
		}

		/// <summary>
		/// The rectangle starts at the collider's top-centre X and reaches forward visionWidth,
		/// vertically centred so it spans visionHeight more than the body. For a top-centre of
		/// (100,50), a 16×24 body, visionLength 0 and visionHeight 20, it gives (100,40,80,44)
		/// facing right or (20,40,80,44) facing left.
		/// </summary>
		public virtual Rect vision
		{
			get
			{
				int xPos = (int)worldCollider.getTopCenter.X;
				int yPos = (int)worldCollider.getTopCenter.Y - visionHeight/2;
				int visionWidth = visionLength == 0 ? worldCollider.getWidth * 5 : visionLength;
				int visionFullHeight = worldCollider.getHeight + visionHeight;
				if (!facingRight)
					xPos -= visionWidth;

				return new Rect(xPos, yPos, visionWidth, visionFullHeight);
			}
		}

		/// <summary>
		/// Walks in the facing direction. After 30 frames it meets a wall, ceiling, pit or due
		/// random turn by scheduling rather than turning at once: the action cooldown (which locks
		/// the enemy) and TimeBeforeTurnAround are both set to timeBetweenActions.
		/// </summary>
		protected virtual void Patrolling()
		{
			if (charLock)
				return;
			this.turncooldown++;
			if (facingRight)
			{
				horizMove = HorizMove.right;
			}
			else
			{
				horizMove = HorizMove.left;
			}
			if (turncooldown >= 30)
			{
				
				CheckIfStuckInPositionsOrGoingOutOfRoom();
				if (collisions.onLeft || collisions.onRight || collisions.onCeiling ||
				(turnRandomly && turnRandomTimer <= 0) || Collision.PitAhead(this))
				{
					timeBetweenActionsTimer = timeBetweenActions;
					turncooldown = 0;
					TimeBeforeTurnAround = timeBetweenActionsTimer;
					if (turnRandomly)
					{
						// New random interval: at least 45 frames, plus the attack cooldown left;
						// e.g. 180 with a roll of -120 gives 60.
						turnRandomTimer = (int)Math.Max(45, turnRandomTime + RNG.GetI(-120, 180));
						turnRandomTimer += timeBetweenAttacksTimer;
					}
				}

			}
		}

		protected virtual void TurnAround()
		{
			facingRight = !facingRight;
		}

		/// <summary>
		/// Holds still, but still schedules random turns in the same way as Patrolling.
		/// </summary>
		public virtual void Standing()
		{
			if (charLock)
				return;

			if (turnRandomly && turnRandomTimer <= 0)
			{
				timeBetweenActionsTimer = timeBetweenActions;
				turncooldown = 0;
				TimeBeforeTurnAround = timeBetweenActionsTimer;
				turnRandomTimer = (int)Math.Max(45, turnRandomTime + RNG.GetI(-120, 180));
				turnRandomTimer += timeBetweenAttacksTimer;
			}

			horizMove = HorizMove.none;
		}

		/// <summary>
		/// Walks back toward startingPosition and restores the start facing once within 10% of the
		/// collider width, e.g. 2 px for a width of 20.
		/// </summary>
		public virtual void Guarding()
		{
			if (charLock)
				return;
			if (Position.X < startingPosition.X)
			{
				if (Math.Abs(Position.X - startingPosition.X) < worldCollider.getWidth * 0.1f)
				{
					horizMove = HorizMove.none;
					facingRight = startFacingRight;
				}
				else
				{
					horizMove = HorizMove.right;
					facingRight = true;
				}
			}
			if (Position.X > startingPosition.X)
			{

				if (Math.Abs(Position.X - startingPosition.X) < worldCollider.getWidth * 0.1f)
				{
					horizMove = HorizMove.none;
					facingRight = startFacingRight;
				}
				else
				{

					horizMove = HorizMove.left;
					facingRight = false;
				}
			}
			if (turnRandomly && turnRandomTimer <= 0)
			{
				timeBetweenActionsTimer = timeBetweenActions;
				turncooldown = 0;
				TimeBeforeTurnAround = timeBetweenActionsTimer;
				turnRandomTimer = (int)Math.Max(45, turnRandomTime + RNG.GetI(-120, 180));
				turnRandomTimer += timeBetweenAttacksTimer;
			}
		}

		/// <summary>
		/// canAttack is cleared on every call, so it holds only for the frame in which all checks
		/// pass. Within attackDistance on X, the enemy stops and faces the player; flying enemies
		/// must also overlap the player vertically within a 24 px margin. Otherwise it walks toward
		/// the player, and a wall or pit ahead cancels that movement.
		/// </summary>
		public virtual void Attacking()
		{
			canAttack = false;
			if (charLock || timeBetweenAttacksTimer > 0)
				return;
			if (canSeePlayer)
			{
				if (distToPlayerOnX <= attackDistance)
				{
					// Make sure flying creatures are at a similar height as the player
					if ((this.type != CreatureType.flying) || ((worldCollider.getTop - 24 < Player.worldCollider.getBottom && (worldCollider.getBottom + 24 > Player.worldCollider.getTop))))
					{
						this.canAttack = true;
					}
					horizMove = HorizMove.none;
					if (Player.worldCollider.getCenter.X < worldCollider.getCenter.X)
					{
						facingRight = false;
					}
					else
					{
						facingRight = true;
					}
				}
				else
				{
					canAttack = false;
					if (Player.worldCollider.getCenter.X < worldCollider.getCenter.X)
					{
						horizMove = HorizMove.left;
						facingRight = false;
					}
					else
					{
						horizMove = HorizMove.right;
						facingRight = true;
					}
				}
				if (CheckIfWalkingToWall() ||
				(CheckIfWalkingToWall() && collisions.onCeiling) || Collision.PitAhead(this))
					horizMove = HorizMove.none;
			}
		}

		/// <summary>
		/// True when the wall being touched lies on the side the enemy is facing.
		/// </summary>
		protected bool CheckIfWalkingToWall()
			=> !facingRight && collisions.onLeft || facingRight && collisions.onRight;

		private bool CheckIfNoWalls()
			=> !collisions.onLeft && !collisions.onRight;

		/// <summary>
		/// Ties go to the right: equal centres count as the player being on the right.
		/// </summary>
		protected bool PlayerIsOnRightSide()
			=> Player.worldCollider.getCenter.X >= this.worldCollider.getCenter.X;
	}
}
