/*
 * Detects the player crossing the edge of one room exit and moves them into the linked room. Each
 * frame, Update checks that the player is within the door's span and has passed its edge, then
 * DoTheThing works out where the player should appear so their offset from the door carries over.
 * A door with areaChanger set pauses the game, lowers the music, pushes the player onward and
 * starts a fade to black. TheChange is queued on EventManager.EventsAfterFadeOut to apply the
 * stored position after the fade. Other doors change room at once. Init must be called first, or
 * Update does nothing.
 */
using LanneRia.Colliders;
using Microsoft.Xna.Framework;
using LanneRia.GameObjects;
using System;

namespace LanneRia
{
    class Door
    {
        

        /// <summary>
        /// World-space rectangle of the door; the entry tests compare the player's collider against
        /// its edges with a 16-pixel tolerance along the door's span.
        /// </summary>
        public Rect doorCollider;
        public Vector2 position;
        public byte doorLeadsToRoomWithID;
        public string doorName;
        public string doorConnectName;
        /// <summary>
        /// Spawn point in the destination room, set by Init; the player's offset from the door is
        /// added to it before use.
        /// </summary>
        public Vector2 placePlayerTo;
        Player Player;
        public DoorType doorType;
        /// <summary>
        /// False until Init runs; Update returns early while it is false, so the door can't fire
        /// without a spawn point.
        /// </summary>
        public bool initialized;
        public bool areaChanger;

        /// <summary>
        /// Written by DoTheThing and read later by TheChange, which runs only after the fade-out
        /// for area-changing doors.
        /// </summary>
        Vector2 PlayersCorrectedPositionAfterChangingRoom;
        public Door(Rect collider, byte roomID, string name, string connect, DoorType type, bool areaChanges)
        {
            doorCollider = collider;
            position = new Vector2(collider.getX, collider.getY);
            doorLeadsToRoomWithID = roomID;
            doorName = name;
            doorConnectName = connect;
            doorType = type;

            areaChanger = areaChanges;

            initialized = false;
        }

        public void Init(Vector2 playerSpawnPos)
        {
            placePlayerTo = playerSpawnPos;
            initialized = true;
        }

        public void Update()
        {
            // Area-changing transitions set GameManager.pause, so this check also stops the door
            // firing again during its own fade.
            if (!initialized || GameManager.pause)
                return;

            Player = GameManager.GetPlayer();

            switch (doorType)
            {
                // Up door: the player's horizontal extent must sit inside the door widened by 16
                // px each side, and their bottom must be at or above the door's bottom. For
                // example, a door spanning 100–132 accepts a player with left ≥ 84 and right ≤
                // 148.
                case DoorType.up:
                    if (Player.worldCollider.getLeft >= doorCollider.getLeft - 16
                        && Player.worldCollider.getRight <= doorCollider.getRight + 16
                        && Player.worldCollider.getBottom <= doorCollider.getBottom)
                    {
                        DoTheThing();
                    }
                    break;

                case DoorType.left:
                    if (Player.worldCollider.getTop >= doorCollider.getTop - 16
                        && Player.worldCollider.getBottom <= doorCollider.getBottom + 16
                        && Player.worldCollider.getRight <= doorCollider.getRight)
                    {
                        DoTheThing();
                    }
                    break;

                case DoorType.right:
                    // The right and down cases test Player.Position rather than a collider edge
                    // for the crossing axis.
                    if (Player.worldCollider.getTop >= doorCollider.getTop - 16
                       && Player.worldCollider.getBottom <= doorCollider.getBottom + 16
                       && Player.Position.X >= doorCollider.getLeft)
                    {
                        DoTheThing();
                    }
                    break;

                case DoorType.down:
                    if (Player.worldCollider.getLeft >= doorCollider.getLeft - 16
                       && Player.worldCollider.getRight <= doorCollider.getRight + 16
                       && Player.Position.Y >= doorCollider.getTop)
                    {
                        DoTheThing();
                    }
                        break;

            }
        }


