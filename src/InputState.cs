using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GameFinder
{
    /// <summary>
    /// This and last frame's keyboard and pad states of the four players, with the menu actions
    /// read from them. Actions count only on the frame the key or button goes down.
    /// </summary>
    public class InputState
    {
        public const int MaxInputs = 4;

        public readonly KeyboardState[] CurrentKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];
        public readonly KeyboardState[] LastKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];

        /// <summary>
        /// Stays true once the pad has been seen connected.
        /// </summary>
        public readonly bool[] GamePadWasConnected = new bool[MaxInputs];

        public void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = Keyboard.GetState();
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                if (CurrentGamePadStates[i].IsConnected)
                    GamePadWasConnected[i] = true;
            }
        }

        /// <summary>
        /// True if one of the keys or buttons went down for the player (any player when null);
        /// playerIndex names the one that pressed it.
        /// </summary>
        bool IsNewPress(PlayerIndex? player, out PlayerIndex playerIndex, Keys[] keys, params Buttons[] buttons)
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                playerIndex = (PlayerIndex)i;
                if (player.HasValue && player.Value != playerIndex)
                    continue;

                foreach (Keys key in keys)
                    if (CurrentKeyboardStates[i].IsKeyDown(key) && LastKeyboardStates[i].IsKeyUp(key))
                        return true;

                foreach (Buttons button in buttons)
                    if (CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button))
                        return true;
            }

            playerIndex = player ?? PlayerIndex.One;
            return false;
        }

        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewPress(controllingPlayer, out playerIndex, new[] { Keys.Space, Keys.Enter }, Buttons.A, Buttons.Start);
        }

        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewPress(controllingPlayer, out playerIndex, new[] { Keys.Escape }, Buttons.B, Buttons.Back);
        }

        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewPress(controllingPlayer, out playerIndex, new[] { Keys.Up }, Buttons.DPadUp, Buttons.LeftThumbstickUp);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewPress(controllingPlayer, out playerIndex, new[] { Keys.Down }, Buttons.DPadDown, Buttons.LeftThumbstickDown);
        }
    }
}
