/*
 * A lever prop that switches a list of MovingPlatform objects when hit. An accepted hit calls
 * ToggleThis, which by leverType flips or sets toggled, may start a countdown in timer and changes
 * each platform's Activated flag. Every frame Update fades the lit sprite and calls UpdateLever.
 * For Toggle levers, UpdateLever re-arms the lever when the countdown ends. For Timed levers, it
 * switches the platforms off, re-arms once a platform is back at its original start, and copies
 * state to the platform's other lever.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace LanneRia.GameObjects
{
    /// <summary>
    /// Built on Enemy so attacks reach TakeDamage; the constructor disables collisions, pushing,
    /// jump-on, bleeding and hit stop.
    /// </summary>
    class Lever : Enemy
    {
        public LeverType leverType = LeverType.Activate;

        int time;
        /// <summary>
        /// Frames left in a countdown of time frames, lowered once per UpdateLever call for Toggle
        /// and Timed levers; Update keeps forceUpdate set only while it is above zero.
        /// </summary>
        int timer;

        /// <summary>
        /// False while the lever refuses hits; Update also copies it into makeHitSound and
        /// hitSparks, so a locked lever gives no hit feedback.
        /// </summary>
        public bool canToggle;
        public bool toggled;

        public int ID;
        public bool toggledAtStart;

        public List<MovingPlatform> movingplatforms;
        public Lever partner;

        QuickAnimData switchActive;
        QuickAnimData switchInactive;

        /// <summary>
        /// Weight of the lit sprite over the unlit one, moved 0.02 per frame toward 1 while toggled
        /// and toward 0 otherwise, so a full fade takes about 50 frames.
        /// </summary>
        float activeAlpha;

        public static Color col1 = new Color(78, 255, 255);
        public static Color col2 = new Color(98, 238, 140);

        public Lever(LeverType type0, Vector2 position, int width, int height,
            int time0, bool toggledAtStart_, int id, byte room)
        {
            // Starts empty; only platforms later added here are switched by this lever.
            movingplatforms = new List<MovingPlatform>();

            NoCollisions = true;
            ignoreCreatureJumpOn = ignoreCreaturePushing = true;
            oldPosition = Position = position;
            Width = width;
            Height = height;
            leverType = type0;

            time = time0;

            toggledAtStart = toggledAtStart_;

            gameobjType = GOType.monster;
            type = CreatureType.prop;
            Name = "Lever";
            Remove = false;

            switchActive = new QuickAnimData(ContentBank.instance.GetTexture("switch_active"),
                35, 54, 5, 0, 5, 9, 1, true, false, Color.White, -1, new Rectangle());

            switchActive.InitializeRows(0, 1, -1);

            switchInactive = new QuickAnimData(ContentBank.instance.GetTexture("switch_inactive"),
                35, 54, 4, 0, 4, 9, 0, true, false, Color.White, -1, new Rectangle());

            // activeAlpha still starts at 0, so a lever created toggled fades its lit sprite in
            // over its first frames.
            toggled = toggledAtStart;
            canToggle = true;

            bleeds = false;
            noHitStop = true;
            hitStop = 0;

            ID = id;
            roomID = room;

            HP = 999;
            Weight = 40;

            noHitStop = true;
            hitSparks = false;

            activeAlpha = 0;
        }

        public override void Update()
        {
            makeHitSound = hitSparks = canToggle;

            switchActive.Animate();
            switchInactive.Animate();

            UpdateLever();

            if (toggled && t % 6 == 0)
            {
                FunctionDump.EmitPixelParticles(1, worldCollider, Color.Lerp(col1, col2, RNG.GetF(0f, 1f)), 46, 64, 
                    0f, 0f, -0.8f, -0.3f);
            }

            if(canToggle)
            {
                noHitStop = true;
                hitStop = 0;
            }
            
            if(timer > 0)
            {
                forceUpdate = true;
            }
            else
            {
                forceUpdate = false;
            }

            t++;
        }

        public void UpdateLever()
        {
            if (toggled && activeAlpha < 1.0f)
            {
                activeAlpha += 0.02f;
                if (activeAlpha >= 1f)
                {
                    activeAlpha = 1;
                }
            }
            else
            {
                if (activeAlpha > 0)
                {
                    activeAlpha -= 0.02f;

                    if (activeAlpha <= 0)
                    {
                        activeAlpha = 0;
                    }
                }
            }

            switch(leverType)
            {
                // Toggle levers re-arm once the countdown runs out, clamping the timer to 0.
                case LeverType.Toggle:
                    timer--;

                    if (timer <= 0 && !canToggle)
                    {
                        timer = 0;
                        canToggle = true;
                    }
                    break;
                // Timed levers, once the countdown has run out: every frame each platform is
                // switched off, and the lever is re-armed and untoggled only when a platform sits
                // at its originalStartPos. Until then MovingPlatform keeps a switched-off Timed
                // platform moving back there.
                case LeverType.Timed:
                    timer--;

                    if (timer <= 0 && !canToggle)
                    {
                        foreach (MovingPlatform m in movingplatforms)
                        {
                            if(m.Position == m.originalStartPos)
                            {
                                timer = 0;
                                canToggle = true;
                                toggled = false;
                            }
                            m.Activated = false;

                            // The resulting state is copied to the other lever registered on the
                            // platform so both show the same lock and countdown.
                            if(this == m.lever1)
                            {
                                if(m.lever2 != null)
                                {
                                    m.lever2.toggled = this.toggled;
                                    m.lever2.canToggle = this.canToggle;
                                    m.lever2.timer = this.timer;
                                }
                            }
                            else if(this == m.lever2)
                            {
                                if(m.lever1 != null)
                                {
                                    m.lever1.toggled = this.toggled;
                                    m.lever1.canToggle = this.canToggle;
                                    m.lever1.timer = this.timer;
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // drawColor is dimmed by the room's SecretAlpha for hidden levers and restored at the
            // end, so the dimming does not build up over frames; e.g. alpha 255 with SecretAlpha
            // 0.5 draws with 127.
            Color toUse = drawColor;

            if(hidden)
            {
                drawColor.A = (byte)(drawColor.A - drawColor.A * RoomManager.instance.currentRoom.SecretAlpha);
            }

            // The unlit sprite is drawn until the fade completes. The lit one goes on top at a
            // slightly higher depth with activeAlpha as its alpha, so the two cross-fade.
            if (activeAlpha < 1.0f)
            {
                spriteBatch.Draw(switchInactive.tex, Position + new Vector2(-5, -9), switchInactive.GetRect(),
                drawColor, 0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.1f);
            }

            if (activeAlpha > 0)
            {
                float alpha = hidden ? activeAlpha - (activeAlpha * RoomManager.instance.currentRoom.SecretAlpha) : activeAlpha;
                spriteBatch.Draw(switchActive.tex, Position + new Vector2(-5, -9), switchActive.GetRect(),
                new Color(drawColor, alpha), 0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.101f);
            }

            if (hidden)
            {
                drawColor = toUse;
            }
        }

        /// <summary>
        /// Any attack not named "axe" or "crossblade" tries to toggle the lever.
        /// </summary>
        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
            if(atk.Name != "axe" && atk.Name != "crossblade")
            {
                ToggleThis();
            }
        }

        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
        }

        public void ToggleThis()
        {
            switch(leverType)
            {
                // Activate is one-way: a toggled lever ignores hits, Reset keeps toggled as it is,
                // and only LeverReset restores toggledAtStart. Platforms are flipped rather than
                // forced on.
                case LeverType.Activate:
                    if (toggled) return;
                    toggled = true;
                    canToggle = false;

                    AudioManager.PlaySound("HitSwitch", RNG.GetF(0.6f, 0.8f), RNG.GetF(-0.15f, 0.15f));

                    foreach (MovingPlatform m in movingplatforms)
                    {
                        m.Activated = !m.Activated;
                    }
                    break;
                case LeverType.Toggle:
                    if (!canToggle) return;
                    canToggle = false;
                    timer = time;
                    toggled = !toggled;

                    AudioManager.PlaySound("HitSwitch", RNG.GetF(0.6f, 0.8f), RNG.GetF(-0.15f, 0.15f));

                    foreach (MovingPlatform m in movingplatforms)
                    {
                        m.Activated = !m.Activated;
                    }
                    break;
                // Timed forces platforms on and starts the countdown. Example: time 600 and first
                // platform Wait 120 give each platform LeverTimer 600 - 240 = 360, then the
                // lever's timer becomes 840.
                case LeverType.Timed:
                    if (!canToggle) return;
                    canToggle = false;
                    timer = time;
                    toggled = true;

                    AudioManager.PlaySound("HitSwitch", RNG.GetF(0.6f, 0.8f), RNG.GetF(-0.15f, 0.15f));

                    foreach (MovingPlatform m in movingplatforms)
                    {
                        m.Activated = true;
                        // The platform later holds at its far end for the larger of its own wait
                        // and LeverTimer.
                        m.LeverTimer = timer - m.Wait * 2;
                        m.MoveTime = 0;

                        if(this == m.lever1)
                        {
                            if(m.lever2 != null)
                            {
                                m.lever2.toggled = this.toggled;
                                m.lever2.canToggle = this.canToggle;
                                m.lever2.timer = this.timer;
                            }
                        }
                        else if(this == m.lever2)
                        {
                            if(m.lever1 != null)
                            {
                                m.lever1.toggled = this.toggled;
                                m.lever1.canToggle = this.canToggle;
                                m.lever1.timer = this.timer;
                            }
                        }
                    }

                    // The extension uses only the first platform's Wait and comes after the copies
                    // above, so linked levers get the unextended timer.
                    if(movingplatforms.Count > 0)
                    {
                        timer += (movingplatforms[0].Wait * 2);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Re-arms the lever and restarts the countdown but keeps toggled, snapping the fade to it
        /// and setting each platform's Activated to match.
        /// </summary>
        public override void Reset()
        {
            timer = time;
            canToggle = true;

            if (toggled)
            {
                activeAlpha = 1f;
            }
            else
            {
                activeAlpha = 0;
            }

            foreach (MovingPlatform m in movingplatforms)
            {
                m.Activated = toggled;
            }
        }

        /// <summary>
        /// Returns to toggledAtStart; DoNotReturn platforms switched on by this are moved straight
        /// to their end.
        /// </summary>
        public void LeverReset()
        {
            timer = time;
            toggled = toggledAtStart;
            canToggle = true;

            foreach (MovingPlatform m in movingplatforms)
            {
                m.Activated = toggled;

                if(m.Activated && m.DoNotReturn)
                {
                    m.SkipToEnd();
                }
            }
        }
    }
}
