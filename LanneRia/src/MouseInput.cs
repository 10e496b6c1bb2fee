/*
 * Tracks one mouse button across two polled MouseState snapshots and turns them into three flags:
 * pressed for the tick the button goes down, held for every tick it is down, and released for the
 * tick it comes up. MouseButton chooses which physical button the switch reads, with Back and
 * Forward mapped to the side buttons XButton1 and XButton2. UpdateMouse has to be called once per
 * tick with the current state and the previous tick's state; otherwise the edge flags compare the
 * wrong pair. Because this is a struct, it must be updated through the stored variable or element,
 * since calling UpdateMouse on a copy leaves the original flags unchanged.
 */
using Microsoft.Xna.Framework.Input;

namespace LanneRia
{
    public struct MouseInput
    {
        /// <summary>
        /// Selects the branch in UpdateMouse; None, or any value not listed, clears all three
        /// flags.
        /// </summary>
        public MouseButtons MouseButton;

        /// <summary>
        /// True only on the first tick of a press, when old is Released and current is Pressed. The
        /// next tick, with both Pressed, sets it back to false.
        /// </summary>
        public bool pressed;
        /// <summary>
        /// True only on the tick the button goes from Pressed to Released.
        /// </summary>
        public bool released;
        /// <summary>
        /// Mirrors the current state alone, so it is also true on the same tick as pressed.
        /// </summary>
        public bool held;

        /// <summary>
        /// All three flags are overwritten on each call, so a flag set on one tick never carries
        /// into the next.
        /// </summary>
        public void UpdateMouse(MouseState current, MouseState old)
        {
            switch (MouseButton)
            {
                case MouseButtons.Left:
                    // The button is down now but was up last tick: this is the rising edge.
                    if (current.LeftButton == ButtonState.Pressed
                        && old.LeftButton == ButtonState.Released)
                    {
                        pressed = true;
                    }
                    else
                    {
                        pressed = false;
                    }

                    // hold check
                    if (current.LeftButton == ButtonState.Pressed)
                    {
                        held = true;
                    }
                    else
                    {
                        held = false;
                    }

                    // release check
                    if (current.LeftButton == ButtonState.Released
                        && old.LeftButton == ButtonState.Pressed)
                    {
                        released = true;
                    }
                    else
                    {
                        released = false;
                    }
                    break;
                // This case and the ones after it repeat the Left logic against their own button
                // field.
                case MouseButtons.Right:
                    if (current.RightButton == ButtonState.Pressed
                        && old.RightButton == ButtonState.Released)
                    {
                        pressed = true;
                    }
                    else
                    {
                        pressed = false;
                    }

                    // hold check
                    if (current.RightButton == ButtonState.Pressed)
                    {
                        held = true;
                    }
                    else
                    {
                        held = false;
                    }

                    // release check
                    if (current.RightButton == ButtonState.Released
                        && old.RightButton == ButtonState.Pressed)
                    {
                        released = true;
                    }
                    else
                    {
                        released = false;
                    }
                    break;
                case MouseButtons.Middle:
                    if (current.MiddleButton == ButtonState.Pressed
                        && old.MiddleButton == ButtonState.Released)
                    {
                        pressed = true;
                    }
                    else
                    {
                        pressed = false;
                    }

                    // hold check
                    if (current.MiddleButton == ButtonState.Pressed)
                    {
                        held = true;
                    }
                    else
                    {
                        held = false;
                    }

                    // release check
                    if (current.MiddleButton == ButtonState.Released &&
                        old.MiddleButton == ButtonState.Pressed)
                    {
                        released = true;
                    }
                    else
                    {
                        released = false;
                    }
                    break;
                // Back reads the first side button, XButton1.
                case MouseButtons.Back:
                    if (current.XButton1 == ButtonState.Pressed
                        && old.XButton1 == ButtonState.Released)
                    {
                        pressed = true;
                    }
                    else
                    {
                        pressed = false;
                    }

                    // hold check
                    if (current.XButton1 == ButtonState.Pressed)
                    {
                        held = true;
                    }
                    else
                    {
                        held = false;
                    }

                    // release check
                    if (current.XButton1 == ButtonState.Released
                        && old.XButton1 == ButtonState.Pressed)
                    {
                        released = true;
                    }
                    else
                    {
                        released = false;
                    }
                    break;
                // Forward reads the second side button, XButton2.
                case MouseButtons.Forward:
                    if (current.XButton2 == ButtonState.Pressed
                        && old.XButton2 == ButtonState.Released)
                    {
                        pressed = true;
                    }
                    else
                    {
                        pressed = false;
                    }

                    // hold check
                    if (current.XButton2 == ButtonState.Pressed)
                    {
                        held = true;
                    }
                    else
                    {
                        held = false;
                    }

                    // release check
                    if (current.XButton2 == ButtonState.Released
                        && old.XButton2 == ButtonState.Pressed)
                    {
                        released = true;
                    }
                    else
                    {
                        released = false;
                    }
                    break;
                case MouseButtons.None:
                default:
                    // Clearing here keeps an unassigned button from reporting stale input.
                    pressed = released = held = false;
                    break;
            }
        }

    }
}
