/*
 * Runs a larger fire explosion as an Enemy of attack type, following the same single-attack
 * pattern as the smaller fire object. Init loads the shared animation and Attack once, starts the
 * attack and clears IsMine. A spawner may then call SkipTo to jump into the animation and mark the
 * explosion as a mine. Update holds the object still, plays one of two sounds depending on IsMine,
 * and removes it when the attack finishes. Only explosions that are not mines can queue the kill
 * achievement.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    public class FireExplosion : Enemy
    {
        static Animation anim_idle;

        static Attack atk;

        /// <summary>
        /// Init sets this to false. It only becomes true through SkipTo, so SkipTo has to be called
        /// after construction.
        /// </summary>
        bool IsMine;

        public FireExplosion(Vector2 position, int width, int height, float hp = 999, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
            drawColor = Color.White;
        }

        //set the main attributes of the Enemy
        public override void Init(
            Vector2 position, int width, int height, float hp = 1,
            bool faceRight = true)
        {
            if (anim_idle == null)
            {
                anim_idle = Animation.Load("flameexplosion.xml",
                    "Content//Textures//Enemy//");
            }
            if (atk == null)
            {
                atk = new Attack();
                atk.Anim = anim_idle;
                atk.Damage = 2f;
                atk.StunValue = 6;
                atk.PushOnFrame = 0;
                atk.EndBuffer = 0;
                atk.EnemyPush = new Vector2(2.5f, -5f);
                atk.MakeEnemyFly = true;
                atk.SelfPushOnHit = Vector2.Zero;
                atk.AFlags = AFlag.unblockable | AFlag.uninterruptable | AFlag.friendlyfire;
                atk.AtkElement = AttackElement.Fire;
                atk.FreezeFrame = 0;
                atk.InvicibilityFrames = 1;
                atk.Name = "flameexplosion";
                atk.ShakeDef = 4;
            }

            // Its own attack carries the friendlyfire flag, and this keeps such attacks from
            // damaging it.
            invulnerableToFriendlyFire = true;

            Grappleable = false;

            makeHitSound = true;
            bleeds = false;
            hitSparks = false;
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;

            //basic settings
            stateGen = CreatureStateGen.alive;
            Width = width;
            Height = height;
            Position = position;
            Name = "Explosion";
            gameobjType = GOType.monster;
            HP = startingHP = hp;
            facingRight = faceRight;
            NoCollisions = true;
            startingPosition = Position;
            speed = 0.6f;
            Weight = 40f;
            drawHP = false;
            Velocity = Vector2.Zero;
            Position = position;
            SetHitboxes();
            deathvanishTime = 0;
            collisions.Reset();

            attackProcessor.InitiateAttack(atk, Animator);

            type = CreatureType.attack;

            IsMine = false;
        }

        /// <summary>
        /// Converts an animation frame index into a tick count with GetTimeToFrame and skips the
        /// attack processor there. If the attack is no longer active, only the flag changes.
        /// </summary>
        public void SkipTo(int index, bool isMine=true)
        {
            IsMine = isMine;
            if (attackProcessor.Active)
            {
                attackProcessor.SkipTo(Animator, attackProcessor.attack.Anim.GetTimeToFrame(index));
            }
        }

        public override void DealtDamageTo(Creature defender)
        {
            // Mine explosions never queue the achievement. Other explosions queue it for a
            // non-player, non-attack, non-prop victim at zero HP or below.
            if (!IsMine && defender.type != CreatureType.player && defender.HP <= 0 && defender.type != CreatureType.attack && defender.type != CreatureType.prop)
            {
                SteamManager.AchievementQueue.Add("MageKill");
            }
        }

        //main loop
        public override void Update()
        {
            if (GameManager.pause || GameManager.GameState != GameStatus.game)
            {
                return;
            }
            Player = GameManager.GetPlayer();

            stun = hurt = 0;
            invisFrames = 3;
            Velocity = pushVector = constantPush = Vector2.Zero;

            base.Move();
            CheckCollisions();
            this.ProcessAttacks();

            // Mines play their sound only on the exact tick of frame 16. An unmarked explosion
            // plays the bigger sound on attack frame 2.
            if (IsMine && attackProcessor.frames == Animator.currentAnim.GetTimeToFrame(16))
            {
                AudioManager.PlaySound("Explosion2", RNG.GetF(0.8f, 0.9f), RNG.GetF(-0.15f, 0.15f), 0f, false);
            }
            else if (!IsMine && attackProcessor.frames == 2)
            {
                AudioManager.PlaySound("BigExplosion", RNG.GetF(0.5f, 0.6f), RNG.GetF(-0.15f, 0.15f), 0f, true);
            }

            // Removes the explosion when its attack stops or reaches the end of its animation.
            if (!attackProcessor.Active || attackProcessor.frames >= attackProcessor.GetAnimation().GetDuration())
            {
                Remove = true;
            }
            base.Update();
        }

        /// <summary>
        /// Both damage overloads are empty, so the explosion cannot be hurt.
        /// </summary>
        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
        }

        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
        }

        public static void Poke()
        {
        }
    }
}
