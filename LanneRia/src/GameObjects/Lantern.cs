/*
 * A LightSource struct flickers a light's scale between a minimum and maximum, stepping a random
 * amount every third update, and draws the light texture centred at that scale. A Lantern follows
 * a creature once activated. Each update it animates, drains one stamina from its master every 20
 * ticks, and switches itself off with a particle when stamina reaches zero. It also eases toward a
 * point beside the master and updates its light. The tick counter t drives both the stamina drain
 * and the vertical bob.
 */
using LanneRia.Colliders;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace LanneRia.GameObjects
{
	public struct LightSource
	{
		public Texture2D lightTexture;
		public bool hasLight;
		public float lightMin,
			lightMax,
			lightNow,
			lightSpeed;
		public bool lightIsGrowing;
		public float lightYPosAdjust;

		private int t;

		/// <summary>
		/// Swaps a reversed range, clamps the minimum at zero and keeps at least a 0.1 gap; the
		/// stored speed ends as 0.005 whatever is passed.
		/// </summary>
		public void Init(Texture2D LightTexture, bool HasLight = false, float LightMin = 1f, float LightMax = 1.2f, float LightSpeed = 0.01f, float LightYPosAdjust = -8)
		{
			lightTexture = LightTexture;
			hasLight = HasLight;
			if (LightMin > LightMax)
			{
				float swap = LightMin;
				LightMin = LightMax;
				LightMax = swap;
			}
			if (LightMin <= 0) { LightMin = 0f; }
			if (LightMax == LightMin) { LightMax = LightMin + 0.1f; }
			if (LightSpeed < 0) { LightSpeed = 0.01f; }
			LightSpeed = 0.005f;
			lightMin = lightNow = LightMin;
			lightMax = LightMax;
			lightSpeed = LightSpeed;
			lightIsGrowing = true;
			lightYPosAdjust = LightYPosAdjust;
			t = 0;
		}

		public void UpdateLight()
		{
			if (hasLight)
			{
				// Changes scale only on every third call; each step is lightSpeed times
				// RNG.GetI(1, 4).
				if (t % 3 == 0)
				{
					if (lightIsGrowing)
					{
						lightNow += lightSpeed * RNG.GetI(1, 4);
						if (lightNow >= lightMax)
						{
							lightNow = lightMax;
							lightIsGrowing = false;
						}
					}
					// This is a separate if, so on the tick the maximum is reached the light
					// already steps back down.
					if (!lightIsGrowing)
					{
						lightNow -= lightSpeed * RNG.GetI(1, 4);
						if (lightNow <= lightMin)
						{
							lightNow = lightMin;
							lightIsGrowing = true;
						}
					}
				}
				t++;
			}
		}

		public void DrawLight(SpriteBatch spriteBatch, Vector2 drawPosition, int alphaMultiplier = 1)
		{
			if (!hasLight) return;
			if (lightTexture == null) return;
			Vector2 scale = new Vector2(1, 1) * lightNow;
			// The centre origin makes scaling grow the light evenly around drawPosition.
			Vector2 origin = new Vector2(lightTexture.Width, lightTexture.Height) * 0.5f;
			drawPosition.Y += lightYPosAdjust;
			spriteBatch.Draw(lightTexture, drawPosition, null, Color.White, 0f, origin, scale, SpriteEffects.None, 0f);
		}
	}

	public class Lantern : WorldObject
	{
		public float accel;
		public int t;
		public float homingRange;
		bool homeToPlayer;
		public Creature Master;
		QuickAnimData heart;
		Vector2 origin;
		public LightSource lightSource;
		bool active;
		float speed = 5f;
		Vector2 dir;

		public bool GetActive { get { return active; } }

		public Vector2 GetLightSourceDrawPos()
		{
			// The offset 10, 12.5 is half of the 20x25 heart frame, then moved 6 px lower.
			Vector2 p = Position + new Vector2(10, 12.5f);
			p.Y += 6;
			return p;
		}

		public Lantern(Vector2 pos, Creature master) : base(new Vector2(), 16, 16, new Vector2())
		{
			Position = pos;
			active = false;
			homeToPlayer = true;
			heart = new QuickAnimData(ContentBank.instance.GetTexture("heartlantern"),
				20, 25, 4, 0, 4, 8, 0, true);
			t = 0;
			homingRange = 128;
			Master = master;
			// The target offset is relative to the master's centre: it centres the frame and sits
			// 48 px above.
			origin = new Vector2(-10, -12.5f);
			origin.Y -= 48;

			lightSource.Init(ContentBank.instance.GetTexture("lightlantern"), true, 0.75f, 0.9f, 0.0075f, -8f);
		}

		public void Activate()
		{
			active = true;
			Position = Master.worldCollider.getCenter - new Vector2(10, 12.5f);
		}

		public void Deactivate()
		{
			if (!active) return;
			SimpleParticleSystem.CreateSimpleAnimatedParticle(heart.tex, Color.White, Position, new Vector2(0f, RNG.GetF(-0.5f, -0.25f)), 45, 30, 4, 20, 25, 8, 0);
			active = false;
		}

		public override void Update()
		{
			if (!active) return;
			heart.Animate();
			// Because t starts at 0, the first active update already drains a point.
			if (t % 20 == 0) { Master.ChangeStamina(-1); }
			if (Master.STM <= 0) { Deactivate(); }
			Movement();
			lightSource.UpdateLight();
			t++;
		}

		private void Movement()
		{
			Vector2 prev = new Vector2(origin.X, origin.Y);
			// The offset is shifted 56 px toward the facing side, raised 32 while up is held or
			// lowered 64 while down is held, and restored from prev at the end.
			origin.X += (Master.facingRight) ? 56 : -56;
			if (PlayerInput.up.held) { origin.Y -= 32; }
			else if (PlayerInput.down.held) { origin.Y += 64; }
			// Moves a fraction accel of the remaining gap each frame.
			Position += ((Master.worldCollider.getCenter - Position + origin) * accel);
			// Squared distance is compared with 128 * 5 = 640, so acceleration builds beyond about
			// 25 px; it climbs 0.0008 per frame to 0.04 and drops 0.004 per frame when close.
			if ((Master.worldCollider.getCenter - Position + origin).LengthSquared() > homingRange * 5 && homeToPlayer)
			{
				accel += 0.0008f;
				if (accel >= 0.04f) { accel = 0.04f; }
			}
			else
			{
				accel -= 0.004f;
				if (accel <= 0f) { accel = 0f; }
			}
			Position.Y += (float)Math.Sin(t / 30f) * 0.15f;
			origin = prev;
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if (!active) return;
			spriteBatch.Draw(heart.tex, Position, heart.GetRect(), Color.White);
		}

		public override void DrawAlpha(SpriteBatch spriteBatch)
		{
			base.DrawAlpha(spriteBatch);
		}
	}
}
