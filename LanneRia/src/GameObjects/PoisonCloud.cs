/*
 * A poison cloud that drifts toward the player and applies a zero-damage, friendly-fire poison
 * attack to what it overlaps. Init starts the attack and holds its animation in a subloop. While
 * that loop runs, Movement steers the cloud toward the player and Update sheds particles. After
 * 300 ticks Update ends the attack and removes the cloud 32 ticks later. It ignores all damage, so
 * only that timer ends it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Diagnostics;

namespace LanneRia.GameObjects
{
    class PoisonCloud : Enemy
    {
        #region Variables
        private static Animation anim_idle;

        private static Attack atk;

        /// <summary>
        /// Counts updates since spawn; at 300 the subloop is ended.
        /// </summary>
        private int timeAlive;
        /// <summary>
        /// Smoothed heading toward the player. It keeps its last value once the subloop ends, so
        /// the cloud keeps drifting the same way.
        /// </summary>
        Vector2 dir;

        /// <summary>
        /// Init reads this to choose a speed of 4 instead of 3.
        /// </summary>
        bool superspeedo = false;

        /// <summary>
        /// Ticks left before removal once the attack has ended.
        /// </summary>
        int destroyin;
        #endregion

        #region Init and Constructers 
        /// <summary>
        /// superspeedo has to be set before Init, because Init reads it when setting speed.
        /// </summary>
        public PoisonCloud(Vector2 position, int width, int height, float hp, bool faceRight, bool superspeed = false)
        {
            superspeedo = superspeed;
            Init(position, width, height, hp, faceRight);
            drawColor = Color.White;
            t = 0;
            timeAlive = 0;
            Player = GameManager.GetPlayer();
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1f, bool faceRight = true)
        {
            // The cloud can't be poisoned, including by its own friendly-fire attack.
            immunity.Add(AttackElement.Poison);

            #region static effects
            if (anim_idle == null)
                anim_idle = Animation.Load("poisoncloud.xml", "Content//Textures//Enemy//");
            if (atk == null)
            {
                atk = new Attack();
                atk.Anim = anim_idle;
                atk.Damage = 0.0f;
                atk.StunValue = 3;
                atk.PushOnFrame = 0;
                atk.EndBuffer = 0;
                atk.SelfPushOnHit = Vector2.Zero;
                atk.EnemyPush = new Vector2(0, 0);
                atk.CharPush = 0.0f;
                atk.AtkElement = AttackElement.Poison;
                atk.GiveStatusOneChanceIn = 1;
                atk.FreezeFrame = 0;
                atk.InvicibilityFrames = 1;
                atk.Name = "Fart Cloud";
                atk.ShakeDef = 1;
                atk.AFlags = AFlag.no_blood | AFlag.friendlyfire;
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
            Name = "Poison Cloud";
            gameobjType = GOType.monster;
            HP = startingHP = hp;
            facingRight = faceRight;
            NoCollisions = true;
            startingPosition = Position;
            
            speed = superspeedo ? 4f : 3f;
            Weight = 40f;

            #endregion

            drawHP = false;
            Velocity = Vector2.Zero;
            Position = position;
            SetHitboxes();
            deathvanishTime = 0;
            collisions.Reset();

            attackProcessor.InitiateAttack(atk, Animator);
            // The animation loops from frame 0 to the tick before frame 5. The count of 50000 is
            // far beyond the 300-tick limit in Update, which ends the loop itself.
            attackProcessor.QueueSubloop(anim_idle.GetTimeToFrame(0), anim_idle.GetTimeToFrame(5) - 1, 50000);
            
            destroyin = 32;

            type = CreatureType.attack;
        }
        #endregion

        #region Update and Updates
        public override void Update()
        {
            // Nothing advances while the game is paused or outside play, including timeAlive and
            // t.
            if (GameManager.pause || GameManager.GameState != GameStatus.game)
                return;

            stun = hurt = 0;
            // Movement changes Position directly. Velocity is zeroed after base.Update, so it
            // stays zero between ticks.
            Movement();
            pushVector = constantPush = Vector2.Zero;
            invisFrames = 3;
            ProcessAttacks();

            timeAlive++;
            if (attackProcessor.subloop)
            {
                // Every 9 ticks, four particles spawn near the centre. Each gets a random flip and
                // a velocity of up to ±1 jitter plus the cloud's own drift, dir * speed, so the
                // puff trails along with it.
                if (t % 9 == 0)
                {
                    int offset = 3;
                    int imgMultiplier = 7;
                    for (int i = 0; i < 4; i++)
                    {
                        int a = RNG.GetI(1, 3);
                        SpriteEffects flipf = SpriteEffects.None;
                        int rng = RNG.GetI(1, 3);
                        // 2 flips horizontally, 3 flips vertically and 1 leaves the sprite
                        // unflipped.
                        switch(rng) {
                            case 2:
                                flipf = SpriteEffects.FlipHorizontally;
                                break;
                            case 3:
                                flipf = SpriteEffects.FlipVertically;
                                break;
                            case 1:
                                break;
                        }
                            
                        Vector2 upkeepvelocity = new Vector2(RNG.GetF(-1f, 1f), RNG.GetF(-1f, 1f));
                        upkeepvelocity += dir * speed;
                        SimpleParticleSystem.CreateSimpleAnimatedParticle(
                                ContentBank.instance.GetTexture("poisonparticle"),
                                Color.White,
                                worldCollider.getCenter - new Vector2(7f,5.5f),
                                upkeepvelocity,
                                (offset - 0)*imgMultiplier,
                                (offset - 0)*imgMultiplier - 1,
                                imgMultiplier,
                                14, 15,
                                offset,
                                a, false, flipf
                            );
                    }
                }
                // At 300 ticks the attack is ended and the idle animation set, which starts the
                // countdown below.
                if (timeAlive >= 300)
                {
                    attackProcessor.subloop = false;
                    attackProcessor.EndAttack();
                    Animator.SetAnimation(anim_idle, true, true);
                }
            }

            // With no attack running, the animator is stepped here. destroyin removes the cloud
            // after 32 such ticks.
            if (attackProcessor.attack == null)
            {
                Animator.Animate();
                destroyin--;
                if (destroyin <= 0)
                    Remove = true;
            }
            
            base.Update();
            // t is advanced here because the cloud keeps its own tick count for particle timing
            // and the bob in Movement.
            Velocity = pushVector = Vector2.Zero;
            t++;
        }
        
        #endregion

        #region Custom Methods
        /// <summary>
        /// Both overloads are empty, so hits never hurt or remove the cloud.
        /// </summary>
        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
        }

        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
        }

        public static void Poke() { } //call in InstantiateTextures before StaticHitbox.CreateHitbox(); for editor

        /// <summary>
        /// The heading and speed are only recomputed while the subloop runs. Afterwards they stay
        /// fixed and the cloud coasts in a straight line.
        /// </summary>
        private void Movement()
        {
            if (attackProcessor.subloop)
            {
                Vector2 newDir = Player.worldCollider.getCenter - worldCollider.getCenter;
                // The zero check avoids normalizing a zero vector when the centres coincide.
                if (newDir != Vector2.Zero) newDir.Normalize();

                // dir moves 7% of the way to the target heading each tick. Toward a fixed heading
                // from rest it covers about 52% after 10 ticks, since 1 - 0.93^10 ≈ 0.52.
                dir.X = MathHelper.Lerp(dir.X, newDir.X, 0.07f);
                dir.Y = MathHelper.Lerp(dir.Y, newDir.Y, 0.07f);

                if (dir.X > 0)
                    facingRight = true;
                else if (dir.X < 0)
                    facingRight = false;

                // Each smoothed component is compared with its target as a percentage, and the two
                // are averaged. From rest, the first tick gives 7 per axis and pretot 7. A zero
                // target component gives Infinity or NaN.
                float prex = Math.Abs((dir.X / newDir.X)*(100));
                float prey = Math.Abs((dir.Y / newDir.Y)*(100));

                float pretot = prex + prey;

                pretot *= 0.5f;

                // The cap turns the Infinity and NaN cases into 1, so speed is 1.5 unless dir
                // averages under about 1% of the target heading.
                if (pretot > 1f || float.IsNaN(pretot))
                    pretot = 1f;

                speed = (1.5f) * pretot;

                if (dir.X > 0)
                    facingRight = true;
                else if (dir.X < 0)
                    facingRight = false;
            }
            
            Position += dir * speed;
            // Adds a slow vertical bob of at most 0.15 per tick on top of the drift.
            Position.Y += (float)Math.Sin((float)t / 30f) * 0.15f;
        }
        #endregion
    }
}
