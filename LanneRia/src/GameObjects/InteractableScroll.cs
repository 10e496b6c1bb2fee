/*
 * A floating pickup that gives the player one powerup when touched. Interaction shows its
 * dialogue, sets the matching flag on player.powerups, plays the pickup effect, calls
 * GameManager.CheckPowerups and removes the scroll. If the player already owns the powerup, it
 * only shows the dialogue and marks itself triggered. Each Update pulses the alpha of a crimson
 * outline and drifts the scroll up and down. Reset puts it back at its starting position and
 * removes it if it was taken or is already owned. Reset also sets a flag so the next Update checks
 * ownership once more.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;

namespace LanneRia.GameObjects {
    //Derive from InteractableObject
    class InteractableScroll : InteractableObject {


		PowerupType powerup;


		//animation based
		Rectangle outlineRect;
		/// <summary>
		/// The outline alpha moves 0.02 per frame between minAlpha and maxAlpha: 25 frames down, a
		/// 10-frame hold, 25 frames up and another hold.
		/// </summary>
		float alpha = 1f;
		float minAlpha = 0.5f;
		float maxAlpha = 1f;
		bool growing = false;

		/// <summary>
		/// Frames left to hold the alpha at its current extreme before it turns around.
		/// </summary>
		int stay = 10;

		Vector2 startingPosition;

		/// <summary>
		/// Set by Reset so that the next Update checks ownership again and removes the scroll if
		/// the powerup is owned.
		/// </summary>
		bool testIt = false;

        public InteractableScroll(Vector2 position, int width, int height, DialogueBoxSentence[] thingsToSay, PowerupType power) {
            // Kept separately because Update keeps moving Position.Y, and Reset has to restore the
            // starting position.
            this.startingPosition = this.Position = position; 
            this.Width = width; this.Height = height; 
            this.sentences = thingsToSay;
            this.indicateThatPlayerCanInteract = false;
            this.arrowup = ContentBank.instance.GetTexture("arrowup");

			this.powerup = power;

			this.dontDrawArrow = true;

			this.t = 0;
			this.triggered = false;
			this.objectType = InteractableObjectType.trigger;
			this.interactionType = InteractionType.touchCollider;

			this.UpdateText();

			// A 3-frame strip of 25×26 frames on row 0, looping and advancing every 10 Animate
			// calls.
			animation = new QuickAnimData(ContentBank.instance.GetTexture("scroll"), 25, 26, 3, 0, 3, 10, 0, true, false, Color.White);

			alpha = 1f;
			growing = false;
			stay = 10;

			// The outline sits in the row below the frames (y 26) and is 27×28. It is drawn one
			// pixel further up and left than the sprite, so it overhangs the 25×26 frame by one
			// pixel on each side.
			outlineRect = new Rectangle(0, 26, 27, 28);

			player = GameManager.GetPlayer();
			testIt = false;
        }
        public override void Update ()
        {
			if(stay > 0) stay--;
			else if(growing) {
				alpha += 0.02f;
				if(alpha > maxAlpha) {
					alpha = maxAlpha;
					growing = false;
					stay = 10;
				}
			}
			else {
				alpha -= 0.02f;
				if(alpha < minAlpha) {
					alpha = minAlpha;
					growing = true;
					stay = 10;
				}
			}


			// A sine term is added to Y every frame rather than assigned, so the offset builds up
			// into a bob; t is set back to 0 in the constructor and in Reset.
			Position.Y += (float)Math.Sin((float)t / 25f) * 0.334f;
            animation.Animate();
            base.Update();

			if(testIt) {
				testIt = false;	
				if(PlayerHasThisPowerup()) {
					triggered = true;
					Remove = true;
				}
			}
        }

		public override void Reset()
		{
			base.Reset();
			
			Position = startingPosition;
			// This and the testIt check in Update both use PlayerHasThisPowerup, so a None scroll,
			// which counts as owned, is removed on every Reset.
			if(triggered || PlayerHasThisPowerup()) Remove = true;
			t = 0;
			testIt = true;
		}

        protected override void Interaction ()
        {
            if(!triggered) {
                // The dialogue plays even when the powerup is already owned.
                if(sentences != null && sentences.Length > 0) DialogueBox.StartText(sentences);
                triggered = true;
				// An owned powerup leaves the scroll in place but triggered, so it does nothing
				// more until a Reset removes it.
				if(PlayerHasThisPowerup()){
					return;
				} 

				AudioManager.PlaySound("AbilityGet", 0.3f, 0, 0);
				SimpleParticleSystem.PowerUpEffect();

				switch(this.powerup) {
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
					
					// WaterWalk and WaterBreath each grant both flags.
					case PowerupType.WaterWalk:
					player.powerups.WaterWalk = true;
					player.powerups.WaterBreath = true;
					break;
					
					case PowerupType.WaterBreath:
					player.powerups.WaterBreath = true;
					player.powerups.WaterWalk = true;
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

					// All goes through Debug.Powerups rather than setting individual flags.
					case PowerupType.All:
					Debug.Powerups(true);
					break;

					// None grants nothing but still plays the sound and effect and removes the
					// scroll.
					case PowerupType.None:
					break;
				}

				GameManager.CheckPowerups();

                this.Remove = true;
            }
        }

		bool PlayerHasThisPowerup()
		{
			switch(this.powerup) {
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

				// Either water flag counts as owned, matching how Interaction grants both
				// together.
				case PowerupType.WaterWalk:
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
				
				case PowerupType.None:
				// None and any unlisted value count as already owned.
				default:
				return true;
			}
		}
		
		protected override void DrawExtra (SpriteBatch spriteBatch)
		{
			// The frame is drawn at Position minus 5 and the outline at minus 6, which centres the
			// larger outline around the frame.
			spriteBatch.Draw(this.animation.tex, this.Position - new Vector2(5), this.animation.GetRect(), Color.White);		
			
			spriteBatch.Draw(this.animation.tex, this.Position - new Vector2(6), outlineRect, new Color(Color.Crimson, alpha));		
			
			if(Debug.showInteractableColliders) Debug.DrawBorder(spriteBatch, new Rect(Position, Width, Height, 0), 1, Color.Blue);
		}
    }
}
