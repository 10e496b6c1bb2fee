/*
 * Orbits a ring of damaging daggers around a creature. Expand sets how long the veil stays open
 * and how large it gets. Each Update rebuilds every blade position from the current radius, which
 * grows toward max_radius while life is positive and shrinks once life runs out. Each blade is
 * tested against the player's hitboxes, hits through FudgeHit, and leaves purple after-images.
 * When the radius drops below zero, Reset zeroes t, radius and life, and the veil stays closed
 * until Expand is called again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LanneRia.Colliders;

using LanneRia.GameObjects;

namespace LanneRia.GameObjects
{
    public class VeilOfBlades : GameObject
    {
        static Animation weaponAnim;
        AnimationHandler animator;

        Creature master;

        public int blade_num;
        public int t;
        public int life;
        float blade_speed;
        float expanding_speed;
        float max_radius;
        float cur_radius;

        bool refresh;

        /// <summary>
        /// Rebuilt every update; holds two positions per blade_num, one on each of two ellipses.
        /// </summary>
        List<Vector2> blades;

        public VeilOfBlades(Creature master0, int num, float range, float speed, float ex_sp)
        {
            master = master0;
            blade_num = num;
            blade_speed = speed;
            max_radius = range;
            expanding_speed = ex_sp;
            t = 0;
            cur_radius = 0;

            blades = new List<Vector2>();

            animator = new AnimationHandler();
            if (weaponAnim == null)
                weaponAnim = Animation.Load("monboss_dagger.xml", "Content//Textures//Enemy//MonasteryBoss//");
        }

        public void Expand(int lif, int num, float range, float speed, float ex_sp)
        {
            life = lif;

            blades.Clear();

            // A zero count or life only clears the blades; the previous sizes and speeds are kept.
            if (num <= 0 || life <= 0)
                return;

            blade_num = num;
            blade_speed = speed;
            max_radius = range;
            expanding_speed = ex_sp;
        }

        public void Reset()
        {
            t = 0;
            cur_radius = 0f;
            life = 0;
        }

        public override void Update()
        {
            t++;
            blades.Clear();

            int blade_num0 = blade_num;

            // With no blades nothing moves, and life is not counted down.
            if (blade_num0 <= 0)
                return;

            if (master != null)
                Position = master.worldCollider.getCenter;

            // Grows by expanding_speed while life lasts and may pass max_radius by up to one step
            // before the clamp below; it shrinks once life is zero or less.
            if (life > 0 && cur_radius < max_radius)
                cur_radius += expanding_speed;
            else
                if (life <= 0)
                    cur_radius -= expanding_speed;
            // A negative radius resets the veil; the radius is then 0 for the rest of this update,
            // so Draw and the hit tests skip it.
            if (cur_radius < 0)
                Reset();

            var xx = Position.X;
            var yy = Position.Y;

            float delta = (float)(Math.PI * 2 / blade_num0);
            // A steady spin of 1/20 radian per frame plus a slow ±0.2 wobble.
            float rot = (float)(t / 20f) + (float)(Math.Sin(t * 0.01f)) * 0.2f;

            // Each count adds one blade on a wide ellipse (full radius in X, 0.4 in Y) turning
            // forward and one on a tall ellipse turning backward; three blades give a delta of
            // 2π/3 and six positions.
            while (blade_num0 > 0)
            {
                blades.Add(
                    new Vector2(
                        xx + (float)(Math.Cos(delta * blade_num0 + rot)) * cur_radius * 1f,
                        yy + (float)(Math.Sin(delta * blade_num0 + rot)) * cur_radius * 0.4f)
                );
                blades.Add(
                    new Vector2(
                        xx + (float)(Math.Cos(delta * blade_num0 - rot)) * cur_radius * 0.4f,
                        yy + (float)(Math.Sin(delta * blade_num0 - rot)) * cur_radius * 1f)
                );
                blade_num0--;
            }

            if (!animator.playing)
                if (weaponAnim != null)
                    animator.SetAnimation(weaponAnim, true, true, 0, false);

            cur_radius = FunctionDump.Clamp(0f, cur_radius, max_radius);

            var pl = GameManager.GetPlayer();

            animator.Animate();
            foreach (var b in blades)
            {
                if (blades.Count > 0 && cur_radius > 0)
                {
                    // After-images appear every 4th frame on low quality and every 2nd frame
                    // otherwise.
                    if (GameManager.instance.lowQ)
                    {
                        if (t % 4 == 0)
                            AfterImage.CreateNewAfterImage(new Color(Color.Purple, 0.5f), animator.GetTexture(), b, false, new Vector2(16, 16), animator.GetTextureRectangle(), 0.2f, 0.2f);
                    }
                    else
                        if (t % 2 == 0)
                        AfterImage.CreateNewAfterImage(new Color(Color.Purple, 0.5f), animator.GetTexture(), b, false, new Vector2(16, 16), animator.GetTextureRectangle(), 0.5f, 0.5f);
                }

                if (pl != null)
                    if (blades.Count > 0 && cur_radius > 0)
                    {
                        // A 16×16 box around the blade is tested only against the player's
                        // hitboxes whose Data is 1.
                        if (
                            Collision.CollisionAgainstListOfRects(
                                new Rect(b - new Vector2(8, 8), b + new Vector2(8, 8)),
                                pl.Hitboxes.FindAll((r) => r.Data == 1), null
                                )
                            )
                        {
                            // The hit direction comes from whether the blade is to the right of
                            // the veil's centre.
                            pl.FudgeHit(3, 10, 50, AttackElement.Slash, 1, b, b.X > Position.X, 0, 10, AFlag.empty);
                        }
                    }
            }

            life--;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (weaponAnim == null || blades == null)
                return;
            if (blades.Count == 0)
                return;
            if (cur_radius <= 0)
                return;

            var t0 = animator.GetTexture();

            foreach (var b in blades)
            {
                spriteBatch.Draw(
                    t0,
                    b,
                    animator.GetTextureRectangle(),
                    Color.White,
                    0f,
                    new Vector2(16, 16),
                    Vector2.One,
                    SpriteEffects.None,
                    0.7f
                    );
            }
        }
    }
}
