/*
 * A Creature that flies in a straight line, optionally under gravity, and damages creatures its
 * hitboxes touch. Each Update first waits out Delay, then moves, rebuilds hitboxes, tests them
 * against live creatures in the room's roomObjects and extraObjects, and advances the animation.
 * After Destroy clears Active, it stops moving but keeps animating. Master is excluded from hits,
 * parrying targets block it, and touching ground destroys it even when PhaseThrough is set.
 */
using LanneRia.Colliders;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanneRia.GameObjects
{
    public class Projectile : Creature //default projectile is a fireball, the most used!
    {
        public float Speed;        //how clamped speed is maintained
        public float Angle;        //angle in which it is shot
        public float Damage;       //how much damage it deals
        public int ID;           //corresponds to the move id
        public bool PhaseThrough;  //if projectile does not destroy when collding with a creature
        public bool ApplyGravity;
        public float Delay;
        public bool Active;
        public bool FriendlyFire;
        public int LifeTime;
        public Creature Master;
        /// <summary>
        /// Horizontal offset in pixels: the spawn x is shifted left by this amount, and the sprite
        /// origin is shifted by half of it.
        /// </summary>
        private uint launchAdjust;

        //constructor
        public Projectile(Creature master0, Animation animation, int ID0, float x, float y, float speed0, float angle0, float damage0)
        {
            Speed = speed0;
            ID = ID0;
            Angle = angle0;
            Master = master0;
            launchAdjust = 15;

            gameobjType = GOType.projectile;

            Position = new Vector2((x - launchAdjust), y);     //init position
            // Angle is in degrees, and 0.0174533 is pi/180. Angle 0 with Speed 8 gives velocity
            // (8, 0), and angle 90 gives roughly (0, 8).
            Velocity = new Vector2((float)Math.Cos(Angle * 0.0174533f), (float)Math.Sin(Angle * 0.0174533f)) * Speed;    //init velocity based on speed
            t = 0; //init t

            // Counted down once per Update, so after 1000 updates Terminate is called on every
            // Update from then on.
            LifeTime = 1000; //long lifetime by default
            Delay = 0;
            Damage = damage0;
            Animator = new AnimationHandler();
            Active = true;
            
            Width = 48;
            Height = 25;

            Animator.SetAnimation(animation, true, true, 0, false);
            Animator.loopingCurrently = true;
            PhaseThrough = false;
            ApplyGravity = false;
            FriendlyFire = false;

            SetHitboxes();
        }

        //--------------------------------------------------------
        protected virtual void ProjectileMotion()
        {
            if (ApplyGravity)
            {
                // Gravity accumulates into the velocity each frame, which bends the path into an
                // arc.
                Velocity.Y += GameManager.GetGravity();
            }
            
            oldPosition = Position;
            Position += Velocity;
        }

        //--------------------------------------------------------

        protected virtual void ProcessProjectileCollisions()
        {
            // Animation-driven hitbox actions run before the contact checks each frame.
            attackProcessor.Process(Animator); //executes what is to be executed from animation hitboxes if any

            //make a list of all coll objects
            List<Creature> creaturesOnStage = new List<Creature>();
            // Only creatures, monsters and the player are candidates. Other Creature objects in
            // either list, including projectiles, are skipped.
            foreach (Creature c in RoomManager.instance.currentRoom.roomObjects.OfType<Creature>())
            {
                if (c.gameobjType == GOType.creature || c.gameobjType == GOType.monster || c.gameobjType == GOType.player)
                {
                    creaturesOnStage.Add(c);
                }
            }
            foreach (Creature c in RoomManager.instance.currentRoom.extraObjects.OfType<Creature>())
            {
                if (c.gameobjType == GOType.creature || c.gameobjType == GOType.monster || c.gameobjType == GOType.player)
                {
                    creaturesOnStage.Add(c);
                }
            }

            foreach (Creature c in creaturesOnStage)
            {
               // Targets must be alive, must be neither this projectile nor its Master, and must
               // have invisFrames below 1.
               if (c.stateGen == CreatureStateGen.alive && c != this && c != Master && c.invisFrames < 1)
                {
                    bool hit = false;
                    // Only this projectile's hitboxes tagged with Data 2 or 4 can deal damage, and
                    // each one is tested against every hitbox of the target.
                    foreach (Rect h in Hitboxes.FindAll((r) => r.Data == 2 || r.Data == 4))
                    {
                        foreach (Rect a in c.Hitboxes)
                        {
                            if (Collision.Between(h, a))
                            {
                                ParticlesHitEnemy();
                                hit = true;
                                // A parry counts only when the target faces the opposite way to
                                // the projectile and is in the parry state. The shot is then
                                // blocked without damage.
                                if (c.facingRight != facingRight && c.stateFight == CreatureStateFight.parry)  //check for parrying!
                                {
                                    c.BlockedAttack(false);
                                    Destroy(PhaseThrough);
                                }
                                else
                                {
                                    // A target named Boss blocks the shot when the touched hitbox
                                    // has Data 6. Otherwise the target takes Damage in the
                                    // projectile's facing direction.
                                    if (c.Name == "Boss" && a.Data == 6)
                                    {
                                        c.BlockedAttack(false);
                                    }
                                    else //there projectile actually hits player
                                    {
                                        c.TakeDamage(Damage, facingRight, AFlag.empty);
                                    }
                                    // Destroy(PhaseThrough) only removes a non-phasing projectile,
                                    // so a phasing one keeps flying and can hit further targets.
                                    Destroy(PhaseThrough);
                                }
                            }
                        }
                    }

                    //if no hitboxes, use worldcollider
                    if (!hit && Collision.Between(worldCollider, c.worldCollider))
                    {
                        ParticlesHitEnemy();
                        c.TakeDamage(Damage, facingRight, AFlag.empty);
                        Destroy(PhaseThrough);
                    }
                }
            }
            if (Hitboxes.Count > 0)
            {
                foreach (Rect h in Hitboxes)
                {
                    // Ground contact always destroys the projectile, because Destroy(false)
                    // ignores PhaseThrough.
                    if (Collision.CollisionWithGround(h, Vector2.Zero)) //when hits ground
                    {
                        Destroy(false);
                    }
                }
            }
        }

        /// <summary>
        /// Spawns the impact burst at the world collider's centre: five single-pixel emitters that
        /// each run for 15 frames with random red-to-orange colour, velocity, 90-degree-step
        /// rotation and scale, plus one explosion sprite emitter that runs for 10 frames.
        /// </summary>
        private void ParticlesHitEnemy()
        {
            Texture2D tex = ContentBank.instance.GetTexture("pixel");
            for (int i = 0; i < 5; i++)
            {
                ParticleSystem.Get().emitters.Add(new Emitter(tex, worldCollider.getCenter, 15, 1, 1, 1, true, 1, 0, 0, new Emission(e =>
                {
                    e.color = new Color(1f, RNG.GetF(0f, 0.66f), 0f, RNG.GetF(0.5f, 1f));
                    e.velocity = new Vector2(RNG.GetF(-5f, 5f), RNG.GetF(-5f, 5f));
                    e.maxAmount = 500;
                    e.life = 20;
                    e.fadeOut = 17;
                    e.rotation = RNG.GetI(0, 4) * 90;
                    e.scale = RNG.GetF(2f, 5f);
                    e.scaleOverLifeTime = true;
                    e.Fire();
                })));
            }
            tex = ContentBank.instance.GetTexture("explosion");
            ParticleSystem.Get().emitters.Add(new Emitter(tex, worldCollider.getCenter, 10, 123, 77, 4, false, 6, 0, 0, new Emission(e =>
            {
                e.maxAmount = 0;
                e.scale = RNG.GetF(0.4f, 0.6f);
                e.rotation = RNG.GetI(0, 4) * 90;
                e.maxAmount = 1;
                e.velocity = new Vector2(RNG.GetF(-1f, 1f), RNG.GetF(-1f, 1f));
                e.color = new Color(RNG.GetF(0.85f, 1f), RNG.GetF(0.85f, 1f), RNG.GetF(0.85f, 1f), RNG.GetF(0.5f, 0.8f));
                e.life = 30;
                e.fadeOut = 30;
                e.flip = !facingRight;
                e.Fire();
            })));
        }

        private void ParticlesHitWall(Vector2 shuntedPos)
        {
            // Spawns one wall-impact sprite emitter at the collider centre, flipped and offset
            // according to facing.
            Texture2D tex = ContentBank.instance.GetTexture("char_fireballhitwall");
            ParticleSystem.Get().emitters.Add(new Emitter(tex, worldCollider.getCenter, 10, 40, 54, 5, false, 6, 0, 0, new Emission(e =>
            {
                e.maxAmount = 0;
                e.life = 30;
                e.fadeOut = 30;
                e.flip = !facingRight;
                e.offSet = (facingRight) ? new Vector2(-17f, 16f) : new Vector2(13
                    , 16f);
                e.Fire();
            })));
        }

        protected virtual void Explode(bool HitWall)
        {
        }

        /// <summary>
        /// Runs only while Delay is positive. With Delay 3, the projectile stays put for three
        /// updates and moves on the fourth.
        /// </summary>
        protected virtual void ProcessDelay()
        {
            Delay--;
        }

        /// <summary>
        /// Does nothing when canGoTrough is true. Otherwise it marks the object for removal and
        /// clears Active, so Update stops moving it.
        /// </summary>
        public virtual void Destroy(bool canGoTrough)
        {
            if (!canGoTrough)
            {
                Remove = true;
                Active = false;
            }
        }
        public override void Terminate()
        {
        }


        //--------------------------------------------------------

        public override void Update()
        {
            if (Active)
            {
                // Facing follows the horizontal velocity, so a shot with X velocity 0 counts as
                // facing right.
                if (Velocity.X < 0) //backwards
                {
                    facingRight = false;
                }
                else
                {
                    facingRight = true;
                }

                if (Delay > 0)
                {
                    ProcessDelay();
                }

                else
                {
                    //velocity and position update
                    ProjectileMotion();

                    //update hitboxes
                    SetHitboxes();

                    //check for collisions with creatures and terrain
                    ProcessProjectileCollisions();

                    //animate
                    Animator.Animate();
                }
            }
            else
            {
                //animations:
                SetHitboxes();
                // An inactive projectile is held in place but keeps animating.
                Velocity = Vector2.Zero;

                Animator.Animate();
            }


            //count down lifetime
            if (LifeTime <= 0)
            {
                // LifeTime counts down even while Delay holds the projectile and after it becomes
                // inactive.
                Terminate();
            }
            else
            {
                LifeTime--;
            }

            t++;
        }

        //--------------------------------------------------------

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The texture comes from the animator each frame. Nothing is drawn while there is
            // none, but debug hitboxes still are.
            texture = Animator.GetTexture();
            if (texture != null)
            {
                SpriteEffects fx = SpriteEffects.None;
                if (!facingRight)
                {
                    fx = SpriteEffects.FlipHorizontally;
                }

                handleSpritePos();
                spriteBatch.Draw(texture, spritePosition, Animator.GetTextureRectangle(), drawColor, spriteRotation, spriteOrigin, spriteScale, fx, drawZ);
            }

            //draw hitboxes
            if (Debug.showCreatureColliders)
            {
                foreach (Rect p in Hitboxes)
                {
                    Debug.DrawBorder(spriteBatch, p, 1, Color.Aqua);
                }
            }
        }

        //--------------------------------------------------------

        private void handleSpritePos()
        {
            if (facingRight)
            {
                spritePosition = Position;
                // launchAdjust / 2 is integer division, so with 15 the origin moves by 7 pixels.
                // The facing-left branch negates the same X terms to mirror the origin.
                spriteOrigin = new Vector2(Animator.GetTextureRectangle().Width - Animator.GetOffset().X + launchAdjust / 2, 
                                           Animator.GetOffset().Y - Animator.GetTextureRectangle().Height);
            }
            else
            {
                spritePosition = Position;
                spriteOrigin = new Vector2(Animator.GetOffset().X - Animator.GetTextureRectangle().Width - launchAdjust / 2,
                                           Animator.GetOffset().Y - Animator.GetTextureRectangle().Height);
            }
        }
    }
}
