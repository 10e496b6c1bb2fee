/*
 * A horizontal projectile enemy that moves 8 units per frame in its facing direction and carries
 * one shared pierce attack. It removes itself when its attack hits, when it touches ground, or
 * when it takes any damage, and it bursts into green pixel particles each time. A perfect block
 * turns it into a player-side projectile with reversed direction. For the next few Update calls a
 * guard flag cancels the removal and hit that the block would otherwise cause.
 */
namespace LanneRia.GameObjects {
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	
	using LanneRia.GameObjects;
	using LanneRia.Colliders;
	
	public class EnemyArrow : Enemy
	
	{
		/// <summary>
		/// Shared by every arrow and built lazily on the first Init, so later arrows reuse the same
		/// animation and Attack.
		/// </summary>
		private static Animation anim_idle;
		private static Attack atk;
		
		/// <summary>
		/// Colour channels scaled to 0–1, used for the afterimage and for every particle burst.
		/// </summary>
		const float r = 166f / 255f;
		const float g = 253f / (float)255;
		const float b = 77f / (float)255;
		
		/// <summary>
		/// Set by a perfect block. While it is set, Update clears Hit and Remove each frame.
		/// DONOTREMOVEFRAMES counts up 1, 2, 3, 4, and the guard drops after the fourth frame.
		/// </summary>
		private bool DONOTREMOVE;
		private int DONOTREMOVEFRAMES;
		
		public EnemyArrow(Vector2 position, int width, int height, float hp = 999f, bool faceRight = true)
		{
			Init(position, width, height, hp, faceRight);
			this.drawColor = Color.White;
		}

		public override void Init (Vector2 position, int width, int height, float hp = 1f, bool faceRight =true)
		{
			if(anim_idle == null) {
				anim_idle = Animation.Load("enemyArrow.xml", "Content//Textures//Enemy//EnemyRanged//");
			}
			if(atk == null) {
				atk = new Attack();
				atk.Anim = anim_idle;
				atk.Damage = 1f;
				atk.StunValue = 6;
				atk.PushOnFrame = 0;
				atk.EndBuffer = 0;
				atk.EnemyPush = Vector2.Zero;
				atk.SelfPushOnHit = Vector2.Zero;
				atk.AtkElement = AttackElement.Pierce;
				atk.FreezeFrame = 0;
				atk.InvicibilityFrames = 1;
				atk.Name = "arrow";
				atk.ShakeDef = 4;
			}
			
			makeHitSound = true;
			bleeds = false;
			hitSparks = false;
			ignoreCreatureJumpOn = true;
			ignoreCreaturePushing = true;
			this.stateGen = CreatureStateGen.alive;
		
			this.Width = width;
            this.Height = height;
            this.Position = position;
            this.Name = "Arrow";
            this.gameobjType = GOType.monster;
            this.HP = this.startingHP = hp;
            this.facingRight = faceRight;
            this.NoCollisions = true;
            this.startingPosition = this.Position;
            this.speed = 3f;
            this.Weight = 40f;
			this.drawHP = false;
			
			this.Velocity = Vector2.Zero;
            this.Grappleable = false;
						
			this.Position = position;
            this.SetHitboxes();
            this.deathvanishTime = 0;
			
			collisions.Reset();
			
			attackProcessor.InitiateAttack(atk, this.Animator, 0);
			// The subloop covers frames 1 to two before the animation's end, with a very large
			// repeat value.
			attackProcessor.QueueSubloop(1, atk.GetAnimation().GetDuration() - 2, 9999999);
			
			this.type = CreatureType.attack;
			this.drawZ = 0.6f;
			dontUseMove = true;
			
			DONOTREMOVE = false;
			DONOTREMOVEFRAMES = 0;
			
			doAfterImageEveryXFrame = 2;
			afterImageColor = new Color(r, g, b, 0.4f);
			
			visionHeight = 2;
			visionLength = 32;
    	}

