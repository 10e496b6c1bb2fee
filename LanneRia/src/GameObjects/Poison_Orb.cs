/*
 * A poison orb that appears at a free spot above where it was made, bobs there, then dives at the
 * player and bursts into a poison explosion on reaching ground. phase steps it through floating,
 * flying along a locked direction at growing speed, and exploding for the explosion animation's
 * length plus 10 ticks. p_t counts ticks within the current phase. attackProcessor.Process runs
 * every Update so the explosion attack can hit. Hits do nothing to the orb.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Diagnostics;

namespace LanneRia.GameObjects
{
    public class Poison_Orb : Enemy
    {
        //PHASES
        private const int _STAT_FLOAT = 0;
        /// <summary>
        /// Values of phase, advanced by phase++ in Update, so their order matters.
        /// </summary>
        private const int _STAT_FLY = 1;
        private const int _STAT_EXPL = 2;
        private int phase;
        /// <summary>
        /// Ticks since the current phase began; reset on each phase change.
        /// </summary>
        private int p_t;

        /// <summary>
        /// Random offset for the float bob, drawn once per orb.
        /// </summary>
        private float rngval;

        //ANIMATIONS
        private static Animation anim_idle;
        private static Animation anim_spawn;
        private static Animation anim_explode;
        /// <summary>
        /// Ticks the explosion phase lasts before the orb is removed.
        /// </summary>
        private int exploTime;

        //ATTACKS
        private static Attack explode_atk;

        //GOAL POSITION
        Vector2 goalPos = Vector2.Zero;
        /// <summary>
        /// Dive direction, fixed once when the dive starts.
        /// </summary>
        Vector2 lockDir = Vector2.Zero;

        public Poison_Orb(Vector2 position, int width, int height, float hp = 999f, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
            drawColor = Color.White;
        }
        
        public static void Poke() { } //call in InstantiateTextures before StaticHitbox.CreateHitbox(); for editor

        public override void Init(Vector2 position, int width, int height, float hp = 1f, bool faceRight = true)
        {

            #region static effects

            if (anim_idle == null)
                anim_idle = Animation.Load("poison_orb_idle.xml", "Content//Textures//Enemy//");

            if (anim_spawn == null)
                anim_spawn = Animation.Load("poison_orb_spawn.xml", "Content//Textures//Enemy//");

            if (anim_explode == null)
                anim_explode = Animation.Load("poison_explosion.xml", "Content//Textures//Enemy//");

            if (explode_atk == null)
            {
                explode_atk = new Attack();
                explode_atk.Anim = anim_explode;
                explode_atk.Damage = 1f;
                explode_atk.StunValue = 3;
                explode_atk.PushOnFrame = 0;
                explode_atk.MakeEnemyFly = true;
                explode_atk.EnemyPush = new Vector2(2.5f, -5f);
                explode_atk.CharPush = 0.0f;
                explode_atk.EndBuffer = 0;
                explode_atk.SelfPushOnHit = Vector2.Zero;
                explode_atk.AtkElement = AttackElement.Poison;
                explode_atk.AFlags = AFlag.unblockable | AFlag.no_blood | AFlag.friendlyfire;
                explode_atk.FreezeFrame = 0;
                explode_atk.InvicibilityFrames = 1;
                explode_atk.Name = "Poison Explosion";
                explode_atk.ShakeDef = 1;
            }

            #endregion
                        
            drawZ = 0.7f;

            #region basic inits
            makeHitSound = false; //disable playerhit
            bleeds = false; //disable blood
            hitSparks = false; //disable sparks
            ignoreCreatureJumpOn = true;
            stateGen = CreatureStateGen.alive;

            Width = width;
            Height = height;
            Position = position;
            Name = "Orb of Poison";
            gameobjType = GOType.monster;
            HP = startingHP = hp;
            facingRight = faceRight;
            NoCollisions = true;
            startingPosition = Position;

            speed = 0f;
            Weight = 40f;

            #endregion

            phase = 0;

            drawHP = false;
            Velocity = Vector2.Zero;
            Animator.SetAnimation(anim_spawn, true, true, 0, false);
            // anim_idle is shared, so setting Loop here affects every orb.
            anim_idle.Loop = true;
            Animator.SetAnimation(anim_idle, false, true, 0, false); //make not reset OK
            exploTime = anim_explode.GetDuration() + 10; //frames

            // Up to 11 spots are tried, each up to 96 to either side and 48 to 144 above the spawn
            // point, until one has room for the orb. If none does, the 11th is used anyway.
            Colliders.Rect rex = new Colliders.Rect(goalPos, width, height);

            int tries = 0;
            do
            {
                goalPos = position + new Vector2(RNG.GetF(-96f, 96f), RNG.GetF(-48f, -144f));
                rex = new Colliders.Rect(goalPos, width, height);
                tries++;
                if (tries > 10) break;
            }
            while (!Colliders.Collision.HasRoomForRect(rex));

            // The orb appears at the chosen spot at once rather than travelling there.
            Position = goalPos;
            SetHitboxes();
            deathvanishTime = 0;
            collisions.Reset();
            p_t = 0;

            rngval = RNG.GetF(0f, 1f);

            type = CreatureType.attack;

            AudioManager.PlaySound("PoisonOrbSpawn", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f), 0f, false);
        }
        public override void Update()
        {

            Player = GameManager.GetPlayer();

            stun = hurt = invisFrames = 0;
            p_t++;

            switch (stateGen)
            {
                case (CreatureStateGen.alive):
                    Vector2 vToGoal = goalPos - Position;
                    vToGoal.Normalize();

                    switch (phase)
                    {
                            #region first
                        case _STAT_FLOAT:
                            Velocity = new Vector2((float)Math.Sin(t / 30 + rngval * 4) * 0.3f, (float)Math.Cos(t / 20 + rngval * 4) * 0.25f); 

                            // After 120 floating ticks, each tick has a 1 in 50 chance to start
                            // the dive, so the extra wait averages 50 ticks.
                            if (p_t > 120 && RNG.OneChanceIn(50))
                            {
                                phase++;
                                p_t = 0;

                                // The dive aims at the player's bottom centre as it is now and
                                // never steers again.
                                goalPos = GameManager.GetPlayer().worldCollider.getBottomCenter;

                                lockDir = goalPos - Position;
                                lockDir.Normalize();
                            }
                            break;

                            #endregion
                            #region second
                        case _STAT_FLY:
                            // speed starts at 0 and grows by 0.04 after each use, so the nth
                            // flying tick moves 0.04 * (n - 1): the 51st moves 2 per tick.
                            Velocity = lockDir * speed;
                            speed += 0.04f;

                            // On ground contact the current animation is stopped, the explosion
                            // attack started and the orb held still.
                            if (Colliders.Collision.CollisionWithGround(worldCollider))
                            {
                                AudioManager.PlaySound("PoisonExplosion", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f), 0f, false);
                                phase++;
                                p_t = 0;
                                Animator.TotalStop();
                                attackProcessor.InitiateAttack(explode_atk, Animator);
                                Animator.cleanAtEnd = true;
                                Velocity = Vector2.Zero;
                                Camera.ShakeCamera(1f, 0.1f);
                            }
                            break;
                            #endregion
                            #region third
                        case _STAT_EXPL:
                            // Starting from the explosion's duration plus 10, this ends the orb
                            // one tick after the count reaches 0.
                            if (exploTime <= 0)
                            {
                                stateGen = CreatureStateGen.dead;
                                Remove = true;
                            }
                            else exploTime--;
                            break; 
                            #endregion
                    }

                    Move();
                    CheckCollisions();

                    break;
                default:
                    // Any state other than alive removes the orb once its animation stops.
                    if (!Animator.playing) Remove = true;
                    break;
            }

            // Called every tick in every state, so the explosion keeps hitting through its
            // animation.
            attackProcessor.Process(Animator);

            base.Update();
        }
        /// <summary>
        /// Both overloads are empty, so attacks can't destroy the orb before it explodes.
        /// </summary>
        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
        }

        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
        }
    }
}
