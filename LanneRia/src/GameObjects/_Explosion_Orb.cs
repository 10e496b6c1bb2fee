/*
 * An orb with the same float, dive and explode cycle as Poison_Orb, but with an electric blast.
 * Init places it up to 100 to either side and 80 to 200 above its spawn point without checking for
 * room. Update bobs it, dives it toward the player's Position and, on ground contact, starts an
 * unblockable explosion. phase and p_t drive the steps, and exploTime decides when the orb is
 * removed. Its spawn and explosion sounds each play only half the time.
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
    public class _Explosion_Orb : Enemy
    {
        //PHASES
        private const int _STAT_FLOAT = 0;
        private const int _STAT_FLY = 1;
        private const int _STAT_EXPL = 2;
        /// <summary>
        /// Holds one of the three phase constants; Update advances it with phase++.
        /// </summary>
        private int phase;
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
        /// Ticks the explosion phase lasts, set to the explosion's duration plus 10.
        /// </summary>
        private int exploTime;

        //ATTACKS
        private static Attack explode_atk;

        //GOAL POSITION
        Vector2 goalPos = Vector2.Zero;
        /// <summary>
        /// Dive direction, fixed when the dive starts.
        /// </summary>
        Vector2 lockDir = Vector2.Zero;

        public _Explosion_Orb(Vector2 position, int width, int height, float hp = 999f, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
            drawColor = Color.White;
        }
        
        public static void Poke() { } //call in InstantiateTextures before StaticHitbox.CreateHitbox(); for editor

        public override void Init(Vector2 position, int width, int height, float hp = 1f, bool faceRight = true)
        {

            #region static effects

            if (anim_idle == null)
                anim_idle = Animation.Load("fboss_orbidle.xml", "Content//Textures//Enemy//FinalBoss//");

            if (anim_spawn == null)
                anim_spawn = Animation.Load("fboss_orbspawn.xml", "Content//Textures//Enemy//FinalBoss//");

            if (anim_explode == null)
                anim_explode = Animation.Load("fboss_orbexplosion.xml", "Content//Textures//Enemy//FinalBoss//");

            // Built once and shared. Hits deal 3 damage and 30 stun, push targets by (2, -8) and
            // grant 60 invincibility frames.
            if (explode_atk == null)
            {
                explode_atk = new Attack();
                explode_atk.Anim = anim_explode;
                explode_atk.Damage = 3f;
                explode_atk.StunValue = 30;
                explode_atk.PushOnFrame = 0;
                explode_atk.EnemyPush = new Vector2(2f, -8f);
                explode_atk.EndBuffer = 0;
                explode_atk.SelfPushOnHit = Vector2.Zero;
                explode_atk.AFlags = AFlag.unblockable;
                explode_atk.AtkElement = AttackElement.Electricity;
                explode_atk.MakeEnemyFly = true;
                explode_atk.FreezeFrame = 0;
                explode_atk.InvicibilityFrames = 60;
                explode_atk.Name = "explosion";
                explode_atk.ShakeDef = 10;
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
            Name = "Orb of Destruction";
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
            // anim_idle is shared, so this sets looping for every orb of this type.
            anim_idle.Loop = true;
            Animator.SetAnimation(anim_idle, false, true, 0, false); //make not reset OK
            exploTime = anim_explode.GetDuration() + 10; //frames

            // One random spot is chosen and the orb appears there at once.
            goalPos = position + new Vector2(RNG.GetF(-100f, 100f), RNG.GetF(-80f, -200f));

            Position = goalPos;
            SetHitboxes();
            deathvanishTime = 0;
            collisions.Reset();
            p_t = 0;

            rngval = RNG.GetF(0f, 1f);

            type = CreatureType.attack;

            // Only about half of the spawns play the spawn sound.
            if (RNG.Coinflip()) AudioManager.PlaySound("FB_SmallSpawn", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f), 0f);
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
                            // rngval * 4 shifts the bob's phase so orbs made together don't move
                            // in step.
                            Velocity = new Vector2((float)Math.Sin(t / 30 + rngval * 4) * 0.3f, (float)Math.Cos(t / 20 + rngval * 4) * 0.25f); 

                            // After 120 floating ticks, each tick has a 1 in 50 chance to dive.
                            if (p_t > 120 && RNG.OneChanceIn(50))
                            {
                                phase++;
                                p_t = 0;
                                // The dive aims at the player's Position at this moment; lockDir
                                // is never updated afterwards.
                                goalPos = GameManager.GetPlayer().Position;

                                lockDir = goalPos - Position;
                                lockDir.Normalize();
                            }
                            break;

                            #endregion
                            #region second
                        case _STAT_FLY:
                            Velocity = lockDir * speed;
                            // speed grows by 0.04 per tick from 0, so after 50 flying ticks the
                            // orb is moving 1.96 per tick.
                            speed += 0.04f;

                            if (Colliders.Collision.CollisionWithGround(worldCollider))
                            {
                                // The explosion sound plays on only about half of the impacts.
                                if (RNG.Coinflip()) AudioManager.PlaySound("FB_SmallExplosion", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.1f, 0.1f), 0f);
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
                            // The orb is removed one tick after exploTime reaches 0.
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

            // Runs every tick so the explosion attack can hit.
            attackProcessor.Process(Animator);

            base.Update();
        }
        /// <summary>
        /// Empty overloads, so the orb can't be damaged or destroyed by hits.
        /// </summary>
        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
        }

        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
        }
    }
}
