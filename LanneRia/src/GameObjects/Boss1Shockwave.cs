using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    /// <summary>
    /// Boss flame wave that travels along the ground at 2 per frame and ignores all damage. It dies
    /// on the first wall or slope and is removed once its death animation finishes.
    /// </summary>
    class Boss1Shockwave : Enemy
    {
        public Boss1Shockwave(Vector2 position, int width, int height, float hp = 999, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
            drawColor = Color.White;
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1, bool faceRight = true)
        {
            //make sound effect on hit?
            makeHitSound = false;

            //bleeds?
            bleeds = false;

            //hitsparks when hit?
            hitSparks = false;

            //can pass thru creatures?
            ignoreCreatureJumpOn = true;

            //healthbar?
            drawHP = false;

            //bump creatures if they are pushed against a wall
            damageOtherCreaturesWhenPushingThemAgainstWall = true;

            //alive at first, then dying or dead
            stateGen = CreatureStateGen.alive;
     

            //set size, position, facing dir
            Width = width;
            Height = height;
            Position = position;
     
            //type name
            Name = "Shockwave";

            //gameObject type
            gameobjType = GOType.monster;

            //hp
            HP = startingHP = hp;
            facingRight = faceRight;

            //startingPosition remembered for restart
            startingPosition = Position;

            //movement speeds
            speed = 2.0f;   //moving left and right

            //weight
            Weight = 40;

            //anim
            Animation anim = Animation.Load("boss1shockwave.xml", "Content//Textures//Enemy//Boss//");
            Animator.SetAnimation(anim, true, true, 0, false);
            // Frames 5..8 loop while the wave travels. The sub-loop is cleared on death so the
            // rest of the animation plays out.
            Animator.SetSubLoop(5, 8, 600000);

            //set health bar
            SetHitboxes();

            //get player
            Player = GameManager.GetPlayer();

            //vanish time is based on the animation duration
            deathvanishTime = anim.GetDuration();

            //automatically hit anything with player tag
            Grappleable = false;

            //separate attack list?
            type = CreatureType.attack;

            //reset collisions
            collisions.Reset();
        }

        public override void Update()
        {
            stun = hurt = invisFrames = 0;

            //moving shockwave
            if (stateGen == CreatureStateGen.alive)
            {
                // airTime is forced to 0 so the wave always counts as grounded and never falls.
                collisions.airTime = 0;
                if (facingRight) Velocity = new Vector2(2f, 0); else Velocity = new Vector2(-2f, 0);
                Move();

                //create particle
                if (t % 3 == 0 && stateGen == CreatureStateGen.alive)
                {
                    // Flame particles are spawned from the wave's trailing bottom corner.
                    Vector2 orgin = facingRight ? worldCollider.getBottomLeftCorner - new Vector2(10, 18) : worldCollider.getBottomRightCorner - new Vector2(0, 18);

                    SimpleParticleSystem.CreateSimpleAnimatedParticle(
                        ContentBank.instance.GetTexture("bossflameparticle"),
                        Color.White,
                        orgin,
                        new Vector2(0, -0.334f),
                        15,  //life
                        8,  //size
                        5, 10, //width
                        24, 3, //height
                        0,
                        false,
                        RNG.Coinflip() ? SpriteEffects.None : SpriteEffects.FlipVertically,
                        0, false, false);
                }
                CheckCollisions();
                // The t > 6 grace period keeps the wave from dying on spawn if it starts touching
                // a wall or slope.
                if (t > 6 && (collisions.onLeft || collisions.onRight || collisions.onSlope))
                {
                    stateGen = CreatureStateGen.dead;
                    Animator.subLoop = false;
                }
            }
            else
            {
                if (!Animator.playing) Remove = true;
            }

            Animator.Animate();

            base.Update();
        }

        /// <summary>
        /// Empty override: the wave cannot be hurt or destroyed by attacks.
        /// </summary>
        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {

        }

        public override void TakeDamage(float damage, bool right, AFlag flags)
        {

        }
    }
}
