/*
 * A boss-fight pillar that rises out of the ground, takes hits and breaks. Each Update call
 * advances a rise counter until it reaches 124, and both Update and Draw rebuild the position from
 * the starting point and that counter, so nothing else moves the pillar for long. Remaining HP
 * picks one of three texture columns, while the counter sets how many texture rows are drawn.
 * Attacks go through TakeDamage, which scales damage and stun and calls Die at zero HP. Die spawns
 * a stunned patrolling enemy only when the pillar had fully risen and was not broken by a ground
 * pound from above.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia.GameObjects
{
    class Boss1StoneThing : Enemy
    {
        /// <summary>
        /// Rise progress in ticks, from 0 to 124; it lifts the pillar one pixel per tick and also
        /// sets the drawn texture height.
        /// </summary>
        int riseVal;
        /// <summary>
        /// Selects the 68-pixel texture column Draw uses; Update recomputes it from HP every tick.
        /// </summary>
        PillarDMGState dmgstate;
        /// <summary>
        /// Set when the killing blow is a ground pound landed from above; Die then skips spawning
        /// the rock enemy.
        /// </summary>
        bool smashedByGroundpound;
        public Boss1StoneThing(Vector2 position, int width, int height, float hp = 3, bool faceRight = true)
        {
            // HP defaults to 3, which Update maps to the undamaged texture column.
            startingHP = HP = hp;
            unmoveable = true;
            
            drawColor = Color.White;
            gameobjType = GOType.monster;

            riseVal = 0;

            dmgstate = PillarDMGState.normal;
            texture = ContentBank.instance.GetTexture("Textures//Enemy//Boss//boss1pillar");
            
            Animator.AnimationCache.Add("destroy", Animation.Load("boss1pillardestroy.xml", "Content//Textures//Enemy//Boss//"));

            startingPosition = Position = position;

            ignoreCreaturePushing = ignoreCreatureJumpOn = false;

            type = CreatureType.enemyMelee;

            Width = width;
            Height = height;

            deathvanishTime = dvanishTimeMax = 30;
            minHurt = 10;

            Name = "Pillar";

            facingRight = faceRight;
            bleeds = false;

            // Accumulated stun must pass 180 before a normal hit stuns, and a normal hit under 100
            // stun points adds nothing (see TakeDamage).
            stunThreshold = 180;
            stunResistance = 100;
            Weight = 100.00f;
            smashedByGroundpound = false;
            Player = GameManager.GetPlayer();
            Grappleable = false;
            // Runs one tick at once, so the hitbox, damage state and position exist before the
            // first frame.
            Update();
        }

        /// <summary>
        /// Update.
        /// </summary>
        public override void Update()
        {
            if (invisFrames > 0)
            {
                invisFrames--;
            }
            if (hurt > 0)
            {
                hurt--;
            }
            if (stateGen == CreatureStateGen.dead)
            {
                deathvanishTime--;
                if (deathvanishTime <= 0)
                {
                    Terminate();
                }
            }
            // HP of 3 or more gives normal, from 2 up to 3 gives scratched, and anything below 2
            // gives damaged; e.g. HP 2.5 is scratched.
            if (HP >= 3)
            {
                dmgstate = PillarDMGState.normal;
            }
            else if (HP >= 2)
            {
                dmgstate = PillarDMGState.scratched;
            }
            else
            {
                dmgstate = PillarDMGState.damaged;   
            }

            // Zero velocity gives Move and base.Update nothing to apply, and the position is
            // rebuilt at the end of this method in any case.
            Velocity = Vector2.Zero;
            collisions.airTime = 1;

            Move();            
            base.Update();
            Animator.Animate();

            Player = GameManager.GetPlayer();

            SetHitBox();
            // While alive the pillar rises one pixel per tick and shakes; once riseVal reaches 124
            // it stops.
            if (stateGen == CreatureStateGen.alive)
            {
                if (riseVal < 124)
                {
                    riseVal++;
                    shakeval = 2;
                }
            }

            // The offset is 104 - riseVal pixels below the start: 104 at riseVal 0, 0 at 104, and
            // -20 (above the start) at the final 124. Setting oldPosition and cleanPos too leaves
            // no stale previous position.
            Position = oldPosition = cleanPos = startingPosition + new Vector2(0, 104 - (float)riseVal);
        }
        /// <summary>
        /// Sets the base hitbox.
        /// </summary>
        void SetHitBox()
        {
            // Cleared first so the list holds exactly one rect each tick instead of growing.
            Hitboxes.Clear();
            Hitboxes.Add(new Colliders.Rect(1, worldCollider.getX, worldCollider.getY, worldCollider.getWidth, worldCollider.getHeight, 0));
        }
        /// <summary>
        /// Handle dying.
        /// </summary>
        public override void Die()
        {
            AudioManager.PlaySound("PillarBreak", RNG.GetF(0.8f, 0.9f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter);
            Animator.SetAnimation(Animator.AnimationCache["destroy"], true, false, 0, false);
            
            // The rock enemy spawns only when the pillar had fully risen and was not smashed by a
            // ground pound.
            if (!smashedByGroundpound)
            {
                if (riseVal >= 124)
                {
                    // Bottom centre minus 16 and 65 centres the 32x64 enemy horizontally and puts
                    // its feet one pixel above the pillar's bottom.
                    Vector2 spawnPos = new Vector2(worldCollider.getCenter.X, worldCollider.getBottom);
                    spawnPos.X -= 16f;
                    spawnPos.Y -= 65f;
                    EnemyTall spawnRock = new EnemyTall(spawnPos, 32, 64, 6f, facingRight);
                    spawnRock.SetupAI(BaseAI.patrol, false, 180);
                    spawnRock.stun = 120;
                    RoomManager.instance.currentRoom.AddExtraEnemy(spawnRock);
                    // Set after the enemy is added, giving it 20 ticks of invulnerability on
                    // arrival, on top of its 120-tick stun.
                    spawnRock.invisFrames = 20;
                }
            }
            // Smoke emitter at the pillar's position; each emission fires a single particle at a
            // random offset within a 70 by 128 pixel area.
            ParticleSystem.Get().emitters.Add(new Emitter(ContentBank.instance.GetTexture("bossSmoke"), Position, 15, 52, 52, 4, false, 4, 0, 0, new Emission(emit => {
                    for (int a = 0; a < 1; a++)
                    {
                        emit.life = 20;
                        emit.fadeOut = 30;
                        emit.flip = RNG.Coinflip();
                        emit.offSet = new Vector2(RNG.GetF(-10f, 60f), RNG.GetF(0f, 128f));
                        emit.Fire();
                    }
                })));
            base.Die();
        }

        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
            // Only the shake depends on invulnerability; the damage always goes to the base class,
            // and invulnerability is renewed to 15 ticks.
            if (invisFrames < 1)
            {
                shakeval = 5;
            }
            base.TakeDamage(damage, right, flags);
            hurt = invisFrames = 15;
        }
        /// <summary>
        /// Take damage from an attack.
        /// </summary>
        /// <param name="atk">The attack that hit this creature.</param>
        /// <param name="right">Did the attack hit on the right?</param>
        /// <param name="mode">Attack state.</param>
        public override void TakeDamage(Attack atk, bool right, AFlag mode)
        {
            if (invisFrames < 1)
            {
                shakeval = 5;//damage fx
                // Non-critical hits are scaled by DamageResistance, while critical hits take full
                // damage from both HP and HyperArmour.
                if (!FunctionDump.Contains(mode, AFlag.critical))
                {
                    HP -= atk.Damage * DamageResistance;
                    HyperArmour -= atk.Damage * DamageResistance;
                }
                else
                {
                    HP -= atk.Damage;
                    HyperArmour -= atk.Damage;
                }
                // A "BossCharge" attack breaks the pillar outright, whatever its HP.
                if (atk.Name == "BossCharge" && Name == "Pillar")
                {
                    HP = 0;
                    HyperArmour = 0;
                }
                if (HP <= 0)//is the pillar destroyed?
                {
                    Player = GameManager.GetPlayer();
                    if (atk != null)
                    {
                        // The ground-pound test compares the player's bottom to 1.05 times the
                        // pillar's top Y, so the tolerance grows with Y: a top at 200 accepts
                        // player bottoms below 210.
                        if (atk.Name == "charGP" && Player.worldCollider.getBottom < worldCollider.getTop * 1.05f) { smashedByGroundpound = true; }
                    }
                    Die();//break the pillar
                }
                // The push mirrors on X for hits from the left; Y keeps its sign.
                if (right)
                {
                    Push(new Vector2(atk.EnemyPush.X, atk.EnemyPush.Y));
                }
                else
                {
                    Push(new Vector2(-atk.EnemyPush.X, atk.EnemyPush.Y));
                }

                invisFrames = 20;
                // Stun points are 10 × StunValue × DamageResistance for normal hits and 13 ×
                // StunValue for critical ones; e.g. StunValue 12 with resistance 1 gives 120 and
                // 156.
                int stunMod = (int)((float)(10f) * atk.StunValue * DamageResistance);
                int stunMod2 = (int)((float)(13f) * atk.StunValue);

                // Stun applies only once HyperArmour is used up or the attack breaks guard;
                // otherwise the hit only flashes the armour.
                if (HyperArmour <= 0 || mode.HasFlag(AFlag.guardbreaker))
                {
                    if (!FunctionDump.Contains(mode, AFlag.critical))
                    {
                        hurt = (int)Math.Max(minHurt, atk.StunValue * 10 * DamageResistance);
                        // A normal hit adds to the total only if it reaches stunResistance (100).
                        // It stuns once the total passes stunThreshold (180) while staying below
                        // stunCap, and at stunCap the total resets for a stun break. E.g. two
                        // 120-point hits give totals of 120 and 240, stunning on the second if
                        // stunCap is above 240.
                        if (stunMod >= stunResistance)
                        {
                            stunAccumulation += stunMod;
                            if (stunAccumulation < stunCap && stunAccumulation > stunThreshold)
                            {
                                stun = stunMod;
                                attackProcessor.EndAttack(true);
                            }
                            else if (stunAccumulation >= stunCap)
                            {
                                stunAccumulation = 0;
                                invisFrames = 110;
                                StunBreak = true;
                                stun = 10;
                                attackProcessor.EndAttack(true);
                            }
                        }
                    }
                    else
                    {
                        // Critical hits skip the resistance and threshold checks and stun whenever
                        // the new total is below stunCap.
                        hurt = (int)Math.Max(minHurt, (atk.StunValue * 1.33f) * 10);
                        stunAccumulation += stunMod2;
                        if (stunAccumulation < stunCap)
                        {
                            stun = stunMod2;
                            attackProcessor.EndAttack(true);
                        }
                        else
                        {
                            stunAccumulation = 0;
                            invisFrames = 110;
                            StunBreak = true;
                            stun = 10;
                            attackProcessor.EndAttack(true);
                        }
                    }
                }
                else
                {
                    hyperArmourFlash = 8;
                }
                hurt = invisFrames = 15;
            }
        }
        /// <summary>
        /// Draw the creature.
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch</param>
        public override void Draw(SpriteBatch spriteBatch)
        {
            // Draw rebuilds the position from riseVal so the sprite matches even without an Update
            // in between.
            Position = oldPosition = cleanPos = startingPosition + new Vector2(0, 104 - (float)riseVal);
            if (HP > 0)
            {
                spritePosition = Position;
                spritePosition.X -= worldCollider.getWidth / 4;
                spritePosition.Y -= 8;
                if (shakeval > 0)
                {
                    spritePosition.X += RNG.GetF(-2f, +2f);
                }
                // The x of the source rect picks the damage column at 68 × the dmgstate value, and
                // a height of riseVal draws only the top riseVal rows, so the pillar appears to
                // grow as it rises.
                Rectangle tr = new Rectangle((68 * (int)dmgstate), 0, 68, riseVal);
                
                spriteBatch.Draw(texture, spritePosition, tr, Color.White, spriteRotation, spriteOrigin, spriteScale, SpriteEffects.None, drawZ);
                return;
            }
            // At zero HP the cropped pillar is no longer drawn and the base class draws instead.
            base.Draw(spriteBatch);
        }
    }
}
