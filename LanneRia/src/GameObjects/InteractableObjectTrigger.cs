/*
 * A one-time touch trigger for encounters. First contact records the trigger's id as used and sets
 * the global room lock from LockRoom. It can also switch music, alert every living enemy within
 * 512 units of the player, and add any ambushers to the room with a fade and a sound. While the
 * room stays locked, Update scans for any living hostile creature within 512 units. Once none
 * remain, it shows the extra dialogue, unlocks the room, restores the previous music and removes
 * itself. Reset removes a trigger whose id has already been recorded.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace LanneRia.GameObjects
{
	public class InteractableObjectTrigger : InteractableObject
	{	
		Song oldMusic;
		Song triggerMusic;
		
		public bool LockRoom;
		string id;

		public int Ambush;
		public List<Enemy> Ambushers = new List<Enemy>();
		DialogueBoxSentence[] extraSentences;

		public InteractableObjectTrigger(Vector2 position, int width, int height, DialogueBoxSentence[] dialog, DialogueBoxSentence[] extraDialog, byte room, bool lockRoom = false, string musictoplay = "")
		{
			this.Position = position;
			this.Width = width;
			this.Height = height;
			this.sentences = dialog;
			this.extraSentences = extraDialog;
			LockRoom = lockRoom;
			triggerMusic = null;
			// An empty or null name leaves triggerMusic null, so touching the trigger leaves the
			// music unchanged.
			if(!string.IsNullOrEmpty(musictoplay)) triggerMusic = ContentBank.instance.GetMusic(musictoplay);
			this.texture = null;
			dontDrawArrow = true;
			this.interactionType = InteractionType.touchCollider;
			this.objectType = InteractableObjectType.trigger;
			// The id comes from the room number and the starting position, so two triggers at the
			// same position in the same room share one saved state.
			id = "Trigger" + ":" + room + ":" + this.Position;
			UpdateText();
			UpdateTextExtra();
		}

		/// <summary>
		/// Replaces the list outright. The enemies stay out of the room until the trigger fires.
		/// </summary>
		public void InitAmbush(List<Enemy> ambushers)
		{
			Ambushers = ambushers;
		}

		protected override void Interaction()
		{
			if(!triggered) {
				// When LockRoom is false this writes false, which clears any lock that was already
				// set.
				GameManager.lockedRoom = LockRoom;
				triggered = true;
				GameManager.TriggeredUniqueTriggers.Add(id);

				if(triggerMusic != null) {
					oldMusic = AudioManager.getPlayingSong;
					AudioManager.PlayMusic(triggerMusic);
				}

				//fully alert all enemies
				foreach(Enemy go in RoomManager.instance.currentRoom.roomObjects.OfType<Enemy>()) {
					// Alerting skips only player-type creatures, while the clear check in Update
					// also ignores NPCs and props.
					if(go.type != CreatureType.player && go.HP > 0 && Vector2.Distance(go.worldCollider.getCenter, player.worldCollider.getCenter) <= 512)
						go.Alert(9999);
				}
				foreach(Enemy go in RoomManager.instance.currentRoom.extraObjects.OfType<Enemy>()) {
					if(go.type != CreatureType.player && go.HP > 0 && Vector2.Distance(go.worldCollider.getCenter, player.worldCollider.getCenter) <= 512)
						go.Alert(9999);
				}

				//Ambush Enemies spawn
				if(Ambushers.Count > 0) {
					FadeBlock.StartFade(true, 0.04f, 6, 0, Color.Black, null, true);
					AudioManager.PlaySound("Ambush", 1f, 0, 0);
					for(int i = 0; i < Ambushers.Count; i++) {
						// Ambushers join the extra objects, which Update's clear check also scans,
						// so the lock holds until they die or leave the 512-unit radius.
						RoomManager.instance.currentRoom.AddExtraEnemy(Ambushers[i]);
					}
				}
			}
		}

		public override void Update()
		{
			base.Update();
			if(triggered) {
				if(GameManager.lockedRoom) {
					bool isDead = true;
					// A creature counts as a living hostile if it is not a player, NPC or prop,
					// has HP above 0, and is within 512 units of the player.
					foreach(Creature go in RoomManager.instance.currentRoom.roomObjects.OfType<Creature>()) {
						if(go.type != CreatureType.player && go.type != CreatureType.npc && go.type != CreatureType.prop && go.HP > 0 && Vector2.Distance(go.worldCollider.getCenter, player.worldCollider.getCenter) <= 512) {
							isDead = false;
							break;
						}
					}
					// Extra objects are scanned only when no hostile was found among the room
					// objects.
					if(isDead) {
						foreach(Creature go in RoomManager.instance.currentRoom.extraObjects.OfType<Creature>()) {
							if(go.type != CreatureType.player && go.type != CreatureType.npc && go.type != CreatureType.prop && go.HP > 0 && Vector2.Distance(go.worldCollider.getCenter, player.worldCollider.getCenter) <= 512) {
								isDead = false;
								break;
							}
						}
					}
					if(isDead) {
						if(extraSentences != null) DialogueBox.StartText(extraSentences);
						GameManager.lockedRoom = false;
						this.Remove = true;
						// oldMusic is set only when the trigger had its own music, so a trigger
						// without music never changes the track here.
						if(oldMusic != null) {
							AudioManager.PlayMusic(oldMusic);
						}
					}
				}
			}
		}
		
		void UpdateTextExtra()
		{
			// Dialogue text gets its pattern keys replaced and its words prepared once, at
			// construction.
			if(extraSentences != null && extraSentences.Count() > 0) {
				foreach(DialogueBoxSentence s in extraSentences) {
					s.Text = FunctionDump.ReplacePatternTiledKeys(s.Text);
					s.InitializeWords();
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
		
		public override void Reset()
		{
			// Ambushers are reset whether or not the trigger has fired.
			foreach(Enemy e in Ambushers)
				e.Reset();

			if(GameManager.TriggeredUniqueTriggers.Contains(id))
			{
				triggered = true;
				dontDrawArrow = true;
				Remove = true;
			}
			else base.Reset();
		}
	}
}
