using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Quarriers
{
    /// <summary>
    /// Helper for reading input from keyboard, mouse and gamepad. This class tracks both
    /// the current and previous state of the input devices, and implements query methods
    /// for high level input actions such as "move up through the menu" or "pause the game".
    /// The keyboard is shared by every player index.
    /// </summary>
    public class InputState
    {
        #region Fields

        public const int MaxInputs = 4;

        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;

        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;

        public MouseState CurrentMouseState;
        public MouseState LastMouseState;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the latest state of the keyboard, mouse and gamepads, keeping the previous
        /// state. The screen manager calls it once a frame with no screen; the gameplay screen
        /// calls it again with itself after handling its input. Every screen reads the same
        /// devices, so the screen is not needed to read them.
        /// </summary>
        public void Update(GameScreen screen)
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = Keyboard.GetState();
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }

            LastMouseState = CurrentMouseState;
            CurrentMouseState = Mouse.GetState();
        }

        /// <summary>
        /// Helper for checking if a key was newly pressed during this update. The
        /// controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a keypress
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer,
                                            out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return (CurrentKeyboardStates[i].IsKeyDown(key) &&
                        LastKeyboardStates[i].IsKeyUp(key));
            }
            else
            {
                // Accept input from any player.
                return (IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Four, out playerIndex));
            }
        }

        /// <summary>
        /// Helper for checking if a button was newly pressed during this update.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a button press
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer,
                                                     out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return (CurrentGamePadStates[i].IsButtonDown(button) &&
                        LastGamePadStates[i].IsButtonUp(button));
            }
            else
            {
                // Accept input from any player.
                return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Four, out playerIndex));
            }
        }

        /// <summary>
        /// Checks whether a key is held down now, for the given player or, with null,
        /// for any player.
        /// </summary>
        public bool IsKeyDown(Keys key, PlayerIndex? controllingPlayer,
                                        out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                return CurrentKeyboardStates[(int)playerIndex].IsKeyDown(key);
            }
            else
            {
                return (IsKeyDown(key, PlayerIndex.One, out playerIndex) ||
                        IsKeyDown(key, PlayerIndex.Two, out playerIndex) ||
                        IsKeyDown(key, PlayerIndex.Three, out playerIndex) ||
                        IsKeyDown(key, PlayerIndex.Four, out playerIndex));
            }
        }

        /// <summary>
        /// Checks whether a key is up now for every player.
        /// </summary>
        public bool IsNotKeyPress(Keys key)
        {
            PlayerIndex playerIndex;

            return !IsKeyDown(key, null, out playerIndex);
        }

        /// <summary>
        /// Checks whether a button of the given player's pad is up now.
        /// </summary>
        public bool IsNotButtonPress(Buttons button, PlayerIndex controllingPlayer)
        {
            return CurrentGamePadStates[(int)controllingPlayer].IsButtonUp(button);
        }

        /// <summary>
        /// Checks for a "menu up" input action: the Up key, D-pad up or the left stick.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu down" input action: the Down key, D-pad down or the left stick.
        /// </summary>
        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu left" input action: the Left key, D-pad left or the left stick.
        /// </summary>
        public bool IsMenuLeft(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Left, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu right" input action: the Right key, D-pad right or the left stick.
        /// </summary>
        public bool IsMenuRight(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Right, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for an "enter" input action: the Enter key, or A or Start on the pad.
        /// </summary>
        public bool IsEnter(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "cancel" input action: the Escape key, or B or Back on the pad.
        /// </summary>
        public bool IsCancel(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "pause the game" input action: the Escape key, or Start or Back
        /// on the pad.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a new press of LeftShift or the left shoulder button.
        /// </summary>
        public bool IsShiftLeft(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.LeftShift, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftShoulder, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a new press of RightShift or the right shoulder button.
        /// </summary>
        public bool IsShiftRight(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.RightShift, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.RightShoulder, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks whether LeftShift or the player's left shoulder button is held now.
        /// </summary>
        public bool IsShiftLeftOn(PlayerIndex controllingPlayer)
        {
            int i = (int)controllingPlayer;

            return CurrentKeyboardStates[i].IsKeyDown(Keys.LeftShift) ||
                   CurrentGamePadStates[i].IsButtonDown(Buttons.LeftShoulder);
        }

        /// <summary>
        /// Checks whether RightShift or the player's right shoulder button is held now.
        /// </summary>
        public bool IsShiftRightOn(PlayerIndex controllingPlayer)
        {
            int i = (int)controllingPlayer;

            return CurrentKeyboardStates[i].IsKeyDown(Keys.RightShift) ||
                   CurrentGamePadStates[i].IsButtonDown(Buttons.RightShoulder);
        }

        /// <summary>
        /// Returns the pointer position when the left mouse button was pressed during this
        /// update, else Vector2.Zero.
        /// </summary>
        public Vector2 IsMouseLeftClicked()
        {
            if (CurrentMouseState.LeftButton == ButtonState.Pressed &&
                LastMouseState.LeftButton == ButtonState.Released)
                return new Vector2(CurrentMouseState.X, CurrentMouseState.Y);

            return Vector2.Zero;
        }

        /// <summary>
        /// Returns the pointer position when the left mouse button was released during this
        /// update, else Vector2.Zero.
        /// </summary>
        public Vector2 IsMouseLeftReleased()
        {
            if (CurrentMouseState.LeftButton == ButtonState.Released &&
                LastMouseState.LeftButton == ButtonState.Pressed)
                return new Vector2(CurrentMouseState.X, CurrentMouseState.Y);

            return Vector2.Zero;
        }

        /// <summary>
        /// Returns the pointer position when the right mouse button was pressed during this
        /// update, else Vector2.Zero.
        /// </summary>
        public Vector2 IsMouseRightClicked()
        {
            if (CurrentMouseState.RightButton == ButtonState.Pressed &&
                LastMouseState.RightButton == ButtonState.Released)
                return new Vector2(CurrentMouseState.X, CurrentMouseState.Y);

            return Vector2.Zero;
        }

        /// <summary>
        /// Reads the left stick of the given player's pad or, with null, of the first pad
        /// whose left stick is tilted; playerIndex reports which pad.
        /// </summary>
        public Vector2 LeftThumbstick(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return Thumbstick(false, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Reads the right stick of the given player's pad.
        /// </summary>
        public Vector2 RightThumbstick(PlayerIndex controllingPlayer, out PlayerIndex playerIndex)
        {
            return Thumbstick(true, controllingPlayer, out playerIndex);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reads one stick of the given pad or, with null, of the first pad whose stick is
        /// tilted (player one when none is).
        /// </summary>
        Vector2 Thumbstick(bool right, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                GamePadThumbSticks sticks = CurrentGamePadStates[(int)playerIndex].ThumbSticks;

                return right ? sticks.Right : sticks.Left;
            }

            for (int i = 0; i < MaxInputs; i++)
            {
                Vector2 stick = Thumbstick(right, (PlayerIndex)i, out playerIndex);

                if (stick != Vector2.Zero)
                    return stick;
            }

            playerIndex = PlayerIndex.One;

            return Vector2.Zero;
        }

        #endregion
    }
}
