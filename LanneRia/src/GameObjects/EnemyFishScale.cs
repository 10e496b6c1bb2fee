/*
 * Defines a path waypoint record and a falling scale projectile. The scale moves straight down 8
 * pixels each frame and carries one shared attack whose animation keeps looping. It vanishes with
 * a particle burst when that attack hits, when it touches ground, or when it takes any damage. A
 * perfect block turns it into a player-side attack facing the other way. For the next four updates
 * it then cancels the removal and hit flag that its own hit would otherwise cause.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LanneRia.Colliders;
using LanneRia.GameObjects;

namespace LanneRia.GameObjects
{
    /// <summary>
    /// Plain data for a path point: position, rotation, an optional new speed, per-axis
    /// interpolation flags and an interpolation weight.
    /// </summary>
    public struct Waypoint
    {
        public Vector2 Position;
        public float Rotation;

        // Only positive
        public float interpolationW;

        // Only if positive
        public float newSpeed;

        public WaypointType wpType;

        public bool interpolateX;
        public bool interpolateY;

        /// <summary>
        /// nSpeed defaults to -1, which under the rule on newSpeed means no speed change.
        /// </summary>
        public Waypoint(Vector2 pos, WaypointType wpT = WaypointType.NORMAL, float nSpeed = -1, float stopTime = 0, float rota = 0,
            bool interpX = true, bool interpY = false, float interpW = 0)
        {
            newSpeed = nSpeed;
            Position = pos;
            wpType = wpT;
            Rotation = rota;
            interpolationW = interpW;
            interpolateX = interpX;
            interpolateY = interpY;
        }
    }

    public class EnemyFishScale : Enemy
    {
        static Animation anim_idle;
        static Attack atk;

        /// <summary>
        /// Shared colour channels for the trail particles, the burst particles and the after-image.
        /// </summary>
        static float r = 165f / 255f;
        static float g = 44f / 255f;
        static float b = 44f / 255f;

        /// <summary>
        /// Set by a perfect block; while true, Update undoes removal for a few frames so the
        /// reflected scale survives any hit registered in them.
        /// </summary>
        bool DONOTREMOVE;
        int DONOTREMOVEFRAMES;

        public EnemyFishScale(Vector2 position, int width, int height, float hp = 999, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
            drawColor = Color.White;
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1, bool faceRight = true)
        {
            if (anim_idle == null)
                anim_idle = Animation.Load("fishscale_projectile.xml", "Content//Textures//Enemy//Ridgeboss//");
            // Built once and shared by every scale, so a change here affects all of them.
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
                atk.Name = "scale";
                atk.ShakeDef = 4;
            }
            makeHitSound = true;
            bleeds = false;
            hitSparks = false;
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;
            stateGen = CreatureStateGen.alive;
            Width = width;
            Height = height;
            Position = position;
            Name = "Scale";
            gameobjType = GOType.monster;
            HP = startingHP = hp;
            facingRight = faceRight;
            NoCollisions = true;
            startingPosition = Position;
            speed = 3f;
            Weight = 40f;
            drawHP = false;
            Velocity = Vector2.Zero;
            Grappleable = false;
            Position = position;
            SetHitboxes();
            deathvanishTime = 0;
            collisions.Reset();
            attackProcessor.InitiateAttack(atk, Animator);
            // Queues a sub-loop from frame 1 to two frames before the end of the attack animation,
            // with a very large third argument.
            attackProcessor.QueueSubloop(1, atk.GetAnimation().GetDuration() - 2, 9999999);
            type = CreatureType.attack;
            drawZ = 0.6f;
            dontUseMove = true;
            DONOTREMOVE = false;
            DONOTREMOVEFRAMES = 0;
            doAfterImageEveryXFrame = 2;
            afterImageColor = new Color(r, g, b, 0.4f);
        }

        public override void Update()
        {
            doAfterImage = false;
            Player = GameManager.GetPlayer();
            // Stun, hurt and push are cleared each frame so nothing alters the fixed fall.
            stun = hurt = 0;
            constantPush = pushVector = Vector2.Zero;
            Velocity = Vector2.UnitY * 8;
            Position += Velocity;
            cleanPos = oldPosition = Position;
            ProcessAttacks();

            // A landed attack takes priority; the ground test only runs when nothing was hit this
            // frame.
            if (attackProcessor.Hit)
            {
                DestroiPartikels();
                Remove = true;
            }
            else
            {
                var c = worldCollider;
				Vector2 h = Vector2.Zero;
				
                if (Collision.CollisionWithGround(c, h))
                {
                    // Pushed sideways out of the ground, to a side picked by facingRight, before
                    // the burst is emitted at that spot.
                    Position = Collision.ShuntToLeftOrRight(worldCollider, facingRight);
                    DedPartikels();
                    Remove = true;
                }
            }

            FunctionDump.EmitPixelParticles(5, worldCollider, 10, 15, r, r, g, g, b, b, 1f, 1f, 0, 0, -1, 1);

            // Counts 1 to 4 and ends once past 3, so four updates after a perfect block undo any
            // removal and hit flag set earlier in the same update.
            if (DONOTREMOVE)
            {
                attackProcessor.Hit = false;
                Remove = false;
                DONOTREMOVEFRAMES++;
                if (DONOTREMOVEFRAMES > 3)
                    DONOTREMOVE = false;
            }

            base.Update();
        }

        void DedPartikels()
        {
            // A 5×5 patch at the top corner on the facing side gets 50 particles, and 10 more are
            // spread over the whole collider.
            Rect a;
            if (facingRight)
                a = new Rect(worldCollider.getRight - 5, worldCollider.getTop, 5, 5);
            else
                a = new Rect(worldCollider.getLeft, worldCollider.getTop, 5, 5);
            FunctionDump.EmitPixelParticles(50, a, 20, 25, r, r, g, g, b, b, 1f, 1f, 0f, 0f, -1f, 1f);
            FunctionDump.EmitPixelParticles(10, worldCollider, 20, 25, r, r, g, g, b, b, 1f, 1f, 0f, 0f, -1f, 1f);
        }

        void DestroiPartikels()
        {
            // Uses wider spread arguments than the trail, for the burst when the scale is hit or
            // destroyed.
            FunctionDump.EmitPixelParticles(50, worldCollider, 20, 25, r, r, g, g, b, b, 1f, 1f, -3f, 3f, -2f, 2f);
        }

        public override void DealtDamageTo(Creature defender)
        {
            if (type == CreatureType.player)
            {
                float d = defender.HP;
            }
        }

        protected override void CheckCollisions()
        {
        }

        public override void DefenderBlocked(bool perfect)
        {
            // Only a perfect block reflects the scale; an ordinary block leaves it as it is.
            if (perfect)
            {
                // Become good
                gameobjType = GOType.player;
                type = CreatureType.player;
                facingRight = !facingRight;
                attackProcessor.Hit = false;
                Remove = false;
                DONOTREMOVE = true;
            }
        }

        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
            DestroiPartikels();
            Remove = true;
        }

        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
            DestroiPartikels();
            Remove = true;
        }

        public static void Poke()
        { }
    }
}
