/*
 * Holds the tuning data for one attack and runs the attacker's and defender's reactions when it
 * connects. Every property setter checks ReadonlyFlag, so values can be set freely while building
 * an attack and are then frozen through the properties. Initiate, Update, OnChip, End and the
 * grapple methods do nothing themselves but forward to the matching Extend_ delegate. OnHit and
 * OnBlock do the real work, each in a fixed order: sound, stamina change, pushes on both
 * creatures, delegate call and particle effects. The static CheckBlockValidity decides from flags,
 * facing and attack height whether a block counts, before OnBlock runs.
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
using LanneRia.GameObjects;
using LanneRia.Colliders;

namespace LanneRia
{
    //Datapack for data that needs to be adjusted per attack and that the player uses in order to adjuct input priority
        public class Attack {


        /// <summary>
        /// Every property setter below tests this; once it is true, assignments through properties
        /// are silently dropped with no exception, but the public fields (master, fudge and the
        /// Extend_ delegates) and the class's own direct field writes are unaffected.
        /// </summary>
        public bool ReadonlyFlag = false;

        //([1] IMPORTANT: BASIC INFO, THESE TAKE HIGHER PRIORITY):

        public Creature master;

        private string name;
        /// <summary>
        /// Same guarded-setter pattern as every property here: writing while ReadonlyFlag is true
        /// keeps the old value.
        /// </summary>
        public string Name { get { return name; } set { if (!ReadonlyFlag) { name = value; } } }

        /// <summary>
        /// Backed by the animation field declared just below; GetAnimation returns the same value.
        /// </summary>
        public Animation Anim { get{ return animation; } set { if (!ReadonlyFlag) { animation = value; } } }

        private Animation animation;

        private string attackMotion;
        public string AttackMotion { get { return attackMotion; } set { if (!ReadonlyFlag) { attackMotion = value; } } }

        private int attackNumber;
        public int AttackNumber { get { return attackNumber; } set { if (!ReadonlyFlag) { attackNumber = value; } } }

        //Frame Counters: These control how many frames this attack should take to perform
        private ushort startupFrames;
        public ushort StartupFrames { get { return startupFrames; } set { if (!ReadonlyFlag) { startupFrames = value; } } }
        
        private ushort recoveryFrames;
        public ushort RecoveryFrames { get { return recoveryFrames; } set { if (!ReadonlyFlag) { recoveryFrames = value; } } }
        
        private ushort framesBeforeFollowUp;
        public ushort FramesBeforeFollowUp { get { return framesBeforeFollowUp; } set { if (!ReadonlyFlag) { framesBeforeFollowUp = value; } } }
        
        private ushort attackStun = 5;
        public ushort AttackStun { get { return attackStun; } set { if (!ReadonlyFlag) { attackStun = value; } } }
       

        /// <summary>
        /// OnBlock derives both stun values from this: the attacker gets BlockStun (plus 60 on a
        /// parry) and the defender gets BlockStun - 4. With the default 10 that is attacker 10 (or
        /// 70) and defender 6. The subtraction is done in int and then cast to short, so a
        /// BlockStun below 4 gives the defender a negative stun.
        /// </summary>
        private ushort blockStun = 10;
        public ushort BlockStun { get { return blockStun; } set { if (!ReadonlyFlag) { blockStun = value; } } }

        private ushort whiffStun;
        public ushort WhiffStun { get { return whiffStun; } set { if (!ReadonlyFlag) { whiffStun = value; } } }

        private uint whiffCutoff;
        public uint WhiffCutoff { get { return whiffCutoff; } set { if (!ReadonlyFlag) { whiffCutoff = value; } } }
        
        private short endBuffer;//5, 4 or 3 is normal
        public short EndBuffer { get { return endBuffer; } set { if (!ReadonlyFlag) { endBuffer = value; } } }
        
        private int stunValue = 1;
        public int StunValue { get { return stunValue; } set { if (!ReadonlyFlag) { stunValue = value; } } }

        private float damage = 1f;
        public float Damage { get { return damage; } set { if (!ReadonlyFlag) { damage = value; } } }

        private float chipDamage;
        public float ChipDamage { get { return chipDamage; } set { if (!ReadonlyFlag) { chipDamage = value; } } }

        private float additionalDamage;
        public float AdditionalDamage { get { return additionalDamage; } set { if (!ReadonlyFlag) { additionalDamage = value; } } }
        
       
        /// <summary>
        /// Chooses the hit and blood effects in OnHit: Blunt, Slash and Pierce each pick between
        /// two flesh sounds, and None plays no hit sound at all, even against a player.
        /// </summary>
        private AttackElement atkElement = AttackElement.Slash;
        public AttackElement AtkElement { get {return atkElement;} set {if (!ReadonlyFlag) {atkElement = value;}}}
        
        private AttackHeight atkHeight;
        /// <summary>
        /// Read by CheckBlockValidity: Overhead cannot be blocked while crouching, Low can only be
        /// blocked while crouching, None can never be blocked, and any other value puts no stance
        /// requirement on the defender.
        /// </summary>
        public AttackHeight AtkHeight { get {return atkHeight;} set {if (!ReadonlyFlag) {atkHeight = value;}}}

        private Projectile projectile0;
        public Projectile projectile { get { return projectile0; } set { if (!ReadonlyFlag) { projectile0 = value; } } }

        //Attack Flags: These are used for special interactions with the enemy, things like: the attack can/can't be blocked
        private AFlag aFlags;
        /// <summary>
        /// A bit-flag set that starts empty in the constructor; HasFlag is true only when every bit
        /// of the tested flag is present.
        /// </summary>
        public AFlag AFlags { get { return aFlags; } set { if (!ReadonlyFlag) { aFlags = value; } } }
        private float hyperArmour;
        public float HyperArmour { get { return hyperArmour; } set { if (!ReadonlyFlag) { hyperArmour = value; } } }

        private short priority;//usually 1-20
        public short Priority { get{ return priority; } set{ if (!ReadonlyFlag) { priority = value; } } }

		private ushort knockdown;//0(default), 30, 60
		public ushort Knockdown{ get{ return knockdown; } set{ if (!ReadonlyFlag) { knockdown = value; } } }
		
		private float charPush;
		public float CharPush{ get{ return charPush; } set{ if (!ReadonlyFlag) { charPush = value; } } }

        //Lock: Allows the attacker to be locked into a move, that isn't able to be interfered with by the enemy/itself

        private ushort lockStart;
        public ushort LockStart { get { return lockStart; } set { if (!ReadonlyFlag) { lockStart = value; } } }
        
        private ushort lockEnd;
        public ushort LockEnd { get { return lockEnd; } set { if (!ReadonlyFlag) { lockEnd = value; } } }
        
		private ushort pushOnFrame;//1 or 2
		public ushort PushOnFrame{ get{ return pushOnFrame; } set{ if (!ReadonlyFlag) { pushOnFrame = value; } } }
        
		private ushort impactFrame;
		public ushort ImpactFrame{ get{ return impactFrame; } set{ if (!ReadonlyFlag) { impactFrame = value; } } }


        private ushort invincibilityStart;
        public ushort InvincibilityStart { get { return invincibilityStart; } set { if (!ReadonlyFlag) { invincibilityStart = value; } } }
        
        private ushort invincibilityEnd;
        public ushort InvincibilityEnd { get { return invincibilityEnd; } set { if (!ReadonlyFlag) { invincibilityEnd = value; } } }
        
        private ushort invincibilityFrames = 4;
        public ushort InvicibilityFrames { get { return invincibilityFrames; } set { if (!ReadonlyFlag) { invincibilityFrames = value; } } }


        ushort freezeFrame;
        public ushort FreezeFrame { get { return freezeFrame; } set { if (!ReadonlyFlag) { freezeFrame = value; } } }


        private int hitFreq;
        public int HitFreq { get { return hitFreq; } set { if (!ReadonlyFlag) { hitFreq = value; } } }
	
		private int grappleDuration;
		public int GrappleDuration{ get{ return grappleDuration; } set{ if (!ReadonlyFlag) { grappleDuration = value; } } }
		

        //Pushes: the pushes apply when the attack hits, blocks, etc...
        private Vector2 enemyPush = new Vector2(3, -0.5f);
		/// <summary>
		/// On block the defender gets half of this vector, with X negated when the attacker stands
		/// at or to the right of the defender. With the default (3, -0.5), a defender to the
		/// attacker's left is pushed by (-1.5, -0.25).
		/// </summary>
		public Vector2 EnemyPush { get { return enemyPush; } set { if (!ReadonlyFlag) { enemyPush = value; } } }
        
        private Vector2 selfPushOnHit = new Vector2(1, 0);//usually that means that you're performing a spinning attack or a really powerful attack and it jars you
        /// <summary>
        /// Recoil applied to the attacker: used as is when the attacker faces left, with X negated
        /// when it faces right, and doubled on block. With the default (1, 0), an attacker facing
        /// right gets (-1, 0) on hit and (-2, 0) on block. It also applies when the defender's
        /// special protection stops the hit.
        /// </summary>
        public Vector2 SelfPushOnHit { get { return selfPushOnHit; } set { if (!ReadonlyFlag) { selfPushOnHit = value; } } }
        
        
        //Followups: takes inputs (such as: "LP") to other attacks (such as "crouch") or (commands)
        private Dictionary <string , FollowUpType> followups; // order doesn't matter, the first followup that has an available input is the one that gets used
        /// <summary>
        /// Created empty by the constructor. The setter accepts any dictionary, including null.
        /// </summary>
        public Dictionary<string, FollowUpType> Followups { get { return followups; } set { if (!ReadonlyFlag) { followups = value; } } }
        

        private Dictionary<int,string[]> events;
        
        
        //Multihit: the frames  on which the attack will hit the enemy
        private List<int> multihit;
        /// <summary>
        /// Created empty by the constructor, so it is non-null unless replaced through the setter.
        /// </summary>
        public List<int> Multihit { get { return multihit; } set { if (!ReadonlyFlag) { multihit = value; } } }

        private List<Creature> hitCreatures;
        private List<Creature> blockCreatures;



        //([2] LESS-USED INFO, THESE ONLY BECOME IMPORTANT WHEN YOUR ATTACK'S PRIORITY IS NOTABLE):

        
        //Velocity: it's a really uncommon to use it unless you want to string together multiple attacks
        //without having to separate applications of force on the attacker by too much
        private Vector2 constantVelocity;
        public Vector2 ConstantVelocity { get { return constantVelocity; } set { if (!ReadonlyFlag) { constantVelocity = value; } } }
        
		private bool makeEnemyFly;
		public bool MakeEnemyFly{ get{ return makeEnemyFly; } set{ if (!ReadonlyFlag) { makeEnemyFly = value; } } }
		
		private bool allowMovingLeftAndRight = true;
		public bool AllowMovingLeftAndRight { get { return allowMovingLeftAndRight; } set { if (!ReadonlyFlag) { allowMovingLeftAndRight = value; } } }


        //Stamina: A Guilty Gear mechanic, Attacks cost stamina to perform, and some attacks (specials/supers) can give you stamina
        // when they connect to allow you to cancel into more specials
        private int staminaCost;
		/// <summary>
		/// Against any non-prop defender, OnHit and OnBlock use integer division here. A negative
		/// cost gives back -cost/3, capped at maxSTM. A positive cost adds cost/7, or cost/3 if the
		/// defender's HP is at or below 0. For example, -9 returns 3, and 20 adds 2 (or 6 on a
		/// knockout), while costs under 7 add nothing against a live target.
		/// </summary>
		public int StaminaCost{ get{ return staminaCost; } set{ if (!ReadonlyFlag) { staminaCost = value; } } }
		
        //Hitstop: a guilty gear mechanic (the screen shakes to simulate impact), you can make sparks appear from the hit too!
        public bool fudge;

        private int hitstopNum = 4;
		/// <summary>
		/// Copied to both attacker and defender hitStop in OnHit unless the defender has noHitStop
		/// or is a prop.
		/// </summary>
		public int HitStopNum{ get{ return hitstopNum; } set{ if (!ReadonlyFlag) { hitstopNum = value; } } }

		
        private int hitsparkID;
		/// <summary>
		/// A negative id suppresses the hit spark in OnHit; the default 0 is a valid id, so sparks
		/// appear unless this is changed.
		/// </summary>
		public int HitsparkID{ get { return hitsparkID; } set { if (!ReadonlyFlag) { hitsparkID = value; } } }

        private int shakeDef;
        /// <summary>
        /// Assigned to the defender's shakeval on hit unless the defender opts out with
        /// DontGetShakeFromAttack.
        /// </summary>
        public int ShakeDef { get { return shakeDef; } set { if (!ReadonlyFlag) { shakeDef = value; } } }

        int supermoveFlash = -1;
        public int SuperMoveFlash { get { return supermoveFlash; } set { if (!ReadonlyFlag) { supermoveFlash = value; } } }

        //Special Stuff: usually these flags are just used by supers
        private bool allowDodge = true;
        public bool AllowDodge { get { return allowDodge; } set { if (!ReadonlyFlag) { allowDodge = value; } } }
		
		private int giveStatusOneChanceIn = 5;
		public int GiveStatusOneChanceIn { get { return giveStatusOneChanceIn; } set { if (!ReadonlyFlag) { giveStatusOneChanceIn = value; } } }


        /// <summary>
        /// Writes fields directly, so it is unaffected by ReadonlyFlag. It guarantees non-null
        /// followups, events and multihit collections and an empty flag set; damage, stun and
        /// element repeat the field initializers.
        /// </summary>
        public Attack(){// : strings, vectors, damage, events to empty
            followups = new Dictionary<string, FollowUpType>();
            events = new Dictionary<int, string[]>();
            

            //Stun and Damage Values are 1
            damage = 1; stunValue = 1;
            atkElement = AttackElement.Slash;

            multihit = new List<int>();
            aFlags = LanneRia.AFlag.empty;
            hitCreatures = new List<Creature>();
            blockCreatures = new List<Creature>();

            fudge = false;
        }

        /// <summary>
        /// Base version only forwards to Extend_Initiate with frame 0; overrides that still want
        /// the delegate must call base.
        /// </summary>
        public virtual void Initiate(Creature attacker, Creature defender) {
            if (Extend_Initiate != null)
                Extend_Initiate(attacker,defender,0);
        }//[8]stuff attacker does at the start of the attack (when it initiates)
        /// <summary>
        /// Passes the caller's frame counter t straight to Extend_Update.
        /// </summary>
        public virtual void Update(Creature attacker, Creature defender, int t) {
            if (Extend_Update != null)
                Extend_Update(attacker, defender, t);
        }//[9]stuff attacker does every frame during the attack
        
        public bool HasFlag(AFlag flag){
            return (AFlags & flag) == flag;
        }


        /// <summary>
        /// Public fields, not guarded by ReadonlyFlag. Each is called as (attacker, defender,
        /// frame), where frame is 0 except in Update (t) and OnHit (the attacker's
        /// attackProcessor.frames).
        /// </summary>
        public System.Action<Creature, Creature, int> Extend_Initiate, Extend_Update, Extend_OnHit, Extend_OnChip, Extend_End, Extend_OnBlock, Extend_OnGrappleStart, Extend_OnGrappleEnd;

        /// <summary>
        /// Order matters here. Damage is applied before the stamina change, so the HP check sees
        /// post-hit HP. Extend_OnHit runs after damage and recoil but before blood, spark, hitstop
        /// and shake are set, and DealtDamageTo comes last.
        /// </summary>
        public virtual void OnHit(Creature attacker, Creature defender, Rect test, AFlag flags)//should likely always override
        {
            if (defender.stateGen != CreatureStateGen.alive) return;//does nothing if the defender is not alive

            // When the defender's special protection triggers, the attacker still takes its normal
            // recoil, but no damage, sound, stamina or effects happen.
            if (defender.CheckSpecialProtection(false, this, attacker) ) {

                if (!attacker.facingRight)
                    attacker.Push(selfPushOnHit);
                else
                    attacker.Push(new Vector2(-selfPushOnHit.X, selfPushOnHit.Y));
                return;
            }
            
            if (defender.makeHitSound)
            {
                // A player defender gets the generic hurt sound for any element except None; other
                // defenders get an element-specific sound, randomly one of two.
                if (defender.type == CreatureType.player && atkElement != AttackElement.None)
                {
                    AudioManager.PlaySound("CharHurt", RNG.GetF(0.4f, 0.6f), RNG.GetF(-0.15f, 0.15f), 0.0f);
                }
                else if (atkElement == AttackElement.Blunt)
                {
                    if (RNG.Coinflip())
                        AudioManager.PlaySound("HitBluntFlesh1", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f), 0.0f);
                    else
                        AudioManager.PlaySound("HitBluntFlesh2", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f), 0.0f);
                }
                else if (atkElement == AttackElement.Slash)
                {
                    if (RNG.Coinflip())
                        AudioManager.PlaySound("HitSlashFlesh1", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f), 0.0f);
                    else
                        AudioManager.PlaySound("HitSlashFlesh2", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f), 0.0f);
                }
                else if (atkElement == AttackElement.Pierce)
                {
                    if (RNG.Coinflip())
                        AudioManager.PlaySound("HitPierceFlesh1", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f), 0.0f);
                    else
                        AudioManager.PlaySound("HitPierceFlesh2", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f), 0.0f);
                }
            }
            
            // True when the attacker's collider center is left of or level with the defender's;
            // TakeDamage receives it as the hit direction.
            bool side = attacker.worldCollider.getCenter.X - defender.worldCollider.getCenter.X <= 0;

            defender.TakeDamage(this, side, flags);

            // Hitting a prop never changes stamina.
            if(defender.type != CreatureType.prop)
            {
                if (staminaCost < 0)
                {
                    attacker.STM -= staminaCost / 3;
                    if (attacker.STM > attacker.maxSTM)
                        attacker.STM = attacker.maxSTM;
                }
                else
                {
                    if (defender.HP <= 0)
                        attacker.STM += StaminaCost / 3;
                    else
                        attacker.STM += StaminaCost / 7;
                }
            }

            if (!attacker.facingRight)
            {
                attacker.Push(selfPushOnHit);
            }
            else
            {
                attacker.Push(new Vector2(-selfPushOnHit.X, selfPushOnHit.Y));
            }

            // Unlike the other delegates, this one receives the attacker's current attack frame,
            // not 0.
            if (Extend_OnHit != null)
                Extend_OnHit(attacker,defender, attacker.attackProcessor.frames);
            

            

            //make blood out if the creature bleeds
            if(defender.bleeds && !FunctionDump.Contains(AFlags, AFlag.no_blood))
                SimpleParticleSystem.ThereWillBeBlood(atkElement, test, FunctionDump.CreatureIsOnRightSide(attacker, defender));

            // The spark is placed on the overlap rect's edge nearest the attacker's facing: the
            // left center when facing left, the right center when facing right.
            if (defender.hitSparks && hitsparkID >= 0)
            {

                if (!attacker.facingRight)
                {
                    Hitspark.CreateHitspark(hitsparkID, test.getLeftCenter, attacker.facingRight, true, 0);
                }
                else
                {
                    Hitspark.CreateHitspark(hitsparkID, test.getRightCenter, attacker.facingRight, true, 0);
                }
            }

            // Both creatures freeze for the same count, which keeps them in sync during the impact
            // pause.
            if (!defender.noHitStop && defender.type != CreatureType.prop)
            {
                attacker.hitStop = hitstopNum;
                defender.hitStop = hitstopNum;
            }

            if (!defender.DontGetShakeFromAttack)
                defender.shakeval = shakeDef;

            attacker.DealtDamageTo(defender);

        }
        /// <summary>
        /// Base version only forwards; the chip damage itself is dealt inside OnBlock through
        /// TakeChipDamage.
        /// </summary>
        public virtual void OnChip(Creature attacker, Creature defender) {
            if (Extend_OnChip != null)
                Extend_OnChip(attacker,defender,0);
            
        }
        public virtual void End(Creature attacker, Creature defender) {

            if (Extend_End != null)
                Extend_End(attacker, defender, 0);
        }


        /// <summary>
        /// The ref parameter is only read for its AtkElement when choosing the armor sound; stun,
        /// pushes, chip and stamina all come from this instance's fields.
        /// </summary>
        public virtual void OnBlock(ref Attack attack, Creature attacker, Creature defender, Rect test, AFlag flags)
        {
            bool parry = false;
            // A true special-protection check on block counts as a parry. The attacker is stunned
            // 60 frames longer than normal and a half-transparent white screen flash is added. A
            // normal block instead gives the defender 6 invisibility frames.
            if (defender.CheckSpecialProtection(true, this, attacker) ) {
                attacker.stun = (short)(blockStun+60);
                defender.stun = (short)(blockStun - 4);
                parry=true;
            GameManager.AddExtraObject(new GameObjects.EFF_screen_flash(3,3,new Color(Color.White,0.5f)));
            }
            else {
                attacker.stun = (short)(blockStun);
                defender.stun = (short)(blockStun - 4);
                defender.invisFrames = 6;
            }
            
            
            // Player defenders always get shield sounds; other defenders get heavy armor sounds
            // for Blunt attacks and light armor sounds for every other element.
            if (defender.type == CreatureType.player)
            {
                if (parry)
                {
                    AudioManager.PlaySound("ShieldParry", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f), 0.0f);
                }
                else
                {
                    AudioManager.PlaySound("ShieldHit", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f), 0.0f);
                }
            }
            else
            {
                if(attack.AtkElement == AttackElement.Blunt)
                {
                    if (RNG.Coinflip())
                        AudioManager.PlaySound("HitArmorHeavy1", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f), 0.0f);
                    else
                        AudioManager.PlaySound("HitArmorHeavy2", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f), 0.0f);
                }
                else
                {
                    System.Console.WriteLine("light armor");
                    if (RNG.Coinflip())
                        AudioManager.PlaySound("HitArmorLight1", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f), 0.0f);
                    else
                        AudioManager.PlaySound("HitArmorLight2", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.15f, 0.15f), 0.0f);
                }
            }
            
            // The attacker is notified before the defender, both with the parry result.
            attacker.DefenderBlocked(parry);
            defender.BlockedAttack(parry);
            // Recoil on block is double the hit recoil, following the same facing rule as OnHit.
            if (!attacker.facingRight)
            {
                attacker.Push(selfPushOnHit * 2);
            }
            else
            {
                attacker.Push(new Vector2(-selfPushOnHit.X, selfPushOnHit.Y) * 2);
            }

            // Side is decided from Position here, while OnHit uses collider centers; the two can
            // disagree when the colliders are offset from the positions.
            if (attacker.Position.X - defender.Position.X >= 0)
            {
                defender.Push(new Vector2(-enemyPush.X, enemyPush.Y) * 0.5f);
            }
            else
            {
                defender.Push(enemyPush * 0.5f);
            }

            if (Extend_OnBlock != null)
                Extend_OnBlock(attacker,defender,0);

            // Block sparks spawn at the rect edge matching the defender's facing. Only the
            // left-facing case attaches the emission callback that flips particles and sets their
            // life. A parry uses the perfectblockspark texture with its own emitter arguments
            // instead of blockspark.
            if (!defender.facingRight)
            {
                if (!parry)
                {
                    ParticleSystem.Get().emitters.Add(new Emitter(ContentBank.instance.GetTexture("blockspark"), test.getLeftCenter, 1, 60, 60, 4, false, 3, 0, 0, new Emission((obj) =>
                    {
                        _particleEmissionFlip(obj);
                    })));
                    

                    
                }
                else
                {
                    ParticleSystem.Get().emitters.Add(new Emitter(ContentBank.instance.GetTexture("perfectblockspark"), test.getLeftCenter, 1, 92, 88, 6, false, 3, 0, 0, new Emission((obj) =>
                    {
                        _particleEmissionFlip(obj);
                    })));

                  

                }
            }
            else
            {
                if (!parry)
                {
                    ParticleSystem.Get().emitters.Add(new Emitter(ContentBank.instance.GetTexture("blockspark"), test.getRightCenter, 1, 60, 60, 4, false, 3, 0, 0));

                
                }
                else
                {
                    ParticleSystem.Get().emitters.Add(new Emitter(ContentBank.instance.GetTexture("perfectblockspark"), test.getRightCenter, 1, 92, 88, 6, false, 3, 0, 0));

                    
                }
            }
            
            // A parry skips chip damage entirely; the chip direction comes from the attacker's
            // facing.
            if (!parry)
                defender.TakeChipDamage(this, attacker.facingRight);
            
            // Same stamina rule as OnHit, so a blocked attack refunds or charges stamina exactly
            // like a landed one.
            if(defender.type != CreatureType.prop)
            {
                if (staminaCost < 0)
                {
                    attacker.STM -= staminaCost / 3;
                    if (attacker.STM > attacker.maxSTM)
                        attacker.STM = attacker.maxSTM;
                }
                else
                {
                    if (defender.HP <= 0)
                        attacker.STM += StaminaCost / 3;
                    else
                        attacker.STM += StaminaCost / 7;
                }
            }

            
            
        }

        /// <summary>
        /// Not virtual, unlike the other hooks, so subclasses can only change grapple behaviour
        /// through the Extend_OnGrappleStart and Extend_OnGrappleEnd delegates.
        /// </summary>
        public void GrappleStart(Creature attacker, Creature defender, AFlag flags) {
            if (Extend_OnGrappleStart != null)
                Extend_OnGrappleStart(attacker, defender, 0);

        }
        public void GrappleEnd(Creature attacker, Creature defender, AFlag flags) {
            if (Extend_OnGrappleEnd != null)
                Extend_OnGrappleEnd(attacker, defender, 0);


        }

        /// <summary>
        /// Checks run in priority order. The unblockable flag beats everything, then blocksalldir
        /// or a forced parry bypasses facing and height. After that the defender must face the
        /// attacker, and an attacker exactly level with the defender counts as on the right, so the
        /// defender must face right. The flags argument is tested here, not k.AFlags.
        /// </summary>
        public static bool CheckBlockValidity(ref Attack k, Creature attacker, Creature defender, AFlag flags){
		    
			if(FunctionDump.Contains(flags, AFlag.unblockable))
                return false;
             
            if (FunctionDump.Contains(flags, AFlag.blocksalldir) || defender.CheckForceParry(attacker))
                return true;
                

			//defender on right
			if(attacker.worldCollider.getCenter.X < defender.worldCollider.getCenter.X && defender.facingRight)
				return false;
			
			//defender on left
			if(attacker.worldCollider.getCenter.X >= defender.worldCollider.getCenter.X && !defender.facingRight)
				return false;
			
			
			// Heights not listed in this switch fall through to true, as does an Overhead against
			// a standing defender or a Low against a crouching one.
			switch(k.AtkHeight)
			{
			    case AttackHeight.Overhead:
				    //you need to be standing
                    if (defender.stateMove == CreatureStateMove.crouch)
				        return false;
				    break;
			    case AttackHeight.Low:
				    //you need to be crouching
                    if (defender.stateMove != CreatureStateMove.crouch)
				        return false;
				    break;
			    case AttackHeight.None:
				    return false;
			}
			
            

            return true;
        }

        /// <summary>
        /// Callback for left-facing block sparks: it mirrors the particle, gives it a life of 20
        /// and fires it.
        /// </summary>
        private void _particleEmissionFlip(Emission obj)
        {
            obj.flip = true;
            obj.life = 20;
            obj.Fire();
        }

        /// <summary>
        /// Returns the same value as the Anim property.
        /// </summary>
        public Animation GetAnimation() {
            return Anim;
        }

	}
}
