/*
 * Draws a coloured outline around a creature's sprite by drawing an outline texture four times,
 * offset one pixel left, right, up and down. Initialize or Reset configures the colour and alpha
 * settings. EnableGlow or EnablePulsing turns drawing on, and DisableGlow either cuts it or starts
 * a fade. Each frame, Update moves currentAlpha through one of three modes in priority order
 * (pulsing between a min and max, fading out, or easing toward a steady alpha), then blends any
 * pending colour change and writes the alpha into glowColor. Draw then uses glowColor. For a
 * creature master, the outline texture is looked up by its animator's outline name and generated
 * if it is missing.
 */
using LanneRia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace LanneRia.GameObjects {
    public class OutlineGlow {
        Vector2 Position;
        /// <summary>
        /// The requested on/off state. doOutlineGlow is what actually gates drawing, and it stays
        /// true during a fade-out until the alpha reaches zero.
        /// </summary>
        private bool alreadyEnabled;
        private bool doOutlineGlow;
        public bool Active {
            get {
                return alreadyEnabled;
            }
        }
        private Texture2D glowTexture;
        private Color glowColor;
        private Color newColor;
        /// <summary>
        /// Progress of a smooth colour change, from 0 to 1, advanced by colorChangeSpeed each
        /// update.
        /// </summary>
        private float colorChangePercentage;
        private float colorChangeSpeed;
        private bool changingColor;


        private bool pulsing;
        private byte alphaPulsingMax;
        private byte alphaPulsingMin;
        /// <summary>
        /// The alpha the glow settles on when it is not pulsing. DisablePulsing also makes it the
        /// pulse target.
        /// </summary>
        private byte alphaWithoutPulsing;
        /// <summary>
        /// The alpha step per update for pulsing, fading and easing. The pulse and fade steps bump
        /// it to 1 if it is zero.
        /// </summary>
        private byte pulsingSpeed;
        /// <summary>
        /// The alpha actually applied. Every update copies it into glowColor.A, and colour changes
        /// are forced to it.
        /// </summary>
        private byte currentAlpha;
        /// <summary>
        /// The pulse direction: true while the alpha is climbing toward alphaPulsingMax.
        /// </summary>
        private bool growing;
        /// <summary>
        /// Set by a gradual DisablePulsing. Pulsing ends once the alpha lands exactly on
        /// alphaWithoutPulsing.
        /// </summary>
        private bool stopPulsing;


        private bool fadeOut;

        public Creature master;


        /// <summary>
        /// If you don't add a master for the glow, you can't create outline for sprite unless you set it later by yourself
        /// </summary>
        /// <param name="master_">add target creature to auto gen the sprite outline</param>
        public void Initialize(Creature master_, Color glowColor_, byte alphaWithoutPulsing_ = 255, bool pulsing_ = false, byte pulsingSpeed_ = 1,
            byte alphaPulsingMax_ = 255, byte alphaPulsingMin_ = 0) {

            // The glow texture is only taken from the master here. Without a master, glowTexture
            // stays null and Draw does nothing.
            master = master_;
            glowTexture = master != null ? master.texture : null;
            glowColor = glowColor_;
            // The steady alpha is also written into the starting colour.
            alphaWithoutPulsing = glowColor.A = alphaWithoutPulsing_;

            pulsing = pulsing_;
            
            pulsingSpeed = pulsingSpeed_;

            // The bounds are swapped if they are reversed, so min is never greater than max.
            if(alphaPulsingMax_ < alphaPulsingMin_) {
                var temp = alphaPulsingMin_;
                alphaPulsingMin_ = alphaPulsingMax_;
                alphaPulsingMax_ = temp;
            }


            alphaPulsingMax = alphaPulsingMax_;
            alphaPulsingMin = alphaPulsingMin_;

            // Pulsing always starts from zero alpha and grows toward the max. The clamp just
            // before is overwritten by the zero.
            if (pulsing) {
                stopPulsing = false;
                fadeOut = false;
                if (glowColor.A >= alphaPulsingMax) {
                    glowColor.A = alphaPulsingMax;
                }
                else if (glowColor.A <= alphaPulsingMin) {
                    glowColor.A = alphaPulsingMin;
                }
                growing = true;
                currentAlpha = glowColor.A = 0;
            }
        }


        /// <summary>
        /// Unlike Initialize, Reset keeps the current glowTexture and turns the glow off. Only the
        /// pulsing path turns it back on.
        /// </summary>
        public void Reset(Creature master_, Color glowColor_, byte alphaWithoutPulsing_ = 255, bool pulsing_ = false, byte pulsingSpeed_ = 1,
            byte alphaPulsingMax_ = 255, byte alphaPulsingMin_ = 0) {
            master = master_;

            glowColor = glowColor_;
            alphaWithoutPulsing = alphaWithoutPulsing_;
            pulsing = pulsing_;
            pulsingSpeed = pulsingSpeed_;
            alphaPulsingMax = alphaPulsingMax_;
            alphaPulsingMin = alphaPulsingMin_;
            doOutlineGlow = false;
            alreadyEnabled = false;
            changingColor = false;
            growing = true;

            // EnablePulsing also calls EnableGlow, so a pulsing reset is visible immediately.
            if (pulsing_) {
                EnablePulsing(alphaPulsingMax_, alphaPulsingMin_, pulsingSpeed_);
            }
        }

        /// <summary>
        /// Both inputs get the same alpha, so only red, green and blue are blended. Each channel is
        /// truncated: from R 0 to 200 at 0.25 gives 50.
        /// </summary>
        private Color LerpColor(Color a, Color b, float percentage) {
            a.A = currentAlpha;
            b.A = currentAlpha;

            byte Red = (byte)(MathHelper.Lerp(a.R, b.R, percentage));
            byte Green = (byte)(MathHelper.Lerp(a.G, b.G, percentage));
            byte Blue = (byte)(MathHelper.Lerp(a.B, b.B, percentage)); ;
            byte Alpha = (byte)MathHelper.Lerp(a.A, b.A, percentage);
            return new Color(Red, Green, Blue, Alpha);
        }
        /// <summary>
        /// If you set smooth change to true, the glow color will change smoothly from a color to another.
        /// This function will overwrite the alpha value of target color. Just no need to worry about it.
        /// </summary>
        public void ChangeGlowColor(Color newGlowColor, bool smoothChange = true, float colorChangingSpeed = 0.01f) {
            // The target's alpha is forced to the current alpha so the comparisons below only look
            // at RGB.
            newGlowColor.A = currentAlpha;
            if (glowColor == newGlowColor)
                return;


            if (smoothChange) {
                // If a transition to the same target is already under way, it is not restarted
                // from zero.
                newColor.A = currentAlpha;
                if (newColor == newGlowColor)
                    return;

                changingColor = true;
                colorChangeSpeed = colorChangingSpeed;
                newColor = newGlowColor;
                colorChangePercentage = 0f;
            }
            else {
                // An instant change just swaps the colour and keeps the current alpha.
                glowColor = newGlowColor;
                glowColor.A = currentAlpha;
            }
        }

        public void ChangeAlphaWithoutPulsing(byte newAlphaWithoutPulsing) {
            alphaWithoutPulsing = newAlphaWithoutPulsing;
        }

        public void ChangeSpeed(byte newSpeed) {
            pulsingSpeed = newSpeed;
        }


        /// <summary>
        /// A second call while enabled is ignored.
        /// </summary>
        public void EnableGlow() {
            if (alreadyEnabled)
                return;

            doOutlineGlow = true;
            fadeOut = false;
            alreadyEnabled = true;
        }

        public void DisableGlow(bool fade = true) {
            if (!alreadyEnabled)
                return;

            // Without fade, the glow is hidden at once and its alpha reset to zero.
            if (!fade) {
                doOutlineGlow = false;
                currentAlpha = 0;
            }
            else {
                // Zeroing all alpha targets and setting fadeOut makes UpdateOutline run
                // UpdateFadeOut until the alpha reaches 0.
                alphaWithoutPulsing = alphaPulsingMin = alphaPulsingMax = 0;
                // This halves the step, rounding down: the byte division is integer, so 5 gives
                // 2.5 and then 2, and 1 gives 0. UpdateFadeOut raises a zero step back to 1.
                ChangeSpeed((byte)(pulsingSpeed / 2 + 0.5f));
                growing = false;
                pulsing = false;
                fadeOut = true;
            }
            alreadyEnabled = false;
        }

        /// <summary>
        /// The bounds are ordered as in Initialize before they are stored.
        /// </summary>
        public void EnablePulsing(byte alphaMax, byte alphaMin, byte pulsespeed) {
            if (alphaMax < alphaMin) {
                var temp = alphaMin;
                alphaMin = alphaMax;
                alphaMax = temp;
            }

            pulsingSpeed = pulsespeed;

            EnableGlow();

            pulsing = true;
            alphaPulsingMax = alphaMax;
            alphaPulsingMin = alphaMin;

            stopPulsing = false;

            if (alreadyEnabled)
                return;

            if (currentAlpha > alphaMax) {
                growing = false;
            }
            else {
                growing = true;
            }
        }

        /// <summary>
        /// Both pulse bounds collapse onto the steady alpha, so the next bounce lands on it and
        /// ends the pulse.
        /// </summary>
        public void DisablePulsing(bool immediateStop = false) {
            alphaPulsingMax = alphaWithoutPulsing;
            alphaPulsingMin = alphaWithoutPulsing;

            if (immediateStop) {
                // An immediate stop jumps the alpha to the steady value. The pulsing flag itself
                // is left as it was.
                glowColor.A = currentAlpha = alphaWithoutPulsing;
                return;
            }

            stopPulsing = true;

            if (currentAlpha > alphaWithoutPulsing) {
                growing = false;
            }
            else {
                growing = true;
            }
        }


        public void Update() {

            // A disabled glow is forced fully transparent every frame.
            if (!doOutlineGlow) {
                currentAlpha = 0;
                glowColor.A = 0;
                return;
            }

            UpdateOutline();
        }

        private void UpdateOutline() {
            // Pulsing takes priority over fading, and fading over easing. The colour blend runs
            // after the alpha step so it uses the new alpha.
            if (pulsing) {
                UpdatePulsing();

            }
            else if (fadeOut) {
                UpdateFadeOut();

            }
            else {
                UpdateNormal();
            }

            if (changingColor)
                UpdateColorChange();

            glowColor.A = currentAlpha;
        }

        private void UpdateFadeOut() {
            if (pulsingSpeed <= 0)
                pulsingSpeed = 1;


            // The subtraction is done in int, so the check catches what would otherwise wrap a
            // byte. With an alpha of 3 and a step of 2, the alpha goes to 1, then to 0, and the
            // glow turns off.
            if (currentAlpha - pulsingSpeed <= 0) {
                currentAlpha = 0;
                doOutlineGlow = false;
                fadeOut = false;
            }
            else {
                currentAlpha -= pulsingSpeed;
            }
        }

        /// <summary>
        /// This eases currentAlpha toward alphaWithoutPulsing by pulsingSpeed each update.
        /// </summary>
        private void UpdateNormal() {
            if (currentAlpha == alphaWithoutPulsing) {
                return;
            }



            // When the target is within one step, the alpha snaps to it instead of overshooting.
            // With an alpha of 100, a target of 105 and a step of 10, it lands on 105.
            if (currentAlpha < alphaWithoutPulsing && currentAlpha + pulsingSpeed >= alphaWithoutPulsing) {
                currentAlpha = alphaWithoutPulsing;
            }
            else if (currentAlpha > alphaWithoutPulsing && currentAlpha - pulsingSpeed <= alphaWithoutPulsing) {
                currentAlpha = alphaWithoutPulsing;
            }
            else {
                if (currentAlpha < alphaWithoutPulsing)
                    currentAlpha += pulsingSpeed;
                else
                    currentAlpha -= pulsingSpeed;
            }
        }


        private void UpdatePulsing() {
            if (pulsingSpeed <= 0) {
                pulsingSpeed = 1;
            }

            if (growing) {
                // The int sum avoids byte overflow near 255. With min 50, max 200 and a step of
                // 30, an alpha of 180 clamps to 200 and turns downward.
                if (currentAlpha + pulsingSpeed <= alphaPulsingMax) {
                    currentAlpha += pulsingSpeed;
                }
                else {
                    currentAlpha = alphaPulsingMax;
                    growing = false;
                }
            }
            else {
                if (currentAlpha - pulsingSpeed >= alphaPulsingMin) {
                    currentAlpha -= pulsingSpeed;
                }
                else {
                    currentAlpha = alphaPulsingMin;
                    growing = true;
                }
            }


            // A pending stop only completes on an exact match with the steady alpha. The collapsed
            // bounds from DisablePulsing make this certain.
            if(stopPulsing && currentAlpha == alphaWithoutPulsing) {
                pulsing = false;
                stopPulsing = false;
            }
        }

        private void UpdateColorChange() {
            colorChangePercentage += colorChangeSpeed;

            if (colorChangePercentage >= 1f)
                colorChangePercentage = 1f;

            // The blend starts from the current, already partly blended colour rather than the
            // original one, so each step covers a growing fraction of the remaining gap. At 0.01
            // per update, the first step covers 1%.
            var temp = LerpColor(glowColor, newColor, colorChangePercentage);
            temp.A = currentAlpha;
            glowColor = temp;

            // At 100%, the colour is set exactly to the target to remove rounding drift, and the
            // transition ends.
            if (colorChangePercentage == 1f) {
                newColor.A = currentAlpha;
                glowColor = newColor;
                colorChangePercentage = 0f;
                changingColor = false;
            }
        }




        public void Draw(SpriteBatch spriteBatch) {

            if (!doOutlineGlow)
                return;



            // The outline texture has to be resolved before drawing, because the master's sprite
            // sheet can change.
            CheckNullTexture();

            if (glowTexture == null)
                return;

            if(master != null) {
                DrawMasterGlow(spriteBatch);
                return;
            }


            // Without a master, the texture is drawn plainly at Position with no outline offsets.
            spriteBatch.Draw(glowTexture, Position, glowColor);
        }

        private void CheckNullTexture() {
            if (master != null) {
                if (glowTexture != null) {
                    // The cached outline is kept while its size matches the master's current
                    // texture.
                    if (master.texture.Bounds == glowTexture.Bounds) {
                        return;
                    }
                }

                // Looks up the outline by the animator's name, and asks ContentBank to build it
                // from the master's texture if the lookup gives nothing.
                glowTexture = ContentBank.instance.GetTexture(master.Animator.GetTextureNameOutline());
                if (glowTexture == null) {
                    ContentBank.instance.LoadOutlineForTexture(master.texture, master.Animator.GetTextureNameOutline());
                    glowTexture = ContentBank.instance.GetTexture(master.Animator.GetTextureNameOutline());
                }
            }
        }

        private void DrawMasterGlow(SpriteBatch spriteBatch) {
            // The sprite is mirrored when the creature faces away from the direction its art was
            // drawn in.
            var effect = master.facingRight != master.spriteOrientationRight ? SpriteEffects.FlipHorizontally : SpriteEffects.None;

            Color temp = glowColor;
            // While invincible, the outline drops to 10% alpha, so 200 becomes 20.
            if (master.invisFrames > 3) {
                temp.A = (byte)(temp.A * 0.1f);
            }
            // For more than 10 invisibility frames, the outline is drawn only on even ticks, so it
            // flickers.
            if (master.invisFrames > 10) {
                if ((master.GetT() % 2) == 0) {
                    // Four copies shifted by one pixel each way leave a one-pixel rim around the
                    // sprite drawn over them, at layer 0.01.
                    spriteBatch.Draw(glowTexture, master.spritePosition + new Vector2(-1, 0),
                                          master.Animator.GetTextureRectangle(), temp,
                                          master.spriteRotation, master.GetSpriteOrigin(), master.spriteScale,
                                          effect, 0.01f);

                    spriteBatch.Draw(glowTexture, master.spritePosition + new Vector2(1, 0),
                                          master.Animator.GetTextureRectangle(), temp,
                                          master.spriteRotation, master.GetSpriteOrigin(), master.spriteScale,
                                          effect, 0.01f);

                    spriteBatch.Draw(glowTexture, master.spritePosition + new Vector2(0, -1),
                                          master.Animator.GetTextureRectangle(), temp,
                                          master.spriteRotation, master.GetSpriteOrigin(), master.spriteScale,
                                          effect, 0.01f);

                    spriteBatch.Draw(glowTexture, master.spritePosition + new Vector2(0, 1),
                                          master.Animator.GetTextureRectangle(), temp,
                                          master.spriteRotation, master.GetSpriteOrigin(), master.spriteScale,
                                          effect, 0.01f);
                }
            }
            else {
                spriteBatch.Draw(glowTexture, master.spritePosition + new Vector2(-1, 0),
                                          master.Animator.GetTextureRectangle(), temp,
                                          master.spriteRotation, master.GetSpriteOrigin(), master.spriteScale,
                                          effect, 0.01f);

                spriteBatch.Draw(glowTexture, master.spritePosition + new Vector2(1, 0),
                                      master.Animator.GetTextureRectangle(), temp,
                                      master.spriteRotation, master.GetSpriteOrigin(), master.spriteScale,
                                      effect, 0.01f);

                spriteBatch.Draw(glowTexture, master.spritePosition + new Vector2(0, -1),
                                      master.Animator.GetTextureRectangle(), temp,
                                      master.spriteRotation, master.GetSpriteOrigin(), master.spriteScale,
                                      effect, 0.01f);

                spriteBatch.Draw(glowTexture, master.spritePosition + new Vector2(0, 1),
                                      master.Animator.GetTextureRectangle(), temp,
                                      master.spriteRotation, master.GetSpriteOrigin(), master.spriteScale,
                                      effect, 0.01f);
            }
        }


    }
}
