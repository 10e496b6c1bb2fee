/*
 * One segment of a multi-part boss, tied to an EnemyRidgeBoss and to its index `order` in that
 * boss's chain. The segment keeps no health of its own: every hit is scaled and passed to the
 * boss, and the segment that lands the killing blow records where the body breaks. Fixate sets the
 * target point, and FMovement then moves and rotates the segment toward it; SetPosRot places it
 * directly instead. While boss.HURTBOXES_ON is 2, Update keeps a shared contact attack running so
 * the body hurts on touch. Draw does nothing, so the segment only appears when DrawSub is called
 * with a colour and depth.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using LanneRia.Colliders;

namespace LanneRia
{
    namespace GameObjects
    {
        //inherits from enemy cuz why the FUCK not? it's kinda like an enemy? maybe? eh? eh?
        public class EnemyRidgeBoss_Part : Enemy
        {
            //boss that this part is referring to
            private EnemyRidgeBoss boss;

            //order of this part
            public int order;

            //dumb bullshit for superimposing new images ontop of existing ones
            public enum RidgeBossPartType
            {
                clean,
                mouth,
                fin,
                tail,
                dead,
            }
            //static animations (only one needed)
            private static Animation clean, mouth, fin, tail;
            //use fixed positions to work with rotation code
            public float fixPosL, fixPosR;

            //store rotation (in rads), and fixation points (self) for use in drawing
            public float rotation;
            /// <summary>
            /// SetPosRot and FMovement store vfixPosL and vfixPosR as rotated offsets from
            /// Position, but GetFixPoint_World overwrites vfixPosL with a world position, so
            /// readers get whichever was stored last.
            /// </summary>
            public Vector2 fixedTo, vfixPosL, vfixPosR;

            //move stuff
            public Vector2 nextAngle;
            /// <summary>
            /// Runs from the left fix value to the point the right end should reach, blended toward
            /// nextAngle; its Atan2 becomes the new rotation.
            /// </summary>
            public Vector2 rotV;
            /// <summary>
            /// Movement during the last FMovement call; Update clears Velocity, so this is the only
            /// motion the part keeps for the death throw.
            /// </summary>
            private Vector2 pseudoVelocity;

            //pseudo attack used to damage the player on contact
            private static Attack pseudoatk;

            //construct da part lad
            public EnemyRidgeBoss_Part(Vector2 position, int width, int height, int order0, EnemyRidgeBoss master, bool faceRight = true)
            {
                // boss and order must be set before Init, because Init reaches SetPartAnim, which
                // picks the sprite from order.
                boss = master;
                order = order0;
                this.Init(position, width, height, 9999, faceRight);
            }

            //do da do
            public override void Init(Vector2 position, int width, int height, float hp = 50, bool faceRight = true)
            {
                this.InitAnims();
                this.InitAtks();

                Name = "Mamelukkikala_part";
                type = CreatureType.boss;
                gameobjType = GOType.monster;

                // With no collisions and no speed limits, the part's placement comes from
                // FMovement and SetPosRot rather than normal physics.
                invulnerableToFriendlyFire = true;
                ignoreSpeedLimits = true;
                NoCollisions = true;
                forceUpdate = true;
                collisions.Reset();

                Width = width;
                Height = height;

                alwaysUpdateAI = true;
                Position = position;
                startingPosition = Position;
                HP = startingHP = hp;
                drawHP = false;

                facingRight = startFacingRight = faceRight;
                speed = 0.5f;
                Weight = 40;

                deathvanishTime = dvanishTimeMax = 30;
                playerFollowTime = 99999;
                // Width was assigned above, so the collider width is read after it is set.
                attackDistance = (float)worldCollider.getWidth * 1.5f;
                drawColor = Color.White;
                // High stun values, on top of Update clearing stun every frame, keep segments from
                // being stunned.
                stunResistance = 200;
                stunThreshold = 200;
                stunCap = 120;

                //I miss hurt and stun too :*(
                minHurt = 10;

                fieryDeath = true;
                Player = GameManager.GetPlayer();

                noHitStop = true;
                bleeds = false;

                //get fixpoints
                fixPosL = -EnemyRidgeBoss.PART_DIST;
                fixPosR = EnemyRidgeBoss.PART_DIST;

                //almost corpse
                actuallDead = false;
            }

            private void InitAnims()
            {
                // Paths use doubled slashes as directory separators.
                string aniPath = "Content//Textures//Enemy//Ridgeboss//"; //assuming windoes

                // The null checks load each animation once; every segment then shares the same
                // static instances.
                if (EnemyRidgeBoss_Part.clean == null) EnemyRidgeBoss_Part.clean = Animation.Load("ridgeboss_clean.xml", aniPath);
                if (EnemyRidgeBoss_Part.mouth == null) EnemyRidgeBoss_Part.mouth = Animation.Load("ridgeboss_mouthpart.xml", aniPath);
                if (EnemyRidgeBoss_Part.fin == null) EnemyRidgeBoss_Part.fin = Animation.Load("ridgeboss_finpart.xml", aniPath);
                if (EnemyRidgeBoss_Part.tail == null) EnemyRidgeBoss_Part.tail = Animation.Load("ridgeboss_tail.xml", aniPath);

                this.SetPartAnim();
            }
            private void InitAtks()
            {
                // The contact attack is static and built only on the first Init, so later changes
                // to its fields affect all segments.
                if (EnemyRidgeBoss_Part.pseudoatk == null)
                {
                    EnemyRidgeBoss_Part.pseudoatk = new Attack();
                    // The attack has no animation; Update starts it only so the part's hitboxes
                    // can carry its damage and flags.
                    EnemyRidgeBoss_Part.pseudoatk.Anim = null;
                    EnemyRidgeBoss_Part.pseudoatk.Damage = 3;
                    EnemyRidgeBoss_Part.pseudoatk.StunValue = 15;
                    EnemyRidgeBoss_Part.pseudoatk.PushOnFrame = 0;
                    EnemyRidgeBoss_Part.pseudoatk.EndBuffer = 0;
                    EnemyRidgeBoss_Part.pseudoatk.EnemyPush = new Vector2(1.5f, -6);
                    EnemyRidgeBoss_Part.pseudoatk.SelfPushOnHit = Vector2.Zero;
                    // Unblockable and uninterruptable, and it launches the player with
                    // MakeEnemyFly and EnemyPush (1.5, -6).
                    EnemyRidgeBoss_Part.pseudoatk.AFlags = AFlag.unblockable | AFlag.uninterruptable;
                    EnemyRidgeBoss_Part.pseudoatk.AtkElement = AttackElement.Slash;
                    EnemyRidgeBoss_Part.pseudoatk.MakeEnemyFly = true;
                    EnemyRidgeBoss_Part.pseudoatk.FreezeFrame = 0;
                    // Gives the player 90 frames of invincibility after a contact hit.
                    EnemyRidgeBoss_Part.pseudoatk.InvicibilityFrames = 90;
                    EnemyRidgeBoss_Part.pseudoatk.Name = "fish";
                    EnemyRidgeBoss_Part.pseudoatk.ShakeDef = 10;
                }
            }

            public override void Reset()
            {
                base.Reset();
                this.SetPartAnim();
                // Clears any queued animation so the fixed part sprite set just above is not
                // replaced.
                Animator.nextAnim = null;
            }

            //sets this.Animator.currentAnim
            private void SetPartAnim()
            {
                // The last index gets the tail, then multiples of 4 get a fin, then multiples of 6
                // a mouth. So 12 and 24 show fins, and mouths appear only on 6, 18, 30 and so on.
                if (this.order == EnemyRidgeBoss.MAX_SEGMENTS - 1)
                    Animator.SetAnimation(EnemyRidgeBoss_Part.tail, true, true, 0, false);
                else if ((this.order % 4) == 0)
                    Animator.SetAnimation(EnemyRidgeBoss_Part.fin, true, true, 0, false);
                else if ((this.order % 6) == 0)
                    Animator.SetAnimation(EnemyRidgeBoss_Part.mouth, true, true, 0, false);
                else
                    Animator.SetAnimation(EnemyRidgeBoss_Part.clean, true, true, 0, false);
                
            }

            //fixate self to something
            public void Fixate(Vector2 poi)
            {
              // Stores the point that the next FMovement pulls the segment toward.
              fixedTo = poi;
            }

            //PPS, point : Left / The Left Fixpoint
            public Vector2 GetFixPoint_World()
            {
              // The left fix point in world coordinates: Position plus fixPosL turned by rotation.
              vfixPosL = this.Position + FunctionDump.RotateVector(new Vector2(this.fixPosL, 0), rotation);
              return vfixPosL;
            }

            //Directional Vector: left - right
            public Vector2 GetDirectionVector()
            {
                // Points from the right fix value to the left one. With offsets from SetPosRot at
                // rotation 0 and PART_DIST d, this gives (-2d, 0).
                return this.vfixPosL - this.vfixPosR;
            }

            //Die
            public override void Die()
            {
              // Set before base.Die so that Update starts counting deathvanishTime down.
              actuallDead = true;
              base.Die();
            }

            //internal abstraction, transferring damage to the boss
            private void TransferDamage(float dmg, bool right, AFlag flags)
            {
                // After a hit, boss.invisFrames is set to 4, and Update copies it into every part.
                // A hit on one segment therefore blocks damage through all segments until the
                // boss's counter reaches zero.
                if (boss.invisFrames <= 0)
                {
                    //pass damage to boss (without spikes)
                    flags &= ~AFlag.spikesOnHit;

                    // Damage is first scaled by this segment's DamageResistance, then applied to
                    // the boss.
                    boss.TakeDamage(dmg * DamageResistance, right, flags);
                    boss.invisFrames = 4;

                    //ded ?
                    if (boss.HP <= 0)
                    {
                      // decapIndex below zero means no break point is set yet, so only the first
                      // killing hit records its segment and the body throw. Example:
                      // pseudoVelocity (5, -2) gives a throw of (3, -1.2).
                      if (boss.decapIndex < 0) //not already ded
                      {
                        //make splat
                        for (int i = 0; i < 7; ++i)
                        {
                          // Seven splatters at random points within 30 pixels of the segment.
                          Splatter.FormSimpleSplatter(RNG.GetI(1, 2), this.Position + RNG.UnitCircle() * RNG.GetF(0f, 30f), RNG.Coinflip(), RNG.GetI(0, 360));
                        }
                        
                        //set decap
                        boss.decapIndex = order;

                        //throw back
                        boss.deaththrowVec_body = pseudoVelocity * 0.6f;
                      }
                    }
                }
            }
            //Take Damage (float, bool landHit, Flag)
            public override void TakeDamage(float damage, bool right, AFlag flags)
            {
                // The segment's own HP is never lowered; both TakeDamage overloads route through
                // TransferDamage.
                this.TransferDamage(damage, right, flags);
                return;
            }

            //Take Damage (Attack, bool landHit, Flag)
            public override void TakeDamage(Attack atk, bool right, AFlag flags)
            {
                // Base damage plus AdditionalDamage, for example 2 + 1 = 3, before the
                // DamageResistance scaling in TransferDamage.
                this.TransferDamage(
                    (atk.Damage + atk.AdditionalDamage)
                    , right, flags);
                return;
            }

            //set position & rotation
            public void SetPosRot(Vector2 pos, float rot)
            {
              //set stuff
              Position = pos;
              // Places the segment directly, with no blending toward nextAngle, and refreshes both
              // rotated offsets.
              rotation = rot;

              //update vectors
              vfixPosL = FunctionDump.RotateVector(new Vector2(fixPosL, 0), rotation);
              vfixPosR = FunctionDump.RotateVector(new Vector2(fixPosR, 0), rotation);
            }

            //spawn bubbles if needed
            public void GenerateBubbles(int t_frac, int t_plus)
            {
                // Only orders that are multiples of 6 spawn bubbles, which includes 0 and 12,
                // whose sprite is a fin. A zero t_frac returns early, before it could be used as a
                // modulus.
                if ((this.order % 6) != 0) return;
                if (t_frac == 0) return;
                
                Console.Write("TRY SPAWN...");
                // Example: with t_frac 60 and t_plus 10, a spawn is tried when t is 50, 110, 170
                // and so on, and each try then has a coin-flip chance.
                if (((t + t_plus) % t_frac == 0) && (!RNG.Coinflip()))
                {
                    //create a bubble lol
                    Room currentRoom = RoomManager.instance.currentRoom;
                    // The bubble starts at the segment's Position, 8 by 16 with 999 HP, and is
                    // added to the current room.
                    currentRoom.AddExtraEnemy(new EnemyWaterBubble(new Vector2 (Position.X, Position.Y), 8, 16, 999f, facingRight));
                    Console.Write("BUBBLE SPAWN!\n");
                }
            }


            //movement of the segment
            public void FMovement()
            {
              // Both flags are set again on each call, so the segment stays outside normal
              // collision and speed handling.
              ignoreSpeedLimits = true;
              NoCollisions = true;

              //store old posiiton
              Vector2 oldposition = this.Position;

              //get where right point is supposed to be
              Vector2 fixpos = this.fixedTo - FunctionDump.RotateVector(new Vector2(fixPosR, 0), rotation);

              //get the value that will be old + value = new
              rotV = fixpos - vfixPosL;

              //interpolate to looking at enemy
              if (!boss.no_lerp_allowed)
              {
                // Unless the boss forbids it, each call moves rotV 20% of the way toward
                // nextAngle; for example X 10 toward 0 becomes 8.
                rotV.X = MathHelper.Lerp(rotV.X, nextAngle.X, 0.2f);
                rotV.Y = MathHelper.Lerp(rotV.Y, nextAngle.Y, 0.2f);
              }

              //set stuff
              rotation = (float)Math.Atan2(rotV.Y, rotV.X);

              // The offsets are rebuilt from the new rotation before Position is derived from
              // them.
              vfixPosL = FunctionDump.RotateVector(new Vector2(fixPosL, 0), rotation);
              vfixPosR = FunctionDump.RotateVector(new Vector2(fixPosR, 0), rotation);

              // The right fix point lands at fixpos. Example: rotation 0 before and after,
              // PART_DIST 10 and fixedTo (100, 50) give fixpos (90, 50) and Position (80, 50).
              Position = fixpos - vfixPosR;

              //always right
              facingRight = true;

              //pseudovelocity
              this.pseudoVelocity = this.Position - oldposition;

              // Compares oldPosition, which Update sets to Position at its end, with the new
              // Position.
              _HandleSplash();
            }

            //update
            public override void Update()
            {
                // Hurt, stun and pushes are cleared each frame, and invisFrames mirrors the boss,
                // so the part itself never reacts to hits.
                stun = hurt = 0;
                invisFrames = boss.invisFrames;
                pushVector = constantPush = Vector2.Zero;

                //using aflags cuz it's handy (GROSS)
                //damaging atk stuff to client
                if (boss.HURTBOXES_ON == 2)
                {
                  // While contact damage is on, the pseudo attack restarts whenever it ends, so
                  // the hitboxes stay live.
                  if (!attackProcessor.Active)
                  {
                    attackProcessor.InitiateAttack(EnemyRidgeBoss_Part.pseudoatk, this.Animator, 0);
                  }
                  else
                  {
                    //reset hit flag every 20 frames
                    if (this.t % 20 == 0)
                    {
                      // Clearing Hit whenever t is a multiple of 20 lets the same running attack
                      // hit again.
                      this.attackProcessor.Hit = false;
                    }
                  }
                }
                else
                {
                    // When contact damage is off, any running contact attack is cut off.
                    if (this.attackProcessor.Active)
                    this.attackProcessor.EndAttack(true);
                }

                //deathvanish countdown if ded (and control remove flag)
                if (actuallDead)
                  deathvanishTime--;
                // Counting starts only after Die. From 30, the value reaches -1 after 31 updates,
                // and Terminate is then called.
                if (deathvanishTime < 0)
                  Terminate();

                // Hitboxes are rebuilt before ProcessAttacks so the attack uses this frame's
                // boxes.
                SetHitboxes();
                this.ProcessAttacks();
                base.Update();

                //BSing hurt and stun uptimes so they don't cause fun with shizzle
                --hurt;
                --stun;

                //NsPP
                oldPosition = cleanPos = Position;

                //set velocity (nobody gets paid LMAO)
                Velocity = Vector2.Zero;
                // Clearing Velocity and pushVector after base.Update stops motion from carrying
                // into the next frame.
                pushVector = Vector2.Zero;
            }

            //hitboxes
            //set hitboxes for melee
            public override void SetHitboxes()
            {
                // With no current animation, the previous frame's hitboxes are kept unchanged.
                if (this.Animator.currentAnim != null)
                {
                    this.Hitboxes.Clear();

                    // Each frame box is centred on Position using only its width and height, and
                    // its data value is kept.
                    foreach (Rect rect in this.Animator.GetFrame().hitboxes)
                    {
                        //normal
                        Hitboxes.Add(new Rect(rect.getData, (int)Position.X - (int)rect.getWidth / 2, (int)Position.Y - (int)rect.getHeight / 2, (int)rect.getWidth, (int)rect.getHeight, 0));

                        //term hitbox
                        float newSize = (float)rect.getWidth * 0.75f;
                        // When contact damage is on, each box gains a square 75% of its width, for
                        // example 24 by 24 for a 32-wide box.
                        if (boss.HURTBOXES_ON == 2)
                            Hitboxes.Add(new Rect(2
                                , (int)Position.X - (int)newSize / 2
                                , (int)Position.Y - (int)newSize / 2
                                , (int)newSize, (int)newSize, 0));
                    }
                }
            }

            //Blow up method lulw
            public void BlowUp()
            {
                // Remove also makes DrawSub return at once.
                this.Remove = true;
            }

            /// <summary>
            /// Left empty so the normal draw pass skips the part; it is drawn through DrawSub.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch)
            {}

            //draw algoar
            public void DrawSub(SpriteBatch spriteBatch, Color dCol, float zD)
            {

              //oh ded = no
              if (Remove)
                return;
              
              // If the animator has no texture, the sprite is skipped but after-images and debug
              // boxes still run.
              this.texture = this.Animator.GetTexture();
              if (this.texture != null)
              {
                SpriteEffects spriteEffects = SpriteEffects.None;
                spriteRotation = rotation;
                spritePosition = Position;
                // The animator offset is the origin, so the rotation pivots about it.
                spriteOrigin = new Vector2((float)base.Animator.GetOffset().X, (float)base.Animator.GetOffset().Y);

                //ne hide plox
                if (hideCreature == false)
                {

                  //case normal
                  if (this.stateGen == CreatureStateGen.alive)
                  {
                    spriteBatch.Draw(
                      this.texture,
                      spritePosition,
                      new Rectangle?(this.Animator.GetTextureRectangle()),
                      dCol, spriteRotation, spriteOrigin, this.spriteScale,
                      spriteEffects, zD
                    );
                  }
                  //case anything esle (dying), remember else NQ
                  else
                  {
                    //if still got a chance o live, you do... funny
                    if (dvanishTimeMax != 0)
                    {
                      Console.WriteLine("DVA: " + deathvanishTime);
                      // While dying, alpha is deathvanishTime / dvanishTimeMax clamped to 0..1;
                      // for example 15 / 30 gives 0.5.
                      dCol = new Color(dCol, FunctionDump.Clamp(0, deathvanishTime / (float)dvanishTimeMax, 1));
                      spriteBatch.Draw(
                        this.texture,
                        spritePosition,
                        new Rectangle?(this.Animator.GetTextureRectangle()),
                        dCol, spriteRotation, spriteOrigin, this.spriteScale,
                        spriteEffects, zD
                      );
                    }
                    //no chance, end it
                    else
                    {
                      Console.WriteLine("ughgg");
                    }
                  }
                }
              }

              // Runs whether or not the sprite was drawn.
              this.AfterImages();
              
              // Debug outlines show the hitboxes rebuilt by SetHitboxes.
              if(Debug.showCreatureColliders)
                foreach (Rect rect in Hitboxes)
                    Debug.DrawBorder(spriteBatch, rect, 1, Color.Tomato);
            }

            //splash code
            void _HandleSplash()
            {
                // Dead segments make no splashes.
                if (this.stateGen != CreatureStateGen.alive) return;
                float wY = boss.water_y;

                // A splash needs the water line to be crossed in either direction between
                // oldPosition and Position. Starting exactly on the line going up does count,
                // because the second test uses <=.
                bool crossingWater = ((oldPosition.Y < wY) && (Position.Y >= wY))
                                  || ((oldPosition.Y > wY) && (Position.Y <= wY));

                if (crossingWater)
                  for (int i = 0; i < 5; ++i)
                  {
                      // Five columns at X offsets -32, -16, 0, 16 and 32 from the segment, each
                      // shifted up to 8 pixels at random, at the water height, then offset by (64,
                      // 176).
                      SimpleParticleSystem.CreateSimpleAnimatedParticle
                      (
                        ContentBank.instance.GetTexture("waterpillar1"),
                        Color.White,
                        (new Vector2(this.Position.X + (i - 2) * 16 + RNG.GetF(-8, 8), wY)) - new Vector2(64, 176),
                        Vector2.Zero,
                        999, 0,
                        4, 128, 176, 4, 2, false, SpriteEffects.None,
                        (Math.Abs(i - 1) * 6) + RNG.GetI(0, 4), false, false
                      );
                  }
            }

            //Extra
            private bool actuallDead;
            
        }
    }
}
