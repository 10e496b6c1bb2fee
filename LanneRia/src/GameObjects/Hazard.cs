/*
 * An invisible damage zone that checks the player against Area on every Update. When the player
 * overlaps it, is alive and has no invincibility frames left, the zone deals Damage as pierce
 * damage and plays a hurt sound. It then gives 60 invincibility frames and, if Knockback is set,
 * pushes the player back.
 */
using LanneRia.Colliders;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia.GameObjects {
	class Hazard : GameObject
	{
		public Player Player;
		public Rect Area;
		public float Damage;
		public bool Knockback;
		public bool NoDamageGrounded;

		public Hazard(Rect hazardArea, float dmg, bool knockback, bool nodmggrounded)
		{
			this.Area = hazardArea;
			this.Damage = dmg;
			this.Knockback = knockback;
			this.NoDamageGrounded = nodmggrounded;
			Remove = false;
			Player = GameManager.GetPlayer();

            Position = Area.getCenter;
		}

		public override void Update()
		{
			if(Player.invisFrames <= 0 && Player.HP > 0 && Collision.Between(Player.worldCollider, Area))
			{
				if(NoDamageGrounded)
				{
					// With NoDamageGrounded, the player is hurt only while airborne and not moving
					// upward, since negative Y velocity means rising.
					if(Player.collisions.airTime <= 0 || Player.Velocity.Y < 0) return;
				}

				AudioManager.PlaySound("CharHurt", RNG.GetF(0.4f, 0.6f), RNG.GetF(-0.15f, 0.15f));
				Player.TakeDamage(Damage, AttackElement.Pierce, false, false);
				// The 60 frames stop the zone from damaging the player again on every following
				// frame, because the check above needs invisFrames to be 0 or below.
				Player.invisFrames = 60;
				Player.hyperArmourFlash = 15;
				Player.hurt = 15;
				if(Knockback) {
					// The push goes opposite to the player's facing, 2 units sideways and 4 up.
					Player.Knockback(new Vector2(Player.facingRight ? -2 : 2, -4));
				}
			}
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
		}
	}
}
