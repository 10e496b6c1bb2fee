/*
 * Binds a keyboard key and gamepad button to a mark character, with pressed, released and held
 * flags that map handling reads.
 */
using Microsoft.Xna.Framework.Input;

namespace LanneRia
{
    class Button
    {
        public char mark;
        public bool pressed, released, held;
        public Keys Key;
        public Buttons PadButton;
        public MouseInput MouseInput;
        public string name;

        public Button(Keys key, Buttons button, char mark0)
        {
            Key = key;
            PadButton = button;
            // All three flags start false, so a new button reports no input.
            pressed = released = held = false;
            mark = mark0;
        }
    }
}
