/*
 * Drives the wing animation that follows the player. Each Update places the effect above the
 * player's top centre, advances the non-looping animation and, while it plays, rebuilds
 * world-space hitboxes from the current frame, then emits particles from them. Draw mirrors the
 * frame to match the player's facing. Activate hands the animation to the animator, and Reset
 * jumps to its last frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;
using LanneRia.GameObjects;

namespace LanneRia.GameObjects
{
    public class Player_WingEffect
    {
        private Vector2 pos;

        private Player player;
        private AnimationHandler animator;
        private Animation anim;
        /// <summary>
        /// Computed once in the constructor from the player's width at that moment. For example, a
        /// width of 30 gives 10.
        /// </summary>
        private int third;

        /// <summary>
        /// Cleared and refilled only while the animator is playing, so after the animation stops
        /// the boxes from the last rebuilt frame stay in the list.
        /// </summary>
        List<Rect> Hitboxes = new List<Rect>();

        public Player_WingEffect(Player p_ptr)
        {
            player = p_ptr;
            string contentFolder = "Content//Textures//Player//";

            anim = Animation.Load("demonwings.xml", contentFolder);
            anim.Loop = false;

            animator = new AnimationHandler();

            if (anim == null)
            {
                Console.WriteLine("fug, wings are missing");
            }

            third = player.GetWidth / 3;
        }

        public void Update()
        {
            // With a width of 30 (third = 10), the anchor is 22 px left of the top centre when
            // facing right and 8 px left when facing left. In both cases it sits one player height
            // above the top.
            pos = player.worldCollider.getTopCenter - new Vector2(player.facingRight ? (third * 2) + 2 : third - 2, player.GetHeight);

            animator.Animate();

            SetHitboxes();
        }

        public int GetTimeToFrame(int index)
        {
            return anim.GetTimeToFrame(index);
        }

        public int GetIndex()
        {
            return animator.GetIndexNow();
        }

        public void SetHitboxes()
        {
            // Returning here also skips EmitFire, so particles come only from frames that are
            // playing.
            if (!animator.playing)
                return;

            if (animator.currentAnim != null)
            {
                //Offsets
                int xCenter = animator.GetFrame().Origin_X;
                int yCenter = animator.GetFrame().Origin_Y;

                //Face direction num
                int facR = player.facingRight ? 0 : 1;

                Hitboxes.Clear();
                // Frame hitboxes are stored around their centre, so half of each size is
                // subtracted to get the top-left corner. The x offset from the frame origin is
                // added when facing right and mirrored (subtracted) when facing left.
                if (facR == 0)
                {
                    foreach (Rect r in animator.GetFrame().hitboxes)
                    {
                        Hitboxes.Add(new Rect(r.getData, (int)pos.X + r.getX - xCenter - r.getWidth / 2 + player.GetWidth / 2,
                                                         (int)pos.Y + r.getY - r.getHeight / 2 - yCenter + player.GetHeight, //Add the center of the right hitbox and subtract hwat you can
                                                         r.getWidth, r.getHeight));
                    }
                }
                else if (facR == 1)
                {
                    foreach (Rect r in animator.GetFrame().hitboxes)
                    {
                        Hitboxes.Add(new Rect(r.getData, (int)pos.X - r.getX + xCenter - r.getWidth / 2 + player.GetWidth / 2,
                                                         (int)pos.Y + r.getY - r.getHeight / 2 - yCenter + player.GetHeight, //Add the center of the right hitbox and subtract hwat you can
                                                         r.getWidth, r.getHeight));
                    }
                }

                // Runs after the rebuild, so the particles use this frame's boxes and not the
                // previous frame's.
                EmitFire();
            }
        }

        public void Draw(SpriteBatch spriteBatch, float alphaval)
        {
            if (animator.playing)
            {
                Color c = new Color(Color.White, alphaval);
                SpriteEffects x = player.facingRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
                Vector2 off = Vector2.Zero;

                if (player.facingRight)
                {
                    // The draw origin puts the frame offset relative to the player's size. When
                    // the sprite is flipped, the x origin is measured from the right edge of the
                    // source rectangle (width minus offset), so the mirrored image lines up.
                    off = new Vector2(animator.GetOffset().X - player.GetWidth + player.GetWidth / 2, animator.GetOffset().Y - player.GetHeight);
                }
                else
                {
                    off = new Vector2(animator.GetTextureRectangle().Width - animator.GetOffset().X - player.GetWidth / 2, animator.GetOffset().Y - player.GetHeight);
                }
                spriteBatch.Draw(animator.GetTexture(), pos, animator.GetTextureRectangle(), c, 0f, off, 1f, x, 0f);
            }
        }

        public void EmitFire()
        {
            // In low-quality mode no particles are spawned, but the hitboxes are still rebuilt.
            if (GameManager.instance.lowQ == true)
                return;

            foreach (Rect r in Hitboxes)
            {
                FunctionDump.EmitPixelParticles(2, r, 30, 40, 0.75f, 1f, 0, 0.3f, 0, 0.1f, 0.5f, 0.95f, 0f, 0f, 0f, 0f);
            }
        }

        public void Activate()
        {
            animator.SetAnimation(anim, true);
        }

        public void Reset()
        {
            if (animator != null && animator.currentAnim != null)
            {
                // Setting the final frame with no time left on it places the animation at its end
                // without playing it through.
                int end = animator.currentAnim.Frames.Count - 1;
                animator.SetFrame(end);
                animator.SetRemainingDuration = 0;
            }
        }
    }
}
