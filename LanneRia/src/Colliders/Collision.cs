/*
 * Resolves creature collisions against a world of axis-aligned rects and slopes, and also loads,
 * merges and saves those rects offline. The three static lists are shared state that every query
 * reads. A move runs MoveAsFarAsPossible: it applies velocity, lets PushCreatures settle
 * player-versus-other overlaps, sweeps back with WhereCanIGetTo through HasRoomForRect, and snaps
 * to slopes with HandleSlopes. Most other queries copy a collider with MakeCopyOfRect, shift it a
 * few pixels and ask HasRoomForRect or CollisionWithSlope, whose answers depend on each rect's
 * Data. ReadRects fills the lists from XML, OptimizeRects merges them, and WriteRects saves them
 * back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using LanneRia.GameObjects;
using Microsoft.Xna.Framework;

namespace LanneRia.Colliders
{
    /// <summary>
    /// Every query reads the three static lists below, so they must be assigned before the first
    /// call; a null list throws on its Count or on enumeration. Rect is used as a reference type:
    /// it is compared with null and changed through setOffset. Probes are therefore made with
    /// MakeCopyOfRect before they are moved, and any method that moves a passed Rect changes the
    /// caller's object.
    /// </summary>
    public static class Collision
    {
        /// <summary>
        /// Only Data 1, 14 and 15 entries affect HasRoomForRect and its DropablesAreSolid variant;
        /// both skip entries with any other Data.
        /// </summary>
        public static List<Rect> worldRects { get; set; }
        /// <summary>
        /// Entries with Data 13 or lower are handled as floor slopes and the rest as ceiling
        /// slopes, in HandleSlopes, SlopeT and SlopeTCol alike.
        /// </summary>
        public static List<Rect> worldSlopes { get; set; }

        /// <summary>
        /// The list is typed as GameObject, but every loop in this class enumerates it as Creature,
        /// so each element must be a Creature or the foreach cast throws InvalidCastException.
        /// </summary>
        public static List<GameObject> worldCreatures { get; set; }

        /// <summary>
        /// Moves one creature per call: the full velocity is applied first and then taken back as
        /// far as needed.
        /// </summary>
        public static void MoveAsFarAsPossible(Creature creature, Vector2 velocity)
        {
            // cleanPos is only refreshed when the creature moved on the previous call, so it keeps
            // the position held before the most recent real move, even across calls spent standing
            // still.
            if (creature.Position != creature.oldPosition)
            {
                creature.cleanPos = creature.oldPosition;
            }
            // The old position must be saved before velocity is added, because WhereCanIGetTo
            // sweeps from oldPosition to Position.
            creature.oldPosition = creature.Position;
            creature.Position = (creature.Position + velocity);
            // With NoClip the raw moved position stands, and no wall, creature or slope test runs.
            if (!creature.NoClip)
            {
                // When a push was resolved, PushCreatures has already swept both creatures or
                // bounced one, so the second sweep is skipped; slopes are still handled either
                // way.
                if (!PushCreatures(creature, velocity))
                {
                    creature.Position = (WhereCanIGetTo(creature));
                }
                HandleSlopes(creature);
            }
        }

        /// <summary>
        /// Returns true when at least one pair was resolved or a creature bounced off another's
        /// top; the caller uses this to skip its own sweep.
        /// </summary>
        public static bool PushCreatures(Creature creature, Vector2 velocity)
        {
            bool result = false;
            // Candidates come from the collider as it stands after velocity was applied, leaving
            // out the creature itself and any npc.
            List<Creature> possiblyCollidingCreatures = GetPossiblyCollidingCreatures(creature, creature.worldCollider);
            if (possiblyCollidingCreatures.Count > 0)
            {
                for (int i = 0; i < possiblyCollidingCreatures.Count; i++)
                {
                    Creature other = possiblyCollidingCreatures[i];
                    // The filters run in order and later ones win. CanBePierced false turns
                    // evaluation back on after ignoreCreaturePushing turned it off, but the type,
                    // NoClip and HP tests below can still turn it off. Example: a player against
                    // an enemy that ignores pushes but is not pierceable, with both alive and
                    // neither NoClip, evaluates true.
                    bool evaluate = true;
                    if (other.ignoreCreaturePushing || creature.ignoreCreaturePushing)
                    {
                        evaluate = false;
                    }
                    if (other.CanBePierced == false || creature.CanBePierced == false)
                    {
                        evaluate = true;
                    }
                    // Only pairs of different types where one side is the player pass, so two
                    // enemies or two players never push each other.
                    if (other.type == creature.type || (other.type != CreatureType.player && creature.type != CreatureType.player))
                    {
                        evaluate = false;
                    }
                    else if (creature.NoClip || other.NoClip)
                    {
                        evaluate = false;
                    }
                    if (other.HP <= 0 || creature.HP <= 0)
                    {
                        evaluate = false;
                    }
                    if (evaluate)
                    {
                        // The heavier creature moves the lighter one through Pushing(pushed,
                        // pusher). A true result means the jump-on bounce happened; the method
                        // then returns at once and skips the remaining candidates and the world
                        // sweep below.
                        if (creature.Weight > other.Weight)
                        {
                            if (Pushing(other, creature))
                            {
                                return true;
                            }
                        }
                        else if (creature.Weight < other.Weight)
                        {
                            if (Pushing(creature, other))
                            {
                                return true;
                            }
                        }
                        else
                        {
                            // With equal weights neither creature is pushed. The mover is placed
                            // flush against the other if a copy of its collider, widened 2 px on
                            // each side, fits in the world. Example: the other's left edge is 100
                            // and the mover is 16 wide with its centre to the left, so Position.X
                            // becomes 84.
                            Rect rect = MakeCopyOfRect(creature.worldCollider);
                            rect.setOffset(-2, 0);
                            rect.setWidth = rect.getWidth + 4;
                            if (HasRoomForRect(rect, default(Vector2), false, false))
                            {
                                if (creature.worldCollider.getCenter.X < other.worldCollider.getCenter.X)
                                {
                                    creature.Position.X = other.worldCollider.getLeft - creature.worldCollider.getWidth;
                                }
                                else
                                {
                                    creature.Position.X = other.worldCollider.getRight;
                                }
                            }
                            // Horizontal velocity is stopped whether or not the mover was
                            // repositioned.
                            creature.Velocity.X = 0.0f;
                        }
                        // After each evaluated pair, both creatures are swept from their own
                        // oldPosition and snapped to slopes, so a push cannot leave either inside
                        // a wall. The loop then goes on to the next candidate.
                        creature.Position = WhereCanIGetTo(creature);
                        HandleSlopes(creature);
                        other.Position = WhereCanIGetTo(other);
                        HandleSlopes(other);
                        result = true;
                    }
                }
                return result;
            }
            return result;
        }

        /// <summary>
        /// Has two outcomes: a bounce when the pushed creature lands on the pusher's top, which
        /// returns true, or a sideways shove, which returns false.
        /// </summary>
        private static bool Pushing(Creature pushed, Creature pusher)
        {
            Rect testRect = MakeCopyOfRect(pushed.worldCollider);
           
            // A bounce needs all of the following: the pushed collider strictly inside the
            // pusher's horizontal span, neither side ignoring jump-ons, no constant push still
            // running, and the pushed bottom above the pusher's top plus half the pushed width.
            // Example: a pushed width of 16 and a pusher top of 200 need a bottom value under 208.
            if (pushed.worldCollider.getLeft > pusher.worldCollider.getLeft && pushed.worldCollider.getRight < pusher.worldCollider.getRight && pushed.ignoreCreatureJumpOn == false && pusher.ignoreCreatureJumpOn == false && pushed.worldCollider.getBottom < pusher.worldCollider.getTop + pushed.worldCollider.getWidth / 2 && pushed.constantPushTimer <= 0)
            {
                testRect = MakeCopyOfRect(pushed.worldCollider);
                // The pushed creature is only set on top of the pusher if that spot is free in the
                // world; the velocity changes below apply either way.
                testRect.SetYRaw = pusher.worldCollider.getTop - pushed.GetHeight;
                if (HasRoomForRect(testRect, default(Vector2), false, false))
                {
                    pushed.Position.Y = pusher.worldCollider.getTop - pushed.GetHeight;
                }
                // Smaller Y is higher here, since the creature is placed at the pusher's top minus
                // its height, so this guarantees an upward speed of at least 5.
                if (pushed.Velocity.Y > -5f)
                {
                    pushed.Velocity.Y = -5f;
                }
                // The X speed is clamped to a magnitude between a third of getSpeed and getSpeed.
                // Its sign is kept, or taken from facing when it is zero. Example: getSpeed 3,
                // Velocity.X 0 and facing left gives -0.99; Velocity.X 5 gives 3.
                if (pushed.Velocity.X < 0f || (pushed.Velocity.X == 0 && pushed.facingRight == false))
                {
                    if (pushed.Velocity.X < -pushed.getSpeed)
                    {
                        pushed.Velocity.X = -pushed.getSpeed;
                    }
                    else if (pushed.Velocity.X > -(pushed.getSpeed * 0.33f))
                    {
                        pushed.Velocity.X = -pushed.getSpeed * 0.33f;
                    }
                }
                else if (pushed.Velocity.X > pushed.getSpeed)
                {
                    pushed.Velocity.X = pushed.getSpeed;
                }
                else if (pushed.Velocity.X < pushed.getSpeed * 0.33f)
                {
                    pushed.Velocity.X = pushed.getSpeed * 0.33f;
                }
                // The constant push carries three quarters of the new X speed, with 8 as its
                // second argument. The counters that follow are set on the pushed creature only.
                pushed.SetConstantPush(new Vector2(pushed.Velocity.X * 0.75f, 0f), 8);
                pushed.moveTime = 0;
                pushed.charLockdownFrames = 8;
                pushed.ignoreCreaturePushVal = 4;
                return true;
            }
            else
            {
                testRect = MakeCopyOfRect(pushed.worldCollider);
                // Sideways branch: the test copy is lifted 1 px before it is moved beside the
                // pusher.
                testRect.setOffset(0, -1);
                // The side is chosen by comparing centres. When the centres are equal, neither
                // branch runs and nothing moves.
                if (pushed.worldCollider.getCenter.X > pusher.worldCollider.getCenter.X)
                {
                    // The room test is made 2 px past the pusher's right edge, while the actual
                    // placement is flush. Example: a pusher right edge of 120 tests X 122 but sets
                    // Position.X to 120.
                    testRect.SetXRaw = pusher.worldCollider.getRight + 2;
                    if (AnotherCreatureInTheWay(pusher, pushed, testRect) == false)
                    {
                        if (HasRoomForRect(testRect, default(Vector2), false, false))
                        {
                            pushed.Position.X = pusher.worldCollider.getRight;
                        }
                        else if (pusher.damageOtherCreaturesWhenPushingThemAgainstWall)
                        {
                            // When the world blocks the move and the pusher's damage flag is set,
                            // the pushed creature takes 1 damage and the flag is cleared, so one
                            // hit is dealt until something sets it again.
                            pushed.TakeDamage(1f, pusher.facingRight, AFlag.empty);
                            pusher.damageOtherCreaturesWhenPushingThemAgainstWall = false;
                        }
                    }
                    else if (pusher.damageOtherCreaturesWhenPushingThemAgainstWall)
                    {
                        // Another creature in the way counts like a wall for damage, but the
                        // pushed creature is not moved.
                        pushed.TakeDamage(1f, pusher.facingRight, AFlag.empty);
                        pusher.damageOtherCreaturesWhenPushingThemAgainstWall = false;
                    }             
                }
                else if (pushed.worldCollider.getCenter.X < pusher.worldCollider.getCenter.X)
                {                    
                    // Mirrors the right side: the test sits 2 px left of the pusher's left edge
                    // minus the pushed width, and placement is flush against that edge.
                    testRect.SetXRaw = pusher.worldCollider.getLeft - 2 - pushed.worldCollider.getWidth;
                    if (AnotherCreatureInTheWay(pusher, pushed, testRect) == false)
                    {
                        if (HasRoomForRect(testRect, default(Vector2), false, false))
                        {
                            pushed.Position.X = pusher.worldCollider.getLeft - pushed.worldCollider.getWidth;                            
                        }
                        else if (pusher.damageOtherCreaturesWhenPushingThemAgainstWall)
                        {
                            pushed.TakeDamage(1f, pusher.facingRight, AFlag.empty);
                            pusher.damageOtherCreaturesWhenPushingThemAgainstWall = false;                            
                        }
                    }
                    else if (pusher.damageOtherCreaturesWhenPushingThemAgainstWall)
                    {
                        pushed.TakeDamage(1f, pusher.facingRight, AFlag.empty);
                        pusher.damageOtherCreaturesWhenPushingThemAgainstWall = false;                        
                    }                              
                }

            }
            // Sideways pushes report false, so PushCreatures goes on to sweep both creatures.
            return false;
        }

        /// <summary>
        /// Call after a move. Any axis whose position did not change has its velocity component
        /// zeroed: multiplying by UnitY keeps only Y, and by UnitX only X. Example: a move of (0,
        /// 3) clears Velocity.X and keeps Velocity.Y.
        /// </summary>
        public static void StopMovingIfBlocked(Creature creature)
        {
            Vector2 change = creature.Position - creature.oldPosition;
            if (change.X == 0f)
            {
                creature.Velocity *= Vector2.UnitY;
            }
            if (change.Y == 0f)
            {
                creature.Velocity *= Vector2.UnitX;
            }

        }

        /// <summary>
        /// Returns false at the first world rect that blocks, true when none does. With the default
        /// zero velocity, Data 14 and 15 entries can never block, because their test needs
        /// velocity.Y above zero. Callers passing default therefore collide only with Data 1 here.
        /// </summary>
        public static bool HasRoomForRect(Rect rectToCheck, Vector2 velocity = default, bool dropDown = false, bool waterwalk = false)       
        {
            for (int i = 0; i < worldRects.Count; i++)
            {
                Rect collision = worldRects[i];

                switch (collision.Data)
                {

                    // Data 1 blocks on any overlap.
                    case 1:
                        if (Collision.Between(rectToCheck, collision))
                        {
                            return false;
                        }
                        break;

                    // Data 14 blocks only a rect that is moving down, whose bottom is at most 1 px
                    // past the platform top and differs from the platform's bottom. It can
                    // therefore be entered from below or from the side. Example: platform from 200
                    // to 216 and velocity.Y 2: a bottom of 201 blocks, a bottom of 205 passes.
                    case 14:
                        if (Collision.Between(rectToCheck, collision))
                        {
                            if (!(rectToCheck.getBottom == collision.getBottom))
                            {
                                if (velocity.Y > 0f)
                                {
                                    if (rectToCheck.getBottom <= collision.getTop + 1)
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                        break;

                    case 15:
                        // If a creature is not trying to drop down, or if a creature CAN walk on water but is not trying to drop down
                        if ((!dropDown && collision.Layer != 15) || (!dropDown && waterwalk && collision.Layer == 15))
                        {
                            // Once the dropDown and Layer gate passes, Data 15 uses the same
                            // landing test as Data 14.
                            if (Collision.Between(rectToCheck, collision))
                            {
                                if (!(rectToCheck.getBottom == collision.getBottom))
                                {
                                    if (velocity.Y > 0f)
                                    {
                                        if (rectToCheck.getBottom <= collision.getTop + 1)
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            // An empty worldRects gives true for any rect.
            return true;
        }

        /// <summary>
        /// Works like HasRoomForRect without the velocity test. Data 1 and 14 block on any overlap,
        /// and Data 15 blocks unless its Layer is 15, so droppable platforms count as solid from
        /// every direction.
        /// </summary>
        public static bool HasRoomForRectDropablesAreSolid(Rect rectToCheck)
        {
            for (int i = 0; i < worldRects.Count; i++)
            {
                Rect collision = worldRects[i];

                switch (collision.Data)
                {

                    case 1:
                        if (Collision.Between(rectToCheck, collision))
                        {
                            return false;
                        }
                        break;

                    case 14:
                        if (Collision.Between(rectToCheck, collision))
                        {
                            return false;                            
                        }
                        break;

                    case 15:
                        
                        if (collision.Layer != 15 && Collision.Between(rectToCheck, collision))
                        {
                            return false;
                        }
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Sweeps the collider from oldPosition toward Position and returns the last free position
        /// found, plus any step-up nudge. It reads the creature and writes only its wall flags.
        /// </summary>
        private static Vector2 WhereCanIGetTo(Creature creature)
        {
            Vector2 pos = creature.oldPosition;
            Vector2 target = creature.Position;
            Rect rect = creature.worldCollider;
            Vector2 velocity = creature.Velocity;
            Vector2 change = (target - pos);
            Vector2 lastPosition = pos;

            // Uses steps of at most half a pixel along the move. Example: a change of (3, 4) has
            // length 5, giving 11 steps of about (0.27, 0.36). A zero change gives 1 step at the
            // start position.
            int amountToTry = (int)(change.Length() * 2f) + 1;
            Vector2 step = change / amountToTry;
            Vector2 nudge = Vector2.Zero;

            // One scratch rect of the collider's size is reused for every step, so the creature's
            // own collider is never moved here.
            Rect rectToCheck = new Rect(0, 0, rect.getWidth, rect.getHeight);

            for (int i = 1; i <= amountToTry; i++)
            {
                Vector2 positionToTry = pos + step * (float)i;

                rectToCheck.setPosition(positionToTry);

                // Only level moves with horizontal velocity try a step-up. When the candidate spot
                // is grounded, the rect is lifted 1 px at a time, up to 5 times, until it is no
                // longer grounded, and that lifted rect is tested instead.
                if (target.Y == pos.Y && velocity.X != 0f)
                {
                    Rect potentialTopPosition = CreateRectAtPosition(positionToTry, rect.getWidth, rect.getHeight);
                    if (Grounded(potentialTopPosition, velocity, creature.dropDown, creature.waterWalker))
                    {
                        for (int j = 0; j < 5; j++)
                        {
                            potentialTopPosition.setOffset(0, -1);
                            if (!Grounded(potentialTopPosition, velocity, creature.dropDown, creature.waterWalker))
                            {
                                rectToCheck = potentialTopPosition;
                                // nudge stores j, one less than the lift applied: a lift of 3 px
                                // records -2. Each later step-up overwrites it, and it is added to
                                // whatever position is returned.
                                nudge.Y = -j;
                                break;
                            }
                        }
                    }
                }

                // The test uses the creature's velocity, so Data 14 and 15 platforms block only
                // while it moves down onto them.
                if (HasRoomForRect(rectToCheck, velocity, creature.dropDown, creature.waterWalker))
                {
                    lastPosition = positionToTry;
                }
                else
                {
                    // Wall flags are only set while on the ground and off a slope, with the side
                    // chosen by the sign of Velocity.X.
                    if (creature.getAirTime <= 0 && !creature.collisions.onSlope)
                    {
                        if (creature.Velocity.X > 0f)
                        {
                            creature.collisions.onRight = true;
                        }
                        else if (creature.Velocity.X < 0f)
                        {
                            creature.collisions.onLeft = true;
                        }
                    }

                    // A blocked diagonal move is retried as an X-only sweep and then a Y-only
                    // sweep over the steps left, so the creature can slide along a wall or floor.
                    // Example: 11 steps blocked at i = 4 leaves 8 steps for each axis.
                    if (change.X != 0f && change.Y != 0f && !creature.ignoreDiagonalMove)
                    {
                        int stepsLeft = amountToTry - (i - 1);
                        Vector2 changeX = step.X * Vector2.UnitX * stepsLeft;
                        // slider is a throwaway Creature that starts at lastPosition. Each
                        // recursive call moves along one axis only, so the diagonal branch is not
                        // entered again and the recursion ends.
                        Creature slider = new Creature((lastPosition + changeX), creature.worldCollider.getWidth, creature.worldCollider.getHeight)
                        {
                            oldPosition = lastPosition,
                            Velocity = velocity,
                            dropDown = creature.dropDown,
                            waterWalker = creature.waterWalker
                        };
                        slider.collisions.Set(creature.collisions);
                        lastPosition = (WhereCanIGetTo(slider));
                        Vector2 changeY = step.Y * Vector2.UnitY * stepsLeft;
                        Vector2 newVector = (lastPosition + changeY);
                        slider.oldPosition = lastPosition;
                        slider.Position = (newVector);
                        lastPosition = (WhereCanIGetTo(slider));
                    }
                    // The sweep stops at the first blocked step; later steps are not tried.
                    break;
                }
            }
            return lastPosition + nudge;
        }

        /// <summary>
        /// True when any creature other than tester overlaps rect, npcs included.
        /// </summary>
        private static bool IsThereCreatureInTheWay(Creature tester, Rect rect)
        {
            foreach(Creature c in worldCreatures)
            {
                if (tester != c)
                {
                    if (Between(rect, c.worldCollider))
                    {
                        return true;                        
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The casts truncate toward zero, so (3.9, -0.5) gives (3, 0).
        /// </summary>
        public static Rect CreateRectAtPosition(Vector2 positionToTry, int width, int height) => new Rect((int)positionToTry.X, (int)positionToTry.Y, width, height);

        /// <summary>
        /// The comparisons are strict, so rects that only share an edge do not overlap. Example: a
        /// rect ending at X 100 and one starting at X 100 give false.
        /// </summary>
        public static bool Between(Rect rect1, Rect rect2) => (rect1.getX < rect2.getRight && rect1.getY < rect2.getBottom && rect1.getRight > rect2.getX && rect1.getBottom > rect2.getY);

        /// <summary>
        /// Points exactly on the border count as outside.
        /// </summary>
        public static bool PointIsInside(Vector2 point, Rect rect) => (point.X < rect.getRight && point.Y < rect.getBottom && point.X > rect.getX && point.Y > rect.getY);

        /// <summary>
        /// Probes 1 px below the collider, so a creature whose bottom equals a platform's top
        /// overlaps it. Only Data 15 entries count. Those with Layer 15 count only for water
        /// walkers, and they also set onWater.
        /// </summary>
        public static bool StandingOnDropablePlatform(Creature creature)
        {
            Rect testRect = MakeCopyOfRect(creature.worldCollider);
            testRect.SetYRaw = testRect.getY + 1;
            for (int i = 0; i < worldRects.Count; i++)
            {
                Rect ground = worldRects[i];

                if (ground.Data == 15)
                {
                    if (ground.Layer == 15)
                    {
                        if (creature.waterWalker)
                        {
                            if (Between(testRect, ground))
                            {
                                creature.collisions.onWater = true;
                                return true;
                            }
                        }
                    }
                    else if (Between(testRect, ground))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The probe is widened 1 px on each side and cut to skip 1 px at the top and 3 px at the
        /// bottom, so floor and ceiling contact do not register as walls. Example: a height of 32
        /// gives a probe 28 px tall; heights of 4 or less give 1 px.
        /// </summary>
        public static void GetWallCollisions(Creature creature, bool getBothWalls = false)
        {
            Rect rect = MakeCopyOfRect(creature.worldCollider);
            rect.setOffset(-1, 1);
            rect.setWidth = rect.getWidth + 2;
            if (rect.getHeight - 4 >= 1)
            {
                rect.setHeight = rect.getHeight - 4;
            }
            else
            {
                rect.setHeight = 1;
            }
            Rect testWall = rect;
            // A free probe changes no flag. A blocked one sets flags, and clears them only in the
            // getBothWalls branch.
            if (!HasRoomForRect(testWall, default(Vector2), false, false))
            {
                // A moving creature gets only the flag for the side it is moving toward.
                if (creature.Velocity.X < 0f)
                {
                    creature.collisions.onLeft = true;
                    return;
                }
                if (creature.Velocity.X > 0f)
                {
                    creature.collisions.onRight = true;
                    return;
                }
                // After clearing both flags, the probe is shifted 3 px right and then 6 px left.
                // The right test reaches 4 px past the collider's right edge, and the left test
                // starts 4 px before its left edge; each side is tested alone.
                if (getBothWalls)
                {
                    creature.collisions.onRight = (creature.collisions.onLeft = false);
                    rect.setOffset(3, 0);
                    Rect testWall2 = rect;
                    if (!HasRoomForRect(testWall2, default(Vector2), false, false))
                    {
                        creature.collisions.onRight = true;
                    }
                    rect.setOffset(-6, 0);
                    Rect testWall3 = rect;
                    if (!HasRoomForRect(testWall3, default(Vector2), false, false))
                    {
                        creature.collisions.onLeft = true;
                        return;
                    }
                }
                else
                {
                    // Standing still without getBothWalls, the side is taken from facing alone.
                    creature.collisions.onLeft = !creature.facingRight;
                    creature.collisions.onRight = creature.facingRight;
                }
            }
        }

        /// <summary>
        /// The probe is shifted 1 px toward the given side and trimmed 1 px at top and bottom. With
        /// the default velocity, only Data 1 rects count as walls.
        /// </summary>
        public static bool HitWall(Creature creature, bool onRight)
        {
            Rect rect = MakeCopyOfRect(creature.worldCollider);
            rect.SetYRaw = (rect.getY + 1);
            rect.setHeight = rect.getHeight - 2;
            Rect testWall = rect;
            testWall.SetXRaw = (testWall.getX + (onRight ? 1 : -1));
            return !HasRoomForRect(testWall, default(Vector2), false, false);
        }

        public static bool HitCeiling(Creature creature)
        {
            // Calls Grounded, which moves the rect 1 px down, on a strip inset 1 px per side. The
            // strip starts 2 px above the top (3 on a slope) and is at most 4 px tall. Example: Y
            // 100 and height 32 test rows 99 to 103.
            return Grounded(new Rect(creature.worldCollider.getX + 1, creature.collisions.onSlope ? (creature.worldCollider.getY - 3) : (creature.worldCollider.getY - 2), creature.worldCollider.getWidth - 2, Math.Min(4, creature.worldCollider.getHeight / 2)), creature.Velocity, creature.dropDown, creature.waterWalker);
        }

        public static bool CollisionsAbove(Creature creature)
        {
            // Uses a full-size probe 1 px up and inset 1 px per side. Slopes count, and among
            // world rects only Data 1.
            return CollisionWithGround(new Rect(creature.worldCollider.getX + 1, creature.worldCollider.getY - 1, creature.GetWidth - 2, creature.GetHeight), default(Vector2));
        }

        /// <summary>
        /// The order follows worldCreatures; the creature itself and npc-type creatures are left
        /// out.
        /// </summary>
        public static List<Creature> GetPossiblyCollidingCreatures(Creature creature, Rect test)
        {
            List<Creature> list = new List<Creature>();
            foreach (Creature other in worldCreatures)
            {
                if (creature != other && other.type != CreatureType.npc && Between(other.worldCollider, test))
                {
                    list.Add(other);
                }
            }
            return list;
        }

        /// <summary>
        /// Tests the rect 1 px lower: slopes first, then world rects with the given velocity and
        /// flags. Example: a rect with bottom 200 over a Data 1 floor whose top is 200 is grounded,
        /// because the lowered rect overlaps it by 1 px.
        /// </summary>
        public static bool Grounded(Rect rect, Vector2 velocity, bool dropDown, bool waterWalk = false)
        {
            Rect below = new Rect(rect.getX, rect.getY + 1, rect.getWidth, rect.getHeight);
            bool grounded = CollisionWithSlope(below);
            if (!grounded)
            {
                grounded = !HasRoomForRect(below, velocity, dropDown, waterWalk);
            }
            return grounded;
        }

        /// <summary>
        /// Same 1 px-lower test, but with droppable platforms always solid.
        /// </summary>
        public static bool GroundedDropablesAreSolid(Rect rect)
        {
            Rect below = new Rect(rect.getX, rect.getY + 1, rect.getWidth, rect.getHeight);
            bool grounded = CollisionWithSlope(below);
            if (!grounded)
            {
                grounded = !HasRoomForRectDropablesAreSolid(below);
            }
            return grounded;
        }

        /// <summary>
        /// Has no offset, so it tests the rect where it is. With the default velocity, only slopes
        /// and Data 1 rects collide.
        /// </summary>
        public static bool CollisionWithGround(Rect rect, Vector2 vel = default)
        {
            bool collides = CollisionWithSlope(rect);
            if (!collides)
            {
                collides = !HasRoomForRect(rect, vel, false, false);
            }
            return collides;
        }

        /// <summary>
        /// The same test without offset, with droppable platforms solid.
        /// </summary>
        public static bool CollisionWithGroundDropablesAreSolid(Rect rect)
        {
            bool collides = CollisionWithSlope(rect);
            if (!collides)
            {
                collides = !HasRoomForRectDropablesAreSolid(rect);
            }
            return collides;
        }

        /// <summary>
        /// Drops the collider 1 px at a time until grounded, up to its height or iterations steps.
        /// The small downward velocity lets Data 14 platforms, and Data 15 ones whose Layer is not
        /// 15, catch it; the zero velocity in GroundRect does not. If the creature is already
        /// grounded or nothing is found, Position is unchanged.
        /// </summary>
        public static void GroundCreature(Creature creature, int iterations = -1)
        {
            Rect rect = MakeCopyOfRect(creature.worldCollider);
            bool found = false;
            if (!Grounded(rect, new Vector2(0f, 0.01f), false, false))
            {
                int steps = (iterations == -1) ? rect.getHeight : iterations;
                for (int i = 0; i < steps; i++)
                {
                    rect.setOffset(0, 1);
                    if (Grounded(rect, new Vector2(0f, 0.01f), false, false))
                    {
                        found = true;
                        break;
                    }
                }
            }
            if (found)
            {
                creature.Position = rect.Pos;
            }
        }

        /// <summary>
        /// Runs the same search with zero velocity, so only slopes and Data 1 rects stop it. The
        /// passed rect itself is moved when ground is found.
        /// </summary>
        public static void GroundRect(Rect rectToGround, int iterations = -1)
        {
            Rect rect = MakeCopyOfRect(rectToGround);
            bool found = false;
            if (!Grounded(rect, Vector2.Zero, false, false))
            {
                int steps = (iterations == -1) ? rect.getHeight : iterations;
                for (int i = 0; i < steps; i++)
                {
                    rect.setOffset(0, 1);
                    if (Grounded(rect, Vector2.Zero, false, false))
                    {
                        found = true;
                        break;
                    }
                }
            }
            if (found)
            {
                rectToGround.setPosition(rect.Pos);
            }
        }

        /// <summary>
        /// Runs the same search as GroundRect, but returns the grounded position, or the input's
        /// position if none is found, and leaves the input untouched.
        /// </summary>
        public static Vector2 GroundRectReturnPosition(Rect rectToGround, int iterations = -1)
        {
            Rect rect = MakeCopyOfRect(rectToGround);
            bool found = false;
            if (!Grounded(rect, Vector2.Zero, false, false))
            {
                int steps = (iterations == -1) ? rect.getHeight : iterations;
                for (int i = 0; i < steps; i++)
                {
                    rect.setOffset(0, 1);
                    if (Grounded(rect, Vector2.Zero, false, false))
                    {
                        found = true;
                        break;
                    }
                }
            }
            if (found)
            {
                return rect.Pos;
            }
            return rectToGround.Pos;
        }

        /// <summary>
        /// If the collider overlaps a slope surface or a Data 1 rect, it is raised 1 px at a time,
        /// up to twice its height, to the first free spot. Example: a height of 32 allows 64 px.
        /// </summary>
        public static void ShuntAboveGround(Creature creature)
        {
            Rect rect = MakeCopyOfRect(creature.worldCollider);
            bool found = false;
            if (CollisionWithGround(rect, default))
            {
                for (int i = 0; i < rect.getHeight * 2; i++)
                {
                    rect.setOffset(0, -1);
                    if (!CollisionWithGround(rect, default))
                    {
                        found = true;
                        break;
                    }
                }
            }
            if (found)
            {
                creature.Position = rect.Pos;
            }
        }

        /// <summary>
        /// Downward counterpart: moves to the first free spot below, up to twice the height.
        /// </summary>
        public static void ShuntBelowGround(Creature creature)
        {
            Rect rect = MakeCopyOfRect(creature.worldCollider);
            bool found = false;
            if (CollisionWithGround(rect, default))
            {
                for (int i = 0; i < rect.getHeight * 2; i++)
                {
                    rect.setOffset(0, 1);
                    if (!CollisionWithGround(rect, default))
                    {
                        found = true;
                        break;
                    }
                }
            }
            if (found)
            {
                creature.Position = rect.Pos;
            }
        }

        /// <summary>
        /// Moves the passed rect while searching but always puts it back before returning. loop
        /// values of 0 or less mean twice the height.
        /// </summary>
        public static Vector2 ShuntBelowGround(Rect shuntRect, int loop = 0)
        {
            Vector2 pos = shuntRect.Pos;
            int steps = (loop > 0) ? loop : (shuntRect.getHeight * 2);
            if (CollisionWithGround(shuntRect, default))
            {
                for (int i = 0; i < steps; i++)
                {

                    shuntRect.setOffset(0, 1);
                    if (!CollisionWithGround(shuntRect, default))
                    {
                        Vector2 result = shuntRect.Pos;                        
                        shuntRect.setPosition(pos);
                        return result;
                    }
                }
            }
            shuntRect.setPosition(pos);
            return pos;
        }

        /// <summary>
        /// Unlike the downward version, the passed rect is left where the search stopped. The
        /// return value is the free spot, or the starting position when none was found.
        /// </summary>
        public static Vector2 ShuntAboveGround(Rect collider, int loop = 0)
        {
            Vector2 pos = collider.Pos;
            bool found = false;
            if (loop <= 0)
            {
                loop = collider.getHeight * 2;
            }
            if (CollisionWithGround(collider, default))
            {
                for (int i = 0; i < loop; i++)
                {
                    collider.setOffset(0, -1);
                    if (!CollisionWithGround(collider, default))
                    {
                        found = true;
                        break;
                    }
                }
            }
            if (found)
            {
                return collider.Pos;
            }
            return pos;
        }

        /// <summary>
        /// Searches in the direction opposite to facing: facingRight moves left. The rect is not
        /// restored. The start position is returned when no free spot lies within loop px, which
        /// defaults to twice the width.
        /// </summary>
        public static Vector2 ShuntToLeftOrRight(Rect shuntRect, bool facingRight, int loop = -1)
        {
            Vector2 pos = shuntRect.Pos;
            if (loop <= 0)
            {
                loop = shuntRect.getWidth * 2;
            }
            if (CollisionWithGround(shuntRect, default))
            {
                for (int i = 0; i < loop; i++)
                {
                    if (facingRight)
                    {
                        shuntRect.setOffset(-1, 0);
                    }
                    else
                    {
                        shuntRect.setOffset(1, 0);
                    }
                    if (!CollisionWithGround(shuntRect, default))
                    {
                        return shuntRect.Pos + new Vector2(0f, 0f);
                    }
                }
            }
            return pos;
        }

        /// <summary>
        /// From a free spot, moves the collider toward the chosen side until it hits a Data 1 rect,
        /// then steps back 1 px so it ends flush. Position only changes when a wall is found within
        /// twice the width.
        /// </summary>
        public static void ShuntToWall(Creature creature, bool onRight)
        {
            Rect collider = MakeCopyOfRect(creature.worldCollider);

            bool somethingToCollidewith = false;
            if (HasRoomForRect(collider, default))
            {
                for (int i = 0; i < collider.getWidth * 2; i++)
                {
                    collider.setOffset(onRight ? 1 : -1, 0);
                    if (!HasRoomForRect(collider, default))
                    {
                        collider.setOffset(onRight ? -1 : 1, 0);
                        somethingToCollidewith = true;
                        break;
                    }
                }
            }
            else
            {
                collider.setPosition(ShuntToLeftOrRight(collider, !onRight));
            }
            if (somethingToCollidewith)
            {
                creature.Position = collider.Pos;
            }
        }

        /// <summary>
        /// Runs the same search upward and ends 1 px below the first Data 1 rect within twice the
        /// height.
        /// </summary>
        public static void ShuntToCeiling(Creature creature)
        {
            Rect collider = MakeCopyOfRect(creature.worldCollider);
            bool somethingToCollidewith = false;
            if (HasRoomForRect(collider, default))
            {
                for (int i = 0; i < collider.getHeight * 2; i++)
                {
                    collider.setOffset(0, -1);
                    if (!HasRoomForRect(collider, default))
                    {
                        collider.setOffset(0, 1);
                        somethingToCollidewith = true;
                        break;
                    }
                }
            }
            if (somethingToCollidewith)
            {
                creature.Position = collider.Pos;
            }
        }

        /// <summary>
        /// A pit is a column 16 px wide and PitDropMaxHeight tall, starting at the feet line and 16
        /// px ahead of the body. It must hold no slope surface and no world rect, droppable ones
        /// included apart from Layer 15 entries. Example: X 100 and width 16 test X 132 to 148
        /// facing right, and X 68 to 84 facing left.
        /// </summary>
        public static bool PitAhead(Creature creature)
        {
            Rect pitRect = MakeCopyOfRect(creature.worldCollider);
            if (creature.facingRight)
            {
                pitRect.setOffset(16 + pitRect.getWidth, pitRect.getHeight);
            }
            else
            {
                pitRect.setOffset(-32, pitRect.getHeight);
            }
            pitRect.setHeight = creature.PitDropMaxHeight;
            pitRect.setWidth = 16;
            if (CollisionWithSlope(pitRect))
            {
                return false;
            }

            if (HasRoomForRectDropablesAreSolid(pitRect))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies Data, bounds and Layer into a new Rect, so probes can be moved without touching a
        /// creature's collider.
        /// </summary>
        public static Rect MakeCopyOfRect(Rect RectToCopy)
        {
            return new Rect(RectToCopy.Data, RectToCopy.getX, RectToCopy.getY, RectToCopy.getWidth, RectToCopy.getHeight, RectToCopy.Layer);
        }

        /// <summary>
        /// The probe is moved 1 px forward and 1 px up. A creature is skipped if it has a
        /// non-default stateGen, is of attack or npc type, is named Lamp, is the creature itself,
        /// or shares its type, and also if either side ignores pushing.
        /// </summary>
        public static bool CollidinWithAnyCreature(Creature creature)
        {
            Rect tester = MakeCopyOfRect(creature.worldCollider);
            if (creature.facingRight)
            {
                tester.setOffset(1, -1);
            }
            else
            {
                tester.setOffset(-1, -1);
            }

            foreach (Creature c in worldCreatures)
            {
                if (c.stateGen != default(CreatureStateGen)) continue;
                if (c.type == CreatureType.attack) continue;
                if (c.type == CreatureType.npc) continue; ;
                if (c.Name == "Lamp") continue;
                if (c != creature)
                {
                    if (c.type != creature.type)
                    {
                        if (!c.ignoreCreaturePushing && !creature.ignoreCreaturePushing)
                        {
                            if (Between(tester, c.worldCollider))
                            {
                                return true;
                            }
                        }                     
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Entries for which != against tester or ignoreRect is false are skipped; the first other
        /// overlap returns true.
        /// </summary>
        public static bool CollisionAgainstListOfRects(Rect tester, List<Rect> rectsToTest, Rect ignoreRect = null)
        {
            for (int i = 0; i < rectsToTest.Count; i++)
            {
                if (tester != rectsToTest[i])
                {
                    if (ignoreRect == null )
                    {
                        if (Between(tester, rectsToTest[i]))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (ignoreRect != rectsToTest[i])
                        {
                            if (Between(tester, rectsToTest[i]))
                            {
                                return true;
                            }
                        }
                    }
                }
                
            }
            return false;
        }

        /// <summary>
        /// Returns a Rect of -1 values when there is no overlap. Example: (0, 0, 10, 10) and (5, 5,
        /// 10, 10) give (5, 5, 5, 5).
        /// </summary>
        public static Rect GetIntersectionRect(Rect rect1, Rect rect2)
        {
            if (Between(rect1, rect2) == false)
            {
                return new Rect(-1, -1, -1, -1);
            }
            int intersectionLeft = Math.Max(rect1.getLeft, rect2.getLeft);
            int intersectionTop = Math.Max(rect1.getTop, rect2.getTop);
            int intersectionRight = Math.Min(rect1.getRight, rect2.getRight);
            int intersectionBottom = Math.Min(rect1.getBottom, rect2.getBottom);
            Vector2 intersectionPos = new Vector2(intersectionLeft, intersectionTop);
            int width = intersectionRight > intersectionLeft ? (intersectionRight - intersectionLeft) : 0;
            int height = intersectionBottom > intersectionTop ? (intersectionBottom - intersectionTop) : 0;
            return new Rect(intersectionPos, width, height);

        }

        /// <summary>
        /// Any creature other than the two that does not ignore pushes and overlaps testRect counts
        /// as in the way, npcs included.
        /// </summary>
        public static bool AnotherCreatureInTheWay(Creature pusher, Creature pushed, Rect testRect)
        {
            foreach (Creature ride in worldCreatures)
            {
                if (ride.ignoreCreaturePushing == false)
                {
                    if (ride != pusher)
                    {
                        if (ride != pushed)
                        {
                            if (Between(ride.worldCollider, testRect))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Clears onSlope, then does nothing more while the creature is on a droppable platform now
        /// or was on the previous call.
        /// </summary>
        public static void HandleSlopes(Creature creature)
        {
            creature.collisions.onSlope = false;
            bool cOnSlope = false;
            Rect possibleSlopeRect = null;
            bool evaluate = true;

            if (creature.collisions.onDropable || creature.collisions.onDropableOld)
            {
                evaluate = false;
            }
            if (evaluate)
            {
                Rect creatureRect = MakeCopyOfRect(creature.worldCollider);
                Rect creatureBottomRect = MakeCopyOfRect(creatureRect);
                // Floor slopes are tested against the collider moved 1 px lower, ceiling slopes
                // against the collider itself.
                creatureBottomRect.setOffset(0, 1);
                for (int j = 0; j < worldSlopes.Count; j++)
                {
                    Rect slopeRect = worldSlopes[j];
                    if (slopeRect.Data <= 13)
                    {
                        if (Between(creatureBottomRect, slopeRect))
                        {
                            cOnSlope = true;
                            // When several slopes overlap, the last one in worldSlopes wins unless
                            // CorrectSlope keeps the earlier one.
                            Rect slopeRect2 = possibleSlopeRect;
                            possibleSlopeRect = slopeRect;
                            if (slopeRect2 != null)
                            {
                                possibleSlopeRect = CorrectSlope(slopeRect, slopeRect2, possibleSlopeRect);
                            }
                        }
                    }
                    else if (Between(creatureRect, slopeRect))
                    {
                        cOnSlope = true;
                        Rect slopeRect2 = possibleSlopeRect;
                        possibleSlopeRect = slopeRect;
                        if (slopeRect2 != null)
                        {
                            possibleSlopeRect = CorrectSlope(slopeRect, slopeRect2, possibleSlopeRect);
                        }
                    }
                }

                if (cOnSlope)
                {
                    if (possibleSlopeRect != null)
                    {                    
                        // The snap runs first. onSlope is then set, and air time reset to 0, when
                        // the creature has no air time or the snap happened.
                        bool onslope = SlopeT(creature, possibleSlopeRect);
                        if (creature.getAirTime <= 0 || onslope)
                        {
                            creature.collisions.onSlope = true;
                            creature.collisions.airTime = 0;
                        }
                    }
                }

                // Sticking pass: a creature that is on a slope now or was before, has air time of
                // at most 1, falls at a speed from 0 to 2 and is not already grounded is pulled
                // down to the first grounded Y within 13 px.
                if (creature.collisions.onSlope || creature.collisions.onSlopeOld)
                {
                    if (creature.collisions.airTime <= 1)
                    {
                        if (creature.Velocity.Y >= 0f)
                        {
                            if (creature.Velocity.Y <= 2f)
                            {
                                if (!Grounded(creature.worldCollider, creature.Velocity, creature.dropDown, creature.waterWalker))
                                {
                                    Rect forward = MakeCopyOfRect(creature.worldCollider);
                                    for (int i = 0; i < 13; i++)
                                    {
                                        forward.setOffset(0, 1);
                                        if (Grounded(forward, creature.Velocity, creature.dropDown, creature.waterWalker))
                                        {
                                            // The collider's Y is written to Position, matching
                                            // the rest of this class, where collider positions are
                                            // assigned straight to Position.
                                            creature.Position = new Vector2(creature.Position.X, forward.getY);
                                            creature.collisions.onSlope = true;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when the creature overlaps the slope horizontally. Ceiling slopes are resolved
        /// but report false, so for them onSlope rests on air time alone.
        /// </summary>
        private static bool SlopeT(Creature creature, Rect slopeRect)
        {
            if (creature.worldCollider.getRight > slopeRect.getLeft && creature.worldCollider.getLeft < slopeRect.getRight)
            {
                if (slopeRect.Data <= 13)
                {
                    return GroundSlopeT(creature, slopeRect);
                }
                else
                {
                    CeilingSlopeT(creature, slopeRect);
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the floor surface at the creature's leading corner and lifts the creature onto it
        /// if it is at or below it. Example: a Data 2 slope at X 100, width 16, bottom 216, and a
        /// creature 32 tall with right edge 108 give fraction 0.5, rise 7 and top 177, so any top
        /// of 177 or more is set to 177.
        /// </summary>
        private static bool GroundSlopeT(Creature creature, Rect slopeRect)
        {
            bool flipped = GetSlopeFlip(slopeRect.Data);
            int offset = GetSlopeOffset(ref slopeRect);
            float risePerPixel = GetSlopeAdjust(slopeRect.Data);
            int width = slopeRect.getWidth;
            // Unflipped slopes are sampled at the creature's right edge and climb rightward.
            // Flipped ones are sampled at its left edge with the fraction reversed, and climb
            // leftward.
            float fraction = ((!flipped ? creature.worldCollider.getRight : creature.worldCollider.getLeft) - slopeRect.getLeft) / (float)width;
            if (fraction > 1f)
            {
                fraction = 1f;
            }
            else if (fraction < 0f)
            {
                fraction = 0f;
            }
            if (flipped == true)
            {
                fraction = 1f - fraction;
            }
            int top = offset - creature.worldCollider.getHeight;
            int rise = (int)(fraction * width * risePerPixel) - 1;
            top -= rise;

            // A creature above the surface is left alone and false is returned.
            if (creature.worldCollider.getTop >= top)
            {
                creature.Position.Y = top;
                return true;
            }
            return false;
        }

        private static void CeilingSlopeT(Creature creature, Rect slopeRect)
        {
            bool flipped = GetSlopeFlip(slopeRect.Data);
            int width = slopeRect.getWidth;
            float fraction = ((!flipped ? creature.worldCollider.getRight : creature.worldCollider.getLeft) - slopeRect.getLeft) / (float)width;
            if (fraction > 1f)
            {
                fraction = 1f;
            }
            else if (fraction < 0f)
            {
                fraction = 0f;
            }
            if (flipped == true)
            {
                fraction = 1f - fraction;
            }
            // The ceiling line lies at the slope's top plus CeilingSlopeAdjust at the sampled
            // fraction.
            int ceiling = slopeRect.getTop;
            ceiling += (int)CeilingSlopeAdjust(slopeRect.Data, fraction, width);
            // A creature whose Y is at most 1 px above the slope's top is pushed down to the
            // ceiling line if it is above that line. Otherwise it is pushed sideways out of the
            // slope's bounds.
            if (creature.Position.Y + 1f >= slopeRect.Pos.Y)
            {
                if (creature.Position.Y <= ceiling)
                {
                    creature.Position.Y = ceiling;
                    return;
                }
                return;
            }
            else
            {
                if (!flipped)
                {
                    // Unflipped: a creature moving left past the middle goes to the slope's right
                    // side, and in every other case to its left. The flipped line mirrors this.
                    creature.Position.X = ((fraction > 0.5f && creature.Velocity.X < 0f) ? slopeRect.getRight : (slopeRect.getLeft - creature.worldCollider.getWidth));
                    return;
                }
                creature.Position.X = ((fraction > 0.5f && creature.Velocity.X > 0f) ? (slopeRect.getLeft - creature.worldCollider.getWidth) : slopeRect.getRight);
                return;
            }
        }

        /// <summary>
        /// The result is linear in the fraction. Gradients are 1, a half or a third of the width;
        /// base offsets are 0, half, one third or two thirds of the width, plus 1. Example: Data
        /// 22, width 32 and fraction 0.5 give 8 + 1 + 16 = 25. Data outside 19 to 30 gives 0.
        /// </summary>
        private static float CeilingSlopeAdjust(int data, float percentage, int slopeWidth)
        {
            switch (data)
            {
                case 19:
                case 20:
                    return (percentage * slopeWidth + 1);
                case 21:
                case 24:
                    return (percentage * slopeWidth * 0.5f + 1);
                case 22:
                case 23:
                    return (percentage * slopeWidth * 0.5f + 1f + slopeWidth * 0.5f);
                case 25:
                case 30:
                    return (percentage * slopeWidth * 0.3334f + 1);
                case 26:
                case 29:
                    return (percentage * slopeWidth * 0.3334f + 1f + slopeWidth * 0.3334f);
                case 27:
                case 28:
                    return (percentage * slopeWidth * 0.3334f + 1f + slopeWidth * 0.6667f);
            }
            return 0;
        }

        /// <summary>
        /// Gives the rise per pixel for floor slopes: 0.5 for Data 4 to 7, 0.3334 for 8 to 13, and
        /// 1 otherwise.
        /// </summary>
        private static float GetSlopeAdjust(int a)
        {
            if (a >= 4 && a <= 7)
            {
                return 0.5f;
            }
            if (a >= 8 && a <= 13)
            {
                return 0.3334f;
            }
            return 1f;
        }

        /// <summary>
        /// Flipped slopes are sampled at the left edge with the fraction reversed.
        /// </summary>
        private static bool GetSlopeFlip(int a)
        {
            switch (a)
            {
                case 3:
                    return true;                
                case 6:
                case 7:
                    return true;                
                case 11:
                case 12:
                case 13:
                    return true;                
                case 20:
                    return true;                
                case 23:
                case 24:
                    return true;               
                case 28:
                case 29:
                case 30:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gives the baseline row from which a floor slope's rise is measured: the centre for Data
        /// 5 and 6, getTwoThird for 9 and 12, getOneThird for 10 and 11, and the bottom otherwise.
        /// </summary>
        private static int GetSlopeOffset(ref Rect slopeRect)
        {
            switch (slopeRect.Data)
            {
                case 5:
                case 6:
                    return (int)slopeRect.getCenter.Y;
                case 9:
                case 12:
                    return slopeRect.getTwoThird;
                case 10:
                case 11:
                    return slopeRect.getOneThird;
                default:
                    return slopeRect.getBottom;
            }
        }

        /// <summary>
        /// True only when the rect overlaps some slope's bounds and also reaches its surface. The
        /// slope chosen is the last overlapping one, unless CorrectSlope keeps an earlier one. An
        /// empty worldSlopes gives false.
        /// </summary>
        public static bool CollisionWithSlope(Rect groundRect)
        {
            bool overlaps = false;
            Rect slope = null;
            for (int i = 0; i < worldSlopes.Count; i++)
            {
                Rect slopeRect = worldSlopes[i];
                if (Between(groundRect, slopeRect))
                {
                    overlaps = true;
                    Rect previous = slope;
                    slope = slopeRect;
                    if (previous != null)
                    {
                        slope = CorrectSlope(slopeRect, previous, slope);
                    }
                }
            }
            return overlaps && slope != null && SlopeTCol(groundRect, slope);
        }

        /// <summary>
        /// Checks without side effects and returns false when there is no horizontal overlap.
        /// </summary>
        private static bool SlopeTCol(Rect groundRect, Rect slopeRect)
        {
            if (groundRect.getRight > slopeRect.getLeft && groundRect.getLeft < slopeRect.getRight)
            {
                if (slopeRect.Data <= 13)
                {
                    return GroundSlopeTCol(groundRect, slopeRect);
                }
                return CeilingSlopeTCol(groundRect, slopeRect);
            }
            return false;
        }

        /// <summary>
        /// Uses the same arithmetic as GroundSlopeT and gives true wherever that method would snap.
        /// Example: the Data 2 case there gives true for a rect whose top is 177 or more.
        /// </summary>
        private static bool GroundSlopeTCol(Rect groundRect, Rect slopeRect)
        {
            bool flipped = GetSlopeFlip(slopeRect.Data);
            int offset = GetSlopeOffset(ref slopeRect);
            float risePerPixel = GetSlopeAdjust(slopeRect.Data);
            int width = slopeRect.getWidth;
            float fraction = ((!flipped ? groundRect.getRight : groundRect.getLeft) - slopeRect.getLeft) / (float)width;
            if (fraction > 1f)
            {
                fraction = 1f;
            }
            else if (fraction < 0f)
            {
                fraction = 0f;
            }
            if (flipped)
            {
                fraction = 1f - fraction;
            }
            int top = offset - groundRect.getHeight;
            top -= (int)(fraction * width * risePerPixel) - 1;

            if (groundRect.getTop >= top)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike CeilingSlopeT, only tests whether the rect's top is at or above the ceiling line,
        /// with no sideways case.
        /// </summary>
        private static bool CeilingSlopeTCol(Rect groundRect, Rect slopeRect)
        {
            bool flipped = GetSlopeFlip(slopeRect.Data);
            int width = slopeRect.getWidth;
            float fraction = ((!flipped ? groundRect.getRight : groundRect.getLeft) - slopeRect.getLeft) / (float)width;
            if (fraction > 1f)
            {
                fraction = 1f;
            }
            else if (fraction < 0f)
            {
                fraction = 0f;
            }
            if (flipped)
            {
                fraction = 1f - fraction;
            }
            int ceiling = slopeRect.getTop;
            ceiling += (int)CeilingSlopeAdjust(slopeRect.Data, fraction, width);
            if (groundRect.Pos.Y <= ceiling)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// For exactly eight ordered pairs, the earlier match slopeTemp is kept: 7 after 6, 13
        /// after 12 or 11, 12 after 11, 24 after 23, 30 after 29 or 28, and 29 after 28. Otherwise
        /// slopeRect comes back unchanged. All these Data values are flipped ones in GetSlopeFlip.
        /// </summary>
        private static Rect CorrectSlope(Rect slope, Rect slopeTemp, Rect slopeRect)
        {
            if (slope.Data == 7 && slopeTemp.Data == 6)
            {
                slopeRect = slopeTemp;
            }
            else if (slope.Data == 13 && slopeTemp.Data == 12)
            {
                slopeRect = slopeTemp;
            }
            else if (slope.Data == 12 && slopeTemp.Data == 11)
            {
                slopeRect = slopeTemp;
            }
            else if (slope.Data == 13 && slopeTemp.Data == 11)
            {
                slopeRect = slopeTemp;
            }
            else if (slope.Data == 24 && slopeTemp.Data == 23)
            {
                slopeRect = slopeTemp;
            }
            else if (slope.Data == 30 && slopeTemp.Data == 29)
            {
                slopeRect = slopeTemp;
            }
            else if (slope.Data == 29 && slopeTemp.Data == 28)
            {
                slopeRect = slopeTemp;
            }
            else if (slope.Data == 30 && slopeTemp.Data == 28)
            {
                slopeRect = slopeTemp;
            }
            return slopeRect;
        }

        public static bool RectIsInsideCameraBounds(Rect rectToTest)
        {
            // Needs only an overlap with the room area inset from (16, 16), not full containment.
            // It reads RoomManager.instance.currentRoom, which must be set.
            Rect camBoundsRect = new Rect(new Vector2(16, 16), new Vector2(RoomManager.instance.currentRoom.RoomWidth, RoomManager.instance.currentRoom.RoomHeight) - new Vector2(32, 32));

            if (Between(rectToTest, camBoundsRect))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rewrites a collision file offline. Slopes are merged first, then two merge orders run on
        /// separate lists and the result with fewer rects is kept. Both lists are written back to
        /// fName.
        /// </summary>
        public static void OptimizeRects(ref List<Rect> ListToCombine, ref List<Rect> ListSlopes, string fName)
        {
            // The path split only feeds the log message.
            string[] separator = fName.Contains("/") ? new string[] { "/" } : new string[] { @"\" };
            string[] filepathSplit = fName.Split(separator, StringSplitOptions.None);
            filepathSplit[filepathSplit.Length - 1] = FunctionDump.ReplacePattern(filepathSplit[filepathSplit.Length - 1], ".col", "");
            Console.Write(string.Format("Optimizing {0} ({1}+{2})...", filepathSplit[filepathSplit.Length - 1], ListToCombine.Count, ListSlopes.Count));
            CombineSlopes(ListSlopes, ListToCombine);

            // Deep copies are taken before CombineVertFirst runs, because GetRange copies only
            // references and the vertical-first pass changes the shared Rect objects.
            List<Rect> ListRects = new List<Rect>();
            for (int i = 0; i < ListToCombine.Count; i++)
            {
                ListRects.Add(Collision.MakeCopyOfRect(ListToCombine[i]));
            }
            List<Rect> ListRects2 = new List<Rect>();
            ListRects2 = ListToCombine.GetRange(0, ListToCombine.Count);
            CombineVertFirst(ListRects2);
            CombineHorizFirst(ListRects);
            // On a tie the horizontal-first result wins. ListToCombine is reassigned, which the
            // caller sees through ref.
            if (ListRects.Count <= ListRects2.Count)
            {
                ListToCombine = ListRects;
            }
            else
            {
                ListToCombine = ListRects2;
            }
            WriteRects(fName, ListToCombine, ListSlopes);

            Console.Write(string.Concat(new object[]
            {
                    "done! (",
                    ListToCombine.Count,
                    "+",
                    ListSlopes.Count,
                    ")\n"
            }));
        }

        private static void CombineSlopes(List<Rect> ListSlopes, List<Rect> RectList)
        {
            // Works in three passes over ListSlopes and RectList, changing both in place. Absorbed
            // pieces are collected and removed after the loop, so indices do not shift during the
            // scan.
            List<Rect> destroyEm = new List<Rect>();
            destroyEm.Clear();
            for (int i = 0; i < ListSlopes.Count; i++)
            {
                OptimizeRectsSlope(ListSlopes[i], ListSlopes, destroyEm);
            }
            for (int j = 0; j < destroyEm.Count; j++)
            {
                Rect r9 = destroyEm[j];
                ListSlopes.Remove(r9);
            }
            destroyEm.Clear();

            for (int i = 0; i < ListSlopes.Count; i++)
            {
                Rect clearRect = Collision.MakeCopyOfRect(ListSlopes[i]); //have to do this to not erase the actual slope rects.
                // Because of the 1 px inset, solid rects that only overlap a slope's outer pixel
                // are kept. Data 14 and 15 rects are never removed.
                clearRect.setOffset(1, 1);
                clearRect.setWidth = clearRect.getWidth - 2;
                clearRect.setHeight = clearRect.getHeight - 2;

                ClearRectsCollidingWithSlope(clearRect, ref RectList);
            }


            List<Rect> TempList = new List<Rect>();
            for (int i = 0; i < ListSlopes.Count; i++)
            {


                // A floor slope with nothing directly under it gets a Data 1 rect, 1 px tall and
                // as wide as the slope, just under its bottom edge.
                if (ListSlopes[i].Data <= 13)
                {
                    Rect testRect = Collision.MakeCopyOfRect(ListSlopes[i]);
                    testRect.setOffset(0, 1);
                    if (Collision.CollisionAgainstListOfRects(testRect, RectList) == false)
                    {
                        testRect.Data = 1;
                        testRect.SetYRaw = ListSlopes[i].getBottom;
                        testRect.setHeight = 1;
                        TempList.Add(testRect);
                    }
                }
                else
                {
                    // A ceiling slope with nothing directly above it gets a Data 14 copy with its
                    // own position and size.
                    Rect testRect = Collision.MakeCopyOfRect(ListSlopes[i]);
                    testRect.setOffset(0, -1);
                    if (Collision.CollisionAgainstListOfRects(testRect, RectList) == false)
                    {
                        testRect.setOffset(0, 1);
                        testRect.Data = 14;
                        TempList.Add(testRect);
                    }
                }

            }
            // New rects are added after the loop so they do not affect the tests for later slopes.
            RectList.AddRange(TempList);
            TempList.Clear();
            return;
        }

        /// <summary>
        /// Merges r with one neighbour of the same Data by growing r temporarily and testing
        /// overlap; r is changed in place. Both pieces must be 20 px wide or less. A merged 16 px
        /// piece grows to 32, so each piece absorbs at most one neighbour.
        /// </summary>
        private static void OptimizeRectsSlope(Rect r, List<Rect> ListToCombine, List<Rect> destroyEm)
        {
            if (destroyEm.Contains(r))
            {
                return;
            }
            for (int i = 0; i < ListToCombine.Count; i++)
            {
                Rect r2 = ListToCombine[i];
                if (r != r2 && r.Data == r2.Data && r.getWidth <= 20 && r2.getWidth <= 20 && destroyEm.Contains(r2) == false)
                {
                    switch (r.Data)
                    {                      
                        // Example: r at (0, 16, 16, 16) grows to (0, 0, 32, 32). r2 at (16, 0)
                        // overlaps, so r2 is marked and r keeps the grown bounds, which cover both
                        // pieces.
                        case 2:
                            r.setWidth = r.getWidth + 16;
                            r.setHeight = r.getHeight + 16;
                            r.setOffset(0, -16);
                            if (Between(r, r2))
                            {
                                destroyEm.Add(r2);
                            }
                            else
                            {
                                // With no overlap, the growth is undone exactly and r stays as it
                                // was.
                                r.setWidth = r.getWidth - 16;
                                r.setHeight = r.getHeight - 16;
                                r.setOffset(0, 16);
                            }
                            break;
                        case 3:
                            r.setWidth = r.getWidth + 16;
                            r.setHeight = r.getHeight + 16;
                            if (Between(r, r2))
                            {
                                destroyEm.Add(r2);
                            }
                            else
                            {
                                r.setWidth = r.getWidth - 16;
                                r.setHeight = r.getHeight - 16;
                            }
                            break;
                        case 4:
                        case 5:
                            r.setWidth = r.getWidth + 32;
                            r.setHeight = r.getHeight + 32;
                            r.setOffset(0, -32);
                            if (Between(r, r2))
                            {
                                destroyEm.Add(r2);
                                // Grown by 32, r is cut back by 16 after a match and shifted +16
                                // in Y; Data 5 is also shifted 16 in X.
                                r.setWidth = r.getWidth - 16;
                                r.setHeight = r.getHeight - 16;
                                r.setOffset((r.Data == 4) ? 0 : 16, 16);
                            }
                            else
                            {
                                r.setWidth = r.getWidth - 32;
                                r.setHeight = r.getHeight - 32;
                                r.setOffset(0, 32);
                            }
                            break;
                        case 6:
                        case 7:
                            r.setWidth = r.getWidth + 32;
                            r.setHeight = r.getHeight + 32;
                            if (Between(r, r2))
                            {
                                destroyEm.Add(r2);
                                r.setWidth = r.getWidth - 16;
                                r.setHeight = r.getHeight - 16;
                                if (r.Data == 7)
                                {
                                    r.setOffset(16, 0);
                                }
                            }
                            else
                            {
                                r.setWidth = r.getWidth - 32;
                                r.setHeight = r.getHeight - 32;
                            }
                            break;
                        case 19:
                            r.setWidth = r.getWidth + 16;
                            r.setHeight = r.getHeight + 16;
                            if (Between(r, r2))
                            {
                                destroyEm.Add(r2);
                            }
                            else
                            {
                                r.setWidth = r.getWidth - 16;
                                r.setHeight = r.getHeight - 16;
                            }
                            break;
                        case 20:
                            r.setWidth = r.getWidth + 16;
                            r.setHeight = r.getHeight + 16;
                            r.setOffset(0, -16);
                            if (Between(r, r2))
                            {
                                destroyEm.Add(r2);
                            }
                            else
                            {
                                r.setWidth = r.getWidth - 16;
                                r.setHeight = r.getHeight - 16;
                                r.setOffset(0, 16);
                            }
                            break;
                        case 21:
                        case 22:
                            r.setWidth = r.getWidth + 32;
                            r.setHeight = r.getHeight + 32;
                            if (Between(r, r2))
                            {
                                destroyEm.Add(r2);
                                r.setWidth = r.getWidth - 16;
                                r.setHeight = r.getHeight - 16;
                                if (r.Data == 22)
                                {
                                    r.setOffset(16, 0);
                                }
                            }
                            else
                            {
                                r.setWidth = r.getWidth - 32;
                                r.setHeight = r.getHeight - 32;
                            }
                            break;
                        case 23:
                        case 24:
                            r.setWidth = r.getWidth + 32;
                            r.setHeight = r.getHeight + 32;
                            r.setOffset(0, -32);
                            if (Between(r, r2))
                            {
                                destroyEm.Add(r2);

                                r.setWidth = r.getWidth - 16;
                                r.setHeight = r.getHeight - 16;
                                r.setOffset((r.Data == 23) ? 0 : 16, 16);
                            }
                            else
                            {
                                r.setWidth = r.getWidth - 32;
                                r.setHeight = r.getHeight - 32;
                                r.setOffset(0, 32);
                            }
                            break;
                        case 25:
                        case 26:
                        case 27:
                            // Three-piece slopes grow by 48 in width and 32 in height and keep 16
                            // of each after a match. They are shifted 0, 16 or 32 in X for Data
                            // 25, 26 or 27.
                            r.setWidth = r.getWidth + 48;
                            r.setHeight = r.getHeight + 32;
                            if (Between(r, r2))
                            {
                                destroyEm.Add(r2);
                                r.setWidth = r.getWidth - 32;
                                r.setHeight = r.getHeight - 16;
                                if (r.Data == 26)
                                {
                                    r.setOffset(16, 0);
                                }
                                else if (r.Data == 27)
                                {
                                    r.setOffset(32, 0);
                                }
                            }
                            else
                            {
                                r.setWidth = r.getWidth - 48;
                                r.setHeight = r.getHeight - 32;
                            }
                            break;
                        case 28:
                        case 29:
                        case 30:

                            r.setWidth = r.getWidth + 48;
                            r.setHeight = r.getHeight + 32;
                            r.setOffset(0, -16);
                            if (Collision.Between(r, r2))
                            {
                                destroyEm.Add(r2);
                                r.setWidth = r.getWidth - 32;
                                r.setHeight = r.getHeight - 16;
                                if (r.Data == 29 || r.Data == 30)
                                {
                                    r.setOffset((r.Data == 29) ? 16 : 32, 0);
                                }
                                else
                                {
                                    r.setOffset(0, 0);
                                }
                            }
                            else
                            {
                                r.setWidth = r.getWidth - 48;
                                r.setHeight = r.getHeight - 32;
                                r.setOffset(0, 16);
                            }
                            break;

                    }
                }
            }
            return;
        }

        /// <summary>
        /// Collects matches first and removes them afterward, so the list is not changed while it
        /// is scanned.
        /// </summary>
        public static void ClearRectsCollidingWithSlope(Rect slopeRect, ref List<Rect> rectsToClear)
        {
            List<Rect> _rectsToDestroy = new List<Rect>();
            for (int i = 0; i < rectsToClear.Count; i++)
            {
                if (rectsToClear[i].Data != 14 && rectsToClear[i].Data != 15)
                {
                    if (Collision.Between(slopeRect, rectsToClear[i]))
                    {
                        _rectsToDestroy.Add(rectsToClear[i]);
                    }
                }
            }
            for (int i = 0; i < _rectsToDestroy.Count; i++)
            {
                rectsToClear.Remove(_rectsToDestroy[i]);
            }
        }

        /// <summary>
        /// Runs the horizontal pass, removes absorbed rects, then runs the vertical pass over the
        /// already merged rows.
        /// </summary>
        private static void CombineHorizFirst(List<Rect> HorizFirstList)
        {
            List<Rect> destroyEm = new List<Rect>();
            destroyEm.Clear();
            for (int i = 0; i < HorizFirstList.Count; i++)
            {
                OptimizeRectsHorizontal(HorizFirstList[i], HorizFirstList, destroyEm);
            }
            for (int j = 0; j < destroyEm.Count; j++)
            {
                Rect r8 = destroyEm[j];
                HorizFirstList.Remove(r8);
            }
            destroyEm.Clear();
            for (int i = 0; i < HorizFirstList.Count; i++)
            {
                OptimizeRectsVertical(HorizFirstList[i], HorizFirstList, destroyEm);
            }
            for (int j = 0; j < destroyEm.Count; j++)
            {
                Rect r9 = destroyEm[j];
                HorizFirstList.Remove(r9);
            }
            destroyEm.Clear();
        }

        /// <summary>
        /// Mirror order: columns first, then rows.
        /// </summary>
        private static void CombineVertFirst(List<Rect> VertFirstList)
        {
            List<Rect> destroyEm = new List<Rect>();
            destroyEm.Clear();
            for (int i = 0; i < VertFirstList.Count; i++)
            {
                OptimizeRectsVertical(VertFirstList[i], VertFirstList, destroyEm);
            }
            for (int j = 0; j < destroyEm.Count; j++)
            {
                Rect r8 = destroyEm[j];
                VertFirstList.Remove(r8);
            }
            destroyEm.Clear();
            for (int i = 0; i < VertFirstList.Count; i++)
            {
                OptimizeRectsHorizontal(VertFirstList[i], VertFirstList, destroyEm);
            }
            for (int j = 0; j < destroyEm.Count; j++)
            {
                Rect r9 = destroyEm[j];
                VertFirstList.Remove(r9);
            }
            destroyEm.Clear();
        }

        /// <summary>
        /// A neighbour qualifies with the same Data, Y and height. r is widened 16 px to the right
        /// to find it, so only a rect starting within 16 px of r's right edge, or overlapping r,
        /// merges.
        /// </summary>
        public static void OptimizeRectsHorizontal(Rect r, List<Rect> ListToCombine, List<Rect> destroyEm)
        {
            if (destroyEm.Contains(r))
            {
                return;
            }
            for (int i = 0; i < ListToCombine.Count; i++)
            {
                Rect r2 = ListToCombine[i];
                if (r != r2 && r.Data == r2.Data && r.getY == r2.getY && r.getHeight == r2.getHeight && destroyEm.Contains(r2) == false)
                {
                    r.setWidth = r.getWidth + 16;
                    if (Between(r, r2))
                    {
                        r.setWidth = r.getWidth - 16;
                        // Example: r (0, 0, 16, 16) and r2 (16, 0, 16, 16) give r a width of 32
                        // and mark r2. r keeps growing within the same loop, so results depend on
                        // list order.
                        r.setWidth = r.getWidth + r2.getWidth;
                        destroyEm.Add(r2);
                    }
                    else
                    {
                        r.setWidth = r.getWidth - 16;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// A neighbour qualifies with the same Data, X and width.
        /// </summary>
        public static void OptimizeRectsVertical(Rect r, List<Rect> ListToCombine, List<Rect> destroyEm)
        {
            if (destroyEm.Contains(r))
            {
                return;
            }
            for (int i = 0; i < ListToCombine.Count; i++)
            {
                Rect r2 = ListToCombine[i];
                if (r != r2 && r.Data == r2.Data && r.getX == r2.getX && r.getWidth == r2.getWidth && destroyEm.Contains(r2) == false)
                {
                    // Vertical merging only joins an r2 that starts exactly at r's bottom, and
                    // then adds r2's full height.
                    r.setHeight = r.getHeight + 16;
                    if (Between(r, r2) && r2.getY == r.getBottom - 16)
                    {
                        // Example: r (0, 0, 16, 16) and r2 (0, 16, 16, 32). The probe height of 32
                        // overlaps, and r2.Y equals 32 minus 16, so r becomes 48 tall.
                        r.setHeight = r.getHeight - 16 + r2.getHeight;
                        destroyEm.Add(r2);
                    }
                    else
                    {
                        r.setHeight = r.getHeight - 16;
                    }
                }
            }
        }     

        /// <summary>
        /// Returns the first modified attribute on any data element, which is the value WriteRects
        /// stored. It returns an empty string when the file is missing or has no such attribute.
        /// </summary>
        public static string GetSavedTimeModified(string filePath)
        {
            if (System.IO.File.Exists(filePath))
            {
                XDocument load = XDocument.Load(filePath);
                IEnumerable<XElement> descendants = load.Descendants("data");
                foreach (XElement xelement in descendants)
                {
                    foreach (XAttribute xattribute in xelement.Attributes())
                    {
                        if (xattribute.Name == "modified")
                        {
                            return xattribute.Value;
                        }
                    }
                }
            }
            return "";
        }

        public static void ReadRects(string filePath, ref List<Rect> rek, ref List<Rect> rek2)
        {
            // Reads every r element anywhere in the document; attributes with other names are
            // ignored. Layer is not read here and not written by WriteRects.
            XDocument load = XDocument.Load(filePath);
            List<Rect> solidRects = new List<Rect>();
            List<Rect> slopeRects = new List<Rect>();
            IEnumerable<XElement> descendants = load.Descendants("r");
            int data = 0;
            int x = 0;
            int width = 0;
            int height = 0;
            int y = 0;
            // Parsing always uses the invariant culture, so map files read the same regardless of
            // the machine's locale.
            CultureInfo cultureInfo = CultureInfo.InvariantCulture;
            foreach (XElement xelement in descendants)
            {
                foreach (XAttribute xattribute in xelement.Attributes())
                {
                    int value = 0;
                    // NumberStyles.Any accepts forms such as 1,024 or 16.0. A value like 16.5
                    // fails, and the earlier value is kept.
                    if (int.TryParse(xattribute.Value, NumberStyles.Any, cultureInfo, out value))
                    {
                        string s = xattribute.Name.ToString();
                        switch (s)
                        {
                            case "w":
                                width = value;
                                break;
                            case "h":
                                height = value;
                                break;
                            default:
                                switch (s)
                                {
                                    case "d":
                                        data = value;
                                        break;
                                    case "x":
                                        x = value;
                                        break;
                                    case "y":
                                        y = value;
                                        break;
                                }
                                break;
                        }
                    }
                }
                // Data values 2-13 and 19-30 are slope tiles and go to the slope solidRects; everything
                // else, including any value that failed to parse, goes to the solid/platform solidRects.
                // Attributes persist between elements, so an "r" missing an attribute inherits the
                // previous element's value.
                if ((data >= 2 && data <= 13) || (data >= 19 && data <= 30))
                {
                    slopeRects.Add(new Rect(data, x, y, width, height));
                }
                else
                {
                    solidRects.Add(new Rect(data, x, y, width, height));
                }
            }
            // The results replace the contents of the lists passed in.
            rek.Clear();
            rek.AddRange(solidRects);
            solidRects.Clear();
            rek2.Clear();
            rek2.AddRange(slopeRects);
            slopeRects.Clear();
        }

        /// <summary>
        /// Writes solid rects, then slopes, as r elements, followed by a data element holding the
        /// current time of day from ToLongTimeString.
        /// </summary>
        public static void WriteRects(string filepath, List<Rect> rek, List<Rect> rek2)
        {
            using (XmlWriter xmlWriter = XmlWriter.Create(filepath))
            {
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("Rects");
                foreach (Rect r in rek)
                {
                    xmlWriter.WriteStartElement("r");
                    xmlWriter.WriteAttributeString("d", r.getData.ToString());
                    xmlWriter.WriteAttributeString("x", r.getX.ToString());
                    xmlWriter.WriteAttributeString("y", r.getY.ToString());
                    xmlWriter.WriteAttributeString("w", r.getWidth.ToString());
                    xmlWriter.WriteAttributeString("h", r.getHeight.ToString());
                    xmlWriter.WriteEndElement();
                }
                foreach (Rect r in rek2)
                {
                    xmlWriter.WriteStartElement("r");
                    xmlWriter.WriteAttributeString("d", r.getData.ToString());
                    xmlWriter.WriteAttributeString("x", r.getX.ToString());
                    xmlWriter.WriteAttributeString("y", r.getY.ToString());
                    xmlWriter.WriteAttributeString("w", r.getWidth.ToString());
                    xmlWriter.WriteAttributeString("h", r.getHeight.ToString());
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteStartElement("data");
                xmlWriter.WriteAttributeString("modified", DateTime.Now.ToLongTimeString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();
            }
            // File.SetLastWriteTime throws when the path does not exist, so the .tmx path formed
            // by ReplacePattern must name an existing file.
            System.IO.File.SetLastWriteTime(filepath, DateTime.Now);
            System.IO.File.SetLastWriteTime(FunctionDump.ReplacePattern(filepath, ".col", ".tmx"), DateTime.Now);
        }

        /// <summary>
        /// Data comes from rectID, which defaults to 0; Layer is left to the constructor.
        /// </summary>
        public static Rect RectFromRectangle(Rectangle rectangleToConvert, int rectID = 0)
        {
            return new Rect(rectID, rectangleToConvert.X, rectangleToConvert.Y, rectangleToConvert.Width, rectangleToConvert.Height);
        }

        /// <summary>
        /// Data and Layer are dropped.
        /// </summary>
        public static Rectangle RectangleFromRect(Rect rectToConvert)
        {
            return new Rectangle(rectToConvert.getX, rectToConvert.getY, rectToConvert.getWidth, rectToConvert.getHeight);

        }
    }
}