		public override void Update ()
		{
			doAfterImage = true;
			
			Player = GameManager.GetPlayer();
			stun = hurt = 0;
			constantPush = pushVector = Vector2.Zero;
			
			// The fixed ±8 is applied directly here rather than using the speed field set in Init.
			Velocity = this.facingRight ? new Vector2(8, 0) : new Vector2(-8, 0);
			Position += Velocity;
			
			// Syncing cleanPos and oldPosition to the new position leaves no gap between previous
			// and current position for this frame.
			cleanPos = oldPosition = Position;
			
			ProcessAttacks();
			if(attackProcessor.Hit) {
				DestroiPartikels();
				Remove = true;
			}
			else {
				
				// CheckCollisions is empty, so ground contact is only detected here. The arrow is
				// shunted to a side of the terrain before the impact burst.
				if(Collision.CollisionWithGround(this.worldCollider, Vector2.Zero)) {
					this.Position = Collision.ShuntToLeftOrRight(worldCollider, facingRight, -1);
					DedPartikels();
					Remove = true;
				}
			}
			
			FunctionDump.EmitPixelParticles(5, this.worldCollider, 10, 15, r, r, g, g, b, b, 1, 1, facingRight ? -3f : 1f, facingRight ? -1f : 3f, -1, 1);
			
			// This runs after the removal logic above, so on guarded frames it undoes whatever Hit
			// or Remove was set this frame.
			if(DONOTREMOVE) {
				attackProcessor.Hit = false;
				Remove = false;
				DONOTREMOVEFRAMES++;
				if(DONOTREMOVEFRAMES > 3) {
					DONOTREMOVE = false;
				}
			}
			
			
			
			base.Update ();
			
		}
		
		void DedPartikels()
		{
			
			Rect darea;
			// A 5×5 area at the arrow's leading edge, on the right or the left depending on
			// facing, where the impact burst comes from.
			if(facingRight) darea = new Rect(this.worldCollider.getRight - 5, this.worldCollider.getTop, 5, 5, 0);
			else darea = new Rect(this.worldCollider.getLeft, this.worldCollider.getTop, 5, 5, 0);
			
			FunctionDump.EmitPixelParticles(50, darea, 20, 25, r, r, g, g, b, b, 1, 1, facingRight ? -3f : 0f, facingRight ? 0f : 3f, -1, 1);
			FunctionDump.EmitPixelParticles(10, this.worldCollider, 20, 25, r, r, g, g, b, b, 1, 1, facingRight ? -3f : 1f, facingRight ? -1f : 3f, -1, 1);
		}
		
		void DestroiPartikels()
		{
			// The velocity ranges span both signs, so the burst spreads in every direction, unlike
			// the directional trail.
			FunctionDump.EmitPixelParticles(50, this.worldCollider, 20, 25, r, r, g, g, b, b, 1, 1, -3, 3, -2, 2);
		}
		
		public override void DealtDamageTo (Creature defender)
		{
			// Only a reflected arrow, whose type was changed to player by a perfect block, can
			// queue the achievement. The defender must have died and must not be another attack or
			// a prop.
			if(type == CreatureType.player) {
				if(defender.HP <= 0 && defender.type != CreatureType.attack && defender.type != CreatureType.prop) {
					SteamManager.AchievementQueue.Add("ArrowKill");
				}
			}
		}

		/// <summary>
		/// Left empty so that base collision handling does not act on the arrow; Update checks
		/// ground contact itself.
		/// </summary>
		protected override void CheckCollisions()
		{
		}
		
		public override void DefenderBlocked(bool perfect)
		{
			// An imperfect block does nothing here, so the arrow's own hit handling still removes
			// it.
			if(perfect){
				this.gameobjType = GOType.player;
				this.type = CreatureType.player;
				this.facingRight = !facingRight;
				attackProcessor.Hit = false;
				Remove = false;
				DONOTREMOVE = true;
			}
		}

		/// <summary>
		/// Any damage, from either overload, destroys the arrow regardless of its huge HP.
		/// </summary>
		public override void TakeDamage (Attack atk, bool right, AFlag flags)
		{
			DestroiPartikels();
			Remove = true;
		}
		
		public override void TakeDamage(float damage, bool right, AFlag flags)
		{
			DestroiPartikels();
			Remove = true;
		}
		
		public static void Poke()
		{
		}
	}
}
