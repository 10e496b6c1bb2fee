/*
 * Models collectible objects dropped into the current room: healing and stamina orbs, coins, food
 * and inventory items. ThrowPickup and ThrowPickupItem choose a random spot near a point, fall
 * back to shunting if that spot overlaps ground, and add a pickup built by Create or CreateItem.
 * Those factories set the effect run on the player, the lifespan, the sprite and the collection
 * radius. Each Update moves the pickup according to its movement mode, collects it once the
 * player's collider center is in range after 30 ticks, and marks it for removal when its lifespan
 * runs out. Draw fades the pickup in and makes it blink near expiry.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    //RULES OF THUMB: no child-specific var references unless child class is the only one
    class Pickup : GameObject
    {
        /// <summary>
        /// Selects the branch taken in HandleMovement; a value with no case there, such as none,
        /// leaves the pickup motionless.
        /// </summary>
        private PickupM movementType;
        private PickupT pickupType;
        /// <summary>
        /// Runs once on collection, receiving the collecting player.
        /// </summary>
        private Action<Player> pickupAction;
        private int value;
        /// <summary>
        /// Tick count after which Update marks the pickup for removal; with -1 or 0, the first
        /// Update already ends it.
        /// </summary>
        private int lifespan;
        /// <summary>
        /// Compared against the squared distance to the player, so 256 means a 16-unit radius and
        /// 1024 a 32-unit radius.
        /// </summary>
        private int pickupRange;
        /// <summary>
        /// Ticks since creation; it drives the lifespan, the pickup and homing delays, the drift
        /// phase and the blinking.
        /// </summary>
        private int t;
        private bool homeToPlayer;
        /// <summary>
        /// Cleared when a gravity or food pickup comes to rest; after that, its movement branch
        /// does nothing.
        /// </summary>
        private bool applyGrav;
        /// <summary>
        /// Random phase in [0, 10), so floaty pickups spawned together don't bob in step.
        /// </summary>
        private float randVal;
        /// <summary>
        /// Fraction of the gap to the player that a homing orb closes each tick; reset to 0
        /// whenever the player is out of range.
        /// </summary>
        private float accel;
        private float scale;
        /// <summary>
        /// Components of the falling motion; negative y is upward, since gravity is added to vel_y.
        /// </summary>
        private float vel_y;
        private float vel_x;
        private QuickAnimData qAnimData;
        /// <summary>
        /// The per-tick movement most recently built; the raycast branches read it before it is
        /// rebuilt for the current tick.
        /// </summary>
        private Vector2 velocity;

        //dummy constructor but actually useful
        public Pickup()
        {
            //do nothing
        }

        //meat-and-potatoes constructor
        public Pickup(Vector2 pos, int value0, PickupT puT, PickupM puM = PickupM.floaty, Action<Player> piAction = null, int lifespan0 = -1, QuickAnimData qanim = default(QuickAnimData))
        {
            // The constructor never stores puT in pickupType. Factories set pickupType, scale,
            // pickupRange and homeToPlayer in object initializers, which run after this body.
            this.gameobjType = GOType.pickup;
            this.Position = pos;
            this.value = value0;

            //if preferred, ignore the puM var and pick a movement based on the pickup type
            if (puM == PickupM.preferred) this.movementType = this.PickPreferredMovement(puT);
            else this.movementType = puM;

            this.lifespan = lifespan0;
            this.pickupAction = piAction;
            this.qAnimData = qanim;
            t = 0;
            randVal = RNG.GetF(0.0f, 10.0f);
            accel = 0;
            scale = 1;

            // Initial toss: an upward speed between 1 and 2 plus a small sideways drift; only the
            // gravity and food modes use these values.
            vel_y = RNG.GetF(-1.0f, -2.0f);
            vel_x = RNG.GetF(-0.4f, 0.4f);
            velocity = Vector2.Zero;
            applyGrav = true;
            forceUpdate = true; //pickup ignores time stop

            //depth
            this.drawZ = 1 - RNG.GetF(0, 0.05f);

            //food only: check if inside platform, if so, shunt left or right
            if(puT == PickupT.Food)
            {
                // The probe spans the sprite width centered on pos and half the sprite height
                // below it. It relies on qAnimData and velocity being assigned above.
                Rect colly = new Rect(Position + new Vector2(-qAnimData.w / 2, 0), Position + new Vector2(qAnimData.w / 2, qAnimData.h / 2));
                if (Colliders.Collision.CollisionWithGround(colly, velocity))
                {
                    float prevPosX = Position.X;

                    // Shunts toward one side first; if X ends up unchanged, the shunt toward the
                    // other side is used instead.
                    Position.X = Colliders.Collision.ShuntToLeftOrRight(colly, false, qAnimData.w).X + qAnimData.w / 2;
                    if (prevPosX == Position.X)
                    {
                        Position.X = Colliders.Collision.ShuntToLeftOrRight(colly, true, qAnimData.w).X - qAnimData.w / 2;
                    }
                }
            }

            //one update frame to set the offset
            oldPosition = Position;
        }

        //based on pickuptype, pick a movementType that makes sense
        protected PickupM PickPreferredMovement(PickupT pt)
        {
            // Returns none for every type, so a preferred request yields a pickup that
            // HandleMovement never moves.
            return PickupM.none;
        }

        public static void ThrowPickup(PickupT put, Vector2 pos, float maxrange)
        {
            // Without a current room, nothing is spawned.
            if (RoomManager.instance.currentRoom == null) return;

            int maxTry = 20;
            bool ready = false;
            // Each axis offset lies in [-1, 1] and is multiplied by a random scale up to maxrange,
            // so candidates fill a square whose corners reach about 1.41 × maxrange.
            Vector2 final0 = pos + new Vector2(RNG.GetF(-1.0f, 1.0f), RNG.GetF(-1.0f, 1.0f)) * RNG.GetF(0f, maxrange);
            // A 10×10 probe around the candidate; if it overlaps no ground, the candidate is used
            // as it is.
            Rect roomie0 = new Rect(final0 + new Vector2(-5), final0 + new Vector2(5));

            ready = !Colliders.Collision.CollisionWithGround(roomie0, Vector2.Zero);

            //if we are not ready, try to find ground
            if (ready == false)
            {
                // Tries up to 20 new random spots, each with its own random scale; the first spot
                // clear of ground is used.
                for (int i = 0; i < maxTry; i++)
                {
                    roomie0.setPosition(pos + new Vector2(RNG.GetF(-1.0f, 1.0f), RNG.GetF(-1.0f, 1.0f)) * RNG.GetF(0f, maxrange));
                    roomie0.setOffset(-(int)5, -(int)5); //this also updates debug rect
                    
                    if (Colliders.Collision.CollisionWithGround(roomie0, Vector2.Zero) == false)
                    {
                        ready = true;
                        pos = roomie0.getCenter;
                        break;
                    }
                }

                //if not ready, try to move it out to the up
                if (ready == false)
                {
                    // If every random try hits ground, the last probe is shunted up, then
                    // grounded, then pushed to one side and then the other. A fallback counts only
                    // if it actually moved the probe; if none did, nothing spawns.
                    Vector2 beforePos = roomie0.Pos;
                    Colliders.Collision.ShuntAboveGround(roomie0);

                    if (beforePos != roomie0.Pos)
                    {
                        ready = true;
                        pos = roomie0.getCenter;
                    }
                }

                //if still not ready, try to move it out to the down
                if(ready == false)
                {
                    Vector2 beforePos = roomie0.Pos;
                    Colliders.Collision.GroundRect(roomie0);

                    if (beforePos != roomie0.Pos)
                    {
                        ready = true;
                        pos = roomie0.getCenter;
                    }
                }

                //if still not ready, try to move it out to one side, then to the other
                if (ready == false)
                {
                    Vector2 beforePos = roomie0.Pos;
                    Colliders.Collision.ShuntToLeftOrRight(roomie0, true);

                    if (beforePos != roomie0.Pos)
                    {
                        ready = true;
                        pos = roomie0.getCenter;
                    }
                    else
                    {
                        Colliders.Collision.ShuntToLeftOrRight(roomie0, false);

                        if (beforePos != roomie0.Pos)
                        {
                            ready = true;
                            pos = roomie0.getCenter;
                        }
                    }
                }
            }
            else
            {
                pos = roomie0.getCenter;
            }

            //do the deed
            if (ready)
            {
                RoomManager.instance.currentRoom.AddExtraGameObject(Create(pos, put));
            }
        }

        /// <summary>
        /// Types without a case, such as Item, get the bare Pickup. HP and STM don't set
        /// pickupType, so it keeps its default value.
        /// </summary>
        public static Pickup Create(Vector2 pos, PickupT puT)
        {
            // rng adds a random amount to the lifespan and the animation offset; randLerp scales
            // the HP and STM orbs between 0.75 and 1.25.
            int rng = RNG.GetI(0, 100);
            float randLerp = RNG.GetF(0.0f, 1.0f);

            switch (puT)
            {
                case PickupT.HP:
                    // Floaty homing orbs with range 1024 (a 32-unit radius) that last 360 plus rng
                    // ticks. Homing starts within about 71.6 units, since 5 × 1024 = 5120.
                    return new Pickup(pos, (int)1, puT, PickupM.floaty, (Player p_ptr) =>
                    {
                        p_ptr.Heal(1); // compound to make screen colr, compound to make compound effects
                        AudioManager.PlaySound("boop");
                    }, (int)(360 + rng), new QuickAnimData(ContentBank.instance.GetTexture("soul"), 16, 16, 9, 0, 10, 4, 0, true, false, new Color(250, 200, 200), rng / 10))
                    { scale = 0.75f + randLerp / 2.0f, pickupRange = 1024, homeToPlayer = true };

                case PickupT.STM:
                    return new Pickup(pos, (int)1, puT, PickupM.floaty, (Player p_ptr) =>
                    {
                        p_ptr.ChangeStamina(10); // compound to make screen colr, compound to make compound effects
                        AudioManager.PlaySound("boop");
                    }, (int)(360 + rng), new QuickAnimData(ContentBank.instance.GetTexture("soul"), 16, 16, 9, 0, 10, 4, 0, true, false, new Color(200, 250, 200), rng / 10))
                    { scale = 0.75f + randLerp / 2.0f, pickupRange = 1024, homeToPlayer = true };

                //generic
                case PickupT.Coin:
                    // Coins fall under gravity, last 600 plus rng ticks and are collected within
                    // 16 units (range 256).
                    return new Pickup(pos, (int)1, puT, PickupM.gravity, (Player p_ptr) =>
                    {
                        GameManager.AddGold(1); // compound to make screen colr, compound to make compound effects
                        AudioManager.PlaySound("PickupCoin", RNG.GetF(0.3f, 0.4f), RNG.GetF(-0.15f, 0.15f), 0, false);
                    }, (int)(600 + rng), new QuickAnimData(ContentBank.instance.GetTexture("goldbit"), 8, 8, 8, 0, 8, 4, 0, true, false, Color.White, rng / 20)) { pickupRange = 256, pickupType = PickupT.Coin };

                case PickupT.Food:
                    // Picks one region of the food sheet together with its heal and stamina
                    // amounts; the default case covers any value outside 0 to 7.
                    int whichFood = RNG.GetI(0, 7);
                    float healAmount = 0;
                    float stmAmount = 0;
                    Rectangle frameRect;
                    switch (whichFood) // map to rectangles
                    {
                        case 0: frameRect = new Rectangle(1, 1, 9, 31); healAmount = 2.0f; stmAmount = 20; break;
                        case 1: frameRect = new Rectangle(11, 1, 17, 12); healAmount = 1.0f; break;
                        case 2: frameRect = new Rectangle(29, 1, 7, 10); healAmount = 1.0f; break;
                        case 3: frameRect = new Rectangle(37, 1, 28, 12); healAmount = 2.0f; break;
                        case 4: frameRect = new Rectangle(66, 1, 27, 13); healAmount = 2.0f; stmAmount = 10; break;
                        case 5: frameRect = new Rectangle(11, 14, 10, 17); stmAmount = 20.0f; break;
                        case 6: frameRect = new Rectangle(22, 14, 34, 14); healAmount = 3; stmAmount = 40; break;
                        case 7: frameRect = new Rectangle(57, 15, 46, 16); healAmount = 4; stmAmount = 50; break;
                        default: frameRect = new Rectangle(1, 1, 9, 31); healAmount = 1.0f; break;
                    }

                    // The range grows with sprite width: the 9-wide region gives 9/8 × 256 = 288,
                    // about a 17-unit radius, while the 46-wide region gives 1472, about 38.
                    float lerpV = frameRect.Width / 8.0f;
                    float finalPickupRange0 = lerpV * 256.0f;

                    // The delegate captures healAmount and stmAmount, so each food applies the
                    // values rolled for it; food lasts 3600 plus rng ticks.
                    return new Pickup(pos, (int)1, puT, PickupM.food, delegate (Player p_ptr)
                    {
                        AudioManager.PlaySound("FoodPickup", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.1f, 0.1f), 0, false);
                        p_ptr.PotionOutline(Color.LawnGreen);
                        p_ptr.Heal(healAmount);
                        p_ptr.ChangeStamina(stmAmount);

                    }, (int)(3600 + rng), new QuickAnimData(ContentBank.instance.GetTexture("food"), frameRect, Color.White))
                    {
                        pickupRange = (int)(finalPickupRange0 + 0.5f), pickupType = PickupT.Food
                    };
            }
            return new Pickup();
        }

        /// <summary>
        /// Like ThrowPickup, but the retries spiral outward from pos instead of using random
        /// scales, and the spawned pickup gets a stronger upward toss.
        /// </summary>
        public static void ThrowPickupItem(ItemEnum ItemToPickup, Vector2 pos, float maxrange = 32)
        {
            if (RoomManager.instance.currentRoom == null) return;

            int maxTry = 20;
            // With the default maxrange of 32, radInc is 1.6, so try i scales the offset by 1, 2.6
            // and so on, up to 31.4.
            float radInc = (float)maxrange / maxTry;
            bool ready = false;
            Vector2 final0 = pos + new Vector2(RNG.GetF(-1.0f, 1.0f), RNG.GetF(-1.0f, 1.0f)) * RNG.GetF(0f, maxrange);
            Rect roomie0 = new Rect(final0 + new Vector2(-4, -4), final0 + new Vector2(4, 4));

            ready = !Colliders.Collision.CollisionWithGround(roomie0, Vector2.Zero);

            //if we are not ready, try to find ground
            if (ready == false)
            {
                for (int i = 0; i < maxTry; i++)
                {
                    final0 = pos + new Vector2(RNG.GetF(-1.0f, 1.0f), RNG.GetF(-1.0f, 1.0f)) * (1 + i * radInc);
                    // Retries use an 18×18 probe centered on final0, larger than the first 8×8
                    // probe, so a retry spot needs more clearance.
                    roomie0 = new Rect(final0 + new Vector2(-9, -9), final0 + new Vector2(9, 9));

                    if (Colliders.Collision.CollisionWithGround(roomie0, Vector2.Zero) == false)
                    {
                        ready = true;
                        pos = final0;
                        break;
                    }
                }

                //if not ready, try to move it out to the up, which is the best choice
                if (ready == false)
                {
                    Vector2 beforePos = roomie0.Pos;
                    Colliders.Collision.ShuntAboveGround(roomie0);

                    if (beforePos != roomie0.Pos)
                    {
                        ready = true;
                        pos = roomie0.getCenter;
                    }
                }

                //if still not ready, try to move it out to the down
                if (ready == false)
                {
                    Vector2 beforePos = roomie0.Pos;
                    Colliders.Collision.GroundRect(roomie0);

                    if (beforePos != roomie0.Pos)
                    {
                        ready = true;
                        pos = roomie0.getCenter;
                    }
                }

                //if still not ready, try to move it out to the left or right
                if (ready == false)
                {
                    Vector2 beforePos = roomie0.Pos;
                    // The side shunt's direction is chosen at random, and only that one side is
                    // tried.
                    Colliders.Collision.ShuntToLeftOrRight(roomie0, RNG.Coinflip());

                    if (beforePos != roomie0.Pos)
                    {
                        ready = true;
                        pos = roomie0.getCenter;
                    }
                }
            }
            else
            {
                pos = final0;
            }

            //spawn
            if (ready)
            {
                Pickup pok = CreateItem(pos, ItemToPickup);
                // Upward speed of 2 to 4, about twice the constructor's default toss.
                pok.vel_y = RNG.GetF(-4.0f, -2.0f);
                pok.vel_x = RNG.GetF(-0.5f, 0.5f);
                RoomManager.instance.currentRoom.AddExtraGameObject(pok);
            }
        }

        /// <summary>
        /// Exit and None get the bare Pickup, which has no action and a lifespan of 0, so its first
        /// Update marks it for removal.
        /// </summary>
        public static Pickup CreateItem(Vector2 pos, ItemEnum ItemToPickup)
        {
            if (ItemToPickup == ItemEnum.Exit || ItemToPickup == ItemEnum.None)
            {
                return new Pickup();
            }

            int rng = RNG.GetI(0, 100);
            float randLerp = RNG.GetF(0.0f, 1.0f);


            Texture2D itemTex = FunctionDump.GetItemTextureBasedOnItem(ItemToPickup);
            // The range scales with texture width, e.g. an 18-wide texture gives 16/8 × 256 = 512,
            // about a 22.6-unit radius.
            float lerpV = (itemTex.Bounds.Width - 2) / 8.0f;
            float finalPickupRange0 = lerpV * 256.0f;
            // Items reuse the food movement mode, last 540 plus rng ticks and never home.
            return new Pickup(pos, (int)1, PickupT.Item, PickupM.food, delegate (Player p_ptr)
            {
                p_ptr.GiveItem(ItemToPickup, 1);
                AudioManager.PlaySound("ItemPickup", RNG.GetF(0.8f, 0.9f), RNG.GetF(-0.1f, 0.1f), 0, false);
            },
                (int)(540 + rng), new QuickAnimData(itemTex, new Rectangle(2, 2, itemTex.Width - 4, itemTex.Height - 4), Color.White))
            {
                scale = 1, pickupRange = (int)(finalPickupRange0 + 0.5f), homeToPlayer = false, pickupType = PickupT.Item
            };
        }

        public static void Poke()
        {
            //do nothing
        }

        /// <summary>
        /// The steps run in order: movement, then the collection check, then the lifespan tick. For
        /// example, a lifespan of 650 is marked for removal on the 651st Update.
        /// </summary>
        public override void Update()
        {
            Player p_ptr = GameManager.GetPlayer();

            this.HandleMovement(p_ptr);
            this.HandleCollision(p_ptr);

            t++;
            if (t > lifespan) Terminate();
        }

        protected void HandleMovement(Player p_ptr)
        {
            oldPosition = Position;
            // Controls whether the common Position += velocity at the end of this method runs; the
            // raycast branches clear it because they move Position themselves.
            bool washomingused = true;
            switch (movementType)
            {
                case PickupM.floaty:

                    Vector2 forHome = p_ptr.worldCollider.getCenter - Position;
                    // Homing needs the squared distance within 5 × pickupRange and t past 30. Each
                    // tick closes the fraction accel of the gap, and accel grows by 0.001 per
                    // tick, so the pull strengthens the longer the player stays close.
                    if (forHome.LengthSquared() <= pickupRange * 5 && homeToPlayer && t > 30)
                    {
                        Position += (p_ptr.worldCollider.getCenter - Position) * accel;
                        accel += 0.001f;
                    }
                    else { accel = 0; }

                    // Small bobbing drift of at most 0.2 in x and 0.25 in y, with periods of about
                    // 126 and 188 ticks.
                    velocity = new Vector2((float)Math.Cos(t / 20f + randVal) * (0.2f), (float)Math.Sin(t / 30f + randVal) * (0.25f));
                    break;

                case PickupM.gravity:
                    if(applyGrav)
                    {
                        // Gravity is applied at about a third of its strength, and the probes are
                        // placed at the next position, benis.
                        vel_y += GameManager.GetGravity() * 0.3334f;
                        Vector2 benis = Position + new Vector2(vel_x, vel_y);
                        // A 4×4 box below the center detects landing, and thin boxes to the left
                        // and right detect walls.
                        Rect smelly0 = new Rect(benis + new Vector2(-2, 0), benis + new Vector2(2, 4)); //center
                        Rect smelly1 = new Rect(benis + new Vector2(-4, -4), benis + new Vector2(-3, -1)); //left
                        Rect smelly2 = new Rect(benis + new Vector2(4, -4), benis + new Vector2(5, -1)); //right

                        Vector2 tempVel = new Vector2(vel_x, vel_y);
                        //if we are moving to the left
                        if (vel_x < 0 && Collision.CollisionWithGround(smelly1, tempVel))
                        {
                            // Hitting a wall in the direction of travel reverses vel_x at half
                            // speed.
                            vel_x = -(vel_x) * 0.5f;
                        }
                        //if we are moving to the right
                        else if (vel_x > 0 && Collision.CollisionWithGround(smelly2, tempVel))
                        {
                            vel_x = -(vel_x) * 0.5f;
                        }

                        //flag to do a raycast instead of passing through velocity
                        bool doRay = false;

                        //APPLY VELO
                        //falling
                        if (vel_y > 0 && Colliders.Collision.CollisionWithGround(smelly0, tempVel))
                        {
                            // A landing faster than 1 bounces back at two thirds of the speed (3
                            // becomes -2) and lifts the pickup out of the ground. A slower landing
                            // stops it, switches the animation to row 1 and turns off gravity
                            // permanently.
                            if (Math.Abs(vel_y) > 1)
                            {
                                vel_y = -vel_y * 0.667f;
                                Position.Y = Colliders.Collision.ShuntAboveGround(smelly0, 16).Y; //shunt ip out of ground
                            }
                            else
                            {
                                qAnimData.row = 1;
                                vel_y = 0;
                                applyGrav = false;
                                vel_x = 0;
                            }  
                        }
                        else doRay = true;

                        //bouncing off stuff
                        if (vel_y < 0)
                        {
                            // While rising, a 4×2 probe above the position turns a ceiling hit
                            // into a downward bounce at 0.8 of the speed.
                            smelly0.setPosition(benis);
                            smelly0.setOffset(-(int)2, -(int)4);
                            smelly0.setHeight = 2;
                            smelly0.setWidth = 4;

                            if (Colliders.Collision.CollisionWithGround(smelly0, tempVel))
                            {
                                vel_y = -vel_y * 0.8f;
                            }
                        }

                        // When no landing was detected and the pickup falls faster than 1, a
                        // raycast along the stored velocity catches ground the probes could miss.
                        // This step moves by velocity as it stood before being rebuilt below.
                        if (doRay && vel_y > 1)
                        {
                            //redundancy in case the above code isn't accurate
                            washomingused = false; //we use this to update raycast velocity
                            Vector2 lamepos = Position + velocity - Position; if (lamepos != Vector2.Zero) lamepos.Normalize();
                            FakeRayCastData pq = FunctionDump.FakeRaycastFurthesPoint(Position, lamepos, velocity.Length(), false);

                            Position += velocity;

                            // If the move went past the ray's hit point, Y is clamped to that
                            // point minus |vel_y|, and the same bounce-or-rest rule applies.
                            if(pq.collision == true && Position.Y > pq.finalPos.Y)
                            {
                                Position.Y = pq.finalPos.Y;
                                Position.Y -= (float)Math.Abs(vel_y);

                                if (Math.Abs(vel_y) > 1)
                                {
                                    vel_y = -vel_y * 0.667f;
                                }
                                else
                                {
                                    qAnimData.row = 1;
                                    vel_y = 0;
                                    applyGrav = false;
                                    vel_x = 0;
                                }
                            }
                        }

                        velocity = new Vector2(vel_x, vel_y);
                    }
                    
                    break;

                // Follows the same scheme as gravity, but with a probe sized from the sprite, side
                // checks through a room test and softer bounces.
                case PickupM.food:
                    if (applyGrav)
                    {
                        vel_y += GameManager.GetGravity() * 0.3334f;
                        Vector2 benis = Position + new Vector2(vel_x, vel_y);
                        Rect smelly0 = new Rect(benis + new Vector2(-(int)(qAnimData.w / 2), 0), benis + new Vector2((int)(qAnimData.w / 2), qAnimData.h/2)); //center

                        //check for platforms sides
                        if(vel_x != 0)
                        {
                            Rect nozzle = Colliders.Collision.MakeCopyOfRect(smelly0);
                            // The side probe is a copy of the body probe enlarged by Enlarge(4, 0)
                            // and cut to 4 high. With no room, vel_x reverses at 0.75, and speeds
                            // under 0.2 stop: 0.3 becomes -0.225, then 0.169, then 0.
                            nozzle.Enlarge(4, 0);
                            nozzle.setHeight = 4;

                            if (Collision.HasRoomForRect(nozzle, Vector2.Zero, false) == false)
                            {
                                vel_x = -vel_x * 0.75f;

                                if (Math.Abs(vel_x) < 0.2f) vel_x = 0;
                            }
                        }

                        Vector2 tempVel = new Vector2(vel_x, vel_y);
                        //falling
                        bool doRay = false;
                        if (vel_y > 0 && Colliders.Collision.CollisionWithGround(smelly0, tempVel))
                        {
                            if (Math.Abs(vel_y) > 1)
                            {
                                // Food bounces at a quarter of its landing speed (4 becomes -1),
                                // so it settles within a few bounces.
                                vel_y = -vel_y * 0.25f;
                                Position.Y = Colliders.Collision.ShuntAboveGround(smelly0, 16).Y; //shunt ip out of ground
                            }
                            else
                            {
                                vel_y = 0;
                                applyGrav = false;
                                vel_x = 0;
                            }
                        }
                        else doRay = true;

                        //bouncing off stuff
                        if (vel_y < 0)
                        {
                            smelly0.setPosition(benis);
                            smelly0.setOffset(smelly0.getWidth / 2 - 2, -(int)4 );
                            smelly0.setHeight = 2;
                            smelly0.setWidth = 4;

                            if (Colliders.Collision.CollisionWithGround(smelly0, tempVel))
                            {
                                vel_y = -vel_y * 0.8f;
                            }
                        }

                        if (doRay && vel_y > 1)
                        {
                            //redundancy in case the above code isn't accurate
                            washomingused = false; //we use this to update raycast velocity
                            Vector2 lamepos = Position + velocity - Position; if (lamepos != Vector2.Zero) lamepos.Normalize();
                            FakeRayCastData pq = FunctionDump.FakeRaycastFurthesPoint(Position, lamepos, velocity.Length(), false);

                            Position += velocity;

                            if (pq.collision == true && Position.Y > pq.finalPos.Y)
                            {
                                Position.Y = pq.finalPos.Y;
                                Position.Y -= (float)Math.Abs(vel_y);
                                // The extra h/2 lift matches the body probe, which hangs h/2 below
                                // Position, keeping the sprite above the hit point.
                                Position.Y -= qAnimData.h/2;

                                if (Math.Abs(vel_y) > 1)
                                {
                                    vel_y = -vel_y * 0.25f;
                                }
                                else
                                {
                                    vel_y = 0;
                                    applyGrav = false;
                                }
                            }
                        }

                        velocity = new Vector2(vel_x, vel_y);
                    }

                    break;
            }

            //apply velo
            if (washomingused) Position += velocity;
        }

        protected void HandleCollision(Player p_ptr)
        {
            // Nothing is collected during the first 30 ticks; after that, the squared distance
            // from the player's collider center must be within pickupRange.
            if (t < 30) return;
            if((p_ptr.worldCollider.getCenter - Position).LengthSquared() <= pickupRange)
            {
                this.PickedUp(p_ptr);
            }
        }

        protected void PickedUp(Player p_ptr)
        {
            // The effect runs before the pickup is marked for removal, and the particle burst uses
            // its final Position.
            this.pickupAction(p_ptr);
            this.Terminate();
            CollectEffect();
        }

        /// <summary>
        /// Skipped in low-quality mode; otherwise the burst size and colors depend on pickupType,
        /// and types without a case emit nothing.
        /// </summary>
        private void CollectEffect()
        {
            //check performance options
            if (GameManager.instance.lowQ) return;

            //pick effect based on flavor
            switch (this.pickupType)
            {
                case PickupT.Coin:
                    int count = RNG.GetI(2, 4);
                    Color c1 = new Color(255, 188, 48);
                    Color c2 = new Color(151, 77, 2);

                    Rect lucky = new Rect(Position - qAnimData.WidthAndHeightAsVector2() * 0.5f, Position + qAnimData.WidthAndHeightAsVector2() * 0.5f);
                    // Each burst uses a single color, picked at a random point between the two
                    // shades.
                    FunctionDump.EmitPixelParticles(count, lucky, Color.Lerp(c1, c2, RNG.GetF(0,1)), 16, 24, 0, 0, -0.25f, -0.4f);
                    break;

                case PickupT.Food:
                    // Bigger foods emit more particles: a 34-wide sprite gives 6 plus RNG.GetI(1,
                    // 3).
                    int count2 = qAnimData.w / 5 + RNG.GetI(1, 3);
                    Color c21 = Color.Green;
                    Color c22 = Color.LawnGreen;

                    Rect lucky2 = new Rect(Position - qAnimData.WidthAndHeightAsVector2() * 0.5f, Position + qAnimData.WidthAndHeightAsVector2() * 0.5f);
                    FunctionDump.EmitPixelParticles(count2, lucky2, Color.Lerp(c21, c22, RNG.GetF(0, 1)), 16, 24, 0, 0, -0.25f, -0.4f);
                    break;

                case PickupT.Item:
                    int count3 = RNG.GetI(4, 6);
                    Color c31 = Color.Red;
                    Color c32 = Color.Crimson;

                    Rect lucky3 = new Rect(Position - qAnimData.WidthAndHeightAsVector2() * 0.5f, Position + qAnimData.WidthAndHeightAsVector2() * 0.5f);
                    // Narrows the item area by 8 and shifts it by 4, trimming the sides of the
                    // sprite bounds.
                    lucky3.setOffset(4, 0);
                    lucky3.setWidth = lucky3.getWidth - 8;
                    FunctionDump.EmitPixelParticles(count3, lucky3, Color.Lerp(c31, c32, RNG.GetF(0, 1)), 16, 24, 0, 0, -0.25f, -0.4f);
                    break;
            }
        }

        protected void Terminate()
        {
            Remove = true;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            //if youre about to die, start blinking
            bool visible = true;
            // Blinking speeds up near the end: with a lifespan of 600, every 8th tick is hidden
            // from t 421, every 4th from t 481 and every other tick from t 556.
            if (t > lifespan - 45) { if(t%2 == 0) visible = false; }
            else if(t > lifespan - 120) { if (t % 4 == 0) visible = false; }
            else if (t > lifespan - 180) { if (t % 8 == 0) visible = false; }

            if(qAnimData.tex != null && visible)
            {
                // Animate runs only on visible ticks, so hidden blink ticks don't advance the
                // animation.
                qAnimData.Animate();

                //fadein
                float fadeInX = 1;
                // Fades in over the first 12 ticks, e.g. half opacity at t 6.
                if (t < 12) fadeInX = ((float)t) / 12;

                // Draws centered on Position with the scale set by the initializer, at layer depth
                // 1 rather than drawZ.
                spriteBatch.Draw(qAnimData.tex, Position, qAnimData.GetRect(), new Color(qAnimData.col, fadeInX), 0, qAnimData.CenteringOffSet(), scale, SpriteEffects.None, 1);
            }
        }
    }
}
