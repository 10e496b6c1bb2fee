/*
 * Defines a stationary practice enemy that only takes hits belonging to DreamDojo.AttackToLearn.
 * Init gives it no reward, zero speed and attack distance, a weight of 999 and very large action
 * and attack timers. Update runs a reduced creature loop: state processing, an HP-bar fade driven
 * by player distance, gravity, animation, and a death countdown before Terminate. Both TakeDamage
 * overloads filter hits before passing them on to Enemy.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia.GameObjects
{
    class TrainingDummy : Enemy
    {
        public TrainingDummy(Vector2 position, int width, int height, float hp = 5, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
        }
        public override void Init(Vector2 position, int width, int height, float hp = 1f, bool faceRight = true)
        {
            Name = "Training Dummy";
            Position = startingPosition = position;
            Width = width;
            Height = height;
            HP = startingHP = hp;
            drawHP = true;

            collisions.Reset();

            // Facing is random, and the result is also stored as the start facing.
            facingRight = RNG.Coinflip();

            startFacingRight = facingRight;

            attackDistance = 0f; speed = 0f; Weight = 999f;

            drawColor = Color.White;

            rewardValue = 0;
            fixedGold = 0;
            playerFollowTime = 0f;

            timeBetweenActionsTimer = 99999;
            timeBetweenActions = 999999;

            timeBetweenAttacksTimer = 99999;
            timeBetweenAttacks = 999999;

            stunThreshold = stunCap = 0;

            string animLoc = "Content//Textures//Enemy//";

            // Only an idle animation is loaded; HandleAnimStates applies it while the dummy is
            // alive and no attack is active.
            Animator.AnimationCache.Add("idle", Animation.Load("TrainingDummy.xml", animLoc));

            deathvanishTime = dvanishTimeMax = 35;

            fieryDeath = true;

            gameobjType = GOType.monster;
            type = CreatureType.trainingdummy;

            this.Player = GameManager.GetPlayer();

            dontUseMove = true;

            ignoreCreatureJumpOn = true;

            ignoreCreaturePushing = true;
            ignoreCreaturePushVal = 3;
        }

        public override void Update()
        {
            // The ignore flags are set again every frame so they keep their Init values even if
            // changed in between.
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;
            ignoreCreaturePushVal = 3;

            ProcessStates();
            // The HP bar fades in by 3 per frame while the player is within Width * 2 or 120
            // units, and out by 1 otherwise. Above hpFadeMax it only falls while the player is
            // beyond Width * 2. With Width 40 and the player 100 away, it rises below the cap and
            // falls above it, hovering near hpFadeMax.
            if (hpFade <= hpFadeMax)
            {
                if (distToPlayer <= Width * 2 || distToPlayer <= 120f)
                    hpFade += 3f;
                else if (distToPlayer > Width * 2)
                {
                    if (hpFade > 0)
                        hpFade -= 1f;
                }
            }
            else if (distToPlayer > Width * 2)
            {
                if (hpFade > 0)
                    hpFade -= 1f;
            }


            if (alwaysUpdateAI || (hurt <= 0 && stun <= 0 && !SuspendMovementAndAttacks && stateGen == CreatureStateGen.alive))
                UpdateAI();

            // Horizontal intent is cleared and StopMoving runs before Move, so Move runs with no
            // horizontal input.
            horizMove = HorizMove.none;

            StopMoving();

            Move();

            // While ignoreGravity is positive, vertical velocity is held at 0 and the counter
            // drops by 1 per frame.
            if (ignoreGravity <= 0)
                MoveGravity();
            else
            {
                Velocity.Y = 0f;
                ignoreGravity--;
            }

            HandleAnimStates();

            if (stateGen == CreatureStateGen.dying)
            {
                hurt = stun = 0;
            }

            // Once dead, the body remains for deathvanishTime frames, 35 from Init, before
            // Terminate.
            if (stateGen == CreatureStateGen.dead)
            {
                hurt = stun = 0;

                deathvanishTime -= 1;
                if (deathvanishTime <= 0)
                {
                    Terminate();
                }
            }

            UpdateAnimations();

            UpdateCreature();
        }

        protected override void UpdateAI() { }
        protected override void CheckAttacks()
        {
            ProcessAttacks();
        }
        protected override void CheckMovelist(out Attack preparedAttack)
        {
            preparedAttack = null;
        }

        protected override void HandleAnimStates()
        {
            if (!attackProcessor.Active)
            {
                if (stateGen == CreatureStateGen.alive)
                { 
                    Animator.SetAnimation(Animator.AnimationCache["idle"], true, false, 0, false);
                }
            }
        }

        /// <summary>
        /// A hit counts when it is the attack being learned or one of its follow-ups. These are the
        /// flying spear for spearThrow, later combo hits for lightAttack and heavyAttack, the
        /// second air hit for lightAir, and, for shunGoku, any hit while grappled. Every other hit
        /// is dropped without reaching Enemy.TakeDamage.
        /// </summary>
        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
            bool result = false;
            result = atk == DreamDojo.AttackToLearn;
            if (!result)
            {
                if (DreamDojo.AttackToLearn == GameManager.GetPlayer().spearThrow)
                    result = atk == Spear.spearFlying;
                else if (DreamDojo.AttackToLearn == GameManager.GetPlayer().lightAttack)
                    result = atk == GameManager.GetPlayer().lightAttack2 || atk == GameManager.GetPlayer().lightAttack3;
                else if (DreamDojo.AttackToLearn == GameManager.GetPlayer().lightAir)
                    result = atk == GameManager.GetPlayer().lightAir2;
                else if (DreamDojo.AttackToLearn == GameManager.GetPlayer().heavyAttack)
                    result = atk == GameManager.GetPlayer().heavyAttack2 || atk == GameManager.GetPlayer().heavyAttack3;
                else if (DreamDojo.AttackToLearn == GameManager.GetPlayer().shunGoku)
                {
                    if (attackProcessor.Grappled)
                        result = true;
                }
            }

            if (result)
                base.TakeDamage(atk, right, flags);
        }
        /// <summary>
        /// Plain damage amounts only land while the dummy is grappled.
        /// </summary>
        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
            if(attackProcessor.Grappled)
                base.TakeDamage(damage, right, flags);
        }

        public static void Poke()
        {
        }
    }
}
