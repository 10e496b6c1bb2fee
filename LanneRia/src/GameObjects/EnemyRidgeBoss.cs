/*
 * Runs a water serpent boss made of a head (this creature) and a chain of segment parts that trail
 * it through the room's water. Reset finds the highest water surface, re-arms the fight and parks
 * the head off-screen on the left with the intro move 99. Once CheckTrigger sees the player near
 * the surface, each UpdateAI frame turns movetype, subphase and the sub timers into a head
 * velocity, then hands position and velocity from part to part down the chain. Whenever the head
 * passes LEFT_BORDER or RIGHT_BORDER, RepositionBossToSide picks the next move and re-lays the
 * chain beyond that camera limit. After Die, the head drifts on a decaying throw vector and parts
 * die outward from decapIndex until none remain and the boss terminates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    public class EnemyRidgeBoss : Enemy
    {


        /// <summary>
        /// Number of parts the constructor builds. PART_DIST is doubled when parts are re-laid, so
        /// neighbouring parts start 40 units apart.
        /// </summary>
        public static readonly int MAX_SEGMENTS = 30;
        public static readonly int PART_DIST = 20;

        /// <summary>
        /// When the head's X passes either value, the next move is chosen. Their midpoint, (-1900 +
        /// 3400) / 2 = 750, is also the camera X used during the intro.
        /// </summary>
        public static readonly float LEFT_BORDER = -1900f;
        public static readonly float RIGHT_BORDER = 3400f;


        /// <summary>
        /// Y of the highest water surface, meaning the smallest collider top, found in Reset. It is
        /// the baseline for move heights, the trigger distance and splash detection.
        /// </summary>
        public int water_y;
        /// <summary>
        /// Cleared at the start of every UpdateAI frame. It is set again only during the charge
        /// move and on RELAX_BODY waypoints, and it is public so other objects can read it.
        /// </summary>
        public bool no_lerp_allowed;

        bool triggered;

        /// <summary>
        /// Head sprite frame from 0 to 11, derived from beamAngle during the charge beam. DrawAll
        /// pins the head animation to this frame.
        /// </summary>
        int headrotation;

        List<EnemyRidgeBoss_Part> parts;

        int phase;
        /// <summary>
        /// Step inside the current movetype. RepositionBossToSide sets it back to 0, so every new
        /// move starts at its first step.
        /// </summary>
        int subphase;

        /// <summary>
        /// Head position at the start of the frame. _HandleSplash compares it with the new position
        /// to detect a crossing of the water surface.
        /// </summary>
        Vector2 oldPos;
        /// <summary>
        /// Head angle in radians, taken from the velocity direction each moving frame and set to 0
        /// or PI on reposition. It is copied to spriteRotation in Draw and passed to parts by
        /// SetPosRot.
        /// </summary>
        float rotation;
        /// <summary>
        /// beamAngle stays clamped to [0, PI]. beamDelta is the amount added to or taken from it
        /// each frame, and it grows to make the sweep speed up.
        /// </summary>
        float beamAngle;
        float beamDelta;

        /// <summary>
        /// All three count up by one on every triggered frame. sub_t is only cleared on reposition,
        /// while sub2_t and sub3_t are also cleared at subphase boundaries, so each can time a
        /// stage from its start.
        /// </summary>
        float sub_t;
        float sub2_t;
        float sub3_t;

        Vector2 memoDir;
        /// <summary>
        /// True while the boss travels leftward. Every move's horizontal speed is then negated, so
        /// each move is written as if heading right.
        /// </summary>
        bool lDir;

        /// <summary>
        /// Selects the switch case in UpdateAI. 99 is the intro set by Reset, -1 is forced when HP
        /// drops below zero, and any value with no case follows waypoints.
        /// </summary>
        int movetype;

        /// <summary>
        /// How far from decapIndex the death cascade has reached. It grows by one on each cascade
        /// step.
        /// </summary>
        int dStep;

        /// <summary>
        /// Move counter. A value divisible by 3 forces a safe move instead of a dangerous one.
        /// </summary>
        int setNumber;

        
        /// <summary>
        /// Extra push added to the head movement, halved each frame until its squared length falls
        /// below 2.
        /// </summary>
        Vector2 headTowards;
        /// <summary>
        /// Head drift after death, set in Die to half the velocity at that moment and scaled by
        /// 0.95 each frame. deaththrowVec_body moves the severed part and is scaled by 0.9 each
        /// frame.
        /// </summary>
        public Vector2 deaththrowVec_head;
        public Vector2 deaththrowVec_body;

        float lBorder;
        float rBorder;
        float playWidth;

        /// <summary>
        /// Last safe and last dangerous move, so RepositionBossToSide avoids choosing the same
        /// dangerous move twice in a row.
        /// </summary>
        int oldSafeMove = -1;
        int oldDangerMove = -1;

        /// <summary>
        /// Water beam fired from the head during the charge move's middle stage. It is updated
        /// every frame and drawn after the head.
        /// </summary>
        Beam beam;

        QuickAnimData bS;
        QuickAnimData bE;


        /// <summary>
        /// -1 means no part is severed. The death cascade spreads outward from this index.
        /// </summary>
        public int decapIndex = -1; //The first index index that hits

        /// <summary>
        /// Decides how GetWPsafely answers indices past the end. When true it wraps to the first
        /// two waypoints; when false it extrapolates beyond the last point.
        /// </summary>
        bool WPloopMode = true;

        void InitAttacks()
        {
            
        }

        /// <summary>
        /// Registers the head's idle animation in the animator cache. HandleAnimStates selects it
        /// by the key "idle".
        /// </summary>
        void InitAnims()
        {
            var folder = "Content//Textures//Enemy//Ridgeboss//";

            Animator.AnimationCache.Add("idle", Animation.Load("ridgeboss_headidle.xml", folder));
        }

        /// <summary>
        /// Init runs first so creature settings and animations exist before the beam and parts are
        /// built. Each part gets its index in the chain and a reference back to this head.
        /// </summary>
        public EnemyRidgeBoss(Vector2 position, int width, int height, float hp = 50f, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
            parts = new List<EnemyRidgeBoss_Part>();

            var folder = "Content//Textures//Enemy//Ridgeboss//";

            // bS and bE refer to the same QuickAnimData, so the beam's start and end share one
            // animation.
            bS = bE = new QuickAnimData(ContentBank.instance.GetTexture("waterbeamStart"), 138, 144, 2, 0, -1, 4, 0, true);

            beam = new Beam("ridgeboss_beam_shaft.xml", folder,
                        bS, bE);

            beam.speed = 12f;

            parts.Clear();
            for (int i = 0; i < MAX_SEGMENTS; i++)
            {
                var part = new EnemyRidgeBoss_Part(position, 64, 64, i, this, faceRight);
                parts.Add(part);
            }
        }

        /// <summary>
        /// Sets up a boss that ignores gravity, collisions and speed limits. forceUpdate and
        /// alwaysUpdateAI let its AI run even while it is off-screen between moves.
        /// </summary>
        public override void Init(Vector2 position, int width, int height, float hp = 50f, bool faceRight = true)
        {
            InitAnims();
            InitAttacks();

            Name = "Mamelukkikala";

            type = CreatureType.boss;
            gameobjType = GOType.monster;

            invulnerableToFriendlyFire = true;

            ignoreSpeedLimits = true;
            NoCollisions = true;
            noHitStop = true;

            forceUpdate = true;

            collisions.Reset();
            
            Width = width;
            Height = height;
            alwaysUpdateAI = true;
            Position = position;
            startingPosition = Position;
            HP = startingHP = hp;
            drawHP = false;
            facingRight = startFacingRight = faceRight;

            speed = 0.5f;

            Weight = 40f;

            // The vanish timer is set very high. The death cascade in UpdateAI instead waits until
            // dvanishTimeMax - deathvanishTime is greater than 70, then acts on every 15th timer
            // value.
            deathvanishTime = dvanishTimeMax = 999999999;

            playerFollowTime = 99999f;

            attackDistance = worldCollider.getWidth * 1.5f;

            drawColor = Color.White;

            stunResistance = 0;
            stunThreshold = 20;
            stunCap = 120;
            minHurt = 10;

            triggered = false;

            Player = GameManager.GetPlayer();

            doAfterImageEveryXFrame = 4;
            afterImageColor = Color.Cyan;
            afterImageColor.A = 128;



            Grappleable = false;

            afterImageColor = Color.Red;
            afterImageColor.A = 160;

            
            DamageResistance = 15f;

            memoDir = Vector2.Zero;

            // Provisional borders from the camera limits. Reset reads them again and then derives
            // playWidth from them instead of the fixed 3000.
            lBorder = Camera.getCameraMinLimit.X;
            rBorder = Camera.getCameraMaxLimit.X;

            playWidth = 3000f;

            WPs = new List<Waypoint>();
        }

        /// <summary>
        /// Chooses the next move and places the head and all parts just outside the camera limit on
        /// the given side, 612 units past it plus x_adjust. For example, with a camera min X of 0
        /// and no adjust, a left placement puts the head at X -612. All timers, subphase and segT
        /// are cleared so the new move starts fresh.
        /// </summary>
        public void RepositionBossToSide(bool left, float x_adjust = 0, float y_adjust = 0, int overMT = -1)
        {
            float x = left ? (Camera.getCameraMinLimit.X - x_adjust) - 612f : Camera.getCameraMaxLimit.X + x_adjust + 612f;

            bool dangerMove = true;


            // Only a zero setNumber is randomly bumped by 0..3, shifting where the safe moves
            // fall.
            if (setNumber == 0) setNumber += RNG.GetI(0, 3);

            // Example: Reset sets setNumber to 1, so the first call is dangerous and bumps it to
            // 2, the next to 3, and the third call is safe. The 10% extra bump below can shift
            // this rhythm.
            if (setNumber % 3 == 0) //EVERY 3 MOVES - A SAFE MOVE OR BACKOFF OCCURS
            {
                dangerMove = false;
            }
            
            // Roughly one call in ten adds an extra increment, so safe moves do not arrive on a
            // fixed beat.
            if (RNG.GetI(0, 100) < 10)
                setNumber++;


            

            if (dangerMove)
            {
                // Makes up to 100 random rolls for a dangerous move that differs from the last one
                // and is neither 3 nor 5, which are the safe moves. If every roll fails, the last
                // roll stands.
                for (var i = 0; i < 100; i++)
                {
                    movetype = RNG.GetI(0, 6);
                    if (movetype != oldDangerMove && movetype != 3 && movetype != 5)
                    {
                        break;
                    }
                }

                oldDangerMove = movetype;

            }
            else
            {
                // Safe moves depend on the side: entering from the left gives the charge (5),
                // entering from the right gives the dart pass (3).
                if (left)
                {
                    movetype = 5;
                }
                else
                {
                    movetype = 3;
                }
                oldSafeMove = movetype;
            }
            
            Console.WriteLine("MT: " + movetype);

            // A caller's override replaces the chosen move. The remembered old moves still hold
            // the randomly chosen value.
            if (overMT != -1)
            {
                movetype = overMT;
            }


            // A non-negative move places the body at the water line. A negative override instead
            // snaps everything to the first waypoint when any exist.
            if (movetype >= 0)
            {
                setNumber++;

                // Default heights relative to water_y, used only when the caller passed 0
                // (negative is above the surface). Spin starts 256 above, sinewave 32 above,
                // tsunami 128 above, charge 128 below and dive 80 below. The dart move 3 stays at
                // the surface.
                if (movetype == 0 && y_adjust == 0f)
                {
                    y_adjust = -256;
                }

                if (movetype == 1 && y_adjust == 0f)
                {
                    y_adjust = -32;
                }

                if (movetype == 2 && y_adjust == 0f)
                {
                    y_adjust = -128;
                }

                if (movetype == 5 && y_adjust == 0f)
                {
                    y_adjust = 128;
                }

                if (movetype == 6 && y_adjust == 0f)
                {
                    y_adjust = 80;
                }

                // Move 4 always ignores the caller's height. If the player is more than 32 below
                // the surface, the head goes 16 above the player's depth. Example: water_y 400 and
                // player Y 500 give y_adjust 84, so the head sits at Y 484. Otherwise it goes 32
                // below the surface.
                if (movetype == 4)
                {
                    if (Player.Position.Y > water_y + 32)
                    {
                        y_adjust = Player.Position.Y - (water_y + 16);
                    }
                    else
                    {
                        y_adjust = 32;
                    }

                }


                // From the left the head faces +X (rotation 0). From the right it faces -X
                // (rotation PI), matching lDir being set true after a right-border crossing.
                if (left)
                {
                    Position = new Vector2(x, water_y + y_adjust);

                    rotation = 0;

                    // Parts are laid in a straight row at the head's height, first 40 units from
                    // the head, each next one 40 units further along the row.
                    float partX = x - (PART_DIST * 2);
                    for (int i = 0; i < parts.Count; i++)
                    {
                        parts[i].SetPosRot(new Vector2(partX, water_y + y_adjust), rotation);
                        partX -= (-PART_DIST * 2);
                    }
                }
                else
                {
                    Position = new Vector2(x, water_y + y_adjust);
                    float partX = x + (PART_DIST * 2);

                    rotation = (float)Math.PI;

                    for (int i = 0; i < parts.Count; i++)
                    {
                        parts[i].SetPosRot(new Vector2(partX, water_y + y_adjust), rotation);
                        partX += (-PART_DIST * 2);
                    }
                }
            }
            else
            {
                if (WPs.Count > 0)
                {
                    // Head and every part are stacked on the first waypoint, ready for waypoint
                    // following in the default case.
                    Position = new Vector2(WPs[0].Position.X, WPs[0].Position.Y);
                    float partX = x + (PART_DIST * 2);

                    rotation = (float)Math.PI;

                    for (int i = 0; i < parts.Count; i++)
                    {
                        parts[i].SetPosRot(new Vector2(WPs[0].Position.X, WPs[0].Position.Y), rotation);
                        partX += (-PART_DIST * 2);
                    }
                }
            }

            Console.WriteLine("FUCK SIDEES");

            sub_t = 0f;
            sub2_t = 0f;
            sub3_t = 0f;
            subphase = 0;
            segT = 0f;
        }

        /// <summary>
        /// Works out the boss room, handles an already-recorded kill, then re-arms the fight only
        /// when the boss is not staying dead.
        /// </summary>
        public override void Reset()
        {
            // Falls back to the current room when the stored roomID finds no room.
            var room = RoomManager.instance.getRoomWithID(roomID);
            if (room == null)
            {
                room = RoomManager.instance.currentRoom;
            }

            if (room.roomType == RoomType.boss)
            {
                room.ShowHiddenBackgroundObjects = false;
                room.bossKilled = false;
                GameManager.BossRidgeKilled = false;
            }

            // The kill record key is Name + roomID + startingPosition. If it is present and the
            // boss does not respawn, the boss is removed at once, and in a boss room the room is
            // flagged as won and its enemies are killed.
            if (!shouldRespawn && GameManager.KilledUniqueEnemies.Contains(Name + roomID + startingPosition))
            {
                dontReset = true;
                HP = 0f;
                Remove = true;

                if (room.roomType == RoomType.boss)
                {
                    room.bossKilled = true;
                    GameManager.BossRidgeKilled = true;
                    room.ShowHiddenBackgroundObjects = true;
                    RoomManager.instance.KillAllEnemies(roomID, true);
                }
            }
            else
            {
                dontReset = false;
            }

            // base.Reset runs in both cases. The re-arm block below runs only when dontReset is
            // false.
            base.Reset();
            if (!dontReset)
            {
                
                Animator.nextAnim = null;

                triggered = false;

                // Each part is reset and added to the room as an extra enemy, so the room keeps
                // them alongside the head.
                foreach (var part in parts)
                {
                    part.Reset();
                    room.AddExtraEnemy(part);
                }

                // 500000 is kept when the room has no Water, because any real surface top replaces
                // it. The lowest top value is the highest surface on screen.
                water_y = 500000;
                var waters = room.extraObjects.OfType<Water>();
                foreach (Water w in waters)
                {
                    if (w.worldCollider.getTop < water_y)
                    {
                        water_y = w.worldCollider.getTop;
                    }
                }
                
                // Starts the intro move 99 with the head 512 left of the camera's minimum X at
                // water level. segT is cleared so waypoint following starts at a segment's
                // beginning.
                movetype = 99;

                Position.Y = water_y;
                Position.X = Camera.getCameraMinLimit.X - 512;
                segT = 0f;
                lBorder = Camera.getCameraMinLimit.X;
                rBorder = Camera.getCameraMaxLimit.X;

                playWidth = rBorder - lBorder;

                decapIndex = -1;
                dStep = 0;
                lDir = false;

                // Starting setNumber at 1 skips the random bump that only a zero value gets, and
                // makes the first chosen move a dangerous one.
                setNumber = 1;

                oldSafeMove = 3;
                oldDangerMove = -1;
            }
        }


        /// <summary>
        /// Starts the fight once, when the player is within 64 units vertically of the surface.
        /// Until then, horizontal velocity is zeroed each call. Triggering restores full HP, shows
        /// the boss bar, starts the music, doubles the action and attack timers and shows the title
        /// text.
        /// </summary>
        void CheckTrigger()
        {
            if (triggered)
            {
                return;
            }
            Velocity.X = 0;

            if (Math.Abs(Player.Position.Y - water_y) < 16 * 4)
            {
                
                HP = startingHP;
                triggered = true;
                GameManager.GetGameUI().SetBoss(this);

                AudioManager.PlayMusic("OST_RidgeBoss", true, 0.66f, 0.05f, false);

                timeBetweenActionsTimer = timeBetweenActions * 2;
                timeBetweenAttacksTimer *= 2;

                ShowText.SetText("The Rotten Serpent", 0.3f, Color.White, new Vector2(0f, 132f), 210, 0);
                ShowText.SetColorLerp(Color.Red, 150, 0.075f);
            }
        }

        /// <summary>
        /// Any hit also checks the trigger, so damaging the idle boss starts the fight if the
        /// player is near the surface.
        /// </summary>
        public override void TookHit(bool dmg = false)
        {

            CheckTrigger();
        }

        /// <summary>
        /// Each frame: reassert movement flags, check the trigger, build a head velocity from the
        /// current move, mirror it and handle the borders, then drive the part chain, the death
        /// cascade and splashes.
        /// </summary>
        protected override void UpdateAI()
        {
            oldPos = Position;


            no_lerp_allowed = false;

            ignoreSpeedLimits = true;
            NoCollisions = true;
            ignoreGravity = 100;
            doAfterImage = false;

            canSeePlayer = true;
            canSeePlayerTimer = 999f;


            float snakeMoveX = 0;
            float snakeMoveY = 0;

            //Movement
            if (!triggered)
            {
                CheckTrigger();
                return;
            }
            else
            {
                // Timers advance only after the trigger, so every move's timing counts from the
                // fight's start or from the last reposition.
                sub_t++;
                sub2_t++;
                sub3_t++;
                // Default hurtbox mode for a triggered frame. Moves overwrite it with 0 or 2, and
                // death sets -1. Draw flashes the boss cyan only when the value is 2.
                HURTBOXES_ON = 1;
            }

            if (!triggered)
            {
                return;
            }

            // Only HP strictly below zero switches to the empty case -1, which leaves both
            // movement components at 0.
            if (HP < 0)
            {
                movetype = -1;
            }

            

            switch (movetype)
            {

                //Spinning Snake
                case 0:
                    // A 90-tick loop. Ticks 0 to 29 move down 20 per frame, 30 to 44 make a half
                    // turn, 45 to 74 move up 20 per frame, and 75 to 89 make a mirrored half turn.
                    // At 90 the timers restart.
                    int spinphase = 0; 

                    if (sub2_t < 30)
                    {
                        spinphase = 0;
                    }
                    else if (sub2_t < 45)
                    {
                        spinphase = 1;
                    }
                    else if (sub2_t < 75)
                    {
                        spinphase = 2;
                    }
                    else if (sub2_t < 90)
                    {
                        spinphase = 3;
                    }
                    else
                    {
                        sub2_t = 0f; 
                        sub3_t = 0f;
                    }

                    // Restarting sub3_t at each boundary makes every turn start at angle 0. With
                    // period PI/15, 15 ticks sweep PI, so the vertical speed swings from +20 to
                    // -20 while the horizontal speed peaks at 20 halfway through.
                    if (sub2_t == 30 || sub2_t == 45 || sub2_t == 75 || sub2_t == 90)
                    {
                        sub3_t = 0f;
                    }

                    float circularPeriod = MathHelper.Pi / 15;

                    if (spinphase == 0 || spinphase == 2)
                    {
                        snakeMoveY = (spinphase == 0) ? 20f : -20f;
                        snakeMoveX = 0f;
                    }
                    else
                    {
                        snakeMoveY = (float)(Math.Cos(sub3_t * circularPeriod) * 20);
                        snakeMoveX = (float)(Math.Sin(sub3_t * circularPeriod) * 20);

                        if (spinphase == 3)
                        {
                            snakeMoveY *= -1;
                        }
                    }

                    HURTBOXES_ON = 2;
                    break;
                //Sinewaves
                case 1:
                // Moves 1 and 4 share a steady 12 per frame forward with a vertical bob of
                // amplitude 1. Its period is 10 PI, about 31 ticks.
                case 4:
                    HURTBOXES_ON = 2;

                    snakeMoveX = 12f;
                    snakeMoveY = (float)Math.Sin(sub3_t / 5);

                    break;

                //Tsunami Mode
                case 2:
                    // The tsunami sequence dives forward, makes a reversing loop, dives back,
                    // loops again, then leaves at 12 per frame. Starting 128 above the surface
                    // while sinking 3 per frame, the head reaches 256 below after about 128 ticks.
                    HURTBOXES_ON = 0;

                    if (subphase == 0 && Position.Y >= water_y + 256)
                    {
                        subphase = 1;
                        sub2_t = 0f;
                        sub3_t = 0f;
                    }

                    else if (subphase == 1 && sub2_t > 30)
                    {
                        subphase = 2;
                        sub2_t = 0;
                        sub3_t = 0;
                    }

                    else if (subphase == 2 && Position.Y >= water_y + 256)
                    {
                        subphase = 3;
                        sub2_t = 0f;
                        sub3_t = 0f;
                    }

                    else if (subphase == 3 && sub2_t > 30)
                    {
                        subphase = 4;
                        sub2_t = 0;
                        sub3_t = 0;
                    }

                    // Every part emits bubbles during the four dive and loop stages, with the
                    // second argument growing with the part's order.
                    if (subphase <= 3)
                    {
                        Console.WriteLine("BUBBLES?");
                        foreach (var sect in parts)
                        {
                            sect.GenerateBubbles(50, sect.order * 8);
                        }
                    }


                    // Period PI/30 makes each loop a 30-tick half circle. In stage 1 the
                    // horizontal speed goes from +12 to -12 while the vertical part stays upward,
                    // which hands over to stage 2's backward dive. Stage 3 mirrors this.
                    float circlePeriod = MathHelper.Pi / 30;
                    switch (subphase)
                    {
                        case 0:
                            snakeMoveX = 10f;
                            snakeMoveY = 3f;
                            break;
                        case 1:
                            snakeMoveX = (float)(Math.Cos(sub3_t * circlePeriod) * 12f);
                            snakeMoveY = (float)-Math.Sin(sub3_t * circlePeriod) * 12f;
                            break;
                        case 2:
                            snakeMoveX = -10f;
                            snakeMoveY =  3f;
                            break;
                        case 3:
                            snakeMoveX = (float)-Math.Cos(sub3_t * circlePeriod) * 12f;
                            snakeMoveY = (float)-Math.Sin(sub3_t * circlePeriod) * 12f;
                            break;
                        case 4:
                            snakeMoveX = (float)12f;
                            snakeMoveY = 0f;
                            break;
                    }
                    break;

                //He's Baaaaaack!
                case 3:
                    // A forward pass at 12 per frame. At sub3_t 0 the vertical speed is -0.6, so
                    // the head rises at first, then the sine turns and it sinks. When the speed
                    // would pass 2.8 (near sub3_t 106, where the sine is about -0.933), subphase 1
                    // locks it at a steady 2.8 downward.
                    HURTBOXES_ON = 0;

                    float dartPeriod = MathHelper.Pi / 80;

                    snakeMoveX = 12f;

                    if (subphase == 0)
                    {
                        snakeMoveY = -(float)(Math.Sin(0.2f + sub3_t * dartPeriod) * 3);
                    }
                    else
                    {
                        snakeMoveY = 3f - 0.2f;
                    }

                    if (snakeMoveY > 3f - 0.2f)
                    {
                        subphase = 1;
                    }

                    break;

                //Charge!
                case 5:
                    // Charge: stage 0 runs at speed 9 for 120 ticks. Stage 1 slows by 0.06 per
                    // tick, about 150 ticks, while turning on a PI/120 circle. Stage 2 fires the
                    // beam. Stage 3 speeds back up and retreats.
                    no_lerp_allowed = true;

                    if (subphase == 0)
                    {
                        if (speed != 9f)
                        {
                            speed = 9f;
                        }
                        snakeMoveX = speed;
                        snakeMoveY = 0f;

                        if (sub3_t > 2 * 60)
                        {
                            subphase = 1;
                            sub3_t = 0f;
                        }
                    }
                    else if (subphase == 1)
                    {
                        if (speed > 0f)
                        {
                            speed -= 0.06f;
                        }
                        else
                        {
                            subphase = 2;
                            sub3_t = 0f;
                        }

                        float circlePeriod1 = MathHelper.Pi / 120;

                        snakeMoveX = (float)(Math.Cos(circlePeriod1 * sub3_t) * speed);
                        snakeMoveY = (float)-Math.Sin(circlePeriod1 * sub3_t) * speed;

                        beamAngle = 0f;
                        beamDelta = 0f;
                    }
                    else if (subphase == 2)
                    {
                        // The beam holds for 90 ticks, then sweeps up with a delta that grows by
                        // 0.0005 each tick. About 112 ticks are needed to reach PI, since 0.0005 ×
                        // n² / 2 = PI. Reaching PI stops the delta. After tick 320 the same
                        // accelerating sweep runs back toward 0, and at tick 460 the retreat
                        // begins.
                        if (sub3_t > 320)
                        {
                            beamAngle -= beamDelta;
                            if (beamDelta < 1 && beamAngle > 0f)
                            {
                                beamDelta += 0.0005f;
                            }
                            else
                            {
                                beamDelta = 0f;
                            }
                        }
                        else if(sub3_t > 90) //1.5 seconds
                        {
                            beamAngle += beamDelta;
                            if (beamDelta < 1 && beamAngle < Math.PI)
                            {
                                beamDelta += 0.0005f;
                            }
                            else
                            {
                                beamDelta = 0f;
                            }
                        }

                        beamAngle = MathHelper.Clamp(beamAngle, 0f, (float)Math.PI);

                        // Maps the beam angle to a head frame: 0 gives frame 0, PI/2 gives frame 5
                        // after truncation, and PI gives frame 11.
                        headrotation = (int)((beamAngle / Math.PI) * 11);

                        // The beam is refreshed only while beamDelta is positive, that is while it
                        // is sweeping. It is passed PI - beamAngle, so an angle of 0 aims the beam
                        // along the negative X direction.
                        if (beamAngle >= 0f && beamAngle <= Math.PI && beamDelta > 0f)
                        {
                            beam.fadeout = 10;
                            beam.speed = 0;

                            beam.pushback_on_creature = true;
                            beam.Refresh(Position, -(float)beamAngle + (float)Math.PI, Beam.BeamState.Normal);
                        }

                        

                        if (sub3_t > 460)
                        {
                            subphase = 3;
                            sub3_t = 0f;

                        }



                    }
                    else
                    {
                        // Retreat: speed climbs by 0.1 per tick toward 9. The head moves backward
                        // by speed and downward by half of it.
                        if (speed < 9f)
                        {
                            speed += 0.1f;
                        }

                        snakeMoveX -= speed;
                        snakeMoveY += speed / 2;
                    }

                    break;

                //Dive!
                case 6:
                    // Dive: the head swims forward until it is 130 units past the player, turns
                    // upward in a quarter circle, climbs far above the camera, and jumps to the
                    // player's X. It then falls toward the player while steering sideways, and
                    // turns level after re-entering the water.
                    HURTBOXES_ON = 2;

                    // While the head is above the camera's top, every 100th value of t drops a V
                    // of 13 fish scales over the player. One sits at the centre, and 6 sit on each
                    // side, 16 units apart horizontally and each 8 units higher than the last.
                    if (Position.Y < Camera.getCameraMinLimit.Y &&  t % 100 == 0)
                    {
                        RoomManager.instance.currentRoom.AddExtraEnemy(new EnemyFishScale(new Vector2(Player.Position.X, Camera.getCameraMinLimit.Y), 8, 16, 999, facingRight));
                        for (int n = 1; n < 7; n++)
                        {
                            RoomManager.instance.currentRoom.AddExtraEnemy(new EnemyFishScale(new Vector2(Player.Position.X - (n * 16), Camera.getCameraMinLimit.Y - (n*8)), 8, 16, 999, facingRight));
                            RoomManager.instance.currentRoom.AddExtraEnemy(new EnemyFishScale(new Vector2(Player.Position.X + (n * 16), Camera.getCameraMinLimit.Y - (n * 8)), 8, 16, 999, facingRight));
                        }
                    }


                    if (subphase == 0)
                    {
                        //Get to the correct distance and angle away from the Player
                        if ((lDir &&  Position.X < Player.Position.X + 130) || (!lDir && Position.X > Player.Position.X - 130))
                        {
                            subphase = 1;
                            sub2_t = 0f;
                            sub3_t = 0f;
                        }
                    }
                    else if (subphase == 1)
                    {
                        //Take off
                        if (Position.Y < Camera.getCameraMinLimit.Y - 1500)
                        {
                            subphase = 2;
                            sub2_t = 0f;
                            sub3_t = 0f;

                            Position.X = Player.Position.X;
                        }
                    }
                    else if (subphase == 2)
                    {
                        if (Position.Y >= water_y)
                        {
                            subphase = 3;
                            sub2_t = 0f;
                            sub3_t = 0f;
                        }
                    }


                    

                    switch (subphase)
                    {
                        case 0:
                            snakeMoveX = 8f;
                            snakeMoveY = 0f;
                            break;
                        case 1:
                            // sub2_t / 15 reaches PI/2 after about 24 ticks. Until then the
                            // velocity turns from straight ahead to straight up at speed 12.
                            if (sub2_t / 15 < Math.PI/2)
                            {
                                snakeMoveX = (float)Math.Cos(sub2_t / 15) * 12f;
                                snakeMoveY = (float)-Math.Sin(sub2_t / 15) * 12f;

                            }
                            else
                            {
                                snakeMoveX = 0f;
                                snakeMoveY = -12f;
                            }

                            break;
                        case 2:
                            // Steers 2 per frame toward the player's X and stops steering within 8
                            // units, while falling at 12 per frame.
                            if (Math.Abs(Position.X - Player.Position.X) > 8)
                            {
                                snakeMoveX = (Position.X < Player.Position.X) ? 2 : -2;
                            }
                            else
                            {
                                snakeMoveX = 0f;
                            }
                            snakeMoveY = 12f;
                            break;
                        case 3:
                            // Enters the water falling straight down and turns level over about 24
                            // ticks, then continues forward at 12.
                            if (sub2_t / 15 < Math.PI / 2)
                            {
                                snakeMoveX = (float)Math.Sin(sub2_t / 15) * 12f;
                                snakeMoveY = (float)Math.Cos(sub2_t / 15) * 12f;

                            }
                            else
                            {
                                snakeMoveX = 12f;
                                snakeMoveY = 0f;
                            }

                            break;
                    }

                    break;

                // Intro entry: the same arc as move 3. The camera is held centred on X 750, 128
                // above the surface, only while sub3_t is between 20 and 140; outside that range
                // the override is released every frame.
                case 99:
                    HURTBOXES_ON = 0;

                    float fallDartPeriod = MathHelper.Pi / 80;

                    snakeMoveX = 12f;

                    if (subphase == 0)
                    {
                        snakeMoveY = -(float)(Math.Sin(0.2f + sub3_t * fallDartPeriod) * 3);
                    }
                    else
                    {
                        snakeMoveY = 3f - 0.2f;
                    }

                    if (snakeMoveY > 3f - 0.2f)
                    {
                        subphase = 1;
                    }

                    if (20 < sub3_t && sub3_t < 140)
                    {
                        Camera.SetCameraOverride(new Vector2((LEFT_BORDER + RIGHT_BORDER) / 2, water_y - 128), true);
                    }
                    else
                    {
                        Camera.UnsetCameraOverride(true);
                    }
                    break;

                case -1:
                    break;

                default:
                    // Waypoint following: segT adds speed each frame, and dT is segT divided by
                    // the current segment's length. Example: a 200-unit segment at the default
                    // speed 10 takes 20 frames. At dT 1 or more the next segment starts with segT
                    // 0, and a negative dT steps back one segment.
                    if (GetCurrentWayPoint().newSpeed >= 0f)
                    {
                        speed = GetCurrentWayPoint().newSpeed;
                    }
                    else
                    {
                        speed = 10f;
                    }

                    segT += speed;

                    double dTotal = (GetCurrentWayPoint().Position - GetNextWayPoint().Position).Length(); //The distance between the first and second points
                    double dT = 0;

                    // Guards the division, so a zero-length segment gives dT 0.
                    if (dTotal != 0)
                    {
                        dT = segT / dTotal;
                    }
                    else
                    {
                        dT = 0;
                    }


                    if (dT >= 1)
                    {

                        AdvanceWayPoint();
                    }

                    if (dT < 0)
                    {
                        RegressWayPoint();
                    }

                    // dT is worked out again because advancing or regressing changed the segment
                    // and segT.
                    if (dTotal != 0)
                    {
                        dT = segT / dTotal;
                    }
                    else
                    {
                        dT = 0;
                    }

                    Vector2 dir = GetNextWayPoint().Position - GetCurrentWayPoint().Position;
                    Vector2 newPos = dir;


                    // Catmull-Rom through the waypoints before, at and after the current segment.
                    // GetWPsafely supplies extra points at both ends, so the curve can still start
                    // at the first waypoint and end at the last.
                    newPos = FunctionDump.CatMull(GetWPsafely(CurrentWP - 1).Position, GetWPsafely(CurrentWP).Position, GetWPsafely(CurrentWP + 1).Position, GetWPsafely(CurrentWP + 2).Position, (float)dT);

                    Position = newPos;


                    if (GetCurrentWayPoint().wpType == WaypointType.RELAX_BODY)
                    {
                        no_lerp_allowed = true;
                    }
                    break;
            }

            

            if (stateGen == CreatureStateGen.alive)
            {
                // Moves are written heading right, so a leftward pass negates the X speed here,
                // after the move is computed and before the borders are checked.
                if (lDir) snakeMoveX *= -1f;

                // Crossing the right border re-enters from the right with lDir set true, so the
                // next move heads left. Crossing the left border does the opposite.
                if (Position.X > RIGHT_BORDER)
                {
                    RepositionBossToSide(false, overMT: -1);
                    lDir = true;
                }

                if (Position.X < LEFT_BORDER)
                {
                    RepositionBossToSide(true, overMT: -1);
                    lDir = false;
                }

                if (headTowards != Vector2.Zero)
                {
                    headTowards *= 0.5f;

                    snakeMoveX += headTowards.X;
                    snakeMoveY += headTowards.Y;

                    if (headTowards.LengthSquared() < 2f)
                    {
                        headTowards = Vector2.Zero;
                    }

                }
            }
            else
            {
                // When not alive, hurtbox mode becomes -1 and the head drifts on its throw vector,
                // which loses 5% each frame. The beam is switched to its dead state.
                HURTBOXES_ON = -1;

                snakeMoveX = deaththrowVec_head.X;
                snakeMoveY = deaththrowVec_head.Y;

                deaththrowVec_head *= 0.95f;

                beam.Refresh(Vector2.Zero, 0f, Beam.BeamState.Dead);
            }


            // Velocity is rebuilt from the move every frame, so nothing else carries over between
            // frames.
            Velocity = new Vector2(snakeMoveX, snakeMoveY);

            //Facing the head
            if (Velocity.X < 0.5f)
            {
                facingRight = true;
            }
            else
            {
                if (Velocity.Y > 0.5f)
                {
                    facingRight = false;
                }
            }

            // The angle is updated only when the speed is above about 0.32, so a nearly still head
            // keeps its last facing.
            if (Velocity.LengthSquared() > 0.1f)
            {
                rotation = (float)Math.Atan2(Velocity.Y, Velocity.X);

            }

            // Beam damage and knockback are reset each frame before the beam updates.
            beam.damage = 5;
            beam.knock = new Vector2(2f, -2f);


            beam.Update();

            HandlePatterns();
            Timers();



            Attacking();
            
            
            
            AttackMoves();


            if (horizMove == HorizMove.none || charLock == true)
            {
                stateMove = CreatureStateMove.stand;

                StopMoving();
            }


            //Movement
            var thisPos = Position;
            // Drives the chain in list order from the head. Each part is fixed to the previous
            // anchor point and given the previous velocity as the direction it should turn toward.
            // Its own turn velocity and fix point then become the input for the next part.
            var thisVel = Velocity;

            foreach (var seg in parts)
            {
                // The severed part moves on its own decaying throw and becomes the anchor for all
                // later parts, so they trail it instead of the head.
                if (seg.order == decapIndex)
                {
                    deaththrowVec_body *= 0.9f;
                    seg.Position += deaththrowVec_body;

                    thisPos = seg.Position;
                    seg.nextAngle = thisVel = deaththrowVec_body;
                }
                else
                {

                    seg.Fixate(thisPos);
                    seg.nextAngle = thisVel;
                    seg.FMovement();

                    thisVel = seg.rotV;
                    thisPos = seg.GetFixPoint_World();
                }
                

            }



            // Death cascade: each step kills the parts at decapIndex - dStep and decapIndex +
            // dStep, then moves one step further out. With decapIndex -1 only the second index is
            // valid, so part 0 dies at dStep 1, part 1 at dStep 2, and so on.
            if (deathvanishTime % 15 == 0)
            {
                if (dvanishTimeMax - deathvanishTime > 70)
                {
                    Console.WriteLine("DSTEP: " + dStep);

                    if (decapIndex - dStep >= 0 && decapIndex - dStep < parts.Count)
                    {
                        parts[decapIndex - dStep].Die();

                    }

                    if (decapIndex + dStep < parts.Count && decapIndex + dStep >= 0)
                    {
                        parts[decapIndex + dStep].Die();
                    }

                    dStep++;

                    // Ends the boss once every part has its Remove flag set.
                    if (parts.FindAll(b => { return !b.Remove; }).Count == 0)
                    {
                        Terminate();
                    }
                }
            }

            // Runs after the new position is set, because the splash check compares it with
            // oldPos.
            _HandleSplash();




            pushVector = Vector2.Zero;
        }

        public void HandlePatterns()
        {
        }

        static bool Func_Dummy(EnemyBossFinal E, AttackPattern<EnemyBossFinal> pattern, int t_p, AtkPatternState p_state)
        {
            return true;
        }

        /// <summary>
        /// Reasserts creature flags every frame so the boss always sees the player and cannot be
        /// pushed into an unmoveable state.
        /// </summary>
        void Timers()
        {
            canSeePlayer = true;
            ignoreCreaturePushing = false;
            unmoveable = false;
        }

        public override void Attacking()
        {
            canAttack = false;

            if (!charLock)
            {

                if (timeBetweenAttacksTimer <= 0)
                {
                    if (triggered)
                    {
                    }

                }
            }
        }

        void AttackMoves()
        {
            var thisPos = Position;
            var playerPos = Player.Position;
            

            if (attackProcessor.attack != null && attackProcessor.Active)
            {
                var thisAtk = attackProcessor.attack;
                var thisAtk_Name = thisAtk.Name;

                

            }


        }

        protected override void CheckAttacks()
        {

            ProcessAttacks();
        }

        /// <summary>
        /// Never prepares an attack: the boss deals damage through its move hurtboxes and the beam,
        /// not through the attack list.
        /// </summary>
        protected override void CheckMovelist(out Attack preparedAttack)
        {
            preparedAttack = null;

            if (attackProcessor.Active) return;
        }

        /// <summary>
        /// Always the idle animation unless an override is active. The visible frame is chosen
        /// later in DrawAll from headrotation.
        /// </summary>
        protected override void HandleAnimStates()
        {
            if (AnimStateOverride)
            {
                return;
            }

            Animator.SetAnimation(Animator.AnimationCache["idle"], true, false, 0);
            return;
        }

        

        /// <summary>
        /// Does nothing if the boss is already dying or dead. The head's drift is taken from
        /// Velocity before Velocity is zeroed, so this order must be kept.
        /// </summary>
        public override void Die()
        {
            if (stateGen == CreatureStateGen.dead || stateGen == CreatureStateGen.dying)
            {
                return;
            }

            deaththrowVec_head = Velocity * 0.5f;


            AudioManager.PlaySound("monsterDie", RNG.GetF(0.8f, 1f), RNG.GetF(0.8f, 1f), 0f);
            
            
            stateMove = CreatureStateMove.stand;
            stateFight = CreatureStateFight.none;
            horizMove = HorizMove.none;
            
            Velocity = Vector2.Zero;

            base.Die();

            // Records the unique kill under the same key Reset checks, so returning to the room
            // removes the boss at once.
            if (!shouldRespawn)
            {
                dontReset = true;
                if (!GameManager.KilledUniqueEnemies.Contains(Name + roomID + startingPosition))
                {
                    GameManager.KilledUniqueEnemies.Add(Name + roomID + startingPosition);
                }
            }

            if (Animator.AnimationCache.ContainsKey("death"))
            {
                Animator.SetAnimation("death", true, true, 0);
            }

            // Switches back to the room's music, schedules DelayedMusic after a 100 delay, kills
            // the room's enemies, and records the boss as beaten. The no-damage flag is set only
            // if the player took no hit in this room.
            AudioManager.PlayMusic(RoomManager.instance.currentRoom.roomMusic, true, 0f, 0.1f, false);
            GameManager.instance.game.SetDelayedEventsTimer(100);
            EventManager.DelayedEvents += DelayedMusic;
            RoomManager.instance.KillAllEnemies(true);

            if (RoomManager.instance.currentRoom.roomType == RoomType.boss)
            {
                RoomManager.instance.currentRoom.bossKilled = true;
                GameManager.BossRidgeKilled = true;
                if (!GameManager.GetPlayer().TookHitInThisRoom) //Knowing that the player fought without taking damage in this fight
                {
                    GameManager.BossRidgeNoDamage = true;
                }
            }

            GameManager.GetGameUI().StopBoss(false);

        }

        /// <summary>
        /// Delayed follow-up to Die: a second enemy sweep, this time with false, then the victory
        /// sound.
        /// </summary>
        public void DelayedMusic()
        {
            RoomManager.instance.KillAllEnemies(false);

            AudioManager.PlaySound("BossDefeated", 1f, 0f, 0f);
        }

        /// <summary>
        /// Waypoints for the default move. The list starts empty in Init.
        /// </summary>
        List<Waypoint> WPs;

        /// <summary>
        /// Distance travelled along the current segment, from CurrentWP to the next waypoint.
        /// </summary>
        float segT;
        int CurrentWP;

        /// <summary>
        /// Returns a fresh Waypoint instead of throwing when the list is null or the index is out
        /// of range.
        /// </summary>
        public Waypoint GetCurrentWayPoint()
        {
            if (WPs == null) return new Waypoint();
            if (WPs.Count < 0 || CurrentWP < 0 || CurrentWP >= WPs.Count) return new Waypoint();
            return WPs[CurrentWP];
        }

        /// <summary>
        /// After the last waypoint this wraps to the first, which closes the track into a loop.
        /// </summary>
        public Waypoint GetNextWayPoint()
        {
            if (WPs == null) return new Waypoint();
            if (WPs.Count == 0) return new Waypoint();
            if (CurrentWP + 1 < WPs.Count) return WPs[CurrentWP + 1];
            return GetStartWayPoint(); //Loop back to the start if there's no next point
        }

        public Waypoint GetStartWayPoint()
        {
            if (WPs == null) return new Waypoint();
            if (WPs.Count == 0) return new Waypoint();
            return WPs[0];
        }

        /// <summary>
        /// Returns real or extrapolated control points for the spline. Index -1 mirrors WPs[1]
        /// through WPs[0]: with WPs[0] at (0,0) and WPs[1] at (10,0), -1 gives (-10,0) and -2 gives
        /// (-20,0). Indices below -2 give the first point, and indices from Count + 2 upward give
        /// the last.
        /// </summary>
        public Waypoint GetWPsafely(int x)
        {
            if (WPs == null) return new Waypoint();
            if (WPs.Count == 0) return new Waypoint();
            

            if (x >= 0 && x < WPs.Count)
            {
                return WPs[x];
            }

            if (x < 0 && x >= -2)
            {
                Waypoint startWP = new Waypoint(WPs[0].Position - WPs[1].Position + WPs[0].Position,
                                           WaypointType.NORMAL, -1f, 0f, 0f, true, false, 0f);

                if (x == -1)
                {
                    return startWP;
                }

                startWP = new Waypoint(startWP.Position - WPs[0].Position + startWP.Position,
                                           WaypointType.NORMAL, -1f, 0f, 0f, true, false, 0f);

                if (x == -2)
                {
                    return startWP;
                }
            }

            if (x < -2)
            {
                return WPs[0];
            }




            int xt = WPs.Count;
            // Count and Count + 1 wrap to the first two points in loop mode. Otherwise they are
            // extended past the last point in the same mirrored way as the start.
            if (x >= xt && x < xt + 2)
            {
                if (WPloopMode)
                {
                    if (x == xt)
                    {
                        return WPs[0];
                    }
                    else
                    {
                        return WPs[1];
                    }
                }
                else
                {
                    Waypoint endWP = new Waypoint(WPs[xt - 1].Position - WPs[xt - 2].Position + WPs[xt - 1].Position,
                                               WaypointType.NORMAL, -1f, 0f, 0f, true, false, 0f);

                    if (x == xt)
                    {
                        return endWP;
                    }

                    endWP = new Waypoint(endWP.Position - WPs[xt - 1].Position + endWP.Position,
                                               WaypointType.NORMAL, -1f, 0f, 0f, true, false, 0f);

                    if (x == xt + 1)
                    {
                        return endWP;
                    }
                }
            }


            if (x >= WPs.Count + 2)
            {
                return WPs[WPs.Count - 1];
            }

            return WPs[0];
        }

        /// <summary>
        /// Out-of-range indices are ignored. A valid index restarts at the beginning of that
        /// segment.
        /// </summary>
        public void TeleportToWaypoint(int x)
        {
            if (x >= 0 && x < WPs.Count)
            {
                CurrentWP = x;
                segT = 0f;
            }
        }

        /// <summary>
        /// After the last waypoint, following restarts from index 0 with segT cleared.
        /// </summary>
        public void AdvanceWayPoint()
        {
            if (CurrentWP >= WPs.Count - 1)
            {
                CurrentWP = 0;
                segT = 0f; //loop around to the start of the track

                return;
            }

            CurrentWP++;
            segT = 0f;
        }

        public double GetDistance(Waypoint p1, Waypoint p2)
        {
            return (p2.Position - p1.Position).Length();
        }

        /// <summary>
        /// Steps back one segment and sets segT to that segment's full length, so dT works out to 1
        /// and the head stays at the junction. At index 0 nothing changes.
        /// </summary>
        public void RegressWayPoint()
        {
            if (CurrentWP > 0)
            {
                CurrentWP--;
                segT = (float)GetDistance(GetCurrentWayPoint(), GetNextWayPoint());

                Console.WriteLine("BACKFLIP");
            }
        }

        /// <summary>
        /// Hurtbox mode: 1 for an ordinary triggered frame, 2 for aggressive moves (drawn with a
        /// cyan flash), 0 for the tsunami, dart and intro moves, and -1 after death.
        /// </summary>
        public int HURTBOXES_ON = 0;

        /// <summary>
        /// Rebuilds the head's hitboxes from the current animation frame. Each box keeps the
        /// frame's width and height and is centred on the head's Position, without rotation.
        /// </summary>
        public override void SetHitboxes()
        {
            
            {
                if (Animator.currentAnim != null)
                {
                    var hitboxoffX = Animator.GetFrame().Origin_X;
                    var hitboxoffY = Animator.GetFrame().Origin_Y;

                    var oy = Height / 2;
                    var ox = Width / 2;

                    Hitboxes.Clear();
                    foreach (Rect r in Animator.GetFrame().hitboxes)
                    {
                        Hitboxes.Add(new Rect(r.getData, (int)Position.X - (r.getWidth / 2), (int)Position.Y - (r.getHeight / 2), r.getWidth, r.getHeight, 0));
                    }
                }
            }
        }

        /// <summary>
        /// Skips drawing unless the boss updated this frame or a super move pause is running.
        /// Otherwise it picks a tint for the whole chain: red when hurt, cyan flashes in mode 2,
        /// then yellow when stunned, flicker when invisible, or the plain colour. When not alive
        /// the colour fades with the vanish timer.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            stun = 0;

            if (!(updatedThisFrame || GameManager.instance.super_move_pause > 0))
            {
                return;
            }

            if (hyperArmourFlash > 0)
            {
                hyperArmourFlash--;
            }

            texture = Animator.GetTexture();

            spriteRotation = rotation;


            if (texture != null)
            {
                // Always mirrored horizontally, and also flipped vertically when facingRight
                // equals the sprite's base orientation, so the rotated head stays upright for
                // either heading.
                SpriteEffects spriteEffect = (facingRight == spriteOrientationRight) ? SpriteEffects.FlipVertically : SpriteEffects.None;
                spriteEffect |= SpriteEffects.FlipHorizontally;

                if (!hideCreature)
                {
                    if (stateGen == CreatureStateGen.alive)
                    {
                        outline.Draw(spriteBatch);
                        if (hurt > 0)
                        {
                            DrawAll(spriteBatch, Color.Red, spriteEffect);
                        }
                        else if (HURTBOXES_ON == 2)
                        {
                            DrawAll(spriteBatch, t % 4 == 0 || t + 1 == 0 ? Color.Cyan : Color.White, spriteEffect);
                        }
                        else if (stun > 0)
                        {

                            DrawAll(spriteBatch, Color.Yellow, spriteEffect);
                        }
                        else if (invisFrames > 10)
                        {
                            if (t % 2 == 0)
                            {
                                DrawAll(spriteBatch, drawColor, spriteEffect);
                            }
                            else
                            {
                                DrawAll(spriteBatch, new Color(drawColor, drawColor.A / 2), spriteEffect);
                            }
                        }
                        else
                        {
                            DrawAll(spriteBatch, drawColor, spriteEffect);
                        }
                    }
                    else
                    {
                        float deathfade = 1f;

                        if (dvanishTimeMax != 0)
                        {
                            // Remaining vanish time as a share of the maximum, tripled and clamped
                            // to [0, 1]. The fade therefore starts only in the last third of the
                            // timer: at one sixth remaining, the alpha is 0.5.
                            deathfade = ((float)deathvanishTime / (float)dvanishTimeMax);
                            deathfade = Math.Min(1f, deathfade * 3f);

                            if (deathfade < 0)
                            {
                                deathfade = 0;
                            }

                            if (deathfade > 1)
                            {
                                deathfade = 1;
                            }
                        }
                        Color deathcolor = new Color(drawColor, deathfade);

                        DrawAll(spriteBatch, deathcolor, spriteEffect);
                    }
                }


            }

            AfterImages();

            if (Debug.showCreatureColliders)
                foreach (Rect h in Hitboxes)
                {
                    Debug.DrawBorder(spriteBatch, h, 1, Color.Tomato);
                }
        }

        /// <summary>
        /// Draws each part with a depth 0.01 lower than the one before, starting from the head's
        /// drawZ. It then draws the head at drawZ + 0.1, pinned to the headrotation frame, and
        /// draws the beam last.
        /// </summary>
        public void DrawAll(SpriteBatch spriteBatch, Color drawCol, SpriteEffects sEf)
        {
            

            float drawZ = this.drawZ;

            spritePosition = Position;

            foreach (EnemyRidgeBoss_Part part in parts)
            {
                drawZ -= 0.01f;
                part.DrawSub(spriteBatch, drawCol, drawZ);
            }

            Console.WriteLine("headrot : " + headrotation);

            // Setting the sub-loop start and end to the same frame holds the head on that one
            // frame instead of animating.
            Animator.SetFrame(headrotation);
            Animator.subLoop = true;

            Animator.subloopStart = headrotation;
            Animator.subloopEnd = headrotation;

            spriteOrigin = new Vector2(Animator.GetOffset().X, Animator.GetOffset().Y);
            

            spriteBatch.Draw(texture, spritePosition,
                            Animator.GetTextureRectangle(), drawCol,
                            spriteRotation, spriteOrigin, spriteScale, sEf, (this.drawZ + 0.1f));


            

            beam.Draw(spriteBatch);

        }

        /// <summary>
        /// Splash only when the speed is above about 2.24 (squared length at least 5) and the head
        /// crosses the surface this frame: downward with Y speed above 1, or upward with Y speed
        /// below -1.
        /// </summary>
        void _HandleSplash()
        {
            if (Velocity.LengthSquared() < 5)
            {
                return;
            }

            if ((oldPos.Y < water_y && Position.Y >= water_y && Velocity.Y > 1) ||
                (oldPos.Y > water_y && Position.Y <= water_y && Velocity.Y < -1))
            {
                // Pans by horizontal distance from the player over 300, clamped to [-1, 1]. A head
                // 150 units to the player's right pans 0.5.
                AudioManager.PlaySound("Landing3", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f),
                    FunctionDump.Clamp(-1, (Position.X - Player.Position.X) / 300, 1));



                // The water pillar particle is placed 64 units left of and 176 units above the
                // crossing point on the surface.
                SimpleParticleSystem.CreateSimpleAnimatedParticle(ContentBank.instance.GetTexture("waterpillar1"), Color.White,
                                                                     new Vector2(this.Position.X, (float)this.water_y) - new Vector2(64, 176),
                                                                     Vector2.Zero, 999, 0, 4, 128, 176, 4, 2);
            }

        }

        public static void Poke()
        {
        }

    }
}
