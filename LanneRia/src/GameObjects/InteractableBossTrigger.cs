/*
 * A one-time touch trigger that plays a dialogue sequence and then removes itself. Touching its
 * collider runs Interaction, which starts the dialogue and sets triggered, and the next check in
 * Update flags the object for removal.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace LanneRia.GameObjects
{
    class InteractableBossTrigger : InteractableObject
    {
        public InteractableBossTrigger(Vector2 position, int width, int height, DialogueBoxSentence[] thingsToSay)
        {
            Position = position;
            Width = width;
            Height = height;

            sentences = thingsToSay;
            indicateThatPlayerCanInteract = false;
            arrowup = ContentBank.instance.GetTexture("arrowup");

            t = 0;
            triggered = false;
            objectType = InteractableObjectType.trigger;

            interactionType = InteractionType.touchCollider;

            UpdateText();
        }

        public override void Update()
        {
            base.Update();

            // The dialogue has already started by the time triggered is true, so removal cannot
            // cut it off, and the guard in Interaction stops it from starting again before
            // removal.
            if (triggered)
                Remove = true;
        }

        override protected void Interaction()
        {
            if (!triggered)
            {
                DialogueBox.StartText(sentences);
                triggered = true;
            }
        }
    }
}
