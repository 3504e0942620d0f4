/*
 * Draws the fuel gauge sprite, then over it the lower part of the fuel bar texture in proportion
 * to the rocket's fuel.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    class Fuel : Sprite
    {
        Texture2D bar;

        public Fuel(Game game)
            : base(game, "HUD/FuelGauge")
        {
            bar = game.Content.Load<Texture2D>("HUD/FuelBar");
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);

            if (isVisible)
            {
                // FuelAmount is taken as a percent clamped to 0..1, so 50 fuel on a 200-pixel bar
                // gives 100 pixels, cut from the bar's bottom rows so the bar empties from the
                // top.
                int height = (int)(bar.Height * MathHelper.Clamp(Main.Rocket.FuelAmount / 100f, 0, 1));
                spriteBatch.Draw(bar, new Rectangle((int)Position.X + (Texture.Width - bar.Width) / 2, (int)Position.Y + (Texture.Height + bar.Height) / 2 - height, bar.Width, height),
                    new Rectangle(0, bar.Height - height, bar.Width, height), Color.White);
            }
        }
    }
}
