/*
 * Drives a flying enemy that drifts sideways toward its facing side while bobbing on a sine wave,
 * with gravity, collision checks and vertical velocity handling switched off. Init loads two
 * shared variants once for all instances: each variant has an animation and a matching contact
 * attack. Init then picks one variant per instance by coin flip. Each Update moves the enemy, runs
 * base processing, and counts consecutive updates of overlap with the player's collider, starting
 * the looping contact attack once overlap persists. When contact is lost, the attack ends and the
 * same frame carries on. A lifetime countdown armed by Reset flags the enemy for removal while it
 * still has HP.
 */
using LanneRia.Colliders;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;


namespace LanneRia.GameObjects
{
    class EnemyBonehead : Enemy
    {
        /// <summary>
        /// Consecutive updates in which this enemy's collider overlapped the player's; any update
        /// without overlap puts it back to zero.
        /// </summary>
        private int touchtime;
        /// <summary>
        /// Static, so every instance shares the same loaded animations; Init loads each one only
        /// while it is still null.
        /// </summary>
        private static Animation anim_idle_variation1;
        private static Animation anim_idle_variation2;
        /// <summary>
        /// Lifetime countdown, decremented once per Update; Reset sets it to 1200, and the enemy is
        /// flagged for removal when it reaches zero while HP is above zero.
        /// </summary>
        public int TimeAlive;
        /// <summary>
        /// Scales the per-update vertical step in Movement; Init draws it from 1.25–1.75 and Reset
        /// from 0.5–1.5.
        /// </summary>
        private float sinMultiplier;

        /// <summary>
        /// Shared contact attacks; each uses its variant's idle animation as its attack animation,
        /// which is what lets Update swap between attack and idle while keeping the frame index.
        /// </summary>
        private static Attack atk_variation1;
        private static Attack atk_variation2;

        /// <summary>
        /// Selects which animation and attack pair this instance uses; Init overwrites it with a
        /// coin flip.
        /// </summary>
        public bool variation1 = true;
        public EnemyBonehead(Vector2 position, int width, int height, float hp, bool faceRight)
        {
            Init(position, width, height, hp, faceRight);
            // Random per-channel tint between 0.6 and 1, with alpha 0.9 to 1, so instances differ
            // slightly; Reset later replaces it with an opaque tint from 0.8 to 1.
            this.drawColor = new Color(RNG.GetF(0.6f, 1f), RNG.GetF(0.6f, 1f), RNG.GetF(0.6f, 1f), RNG.GetF(0.9f, 1f));
            // Runs after Init, so it overrides the random starting phase Init gave t; Reset
            // randomizes the phase again.
            t = 0;
            Player = GameManager.GetPlayer();
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1f, bool faceRight = true)
        {
            if (anim_idle_variation1 == null) anim_idle_variation1 = Animation.Load("enemySkullBlue.xml", "Content//Textures//Enemy//EnemyAir//");
            if (anim_idle_variation2 == null) anim_idle_variation2 = Animation.Load("enemySkullRed.xml", "Content//Textures//Enemy//EnemyAir//");

            if (atk_variation1 == null)
            {
                atk_variation1 = new Attack();
                atk_variation1.Anim = anim_idle_variation1;
                atk_variation1.Damage = 0.3f;
                atk_variation1.StunValue = 3;
                atk_variation1.PushOnFrame = 0;
                atk_variation1.EndBuffer = 0;
                atk_variation1.SelfPushOnHit = Vector2.Zero;
                atk_variation1.EnemyPush = Vector2.Zero;
                atk_variation1.CharPush = 0f;
                atk_variation1.AtkElement = AttackElement.Blunt;
                atk_variation1.FreezeFrame = 0;
                atk_variation1.InvicibilityFrames = 1;
                atk_variation1.Name = "EnemyBoneheadBlue";
                atk_variation1.ShakeDef = 1;
                atk_variation1.Multihit = new System.Collections.Generic.List<int>() { 5 };
            }

            if (atk_variation2 == null)
            {
                atk_variation2 = new Attack();
                atk_variation2.Anim = anim_idle_variation2;
                atk_variation2.Damage = 0.3f;
                atk_variation2.StunValue = 3;
                atk_variation2.PushOnFrame = 0;
                atk_variation2.EndBuffer = 0;
                atk_variation2.SelfPushOnHit = Vector2.Zero;
                atk_variation2.EnemyPush = Vector2.Zero;
                atk_variation2.CharPush = 0f;
                atk_variation2.AtkElement = AttackElement.Blunt;
                atk_variation2.FreezeFrame = 0;
                atk_variation2.InvicibilityFrames = 1;
                atk_variation2.Name = "EnemyBoneheadRed";
                atk_variation2.ShakeDef = 1;
                atk_variation2.Multihit = new System.Collections.Generic.List<int>() { 5 };
            }

            Grappleable = false;
            makeHitSound = true;
            bleeds = true;
            hitSparks = true;
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;

            stateGen = CreatureStateGen.alive;
            Width = width;
            Height = height;
            startingPosition = Position = position;
            Name = "EnemyBonehead";
            gameobjType = GOType.monster;
            type = CreatureType.attack;
            HP = startingHP = hp;
            startFacingRight = facingRight = faceRight;
            NoCollisions = true;

            speed = 1.5f;
            Weight = 40f;
            drawHP = false;

            Velocity = Vector2.Zero;
            Position = position;

            SetHitboxes();

            deathvanishTime = dvanishTimeMax = 35;
            collisions.Reset();
            variation1 = RNG.Coinflip();
            forceUpdate = true;
            dontUseMove = true;
            fieryDeath = true;
            fieryDeathFires = 3;
            // Random starting phase for the sine bob in Movement; the 0–359 value is cast because
            // t is unsigned.
            t = (uint)RNG.GetI(0, 360);
            collisions.Reset();
            noHitStop = true;

            minHurt = 30;

            touchtime = 0;

            // Starts the chosen variant's idle animation; Update keeps setting this same animation
            // on every update without player contact.
            Animator.SetAnimation(variation1 ? anim_idle_variation1 : anim_idle_variation2, true, true);

            sinMultiplier = RNG.GetF(1.25f, 1.75f);

            fixedGold = 0;
            rewardValue = 2;
        }

