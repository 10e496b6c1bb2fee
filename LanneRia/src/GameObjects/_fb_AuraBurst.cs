/*
 * Runs a delayed final-boss electric burst as an Enemy of attack type. Init loads the shared
 * animation and Attack once, fixes HP at 100 and picks a random facing. The constructor then sets
 * the fuse. Update counts the fuse down every tick, starts the burst when it reaches exactly zero,
 * keeps processing the attack, and removes the object once the counter goes below -60. Damage is
 * ignored through empty overrides.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    public class _fb_Auraburst : Enemy
    {

        static Animation anim_burst;

        /// <summary>
        /// Fuse in ticks. The constructor sets it after Init, so Init cannot read it.
        /// </summary>
        int delay;

        /// <summary>
        /// Built once and shared by every burst.
        /// </summary>
        static Attack burst;



        public _fb_Auraburst(Vector2 position, int width, int height, float hp = 999, bool faceRight = true,int dela = 20)
        {
            Init(position, width, height, hp, faceRight);
            drawColor = Color.White;
            this.delay = dela;
        }

        //set the main attributes of the Enemy
        public override void Init(
            Vector2 position, int width, int height, float hp = 1,
            bool faceRight = true)
        {

            if (anim_burst == null)
            {
                anim_burst = Animation.Load("fboss_explosion.xml",
                    "Content//Textures//Enemy//FinalBoss//");
            }
            if (burst == null)
            {
                burst = new Attack();
                burst.Anim = anim_burst;
                burst.Damage = 7f;
                burst.StunValue = 60;
                burst.PushOnFrame = 0;
                burst.EndBuffer = 0;
                burst.EnemyPush = new Vector2(8f, 8f);
                burst.SelfPushOnHit = Vector2.Zero;
                burst.MakeEnemyFly = true;
                burst.AFlags = AFlag.unblockable | AFlag.uninterruptable;
                burst.AtkElement = AttackElement.Electricity;
                burst.FreezeFrame = 0;
                burst.InvicibilityFrames = 1;
                burst.Name = "aura burst";
                burst.ShakeDef = 10;
            }
            drawLayer = 200;
            makeHitSound = false;
            bleeds = false;
            hitSparks = false;
            ignoreCreatureJumpOn = true;

            //basic settings
            stateGen = CreatureStateGen.alive;
            Width = width;
            Height = height;
            Position = position;
            Name = "Aura burst";
            gameobjType = GOType.monster;
            // The hp argument is overwritten, so every burst starts with 100 HP.
            HP = startingHP = hp = 100f;
            facingRight = RNG.Coinflip();
            NoCollisions = true;
            startingPosition = Position;
            speed = 2*0.1f;
            Weight = 40f;
            drawHP = false;
            Velocity = Vector2.Zero;
            Position = position;
            SetHitboxes();
            deathvanishTime = 0;
            collisions.Reset();
            this.drawZ = 1f;
            ignoreGravity = 9999;
            ignoreCreaturePushing = true;

            type = CreatureType.attack;
            AudioManager.PlaySound("FB_OrbExplode", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.1f, 0.1f), 0f, false);
        }
        

        //main loop
        public override void Update()
        {
            Player = GameManager.GetPlayer();

            // Starts only when the fuse equals 0 exactly. A negative starting fuse never fires,
            // and the object is removed at once if the fuse is already below -60. With a fuse of
            // 8, the burst starts on the 9th update and is removed on the 69th.
            if (this.delay == 0)
            {
                this.attackProcessor.InitiateAttack(burst, this.Animator);
            }
            this.delay--;

            base.Move();
            CheckCollisions();
            this.attackProcessor.Process(Animator);

            if (delay < -60)
            {
                Remove = true;
            }
            base.Update();
        }

        /// <summary>
        /// Both damage overloads are empty, so the burst cannot be hurt.
        /// </summary>
        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
        }

        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
        }


    }
}
