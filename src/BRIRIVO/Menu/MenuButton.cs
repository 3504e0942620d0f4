/*
 * Draws a controller button icon beside a text label, with a gentle pulsing scale. Update moves a
 * phase between 0 and 1 at 0.45 per second and eases it into a scale from 0.96 to 1.04. Both Draw
 * overloads centre the icon and label as one group on the given position. The second overload also
 * puts a one-pixel black shadow under coloured text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    public class MenuButton
    {
        public enum ControllerButton
        {
            A,
            B,
            X,
            Y
        }

        Texture2D button;
        SpriteFont smallFont;

        /// <summary>
        /// speed is the pulse phase, kept within 0..1, and direction is true while the phase is
        /// rising.
        /// </summary>
        float speed;
        float scale = 1f;
        bool direction = true;

        public MenuButton(Microsoft.Xna.Framework.Game game, ControllerButton controllerButton)
        {
            // Each of the four enum values loads its own icon texture.
            switch (controllerButton)
            {
                case ControllerButton.A:
                    button = game.Content.Load<Texture2D>("Menu/Buttons/A");
                    break;
                case ControllerButton.B:
                    button = game.Content.Load<Texture2D>("Menu/Buttons/B");
                    break;
                case ControllerButton.X:
                    button = game.Content.Load<Texture2D>("Menu/Buttons/X");
                    break;
                case ControllerButton.Y:
                    button = game.Content.Load<Texture2D>("Menu/Buttons/Y");
                    break;
            }

            smallFont = game.Content.Load<SpriteFont>("Fonts/smallFont");
        }

        public void Update(GameTime gameTime)
        {
            if (direction)
                speed += 0.45f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            else
                speed -= 0.45f * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Clamping at either end reverses the direction, so a full cycle from 0 up to 1 and
            // back takes about 4.4 seconds (2 / 0.45).
            if (speed > 1)
            {
                speed = 1;
                direction = false;
            }

            if (speed < 0)
            {
                speed = 0;
                direction = true;
            }

            // SmoothStep slows the pulse near both ends. A phase of 0.5 gives a scale of exactly
            // 1.0.
            scale = MathHelper.SmoothStep(0.96f, 1.04f, speed); 
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, string text, Vector2 position)
        {
            // This is half the combined width of the icon, a 40-pixel gap and the unpadded text.
            // It serves as the x origin for both the icon and the text. For example, a 40-wide
            // icon with 120-wide text gives a length of 100.
            var length = (button.Width + 40 + (int)smallFont.MeasureString(text).X) / 2;

            // The leading spaces push the label to the right of the icon, because both share the
            // same origin. The length above was measured before this padding was added.
            text = "        " + text;

            // The icon is drawn at scale - 0.3, so it pulses between 0.66 and 0.74 of its size. It
            // is also lowered by 35% of its own height.
            spriteBatch.Draw(button, new Vector2(position.X, position.Y + (button.Height * 0.7f) / 2), new Rectangle(0, 0, button.Width, button.Height), Color.White, 0, new Vector2(length, button.Height / 2), (scale - 0.3f), SpriteEffects.None, 0);
            // With the origin at half the text height, the top of the label sits about 5 pixels
            // below position.Y.
            spriteBatch.DrawString(smallFont, text, new Vector2(position.X, position.Y + 5 + smallFont.MeasureString(text).Y / 2), Color.Black, 0, new Vector2(length, smallFont.MeasureString(text).Y / 2), scale, SpriteEffects.None, 0);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, string text, Vector2 position, Color color)
        {
            var length = (button.Width + 40 + (int)smallFont.MeasureString(text).X) / 2;

            text = "        " + text;

            spriteBatch.Draw(button, new Vector2(position.X, position.Y + (button.Height * 0.7f) / 2), new Rectangle(0, 0, button.Width, button.Height), Color.White, 0, new Vector2(length, button.Height / 2), (scale - 0.3f), SpriteEffects.None, 0);
            // A black copy offset one pixel right and one down serves as a drop shadow for the
            // coloured text drawn next.
            spriteBatch.DrawString(smallFont, text, new Vector2(position.X + 1, position.Y + 6 + smallFont.MeasureString(text).Y / 2), Color.Black, 0, new Vector2(length, smallFont.MeasureString(text).Y / 2), scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(smallFont, text, new Vector2(position.X, position.Y + 5 + smallFont.MeasureString(text).Y / 2), color, 0, new Vector2(length, smallFont.MeasureString(text).Y / 2), scale, SpriteEffects.None, 0);
        }
    }
}
