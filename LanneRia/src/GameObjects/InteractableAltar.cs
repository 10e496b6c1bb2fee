/*
 * Makes an altar that the player activates by pressing up to gain one powerup, but not while
 * enemies are on screen. Interaction checks the camera, then calls Collect, which grants the
 * powerup only if PlayerHasThisPowerup reports it missing and afterwards asks GameManager to
 * recheck powerups. Interaction then opens the altar's dialogue. The stone base and the bobbing
 * tablet are drawn in DrawExtra, at positions taken from the collider in both the constructor and
 * Reset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace LanneRia.GameObjects
{
	class InteractableAltar : InteractableObject
	{
		PowerupType pwrUp;
		private Texture2D altarBase;
		QuickAnimData altarTablet;
		private Vector2 altarPos, tabletPos;
		public InteractableAltar(Vector2 Pos, int width, int height, PowerupType type, DialogueBoxSentence[] thingsToSay)
		{
			// The collider loses 12 px on each side. For example, x 100 with width 64 becomes x
			// 112 with width 40.
			Pos.X += 12;
			width -= 24;
			Position = Pos;
			Width = width;
			Height = height;
			pwrUp = type;
			sentences = thingsToSay;
			
			arrowup = ContentBank.instance.GetTexture("arrowup");
			objectType = InteractableObjectType.altar;
			interactionType = InteractionType.pressUp;
			dontDrawArrow = false;
			// A single white pixel serves as the base animation; the altar's real art is drawn in
			// DrawExtra.
			animation = new QuickAnimData(ContentBank.instance.pixel, new Rectangle(0, 0, 1, 1), Color.White);
			MustBeInsideCollider = true;
			altarBase = ContentBank.instance.GetTexture("altarbase");
			altarTablet = new QuickAnimData(ContentBank.instance.GetTexture("altartablet"), 27, 62, 7, 0, 7, 6, 0, true, false);
			altarTablet.InitializeRows(0, 1, 0);
			player = GameManager.GetPlayer();
			UpdateText();
			drawZ = 0.0f;
			// Both sprites are placed relative to the collider's center and bottom, so they follow
			// any change to the collider.
			altarPos = new Vector2(collider.getCenter.X - 29, collider.getBottom - 28);
			tabletPos = new Vector2(collider.getCenter.X - 13, collider.getBottom - 88);
		}
		public override void Reset()
		{
			base.Reset();
			dontDrawArrow = false;
			triggered = false;
			// Recomputed because base.Reset may move the collider, and the tablet's bobbing drift
			// must not carry over.
			altarPos = new Vector2(collider.getCenter.X - 29, collider.getBottom - 28);
			tabletPos = new Vector2(collider.getCenter.X - 13, collider.getBottom - 88);
		}
		private bool PlayerHasThisPowerup()
		{
			switch (pwrUp)
			{
				case PowerupType.Dash:
					return player.powerups.Dash;
				case PowerupType.Airdash:
					return player.powerups.AirDash;
				case PowerupType.DashUltra:
					return player.powerups.DashUltra;
				case PowerupType.DashLight:
					return player.powerups.DashLight;
				case PowerupType.DashHeavy:
					return player.powerups.DashHeavy;
				case PowerupType.DashDodge:
					return player.powerups.DashDodge;
				case PowerupType.Groundpound:
					return player.powerups.GroundPound;
				case PowerupType.DoubleJump:
					return player.powerups.DoubleJump;
				case PowerupType.WaterWalk:
					// Either water powerup counts as owning both, matching Collect, which grants
					// them as a pair.
					return player.powerups.WaterWalk || player.powerups.WaterBreath;
				case PowerupType.WaterBreath:
					return player.powerups.WaterBreath || player.powerups.WaterWalk;
				case PowerupType.Hammer:
					return player.powerups.Hammer;
				case PowerupType.HammerAir:
					return player.powerups.HammerAir;
				case PowerupType.HammerCombo:
					return player.powerups.HammerCombo;
				case PowerupType.Spear:
					return player.powerups.Spear;
				case PowerupType.SpearRekka:
					return player.powerups.SpearRekka;
				case PowerupType.DiveKick:
					return player.powerups.DiveKick;
				case PowerupType.DiveKickUber:
					return player.powerups.DiveKickUber;
				case PowerupType.UpperCut:
					return player.powerups.Uppercut;
				case PowerupType.UpperSmash:
					return player.powerups.UpperSmash;
				case PowerupType.DemonEyes:
					return player.powerups.DemonEyes;
				case PowerupType.All:
					return player.powerups.HasAllPowerups();
				default:
					// Types not listed here count as owned, so Collect does nothing for them.
					return true;
			}
		}
		public override void Update()
		{
			base.Update();
			altarTablet.Animate();
			// The per-frame sine steps add up to a bounded bob with a period of about 141 frames
			// and an amplitude of roughly 0.1 × 22.5 = 2.25 px.
			tabletPos.Y += (float)System.Math.Sin((float)t / 22.5f) * 0.1f;
		}
		public void Collect()
		{
			// Returning early means the sound, the effect and the GameManager recheck happen only
			// on the first collection.
			if (PlayerHasThisPowerup())
				return;
			AudioManager.PlaySound("AbilityGet", 0.3f, 0, 0, false);
			SimpleParticleSystem.PowerUpEffect();
			switch (pwrUp)
			{
				case PowerupType.Dash:
					player.powerups.Dash = true;
					break;
				case PowerupType.DashUltra:
					player.powerups.DashUltra = true;
					break;
				case PowerupType.DashDodge:
					player.powerups.DashDodge = true;
					break;
				case PowerupType.Airdash:
					player.powerups.AirDash = true;
					break;
				case PowerupType.DashLight:
					player.powerups.DashLight = true;
					break;
				case PowerupType.DashHeavy:
					player.powerups.DashHeavy = true;
					break;
				case PowerupType.Groundpound:
					player.powerups.GroundPound = true;
					break;
				case PowerupType.DoubleJump:
					player.powerups.DoubleJump = true;
				    break;
				case PowerupType.WaterWalk:
					player.powerups.WaterWalk = true;
					player.powerups.WaterBreath = true; // 2 for 1
					break;
				case PowerupType.WaterBreath:
					player.powerups.WaterBreath = true;
					player.powerups.WaterWalk = true; // 2 for 1
					break;
				case PowerupType.Hammer:
					player.powerups.Hammer = true;
					break;
				case PowerupType.HammerCombo:
					player.powerups.HammerCombo = true;
					break;
				case PowerupType.HammerAir:
					player.powerups.HammerAir = true;
					break;
				case PowerupType.Spear:
					player.powerups.Spear = true;
					break;
				case PowerupType.SpearRekka:
					player.powerups.SpearRekka = true;
					break;
				case PowerupType.DiveKick:
					player.powerups.DiveKick = true;
					break;
				case PowerupType.DiveKickUber:
					player.powerups.DiveKickUber = true;
					break;
				case PowerupType.UpperCut:
					player.powerups.Uppercut = true;
					break;
				case PowerupType.UpperSmash:
					player.powerups.UpperSmash = true;
					break;
				case PowerupType.DemonEyes:
					player.powerups.DemonEyes = true;
					break;
				case PowerupType.All:
					// All grants everything through the debug helper rather than one flag.
					Debug.Powerups(true);
					break;
			}
			// Powerup-dependent state is rechecked after every grant.
			GameManager.CheckPowerups();
		}
		protected override void Interaction()
		{
			// While enemies are in view, the altar only plays a refusal sound with random volume
			// and pitch.
			if (FunctionDump.EnemiesInsideCamera())
			{
				AudioManager.PlaySound("invalid", RNG.GetF(0.8f, 1f), RNG.GetF(0.8f, 1f));
				return;
			}
			Collect();
			// The dialogue plays on every use, even when Collect returned without granting
			// anything.
			DialogueBox.StartText(sentences);
			player.Velocity.X = 0;
		}
		protected override void DrawExtra(SpriteBatch spriteBatch)
		{
			spriteBatch.Draw(altarTablet.tex, tabletPos, altarTablet.GetRect(), Color.White);
			spriteBatch.Draw(altarBase, altarPos, Color.White);
		}
	}
}
