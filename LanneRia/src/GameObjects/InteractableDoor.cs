/*
 * Runs a door that, on interaction, pauses the game, fades to black and then moves the player into
 * the linked room. Initialize() supplies the arrival point; until it is called, placePlayerTo
 * stays at its default. ChangeRoom() runs as a fade-out event: it grounds the player, switches
 * rooms, grounds the player again, sets camera limits and unpauses.
 */
using LanneRia.Colliders;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace LanneRia.GameObjects
{
    class InteractableDoor : InteractableObject
    {
        Vector2 placePlayerTo;
        public string doorName = "";
        public string doorConnectName = "";
        public byte doorLeadsToRoomWithID;
        public bool initialized;
        public bool dontDrawDoor;

        Vector2 drawPos;
        bool posInitialized;

        public InteractableDoor(byte roomID, string name, string connect, Vector2 pos, int width, int height, int collOffsetX, Texture2D doorTexture = null, bool noDoor = false)
        {
            doorLeadsToRoomWithID = roomID;
            doorName = name;
            doorConnectName = connect;
            Position = pos;
            Width = width;
            Height = height;
            colliderXOffset = collOffsetX;
            MustBeInsideCollider = true;
            if (doorTexture == null)
                texture = ContentBank.instance.GetTexture("doorwaytest");
            else
                texture = doorTexture;

            dontDrawDoor = noDoor;
            // A missing texture also hides the door, so DrawExtra never draws a null texture.
            if (texture == null)
                dontDrawDoor = true;

            drawZ = 0f;
            // Fixed at construction, 5 pixels left of Position; moving Position later doesn't move
            // the drawing.
            drawPos = Position + new Vector2(-5, 0);
        }

        public void Initialize(Vector2 playerPlace)
        {
            initialized = true;
            placePlayerTo = playerPlace;
        }

        protected override void Interaction()
        {
            GameManager.pause = true;
            GameManager.instance.game.StartFadeToBlack(0, 20, 0.075f);
            // Clearing first leaves ChangeRoom as the only fade-out handler, so a second press
            // during the fade can't queue it twice.
            EventManager.ClearFadeInAndOutEvents();
            EventManager.EventsAfterFadeOut += ChangeRoom;
        }

        protected override void DrawExtra(SpriteBatch spriteBatch)
        {
            if (dontDrawDoor)
                return;

            spriteBatch.Draw(texture, drawPos, drawColor);
        }

        private void ChangeRoom()
        {
            GameManager.GetPlayer().Position = placePlayerTo;
            Collision.ShuntAboveGround(GameManager.GetPlayer());
            Collision.GroundCreature(GameManager.GetPlayer(), -1);
            RoomManager.instance.ChangeRoomTo(doorLeadsToRoomWithID, false, true);
            // Grounding is repeated after the room switch, so the player is settled against the
            // ground in place once the new room is active.
            Collision.ShuntAboveGround(GameManager.GetPlayer());
            Collision.GroundCreature(GameManager.GetPlayer(), -1);
            RoomManager.instance.SetCameraLimits();
            GameManager.pause = false;
        }
    }
}
