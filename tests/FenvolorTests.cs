/*
 * Tests the FENVOLOR collision helpers and input state: pixel overlap for rectangles and for
 * transformed sprites, the bounding box of a transformed rectangle, and new-press detection driven
 * by keys that KeyboardGamePad maps to buttons. The input test runs inside Harness.Play, so it
 * uses the game thread and the keyboard that Harness holds keys on.
 */
using System.Linq;
using FENVOLOR;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static FENVOLOR.CollisionDetection2D.CollisionDetection2D;

namespace AvatarRockets.Tests
{
    public class FenvolorTests
    {
        static Color[] Pixels(int count, Color color) => Enumerable.Repeat(color, count).ToArray();

        [Fact]
        public void OpaquePixelsCollideTransparentOnesDoNot()
        {
            Color[] opaque = Pixels(100, Color.White), clear = Pixels(100, Color.Transparent);
            Rectangle a = new Rectangle(0, 0, 10, 10), b = new Rectangle(5, 5, 10, 10), apart = new Rectangle(10, 0, 10, 10);
            Assert.True(IntersectPixels(a, opaque, b, opaque));
            Assert.False(IntersectPixels(a, opaque, b, clear));
            // apart starts at x 10, where a's exclusive right edge ends, so the two touch without
            // sharing a pixel.
            Assert.False(IntersectPixels(a, opaque, apart, opaque));

            // A horizontal bar and one turned upright through it: only the turn makes them cross.
            Color[] bar = Pixels(10, Color.White);
            Matrix turned = Matrix.CreateRotationZ(MathHelper.PiOver2) * Matrix.CreateTranslation(5, -3, 0);
            // Turned, the second bar's pixel (x, 0) lands at (5, x - 3), an upright line from y -3
            // to 6 that crosses row 0 at x 5; only translated, the bar stays on row -3 and misses.
            Assert.True(IntersectPixels(Matrix.Identity, 10, 1, bar, turned, 10, 1, bar));
            Assert.False(IntersectPixels(Matrix.Identity, 10, 1, bar, Matrix.CreateTranslation(5, -3, 0), 10, 1, bar));
            Assert.False(IntersectPixels(Matrix.Identity, 10, 1, bar, turned, 10, 1, Pixels(10, Color.Transparent)));

            // This matrix sends (x, y) to (-y, x): corners (10, 0), (0, 20) and (10, 20) go to (0,
            // 10), (-20, 0) and (-20, 10), so the box runs from x -20 to 0 and y 0 to 10.
            Matrix quarterTurn = new Matrix(0, 1, 0, 0, -1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
            Assert.Equal(new Rectangle(-20, 0, 20, 10), CalculateBoundingRectangle(new Rectangle(0, 0, 10, 20), quarterTurn));
            // Centred and turned 45°, the square reaches 5√2 ≈ 7.07 each way, so it spans about
            // 92.93 to 107.07 by 42.93 to 57.07; the test expects that span rounded outward to
            // whole pixels, 92 to 108 and 42 to 58.
            Assert.Equal(new Rectangle(92, 42, 16, 16), CalculateBoundingRectangle(new Rectangle(0, 0, 10, 10),
                Matrix.CreateTranslation(-5, -5, 0) * Matrix.CreateRotationZ(MathHelper.PiOver4) * Matrix.CreateTranslation(100, 50, 0)));
        }

        [Fact]
        public void HeldButtonIsNotNewAndAnyControllerSaysWhich()
        {
            Harness.Play(_ =>
            {
                InputState input = new InputState();
                PlayerIndex which;
                // The first Update records a frame with nothing held, so the next one sees Space,
                // button A in KeyboardGamePad's table, go down.
                input.Update();
                Harness.Hold(Keys.Space, true);
                input.Update();
                // A null player index means any controller and reports which one pressed;
                // controller one is the only one driven here.
                bool pressed = input.IsNewButtonPress(Buttons.A, null, out which), onTwo = input.IsNewButtonPress(Buttons.A, PlayerIndex.Two);
                input.Update();
                // Releasing here doesn't alter the asserts below: they read the states that the
                // last Update captured, with Space still down.
                Harness.Hold(Keys.Space, false);
                Assert.True(pressed);
                Assert.Equal(PlayerIndex.One, which);
                Assert.False(onTwo);
                Assert.True(input.CurrentGamePadStates[0].IsButtonDown(Buttons.A));
                Assert.False(input.IsNewButtonPress(Buttons.A, null));
            });
        }
    }
}
