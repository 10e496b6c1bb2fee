/*
 * Runs a regular chest that opens when the player presses up while no enemies are on camera. On
 * opening it either rains coins or throws its item a set number of times. The constructor builds
 * an id from the room and position. Interaction() records that id in GameManager.CollectedChests,
 * and Reset() reads it back to show the chest already open. Update() holds the closed frame until
 * the chest is triggered, then pays out coins two per tick until goldAmount is reached.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace LanneRia.GameObjects
{
    public class InteractableChest : InteractableObject
    {
        public ItemEnum ItemFromChest;
        public int ItemFromChestCount;
        public byte roomID;
        public string id = "";
        public bool goldChest;
        public int goldAmount;
        public bool noDialogue;

        private bool rainingGold;
        private int rainedGold;

        public InteractableChest(Vector2 position, int width, int height, DialogueBoxSentence[] thingsToSay, ItemEnum Item = ItemEnum.None, int ItemCount = 1, byte roomID_ = 0)
        {
            roomID = roomID_;
            ItemFromChest = Item;
            // At least one item is thrown, so a count of 0 or -3 becomes 1.
            ItemFromChestCount = Math.Max(1, ItemCount);
            animation = new QuickAnimData(ContentBank.instance.GetTexture("chest"), 50, 34, 0, 0, 3, 4);
            Position = position;
            Width = width;
            Height = height;
            sentences = thingsToSay;
            noDialogue = false;
            // sentences needs at least one entry. A first line reading "Something went wrong"
            // marks the chest as having no dialogue.
            if (sentences[0].Text == "Something went wrong")
                noDialogue = true;

            indicateThatPlayerCanInteract = false;
            arrowup = ContentBank.instance.GetTexture("arrowup");
            t = 0;
            objectType = InteractableObjectType.sign;
            interactionType = InteractionType.pressUp;
            this.rainingGold = false;
            this.goldChest = false;
            this.goldAmount = 0;
            this.rainedGold = 0;

            UpdateText();
            // Built from the room number and the position text, so two chests at the same spot in
            // one room would share an id.
            this.id = roomID + ":" + Position + ":Chest";
            drawZ = 0f;
        }

        public void InitGold(int gold)
        {
            goldChest = true;
            goldAmount = gold;
            rainingGold = false;
            rainedGold = 0;
            // Clears the item so a gold chest carries only coins; Interaction prefers gold anyway.
            ItemFromChest = ItemEnum.None;
        }

        public override void Reset()
        {
            indicateThatPlayerCanInteract = false;
            if (!GameManager.CollectedChests.Contains(id))
            {
                rainingGold = false;
                rainedGold = 0;
                dontDrawArrow = false;
                base.Reset();
            }
            else
            {
                // Already opened: frame 5 is shown and all coins are marked as paid, so nothing
                // rains again.
                triggered = true;
                dontDrawArrow = true;
                animation.SetFrame(5);
                rainingGold = false;
                rainedGold = goldAmount;
            }
        }

        public override void Update()
        {
            base.Update();
            // Holds the first frame while closed, so Animate below can't move the lid before
            // opening.
            if (!triggered)
                animation.SetFrame(0);

            #region raining gold
            if (rainingGold)
            {
                
                // Up to two coins per tick from the centre. goldAmount 5 pays out 2, 2, then 1,
                // and the break stops the last tick from overshooting.
                for (int i = 0; i < 2; i++)
                {
                    Pickup.ThrowPickup(PickupT.Coin, collider.getCenter, 26);
                    rainedGold++;

                    if(rainedGold >= goldAmount)
                    {
                        rainingGold = false;
                        break;
                    }
                }
            }
            #endregion

            animation.Animate();
        }

        protected override void Interaction()
        {
            //if the chest isnt triggered yet, trigger it
            if (!triggered)
            {
                if (FunctionDump.EnemiesInsideCamera())
                {
                    AudioManager.PlaySound("invalid", RNG.GetF(0.8f, 1f), RNG.GetF(0.8f, 1f));
                }
                else
                {
                    triggered = true;
                    dontDrawArrow = true;
                    AudioManager.PlaySound("ChestNormal", RNG.GetF(0.9f, 1), RNG.GetF(-0.1f, 0.1f));
                    // The id is recorded when the chest opens, before any coins are paid out, so
                    // after a Reset the chest shows open.
                    GameManager.CollectedChests.Add(id);

                    // Gold wins over items: ItemFromChest is only thrown when the chest has no
                    // gold to rain.
                    if (goldChest && goldAmount > 0)
                    {
                        rainingGold = true;
                    }
                    else
                    {
                        if (ItemFromChest != ItemEnum.None)
                        {
                            for (int i = 0; i < ItemFromChestCount; i++)
                            {
                                Pickup.ThrowPickupItem(ItemFromChest, collider.getCenter);
                            }
                        }
                    }
                }
            }
        }

        private void ItemParticle()
        {
            // Adds one emitter showing ItemFromChest's texture, 4 pixels below the top centre. Its
            // particles rise at 0.2 pixels per tick for a life of 60.
            Texture2D item = FunctionDump.GetItemTextureBasedOnItem(ItemFromChest);
            ParticleSystem.Get().emitters.Add(new Emitter(
                  item,
                  collider.getTopCenter + new Vector2(0, 4),
                  20,
                  item.Width,
                  item.Height,
                  1,
                  true,
                  1,
                  0,
                  0,
                  new Emission((Emission obj) =>
                  {
                      obj.color = Color.White;
                      obj.velocity = new Vector2(0, -0.2f);
                      obj.maxAmount = 0;
                      obj.life = 60;
                      obj.fadeOut = obj.life - 3;
                      obj.scale = 1;
                      obj.scaleOverLifeTime = false;
                      obj.Fire();
                  })));
        }

        protected override void DrawExtra(SpriteBatch spriteBatch)
        {
            Color c = drawColor;
            // Hidden chests fade by the room's SecretAlpha. With alpha 255 and SecretAlpha 0.5,
            // 255 - 127.5 is cast down to 127.
            if (hidden)
                drawColor.A = (byte)(drawColor.A - drawColor.A * RoomManager.instance.currentRoom.SecretAlpha);


            if (drawColor.A > 0)
                spriteBatch.Draw(animation.tex, Position - new Vector2(1, 0), animation.GetRect(), drawColor);


            // The saved colour is put back so the fade doesn't build up from one frame to the
            // next.
            if (hidden)
                drawColor = c;
        }
    }
}
