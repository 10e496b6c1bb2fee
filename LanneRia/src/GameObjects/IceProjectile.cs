/*
 * Runs an ice projectile as a creature in the enemy hierarchy. The constructor calls Init, which
 * loads the shared animation and Attack on first use, configures the creature and starts the
 * attack with its animation held in a loop between frames 1 and 2. The constructor then spawns a
 * cast particle effect. Update waits 16 ticks, and Draw hides the projectile during that time.
 * After the wait it drifts diagonally downward, speeding up, until a collision, a timeout, a
 * landed hit or incoming damage calls IceBreaker. IceBreaker releases the loop so the rest of the
 * animation plays, and the object is removed when that animation ends.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace LanneRia.GameObjects
{
    public class IceProjectile : Enemy
    {
        /// <summary>
        /// Static, so all instances share one animation and one Attack; the first Init builds both
        /// and later calls reuse them.
        /// </summary>
        private static Animation anim_idle;
        private float accel;
        /// <summary>
        /// Counts the first 16 ticks, during which Update returns early and Draw draws nothing,
        /// leaving the cast effect on screen alone.
        /// </summary>
        private int t2;
        private static Attack atk;
        public IceProjectile(Vector2 position, int width, int height, float hp = 999, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
            this.drawColor = Color.White;

            //cast effect
            Texture2D txt = ContentBank.instance.GetTexture("icecast");
            // Placed after Init has set Position and the hitboxes, so worldCollider's center
            // reflects the given position.
            ParticleSystem.Get().emitters.Add(new Emitter(txt, worldCollider.getCenter - new Vector2(8,0), 10, 31, 31, 5, false, 6, 0, 0, 
                new Emission(
                    delegate(Emission obj)
                    {
                        // A single stationary burst with no velocity and 40 frames of life, fired
                        // immediately.
                        obj.velocity = Vector2.Zero;
                        obj.maxAmount = 0;
                        obj.life = 40;
                        obj.flip = false;
                        obj.offSet = Vector2.Zero;
                        obj.Fire();
                        return;
                    }
                    )));
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1, bool faceRight = true)
        {
            immunity.Add(AttackElement.Ice);

            //atk
            if(anim_idle == null) anim_idle = Animation.Load("iceprojectile.xml","Content//Textures//Enemy//");    // load animation file

            if (atk == null)
            {
                atk = new Attack();
                atk.Anim = anim_idle;
                atk.Damage = 0.66f;
                atk.StunValue = 6;
                atk.PushOnFrame = 0;
                atk.EndBuffer = 0;
                atk.EnemyPush = Vector2.Zero;
                atk.SelfPushOnHit = Vector2.Zero;
                atk.AtkElement = AttackElement.Ice;
                atk.FreezeFrame = 0;
                atk.InvicibilityFrames = 1;
                atk.Name = "iceprojectile";
                atk.ShakeDef = 4;
                atk.AFlags = AFlag.friendlyfire;
            }
            
            
            t2 = 0;
            makeHitSound = false;
            bleeds = false;
            hitSparks = false;
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;
            this.stateGen = CreatureStateGen.alive;

            Width = width;				// set width
			Height = height;			// set height
			Position = position;		// set location
            Name = "IceIceBaby";

            //flying enemy is projectile
            gameobjType = GOType.monster;

            HP = startingHP = hp;  // set maximum hp
			facingRight = faceRight;	// set what way it's facing
			NoCollisions = true;
            startingPosition = Position;
            speed = 5.0f;
            Weight = 40.0f;
            drawHP = false;
            Velocity = Vector2.Zero;
            Grappleable = false;
            Position = position;
            this.SetHitboxes();
            deathvanishTime = 0;
            collisions.Reset();

            //atk init here
            this.attackProcessor.InitiateAttack(atk, Animator, 0);
            // Holds the attack animation in a loop that starts two ticks after frame 1 and ends
            // one tick before frame 2, for up to 50000 ticks; IceBreaker clears subloop so the
            // animation can continue into its later frames.
            this.attackProcessor.QueueSubloop(anim_idle.GetTimeToFrame(1) + 2, anim_idle.GetTimeToFrame(2) - 1, 50000); //hold projectile on this frame until ice projectile hits something
            this.accel = 0;

            type = CreatureType.attack;
            AudioManager.PlaySound("IceSpawn", RNG.GetF(0.9f, 1.0f), RNG.GetF(-0.1f, 0.1f));
        }

        public override void Update()
        {
            this.Player = GameManager.GetPlayer();
            ignoreGravity = 100; //permanantely ignore gravity

            //delay for particle effect
            if(t2 < 16)
            {
                t2++;
                return;
            }

            //immune to anything that affects velocity
            stun = hurt = 0;
            // Zeroing stun, hurt and both push values on every tick keeps hits and pushes from
            // changing the projectile's path.
            pushVector = constantPush = Vector2.Zero;

            //add a litte accel
            if(t > 30 && accel < speed) accel+= 0.0075f;

            //movevelo
            Velocity.X = facingRight ? 3 * accel : -3 * accel;
            // Once the inherited counter t passes 30, accel rises by 0.0075 per tick until it
            // reaches speed (5), about 667 ticks of growth. Both axes use 3 × accel, so at accel 1
            // the projectile moves 3 units sideways and 3 units down per tick.
            Velocity.Y = accel * 3; //slowly sink down until ice dies

            Position += Velocity;

            CheckCollisions();
            ProcessAttacks();

            //end life
            if(t >= 900 || collisions.airTime <= 0 || collisions.onCeiling || collisions.onRight || collisions.onLeft || collisions.onSlope || attackProcessor.Hit)
            {
                // Any of the conditions above breaks the ice; because IceBreaker acts only while
                // subloop is set, calls on later ticks do nothing.
                this.IceBreaker();
            }

            //remove when anim ends
            if (attackProcessor.frames >= attackProcessor.GetAnimation().GetDuration())
            {
                // Once the loop is released, the frame count runs on to the animation's duration,
                // and the projectile is removed at that point.
                Remove = true;
            }

            //base
            base.Update();
        }

        private void IceBreaker()
        {
            //break ice from hitting something
            if(this.stateGen == CreatureStateGen.alive && attackProcessor.subloop)
            {
                // The subloop check means the sound, the frame jump and the hitbox clearing happen
                // on the first call only.
                AudioManager.PlaySound("IceBreak", RNG.GetF(0.9f, 1.0f), RNG.GetF(-0.1f, 0.1f));
                attackProcessor.subloop = false;
                // Jumps past frame 2 into the breaking frames and clears the hitboxes, so the
                // breaking ice can no longer hit anything.
                attackProcessor.setFrames = anim_idle.GetTimeToFrame(2) + 1;
                Hitboxes.Clear();
            }
        }

        /// <summary>
        /// Damage never lowers HP here; any incoming attack or raw damage only breaks the ice.
        /// </summary>
        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
            this.IceBreaker();
        }
        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
            this.IceBreaker();
        }

        public static void Poke()
        {

        }

		public override void Draw(SpriteBatch spriteBatch)
        {
            // Stays invisible during the same 16-tick delay that Update waits out.
            if (t2 < 16) return;
            base.Draw(spriteBatch);
        }

        //when this projectile kills a creature, queue the Steam achievement
        public override void DealtDamageTo(Creature defender)
        {
            // Counts as a kill only when the defender's HP is at or below zero and the defender is
            // not the player, another attack or a prop.
            if (defender.type != CreatureType.player && defender.HP <= 0 && defender.type != CreatureType.attack && defender.type != CreatureType.prop)
            {
                SteamManager.AchievementQueue.Add("MageKill");
            }
        }
    }
}
