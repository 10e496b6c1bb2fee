/*
 * Holds one binding per action for three input kinds: keyboard Keys, controller Buttons and the
 * game's MouseButtons enum. Each group covers the same fourteen actions (jump, two attacks, sub,
 * two dashes, four directions, start, select and two swaps). Because this is a struct, assigning
 * it copies every binding. Any mouse field that is never set stays at MouseButtons.None.
 */
using Microsoft.Xna.Framework.Input;

namespace LanneRia
{
    //For stuff that you do not want to be able to edit, so don't put them in ENUMS, but rather predefined
    public struct Keybindings
    {
        //====Keyboard and mouse====
        public Keys JumpKey;
        public Keys LightAttackKey;
        public Keys HeavyAttackKey;
        public Keys SubKey;
        public Keys LDashKey;
        public Keys RDashKey;
        public Keys UpKey;
        public Keys DownKey;
        public Keys LeftKey;
        public Keys RightKey;

        public Keys StartKey;
        public Keys SelectKey;

        /// <summary>
        /// The swap keys come in a left/right pair, like the dash keys.
        /// </summary>
        public Keys LSwapKey;
        public Keys RSwapKey;

        //====Controller====
        public Buttons JumpButton;
        /// <summary>
        /// The controller fields follow the same action order as the keyboard group above, so the
        /// two groups can be matched field by field.
        /// </summary>
        public Buttons LightAttackButton;
        public Buttons HeavyAttackButton;
        public Buttons SubButton;
        public Buttons LDashButton;
        public Buttons RDashButton;
        public Buttons UpButton;
        public Buttons DownButton;
        public Buttons LeftButton;
        public Buttons RightButton;
        public Buttons StartButton;
        public Buttons SelectButton;
        public Buttons LSwapButton;
        public Buttons RSwapButton;

        //====Mouse====
        public MouseButtons JumpMouseButton;
        /// <summary>
        /// Mouse fields use the game's own MouseButtons enum, so each action can be bound to a
        /// mouse button as well.
        /// </summary>
        public MouseButtons LightAttackMouseButton;
        public MouseButtons HeavyAttackMouseButton;
        public MouseButtons SubMouseButton;
        public MouseButtons LDashMouseButton;
        public MouseButtons RDashMouseButton;
        public MouseButtons UpMouseButton;
        public MouseButtons DownMouseButton;
        public MouseButtons LeftMouseButton;
        public MouseButtons RightMouseButton;
        public MouseButtons StartMouseButton;
        public MouseButtons SelectMouseButton;
        public MouseButtons LSwapMouseButton;
        public MouseButtons RSwapMouseButton;
    }
}
