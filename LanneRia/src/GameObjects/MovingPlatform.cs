/*
 * Moves a rectangular collider back and forth along a fixed list of waypoints. It carries
 * creatures that stand on it and, if crushing is set, pushes or damages creatures it runs into.
 * The constructor turns Direction steps into the path waypoints and keeps an unreversed copy for
 * Reset and SkipToEnd. Each Update may take Activated from a boss flag, counts down waitTimer,
 * steps toward endPos and reverses path at the last waypoint. After the collider moves,
 * GetPassengers and LoopCreatures split nearby creatures into passengers, which MovePassengers
 * carries, and others, which TryToCrush handles. Levers drive it through Activated, LeverTimer and
 * MoveTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace LanneRia.GameObjects
{
    class MovingPlatform : GameObject
    {
        List<Creature> passengers;
        List<Creature> oldPassengers;
        public Colliders.Rect collider;
        int Width;
        int Height;

        Vector2 Velocity;
        List<Vector2> path;
        Vector2 startPos;
        Vector2 endPos;
        public Vector2 originalStartPos;

        /// <summary>
        /// Frames held at each end of the path, and at intermediate waypoints when
        /// pausebetweenstages is set; the constructor replaces the 180 default.
        /// </summary>
        int wait = 180;

        public int Wait
        {
            get { return wait; }
        }

        int index;
        bool dontMove;

        bool pausebetweenstages;
        /// <summary>
        /// Set on first reaching an end and cleared only by Reset; with DoNotReturn it parks the
        /// platform.
        /// </summary>
        bool reachedEnd;
        int waitTimer;

        /// <summary>
        /// Unreversed copy of the constructor's waypoints, made with GetRange so it is a separate
        /// list; path is reversed in place at each end, so Reset and SkipToEnd rebuild path from
        /// this.
        /// </summary>
        List<Vector2> resetPath;
        Vector2 resetStartPos;
        Vector2 resetEndPos;

        /// <summary>
        /// Loaded by the first platform constructed and shared by all.
        /// </summary>
        static Texture2D platform;
        static Texture2D droppable;

        static Rectangle dropStart;
        static Rectangle dropMiddle;
        static Rectangle dropEnd;
        static bool Initialized = false;

        bool crushing;

        public bool DoNotReturn = false;

        /// <summary>
        /// Whether the platform moves; with BossConnection 1, 2 or 3, Update overwrites it every
        /// frame from the matching GameManager boss flag.
        /// </summary>
        public bool Activated;

        public byte LeverRoom;
        public int LeverID;
        public int LeverID2;
        public bool LeverConnected = false;

        public LeverType leverType = LeverType.Activate;

        public int LeverTimer;
        public int MoveTime;

        public Lever lever1;
        public Lever lever2;

        public bool hidden;
        Rectangle destRect;
        Rectangle sourceRect;
        Color border;

        float middleScale;

        public int BossConnection;

        public MovingPlatform(Vector2 position, int width, int height, int wait_, List<Direction> dirs, 
            bool pause = false, bool drop = true, bool crush = false, bool solid = false, bool dontReturn = false)
        {
            if(platform == null)
            {
                platform = ContentBank.instance.GetTexture("movingplatform");
            }

            if(droppable == null)
            {
                droppable = ContentBank.instance.GetTexture("movingdroppable");
            }

            if(!Initialized)
            {
                dropStart = new Rectangle(0, 0, 16, 16);
                dropMiddle = new Rectangle(16, 0, 1, 16);
                dropEnd = new Rectangle(17, 0, 16, 16);
                Initialized = true;
            }

            Position = position;
            Width = width;
            Height = height;

            wait = wait_;

            // Collider data: 15 when droppable and not crushing, else 14, and 1 when solid
            // whatever the other flags. Only 15 uses the droppable sprite in Draw, and only 1 lets
            // sideways motion crush in TryToCrush.
            byte data = 15;

            crushing = crush;

            if(drop && !crush)
            {
                data = 15;
            }
            else
            {
                data = 14;
            }

            if(solid)
            {
                data = 1;
            }

            DoNotReturn = dontReturn;

            collider = new Colliders.Rect(data, Position, width, height, 0);

            passengers = new List<Creature>();
            oldPassengers = new List<Creature>();

            pausebetweenstages = pause;

            path = new List<Vector2>();
            path.Add(Position);

            // Each step adds a waypoint offset from the previous one by tileAmount * tile pixels,
            // diagonals on both axes. Example: start (100, 200), Up 3 tiles of 16 gives (100,
            // 152); then Right 2 tiles gives (132, 152).
            for(int i = 0; i < dirs.Count; i++)
            {
                Direction d = dirs[i];
                Vector2 pathPos = path[i];

                float dist = d.tileAmount * d.tile;

                switch (d.direction)
                {
                    case Dir.Up:
                        path.Add(pathPos + new Vector2(0, -dist));
                        break;
                    case Dir.Down:
                        path.Add(pathPos + new Vector2(0, dist));
                        break;
                    case Dir.Right:
                        path.Add(pathPos + new Vector2(dist, 0));
                        break;
                    case Dir.Left:
                        path.Add(pathPos + new Vector2(-dist, 0));
                        break;
                    case Dir.UpRight:
                        path.Add(pathPos + new Vector2(dist, -dist));
                        break;
                    case Dir.UpLeft:
                        path.Add(pathPos + new Vector2(-dist, -dist));
                        break;
                    case Dir.DownRight:
                        path.Add(pathPos + new Vector2(dist, dist));
                        break;
                    case Dir.DownLeft:
                        path.Add(pathPos + new Vector2(-dist, dist));
                        break;
                    default:
                        break;
                }
            }

            startPos = Position;
            originalStartPos = Position;
            endPos = path.Count > 1 ? path[1] : startPos;
            index = 0;

            // No steps leaves a single waypoint, so dontMove keeps an activated platform still.
            if(dirs.Count == 0)
            {
                dontMove = true;
                startPos = endPos = Position;
                index = 0;
            }

            waitTimer = wait;

            resetPath = new List<Vector2>();
            resetPath = path.GetRange(0, path.Count);
            resetStartPos = startPos;
            resetEndPos = endPos;

            forceUpdate = true;
            Activated = true;
            reachedEnd = false;
            destRect = Colliders.Collision.RectangleFromRect(collider);
            sourceRect = Colliders.Collision.RectangleFromRect(collider);
            sourceRect.X = 0;
            sourceRect.Y = 0;
            border = new Color(88, 97, 84, 255);
            middleScale = Width - 32;
        }

        /// <summary>
        /// Boss-linked platforms whose boss is dead are switched on and sent to their end, and
        /// active DoNotReturn platforms stay at the end. Others go back to the first waypoint with
        /// a full wait, keeping their Activated value.
        /// </summary>
        public void Reset()
        {
            if(BossConnection != 0)
            {
                switch(BossConnection)
                {
                    case 1:
                        Activated = GameManager.BossCentaurKilled;
                        if(Activated)
                        {
                            SkipToEnd();
                        }
                        break;
                    case 2:
                        Activated = GameManager.BossRidgeKilled;
                        if (Activated)
                        {
                            SkipToEnd();
                        }
                        break;
                    case 3:
                        Activated = GameManager.BossMonasteryKilled;
                        if (Activated)
                        {
                            SkipToEnd();
                        }
                        break;
                    default:
                        break;
                }
            }

            if(DoNotReturn && Activated)
            {
                SkipToEnd();
                return;
            }

            waitTimer = wait;
            index = 0;
            path.Clear();
            path = resetPath.GetRange(0, resetPath.Count);
            startPos = path[0];
            endPos = path.Count > 1 ? path[1] : startPos;
            Position = startPos;
            reachedEnd = false;
        }

        /// <summary>
        /// Puts the platform on the last waypoint with path reversed so the next leg heads back;
        /// reachedEnd lets DoNotReturn platforms stay put.
        /// </summary>
        public void SkipToEnd()
        {
            waitTimer = wait;
            index = 0;
            path.Clear();
            path = resetPath.GetRange(0, resetPath.Count);
            
            path.Reverse();
            startPos = path[0];
            endPos = path.Count > 1 ? path[1] : startPos;
            Position = startPos;
            reachedEnd = true;
        }

        public override void Update()
        {
            if (BossConnection != 0)
            {
                switch (BossConnection)
                {
                    case 1:
                        Activated = GameManager.BossCentaurKilled;
                        break;
                    case 2:
                        Activated = GameManager.BossRidgeKilled;
                        break;
                    case 3:
                        Activated = GameManager.BossMonasteryKilled;
                        break;
                    default:
                        break;
                }
            }

            // A Timed platform switched off by its lever keeps moving until back at
            // originalStartPos, where the lever re-arms.
            bool timedWhenNotActivatedButMoving = false;

            if (!Activated && Position != originalStartPos && leverType == LeverType.Timed)
            {
                timedWhenNotActivatedButMoving = true;
            }

            MoveTime++;

            // Resetting waitTimer to 3 each frame stops a DoNotReturn platform that has reached an
            // end from finishing its wait.
            if (reachedEnd && DoNotReturn)
            {
                waitTimer = 3;
            }

            // && binds before ||: (!dontMove && Activated) || timedWhenNotActivatedButMoving.
            if (!dontMove && Activated || timedWhenNotActivatedButMoving)
            {
                if (waitTimer > 0)
                {
                    Velocity = Vector2.Zero;
                    waitTimer--;
                }
                else
                {
                    // Normalising then rounding gives -1, 0 or 1 per axis, so the platform moves
                    // one pixel per axis per frame; a diagonal leg moves by steps such as (1, -1).
                    Vector2 dir = endPos - startPos;

                    if (dir != Vector2.Zero)
                    {
                        dir.Normalize();
                    }

                    dir.X = (float)Math.Round((double)dir.X);
                    dir.Y = (float)Math.Round((double)dir.Y);

                    Velocity = dir;

                    Position += Velocity;

                    float dist = Vector2.Distance(startPos, endPos);
                    float currentDist = Vector2.Distance(Position, endPos);

                    // Share of the leg covered; with whole-pixel steps it reaches 1 on arrival.
                    // Example: a 48-pixel leg reaches 1 after 48 frames and snaps to endPos.
                    float percent = 1.0f - (currentDist / dist);
                    float amountToSnap = 1.0f;

                    if((Math.Abs(dir.X) > 0.6f && Math.Abs(dir.X) < 0.8f)
                        ||
                        (Math.Abs(dir.Y) > 0.6f && Math.Abs(dir.Y) < 0.8f))
                    {
                        amountToSnap = 0.99f;
                    }

                    if (percent >= amountToSnap)
                    {
                        Position = endPos;

                        // Math.Min holds both indices on the last waypoint when the finished leg
                        // was the final one.
                        startPos = path[Math.Min(path.Count - 1, index + 1)];
                        endPos = path[Math.Min(path.Count - 1, index + 2)];

                        index++;

                        // At the last waypoint path is reversed so the same forward walk makes the
                        // return trip, after a full wait.
                        if (Position == path[path.Count - 1])
                        {
                            path.Reverse();
                            index = 0;
                            startPos = path[index];
                            endPos = path[index + 1];
                            waitTimer = wait;

                            reachedEnd = true;

                            // Lever-timed platforms restart MoveTime at each end; at the far end
                            // they hold for max(wait, LeverTimer), e.g. wait 120 and LeverTimer
                            // 360 give 360 frames.
                            if(LeverConnected && leverType == LeverType.Timed)
                            {
                                MoveTime = 0;

                                if(Position != originalStartPos)
                                {
                                    waitTimer = Math.Max(wait, LeverTimer - MoveTime);
                                }
                            }
                        }
                        else
                        {
                            if(pausebetweenstages)
                            {
                                waitTimer = wait;
                            }
                        }
                    }
                }
            }
            else
            {
                // The wait refills while stopped, so a restarted platform first waits a full wait.
                Velocity = Vector2.Zero;
                waitTimer = wait;
            }

            collider.setPosition((int)Position.X, (int)Position.Y);

            // Passengers are gathered only while moving or crushing and carried only while moving.
            if(crushing || Velocity != Vector2.Zero)
            {
                GetPassengers();
            }

            if(Velocity != Vector2.Zero)
            {
                MovePassengers();
                oldPassengers = passengers;
            }
        }

        /// <summary>
        /// Scans both object lists of the current room against a copy of the collider with offset
        /// (0, -2) rather than the collider itself.
        /// </summary>
        private void GetPassengers()
        {
            passengers.Clear();

            Colliders.Rect copy = Colliders.Collision.MakeCopyOfRect(collider);

            copy.setOffset(0, -2);

            LoopCreatures(copy, RoomManager.instance.currentRoom.roomObjects);
            LoopCreatures(copy, RoomManager.instance.currentRoom.extraObjects);
        }

        /// <summary>
        /// Attack-type and NoClip creatures are skipped. A passenger is not moving down, has no air
        /// time, is not unmoveable, has its bottom above the collider's centre and overlaps the
        /// test rectangle; others go to TryToCrush when crushing.
        /// </summary>
        private void LoopCreatures(Colliders.Rect testRect, List<GameObject> creatures)
        {
            foreach (Creature c in creatures.OfType<Creature>())
            {
                if (c.type == CreatureType.attack || c.NoClip)
                {
                    continue;
                }

                if (c.type == CreatureType.attack && c.Name == "Axe")
                {
                    continue;
                }

                bool goon = false;

                if (c.Velocity.Y <= 0 && c.collisions.airTime <= 0 && !c.unmoveable && c.worldCollider.getBottom < collider.getCenter.Y
                    && Colliders.Collision.Between(testRect, c.worldCollider))
                {
                    passengers.Add(c);
                    goon = true;
                }

                if (crushing && !goon)
                {
                    TryToCrush(c);
                }
            }
        }

        /// <summary>
        /// Handles only creatures overlapping the collider, in up to three cases: below the
        /// platform, at its sides, and pinned against terrain by a data-1 collider moving sideways.
        /// </summary>
        private void TryToCrush(Creature c)
        {
            if (Colliders.Collision.Between(collider, c.worldCollider))
            {
                bool also = false;

                // Below case: the creature's top is within 3 pixels plus both vertical speeds of
                // the platform's bottom and it overlaps horizontally within 3 pixels. Its Y speed
                // is raised to at least the platform's, and a copy placed at the platform's bottom
                // tests for ground under it.
                if (c.worldCollider.getTop > collider.getBottom - 3 - Math.Abs(c.Velocity.Y) - Math.Abs(this.Velocity.Y)
                    && c.worldCollider.getRight + 3 > collider.getLeft && c.worldCollider.getLeft - 3 < collider.getRight)
                {
                    //bound the creature on to the top
                    Colliders.Rect copy = Colliders.Collision.MakeCopyOfRect(c.worldCollider);
                    copy.setPosition(copy.getX, collider.getBottom);

                    if (c.Velocity.Y < Velocity.Y)
                    {
                        c.Velocity.Y = Velocity.Y;
                    }

                    //check creature below
                    if (Colliders.Collision.CollisionWithGround(copy, Vector2.Zero))
                    {
                        //then crush
                        if (this.Velocity.Y > 0 && c.invisFrames <= 0)
                        {
                            // With ground below, damage lands only while the platform moves down
                            // on a creature without invisFrames, and the creature is shunted above
                            // ground either way. Without ground it is just placed at the
                            // platform's bottom.
                            DealDamage(c, 2.5f, 0, 9);
                        }

                        Colliders.Collision.ShuntAboveGround(c);
                    }
                    else //just bound
                    {
                        c.Position.Y = collider.getBottom;
                    }

                    also = true;
                }

                // Side case, skipped after the below case or during invisFrames. A creature that
                // overlaps vertically (its top may sit up to 6 pixels below the platform) and
                // reaches within 2 pixels of an edge is moved just outside the side nearer its
                // centre, if that spot has room.
                if (!also && c.invisFrames <= 0 && (c.worldCollider.getLeft < collider.getLeft + 2 || c.worldCollider.getRight > collider.getRight - 2))
                {
                    if (c.worldCollider.getBottom + 1 > collider.getTop
                        && c.worldCollider.getTop - 6 < collider.getBottom)
                    {
                        Colliders.Rect copy = Colliders.Collision.MakeCopyOfRect(c.worldCollider);

                        if (c.worldCollider.getCenter.X >= collider.getCenter.X)
                        {
                            copy.SetXRaw = collider.getRight;
                        }
                        else
                        {
                            copy.SetXRaw = collider.getLeft - copy.getWidth;
                        }

                        if (Colliders.Collision.HasRoomForRect(copy, Vector2.Zero, false, false))
                        {
                            if (c.worldCollider.getCenter.X > collider.getCenter.X)
                            {
                                c.Position.X = collider.getRight;
                            }
                            else
                            {
                                c.Position.X = collider.getLeft - c.worldCollider.getWidth;
                            }
                        }
                    }
                }

                // Sideways crush only for data-1 colliders: a creature overlapping ground takes
                // damage with a push of 1 in Y. It is then shunted below or above ground depending
                // on which half of the platform its centre is in.
                if(this.Velocity.X != 0 && collider.Data == 1)
                {
                    if (Colliders.Collision.CollisionWithGround(c.worldCollider, Vector2.Zero))
                    {
                        //then crush
                        if (c.invisFrames <= 0)
                        {
                            DealDamage(c, 0, 1, 4);
                        }

                        if (c.worldCollider.getCenter.Y >= collider.getCenter.Y)
                        {
                            Colliders.Collision.ShuntBelowGround(c);
                        }
                        else
                        {
                            Colliders.Collision.ShuntAboveGround(c);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deals 3.5 blunt damage with 20 invisFrames; the three numbers only shape a push, given
        /// when one of the first two is non-zero and the creature has no push yet.
        /// </summary>
        private void DealDamage(Creature c, float constantX, float constantY, int constantT)
        {
            c.TakeDamage(3.5f, AttackElement.Blunt, false, false);
            c.invisFrames = 20;
            c.hyperArmourFlash = 12;
            c.hurt = 12;

            if (constantX != 0 || constantY != 0)
            {
                if (c.constantPush == Vector2.Zero)
                {
                    // X is negative when the creature's left edge is nearer the platform's left
                    // edge than its right edge is to the platform's right; Y is positive when its
                    // centre is at or below the platform's. E.g. the below case (2.5, 0, 9) pushes
                    // 2.5 sideways and passes 9 as SetConstantPush's second argument.
                    bool right = true;
                    if (Math.Abs(c.worldCollider.getLeft - this.collider.getLeft) < Math.Abs(c.worldCollider.getRight - this.collider.getRight))
                    {
                        right = false;
                    }
                    bool up = false;
                    if(c.worldCollider.getCenter.Y >= collider.getCenter.Y)
                    {
                        up = true;
                    }

                    c.SetConstantPush(new Vector2(right ? constantX : -constantX, up ? constantY : -constantY), constantT);
                }
            }
        }

        /// <summary>
        /// Each passenger moves by the platform's velocity with its Y set to the collider's top
        /// minus its collider height. If that spot is blocked, it returns to where it was and is
        /// nudged a pixel down when the platform rises (taking crush damage and a 2.5 side push if
        /// crushing). It is then shunted sideways, with false passed to ShuntToLeftOrRight unless
        /// its left edge is nearer the platform's left.
        /// </summary>
        private void MovePassengers()
        {
            foreach (Creature c in passengers)
            {
                Vector2 oldPos = c.Position;
                c.Position += Velocity;
                c.Position.Y = collider.getTop - c.worldCollider.getHeight;

                if (!Colliders.Collision.HasRoomForRect(c.worldCollider, c.Velocity, c.dropDown, c.waterWalker))
                {
                    bool right = true;

                    if (Math.Abs(c.worldCollider.getLeft - this.collider.getLeft) < Math.Abs(c.worldCollider.getRight - this.collider.getRight))
                    {
                        right = false;
                    }

                    c.Position = oldPos;

                    if (this.Velocity.Y < 0)
                    {
                        c.Position.Y += 1;
                        if(crushing && c.invisFrames <= 0)
                        {
                            //then crush
                            c.TakeDamage(3.5f, AttackElement.Blunt, false, false);
                            c.invisFrames = 20;
                            c.hyperArmourFlash = 12;
                            c.hurt = 12;

                            if(c.constantPush == Vector2.Zero)
                            {
                                c.SetConstantPush(new Vector2(!right ? -2.5f : 2.5f, 0), 9);
                            }
                        }
                    }

                    if (right)
                    {
                        c.Position = Colliders.Collision.ShuntToLeftOrRight(c.worldCollider, false);
                    }
                    else
                    {
                        c.Position = Colliders.Collision.ShuntToLeftOrRight(c.worldCollider, true);
                    }
                }
            }
        }

        /// <summary>
        /// Data 15 draws three slices: a 16-pixel cap, the 1-pixel middle stretched by middleScale
        /// (Width - 32, so 32 for width 64) and an end cap at 16 + middleScale; other data values
        /// draw only a border here.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (collider.Data == 15)
            {
                spriteBatch.Draw(droppable, Position, dropStart, Color.White);
                spriteBatch.Draw(droppable, Position + new Vector2(16, 0), dropMiddle, Color.White, 0, Vector2.Zero,
                    new Vector2(middleScale, 1), SpriteEffects.None, 0f);
                spriteBatch.Draw(droppable, Position + new Vector2(16 + middleScale, 0), dropEnd, Color.White);
            }
            else
            {
                Debug.DrawBorderRect(spriteBatch, collider, 1, border);
            }
        }

        /// <summary>
        /// Draws the platform texture over destRect at the current position for all data values
        /// except 15.
        /// </summary>
        public void DrawWrapped(SpriteBatch spriteBatch)
        {
            if (collider.Data == 15)
            {
                return;
            }

            destRect.Location = Position.ToPoint();

            spriteBatch.Draw(platform, destRect, sourceRect, drawColor); 
        }
    }
}