        void SetAttack()
        {
            // Update calls this on every overlapping update after the second, so returning while
            // an attack runs keeps it from restarting the attack each update.
            if (attackProcessor.Active) return;

            if (variation1)
            {
                attackProcessor.InitiateAttack(atk_variation1, Animator);
                // Both variants queue the same subloop call: 1 and the animation duration minus
                // one as the first two arguments, with a very large third.
                attackProcessor.QueueSubloop(1, atk_variation1.GetAnimation().GetDuration() - 1, 9999999);
            }
            else
            {
                attackProcessor.InitiateAttack(atk_variation2, Animator);
                attackProcessor.QueueSubloop(1, atk_variation2.GetAnimation().GetDuration() - 1, 9999999);
            }
        }

        public override void Reset()
        {
            // The attack is ended and the idle animation restored before base.Reset, so an enemy
            // reset mid-contact starts from its idle loop.
            attackProcessor.EndAttack(true);
            Animator.SetAnimation(variation1 ? anim_idle_variation1 : anim_idle_variation2, true, true);
            base.Reset();
            drawColor = new Color(RNG.GetF(0.8f, 1f), RNG.GetF(0.8f, 1f), RNG.GetF(0.8f, 1f), 1f);
            facingRight = startFacingRight;

            t = (uint)RNG.GetI(0, 360);
            sinMultiplier = RNG.GetF(0.5f, 1.5f);

            TimeAlive = 1200;
        }

        public override void Update()
        {
            // Being hurt or dead cancels any contact attack before movement and attack processing
            // run this update.
            if (hurt > 0 || HP <= 0)
            {
                attackProcessor.EndAttack(true);
            }

            ignoreCreatureJumpOn = true;
            ignoreCreaturePushVal = 3;
            Movement();

            // Push values are cleared after Movement and before attack processing.
            pushVector = constantPush = Vector2.Zero;

            ProcessAttacks();
            
            base.Update();
            cleanPos = oldPosition = Position;
            hurt--;
            stun--;

            // Example: overlap on three straight updates gives touchtime 1, 2, 3, and only on the
            // third does touchtime > 2 start the attack; one update apart resets the count.
            if (Collision.Between(worldCollider, Player.worldCollider))
            {
                ++touchtime;
                if (touchtime > 2) SetAttack();
            }
            else
            {
                touchtime = 0;

                if (attackProcessor.Active)
                {
                    // Both attacks use the idle animation, so passing the captured frame index
                    // back into SetAnimation continues from where the attack left off instead of
                    // snapping to the first frame.
                    int aframe = Animator.GetFrameIndex;
                    attackProcessor.EndAttack(true);
                    Animator.SetAnimation(variation1 ? anim_idle_variation1 : anim_idle_variation2, true, true, aframe);
                }
                else
                {
                    Animator.SetAnimation(variation1 ? anim_idle_variation1 : anim_idle_variation2, true);
                }
            }

            // Velocity is zeroed at the end of every update, so no velocity carries into the next
            // one.
            Velocity = pushVector = Vector2.Zero;

            TimeAlive--;
            if (HP > 0 && TimeAlive <= 0)
            {
                Remove = true;
            }
        }

        void Movement()
        {
            if (updatedThisFrame && HP > 0 && !GameManager.pause && !charLock)
            {
                // The step is sin(t/25) scaled by sinMultiplier, so one full bob spans about 157
                // steps of t (2π·25); with sinMultiplier 1.5 and t = 39, sin(1.56) ≈ 1 makes Y
                // grow by about 1.5.
                Position.Y += (float)Math.Sin(t / 25f) * sinMultiplier;
                // Drifts by speed (1.5) per update toward the facing side; nothing in this class
                // turns it around.
                Position.X += facingRight ? speed : -speed;
            }
        }

        /// <summary>
        /// These empty overrides make the base gravity, collision-check and vertical-velocity steps
        /// do nothing for this enemy.
        /// </summary>
        protected override void MoveGravity() { }
        protected override void CheckCollisions() { }
        protected override void SetVelocityY() { }

        public static void Poke() { }

        public override void TookHit(bool dmg = false)
        {
            base.TookHit(dmg);
            // Thirty hurt updates; while hurt stays positive, Update keeps ending the attack and
            // decrements hurt once per update.
            hurt = 30;
            attackProcessor.EndAttack(true);
        }
    }
}
