/*
 * Runs a mine that arms when a creature touches its enlarged trigger area and speeds up its
 * animation. After a short countdown it flags itself for removal and adds a fire, ice or poison
 * effect to the current room as an extra enemy. Reset() restores the unarmed flag, the countdown
 * and the original animation delay, so the mine can be rearmed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    class Mine : GameObject
    {
        Rect collider;
        QuickAnimData animation;
        MineType type;
        bool triggered;
        int animationOrigDelay;
        int timeBeforeGoingOff = 6;

        public Mine(Vector2 position, MineType mineType, int width, int height, Texture2D texture, int frameWidth, int frameHeight, int frameCount, int frameSpeed)
        {
            Position = position;
            // The trigger area extends 20 pixels each side and 8 above and below. A 16x16 mine at
            // (100, 50) gets a 56x32 rect at (80, 42).
            collider = new Rect(position - new Vector2(20, 8), width + 40, height + 16);
            animation = new QuickAnimData(texture, frameWidth, frameHeight, 0, 0, frameCount, frameSpeed, 0, true);
            type = mineType;
            gameobjType = GOType.other;

            triggered = false;
            timeBeforeGoingOff = 6;
            animationOrigDelay = frameSpeed;
        }

        public void Reset()
        {
            Remove = false;
            triggered = false;
            timeBeforeGoingOff = 6;
            animation.delay = animationOrigDelay;
        }

        public override void Update()
        {
            animation.Animate();

            if(!triggered)
            {
                // On first contact the delay is integer-divided by 4: a delay of 10 becomes 2, and
                // 3 becomes 0.
                if(FunctionDump.CheckIfCollidingWithCreature(collider))
                {
                    //speed up animation
                    animation.delay = animation.delay / 4;

                    //start timer until mine goes off
                    triggered = true;

                    //play sound
                    AudioManager.PlaySound("MineActivate", RNG.GetF(0.6f, 0.7f), RNG.GetF(-0.15f, 0.15f));
                }                
            }
            else
            {
                timeBeforeGoingOff--;

                // With the countdown at 6, this fires on the sixth update after arming. Remove is
                // set before the effect spawns.
                if(timeBeforeGoingOff <= 0)
                {
                    Remove = true;

                    switch(type)
                    {
                        // Any MineType without its own case also produces a fire bomb.
                        default:
                            CreateFireBomb();
                        break;

                        case MineType.Fire:
                            CreateFireBomb();
                        break;

                        case MineType.Ice:
                            CreateIce();
                        break;

                        case MineType.Poison:
                            CreatePoison();
                        break;
                    }
                }
            }
        }

        private void CreateFireBomb()
        {
            // Places the 32x32 explosion centred on the trigger area's centre.
            FireExplosion explosion = new FireExplosion(collider.getCenter - new Vector2(16, 16), 32, 32, 999, true);
            explosion.SkipTo(12);
            RoomManager.instance.currentRoom.AddExtraEnemy(explosion);
        }

        private void CreateIce()
        {
            CastBigIce(true);
            CastBigIce(false);
        }

        private void CastBigIce(bool right)
        {
            // The box is 32x48 with its bottom at the collider's bottom. For a centre X of 100,
            // the right shard spans 90–122 and the left 78–110.
            Rect temp = new Rect(new Vector2(collider.getCenter.X + (right ? -10 : -22), collider.getBottom - 48), 32, 48);

            // A box clear of ground goes to Collision.GroundRect with 96, twice its height. A box
            // in ground is shunted up, and if the shunt leaves Y unchanged, no shard is made.
            if(!Collision.CollisionWithGround(temp))
            {
                Collision.GroundRect(temp, temp.getHeight * 2);
            }
            else
            {
                int prevY = temp.getY;
                temp.setPosition(Collision.ShuntAboveGround(temp));

                if (temp.getY == prevY)
                    return;
            }

            BigIceshard shard = new BigIceshard(new Vector2(temp.getX, temp.getY), 32, 48, 999, right);
            RoomManager.instance.currentRoom.AddExtraEnemy(shard);
        }


        private void CreatePoison()
        {
            // The 16x16 cloud sits centred on X with its top 16 pixels above the collider's
            // bottom. The last argument is a coin flip.
            PoisonExplosion poison = new PoisonExplosion(new Vector2(collider.getCenter.X - 8, collider.getBottom - 8) + new Vector2(0, -8), 16, 16, 999, RNG.Coinflip());
            RoomManager.instance.currentRoom.AddExtraEnemy(poison);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Drawn at Position, so the sprite ignores the trigger area's padding.
            spriteBatch.Draw(animation.tex, Position, animation.GetRect(), Color.White);

            if (Debug.showCreatureColliders)
                Debug.DrawBorder(spriteBatch, collider, 1, Color.DarkViolet);
        }
    }
}
