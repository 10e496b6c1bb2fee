/*
 * Runs a two-phase final boss fight: a ranged caster phase, a transformation that refills health,
 * a melee phase, and then a scripted death. On each update, UpdateAI handles the trigger, intro,
 * dialogue and death scripting, and counts down dec_timer1. Once that timer drops below zero,
 * Go2It picks the next move, and HandlePatterns then steps every live entry of atkDict. Each move
 * is a static Func_ callback that AttackPattern drives through initialize, update and ended
 * states; it returns true when finished. Many moves launch shared static Attack objects through
 * attackProcessor, and AttackMoves adds their per-frame movement.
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
    /// <summary>
    /// Per-fight state lives in instance fields. Animations, Attack objects and beam textures are
    /// static and filled lazily, so every construction and Reset reuses them once loaded.
    /// </summary>
    public class EnemyBossFinal : Enemy
    {
        //misc
        public static bool thunderFlash;
        /// <summary>
        /// Destination flags chosen by Func_Tele1 when a teleport starts and read halfway through
        /// the teleport animation to place the boss.
        /// </summary>
        Teleport telespots = Teleport.center;
        /// <summary>
        /// Beam origin. It starts at the collider centre, UpdateAI moves it to the centre of any
        /// hitbox whose Data is 9, and Func_BeamAttack fires the beam from it.
        /// </summary>
        public Vector2 bPos;

        //false teleport props
        bool goTeleport; bool teleporting;

        /// <summary>
        /// jumpOvers counts net phase-2 turns toward the player: it goes up on a turn and down on
        /// any other pick, and above 3 it sets enrage. dashFailure is set when a tackle or grab is
        /// cut short near an arena edge, and it biases the next phase-2 pick toward the beam.
        /// </summary>
        int jumpOvers; public bool dashFailure; public bool enrage;

        /// <summary>
        /// While above zero, HandleAnimStates leaves the current animation alone; it is zeroed in
        /// Init and Reset.
        /// </summary>
        int vulnerableTime;
        /// <summary>
        /// Step in the phase-1 cycle: 0 picks an opening attack, 1 picks a different follow-up, and
        /// any other value picks a teleport and wraps back to 0.
        /// </summary>
        int attackstep;

        /// <summary>
        /// False until the player comes close. While false, UpdateAI only checks the trigger, and
        /// the value is also copied into GameManager.lockedRoom every update.
        /// </summary>
        bool triggered;
        bool attacking;

        int inc_timer1;
        int inc_timer2;
        /// <summary>
        /// Counts picks in Go2It; during phase 6 it counts transformation frames, which drive
        /// healing and the end of the transformation.
        /// </summary>
        int inc_timer3;
        /// <summary>
        /// Countdown to the next pick. UpdateAI lowers it by one per frame without hit-stop or
        /// stun, Go2It acts only when it is negative, and HandlePatterns refills it with fatigue
        /// while any pattern is running.
        /// </summary>
        int dec_timer1;

        /// <summary>
        /// 1 for the caster form, 6 while transforming, 2 for the melee form. The value 6 matches
        /// TRANS_PHASE, but the checks compare against the literal.
        /// </summary>
        public int phase;
        bool bool1, bool2, bool3;

        /// <summary>
        /// Phase-2 pick, using the attack ids below; ATK2_NONE (-1) means nothing has been chosen
        /// yet this round.
        /// </summary>
        int attack_pick;

        //animations
        #region anims
        static Animation idleAnim, teleAnim, orbAnim, beamAnim, burstAnim,
            vertAnim, resoAnim, beamShaft, beamShaft2;

        static Animation idleAnim2, leapAnim2, meleeAnim2, tackleAnim2, teleAnim2,
            grappleAnim2, uppercutAnim2, groundpoundAnim2, beamAnim2, bflipAnim2, vertAnim2;

        static Animation dashB, dashF, animTurn;

        static Animation deathAnim, transAnim;
        #endregion

        #region attack_id_defs
        /// <summary>
        /// These ids are the keys into atkDict. Several of the constants are also used elsewhere
        /// purely for their numbers: ATK2_MELEE as 10, MISC_DASH as 12 and MISC_TURN as 13 appear
        /// in frame indices, speeds, counts and hit-stop values.
        /// </summary>
        const int ATK1_NONE = -1;
        const int ATK1_ORBS = 0;
        const int ATK1_BEAM = 1;
        const int ATK1_BURST = 2;
        const int ATK1_PILLARS = 3;
        const int ATK1_RESO = 4;
        //phase2
        const int ATK2_NONE = -1;
        const int ATK2_GRAB = 5;
        const int ATK2_TACKLE = 6;
        const int ATK2_GRAPPLE = 7;
        const int ATK2_UPPERCUT = 8;
        const int ATK2_LEAP = 9;
        const int ATK2_MELEE = 10;

        /// <summary>
        /// The teleport is used only by phase 1's cycle; dash and turn are phase-2 movement picks
        /// rather than damaging attacks.
        /// </summary>
        const int ATK_TELE = 11;

        const int MISC_DASH = 12;
        const int MISC_TURN = 13;


        /// <summary>
        /// Same value as the transformation phase number that Go2It and UpdateAI test with the
        /// literal 6.
        /// </summary>
        const int TRANS_PHASE = 6;
        #endregion

        //attacks
        #region attack_defs
        #region part1
        Beam beam;
        /// <summary>
        /// UpdateAI sets this to 0 on every update that gets past the battle start delay.
        /// </summary>
        int beamState;
        int beamFrame;

        /// <summary>
        /// Base sprites drawn at the beam's source, beamBase for phase 1 and beamBase2 for phase 2.
        /// Init fetches them from ContentBank once, and UpdateAI swaps between them by phase.
        /// </summary>
        static Texture2D beamBase, beamBase2;

        #endregion
        #region part2
        const int _fb_beam_w = 243;
        const int _fb_beam_h = 44;

        const int max_dash_dur = 180;
        /// <summary>
        /// Check_Dash_Termination adds one on each call made outside hit-stop and stun.
        /// </summary>
        int dash_dur;
        /// <summary>
        /// Set true while a tackle or grab runs away from the arena edges, and false on the frame
        /// one is ended there.
        /// </summary>
        bool dash_succeed;

        /// <summary>
        /// X target for Func_DashAround. Go2It draws it on every phase-2 pick, between 100 and the
        /// room width minus 100, and the dash also clamps it into the room.
        /// </summary>
        int minidash_dest;

        int followup_attack;

        #endregion
        #endregion

        /// <summary>
        /// Delegates to Init, which overrides the hp argument and always starts the boss at 100 HP.
        /// </summary>
        public EnemyBossFinal ( Vector2 position, int width, int height, float hp = 5f, bool faceRight = true )
        {
            Init(position, width, height, hp, faceRight);
        }


        #region var inits
        /// <summary>
        /// Builds each phase-2 and beam Attack only while it is still null; these are static, so
        /// every boss instance shares them. The attackSet table, however, is rebuilt on each call.
        /// This must run after InitAnims, because each attack stores an animation and derives its
        /// multi-hit frames from that animation's duration.
        /// </summary>
        private void InitAttacks()
        {
            #region beam init

            // beamAtk (phase 1) and beamAtk2 (phase 2) differ only in their animation. Each hits
            // three times spread over its animation through GetMultiHits, is unblockable, and has
            // HyperArmour 9999.
            if(beamAtk == null)
            {
                beamAtk = new Attack();
                beamAtk.Damage = 0.6f;
                beamAtk.PushOnFrame = 0;
                beamAtk.EnemyPush = new Vector2(2f, -2f);
                beamAtk.CharPush = 0;
                beamAtk.Anim = beamAnim;
                beamAtk.StunValue = 5;
                beamAtk.InvicibilityFrames = 0;
                beamAtk.HyperArmour = 9999f;
                beamAtk.Extend_OnHit = (a, d, x) =>
                {
                    // Knockback follows the attacker's facing: +3 on X when the boss faces right,
                    // -3 otherwise, with -2 on Y in both cases.
                    d.QueueKnockback(new Vector2(a.facingRight ? 3f : -3f, -2f));
                };
                beamAtk.Multihit = FunctionDump.GetMultiHits(beamAnim.GetDuration(), 3);
                beamAtk.AFlags = AFlag.unblockable | AFlag.no_blood;
                beamAtk.HitsparkID = 4;
            }
            if (beamAtk2 == null)
            {
                beamAtk2 = new Attack();
                beamAtk2.Damage = 0.6f;
                beamAtk2.PushOnFrame = 0;
                beamAtk2.EnemyPush = new Vector2(2f, -2f);
                beamAtk2.CharPush = 0;
                beamAtk2.Anim = beamAnim2;
                beamAtk2.StunValue = 5;
                beamAtk2.InvicibilityFrames = 0;
                beamAtk2.HyperArmour = 9999f;
                beamAtk2.Extend_OnHit = (a, d, x) =>
                {
                    d.QueueKnockback(new Vector2(a.facingRight ? 3f : -3f, -2f));
                };
                beamAtk2.Multihit = FunctionDump.GetMultiHits(beamAnim2.GetDuration(), 3);
                beamAtk2.AFlags = AFlag.unblockable | AFlag.no_blood;
                beamAtk2.HitsparkID = 4;
            }
            #endregion
            #region melee init

            if(meleeAtk == null)
            {
                meleeAtk = new Attack();
                meleeAtk.Damage = 4f;
                meleeAtk.Anim = meleeAnim2;
                // PushOnFrame here, and on most phase-2 attacks below, takes the value of
                // ATK2_MELEE, which is 10.
                meleeAtk.PushOnFrame = ATK2_MELEE;
                meleeAtk.Name = "melee";
                meleeAtk.EnemyPush = new Vector2(1f, 0f);
                meleeAtk.CharPush = 10f;
                meleeAtk.StunValue = 20;
                meleeAtk.InvicibilityFrames = 0;
                meleeAtk.HyperArmour = 6f;
                meleeAtk.Extend_OnHit = (a, d, x) =>
                {
                    // Pushes the target 5 pixels along the boss's facing and 2 up; HitStopNum of
                    // 20 makes this the heaviest-pausing hit.
                    d.QueueKnockback(new Vector2(a.facingRight ? 5f : -5f, -2f));
                };
                meleeAtk.HitStopNum = 20;
                meleeAtk.HitsparkID = 3;
            }
            #endregion
            #region uppercut init

            if(uppercutAtk == null)
            {
                uppercutAtk = new Attack();
                uppercutAtk.Damage = 0.4f;
                uppercutAtk.Anim = uppercutAnim2;
                uppercutAtk.PushOnFrame = ATK2_MELEE;
                uppercutAtk.Name = "uppercut";
                uppercutAtk.EnemyPush = new Vector2(0f, 0f);
                uppercutAtk.Extend_OnHit = (a, d, x) => 
                {
                    d.QueueKnockback(new Vector2(a.facingRight ? 0.3f : -0.3f, -4f));
                    // Besides a mostly vertical (±0.3, -4) knockback, the target gets
                    // ignoreGravity set to 10, the value of ATK2_MELEE.
                    d.ignoreGravity = ATK2_MELEE;
                };
                uppercutAtk.CharPush = 0;
                uppercutAtk.StunValue = 20;
                uppercutAtk.AFlags = AFlag.uninterruptable;
                uppercutAtk.InvicibilityFrames = 0;
                uppercutAtk.HyperArmour = 9999f;
                // Five hits are spread across the uppercut animation, and the attack is flagged
                // uninterruptable.
                uppercutAtk.Multihit = FunctionDump.GetMultiHits(uppercutAnim2.GetDuration(), 5);
                uppercutAtk.HitStopNum = ATK2_MELEE;
                uppercutAtk.HitsparkID = 1;
            }
            #endregion
            #region groundpound init

            if(groundpoundAtk == null)
            {
                groundpoundAtk = new Attack();
                groundpoundAtk.Damage = 4f;
                groundpoundAtk.Anim = groundpoundAnim2;
                groundpoundAtk.PushOnFrame = ATK2_MELEE;
                groundpoundAtk.Name = "groundPound";
                groundpoundAtk.EnemyPush = new Vector2(0f, 0f);
                groundpoundAtk.Extend_OnHit = (a, d, x) =>
                {
                    // The knock direction depends on the boss's own vertical velocity: when
                    // falling or still (Y >= 0) the target is launched with -4 on Y, and when
                    // rising it gets +4.
                    if (a.Velocity.Y >= 0)
                        d.QueueKnockback(new Vector2(a.facingRight ? 0.3f : -0.3f, -4f));
                    else
                        d.QueueKnockback(new Vector2(a.facingRight ? 0.3f : -0.3f, 4f));
                };
                groundpoundAtk.CharPush = 0;
                groundpoundAtk.StunValue = 20;
                groundpoundAtk.InvicibilityFrames = 0;
                groundpoundAtk.HyperArmour = 9999f;
                groundpoundAtk.Multihit = FunctionDump.GetMultiHits(groundpoundAnim2.GetDuration(), 5);
                groundpoundAtk.HitStopNum = 0;
                groundpoundAtk.HitsparkID = 1;
            }
            #endregion
            #region tackle init

            if(tackleAtk == null)
            {
                tackleAtk = new Attack();
                tackleAtk.Damage = 4f;
                tackleAtk.Anim = tackleAnim2;
                tackleAtk.PushOnFrame = ATK2_MELEE;
                tackleAtk.Name = "tackle";
                tackleAtk.CharPush = 0;
                tackleAtk.StunValue = 20;
                // 45 invincibility frames, and 10 hits (ATK2_MELEE) spread across the tackle
                // animation.
                tackleAtk.InvicibilityFrames = 45;
                tackleAtk.HyperArmour = 9999f;
                tackleAtk.Multihit = FunctionDump.GetMultiHits(tackleAnim2.GetDuration(), ATK2_MELEE);
                tackleAtk.HitStopNum = ATK2_MELEE;
                tackleAtk.HitsparkID = 1;

                // Instead of knockback, the hit launches the target with (3, -8) through
                // MakeEnemyFly and shakes the camera on every hit.
                tackleAtk.EnemyPush = new Vector2(3f, -8f);
                tackleAtk.MakeEnemyFly = true;
                tackleAtk.Extend_OnHit = (a, d, x) => { Camera.ShakeCamera(4f, 0.1f); };
            }
            #endregion
            #region leap init

            if(leapAtk == null)
            {
                leapAtk = new Attack();
                leapAtk.Damage = 4f;
                leapAtk.Anim = leapAnim2;
                leapAtk.PushOnFrame = ATK2_MELEE;
                leapAtk.Name = "leapatk";
                leapAtk.EnemyPush = new Vector2(3f, -5f);
                leapAtk.MakeEnemyFly = true;
                leapAtk.CharPush = 0;
                leapAtk.StunValue = 20;
                leapAtk.InvicibilityFrames = 0;
                leapAtk.HyperArmour = 9999f;
                // The multi-hit count is the value of MISC_DASH, which is 12.
                leapAtk.Multihit = FunctionDump.GetMultiHits(leapAnim2.GetDuration(), MISC_DASH);
                leapAtk.HitStopNum = ATK2_MELEE;
                leapAtk.HitsparkID = 1;
            }
            #endregion
            #region grab init

            if(grabAtk == null)
            {
                grabAtk = new Attack();
                grabAtk.Damage = 2f;
                grabAtk.Anim = grappleAnim2;
                grabAtk.PushOnFrame = ATK2_MELEE;
                grabAtk.Name = "grabatk";
                grabAtk.EnemyPush = new Vector2(0f, 0f);
                // Holds the target for 50 frames. Only when the grapple ends does
                // Extend_OnGrappleEnd deal an extra electric FudgeHit at the target's position and
                // throw it at (±3, -6) along the boss's facing.
                grabAtk.GrappleDuration = 50;
                grabAtk.CharPush = 0;
                grabAtk.Extend_OnGrappleEnd = (a, d, x) =>
                {
                    d.FudgeHit(7, 30, 60, AttackElement.Electricity, 4, d.Position, a.facingRight, 0, 0, AFlag.no_blood);
                    d.QueueKnockback(new Vector2(a.facingRight ? 3f : -3f, -6f));
                };
                grabAtk.StunValue = 20;
                grabAtk.InvicibilityFrames = 0;
                grabAtk.HyperArmour = 9999f;
                grabAtk.HitStopNum = 0;
                grabAtk.HitsparkID = 1;
            }
            #endregion

            // Attack sets in _AttackSet argument order: teleport fatigue, first attack, delay,
            // follow-up attack, burst permission, excluded teleport spots, fatigue. The column
            // note labels the first four. Row 0 is empty, using -1 for both attacks. Func_Tele1
            // reads excluded spots from cAtkSet, not from this table directly.
            attackSet = new _AttackSet[]
            {
                                                    //telefatigue  #1    delay  #2
                new _AttackSet(ATK1_NONE, ATK1_NONE, -1, ATK1_NONE, false, Teleport.none, 120),
                new _AttackSet(120, ATK1_RESO, 90, ATK1_PILLARS, true, Teleport.none, 70),
                new _AttackSet(120, ATK1_RESO, 20, ATK1_ORBS, true, Teleport.none, 120),
                new _AttackSet(120, ATK1_ORBS, 90, ATK1_BEAM, true, Teleport.left2 | Teleport.right2, 60),
                new _AttackSet(120, ATK1_BEAM, 90, ATK1_PILLARS, true, Teleport.none, 120),
                new _AttackSet(120, ATK1_PILLARS, 70, ATK1_BEAM, true, Teleport.none, 30),
                new _AttackSet(120, ATK1_PILLARS, 0, ATK1_ORBS, true, Teleport.none, 120),
                new _AttackSet(120, ATK1_ORBS, 10, ATK1_ORBS, true, Teleport.none, 120),
            };

    }
    /// <summary>
    /// Loads each static animation from the final-boss content folder only when it is still null,
    /// so later calls do nothing. Must run before InitAttacks, which reads several of these
    /// animations.
    /// </summary>
    private void InitAnims()
        {
            if (idleAnim == null)
                idleAnim = Animation.Load("fboss_idle.xml", "Content//Textures//Enemy//FinalBoss//");
            if (teleAnim == null)
                teleAnim = Animation.Load("fboss_teleport.xml", "Content//Textures//Enemy//FinalBoss//");
            if (orbAnim == null)
                orbAnim = Animation.Load("fboss_orbcast.xml", "Content//Textures//Enemy//FinalBoss//");
            if (beamAnim == null)
                beamAnim = Animation.Load("fboss_beamcast.xml", "Content//Textures//Enemy//FinalBoss//");
            if (burstAnim == null)
                burstAnim = Animation.Load("fboss_burst.xml", "Content//Textures//Enemy//FinalBoss//");
            if (vertAnim == null)
                vertAnim = Animation.Load("fboss_verticalcast.xml", "Content//Textures//Enemy//FinalBoss//");
            if (vertAnim2 == null)
                vertAnim2 = Animation.Load("fb_phase2_vert.xml", "Content//Textures//Enemy//FinalBoss//");

            if (resoAnim == null)
                resoAnim = Animation.Load("fboss_resonantcast.xml", "Content//Textures//Enemy//FinalBoss//");

            if (idleAnim2 == null)
                idleAnim2 = Animation.Load("fb_phase2_idle.xml", "Content//Textures//Enemy//FinalBoss//");
            if (leapAnim2 == null)
                leapAnim2 = Animation.Load("fb_phase2_leapatk.xml", "Content//Textures//Enemy//FinalBoss//");
            if (meleeAnim2 == null)
                meleeAnim2 = Animation.Load("fb_phase2_melee.xml", "Content//Textures//Enemy//FinalBoss//");
            if (tackleAnim2 == null)
                tackleAnim2 = Animation.Load("fb_phase2_tackle.xml", "Content//Textures//Enemy//FinalBoss//");
            if (teleAnim2 == null)
                teleAnim2 = Animation.Load("fb_phase2_teleport.xml", "Content//Textures//Enemy//FinalBoss//");
            if (grappleAnim2 == null)
                grappleAnim2 = Animation.Load("fb_phase2_grapple.xml", "Content//Textures//Enemy//FinalBoss//");
            if (uppercutAnim2 == null)
                uppercutAnim2 = Animation.Load("fb_phase2_uppercut.xml", "Content//Textures//Enemy//FinalBoss//");
            if (groundpoundAnim2 == null)
                groundpoundAnim2 = Animation.Load("fb_phase2_groundpound.xml", "Content//Textures//Enemy//FinalBoss//");
            if (beamAnim2 == null)
                beamAnim2 = Animation.Load("fb_phase2_beam.xml", "Content//Textures//Enemy//FinalBoss//");
            if (bflipAnim2 == null)
                bflipAnim2 = Animation.Load("fb_phase2_jump.xml", "Content//Textures//Enemy//FinalBoss//");

            if (dashB == null)
                dashB = Animation.Load("fb_phase2_dashb.xml", "Content//Textures//Enemy//FinalBoss//");
            if (dashF == null)
                dashF = Animation.Load("fb_phase2_dashf.xml", "Content//Textures//Enemy//FinalBoss//");
            if (animTurn == null)
                animTurn = Animation.Load("fb_phase2_turn.xml", "Content//Textures//Enemy//FinalBoss//");

            if (deathAnim == null)
                deathAnim = Animation.Load("fb_phase2_death.xml", "Content//Textures//Enemy//FinalBoss//");

            if (transAnim == null)
                transAnim = Animation.Load("fb_phase_change.xml", "Content//Textures//Enemy//FinalBoss//");

            // beamShaft and beamShaft2 are the beam body animations; UpdateAI assigns one of them
            // to beam.shaftAnim on every frame according to phase.
            if (beamShaft == null)
                beamShaft = Animation.Load("fboss_beam.xml", "Content//Textures//Enemy//FinalBoss//");
            if (beamShaft2 == null)
                beamShaft2 = Animation.Load("fb_beam2.xml", "Content//Textures//Enemy//FinalBoss//");
        }

        /// <summary>
        /// Sets the boss up from scratch: loads shared assets, builds a fresh Beam, then sets
        /// identity, physics, stun limits, after-images and AI state. The hp parameter is ignored
        /// because HP is forced to 100. dec_timer1 starts at 120, so once triggered the first pick
        /// waits about that many unstunned frames.
        /// </summary>
        public override void Init ( Vector2 position, int width, int height, float hp = 1f, bool faceRight = true )
        {
            #region init stuffs
            InitAnims();
            InitAttacks();

            if(beamBase == null)
                beamBase = ContentBank.instance.GetTexture("Textures//Enemy//FinalBoss//fboss_beambase");
            if(beamBase2 == null)
                beamBase2 = ContentBank.instance.GetTexture("Textures//Enemy//FinalBoss//fboss_p2_beambase");
            
            // Gives the beam its phase-1 base frames at creation. UpdateAI later replaces beamBase
            // and shaftAnim on every frame according to phase, so these values only matter until
            // the first update.
            beam = new Beam(beamShaft, new QuickAnimData(beamBase, 28, 43, 0, 0, -1, 4), default(QuickAnimData))
            {
                damage = 0.3f,
                invisframes = 8,
                knock = new Vector2(2f, -1f),
                hspark = 2
            };
            beam.speed = -1f;

            

            Name = "FinaruBoss";
            type = CreatureType.boss;
            gameobjType = GOType.monster;
            invulnerableToFriendlyFire = true;
            forceUpdate = true;
            collisions.Reset();
            triggered = false;
            Width = width;
            Height = height;
            asploded = false;
            alwaysUpdateAI = true;
            Position = position;
            startingPosition = Position;
            // The chained assignment sets HP, startingHP and the hp parameter all to 100.
            HP = startingHP = hp = 100f;
            drawHP = false;
            facingRight =
                startFacingRight = faceRight;
            speed = 0.5f;
            Weight = 40f;
            // A very large vanish time keeps the dead-state fade in Draw at full opacity; the
            // death script's TrueDie handles the exit.
            deathvanishTime = dvanishTimeMax = 99999;
            inc_timer1 = inc_timer2 = inc_timer3 = dec_timer1 = 0;
            attack_pick = 0;
            
            phase = 1;
            

            
            playerFollowTime = 99999f;
            // Uses the collider width as it stands at this point, scaled by 1.5.
            attackDistance = worldCollider.getWidth * 1.5f;
            drawColor = Color.White;
            stunResistance = 0;
            stunThreshold = 20;
            stunCap = 120;
            minHurt = 10;

            telespots = Teleport.center;
            goTeleport = false;
            teleporting = false;

            attacking = false;


            vulnerableTime = 0;
            // Cached so the pattern callbacks and Go2It can compare X positions with the player.
            Player = GameManager.GetPlayer();

            // Overrides the zeroing a few lines above: no pick yet, and a 120-frame wait before
            // the first one.
            attack_pick = ATK1_NONE;
            dec_timer1 = 120;

            atkSw1 = false;
            atkSw2 = false;
            // Current attack set with no excluded teleport spots; Func_Tele1 checks its
            // tele_excluder_bits against each candidate spot.
            cAtkSet = new _AttackSet(0, 0, 0, 0, true, Teleport.none);

            doAfterImageEveryXFrame = 2;
            afterImageColor = Color.Cyan;
            afterImageColor.A = 128;
            Grappleable = false;
            // This assignment replaces the cyan one above, so after-images are red at alpha 160,
            // drawn every second frame whenever doAfterImage is set.
            afterImageColor = Color.Red;
            afterImageColor.A = 160;
            bool1 = bool2 = bool3 = false;
            DamageResistance = 0.35f;

            bPos = worldCollider.getCenter;
            // -1 means no death fade countdown is running.
            DieAndFadeStartTimer = -1;
            #endregion
        }

        #endregion end_1

        #region resets

        /// <summary>
        /// Restores the boss for another attempt. If the boss does not respawn and a unique kill
        /// for this name, room and start position is already recorded, it removes itself, marks the
        /// boss room cleared, stops the boss UI and returns before base.Reset. Otherwise it runs
        /// base.Reset and returns every phase, timer, pattern and death-script flag to the phase-1
        /// start.
        /// </summary>
        public override void Reset ()
        {
            Room r = RoomManager.instance.getRoomWithID(roomID);
            BattleStartDelay = 0;
            FinalBattleHasBegun = false;
            TimeToDieForReals = false;
            LastWords = false;
            triggered = false;
            DieAndFadeStartTimer = -1;

            // Falls back to the current room when no room has this roomID.
            if(r == null)
                r = RoomManager.instance.currentRoom;

            if(r.roomType == RoomType.boss)
            {
                r.ShowHiddenBackgroundObjects = false;
                r.bossKilled = false;
                GameManager.BossFinalKilled = false;
            }

            // The kill key is the string concatenation of Name, roomID and startingPosition, the
            // same key Die records.
            if (!shouldRespawn && GameManager.KilledUniqueEnemies.Contains(this.Name + roomID + this.startingPosition))
            {
                dontReset = true;
                HP = 0f;
                Remove = true;

                if(r.roomType == RoomType.boss)
                {
                    r.bossKilled = true;
                    r.ShowHiddenBackgroundObjects = true;
                    GameManager.BossFinalKilled = true;
                    // Besides hiding this boss, the reset also kills every other enemy in the
                    // room, so a cleared boss room stays empty.
                    RoomManager.instance.KillAllEnemies(this.roomID, true);

                    GameManager.GetGameUI().StopBoss(true);
                    return;
                }
            }
            else
            {
                dontReset = false;
            }
            base.Reset();
            if (!dontReset)
            {
                // Drops any queued animation before phase-1 idle is forced below.
                Animator.nextAnim = null;

                triggered = false;
                teleporting = false;
                goTeleport = false;
                attacking = false;
                inc_timer1 = inc_timer2 = inc_timer3 = dec_timer1 = 0;
                attack_pick = -1;
                phase = 1;
                dec_timer1 = 120;
                deathvanishTime = dvanishTimeMax = 99999;
                vulnerableTime = 0;
                if(idleAnim != null) Animator.SetAnimation(idleAnim, true, true, 0);
                atkSw1 = false;
                atkSw2 = false;

                cAtkSet = new _AttackSet(0, 0, 0, 0, true, Teleport.none);

                bool1 = bool2 = bool3 = false;

                pushVector = constantPush = Velocity = Vector2.Zero;
                constantPushTimer = 0;

                followup_attack = 0;
                trans_done = false;

                bPos = worldCollider.getCenter;

                // Stops every pattern, so no move from the previous attempt carries over into the
                // new one.
                foreach(var pattern in atkDict.Values)
                {
                    AttackPattern<EnemyBossFinal>.StopPattern(this, pattern);
                }

                jumpOvers = 0;
                asploded = false;

                trans_done = false;
                enrage = false;
            }
        }

        #endregion

        #region bossfight_done
        /// <summary>
        /// Starts the fight once the player is within five collider widths on X. It plays the intro
        /// dialogue, refills HP and doubles the action and attack timers. On every call before
        /// that, Velocity.X is zeroed, so the boss stays in place. After the trigger, the method
        /// returns immediately.
        /// </summary>
        void CheckTrigger()
        {
            if (triggered) return;
            Velocity.X = 0;
            if (distToPlayerOnX <= worldCollider.getWidth * 5)
            {
                DialogueBoxSentence[] t =
                {
                    new DialogueBoxSentence("没有恶魔能走这么远。所以只有人类能依照自己的意志克服重重困难来到我身边。", ContentBank.instance.mainFont54, new Color(236, 255, 119), 0.15f),
                    new DialogueBoxSentence("我在你的眼中看不到任何恐惧。你对自己的力量如此确信？", ContentBank.instance.mainFont54, new Color(236, 255, 119), 0.15f),
                    new DialogueBoxSentence("你毁了我的山。杀死了我的部下和试验品。还屠杀了我的孩子们。", ContentBank.instance.mainFont54, new Color(236, 255, 119), 0.15f),
                    new DialogueBoxSentence("....", ContentBank.instance.mainFont54, new Color(236, 255, 119), 0.15f),
                    new DialogueBoxSentence("我要把你撕成碎片！受死吧！", ContentBank.instance.mainFont54, new Color(236, 255, 119), 0.15f)
                };
                // Each sentence must prepare its words before DialogueBox.StartText is handed the
                // array.
                foreach (DialogueBoxSentence o in t)
                    o.InitializeWords();

                DialogueBox.StartText(t, new Color(158, 173, 67));

                // Undoes any damage taken before the fight began.
                HP = startingHP;

                triggered = true;
                // Doubling both timers gives the player a longer pause before the boss acts after
                // the intro.
                timeBetweenActionsTimer = timeBetweenActions * 2;
                timeBetweenAttacksTimer *= 2;
            }
        }
        /// <summary>
        /// A hit only reruns the proximity check; it starts the fight only if the player is already
        /// within range, and it adds no other hit reaction here.
        /// </summary>
        public override void TookHit ( bool dmg = false )
        {
            CheckTrigger();
        }

        #endregion stuffs_done

        /// <summary>
        /// True if the current room holds a creature whose exact runtime type is _Resonant_Orb;
        /// subclasses do not match. Go2It uses it so a new resonant orb is cast only while none is
        /// alive.
        /// </summary>
        private bool _AnyResonantOrbs()
        {
            return RoomManager.CurrentCreatures().Count(b => b.GetType() == typeof(_Resonant_Orb)) > 0;
        }

        /// <summary>
        /// Emits phase-2 hair particles from a box behind the boss's head: six per call, on every
        /// third tick of t. Each particle gets a random colour and rises at 0.5 to 1 pixel per
        /// frame.
        /// </summary>
        private void HairParticles()
        {
            if (t % 3 != 0) return;
            // Facing right, the box spans centre-64 to centre on X; facing left, it spans centre
            // to centre+64, so it is always on the back side. Vertically it runs from 32 above the
            // collider top down to the collider centre.
            float left = worldCollider.getCenter.X;
            if (facingRight) left -= 64;
            float right = left + 64;
            float top = worldCollider.getTop - 32, bottom = worldCollider.getCenter.Y;
            // During the turn animation, the back side is changing, so the box widens to the whole
            // collider.
            if (Animator.currentAnim == animTurn)
            {
                left = worldCollider.getLeft;
                right = worldCollider.getRight;
            }
            for (int i = 0;i < 6;i++) GameManager.AddExtraObject(new ParticleThatIsActuallyGameObject(new Vector2(RNG.GetF(left, right), RNG.GetF(top, bottom)), ContentBank.instance.pixel, RNG.GetI(30, 40), 0, default(Rectangle), new Color(RNG.GetF(0.62f, 0.92f), RNG.GetF(0.68f, 1f), RNG.GetF(0.25f, 0.78f), RNG.GetF(0.8f, 1f)), true, new Vector2(0, RNG.GetF(-1f, -0.5f))));
        }

        #region ai

        /// <summary>
        /// The last phase-1 pick, kept across calls so the follow-up step can avoid repeating it.
        /// </summary>
        int pick = ATK1_NONE;

        /// <summary>
        /// One AttackPattern per move id, built per instance around static callbacks. Go2It starts
        /// entries by id, and HandlePatterns updates every entry that is not dead.
        /// </summary>
        Dictionary<int, AttackPattern<EnemyBossFinal>> atkDict = new Dictionary<int, AttackPattern<EnemyBossFinal>>()
        {
            {ATK_TELE,             new AttackPattern<EnemyBossFinal>(Func_Tele1)},

            {ATK1_RESO,         new AttackPattern<EnemyBossFinal>(Func_ResoAttack)},
            {ATK1_ORBS,         new AttackPattern<EnemyBossFinal>(Func_BallsAttack)},
            {ATK1_PILLARS,      new AttackPattern<EnemyBossFinal>(Func_ThunderAttack)},
            {ATK1_BEAM,         new AttackPattern<EnemyBossFinal>(Func_BeamAttack)},
            {ATK1_BURST,        new AttackPattern<EnemyBossFinal>(Func_Auraburst)},

            {ATK2_GRAB,         new AttackPattern<EnemyBossFinal>(Func_Grab)},
            {ATK2_TACKLE,       new AttackPattern<EnemyBossFinal>(Func_Tackle)},

            {ATK2_UPPERCUT,     new AttackPattern<EnemyBossFinal>(Func_Uppercut)},
            {ATK2_LEAP,         new AttackPattern<EnemyBossFinal>(Func_LeapAttack)},
            {ATK2_MELEE,        new AttackPattern<EnemyBossFinal>(Func_MeleeAttack)},

            {MISC_DASH,         new AttackPattern<EnemyBossFinal>(Func_DashAround)},
            {MISC_TURN,         new AttackPattern<EnemyBossFinal>(Func_Turn)},

        };

        /// <summary>
        /// Teleport: picks a spot that cAtkSet does not exclude, plays the phase's teleport
        /// animation, then relocates the boss halfway through that animation and ends at its last
        /// frame. While it runs, the boss is motionless and ignores collisions, pushing and being
        /// jumped on.
        /// </summary>
        private static bool Func_Tele1(EnemyBossFinal E, AttackPattern<EnemyBossFinal> pattern, int t_p, AtkPatternState p_state)
        {
            switch(p_state)
            {
                case AtkPatternState.initialize:

                    E.goTeleport = false;

                    Teleport pick = Teleport.none;
                    int i = 0;
                    // Draws up to ten random spots. Any spot whose bits are all set in
                    // tele_excluder_bits is rejected, and the default case covers any other value
                    // RNG returns.
                    do
                    {
                        switch(RNG.GetI(0, 4))
                        {
                            case 0: pick = Teleport.center; break;
                            case 1: pick = Teleport.left1; break;
                            case 2: pick = Teleport.left2; break;
                            case 3: pick = Teleport.right1; break;
                            case 4: pick = Teleport.right2; break;
                            default:
                                pick = Teleport.center; break;
                        }

                        // Rejecting a pick turns it back into Teleport.none, which keeps the
                        // do-while loop running until a spot passes or ten tries are used.
                        if ((E.cAtkSet.tele_excluder_bits & pick) == pick) pick = Teleport.none;
                        if (pick != Teleport.none) break;
                        i++;
                    }
                     while (pick == Teleport.none && i < 10);

                    E.Velocity = Vector2.Zero;
                    E.telespots = pick;
                    E.teleporting = true;

                    AudioManager.PlaySound("FB_TeleportOut", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f));

                    if(E.phase == 1)
                        E.Animator.SetAnimation(teleAnim, true, true, 0);
                    else
                        E.Animator.SetAnimation(teleAnim2, true, true, 0);

                    // Stops HandleAnimStates from replacing the teleport animation with idle; the
                    // ended case releases this.
                    E.AnimStateOverride = true;

                    break;
                case AtkPatternState.update:

                    // These flags are set on every update because UpdateAI clears them at the
                    // start of each frame.
                    E.ignoreCreatureJumpOn = E.NoCollisions = E.ignoreCreaturePushing = true;

                    bool terminate = false;
                    E.AnimStateOverride = true;

                    E.Velocity = Vector2.Zero;
                    E.pushVector = Vector2.Zero;

                    // After 30 frames, invisFrames is held at 2 on every frame until the pattern
                    // ends.
                    if(t_p > 30)
                    {
                        E.invisFrames = 2;
                    }

                    // set position when in invis state
                    if( E.Animator.GetDurationNow() >= E.Animator.GetAnimationDuration() / 2 && E.teleporting)
                    {
                        // The teleporting flag makes this block run once, even though the halfway
                        // condition stays true for the rest of the animation.
                        AudioManager.PlaySound("FB_TeleportIn", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f));
                        E.teleporting = false;

                        E.Velocity = Vector2.Zero;

                        // Flags are tested in a fixed order (center, right1, right2, left1,
                        // left2), all at Y 423. If the pick loop ended with none, the final else
                        // uses the centre spot.
                        if ((E.telespots & Teleport.center) == Teleport.center)
                            E.Position = new Vector2(288f, 423f);
                        else if ((E.telespots & Teleport.right1) == Teleport.right1)
                            E.Position = new Vector2(440, 423);
                        else if ((E.telespots & Teleport.right2) == Teleport.right2)
                            E.Position = new Vector2(592, 423);
                        else if ((E.telespots & Teleport.left1) == Teleport.left1)
                            E.Position = new Vector2(120f, 423f);
                        else if ((E.telespots & Teleport.left2) == Teleport.left2)
                            E.Position = new Vector2(48f, 423f);
                        else
                            E.Position = new Vector2(288f, 423f);

                        // Faces the player from the new spot before the animation finishes.
                        E.facingRight = E.PlayerIsOnRightSide();
                    }
                    // terminate
                    else if( E.Animator.GetDurationNow() >= E.Animator.GetAnimationDuration() - 1)
                    {
                        // Ends one frame before the animation's full duration, so the next pick
                        // can start before the idle animation returns.
                        terminate = true;
                    }

                    if (terminate)
                        return true;
                    return false;
                case AtkPatternState.ended:
                    E.AnimStateOverride = false;
                    break;
            }

            return false;
        }

        /// <summary>
        /// Resonant orb cast: plays the reso animation, attaches a yellow charge-spiral effect to
        /// the boss, spawns one _Resonant_Orb partway through, and ends after the stored duration.
        /// </summary>
        private static bool Func_ResoAttack(EnemyBossFinal E, AttackPattern<EnemyBossFinal> pattern, int t_p, AtkPatternState p_state)
        {
            switch (p_state)
            {
                case AtkPatternState.initialize:

                    E.Animator.SetAnimation(resoAnim, true, true, 0);
                    pattern.vars.Add("duration", (int)orbAnim.GetDuration());
                    E.AnimStateOverride = true;
                    RoomManager.instance.currentRoom.AddExtraGameObject(new EFF_charge_spirals(E, new Vector2(32f,32f), 0.95f, orbAnim.GetDuration()/2 + 25, 50, Color.Yellow, 24));

                    break;
                case AtkPatternState.update:

                    bool terminate = false;

                    // Spawns exactly once, on the frame where t_p equals two thirds of the
                    // duration under integer division; for example, a duration of 90 spawns on
                    // frame 60. The orb appears 32 pixels ahead of the boss and 42 above the
                    // collider bottom.
                    if(t_p == pattern.vars["duration"] * 2/3)
                    {
                        RoomManager.instance.currentRoom.AddExtraEnemy(new _Resonant_Orb(
                            new Vector2(E.Position.X + (E.facingRight ? 32 : -32), E.worldCollider.getBottom - 42),
                            16, 16, 999f, E.facingRight));
                    }

                    // Uses a strict comparison, so the pattern lasts one frame past the stored
                    // duration.
                    if (t_p > pattern.vars["duration"])
                        terminate = true;

                    if (terminate)
                        return true;
                    return false;
                case AtkPatternState.ended:
                    E.AnimStateOverride = false;
                    break;
            }

            return false;
        }

        /// <summary>
        /// Phase-2 dash toward minidash_dest at 12 pixels per frame. It holds frame 2 of the dash
        /// animation in a sub-loop until the boss passes the target or leaves the room, then lets
        /// the animation finish and ends.
        /// </summary>
        private static bool Func_DashAround(EnemyBossFinal E, AttackPattern<EnemyBossFinal> pattern, int t_p, AtkPatternState p_state)
        {
            switch (p_state)
            {
                case AtkPatternState.initialize:

                    // Clamps the target into the room's X range, from 0 to the bottom-right
                    // corner's X.
                    E.minidash_dest = (int)FunctionDump.Clamp(0f, E.minidash_dest, RoomManager.instance.GetCurrentRoomBottomRight().X);

                    float dirE = E.minidash_dest - E.Position.X;
                    float dirF = GameManager.GetPlayer().Position.X - E.Position.X;
                    Animation toPlay;
                    // If the target and the player lie on the same side of the boss, the forward
                    // dash animation plays; otherwise, including when either offset is zero, the
                    // backward one plays.
                    if ((dirE > 0f && dirF > 0f) || (dirE < 0f && dirF < 0f))
                        toPlay = dashF;
                    else
                        toPlay = dashB;

                    E.Animator.SetAnimation(toPlay, true, true, 0);
                    // The travel direction is stored in pattern vars because the callback is
                    // static and keeps no per-pattern state of its own.
                    pattern.vars.Add("dir", dirE < 0f ? -1 : 1);
                    E.AnimStateOverride = true;
                    // Loops frame 2 of the dash for a very long time, so travel, not animation
                    // length, decides when the dash ends.
                    E.Animator.SetSubLoop(2, 2, 600000);

                    AudioManager.PlaySound("FB_Phase2_Dash", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f));

                    break;
                case AtkPatternState.update:

                    E.ignoreCreatureJumpOn = E.ignoreCreaturePushing = E.NoCollisions = true;

                    int dir = pattern.vars["dir"];

                    float speedToSet = 0f;

                    // Leaving the room on either side, or passing the target in the travel
                    // direction, stops the sub-loop and zeroes the stored direction.
                    if (E.Position.X < 0 || E.Position.X > RoomManager.instance.GetCurrentRoomBottomRight().X)
                    {
                        E.Animator.SuspendSubLoop();
                        pattern.vars["dir"] = 0;
                    }
                    else if (dir > 0 && E.Position.X > E.minidash_dest)
                    {
                        E.Animator.SuspendSubLoop();
                        pattern.vars["dir"] = 0;
                    }
                    else if (dir < 0 && E.Position.X < E.minidash_dest)
                    {
                        E.Animator.SuspendSubLoop();
                        pattern.vars["dir"] = 0;
                    }

                    // Uses the direction read at the top of this update, so the stopping frame
                    // still moves 12 pixels; for example, with dir -1 the velocity is (-12, 0),
                    // and it becomes 0 on the next update.
                    speedToSet = dir * MISC_DASH;
                    if (speedToSet != 0f) E.doAfterImage = true;

                    E.Velocity = new Vector2(speedToSet, 0f);

                    // Ends once the dash animation has played out after the sub-loop is suspended.
                    if (!E.Animator.playing)
                        return true;
                    return false;
                case AtkPatternState.ended:
                    // Restores collisions and animation control that the update step took over.
                    E.ignoreCreatureJumpOn = E.ignoreCreaturePushing = E.NoCollisions = false;
                    E.AnimStateOverride = false;
                    break;
            }

            return false;
        }

        /// <summary>
        /// Finishes immediately in every state; it is not an entry in atkDict.
        /// </summary>
        private static bool Func_Dummy(EnemyBossFinal E, AttackPattern<EnemyBossFinal> pattern, int t_p, AtkPatternState p_state)
        {
            return true;
        }

        /// <summary>
        /// Explosion orb cast: plays the orb animation, spawns _Explosion_Orb enemies late in it,
        /// and ends one frame after the animation's duration.
        /// </summary>
        private static bool Func_BallsAttack(EnemyBossFinal E, AttackPattern<EnemyBossFinal> pattern, int t_p, AtkPatternState p_state)
        {
            switch(p_state)
            {
                case AtkPatternState.initialize:

                    E.Animator.SetAnimation(orbAnim, true, true, 0);
                    pattern.vars.Add("duration", (int)orbAnim.GetDuration());
                    E.AnimStateOverride = true;

                    break;
                case AtkPatternState.update:

                    bool terminate = false;

                    if(t_p > pattern.vars["duration"]/4 && t_p > 3 * pattern.vars["duration"]/4)
                    {
                        // Each orb appears at the boss's X, 64 pixels above the collider bottom,
                        // and takes the boss's facing.
                        RoomManager.instance.currentRoom.AddExtraEnemy(new _Explosion_Orb(
                            new Vector2(E.Position.X, E.worldCollider.getBottom - 64),
                            16, 16, 999f, E.facingRight));
                    }

                    if (t_p > pattern.vars["duration"])
                        terminate = true;

                    if (terminate)
                        return true;
                    return false;
                case AtkPatternState.ended:
                    E.AnimStateOverride = false;
                    break;
            }

            return false;
        }

        /// <summary>
        /// Pillar cast: on initialize, spawns a whole layout of _Vertical_Blast objects at floor
        /// level, then ends when the cast animation stops playing. When enrage is set, the layout
        /// is an enraged burst; otherwise one of three random layouts is used.
        /// </summary>
        private static bool Func_ThunderAttack(EnemyBossFinal E, AttackPattern<EnemyBossFinal> pattern, int t_p, AtkPatternState p_state)
        {
            switch(p_state)
            {
                case AtkPatternState.initialize:

                    // Chooses the layout: 1 and 2 select the first two layouts, and any other
                    // value falls to the last one.
                    int fPick = RNG.GetI(0, 3);

                    E.AnimStateOverride = true;
                    E.Animator.SetAnimation(E.phase == 1 ? vertAnim : vertAnim2, true, true, 0);

                    // The current phase is passed to every blast.
                    int phase = E.phase;

                    // Enrage is consumed here, so it triggers this layout once per time Go2It sets
                    // it.
                    if(E.enrage)
                    {
                        E.enrage = false;

                        RoomManager.instance.currentRoom.AddExtraGameObject(new _Vertical_Blast(E, phase,
                            new Vector2(E.Position.X, E.worldCollider.getBottom),
                            16, 16, 999f, E.facingRight,30));

                        // Seven blasts in total: one under the boss, then pairs 50, 100 and 150
                        // pixels to either side, whose last argument grows 40, 50, 60 as i rises.
                        for(int i = 1; i < 4; i++)
                        {

                            RoomManager.instance.currentRoom.AddExtraGameObject(new _Vertical_Blast(E, phase,
                            new Vector2(E.Position.X + i * 50, E.worldCollider.getBottom),
                            16, 16, 999f, E.facingRight, 30 + i * ATK2_MELEE));

                            RoomManager.instance.currentRoom.AddExtraGameObject(new _Vertical_Blast(E, phase,
                            new Vector2(E.Position.X - i * 50, E.worldCollider.getBottom),
                            16, 16, 999f, E.facingRight, 30 + i * ATK2_MELEE));
                        }
                    }
                    else
                    {
                        // Fifteen blasts, 96 pixels apart, starting 640 to the left of the boss,
                        // so they reach 704 to its right.
                        if (fPick == 1)
                        {
                            for (int i = 0; i < 15; i++)
                            {
                                RoomManager.instance.currentRoom.AddExtraGameObject(new _Vertical_Blast(E, phase,
                                new Vector2(E.Position.X - 640 + i * 96, E.worldCollider.getBottom),
                                16, 16, 999f, E.facingRight, 60));
                            }
                        }
                        else if (fPick == 2)
                        {
                            // Twelve blasts (MISC_DASH) marching away from the boss along its
                            // facing, 64 pixels apart, with a trailing argument of i * 50.
                            for (int i = 0; i < MISC_DASH; i++)
                            {
                                RoomManager.instance.currentRoom.AddExtraGameObject(new _Vertical_Blast(E, phase,
                                new Vector2(E.Position.X + (E.facingRight ? 1 : -1) * 64 * i, E.worldCollider.getBottom),
                                16, 16, 999f, E.facingRight, 15, i * 50));
                            }
                        }
                        else
                        {
                            // Nine blasts on the same 96-pixel grid from 640 to the left, each
                            // with a trailing argument of i * 40 and an extra true flag.
                            for (int i = 0; i < 9; i++)
                            {
                                RoomManager.instance.currentRoom.AddExtraGameObject(new _Vertical_Blast(E, phase,
                                new Vector2(E.Position.X - 640 + i * 96, E.worldCollider.getBottom),
                                16, 16, 999f, E.facingRight, 60, i * 40, true));
                            }
                        }
                    }

                    

                    break;
                case AtkPatternState.update:

                    bool terminate = false;

                    // Ends when the cast animation stops, regardless of how long the blasts
                    // themselves last.
                    if (!E.Animator.playing)
                        terminate = true;

                    if (terminate)
                        return true;
                    return false;
                case AtkPatternState.ended:
                    E.AnimStateOverride = false;
                    break;
            }

            return false;
        }

        /// <summary>
        /// Beam cast: starts the phase's beam Attack, plays the charge sound two frames before the
        /// fire frame, fires the beam once on that frame, and ends when the attack processor goes
        /// idle.
        /// </summary>
        private static bool Func_BeamAttack(EnemyBossFinal E, AttackPattern<EnemyBossFinal> pattern, int t_p, AtkPatternState p_state)
        {
            switch(p_state)
            {
                case AtkPatternState.initialize:
                    // Flags kept in pattern vars ensure the sound and the beam happen once each,
                    // even though the frame-index conditions stay true afterwards.
                    pattern.vars.Add("fired", 0);
                    pattern.vars.Add("sound", 0);
                    E.attackProcessor.InitiateAttack(E.phase == 1 ? beamAtk : beamAtk2, E.Animator, 0);
                    E.AnimStateOverride = true;
                    break;
                case AtkPatternState.update:
                    // Fire frame: 12 (MISC_DASH) in phase 1 and 10 (ATK2_MELEE) in phase 2, so the
                    // sound plays at frame 10 or 8 respectively.
                    int firePoint = E.phase == 1 ? MISC_DASH : ATK2_MELEE;
                    bool terminate = false;

                    if(E.Animator.GetFrameIndex >= firePoint - 2 && pattern.vars["sound"] == 0)
                    {
                        AudioManager.PlaySound(E.phase == 1 ? "FB_Phase1_BeamHoriz" : "FB_Phase2_BeamHoriz", RNG.GetF(0.8f, 0.9f), RNG.GetF(-0.1f, 0.1f));
                        pattern.vars["sound"] = 1;
                    }
                    if (E.Animator.GetFrameIndex >= firePoint && pattern.vars["fired"] == 0)
                    {
                        // The angle is 0 when facing right and pi when facing left.
                        E.beam.Fire(E.bPos, (float)Math.PI * (E.facingRight ? 0 : 1), Beam.BeamState.Normal);
                        pattern.vars["fired"] = 1;
                    }
                    if (!E.attackProcessor.Active)
                        terminate = true;

                    if (terminate)
                        return true;
                    return false;
                case AtkPatternState.ended:
                    E.AnimStateOverride = false;
                    
                    break;
            }
            return false; 
        }

        /// <summary>
        /// Tackle performed twice: each start first turns the boss toward the player, and the
        /// second begins when the first attack ends. The pattern finishes after the second attack
        /// ends. The dash movement and the edge cut-off come from AttackMoves.
        /// </summary>
        private static bool Func_Tackle(EnemyBossFinal E, AttackPattern<EnemyBossFinal> pattern, int t_p, AtkPatternState p_state)
        {
            switch(p_state)
            {
                case AtkPatternState.initialize:
                    pattern.vars.Add("num", 0);
                    float xDir = E.Position.X - E.Player.Position.X;
                    // Flips facing unless the boss already faces the player; xDir < 0 means the
                    // player is to the right.
                    if (!((xDir < 0f && E.facingRight) || (xDir > 0f && !E.facingRight)))
                        E.facingRight = !E.facingRight;
                    E.attackProcessor.InitiateAttack(tackleAtk, E.Animator, 0);
                    break;
                case AtkPatternState.update:

                    if(!E.attackProcessor.Active)
                    {
                        // num counts the extra tackles already started, so reaching 1 means both
                        // are done.
                        if (pattern.vars["num"] >= 1) return true;

                        float xDir1 = E.Position.X - E.Player.Position.X;
                        if (!((xDir1 < 0f && E.facingRight) || (xDir1 > 0f && !E.facingRight)))
                            E.facingRight = !E.facingRight;
                        E.attackProcessor.InitiateAttack(tackleAtk, E.Animator, 0);
                        pattern.vars["num"]++;
                    }

                    break;
                case AtkPatternState.ended:

                    break;
            }
            return false;
        }

        /// <summary>
        /// Grab: runs grabAtk and ends once the attack processor goes idle; the approach, grapple
        /// handling and edge cut-off live in AttackMoves.
        /// </summary>
        private static bool Func_Grab(EnemyBossFinal E, AttackPattern<EnemyBossFinal> pattern, int t_p, AtkPatternState p_state)
        {
            switch(p_state)
            {
                case AtkPatternState.initialize:
                    E.attackProcessor.InitiateAttack(grabAtk, E.Animator, 0);
                    break;
                case AtkPatternState.update:
                    return !E.attackProcessor.Active;
                case AtkPatternState.ended:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Turn: plays the turn animation and flips facing only in ended, so the boss keeps its old
        /// facing until the animation stops.
        /// </summary>
        private static bool Func_Turn(EnemyBossFinal E, AttackPattern<EnemyBossFinal> pattern, int t_p, AtkPatternState p_state)
        {
            switch(p_state)
            {
                case AtkPatternState.initialize:
                    E.Animator.SetAnimation(animTurn, true, true, 0);
                    E.AnimStateOverride = true;
                    break;
                case AtkPatternState.update:
                    return !E.Animator.playing;
                case AtkPatternState.ended:
                    E.AnimStateOverride = false;
                    E.facingRight = !E.facingRight;
                    break;
            }

            return false;
        }

        /// <summary>
        /// Uppercut: starts uppercutAtk and records the starting Y, keeping the boss weightless and
        /// collision-free while the pattern updates. Its second stage switches to the ground-pound
        /// animation from frame 6 at the player's recorded X and the stored Y, then ends when that
        /// animation stops.
        /// </summary>
        private static bool Func_Uppercut(EnemyBossFinal E, AttackPattern<EnemyBossFinal> pattern, int t_p, AtkPatternState p_state)
        {
            switch(p_state)
            {
                case AtkPatternState.initialize:
                    E.attackProcessor.InitiateAttack(uppercutAtk, E.Animator, 0);
                    pattern.vars.Add("phase", 1);
                    pattern.vars.Add("x", 0);
                    pattern.vars.Add("y", (int)E.Position.Y);
                    pattern.vars.Add("t", 0);
                    E.AnimStateOverride = true;
                    break;
                case AtkPatternState.update:
                    // ignoreGravity is refreshed to 10 on every update and set to 0 in ended.
                    E.ignoreGravity = ATK2_MELEE;
                    E.ignoreCreatureJumpOn = E.ignoreCreaturePushing = E.NoCollisions = true;
                    float xDir2 = E.Position.X - E.Player.Position.X;
                    int phaseA = pattern.vars["phase"];
                    if(phaseA == 1 && E.attackProcessor.Active )
                    {
                        pattern.vars["t"]++;
                        // Records the player's X on the first update; a value of 0 is treated as
                        // not yet recorded.
                        if (pattern.vars["x"] == 0)
                            pattern.vars["x"] = (int)GameManager.GetPlayer().Position.X;

                        if(pattern.vars["t"] > 90)
                        {
                            if (!((xDir2 < 0f && E.facingRight) || (xDir2 > 0f && !E.facingRight)))
                                E.facingRight = !E.facingRight;
                            E.Animator.SetAnimation(groundpoundAnim2, true, true, 6);
                            // Moves the boss onto the recorded player X and the starting height
                            // before the second stage.
                            E.Position = new Vector2(pattern.vars["x"], pattern.vars["y"]);

                            pattern.vars["phase"] = 2;
                        }
                        else
                            return true;
                    }
                    else if(phaseA == 2)
                    {
                        if (E.Animator.playing)
                            return false;
                        else
                            return true;
                    }
                    return false;
                case AtkPatternState.ended:
                    E.AnimStateOverride = false;
                    // Only NoCollisions is cleared here; the jump-on and pushing flags are cleared
                    // by UpdateAI on the next frame anyway.
                    E.NoCollisions = false;
                    E.ignoreGravity = 0;
                    break;
            }

            return false;
        }

        /// <summary>
        /// Runs leapAtk and ends once the attack processor goes idle; the lunge velocity comes from
        /// AttackMoves.
        /// </summary>
        private static bool Func_LeapAttack(EnemyBossFinal E, AttackPattern<EnemyBossFinal> pattern, int t_p, AtkPatternState p_state)
        {
            switch (p_state)
            {
                case AtkPatternState.initialize:
                    E.attackProcessor.InitiateAttack(leapAtk, E.Animator, 0);
                    break;
                case AtkPatternState.update:
                    return !E.attackProcessor.Active;
            }

            return false;
        }

        /// <summary>
        /// Runs meleeAtk and ends once the attack processor goes idle; the forward step comes from
        /// AttackMoves.
        /// </summary>
        private static bool Func_MeleeAttack(EnemyBossFinal E, AttackPattern<EnemyBossFinal> pattern, int t_p, AtkPatternState p_state)
        {
            switch (p_state)
            {
                case AtkPatternState.initialize:
                    E.attackProcessor.InitiateAttack(meleeAtk, E.Animator, 0);
                    break;
                case AtkPatternState.update:
                    return !E.attackProcessor.Active;
            }

            return false;
        }

        /// <summary>
        /// Aura burst: plays the burst animation for 60 frames, then, in ended, spawns an
        /// _fb_Auraburst 16 pixels right of the boss and 32 above the collider bottom.
        /// </summary>
        private static bool Func_Auraburst(EnemyBossFinal E, AttackPattern<EnemyBossFinal> pattern, int t_p, AtkPatternState p_state)
        {
            switch(p_state)
            {
                case AtkPatternState.initialize:
                    E.Animator.SetAnimation(burstAnim, true, true, 0);
                    E.AnimStateOverride = true;
                    break;
                case AtkPatternState.update:
                    if (t_p > 60)
                        return true;
                    else
                        return false;
                case AtkPatternState.ended:
                    E.AnimStateOverride = false;
                    RoomManager.instance.currentRoom.AddExtraEnemy(new _fb_Auraburst(new Vector2(E.Position.X + 16f, E.worldCollider.getBottom - 32),
                        0, 0, 999f, E.facingRight, 20));
                    break;
            }

            return false;
        }
        #endregion ai_read


        /// <summary>
        /// Parameters for one phase-1 attack set, in the same order as its constructor: teleport
        /// fatigue, first and follow-up attack ids, delay, burst permission, excluded teleport
        /// spots and fatigue.
        /// </summary>
        internal struct _AttackSet
        {
            public int tele_fatigue;
            public int first_attack;
            public int delay;
            public int followup_attack;
            public bool permit_burst;
            public int fatigue;
            /// <summary>
            /// Teleport flags whose spots Func_Tele1 rejects while this set is current.
            /// </summary>
            public Teleport tele_excluder_bits;

            public _AttackSet(int t_del, int attack1, int delay0, int attack2, bool permitburst = true, Teleport tel_exclduer = Teleport.none, int fatigue0 = 120)
            {
                tele_fatigue = t_del;
                first_attack = attack1;
                delay = delay0;
                followup_attack = attack2;
                permit_burst = permitburst;
                tele_excluder_bits = tel_exclduer;
                fatigue = fatigue0;
            }
        }

        static _AttackSet[] attackSet;
        /// <summary>
        /// Current set; only its tele_excluder_bits is read, by Func_Tele1.
        /// </summary>
        _AttackSet cAtkSet;
        bool atkSw1 = false, atkSw2 = false;


        /// <summary>
        /// Steps every pattern that is not dead. While any is running, it refills dec_timer1 with
        /// fatigue on every frame, so the countdown to the next pick starts only after all patterns
        /// are dead. Since UpdateAI lowers the timer before Go2It checks for a negative value, a
        /// fatigue of 35 gives roughly 36 unstunned idle frames.
        /// </summary>
        public void HandlePatterns()
        {
            
            foreach(var pattern in atkDict.Values)
            {
                if(pattern.state != AtkPatternState.dead)
                {
                    AttackPattern<EnemyBossFinal>.UpdatePattern(this, pattern);
                    dec_timer1 = fatigue;
                }
            }
        }

        /// <summary>
        /// False until the phase-6 counter passes the transformation animation's duration. Die
        /// refuses to kill the boss while it is false, and UpdateAI switches to phase 2 once it is
        /// true.
        /// </summary>
        bool trans_done = false;
        /// <summary>
        /// Picks and starts the next move when dec_timer1 is negative and sets fatigue for the wait
        /// that follows. Phase 1 cycles through an opener, a follow-up and a teleport. Phase 2
        /// chooses from facing, distance, edges and random rolls. Phase 6 instead kills all
        /// patterns, heals, and decides when the transformation is done.
        /// </summary>
        public void Go2It()
        {
            //phase 1
            if (phase == 1 && dec_timer1 < 0)
            {
                int w;
                // pick still holds the previous choice here, which the follow-up step compares
                // against.
                int last_pick = pick;

                if (attackstep == 0)
                {
                    // Weighted opener. Values below 30 give a resonant orb if none exists,
                    // otherwise an explosion orb; below 60 give an explosion orb; below 90 give
                    // pillars; the rest give the beam.
                    w = RNG.GetI(0, 100);
                    if (w < 30 && !_AnyResonantOrbs()) pick = ATK1_RESO;
                    else if (w < 60) pick = ATK1_ORBS;
                    else if (w < 90) pick = ATK1_PILLARS;
                    else pick = ATK1_BEAM;
                    // Fatigue ends up as 5 after the switch adds 5.
                    fatigue = 0;
                    attackstep++;
                }
                else if (attackstep == 1)
                {
                     
                    // Up to ten draws to find an attack that differs from the opener. If all ten
                    // match, the last draw stands.
                    for (int i = 0;i < 10;i++)
                    {
                        w = RNG.GetI(0, 100);
                        // Within 100 pixels, the burst wins whenever the player is behind the
                        // boss, or on a one-in-three chance otherwise.
                        if (distToPlayer < 100f && (RNG.OneChanceIn(3) || IsPlayerBehindBack()))
                        {
                            pick = ATK1_BURST;
                        }
                        else if (w < 25) pick = ATK1_PILLARS;
                        else if (w < 50) pick = ATK1_BEAM;
                        else if (w < 75 && !_AnyResonantOrbs()) pick = ATK1_RESO;
                        else
                        {
                            if (RNG.OneChanceIn(4)) pick = ATK1_ORBS;
                            else pick = ATK1_PILLARS;
                        }

                        if (pick != last_pick) break;
                    }

                    // Fatigue becomes 35 after the switch, or 65 for the burst.
                    fatigue = 30;
                    attackstep++;
                }
                else
                {
                    // The teleport leaves fatigue as the follow-up set it and adds 5 more; for
                    // example, 35 + 5 = 40, or 65 + 5 = 70 after a burst.
                    pick = ATK_TELE;
                    attackstep = 0;
                }

                switch (pick)
                {
                    case ATK_TELE:
                        AttackPattern<EnemyBossFinal>.StartPattern(atkDict[ATK_TELE]);
                        fatigue += 5;
                        break;
                    case ATK1_RESO:
                        AttackPattern<EnemyBossFinal>.StartPattern(atkDict[ATK1_RESO]);
                        fatigue += 5;
                        break;
                    case ATK1_ORBS:
                        AttackPattern<EnemyBossFinal>.StartPattern(atkDict[ATK1_ORBS]);
                        fatigue += 5;
                        break;
                    case ATK1_PILLARS:
                        AttackPattern<EnemyBossFinal>.StartPattern(atkDict[ATK1_PILLARS]);
                        fatigue += 5;
                        break;
                    case ATK1_BEAM:
                        AttackPattern<EnemyBossFinal>.StartPattern(atkDict[ATK1_BEAM]);
                        fatigue += 5;
                        break;
                    case ATK1_BURST:
                        AttackPattern<EnemyBossFinal>.StartPattern(atkDict[ATK1_BURST]);
                        fatigue += 35;
                        break;
                    default:
                        // An unhandled pick resets the counter to 0 once the increment below runs.
                        inc_timer3 = -1;
                        break;
                }
                inc_timer3++;
            }
            //phase 2
            if(phase == 2 && dec_timer1 < 0)
            {
                int i = RNG.GetI(0, 100);
                // A negative value means the player is to the right of the boss.
                float dist = Position.X - Player.Position.X;
                attack_pick = ATK2_NONE;

                // If the player is behind the boss, a turn is queued and jumpOvers rises; any
                // other round lowers jumpOvers toward 0.
                if ((dist < 0f && !this.facingRight) || (dist > 0f && this.facingRight))
                {
                    attack_pick = MISC_TURN;
                    jumpOvers++;
                }
                else if(jumpOvers > 0)
                    jumpOvers--;

                // After a net four turns, the boss switches to the enraged pillar layout, which
                // replaces the queued turn, and restarts the count.
                if(jumpOvers > 3)
                {
                    enrage = true;
                    jumpOvers = 0;
                    attack_pick = ATK1_PILLARS;
                }

                // After a tackle or grab was cut short at an edge, the beam is picked two times in
                // three, unless a turn is queued.
                if (dashFailure && !RNG.OneChanceIn(3) && attack_pick != MISC_TURN)
                {
                    attack_pick = ATK1_BEAM;
                }

                if(attack_pick == ATK2_NONE)
                {
                    // Up close (under 80 pixels), on a one-in-three chance: melee 80 percent of
                    // the time, otherwise a dash.
                    if(distToPlayerOnX < 80f && RNG.OneChanceIn(3))
                    {
                        if(RNG.GetI(0, 100) < 80)
                        {
                            attack_pick = ATK2_MELEE;
                        }
                        else
                        {
                            attack_pick = MISC_DASH;
                        }

                    }
                    else if(Check_Dash_Termination() == 2)
                    {
                        // This branch is reached when the boss faces a wall near an arena edge: a
                        // leap 75 percent of the time if the player is within 350 pixels,
                        // otherwise a dash away.
                        if(distToPlayerOnX < 350 && RNG.GetI(0, 100) > 25)
                        {
                            attack_pick = ATK2_LEAP;
                        }
                        else
                            attack_pick = MISC_DASH;
                    }
                    else if(distToPlayerOnX > 200 && RNG.Coinflip())
                    {
                        // Far away (over 200 pixels), a coin flip chooses a leap; the remaining
                        // cases fall through to a dash, a grab, then tackle or pillars.
                        attack_pick = ATK2_LEAP;
                    }
                    else if(distToPlayerOnX > 150 && RNG.OneChanceIn(4))
                    {
                        attack_pick = MISC_DASH;
                    }
                    else if(RNG.OneChanceIn(4))
                    {
                        attack_pick = ATK2_GRAB;
                    }
                    else
                    {
                        attack_pick = RNG.Coinflip() ? ATK2_TACKLE : ATK1_PILLARS;
                    }
                }

                // Resets inc_timer1 whenever something was chosen.
                if (attack_pick != ATK2_NONE)
                    inc_timer1 = 0;

                // Any real move clears the edge-failure bias, but a turn keeps it for the
                // following round.
                if (attack_pick != MISC_TURN && attack_pick != ATK2_NONE)
                    dashFailure = false;

                bool1 = bool2 = bool3 = false;

                // A fresh dash target is drawn every round, whether or not a dash was picked.
                minidash_dest = RNG.GetI(100, (int)RoomManager.instance.GetCurrentRoomBottomRight().X - 100);

                if(attack_pick != ATK2_NONE)
                    AttackPattern<EnemyBossFinal>.StartPattern(atkDict[attack_pick]);

                // The fatigue after each move sets how long dec_timer1 waits once it ends: 25 for
                // the tackle and grab, 20 for most attacks, 5 for a dash and 1 for a turn.
                switch (attack_pick)
                {
                    case ATK2_TACKLE:
                        fatigue = 25;
                        break;
                    case ATK2_GRAB:
                        fatigue = 25;
                        break;
                    case ATK2_LEAP:
                        fatigue = 20;
                        break;
                    case ATK2_MELEE:
                        fatigue = 20;
                        break;
                    case ATK2_UPPERCUT:
                        fatigue = 20;
                        break;
                    case ATK2_GRAPPLE:
                        fatigue = 20;
                        break;
                    case MISC_DASH:
                        fatigue = 5;
                        break;
                    case MISC_TURN:
                        fatigue = 1;
                        break;
                    case ATK1_PILLARS:
                        fatigue = 20;
                        break;
                    case ATK1_BEAM:
                        fatigue = 20;
                        break;
                    default:
                        inc_timer3 = -1;
                        break;
                }

                inc_timer3++;
            }

            //phase transition
            if(phase == 6)
            {
                // Keeps every pattern dead for the whole transformation.
                foreach (var pattern in atkDict.Values)
                {
                    pattern.state = AtkPatternState.dead;
                }
                invisFrames = 2;

                // After 140 counted frames, HP is restored by startingHP / 140 per frame and
                // capped at full, so from empty it takes 140 frames; for example, 100 / 140 is
                // about 0.71 HP per frame.
                if(inc_timer3 > 140)
                {
                    if(HP < startingHP)
                    {
                        HP += (startingHP / 140f);
                        if (HP > startingHP) HP = startingHP;
                    }
                }

                // The counter starts at the transformation's frame-9 time, set by UpdateAI, so
                // this compares it with the total animation length.
                if(inc_timer3 > transAnim.GetDuration())
                {
                    trans_done = true;
                }
                else
                    trans_done = false;

                inc_timer3++;
            }
        }

        /// <summary>
        /// True when the player is on the opposite side from the one the boss faces.
        /// </summary>
        private bool IsPlayerBehindBack()
        {
            return (facingRight && !PlayerIsOnRightSide()) || (!facingRight && PlayerIsOnRightSide());
        }
        #region ai_do

        /// <summary>
        /// Per-frame driver. It resets per-frame flags, waits for the trigger, runs the
        /// transformation, intro and death scripting, applies the start delay, then ticks the
        /// timers, handles the phase changes, updates beam visuals, picks and steps moves, and adds
        /// attack movement.
        /// </summary>
        protected override void UpdateAI ()
        {
            // These flags are cleared at the start of every frame, so patterns and attack moves
            // must set them again on each frame they need them.
            doAfterImage = false;
            canSeePlayer = true;
            ignoreCreatureJumpOn = NoCollisions = ignoreCreaturePushing = false;
            canSeePlayerTimer = 999f;
            GameManager.lockedRoom = triggered;
            





            // Before the trigger, nothing else runs.
            if (!triggered)
            {
                CheckTrigger();
                return;
            }

            // Hair particles are emitted before the pause check, so they keep appearing while the
            // game is paused.
            if (phase == 2)
            {
                if(HP > 0f && !GameManager.instance.lowQ)
                {
                    HairParticles();
                }
            }

            if (GameManager.pause)
            {
                return;
            }

            // The transformation holds frames 7-8 in a sub-loop until the first unpaused update
            // after it is set. That update plays the transform sound, releases the loop and jumps
            // to frame 9, which matches inc_timer3 having been set to frame 9's time.
            if(Animator.currentAnim == transAnim && Animator.subLoop)
            {
                AudioManager.PlaySound("FB_Transform", 0.8f, 0f, 0f);
                Animator.SuspendSubLoop();
                Animator.SkipToFrame(9);
                GameManager.AddExtraObject(new WhiteBeamParticleForFinalBoss(worldCollider.getBottomCenter + new Vector2(facingRight ? 8 : -8, 0f)));
            }
            else if(!FinalBattleHasBegun)
            {
                // One-time intro on the first unpaused update after triggering: laugh, a 20-frame
                // delay, the boss health UI and the battle music.
                AudioManager.PlaySound("FB_Phase1_Laugh", 1f, 0f, 0f);
                FinalBattleHasBegun = true;
                BattleStartDelay = 20;
                GameManager.GetGameUI().SetBoss(this);
                AudioManager.PlayMusic("OST_DualityInOne", true, 0.5f, 0.02f, false);
            }
            else if(Animator.currentAnim == deathAnim)
            {
                // During the death animation, the beam is kept dead each frame, and the scripted
                // ending advances.
                beam.Refresh(Vector2.Zero, 0f, Beam.BeamState.Dead);
                // A fade countdown of 18 decrements on each update and calls TrueDie once when it
                // reaches 0; for example, if it is set at the end of one update, TrueDie runs 18
                // updates later.
                if(DieAndFadeStartTimer >= 0)
                {
                    DieAndFadeStartTimer--;

                    if(DieAndFadeStartTimer == 0)
                    {
                        TrueDie();
                        DieAndFadeStartTimer = -1;
                    }
                }
                // When the held death animation reaches frame 9, the last words play once, and the
                // next stage is armed.
                if (LastWords)
                {
                    if(Animator.GetFrameIndex == 9)
                    {
                        LastWords = false;
                        DialogueBoxSentence[] t =
                        {
                            new DialogueBoxSentence("…难以置信…", ContentBank.instance.mainFont54, new Color(236, 255, 119), 0.15f),
                            new DialogueBoxSentence("我可是山之主人……我绝不可能被一个凡人打败……", ContentBank.instance.mainFont54, new Color(236, 255, 119), 0.15f),
                            new DialogueBoxSentence("..........................", ContentBank.instance.mainFont54, new Color(236, 255, 119), 0.15f),
                            new DialogueBoxSentence("我明白了……你不是凡人……", ContentBank.instance.mainFont54, new Color(236, 255, 119), 0.15f)
                        };
                        foreach (DialogueBoxSentence o in t)
                            o.InitializeWords();

                        DialogueBox.StartText(t, new Color(158, 173, 67));

                        TimeToDieForReals = true;
                    }
                }
                else
                {
                    if(TimeToDieForReals)
                    {
                        if (HP <= 0)
                        {
                            // Starts the 18-frame countdown to TrueDie, jumps the death animation
                            // to frame 10 and loops frames 18-20.
                            DieAndFadeStartTimer = 18;
                            TimeToDieForReals = false;
                            Animator.SuspendSubLoop();
                            Animator.SkipToFrame(10);
                            Animator.SetSubLoop(18, 20, 200);
                        }
                    }
                }
            }

            // The start delay also holds back everything below, including the timers and move
            // picking.
            if (BattleStartDelay > 0)
            {
                BattleStartDelay--;
                return;
            }

            beamState = 0;
            // The pick timers only run outside hit-stop and stun, so hitting or stunning the boss
            // delays its next move.
            if (hitStop <= 0 && stun <= 0)
            {
                dec_timer1--;
                inc_timer1++;
            }


            if(phase == 1)
            {
                if(HP <= 0)
                {
                    foreach(var pattern in atkDict.Values)
                    {
                        pattern.state = AtkPatternState.dead;
                    }

                    teleporting = false;
                    goTeleport = false;
                    phase = 6;
                    attack_pick = ATK1_NONE;
                    dec_timer1 = 120;
                    inc_timer1 = 0;
                    inc_timer2 = 0;
                    inc_timer3 = 0;
                    Animator.SetAnimation(transAnim, true, true, 0);
                    Animator.SetSubLoop(7, 8, 600000);
                    inc_timer3 = transAnim.GetTimeToFrame(9);
                    RoomManager.instance.RemoveAllEnemies(false, true);

                    DialogueBoxSentence[] t =
                        {
                            new DialogueBoxSentence("怎么可能……人类怎么可能这么强？", ContentBank.instance.mainFont54, new Color(236, 255, 119), 0.15f),
                            new DialogueBoxSentence("只有恶魔能拥有如此力量……", ContentBank.instance.mainFont54, new Color(236, 255, 119), 0.15f),
                            new DialogueBoxSentence("但这还没结束……你的把戏跟我的精华相比不值一提！", ContentBank.instance.mainFont54, new Color(236, 255, 119), 0.15f)
                        };
                    foreach (DialogueBoxSentence o in t)
                        o.InitializeWords();

                    DialogueBox.StartText(t, new Color(158, 173, 67));
                }
            }

            if(phase == 6)
            {
                // Once Go2It reports the transformation done, phase 2 starts with a 120-frame wait
                // and zero fatigue, and idle animation handling is returned to HandleAnimStates.
                if (trans_done)
                {
                    AudioManager.PlaySound("FB_Phase2_Laugh", 1f, 0f, 0f);

                    teleporting = false;
                    goTeleport = false;
                    phase = 2;
                    attack_pick = ATK1_NONE;
                    dec_timer1 = 120;
                    inc_timer1 = 0;
                    inc_timer2 = 0;
                    inc_timer3 = 0;
                    fatigue = 0;

                    AnimStateOverride = false;
                }
            }
            // Beam base frames and shaft animation are reassigned on every frame to match the
            // current phase.
            if(phase == 1)
            {
                beam.beamBase = new QuickAnimData(beamBase, 42, 42, 0, 6, 4, 4);
                beam.shaftAnim = beamShaft;
            }
            else
            {
                beam.beamBase = new QuickAnimData(beamBase2, 93, 86, 0, 8, 4, 4);
                beam.shaftAnim = beamShaft2;
            }

            // Tracks the beam origin to the hitbox tagged with Data 9 whenever the current frame
            // has one.
            if(Hitboxes.Exists(b => b.Data == 9))
            {
                bPos = Hitboxes.Find(b => b.Data == 9).getCenter;
            }

            beam.knock = new Vector2(1f, -1f);

            // Only a living boss picks new moves, but patterns are still stepped below.
            if (stateGen == CreatureStateGen.alive)
            {
                Go2It();
            }
            HandlePatterns();

            // Timers must run after HandlePatterns: it clears pushing and jump-on flags and
            // unmoveable. AttackMoves then runs afterward and can set pushing flags again for the
            // tackle.
            Timers();
            Attacking();
            AttackMoves();
            beam.Update();

            // Standing still is forced while no horizontal move is set, while locked, or during
            // the teleport's relocation window.
            if (horizMove == HorizMove.none || charLock || teleporting)
            {
                stateMove = CreatureStateMove.stand;
                StopMoving();
            }


            // Once, on the first dead-state frame that carries animation events, the death burst
            // fires.
            if (!asploded && Animator.currentAnim != null && stateGen == CreatureStateGen.dead &&
                Animator.GetFrame().events.Count > 0)
            {
                int top = -5000;
                int lIndex = 0, lwidth = 0;
                // Finds the room rectangle with the largest getTop value and records its left edge
                // and width, so the blood rain covers an 800-pixel band above that rectangle.
                foreach (Rect rl in RoomManager.instance.currentRoom.roomWorldRects)
                {
                    if (rl.getTop > top)
                    {
                        top = rl.getTop;
                        lIndex = rl.getLeft;
                        lwidth = rl.getWidth;
                    }
                }
                RoomManager.instance.currentRoom.AddExtraGameObject(new EFF_screen_flash(20, 40, Color.Red));
                RoomManager.instance.currentRoom.roomRain.Add(new Rain(new Rect(lIndex, top - 800, lwidth, 800, 0), 510, 180, 0f, Color.Red, Color.Crimson, 1.5f, true) { bloodies = true });
                Camera.ShakeCamera(3f, 0.03f);
                RoomManager.instance.KillAllEnemies(false); 
                asploded = true;
            }

            // Push is cleared at the end of each frame, after all movement code has used it.
            pushVector = Vector2.Zero;
        }
        /// <summary>
        /// Clears per-frame movement flags; it runs after HandlePatterns in UpdateAI.
        /// </summary>
        void Timers()
        {
            canSeePlayer = true;
            ignoreCreaturePushing = false;
            ignoreCreatureJumpOn = false;
            unmoveable = false;
        }

        bool asploded = false;

        /// <summary>
        /// Wait, in frames, that HandlePatterns copies into dec_timer1 while a move runs; Go2It
        /// sets it per pick.
        /// </summary>
        int fatigue = 0;
        #endregion

        #region attack functions
        /// <summary>
        /// Death script flags: the battle intro has run, the fade countdown is armed, and the
        /// last-words dialogue is still pending. The countdown itself is -1 when idle.
        /// </summary>
        bool FinalBattleHasBegun = false;
        bool TimeToDieForReals = false;
        bool LastWords = false;
        int DieAndFadeStartTimer = -1;
        /// <summary>
        /// The boss never attacks through the base attack path: canAttack is forced false on every
        /// call, and all moves go through atkDict.
        /// </summary>
        public override void Attacking()
        {
            canAttack = false;

            #region break out of attack mode

            if (charLock || timeBetweenAttacksTimer > 0 || !triggered)
                return;
            #endregion
        }

        /// <summary>
        /// Frames left before the AI acts after the intro; set to 20 when the battle begins.
        /// </summary>
        int BattleStartDelay = 0;
        #region attack stuffs
        private static Attack beamAtk, beamAtk2, meleeAtk, uppercutAtk, groundpoundAtk, tackleAtk, leapAtk, grabAtk;

        public static void Poke() { }
        
        
        #endregion

        /// <summary>
        /// Adds per-frame movement, sounds and sub-loop control for whichever named attack
        /// attackProcessor is running. Tackle and grab also end themselves near arena edges and
        /// record that in dashFailure.
        /// </summary>
        private void AttackMoves()
        {
            if (attackProcessor.attack != null && attackProcessor.Active)
            {
                switch (attackProcessor.attack.Name)
                {
                    case "melee":
                        if(attackProcessor.frames == 1)
                        {
                            AudioManager.PlaySound("FB_Phase2_Punch", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f));
                        }
                        // Steps forward 2 pixels per frame between frames 21 and 44 of the punch,
                        // and only outside hit-stop.
                        if (attackProcessor.frames < 45 && attackProcessor.frames > 20 && hitStop <= 0)
                            Velocity += facingRight ? new Vector2(2, 0) : -new Vector2(2, 0);
                        break;
                    case "groundPound":
                        // After frame 1's time, an airborne boss dives at (±16, 8). On landing
                        // before frame 6, it stops and skips to frame 6, ending the queued
                        // sub-loop.
                        if (attackProcessor.frames > groundpoundAnim2.GetTimeToFrame(1))
                        {
                            if (collisions.airTime > 0)
                                Velocity = new Vector2(facingRight ? 16 : -16, 8);
                            else
                            {
                                if(attackProcessor.frames < groundpoundAnim2.GetTimeToFrame(6))
                                {
                                    Velocity = Vector2.Zero;
                                    attackProcessor.subloop = false;
                                    attackProcessor.SkipTo(Animator, groundpoundAnim2.GetTimeToFrame(6));
                                }
                            }
                        }
                        else
                        {
                            Velocity = Vector2.Zero;
                            // Before frame 1's time, the boss holds still, and a single sub-loop
                            // over frames 5-6 is queued for the airborne phase.
                            if (!attackProcessor.queueSubloop)
                                attackProcessor.QueueSubloop(groundpoundAnim2.GetTimeToFrame(5), groundpoundAnim2.GetTimeToFrame(6), 200);
                        }
                        break;
                    case "uppercut":

                        // Queues one sub-loop over frames 15-17, then rises at 12 pixels per frame
                        // once past frame 12's time.
                        if (!attackProcessor.queueSubloop)
                            attackProcessor.QueueSubloop(uppercutAnim2.GetTimeToFrame(15), uppercutAnim2.GetTimeToFrame(17), 1000);

                        if(attackProcessor.frames > uppercutAnim2.GetTimeToFrame(12))
                        {
                            Velocity = new Vector2(0, -12);
                        }
                        break;
                    case "tackle":
                        if(attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(ATK2_MELEE))
                        {
                            AudioManager.PlaySound("FB_Phase2_Tackle", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f));
                        }
                        // The tackle keeps accelerating only while a hitbox tagged with Data 2 is
                        // present.
                        bool shouldContinue = Hitboxes.Count(b => b.Data == 2) > 0;

                        // On the first frame, queues a sub-loop between just after frame 10's time
                        // and just before frame 13's time, which holds the charge until a hit
                        // releases it.
                        if (attackProcessor.frames == 1)
                            attackProcessor.QueueSubloop(attackProcessor.GetAnimation().GetTimeToFrame(ATK2_MELEE) + 1,
                                attackProcessor.GetAnimation().GetTimeToFrame(MISC_TURN) - 1, 5000);
                        if (attackProcessor.Hit == true)
                        {
                            attackProcessor.subloop = false;
                        }
                        else
                        {
                            if (shouldContinue)
                            {
                                // Adds 7 (ATK2_MELEE - 3) to Velocity.X every frame along the
                                // boss's facing, with after-images.
                                Velocity.X += facingRight ? ATK2_MELEE - 3 : -(ATK2_MELEE - 3);
                                doAfterImage = true;
                            }
                        }

                        ignoreCreaturePushing = true;
                        ignoreCreaturePushVal = 4;

                        // Facing a wall near an edge ends the attack at once and marks a failed
                        // dash, which makes a beam likely on the next pick.
                        if (Check_Dash_Termination() != 0)
                        {
                            attackProcessor.EndAttack(true);
                            dash_succeed = false;
                            dashFailure = true;
                        }
                        else
                        {
                            dash_succeed = true;
                        }
                        break;
                    case "grabatk":
                        // The grab approaches while any hitbox has Data 2 or higher.
                        shouldContinue = Hitboxes.Count(b => b.Data >= 2) > 0;

                        if (attackProcessor.frames == 1)
                            attackProcessor.QueueSubloop(grappleAnim2.GetTimeToFrame(6) + 1, grappleAnim2.GetTimeToFrame(9) - 1, 5000);
                        // The grab sound plays only on the frame the grapple is confirmed, because
                        // the sub-loop flag is cleared right after.
                        if(attackProcessor.confirmGrapple)
                        {
                            if (attackProcessor.subloop)
                            {
                                AudioManager.PlaySound("FB_Phase2_Grab", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f));
                            }
                            attackProcessor.subloop = false;
                        }
                        else
                        {
                            if (shouldContinue)
                            {
                                Velocity.X += facingRight ? ATK2_MELEE - 3 : -(ATK2_MELEE - 3);
                            }
                        }

                        // If the grapple was confirmed but is no longer active before frame 10,
                        // the attack skips straight to frame 10.
                        if(attackProcessor.confirmGrapple && !attackProcessor.Grappling && attackProcessor.frames < grappleAnim2.GetTimeToFrame(ATK2_MELEE))
                        {
                            attackProcessor.SkipTo(Animator, grappleAnim2.GetTimeToFrame(ATK2_MELEE));
                        }
                        
                        if (Check_Dash_Termination() != 0)
                        {
                            attackProcessor.EndAttack(true);
                            dash_succeed = false;
                            dashFailure = true;
                        }
                        else
                        {
                            dash_succeed = true;
                        }
                        break;
                    case "leapatk":
                        if(attackProcessor.frames == 16)
                        {
                            AudioManager.PlaySound("FB_Phase2_Dash", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f));
                        }
                        // Frames 16-29 lunge at 2 pixels per frame (ATK2_MELEE - 8) with a
                        // 70-frame constant push. Frames 30-60 move at 3.8 (MISC_DASH - 8.2) with
                        // a slight rise and a 30-frame push.
                        if (attackProcessor.frames > 15 && attackProcessor.frames < 30)
                        {
                            Velocity = new Vector2(facingRight ? ATK2_MELEE - 8f : -(ATK2_MELEE - 8f), 0f);
                            constantPush = new Vector2(Velocity.X, 0);
                            constantPushTimer = 70;
                        }

                        if (attackProcessor.frames >= 30 && attackProcessor.frames <= 60)
                        {
                            Velocity = new Vector2(facingRight ? MISC_DASH - 8.2f : -(MISC_DASH - 8.2f), -1);
                            constantPush = new Vector2(Velocity.X, 0);
                            constantPushTimer = 30;
                        }

                        if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(15))
                        {
                            AudioManager.PlaySound("FB_Phase2_Leap", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f));
                        }

                        break;
                }
            }
        }


        /// <summary>
        /// Returns 2 when the boss is past X 552 facing right or before X 88 facing left, meaning
        /// it is about to run into an arena edge; otherwise it returns 0. Every call also counts a
        /// dash frame outside hit-stop and stun.
        /// </summary>
        private int Check_Dash_Termination()
        {
            if (hitStop <= 0 && stun <= 0)
            {
                dash_dur++;
            }

            if (Position.X > 552f && facingRight)
                return 2;
            else if (Position.X < 88f && !facingRight)
                return 2;

            return 0;
        }
        #endregion

        protected override void CheckAttacks ()
        {
            // Attack processing goes straight through ProcessAttacks.
            ProcessAttacks();
        }

        protected override void CheckMovelist ( out Attack preparedAttack )
        {
            // There is no movelist; attacks come only from atkDict patterns.
            preparedAttack = null;
        }

        public override void Terminate ()
        {
            Remove = true;
        }

        /// <summary>
        /// Idle per phase only when no pattern owns the animation, the boss is not vulnerable, and
        /// no attack runs; phase 6 keeps the transformation animation.
        /// </summary>
        protected override void HandleAnimStates ()
        {
            if (AnimStateOverride) return;
            if (vulnerableTime > 0) return;
            if (!attacking && !attackProcessor.Active)
            {
                if (stateGen == CreatureStateGen.alive)
                {
                    if (phase == 1)
                        Animator.SetAnimation(idleAnim, true, false, 0);
                    else if (phase == 2)
                        Animator.SetAnimation(idleAnim2, true, false, 0);
                }
            }
        }

        /// <summary>
        /// Kills every pattern on each call. Before the transformation finishes, it stops there,
        /// leaving UpdateAI to turn 0 HP into phase 6. After that, it runs once: it records the
        /// unique kill, kills the room's enemies, sets the boss-killed flags, and starts the held
        /// death animation with last words pending.
        /// </summary>
        public override void Die ()
        {   
            //stupid hotfix
            foreach(var pattern in atkDict.Values)
            {
                pattern.state = AtkPatternState.dead;
            }

            if (!trans_done) return;

            // Repeated calls after the boss is dying or dead do nothing more.
            if (stateGen == CreatureStateGen.dead || stateGen == CreatureStateGen.dying ) return;
            stateMove = CreatureStateMove.stand;
            stateFight = CreatureStateFight.none;
            horizMove = HorizMove.none;
            Velocity = Vector2.Zero;

            AudioManager.StopMusic(true);
            

            // The same name, room and start-position key that Reset checks for a prior kill.
            if (!shouldRespawn)
            {
                dontReset = true;
                if (!GameManager.KilledUniqueEnemies.Contains(this.Name + roomID + this.startingPosition))
                    GameManager.KilledUniqueEnemies.Add(this.Name + roomID + this.startingPosition);
            }

            fieryDeath = false;
            base.Die();
            RoomManager.instance.KillAllEnemies(true);

            if (RoomManager.instance.currentRoom.roomType == RoomType.boss)
                RoomManager.instance.currentRoom.bossKilled = true;

            GameManager.UltraFlash(45);
            GameManager.BossFinalKilled = true;
            // A no-damage flag is recorded only if the player took no hit in this room.
            if (!GameManager.GetPlayer().TookHitInThisRoom)
                GameManager.BossFinalNoDamage = true;

            

            Animator.SuspendSubLoop();
            Animator.SetAnimation(deathAnim, true, true, 0);
            // Holds death frames 7-9 until UpdateAI plays the last words at frame 9 and later
            // skips ahead.
            Animator.SetSubLoop(7, 9, 999999999);

            GameManager.GetGameUI().StopBoss(false);
            // Keeps the room locked while the death script plays out.
            GameManager.lockedRoom = true;

            LastWords = true;
        }

        /// <summary>
        /// Final exit: shakes the camera, plays the death sound, and starts a fade to black that
        /// calls GameManager.FinalBossKilled afterwards. It also spawns a column of blood-beam
        /// particles above the boss.
        /// </summary>
        public void TrueDie()
        {
            Camera.ShakeCamera(6f, 0.1f);
            AudioManager.PlaySound("FinalBossDeath", 1f);

            // Clearing queued fade events first ensures FinalBossKilled is the only thing that
            // runs after this fade out.
            EventManager.ClearFadeInAndOutEvents();
            EventManager.EventsAfterFadeOut += GameManager.FinalBossKilled;
            GameManager.instance.game.StartFadeToBlack(960f, 600f, 0.0075f, true);

            // Particles start 104 pixels above the collider centre, offset 3 or 12 pixels left
            // depending on facing.
            Vector2 bcent = worldCollider.getCenter;
            bcent.Y -= 104;
            Texture2D cool = ContentBank.instance.GetTexture("bloodbeam");
            int bang = 24;
            float addX = facingRight ? 3 : 12;
            for (int i = 0;i < 18;i++)
            {
                Rectangle coolRect;
                // Source rectangles: the first three columns of the top row, then alternating
                // columns 1 and 2 of that row, and the bottom row's three columns for the last
                // three steps.
                switch(i)
                {
                    case 0: coolRect = new Rectangle(0, 0, 17, 85); break;
                    case 1: coolRect = new Rectangle(17, 0, 17, 85); break;
                    case 2: coolRect = new Rectangle(34, 0, 17, 85); break;
                    case 3: coolRect = new Rectangle(17, 0, 17, 85); break;
                    case 4: coolRect = new Rectangle(34, 0, 17, 85); break;
                    case 5: coolRect = new Rectangle(17, 0, 17, 85); break;
                    case 6: coolRect = new Rectangle(34, 0, 17, 85); break;
                    case 7: coolRect = new Rectangle(17, 0, 17, 85); break;
                    case 8: coolRect = new Rectangle(34, 0, 17, 85); break;
                    case 9: coolRect = new Rectangle(17, 0, 17, 85); break;
                    case 10: coolRect = new Rectangle(34, 0, 17, 85); break;
                    case 11: coolRect = new Rectangle(17, 0, 17, 85); break;
                    case 12: coolRect = new Rectangle(34, 0, 17, 85); break;
                    case 13: coolRect = new Rectangle(17, 0, 17, 85); break;
                    case 14: coolRect = new Rectangle(34, 0, 17, 85); break;
                    case 15: coolRect = new Rectangle(0, 85, 17, 85); break;
                    case 16: coolRect = new Rectangle(17, 85, 17, 85); break;
                    case 17: coolRect = new Rectangle(34, 85, 17, 85); break;
                    default: coolRect = new Rectangle(0, 0, 17, 85); break;
                }
                // Each step stacks three particles 83 pixels apart, and the fourth argument grows
                // by 8 per step, from 24 up to 160.
                for(int j = 0;j < 3;j++)
                {
                    float addY = j * 83;
                    GameManager.AddExtraObject(new ParticleThatIsActuallyGameObject(bcent - new Vector2(addX, addY), cool, 8, bang, coolRect, default(Color), false));
                }
                bang += 8;
            }
        }

        /// <summary>
        /// Kills the room's enemies and plays the boss-defeated sound.
        /// </summary>
        public void DelayedMusic()
        {
            RoomManager.instance.KillAllEnemies(false);
            AudioManager.PlaySound("BossDefeated");
        }

        #region draws

        /// <summary>
        /// Draws the boss with hit-state tinting while alive, or fades it by vanish time once dead,
        /// then after-images, extras, debug hitboxes and finally the beam.
        /// </summary>
        public override void Draw ( SpriteBatch spriteBatch )
        {
            // Skips drawing on frames without an update, unless a super-move pause is active.
            if (!updatedThisFrame && GameManager.instance.super_move_pause < 0)
                return;

            if (hyperArmourFlash > 0) hyperArmourFlash--;
            texture = Animator.GetTexture();

            Color originalColor = drawColor;

            if (hidden)
            {
                // While hidden, alpha is reduced by the room's SecretAlpha for this draw only;
                // drawColor is restored at the end.
                drawColor.A = (byte)(drawColor.A - drawColor.A * RoomManager.instance.currentRoom.SecretAlpha);
            }

            if (texture != null)
            {
                SpriteEffects flip = facingRight != spriteOrientationRight ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                HandleFacingSprite();
                if (!hideCreature)
                {
                    if (stateGen == CreatureStateGen.alive)
                    {
                        outline.Draw(spriteBatch);
                        if (drawColor.A > 0)
                        {
                            // Tint priority: purple during hyper-armour flash, then red when hurt,
                            // then yellow when stunned. More than 3 invisibility frames halves the
                            // alpha.
                            Color cColor = drawColor;
                            if (hyperArmourFlash > 0) cColor = Color.Purple;
                            else if (hurt > 0) cColor = Color.Red;
                            else if (stun > 0) cColor = Color.Yellow;
                            if (invisFrames > 3) cColor = new Color(cColor, ((float)drawColor.A / (float)255.5) * 0.5f);

                            // Redden rebuilds the colour from drawColor, boosting red and cutting
                            // green and blue. For example, redden 0.5 on white gives (1.5, 0.5,
                            // 0.5), which Color clamps to (255, 128, 128).
                            if (redden > 0f)
                            {
                                redden = FunctionDump.Clamp(0f, redden, 1f);
                                Vector4 mixLerp = drawColor.ToVector4();
                                mixLerp.X *= 1f + redden;
                                mixLerp.Y *= 1f - redden;
                                mixLerp.Z *= 1f - redden;
                                cColor = new Color(mixLerp);
                            }

                            spriteBatch.Draw(texture, spritePosition,
                            new Rectangle?(Animator.GetTextureRectangle()),
                            cColor, spriteRotation, spriteOrigin, spriteScale, flip, drawZ);

                            // When a hitbox tagged with Data 10 exists, the top 48-pixel strip of
                            // the current frame is also drawn into a frame-sized rectangle 48
                            // pixels below the sprite's frame height, at drawZ + 0.1.
                            if(Hitboxes.Exists(b => b.Data == ATK2_MELEE))
                            {
                                Rectangle mainRect = Animator.GetTextureRectangle();
                                spriteBatch.Draw(texture, new Rectangle((int)spritePosition.X, (int)spritePosition.Y + mainRect.Height + 48, mainRect.Width, mainRect.Height),
                                    new Rectangle?(new Rectangle(mainRect.X, mainRect.Y, mainRect.Width, 48)), cColor, 0f, spriteOrigin, flip, drawZ + 0.1f);
                            }
                        }
                    }
                    else
                    {
                        // Opacity is three times the remaining vanish fraction, capped at 1. With
                        // the 99999 maximum from Init, the boss stays fully opaque until less than
                        // a third of that time remains.
                        float percent = 1f;
                        if (dvanishTimeMax != 0)
                        {
                            percent = (float)deathvanishTime / (float)dvanishTimeMax;
                            percent = Math.Min(1f, percent * 3f);
                            if (percent < 0f) percent = 0f;
                            if (percent > 1f) percent = 1f;
                        }
                        Color cColor = new Color(drawColor, percent);
                        if (redden > 0f)
                        {
                            redden = FunctionDump.Clamp(0f, redden, 1f);
                            Vector4 mixLerp = cColor.ToVector4();
                            mixLerp.X *= 1f + redden;
                            mixLerp.Y *= 1f - redden;
                            mixLerp.Z *= 1f - redden;
                            cColor = new Color(mixLerp);
                        }
                        if (percent > 0)
                            spriteBatch.Draw(texture, spritePosition,
                            new Rectangle?(Animator.GetTextureRectangle()),
                            cColor, spriteRotation, spriteOrigin, spriteScale, flip, drawZ);
                    }
                }
                
            }

            AfterImages();
            DrawExtra(spriteBatch);

            
            if (Debug.showCreatureColliders)
            {
                foreach (Rect r in Hitboxes)
                {
                    Debug.DrawBorder(spriteBatch, r, 1, Color.Tomato);
                }
            }

            // The boss leaves hidden mode only once it is drawn at full alpha and inside the
            // camera.
            if (hidden)
            {
                if (drawColor.A >= originalColor.A)
                {
                    if (FunctionDump.RectIsInsideCamera(worldCollider, true))
                        hidden = false;
                }
                drawColor = originalColor;
            }
            // The beam is drawn last, in every state, after the sprite and debug borders.
            DrawBeam(spriteBatch);
        }

        private void DrawBeam(SpriteBatch spriteBatch)
        {
            beam.Draw(spriteBatch);
        }
        #endregion
    }
}
