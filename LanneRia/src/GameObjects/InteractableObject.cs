using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;
using System;

namespace LanneRia.GameObjects
{
	/// <summary>
	/// Base for objects fired by touch, key presses, standing inside or attacking; subclasses
	/// override Interaction to respond.
	/// </summary>
	public class InteractableObject : GameObject
	{
		public Texture2D texture;
		protected QuickAnimData animation;
		protected DialogueBoxSentence[] sentences;
		protected Texture2D arrowup;
		protected bool indicateThatPlayerCanInteract;
		// this displays window to tell player can press something to interact with thing
		public bool triggered;
		protected uint t;
		protected int Width, Height;
		public bool dontDrawArrow;
		public int colliderXOffset;  // this is for enlarging and shrinking collider left & right bounds. Useful if wanting to have thin collider that somehow lines with tiles
		public bool MustBeInsideCollider; // Player has to be inside collider to trigger interaction. Default false
		public bool hidden;
		protected Player player;

		private Rect col;

		public Rect collider
		{
			get
			{
				// Rect is created lazily and afterwards reused, with its position and size
				// refreshed on every access to follow Position.
				if (col == null)
				{
					col = new Rect(Position, Width, Height, 0);
					// Half the offset shifts the left edge in and the full offset comes off the
					// width, trimming both sides by integer halves.
					col.setOffset(colliderXOffset / 2, 0);
					// set width again. if ColliderOffset is 31, the real diff is 30 for symmetry
					col.setWidth = col.getWidth - colliderXOffset;
				}
				else
				{
					col.setPosition(Position);
					col.setWidth = Width;
					col.setHeight = Height;
					col.setOffset(colliderXOffset / 2, 0);
					// set width again. if ColliderOffset is 31, the real diff is 30 for symmetry
					col.setWidth = col.getWidth - colliderXOffset;
				}
				return col;
			}
		}

		// sign, lever etc have individual code that is independent from InteractableObject, 
		// all commonly interactions (dialogues with npcs) have to use InteractableObject
		public InteractableObjectType objectType;
		public InteractionType interactionType; // here you can alter where player has push enter or touch collider

		public InteractableObject()
		{
			arrowup = ContentBank.instance.GetTexture("arrowup");
		}

		public override void Update()
		{
			// t keeps counting while paused so the arrow bob timer never stops.
			t++;
			if (GameManager.pause) return;

			// Fetched every frame so a replaced player object is picked up.
			player = GameManager.GetPlayer();

			CheckInteraction();
		}

		public void SetWidthHeight(int w, int h)
		{
			Width = w;
			Height = h;
		}

		protected virtual void CheckInteraction()
		{
			if (GameManager.pause) return;
			switch (interactionType)
			{
				case (InteractionType.pressUp):
					InteractionTypePressUpOrDown(true);
					break;
				case (InteractionType.pressDown):
					InteractionTypePressUpOrDown(false);
					break;
				case (InteractionType.touchCollider):
					InteractionTypeTouch();
					break;
				case (InteractionType.beInsideOfCollider):
					InteractionTypeInsideCollider();
					break;
				case (InteractionType.attackCollider):
					InteractionTypeAttack();
					break;
			}
		}

		protected virtual void Interaction()
		{
			
		}

		private void InteractionTypePressUpOrDown(bool pressUp)
		{
			if (PlayerAndThisColliding())
			{
				indicateThatPlayerCanInteract = true;
				// Needs the player nearly still, not attacking or parrying, and the matching key
				// freshly pressed, not held.
				if (System.Math.Abs(player.Velocity.X) < 0.5f && !player.attackProcessor.Active && player.stateFight != CreatureStateFight.parry && ((pressUp && PlayerInput.up.pressed) || (!pressUp && PlayerInput.down.pressed)))
				{
					Interaction();
				}
			}
			else indicateThatPlayerCanInteract = false;
		}

		private void InteractionTypeTouch()
		{
			if (PlayerAndThisColliding())
			{
				Interaction();
			}
		}

		// only trigger thing if player is inside the collider limits (can't be even half outside borders)
		private void InteractionTypeInsideCollider()
		{
			// Strict comparisons: a player touching an edge exactly still counts as outside.
			if (PlayerAndThisColliding() && player.getAirTime <= 0)
			{
				if (player.worldCollider.getLeft > this.collider.getLeft
					&& player.worldCollider.getRight < this.collider.getRight
					&& player.worldCollider.getTop > this.collider.getTop
					&& player.worldCollider.getBottom < this.collider.getBottom)
				{
					Interaction();
				}
			}
		}

		// like npc, but attack button instead of up
		private void InteractionTypeAttack()
		{
			if (PlayerAndThisColliding())
			{
				indicateThatPlayerCanInteract = true;
				if (PlayerInput.attackLight.pressed || PlayerInput.attackHeavy.pressed) Interaction();
			}
			else indicateThatPlayerCanInteract = false;
		}

		public virtual void UpdateText()
		{
			if (sentences != null && sentences.Count()>0)
			{
				foreach (DialogueBoxSentence sentence in sentences)
				{
					sentence.Text = FunctionDump.ReplacePatternTiledKeys(sentence.Orig);
					sentence.InitializeWords();
				}
			}
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			DrawExtra(spriteBatch);
		}

		public virtual void DrawArrow(SpriteBatch spriteBatch)
		{
			if (indicateThatPlayerCanInteract && !GameManager.pause && !dontDrawArrow)
			{
				// One full bob period is 40 ticks, swinging 5 px up and down.
				float modifier = 5f * (float)Math.Sin(1f * t * 0.5f * MathHelper.Pi / 10);
				Vector2 arrowPos = collider.getTopCenter + new Vector2(-arrowup.Width / 2, -arrowup.Height * 2);
				arrowPos.Y += modifier;
				spriteBatch.Draw(arrowup, arrowPos, Color.White);
			}
		}

		protected virtual void DrawExtra(SpriteBatch spriteBatch)
		{
			if (texture != null) spriteBatch.Draw(texture, Position, drawColor);
		}

		public virtual void DrawUI(SpriteBatch spriteBatch)
		{
		}

		// deprecate this function, use only half dimension for the left side.. hopefully useful when also collision check (certain) npc is behind (another) interactableobject
		private bool PlayerAndThisColliding()
		{
			// MustBeInsideCollider only checks the horizontal edges; vertical overlap alone is
			// enough.
			bool p = Collision.Between(player.worldCollider, collider);
			// true if player width inside collider side.. in more general words player is not standing half outside away from interactable object
			if (MustBeInsideCollider)
			{
				if (player.worldCollider.getLeft < collider.getLeft || player.worldCollider.getRight > collider.getRight) p = false;
			}

			switch (interactionType)
			{
				case (InteractionType.pressUp):
				case (InteractionType.pressDown):
				case (InteractionType.attackCollider):
					// Key and attack triggers only fire on the ground; falling through to false
					// covers airborne players.
					if (p && player.getAirTime <= 0) return true;
					break;
				case (InteractionType.touchCollider):
					// return collider bool
					return p;
				case (InteractionType.beInsideOfCollider):
					// return collider bool
					return p;
				default:
					return p;
			}
			return false;
		}

		public virtual void Reset()
		{
			t = 0;
			Remove = triggered = false;
			indicateThatPlayerCanInteract = false;
		}
	}
}
