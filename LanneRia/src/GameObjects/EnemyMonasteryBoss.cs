/*
 * Runs a boss that stays parked far off-screen until a separately spawned heart object is
 * triggered, then floats toward the player and works through a repeating attack cycle. UpdateAI
 * picks the next pattern step each time attack_cd drops below zero and starts its attack through
 * attackProcessor. AttackMoves then runs the per-frame effects of the active attack, chosen by its
 * name, and TeleportMove advances a teleport begun by StartTeleport. The shared countdowns
 * (attack_cd, moveStopper, t_till_railgun, elemental_effect_timer) tie these together. The heart's
 * death kills the boss, Die marks the room cleared and drops pickups, and Reset either restores
 * the fight or removes an already recorded kill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    /// <summary>
    /// Replaces the base Enemy behavior through overrides of Init, Reset, Die, UpdateAI,
    /// OutlineGlowing, HandleAnimStates and Draw.
    /// </summary>
    class EnemyMonasteryBoss : Enemy
    {
        #region init
        /// <summary>
        /// Used by the firecast1 case in AttackMoves. From animation frame 6 it places one
        /// FireExplosion every bombplacedelay updates and ends the attack after maxbombcount, so 6
        /// bombs at a delay of 10 take about 60 updates.
        /// </summary>
        int maxbombcount = 6, bombplacedelay = 10;
        private float max_speed = 0.75f;
        private static List<WeightedItem<Attack>> mageAttacks;
        /// <summary>
        /// Static, so every instance shares them, and InitAnims loads each one only while it is
        /// still null. castAnim is loaded from the same xml as idleAnim.
        /// </summary>
        private static Animation idleAnim, deathAnim, castAnim;
        /// <summary>
        /// Draw cuts two regions from this texture: an 18x16 eye at (0,0) and an 8x8 pupil at
        /// (0,18).
        /// </summary>
        private static Texture2D eyeb;
        /// <summary>
        /// Created lazily on the first UpdateAI after Init or Reset. Its triggered flag starts the
        /// fight and its dead state kills the boss. Reset nulls it so that a fresh heart is
        /// spawned.
        /// </summary>
        private MonBossHeart heart;
        /// <summary>
        /// Latched true once heart.triggered is seen, and cleared only by Init or Reset. While it
        /// is false, UpdateAI parks the boss at (-6666, -6666) and does nothing else.
        /// </summary>
        private bool fighta = false;
        /// <summary>
        /// Recomputed each active update. While it is true, speed decays by 0.04 per update instead
        /// of following the chase formula.
        /// </summary>
        private bool casting = false;
        /// <summary>
        /// Counts updates since StartTeleport. TeleportMove fires its markers and the jump at fixed
        /// values of this counter.
        /// </summary>
        private int teletimer = 0;
        private int placedbombs = 0;
        private int bombplacetimer = 0;
        /// <summary>
        /// Update count during which the boss counts as casting and slows down. It is decremented
        /// every active update, may go negative, and is floored to half a second whenever a pattern
        /// step is taken.
        /// </summary>
        private int moveStopper = 0;

        /// <summary>
        /// Alternates the step-1 attack between the railgun (true) and the blade veil (false).
        /// Reset picks its starting value by coin flip.
        /// </summary>
        private bool vortexer = false;
        /// <summary>
        /// teleport is true while a teleport is in progress. teleported is set once the position
        /// has actually jumped, which keeps the jump from happening twice.
        /// </summary>
        private bool teleport = false;
        private bool teleported = false;
        private bool align_right_to_plater = false;

        /// <summary>
        /// Update count left before the railgun fires. AttackMoves decrements it while the railgun
        /// attack is active, and the shot fires once it goes below zero; FireRailGun's caller then
        /// sets it to -1.
        /// </summary>
        private int t_till_railgun = 0;
        /// <summary>
        /// Frames left of the fading white beam after a shot. FireRailGun sets it to
        /// railgun_impact_max and UpdateAI counts it down.
        /// </summary>
        private int railgun_impact = 0;
        /// <summary>
        /// Cleared at the top of each active UpdateAI and set again by the railgun case while it is
        /// charging, so Draw shows the red aim line only during charging updates.
        /// </summary>
        private bool railgun_tracing = false;
        private Vector2 railgun_trace_end = Vector2.Zero;
        /// <summary>
        /// Keeps poisoncast1 to a single cloud per cast, because animation frame 3 spans several
        /// updates. It is cleared when a poison cast is chosen.
        /// </summary>
        private bool farted = false;
        /// <summary>
        /// Update count until the next pattern step. It counts down in the else branch of UpdateAI,
        /// and a step is taken only once it is negative.
        /// </summary>
        private int attack_cd = 0;

        /// <summary>
        /// Position in the attack cycle: 0 teleport, 1 railgun or blades, 2 to 4 elemental casts (4
        /// uses the strong variants), 5 summon or railgun. Any other value becomes -1, a short
        /// pause. Each step is followed by an increment, so the pause leads back to 0.
        /// </summary>
        private int pattern_step = 0;

        /// <summary>
        /// Rebuilt by InitSpells on every Init and Reset. Because the fields are static, every
        /// instance shares the latest set.
        /// </summary>
        private static Attack Atk_Fire1, Atk_Pois1, Atk_Ice1, Atk_Summon1, Atk_Iron1, Atk_Fire2, Atk_Pois2, Atk_Ice2;

        /// <summary>
        /// railgun_line is the end of the last fired beam. railgun_shootpos is recomputed every
        /// update from the hitbox tagged Data 9, or the collider center when there is none.
        /// railgun_old_shootpos freezes the origin at firing time, so the fading beam stays where
        /// it was fired.
        /// </summary>
        private Vector2 railgun_line = Vector2.Zero;
        private Vector2 railgun_shootpos = Vector2.Zero;
        private Vector2 railgun_old_shootpos = Vector2.Zero;
        /// <summary>
        /// Draw divides this by 2 to get the fade window, so the beam stays at full strength for 20
        /// frames and fades over the last 20.
        /// </summary>
        private readonly int railgun_impact_max = 40; 

        /// <summary>
        /// Set true whenever an attack is chosen, and cleared once the afterglow timer runs out.
        /// </summary>
        private bool eyeOpen = false;

        /// <summary>
        /// hp defaults to 5 here but to 1 in Init. All setup is delegated to Init.
        /// </summary>
        public EnemyMonasteryBoss(Vector2 position, int width, int height, float hp = 5, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
        }

        /// <summary>
        /// Sets the stats, timers, outline and flags, then loads the animations before building the
        /// spells, because LazySpellAtkDefinition reads castAnim's duration. It caches the player,
        /// which UpdateAI and Draw later dereference without checking.
        /// </summary>
        public override void Init(Vector2 position, int width, int height, float hp = 1, bool faceRight = true)
        {
            Name = "Kashei";
            invulnerableToFriendlyFire = true;
            immunity.Add(AttackElement.Fire);
            visionLength = 12 * Coord.HorzCoord;
            visionHeight = 4 * Coord.VertCoord;
            casting = false;

            // Created here so that UpdateAI, Reset and Draw, which call vBlades unguarded apart
            // from the check in Reset, find it set.
            vBlades = new VeilOfBlades(this, 32, 50f, 1f, 0.1f);
            
            Position = startingPosition = position;

            Width = width;
            Height = height;

            HP = startingHP = hp;
            drawHP = false;
            collisions.Reset();
            facingRight = faceRight;
            startFacingRight = facingRight;

            attackDistance = Coord.HorzCoord * 10;
            speed = 0.333f;

            Weight = 40;
            drawColor = Color.White;
            playerFollowTime = 300;
            timeBetweenActionsTimer = 0;
            timeBetweenActions = Coord.Second / 2;
            timeBetweenAttacksTimer = 0;
            timeBetweenAttacks = 2 * Coord.Second;

            stunThreshold = 10;
            stunCap = 50;

            InitAnims();
            InitSpells();

            gameobjType = GOType.monster;
            type = CreatureType.npc;

            // The outline is allocated only once per instance, but it is re-initialized with a red
            // glow on every Init.
            if (outline == null)
                outline = new OutlineGlow();
            outline.Initialize(this, Color.Red, 255, true, 1, 255, 128);

            Player = GameManager.GetPlayer();

            fieryDeath = false;

            drawHP = false;

            // Also reapplied on every active UpdateAI.
            NoCollisions = true;
            ImmuneToStatusEffects = true;

            // With respawning off, Reset consults GameManager.KilledUniqueEnemies and removes the
            // boss if this exact boss is recorded there.
            shouldRespawn = false;
            pattern_step = 0;
            eyeOpen = fighta = false;
            teleDest = Vector2.Zero;
        }

        private void InitAnims()
        {
            // Folder prefix passed to Animation.Load together with each xml name.
            string monSprite = "Content//Textures//Enemy//MonasteryBoss//";

            if (idleAnim == null)
                idleAnim = Animation.Load("monboss_idle_open.xml", monSprite);
            if (deathAnim == null)
                deathAnim = Animation.Load("monboss_death.xml", monSprite);
            if (castAnim == null)
                castAnim = Animation.Load("monboss_idle_open.xml", monSprite);
            if (eyeb == null)
                eyeb = ContentBank.instance.GetTexture("Textures//Enemy//MonasteryBoss//monboss_eye");
        }

        /// <summary>
        /// All eight attacks share castAnim and the same timings and differ only in Name, which is
        /// what AttackMoves switches on. This method must run after InitAnims.
        /// </summary>
        private void InitSpells()
        {
            Atk_Fire1 = LazySpellAtkDefinition("firecast1", castAnim);
            Atk_Fire2 = LazySpellAtkDefinition("firecast2", castAnim);
            Atk_Pois1 = LazySpellAtkDefinition("poisoncast1", castAnim);
            Atk_Ice1 = LazySpellAtkDefinition("icecast1", castAnim);
            Atk_Pois2 = LazySpellAtkDefinition("poisoncast2", castAnim); 
            Atk_Ice2 = LazySpellAtkDefinition("icecast2", castAnim);
            Atk_Iron1 = LazySpellAtkDefinition("railgun", castAnim);
            Atk_Summon1 = LazySpellAtkDefinition("summon1", castAnim);
        }

        private void InitHeart()
        {
            // Spawns the heart at a fixed point in room coordinates, (32, 2) in HorzCoord and
            // VertCoord units, with a size of 10 by 10 such units.
            heart = new MonBossHeart(new Vector2(32f * Coord.HorzCoord, 2f * Coord.VertCoord), Coord.HorzCoord * 10, Coord.VertCoord * 10, Coord.Second, true);
            GameManager.AddExtraObject(heart);
        }

        /// <summary>
        /// Builds an Attack with 2 startup frames, 8 recovery frames, a 4-frame end buffer and a
        /// push of 12 on enemies, none on the caster. The lock runs from 0 to the full animation
        /// duration, so anim must already be loaded.
        /// </summary>
        private Attack LazySpellAtkDefinition(string aname, Animation anim)
        {
            Attack res = new Attack()
            {
                Anim = anim,
                RecoveryFrames = 8,
                EndBuffer = 4,
                Name = aname,
                StartupFrames = 2,
                EnemyPush = new Vector2(12, 0),
                LockStart = 0,
            };
            res.LockEnd = res.GetAnimation().GetDuration();
            res.WhiffStun = Coord.Second / 3;
            res.CharPush = 0;
            res.AtkHeight = AttackHeight.None;
            res.ReadonlyFlag = true;

            return res;
        }
        #endregion init
        /// <summary>
        /// Finds the boss's room by roomID and falls back to the current room. The result is
        /// dereferenced, so one of the two must exist.
        /// </summary>
        public override void Reset()
        {
            Room r = RoomManager.instance.getRoomWithID(roomID);
            if (r == null) r = RoomManager.instance.currentRoom;
            // Clears the boss-room kill state first. The killed-unique check below may set it
            // again.
            if (r.roomType == RoomType.boss)
            {
                r.ShowHiddenBackgroundObjects = false;
                r.bossKilled = false;
                GameManager.BossMonasteryKilled = false;
            }
            collisions.Reset();
            Position = startingPosition;

            #region notrespawnlogic
            // The kill key is Name + roomID + startingPosition.ToString(), so a boss with the same
            // name in another room or at another spot is tracked separately. On a match the boss
            // is removed with 0 HP, and in a boss room the room is marked cleared and its enemies
            // are killed.
            if (!shouldRespawn &&
                GameManager.KilledUniqueEnemies.Contains(Name + roomID + startingPosition.ToString()))
            {
                dontReset = true;
                HP = 0;
                Remove = true;

                if (r.roomType == RoomType.boss)
                {
                    r.bossKilled = true;
                    GameManager.BossMonasteryKilled = true;
                    r.ShowHiddenBackgroundObjects = true;
                    RoomManager.instance.KillAllEnemies(roomID, true);
                }
            }
            else dontReset = false;
            #endregion notrespawnlogic

            // Runs between the kill check and the restoring of fight state below, which happens
            // only when the boss was not already killed.
            base.Reset();

            if (!dontReset)
            {
                // A huge vanish time keeps the corpse around for practically the whole session.
                deathvanishTime = dvanishTimeMax = 999999999;
                outline.DisableGlow(false);
                casting = false;
                placedbombs = 0;
                bombplacetimer = 0;
                teleport = false;
                teleported = false;
                attack_cd = 0;
                farted = false;
                Animator.SetAnimation(idleAnim, true, false);

                // Rebuilds the static attack definitions.
                InitSpells();

                // Nulling heart makes the next UpdateAI spawn a new one. fighta false parks the
                // boss off-screen until that heart is triggered.
                heart = null;
                fighta = eyeOpen = false;
                pattern_step = 0;
                vortexer = RNG.Coinflip();
                teleport = false;
                if (vBlades != null)
                    vBlades.Reset();
            }
        }

        #region jazzo

        private int EyeCount()
        {
            // Compares exact runtime types, so subclasses of EnemyEvilEye are not counted. Pattern
            // step 5 summons more eyes while this count is below 10.
            return RoomManager.CurrentCreatures().Count(b => b.GetType() == typeof(EnemyEvilEye));
        }

        /// <summary>
        /// Plays the death animation after base.Die. In a boss room it also marks the boss killed
        /// and spawns 30 pickups.
        /// </summary>
        public override void Die()
        {
            base.Die();
            HP = 0;
            Animator.SetAnimation(deathAnim, true, true);
            if (RoomManager.instance.currentRoom.roomType == RoomType.boss)
            {
                RoomManager.instance.currentRoom.bossKilled = true;
                GameManager.BossMonasteryKilled = true;



                for (int i = 0; i < 30; i++)
                {
                    // Each pickup is placed at a random horizontal offset of up to 2 HorzCoord
                    // either side of the center, and a vertical offset from -26..20 plus 4, which
                    // comes to -22..24.
                    GameManager.AddExtraObject(new TailPickup(worldCollider.getCenter +
                    new Vector2(RNG.GetF(-2 * Coord.HorzCoord, 2 * Coord.HorzCoord), RNG.GetF(-26, 20) + 4),
                    new Color(90, 180, 40), new Color(70, 90, 30, 50), (ptr) =>
                    {
                        // The callback runs with the collecting object as ptr. It restores 2
                        // stamina, heals 0.2, notifies BossKilled and plays a sound with
                        // randomized parameters.
                        ptr.ChangeStamina(2);
                        ptr.Heal(.2f);
                        ptr.BossKilled();
                        AudioManager.PlaySound("PickupES", RNG.GetF(.4f, .5f), RNG.GetF(.2f, 0.3f), 0f);
                    }
                     , RNG.GetF(.1f, .5f), 999999f, 99999999, RNG.GetI(300, 360), 0.001f, 1f));
                }
            }
        }

        #endregion jazzo

        /// <summary>
        /// going=true marks the destination and false marks the current position. Both markers are
        /// shifted one HorzCoord to the right.
        /// </summary>
        private void SetTeleMarkers(bool going)
        {
            if (going)
                GameManager.AddExtraObject(new EFF_TeleMarker(teleDest + new Vector2(1f, 0) * Coord.HorzCoord, true));
            else
                GameManager.AddExtraObject(new EFF_TeleMarker(Position + new Vector2(1f, 0) * Coord.HorzCoord, false));
        }

        /// <summary>
        /// Aims the jump 1.5 VertCoord above the player's center as it is at the moment of the
        /// call, and restarts teletimer. Callers usually overwrite moveStopper right afterward.
        /// </summary>
        private void StartTeleport()
        {
            teleport = true;
            teleported = false;
            teleDest = Player.worldCollider.getCenter - new Vector2(0, 1.5f * Coord.VertCoord);
            teletimer = 0;
            moveStopper = (int)(Coord.Second * 2.5f);
        }



        /// <summary>
        /// Returns early while waiting for the heart or while dead. Otherwise it steers the boss,
        /// takes a pattern step when attack_cd is negative, applies contact damage, draws
        /// afterglows, and then runs TeleportMove, AttackMoves and the blade veil in that order.
        /// </summary>
        protected override void UpdateAI()
        {
            if (heart == null)
                InitHeart();

            // A one-way latch: nothing here sets fighta back to false.
            if (heart.triggered) fighta = true;
            if (!fighta)
            {
                // The far-off park position is what the Position.X < -3000 check below detects on
                // the first active update, which starts the opening teleport.
                Position = new Vector2(-6666, -6666);
                return;
            }

            railgun_tracing = false;

            // Uses the same Data 9 hitbox that Draw uses for the eye.
            railgun_shootpos = Hitboxes.Exists(b => b.Data == 9) ? Hitboxes.Find(b => b.Data == 9).getCenter : worldCollider.getCenter;

            // These flags are refreshed on every active update rather than set once.
            invisFrames = 2;
            ignoreGravity = 100;
            ignoreCreaturePushing = ignoreCreatureJumpOn = true;
            NoCollisions = true;

            // Heart death is what triggers the boss's own Die here.
            if (heart.stateGen == CreatureStateGen.dead && stateGen == CreatureStateGen.alive) Die();
            // While dying or dead, the blades are cleared and the railgun countdown keeps running,
            // but no movement or attacks happen.
            if (stateGen == CreatureStateGen.dead || stateGen == CreatureStateGen.dying) { vBlades.Reset(); t_till_railgun--; railgun_tracing = false; return; }

            Vector2 flyToward = Player.worldCollider.getCenter - Position;
            // This is the opening move after the heart triggers. The boss teleports to the player
            // with speed zeroed and a 300-update cooldown. pattern_step 1 makes the cycle start
            // with the blades or railgun and skip the teleport step.
            if (Position.X < -3000 && !teleport)
            {
                pattern_step = 1;//reset mode
                StartTeleport();
                moveStopper = 400;
                attack_cd = 300;//reset timer
                speed = 0;
            }
            else
            {
                Console.WriteLine("MOVESTOP:" + moveStopper);
                // The boss counts as casting when it is within 50 units of the player,
                // teleporting, held by moveStopper, or charging the railgun.
                casting = distToPlayer < 50 || teleport || moveStopper > 0 || t_till_railgun > 0;
                if (!casting)
                    speed = FunctionDump.Clamp(0, distToPlayer / 455f * 5, 0.6f);
                else
                    speed -= 0.04f;
                // Keeps speed in 0..0.6 after the decay step above.
                if (speed > 0.6) speed = 0.6f;
                if (speed < 0) speed = 0;
                flyToward.Normalize();
                if (teleport)
                {
                    Velocity = Vector2.Zero;
                    // Holding attack_cd at 2 seconds on every teleporting update means no pattern
                    // step can fire in the middle of a teleport.
                    attack_cd = Coord.Second * 2;
                }
                Velocity = flyToward * speed;
                // Adds a vertical bob of amplitude 0.2 with a period of 60π, about 188 updates.
                Velocity.Y += (float)Math.Sin(t / 30f) * (float)0.2;
            }

            // Reset every update. TeleportMove, which runs later in the same update, can turn the
            // boss toward the player on the landing update.
            facingRight = true;

            if (attack_cd < 0)
            {
                // Cleared first so that the additions to attack_cd and moveStopper below count
                // only a railgun charge started in this step.
                t_till_railgun = 0;
                bool oopthwomp = pattern_step == 4;//special strongk attacks on step 5 of 6 pattern
                if (pattern_step != -1)
                {
                    if (pattern_step == 0)
                    {
                        StartTeleport();
                        moveStopper = (int)(1.5f * Coord.Second);
                        attack_cd = Coord.Second * 2;
                        Console.WriteLine("TELEEEE");
                    }
                    else if (pattern_step >= 2 && pattern_step <= 4)
                    {
                        // Picks the element at random. The strong step 4 is forced to code 0, so
                        // it always casts firecast2.
                        int attackCode = RNG.GetI(0, 1);
                        if (oopthwomp) attackCode = 0;
                        switch (attackCode)
                        {
                            case 0:
                                attackProcessor.InitiateAttack(oopthwomp ? Atk_Fire2 : Atk_Fire1, Animator);
                                elemental_effect = ELE_FIRE;
                                placedbombs = 0;
                                break;
                            case 1:
                                attackProcessor.InitiateAttack(oopthwomp ? Atk_Pois2 : Atk_Pois1, Animator);
                                elemental_effect = ELE_POIS;
                                farted = false;
                                break;
                            case 2:
                                attackProcessor.InitiateAttack(oopthwomp ? Atk_Ice2 : Atk_Ice1, Animator);
                                elemental_effect = ELE_ICE;
                                break;
                        }
                        eyeOpen = true;
                        // The strong cast uses shorter timers: a 2-second cooldown and 1-second
                        // hold, against 4 and 2 seconds for the normal casts.
                        attack_cd = oopthwomp ? Coord.Second * 2 : Coord.Second * 4;
                        moveStopper = oopthwomp ? Coord.Second * 1 : Coord.Second * 2;
                        if (oopthwomp) AudioManager.PlaySound("Monastery_Chant2");
                        else AudioManager.PlaySound("Monastery_Chant3");
                    }
                    else if (pattern_step == 1)
                    {
                        // vortexer flips on each visit, so step 1 alternates between the railgun
                        // and the blades from one cycle to the next.
                        if (vortexer)//iron attack
                        {
                            attackProcessor.InitiateAttack(Atk_Iron1, Animator);
                            t_till_railgun = Coord.Second * 3;
                            placedbombs = 0;
                            vortexer = false;
                            Vector2 ragenPos = Position - railgun_shootpos;
                            // The spiral effect gets the shoot point's offset from Position and
                            // lasts exactly as long as the railgun charge.
                            RoomManager.instance.currentRoom.AddExtraGameObject(new EFF_charge_spirals(this, -(ragenPos), .95f, t_till_railgun, 50, Color.White, 3));
                            AudioManager.PlaySound("Monastery_Chant2");
                        }
                        else//pop blades
                        {
                            // Opens the blade veil for 5 seconds.
                            vBlades.Expand((int)(Coord.Second * 5), 15, Coord.HorzCoord * 8, 5, 0.8f);
                            Console.WriteLine("BLADEAROOS");
                            AudioManager.PlaySound("Monastery_Chant2");
                            vortexer = true;
                        }
                        eyeOpen = true;
                        elemental_effect = ELE_DARK;
                        attack_cd = Coord.Second * 2;//defines how often these attacks are
                    }
                    else if (pattern_step == 5)//railgun and eyes
                    {
                        // Collapses any blades still out from step 1 before the step-5 attack.
                        if (vBlades.life > 0) vBlades.Reset();
                        if (EyeCount() < 10)//add new spawner
                        {
                            // While fewer than 10 eyes exist, step 5 summons more. Once there are
                            // 10, it fires the railgun again instead.
                            attackProcessor.InitiateAttack(Atk_Summon1, Animator);
                        }
                        else//railgun again
                        {
                            AudioManager.PlaySound("Monastery_Chant1");
                            attackProcessor.InitiateAttack(Atk_Iron1, Animator);
                            t_till_railgun = Coord.Second * 3;
                            placedbombs = 0;
                            // Unlike step 1, this spiral is given a zero offset.
                            RoomManager.instance.currentRoom.AddExtraGameObject(new EFF_charge_spirals(this, Vector2.Zero, .95f, t_till_railgun, 50, Color.White, 3));
                        }
                        eyeOpen = true;
                        elemental_effect = ELE_DARK;
                        attack_cd = Coord.Second * 2;//defines how often these attacks are
                    }
                    else
                    {
                        // Reached from step 6 after step 5. Setting -1 makes the increment below
                        // return the cycle to 0 after a half-second pause.
                        pattern_step = -1;//-1, stopper
                        attack_cd = (int)(.5f * Coord.Second);//defines how often these attacks are
                    }
                }

                // A railgun step waits for its charge on top of the cooldown. For example, step
                // 1's railgun gives 2 s + 3 s = 5 s until the next step.
                attack_cd += t_till_railgun;

                // The afterglow restarts on every pattern step, including the teleport and pause
                // steps.
                elemental_effect_timer = this.elemental_effect_timer_max;


                // The boss is also held still through the whole charge, and it stays held for at
                // least half a second after any step.
                moveStopper += t_till_railgun;
                if (moveStopper < Coord.Second / 2) moveStopper = Coord.Second / 2;

                pattern_step++;
            }
            else attack_cd--;

            moveStopper--;

            #region flame
            // Contact damage: while the boss's collider touches any of the player's hitboxes
            // tagged Data 1, the player takes 0.1 Curse damage each update.
            if (Collision.CollisionAgainstListOfRects(worldCollider, Player.Hitboxes.FindAll(r => r.Data == 1)))
            {
                Player.TakeDamage(0.1f, AttackElement.Curse, true, false);
            }
            #endregion flame

            #region afterglows
            // Local copy of the field of the same name, used for the jiggle below.
            int elemental_effect_timer_max = this.elemental_effect_timer_max;
            // Every third update while the timer runs, four after-images of the current frame are
            // drawn, tinted by element and pushed up, down, right and left. jiggle = (max - timer)
            // * HorzCoord, so it is 0 at timer 30 and 10 HorzCoord at timer 20.
            if (elemental_effect_timer > 0)
            {
                if (t % 3 == 0)
                {

                    Color color = Color.White;
                    switch (elemental_effect)
                    {
                        case ELE_ICE: color = Color.Aquamarine; break;
                        case ELE_POIS: color = Color.Purple; break;
                        case ELE_FIRE: color = Color.Orange; break;
                        case ELE_DARK: color = Color.Black; break;
                    }
                    float jiggle = ((elemental_effect_timer_max - elemental_effect_timer)) * Coord.HorzCoord;
                    Vector2 xpos = worldCollider.getCenter - GetSpriteOrigin();
                    AfterImage.CreateNewAfterImage(color, texture, xpos + new Vector2(0, 1) * jiggle,
                        false == facingRight, GetSpriteOrigin(),
                        Animator.GetTextureRectangle(), afterImageFadeStartSeconds, afterImageFadeTime);
                    AfterImage.CreateNewAfterImage(color, texture, xpos + new Vector2(0, -1) * jiggle,
                        false == facingRight, GetSpriteOrigin(),
                        Animator.GetTextureRectangle(), afterImageFadeStartSeconds, afterImageFadeTime);
                    AfterImage.CreateNewAfterImage(color, texture, xpos + new Vector2(1f, 0) * jiggle,
                        false == facingRight, GetSpriteOrigin(),
                        Animator.GetTextureRectangle(), afterImageFadeStartSeconds, afterImageFadeTime);
                    AfterImage.CreateNewAfterImage(color, texture, xpos + new Vector2(-1f, 0) * jiggle,
                        false == facingRight, GetSpriteOrigin(),
                        Animator.GetTextureRectangle(), afterImageFadeStartSeconds, afterImageFadeTime);
                }
                elemental_effect_timer--;
            }
            else
            {
                // When the afterglow ends, the element is cleared and eyeOpen drops back to false.
                elemental_effect = -1;
                eyeOpen = false;
            }
            #endregion afterglows

            // The teleport is handled before the attack effects, and the blade veil updates last.
            TeleportMove();
            AttackMoves();

            vBlades.Update();

            if (railgun_impact > 0) railgun_impact--;
        }














        /// <summary>
        /// Skips the base glow handling during a subloop, so the pulsing glow that AttackMoves
        /// enables is not overridden.
        /// </summary>
        protected override void OutlineGlowing()
        {
            if (attackProcessor.subloop) { return; }
            else base.OutlineGlowing();
        }

        #region attacks
        /// <summary>
        /// Sets the outline glow from the subloop state, then runs the per-update effect of the
        /// active attack, chosen by its Name string.
        /// </summary>
        private void AttackMoves()
        {
            #region setGlow

            //red glow and back and forth
            if (attackProcessor.subloop)
            {
                outline.EnableGlow();
                outline.EnablePulsing(255, 100, 5);
            }
            else if (!attackProcessor.Active || !attackProcessor.subloop)
            {
                outline.DisableGlow(true);
            }
            #endregion

            if (attackProcessor.Active && attackProcessor.attack != null)
            {
                switch (attackProcessor.attack.Name)
                {
                    case "firecast1":
                        {
                            // On the attack's first frame, queues a subloop between the times to
                            // animation frames 3 and 6, adjusted by +2 and -1.
                            if (attackProcessor.frames == 1)
                                attackProcessor.QueueSubloop(Animator.currentAnim.GetTimeToFrame(3) + 2,
                                    Animator.currentAnim.GetTimeToFrame(6) - 1);
                            if (Animator.GetFrameIndex >= 6)
                            {
                                if (placedbombs < maxbombcount)
                                {
                                    bombplacetimer++;
                                    if (bombplacetimer >= bombplacedelay)
                                    {
                                        if (placedbombs < maxbombcount)
                                        {
                                            bombplacetimer = 0;

                                            // Each bomb is a 32x32 FireExplosion centered on the
                                            // player's center as it is at the moment of placement,
                                            // which the -16,-16 offset achieves.
                                            FireExplosion fdze = new FireExplosion(Player.worldCollider.getCenter - new Vector2(16, 16), 32, 32, 999f, true);
                                            RoomManager.instance.currentRoom.AddExtraEnemy(fdze);
                                            placedbombs++;

                                            if (placedbombs == maxbombcount)
                                            {
                                                attackProcessor.EndAttack();
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    case "icecast1":
                        {
                            if (attackProcessor.frames == 1)
                                attackProcessor.QueueSubloop(Animator.currentAnim.GetTimeToFrame(5) + 2, Animator.currentAnim.GetTimeToFrame(7) - 1);
                            // From animation frame 4, launches one ice projectile whenever the
                            // animation's elapsed duration is a multiple of 8.
                            if (Animator.GetFrameIndex >= 4 && Animator.GetDurationNow() % (2 * 4) == 0)
                            {
                                CastProjectiles(0);
                            }
                            break;
                        }
                    case "poisoncast1":
                        {
                            if (Animator.GetFrameIndex == 3 && !farted)
                            {
                                // The cloud is placed 44 units right of the top center when the
                                // boss faces right. When it faces left, it is placed left of that
                                // point by 44 plus the collider width, less 8.
                                PoisonCloud toxic = new PoisonCloud(worldCollider.getTopCenter + new Vector2(facingRight ? 44 : -(44 + worldCollider.getWidth) + 8, -6), 16, 16, 999f, facingRight, true);
                                RoomManager.instance.currentRoom.AddExtraEnemy(toxic);
                                farted = true;
                            }
                            break;
                        }
                    case "firecast2":
                        {
                            // Runs entirely within one update and then ends the attack. It places
                            // three CrossExplosions at random points 5 to 12.5 HorzCoord from the
                            // player, each one staggered 70 more frames in delay.
                            for (int i = 0; i < 3; i++)
                            {
                                Vector2 pos = Vector2.Zero;
                                // Tries up to 100 points for an 8x8 box that touches neither
                                // ground nor slope. Vector2.Zero marks a failed search, and that
                                // explosion is skipped.
                                for (int j = 0; j < 100; j++)
                                {
                                    pos = Player.worldCollider.getCenter + RNG.UnitCircle() * RNG.GetF(5f * Coord.HorzCoord, Coord.HorzCoord * 12.5f);
                                    Rect tryy = new Rect(pos - new Vector2(4, 4), pos + new Vector2(4, 4), 0);
                                    if (!Collision.CollisionWithGround(tryy, Vector2.Zero) && !Collision.CollisionWithSlope(tryy))
                                        break;
                                    else pos = Vector2.Zero;
                                }
                                if (pos != Vector2.Zero)
                                {
                                    CrossExplosion exp = new CrossExplosion(pos, Coord.Second * 2 + i * 70, 90, 4, RNG.GetF(-.1f, .1f));
                                    RoomManager.instance.currentRoom.AddExtraGameObject(exp);
                                }
                                else Console.WriteLine("INVALID FIREBALL LOC");
                            }
                            attackProcessor.EndAttack();
                            break;
                        }
                    case "railgun":
                        {
                            if (attackProcessor.frames == 1)
                                attackProcessor.QueueSubloop(Animator.currentAnim.GetTimeToFrame(5) + 2, Animator.currentAnim.GetTimeToFrame(7) - 1, t_till_railgun + 20);
                            // Fires once the charge has gone below zero and the animation is at
                            // frame 2 or later. Setting -1 keeps the countdown negative afterward.
                            if (Animator.GetFrameIndex >= 2 && t_till_railgun < 0)
                            {
                                FireRailGun();
                                attackProcessor.EndAttack(true);
                                t_till_railgun = -1;
                            }
                            else
                            {
                                railgun_tracing = true;
                                t_till_railgun--;

                                Vector2 closest = Vector2.Zero, player = Player.worldCollider.getCenter;
                                // Clips the aim line at the nearest room rect lying between the
                                // shoot point and the player. Rects tagged Data 15 are ignored.
                                foreach (Rect r in RoomManager.instance.currentRoom.roomWorldRects)
                                {
                                    if (r.Data != 15)
                                    {
                                        if (FunctionDump.RaycastAgainstRect(r, railgun_shootpos, Player.worldCollider.getCenter, out closest))
                                        {
                                            if ((closest - railgun_shootpos).Length() < (player - railgun_shootpos).Length())
                                                player = closest;
                                        }
                                    }
                                }
                                Vector2 valu = player - railgun_shootpos;
                                float le = valu.Length();
                                valu.Normalize();
                                railgun_trace_end = railgun_shootpos + valu * le;
                                if (t % 2 == 0)
                                    for (float i = le -= RNG.GetF(0, 20); i > 2; i -= RNG.GetF(6f, 40f))
                                    {
                                        SimpleParticleSystem.CreateSimpleParticle(ContentBank.instance.pixel, new Color(Color.Red, RNG.GetF(.75f,1f)),
                                            railgun_shootpos + valu * i + RNG.UnitCircle() * RNG.GetF(0, Coord.HorzCoord / 4), RNG.UnitCircle() * RNG.GetF(0, .1f), 30, 10);
                                    }
                            }

                            break;
                        }
                    case "summon1":
                        {

                            // From animation frame 1, adds an eye every 14 units of animation
                            // duration, placed 32 to 96 units from the boss's center.
                            if (Animator.GetFrameIndex >= 1 && Animator.GetDurationNow() % (2 * 7) == 0)
                            {
                                RoomManager.instance.currentRoom.AddExtraEnemy(new EnemyEvilEye(worldCollider.getCenter - RNG.UnitCircle() * RNG.GetF(32, 32 * 3), 20, 20, 1f, facingRight));
                            }
                            break;
                        }
                }

            }
        }

        /// <summary>
        /// Fires the beam from the current shoot point toward the player's center. The beam stops
        /// at the nearest room rect, ignoring Data 15, or reaches 100000 units if none is hit.
        /// Every creature in the room whose Data 1 hitbox the beam crosses takes an unblockable
        /// Pierce hit. Then the impact line, the flash, the sound and the shake are set up.
        /// </summary>
        public void FireRailGun()
        {
            RoomManager.instance.currentRoom.AddExtraGameObject(new EFF_screen_flash(10, 10, Color.White));
            Vector2 railgun_shootpos, closest, contact;
            float len = 100000, blen;
            // The local shadows the field. railgun_old_shootpos keeps the firing point for Draw's
            // fading beam.
            railgun_old_shootpos = railgun_shootpos = this.railgun_shootpos;
            closest = Player.worldCollider.getCenter - this.railgun_shootpos;
            blen = 100000;
            closest.Normalize();

            foreach (Rect r in RoomManager.instance.currentRoom.roomWorldRects)
            {
                contact = Vector2.Zero;
                if (r.Data != 15)
                {
                    // Each rect is tested against a ray 100000 units long, and the shortest
                    // contact distance becomes the beam's length.
                    if (FunctionDump.RaycastAgainstRect(r, railgun_shootpos, railgun_shootpos + closest * blen, out contact))
                    {
                        if ((contact - railgun_shootpos).Length() < len)
                            len = (contact - railgun_shootpos).Length();
                    }
                }
            }
            foreach (Creature c in RoomManager.CurrentCreatures())
                foreach (Rect hb in c.Hitboxes.FindAll(hb => hb.Data == 1))
                {

                    // The test segment stops at the wall, so creatures behind it are not hit.
                    bool hit = FunctionDump.RaycastAgainstRect(hb, railgun_shootpos, railgun_shootpos + closest * len, out contact);
                    if (hit)
                    {
                        // Knockback points right when the beam travels right (closest.X > 0).
                        c.FudgeHit(8, Coord.Second / 2, Coord.Second / 2, AttackElement.Pierce, 1, contact, closest.X > 0, Coord.Second / 2, Coord.Second / 3, AFlag.unblockable);
                    }
                }

            railgun_impact = railgun_impact_max;
            railgun_line = railgun_shootpos + closest * len;

            RoomManager.instance.currentRoom.AddExtraGameObject(new EFF_expanding_circle
                (railgun_shootpos + closest * len, .02f, Coord.Second / 3));

            AudioManager.PlaySound("Explosion1");
            Camera.ShakeCamera(3, .075f);

            // Places a stretched circle every 80 units along the beam. The rotation -atan2(x, y) +
            // π/2 gives the beam's own angle; for a beam along +x, atan2(1, 0) = π/2, so the
            // rotation is 0.
            for (float steps = 80f; steps < len; steps += 80f)
            {
                Console.WriteLine("pos" + (railgun_shootpos + closest * steps));
                RoomManager.instance.currentRoom.AddExtraGameObject(new LanneRia.GameObjects.EFF_expanding_circle
                    (railgun_shootpos + closest * steps, .01f, (int)(1.5f * Coord.Second),
                    new Vector2(.3f, 1), (float)(-Math.Atan2(closest.X, closest.Y) + Math.PI / 2)));
            }
        }





        /// <summary>
        /// Only type 0 (PROJTYPE_ICE) does anything. It spawns an ice projectile 8 to 32 units from
        /// the boss's center. The last argument is true when the player is to the right of the
        /// boss.
        /// </summary>
        private void CastProjectiles(int typeofproj)
        {
            if (typeofproj == 0)
            {
                IceProjectile ox = new IceProjectile(worldCollider.getCenter - RNG.UnitCircle() * RNG.GetF(8, 32), 32, 32, 999f, ((Position - Player.Position).X < 0));
                if (!facingRight) ox.Position.X -= 16;
                RoomManager.instance.currentRoom.AddExtraEnemy(ox);
            }
        }
        #endregion attacks

        #region tele
        /// <summary>
        /// Timeline measured in teletimer: at Second/6 a marker appears at the old position, at
        /// 0.75 s a marker appears at the destination along with a sound, and after 1.5 s the boss
        /// jumps there, turns toward the player and clears teleport. teletimer advances only while
        /// teleport is true.
        /// </summary>
        private void TeleportMove()
        {
            if (teleport)
            {
                if (teletimer == (int)(Coord.Second / 6))
                {
                    SetTeleMarkers(false);
                }
                if (teletimer == (int)(Coord.Second * .75))
                {
                    SetTeleMarkers(true);
                    Console.WriteLine("TELEMARKERS GO");
                    AudioManager.PlaySound("MageTeleport");
                }
                if (teletimer > (int)(Coord.Second * 1.5f) && !teleported)
                {
                    // Both the position and oldPosition are set to the destination.
                    Position = oldPosition = teleDest;
                    timeBetweenActionsTimer = timeBetweenActions;
                    teleported = true;
                    teleport = false;


                    facingRight = PlayerIsOnRightSide();

                    // Landing on the player hits them for 5 Curse damage at the landing point,
                    // with a random knockback side.
                    if (Collision.CollisionAgainstListOfRects(worldCollider, Player.Hitboxes.FindAll(r => r.Data == 1)))
                    {
                        Player.FudgeHit(5, Coord.Second / 6, 50, AttackElement.Curse, 0,
                            teleDest, RNG.Coinflip(), 0, 10, AFlag.empty);
                    }
                }
                teletimer++;
            }
        }
        #endregion tele

        #region animation
        /// <summary>
        /// Whenever the boss is alive and no animation is playing, idle restarts. This is how the
        /// boss returns to idle after each cast.
        /// </summary>
        protected override void HandleAnimStates()
        {
            if (stateGen == CreatureStateGen.alive && !Animator.playing
                )
            {
                Animator.SetAnimation(idleAnim, true, true);
            }
        }

        #endregion animation

        #region randomjunk

        /// <summary>
        /// Destination picked by StartTeleport. Init sets it to zero.
        /// </summary>
        Vector2 teleDest;

        /// <summary>
        /// Holds one of the ELE_ constants below, or -1 once the afterglow has ended. It picks the
        /// afterglow tint in UpdateAI.
        /// </summary>
        int elemental_effect = 0;
        int elemental_effect_timer = 0;
        /// <summary>
        /// Length of the afterglow in updates, and the baseline for the jiggle distance.
        /// </summary>
        int elemental_effect_timer_max = 30;
        private const int 
            ELE_ICE = 0,
            ELE_FIRE = 1,
            ELE_POIS = 2,
            ELE_IRON = 3,
            ELE_DARK = 4;
        private const int PROJTYPE_ICE = 0;

        VeilOfBlades vBlades;
        #endregion randomjunk

        #region drawing

        /// <summary>
        /// Draws the eye at the Data 9 hitbox, with a pupil that looks toward the player, then the
        /// body, the blade veil and the railgun lines.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            Vector2 betterperson = Vector2.Zero;
            if (Hitboxes.Exists(b => b.Data == 9))
                betterperson = Hitboxes.Find(b => b.Data == 9).getCenter;
            drawZ = 0.4f;

            #region draw eye
            if (betterperson != Vector2.Zero)
            {
                Vector2 player_framed = Player.worldCollider.getCenter - betterperson;
                float distToPlay = distToPlayer;
                // The pupil's offset grows with distance up to 16 HorzCoord. A player 8 HorzCoord
                // away gives 0.5, so the pupil shifts 3.5 pixels toward them.
                distToPlay = FunctionDump.Clamp(0, distToPlay / (16 * Coord.HorzCoord), 1);

                player_framed.Normalize();
                // The -(9, 8) offset centers the 18x16 eye on the hitbox center. Its depth of 0.39
                // places it just beneath the pupil at 0.395.
                spriteBatch.Draw(eyeb, betterperson - new Vector2(9, 8), new Rectangle(18 * 0, 16 * 0, 18, 16), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.39f);
                spriteBatch.Draw(eyeb, betterperson - new Vector2(4, 2) + player_framed * distToPlay * 7f, new Rectangle(8 * 0, 18, 8, 8), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.395f);
            }
            #endregion draw eye

            base.Draw(spriteBatch);
            vBlades.Draw(spriteBatch);

            #region rail
            if (stateGen == CreatureStateGen.alive)
            {
                if (railgun_tracing)
                {
                    // While charging, draws a random number of jittered red aim lines, the nth one
                    // at alpha 1/n. They are drawn only when t % 4 is 0 or 3, so they flicker.
                    for (float Trace_lines = RNG.GetI(1, 4); Trace_lines > 0; Trace_lines--)
                    {
                        if (t % 4 == 0 || (t + 1) % 4 == 0)
                            Debug.DrawLine(spriteBatch, new Color(Color.Red, 1f / (Trace_lines)), railgun_shootpos + RNG.UnitCircle() * 2, railgun_trace_end + RNG.UnitCircle() * 2, RNG.Coinflip() ? 2 : 1);
                    }
                }
                else
                {
                    if (railgun_impact > 0)
                    {
                        // The fade factor is railgun_impact / 20, capped at 1. At an impact of 10,
                        // for example, the beam is drawn at half alpha with a width of 0.4.
                        float power = FunctionDump.Clamp(0, railgun_impact / (float)(railgun_impact_max / 2), 1);
                        Debug.DrawLine(spriteBatch, new Color(Color.White, power), railgun_old_shootpos, railgun_line, 0.8f * power);
                    }
                }
            }
            #endregion rail
        }

        #endregion drawing
        public static void Poke() { }
    }
}
