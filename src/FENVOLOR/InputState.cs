/*
 * Keeps the current and previous gamepad state of all four controllers, so callers can spot
 * buttons pressed since the last Update. Update must run once per frame before the queries. If pad
 * one is unplugged, KeyboardGamePad fills its slot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace FENVOLOR
{
    public class InputState
    {
        public readonly GamePadState[] CurrentGamePadStates = new GamePadState[4];
        public readonly GamePadState[] LastGamePadStates = new GamePadState[4];

        public void Update()
        {
            for (int i = 0; i < 4; i++)
            {
                LastGamePadStates[i] = CurrentGamePadStates[i];
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }

            if (!CurrentGamePadStates[0].IsConnected)
                CurrentGamePadStates[0] = KeyboardGamePad.GetState();
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewButtonPress(button, controllingPlayer, out playerIndex);
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            for (int i = 0; i < 4; i++)
            {
                // A null controllingPlayer accepts a press on any pad; otherwise only that pad
                // counts.
                if (controllingPlayer.HasValue && (int)controllingPlayer.Value != i)
                    continue;

                playerIndex = (PlayerIndex)i;
                if (CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button))
                    return true;
            }

            // With no press, playerIndex is the requested pad, or One when any pad was accepted.
            playerIndex = controllingPlayer ?? PlayerIndex.One;
            return false;
        }
    }
}
