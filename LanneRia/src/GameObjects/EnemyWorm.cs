/*
 * Drives a ground enemy that crawls in the direction it faces. When ground shows up in a probe box
 * ahead of it, it digs into the floor, waits hidden, then comes back out facing the other way. Two
 * flags carry this cycle: CheckCollisions sets burrowing, CheckMovelist turns the flags into one
 * of three shared static attacks, CheckAttacks starts that attack, and CheckMoves steps through
 * its frames to sink, wait, resurface and clear the flags again. Draw crops the sprite by
 * burrowAdjust so it seems to slide into the ground. On death, Die and UpdateAI send the worm
 * drifting the way it was last pushed.
 */
using System;
using LanneRia.Colliders;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia.GameObjects
{
	class EnemyWorm : Enemy
	{
		// all the possible attacks
		static Attack matoluikertelee;
		static Attack matopiiloutuu;
		static Attack matoesiintyy;
		// variables
		private bool burrowing; // it just attacked and is about to dive back into the ground
		private bool entrancing; // it has slided out of the ground and is about to attack the player
		private Rect wallNSlopeTester; // used to determine if there's ground behind it
		private Vector2 posbeforeburrowing; // it always returns to this height
		/// <summary>
		/// Die stores pushVector here before zeroing it, and UpdateAI uses its X sign to choose
		/// which way the corpse drifts.
		/// </summary>
		private Vector2 diepush;
		int waitTimer; // after burrowing, it has to wait a bit before coming back out
		private int waitTime = 45; // it'll divide this by 60 to get seconds
		int burrowAdjust; // the monster will disappear way faster than it's actually moving. this helps it slide in/out of the ground naturally
		private int burrowSpeed = 1; // how fast it moves underground (higher is faster)
		
		public EnemyWorm(Vector2 position, int width, int height, float hp = 5, bool faceRight = true) 
		{
			Init(position, width, height, hp , faceRight );
		}
		public override void Init(Vector2 position, int width, int height, float hp = 1, bool faceRight=true)
		{
			Name = "Mato Matala";
			Position = startingPosition = position;
			Width = width;
			Height = height;
			HP = startingHP = hp;
			drawHP = true;
			collisions.Reset();
			facingRight = faceRight;
			startFacingRight = facingRight;
			// The worm counts the player as in attack range within twice its own collider width.
			attackDistance = worldCollider.getWidth * 2;
			speed = 2.0f;
			Weight = 40.0f;
			drawColor = Color.White;
			rewardValue = 2;
			fixedGold = 0;
			playerFollowTime = 300;
			timeBetweenActionsTimer = 0;
			timeBetweenActions = 30; // 30
			timeBetweenAttacksTimer = 0;
			timeBetweenAttacks = 20; // 20
			stunThreshold = 10;
			stunCap = 50;
			// textures:
			string T = "Content//Textures//Enemy//EnemyMonster//";
			// Animator is kept across repeated Init calls, so it is created only when missing.
			if (Animator == null)
				Animator = new AnimationHandler();
			Animator.AnimationCache.Add("death", Animation.Load("enemyWorm_death.xml", T));
			// attacks:
			if (matoluikertelee == null)
			{
				matoluikertelee = new Attack();
				matoluikertelee.Anim = Animation.Load("enemyWorm_attack.xml", T);
				matoluikertelee.RecoveryFrames = 8;
				matoluikertelee.EndBuffer = 4;
				matoluikertelee.Name = "luikertelu";
				matoluikertelee.StartupFrames = 2;
				matoluikertelee.EnemyPush = new Vector2(12, 0);
				matoluikertelee.WhiffStun = 20;
				matoluikertelee.AtkHeight = AttackHeight.Overhead;
				// CheckAttacks copies this value onto the worm when the attack starts; the burrow
				// and entrance attacks use 999 instead.
				matoluikertelee.HyperArmour = 2.0f;
			}
			if (matopiiloutuu == null)
			{
				matopiiloutuu = new Attack();
				matopiiloutuu.Anim = Animation.Load("enemyWorm_burrow.xml", T);
				matopiiloutuu.RecoveryFrames = 8;
				matopiiloutuu.EndBuffer = 4;
				matopiiloutuu.Name = "piiloutuminen";
				matopiiloutuu.StartupFrames = 2;
				matopiiloutuu.EnemyPush = new Vector2(12, 0);
				matopiiloutuu.WhiffStun = 20;
				matopiiloutuu.AtkHeight = AttackHeight.Overhead;
				matopiiloutuu.HyperArmour = 999;
			}
			if (matoesiintyy == null)
			{
				matoesiintyy = new Attack();
				matoesiintyy.Anim = Animation.Load("enemyWorm_entrance.xml", T);
				matoesiintyy.RecoveryFrames = 8;
				matoesiintyy.EndBuffer = 4;
				matoesiintyy.Name = "esiintulo";
				matoesiintyy.StartupFrames = 2;
				matoesiintyy.EnemyPush = new Vector2(12, 0);
				matoesiintyy.WhiffStun = 20;
				matoesiintyy.AtkHeight = AttackHeight.Overhead;
				matoesiintyy.HyperArmour = 999;
			}
			deathvanishTime = dvanishTimeMax = 190;
			gameobjType = GOType.monster;
			type = CreatureType.enemyWorm;
			horizMove = facingRight ? HorizMove.right : HorizMove.left;
			burrowing = entrancing = false;
			alwaysUpdateAI = true;
			Player = GameManager.GetPlayer();
			// The probe box runs from the collider's top-right corner to a point 140 px further
			// right and two pixels less than the collider's height down. CheckCollisions moves it
			// every frame.
			wallNSlopeTester = new Rect(worldCollider.getTopRightCorner, worldCollider.getTopRightCorner + new Vector2(140, worldCollider.getHeight - 2)); 
			waitTime = 45;
			// With waitTime 45 and an offset from RNG.GetI(-15, 15), the worm stays hidden for
			// roughly 30 to 60 frames.
			waitTimer = waitTime + RNG.GetI(-15, 15); // +- 0.25s
			drawHP = false;
			ignoreCreaturePushing = true;
			Grappleable = false;
		}
		public override void Die()
		{
			base.Die();
			// make sure it's coming out of the ground:
			diepush = pushVector;
			// Draw crops the sprite only while burrowing, so clearing these lets a worm killed
			// underground show its whole death animation.
			burrowing = entrancing = false;
			burrowAdjust = 0;
			attackProcessor.EndAttack();
			hurt = stun = 0;
			Velocity = pushVector = Vector2.Zero;
			Animator.SetAnimation("death", true, true, 0);
		}
		protected override void CheckCollisions()
		{
			wallNSlopeTester.setPosition(worldCollider.getTopRightCorner);
			// When facing left, the offset shifts the box from ahead of the right edge to just
			// past the left edge.
			if (!facingRight)
				wallNSlopeTester.setOffset(-(worldCollider.getWidth + wallNSlopeTester.getWidth), 0);
			// if there's ground in front of the monster and it's not out of the ground already, it should start burrowing:
			if (!burrowing && !entrancing)
			{
				if (Colliders.Collision.CollisionWithGround(wallNSlopeTester, Vector2.Zero))
				{
					burrowing = true;
					entrancing = false;
				}
			}
			base.CheckCollisions();
		}
		public override void Reset()
		{
			burrowing = entrancing = false;
			burrowAdjust = 0;
			// These are cleared before base.Reset so a worm reset mid-burrow doesn't stay sunk and
			// non-colliding.
			ignoreGravity = 0;
			NoCollisions = false;
			base.Reset();
			// Set again after base.Reset so the worm keeps ignoring creature pushing whatever the
			// base sets.
			ignoreCreaturePushing = true;
		}
		protected override void UpdateAI()
		{
			ignoreCreaturePushing = true;
			if (HP <= 0)
				horizMove = HorizMove.none;
			else
				if (!burrowing && !entrancing )
					horizMove = facingRight ? HorizMove.right : HorizMove.left;
			if (!burrowing && !entrancing && HP > 0)
			{
				stateMove = CreatureStateMove.walk;
				// actual move only if it's not going to burrow:
				if (horizMove == HorizMove.left)
					Velocity.X -= 0.111f;
				else
					Velocity.X += 0.111f;
			}
			else
			{
				stateMove = CreatureStateMove.stand;
				// While burrowing or entrancing, only the velocities and pushes set in CheckMoves
				// move the worm.
				StopMoving();
			}
			CheckMoves();
			if (HP <= 0)
			{
				// For example, a worm facing right with no stored push gets (-0.66, -0.33),
				// drifting back and up. With a push, it drifts along the push and turns to face
				// against it.
				if (diepush.X == 0)
					Velocity = new Vector2(facingRight ? -0.66f : 0.66f, -0.33f);
				else
				{
					Velocity = new Vector2(diepush.X > 0 ? 0.66f : -0.66f, -0.33f);
					facingRight = diepush.X < 0;
				}
			}
		}
		void CheckMoves()
		{
			if (HP <= 0)
			{
				// nothing
			}
			else
				if (attackProcessor.attack == matopiiloutuu)
				{
					// On the first frame the worm is pushed forward for the burrow animation's
					// length minus 25 frames.
					if (attackProcessor.frames == 1 )
						SetConstantPush(new Vector2((facingRight ? 1 : -1), 0), matopiiloutuu.GetAnimation().GetDuration() - 25);
					else
						if (attackProcessor.frames == 26 )
						{
							// Frame 26 stores the ground height to return to, turns off
							// collisions, and launches the worm up and forward.
							posbeforeburrowing.Y = Position.Y;
							NoCollisions = true;
							// The huge repeat count keeps frames 10 to 12 looping while the worm
							// sinks and waits, until the attack is replaced.
							attackProcessor.QueueSubloop(matopiiloutuu.GetAnimation().GetTimeToFrame(10), matopiiloutuu.GetAnimation().GetTimeToFrame(12), 999999);
							Velocity = new Vector2(facingRight ? 2 : -2, -5);
						}
					if (attackProcessor.frames >= 50)
					{
						// At burrowSpeed 1 the worm sinks one pixel per frame, so it takes 91
						// frames past frame 50 before it is fully hidden and the wait starts.
						if (burrowAdjust > 90)
						{
							// Renewed every frame while hidden; at 3 it stays under the flicker
							// threshold of 10 in Draw.
							invisFrames = 3;
							waitTimer--;
							if (waitTimer <= 0)
							{
								waitTimer = waitTime + RNG.GetI(-15, 15); // +- 0.25s
								burrowing = false;
								entrancing = true;
								// The worm resurfaces at its stored height but facing the other
								// way, then entrancing picks the entrance attack.
								Position.Y = posbeforeburrowing.Y;
								// reverse direction:
								facingRight = !facingRight;
								NoCollisions = false;
							}
						}
						else
						{
							attackProcessor.Hit = true;
							burrowAdjust += burrowSpeed;
							Position.Y += burrowSpeed;
							Texture2D tex = ContentBank.instance.GetTexture("dirtparticles");
							// Dirt is emitted every third tick at the stored ground level, not at
							// the sinking body.
							if (t % 3 == 0)
								ParticleSystem.Get().emitters.Add(new Emitter(tex, new Vector2(worldCollider.getCenter.X + RNG.GetF(-6f, 6f), posbeforeburrowing.Y + worldCollider.getHeight), 15, (int)17, (int)17, 6, false, 4, 0, 17 * RNG.GetI(0, 2), 
								new Emission(delegate(Emission obj)
								{
									obj.color = Color.White; obj.velocity = new Vector2(RNG.GetF(-5f, 5f),  RNG.GetF(-9f, -5f)); obj.gravity = true; obj.maxAmount = 2; obj.life = 24; obj.fadeOut = 24; obj.rotation = RNG.GetI(0, 4) * 90; obj.scale = RNG.GetF(0.75f, 1.5f); obj.scaleOverLifeTime = false; obj.Fire();
								}
							)));
						}
					}
					else
						burrowAdjust = 0;
				}
				else
					if (attackProcessor.attack == matoesiintyy)
				{
					// Frame 32 is the leap out of the ground, followed by 16 frames of forward
					// push.
					if (attackProcessor.frames == 32)
					{
						Velocity = new Vector2(facingRight ? 3 : -3, -5);
						SetConstantPush(new Vector2(facingRight ? 1 : -1, 0), 16);
					}
					// Frames 5 to 31 throw dirt from the collider's bottom every third tick.
					if (attackProcessor.frames >= 5 && attackProcessor.frames < 32)
						if (t % 3 == 0)
						{
							Texture2D tex = ContentBank.instance.GetTexture("dirtparticles");
							ParticleSystem.Get().emitters.Add(new Emitter(tex, new Vector2(worldCollider.getCenter.X + RNG.GetF(-6f, 6f), worldCollider.getBottom), 15, (int)17, (int)17, 6, false, 4, 0, 17 * RNG.GetI(0, 2), 
							new Emission(delegate(Emission obj)
							{
								obj.color = Color.White; obj.velocity = new Vector2(RNG.GetF(-5f, 5f),  RNG.GetF(-9f, -5f)); obj.gravity = true; obj.maxAmount = 2; obj.life = 24; obj.fadeOut = 24; obj.rotation = RNG.GetI(0, 4) * 90; obj.scale = RNG.GetF(0.75f, 1.5f); obj.scaleOverLifeTime = false; obj.Fire();
							}
						)));
						}
					// Clearing the flag on the last frame makes CheckMovelist return the crawling
					// attack on the next update.
					if (attackProcessor.frames >= attackProcessor.GetAnimation().GetDuration() - 1)
					{
						entrancing = false;
					}
				}
		}
		protected override void CheckAttacks()
		{
			Attack pAtk = null;
			if (HP > 0)
			{
				CheckMovelist(out pAtk);
				// CheckMovelist returns one of the three attacks in every case, so pAtk is set
				// whenever HP is above zero.
				if (pAtk != null && pAtk != attackProcessor.attack)
				{
					attackProcessor.InitiateAttack(pAtk, Animator);
					HyperArmour = pAtk.HyperArmour;
					stateFight = CreatureStateFight.attack;
				}
				int pushDuration;
				if (attackProcessor.CanNormalAttack())
				{
					stateFight = CreatureStateFight.attack;
					HyperArmour = pAtk.HyperArmour;
				}
				else
					if (attackProcessor.CanCancelOutOf(pAtk, out pushDuration))
				{
					attackProcessor.InitiateAttack(pAtk, Animator, pushDuration);
					stateFight = CreatureStateFight.attack;
					HyperArmour = pAtk.HyperArmour;
				}
			}
			// Attacks keep being processed after death, but no new attack is chosen then.
			ProcessAttacks();
		}
		protected override void CheckMovelist(out Attack preparedAttack)
		{
			if (burrowing)
				preparedAttack = matopiiloutuu;
			else
				if (entrancing)
				preparedAttack = matoesiintyy;
			else
				preparedAttack = matoluikertelee;
		}
		/// <summary>
		/// The empty override keeps the base animation-state handling from running, so the worm's
		/// animations come from its attacks and its death animation.
		/// </summary>
		protected override void HandleAnimStates()
		{
		}
		public override void Draw(SpriteBatch spriteBatch)
		{
			if (hyperArmourFlash > 0)
				hyperArmourFlash--;
			texture = Animator.GetTexture();
			if (texture != null)
			{
				SpriteEffects spriteEffect = facingRight == spriteOrientationRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
				HandleFacingSprite();
				Rectangle rect = Animator.GetTextureRectangle();
				// The crop removes 1, 2 or 3 rows depending on the frame, then burrowAdjust more,
				// with a floor of zero. For example, a 30-row frame at index 9 with burrowAdjust
				// 20 keeps 30 - 1 - 20 = 9 rows.
				if (burrowing && attackProcessor.frames >= 50) // alter rectangle because we're burrowing.
				{
					if (Animator.GetFrameIndex == 9)
						rect.Height -= 1;
					else
						if (Animator.GetFrameIndex == 10)
						rect.Height -= 2;
					else
						rect.Height -= 3;
					if (rect.Height - burrowAdjust > 0)
						rect.Height -= burrowAdjust;
					else
						rect.Height = 0;
					spritePosition.Y -= 2;
				}
				else
					burrowAdjust = 0;
				if (stateGen == CreatureStateGen.alive)
				{	
					outline.Draw(spriteBatch);
					if (hyperArmourFlash > 0)
						spriteBatch.Draw(texture, spritePosition, rect, Color.Red, spriteRotation, spriteOrigin, spriteScale, spriteEffect, drawZ);
					else
					if (hurt > 0)
						spriteBatch.Draw(texture, spritePosition, rect, Color.Red, spriteRotation, spriteOrigin, spriteScale, spriteEffect, drawZ);
					else
						if (stun > 0)
							spriteBatch.Draw(texture, spritePosition, rect, Color.Yellow, spriteRotation, spriteOrigin, spriteScale, spriteEffect, drawZ);
						else
							if (invisFrames > 10)
							if (t % 2 == 0)
								spriteBatch.Draw(texture, spritePosition, rect, drawColor, spriteRotation, spriteOrigin, spriteScale, spriteEffect, drawZ);
							else
								spriteBatch.Draw(texture, spritePosition, rect, new Color(drawColor, drawColor.A / 2), spriteRotation, spriteOrigin, spriteScale, spriteEffect, drawZ);
							else
								spriteBatch.Draw(texture, spritePosition, rect, drawColor, spriteRotation, spriteOrigin, spriteScale, spriteEffect, drawZ);
				}
				else
				{
					float deathperc = 1.0f;
					if (dvanishTimeMax != 0)
					{
						// The timer ratio is tripled and capped at 1, so the corpse stays opaque
						// for the first two thirds and then fades. For example, 190/190 gives 1,
						// and 30/190 gives about 0.47.
						deathperc = (float)deathvanishTime / (float)dvanishTimeMax;
						deathperc = Math.Min(1.0f, deathperc * 3.0f);
						if (deathperc < 0)
							deathperc = 0;
						if (deathperc > 1.0f)
							deathperc = 1;
					}
					Color col = new Color(1.0f, 1.0f, 1.0f, deathperc);
					spriteBatch.Draw(texture, spritePosition, rect, col, spriteRotation, spriteOrigin, spriteScale, spriteEffect, drawZ);
				}
			}
			if (Debug.showCreatureColliders)
			{
				foreach (Rect hitbox in Hitboxes)
					Debug.DrawBorder(spriteBatch, hitbox, 1, Color.Tomato);
				// The probe box is drawn in blue so the burrow trigger area can be seen.
				Debug.DrawBorder(spriteBatch, wallNSlopeTester, 1, Color.Blue);
			}
		}
		public static void Poke()
		{
			
		}
	}
}
