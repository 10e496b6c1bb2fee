/*
 * A lightweight particle driven by its caller's Update and Draw each tick. One constructor makes a
 * static sprite, optionally cut from a source rectangle. The other makes an animated sprite-sheet
 * particle that can span several rows, loop, start after a delay, or stick to one row. Update
 * waits out the delay, moves the particle or pins it to a creature set by LockToMaster, fades
 * alpha near the end of its life, and advances the animation. The class has no remove flag; Draw
 * simply stops rendering once the particle is delayed, fully transparent, or past its life.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.GameObjects;
namespace LanneRia
{
    public class SimpleParticle
    {
        public Texture2D texture;
        public Vector2 position, velocity;
        public Color color;
        private Rectangle source;
        private bool HasSource;

        /// <summary>
        /// After construction, fadeStart holds the tick at which fading begins, not the fade length
        /// that was passed in.
        /// </summary>
        public int life, fadeStart;
        public int lifeTime;
        public int frameTime, frame, row;

        public int frameCount;
        public int frameWidth, frameHeight, frameDuration, frameRows;
        private bool looping;
        public bool animated;
        public bool animationFinished;
        /// <summary>
        /// This is the alpha lost per tick once fading starts.
        /// </summary>
        private int fadeSpeed;

        public int delay;

        /// <summary>
        /// The row a looping animation restarts on; -1 means row 0.
        /// </summary>
        private int usedRow;

        private SpriteEffects flipEffect;

        private bool applyGravity;
        private bool lockedToMaster;
        private Vector2 masterOffset;
        private Creature master;

        public SimpleParticle(Texture2D tex, Color col, Vector2 pos, Vector2 vel,
            int life0, int fadeStart0, 
            SpriteEffects flipping = SpriteEffects.None, bool applyGrav = false, Rectangle sourcerect = new Rectangle())
        {
            lifeTime = 0;
            frame = 0;
            frameTime = 0;
            row = 0;
            usedRow = -1;
            this.texture = tex;
            color = col;
            position = pos;
            velocity = vel;
            life = life0;
            fadeStart = fadeStart0;

            //defaults
            frameCount = frameWidth = frameHeight = frameDuration = frameRows = -1;
            looping = false;
            this.applyGravity = applyGrav;

            source = sourcerect;
            HasSource = source != default(Rectangle);
            animated = false;
            animationFinished = false;

            flipEffect = flipping;

            // The value passed in counts the fade ticks at the end of life and is turned into the
            // starting tick; for example, life 60 and a fade of 20 give fadeStart 40.
            fadeStart = life - fadeStart;
            if (life - fadeStart != 0 && fadeStart != 0)
            {
                // Alpha is divided by the fade length using integer division, then rounded. 255 /
                // 20 is 12, and 12.5 casts to 12, so a full alpha keeps a few points at the end. A
                // fade length of 0, or one equal to life, gives fadeSpeed 0 and no fade.
                fadeSpeed = (byte)((col.A / (life - fadeStart)) + 0.5f);
            }
            else
            {
                fadeSpeed = 0;
            }
            
        }

        public SimpleParticle(Texture2D tex, Color col, Vector2 pos, Vector2 vel, 
            int life0, int fadeStart0, 
            int frameC, int frameW, int frameH, int frameD, 
            int frameR = 0, bool loop = false, SpriteEffects flipping = SpriteEffects.None, int delay0 = 0, bool applyGrav = false, bool usesinglerow = false)
        {
            lifeTime = 0;
            frame = 0;
            frameTime = 0;
            row = 0;
            this.texture = tex;
            color = col;
            position = pos;
            velocity = vel;
            life = life0;
            fadeStart = fadeStart0;
            this.frameCount = frameC;
            this.frameWidth = frameW;
            this.frameHeight = frameH;
            this.frameDuration = frameD;
            this.frameRows = frameR;
            usedRow = -1;
            // A single-row sheet starts on row frameR, and in that case frameRows is also frameR.
            if (usesinglerow)
            {
                usedRow = frameR;
                row = usedRow;
            }

            looping = loop;
            this.applyGravity = applyGrav;

            HasSource = false;
            animated = true;
            animationFinished = false;

            this.delay = delay0;

            flipEffect = flipping;

            fadeStart = life - fadeStart;
            if (life - fadeStart != 0 && fadeStart != 0)
            {
                fadeSpeed = (byte)((col.A / (life - fadeStart)) + 0.5f);
            }
            else
            {
                fadeSpeed = 0;
            }
        }

        /// <summary>
        /// Once locked, Update places the particle at the creature's collider centre plus the
        /// offset and ignores velocity and gravity.
        /// </summary>
        public void LockToMaster(Creature mstr, Vector2 offset)
        {
            master = mstr;
            lockedToMaster = true;
            masterOffset = offset;
        }

        public void Update()
        {
            // While delayed, nothing ages, moves or animates, and Draw skips the particle.
            if (this.delay > 0)
            {
                delay--;
                return;
            }

            lifeTime++;

            if (lockedToMaster)
            {
                position = master.worldCollider.getCenter + masterOffset;
            }
            else
            {
                position += velocity;

                if (applyGravity)
                {
                    // Gravity accumulates into velocity, so it only takes effect from the next
                    // tick's move.
                    velocity.Y += GameManager.GetGravity();
                }
            }
           

            // Fading starts when lifeTime reaches fadeStart. Working on an int copy lets the
            // subtraction go below zero before clamping, instead of wrapping the byte.
            if (lifeTime >= fadeStart)
            {
                int col = color.A;
                col -= fadeSpeed;
                if (col < 0)
                {
                    col = 0;
                }

                color.A = (byte)col;
            }

            if (animated)
            {
                this.Animation();
            }
        }

        public void Animation()
        {
            // A finished non-looping animation stays on its last frame.
            if (animationFinished) { return; }

            frameTime++;
            if (frameTime >= frameDuration)
            {
                frame++;
                frameTime = 0;
                if (frame >= frameCount)
                {
                    // With rows, the sheet plays row by row. After the last frame of a row the
                    // next row starts at frame 0. After the last row it either loops to the start
                    // row or holds the final frame of the final row.
                    if (frameRows > 0)
                    {
                        //anim one more
                        row++;
                        if (row >= frameRows)
                        {
                            //went through every frame of every row
                            if (looping)
                            {
                                //start all over again
                                frame = 0;
                                row = (usedRow == -1) ? 0 : usedRow;
                            }
                            else
                            {
                                //don't advance animation anymore, remove
                                frame = frameCount - 1;
                                row = frameRows - 1;
                                animationFinished = true;
                            }
                        }
                        else
                        {
                            //go to next row and start animating it from the start
                            frame = 0;
                        }
                    }
                    else
                    {
                        // Without rows only the current row plays, either looping or stopping on
                        // its last frame.
                        if (looping)
                        {
                            frame = 0;
                        }
                        else
                        {
                            //no looping
                            frame = frameCount - 1;
                            animationFinished = true;
                        }
                    }
                }

                // A frameCount of 0 would leave frame at -1, so it is pulled back to 0.
                if (frame < 0)
                {
                    frame = 0;
                }

                if (row < 0)
                {
                    row = 0;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (delay > 0) { return; }
            if (color.A <= 0) { return; }
            // Expired particles stay in memory but stop rendering once lifeTime exceeds life.
            if (lifeTime > life) { return; }

            if (animated)
            {
                if (flipEffect == SpriteEffects.None)
                {
                    spriteBatch.Draw(texture, position, animationRectangle(), color);
                }
                else
                {
                    // The flipped path uses the full overload with origin zero and scale 1, so its
                    // placement matches the plain overload.
                    spriteBatch.Draw(texture, position, animationRectangle(), color, 0, Vector2.Zero, 1.0f, flipEffect, 0);
                }
            }
            else
            {
                if (flipEffect == SpriteEffects.None)
                {
                    if (HasSource)
                    {
                        spriteBatch.Draw(texture, position, source, color);
                    }
                    else
                    {
                        // With no source rectangle, the whole texture is drawn.
                        spriteBatch.Draw(texture, position, color); 
                    }
                }
                else
                {
                    if (HasSource)
                    {
                        spriteBatch.Draw(texture, position, source, color, 0, new Vector2(0, 0), 1, flipEffect, 0);
                    }
                    else
                    {
                        spriteBatch.Draw(texture, position, null, color, 0, new Vector2(0, 0), 1, flipEffect, 0);
                    }
                }
            }

        }

        private Rectangle animationRectangle()
        {
            // Cells sit on a grid; for example, frame 3 on row 1 of 32x32 cells is (96, 32, 32,
            // 32).
            return new Rectangle(frame * frameWidth, row * frameHeight, frameWidth, frameHeight);
        }

    } //end SimpleParticle
}
