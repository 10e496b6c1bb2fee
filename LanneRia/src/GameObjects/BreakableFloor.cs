/*
 * A floor tile that breaks only under the player's ground pound or upper smash, then vanishes. It
 * never moves and clears its own hurt, stun and invulnerability every tick, so ordinary hits leave
 * no trace. A qualifying hit in TakeDamage sets HP to 0, starts a three-tick countdown for the
 * shard particles, sets the vanish timer and calls Die, which switches to the smash animation.
 * Update then counts both timers down, turns off doCollision and flags the object for removal when
 * the vanish timer runs out. Reset restores the intact state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    class BreakableFloor : Enemy
    {

        /// <summary>
        /// Ticks until the shard burst. -1 means idle, because Update fires the burst only when a
        /// decrement lands exactly on 0.
        /// </summary>
        int particlesIn;
        /// <summary>
        /// Public flag, cleared on every tick while the floor is broken and set back by Reset.
        /// </summary>
        public bool doCollision = true;
        public BreakableFloor(Vector2 position, int width, int height)
        {
            // The position is shifted one pixel right, and Draw shifts the sprite one pixel back
            // left.
            position.X++;
            Position = position;
            Width = width;
            Height = height;
            HP = startingHP = 1;
            // startingPosition keeps the shifted value, so Reset returns the floor to the same
            // spot.
            startingPosition = position;
            visionLength = 1;
            Animator.AnimationCache.Add("breakable", Animation.Load("breakable.xml", "Content//Textures//Objects//"));
            Animator.AnimationCache.Add("breakablesmash", Animation.Load("breakablesmash.xml", "Content//Textures//Objects//"));

            Animator.SetAnimation("breakable", true, true);
            Animator.Animate();

            gameobjType = GOType.monster;
            type = CreatureType.prop;
            Name = "BreakableFloor";
            Weight = 999.00f;
            bleeds = false;
            hitSparks = false;
            makeHitSound = false;
            ignoreCreaturePushing = true;
            Player = GameManager.GetPlayer();
            Grappleable = false;
            doCollision = true;

            // Starting at -1 keeps the shard countdown from reaching 0 until TakeDamage sets it to
            // 3.
            particlesIn = -1;

            DontGetShakeFromAttack = true;
        }

        public override void Update()
        {
            // Cleared every tick, so hits never leave the floor shaking, stunned or invulnerable.
            shakeval = hurt = stun = invisFrames = 0;
            if (HP <= 0)
            {
                // Starting from 3 the count reads 2, 1, 0, so the shards appear on the third
                // broken tick; starting from -1 it only goes further negative.
                particlesIn--;
                if (particlesIn == 0)
                {
                    Particles();
                }
                deathvanishTime--;
                doCollision = false;
            }
            else
            {
                // While the floor is intact the idle animation is applied again every tick.
                Animator.SetAnimation("breakable", true, false);
            }
            Animator.Animate();
            
            Velocity = Vector2.Zero;
            // Once the vanish timer set at breaking runs out, the object is flagged for removal.
            if (deathvanishTime <= 0)
            {
                Remove = true;
            }
            SetHitboxes();

            drawZ = 0;
        }

        /// <summary>
        /// Add the cool particle effect.
        /// </summary>
        void Particles()
        {

            // Shards start from the sprite's top-left (position minus origin), lowered by half the
            // origin's height.
            Vector2 basePos = spritePosition - spriteOrigin;
            basePos.Y += spriteOrigin.Y / 2;

            // Each rect is a shard's source region in the breakage texture. Its top-left also
            // serves as the shard's offset from basePos, so each shard starts where it sits in the
            // sprite.
            Rectangle piece1 = new Rectangle(4, 1, 4, 4);
            Rectangle piece2 = new Rectangle(2, 6, 7, 5);
            Rectangle piece3 = new Rectangle(1, 12, 6, 6);

            Rectangle piece4 = new Rectangle(10, 1, 4, 5);
            Rectangle piece5 = new Rectangle(9, 7, 7, 9);
            Rectangle piece6 = new Rectangle(17, 3, 9, 9);
            Rectangle piece7 = new Rectangle(17, 13, 6, 5);

            Rectangle piece8 = new Rectangle(27, 1, 9, 5);
            Rectangle piece9 = new Rectangle(28, 7, 8, 5);
            Rectangle piece10 = new Rectangle(24, 13, 6, 5);
            Rectangle piece11 = new Rectangle(31, 13, 7, 5);

            Rectangle piece12 = new Rectangle(38, 1, 10, 6);
            Rectangle piece13 = new Rectangle(39, 8, 9, 10);
            Rectangle piece14 = new Rectangle(49, 5, 4, 4);
            Rectangle piece15 = new Rectangle(55, 1, 9, 6);
            Rectangle piece16 = new Rectangle(54, 8, 10, 10);

            Texture2D breakable = ContentBank.instance.GetTexture("breakablebreak");

            // Velocities fan out by source column: the leftmost shards lean left, those from x 38
            // on always move right, and every Y speed lies between -4 and 0. E.g. piece1 spawns at
            // basePos + (4, 1) with an X speed between -3 and -1.
            SimpleParticleSystem.CreateSimpleParticle(breakable, Color.White, basePos + new Vector2(piece1.X, piece1.Y), new Vector2(RNG.GetF(-3f, -1f), RNG.GetF(-4f, -2f)), 60, 40, SpriteEffects.None, true, piece1);
            SimpleParticleSystem.CreateSimpleParticle(breakable, Color.White, basePos + new Vector2(piece2.X, piece2.Y), new Vector2(RNG.GetF(-3f, -1f), RNG.GetF(-3f, -1f)), 60, 40, SpriteEffects.None, true, piece2);
            SimpleParticleSystem.CreateSimpleParticle(breakable, Color.White, basePos + new Vector2(piece3.X, piece3.Y), new Vector2(RNG.GetF(-2f, +1f), RNG.GetF(-2f, +0f)), 60, 40, SpriteEffects.None, true, piece3);
            SimpleParticleSystem.CreateSimpleParticle(breakable, Color.White, basePos + new Vector2(piece4.X, piece4.Y), new Vector2(RNG.GetF(-3f, -1f), RNG.GetF(-4f, -2f)), 60, 40, SpriteEffects.None, true, piece4);
            SimpleParticleSystem.CreateSimpleParticle(breakable, Color.White, basePos + new Vector2(piece5.X, piece5.Y), new Vector2(RNG.GetF(-2f, +1f), RNG.GetF(-3f, -1f)), 60, 40, SpriteEffects.None, true, piece5);
            SimpleParticleSystem.CreateSimpleParticle(breakable, Color.White, basePos + new Vector2(piece6.X, piece6.Y), new Vector2(RNG.GetF(-2f, -1f), RNG.GetF(-3f, -1f)), 60, 40, SpriteEffects.None, true, piece6);
            SimpleParticleSystem.CreateSimpleParticle(breakable, Color.White, basePos + new Vector2(piece7.X, piece7.Y), new Vector2(RNG.GetF(-1f, +1f), RNG.GetF(-2f, +0f)), 60, 40, SpriteEffects.None, true, piece7);
            SimpleParticleSystem.CreateSimpleParticle(breakable, Color.White, basePos + new Vector2(piece8.X, piece8.Y), new Vector2(RNG.GetF(-2f, +2f), RNG.GetF(-4f, -2f)), 60, 40, SpriteEffects.None, true, piece8);
            SimpleParticleSystem.CreateSimpleParticle(breakable, Color.White, basePos + new Vector2(piece9.X, piece9.Y), new Vector2(RNG.GetF(-2f, +2f), RNG.GetF(-3f, -1f)), 60, 40, SpriteEffects.None, true, piece9);
            SimpleParticleSystem.CreateSimpleParticle(breakable, Color.White, basePos + new Vector2(piece10.X, piece10.Y), new Vector2(RNG.GetF(-2f, +2f), RNG.GetF(-2f, +0f)), 60, 40, SpriteEffects.None, true, piece10);
            SimpleParticleSystem.CreateSimpleParticle(breakable, Color.White, basePos + new Vector2(piece11.X, piece11.Y), new Vector2(RNG.GetF(-2f, +2f), RNG.GetF(-2f, +0f)), 60, 40, SpriteEffects.None, true, piece11);
            SimpleParticleSystem.CreateSimpleParticle(breakable, Color.White, basePos + new Vector2(piece12.X, piece12.Y), new Vector2(RNG.GetF(+1f, +3f), RNG.GetF(-3f, -1f)), 60, 40, SpriteEffects.None, true, piece12);
            SimpleParticleSystem.CreateSimpleParticle(breakable, Color.White, basePos + new Vector2(piece13.X, piece13.Y), new Vector2(RNG.GetF(+1f, +2f), RNG.GetF(-2f, -0.5f)), 60, 40, SpriteEffects.None, true, piece13);
            SimpleParticleSystem.CreateSimpleParticle(breakable, Color.White, basePos + new Vector2(piece14.X, piece14.Y), new Vector2(RNG.GetF(+2f, +3f), RNG.GetF(-4f, -2f)), 60, 40, SpriteEffects.None, true, piece14);
            SimpleParticleSystem.CreateSimpleParticle(breakable, Color.White, basePos + new Vector2(piece15.X, piece15.Y), new Vector2(RNG.GetF(+1f, +3f), RNG.GetF(-3f, -1f)), 60, 40, SpriteEffects.None, true, piece15);
            SimpleParticleSystem.CreateSimpleParticle(breakable, Color.White, basePos + new Vector2(piece16.X, piece16.Y), new Vector2(RNG.GetF(+1f, +3f), RNG.GetF(-2f, -0.5f)), 60, 40, SpriteEffects.None, true, piece16);
        }
        /// <summary>
        /// Reset the object.
        /// </summary>
        public override void Reset()
        {
            // Restores everything a break changes, including a 190-tick vanish timer and the idle
            // particle countdown.
            stateGen = CreatureStateGen.alive;
            HP = startingHP;
            Remove = false;
            Position = startingPosition;
            deathvanishTime = dvanishTimeMax = 190;
            if (Animator.AnimationCache.ContainsKey("breakable"))
            {
                Animator.SetAnimation("breakable", true, true);
            }
            doCollision = true;
            
            particlesIn = -1;
            
            t = 0;
            invisFrames = 0;
            Player = GameManager.GetPlayer();
        }
        /// <summary>
        /// When the breakable floor dies.
        /// </summary>
        public override void Die()
        {
            // Die leaves HP alone; it only picks dead or dying through CheckIfFinallyDead, then
            // starts the smash animation.
            if (CheckIfFinallyDead())
            {
                stateGen = CreatureStateGen.dead;
            }
            else
            {
                stateGen = CreatureStateGen.dying;
            }
            Animator.SetAnimation("breakablesmash", true, false);
            invisFrames = 0;
            hyperArmourFlash = 0;
        }

        /// <summary>
        /// Empty override, so the floor never moves.
        /// </summary>
        protected override void Move(){}
        /// <summary>
        /// Draw.
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch</param>
        public override void Draw(SpriteBatch spriteBatch)
        {
            texture = Animator.GetTexture();
            if (texture != null)
            {
                // The flip is decided before HandleFacingSprite runs.
                SpriteEffects flip = facingRight != spriteOrientationRight ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                HandleFacingSprite();
                spritePosition.X--;
                spriteBatch.Draw(texture, spritePosition, Animator.GetTextureRectangle(), drawColor, spriteRotation, spriteOrigin, spriteScale, flip, drawZ);
            }
        }
        /// <summary>
        /// Handle taking damage from attack.
        /// </summary>
        /// <param name="atk">The attack.</param>
        /// <param name="right">Which side is had.</param>
        /// <param name="flags">Attack flags.</param>
        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
            Player= GameManager.GetPlayer();
            // The floor breaks only when the player is over it: the player's collider must lie
            // within the floor's span widened by 8 pixels on each side. For a floor from 100 to
            // 164, the player needs left ≥ 92 and right ≤ 172. The attack's own damage is never
            // used.
            if (Player.worldCollider.getLeft >= worldCollider.getLeft-8)
            {
                if (Player.worldCollider.getRight <= worldCollider.getRight + 8)
                {
                    if (Player.attackProcessor.Active)
                    {
                        // Only the ground-pound animation or an upper-smash attack counts;
                        // anything else leaves the floor intact.
                        if (Player.Animator.currentAnimName == "charGP" || Player.attackProcessor.attack.Name == "charUpperSmash")
                        {
                            AudioManager.PlaySound("FloorBreak", RNG.GetF(0.8f, 1.0f), RNG.GetF(-0.15f, 0.15f), 0);
                            stateGen = CreatureStateGen.dying;
                            // Read before Die switches animations, so the vanish timer takes the
                            // duration of the animation playing at the moment of the hit.
                            deathvanishTime = Animator.currentAnim.GetDuration();
                            // The shards appear three ticks after the break (see Update).
                            particlesIn = 3;
                            HP = 0;
                            Die();
                            // Ends this object's own attack processor, then adds hit feedback: a
                            // screen flash, 3 ticks of hit stop on the player and a camera shake.
                            attackProcessor.EndAttack(true);
                            GameManager.UltraFlash(3);
                            GameManager.GetPlayer().hitStop = 3;
                            Camera.ShakeCamera(3, 0.1f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Numeric damage is ignored, so only the attack-based overload can break the floor.
        /// </summary>
        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
            
        }
    }
}
