/*
 * Plays a sprite-sheet animation pinned to a creature, or to the player when none is given. Update
 * re-anchors it to the creature every tick and advances the frames. At the end of the strip it is
 * either removed at once, or it holds the last frame, waits, and fades out before removal. Its
 * Draw override renders nothing, so the owner has to call DrawStatus to show it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace LanneRia.GameObjects
{
    class StatusEffectIndicator : GameObject
    {
        public Texture2D texture;
        public int frameCount, 
                   frameTime, 
                   curFrame, curTime, 
                   width, height;

        public bool horizSheet;
        private bool hasVanish,
                     vanishing, 
                     finished;

        /// <summary>
        /// This is the creature whose position and collider size the indicator tracks.
        /// </summary>
        private Creature master;

        private float visibility;

        /// <summary>
        /// Ticks to wait on the last frame before visibility starts dropping; it only counts down
        /// once vanishing is set.
        /// </summary>
        private int timeBeforeVanishing;

        public StatusEffectIndicator(Texture2D tex, int frameWidth, int frameHeight, 
            int frames, int frametime, bool sheetIsHorizontal, bool vanishafterfinish, int vanishStartTimer, Creature master_ = null)
        {
            texture = tex;
            frameCount = frames;
            frameTime = frametime;
            width = frameWidth;
            height = frameHeight;
            horizSheet = sheetIsHorizontal;
            hasVanish = vanishafterfinish;
            timeBeforeVanishing = vanishStartTimer;

            curFrame = curTime = 0;

            if (master_ != null)
            {
                master = master_;
            }
            else
            {
                master = GameManager.GetPlayer();
            }

            finished = vanishing = false;

            visibility = 1.0f;

            // Centres the frame horizontally on the creature's collider and offsets it in y by the
            // collider height plus half a frame height. For example, a 32-wide collider and a
            // 16-wide frame give an x offset of 16 - 8 = 8.
            Position = master.Position + new Vector2(master.worldCollider.getWidth * 0.5f, master.worldCollider.getHeight) + new Vector2(-width * 0.5f, height * 0.5f);
            oldPosition = Position;
            forceUpdate = true;
            
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
        }

        public void DrawStatus(SpriteBatch spriteBatch)
        {
            // Once the indicator has finished without vanishing, nothing is drawn.
            if (finished && !vanishing) { return; }

            Rectangle sourceRect;
            if (horizSheet)
            {
                // Horizontal sheets step across in x and vertical ones step down in y; for
                // example, frame 2 of a 16-wide horizontal strip starts at x 32.
                sourceRect = new Rectangle(curFrame * width, 0, width, height);
            }
            else
            {
                sourceRect = new Rectangle(0, curFrame * height, width, height);
            }

            

            spriteBatch.Draw(texture, this.Position, sourceRect, new Color(Color.White, visibility));
        }

        public override void Update()
        {
            // Recomputed every tick so the indicator follows the creature. oldPosition is set to
            // the same value, so the two never differ.
            Position = master.Position + new Vector2(master.worldCollider.getWidth * 0.5f, master.worldCollider.getHeight) + new Vector2(-width * 0.5f, height * 0.5f);
            oldPosition = Position;
            if (vanishing)
            {
                timeBeforeVanishing--;
                if (timeBeforeVanishing <= 0)
                {
                    timeBeforeVanishing = 0;
                    // Starting from full visibility, losing 0.02 per tick empties it in about 50
                    // ticks.
                    visibility -= 0.02f;
                    if (visibility <= 0f)
                    {
                        visibility = 0.0f;
                        vanishing = false;
                        finished = true;
                        Remove = true;
                    }
                }
                // While vanishing, the animation is frozen and the frame counter is skipped.
                return;
            }
            if (finished) { return; }
            curTime++;
            if (curTime >= frameTime)
            {
                curFrame++;
                curTime = 0;
            }
            // Past the last frame, an indicator without a vanish phase is removed at once;
            // otherwise it starts vanishing. Either way, curFrame is clamped back to the last
            // valid frame for DrawStatus.
            if (curFrame >= frameCount)
            {
                if (!hasVanish)
                {
                    Remove = true;
                    finished = true;
                }
                else
                {
                    vanishing = true;
                }
                curFrame = frameCount - 1;
            }
        }
    }
}
