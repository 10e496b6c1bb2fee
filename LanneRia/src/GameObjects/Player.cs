/*
 * Drives the controllable character each update. Update runs state processing, then CheckAttacks,
 * which asks CheckMovelist for the next Attack and also runs the per-update case of whatever
 * attack is active; then MoveInput with its friction, dash and jump handling; then gravity,
 * collisions, timers, HandleAnimStates and liquid effects, before the base Creature update. Init
 * fills the animation cache and builds the Attack objects, which Sounds recognises by reference
 * while the CheckMovelist switch and each Attack's Followups use its Name string, so those names
 * must stay in step. Many int fields are countdowns that stop at or below zero, and the dash state
 * (dashVal, dashDir, airDashDir, dashLerp) is shared by input, speed caps and animation choice.
 * Sub-weapons live in a list built by InitSubs with curSubweapon pointing at the equipped entry,
 * and dying either spends the Immortal status or starts a fade whose callback calls Respawn, which
 * reloads the save or begins a new game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    /// <summary>
    /// Most tuning is assigned in Init rather than in field initialisers, and Respawn resets only
    /// the combat and movement values it names, leaving the attack definitions and the animation
    /// cache as they are.
    /// </summary>
    public class Player : Creature
    {
        /// <summary>
        /// True exactly while dashVal is positive; DashInput sets dashVal to dashSpeed or 55% of
        /// it, and CheckDash drains it every update.
        /// </summary>
        public bool Dashing { get { return dashVal > 0; } }
        public Player_WingEffect GetWingEffect { get { return wingEffect; } }
        /// <summary>
        /// Set by SubSelection after a swap. While it is true, CheckAttacks processes neither the
        /// shield nor the sub button, and it clears on the first update the sub button is not held,
        /// so the press that changed the selection cannot also use the new item.
        /// </summary>
        private bool subonhold;
        /// <summary>
        /// Built by InitSubs in the order that quick-swap cycling follows. SubWeapon is a class, so
        /// when curSubweapon refers to an entry here, count changes made through it show in the
        /// list; otherwise it is a separate SubWeapon whose sub is None.
        /// </summary>
        public List<SubWeapon> subweapons;
        public SubWeapon curSubweapon;
        /// <summary>
        /// Upper bound for Heal, the god-mode refill in Update and the Immortal revive in Die,
        /// which restores half of it.
        /// </summary>
        public float maxHP;
        public float startingSTM;
        /// <summary>
        /// Breath budget in updates: starts at 240, drops by one per update while fully underwater
        /// without the WaterBreath powerup, and returns to 240 as soon as either condition stops
        /// holding.
        /// </summary>
        public float waterbreathing;

        #region Combat
        /// <summary>
        /// Index of the next step in the light, crouch or heavy chain (0, 1 or 2); written by the
        /// active-attack cases in CheckMovelist and cleared by CheckAttacks once combotimer has run
        /// below zero.
        /// </summary>
        byte attackCombo;
        /// <summary>
        /// While a chained attack runs, its case in CheckMovelist keeps this at 15, and
        /// CheckAttacks then takes one off, leaving 14. After the attack ends it keeps counting
        /// down, so CheckMovelist can still read the chain index on 16 more updates; it is cleared
        /// at the end of the 16th.
        /// </summary>
        int combotimer;
        /// <summary>
        /// Sign applied on top of facing in CheckDash: facing left with dashDir -1 gives Velocity.X
        /// = -1 * -1 * 9 = +9, so a right dash while facing left moves right.
        /// </summary>
        int dashDir;
        /// <summary>
        /// Set to 20 when a dash starts and counted down only once dashVal is spent; it must be
        /// zero or below for DashInput to start another dash, and a ground jump lowers it to 3 if
        /// it is higher.
        /// </summary>
        int dashCD;
        /// <summary>
        /// dodgeFramesMax is the dodge window each dash opens, halved to 6 for a full-speed dash;
        /// dodgeInvisMax is the invisibility and dodgeSuccess time granted when that window catches
        /// a hit.
        /// </summary>
        int dodgeFramesMax = 12, dodgeInvisMax = 30;
        /// <summary>
        /// Records Position at the moment TriggerDodge fires.
        /// </summary>
        Vector2 dodgePos = Vector2.Zero;
        /// <summary>
        /// Remaining dash strength, positive while dashing. Besides dashes, several attack cases in
        /// CheckMovelist set it directly, for example to 2 to keep a dash attack sliding, and
        /// StopDashing and Knockback zero it.
        /// </summary>
        float dashVal;
        /// <summary>
        /// Twice speed, so 7.6 with the 3.8 set in Init. Draining dashDec (0.8) per update in
        /// CheckDash, a full 7.6 ground dash lasts 10 updates (7.6 minus nine drains is 0.4, the
        /// tenth makes it negative), and a 4.18 back dash lasts 6.
        /// </summary>
        float dashSpeed;
        float dashDec;
        /// <summary>
        /// Dodge window countdown. Update parks it at -1 whenever no dash is running or the
        /// DashDodge powerup is missing, so CheckSpecialProtection sees a positive value only
        /// during a dash with that powerup.
        /// </summary>
        int dodgeFrames;
        /// <summary>
        /// Set together with invisFrames by TriggerDodge and counted down to -1 in Update.
        /// </summary>
        int dodgeSuccess;
        /// <summary>
        /// Perfect-block window: CheckAttacks sets it to 8 when the shield goes up, Update counts
        /// it down, and CheckSpecialProtection needs it positive.
        /// </summary>
        int perfectBlock;
        /// <summary>
        /// Lockout of 10 updates after a perfect block, during which CheckSpecialProtection grants
        /// no other.
        /// </summary>
        int perfectBlockSuccess;
        /// <summary>
        /// Refreshed to 30 on every update the shield is held and counted down in Update.
        /// CheckAttacks opens a perfectBlock window only when this is at or below zero, so holding
        /// the shield, or raising it again before this has run down, gives no fresh window.
        /// </summary>
        int noBlockSpammerino;
        bool freeCancel;
        /// <summary>
        /// 0 means no air dash; 1 or 2 is a horizontal air dash started while facing right or left;
        /// any other positive value takes the vertical branch of CheckDash and the vertical art in
        /// HandleAnimStates when it is 3.
        /// </summary>
        short airDashDir;
        /// <summary>
        /// Dashes still available: CheckDash refills it to 1 on the ground and zeroes it in the air
        /// without AirDash; an air dash, the secret grab and the rekka each spend one.
        /// </summary>
        short dashUses;
        /// <summary>
        /// Blocks a second heavyAir or rekka until landing; CheckMovelist clears it whenever
        /// airTime is zero or below.
        /// </summary>
        bool heavyAttackUsed;
        /// <summary>
        /// Updates spent holding heavy inside the charge window of charHeavy. Above 50 the swing
        /// gains guardbreaker and critical, from 50 the crimson outline shows, and CheckAttacks
        /// zeroes it once heavyAttack is no longer the current attack.
        /// </summary>
        int heavyChargeVal;
        /// <summary>
        /// Counts the 20 slow rising updates a ground pound spends before it starts to fall.
        /// </summary>
        int groundpoundRise;
        /// <summary>
        /// Set when light is pressed again while the run attack is already running; at the midpoint
        /// of the run attack it decides whether the attack carries on to its second swing or ends
        /// there.
        /// </summary>
        bool runAttackCont;
        /// <summary>
        /// True once the run attack animation has reached frame 4, so HandleAnimStates resumes the
        /// run cycle at frame 3 instead of frame 1.
        /// </summary>
        bool reachedRunSecond;
        /// <summary>
        /// Set only when a heavy press arrives during an active ground pound and cleared again in
        /// the same block, so that press does not restart the pound.
        /// </summary>
        bool groundPoundOn;
        /// <summary>
        /// Heavy presses made on the ground outside recovery frames; kept at 0 without HammerCombo.
        /// A positive count during heavyAttack or heavyAttack2 recovery chains the next hammer
        /// step.
        /// </summary>
        int heavyComboPresses;
        #endregion

        /// <summary>
        /// When true, Update skips gravity and collisions, moves the character 4 pixels per held
        /// direction and keeps invisFrames at 2.
        /// </summary>
        public bool DebugNoClip;

        /// <summary>
        /// Each Attack below is configured in Init. Sounds tells them apart by reference, while the
        /// CheckMovelist switch and the Followups tables use each attack's Name string, so a
        /// renamed Name has to be changed in all of those places.
        /// </summary>
        public Attack lightAttack;
        public Attack lightAttack2;
        public Attack lightAttack3;
        public Attack heavyAttack;
        public Attack rekkaAttack;
        public Attack rangedAtk;
        public Attack rangedAtkAir;
        public Attack heavyAir;
        public Attack groundPound;
        public Attack runAttack;
        public Attack lightAir2;
        public Attack lightAir;
        public Attack spearThrow;
        public Attack dashAttack;
        public Attack shunGoku;
        public Attack divekickAttack;
        public Attack divekickUAttack;
        public Attack heavyDashAtk;
        public Attack heavyAttack2;
        public Attack heavyAttack3;
        public Attack uppercutG;
        public Attack uppersmash;
        public Attack crouchAtk1;
        public Attack crouchAtk2;
        public Attack crouchAtk3;
        /// <summary>
        /// Last non-null attack seen at the end of Update; HandleAnimStates reads it on the
        /// following update to continue the run cycle after a run attack, then clears it.
        /// </summary>
        private Attack oldAttack;
        /// <summary>
        /// Animation and frame index captured in CheckAttacks just before a new attack starts.
        /// </summary>
        private Animation oldAnim;
        private int oldIndex;

        /// <summary>
        /// Unlock flags that gate most moves below; reset in Init and, for a new game, in Respawn.
        /// </summary>
        public PlayerPowerups powerups;

        /// <summary>
        /// Refilled on every grounded update in MoveInput when the DoubleJump powerup is owned and
        /// the character is not in magma; spent by the double jump in MoveInput or by the double
        /// jump that cancels a divekick.
        /// </summary>
        public bool canDoubleJump;
        /// <summary>
        /// Set to doublejumpnum by a double jump and decremented at the end of Update. While it is
        /// positive, the air branch of HandleAnimStates plays the doublejump animation, and that
        /// branch zeroes it early once the wing effect is past index 7.
        /// </summary>
        private int doubleJumped;
        public bool ultraDash;
        /// <summary>
        /// Extra allowance above speed for the horizontal cap in MoveGravity: held at dashSpeed -
        /// speed (3.8) while dashing, then reduced by 1.5 per grounded update or 0.1 per airborne
        /// one. After an air dash the cap therefore eases from 7.6 back to 3.8 over 38 updates.
        /// </summary>
        private float dashLerp;
        /// <summary>
        /// Wing visuals of the double jump: activated with each double jump, updated in
        /// HandleAnimStates, drawn on both sides of the body, and its timing sets doublejumpnum and
        /// the doublejump animation phases.
        /// </summary>
        private Player_WingEffect wingEffect;

        /// <summary>
        /// The four smoke textures DustParticles picks from at random.
        /// </summary>
        private List<Texture2D> smokes;
        private Texture2D bubblessmall, bubblesbig;

        /// <summary>
        /// Light companion toggled by the Lantern sub-weapon; Update and Draw call it every update,
        /// and RoomChanged moves it onto the character.
        /// </summary>
        private Lantern lantern;
        public Lantern GetLantern() { return lantern; }

        public Vector2 RoomEnterPosition;
        /// <summary>
        /// Cleared by Init and RoomChanged and set by TookHit when the hit dealt damage.
        /// </summary>
        public bool TookHitInThisRoom;

        #region Movement vars
        /// <summary>
        /// A jump sets upward speed to jumpMax (9) times the liquid multiplier. Releasing jump
        /// early clamps the rise to jumpMin (4), or to 8 once the double jump has been spent, which
        /// separates short hops from full jumps.
        /// </summary>
        private float jumpMin = 4, jumpMax = 9;
        #endregion

        /// <summary>
        /// Bonus fraction of each attack's Damage, from 0 to 0.5, computed by CalculateExtraDamage
        /// and used to fill Attack.AdditionalDamage.
        /// </summary>
        private float damageModifier;
        /// <summary>
        /// attacksoundplayed keeps a one-shot attack or shield sound from repeating while its
        /// trigger frame lasts; movesoundplayed does the same for each footstep frame of the run
        /// cycle.
        /// </summary>
        bool attacksoundplayed, movesoundplayed;

        /// <summary>
        /// Shown by BossKilled; its words are prepared at the end of Init.
        /// </summary>
        DialogueBoxSentence[] PowerUpMessage = new DialogueBoxSentence[]
        {
          new DialogueBoxSentence("吸收了怪物的>精华>之后，你感到体内涌动着一股<力量<……",
                              ContentBank.instance.mainFont54, Color.Orange, 0.15f)
        };

        /// <summary>
        /// When true, the right and left dash buttons dash toward those screen sides and only a
        /// dash matching facing is at full speed; when false, the right button is forward and the
        /// left is backward.
        /// </summary>
        public bool absoluteDashing = true;
        /// <summary>
        /// Scales both walking acceleration in MoveInput and friction in StopPlayer.
        /// </summary>
        float speedAdjust = 0.6f;
        /// <summary>
        /// Colour of the liquid last touched, reused for bubbles, splashes and footsteps on a
        /// liquid surface.
        /// </summary>
        private Color waterCol = Color.White;
        /// <summary>
        /// Surface height of the liquid currently entered; float.MaxValue means none is known,
        /// which suppresses the entry and exit splash.
        /// </summary>
        private float waterTop = float.MaxValue;

        /// <summary>
        /// Grappled state from the previous update, so the grab sound plays only on the update the
        /// grapple begins.
        /// </summary>
        bool oldGrapped;

        /// <summary>
        /// Length of the double jump pose, taken from the wing effect timing in Init; -1 before
        /// Init runs.
        /// </summary>
        int doublejumpnum = -1;
        public Player(Vector2 position, int width, int height)
        {
            Init(position, width, height);
        }

        /// <summary>
        /// Order matters here: InitSubs runs before anything touches curSubweapon, and the
        /// animation cache is filled before SetAnimation("idle") and before HandleAnimStates looks
        /// up its keys. Every Attack gets all of its tuning in this method, so a new move needs an
        /// entry here, a case in Sounds if it has a sound, and a case in the CheckMovelist switch
        /// if it needs per-update behaviour.
        /// </summary>
        private void Init(Vector2 position, int width, int height)
        {
            InitSubs();
            drawZ = 0.6f;
            forceUpdate = dontReset = true;
            powerups.Reset();
            Width = width;
            Height = height;
            Position = position;
            minHurt = 10;
            gameobjType = GOType.player;
            Name = "Player";
            // All three start at 5, so healing caps at 5 HP and the Immortal revive restores 2.5.
            HP = startingHP = maxHP = 5;
            startingPosition = Position;
            Weight = 0f;
            type = CreatureType.player;
            speed = 3.8f;
            // 7.6 with the speed above; MoveGravity caps dashing speed at this, and rekka at twice
            // this, each times the liquid multiplier.
            dashSpeed = speed * 2;
            dashDec = 0.8f;
            wingEffect = new Player_WingEffect(this);
            // Ties the length of the double jump pose to the wing effect reaching its eighth
            // frame.
            doublejumpnum = wingEffect.GetTimeToFrame(8);
            DebugNoClip = false;
            afterImageColor = new Color(Color.Red, 0.5f);
            lightSource.Init(ContentBank.instance.GetTexture("lighttest"), true, 0.77f, 0.88f, 0.01f, -8);

            STM_RegenPerSecond = 1;
            startingSTM = maxSTM;
            smokes = new List<Texture2D>();
            // Loads smokeparticle1 to smokeparticle4; DustParticles indexes this list from 0 to
            // Count - 1.
            for (int i = 1; i <= 4; i++)
            {
                string key = "smokeparticle" + i;
                smokes.Add(ContentBank.instance.GetTexture(key));
            }
            bubblessmall = ContentBank.instance.GetTexture("bubblessmall");
            bubblesbig = ContentBank.instance.GetTexture("bubblesbig");
            string animSrc = "Content//Textures//Player//";
            // These keys are the names HandleAnimStates asks for, so each has to be added here
            // before any lookup.
            Animator.AnimationCache.Add("run", Animation.Load("char_run.xml", animSrc));
            Animator.AnimationCache.Add("idle", Animation.Load("char_idle.xml", animSrc));
            Animator.AnimationCache.Add("jump", Animation.Load("char_jump.xml", animSrc));
            Animator.AnimationCache.Add("doublejump", Animation.Load("char_doublejump.xml", animSrc));
            Animator.AnimationCache.Add("crouch", Animation.Load("char_crouch.xml", animSrc));
            Animator.AnimationCache.Add("block", Animation.Load("char_parryhigh.xml", animSrc));
            Animator.AnimationCache.Add("blockLow", Animation.Load("char_parrylow.xml", animSrc));
            Animator.AnimationCache.Add("death", Animation.Load("char_death.xml", animSrc));
            Animator.AnimationCache.Add("hit", Animation.Load("char_hit.xml", animSrc));
            Animator.AnimationCache.Add("dash_h", Animation.Load("char_dashh.xml", animSrc));
            Animator.AnimationCache.Add("airdash_h", Animation.Load("char_airdashh.xml", animSrc));
            Animator.AnimationCache.Add("dash_v", Animation.Load("char_dashv.xml", animSrc));
            Animator.AnimationCache.Add("dash_back", Animation.Load("char_dashback.xml", animSrc));
            Animator.AnimationCache.Add("knockback", Animation.Load("char_knockback.xml", animSrc));
            Animator.SetAnimation("idle", true, true); //forceOverlap true so frame index resets to 0, since we start in a different anim.
            deathvanishTime = 240;

            // First ground light attack. Its Followups let charLight2 or charHeavy begin from
            // recovery, and the charLight case in CheckMovelist advances attackCombo to 1 while it
            // runs.
            lightAttack = new Attack();
            lightAttack.Anim = Animation.Load("char_light_attack.xml", animSrc);
            lightAttack.RecoveryFrames = 42; //extra frames at the end of the animation
            lightAttack.EndBuffer = 6;
            lightAttack.Name = "charLight";
            lightAttack.Followups.Add("charLight2", FollowUpType.SkipRecoveryToStartup);
            lightAttack.Followups.Add("charHeavy", FollowUpType.SkipRecoveryToStartup);
            lightAttack.StartupFrames = 8;
            lightAttack.WhiffStun = 0;
            lightAttack.CharPush = 1.0f;
            lightAttack.Damage = 1;
            lightAttack.StunValue = 10;
            lightAttack.BlockStun = 3;
            lightAttack.FramesBeforeFollowUp = 16;
            lightAttack.LockStart = 0;
            lightAttack.LockEnd = 20;
            // CheckAttacks refuses a move only when its cost exceeds STM and subtracts only
            // positive costs, so a negative cost such as this one neither blocks the move while
            // STM is non-negative nor is deducted there.
            lightAttack.StaminaCost = -8;
            lightAttack.HitsparkID = 2;

            lightAttack.AtkElement = AttackElement.Slash;
            lightAttack.AFlags = AFlag.allowDashCancel | AFlag.allowJumpCancel;
            //X
            lightAttack2 = new Attack();
            // Second ground light. It chains into charLight3 from recovery, and into charHeavy
            // with SkipRecoveryToNormal rather than the startup-skipping type the first light
            // uses.
            lightAttack2.Anim = Animation.Load("char_light_attack_2.xml", animSrc);
            lightAttack2.RecoveryFrames = 48; //extra frames at the end of the animation
            lightAttack2.EndBuffer = 6;
            lightAttack2.Name = "charLight2";
            lightAttack2.Followups.Add("charLight3", FollowUpType.SkipRecoveryToStartup);
            lightAttack2.Followups.Add("charHeavy", FollowUpType.SkipRecoveryToNormal);
            lightAttack2.StartupFrames = 8;
            lightAttack2.WhiffStun = 0;
            lightAttack2.CharPush = 1.0f;
            lightAttack2.Damage = 1;
            lightAttack2.StunValue = 10;
            lightAttack2.BlockStun = 3;
            lightAttack2.FramesBeforeFollowUp = 16;
            lightAttack2.LockStart = 0;
            lightAttack2.LockEnd = 20;
            lightAttack2.StaminaCost = -8;
            lightAttack2.HitsparkID = 3;
            lightAttack2.AtkElement = AttackElement.Slash;
            lightAttack2.AFlags = AFlag.allowDashCancel | AFlag.allowJumpCancel;
            //XX
            lightAttack3 = new Attack();
            // Finisher of the ground light chain: it has no Followups, and its CheckMovelist case
            // sets attackCombo and combotimer to 0 so the next press starts over with lightAttack.
            lightAttack3.Anim = Animation.Load("char_light_attack_3.xml", animSrc);
            lightAttack3.RecoveryFrames = 22;
            lightAttack3.EndBuffer = 4;
            lightAttack3.Name = "charLight3";
            lightAttack3.StartupFrames = 8;
            lightAttack3.WhiffStun = 0;
            lightAttack3.CharPush = 1.2f;
            lightAttack3.Damage = 0.75f;
            lightAttack3.StunValue = 20;
            lightAttack3.BlockStun = 3;
            lightAttack3.FramesBeforeFollowUp = 16;
            lightAttack3.LockStart = 0;
            lightAttack3.LockEnd = 25;
            lightAttack3.StaminaCost = -12;
            lightAttack3.HitStopNum = 12;
            lightAttack3.HitsparkID = 1;
            lightAttack3.ShakeDef = 20;
            lightAttack3.Multihit = new List<int> { 10, 20, 30 };
            lightAttack3.AtkElement = AttackElement.Slash;
            lightAttack3.AFlags = AFlag.allowDashCancel | AFlag.allowJumpCancel;
            //Crouch, 1
            crouchAtk1 = new Attack();
            // First crouch step. The three crouch attacks lead into one another in a cycle through
            // their Followups, hit low, and their CheckMovelist cases set charLock so the
            // character cannot walk out of them.
            crouchAtk1.Anim = Animation.Load("char_crouch_atk1.xml", animSrc);
            crouchAtk1.RecoveryFrames = 22;
            crouchAtk1.EndBuffer = 0;
            crouchAtk1.Name = "charCrouch1";
            crouchAtk1.Followups.Add("charCrouch2", FollowUpType.SkipRecoveryToStartup);
            crouchAtk1.StartupFrames = 8;
            crouchAtk1.Damage = 0.6f;
            crouchAtk1.StunValue = 10;
            crouchAtk1.BlockStun = 3;
            crouchAtk1.CharPush = 0.0f;
            crouchAtk1.HitStopNum = 0;
            crouchAtk1.SelfPushOnHit = Vector2.Zero;
            crouchAtk1.FramesBeforeFollowUp = 16;
            crouchAtk1.LockStart = 0;
            lightAttack.LockEnd = 20;
            crouchAtk1.StaminaCost = -5;
            crouchAtk1.HitsparkID = 2;

            crouchAtk1.AtkHeight = AttackHeight.Low;
            crouchAtk1.AtkElement = AttackElement.Pierce;
            crouchAtk1.AFlags = AFlag.allowDashCancel | AFlag.allowJumpCancel;
            //Crouch, 2
            crouchAtk2 = new Attack();
            crouchAtk2.Anim = Animation.Load("char_crouch_atk2.xml", animSrc);
            crouchAtk2.RecoveryFrames = 22;
            crouchAtk2.EndBuffer = 0;
            crouchAtk2.Name = "charCrouch2";
            crouchAtk2.Followups.Add("charCrouch3", FollowUpType.SkipRecoveryToStartup);
            crouchAtk2.StartupFrames = 8;
            crouchAtk2.Damage = 0.6f;
            crouchAtk2.StunValue = 10;
            crouchAtk2.BlockStun = 3;
            crouchAtk2.CharPush = 0.0f;
            crouchAtk2.HitStopNum = 0;
            crouchAtk2.SelfPushOnHit = Vector2.Zero;
            crouchAtk2.FramesBeforeFollowUp = 16;
            crouchAtk2.LockStart = 0;
            lightAttack.LockEnd = 20;
            crouchAtk2.StaminaCost = -5;
            crouchAtk2.HitsparkID = 2;

            crouchAtk2.AtkHeight = AttackHeight.Low;
            crouchAtk2.AtkElement = AttackElement.Pierce;
            crouchAtk2.AFlags = AFlag.allowDashCancel | AFlag.allowJumpCancel;
            //Crouch, 3
            crouchAtk3 = new Attack();
            crouchAtk3.Anim = Animation.Load("char_crouch_atk3.xml", animSrc);
            crouchAtk3.RecoveryFrames = 22; //extra frames at the end of the animation
            crouchAtk3.EndBuffer = 0;
            crouchAtk3.Name = "charCrouch3";
            crouchAtk3.Followups.Add("charCrouch1", FollowUpType.SkipRecoveryToStartup);
            crouchAtk3.StartupFrames = 8;
            crouchAtk3.Damage = 0.9f;
            crouchAtk3.StunValue = 10;
            crouchAtk3.BlockStun = 3;
            crouchAtk3.CharPush = 0.0f;
            crouchAtk3.HitStopNum = 0;
            crouchAtk3.SelfPushOnHit = Vector2.Zero;
            crouchAtk3.FramesBeforeFollowUp = 16;
            crouchAtk3.LockStart = 0;
            lightAttack.LockEnd = 20;
            crouchAtk3.StaminaCost = -5;
            crouchAtk3.HitsparkID = 2;

            crouchAtk3.AtkHeight = AttackHeight.Low;
            crouchAtk3.AtkElement = AttackElement.Pierce;
            crouchAtk3.AFlags = AFlag.allowDashCancel | AFlag.allowJumpCancel;
            //Air 1
            lightAir = new Attack();
            // First air light. SkipAnyToStartup lets charHeavyAir1 interrupt it at any frame type,
            // unlike the recovery-only followups of the ground lights, and only dash cancels are
            // flagged.
            lightAir.Anim = Animation.Load("char_lightair1.xml", animSrc);
            lightAir.RecoveryFrames = 12;
            lightAir.EndBuffer = 6;
            lightAir.Name = "charLightAir1";
            lightAir.Followups.Add("charLightAir2", FollowUpType.SkipRecoveryToStartup);
            lightAir.Followups.Add("charHeavyAir1", FollowUpType.SkipAnyToStartup);
            lightAir.StartupFrames = 8;
            lightAir.WhiffStun = 0;
            lightAir.Damage = 1;
            lightAir.StunValue = 10;
            lightAir.BlockStun = 3;
            lightAir.StaminaCost = -8;
            lightAir.AtkElement = AttackElement.Slash;
            lightAir.AFlags = AFlag.allowDashCancel;
            //Air 2
            lightAir2 = new Attack();
            // Second air light; CheckMovelist also picks it for the third air press, since
            // attackCombo 2 in the air maps to lightAir2.
            lightAir2.Anim = Animation.Load("char_lightair2.xml", animSrc);
            lightAir2.RecoveryFrames = 12;
            lightAir2.EndBuffer = 6;
            lightAir2.Name = "charLightAir2";
            lightAir2.Followups.Add("charHeavyAir1", FollowUpType.SkipAnyToStartup);
            lightAir2.StartupFrames = 8;
            lightAir2.WhiffStun = 0;
            lightAir2.Damage = 1;
            lightAir2.StunValue = 10;
            lightAir2.BlockStun = 3;
            lightAir2.StaminaCost = -8;
            lightAir2.AtkElement = AttackElement.Slash;
            lightAir2.AFlags = AFlag.allowDashCancel;
            //Fireball, ground
            rangedAtk = new Attack();
            // Ground fireball; the projectile itself is spawned by the charRanged case in
            // CheckMovelist on a frame that carries animation events.
            rangedAtk.Anim = Animation.Load("char_ranged.xml", animSrc);
            rangedAtk.RecoveryFrames = 8;
            rangedAtk.Name = "charRanged";
            rangedAtk.AtkElement = AttackElement.Blunt;
            rangedAtk.StartupFrames = 6;
            rangedAtk.Damage = 0.5f;
            rangedAtk.LockStart = 0;
            // Movement stays locked for the whole animation.
            rangedAtk.LockEnd = rangedAtk.GetAnimation().GetDuration();
            //Fireball, air
            rangedAtkAir = new Attack();
            rangedAtkAir.Anim = Animation.Load("char_rangedair.xml", animSrc);
            rangedAtkAir.RecoveryFrames = 8;
            rangedAtkAir.Name = "charRangedAir";
            rangedAtkAir.AtkElement = AttackElement.Blunt;
            rangedAtkAir.StartupFrames = 6;
            rangedAtkAir.Damage = 0.5f;

            // Both fireball variants cost 10 stamina, deducted by CheckAttacks when they start.
            rangedAtk.StaminaCost = 10;
            rangedAtkAir.StaminaCost = 10;

            //Spear throw
            spearThrow = new Attack();
            // Spear throw; the Spear object is created by the charSpearThrow case two updates
            // before animation frame 6, and spears already in the room are dissolved when the
            // throw is chosen.
            spearThrow.Anim = Animation.Load("char_spearthrow.xml", animSrc);
            spearThrow.RecoveryFrames = 8;
            spearThrow.Name = "charSpearThrow";
            spearThrow.AtkElement = AttackElement.None;
            spearThrow.StartupFrames = 4;
            spearThrow.Damage = 1f;
            spearThrow.StaminaCost = 5;
            spearThrow.LockStart = 0;
            spearThrow.LockEnd = spearThrow.GetAnimation().GetDuration();
            //Run attack
            runAttack = new Attack();
            // Attack chosen while running. Its Followups entry points back at itself, so a second
            // press during it can carry on into the second swing, which CheckMovelist tracks with
            // runAttackCont.
            runAttack.Anim = Animation.Load("char_runattack.xml", animSrc);
            runAttack.RecoveryFrames = 3;
            runAttack.EndBuffer = 3;
            runAttack.Name = "charRunAttack";
            runAttack.Followups.Add("charRunAttack", FollowUpType.SkipRecoveryToNormal);
            runAttack.StartupFrames = 8;
            runAttack.WhiffStun = 0;
            runAttack.Damage = 0.9f;
            runAttack.StunValue = 0;
            runAttack.BlockStun = 6;
            // canJump lets a jump start without MoveInput ending this attack.
            runAttack.AFlags = AFlag.canJump;
            runAttack.HitStopNum = 0;
            runAttack.StaminaCost = -3;
            runAttack.AtkElement = AttackElement.Slash;

            // First hammer swing. Its charHeavy case handles charging by holding the button, and
            // its Followups lead to charHeavy2 for the hammer chain.
            heavyAttack = new Attack();
            heavyAttack.Anim = Animation.Load("char_heavyattack.xml", animSrc);
            heavyAttack.RecoveryFrames = 24;
            heavyAttack.EndBuffer = 12;
            heavyAttack.Name = "charHeavy";
            heavyAttack.StartupFrames = 11;
            heavyAttack.WhiffStun = 1;
            heavyAttack.StaminaCost = 14;
            heavyAttack.HyperArmour = 0.9f;
            heavyAttack.LockStart = 0;
            heavyAttack.LockEnd = 54;
            heavyAttack.AtkElement = AttackElement.Blunt;
            heavyAttack.CharPush = 1.5f;
            // CheckAttacks copies the attack's push into attackPush when the attack reaches this
            // frame, and AttackPush in MoveInput then applies and decays it.
            heavyAttack.PushOnFrame = 35;
            heavyAttack.Damage = 2.5f;
            heavyAttack.StunValue = 30;
            heavyAttack.FreezeFrame = 0;
            heavyAttack.ShakeDef = 20;
            heavyAttack.HitsparkID = 4;
            heavyAttack.AFlags = AFlag.risky | AFlag.pushback;
            heavyAttack.Followups.Add("charHeavy2", FollowUpType.SkipRecoveryToStartup);

            // Air hammer swing, allowed once per airtime through heavyAttackUsed; its
            // charHeavyAir1 case suspends gravity and sets velocity directly.
            heavyAir = new Attack();
            heavyAir.Anim = Animation.Load("char_heavyattackair.xml", animSrc);
            heavyAir.RecoveryFrames = 12;
            heavyAir.EndBuffer = 4;
            heavyAir.Name = "charHeavyAir1";
            heavyAir.StartupFrames = 8;
            heavyAir.WhiffStun = 1;
            heavyAir.StaminaCost = 20;
            heavyAir.HyperArmour = 0.9f;
            heavyAir.AtkElement = AttackElement.Blunt;
            heavyAir.LockStart = 2;
            // Movement lock runs from frame 2 to two frames before the animation ends.
            heavyAir.LockEnd = (ushort)(heavyAir.Anim.GetDuration() - 2);
            heavyAir.CharPush = 2.5f;
            heavyAir.PushOnFrame = 35;
            heavyAir.Damage = 2.5f;
            heavyAir.StunValue = 20;
            heavyAir.ShakeDef = 20;
            heavyAir.HitsparkID = 4;
            heavyAir.AFlags = AFlag.risky | AFlag.pushback;

            //Heavy follow-up rekka
            rekkaAttack = new Attack();
            // Spear lunge from the DRB or DLB motion costing 50 stamina; CheckMovelist dissolves
            // thrown spears when choosing it, and the charRekka case holds the character still and
            // then dashes from frame 19.
            rekkaAttack.Anim = Animation.Load("char_rekka.xml", animSrc);
            rekkaAttack.RecoveryFrames = 12;
            rekkaAttack.EndBuffer = 6;
            rekkaAttack.Name = "charRekka";
            rekkaAttack.StartupFrames = 8;
            rekkaAttack.WhiffStun = 6;
            rekkaAttack.AtkElement = AttackElement.Pierce;
            // MoveInput skips left and right steering while this attack is current.
            rekkaAttack.AllowMovingLeftAndRight = false;
            rekkaAttack.Damage = 4;
            rekkaAttack.StunValue = 20;
            rekkaAttack.StaminaCost = 50;
            rekkaAttack.HitsparkID = 1;
            rekkaAttack.AFlags = AFlag.risky | AFlag.blocksalldir;
            rekkaAttack.SuperMoveFlash = 8;
            //Heavy follow-up groundpound, in the air
            groundPound = new Attack();
            // Air heavy with down held; its charGP case makes it rise, then drop, and resolves
            // landing and breakable floors.
            groundPound.Anim = Animation.Load("char_groundpound.xml", animSrc);
            groundPound.RecoveryFrames = 3;
            groundPound.EndBuffer = 1;
            groundPound.Name = "charGP";
            groundPound.StartupFrames = 8;
            groundPound.StaminaCost = 15;
            groundPound.WhiffStun = 1;
            groundPound.LockStart = 0;
            groundPound.LockEnd = (ushort)(groundPound.GetAnimation().GetDuration() - 1);
            groundPound.Damage = 3;
            groundPound.StunValue = 30;
            groundPound.AtkElement = AttackElement.Blunt;
            groundPound.CharPush = 0f;
            groundPound.EnemyPush = Vector2.Zero;
            groundPound.AFlags = AFlag.unblockable | AFlag.guardbreaker;

            //Light dash attack
            dashAttack = new Attack();
            // Light pressed during a fast forward dash, as judged by CheckDashAttackValidity; the
            // dashAttack case keeps dashVal at 2 so it slides, and ends it on vertical motion or a
            // direction reversal.
            dashAttack.Anim = Animation.Load("char_dash_atk.xml", animSrc);
            dashAttack.RecoveryFrames = 3;
            dashAttack.EndBuffer = 6;
            dashAttack.Name = "dashAttack";
            dashAttack.StartupFrames = 4;
            dashAttack.WhiffStun = 0;
            dashAttack.Damage = 0.5f;
            dashAttack.StunValue = 0;
            dashAttack.BlockStun = 6;
            dashAttack.HitsparkID = 3;
            dashAttack.StaminaCost = 10;
            dashAttack.AtkElement = AttackElement.Blunt;
            dashAttack.Multihit = new List<int>() { 12, 16 };
            dashAttack.AFlags = AFlag.allowJumpCancel;
            //SHUN GO KU SATSU
            shunGoku = new Attack();
            // Secret grab from the DDDLRB or DDDRLB motion; the shungokusatsu case keys its screen
            // flash, repeated hits and final spark to GrappleDuration values below this 120.
            shunGoku.Anim = Animation.Load("player_sgs.xml", animSrc);
            shunGoku.RecoveryFrames = 0;
            shunGoku.EndBuffer = 0;
            shunGoku.Name = "shungokusatsu";
            shunGoku.StartupFrames = 4;
            shunGoku.WhiffStun = 0;
            shunGoku.Damage = 20;
            shunGoku.StunValue = 0;
            shunGoku.BlockStun = 6;
            shunGoku.EnemyPush = Vector2.Zero;
            shunGoku.SelfPushOnHit = Vector2.Zero;
            shunGoku.GrappleDuration = 120;
            shunGoku.SuperMoveFlash = 1;
            shunGoku.HitsparkID = 3;

            // Light in the air with down held; the divekick case forces it downward and forward
            // and adds 1 bonus damage until it first connects.
            divekickAttack = new Attack();
            divekickAttack.Anim = Animation.Load("char_divekick.xml", animSrc);
            divekickAttack.RecoveryFrames = 0;
            divekickAttack.EndBuffer = 0;
            divekickAttack.Name = "divekick";
            divekickAttack.StartupFrames = 4;
            divekickAttack.Damage = 0.25f;
            divekickAttack.StunValue = 10;
            divekickAttack.StaminaCost = 5;
            divekickAttack.BlockStun = 6;
            divekickAttack.EnemyPush = Vector2.Zero;
            divekickAttack.SelfPushOnHit = Vector2.Zero;
            divekickAttack.HitsparkID = 1;
            divekickAttack.HitStopNum = 10;
            divekickAttack.Multihit = new List<int>() { 1, 5 };
            divekickAttack.AFlags = AFlag.air;
            divekickAttack.AtkElement = AttackElement.Blunt;

            // Stronger divekick from the DDB motion with the DiveKickUber powerup: 30 stamina,
            // four Multihit entries and a bonus of 3 until it first connects.
            divekickUAttack = new Attack();
            divekickUAttack.Anim = Animation.Load("char_divekick_ultra.xml", animSrc);
            divekickUAttack.RecoveryFrames = 0;
            divekickUAttack.EndBuffer = 0;
            divekickUAttack.Name = "divekicku";
            divekickUAttack.StartupFrames = 4;
            divekickUAttack.Damage = 0.4f;
            divekickUAttack.StunValue = 10;
            divekickUAttack.StaminaCost = 30;
            divekickUAttack.BlockStun = 6;
            divekickUAttack.EnemyPush = Vector2.Zero;
            divekickUAttack.SelfPushOnHit = Vector2.Zero;
            divekickUAttack.HitsparkID = 1;
            divekickUAttack.HitStopNum = 10;
            divekickUAttack.SuperMoveFlash = 1;
            divekickUAttack.Multihit = new List<int>() { 1, 3, 5, 7 };
            divekickUAttack.AFlags = AFlag.air | AFlag.pushback;
            divekickUAttack.AtkElement = AttackElement.Blunt;

            // Heavy pressed during a fast forward dash; the hdashAttack case drives it forward at
            // 5, times the liquid multiplier, over its middle frames. Its 30 startup frames and
            // HyperArmour of 2.0 are the largest of the moves set here.
            heavyDashAtk = new Attack();
            heavyDashAtk.Anim = Animation.Load("char_heavydash.xml", animSrc);
            heavyDashAtk.RecoveryFrames = 20;
            heavyDashAtk.EndBuffer = 6;
            heavyDashAtk.Name = "hdashAttack";
            heavyDashAtk.StartupFrames = 30;
            heavyDashAtk.WhiffStun = 0;
            heavyDashAtk.EnemyPush = new Vector2(5.0f, -3.5f);
            heavyDashAtk.MakeEnemyFly = true;
            heavyDashAtk.Damage = 3;
            heavyDashAtk.StunValue = 30;
            heavyDashAtk.StaminaCost = 18;
            heavyDashAtk.BlockStun = 6;
            heavyDashAtk.HitsparkID = 3;
            heavyDashAtk.HitStopNum = 10;
            heavyDashAtk.AtkElement = AttackElement.Blunt;
            heavyDashAtk.LockStart = 2;
            heavyDashAtk.LockEnd = (ushort)(heavyDashAtk.Anim.GetDuration() - 2);
            heavyDashAtk.AFlags = AFlag.unblockable | AFlag.guardbreaker | AFlag.pushback;
            heavyDashAtk.HyperArmour = 2.0f;

            //Heavy combo #2
            heavyAttack2 = new Attack();
            // Second hammer step, reached from heavyAttack recovery through heavyComboPresses in
            // CheckMovelist; its case sets attackCombo to 2 so the next buffered press picks
            // heavyAttack3.
            heavyAttack2.Anim = Animation.Load("char_heavy2.xml", animSrc);
            heavyAttack2.RecoveryFrames = 30;
            heavyAttack2.EndBuffer = 0;
            heavyAttack2.Name = "charHeavy2";
            heavyAttack2.StartupFrames = 11;
            heavyAttack2.WhiffStun = 1;
            heavyAttack2.StaminaCost = 7;
            heavyAttack2.EnemyPush = new Vector2(3, 3);
            heavyAttack2.HyperArmour = 0.9f;
            heavyAttack2.LockStart = 0;
            heavyAttack2.LockEnd = 54;
            heavyAttack2.AtkElement = AttackElement.Blunt;
            heavyAttack2.CharPush = 1.5f;
            heavyAttack2.PushOnFrame = 20;
            heavyAttack2.Damage = 0.5f;
            heavyAttack2.StunValue = 30;
            heavyAttack2.FreezeFrame = 24;
            heavyAttack2.ShakeDef = 20;
            heavyAttack2.HitsparkID = 4;
            heavyAttack2.Multihit = FunctionDump.GetMultiHits(heavyAttack2.Anim.GetDuration(), 20);
            heavyAttack2.Followups.Add("charHeavy3", FollowUpType.SkipRecoveryToStartup);
            //Heavy combo #3
            heavyAttack3 = new Attack();
            // Last hammer step: no Followups, and its case resets attackCombo to 0.
            heavyAttack3.Anim = Animation.Load("char_heavy3.xml", animSrc);
            heavyAttack3.RecoveryFrames = 30;
            heavyAttack3.EndBuffer = 0;
            heavyAttack3.Name = "charHeavy3";
            heavyAttack3.StartupFrames = 11;
            heavyAttack3.WhiffStun = 1;
            heavyAttack3.StaminaCost = 12;
            heavyAttack3.MakeEnemyFly = true;
            heavyAttack3.EnemyPush = new Vector2(3.5f, -3.5f);
            heavyAttack3.HyperArmour = 0.9f;
            heavyAttack3.LockStart = 0;
            heavyAttack3.LockEnd = 54;
            heavyAttack3.AtkElement = AttackElement.Blunt;
            heavyAttack3.Damage = 2;
            heavyAttack3.StunValue = 30;
            heavyAttack3.FreezeFrame = 24;
            heavyAttack3.ShakeDef = 20;
            heavyAttack3.HitsparkID = 4;
            heavyAttack3.AFlags = AFlag.pushback;
            //Uppercut G
            uppercutG = new Attack();
            // Light with the DUB motion on the ground; the charUppercutG case launches the
            // character upward between frames 9 and 19.
            uppercutG.Anim = Animation.Load("char_uppercut.xml", animSrc);
            uppercutG.RecoveryFrames = 30;
            uppercutG.EndBuffer = 0;
            uppercutG.Name = "charUppercutG";
            uppercutG.StartupFrames = 11;
            uppercutG.WhiffStun = 1;
            uppercutG.StaminaCost = 5;
            uppercutG.MakeEnemyFly = true;
            uppercutG.EnemyPush = new Vector2(0f, -5.0f);
            uppercutG.LockStart = 0;
            uppercutG.LockEnd = 54;
            uppercutG.AtkElement = AttackElement.Blunt;
            uppercutG.Damage = 0.8f;
            uppercutG.StunValue = 10;
            uppercutG.HitStopNum = 4;
            uppercutG.FreezeFrame = 12;
            uppercutG.ShakeDef = 20;
            uppercutG.Multihit = new List<int>() { 10, 18, 24 };
            uppercutG.HitsparkID = 4;
            //Uppercut smash
            uppersmash = new Attack();
            // Heavy with the DUC motion. It shares the uppercut animation but has its own Name, so
            // its own case in CheckMovelist also handles hitting a ceiling.
            uppersmash.Anim = Animation.Load("char_uppercut.xml", animSrc);
            uppersmash.RecoveryFrames = 30;
            uppersmash.EndBuffer = 0;
            uppersmash.SuperMoveFlash = 4;
            uppersmash.Name = "charUpperSmash";
            uppersmash.StartupFrames = 11;
            uppersmash.WhiffStun = 1;
            uppersmash.StaminaCost = 15;
            uppersmash.MakeEnemyFly = true;
            uppersmash.EnemyPush = new Vector2(-1.0f, -7.0f);
            uppersmash.LockStart = 0;
            uppercutG.LockEnd = 54;
            uppersmash.AtkElement = AttackElement.Blunt;
            uppersmash.Damage = 3f;
            uppersmash.StunValue = 10;
            uppersmash.HitStopNum = 4;
            uppersmash.FreezeFrame = 12;
            uppersmash.ShakeDef = 20;
            uppersmash.HitsparkID = 4;

            // Created after Position is set so it starts on the character.
            lantern = new Lantern(this.Position, this);

            // An OutlineGlow is created only when none exists yet; EnableOutline switches and
            // recolours it every update.
            if(outline == null)
                outline = new OutlineGlow();
            outline.Initialize(this, Color.Crimson, 255, true, 1, 255, 128);
            TookHitInThisRoom = false;
            attacksoundplayed = movesoundplayed = false;
            oldGrapped = false;

            PowerUpMessage[0].InitializeWords();
        }

        /// <summary>
        /// Per-room reset: moves the lantern and its oldPosition onto the character, clears both
        /// grapple links and the grapple timer so a grab does not carry into the new room,
        /// recomputes damageModifier in case a boss flag changed, and re-arms BossKilled.
        /// </summary>
        public void RoomChanged()
        {
            lantern.Position = lantern.oldPosition = Position;
            wingEffect.Reset();
            TookHitInThisRoom = false;
            redden = 0f;
            waterTop = float.MaxValue;
            CalculateExtraDamage();
            DontShowThisShit = false;

            attackProcessor.grappleTarget = attackProcessor.grappleMaster = null;
            attackProcessor.Grappled = attackProcessor.Grappling = false;
            attackProcessor.GrappleDuration = 0;
        }

        /// <summary>
        /// Each of the three boss flags adds 1/6, so all three give 0.5, and the clamp holds the
        /// total at 0.5 at most. Status.Weakness then halves the result, so two bosses give 1/3, or
        /// 1/6 while weakened; StatusEffects reruns this on every update that status is present.
        /// </summary>
        public void CalculateExtraDamage()
        {
            damageModifier = 0;
            if (GameManager.BossCentaurKilled)
            {
                damageModifier += 1f / 6f;
            }
            if (GameManager.BossRidgeKilled)
            {
                damageModifier += 1f / 6f;
            }
            if (GameManager.BossMonasteryKilled)
            {
                damageModifier += 1f / 6f;
            }
            if (damageModifier > 0.5f)
            {
                damageModifier = 0.5f;
            }
            if (StatusEffect.HasStatus(Status.Weakness, this))
            {
                damageModifier *= 0.5f;
            }
        }

        /// <summary>
        /// Runs from the death fade's callback set up in Die. It clears delayed events, sounds and
        /// combat state and refills stamina, then either reloads the save file or, with no save,
        /// resets powerups, empties every sub-weapon and moves to the new-game room.
        /// </summary>
        public void Respawn()
        {
            EventManager.ClearDelayedEvents();
            AudioManager.KillAllSounds();
            dontReset = false;
            pushVector = Velocity = Vector2.Zero;
            type = CreatureType.player;
            facingRight = true;
            // A short invisibility of 3 on returning.
            invisFrames = 3;
            charLock = false;
            charLockdownFrames = 0;
            hurt = 0;
            stun = 0;
            knockback = 0;
            dashVal = 0;
            STM = maxSTM;
            stateGen = CreatureStateGen.alive;
            stateFight = CreatureStateFight.none;
            stateMove = CreatureStateMove.stand;
            waterbreathing = 240;
            deathvanishTime = 240;
            Animator.SetAnimation("idle", true, true);
            if (lantern.GetActive)
            {
                lantern.Deactivate();
            }
            if (SaveGame.instance.fileExists())
            {
                // The speedrun data and the death count are kept across reading the save, so
                // loading it does not overwrite them.
                SpeedRun.MakeBackup();
                int timesDied = GameManager.TimesDied;
                SaveGame.instance.ReadData();
                SaveGame.instance.LoadSave();
                GameManager.TimesDied = timesDied;
                // Sets the UI's temporary gold value to the gold just loaded.
                GameManager.GetGameUI().SetGoldTemp = GameManager.GetGold();
                SpeedRun.LoadBackup();
            }
            else
            {
                // With no save, the position, oldPosition and cleanPos are all set to the new-game
                // start so none keeps the death spot.
                Position = oldPosition = cleanPos = GameManager.NewGameStartPosition;
                powerups.Reset();
                foreach (SubWeapon s in subweapons)
                    s.count = 0;
                // A fresh None entry rather than a list entry, so nothing is equipped.
                curSubweapon = new SubWeapon();
                curSubweapon.sub = ItemEnum.None;
                Menu.instance.ResetPlayerDataAndStuff();
                RoomManager.instance.ChangeRoomTo(GameManager.NewGameRoomID, true, true, true);
            }
            ClearAllStatusEffects();
            oldGrapped = movesoundplayed = false;
        }

        /// <summary>
        /// The order inside matters: state processing, then input-driven attacks and movement, then
        /// gravity and collisions on the resulting velocity, then timers, animation choice and
        /// liquid effects, and last the base Creature update and the lantern.
        /// </summary>
        public override void Update()
        {
            // Both flags start each update false and are set again only by code that needs them
            // this update.
            hideCreature = freeCancel = false;
            if (Debug.god)
            {
                HP = maxHP;
            }
            // Afterimages are off unless CheckDash or an attack case sets this again later in the
            // same update.
            doAfterImage = false;

            // Standing on liquid needs the WaterWalk powerup, no slope, not being in or under the
            // liquid, and no running knockback.
            waterWalker = powerups.WaterWalk && !collisions.onSlope && !fullyUnderwater && !inWater && knockback <= 0;

            ProcessStates();

            // A grab by an enemy suspends player input; the grab sound plays only on the first
            // grappled update.
            if(attackProcessor.Grappled)
            {
                if (!oldGrapped)
                    AudioManager.PlaySound("Grabbed", RNG.GetF(0.6f, 0.8f), RNG.GetF(-0.15f, 0.15f));
                SuspendMovementAndAttacks = true;
            }
            oldGrapped = attackProcessor.Grappled;

            // While suspended, only an already running attack keeps being processed, and the move
            // state is forced to stand.
            if (!SuspendMovementAndAttacks)
            {
                if (stateGen == CreatureStateGen.alive)
                {
                    CheckAttacks();
                    Attacks();
                    MoveInput();
                }
            }
            else
            {
                if (attackProcessor.attack != null)
                {
                    ProcessAttacks();
                }
                stateMove = CreatureStateMove.stand;
            }

            // Normal movement: the base move, gravity, collisions and vertical clean-up, in that
            // order.
            if (!DebugNoClip)
            {
                NoCollisions = false;
                base.Move();
                // Gravity is skipped for as many updates as ignoreGravity holds; attack cases
                // refresh it to 2 or 3 each update to hover during divekicks, the air hammer and
                // the ground pound rise.
                if (ignoreGravity <= 0)
                    MoveGravity();
                else
                    ignoreGravity--;
                // airTime is taken before collisions so a change from airborne to grounded can be
                // detected for the landing sound.
                int prevair = collisions.airTime;
                CheckCollisions();

                if (prevair > 0 && collisions.airTime <= 0)
                {
                    AudioManager.PlaySound("Landing1", RNG.GetF(0.05f, 0.1f), RNG.GetF(-0.15f, 0.15f));
                }

                // Runs after collisions have updated airTime, so grounded and ceiling checks see
                // this update's result.
                SetVelocityY();
            }
            else
            {
                // Free-fly mode: collisions off, no velocity, 4 pixels per held direction and
                // continuous invisibility.
                NoCollisions = true;
                Velocity = Vector2.Zero;
                invisFrames = 2;
                if (PlayerInput.up.held)
                {
                    Position.Y -= 4;
                }
                if (PlayerInput.down.held)
                {
                    Position.Y += 4;
                }
                if (PlayerInput.left.held)
                {
                    Position.X -= 4;
                }
                if (PlayerInput.right.held)
                {
                    Position.X += 4;
                }
            }

            // These countdowns stop at -1; their users test for a value above zero or at or below
            // zero.
            if (dodgeSuccess >= 0)
            {
                dodgeSuccess--;
            }

            // A dodge window exists only during a dash with the DashDodge powerup; otherwise it is
            // parked at -1.
            if (dashVal <= 0 || !powerups.DashDodge) {
                dodgeFrames = -1;
            }
            else if (dodgeFrames >= 0) {
                dodgeFrames--;
            }

            if (perfectBlock >= 0) {
                perfectBlock--;
            }

            if (perfectBlockSuccess >= 0) {
                perfectBlockSuccess--;
            }

            if (noBlockSpammerino >= 0)
            {
                noBlockSpammerino--;
            }

            HandleAnimStates();

            if (stateGen == CreatureStateGen.dying)
            {
                StopPlayer();
            }

            if (stateGen == CreatureStateGen.dead)
            {
                StopPlayer();
                deathvanishTime--;
            }

            // Poison bubbles take precedence over breathing bubbles, and no breath bubbles appear
            // in magma.
            if (StatusEffect.HasStatus(Status.Poison, this))
            {
                Bubbles(true);
            }
            else if (fullyUnderwater && !inMagma)
            {
                Bubbles();
            }

            // Starting from 240, the out-of-breath warning plays on the update waterbreathing
            // reaches 1, which is 239 updates after going under.
            if (fullyUnderwater && !powerups.WaterBreath)
            {
                waterbreathing--;
                if (waterbreathing == 1)
                {
                    AudioManager.PlaySound("UnderwaterOutofBreath", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f));
                }
            }
            else
            {
                waterbreathing = 240;
            }

            // Drowning: once breath is gone, 0.5 damage on each update where t is a multiple of 30
            // and the drowning sound where it is a multiple of 60, until HP reaches 0.
            if (!powerups.WaterBreath && fullyUnderwater && waterbreathing <= 0 && HP > 0)
            {
                if (t % 30 == 0)
                {
                    TakeDamage(0.5f, AttackElement.None);
                }
                if (t % 60 == 0)
                    AudioManager.PlaySound("UnderwaterDrown", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f));
            }

            UpdateAnimations();

            //at the end:
            if (attackProcessor.attack != null)
                oldAttack = attackProcessor.attack;
            EnableOutline();
            StatusEffects();
            // Counts the double jump pose down; HandleAnimStates may zero it sooner.
            if (doubleJumped > 0)
                doubleJumped--;

            // The base update runs last, after all player-specific changes to velocity and state.
            base.Update();
            lantern.Update();
        }

        /// <summary>
        /// Potions act over time: each update applies one tick until their frame count runs out.
        /// HealthPotion(30, 0.28) gives 0.14 per tick after Heal halves it, 4.2 HP over 30 updates,
        /// and EssencePotion(30, 2) adds 60 stamina. Status.Weakness recomputes the damage bonus
        /// each update, and Bleed spawns particles when t is even while moveTime is positive.
        /// </summary>
        private void StatusEffects()
        {
            if(HealthPotionFrames > 0)
            {
                Heal(HealthPotionAmount);
                HealthPotionFrames--;
            }
            if(EssencePotionFrames > 0)
            {
                ChangeStamina(EssencePotionAmount);
                EssencePotionFrames--;
            }
            if (StatusEffect.HasStatus(Status.Weakness, this))
            {
                CalculateExtraDamage();
            }
            if (StatusEffect.HasStatus(Status.Bleed, this) && t % 2 == 0 && moveTime > 0)
            {
                Bleed();
            }
        }

        /// <summary>
        /// Two red pixels per call, each of random brightness, spawned within 4 pixels of the
        /// collider centre, thrown up and backward relative to facing, and living 18 to 24 updates.
        /// </summary>
        private void Bleed()
        {
            for(int i = 0; i < 2; i++)
            {
                float strength = RNG.GetF(0.5f, 1f);
                Color col = new Color(strength, 0, 0);
                int life = RNG.GetI(18, 24);
                Vector2 vel = new Vector2(facingRight ? RNG.GetF(-1.5f, -0.5f) : RNG.GetF(0.5f, 1.5f),
                    RNG.GetF(-4f, -2f));
                Vector2 pos = worldCollider.getCenter;
                pos.X += RNG.GetF(-4, 4);
                pos.Y += RNG.GetF(-4, 4);
                SimpleParticleSystem.CreateSimpleParticle(ContentBank.instance.pixel, col, pos, vel, life, life/4);
            }
        }

        /// <summary>
        /// A breath burst whenever t is a multiple of 45 while HP is above 0; poison uses purple,
        /// otherwise the liquid colour at two thirds of its alpha, so 255 becomes 168.
        /// </summary>
        private void Bubbles(bool isPoison = false)
        {
            if (HP <= 0)
                return;
            if(t % 45 == 0)
            {
                Color PoisonBreathum = Color.LightBlue;
                if (isPoison)
                {
                    PoisonBreathum = Color.MediumPurple;
                }
                else
                {
                    PoisonBreathum = waterCol;
                    PoisonBreathum.A = (byte)((float)(PoisonBreathum.A) * 0.66f);
                }
                BubbleBreath(PoisonBreathum);
            }
        }

        /// <summary>
        /// Potion actions in InitSubs call this with their own colours. Each of RNG.GetI(2, 5)
        /// emitters starts 8 pixels ahead of and 2 below the top centre and, by coin flip, releases
        /// small slow bubbles or large faster ones; col and bubblelife are captured by the emission
        /// lambda.
        /// </summary>
        public void BubbleBreath(Color col)
        {
            int frameMax = RNG.GetI(2, 5);
            for (int i = 0; i < frameMax; i++)
            {
                Vector2 pos = worldCollider.getTopCenter;
                pos.Y += 2;
                pos.X += facingRight ? 8 : -8;
                int lifemax = 120;
                int bubblelife = RNG.GetI(50, 70);
                if (RNG.Coinflip())
                {
                    ParticleSystem.Get().emitters.Add(new Emitter(this.bubblessmall,
                                        pos, /*position*/
                                     lifemax, /*lifelitmie*/
                                     4, 4, /*dimensions*/
                                     2, false, /*drawlayer, infinite*/
                                     6, 0, 0, /*drawx, drawy, easemode*/
                                     new Emission((Emission obj) =>
                                     {
                                         obj.velocity.X = RNG.GetF(-0.015f, 0.015f);
                                         obj.velocity.Y = RNG.GetF(-0.125f, -0.1f);
                                         obj.color = col;
                                         // Each bubble gets its own alpha between 60 and 150,
                                         // replacing the alpha carried by col.
                                         obj.color.A = (byte)RNG.GetI(60, 150);
                                         obj.maxAmount = 0; obj.life = bubblelife;
                                         obj.fadeOut = obj.life - 10;
                                         obj.rotation = RNG.GetI(0, 4) * 90;
                                         obj.scaleOverLifeTime = false;
                                         obj.dontDestroyWhenDone = true;
                                         obj.Fire();
                                     })));
                }
                else
                {
                    ParticleSystem.Get().emitters.Add(new Emitter(this.bubblesbig,
                                        pos, /*position*/
                                     lifemax, /*lifelitmie*/
                                     6, 6, /*dimensions*/
                                     2, false, /*drawlayer, infinite*/
                                     6, 0, 0, /*drawx, drawy, easemode*/
                                     new Emission((Emission obj) =>
                                     {
                                         // Large bubbles drift left and rise up to ten times
                                         // faster than the small ones.
                                         obj.velocity.X = RNG.GetF(-0.1f, -0.15f);
                                         obj.velocity.Y = RNG.GetF(-0.25f, -1f);
                                         obj.color = col;
                                         obj.color.A = (byte)RNG.GetI(60, 150);
                                         obj.maxAmount = 0; obj.life = bubblelife;
                                         obj.fadeOut = obj.life - 30;
                                         obj.rotation = RNG.GetI(0, 4) * 90;
                                         obj.scaleOverLifeTime = false;
                                         obj.dontDestroyWhenDone = true;
                                         obj.Fire();
                                     })));
                }
            }
        }

        /// <summary>
        /// While knockback runs in the air, the animation loops on frame 1 and the counter is reset
        /// to 13 while the frame is below 3, so after the decrement it stays at 12 until landing;
        /// on the ground it simply counts down. Input is locked throughout. A queued push is
        /// applied only once hit stop has ended, so it does not act during the freeze.
        /// </summary>
        protected override void ProcessKnockback()
        {
            if (knockback >= 0)
            {
                if (collisions.airTime > 0)
                {
                    Animator.subLoop = true;
                    Animator.SetSubLoop(1, 1);
                    if (Animator.GetFrameIndex < 3)
                    {
                        knockback = 13;
                    }
                }
                else
                {
                    Animator.subLoop = false;
                }

                knockback--;
                charLock = SuspendMovementAndAttacks = true;
            }
            if (queuedKnockback != Vector2.Zero && hitStop <= 0)
            {
                Knockback(queuedKnockback);
                queuedKnockback = Vector2.Zero;
            }
        }

        /// <summary>
        /// Cancels any dash first so CheckDash does not replace the push with dash velocity on the
        /// next update.
        /// </summary>
        public override void Knockback(Vector2 PushAmount)
        {
            dashVal = 0;
            airDashDir = 0;
            base.Knockback(PushAmount);
        }

        /// <summary>
        /// With Immortal active the death is refused: HP becomes half of maxHP, the status is
        /// removed, a flash plays, 60 updates of invisibility are granted and base.Die is not
        /// reached. Otherwise the death count rises and a black fade starts whose callback respawns
        /// the player.
        /// </summary>
        public override void Die()
        {
            if (StatusEffect.HasStatus(Status.Immortal, this))
            {
                HP = maxHP * .5f;
                ClearStatus(Status.Immortal);
                AudioManager.PlaySound("AttackSpecial", RNG.GetF(0.8f, 0.9f), RNG.GetF(-0.1f, 0.1f));
                // The flash is anchored at the top corner on the facing side.
                Vector2 pos = facingRight ? worldCollider.getTopRightCorner : worldCollider.getTopLeftCorner;
                ParticleSystem.Get().emitters.Add(new Emitter(ContentBank.instance.GetTexture("ultra_flash"), 
                                                      pos + new Vector2(facingRight ? -8 : 8, 8), 
                                                      1, 64, 64, 9, false, 3, 0, 0,
                                                      new Emission((Emission obj) =>
                                                      {
                                                          obj.maxAmount = 1; obj.life = 30; obj.Fire();
                                                      })));
                ParticleSystem.Get().emitters.Add(new Emitter(ContentBank.instance.GetTexture("ultra_flash2"), 
                                                      pos + new Vector2(facingRight ? -9 : 7, 1), 
                                                      12, 428, 80, 7, false, 3, 0, 0,
                                                      new Emission((Emission obj) =>
                                                      {
                                                          obj.maxAmount = 1; obj.life = 30; obj.Fire();
                                                      })));
                GameManager.UltraFlash();
                invisFrames = 60;
                // Queues the CheatDeath achievement.
                SteamManager.AchievementQueue.Add("CheatDeath");
                return;
            }
            GameManager.TimesDied++;
            EventManager.ClearDelayedEvents();
            // Fade in and out each take half of deathvanishTime, 120 and 120 with the default 240.
            FadeBlock.StartFade(true, 0.02f, deathvanishTime / 2, deathvanishTime / 2, Color.Black, (Player p_ptr) =>
            {
                p_ptr.Respawn();
            });
            AudioManager.PlayMusic(RoomManager.instance.currentRoom.roomMusic, true, 0f, 0.1f);
            AudioManager.PlaySound("PlayerDeath", 1f, 1f, 0f);
            airDashDir = 0;
            base.Die();
            Animator.SetAnimation("death", true, true);
            invisFrames = 0;
        }

        #region Attacks

        /// <summary>
        /// Runs before MoveInput each update. It handles the shield and sub-weapon button, asks
        /// CheckMovelist for a new attack (which also runs the active attack's per-update case),
        /// refuses it for stamina or status, starts it fresh or as a cancel, then samples the push,
        /// fills the damage bonus, plays sounds and ages the combo window.
        /// </summary>
        protected override void CheckAttacks()
        {
            // A charge survives only while heavyAttack is the current attack.
            if(heavyChargeVal > 0 && attackProcessor.attack != heavyAttack)
            {
                heavyChargeVal = 0;
            }
            // While subonhold is set after a quick swap, neither the shield nor the sub item is
            // processed.
            if (!subonhold)
            {
                // Shield parry needs the button held, the character grounded, the shield equipped
                // and no paralysis.
                if (PlayerInput.sub.held && collisions.airTime <= 0 && curSubweapon.sub == ItemEnum.Shield && !StatusEffect.HasStatus(Status.Paralyzed, this))
                {
                    bool free = false;
                    if (attackProcessor.Active == true)
                    {
                        // An attack past its normal frames that allows dash or jump cancels may be
                        // dropped in favour of blocking.
                        if (attackProcessor.GetAttackFrameType() != AttackFrame.normal)
                        {
                            if (attackProcessor.attack.HasFlag(AFlag.allowDashCancel) || attackProcessor.attack.HasFlag(AFlag.allowJumpCancel))
                            {
                                free = true;
                            }
                        }
                    }
                    if (attackProcessor.attack == null || free)
                    {
                        if (free)
                        {
                            attackProcessor.EndAttack();
                        }
                        charLock = true;
                        stateFight = CreatureStateFight.parry;
                        if (noBlockSpammerino <= 0)
                        {
                            perfectBlock = 8;
                        }
                        noBlockSpammerino = 30;
                    }
                }
                else
                {
                    // Any update the shield conditions fail clears the fight state, so parry lasts
                    // only as long as the button is held.
                    stateFight = CreatureStateFight.none;
                }

                //use curSub
                if (PlayerInput.sub.pressed && curSubweapon.sub != ItemEnum.Shield)
                {
                    // The shield works only by holding, so it is kept out of UseSub.
                    UseSub();
                }
            }
            else if (!PlayerInput.sub.held || PlayerInput.sub.released)
            {
                // Released or not held: quick-swap hold ends and the button works again next
                // update.
                subonhold = false;
            }

            if (stateFight != CreatureStateFight.parry)
            {
                Attack comboAttack;
                CheckMovelist(out comboAttack);
                if (comboAttack != null)
                {
                    // Refusal example: heavyAttack costs 14, so with 10 STM it is refused with the
                    // invalid sound and a hyper-armour flash; Curse or Paralyzed refuse any
                    // prepared move.
                    if (comboAttack.StaminaCost > this.STM || StatusEffect.HasStatus(Status.Curse, this) || StatusEffect.HasStatus(Status.Paralyzed, this))
                    {
                        AudioManager.PlaySound("invalid", RNG.GetF(0.8f, 1f), RNG.GetF(0.8f, 1f), 0);
                        hyperArmourFlash = 2;
                        comboAttack = null;
                    }
                }
                if (comboAttack != null)
                {
                    this.oldAnim = Animator.currentAnim;
                    this.oldIndex = Animator.GetFrameIndex;

                    int subloopIndex = 0;
                    // A finished attack lets the new one start normally; otherwise CanCancelOutOf
                    // decides whether the current attack can be cancelled and reports the subloop
                    // index to start the new one at.
                    if (attackProcessor.CanNormalAttack()) //if current attack is done
                    {
                        attackProcessor.InitiateAttack(comboAttack, Animator); //set current combo to that attack
                        this.stateFight = CreatureStateFight.attack;
                        // Only positive costs are deducted here.
                        if (comboAttack.StaminaCost > 0)
                            this.STM -= comboAttack.StaminaCost;
                        attacksoundplayed = false;
                    }
                    else if (attackProcessor.CanCancelOutOf(comboAttack, out subloopIndex)) // if current attack is cancellable
                    {
                        attackProcessor.InitiateAttack(comboAttack, Animator, subloopIndex); //set current combo to that attack
                        this.stateFight = CreatureStateFight.attack;
                        if (comboAttack.StaminaCost > 0)
                            this.STM -= comboAttack.StaminaCost;
                        attacksoundplayed = false;
                    }
                }
            }

            if (attackProcessor.attack != null)
            {
                // attackPush is sampled only on the update the attack reaches its PushOnFrame.
                if (attackProcessor.frames == attackProcessor.attack.PushOnFrame)
                {
                    attackPush = attackProcessor.GetPush();
                }

                // Filled only while it is 0; with damageModifier 1/3, a light attack of Damage 1
                // gets 0.333 extra.
                if (attackProcessor.attack.AdditionalDamage == 0)
                {
                    //set damage
                    attackProcessor.attack.AdditionalDamage = attackProcessor.attack.Damage * damageModifier;
                }

                #region sounds
                Sounds();
            }
            #endregion

            // The combo window ages after CheckMovelist has already read attackCombo this update,
            // so a press on the last update of the window still chains.
            if (combotimer >= 0)
            {
                combotimer--;
                return;
            }
            attackCombo = 0;
        }
        /// <summary>
        /// Start sounds fire on attack frame 0, guarded by attacksoundplayed, which CheckAttacks
        /// clears whenever an attack begins; moves whose impact comes later sound at a fixed frame
        /// instead.
        /// </summary>
        private void Sounds()
        {
            if(attackProcessor.frames == 0 && !attacksoundplayed)
            {
                if (attackProcessor.attack == lightAttack)
                {
                    AudioManager.PlaySound("AttackLight1", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                    attacksoundplayed = true;
                }
                else if (attackProcessor.attack == lightAttack2)
                {
                    AudioManager.PlaySound("AttackLight2", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                    attacksoundplayed = true;
                }
                else if (attackProcessor.attack == lightAttack3)
                {
                    AudioManager.PlaySound("AttackLight3", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                    attacksoundplayed = true;
                }
                else if (attackProcessor.attack == lightAir2)
                {
                    AudioManager.PlaySound("AttackLightAir1", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                    attacksoundplayed = true;
                }
                else if (attackProcessor.attack == lightAir)
                {
                    AudioManager.PlaySound("AttackLightAir2", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                    attacksoundplayed = true;
                }
                else if (attackProcessor.attack == crouchAtk1)
                {
                    AudioManager.PlaySound("AttackCrouch1", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                    attacksoundplayed = true;
                }
                else if (attackProcessor.attack == crouchAtk2)
                {
                    AudioManager.PlaySound("AttackCrouch2", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                    attacksoundplayed = true;
                }
                else if (attackProcessor.attack == crouchAtk3)
                {
                    AudioManager.PlaySound("AttackCrouch3", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                    attacksoundplayed = true;
                }
                else if (attackProcessor.attack == dashAttack)
                {
                    AudioManager.PlaySound("AttackDashLight", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                    attacksoundplayed = true;
                }
                else if (attackProcessor.attack == runAttack)
                {
                    // The run attack reuses an air light sound at a lower volume.
                    AudioManager.PlaySound("AttackLightAir1", RNG.GetF(0.3f, 0.4f), RNG.GetF(-0.15f, 0.15f));
                    attacksoundplayed = true;
                }
                else if (attackProcessor.attack == heavyAttack)
                {
                    AudioManager.PlaySound("AttackHeavyCharge1", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                    attacksoundplayed = true;
                }
                else if (attackProcessor.attack == heavyAttack2)
                {
                    AudioManager.PlaySound("AttackHeavyCombo1", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                    attacksoundplayed = true;
                }
                else if (attackProcessor.attack == heavyAttack3)
                {
                    AudioManager.PlaySound("AttackHeavyCombo2", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                    attacksoundplayed = true;
                }
                else if (attackProcessor.attack == heavyAir)
                {
                    AudioManager.PlaySound("AttackHeavyAir", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                    attacksoundplayed = true;
                }
                else if (attackProcessor.attack == heavyDashAtk)
                {
                    AudioManager.PlaySound("AttackDashHeavy", 1f, 0f);
                    attacksoundplayed = true;
                }
                else if(attackProcessor.attack == shunGoku)
                {
                    AudioManager.PlaySound("Beep", 1f, 0f);
                }
                else if (attackProcessor.attack == divekickAttack)
                {
                    AudioManager.PlaySound("AttackDiveKick", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                    attacksoundplayed = true;
                }
                else if (attackProcessor.attack == uppercutG)
                {
                    AudioManager.PlaySound("AttackUppercut", 1, 0);
                    attacksoundplayed = true;
                }
            }
            else
            {
                // The second swing sound of the run attack plays on the update before animation
                // frame 4, the same point where CheckMovelist decides whether the run attack
                // continues.
                if(attackProcessor.attack == runAttack)
                {
                    if(attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(4) - 1)
                    {
                        AudioManager.PlaySound("AttackLightAir2", RNG.GetF(0.3f, 0.4f), RNG.GetF(-0.15f, 0.15f));
                        attacksoundplayed = true;
                    }
                }
                else if (!attacksoundplayed)
                {

                    // Delayed sounds: spear at frame 8, rekka at 9, uppersmash at 5, ultra
                    // divekick at 1, and the ground pound on the update before animation frame 3.
                    if (attackProcessor.attack == spearThrow)
                    {
                        if (attackProcessor.frames == 8)
                        {
                            AudioManager.PlaySound("AttackSpearThrow", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                            attacksoundplayed = true;
                        }
                    }
                    else if (attackProcessor.attack == rekkaAttack)
                    {
                        if (attackProcessor.frames == 9)
                        {
                            AudioManager.PlaySound("AttackSpearCharge", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                            attacksoundplayed = true;
                        }
                    }
                    else if(attackProcessor.attack == uppersmash)
                    {
                        if (attackProcessor.frames == 5)
                        {
                            AudioManager.PlaySound("AttackUppercut", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                            attacksoundplayed = true;
                        }
                    }
                    else if (attackProcessor.attack == divekickUAttack)
                    {
                        if (attackProcessor.frames == 1)
                        {
                            AudioManager.PlaySound("AttackDiveKick", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                            attacksoundplayed = true;
                        }
                    }
                    else if (attackProcessor.attack == groundPound)
                    {
                        if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(3) - 1)
                        {
                            AudioManager.PlaySound("GroundpoundDrop", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                            attacksoundplayed = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A damaging hit breaks the current chain and pops the Bubbled status; a hit without
        /// damage leaves both alone.
        /// </summary>
        public override void TookHit(bool tookDmg = false)
        {
            if (tookDmg)
            {
                TookHitInThisRoom = true;
                combotimer = 0;
                attackCombo = 0;
                if (StatusEffect.HasStatus(Status.Bubbled, this))
                {
                    StatusEffect.RemoveStatus(Status.Bubbled, this);
                }
            }
            base.TookHit(tookDmg);
        }

        /// <summary>
        /// Two jobs: choose preparedAttack from input, in priority order secret grab, rekka, spear
        /// throw, then the light or heavy table; and run the per-update behaviour of the attack
        /// already active through the switch on its Name. The early return below, for a locked
        /// character while the camera targets the UI's boss, skips both for that update.
        /// </summary>
        protected override void CheckMovelist(out Attack preparedAttack)
        {
            preparedAttack = null;

            if (charLock && GameManager.GetGameUI().GetBoss() == Camera.GetTarget)
            {
                return;
            }

            // Landing restores the once-per-airtime heavy moves.
            if (collisions.airTime <= 0 && heavyAttackUsed)
            {
                heavyAttackUsed = false;
            }

            // Once a special motion matches, later checks are skipped through this flag, so a
            // motion ending in the attack press does not also produce a normal attack.
            bool specialMoveHandled = false;
            //--- SPECIAL MOVES ---
            //SG - grapple stuff
            if (powerups.SecretGrab)
            {
                // The motion string swaps L and R depending on facing.
                if (facingRight && PlayerInput.GetMotion("DDDLRB") || !facingRight && PlayerInput.GetMotion("DDDRLB"))
                {
                    // The grab spends a dash use and cancels any running dash.
                    dashUses--;
                    preparedAttack = shunGoku;
                    StopDashing();
                    heavyAttackUsed = true;
                    SteamManager.AchievementQueue.Add("SecretMove");
                    specialMoveHandled = true;
                }
            }
            //Rekka
            if (!specialMoveHandled && powerups.Spear && powerups.SpearRekka)
            {
                // Matching the motion claims the input even when the rekka cannot start because it
                // was already used this jump, the character is airborne or an attack is running.
                if (facingRight && PlayerInput.GetMotion("DRB") || !facingRight && PlayerInput.GetMotion("DLB"))
                {
                    specialMoveHandled = true;
                    if (!heavyAttackUsed && collisions.airTime <= 0 && attackProcessor.Active != true)
                    {
                        // Only the first dissolved spear plays the dissolve sound.
                        bool a = false;
                        foreach (Spear s in RoomManager.instance.currentRoom.roomObjects.OfType<Spear>())
                        {
                            if (!a)
                            {
                                AudioManager.PlaySound("SpearDissolve", RNG.GetF(0.9f, 1f), RNG.GetF(-0.15f, 0.15f));
                                a = true;
                            }
                            s.DestroyThis = true;
                        }
                        dashUses--;
                        preparedAttack = rekkaAttack;
                        StopDashing();
                        heavyAttackUsed = true;
                        afterImageColor = Color.Red;
                        afterImageColor.A = 128;
                    }
                }
            }
            //Spear throw
            if (!specialMoveHandled && powerups.Spear && collisions.airTime <= 0)
            {
                // A new throw on the ground dissolves every spear already in the room, first
                // making each one non-standable.
                if ((PlayerInput.GetMotion("LRB") && facingRight) || (PlayerInput.GetMotion("RLB") && !facingRight))
                {
                    bool a = false;
                    foreach (Spear s in RoomManager.instance.currentRoom.roomObjects.OfType<Spear>())
                    {
                        if (!a)
                        {
                            AudioManager.PlaySound("SpearDissolve", RNG.GetF(0.9f, 1f), RNG.GetF(-0.15f, 0.15f));
                            a = true;
                        }
                        s.DestroyThis = true;
                        s.standable = false;
                    }
                    preparedAttack = spearThrow;
                    specialMoveHandled = true;
                }
            }

            //Attacks are sliced into seperate nets of light/heavy attack
            if (!specialMoveHandled && PlayerInput.attackLight.pressed)
            {
                /////LIGHT ONLY LIGHT ONLY
                if(stateFight != CreatureStateFight.parry)
                {
                    // Dash attacks take priority over every other light option.
                    if (powerups.DashLight && CheckDashAttackValidity())
                        preparedAttack = dashAttack;
                    //Up light 
                    else if (powerups.Uppercut && collisions.airTime <= 0 && PlayerInput.GetMotion("DUB"))
                    {
                        preparedAttack = uppercutG;
                    }//Divekick
                    else if (powerups.DiveKick && collisions.airTime > 0 && (PlayerInput.down.pressed || PlayerInput.down.held))
                    {
                        // Down pressed or held in the air makes light a divekick; the DDB motion
                        // upgrades it when DiveKickUber is owned.
                        if (powerups.DiveKickUber && PlayerInput.GetMotion("DDB"))
                            preparedAttack = divekickUAttack;
                        else
                            preparedAttack = divekickAttack;
                    }
                    else if (stateMove == CreatureStateMove.walk && collisions.airTime <= 0 && moveTime > 6)
                    {
                        // Walking on the ground with moveTime above 6 turns light into the run
                        // attack; pressing it again while the run attack is current marks it to
                        // continue.
                        preparedAttack = runAttack;
                        runAttackCont = false;
                        if (attackProcessor.attack == runAttack)
                        {
                            runAttackCont = true;
                        }
                    }
                    else if (attackCombo == 0)
                    {
                        // Chain table by attackCombo, with crouch, ground and air variants for
                        // each step; the third air press reuses lightAir2.
                        if (stateMove == CreatureStateMove.crouch)
                            preparedAttack = crouchAtk1;
                        else if (collisions.airTime == 0)
                            preparedAttack = lightAttack;
                        else
                            preparedAttack = lightAir;
                    }
                    else if (attackCombo == 1)
                    {
                        if (stateMove == CreatureStateMove.crouch)
                            preparedAttack = crouchAtk2;
                        else if (collisions.airTime == 0)
                            preparedAttack = lightAttack2;
                        else
                            preparedAttack = lightAir2;
                    }
                    else if (attackCombo == 2)
                    {
                        if (stateMove == CreatureStateMove.crouch)
                            preparedAttack = crouchAtk3;
                        else if (collisions.airTime == 0)
                            preparedAttack = lightAttack3;
                        else
                            preparedAttack = lightAir2;
                    }
                }
            }
            //*** && HEAVY ONLY HEAVT ONLY
            else if (!specialMoveHandled && PlayerInput.attackHeavy.pressed)
            {
                if (powerups.DashHeavy && CheckDashAttackValidity())
                    preparedAttack = heavyDashAtk;
                else if (collisions.airTime > 0 && powerups.GroundPound && PlayerInput.down.held)
                {
                    // A press during an active ground pound is swallowed rather than restarting
                    // it, and groundPoundOn is reset before leaving the block.
                    if (attackProcessor.attack != null && attackProcessor.attack.Name == "charGP")
                        groundPoundOn = true;
                    if (!groundPoundOn)
                    {
                        preparedAttack = groundPound;
                        groundpoundRise = 0;
                    }
                    groundPoundOn = false;
                }
                else if(powerups.UpperSmash && collisions.airTime <= 0 && PlayerInput.GetMotion("DUC"))
                {
                    preparedAttack = uppersmash;
                }
                else if(powerups.Hammer)
                {
                    // On the ground, presses outside recovery are counted in heavyComboPresses for
                    // the chain check below; only with attackCombo 0 does the press start
                    // heavyAttack directly and zero the count.
                    if(collisions.airTime <= 0)
                    {
                        if(attackProcessor.GetAttackFrameType() != AttackFrame.recover)
                        {
                            heavyComboPresses++;
                        }
                        if (!powerups.HammerCombo)
                            heavyComboPresses = 0;
                        if (attackCombo == 0)
                        {
                            preparedAttack = heavyAttack;
                            heavyComboPresses = 0;
                        }
                    }
                    else if(!heavyAttackUsed && powerups.HammerAir)
                    {
                        // In the air the hammer swing is limited to once per airtime.
                        preparedAttack = heavyAir;
                        heavyAttackUsed = true;
                    }
                }
            }
            
            // Hammer chain step: during heavyAttack or heavyAttack2 recovery with a counted press,
            // attackCombo 1 gives heavyAttack2 and 2 or more, clamped to 2, gives heavyAttack3. It
            // runs whatever was pressed this update and replaces any attack chosen above.
            if (heavyComboPresses > 0 && attackCombo > 0 && attackProcessor.Active && 
                attackProcessor.attack != null && attackProcessor.GetAttackFrameType() == AttackFrame.recover)
            {
                if(attackProcessor.attack == heavyAttack || attackProcessor.attack == heavyAttack2)
                {
                    if (attackCombo > 2)
                    {
                        attackCombo = 2;
                    }
                    preparedAttack = attackCombo == 1 ? heavyAttack2 : heavyAttack3;
                    heavyComboPresses = 0;
                }
            }

            // Per-update logic of the running attack, keyed by its Name.
            if(attackProcessor.Active)
            {
                // Rekka keeps red afterimages and ignores creature pushing.
                if (attackProcessor.attack == rekkaAttack)
                {
                    afterImageColor = Color.Red;
                    afterImageColor.A = 128;
                    doAfterImage = true;
                    ignoreCreaturePushing = true;
                }
                switch (attackProcessor.attack.Name)
                {
                    case "shungokusatsu":
                        // Before contact the grab walks forward at speed with frames 5 to 25
                        // looping and gives up after 60 absolute frames; on contact without a
                        // grapple it lunges at twice speed and jumps to frame 31.
                        if (!attackProcessor.Grappling && !attackProcessor.Hit)
                        {
                            Velocity.X = facingRight ? speed : -speed;
                            attackProcessor.QueueSubloop(5, 25);
                            doAfterImage = true;
                            if (attackProcessor.framesAbsolute > 60)
                            {
                                attackProcessor.EndAttack();
                            }
                        }
                        else if (!attackProcessor.Grappling)
                        {
                            Velocity.X = facingRight ? speed * 2 : -speed * 2;
                            attackProcessor.subloop = false;
                            attackProcessor.SkipTo(Animator, 31);
                        }
                        else
                        {
                            // During the grapple: a screen flash when GrappleDuration is 119, an
                            // unblockable FudgeHit at a random spot within 30 pixels on each
                            // multiple of 4 strictly between 10 and 100 (the 22 values 12 to 96),
                            // and a hitspark at 10.
                            if (attackProcessor.GrappleDuration == 119)
                            {
                                GameManager.AddExtraObject(new EFF_screen_flash(5, 120, Color.Black));
                            }
                            else if (attackProcessor.GrappleDuration < 100 && attackProcessor.GrappleDuration > 10
                                && attackProcessor.GrappleDuration % 4 == 0 && attackProcessor.grappleTarget != null)
                            {
                                attackProcessor.grappleTarget.FudgeHit(.55f, 5, 1, AttackElement.Blunt, 3,
                                    attackProcessor.grappleTarget.Position + new Vector2(RNG.GetF(-30, 30), RNG.GetF(-30, 30)), facingRight, 0, 0, AFlag.unblockable);
                            }
                            if (attackProcessor.grappleTarget != null && attackProcessor.GrappleDuration == 10)
                            {
                                Hitspark.CreateHitspark(5, attackProcessor.grappleTarget.worldCollider.getCenter, RNG.Coinflip(), true);
                            }
                        }
                        break;
                    // Chain steps refresh combotimer to 15 and point attackCombo at the next step
                    // for as long as they run.
                    case "charLight":
                        combotimer = 15;
                        attackCombo = 1;
                        break;
                    case "charLight2":
                        combotimer = 15;
                        attackCombo = 2;
                        break;
                    case "charLight3":
                        combotimer = 0;
                        attackCombo = 0;
                        break;
                    // Crouch steps also hold charLock, which keeps MoveInput from walking.
                    case "charCrouch1":
                        charLock = true;
                        combotimer = 15;
                        attackCombo = 1;
                        break;
                    case "charCrouch2":
                        charLock = true;
                        combotimer = 15;
                        attackCombo = 2;
                        break;
                    case "charCrouch3":
                        charLock = true;
                        combotimer = 15;
                        attackCombo = 0;
                        break;
                    case "dashAttack":
                        // dashVal is topped up to 2 during the first 20 frames, and also whenever
                        // the character overlaps a creature, since the && binds before the ||;
                        // this keeps CheckDash sliding the character.
                        if (dashVal < 2 && attackProcessor.frames < 20 || Collision.CollidinWithAnyCreature(this))
                        {
                            dashVal = 2;
                        }
                        if (dashVal >= 2)
                        {
                            ignoreCreaturePushing = true;
                        }
                        //cancel conditions
                        {
                            //break if player is going up/down
                            if ((Velocity.Y < -0.2f || Velocity.Y > 0.2f))
                            {
                                attackProcessor.EndAttack();
                            }
                            //if the player changes dash direction
                            if (Velocity.X > 0 && PlayerInput.left.held)
                            {
                                attackProcessor.EndAttack();
                            }
                            else if (Velocity.X < 0 && PlayerInput.right.held)
                            {
                                attackProcessor.EndAttack();
                            }
                            else if ((PlayerInput.left.held && facingRight))
                            {
                                attackProcessor.EndAttack();
                            }
                            else if ((PlayerInput.right.held && !facingRight))
                            {
                                attackProcessor.EndAttack();
                            }
                            //if the attack got blocked.
                            if (attackProcessor.Blocked)
                            {
                                //pushback
                                Knockback(new Vector2(facingRight ? -4 : 4, -4));
                            }
                        }
                        break;
                    // The heavy dash sets dashVal to 2 when it is below 2 up to animation frame 3
                    // and zeroes it otherwise, while horizontal speed is set directly from the
                    // animation frame below.
                    case "hdashAttack":
                        {
                            //dash yo
                            if (dashVal < 2 && attackProcessor.frames <= heavyDashAtk.Anim.GetTimeToFrame(3))
                            {
                                dashVal = 2;
                            }
                            else
                            {
                                dashVal = 0;
                            }
                            // Hit stop freezes the lunge.
                            if (hitStop > 0)
                            {
                                Velocity = Vector2.Zero;
                            }
                            // Frame 2 pushes forward only on the ground, frames 3 to 10 push in
                            // any case, and being airborne before frame 2 ends the attack.
                            if (Animator.GetFrameIndex == 2)
                            {
                                if (collisions.airTime == 0)
                                {
                                    Velocity.X = facingRight ? 5 * waterSpeedMultiplier : -5 * waterSpeedMultiplier;
                                }
                            }
                            else if (Animator.GetFrameIndex > 2 && Animator.GetFrameIndex < 11)
                            {
                                Velocity.X = facingRight ? 5 * waterSpeedMultiplier : -5 * waterSpeedMultiplier;
                            }
                            else if (Animator.GetFrameIndex < 2 && collisions.airTime > 0)
                            {
                                attackProcessor.EndAttack();
                            }
                        }
                        break;
                    case "divekicku":
                    case "divekick":
                        // The divekick exists only in the air; landing ends it with
                        // EndAttack(false).
                        if (collisions.airTime > 0)
                        {
                            // First-contact bonus: 3 extra for the ultra version, 1 for the normal
                            // one, none after a hit. A divekick of 0.25 Damage with damageModifier
                            // 1/3 gets about 1.08 extra on its first hit.
                            if (attackProcessor.totalHits <= 0 && attackProcessor.attack.Name == "divekicku")
                            {
                                //set damage
                                attackProcessor.attack.AdditionalDamage = attackProcessor.attack.Damage * damageModifier + 3f;
                            }
                            else if (attackProcessor.totalHits <= 0)
                            {
                                attackProcessor.attack.AdditionalDamage = attackProcessor.attack.Damage * damageModifier + 1f;
                            }
                            else
                            {
                                attackProcessor.attack.AdditionalDamage = attackProcessor.attack.Damage * damageModifier;
                            }

                            // Gravity is skipped and the animation loops frames 0 to 8 while the
                            // kick travels.
                            ignoreGravity = 3;
                            attackProcessor.subloop = true;
                            attackProcessor.subLoopStart = 0;
                            attackProcessor.subLoopEnd = 8;
                            if (hitStop > 0)
                            {
                                Velocity = Vector2.Zero;
                            }
                            else
                            {
                                // Falls at least 8 and moves 6 forward, both scaled for liquids; a
                                // faster fall is kept.
                                if (Velocity.Y < 8 * waterSpeedMultiplier)
                                {
                                    Velocity.Y = 8 * waterSpeedMultiplier;
                                }
                                Velocity.X = facingRight ? 6 * waterSpeedMultiplier : -6 * waterSpeedMultiplier;
                            }
                            // A double jump can cancel the kick, with the same effects as the
                            // double jump in MoveInput.
                            if (canDoubleJump && PlayerInput.jump.pressed && getAirTime > 1)
                            {
                                AudioManager.PlaySound("Jump2", RNG.GetF(0.2f, 0.3f), RNG.GetF(-0.15f, 0.15f));
                                attackProcessor.EndAttack();
                                canDoubleJump = false;
                                doubleJumped = doublejumpnum;
                                Velocity.Y = -jumpMax * waterJumpMultiplier;
                                wingEffect.Activate();
                            }

                            // The kick ends once attackProcessor.t passes 60.
                            if (attackProcessor.t > 60)
                            {
                                attackProcessor.EndAttack();
                            }
                        }
                        else
                        {
                            attackProcessor.EndAttack(false);
                        }
                        break;
                    case "charUppercutG":
                        ignoreCreaturePushing = true;
                        EmitFire();
                        // Between frames 9 and 19 the rise is set directly: 6 up, with 2 forward
                        // before frame 16 and 1 after.
                        if (attackProcessor.frames >= 9 && attackProcessor.frames < 20 && hitStop <= 0)
                        {
                            Velocity.X = facingRight ?
                                (attackProcessor.frames < 16 ? 2 : 1) : (attackProcessor.frames < 16 ? -2 : -1);
                            Velocity.Y = -6;
                        }
                        else if (hitStop > 0)
                        {
                            Velocity = Vector2.Zero;
                        }
                        break;
                    case "charUpperSmash":
                        ignoreCreaturePushing = true;
                        EmitFire();
                        if (attackProcessor.frames >= 9 && attackProcessor.frames < 20 && hitStop <= 0)
                        {
                            Velocity.X = facingRight ?
                                (attackProcessor.frames < 16 ? 2 : 1) : (attackProcessor.frames < 16 ? -2 : -1);
                            Velocity.Y = -6;
                        }
                        else if (hitStop > 0)
                        {
                            Velocity = Vector2.Zero;
                        }
                        // Against a ceiling before frame 17 the smash jumps to frame 17 with -8
                        // vertical speed, which SetVelocityY then damps by 0.334 while pushing the
                        // character down; horizontal motion stops in both cases.
                        if (collisions.onCeiling)
                        {
                            if (attackProcessor.frames <= 16)
                            {
                                Velocity.Y = -8;
                                attackProcessor.frames = 17;
                            }
                            Velocity.X = 0;
                        }
                        break;
                    case "charHeavy":
                        EmitFire();
                        // Charging: holding heavy between the start of animation frame 3 and the
                        // update before frame 8 counts heavyChargeVal and queues an effectively
                        // endless subloop over that span, so the pose holds until release.
                        if (PlayerInput.attackHeavy.held && !PlayerInput.attackHeavy.released
                            && attackProcessor.frames >= Animator.currentAnim.GetTimeToFrame(3)
                            && attackProcessor.frames <= Animator.currentAnim.GetTimeToFrame(8) - 1)
                        {
                            heavyChargeVal++;
                            // The guardbreaker check lets this happen once per swing: it adds
                            // guardbreaker and critical, 1 extra damage and a smoke burst.
                            if (heavyChargeVal > 50 && !attackProcessor.HasFlag(AFlag.guardbreaker))
                            {
                                attackProcessor.extraFlags = AFlag.guardbreaker | AFlag.critical;
                                attackProcessor.attack.AdditionalDamage = attackProcessor.attack.Damage * damageModifier + 1f;
                                AudioManager.PlaySound("AttackHeavyCharge2", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                                // Smoke is placed relative to the feet, 7 pixels further left when
                                // facing left.
                                Vector2 pos = worldCollider.getBottomCenter - new Vector2(38, 76);
                                if (!facingRight)
                                {
                                    pos.X -= 7;
                                }
                                SimpleParticleSystem.CreateSimpleAnimatedParticle(ContentBank.instance.GetTexture("hammersmoke"),
                                    Color.White, 
                                    pos, 
                                    Vector2.Zero, 48, 40, 4, 85, 81, 4, 3);
                            }
                            if (!attackProcessor.subloop)
                            {
                                attackProcessor.QueueSubloop(Animator.currentAnim.GetTimeToFrame(3) + 1, Animator.currentAnim.GetTimeToFrame(8) - 1, 9999999);
                            }
                        }
                        else
                        {
                            // On release the loop is left by skipping to frame 8, the swing sound
                            // plays at frame 9, and attackCombo 1 readies heavyAttack2.
                            if (attackProcessor.subloop)
                            {
                                attackProcessor.subloop = false;
                                attackProcessor.SkipTo(Animator, Animator.currentAnim.GetTimeToFrame(8));
                            }
                            if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(9))
                            {
                                AudioManager.PlaySound("AttackHeavyCombo2", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                                attacksoundplayed = true;
                            }

                            heavyChargeVal = 0;
                            combotimer = 15;
                            attackCombo = 1;
                        }
                        break;
                    case "charHeavy2":
                        combotimer = 15;
                        attackCombo = 2;
                        EmitFire();
                        break;
                    case "charHeavy3":
                        combotimer = 0;
                        attackCombo = 0;
                        EmitFire();
                        break;
                    case "charGP":
                        // Landing or a hit ends the fall, except when a BreakableFloor was hit and
                        // the character's position and right edge lie within it: that hit is
                        // forgotten and airTime forced to 1 so the pound keeps going through,
                        // skipping to frame 26 if the impact frames were already reached.
                        if (attackProcessor.Hit || collisions.airTime <= 0)
                        {
                            bool allowIt = true;
                            Creature poo = attackProcessor.HitCreatures.Find((Creature bfa) => bfa.Name == "BreakableFloor");
                            if (poo != null)
                            {
                                if (Position.X >= poo.Position.X && worldCollider.getRight <= poo.worldCollider.getRight)
                                {
                                    collisions.airTime = 1;
                                    if (Animator.GetFrameIndex >= 8)
                                    {
                                        attackProcessor.SkipTo(Animator, 26);
                                    }
                                    attackProcessor.HitCreatures.Remove(poo);
                                    allowIt = false;
                                    attackProcessor.Hit = false;
                                }
                            }
                            if (allowIt)
                            {
                                // Impact: the first time, jump to frame 8, stop the loop and play
                                // the landing sound.
                                if (Animator.GetFrameIndex <= 7)
                                {
                                    Animator.SkipToFrame(8);
                                    Animator.SuspendSubLoop();
                                    attackProcessor.subloop = false;
                                    AudioManager.PlaySound("GroundpoundLand", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f));
                                    attacksoundplayed = true;
                                }
                            }
                        }
                        else if (collisions.airTime > 0)
                        {
                            // First 20 airborne updates: drift up and forward by 0.4 with gravity
                            // off, looping frames 1 and 2.
                            if (groundpoundRise < 20)
                            {
                                groundpoundRise++;
                                ignoreGravity = 2;
                                if (facingRight)
                                {
                                    Velocity = new Vector2(0.4f, -0.4f);
                                }
                                else
                                {
                                    Velocity = new Vector2(-0.4f, -0.4f);
                                }
                                Animator.SetSubLoop(1, 2);
                            }
                            else
                            {
                                // Then the drop: frame 3 onward, frames 22 to 36 loop until the
                                // time of frame 8, falling at least 8 (scaled for liquids) and
                                // drifting 0.2 forward.
                                if (Animator.GetFrameIndex <= 2)
                                {
                                    Animator.SkipToFrame(3);
                                }
                                if (attackProcessor.frames <= groundPound.Anim.GetTimeToFrame(8))
                                {
                                    Animator.SuspendSubLoop();
                                    attackProcessor.subloop = true;
                                    attackProcessor.subLoopStart = 22;
                                    attackProcessor.subLoopEnd = 36;
                                }
                                Velocity.X = facingRight ? .2f : -.2f;
                                if (Velocity.Y < 8 * waterSpeedMultiplier)
                                {
                                    Velocity.Y = 8 * waterSpeedMultiplier;
                                }

                                EmitFire();
                            }
                        }
                        break;
                    case "charRekka":
                        // Rekka timeline: still until frame 18, a dash with 14 invisibility
                        // updates at 19, a 10% boost and a jump to frame 26 on touching a creature
                        // during animation frame 5, and a full stop at 38.
                        if (attackProcessor.frames <= 18)
                        {
                            Velocity = Vector2.Zero;
                        }
                        else if (attackProcessor.frames == 19)
                        {
                            dashVal = dashSpeed;
                            invisFrames = 14; //dash magic
                        }
                        else if (Animator.GetFrameIndex == 5 && Collision.CollidinWithAnyCreature(this))
                        {
                            dashVal += dashSpeed * .1f;
                            attackProcessor.setFrames = 26;
                        }
                        else if (attackProcessor.frames == 38)
                        {
                            Velocity.X = 0;
                            dashVal = 0;
                        }
                        break;
                    case "charRanged":
                    case "charRangedAir":
                        // Fires once per attack, on a frame that carries events, from the hitbox
                        // whose Data is 9; facing left shifts it 17 further left and sends it at
                        // angle 180.
                        if (Animator.GetFrame().events.Count > 0 && !attackProcessor.Fired)
                        {
                            Animation anima = ContentBank.instance.GetAnim("char_fireball");
                            int x = 0;
                            int y = 0;
                            if (Hitboxes.Exists((Rect a) => a.Data == 9))
                            {
                                x = Hitboxes.Find((Rect a) => a.Data == 9).getX;
                                y = Hitboxes.Find((Rect a) => a.Data == 9).getY;
                                if (this.facingRight)
                                {
                                    RoomManager.instance.currentRoom.extraObjects.Add(new Projectile(this, anima, 1, x, y - 25, 5, 0, 1f));
                                }
                                else
                                {
                                    RoomManager.instance.currentRoom.extraObjects.Add(new Projectile(this, anima, 1, x - 17, y - 25, 5, 180, 1f));
                                }
                                attackProcessor.Fired = true;
                                AudioManager.PlaySound("Fireball", RNG.GetF(0.15f, 0.2f), RNG.GetF(0.8f, 0.9f));
                            }
                        }
                        break;
                    case "charSpearThrow":
                        // Spawns the Spear two updates before animation frame 6, 8 pixels above
                        // the top centre, with horizontal velocity 9 toward facing.
                        if (!attackProcessor.Fired && attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(6) - 2)
                        {
                            Vector2 pos = worldCollider.getTopCenter;
                            pos.Y -= 8;
                            Vector2 throwVelocity = new Vector2(facingRight ? 9 : -9, 0);
                            if (facingRight)
                            {
                                pos.X -= 1;
                            }
                            else
                            {
                                pos.X -= 58;
                            }

                            Spear newSpear = new Spear(pos, throwVelocity, facingRight);
                            RoomManager.instance.currentRoom.AddExtraGameObject(newSpear);
                            attackProcessor.Fired = true;
                        }
                        break;
                    case "charRunAttack":
                        // Dust when t is a multiple of 7. On the update before animation frame 4
                        // the hit flags are cleared so the second swing can connect, and without a
                        // repeat press the attack ends there.
                        DustParticles(7);
                        if (attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(4) - 1)
                        {
                            attackProcessor.Hit = false;
                            attackProcessor.Blocked = false;
                            if (!runAttackCont)
                            {
                                attackProcessor.EndAttack(false);
                            }
                        }

                        reachedRunSecond = Animator.GetFrameIndex >= 4;

                        // Stopping, meaning not walking and under 0.7 horizontal speed, ends the
                        // run attack.
                        if (stateMove != CreatureStateMove.walk && Math.Abs(Velocity.X) < 0.7f)
                        {
                            attackProcessor.EndAttack();
                        }
                        break;
                    case "charHeavyAir1":
                        EmitFire();
                        // Landing ends the air hammer. While movement is locked it hovers with
                        // gravity off before frame 44, drifts 0.6 forward for the first 20 frames,
                        // then lunges 2.8 forward and slightly up until frame 45.
                        if (collisions.airTime == 0)
                        {
                            attackProcessor.EndAttack();
                        }
                        else if (collisions.airTime > 0 && attackProcessor.IsMovementLocked())
                        {
                            dashVal = 0;
                            if (attackProcessor.frames > 0 && attackProcessor.frames < 44)
                            {
                                ignoreGravity = 2;
                            }
                            if (attackProcessor.frames > 20 && attackProcessor.frames < 45)
                            {
                                Velocity = facingRight ? new Vector2(2.8f, -0.2f) : new Vector2(-2.8f, -0.2f);
                            }
                            else if (attackProcessor.frames <= 20)
                            {
                                Velocity = new Vector2(facingRight ? 0.6f : -0.6f, 0);
                            }
                        }
                        break;
                    case "charLightAir1":
                    case "charLightAir2":
                        // On each update it runs, attackCombo steps up and wraps to 0 past 1,
                        // combotimer is refreshed, and landing ends the attack.
                        attackCombo++;
                        if (attackCombo > 1)
                        {
                            attackCombo = 0;
                        }
                        combotimer = 15;
                        if (collisions.airTime == 0)
                        {
                            attackProcessor.EndAttack();
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Particle trail from a randomly chosen hitbox whose Data is 2; nothing in low quality
        /// mode or when no such hitbox exists this update.
        /// </summary>
        private void EmitFire()
        {
            if (GameManager.instance.lowQ)
                return;
            if (Hitboxes.Count(a => a.Data == 2) > 0)
            {
                List<Rect> hitboxes = Hitboxes.Where(a => a.Data == 2).ToList();
                FunctionDump.EmitPixelParticles(5, RNG.SelectRandom(hitboxes),
                    30, 40, .75f, 1f, 0.0f, 0.3f, 0f, .1f, .5f, .95f, 0f, 0f, 0f, 0f);
            }
        }

        /// <summary>
        /// Applies attackPush in the facing direction, scaled for liquids, then decays it by
        /// attackPushDecay and clamps it at 0, so a push fades out over several updates.
        /// </summary>
        private void AttackPush()
        {
            if (facingRight)
            {
                Velocity.X += attackPush * waterSpeedMultiplier;
            }
            else
            {
                Velocity.X -= attackPush * waterSpeedMultiplier;
            }
            if (attackPush > 0)
            {
                attackPush -= attackPushDecay;
            }
            if (attackPush < 0)
            {
                attackPush = 0;
            }
        }

        private void Attacks()
        {
            ProcessAttacks();
        }

        /// <summary>
        /// Only a fast dash in the facing direction qualifies. A 7.6 forward dash is drained to 6.8
        /// in the update it starts, so CheckAttacks sees 6.8, 6.0, 5.2, 4.4 and 3.6 on the next
        /// five updates and then 2.8 fails; a reduced dash against facing never qualifies.
        /// </summary>
        public bool CheckDashAttackValidity()
        {
            if (dashVal > 3)
            {
                if ((Velocity.X > 0 && facingRight) || (Velocity.X < 0 && !facingRight))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion //Attacks

        /// <summary>
        /// Rebuilds the liquid flags each update by testing the collider against every Water in the
        /// room. Inside a liquid it records colour and surface, water removes Burn and magma sets
        /// inMagma; a collider top more than 4 pixels below the liquid top means fully underwater
        /// and stops the scan. Touching only with the feet, a copy of the collider shifted 1 down,
        /// records colour and, for magma, burning feet.
        /// </summary>
        protected override void CheckWater()
        {
            bool prevWater = inWater;
            waterfall = inWater = fullyUnderwater = inMagma = false;
            bool burningTheFeets = false;

            foreach (Water water in RoomManager.instance.currentRoom.extraObjects.OfType<Water>())
            {
                if (Collision.Between(water.Collider, worldCollider))
                {
                    waterCol = water.drawColor;
                    switch (water.liqType)
                    {
                        case LiquidType.water:
                            
                            ClearStatus(Status.Burn);
                            break;
                        case LiquidType.magma:
                            inMagma = true;
                            break;
                    }
                    waterTop = water.Position.Y;
                    inWater = true;
                    if (water.Waterfall)
                    {
                        waterfall = true;
                    }
                    if (!waterfall && worldCollider.getTop - 4 > water.Collider.getTop)
                    {
                        fullyUnderwater = true;
                        break;
                    }
                }
                else
                {
                    Rect feets = Collision.MakeCopyOfRect(worldCollider);
                    feets.setOffset(0, 1);
                    if (Collision.Between(water.Collider, feets))
                    {
                        waterCol = water.drawColor;
                        if(water.liqType == LiquidType.magma)
                        {
                            burningTheFeets = true;
                        }
                    }
                }
            }
            // Entry or exit splash only for an airborne character, outside waterfalls, with a
            // known surface; its strength is alpha * 3 / 255 capped at 1, so alpha 60 gives about
            // 0.71, and the drops use half of that.
            bool enterWater = prevWater == false && inWater == true;
            bool exitWater = prevWater == true && inWater == false;
            if (!waterfall)
            {
                if ((enterWater || exitWater) && waterTop != float.MaxValue && collisions.airTime > 0)
                {
                    float splashAmount = Math.Min(1, (waterCol.A / 255f) * 3f);
                    Vector2 splashPos = new Vector2(base.Position.X - 13f, waterTop - 70f);
                    SimpleParticleSystem.CreateSimpleAnimatedParticle(ContentBank.instance.GetTexture("watersplash0"),
                        new Color(waterCol, splashAmount), splashPos, 
                        Vector2.Zero, 36, 18, 3, 43, 74, 3, 4);
                    AudioManager.PlaySound("Landing3", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                    //Also emit a bunch of particles of this color
                    //From this point to this point in the air.
                    //The normal impact colors will be different from,
                    //say, a red magma lake.
                    int splashDrops = RNG.GetI(16, 20);
                    splashAmount = splashAmount * .5f;
                    for (int i = 0; i < splashDrops; i++)
                    {
                        int life = RNG.GetI(28, 36);
                        SimpleParticleSystem.CreateSimpleParticle(ContentBank.instance.pixel, 
                            new Color(waterCol, splashAmount), new Vector2(
                                RNG.GetF(splashPos.X + 5, splashPos.X + 33), waterTop),
                            new Vector2(RNG.GetF(-1f, 1f), RNG.GetF(-9f, -6f)), life, life / 3);
                    }
                }
            }

            // Leaving clears the surface so the next entry records it anew.
            if (exitWater)
            {
                waterTop = float.MaxValue;
            }

            // Magma: Burn for 180, 0.02 damage per update, and much slower gravity, speed and
            // jumps.
            if (inMagma)
            {
                AddStatus(Status.Burn, 180);
                TakeDamage(0.02f, AttackElement.Fire, HP > 0.1f);
                waterGravityMultiplier = 0.05f;
                waterSpeedMultiplier = 0.4f;
                waterJumpMultiplier = 0.2f;
            }
            else
            {
                if (burningTheFeets)
                {
                    AddStatus(Status.Burn, 60);
                }

                // Water: a quarter of gravity and two thirds of speed and jump; waterfalls replace
                // these with stronger gravity and milder slowdowns.
                waterGravityMultiplier = inWater ? 0.25f : 1f;
                waterSpeedMultiplier = inWater ? 0.66f : 1f;
                waterJumpMultiplier = inWater ? 0.66f : 1f;
                if (waterfall)
                {
                    waterGravityMultiplier = 1.2f;
                    waterSpeedMultiplier = 0.77f;
                    waterJumpMultiplier = 0.85f;
                }
            }

            // Bubbled: each left or right press cuts 30 from the status. Gravity halves, and in
            // liquid turns negative (0.25 becomes -0.125) so the character rises, while speed and
            // jump halve.
            if(StatusEffect.HasStatus(Status.Bubbled, this))
            {
                if (PlayerInput.left.pressed)
                {
                    AdjustStatusTime(Status.Bubbled, -30);
                }
                if (PlayerInput.right.pressed)
                {
                    AdjustStatusTime(Status.Bubbled, -30);
                }

                waterGravityMultiplier *= inWater ? -0.5f : 0.5f;
                waterSpeedMultiplier *= 0.5f;
                waterJumpMultiplier *= 0.5f;
            }
        }

        /// <summary>
        /// Footstep effects when t is a multiple of howOften: on a liquid surface a splash sprite
        /// at the trailing foot, otherwise a smoke puff behind the feet unless pressed against a
        /// wall; nothing in low quality mode or when in liquid.
        /// </summary>
        private void DustParticles(int howOften = 1)
        {
            if (GameManager.instance.lowQ || inWater)
                return;

            if (collisions.onWater)
            {
                if (t % howOften == 0)
                {
                    Texture2D splash = null; int xdim = 0; int ydim = 0;
                    // One of three splash sprites, each with its own size; the default branch
                    // covers 1 and any other value.
                    switch (RNG.GetI(1, 3))
                    {
                        case 2:
                            splash = ContentBank.instance.GetTexture("watersplash2"); xdim = 17; ydim = 10;
                            break;
                        case 3:
                            splash = ContentBank.instance.GetTexture("watersplash3"); xdim = 21; ydim = 10;
                            break;
                        case 1:
                        default:
                            splash = ContentBank.instance.GetTexture("watersplash1"); xdim = 17; ydim = 12;
                            break;
                    }

                    float splashAmount = Math.Min(1, (waterCol.A / 255f) * 3f);

                    // Placed behind the character: the left corner shifted one sprite width left
                    // when facing right, the right corner when facing left, then raised by ydim -
                    // 1.
                    Vector2 splashPos = (facingRight ? worldCollider.getBottomLeftCorner : worldCollider.getBottomRightCorner);
                    if (facingRight)
                    {
                        splashPos.X -= xdim;
                    }
                    splashPos.Y -= ydim - 1;
                    SimpleParticleSystem.CreateSimpleAnimatedParticle(
                    splash, new Color(waterCol, splashAmount), splashPos, Vector2.Zero, 18, 0, 6, xdim, ydim, 3, 1,
                        false, facingRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
                }
            }
            else if (!collisions.onLeft && !collisions.onRight && t % howOften == 0)
            {
                Vector2 dustPos = worldCollider.getBottomCenter;
                dustPos.Y -= 3; dustPos += new Vector2(RNG.GetF(-2f, 2f), RNG.GetF(-1f, 1f));
                if (facingRight)
                {
                    dustPos.X -= 5;
                }
                else
                {
                    dustPos.X += 5;
                }

                ParticleSystem.Get().emitters.Add(new Emitter(smokes[RNG.GetI(0, smokes.Count - 1)],
                                        dustPos, /*position*/
                                     15, 10, 10, /*lifelitmie*/
                                     5, true, /*drawlayer, infinite*/
                                     3, 0, 0, /*drawx, drawy, easemode*/
                                     new Emission((Emission obj) =>
                                     {
                                         // Puff speed scales with two thirds of the horizontal
                                         // velocity read when the emission runs, and is thrown
                                         // backward.
                                         float speed = Math.Abs(Velocity.X) * 0.66f;
                                         obj.velocity.X = facingRight ? RNG.GetF(-speed, -0.25f) : RNG.GetF(0.25f, speed);
                                         obj.velocity.Y = RNG.GetF(-1f, 1f);
                                         obj.color.A = (byte)RNG.GetI(60, 150);
                                         obj.maxAmount = 0; obj.life = RNG.GetI(10, 14);
                                         obj.fadeOut = obj.life - obj.life / 2;
                                         obj.rotation = RNG.GetI(0, 4) * 90;
                                         obj.scale = RNG.GetF(0.66f, 1f);
                                         obj.scaleOverLifeTime = false;
                                         obj.Fire();
                                     })));
            }
        }

        /// <summary>
        /// Picks animations only when no attack is playing and the character is alive. Priority is
        /// knockback, then on the ground dash, hurt, neutral moves and parry, and in the air dash,
        /// double jump, then jump or fall; the wing effect updates in every case.
        /// </summary>
        protected override void HandleAnimStates()
        {
            #region Animation updater
            if (!attackProcessor.Active && stateGen == CreatureStateGen.alive)
            {
                if (knockback > 0)
                {
                    Animator.SetAnimation("knockback");
                }
                else if (collisions.airTime <= 0)
                {
                    if (dashVal > 0)
                    {
                        // Under 0.5 the dash animation is left to finish; above it, forward or
                        // backward dash art is chosen by whether velocity matches facing.
                        if (dashVal > 0.5f)
                        {
                            if (Velocity.X >= 0 && facingRight || Velocity.X <= 0 && !facingRight)
                            {
                                Animator.SetAnimation(Animator.AnimationCache["dash_h"]);
                                if (Animator.GetFrameIndex == 1)
                                {
                                    Animator.SetSubLoop(1, 1);
                                }
                            }
                            else
                            {
                                Animator.SetAnimation(Animator.AnimationCache["dash_back"]);
                            }
                            DustParticles(1);
                        }
                        else
                        {
                            Animator.subLoop = false;
                        }
                    }
                    else if (hurt > 0)
                    {
                        Animator.SetAnimation(Animator.AnimationCache["hit"]);
                        if (Animator.GetFrameIndex == 1)
                        {
                            Animator.SetSubLoop(1, 1);
                        }
                    }
                    else if (stateFight == CreatureStateFight.none)
                    {
                        // Pushed by constantPush while the game is paused, the character shows the
                        // run cycle.
                        if (constantPush != Vector2.Zero && GameManager.pause)
                        {
                            stateMove = CreatureStateMove.walk;
                        }
                        if (stateMove == CreatureStateMove.walk)
                        {
                            Animator.SetAnimation(Animator.AnimationCache["run"]);
                            // Coming out of a run attack, the run cycle resumes near where the
                            // attack left the feet.
                            if (oldAttack == runAttack)
                            {
                                if (reachedRunSecond)
                                {
                                    Animator.SkipToFrame(3);
                                }
                                else
                                {
                                    Animator.SkipToFrame(1);
                                }

                                oldAttack = null;
                            }
                            // Footsteps on run frames 1 and 5, once per frame entry; the surface
                            // decides the sound.
                            if (Animator.GetFrameIndex == 1 || Animator.GetFrameIndex == 5)
                            {
                                if (!movesoundplayed)
                                {
                                    movesoundplayed = true;
                                    if (collisions.onWater)
                                    {
                                        AudioManager.PlaySound("WalkWater", RNG.GetF(0.05f, 0.075f), RNG.GetF(-0.15f, 0.15f));
                                    }
                                    else if (fullyUnderwater)
                                    {
                                        if (RNG.Coinflip())
                                            AudioManager.PlaySound("WalkUnderwater", RNG.GetF(0.05f, 0.075f), RNG.GetF(-0.15f, 0.15f));
                                    }
                                    else
                                    {
                                        if (RNG.Coinflip())
                                            AudioManager.PlaySound("WalkGround1", RNG.GetF(0.05f, 0.075f), RNG.GetF(-0.15f, 0.15f));
                                        else
                                            AudioManager.PlaySound("WalkGround2", RNG.GetF(0.05f, 0.075f), RNG.GetF(-0.15f, 0.15f));
                                    }
                                }
                            }
                            else
                            {
                                movesoundplayed = false;
                            }
                            DustParticles(7);
                        }
                        else if (stateMove == CreatureStateMove.stand)
                        {
                            Animator.SetAnimation(Animator.AnimationCache["idle"]);
                        }
                        else if (stateMove == CreatureStateMove.crouch) {
                            // Crouch entry frame: 2 coming from the low block, 3 from a crouch
                            // attack, otherwise 0; frame 3 then holds.
                            int frameSet = 0;
                            if (Animator.currentAnimName == "charBlockLow")
                            {
                                frameSet = 2;
                            }
                            else if (Animator.currentAnimName.Contains("charCrouchAtk"))
                            {
                                frameSet = 3;
                            }
                            Animator.SetAnimation(Animator.AnimationCache["crouch"], true, false, frameSet);
                            Animator.SetSubLoop(3, 3, 600000);
                        }
                    }
                    else if (stateFight == CreatureStateFight.parry)
                    {
                        if (stateMove != CreatureStateMove.crouch)
                        {
                            // The high block loops frame 1, or frames 1 and 2 under block stun;
                            // the low block does the same on frames 3 and 4.
                            Animator.SetAnimation(Animator.AnimationCache["block"]);
                            if (Animator.GetFrameIndex == 1)
                            {
                                if (stun > 0)
                                {
                                    Animator.SetSubLoop(1, 2, 600000);
                                }
                                else
                                {
                                    Animator.SetSubLoop(1, 1, 600000);
                                }
                            }
                        }
                        else
                        {
                            Animator.SetAnimation(Animator.AnimationCache["blockLow"], true, forceNew: false, startFrame: 2);
                            if (Animator.GetFrameIndex == 3)
                            {
                                if (stun > 0)
                                {
                                    Animator.SetSubLoop(3, 4, 600000);
                                }
                                else
                                {
                                    Animator.SetSubLoop(3, 3, 600000);
                                }
                            }
                        }
                        // The shield-raise sound plays once on frame 0 or 2; block stun marks it
                        // as played so incoming hits do not trigger it.
                        if (stun > 0)
                        {
                            attacksoundplayed = true;
                        }
                        if (Animator.GetFrameIndex == 0 || Animator.GetFrameIndex == 2)
                        {
                            if(!attacksoundplayed)
                            {
                                AudioManager.PlaySound("ShieldRaise", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f));
                                attacksoundplayed = true;
                            }
                        }
                        else
                        {
                            attacksoundplayed = false;
                        }
                    }
                }
                else if (dashVal > 0.2f)
                {
                    // Air dash art appears only above 0.2: airDashDir 3 uses the vertical dash,
                    // and a horizontal dash moving with facing that carries on from a ground dash
                    // skips the first frame of the air dash.
                    if (airDashDir == 3)
                    {
                        Animator.SetAnimation(Animator.AnimationCache["dash_v"]);
                        Animator.SetSubLoop(0, 0, 600000);
                    }
                    else if ((facingRight && Velocity.X > 0) || (!facingRight && Velocity.X < 0))
                    {
                        bool wasDashin = false;
                        if (Animator.currentAnim.Name == "char_dash_h")
                        {
                            wasDashin = true;
                        }
                        Animator.SetAnimation(Animator.AnimationCache["airdash_h"]);
                        if (wasDashin)
                        {
                            if (Animator.GetFrameIndex == 0)
                            {
                                Animator.SkipToFrame(1);
                            }
                        }
                        Animator.SetSubLoop(1, 3, 600000);
                    }
                }
                else if (doubleJumped > 0)
                {
                    // The double jump pose follows the wing effect: indices 0 to 3 loop frames 0
                    // and 1, 4 to 7 loop frames 2 and 3, and beyond 7 the pose ends.
                    Animator.SetAnimation(Animator.AnimationCache["doublejump"], true, false, 1);
                    int index = wingEffect.GetIndex();
                    if (index >= 0 && index <= 3)
                    {
                        Animator.SetSubLoop(0, 1, 600000);
                    }
                    else if (index >= 4 && index <= 7)
                    {
                        if (Animator.GetFrameIndex < 2)
                        {
                            Animator.SkipToFrame(2);
                        }
                        Animator.SetSubLoop(2, 3, 600000);
                    }
                    else if (index > 7)
                    {
                        doubleJumped = 0;
                    }
                }
                else
                {
                    // Holding up in the air shows the vertical dash art on frames 2 and 3;
                    // otherwise the jump animation loops frames 3 and 4, with startFrame chosen to
                    // follow on from the previous airborne animation.
                    int setFrame = 2;
                    if (PlayerInput.up.held)
                    {
                        if (Animator.GetFrameIndex < 2)
                        {
                            Animator.SetAnimation(Animator.AnimationCache["jump"], true, forceNew: false, startFrame: setFrame);
                        }
                        if (Animator.currentAnim.Name == "charJump")
                        {
                            if (Animator.GetFrameIndex == 3 || Animator.GetFrameIndex == 4)
                            {
                                setFrame = Animator.GetFrameIndex - 1;
                            }
                        }
                        Animator.SetAnimation(Animator.AnimationCache["dash_v"], true, forceNew: false, startFrame: setFrame);
                        Animator.SetSubLoop(2, 3, 600000);
                    }
                    else
                    {
                        // startFrame starts at 2, becomes 3 after 5 airborne updates from other
                        // animations, follows on from dash_v frames 2 and 3, and moves one further
                        // when jump was not just pressed outside the jump and dash_v animations.
                        if (Animator.currentAnim.Name != "charJump")
                        {
                            if (collisions.airTime > 5)
                            {
                                setFrame = 3;
                            }
                        }
                        if (Animator.currentAnim.Name == "char_dash_v")
                        {
                            if (Animator.GetFrameIndex == 2 || Animator.GetFrameIndex == 3)
                            {
                                setFrame = Animator.GetFrameIndex + 1;
                            }
                        }
                        if (!PlayerInput.jump.pressed && Animator.currentAnim.Name != "char_dash_v" && Animator.currentAnim.Name != "charJump")
                        {
                            setFrame += 1;
                        }
                        Animator.SetAnimation(Animator.AnimationCache["jump"], true, forceNew: false, startFrame: setFrame);
                        Animator.SetSubLoop(3, 4, 600000);
                    }
                }
            }
            wingEffect.Update();
            #endregion
        }

        /// <summary>
        /// Runs after CheckAttacks each update: sets the move state, refills the double jump,
        /// handles drop-through, friction and steering, then dashes, attack push, an attack's
        /// constant velocity, and jumps.
        /// </summary>
        private void MoveInput()
        {
            if (!charLock)
            {
                // Parrying locks movement unless something else already did.
                charLock = stateFight == CreatureStateFight.parry;
            }

            if (PlayerInput.down.held && collisions.airTime <= 0 && !StatusEffect.HasStatus(Status.Paralyzed, this))
            {
                stateMove = CreatureStateMove.crouch;
            }
            else if (collisions.airTime > 0)
            {
                stateMove = CreatureStateMove.jump;
            }
            else
            {
                stateMove = CreatureStateMove.stand;
            }

            //seperate moves that can only be executed from the ground.             
            if (!charLock)
            {
                //double jumping
                if (collisions.airTime <= 0)
                {
                    // Refilled on every grounded update, so landing restores the double jump.
                    canDoubleJump = powerups.DoubleJump && !inMagma;
                    
                    //Drop down
                    if (PlayerInput.down.held && PlayerInput.jump.pressed)
                    {
                        // Down plus jump drops through a droppable platform: any attack ends,
                        // dropDown is set with a timer of 6 and airTime is forced to 1.
                        if (attackProcessor.Active)
                        {
                            attackProcessor.EndAttack();
                        }

                        if (!collisions.onDropable)
                        {
                            collisions.onDropable = Collision.StandingOnDropablePlatform(this) && !Collision.Grounded(worldCollider, Velocity, dropDown);
                        }
                        if (collisions.onDropable)
                        {
                            dropDown = true;
                            dropDownTimer = 6;
                            collisions.airTime = 1;
                        }
                    }
                    else if (attackProcessor.Active)
                    {
                        // An attack on the ground cancels a pending drop.
                        dropDown = false;
                        dropDownTimer = 0;
                    }
                }

                // Friction applies unless a direction is held during an attack, so attacks keep
                // momentum while the player steers.
                if (!(PlayerInput.left.held || PlayerInput.right.held) || !attackProcessor.Active)
                    StopPlayer();

                bool allowMovement = true;
                if (attackProcessor.attack != null)
                {
                    if (!attackProcessor.attack.AllowMovingLeftAndRight)
                    {
                        allowMovement = false;
                    }
                }

                if (allowMovement)
                {
                    // Acceleration is min(1, |Velocity.X - top speed|) floored at 0.7, times the
                    // liquid multiplier and speedAdjust: from rest on dry land a press adds 0.6
                    // against StopPlayer's 0.396 of ground friction, about 0.2 net per update.
                    float speedFactor = Math.Abs(Velocity.X - speed * waterSpeedMultiplier); //index speed adjust
                    if (speedFactor < 0.7f)
                    {
                        speedFactor = 0.7f;
                    }
                    if (PlayerInput.left.held)
                    {
                        // No steering during a horizontal air dash.
                        if (airDashDir <= 0)
                        {
                            stateMove = CreatureStateMove.walk;
                            if (Velocity.X > -speed * waterSpeedMultiplier)
                            {
                                Velocity.X -= Math.Min(1, speedFactor) * waterSpeedMultiplier * speedAdjust;
                            }
                        }
                        // Reversing during a dash that moves the other way cancels it; facing
                        // turns only once no dash remains, so a back dash keeps facing.
                        if (facingRight && Velocity.X > 0f)
                        {
                            dashVal = 0f;
                        }

                        if (dashVal <= 0)
                        {
                            facingRight = false;
                        }
                    }
                    else if (PlayerInput.right.held)
                    {
                        if (airDashDir <= 0)
                        {
                            stateMove = CreatureStateMove.walk;
                            if (Velocity.X < speed * waterSpeedMultiplier)
                            {
                                Velocity.X += Math.Min(1, speedFactor) * waterSpeedMultiplier * speedAdjust;
                            }
                        }
                        if (!facingRight && Velocity.X < 0f)
                        {
                            dashVal = 0f;
                        }

                        if (dashVal <= 0)
                        {
                            facingRight = true;
                        }
                    }
                }
            }
            else
            {
                StopPlayer();
            }

            // The dash runs after steering so its fixed velocity wins for this update.
            CheckDash();
            AttackPush();

            // An attack's constant velocity overrides everything set so far, mirrored by facing
            // for X.
            if (attackProcessor.Active && attackProcessor.attack != null)
            {
                if (attackProcessor.attack.ConstantVelocity.X != 0)
                {
                    if (facingRight)
                    {
                        Velocity.X = attackProcessor.attack.ConstantVelocity.X;
                    }
                    else
                    {
                        Velocity.X = -attackProcessor.attack.ConstantVelocity.X;
                    }
                }
                if (attackProcessor.attack.ConstantVelocity.Y != 0)
                {
                    Velocity.Y = attackProcessor.attack.ConstantVelocity.Y;
                }
            }

            //The last variable check is there to prevent cancelling lightattack into jump.
            if (!charLock || (attackProcessor.Active && attackProcessor.AllowJumpCancel()))
            {
                // Ground jump, also allowed in magma at any airTime; an attack without canJump is
                // ended by it.
                if (Velocity.Y >= 0 && (collisions.airTime <= 0 || inMagma))
                {
                    if (PlayerInput.jump.pressed)
                    {
                        AudioManager.PlaySound("Jump1", RNG.GetF(0.1f, 0.15f), RNG.GetF(-0.15f, 0.15f));
                        Velocity.Y = -jumpMax * waterJumpMultiplier;
                        // Jumping shortens a long dash cooldown to 3.
                        if (dashCD > 3)
                        {
                            dashCD = 3;
                        }
                        if (attackProcessor.Active && !attackProcessor.HasFlag(AFlag.canJump))
                        {
                            attackProcessor.EndAttack();
                        }
                    }
                }
                else
                {
                    // Releasing jump early trims the rise: to 4 (scaled for liquids) while a
                    // double jump remains or without the powerup, to 8 after it is spent.
                    if (PlayerInput.jump.released)
                    {
                        if (canDoubleJump || !powerups.DoubleJump)
                        {
                            if (Velocity.Y < -jumpMin)
                            {
                                Velocity.Y = -jumpMin * waterJumpMultiplier;
                            }
                        }
                        else if (Velocity.Y < -jumpMin * 2)
                        {
                            Velocity.Y = -jumpMin * 2;
                        }
                    }
                    else if (canDoubleJump && PlayerInput.jump.pressed && getAirTime > 1)
                    {
                        // getAirTime > 1 keeps the ground jump's own press from also firing the
                        // double jump.
                        AudioManager.PlaySound("Jump2", RNG.GetF(0.25f, 0.3f), RNG.GetF(-0.15f, 0.15f));
                        StopDashing();
                        ignoreGravity = 0;
                        canDoubleJump = false;
                        doubleJumped = doublejumpnum;
                        Velocity.Y = -jumpMax * waterJumpMultiplier;
                        wingEffect.Activate();
                        if (attackProcessor.Active && !attackProcessor.HasFlag(AFlag.canJump))
                        {
                            attackProcessor.EndAttack();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called on incoming hits. An unblocked hit during the dodge window, with invisFrames
        /// below 3 and a dodgeable attack, becomes a dodge; a blocked hit with a known attacker
        /// inside the perfect-block window and outside its lockout becomes a perfect block. True
        /// means the protection took effect.
        /// </summary>
        public override bool CheckSpecialProtection(bool isBlock, Attack atk, Creature attacker)
        {
            if (!isBlock)
            {
                if (dodgeFrames > 0 && invisFrames < 3 && atk.AllowDodge)
                {
                    TriggerDodge();
                    return true;
                }
            }
            else if(isBlock && attacker != null)
            {
                if(perfectBlock > 0 && perfectBlockSuccess <= 0)
                {
                    TriggerPerfectBlock();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 30 updates of invisibility and of dodgeSuccess.
        /// </summary>
        public void TriggerDodge()
        {
            dodgePos = Position;
            invisFrames = dodgeSuccess = dodgeInvisMax;
        }

        /// <summary>
        /// Arms the 10-update lockout that CheckSpecialProtection checks.
        /// </summary>
        public void TriggerPerfectBlock()
        {
            perfectBlockSuccess = 10;
        }

        protected override void AfterImages()
        {
            base.AfterImages();
        }

        /// <summary>
        /// Friction and stopping. A horizontal air dash into a creature stops dead. On dry land
        /// with no input the threshold is 0.816 and the step 0.792, so 3.8 becomes 3.008, 2.216,
        /// 1.424, 0.632, then 0 on the fifth update; in the air the step is only 0.264.
        /// </summary>
        private void StopPlayer()
        {
            if (Collision.CollidinWithAnyCreature(this))
            {
                if (airDashDir == 1 || airDashDir == 2)
                {
                    airDashDir = 0;
                    dashVal = 0;
                    Velocity.X = 0;
                }
            }

            // Friction doubles when no direction is held.
            float MoveSpeed = speedAdjust;
            if (!(PlayerInput.left.held || PlayerInput.right.held))
            {
                MoveSpeed = MoveSpeed * 2f;
            }

            if (Math.Abs(Velocity.X) < 0.68f * waterSpeedMultiplier * MoveSpeed)
                Velocity.X = 0;
            else
            {
                if (collisions.airTime <= 0)
                {
                    if (Velocity.X > 0.67f * waterSpeedMultiplier * MoveSpeed)
                        Velocity.X -= 0.66f * waterSpeedMultiplier * MoveSpeed;
                    else if (Velocity.X < -0.67f * waterSpeedMultiplier * MoveSpeed)
                        Velocity.X += 0.66f * waterSpeedMultiplier * MoveSpeed;
                }
                else
                {
                    if (Velocity.X > 0.23f * waterSpeedMultiplier * MoveSpeed)
                        Velocity.X -= 0.22f * waterSpeedMultiplier * MoveSpeed;
                    else if (Velocity.X < -0.23f * waterSpeedMultiplier * MoveSpeed)
                        Velocity.X += 0.22f * waterSpeedMultiplier * MoveSpeed;
                }
            }
        }

        /// <summary>
        /// Refills dashUses, lets DashInput start a dash, then drives velocity from dashVal: ground
        /// dashes at 9 times dashDir with facing sign (12 for rekka), horizontal air dashes at 8
        /// with vertical speed held at 0 unless touching a creature, vertical ones at -6 with X
        /// clamped to 5. Walls drain dashVal six times faster.
        /// </summary>
        private void CheckDash()
        {
            if (collisions.airTime < 1)
                dashUses = 1;
            else
            {
                if (!powerups.AirDash)
                    dashUses = 0;
            }
            DashInput();

            if (airDashDir == 0 && dashVal > 0)
            {
                if (attackProcessor.attack == rekkaAttack)
                {
                    if (facingRight)
                    {
                        Velocity.X = 1 * 12;
                    }
                    else
                    {
                        Velocity.X = -1 * 12;
                    }
                }
                else if (facingRight)
                {
                    Velocity.X = 1 * dashDir * 9;
                }
                else
                {
                    Velocity.X = -1 * dashDir * 9;
                }

                if ((Velocity.X < 0 && collisions.onLeft) || (Velocity.X > 0 && collisions.onRight))
                {
                    dashVal -= dashDec * 6;
                }
                else
                {
                    dashVal -= dashDec;
                }
            }
            else if (airDashDir > 0 && dashVal > 0)
            {
                if (airDashDir == 1 || airDashDir == 2)
                {
                    if (facingRight)
                    {
                        Velocity.X = 1 * dashDir * 8;
                    }
                    else
                    {
                        Velocity.X = -1 * dashDir * 8;
                    }

                    if (!Collision.CollidinWithAnyCreature(this))
                    {
                        Velocity.Y = 0;
                    }

                    if ((Velocity.X < 0 && collisions.onLeft) || (Velocity.X > 0 && collisions.onRight))
                    {
                        dashVal -= dashDec * 6;
                    }
                }
                else // Vertical
                {

                    Velocity.Y = -6;
                    if (Velocity.X < -5)
                    {
                        Velocity.X = -5;
                    }
                    else if (Velocity.X > 5)
                    {
                        Velocity.X = 5;
                    }
                    // Vertical dashes drain an extra 0.4 of dashDec on top of the common drain
                    // below.
                    dashVal -= dashDec * 0.4f;
                }
                // Common drain for every air dash, on top of the wall penalty.
                dashVal -= dashDec;
            }
            else
            {
                // With no dashVal left, the air dash direction is cleared.
                airDashDir = 0;
            }

            // Afterimages while dashing; the cooldown runs only once the dash is spent.
            if (dashVal > 0)
            {
                doAfterImage = true;
            }
            else if (dashVal <= 0 && dashCD >= 0)
            {
                dashCD--;
            }
            // The dash afterimage style is reapplied every update.
            afterImageColor = Color.Red;
            afterImageColor.A = 128;
            doAfterImageEveryXFrame = 3;

        }
        private bool DashCancellable()
        {
            return attackProcessor.AllowDashCancel();
        }
        /// <summary>
        /// Quick-swap input is read here because style 1 uses up plus a dash button, which then
        /// holds back the dash. A dash needs the powerup, a use left, no cooldown and no lock or a
        /// dash-cancellable attack; it is blocked while Bubbled or in magma, costs 4 stamina on the
        /// ground or 6 in the air, and does nothing when stamina is short.
        /// </summary>
        private void DashInput()
        {
            bool allowDashing = true;
            #region Quickswap

            switch (GameManager.instance.QuickSwapStyle)
            {
                case 1: //street fighter noob
                    {
                        if (PlayerInput.up.held && ChangeSub())
                        {
                            allowDashing = false;
                        }
                    }
                break;
                case 2: //qs way
                    {
                        if (PlayerInput.swapL.pressed)
                        {
                            SubSelection(-1);
                        }
                        else if (PlayerInput.swapR.pressed)
                        {
                            SubSelection(1);
                        }
                    }
                break;
            }
            #endregion

            // Swaps above still work in a bubble or magma; only the dash is blocked.
            if (StatusEffect.HasStatus(Status.Bubbled, this) || inMagma)
            {
                return;
            }
            if (allowDashing && powerups.Dash && dashUses > 0 && dashCD <= 0)
            {
                if ((attackProcessor.Active && DashCancellable()) || !charLock)
                {
                    bool dashForward = PlayerInput.dashR.pressed;
                    bool dashBackwards = PlayerInput.dashL.pressed;
                    if ((dashForward || dashBackwards) && dashVal <= 0)
                    {
                        if (collisions.airTime > 0)
                        {
                            if (STM >= 6)
                            {
                                ChangeStamina(-6);
                            }
                            else return;
                        }
                        else
                        {
                            if (STM >= 4)
                            {
                                ChangeStamina(-4);
                            }
                            else return;
                        }

                        // Starting a dash clears hit stop, sets the 20-update cooldown, opens the
                        // dodge window and ends any running attack.
                        hitStop = 0;
                        dashCD = 20;
                        dodgeFrames = dodgeFramesMax;
                        if (attackProcessor.Active)
                        {
                            attackProcessor.EndAttack();
                        }
                        // Air dashes record their direction and spend a use; ground dashes keep
                        // airDashDir at 0.
                        if (collisions.airTime > 0)
                        {
                            if (facingRight)
                            {
                                airDashDir = 1;
                            } else
                            {
                                airDashDir = 2;
                            }
                            dashUses--;
                        }
                        else
                        {
                            airDashDir = 0;
                        }

                        // With absoluteDashing, facing left and pressing right gives dashDir -1
                        // and a dashVal of 4.18 (55% of 7.6), moving right, and keeps all 12 dodge
                        // updates; a full-speed dash halves them to 6.
                        if (absoluteDashing)
                        {
                            if (dashForward)
                            {
                                dashDir = facingRight ? 1 : -1;
                                dashVal = facingRight ? dashSpeed : dashSpeed * 0.55f;
                                if (facingRight)
                                {
                                    dodgeFrames /= 2;
                                }
                            }
                            else
                            {
                                dashDir = !facingRight ? 1 : -1;
                                dashVal = !facingRight ? dashSpeed : dashSpeed * 0.55f;
                                if (!facingRight)
                                {
                                    dodgeFrames /= 2;
                                }
                            }
                        }
                        else if (dashForward)
                        {
                            dashDir = 1;
                            dashVal = dashSpeed;
                            dodgeFrames /= 2;
                        }
                        else
                        {
                            dashDir = -1;
                            dashVal = dashSpeed * 0.55f;
                        }

                        // On the ground the sound follows dashDir, and any air dash has its own
                        // sound.
                        if (collisions.airTime <= 0)
                        {
                            if (dashDir == 1)
                            {
                                AudioManager.PlaySound("DashForward", RNG.GetF(0.3f, 0.5f), RNG.GetF(-0.15f, 0.15f));
                            }
                            else
                                AudioManager.PlaySound("DashBackward", RNG.GetF(0.3f, 0.5f), RNG.GetF(-0.15f, 0.15f));
                        }
                        else
                            AudioManager.PlaySound("DashAir", RNG.GetF(0.4f, 0.6f), RNG.GetF(-0.15f, 0.15f));
                    }
                }
            }
        }

        /// <summary>
        /// Applies speed caps, wall stops and gravity. Caps are 2 x dashSpeed (15.2) during rekka,
        /// dashSpeed (7.6) while dashing, otherwise speed plus dashLerp, each times the liquid
        /// multiplier; ignoreSpeedLimits skips them. Gravity acts only outside air dashes, and
        /// vertical speed stays within 20 either way.
        /// </summary>
        private void MoveGravity()
        {
            if (!ignoreSpeedLimits)
            {
                if (dashVal > 0)
                {
                    dashLerp = dashSpeed - speed;
                }
                else if (dashVal <= 0 && dashLerp > 0)
                {
                    if (collisions.airTime <= 0)
                    {
                        dashLerp -= 1.5f;
                    }
                    else
                    {
                        dashLerp -= 0.1f;
                    }

                    if (dashLerp < 0)
                    {
                        dashLerp = 0;
                    }
                }


                if (attackProcessor.attack == rekkaAttack)
                {
                    if (Velocity.X > dashSpeed * 2 * waterSpeedMultiplier)
                    {
                        Velocity.X = dashSpeed * 2 * waterSpeedMultiplier;
                    }
                    else if (Velocity.X < -dashSpeed * 2 * waterSpeedMultiplier)
                    {
                        Velocity.X = -dashSpeed * 2 * waterSpeedMultiplier;
                    }
                }
                else if (dashVal > 0)
                {
                    if (Velocity.X > dashSpeed * waterSpeedMultiplier)
                    {
                        Velocity.X = dashSpeed * waterSpeedMultiplier;
                    }
                    else if (Velocity.X < -dashSpeed * waterSpeedMultiplier)
                    {
                        Velocity.X = -dashSpeed * waterSpeedMultiplier;
                    }
                }
                else
                {
                    if (Velocity.X > (speed + dashLerp) * waterSpeedMultiplier && dashVal <= 0)
                    {
                        Velocity.X = (speed + dashLerp) * waterSpeedMultiplier;
                    }
                    else if (Velocity.X < -(speed + dashLerp) * waterSpeedMultiplier && dashVal <= 0)
                    {
                        Velocity.X = -(speed + dashLerp) * waterSpeedMultiplier;
                    }
                }
            }

            // Pressing into a wall drops horizontal speed to 0.
            if (Velocity.X < 0 && collisions.onLeft)
            {
                Velocity.X = 0;
            }
            if (Velocity.X > 0 && collisions.onRight)
            {
                Velocity.X = 0;
            }


            if (airDashDir == 0)
            {
                Velocity.Y += GameManager.GetGravity() * waterGravityMultiplier;

                if (Velocity.Y > 20)
                {
                    Velocity.Y = 20;
                }
                else if (Velocity.Y < -20)
                {
                    Velocity.Y = -20;
                }
            }
            
        }

        /// <summary>
        /// After collisions: a grounded character loses vertical speed; hitting a ceiling while
        /// rising keeps about a third of that speed, and the character is shunted and moved 1 pixel
        /// down.
        /// </summary>
        private void SetVelocityY()
        {
            if (collisions.airTime <= 0)
            {
                Velocity.Y = 0;
            }

            if (Velocity.Y <= 0)
            {
                if (collisions.onCeiling)
                {
                    Velocity.Y *= 0.334f;
                }
            }
            if (collisions.onCeiling)
            {
                Collision.ShuntBelowGround(this);
                this.Position.Y += 1;
            }
        }

        /// <summary>
        /// Lantern first, then the wing effect twice around the body, with 1f before and 0.25f
        /// after, and the bubble last.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            lantern.Draw(spriteBatch);
            wingEffect.Draw(spriteBatch, 1f);
            base.Draw(spriteBatch);
            wingEffect.Draw(spriteBatch, 0.25f);
            DrawBubble(spriteBatch);
        }

        private void DrawBubble(SpriteBatch spriteBatch)
        {
            // Bubble frame from t for non-negative t: with t modulo 16 in 9 to 12 it is frame 1, 5
            // to 8 frame 2, 1 to 4 frame 3, otherwise frame 0; t = 20 gives 4, frame 3.
            if (StatusEffect.HasStatus(Status.Bubbled, this))
            {
                int frame = 0; //no frame
                for (int i = 1; i <= 3; i++) //1, 2, 3
                {
                    for (int j = 0; j < 4; j++)
                    {
                        if ((i * 4 + t + j) % 16 == 0)
                        {
                            frame = i;
                        }
                    }
                }
                spriteBatch.Draw(ContentBank.instance.GetTexture("bubble_giant"),
                    new Rectangle((int)Position.X - 24, (int)Position.Y - 22, 64, 64), new Rectangle(64 * frame, 0, 64, 64), Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.85f);
            }
        }

        /// <summary>
        /// Fade of the breath bar, from 0 to fadeMax.
        /// </summary>
        private float fade = 0f;
        private float fadeMax = 30f;
        /// <summary>
        /// Breath bar under the feet: fades in by 3 per call while submerged without WaterBreath
        /// and out by 1 otherwise, and is skipped once faded with the powerup. The inner bar shows
        /// waterbreathing / 240, at least 1%, so 120 of breath fills half of the inner width of
        /// Width + 4.
        /// </summary>
        public void DrawWaterbreath(SpriteBatch spriteBatch)
        {
            if (this.powerups.WaterBreath && this.fade <= 0f)
            {
                return;
            }
            if (!this.fullyUnderwater || powerups.WaterBreath)
            {
                this.fade -= 1f;
                if (this.fade < 0f)
                {
                    this.fade = 0f;
                }
            }
            else
            {
                this.fade += 3f;
                if (this.fade > this.fadeMax)
                {
                    this.fade = this.fadeMax;
                }
            }
            if (this.fade > 0f)
            {
                float per = this.waterbreathing / 240;
                if (per < 0.01f)
                {
                    per = 0.01f;
                }
                Color col = new Color(Color.CadetBlue, 0.8f * this.fade / this.fadeMax);
                Color backcol = new Color(Color.White, 0.3f * this.fade / this.fadeMax);
                Vector2 pos = new Vector2(this.Position.X - 3f, this.Position.Y + (float)this.Height + 3f);
                Vector2 scale = new Vector2((float)(this.Width + 6), 6f);
                spriteBatch.Draw(ContentBank.instance.pixel, pos, null, backcol, 0f, Vector2.Zero, scale, SpriteEffects.None, 0);
                pos += Vector2.One;
                scale -= Vector2.One * 2;
                scale.X *= per;
                spriteBatch.Draw(ContentBank.instance.pixel, pos, null, col, 0f, Vector2.Zero, scale, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Every heal is halved before it is added and capped at maxHP, so Heal(2) gives 1.
        /// </summary>
        public override void Heal(float x)
        {
            x = x * 0.5f;
            HP += x;
            if (HP > maxHP)
            {
                HP = maxHP;
            }
        }

        #region Subs x V
        /// <summary>
        /// Rejects None or empty items and items on cooldown, where lastUse + cooldown is still
        /// above t. lastUse is stamped before the item acts, so a use that does nothing still
        /// restarts the cooldown. The lantern toggles without being consumed, the antidote is
        /// consumed only with a negative status, the axe and crossblade cost stamina and spawn
        /// projectiles, and other items spend one and run their action.
        /// </summary>
        private void UseSub()
        {
            if (curSubweapon.sub == ItemEnum.None || curSubweapon.count <= 0)
            {
                return;
            }
            if (curSubweapon.lastUse + curSubweapon.cooldown > t)
            {
                return;
            }
            curSubweapon.lastUse = t;
            switch (curSubweapon.sub)
            {
                case ItemEnum.Lantern:
                    if (!lantern.GetActive)
                        lantern.Activate();
                    else
                        lantern.Deactivate();
                    break;
                case ItemEnum.PotionAntidote:

                    if (HasNegativeStatus())
                    {
                        curSubweapon.count--;
                        curSubweapon.action.Invoke(this);
                    }
                    break;
                case ItemEnum.Axe:
                    if (STM >= 7 && curSubweapon.count >= 1)
                    {
                        ChangeStamina(-7);
                        Vector2 pos = worldCollider.getCenter;
                        pos.Y -= 26;
                        if (!facingRight)
                        {
                            pos.X -= 8;
                        }
                        else
                        {
                            pos.X -= 11;
                        }
                        Vector2 axeTarget = Vector2.Zero;
                        // Axe targets from the collider centre: up held aims 72 ahead and 104
                        // high, crouching 48 and 32, otherwise 96 and 56.
                        if (PlayerInput.up.held)
                        {
                            axeTarget = worldCollider.getCenter + new Vector2(facingRight ? 72 : -72, -104);
                        }
                        else if (PlayerInput.down.held && stateMove == CreatureStateMove.crouch)
                        {
                            axeTarget = worldCollider.getCenter + new Vector2(facingRight ? 48 : -48, -32);
                        }
                        else
                        {
                            axeTarget = worldCollider.getCenter + new Vector2(facingRight ? 96 : -96, -56);
                        }
                        EnemyAxe axe = new EnemyAxe(pos, axeTarget, RNG.GetF(0, 8));
                        axe.SetTypeToPlayer();
                        RoomManager.instance.currentRoom.AddExtraEnemy(axe);
                        curSubweapon.count -= 1;
                    }
                    break;
                case ItemEnum.Boomerang:
                    if(STM >= 15)
                    {
                        ChangeStamina(-15);
                        Vector2 pos = worldCollider.getCenter;
                        pos.Y -= 26;
                        if (!facingRight)
                        {
                            pos.X -= 8;
                        }
                        else
                        {
                            pos.X -= 11;
                        }
                        // Direction code for the crossblade: 0 straight, 1 with up held, 2 with
                        // down held.
                        int dirCode = 0;
                        if (PlayerInput.up.held)
                        {
                            dirCode = 1;
                        }
                        else if (PlayerInput.down.held)
                        {
                            dirCode = 2;
                        }
                        GameManager.AddExtraObject(new Boomerang(pos, facingRight, dirCode));
                        curSubweapon.count -= 1;
                    }
                    break;
                default:
                    curSubweapon.count--;
                    curSubweapon.action.Invoke(this);
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Fixed hub room 35 and spawn point, then pushed above the ground.
        /// </summary>
        public void SpawnToCentralHub()
        {
            RoomManager.instance.ChangeRoomTo(35, true, true, false);
            this.Position = new Vector2(978, 386);
            Collision.ShuntAboveGround(this);
        }

        /// <summary>
        /// A new potion replaces the running one's duration and amount rather than adding to them;
        /// StatusEffects applies the ticks.
        /// </summary>
        public void HealthPotion(int frames, float amount)
        {
            this.HealthPotionFrames = frames;
            this.HealthPotionAmount = amount;
        }

        public void EssencePotion(int frames, float amount)
        {
            this.EssencePotionFrames = frames;
            this.EssencePotionAmount = amount;
        }
        private int HealthPotionFrames;
        private float HealthPotionAmount;
        private int EssencePotionFrames;
        private float EssencePotionAmount;

        #region subweapons + shopping
        /// <summary>
        /// Quick-swap style 1: with up held, a dash button cycles the sub in that direction.
        /// Returns true when a swap was asked for, which DashInput uses to hold back the dash; with
        /// nothing equipped it does nothing.
        /// </summary>
        private bool ChangeSub()
        {
            if (curSubweapon.sub == ItemEnum.None || subweapons.Count <= 0)
            {
                return false;
            }

            int dir = 0;
            if (PlayerInput.dashR.pressed)
            {
                dir = 1;
            }
            else if (PlayerInput.dashL.pressed)
            {
                dir = -1;
            }

            SubSelection(dir);
            if (dir != 0)
            {
                if (curSubweapon.sub == ItemEnum.Lantern)
                {
                    lantern.Deactivate();
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Direct selection: drops the lantern and a shield parry of the current item first, then
        /// switches only to a valid entry that has stock.
        /// </summary>
        public void ChangeSub(int index)
        {
            if (curSubweapon.sub == ItemEnum.Lantern)
            {
                lantern.Deactivate();
            }
            if(curSubweapon.sub == ItemEnum.Shield && stateFight == CreatureStateFight.parry)
            {
                stateFight = CreatureStateFight.none;
            }
            if (index < subweapons.Count && index >= 0 && subweapons[index].count > 0)
            {
                curSubweapon = subweapons[index];
            }
        }
        /// <summary>
        /// Falls back to the current sub when the index is out of range or the entry is empty.
        /// </summary>
        public SubWeapon GetSub(int index)
        {
            if (index < subweapons.Count && index >= 0 && subweapons[index].count > 0)
            {
                return subweapons[index];
            }
            return curSubweapon;
        }
        /// <summary>
        /// First entry of that type; an unmatched type returns the first list entry, which InitSubs
        /// makes the health potion.
        /// </summary>
        public SubWeapon GetSub(ItemEnum type)
        {
            for (int a = 0; a < subweapons.Count; a++)
            {
                if (subweapons[a].sub == type)
                {
                    return subweapons[a];
                }
            }
            return subweapons[0];
        }
        /// <summary>
        /// Cyclic search from the current entry in the given direction, wrapping at both ends and
        /// stopping at the first entry with stock; after Count + 1 steps without one, a None entry
        /// is equipped. subonhold is set in both outcomes. With 8 entries, +1 from index 7 wraps to
        /// 0.
        /// </summary>
        private void SubSelection(int moveIndex)
        {
            if (moveIndex == 0)
            {
                return;
            }
            int index = subweapons.FindIndex((SubWeapon a) => a.sub == curSubweapon.sub);
            {
                bool breekit = false;
                int skip = 0;
                do
                {
                    if (moveIndex > 0)
                    {
                        if (index + moveIndex < subweapons.Count)
                        {
                            index += moveIndex;
                        }
                        else
                        {
                            index = 0;
                        }
                    }
                    else
                    {
                        if (index + moveIndex >= 0)
                        {
                            index += moveIndex;
                        }
                        else
                        {
                            index = subweapons.Count - 1;
                        }
                    }

                    if (subweapons[index].count > 0)
                    {
                        subonhold = true;
                        curSubweapon = subweapons[index];
                        breekit = true;
                    }
                    skip++;
                    if (skip > subweapons.Count)
                    {
                        subonhold = true;
                        curSubweapon = new SubWeapon();
                        curSubweapon.sub = ItemEnum.None;
                        breekit = true;
                    }
                }

                while (!(breekit));
            }
        }

        /// <summary>
        /// List order is the quick-swap order. The health potion queues 30 ticks of 0.28 (4.2 HP
        /// after Heal halves each), essence 30 ticks of 2 stamina, the antidote clears negative
        /// statuses, and the revive grants Immortal for 600, which Die spends on a fatal hit.
        /// </summary>
        public void InitSubs()
        {
            curSubweapon = new SubWeapon();
            curSubweapon.sub = ItemEnum.None;
            if (subweapons == null)
            {
                subweapons = new List<SubWeapon>();
            }
            else
            {
                subweapons.Clear();
            }
            SubWeapon a = CreateSub(ItemEnum.PotionHealth, 5, "治疗圣水", "治疗圣水能恢复服用者生命值。\n其治疗效果被人类传说嫉妒夸大了，\n但依然很强效。", 60);
            a.action = delegate (Player p_ptr)
            {
                p_ptr.HealthPotion(30, 0.28f);
                AudioManager.PlaySound("UsePotion", 0.6f, 0f);
                p_ptr.PotionOutline(new Color(193, 5, 14, 255), 30);
                p_ptr.BubbleBreath(new Color(193, 5, 14, 150));
            };
            subweapons.Add(a);
            SubWeapon b = CreateSub(ItemEnum.PotionStamina, 5, "精华圣水", "精华圣水能恢复服用者的精华。\n塑造的恶魔能量能从\n哪怕熟练的巫师身上汲取大量精力。", 60);
            b.action = delegate (Player p_ptr)
            {
                p_ptr.EssencePotion(30, 2f);
                AudioManager.PlaySound("UsePotion", 0.6f, 0f);
                p_ptr.PotionOutline(new Color(65, 195, 195, 255), 30);
                p_ptr.BubbleBreath(new Color(65, 195, 195, 150));
            };
            subweapons.Add(b);
            SubWeapon c = CreateSub(ItemEnum.PotionAntidote, 3, "万灵药", "万灵药能立即治好近乎所有疾病。\n由里萨德的助手酿造而成。", 60);
            c.action = delegate (Player p_ptr)
            {
                p_ptr.ClearNegativeStatusEffects();
                AudioManager.PlaySound("UsePotion", 0.6f, 0f);
            };
            subweapons.Add(c);
            SubWeapon d = CreateSub(ItemEnum.PotionRevive, 1, "生命圣水", "据说服用生命圣水的人\n在一段时间里将不会死亡……\n但代价是什么呢？", 60);
            d.action = delegate (Player p_ptr)
            {
                p_ptr.AddStatus(Status.Immortal, 600);
                p_ptr.BubbleBreath(new Color(Color.Yellow, .66f));
                AudioManager.PlaySound("UsePotion", 0.6f, 0f);
            };
            subweapons.Add(d);
            // Shield and lantern get no action or cooldown: CheckAttacks handles the shield by
            // holding, and UseSub toggles the lantern itself.
            subweapons.Add(CreateSub(ItemEnum.Shield, 1, "护盾", "护盾能抵挡大多数攻击。\n正确使用时，或许能\n扭转战局……"));
            subweapons.Add(CreateSub(ItemEnum.Lantern, 1, "恶魔之心", "召唤出的心散发着微光\n并且会向召唤者呼唤\n生命火花之力。"));
            subweapons.Add(CreateSub(ItemEnum.Axe, 9, "飞斧", "被你的精华强化的飞斧。你可以\n按上或下来调整轨迹。", 30));
            subweapons.Add(CreateSub(ItemEnum.Boomerang, 3, "Crossblade", "被你的力量强化的十字刃\n不过注意了，如果不收集的话\n他们将消失。", 30));
        }

        /// <summary>
        /// New entries stay hidden from the inventory until GiveItem first adds stock.
        /// </summary>
        private SubWeapon CreateSub(ItemEnum item, int max, string name, string description, int cooldown = 0, Action<Player> action = null)
        {
            return new SubWeapon
            {
                sub = item,
                countMax = max,
                subTexture = FunctionDump.GetItemTextureBasedOnItem(item),
                name = name,
                description = description,
                visibleInInventory = false,
                cooldown = cooldown,
                action = action
            };
        }
        /// <summary>
        /// Adds to the first entry of that type below its maximum, clamping at countMax, makes it
        /// visible and equips it if nothing is equipped. False means no such entry, and then
        /// CheckItems runs.
        /// </summary>
        public bool GiveItem(ItemEnum newItem, int amount = 1)
        {
            for (int i = 0; i < subweapons.Count; i++)
            {
                if (subweapons[i].sub == newItem && subweapons[i].count < subweapons[i].countMax)
                {
                    subweapons[i].count += amount;
                    if (subweapons[i].count > subweapons[i].countMax)
                    {
                        subweapons[i].count = subweapons[i].countMax;
                    }
                    subweapons[i].visibleInInventory = true;
                    EquipItemIfNoneEquipped();
                    return true;
                }
            }
            CheckItems();
            return false;
        }

        /// <summary>
        /// Queues the SubItems achievement once every entry has been made visible.
        /// </summary>
        public void CheckItems()
        {
            bool allgood = true;
            for (int i = 0; i < subweapons.Count; i++)
            {
                if (!subweapons[i].visibleInInventory)
                {
                    allgood = false;
                    break;
                }
            }
            if (allgood)
            {
                SteamManager.AchievementQueue.Add("SubItems");
            }
        }
        /// <summary>
        /// Equips the first entry with stock when nothing is equipped.
        /// </summary>
        private void EquipItemIfNoneEquipped()
        {
            if (curSubweapon.sub == ItemEnum.None)
            {
                for (int a = 0; a < subweapons.Count; a++)
                {
                    if (subweapons[a].count > 0)
                    {
                        curSubweapon = subweapons[a];
                        break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Stops horizontal motion and any dash when dialogue begins.
        /// </summary>
        public void DialogStarted()
        {
            Velocity.X = 0;
            StopDashing();
        }

        /// <summary>
        /// Clears dash strength and both dash directions, ending ground and air dashes at once.
        /// </summary>
        public void StopDashing()
        {
            dashVal = 0;
            dashDir = airDashDir = 0;
        }

        /// <summary>
        /// Reused list, cleared and refilled by EnableOutline each update.
        /// </summary>
        List<Color> outlines = new List<Color>();
        /// <summary>
        /// Collects one colour for each active status, for a charge of 50 or more and for a recent
        /// potion, then shows a pulsing outline in those colours or hides it when none applies;
        /// PotionTime counts down here.
        /// </summary>
        private void EnableOutline()
        {
            outlines.Clear();
            if (StatusEffect.HasStatus(Status.Poison, this))
            {
                outlines.Add(Color.Purple);
            }
            if (StatusEffect.HasStatus(Status.Immortal, this))
            {
                outlines.Add(Color.Yellow);
            }
            if (StatusEffect.HasStatus(Status.Weakness, this))
            {
                outlines.Add(Color.LimeGreen);
            }
            if (StatusEffect.HasStatus(Status.Curse, this))
            {
                outlines.Add(Color.DarkGray);
            }
            if (StatusEffect.HasStatus(Status.Bleed, this))
            {
                outlines.Add(new Color(138, 7, 7));
            }
            if (heavyChargeVal >= 50)
            {
                outlines.Add(Color.Crimson);
            }
            if(PotionTime > 0)
            {
                PotionTime--;
                outlines.Add(PotionColor);
            }
            if (outlines.Count <= 0)
            {
                outline.DisableGlow(true);
            }
            else
            {
                // With one colour it is used as is; with two, col becomes their halfway Lerp.
                Color col = outlines[0];
                if (outlines.Count > 1)
                {
                    for (int i = 0; i < outlines.Count; i++)
                    {
                        if (i + 1 < outlines.Count)
                        {
                            col = Color.Lerp(outlines[i], outlines[i + 1], 0.5f);
                        }
                    }
                }
                outline.EnableGlow();
                outline.ChangeGlowColor(col);
                outline.EnablePulsing(255, 100, 6);
            }
        }

        private int PotionTime = 0;
        private Color PotionColor;
        /// <summary>
        /// Called by potion actions; EnableOutline shows the colour for pottime updates.
        /// </summary>
        public void PotionOutline(Color potcolor, int pottime = 30)
        {
            PotionColor = potcolor;
            PotionTime = pottime;
        }

        /// <summary>
        /// One-shot guard for BossKilled, re-armed by RoomChanged.
        /// </summary>
        private bool DontShowThisShit;
        /// <summary>
        /// Plays the power-up sound, message and effect at most once per room.
        /// </summary>
        public void BossKilled()
        {
            if (DontShowThisShit)
            {
                return;
            }
            DontShowThisShit = true;
            AudioManager.PlaySound("AbilityGet", 0.3f, 0f);
            DialogueBox.StartText(PowerUpMessage);
            SimpleParticleSystem.PowerUpEffect();
        }
    }
}
