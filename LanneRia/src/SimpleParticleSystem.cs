/*
 * Keeps one static list of short-lived sprite particles shared by the whole game. Callers add
 * particles through the Create and Add methods, or through the splash and power-up helpers. Update
 * must run each frame to advance each particle and remove it once it expires, and Draw renders the
 * rest in list order. The splash helpers pick a random sheet by case and derive the particle's
 * life from its frame count and timing, so one pass of the animation fits its life. PowerUpEffect
 * layers three delayed bursts around the player and starts a screen fade.
 */
using Microsoft.Xna.Framework;
using LanneRia.Colliders;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace LanneRia {
    public static class SimpleParticleSystem {
        /// <summary>
        /// Public and static, so any code can add particles, and Update and Draw see every particle
        /// from every source.
        /// </summary>
        public static List<SimpleParticle> particles = new List<SimpleParticle>();

        public static void Update() {
            // An empty list returns at once. The loop below would also do nothing.
            if (particles.Count <= 0) {
                return;
            }
            // Iterates backwards so RemoveAt does not skip the next particle.
            for (int i = particles.Count - 1; i >= 0; i--) {
                // Each particle updates before it is tested, so the removal check uses this
                // frame's values.
                particles[i].Update();
                // A particle goes once it outlives life, is fully transparent, or its non-looping
                // animation ends.
                if (particles[i].lifeTime > particles[i].life || particles[i].color.A <= 0 || particles[i].animationFinished) {
                    particles.RemoveAt(i);
                }
            }
        }

        public static void Draw(SpriteBatch spriteBatch) {
            if (particles.Count <= 0) {
                return;
            }
            // Draws from first to last, in the order the particles were added.
            for (int i = 0; i < particles.Count; i++) {
                particles[i].Draw(spriteBatch);
            }
        }

        public static void CreateSimpleParticle(Texture2D tex, Color col, Vector2 pos, Vector2 vel, int life0, int fadeStart0,
                                                SpriteEffects flipping = SpriteEffects.None, bool applyGrav = false, Rectangle sourcerect = default) {
            // Builds a single-image particle. sourcerect defaults to the default Rectangle and is
            // passed to SimpleParticle unchanged.
            particles.Add(new SimpleParticle(tex, col, pos, vel, life0, fadeStart0, flipping, applyGrav, sourcerect));
        }

        public static void CreateSimpleAnimatedParticle(Texture2D tex, Color col, Vector2 pos, Vector2 vel, int life0, int fadeStart0,
                                                        int frameC, int frameW, int frameH, int frameD, int frameR = 0, bool loop = false,
                                                        SpriteEffects flipping = SpriteEffects.None, int delay = 0, bool applyGrav = false, bool usesinglerow = false) {
            // Passes every argument, including the loop flag and delay, to the animated
            // SimpleParticle constructor in the same order.
            particles.Add(new SimpleParticle(tex, col, pos, vel, life0, fadeStart0, frameC, frameW, frameH, frameD, frameR, loop,
                                             flipping, delay, applyGrav, usesinglerow));
        }

        public static void AddSimpleParticle(SimpleParticle particle) {
            particles.Add(particle);
        }

        /// <summary>
        /// Picks one of ten death splashes at random; durMod2 of 3 or 4 sets ticks per frame.
        /// </summary>
        public static void ThereWillBeDeath(Vector2 pos) {
            // These defaults apply only if the random roll matches no case. In that case the plain
            // pixel texture is used.
            int sizex = 78;
            int sizey = 92;
            int fcount = 4;
            int durMod = 2;
            int durMod2 = RNG.GetI(3, 4);
            // The flip is random, because a death splash has no facing direction.
            SpriteEffects flipp = RNG.Coinflip() ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
            Texture2D tex = ContentBank.instance.pixel;
            // Each case sets the frame size and count to match its own sheet. Case 10 has 3
            // frames, so it lasts 3*2*durMod2 ticks.
            switch (RNG.GetI(1, 10)) {
                case 1: sizex = 74; sizey = 123; fcount = 4; durMod = 2;
                    tex = ContentBank.instance.GetTexture("deadblood1"); break;
                case 2: sizex = 110; sizey = 149; fcount = 5; durMod = 2;
                    tex = ContentBank.instance.GetTexture("deadblood2"); break;
                case 3: sizex = 72; sizey = 114; fcount = 4; durMod = 2;
                    tex = ContentBank.instance.GetTexture("deadblood3"); break;
                case 4: sizex = 61; sizey = 126; fcount = 4; durMod = 2;
                    tex = ContentBank.instance.GetTexture("deadblood4"); break;
                case 5: sizex = 74; sizey = 127; fcount = 4; durMod = 2;
                    tex = ContentBank.instance.GetTexture("deadblood5"); break;
                case 6: sizex = 73; sizey = 105; fcount = 4; durMod = 2;
                    tex = ContentBank.instance.GetTexture("deadblood6"); break;
                case 7: sizex = 56; sizey = 120; fcount = 4; durMod = 2;
                    tex = ContentBank.instance.GetTexture("deadblood7"); break;
                case 8: sizex = 59; sizey = 80; fcount = 4; durMod = 2;
                    tex = ContentBank.instance.GetTexture("deadblood8"); break;
                case 9: sizex = 96; sizey = 98; fcount = 4; durMod = 2;
                    tex = ContentBank.instance.GetTexture("deadblood9"); break;
                case 10: sizex = 37; sizey = 75; fcount = 3; durMod = 2;
                    tex = ContentBank.instance.GetTexture("deadblood10"); break;
            }
            Vector2 newPos = pos;
            // Centres the sprite on pos, then raises it 12 pixels.
            newPos -= new Vector2(sizex, sizey) * 0.5f;
            newPos.Y -= 12;
            // Life and fade start are both frameCount*durMod*durMod2, e.g. 4*2*3 = 24 ticks,
            // matching one pass of the animation.
            CreateSimpleAnimatedParticle(tex, Color.White, newPos, Vector2.Zero, fcount * durMod * durMod2, fcount * durMod * durMod2, fcount, sizex, sizey, durMod2, durMod, false, flipp);
        }

        /// <summary>
        /// Splash art is chosen by attack element: slashing, blunt, or a small default for anything
        /// else.
        /// </summary>
        public static void ThereWillBeBlood(AttackElement element, Rect hitArea, bool bloodFacingRight) {
            int sizex = 78;
            int sizey = 92;
            int fcount = 4;
            int durMod = 2;
            // Hit splashes play faster than death splashes, at 2 or 3 ticks per frame.
            int durMod2 = RNG.GetI(2, 3);
            // Faces the same way as the hit, so the splash sprays away from the attacker.
            SpriteEffects flipp = bloodFacingRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally;

            // Only used as a fallback. Every element branch below picks a texture for each value
            // its roll can take.
            Texture2D tex = ContentBank.instance.pixel;

            if (element == AttackElement.Slash) {
                switch (RNG.GetI(1, 8)) {
                    case 1: sizex = 78; sizey = 92; fcount = 4; durMod = 2;
                        tex = ContentBank.instance.GetTexture("slashblood1"); break;
                    case 2: sizex = 83; sizey = 86; fcount = 4; durMod = 2;
                        tex = ContentBank.instance.GetTexture("slashblood2"); break;
                    case 3: sizex = 99; sizey = 66; fcount = 4; durMod = 2;
                        tex = ContentBank.instance.GetTexture("slashblood3"); break;
                    case 4: sizex = 84; sizey = 57; fcount = 4; durMod = 2;
                        tex = ContentBank.instance.GetTexture("slashblood4"); break;
                    case 5: sizex = 101; sizey = 48; fcount = 4; durMod = 2;
                        tex = ContentBank.instance.GetTexture("slashblood5"); break;
                    // Cases 6 and 8 use durMod 3, which stretches life. For example, with durMod2
                    // 2, life is 4*3*2 = 24 ticks instead of 4*2*2 = 16.
                    case 6: sizex = 105; sizey = 52; fcount = 4; durMod = 3;
                        tex = ContentBank.instance.GetTexture("slashblood6"); break;
                    case 7: sizex = 96; sizey = 65; fcount = 4; durMod = 2;
                        tex = ContentBank.instance.GetTexture("slashblood7"); break;
                    case 8: sizex = 81; sizey = 62; fcount = 4; durMod = 3;
                        tex = ContentBank.instance.GetTexture("slashblood8"); break;
                }
            }
            else if (element == AttackElement.Blunt) {
                switch (RNG.GetI(1, 5)) {
                    case 1: sizex = 53; sizey = 65; fcount = 3; durMod = 2;
                        tex = ContentBank.instance.GetTexture("bluntblood1"); break;
                    case 2: sizex = 53; sizey = 69; fcount = 3; durMod = 2;
                        tex = ContentBank.instance.GetTexture("bluntblood2"); break;
                    case 3: sizex = 59; sizey = 77; fcount = 4; durMod = 2;
                        tex = ContentBank.instance.GetTexture("bluntblood3"); break;
                    case 4: sizex = 61; sizey = 68; fcount = 4; durMod = 2;
                        tex = ContentBank.instance.GetTexture("bluntblood4"); break;
                    case 5: sizex = 77; sizey = 105; fcount = 4; durMod = 2;
                        tex = ContentBank.instance.GetTexture("bluntblood5"); break;
                }
            }
            else {
                // Any element other than Slash or Blunt uses one of two small splashes.
                switch (RNG.GetI(1, 2)) {
                    case 1: sizex = 56; sizey = 57; fcount = 3; durMod = 2;
                        tex = ContentBank.instance.GetTexture("smallblood1"); break;
                    case 2: sizex = 80; sizey = 72; fcount = 3; durMod = 2;
                        tex = ContentBank.instance.GetTexture("smallblood2"); break;
                }
            }

            // Anchors the splash at the hit area's edge in the facing direction, bottom at that
            // height, extending outward.
            Vector2 newPos = bloodFacingRight ? hitArea.getRightCenter : hitArea.getLeftCenter;
            // For example, facing left with a left centre of (100, 50) and a 56 by 57 splash, the
            // position becomes (44, -7). The splash then ends at the hit edge and rises from that
            // height.
            newPos.Y -= sizey;
            if (!bloodFacingRight) {
                newPos.X -= sizex;
            }
            // Life and fade start both use fcount*durMod*durMod2, as in ThereWillBeDeath.
            CreateSimpleAnimatedParticle(tex, Color.White, newPos, Vector2.Zero, fcount * durMod * durMod2, fcount * durMod * durMod2, fcount, sizex, sizey, durMod2, durMod, false, flipp);
        }

        /// <summary>
        /// Reads the player's position once, so the bursts stay where the player stood rather than
        /// following them.
        /// </summary>
        public static void PowerUpEffect() {
            Texture2D tex = ContentBank.instance.GetTexture("powerupget");
            // Centres a 114-wide sprite on the player; the 177 height differs from the 147 frame
            // height, which places it higher.
            Vector2 playerPos = GameManager.GetPlayer().worldCollider.getCenter - new Vector2(114, 177) * 0.5f;
            //large burst
            AddSimpleParticle(new SimpleParticle(tex, Color.White, playerPos, Vector2.Zero, 36, 36,
                                                 4, 114, 147, 6, 2));
            //small powerful bursts
            AddSimpleParticle(new SimpleParticle(tex, Color.White, playerPos, Vector2.Zero, 3, 3,
                                                 4, 114, 147, 3, 2, false, SpriteEffects.None, 36) { frame = 2, row = 1 });
            // White screen fade over 36 frames, timed with the large burst.
            FadeBlock.StartFade(true, 0.334f, 36, 0, Color.White);
            //star arrow thingies
            AddSimpleParticle(new SimpleParticle(tex, Color.White, playerPos, Vector2.Zero, 48, 48,
                                                 4, 114, 147, 6, 4, false, SpriteEffects.None, 39) { frame = 3, row = 1 });
        }
    }
}