        private void DoTheThing()
        {
            // Second gate: a side door fires only once the player's centre passes the door's
            // centre, and a vertical door only once it passes the door's top or bottom edge. &&
            // binds tighter than ||, so each type pairs with its own test.
            if (doorType == DoorType.right && Player.worldCollider.getCenter.X >= doorCollider.getCenter.X 
                || doorType == DoorType.left && Player.worldCollider.getCenter.X <= doorCollider.getCenter.X)
            {
                // Keeps the player's height relative to the door. With door bottom 200, player top
                // 150 and height 32: |150 − 200| = 50, minus 32 = 18, so the spawn Y is raised by
                // 18.
                int differenceBetweenPlayer = (Player.worldCollider.getTop - doorCollider.getBottom);
                differenceBetweenPlayer = Math.Abs(differenceBetweenPlayer);
                differenceBetweenPlayer -= Player.worldCollider.getHeight;

                Vector2 correctPlayersPosition = new Vector2(placePlayerTo.X, placePlayerTo.Y);
                correctPlayersPosition.Y -= differenceBetweenPlayer;

                PlayersCorrectedPositionAfterChangingRoom = correctPlayersPosition;

                if (areaChanger)
                {
                    AudioManager.SetMusicVolume(AudioManager.GetMusicVolume * 0.1f, 0.01f);
                    Player.Velocity.Y = 0; 
                    // Suspends gravity for a count derived from the fade. With TheFadeAlpha at 0,
                    // |0 − 1| / 0.02 = 50, using the same 0.02 step that StartFadeToBlack
                    // receives.
                    Player.ignoreGravity = (int)(Math.Abs(GameManager.instance.game.TheFadeAlpha - 1.0f) / 0.02f);

                    if (doorType == DoorType.right)
                    {
                        // Keeps the player walking through the door in its direction while the
                        // screen fades.
                        Player.SetConstantPush(new Vector2(Player.getSpeed, 0), 1);
                    }
                    else
                    {
                        Player.SetConstantPush(new Vector2(-Player.getSpeed, 0), 1);
                    }

                    GameManager.pause = true;

                    GameManager.instance.game.StartFadeToBlack(0, 18, 0.02f);
                    // TheChange runs once the fade-out finishes and does the actual room change.
                    EventManager.EventsAfterFadeOut += TheChange;
                }
                else
                {
                    Player.Position = correctPlayersPosition;
                    RoomManager.instance.ChangeRoomTo(doorLeadsToRoomWithID, true, true, false);
                }

            }

            else if (doorType == DoorType.up && Player.worldCollider.getCenter.Y <= doorCollider.getTop
                || doorType == DoorType.down && Player.worldCollider.getCenter.Y >= doorCollider.getBottom)
            {
                // Carries the horizontal offset across the door. With door left 300 and player
                // left 316, the spawn X moves right by 16.
                int differenceBetweenPlayer = Math.Abs(Player.worldCollider.getLeft - doorCollider.getLeft);

                Vector2 correctPlayersPosition = new Vector2(placePlayerTo.X, placePlayerTo.Y);
                correctPlayersPosition.X += differenceBetweenPlayer;

                PlayersCorrectedPositionAfterChangingRoom = correctPlayersPosition;

                if (areaChanger)
                {
                    AudioManager.SetMusicVolume(AudioManager.GetMusicVolume * 0.1f, 0.01f);
                    Player.Velocity.X = 0;
                    Player.ignoreGravity = (int)(Math.Abs(GameManager.instance.game.TheFadeAlpha - 1.0f) / 0.02f);

                    if (doorType == DoorType.up)
                    {
                        Player.SetConstantPush(new Vector2(0, -Player.getSpeed), 1);
                    }
                    else
                    {
                        Player.SetConstantPush(new Vector2(0, Player.getSpeed), 1);
                    }

                    GameManager.pause = true;

                    GameManager.instance.game.StartFadeToBlack(0, 18, 0.02f);
                    EventManager.EventsAfterFadeOut += TheChange;
                }
                else
                {
                    // Taken before the player is moved, since it relies on the old position
                    // relative to this door.
                    bool facingRight = Player.worldCollider.getCenter.X > doorCollider.getCenter.X;

                    Player.Position = correctPlayersPosition;
                    RoomManager.instance.ChangeRoomTo(doorLeadsToRoomWithID, true, true, false);

                    // If the new spot overlaps ground, the player is shunted sideways in the
                    // facing direction. If they still overlap, they are lifted above the ground.
                    // Otherwise, a down door snaps them onto the ground.
                    if (Collision.CollisionWithGround(Player.worldCollider, Player.Velocity))
                        Player.Position = Collision.ShuntToLeftOrRight(Player.worldCollider, facingRight, -1);
                    
                    if (Collision.CollisionWithGround(Player.worldCollider, Player.Velocity))
                        Collision.ShuntAboveGround(Player);
                    else if(doorType == DoorType.down)
                        Collision.GroundCreature(Player, -1);
                }

                Camera.TargetPlayer(true, 12);
            }

            // Runs after either branch, and even when neither matched. For area-changing doors,
            // the position here is still the one from before TheChange moves the player.
            Player.RoomEnterPosition = Player.Position;
        }

        private void TheChange()
        {

            // Uses the position worked out by DoTheThing before the fade.
            Player.Position = PlayersCorrectedPositionAfterChangingRoom;

            bool MoveCamFar = false;
            bool AddJumpPower = false;

            if (areaChanger)
            {
                Player.StopDashing();
                Player.ignoreGravity = 0;

                // Side doors ground the player after the room change and clear vertical motion and
                // air time.
                if(doorType == DoorType.left || doorType == DoorType.right)
                {
                    MoveCamFar = true;
                }

                // An up door entered while airborne gives an upward velocity of −7 after the
                // change, so the player rises into the new room.
                if(doorType == DoorType.up && Player.collisions.airTime > 1)
                {
                    AddJumpPower = true;
                }
            }

            // The position is set before the room change, in the same order as the immediate
            // branches of DoTheThing.
            RoomManager.instance.ChangeRoomTo(doorLeadsToRoomWithID, true, true, false);

            if (MoveCamFar)
            {
                Collision.GroundCreature(Player, doorCollider.getHeight);
                Player.Velocity.Y = 0;
                Player.collisions.airTime = 0;
            }

            if (AddJumpPower)
            {
                Player.Velocity.Y = -7;
            }
        }
    }
}
