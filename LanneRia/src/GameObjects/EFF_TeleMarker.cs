/*
 * Plays one teleport marker animation at a point and removes itself once that animation stops
 * playing. It uses the telefrag animation when telein is true and the teleport animation
 * otherwise. Both animations are static, loaded by the first instance and shared by all later
 * ones.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LanneRia.GameObjects;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    class EFF_TeleMarker : EffectObject
    {
        static Animation anim;
        static Animation anim2;

        AnimationHandler animator;

        public EFF_TeleMarker(Vector2 pos, bool telein) : base(pos)
        {
            animator = new AnimationHandler();

            string p = "Content//Textures//Enemy//MonasteryBoss//";
            if (anim == null)
                anim = Animation.Load("monboss_telefrag.xml", p);
            if (anim2 == null)
                anim2 = Animation.Load("monboss_teleport.xml", p);

            animator.SetAnimation(telein ? anim : anim2, true, true, 0, false);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (anim == null || anim2 == null)
                return;
            // Nothing is drawn on frames after the animation has finished.
            if (!animator.playing)
                return;

            // Drawn 64 pixels below Position, at depth 0.8.
            spriteBatch.Draw(
                animator.GetTexture(),
                Position + new Vector2(0, 64),
                animator.GetTextureRectangle(),
                Color.White,
                0.0f,
                animator.GetOffset(),
                1f,
                SpriteEffects.None,
                0.8f
                );
        }

        public override void Update()
        {
            base.Update();

            animator.Animate();
            if (!animator.playing)
                Remove = true;
        }
    }
}
