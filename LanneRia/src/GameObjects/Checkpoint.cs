/*
 * A checkpoint zone that the player stands inside and activates by pressing up, with a Catpoint
 * that it updates, resets and draws. Interaction saves the player's position, pauses the game and
 * fades to black. Event hooks then restore health and stamina and show the dialogue.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace LanneRia.GameObjects
{
    class Checkpoint : InteractableObject
    {
        Catpoint kitty;

        public Checkpoint(Vector2 position, int width, int height, DialogueBoxSentence[] thingsToSay)
        {
            Position = position;
            Width = width;
            Height = height;
            sentences = thingsToSay;
            indicateThatPlayerCanInteract = false;
            arrowup = ContentBank.instance.GetTexture("arrowup");
            t = 0;
            objectType = InteractableObjectType.checkpoint;
            interactionType = InteractionType.pressUp;
            MustBeInsideCollider = true;
            Texture2D checkpointHoleTexture = ContentBank.instance.GetTexture("catHole");

            // The cat sits 73.5 minus half the collider width to the left and 215 minus the
            // collider height above Position; a 100-tall collider puts it 115 up.
            kitty = new Catpoint(Position - new Vector2(73.5f - (float)collider.getWidth * 0.5f, 215 - (float)collider.getHeight));

            UpdateText();
        }

        public override void Reset() 
        {
            base.Reset();
            kitty.Reset();
        }

        public override void Update()
        {
            base.Update();
            kitty.Update();
        }

        protected override void Interaction() 
        {
            AudioManager.PlaySound("CatPurr");
            // Centres the player on the checkpoint: with centre X 500 and player width 40, the
            // saved X is 480.
            int newPlayerX = (int)collider.getCenter.X - player.worldCollider.getWidth / 2;

            GameManager.TimesSaved++;
            SaveGame.instance.WriteData(new Vector2(newPlayerX, player.worldCollider.getY - 1));

            
            GameManager.pause = true;
            player.Velocity.X = 0;
            // Health and stamina refill while the screen is black, and the dialogue waits until
            // the fade-in ends.
            EventManager.EventsAfterFadeOut += RestoreHP;
            EventManager.EventsAfterFadeIn += ShowDialogue;
            GameManager.instance.game.StartFadeToBlack(0, 60, hasFadeIn: true);
        }

        public void RestoreHP()
        {
            GameManager.GetPlayer().HP = GameManager.GetPlayer().maxHP;
            GameManager.GetPlayer().STM = GameManager.GetPlayer().maxSTM;
        }

        public void ShowDialogue() 
        {
            DialogueBox.StartText(sentences, default(Color));
        }


        protected override void DrawExtra(SpriteBatch spriteBatch)
        {
        }

        /// <summary>
        /// Draws the cat separately, since DrawExtra draws nothing.
        /// </summary>
        public void DrawCat(SpriteBatch spriteBatch)
        {
            kitty.Draw(spriteBatch);
        }
    }
}
