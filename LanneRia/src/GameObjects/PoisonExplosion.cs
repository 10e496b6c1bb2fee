/*
 * A stationary poison blast that plays its animation once. It runs as an unblockable,
 * friendly-fire attack that launches and poisons whatever it hits. Init starts the attack and sets
 * a lifetime of the animation's duration plus 5 ticks. Update runs the attack and removes the
 * blast when that lifetime runs out. Movement, gravity and damage overrides are empty, so it stays
 * where it was made and can't be ended early.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Diagnostics;

namespace LanneRia.GameObjects
{
    class PoisonExplosion : Enemy
    {
        #region Variables
        private static Animation anim_idle;

        private static Attack atk;

        /// <summary>
        /// Despite the name, this counts down: it is the number of ticks left before removal.
        /// </summary>
        private int timeAlive;
        #endregion

        #region Init and Constructers 
        public PoisonExplosion(Vector2 position, int width, int height, float hp, bool faceRight)
        {
            Init(position, width, height, hp, faceRight);
            drawColor = Color.White;
            t = 0;
            Player = GameManager.GetPlayer();
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1f, bool faceRight = true)
        {

            #region static effects
            // Immune to poison, so its own friendly-fire blast and other poison attacks don't
            // affect it.
            immunity.Add(AttackElement.Poison);
            if (anim_idle == null)
                anim_idle = Animation.Load("poison_explosion.xml", "Content//Textures//Enemy//");
            if (atk == null)
            {
                atk = new Attack();
                atk.Anim = anim_idle;
                atk.Damage = 1f;
                atk.StunValue = 3;
                atk.PushOnFrame = 0;
                atk.EndBuffer = 0;
                atk.SelfPushOnHit = Vector2.Zero;
                // Targets hit are launched with a push of (2.5, -5).
                atk.MakeEnemyFly = true;
                atk.EnemyPush = new Vector2(2.5f, -5f);
                atk.CharPush = 0.0f;
                atk.AtkElement = AttackElement.Poison;
                atk.GiveStatusOneChanceIn = 1;
                atk.FreezeFrame = 0;
                atk.InvicibilityFrames = 1;
                atk.Name = "Poison Explosion";
                atk.ShakeDef = 1;
                atk.AFlags = AFlag.unblockable | AFlag.no_blood | AFlag.friendlyfire;
            }
            #endregion
            
            #region basic inits
            Grappleable = false;
            makeHitSound = false; //disable playerhit
            bleeds = false; //disable blood
            hitSparks = false; //disable sparks
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;
            stateGen = CreatureStateGen.alive;
            
            Width = width;
            Height = height;
            Position = position;
            Name = "Poison Explosion";
            gameobjType = GOType.monster;
            HP = startingHP = hp;
            facingRight = faceRight;
            NoCollisions = true;
            startingPosition = Position;
            
            speed = 3f;
            Weight = 40f;

            #endregion

            drawHP = false;
            Velocity = Vector2.Zero;
            Position = position;
            SetHitboxes();
            deathvanishTime = 0;
            collisions.Reset();

            attackProcessor.InitiateAttack(atk, Animator);

            type = CreatureType.attack;

            // For a 20-tick animation this is 25, so the blast is removed on its 25th update.
            timeAlive = anim_idle.GetDuration() + 5;

            dontUseMove = true;
        }
        #endregion

        #region Update and Updates
        public override void Update()
        {
            // A paused game also freezes the lifetime countdown.
            if (GameManager.pause || GameManager.GameState != GameStatus.game)
                return;

            stun = hurt = 0;
            pushVector = constantPush = Vector2.Zero;
            invisFrames = 3;
            ProcessAttacks();

            timeAlive--;
            if (timeAlive <= 0)
                Remove = true;
            
            // base.Update still runs, but the empty overrides below replace its movement, gravity
            // and vertical velocity steps.
            base.Update();
            Velocity = pushVector = Vector2.Zero;
            t++;
        }

        protected override void Move()
        {
        }

        protected override void MoveGravity()
        {
        }

        protected override void SetVelocityY()
        {
        }

        #endregion

        #region Custom Methods
        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
        }

        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
        }

        /// <summary>
        /// Queues MageKill when the blast kills a creature that isn't the player, an attack or a
        /// prop.
        /// </summary>
        public override void DealtDamageTo(Creature defender)
        {
            if (defender.type != CreatureType.player
                && defender.HP <= 0 && defender.type != CreatureType.attack && defender.type != CreatureType.prop)
                SteamManager.AchievementQueue.Add("MageKill");

        }

        

        public static void Poke() { } //call in InstantiateTextures before StaticHitbox.CreateHitbox(); for editor
        #endregion
    }
}
