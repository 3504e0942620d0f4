// Stands in for the Xbox 360 controller one: the keyboard, when no pad is connected.
using System.Linq;

namespace Microsoft.Xna.Framework.Input
{
    public static class KeyboardGamePad
    {
        // One key per control (README lists them).
        static readonly (Keys Key, Buttons Button)[] buttonKeys =
        {
            (Keys.Enter, Buttons.Start), (Keys.Escape, Buttons.Back),
            (Keys.Space, Buttons.A), (Keys.Back, Buttons.B), (Keys.X, Buttons.X), (Keys.Y, Buttons.Y),
            (Keys.Q, Buttons.LeftShoulder), (Keys.E, Buttons.RightShoulder),
            (Keys.Up, Buttons.DPadUp), (Keys.Down, Buttons.DPadDown), (Keys.Left, Buttons.DPadLeft), (Keys.Right, Buttons.DPadRight)
        };
        const Keys LeftTrigger = Keys.Z, RightTrigger = Keys.C;
        static readonly Keys[] leftStick = { Keys.W, Keys.A, Keys.S, Keys.D }, rightStick = { Keys.I, Keys.J, Keys.K, Keys.L };

        public static GamePadState GetState()
        {
            KeyboardState keys = Keyboard.GetState();
            Buttons down = buttonKeys.Where(b => keys.IsKeyDown(b.Key)).Aggregate((Buttons)0, (all, b) => all | b.Button);
            // Triggers are all or nothing here, 0 or 1, and each stick axis is only -1, 0 or 1, so
            // a diagonal has length √2; a real pad reports values in between.
            return new GamePadState(Stick(keys, leftStick), Stick(keys, rightStick),
                keys.IsKeyDown(LeftTrigger) ? 1f : 0f, keys.IsKeyDown(RightTrigger) ? 1f : 0f, down);
        }

        // up, left, down, right
        static Vector2 Stick(KeyboardState keys, Keys[] upLeftDownRight)
        {
            return new Vector2((keys.IsKeyDown(upLeftDownRight[3]) ? 1 : 0) - (keys.IsKeyDown(upLeftDownRight[1]) ? 1 : 0),
                (keys.IsKeyDown(upLeftDownRight[0]) ? 1 : 0) - (keys.IsKeyDown(upLeftDownRight[2]) ? 1 : 0));
        }
    }
}
