/*
 * Turns raw keyboard, gamepad and mouse state into per-action button flags, keeps a short history
 * of pressed action marks for motion inputs, and watches typed keys for debug words. Initialize
 * builds fourteen action buttons and fills their bindings from the saved keybindings file, or from
 * preset two when there is no file. Each frame, Update recomputes the held, pressed and released
 * flags from the current and previous device snapshots, applies the input lock, and scans the
 * debug buffer. The threshold helpers turn triggers, sticks and DPad into digital presses, and
 * both the binding checks and the fixed menu queries use them. WriteLayout and ReadLayout store
 * and restore every key, pad button and mouse binding through the XMLHandler save and load types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XMLHandler;
using LanneRia.Colliders;
using LanneRia.GameObjects;

namespace LanneRia
{
	internal static class PlayerInput
	{
        /// <summary>
        /// Frames left before an idle ButtonBuffer is reset. Each new action press sets it to 24 in
        /// menus or 12 elsewhere, and UpdateGameButtons counts it down on frames with no press; the
        /// starting value 30 only matters until the first press.
        /// </summary>
        public static int buttondecay = 30;

        /// <summary>
        /// Keyboard snapshot for this frame and the one before it. Update only reads these
        /// snapshots, so the caller must refresh them before each Update; every pressed or released
        /// check compares a current state with its old counterpart.
        /// </summary>
        public static KeyboardState currentKey;
        public static KeyboardState oldKey;
        /// <summary>
        /// Gamepad snapshots for this frame and the previous one. Comparing them gives both the
        /// press and release edges and the keyboard-to-pad switch in UpdateGameButtons.
        /// </summary>
        public static GamePadState currentPad;
        /// <summary>
        /// Update refreshes this for PlayerIndex.One before any button is evaluated. Every trigger,
        /// stick and DPad helper returns false when the matching capability is missing.
        /// </summary>
        public static GamePadCapabilities currentPadCapabilities;
        public static GamePadState oldPad;
        /// <summary>
        /// Mouse snapshots, handed to each button's MouseInput.UpdateMouse so that mouse bindings
        /// produce their own held, pressed and released flags.
        /// </summary>
        public static MouseState currentMouse;
        public static MouseState oldMouse;

        /// <summary>
        /// Name and folder of the keybindings file. WriteLayout creates the folder when it is
        /// absent, and ReadLayout treats a missing folder or a missing file as no saved layout.
        /// </summary>
        static string saveName = "LanneRiaKeybindings.data";
        static string savePath = "Content/Data";

        /// <summary>
        /// All fourteen action buttons in the order Initialize adds them. UpdateGameButtons walks
        /// this order, so marks from presses in the same frame enter ButtonBuffer in this order.
        /// </summary>
        static List<Button> buttons;
        /// <summary>
        /// Named action buttons. Each one carries a keyboard key, a pad button, a mouse binding and
        /// a one-character mark that GetMotion searches for.
        /// </summary>
        public static Button jump;
        public static Button attackLight;
        public static Button attackHeavy;
        public static Button sub;
        public static Button left;
        public static Button right;
        public static Button up;
        public static Button down;
        public static Button start;
        public static Button select;
        public static Button dashL;
        public static Button dashR;
        public static Button swapL;
        public static Button swapR;

        /// <summary>
        /// Frames of locked input. While it is above zero, Update clears every button's pressed,
        /// held and released flags after computing them, then counts the lock down by one.
        /// </summary>
        public static int LockInput;
        /// <summary>
        /// One-character action marks in press order, read by GetMotion. After an idle reset the
        /// buffer holds a single empty string at index 0, and GetMotion never compares that entry.
        /// </summary>
        public static List<string> ButtonBuffer;
        /// <summary>
        /// True when the last device to change state was the gamepad. Switching in either direction
        /// calls RoomManager.UpdateTexts once.
        /// </summary>
        public static bool IsUsingGamepad;
        /// <summary>
        /// The first pressed key from the previous frame. Keeping it means a held key adds only one
        /// entry to debugInput.
        /// </summary>
        public static Keys lastPressedKey;
        /// <summary>
        /// Upper-cased names of recently typed keys. GetDebugInput joins them and
        /// CheckDebugCheatInput searches the result for debug words; the list is cleared when
        /// debugInputTimer runs out or when a word matches.
        /// </summary>
        public static List<string> debugInput;
        public static int debugInputTimer = 0;

        /// <summary>
        /// Returns the same list instance that the class updates, not a copy, so callers see live
        /// flags.
        /// </summary>
        public static List<Button> getButtons { get { return buttons; } }

		/// <summary>
		/// Must run before Update or any layout method, because those methods dereference the
		/// buttons and ButtonBuffer. The constructor bindings here equal preset two;
		/// GetButtonLayout then overwrites keys, pad buttons and mouse bindings from the file or
		/// from the preset.
		/// </summary>
		public static void Initialize()
		{
            //SET BINDINGS HERE (controller or keyboard)
			// INPUT START
			buttons = new List<Button>();
			// The third argument is the mark appended to ButtonBuffer on a press. Motion strings
			// for GetMotion therefore use A for jump, B for light attack, C for heavy attack, E
			// for sub, Q and W for the dashes, L R U D for the directions, S for start and P for
			// select.
			jump = new Button(Keys.Z, Buttons.A, 'A');
			jump.MouseInput.MouseButton = MouseButtons.None;
			attackLight = new Button(Keys.X, Buttons.X, 'B');
			attackLight.MouseInput.MouseButton = MouseButtons.None;
			attackHeavy = new Button(Keys.C, Buttons.B, 'C');
			attackHeavy.MouseInput.MouseButton = MouseButtons.None;
            sub = new Button(Keys.D, Buttons.Y, 'E');
			sub.MouseInput.MouseButton = MouseButtons.None;
            dashL = new Button(Keys.A, Buttons.LeftShoulder, 'Q');
			dashL.MouseInput.MouseButton = MouseButtons.None;
            dashR = new Button(Keys.S, Buttons.RightShoulder, 'W');
			dashR.MouseInput.MouseButton = MouseButtons.None;
			left = new Button(Keys.Left, Buttons.LeftThumbstickLeft, 'L');
			right = new Button(Keys.Right, Buttons.LeftThumbstickRight, 'R');
			up = new Button(Keys.Up, Buttons.LeftThumbstickUp, 'U');
			down = new Button(Keys.Down, Buttons.LeftThumbstickDown, 'D');
			start = new Button(Keys.Enter, Buttons.Start, 'S');
			select = new Button(Keys.Tab, Buttons.Back, 'P');
            // The swap buttons get a blank mark, and UpdateGameButtons also skips them, so they
            // never appear in ButtonBuffer and cannot break up a motion.
            swapL = new Button(Keys.Q, Buttons.LeftTrigger, ' ');
            swapR = new Button(Keys.W, Buttons.RightTrigger, ' ');

			up.name = "上/互动";
			down.name = "下/蹲伏";
			left.name = "Left";
			right.name = "Right";
			jump.name = "跳";
			attackLight.name = "普通攻击";
			attackHeavy.name = "重击";
			dashL.name = "左冲";
			dashR.name = "右冲";
            sub.name = "Sub Weapon / Item";
			start.name = "开始";
			select.name = "地图/物品栏";
            swapL.name = "Swap Left";
            swapR.name = "Swap Right";
			
			// The add order fixes the order of marks when several actions are pressed in one
			// frame. For example, pressing jump and light attack together records A before B,
			// because jump comes first in this list.
			buttons.Add(jump);
            buttons.Add(dashR);
			buttons.Add(dashL);
			buttons.Add(attackLight);
			buttons.Add(attackHeavy);
			buttons.Add(sub);
			buttons.Add(left);
			buttons.Add(right);
			buttons.Add(up);
			buttons.Add(down);
            buttons.Add(start);
            buttons.Add(select);
            buttons.Add(swapL);
            buttons.Add(swapR);
            // INPUT END

            ButtonBuffer = new List<String>();
            // Runs only after every button exists, because ReadLayout or the fallback preset
            // writes into each of them and SetMouseButtonsToNone touches all fourteen.
            GetButtonLayout();
			lastPressedKey = Keys.None;

			debugInput = new List<string>();
			debugInputTimer = 0;
            IsUsingGamepad = false;
		}

        /// <summary>
        /// Is anything on the keyboard or controller pressed down?
        /// </summary>
        /// <returns></returns>
        public static bool AnyKeyPressed()
        {
            // Reads the pressed flags left by the last Update. It reports only a fresh press of a
            // bound action, not a held one and not an unbound key, and it is false throughout a
            // LockInput period.
            foreach (Button button in buttons)
                if (button.pressed) return true;

            return false;
        }

        public static bool CheckIfAnyFloatWorkingPadButtonIsHeld()
        {
            // True when any trigger, stick direction or DPad direction passes its threshold,
            // whether or not that control is bound to an action. Sticks count from 0.3 and
            // triggers from 0.6, each gated on the pad's capabilities.
            if (LSDownHeld() || LSRightHeld() || LSUpHeld() || LSLeftHeld() || RSDownHeld() || RSRightHeld() || RSUpHeld() || RSLeftHeld() || DpadDownHeld() || DpadRightHeld() || DpadUpHeld() || DpadLeftHeld() || LTHeld() || RTHeld())
                return true;

            return false;
        }

        public static void GetButtonLayout()
        {
            // Falls back to preset two and saves it only when no keybindings file is found. The
            // first run therefore creates the file, and later runs load it.
            if (!ReadLayout())
            {
                SetLayOutPresetTwo();
                WriteLayout();
            }
        }

        public static void WipeMotions()
        {
            // Empties ButtonBuffer completely, without the empty sentinel that the idle reset
            // leaves behind. GetMotion calls this after a match.
            ButtonBuffer.Clear();
        }

        /// <summary>
        /// Sets every key and pad button. Compared with preset two, it moves jump and the attacks
        /// to S, D and F, puts sub on W and pad B, and swaps the trigger and shoulder roles of the
        /// dashes and swaps. None of the presets save, so WriteLayout must follow to persist any of
        /// them.
        /// </summary>
        public static void SetLayOutPresetOne()
        {
            //fake-const stuff here
            jump.Key = Keys.S;
            jump.PadButton = Buttons.A;
            attackLight.Key = Keys.D;
            attackLight.PadButton = Buttons.X;
            attackHeavy.Key = Keys.F;
            attackHeavy.PadButton = Buttons.Y;
            sub.Key = Keys.W;
            sub.PadButton = Buttons.B;
            dashL.Key = Keys.A;
            dashL.PadButton = Buttons.LeftTrigger;
            dashR.Key = Keys.C;
            dashR.PadButton = Buttons.RightTrigger;
            left.Key = Keys.Left;
            left.PadButton = Buttons.LeftThumbstickLeft;
            right.Key = Keys.Right;
            right.PadButton = Buttons.LeftThumbstickRight;
            up.Key = Keys.Up;
            up.PadButton = Buttons.LeftThumbstickUp;
            down.Key = Keys.Down;
            down.PadButton = Buttons.LeftThumbstickDown;
            start.Key = Keys.Enter;
            start.PadButton = Buttons.Start;
            select.Key = Keys.Tab;
            select.PadButton = Buttons.Back;
            swapL.Key = Keys.Q;
            swapL.PadButton = Buttons.LeftShoulder;
            swapR.Key = Keys.E;
            swapR.PadButton = Buttons.RightShoulder;
            //MouseInput
            SetMouseButtonsToNone();
        }

        /// <summary>
        /// Default layout. GetButtonLayout applies and saves it when no file exists, and its
        /// bindings match the ones given in Initialize.
        /// </summary>
        public static void SetLayOutPresetTwo()
        {
            //fake-const stuff here
            jump.Key = Keys.Z;
            jump.PadButton = Buttons.A;
            attackLight.Key = Keys.X;
            attackLight.PadButton = Buttons.X;
            attackHeavy.Key = Keys.C;
            attackHeavy.PadButton = Buttons.B;
            sub.Key = Keys.D;
            sub.PadButton = Buttons.Y;
            dashL.Key = Keys.A;
            dashL.PadButton = Buttons.LeftShoulder;
            dashR.Key = Keys.S;
            dashR.PadButton = Buttons.RightShoulder;
            left.Key = Keys.Left;
            left.PadButton = Buttons.LeftThumbstickLeft;
            right.Key = Keys.Right;
            right.PadButton = Buttons.LeftThumbstickRight;
            up.Key = Keys.Up;
            up.PadButton = Buttons.LeftThumbstickUp;
            down.Key = Keys.Down;
            down.PadButton = Buttons.LeftThumbstickDown;
            start.Key = Keys.Enter;
            start.PadButton = Buttons.Start;
            select.Key = Keys.Tab;
            select.PadButton = Buttons.Back;
            swapL.Key = Keys.Q;
            swapL.PadButton = Buttons.LeftTrigger;
            swapR.Key = Keys.W;
            swapR.PadButton = Buttons.RightTrigger;
            //MouseInput
            SetMouseButtonsToNone();
        }

        /// <summary>
        /// Keyboard-and-mouse layout. Only start and select get pad buttons here, so every other
        /// pad binding keeps whatever value it had before this call.
        /// </summary>
        public static void SetLayOutPresetThree()
        {
            //Mouse input, just initialized here so if accidentally left on somewhere the game doesnt hard lock
            SetMouseButtonsToNone();
            //keys
            jump.Key = Keys.Space;
            // The attacks lose their keys and respond only to the mouse bindings set further down.
            attackLight.Key = Keys.None;
            attackHeavy.Key = Keys.None;
            sub.Key = Keys.LeftShift;
            dashL.Key = Keys.Q;
            dashR.Key = Keys.E;
            left.Key = Keys.A;
            right.Key = Keys.D;
            up.Key = Keys.W;
            down.Key = Keys.S;
            start.Key = Keys.Enter;
            start.PadButton = Buttons.Start;
            select.Key = Keys.Tab;
            select.PadButton = Buttons.Back;
            jump.MouseInput.MouseButton = up.MouseInput.MouseButton = down.MouseInput.MouseButton = left.MouseInput.MouseButton = right.MouseInput.MouseButton = MouseButtons.None;
            // These mouse bindings must come after SetMouseButtonsToNone at the top of the method,
            // which would otherwise erase them: light attack on the left button, heavy on the
            // right, sub on forward.
            attackLight.MouseInput.MouseButton = MouseButtons.Left;
            attackHeavy.MouseInput.MouseButton = MouseButtons.Right;
            sub.MouseInput.MouseButton = MouseButtons.Forward;
            swapL.Key = Keys.D1;
            swapR.Key = Keys.D2;
        }

        /// <summary>
        /// Layout with the actions on J, K, L, I, U and O and with WASD movement. The pad face
        /// buttons are assigned differently from preset two: jump on B, light on Y, heavy on A, sub
        /// on X.
        /// </summary>
        public static void SetLayOutPresetFour()
        {
            jump.Key = Keys.K;
            attackLight.Key = Keys.J;
            attackHeavy.Key = Keys.L;
            sub.Key = Keys.I;
            dashL.Key = Keys.U;
            dashR.Key = Keys.O;
            up.Key = Keys.W;
            down.Key = Keys.S;
            left.Key = Keys.A;
            right.Key = Keys.D;
            start.Key = Keys.Enter;
            select.Key = Keys.Tab;

            //pad buttons
            jump.PadButton = Buttons.B;
            attackLight.PadButton = Buttons.Y;
            attackHeavy.PadButton = Buttons.A;
            sub.PadButton = Buttons.X;
            dashL.PadButton = Buttons.LeftShoulder;
            dashR.PadButton = Buttons.RightShoulder;
            up.PadButton = Buttons.LeftThumbstickUp;
            down.PadButton = Buttons.LeftThumbstickDown;
            left.PadButton = Buttons.LeftThumbstickLeft;
            right.PadButton = Buttons.LeftThumbstickRight;
            start.PadButton = Buttons.Start;
            select.PadButton = Buttons.Back;
            // The swap buttons are set after the rest, both key and trigger, so they are fully
            // assigned like the other buttons in this preset.
            swapL.Key = Keys.Q;
            swapL.PadButton = Buttons.LeftTrigger;
            swapR.Key = Keys.E;
            swapR.PadButton = Buttons.RightTrigger;
            //MouseInput

            SetMouseButtonsToNone();
        }

        /// <summary>
        /// Clears the mouse binding of all fourteen buttons. All four presets call it, and preset
        /// three then binds three buttons to the mouse.
        /// </summary>
        public static void SetMouseButtonsToNone()
        {
            jump.MouseInput.MouseButton = attackLight.MouseInput.MouseButton = attackHeavy.MouseInput.MouseButton = sub.MouseInput.MouseButton = dashL.MouseInput.MouseButton = dashR.MouseInput.MouseButton = start.MouseInput.MouseButton = select.MouseInput.MouseButton = MouseButtons.None;
            up.MouseInput.MouseButton = down.MouseInput.MouseButton = left.MouseInput.MouseButton = right.MouseInput.MouseButton = MouseButtons.None;
            swapL.MouseInput.MouseButton = MouseButtons.None;
            swapR.MouseInput.MouseButton = MouseButtons.None;
        }

        /// <summary>
        /// Capabilities refresh first because the stick, trigger and DPad helpers used by
        /// UpdateGameButtons depend on them. The lock is applied after the flags are computed so
        /// that it can blank them, and DebugInput runs last, reading raw keyboard state even while
        /// input is locked.
        /// </summary>
        public static void Update()
        {
            //PART TWO: UPDATE!
			currentPadCapabilities = GamePad.GetCapabilities(PlayerIndex.One);
            UpdateGameButtons();

			///lock inputs if timer is above 0
			if (LockInput > 0)
			{
				// ButtonBuffer has already received this frame's marks from UpdateGameButtons, so
				// marks keep entering it during a lock even though the button flags are cleared.
				LockInput--;
				foreach (Button b in buttons)
				{
					b.pressed = false;
					b.held = false;
					b.released = false;
				}
			}
			DebugInput();
        }

		/// <summary>
		/// Records at most one key name each time the first pressed key changes, then checks the
		/// joined names for debug words.
		/// </summary>
		static void DebugInput()
		{
			// The timer runs down every frame and is reset to 35 by each new key. A word must be
			// typed with gaps shorter than 35 frames: after 35 frames with no new key, the timer
			// reaches 0 and the buffer is emptied.
			debugInputTimer--;
			if (debugInputTimer <= 0)
			{
				debugInput.Clear();
			}

			Keys k = Keys.None;
			// Only the first entry of GetPressedKeys counts, so with several keys down just one is
			// recorded. A held key is added once, because lastPressedKey still matches it on later
			// frames.
			if (currentKey.GetPressedKeys().Count() > 0)
			{
				k = currentKey.GetPressedKeys()[0];

				if (lastPressedKey != k)
				{
					// Names are upper-cased and the NUMPAD part is replaced with an empty string.
					// NumPad7 therefore becomes 7, while a top-row digit keeps its D prefix as D7.
					string ks = k.ToString().ToUpper().ReplacePattern("NUMPAD", "");
					debugInput.Add(ks);
					debugInputTimer = 35;
				}
			}

			///cheatcodes start here.
			CheckDebugCheatInput();


            // Stored every frame, including Keys.None on frames with no key down. This lets the
            // same key be recorded again once it is released, as the repeated L in KILL needs.
            lastPressedKey = k;
		}

		/// <summary>
		/// Tests the joined buffer with Contains in a fixed order and acts on the first word found,
		/// so stray keys typed before a word do not stop it. Each matching branch clears debugInput
		/// before returning; otherwise the word would stay in the buffer and fire again on the next
		/// frame.
		/// </summary>
		static void CheckDebugCheatInput()
		{
			string debugInputString = GetDebugInput();

			// Checked before the debuggingEnabled gate so that this word can switch debugging on.
			// Every other word below is ignored while debugging is off, and a second DEBUGGER
			// switches it off again.
			if (debugInputString.Contains("DEBUGGER"))
			{
				debugInput.Clear();
				Debug.debuggingEnabled = !Debug.debuggingEnabled;
				AudioManager.PlaySound("debugenabled", 0.334f);
				return;
			}

			if (Debug.debuggingEnabled)
			{
				// OMNIPOTENT, WEAKNESS, WASSUB, OLDSPICE and PICKUPLINE hand off to Debug methods
				// that define their effects. WEAKNESS calls Debug.Powerups() with no argument, and
				// OLDSPICE calls it with true.
				if (debugInputString.Contains("OMNIPOTENT"))
				{
					debugInput.Clear();
					Debug.Omnipotent();
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("WEAKNESS"))
				{
					debugInput.Clear();
					Debug.Powerups();
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("NOCLIP"))
				{
					debugInput.Clear();
                    // Flips the player's DebugNoClip flag, so typing the word a second time
                    // restores the previous state.
                    GameManager.GetPlayer().DebugNoClip = !GameManager.GetPlayer().DebugNoClip;
					AudioManager.PlaySound("debugenabled", 0.334f);
                    return;
				}

				if (debugInputString.Contains("KILL"))
				{
					debugInput.Clear();
					// Deals 999 damage through the player's normal TakeDamage path with
					// AttackElement.None, and plays no sound.
					GameManager.GetPlayer().TakeDamage(999, AttackElement.None);
					return;
				}

				// Any buffer of two or more entries ending in SPACE goes to TryToChangeRoom before
				// any later word is tested. For example, NumPad1, NumPad2 and Space give the
				// buffer 12SPACE, and the room number is parsed from that text.
				if (debugInput.Count() > 1 && debugInput.Last() == "SPACE")
				{
                    TryToChangeRoom(debugInputString);

					return; //return or else the stupid initialization works for this thing
				}

				if (debugInputString.Contains("GODMODE"))
				{
					debugInput.Clear();
					// Flips Debug.god; nothing here changes HP or status, so the flag's effect
					// lies wherever it is read.
					Debug.god = !Debug.god;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}
				if (debugInputString.Contains("HEAL"))
				{
					debugInput.Clear();
					// Restores HP and STM to their maximums and sets waterbreathing to 240 by
					// direct assignment, without going through pickups or statuses.
					GameManager.GetPlayer().HP = GameManager.GetPlayer().maxHP;
					GameManager.GetPlayer().STM = GameManager.GetPlayer().maxSTM;
					GameManager.GetPlayer().waterbreathing = 240;
                    return;
				}
				// A word matches as soon as its last letter arrives, so any number must already be
				// in the buffer, typed before the word. 128DARK sets darkness to 128 and marks the
				// room dark; DARK alone falls back to 0 and turns darkness off. A value above 255,
				// or exactly -1, leaves the room unchanged.
				if (debugInputString.Contains("DARK"))
				{
					debugInput.Clear();

					int darkValue = RNG.IntFromString(debugInputString.RemoveLetters(), 0);
					if (darkValue != -1 && darkValue <= byte.MaxValue)
					{
						RoomManager.instance.currentRoom.roomIsDark = true;
						RoomManager.instance.currentRoom.roomDarkness = (byte)darkValue;

						if (darkValue <= 0)
						{
							RoomManager.instance.currentRoom.roomIsDark = false;
						}
					}
					return;
				}

				if (debugInputString.Contains("PHP"))
				{
					debugInput.Clear();

					// The value comes from digits typed before the word, with 0 as the fallback.
					int hpSet = RNG.IntFromString(debugInputString.RemoveLetters(), 0);

					// Clamped to the range 1 to maxHP. For example, 30PHP with a maxHP of 20 sets
					// HP to 20, and PHP alone, parsed as 0, sets HP to 1, so this word never
					// kills. PHP is tested before EHP, but neither word contains the other.
					if (hpSet > GameManager.GetPlayer().maxHP)
						hpSet = (int)GameManager.GetPlayer().maxHP;
					else if (hpSet < 1)
						hpSet = 1;

					GameManager.GetPlayer().HP = hpSet;

					return;

				}

				if (debugInputString.Contains("EHP"))
				{
					debugInput.Clear();

					int hpSet = RNG.IntFromString(debugInputString.RemoveLetters(), 0);

					// Only living enemies in the current room change, so dead enemies stay dead.
					foreach (Enemy e in RoomManager.instance.currentRoom.roomObjects.OfType<Enemy>())
					{
						if (e.HP > 0)
						{
                            // Each enemy is clamped separately: 5EHP sets an enemy that started at
                            // 3 HP back to 3 and one that started at 10 to 5, while EHP alone,
                            // parsed as 0, leaves every living enemy at 1.
                            if (hpSet > e.startingHP)
                            {
                                e.HP = e.startingHP;
                            }
                            else if (hpSet <= 0)
                            {
                                e.HP = 1;
                            }
                            else
                            {
                                e.HP = hpSet;
                            }
						}
					}

					return;

				}

				if (debugInputString.Contains("TAPANKAIKKI"))
				{
					// Acts only in the game state. In any other state the buffer is kept, so the
					// word keeps matching on each frame, and blocks the words below it, until the
					// timer clears it or play resumes and it fires.
					if (GameManager.GameState == GameStatus.game)
					{
						debugInput.Clear();
						RoomManager.instance.KillAllEnemies();
						return;
					}
					return;
				}

				if (debugInputString.Contains("JAVELIN"))
				{
					debugInput.Clear();
					// From here on, most power-up words each flip one flag on the player's
					// powerups, so typing a word again undoes it. The sound plays whether the flag
					// turns on or off.
					GameManager.GetPlayer().powerups.Spear = !GameManager.GetPlayer().powerups.Spear;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("REKKA"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().powerups.SpearRekka = !GameManager.GetPlayer().powerups.SpearRekka;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("ROCKET"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().powerups.AirDash = !GameManager.GetPlayer().powerups.AirDash;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("GHOST"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().powerups.DashUltra = !GameManager.GetPlayer().powerups.DashUltra;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("LITDASH"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().powerups.DashLight = !GameManager.GetPlayer().powerups.DashLight;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("HEVDASH"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().powerups.DashHeavy = !GameManager.GetPlayer().powerups.DashHeavy;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("DODGEBALL"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().powerups.DashDodge = !GameManager.GetPlayer().powerups.DashDodge;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("BIRD"))
				{
					debugInput.Clear();
					// Flips DoubleJump only; the other movement flags such as AirDash stay as they
					// were.
					GameManager.GetPlayer().powerups.DoubleJump = !GameManager.GetPlayer().powerups.DoubleJump;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("SMASH"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().powerups.Hammer = !GameManager.GetPlayer().powerups.Hammer;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("AIRHAM"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().powerups.HammerAir = !GameManager.GetPlayer().powerups.HammerAir;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("HEVIC"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().powerups.HammerCombo = !GameManager.GetPlayer().powerups.HammerCombo;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("BOOM"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().powerups.GroundPound = !GameManager.GetPlayer().powerups.GroundPound;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("AQUA"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().powerups.WaterWalk = !GameManager.GetPlayer().powerups.WaterWalk;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("FISHKIN"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().powerups.WaterBreath = !GameManager.GetPlayer().powerups.WaterBreath;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("NINJA"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().powerups.DiveKick = !GameManager.GetPlayer().powerups.DiveKick;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("SHINOBI"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().powerups.DiveKickUber = !GameManager.GetPlayer().powerups.DiveKickUber;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("IPPO"))
				{
					debugInput.Clear();
					// Flips the same DiveKickUber flag that SHINOBI flips, so the two words cancel
					// each other out.
					GameManager.GetPlayer().powerups.DiveKickUber = !GameManager.GetPlayer().powerups.DiveKickUber;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("SUREUKEN"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().powerups.Uppercut = !GameManager.GetPlayer().powerups.Uppercut;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("EYESEE"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().powerups.DemonEyes = !GameManager.GetPlayer().powerups.DemonEyes;
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

                if (debugInputString.Contains("TOPSECRET"))
                {
                    debugInput.Clear();
                    GameManager.GetPlayer().powerups.SecretGrab = !GameManager.GetPlayer().powerups.SecretGrab;
                    AudioManager.PlaySound("debugenabled", 0.334f);
                    return;
                }

				if (debugInputString.Contains("MAKEITRAIN"))
				{
					debugInput.Clear();
					// Throws 1000 coin pickups from the player's position, passing 64f to
					// ThrowPickup for each; CHANGE below does the same with 10.
					for (int i = 0; i < 1000; i++)
					{
						Pickup.ThrowPickup(PickupT.Coin, GameManager.GetPlayer().Position, 64f);
					}

					return;
				}

				if (debugInputString.Contains("CHANGE"))
				{
					debugInput.Clear();
					for (int i = 0; i < 10; i++)
					{
						Pickup.ThrowPickup(PickupT.Coin, GameManager.GetPlayer().Position, 64f);
					}

					return;
				}

				if (debugInputString.Contains("SCROOGE"))
				{
					debugInput.Clear();
					// Calls GameManager.SetGold with 999 and plays no sound.
					GameManager.SetGold(999);
					return;
				}

				if (debugInputString.Contains("WASSUB"))
				{
					debugInput.Clear();
					Debug.Subs();
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("OLDSPICE"))
				{
					debugInput.Clear();
					Debug.Powerups(true);
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("PICKUPLINE"))
				{
					debugInput.Clear();
					Debug.Pickups();
					AudioManager.PlaySound("debugenabled", 0.334f);
					return;
				}

				if (debugInputString.Contains("SPAWN"))
				{
					debugInput.Clear();
					// Throws one item of the ItemEnum value cast from RNG.GetI(1, 8), starting 48
					// units above the top center of the player's collider. TREASURE below repeats
					// this ten times, drawing a new value each time.
					Pickup.ThrowPickupItem((ItemEnum)RNG.GetI(1, 8), GameManager.GetPlayer().worldCollider.getTopCenter + new Vector2(0, -48), 24);
					return;
				}

				if (debugInputString.Contains("TREASURE"))
				{
					debugInput.Clear();
					for (int i = 0; i < 10; i++)
					{
						Pickup.ThrowPickupItem((ItemEnum)RNG.GetI(1, 8), GameManager.GetPlayer().worldCollider.getTopCenter + new Vector2(0, -48), 24);
					}
					return;
				}

				if (debugInputString.Contains("FOOD"))
				{
					debugInput.Clear();
					// FOOD throws one food pickup from the same point as SPAWN, and FEAST below
					// throws ten.
					Pickup.ThrowPickup(PickupT.Food, GameManager.GetPlayer().worldCollider.getTopCenter + new Vector2(0, -48), 24);
					return;
				}

				if (debugInputString.Contains("FEAST"))
				{
					debugInput.Clear();
					for (int i = 0; i < 10; i++)
					{
						Pickup.ThrowPickup(PickupT.Food, GameManager.GetPlayer().worldCollider.getTopCenter + new Vector2(0, -48), 24);
					}
					return;
				}

				if (debugInputString.Contains("BUBBLE"))
				{
					debugInput.Clear();
					// The only branch that checks for a null player before use. It applies
					// Status.Bubbled with the value 300 passed to AddStatus.
					if (GameManager.GetPlayer() != null)
					{
						GameManager.GetPlayer().AddStatus(Status.Bubbled, 300);
						return;
					}
					return;
				}

				if (debugInputString.Contains("PICKHP"))
				{
					debugInput.Clear();
					// Walks IDs 0 to 9 and collects only the first health pickup that exists and
					// has not been picked up, so each use grants one. When all ten are taken or
					// absent, it does nothing beyond clearing the buffer.
					for (byte i = 0; i < 10; i++)
					{
						UniquePickup hp = GameManager.GetHealthPickupByID(i);
						if (hp != null && !hp.pickedUp)
						{
							hp.Collect(true, true);
							return;
						}
					}

					return;
				}
				if (debugInputString.Contains("PICKSTM"))
				{
					debugInput.Clear();
					// Same walk as PICKHP over the stamina pickups, again collecting at most one
					// per use.
					for (byte i = 0; i < 10; i++)
					{
						UniquePickup sp = GameManager.GetStaminaPickupByID(i);
						if (sp != null && !sp.pickedUp)
						{
							sp.Collect(true, true);
							return;
						}
					}

					return;
				}

				if (debugInputString.Contains("RESET"))
				{
					// Resets room objects, then extras, then interactables, but only while a room
					// exists and the game is either playing or paused. In any other state the
					// buffer is kept until the timer clears it.
					if (RoomManager.instance.currentRoom != null && (GameManager.GameState == GameStatus.game || GameManager.GameState == GameStatus.pause))
					{
						debugInput.Clear();
						AudioManager.PlaySound("debugenabled", 0.334f);
						RoomManager.instance.currentRoom.ResetRoomObjects();
						RoomManager.instance.currentRoom.ResetRoomExtras();
						RoomManager.instance.currentRoom.ResetInteractables();
						return;
					}
					return;
				}

				if (debugInputString.Contains("BENCH"))
				{
					debugInput.Clear();
					// Flips Debug.benchmark silently.
					Debug.benchmark = !Debug.benchmark;
					return;
				}

				if (debugInputString.Contains("SHOWMAP"))
				{
					debugInput.Clear();
					AudioManager.PlaySound("debugenabled", 0.334f);
					// SHOWMAP, GPS and TRAVELLER differ only in the arguments they pass to
					// AreaMapHandler.SetMapsVisible: false, true, and true with true. AMNESIA
					// calls HideMap instead.
					AreaMapHandler.SetMapsVisible(false);
					return;
				}

				if (debugInputString.Contains("GPS"))
				{
					debugInput.Clear();
					AudioManager.PlaySound("debugenabled", 0.334f);
					AreaMapHandler.SetMapsVisible(true);
					return;
				}

				if (debugInputString.Contains("TRAVELLER"))
				{
					debugInput.Clear();
					AudioManager.PlaySound("debugenabled", 0.334f);
					AreaMapHandler.SetMapsVisible(true, true);
					return;
				}

				if (debugInputString.Contains("AMNESIA"))
				{
					debugInput.Clear();
					AudioManager.PlaySound("debugenabled", 0.334f);
					AreaMapHandler.HideMap();
					return;
				}

				if (debugInputString.Contains("SAVEGAME"))
				{
					debugInput.Clear();
					AudioManager.PlaySound("debugenabled", 0.334f);
					// Writes save data using the player's current position. LOADGAME below reads
					// the data first and then applies it with LoadSave, and that order is required
					// for the loaded values to be used.
					SaveGame.instance.WriteData(GameManager.GetPlayer().Position);
					return;
				}

				if (debugInputString.Contains("LOADGAME"))
				{
					debugInput.Clear();
					AudioManager.PlaySound("debugenabled", 0.334f);
					SaveGame.instance.ReadData();
					SaveGame.instance.LoadSave();
					return;
				}

				if (debugInputString.Contains("LOOTBOX"))
				{
					debugInput.Clear();
					// Places the chest 128 units to the right of the bottom center of the player's
					// collider, with Y reduced by 32.
					Vector2 pos = GameManager.GetPlayer().worldCollider.getBottomCenter;
					pos.X += 128;
					pos.Y -= 32;
					DialogueBoxSentence[] txt = new DialogueBoxSentence[1]
						{
							new DialogueBoxSentence("你拿到了^宝箱^中的 <生命药水 <！",
							ContentBank.instance.mainFont54, new Color(255,165,0), 0.15f)
						};
					// The chest gets the current room's ID, is added to the room's extra objects,
					// and then has Reset and Rise called on it, in that order.
					InteractableBossChest bossChest = new InteractableBossChest(pos, 59, 32, txt, RoomManager.instance.currentRoom.roomID);
					RoomManager.instance.currentRoom.AddExtraGameObject(bossChest);
					bossChest.Reset();
					bossChest.Rise();
					return;
				}

				if (debugInputString.Contains("ZERODAMAGE"))
				{
					AudioManager.PlaySound("debugenabled", 0.334f);
					debugInput.Clear();
					// Flips GameManager.ImmortalEnemies, so a second ZERODAMAGE turns it back off.
					GameManager.ImmortalEnemies = !GameManager.ImmortalEnemies;
					return;
				}

				if (debugInputString.Contains("SLAYER"))
				{
					AudioManager.PlaySound("debugenabled", 0.334f);
					debugInput.Clear();
					// Sets all three boss flags before calling CalculateExtraDamage, so the
					// recalculation sees every flag as true.
					GameManager.BossCentaurKilled = true;
					GameManager.BossRidgeKilled = true;
					GameManager.BossMonasteryKilled = true;
					GameManager.GetPlayer().CalculateExtraDamage();
					return;
				}

				if (debugInputString.Contains("BLEED"))
				{
					debugInput.Clear();
					// The status words each apply one status to the player through AddStatus. Each
					// passes 400 as the second argument, except PARALYZE, which passes 60.
					GameManager.GetPlayer().AddStatus(Status.Bleed, 400);
					return;
				}
				if (debugInputString.Contains("BURN"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().AddStatus(Status.Burn, 400);
					return;
				}
				if (debugInputString.Contains("CURSE"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().AddStatus(Status.Curse, 400);
					return;
				}
				if (debugInputString.Contains("PARALYZE"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().AddStatus(Status.Paralyzed, 60);
					return;
				}
				if (debugInputString.Contains("POISON"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().AddStatus(Status.Poison, 400);
					return;
				}
				if (debugInputString.Contains("TIRED"))
				{
					debugInput.Clear();
					GameManager.GetPlayer().AddStatus(Status.Weakness, 400);
					return;
				}
			}

		}

		/// <summary>
		/// Parses a room number from the buffer text, moves to that room, and places the player at
		/// a random door or interactable door there. A parse result of -1 (the fallback) or a value
		/// above 255 is ignored, and debugInput is left as it is.
		/// </summary>
		static void TryToChangeRoom(string combinedInput)
		{
            int roomTest = RNG.IntFromString(combinedInput.RemoveLetters(), -1);

            byte currRoom = RoomManager.instance.currentRoom.roomID;

            if (roomTest != -1 && roomTest <= byte.MaxValue)
            {
                // ChangeRoomTo runs first, so every lookup below reads the new room's doors and
                // interactables.
                RoomManager.instance.ChangeRoomTo((byte)roomTest, false, true);
                debugInput.Clear();

                //one random door
                Door door = null;
                // SelectRandom is called only on a non-empty door list; door stays null when the
                // room has no doors.
                if (RoomManager.instance.currentRoom.doors.Count > 0)
                {
                    door = RoomManager.instance.currentRoom.doors.SelectRandom();
                }
                //all interactable doors
                List<InteractableDoor> interacts = new List<InteractableDoor>();
                // Collects every interactable door in the new room so that one can be picked at
                // random below.
                foreach (InteractableDoor t in RoomManager.instance.currentRoom.interactableObjects.OfType<InteractableDoor>())
                {
                    interacts.Add(t);
                }

                Vector2 spawnPos = Vector2.Zero;
                //after teleport, poop you out at a random door
                if (door != null && interacts.Count > 0)
                {
                    // When the room has both a door and an interactable door, a coin flip decides
                    // which of the two the player appears at.
                    if (RNG.Coinflip())
                    {
                        // A left door places the player one unit past its right edge and 33 above
                        // its bottom, and a right door 17 left of its left edge. Up and down doors
                        // place the player 8 right of the left edge, either at the bottom or 16
                        // above the top. Collision.ShuntAboveGround later adjusts the final spot.
                        switch (door.doorType)
                        {
                            case DoorType.left:
                                spawnPos.X = door.doorCollider.getRight + 1;
                                spawnPos.Y = door.doorCollider.getBottom - 33;
                                break;

                            case DoorType.right:
                                spawnPos.X = door.doorCollider.getLeft - 17;
                                spawnPos.Y = door.doorCollider.getBottom - 33;
                                break;

                            case DoorType.up:
                                spawnPos.X = door.doorCollider.getLeft + 8;
                                spawnPos.Y = door.doorCollider.getBottom;
                                break;

                            case DoorType.down:
                                spawnPos.X = door.doorCollider.getLeft + 8;
                                spawnPos.Y = door.doorCollider.getTop - 16;
                                break;
                        }
                    }
                    else
                    {
                        var res = interacts.SelectRandom();
                        // Centers the player horizontally on the interactable. For example, with
                        // its center at X 200 and a player 16 wide, X becomes 192, and Y is the
                        // interactable's bottom.
                        spawnPos.X = res.collider.getCenter.X - GameManager.GetPlayer().worldCollider.getWidth / 2;
                        spawnPos.Y = res.collider.getBottom;
                    }
                }
                //if we have no interacts, goto door
                else if (door != null)
                {
                    // Same door offsets as in the coin-flip branch, used when the room has doors
                    // but no interactable doors.
                    switch (door.doorType)
                    {
                        case DoorType.left:
                            spawnPos.X = door.doorCollider.getRight + 1;
                            spawnPos.Y = door.doorCollider.getBottom - 33;
                            break;

                        case DoorType.right:
                            spawnPos.X = door.doorCollider.getLeft - 17;
                            spawnPos.Y = door.doorCollider.getBottom - 33;
                            break;

                        case DoorType.up:
                            spawnPos.X = door.doorCollider.getLeft + 8;
                            spawnPos.Y = door.doorCollider.getBottom;
                            break;

                        case DoorType.down:
                            spawnPos.X = door.doorCollider.getLeft + 8;
                            spawnPos.Y = door.doorCollider.getTop - 16;
                            break;
                    }
                }
                //if we have no doors, check interacts
                else if (interacts.Count > 0)
                {
                    // Used only when the room has no doors at all.
                    var res = interacts.SelectRandom();
                    spawnPos.X = res.collider.getCenter.X - GameManager.GetPlayer().worldCollider.getWidth / 2;
                    spawnPos.Y = res.collider.getBottom;
                }
                

                // With neither doors nor interactable doors, spawnPos is still Vector2.Zero at
                // this point.
                GameManager.GetPlayer().Position = spawnPos;
                Collision.ShuntAboveGround(GameManager.GetPlayer());
                // ShuntAboveGround runs before RoomEnterPosition is stored, so the stored spot is
                // the adjusted one.
                GameManager.GetPlayer().RoomEnterPosition = GameManager.GetPlayer().Position;
                // The camera targets the player first, then takes the new room's limits, then
                // updates its position, so the final update uses the new limits.
                Camera.TargetPlayer();
                RoomManager.instance.SetCameraLimits();
                Camera.UpdatePosition();
            }
		}

		public static string GetDebugInput()
		{
			// Concatenates the entries without separators: K, I, L, L gives KILL, and an empty
			// buffer gives an empty string.
			string s = "";
			foreach (string t in debugInput)
			{
				s += t;
			}
			return s;
		}

		/// <summary>
		/// Get registered motion from button buffer
		/// </summary>
		/// <param name="search">string of A,R,L,B,U,D</param>
		/// <returns></returns>
        public static bool GetMotion(string search)
        {
            // An empty buffer never matches.
            if (ButtonBuffer.Count <= 0)
                return false;

            //make position at end of search
			int searchPos = search.Length - 1;
			//loop throug button buffer backwards
			for (int i = ButtonBuffer.Count - 1; i >= 0; i--)
			{
				//check if we reached the end of list
				if (i == 0)//list empty, back off
				{
					// Index 0 is never compared, and reaching it fails. After an idle reset that
					// entry is the empty sentinel, so DRA matches the entries "", D, R, A but
					// matches neither D, R, A nor "", R, A.
					return false;
				}
				// Contains on the one-character entry tests for the mark. Presses from the same
				// frame are separate entries in list order, so pressing down and jump together
				// gives D then A.
				if (!ButtonBuffer[i].Contains(search[searchPos])) //no matching letter, back off
				{
					return false;
				}
				searchPos--;
				if (searchPos < 0)//found the entire move
				{
					break; //break out of loop with true
				}
			}
			//if true, wipe button buffer
			//and return true
			WipeMotions();
			return true;
            
        }

		/// <summary>
		/// Computes held, pressed and released for each button by ORing its key, mouse binding and
		/// pad binding. Marks for fresh presses are then appended to ButtonBuffer, and the idle
		/// countdown runs when there are none.
		/// </summary>
		private static void UpdateGameButtons()
		{
			string buttondata = "";

            // Device switching compares whole snapshots. Any change in keyboard state, key
            // releases included, switches to keyboard, and any change in pad state switches to
            // pad; RoomManager.UpdateTexts runs only when the flag actually flips.
            if (IsUsingGamepad)
            {
                if (currentKey != oldKey)
                {
                    IsUsingGamepad = false;
                    RoomManager.UpdateTexts();
                }
            }
            else
            {
                if (currentPad != oldPad)
                {
                    IsUsingGamepad = true;
                    RoomManager.UpdateTexts();
                }
            }

			foreach (Button b in buttons)
			{
                // Mouse flags are updated first because the held, pressed and released checks
                // below read them.
                b.MouseInput.UpdateMouse(currentMouse, oldMouse);

                // Held is true while any of the three bindings is down on this frame.
                if (currentKey.IsKeyDown(b.Key) || b.MouseInput.held || CheckPadHeld(b))
                    b.held = true;
                else
                    b.held = false;

                // Pressed means an edge on at least one device this frame: the key is down now and
                // was up before, the mouse reports a press, or CheckPadPress reports a pad edge.
                if ((currentKey.IsKeyDown(b.Key) && oldKey.IsKeyUp(b.Key)) || b.MouseInput.pressed ||
                    CheckPadPress(b))
                {
					b.pressed = true;

                    // Swap buttons still get their flags but add no mark.
                    if (b != swapL && b != swapR)
                        buttondata += b.mark;

                    // Each fresh press restarts the idle countdown, at 24 frames in menus and 12
                    // elsewhere.
                    if (GameManager.GameState == GameStatus.menu)
                    {
                        buttondecay = 24;
                    }
                    else
                    {
                        buttondecay = 12;
                    }
                }
				else
				{
					b.pressed = false;
				}

                // Released is the reverse edge on any device. A button held on two devices can
                // report released from one device while still being held on the other.
                if ((currentKey.IsKeyUp(b.Key) && oldKey.IsKeyDown(b.Key)) || b.MouseInput.released ||
                    CheckPadRelease(b))
                    b.released = true;
                else
                    b.released = false;
			}

			//reset buffer to a single empty entry once no buttons have been pressed for a while
			if (buttondata.Length > 0)
			{
				// Marks are stored one character per entry.
				for (int i = 0; i < buttondata.Length; i++)
				{
					ButtonBuffer.Add(buttondata[i].ToString());
				}
			}
			else
			{
				// During play, a press sets the countdown to 12, twelve idle frames bring it to 0,
				// and the thirteenth resets the buffer to one empty entry. The reset then repeats
				// on every further idle frame.
				if (buttondecay <= 0)
				{
					ButtonBuffer.Clear();
					ButtonBuffer.Add("");
				}
				else
					buttondecay--;
			}
		}

        /// <summary>
        /// Analog and DPad bindings go through the threshold helpers, so sticks and triggers act as
        /// digital buttons and a missing capability reads as not held. Any other pad button uses
        /// IsButtonDown.
        /// </summary>
        private static bool CheckPadHeld(Button button)
        {
            switch (button.PadButton)
            {
                case Buttons.DPadDown:
                    return DpadDownHeld();

                case Buttons.DPadUp:
                    return DpadUpHeld();

                case Buttons.DPadRight:
                    return DpadRightHeld();

                case Buttons.DPadLeft:
                    return DpadLeftHeld();

                case Buttons.LeftTrigger:
                    return LTHeld();

                case Buttons.RightTrigger:
                    return RTHeld();

                case Buttons.LeftThumbstickRight:
                    return LSRightHeld();

                case Buttons.LeftThumbstickLeft:
                    return LSLeftHeld();

                case Buttons.LeftThumbstickUp:
                    return LSUpHeld();

                case Buttons.LeftThumbstickDown:
                    return LSDownHeld();

                case Buttons.RightThumbstickRight:
                    return RSRightHeld();

                case Buttons.RightThumbstickLeft:
                    return RSLeftHeld();

                case Buttons.RightThumbstickUp:
                    return RSUpHeld();

                case Buttons.RightThumbstickDown:
                    return RSDownHeld();

                default:
                    return currentPad.IsButtonDown(button.PadButton);
            }
        }

        /// <summary>
        /// Same routing as CheckPadHeld, but for the press edge. For plain buttons the edge is down
        /// now and up in oldPad.
        /// </summary>
        private static bool CheckPadPress(Button button)
        {
            switch (button.PadButton)
            {
                case Buttons.DPadDown:
                    return DpadDownPressed();

                case Buttons.DPadUp:
                    return DpadUpPressed();

                case Buttons.DPadRight:
                    return DpadRightPressed();

                case Buttons.DPadLeft:
                    return DpadLeftPressed();

                case Buttons.LeftTrigger:
                    return LTPressed();

                case Buttons.RightTrigger:
                    return RTPressed();

                case Buttons.LeftThumbstickRight:
                    return LSRightPressed();

                case Buttons.LeftThumbstickLeft:
                    return LSLeftPressed();

                case Buttons.LeftThumbstickUp:
                    return LSUpPressed();

                case Buttons.LeftThumbstickDown:
                    return LSDownPressed();

                case Buttons.RightThumbstickRight:
                    return RSRightPressed();

                case Buttons.RightThumbstickLeft:
                    return RSLeftPressed();

                case Buttons.RightThumbstickUp:
                    return RSUpPressed();

                case Buttons.RightThumbstickDown:
                    return RSDownPressed();

                default:
                    return currentPad.IsButtonDown(button.PadButton) && oldPad.IsButtonUp(button.PadButton);
            }
        }

        /// <summary>
        /// Same routing for the release edge. For plain buttons the edge is up now and down in
        /// oldPad.
        /// </summary>
        private static bool CheckPadRelease(Button button)
        {
            switch (button.PadButton)
            {
                case Buttons.DPadDown:
                    return DpadDownReleased();

                case Buttons.DPadUp:
                    return DpadUpReleased();

                case Buttons.DPadRight:
                    return DpadRightReleased();

                case Buttons.DPadLeft:
                    return DpadLeftReleased();

                case Buttons.LeftTrigger:
                    return LTReleased();

                case Buttons.RightTrigger:
                    return RTReleased();

                case Buttons.LeftThumbstickRight:
                    return LSRightReleased();

                case Buttons.LeftThumbstickLeft:
                    return LSLeftReleased();

                case Buttons.LeftThumbstickUp:
                    return LSUpReleased();

                case Buttons.LeftThumbstickDown:
                    return LSDownReleased();

                case Buttons.RightThumbstickRight:
                    return RSRightReleased();

                case Buttons.RightThumbstickLeft:
                    return RSLeftReleased();

                case Buttons.RightThumbstickUp:
                    return RSUpReleased();

                case Buttons.RightThumbstickDown:
                    return RSDownReleased();

                default:
                    return currentPad.IsButtonUp(button.PadButton) && oldPad.IsButtonDown(button.PadButton);
            }
        }

        #region Trigger Input
        /// <summary>
        /// Input button: Left Trigger Held
        /// </summary>
        public static bool LTHeld()
        {
            // Counts as held from a trigger value of 0.6 upward. A pad that reports no left
            // trigger always reads false.
            if (currentPadCapabilities.HasLeftTrigger)
            {
                if (currentPad.Triggers.Left >= 0.6f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: Left Trigger Pressed Down
        /// </summary>
        public static bool LTPressed()
        {
            // True only on the frame the value crosses 0.6. Old 0.4 with current 0.7 gives true,
            // while old 0.7 with current 0.9 gives false.
            if (currentPadCapabilities.HasLeftTrigger)
            {
                if (currentPad.Triggers.Left >= 0.6f)
                {
                    if (oldPad.Triggers.Left < 0.6f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: Left Trigger Release
        /// </summary>
        public static bool LTReleased()
        {
            // True on the frame the value drops below 0.6 after being at or above it, for example
            // old 0.8 and current 0.3.
            if (currentPadCapabilities.HasLeftTrigger)
            {
                if (currentPad.Triggers.Left < 0.6f)
                {
                    if (oldPad.Triggers.Left >= 0.6f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: Right Trigger Held
        /// </summary>
        public static bool RTHeld()
        {
            // Same 0.6 rule as the left trigger, applied to the right trigger value and gated on
            // HasRightTrigger.
            if (currentPadCapabilities.HasRightTrigger)
            {
                if (currentPad.Triggers.Right >= 0.6f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: Right Trigger Pressed Down
        /// </summary>
        public static bool RTPressed()
        {
            // Right-trigger press edge, using the same crossing of 0.6 as LTPressed.
            if (currentPadCapabilities.HasRightTrigger)
            {
                if (currentPad.Triggers.Right >= 0.6f)
                {
                    if (oldPad.Triggers.Right < 0.6f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: Right Trigger Release
        /// </summary>
        public static bool RTReleased()
        {
            // Right-trigger release edge, using the same drop below 0.6 as LTReleased.
            if (currentPadCapabilities.HasRightTrigger)
            {
                if (currentPad.Triggers.Right < 0.6f)
                {
                    if (oldPad.Triggers.Right >= 0.6f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region DPad Input
        /// <summary>
        /// Input button: DPad Up Held
        /// </summary>
        public static bool DpadUpHeld()
        {
            // DPad checks compare ButtonState rather than a threshold and are gated on the pad
            // reporting that direction.
            if (currentPadCapabilities.HasDPadUpButton)
            {
                if (currentPad.DPad.Up == ButtonState.Pressed)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: DPad Up Pressed Down
        /// </summary>
        public static bool DpadUpPressed()
        {
            // Pressed now and released in oldPad; a DPad held across both frames gives false.
            if (currentPadCapabilities.HasDPadUpButton)
            {
                if (currentPad.DPad.Up == ButtonState.Pressed)
                {
                    if (oldPad.DPad.Up == ButtonState.Released)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: DPad Up Release
        /// </summary>
        public static bool DpadUpReleased()
        {
            // Released now after being pressed in oldPad.
            if (currentPadCapabilities.HasDPadUpButton)
            {
                if (currentPad.DPad.Up == ButtonState.Released)
                {
                    if (oldPad.DPad.Up == ButtonState.Pressed)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: DPad Down Held
        /// </summary>
        public static bool DpadDownHeld()
        {
            // DPad down follows the same held, pressed and released pattern as DPad up, gated on
            // HasDPadDownButton.
            if (currentPadCapabilities.HasDPadDownButton)
            {
                if (currentPad.DPad.Down == ButtonState.Pressed)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: DPad Down Pressed Down
        /// </summary>
        public static bool DpadDownPressed()
        {
            if (currentPadCapabilities.HasDPadDownButton)
            {
                if (currentPad.DPad.Down == ButtonState.Pressed)
                {
                    if (oldPad.DPad.Down == ButtonState.Released)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: DPad Down Release
        /// </summary>
        public static bool DpadDownReleased()
        {
            if (currentPadCapabilities.HasDPadDownButton)
            {
                if (currentPad.DPad.Down == ButtonState.Released)
                {
                    if (oldPad.DPad.Down == ButtonState.Pressed)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: DPad Right Held
        /// </summary>
        public static bool DpadRightHeld()
        {
            // DPad right follows the same pattern, gated on HasDPadRightButton.
            if (currentPadCapabilities.HasDPadRightButton)
            {
                if (currentPad.DPad.Right == ButtonState.Pressed)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: DPad Right Pressed Down
        /// </summary>
        public static bool DpadRightPressed()
        {
            if (currentPadCapabilities.HasDPadRightButton)
            {
                if (currentPad.DPad.Right == ButtonState.Pressed)
                {
                    if (oldPad.DPad.Right == ButtonState.Released)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: DPad Right Release
        /// </summary>
        public static bool DpadRightReleased()
        {
            if (currentPadCapabilities.HasDPadRightButton)
            {
                if (currentPad.DPad.Right == ButtonState.Released)
                {
                    if (oldPad.DPad.Right == ButtonState.Pressed)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: DPad Left Held
        /// </summary>
        public static bool DpadLeftHeld()
        {
            // DPad left follows the same pattern, gated on HasDPadLeftButton.
            if (currentPadCapabilities.HasDPadLeftButton)
            {
                if (currentPad.DPad.Left == ButtonState.Pressed)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: DPad Left Pressed Down
        /// </summary>
        public static bool DpadLeftPressed()
        {
            if (currentPadCapabilities.HasDPadLeftButton)
            {
                if (currentPad.DPad.Left == ButtonState.Pressed)
                {
                    if (oldPad.DPad.Left == ButtonState.Released)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: DPad Left Release
        /// </summary>
        public static bool DpadLeftReleased()
        {
            if (currentPadCapabilities.HasDPadLeftButton)
            {
                if (currentPad.DPad.Left == ButtonState.Released)
                {
                    if (oldPad.DPad.Left == ButtonState.Pressed)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region LeftStick Input
        /// <summary>
        /// Input button: LeftStick Up Held
        /// </summary>
        public static bool LSUpHeld()
        {
            // Counts as held from a Y of 0.3 upward; in GamePadState, positive thumbstick Y means
            // the stick is pushed up.
            if (currentPadCapabilities.HasLeftYThumbStick)
            {
                if (currentPad.ThumbSticks.Left.Y >= 0.3f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: LeftStick Up Pressed Down
        /// </summary>
        public static bool LSUpPressed()
        {
            // Crossing into 0.3 or more this frame. Old 0.2 with current 0.5 gives true.
            if (currentPadCapabilities.HasLeftYThumbStick)
            {
                if (currentPad.ThumbSticks.Left.Y >= 0.3f)
                {
                    if (oldPad.ThumbSticks.Left.Y < 0.3f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: LeftStick Up Release
        /// </summary>
        public static bool LSUpReleased()
        {
            // Dropping below 0.3 after being at or above it in oldPad.
            if (currentPadCapabilities.HasLeftYThumbStick)
            {
                if (currentPad.ThumbSticks.Left.Y < 0.3f)
                {
                    if (oldPad.ThumbSticks.Left.Y >= 0.3f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: LeftStick Down Held
        /// </summary>
        public static bool LSDownHeld()
        {
            if (currentPadCapabilities.HasLeftYThumbStick)
            {
                // Down counts from -0.3 or lower, mirroring up.
                if (currentPad.ThumbSticks.Left.Y <= -0.3f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: LeftStick Down Pressed Down
        /// </summary>
        public static bool LSDownPressed()
        {
            if (currentPadCapabilities.HasLeftYThumbStick)
            {
                if (currentPad.ThumbSticks.Left.Y <= -0.3f)
                {
                    // Press needs oldPad above -0.3, for example old -0.1 with current -0.5.
                    if (oldPad.ThumbSticks.Left.Y > -0.3f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: LeftStick Down Release
        /// </summary>
        public static bool LSDownReleased()
        {
            if (currentPadCapabilities.HasLeftYThumbStick)
            {
                // Release needs the value back above -0.3 after being at or below it.
                if (currentPad.ThumbSticks.Left.Y > -0.3f)
                {
                    if (oldPad.ThumbSticks.Left.Y <= -0.3f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: LeftStick Right Held
        /// </summary>
        public static bool LSRightHeld()
        {
            // Right counts from an X of 0.3 upward, gated on HasLeftXThumbStick rather than the Y
            // capability.
            if (currentPadCapabilities.HasLeftXThumbStick)
            {
                if (currentPad.ThumbSticks.Left.X >= 0.3f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: LeftStick Right Pressed Down
        /// </summary>
        public static bool LSRightPressed()
        {
            if (currentPadCapabilities.HasLeftXThumbStick)
            {
                // Right press edge: current at 0.3 or more while old was below 0.3.
                if (currentPad.ThumbSticks.Left.X >= 0.3f)
                {
                    if (oldPad.ThumbSticks.Left.X < 0.3f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: LeftStick Right Release
        /// </summary>
        public static bool LSRightReleased()
        {
            if (currentPadCapabilities.HasLeftXThumbStick)
            {
                // Right release edge: current below 0.3 while old was at 0.3 or more.
                if (currentPad.ThumbSticks.Left.X < 0.3f)
                {
                    if (oldPad.ThumbSticks.Left.X >= 0.3f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: LeftStick Left Held
        /// </summary>
        public static bool LSLeftHeld()
        {
            if (currentPadCapabilities.HasLeftXThumbStick)
            {
                // Left counts from an X of -0.3 or lower.
                if (currentPad.ThumbSticks.Left.X <= -0.3f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: LeftStick Left Pressed Down
        /// </summary>
        public static bool LSLeftPressed()
        {
            if (currentPadCapabilities.HasLeftXThumbStick)
            {
                // Left press edge: current at -0.3 or lower while old was above it.
                if (currentPad.ThumbSticks.Left.X <= -0.3f)
                {
                    if (oldPad.ThumbSticks.Left.X > -0.3f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: LeftStick Left Release
        /// </summary>
        public static bool LSLeftReleased()
        {
            if (currentPadCapabilities.HasLeftXThumbStick)
            {
                // Left release edge: current above -0.3 while old was at -0.3 or lower.
                if (currentPad.ThumbSticks.Left.X > -0.3f)
                {
                    if (oldPad.ThumbSticks.Left.X <= -0.3f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region RightStick Input
        /// <summary>
        /// Input button: RightStick Up Held
        /// </summary>
        public static bool RSUpHeld()
        {
            // The right stick uses the same 0.3 thresholds as the left, read from
            // ThumbSticks.Right and gated on the right-stick capabilities.
            if (currentPadCapabilities.HasRightYThumbStick)
            {
                if (currentPad.ThumbSticks.Right.Y >= 0.3f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: RightStick Up Pressed Down
        /// </summary>
        public static bool RSUpPressed()
        {
            if (currentPadCapabilities.HasRightYThumbStick)
            {
                if (currentPad.ThumbSticks.Right.Y >= 0.3f)
                {
                    if (oldPad.ThumbSticks.Right.Y < 0.3f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: RightStick Up Release
        /// </summary>
        public static bool RSUpReleased()
        {
            if (currentPadCapabilities.HasRightYThumbStick)
            {
                if (currentPad.ThumbSticks.Right.Y < 0.3f)
                {
                    if (oldPad.ThumbSticks.Right.Y >= 0.3f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: RightStick Down Held
        /// </summary>
        public static bool RSDownHeld()
        {
            if (currentPadCapabilities.HasRightYThumbStick)
            {
                if (currentPad.ThumbSticks.Right.Y <= -0.3f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: RightStick Down Pressed Down
        /// </summary>
        public static bool RSDownPressed()
        {
            if (currentPadCapabilities.HasRightYThumbStick)
            {
                // Right-stick down press edge, mirroring LSDownPressed.
                if (currentPad.ThumbSticks.Right.Y <= -0.3f)
                {
                    if (oldPad.ThumbSticks.Right.Y > -0.3f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: RightStick Down Release
        /// </summary>
        public static bool RSDownReleased()
        {
            if (currentPadCapabilities.HasRightYThumbStick)
            {
                if (currentPad.ThumbSticks.Right.Y > -0.3f)
                {
                    if (oldPad.ThumbSticks.Right.Y <= -0.3f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: RightStick Right Held
        /// </summary>
        public static bool RSRightHeld()
        {
            if (currentPadCapabilities.HasRightXThumbStick)
            {
                // Right-stick X uses HasRightXThumbStick; right counts from 0.3 upward.
                if (currentPad.ThumbSticks.Right.X >= 0.3f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: RightStick Right Pressed Down
        /// </summary>
        public static bool RSRightPressed()
        {
            if (currentPadCapabilities.HasRightXThumbStick)
            {
                if (currentPad.ThumbSticks.Right.X >= 0.3f)
                {
                    if (oldPad.ThumbSticks.Right.X < 0.3f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: RightStick Right Release
        /// </summary>
        public static bool RSRightReleased()
        {
            if (currentPadCapabilities.HasRightXThumbStick)
            {
                if (currentPad.ThumbSticks.Right.X < 0.3f)
                {
                    if (oldPad.ThumbSticks.Right.X >= 0.3f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: RightStick Left Held
        /// </summary>
        public static bool RSLeftHeld()
        {
            if (currentPadCapabilities.HasRightXThumbStick)
            {
                // Right-stick left counts from -0.3 or lower.
                if (currentPad.ThumbSticks.Right.X <= -0.3f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: RightStick Left Pressed Down
        /// </summary>
        public static bool RSLeftPressed()
        {
            if (currentPadCapabilities.HasRightXThumbStick)
            {
                if (currentPad.ThumbSticks.Right.X <= -0.3f)
                {
                    if (oldPad.ThumbSticks.Right.X > -0.3f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Input button: RightStick Left Release
        /// </summary>
        public static bool RSLeftReleased()
        {
            if (currentPadCapabilities.HasRightXThumbStick)
            {
                if (currentPad.ThumbSticks.Right.X > -0.3f)
                {
                    if (oldPad.ThumbSticks.Right.X <= -0.3f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region Button Input 
        /// <summary>
        /// Input button: ESC
        /// </summary>
        public static bool EscPressed()
        {
            // Escape edge on the raw keyboard, independent of bindings and of LockInput.
            if (currentKey.IsKeyDown(Keys.Escape) && oldKey.IsKeyUp(Keys.Escape))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Input button: Menu Accept
        /// </summary>
        public static bool MenuAcceptPressed()
        {
            // Fixed keys and pad buttons rather than the player's bindings, so menus keep working
            // whatever the layout. Enter, Space, Z, pad Start or pad A pressed this frame returns
            // true.
            if (currentKey.IsKeyDown(Keys.Enter) && oldKey.IsKeyUp(Keys.Enter))
            {
                return true;
            }
            if (currentKey.IsKeyDown(Keys.Space) && oldKey.IsKeyUp(Keys.Space))
            {
                return true;
            }
			if (currentKey.IsKeyDown(Keys.Z) && oldKey.IsKeyUp(Keys.Z))
			{
				return true;
			}
			if (currentPad.IsButtonDown(Buttons.Start) && oldPad.IsButtonUp(Buttons.Start))
			{
				return true;
			}
			if (currentPad.IsButtonDown(Buttons.A) && oldPad.IsButtonUp(Buttons.A))
			{
				return true;
			}
            return false;
        }

        /// <summary>
        /// Input button: Menu Back
        /// </summary>
        public static bool MenuBackPressed()
        {
            // Fixed back inputs: Escape, X, Backspace (Keys.Back), pad Back or pad B pressed this
            // frame.
            if (currentKey.IsKeyDown(Keys.Escape) && oldKey.IsKeyUp(Keys.Escape))
            {
                return true;
            }
			if (currentKey.IsKeyDown(Keys.X) && oldKey.IsKeyUp(Keys.X))
			{
				return true;
			}
			if (currentKey.IsKeyDown(Keys.Back) && oldKey.IsKeyUp(Keys.Back))
			{
				return true;
			}
			if (currentPad.IsButtonDown(Buttons.Back) && oldPad.IsButtonUp(Buttons.Back))
			{
				return true;
			}
			if (currentPad.IsButtonDown(Buttons.B) && oldPad.IsButtonUp(Buttons.B))
			{
				return true;
			}
            return false;
        }

        /// <summary>
        /// Input button: Menu Down Pressed Down
        /// </summary>
        public static bool MenuDownPressed()
        {
            // The down arrow edge, or a DPad or left-stick press edge. The stick uses its 0.3
            // threshold, so a stick already past it from the previous frame does not count.
            if (currentKey.IsKeyDown(Keys.Down) && oldKey.IsKeyUp(Keys.Down))
            {
                return true;
            }
            if (DpadDownPressed())
            {
                return true;
            }
            if (LSDownPressed())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Input button: Menu Down Down
        /// </summary>
        public static bool MenuDownHeld()
        {
            // Held variant with no edge requirement, true on every frame the arrow, DPad or stick
            // stays down.
            if (currentKey.IsKeyDown(Keys.Down))
            {
                return true;
            }
            if (DpadDownHeld())
            {
                return true;
            }
            if (LSDownHeld())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Input button: Menu Up Pressed Down
        /// </summary>
        public static bool MenuUpPressed()
        {
            // Same three sources as MenuDownPressed, for up.
            if (currentKey.IsKeyDown(Keys.Up) && oldKey.IsKeyUp(Keys.Up))
            {
                return true;
            }
            if (DpadUpPressed())
            {
                return true;
            }
            if (LSUpPressed())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Input button: Menu Up Down
        /// </summary>
        public static bool MenuUpHeld()
        {
            // Held up from any of the three sources.
            if (currentKey.IsKeyDown(Keys.Up))
            {
                return true;
            }
            if (DpadUpHeld())
            {
                return true;
            }
            if (LSUpHeld())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Input button: Menu Left Pressed Down
        /// </summary>
        public static bool MenuLeftPressed()
        {
            // Left arrow edge, or a DPad or left-stick press edge.
            if (currentKey.IsKeyDown(Keys.Left) && oldKey.IsKeyUp(Keys.Left))
            {
                return true;
            }
            if (DpadLeftPressed())
            {
                return true;
            }
            if (LSLeftPressed())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Input button: Menu Left Down
        /// </summary>
        public static bool MenuLeftHeld()
        {
            // Held left from any of the three sources.
            if (currentKey.IsKeyDown(Keys.Left))
            {
                return true;
            }
            if (DpadLeftHeld())
            {
                return true;
            }
            if (LSLeftHeld())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Input button: Menu Right Pressed Down
        /// </summary>
        public static bool MenuRightPressed()
        {
            // Right arrow edge, or a DPad or left-stick press edge.
            if (currentKey.IsKeyDown(Keys.Right) && oldKey.IsKeyUp(Keys.Right))
            {
                return true;
            }
            if (DpadRightPressed())
            {
                return true;
            }
            if (LSRightPressed())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Input button: Menu Right Down
        /// </summary>
        public static bool MenuRightHeld()
        {
            // Held right from any of the three sources.
            if (currentKey.IsKeyDown(Keys.Right))
            {
                return true;
            }
            if (DpadRightHeld())
            {
                return true;
            }
            if (LSRightHeld())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Input button: inventory up
        /// </summary>
        public static bool InventoryUp()
        {
            // Combines the bound up action's pressed flag with raw DPad and left-stick press
            // edges, so the DPad works here even when it is not bound. Under LockInput the bound
            // flag is cleared, but the raw edges still report.
            if (PlayerInput.up.pressed)
            {
                return true;
            }
            if (DpadUpPressed())
            {
                return true;
            }
            if (LSUpPressed())
            {
                return true;
            }
            return false;
        }

        public static bool InventoryDown()
        {
            // Same combination for down, using the bound down action and the raw DPad and stick
            // edges.
            if (PlayerInput.down.pressed)
            {
                return true;
            }
            if (DpadDownPressed())
            {
                return true;
            }
            if (LSDownPressed())
            {
                return true;
            }
            return false;
        }

        public static bool InventoryLeft()
        {
            // Same combination for left.
            if (PlayerInput.left.pressed)
            {
                return true;
            }
            if (DpadLeftPressed())
            {
                return true;
            }
            if (LSLeftPressed())
            {
                return true;
            }
            return false;
        }

        public static bool InventoryRight()
        {
            // Same combination for right.
            if (PlayerInput.right.pressed)
            {
                return true;
            }
            if (DpadRightPressed())
            {
                return true;
            }
            if (LSRightPressed())
            {
                return true;
            }
            return false;
        }

        #endregion
        /// <summary>
		/// Writes the current layout to the keybindings file
		/// </summary>
        public static void WriteLayout()
        {
            // Creates the folder when it is missing so that the save call has a place to write.
            if (!Directory.Exists(savePath))
                Directory.CreateDirectory(savePath);

            // Stores 42 values: the key, pad button and mouse binding of each of the fourteen
            // buttons. Each Keybindings field must pair with the same button here and in
            // ReadLayout, or a saved binding loads onto the wrong action.
            Keybindings keybindings = new Keybindings
            {
                JumpKey = jump.Key,
                LightAttackKey = attackLight.Key,
                HeavyAttackKey = attackHeavy.Key,
                SubKey = sub.Key,
                LDashKey = dashL.Key,
                RDashKey = dashR.Key,
                UpKey = up.Key,
                DownKey = down.Key,
                LeftKey = left.Key,
                RightKey = right.Key,
                StartKey = start.Key,
                SelectKey = select.Key,
                LSwapKey = swapL.Key,
                RSwapKey = swapR.Key,
                JumpButton = jump.PadButton,
                LightAttackButton = attackLight.PadButton,
                HeavyAttackButton = attackHeavy.PadButton,
                SubButton = sub.PadButton,
                LDashButton = dashL.PadButton,
                RDashButton = dashR.PadButton,
                UpButton = up.PadButton,
                DownButton = down.PadButton,
                LeftButton = left.PadButton,
                RightButton = right.PadButton,
                StartButton = start.PadButton,
                SelectButton = select.PadButton,
                LSwapButton = swapL.PadButton,
                RSwapButton = swapR.PadButton,

                JumpMouseButton = jump.MouseInput.MouseButton,
                LightAttackMouseButton = attackLight.MouseInput.MouseButton,
                HeavyAttackMouseButton = attackHeavy.MouseInput.MouseButton,
                SubMouseButton = sub.MouseInput.MouseButton,
                LDashMouseButton = dashL.MouseInput.MouseButton,
                RDashMouseButton = dashR.MouseInput.MouseButton,
                UpMouseButton = up.MouseInput.MouseButton,
                DownMouseButton = down.MouseInput.MouseButton,
                LeftMouseButton = left.MouseInput.MouseButton,
                RightMouseButton = right.MouseInput.MouseButton,
                StartMouseButton = start.MouseInput.MouseButton,
                SelectMouseButton = select.MouseInput.MouseButton,
                LSwapMouseButton = swapL.MouseInput.MouseButton,
                RSwapMouseButton = swapR.MouseInput.MouseButton,
            };

            string path = Path.Combine(savePath, saveName);

			// Writes to the combined folder and file path.
			XMLSave.SaveData(keybindings, path);

            // Runs after saving, so any displayed binding text is refreshed once the new layout is
            // stored.
            RoomManager.UpdateTexts();
        }

		/// <summary>
		/// Reads the layout from the keybindings file.
        /// returns whether the file was found.
		/// </summary>
        public static bool ReadLayout()
        {
            // Returns false without touching any binding when the folder or the file is absent,
            // leaving the choice of defaults to GetButtonLayout.
            if (Directory.Exists(savePath))
            {
                string s = Path.Combine(savePath, saveName);
                if (File.Exists(s))
                {
                    Keybindings keybindings = new Keybindings();
					XMLLoad<Keybindings> xmldata = new XMLLoad<Keybindings>();
					// The loaded object replaces the freshly constructed one, and every binding
					// below is overwritten from it, mouse bindings included.
					keybindings = xmldata.LoadData(s);

                    jump.Key = keybindings.JumpKey;
                    attackLight.Key = keybindings.LightAttackKey;
                    attackHeavy.Key = keybindings.HeavyAttackKey;
                    sub.Key = keybindings.SubKey;
                    dashL.Key = keybindings.LDashKey;
                    dashR.Key = keybindings.RDashKey;
                    up.Key = keybindings.UpKey;
                    down.Key = keybindings.DownKey;
                    left.Key = keybindings.LeftKey;
                    right.Key = keybindings.RightKey;
                    start.Key = keybindings.StartKey;
                    select.Key = keybindings.SelectKey;
                    swapL.Key = keybindings.LSwapKey;
                    swapR.Key = keybindings.RSwapKey;

                    jump.PadButton = keybindings.JumpButton;
                    attackLight.PadButton = keybindings.LightAttackButton;
                    attackHeavy.PadButton = keybindings.HeavyAttackButton;
                    sub.PadButton = keybindings.SubButton;
                    dashL.PadButton = keybindings.LDashButton;
                    dashR.PadButton = keybindings.RDashButton;
                    up.PadButton = keybindings.UpButton;
                    down.PadButton = keybindings.DownButton;
                    left.PadButton = keybindings.LeftButton;
                    right.PadButton = keybindings.RightButton;
                    start.PadButton = keybindings.StartButton;
                    select.PadButton = keybindings.SelectButton;
                    swapL.PadButton = keybindings.LSwapButton;
                    swapR.PadButton = keybindings.RSwapButton;

                    jump.MouseInput.MouseButton = keybindings.JumpMouseButton;
                    attackLight.MouseInput.MouseButton = keybindings.LightAttackMouseButton;
                    attackHeavy.MouseInput.MouseButton = keybindings.HeavyAttackMouseButton;
                    sub.MouseInput.MouseButton = keybindings.SubMouseButton;
                    dashL.MouseInput.MouseButton = keybindings.LDashMouseButton;
                    dashR.MouseInput.MouseButton = keybindings.RDashMouseButton;
                    up.MouseInput.MouseButton = keybindings.UpMouseButton;
                    down.MouseInput.MouseButton = keybindings.DownMouseButton;
                    left.MouseInput.MouseButton = keybindings.LeftMouseButton;
                    right.MouseInput.MouseButton = keybindings.RightMouseButton;
                    start.MouseInput.MouseButton = keybindings.StartMouseButton;
                    select.MouseInput.MouseButton = keybindings.SelectMouseButton;
                    swapL.MouseInput.MouseButton = keybindings.LSwapMouseButton;
                    swapR.MouseInput.MouseButton = keybindings.RSwapMouseButton;
                    // Returning true tells GetButtonLayout to skip preset two and the write.
                    return true;
                }
            }
            return false;
        }

    }
}
