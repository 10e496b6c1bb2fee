/*
 * Runs a small fire explosion as an Enemy of attack type that exists only to play one shared
 * attack. Init loads the animation and Attack into static fields on first use and starts the
 * attack immediately. Each Update holds the object still, plays the explosion sound on attack
 * frame 4, processes the attack, and flags removal once the attack is inactive or has run its
 * animation length. Incoming damage is ignored through empty overrides.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    public class FireBoom : Enemy
    {
        /// <summary>
        /// Shared by every instance and loaded on the first Init only.
        /// </summary>
        static Animation anim_idle;

        /// <summary>
        /// Built once and shared by all instances, so edits to its fields affect every explosion.
        /// </summary>
        static Attack atk;

        /// <summary>
        /// Public so a spawner can change it after construction. It is passed as the last argument
        /// of the frame-4 sound call.
        /// </summary>
        public bool doSound = true;

        public FireBoom(Vector2 position, int width, int height, float hp = 999, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
            drawColor = Color.White;
        }

        //set the main attributes of the Enemy
        public override void Init(
            Vector2 position, int width, int height, float hp = 1,
            bool faceRight = true)
        {
            if (anim_idle == null)
            {
                anim_idle = Animation.Load("flameboom.xml",
                    "Content//Textures//Enemy//");
            }
            if (atk == null)
            {
                atk = new Attack();
                atk.Anim = anim_idle;
                atk.Damage = 0.5f;
                atk.StunValue = 0;
                atk.PushOnFrame = 0;
                atk.EndBuffer = 0;
                atk.EnemyPush = Vector2.Zero;
                atk.SelfPushOnHit = Vector2.Zero;
                // Unblockable, uninterruptable and able to hit friendly creatures.
                atk.AFlags = AFlag.unblockable | AFlag.uninterruptable | AFlag.friendlyfire;
                atk.AtkElement = AttackElement.Fire;
                atk.GiveStatusOneChanceIn = 3;
                atk.FreezeFrame = 0;
                atk.InvicibilityFrames = 1;
                atk.Name = "flameboom";
                atk.ShakeDef = 1;
            }

            Grappleable = false;

            makeHitSound = false;
            bleeds = false;
            hitSparks = false;
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;

            //basic settings
            stateGen = CreatureStateGen.alive;
            Width = width;
            Height = height;
            Position = position;
            Name = "Boom";
            gameobjType = GOType.monster;
            HP = startingHP = hp;
            facingRight = faceRight;
            NoCollisions = true;
            startingPosition = Position;
            speed = 0.6f;
            Weight = 40f;
            drawHP = false;
            Velocity = Vector2.Zero;
            Position = position;
            SetHitboxes();
            deathvanishTime = 0;
            collisions.Reset();

            attackProcessor.InitiateAttack(atk, Animator);

            type = CreatureType.attack;
        }

        public override void Update()
        {
            if (GameManager.pause || GameManager.GameState != GameStatus.game)
            {
                return;
            }
            Player = GameManager.GetPlayer();

            stun = hurt = 0;
            // Reset to 3 on every tick, together with clearing stun, hurt and all movement, so the
            // explosion stays where it spawned.
            invisFrames = 3;
            Velocity = pushVector = constantPush = Vector2.Zero;

            // An exact comparison, so the sound plays only on the tick where the frame count
            // equals 4.
            if (attackProcessor.frames == 4)
            {
                AudioManager.PlaySound("Explosion1", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter, -1f, (doSound));
            }

            this.ProcessAttacks();

            // Removal covers both an attack that ended early and one that has played its whole
            // animation.
            if (!attackProcessor.Active || attackProcessor.frames >= attackProcessor.GetAnimation().GetDuration())
            {
                Remove = true;
            }
            base.Update();
        }

        /// <summary>
        /// Both overloads are empty, so hits never change this object's HP.
        /// </summary>
        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
        }

        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
        }

        public override void DealtDamageTo(Creature defender)
        {
            // Queues the achievement only for a victim at zero HP or below that is not the player,
            // an attack or a prop.
            if (defender.type != CreatureType.player && defender.HP <= 0f && defender.type != CreatureType.attack && defender.type != CreatureType.prop)
            {
                SteamManager.AchievementQueue.Add("MageKill");
            }
        }

        public static void Poke()
        {
        }
    }
}
