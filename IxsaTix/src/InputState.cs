using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace IxsaTix
{
    /// <summary>
    /// Helper for reading input from keyboard and gamepad. This class tracks both
    /// the current and previous state of both input devices, and implements query
    /// properties for high level input actions such as "move up through the menu"
    /// or "pause the game".
    /// </summary>
    public class InputState
    {
        /// <summary>
        /// Every array holds MaxInputs entries indexed by (int)PlayerIndex; the Last arrays hold
        /// the previous Update's readings so edges can be found.
        /// </summary>
        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;

        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;

        /// <summary>
        /// Only ever set to true, so it stays true after a pad is unplugged, letting a later
        /// disconnect be told apart from a pad that was never there.
        /// </summary>
        public readonly bool[] GamePadWasConnected;

        public const int MaxInputs = 4;

        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];

            GamePadWasConnected = new bool[MaxInputs];
        }


        /// <summary>
        /// Reads the latest state of the keyboard and gamepad.
        /// </summary>
        public void Update()
        {
            // Copying current to last must come before reading the new state; reversed, every "new
            // press" test would compare a state with itself and never fire.
            for (int i = 0; i < MaxInputs; i++)
            {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                // Keep track of whether a gamepad has ever been
                // connected, so we can detect if it is unplugged.
                if (CurrentGamePadStates[i].IsConnected)
                {
                    GamePadWasConnected[i] = true;
                }
            }
        }

        /// <summary>
        /// No null handling: controllingPlayer must be a real player and only the gamepad stick is
        /// read.
        /// </summary>
        public Vector2 GetLeftThumbsticks(PlayerIndex controllingPlayer)
        {
            int playerIndex = (int)controllingPlayer;


            return CurrentGamePadStates[playerIndex].ThumbSticks.Left;
        }
        /// <summary>
        /// Helper for checking if a key was newly pressed during this update. The
        /// controllingPlayer parameter specifies which player to read input for.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer = null)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(key, controllingPlayer, out playerIndex);
        }


        /// <summary>
        /// Helper for checking if a key was newly pressed during this update.
        /// The controlling player is returned in the pi parameter.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // A press counts only on the update where the key goes from up to down, so holding a
            // key fires once.
            if(controllingPlayer.HasValue)
            {
                playerIndex = (PlayerIndex)controllingPlayer;
                int i = (int)playerIndex;
                return (CurrentKeyboardStates[i].IsKeyDown(key) &&
                    LastKeyboardStates[i].IsKeyUp(key));
            }

            // Accept input from any player.
            return (IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                IsNewKeyPress(key, PlayerIndex.Four, out playerIndex));
        }

        /// <summary>
        /// Unlike IsNewKeyPress this is true on every update the key is held.
        /// </summary>
        public bool IsKeyDown(Keys key, PlayerIndex? controllingPlayer = null)
        {
            if (controllingPlayer.HasValue)
            {
                PlayerIndex playerIndex = (PlayerIndex)controllingPlayer;
                int i = (int)playerIndex;
                return CurrentKeyboardStates[i].IsKeyDown(key);
            }

            // Accept input from any player.
            return (IsKeyDown(key, PlayerIndex.One) ||
                IsKeyDown(key, PlayerIndex.Two) ||
                IsKeyDown(key, PlayerIndex.Three) ||
                IsKeyDown(key, PlayerIndex.Four));
        }

        /// <summary>
        /// Helper for checking if a button was newly pressed during this update.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer = null)
        {
            PlayerIndex playerIndex;

            return IsNewButtonPress(button, controllingPlayer, out playerIndex);
        }


        /// <summary>
        /// Helper for checking if a button was newly pressed during this update.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a button press
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // With a player given, only that pad is checked; with null, players One to Four are
            // tried in order and the first match sets playerIndex.
            if (controllingPlayer.HasValue)
            {
                playerIndex = (PlayerIndex)controllingPlayer;
                int i = (int)playerIndex;
                return (CurrentGamePadStates[i].IsButtonDown(button) &&
                    LastGamePadStates[i].IsButtonUp(button));
            }

            // Accept input from any player.
            return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                IsNewButtonPress(button, PlayerIndex.Four, out playerIndex));
        }

        /// <summary>
        /// True on every update while the button is held, not just the first.
        /// </summary>
        public bool IsButtonDown(Buttons button, PlayerIndex? controllingPlayer = null)
        {
            if (controllingPlayer.HasValue)
            {
                PlayerIndex playerIndex = (PlayerIndex)controllingPlayer;
                int i = (int)playerIndex;
                return CurrentGamePadStates[i].IsButtonDown(button);
            }

            // Accept input from any player.
            return (IsButtonDown(button, PlayerIndex.One) ||
                IsButtonDown(button, PlayerIndex.Two) ||
                IsButtonDown(button, PlayerIndex.Three) ||
                IsButtonDown(button, PlayerIndex.Four));
        }

        /// <summary>
        /// Checks for a "menu select" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // When nothing matched, playerIndex holds whatever the last check wrote (Four when
            // controllingPlayer is null), so read it only on true.
            return IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }
        /// <summary>
        /// Same inputs as the overload above, for callers that do not need the pressing player.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer = null)
        {
            return IsNewKeyPress(Keys.Space, controllingPlayer) ||
                IsNewKeyPress(Keys.Enter, controllingPlayer) ||
                IsNewButtonPress(Buttons.A, controllingPlayer) ||
                IsNewButtonPress(Buttons.Start, controllingPlayer);
        }

        /// <summary>
        /// Checks for a "menu cancel" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Escape and Back are also pause inputs, so one press can match both cancel and
            // IsPauseGame.
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }
        public bool IsMenuCancel(PlayerIndex? controllingPlayer = null)
        {
            return IsNewKeyPress(Keys.Escape, controllingPlayer) ||
                IsNewButtonPress(Buttons.B, controllingPlayer) ||
                IsNewButtonPress(Buttons.Back, controllingPlayer);
        }

        /// <summary>
        /// Checks for a "menu left" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuLeft(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Thumbstick directions are read as buttons, so a stick held over can register once,
            // the same as a single D-pad press.
            return IsNewKeyPress(Keys.Left, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex);
        }
        public bool IsMenuLeft(PlayerIndex? controllingPlayer = null)
        {
            return IsNewKeyPress(Keys.Left, controllingPlayer) ||
                IsNewButtonPress(Buttons.DPadLeft, controllingPlayer) ||
                IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer);
        }

        /// <summary>
        /// Checks for a "menu right" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuRight(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Right, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex);
        }
        public bool IsMenuRight(PlayerIndex? controllingPlayer = null)
        {
            return IsNewKeyPress(Keys.Right, controllingPlayer) ||
                IsNewButtonPress(Buttons.DPadRight, controllingPlayer) ||
                IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer);
        }

        /// <summary>
        /// Checks for a "menu up" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer = null)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }


        /// <summary>
        /// Checks for a "menu down" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuDown(PlayerIndex? controllingPlayer = null)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu A" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuA(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Z, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex);
        }
        public bool IsMenuA(PlayerIndex? controllingPlayer)
        {
            return IsNewKeyPress(Keys.Z, controllingPlayer) ||
                IsNewButtonPress(Buttons.A, controllingPlayer);
        }

        /// <summary>
        /// Checks for a "menu B" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuB(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.X, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex);
        }
        public bool IsMenuB(PlayerIndex? controllingPlayer)
        {
            return IsNewKeyPress(Keys.X, controllingPlayer) ||
                IsNewButtonPress(Buttons.B, controllingPlayer);
        }

        /// <summary>
        /// Checks for a "menu X" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuX(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.C, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.X, controllingPlayer, out playerIndex);
        }
        public bool IsMenuX(PlayerIndex? controllingPlayer)
        {
            return IsNewKeyPress(Keys.C, controllingPlayer) ||
                IsNewButtonPress(Buttons.X, controllingPlayer);
        }

        /// <summary>
        /// Checks for a "menu Y" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuY(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.V, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.Y, controllingPlayer, out playerIndex);
        }
        public bool IsMenuY(PlayerIndex? controllingPlayer)
        {
            return IsNewKeyPress(Keys.V, controllingPlayer) ||
                IsNewButtonPress(Buttons.Y, controllingPlayer);
        }

        /// <summary>
        /// Checks for a "pause the game" input action.
        /// The controllingPlayer parameter specifies which player to read
        /// input for. If this is null, it will accept input from any player.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // Escape and Back also cancel menus, and Start also selects, so screens that check
            // several of these must order their tests.
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }
    }
}
