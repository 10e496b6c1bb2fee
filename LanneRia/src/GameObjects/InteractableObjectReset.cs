/*
 * An invisible touch trigger that sends the player back to the room's entry point. On first
 * contact it locks the player's controls for 100 frames and starts a fade in flashColor. The
 * fade's callback moves the player to RoomEnterPosition. It then ignores contact for 180 Update
 * calls before re-arming itself; Reset also re-arms it at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace LanneRia.GameObjects {
	public class InteractableObjectReset : InteractableObject {	
		Color flashColor;
		int triggerCooldown;
		
		public InteractableObjectReset(Vector2 position, int width, int height, Color col) {
			this.Position = position;
			this.Width = width;
			this.Height = height;
			this.texture = null;
			dontDrawArrow = true;
			flashColor = col;
			this.interactionType = InteractionType.touchCollider;
			this.objectType = InteractableObjectType.other;
			UpdateText();
			forceUpdate = true;
		}

		protected override void Interaction()
		{
			if(!triggered) {
				triggered = true;
				GameManager.GetPlayer().charLockdownFrames = 100;
				GameManager.GetPlayer().DialogStarted();
				// Setting Position, oldPosition and cleanPos together means no previous-frame
				// position on the far side of the room remains after the teleport.
				FadeBlock.StartFade(true, 0.01f, 0, 30, flashColor, (Player p_ptr) => { GameManager.GetPlayer().Position = GameManager.GetPlayer().oldPosition = GameManager.GetPlayer().cleanPos = GameManager.GetPlayer().RoomEnterPosition; }, false);
				triggerCooldown = 180;
			}
		}

		public override void Update()
		{
			base.Update();
			// The cooldown counts down only while triggered. Reaching zero clears triggered, so
			// the next touch fires again.
			if(triggered && triggerCooldown > 0) {
				triggerCooldown--;
				if(triggerCooldown <= 0) {
					triggered = false;
				}
			}
		}
		
		public override void Draw (SpriteBatch spriteBatch)
		{
		}

		protected override void DrawExtra (SpriteBatch spriteBatch)
		{
		}

		public override void DrawArrow(SpriteBatch spriteBatch)
		{
		}
		
		/// <summary>
		/// Clears triggered but not triggerCooldown, so a leftover cooldown may still count down
		/// afterwards.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.triggered = false;
			this.dontDrawArrow = true;
			Remove = false;
		}
	}
}
