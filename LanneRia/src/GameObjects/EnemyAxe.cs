/*
 * A thrown axe that moves itself by adding Velocity to Position each tick, with gravity, and hurts
 * what it touches through one shared attack that keeps cycling its spin animation. The constructor
 * aims it at a target and calls Init, which loads the shared animation and attack once and starts
 * that attack. Update moves the axe, fades it out after 300 ticks and handles a player's axe being
 * collected or blocked. A perfect block calls TurnCoat, which sends the axe back on the player's
 * side, and DONOTREMOVE then shields it from that same block for four updates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Diagnostics;

namespace LanneRia.GameObjects
{
    public class EnemyAxe : Enemy
    {
        #region Variables
        /// <summary>
        /// Static, so every axe shares it; only the first Init loads it.
        /// </summary>
        private static Animation anim_idle;

        /// <summary>
        /// Built once in Init and shared by all axes, so changing a field changes every axe's hit.
        /// </summary>
        private static Attack atk;

        private Vector2 startVelocity;

        /// <summary>
        /// Set by TurnCoat. While true, Update clears the hit flag and any Remove request for four
        /// updates, and DONOTREMOVEFRAMES counts those updates.
        /// </summary>
        private bool DONOTREMOVE;
        private int DONOTREMOVEFRAMES;

        /// <summary>
        /// Red, green and blue parts of the afterimage tint Init sets at 0.4 alpha; SetTypeToPlayer
        /// swaps it for crimson.
        /// </summary>
        const float r = 0.6509804f;
        const float g = 0.99215686f;
        const float b = 0.3019608f;

        /// <summary>
        /// True only when SetTypeToPlayer gets ownedByPlayer = true. It turns on collection on
        /// touch, the drop-on-block path in Update and the extra damage in DealtDamageTo.
        /// </summary>
        private bool ThrownByPlayer;
        #endregion

        #region Init and Constructers 
        /// <summary>
        /// Tar is the aim point, and random is handed unchanged to FunctionDump.AnotherTrajectory.
        /// Pos is the axe's top-left corner.
        /// </summary>
        public EnemyAxe(Vector2 Pos, Vector2 Tar, float random)
        {
            this.Width = 20;
            this.Height = 20;

            oldPosition = Position = Pos;

            // The axe faces right when the target is at or right of its centre, Pos.X + 10 for
            // this 20-wide box. Its HP is 999.
            Init(Pos, 20, 20, 999f, Tar.X >= Position.X+10);
            drawColor = Color.White;

            startVelocity = Velocity = Vector2.Zero;

            // The launch velocity comes from the target and the axe's centre, Pos plus (10, 10).
            Velocity = FunctionDump.AnotherTrajectory(Tar, Pos + new Vector2(10f), random);

            // Update moves the axe itself, so base movement and collisions are turned off for it.
            dontUseMove = true;
            NoCollisions = true;
            forceUpdate = true;
            alwaysUpdateAI = true;
            drawColor = Color.White;

            ThrownByPlayer = false;

            AudioManager.PlaySound("AxeThrow1", RNG.GetF(0.6f, 0.7f), RNG.GetF(-0.15f, 0.15f), worldCollider.getCenter);
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1f, bool faceRight = true)
        {

            #region static effects

            // The first axe loads the animation and builds the attack; later axes reuse both.
            if (anim_idle == null)
                anim_idle = Animation.Load("axe.xml", "Content//Textures//Enemy//EnemyRanged//");

            if (atk == null)
            {
                atk = new Attack();
                atk.Anim = anim_idle;
                atk.Damage = 1f;
                atk.StunValue = 6;
                atk.PushOnFrame = 0;
                atk.EndBuffer = 0;
                atk.EnemyPush = Vector2.Zero;
                atk.SelfPushOnHit = Vector2.Zero;
                atk.AtkElement = AttackElement.Pierce;
                atk.FreezeFrame = 0;
                atk.InvicibilityFrames = 1;
                atk.Name = "axe";
                atk.ShakeDef = 4;
            }

            #endregion
            
            #region basic inits
            makeHitSound = true;
            bleeds = false; //disable blood
            hitSparks = false; //disable sparks
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;
            stateGen = CreatureStateGen.alive;
            
            Width = width;
            Height = height;
            Position = position;
            Name = "Axe";
            gameobjType = GOType.monster;
            HP = startingHP = hp;
            facingRight = faceRight;
            NoCollisions = true;
            startingPosition = Position;
            
            speed = 3f;
            Weight = 40f;

            #endregion

            drawHP = false;

            Grappleable = false;
            Position = position;
            SetHitboxes();
            deathvanishTime = 0;
            collisions.Reset();

            // The attack starts at once. Its animation is held in a subloop from tick 1 to
            // duration - 2 with a count of 9999999, then jumped to duration - 3 so the axe begins
            // inside that loop. With a 12-tick animation, the loop spans ticks 1 to 10 and
            // playback starts at 9.
            attackProcessor.InitiateAttack(atk, Animator);

            attackProcessor.QueueSubloop(1, atk.GetAnimation().GetDuration()-2, 9999999);
            attackProcessor.SkipTo(Animator, atk.GetAnimation().GetDuration() - 3);

            type = CreatureType.attack;

            drawZ = 0.6f;

            dontUseMove = true;

            // Clears the reflect guard so a new axe starts unprotected.
            DONOTREMOVE = false;
            DONOTREMOVEFRAMES = 0;

            doAfterImageEveryXFrame = 2;
            afterImageColor = new Color(r, g, b, 0.4f);

            UpdateAnimations();

            visionHeight = 1;
            visionLength = 1;
        }
        #endregion

        #region Update and Updates
        public override void Update()
        {
            // Sight, stun and push state are wiped every tick, so the axe never reacts to the
            // player or to being hit like a creature.
            canSeePlayer = canSeePlayerOld = false;
            canSeePlayerTimer = playerFollowTime = 0f;
            doAfterImage = true;
            Player = GameManager.GetPlayer();

            stun = hurt = 0;
            pushVector = constantPush = Vector2.Zero;

            // oldPosition and cleanPos keep the spot from before this tick's move.
            oldPosition = cleanPos = Position;

            Position += Velocity;

            // Gravity applies unless ignoreGravity is positive. TimeToDie and Collect set it to
            // 999 so a vanishing axe stops falling.
            if (ignoreGravity <= 0)
                Velocity.Y += GameManager.GetGravity();

            ProcessAttacks();

            UpdateAnimations();

            // Past 300 ticks the axe fades by 5 alpha per tick. From white's 255 it takes 50 ticks
            // to reach 5 and be removed. Setting t to 300 elsewhere starts this fade on the next
            // tick.
            if (t > 300)
            {
                drawColor.A -= 5;
                if (drawColor.A <= 5)
                    Remove = true;
            }

            // This runs after ProcessAttacks and the fade, so during the guard it cancels the
            // Remove set by the hit that was just blocked. The counter goes 1, 2, 3, 4 and the
            // guard drops on the fourth update.
            if (DONOTREMOVE)
            {
                attackProcessor.Hit = false;
                Remove = false;
                DONOTREMOVEFRAMES++;

                if (DONOTREMOVEFRAMES > 3)
                    DONOTREMOVE = false;
            }

            ProcessStates();
            if (stateGen == CreatureStateGen.dying)
                hurt = stun = 0;
            // Init sets deathvanishTime to 0, so a dead axe terminates on its first dead tick.
            if (stateGen == CreatureStateGen.dead)
            {
                hurt = stun = 0;
                deathvanishTime--;
                if (deathvanishTime <= 0)
                    Terminate();
            }
            
            // A swoosh plays once every 18 ticks while in flight.
            if (t % 18 == 0)
            {
                AudioManager.PlaySound("AxeSwoosh", RNG.GetF(0.4f, 0.5f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter);
            }

            // Waiting until t reaches 30 keeps an axe that still overlaps the player right after
            // the throw from being collected at once. Touching the player takes priority over
            // being blocked.
            if (ThrownByPlayer && t >= 30)
            {
                if (Colliders.Collision.Between(worldCollider,Player.worldCollider))
                {
                    Collect();
                }
                else if (attackProcessor.Blocked)
                {
                    // A blocked player axe drops an axe pickup at its centre, and t = 300 starts
                    // the fade next tick.
                    Remove = true;

                    t = 300;

                    Pickup.ThrowPickupItem(ItemEnum.Axe, worldCollider.getCenter, 0f);
                }
            }
            
            OutlineGlowing();

            UpdateCreature();
        }

        /// <summary>
        /// This only acts once the axe is on the player's side. A reflected axe just checks for an
        /// AxeKill. A thrown axe first deals 0.5 more damage, then checks for a SubKill. A kill
        /// never counts when the defender is an attack or a prop.
        /// </summary>
        public override void DealtDamageTo(Creature defender)
        {
            if (type == CreatureType.player)
            {
                if (!ThrownByPlayer)
                {
                    if (defender.HP <= 0 && defender.type != CreatureType.attack && defender.type != CreatureType.prop)
                        SteamManager.AchievementQueue.Add("AxeKill");
                }
                else
                {
                    defender.TakeDamage(0.5f, AttackElement.None, true);
                    if (defender.HP <= 0 && defender.type != CreatureType.attack && defender.type != CreatureType.prop)
                        SteamManager.AchievementQueue.Add("SubKill");
                }
            }
        }

        /// <summary>
        /// These empty overrides switch off the base collision checks and player sighting for the
        /// axe.
        /// </summary>
        protected override void CheckCollisions()
        {
        }

        protected override void CheckIfCanSeePlayer()
        {
        }

        #endregion

        /// <summary>
        /// Only a perfect block sends the axe back; an ordinary block does nothing here.
        /// </summary>
        public override void DefenderBlocked(bool perfect)
        {
            if (perfect)
            {
                TurnCoat();
            }
        }

        /// <summary>
        /// This moves the axe to the player's side for damage and kills. TurnCoat uses the default
        /// false, so a reflected axe can't be collected.
        /// </summary>
        public void SetTypeToPlayer(bool ownedByPlayer = false)
        {
            gameobjType = GOType.player;
            type = CreatureType.player;
            afterImageColor = new Color(Color.Crimson, 0.4f);
            ThrownByPlayer = ownedByPlayer;
        }

        #region Custom Methods
        /// <summary>
        /// One time in ten the reflected axe breaks: it is removed, the fade is started and an axe
        /// pickup is dropped. Otherwise it changes sides and flies back.
        /// </summary>
        public void TurnCoat()
        {
            if (RNG.OneChanceIn(10))
            {
                Remove = true;

                t = 300;

                Pickup.ThrowPickupItem(ItemEnum.Axe, worldCollider.getCenter, 0f);
                return;
            }

            SetTypeToPlayer();

            facingRight = !facingRight;
            // Clearing Hit and setting DONOTREMOVE stops the block that triggered this from also
            // ending the axe.
            attackProcessor.Hit = false;
            Remove = false;
            DONOTREMOVE = true;
            // Velocity is reversed, then X keeps 75 to 100 percent and Y 60 to 80 percent of the
            // reversed value, with Y capped at -2. For example, (4, 3) becomes X between -3 and -4
            // and Y between -1.8 and -2.4, and any Y above -2 is set to -2.
            Velocity.X *= -1;
            Velocity.Y *= -1;
            Velocity.X = RNG.GetF(Velocity.X*0.75f, Velocity.X);
            Velocity.Y = RNG.GetF(Velocity.Y * 0.6f, Velocity.Y*0.8f);
            if (Velocity.Y > -2f)
                Velocity.Y = -2f;
        }

        /// <summary>
        /// Any hit destroys the axe whatever its damage, because both overloads call TimeToDie and
        /// never touch HP.
        /// </summary>
        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
            TimeToDie();
        }

        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
            TimeToDie();
        }

        /// <summary>
        /// Removes the axe with a burst of RNG.GetF(40, 56) particles in its current afterimage
        /// tint and a hitspark turned by a multiple of 90 degrees.
        /// </summary>
        private void TimeToDie()
        {
            Remove = true;
            ignoreGravity = 999;
            FunctionDump.EmitPixelParticles(RNG.GetI(40, 56), worldCollider.getCenter, new Color(afterImageColor, 0.8f), 24, 32, -3f, 3f, -3f, 3f);
            Hitspark.CreateHitspark(0, worldCollider.getCenter, RNG.Coinflip(), true, 90*RNG.GetI(0,3));
        }

        /// <summary>
        /// The same particle burst as TimeToDie, then the player gets 2 stamina and one axe item
        /// back.
        /// </summary>
        private void Collect()
        {
            Remove = true;
            ignoreGravity = 999;
            FunctionDump.EmitPixelParticles(RNG.GetI(40, 56), worldCollider.getCenter, new Color(afterImageColor, 0.8f), 24, 32, -3f, 3f, -3f, 3f);
            GameManager.GetPlayer().ChangeStamina(2f);
            GameManager.GetPlayer().GiveItem(ItemEnum.Axe, 1);
        }

        public static void Poke() { } //call in InstantiateTextures before StaticHitbox.CreateHitbox(); for editor
        #endregion
    }
}
