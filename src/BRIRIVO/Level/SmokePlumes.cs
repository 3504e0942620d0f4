/*
 * Two single-texture particles placed at fixed offsets to the left and right of the rocket's
 * position when the object is built. Each grows from 0.1 to full scale and fades from 255 to 0
 * over 3.1 seconds. Both start hidden, Enable shows or hides them together, and Update and Draw
 * pass straight through to both. The constructor reads Main.Rocket, so the rocket must exist
 * before this object is built.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    class SmokePlumes
    {
        Particle leftPlume;
        Particle rightPlume;

        Particle leftPlume1;
        Particle rightPlume2;

        public SmokePlumes(Game game)
        {
            leftPlume = new Particle(game, null, new Texture2D[] { game.Content.Load<Texture2D>("Effects/SmokePlumesLeft1") }, 1.0f);
            leftPlume.DrawCentered = false;
            leftPlume.LifeSpan = 3.1f;
            leftPlume.StartScale = 0.1f;
            leftPlume.EndScale = 1.0f;
            leftPlume.StartFadeAlpha = 255;
            leftPlume.EndFadeAlpha = 0;
            leftPlume.Center = new Vector2(365, 295+3);
            // Start and end positions are equal, so the plume stays in place while it scales and
            // fades.
            leftPlume.StartPosition = new Vector2(Main.Rocket.Position.X - 355, Main.Rocket.Position.Y - 10);
            leftPlume.EndPosition = new Vector2(Main.Rocket.Position.X - 355, Main.Rocket.Position.Y - 10);
            leftPlume.isVisible = false;

            rightPlume = new Particle(game, null, new Texture2D[] { game.Content.Load<Texture2D>("Effects/SmokePlumesRight1") }, 1.0f);
            rightPlume.DrawCentered = false;
            rightPlume.LifeSpan = 3.1f;
            rightPlume.StartScale = 0.1f;
            rightPlume.EndScale = 1.0f;
            rightPlume.StartFadeAlpha = 255;
            rightPlume.EndFadeAlpha = 0;
            rightPlume.Center = new Vector2(0, 250);
            rightPlume.StartPosition = new Vector2(Main.Rocket.Position.X + 90, Main.Rocket.Position.Y + 35);
            rightPlume.EndPosition = new Vector2(Main.Rocket.Position.X + 90, Main.Rocket.Position.Y + 35);
            rightPlume.isVisible = false;
       }

        /// <summary>
        /// Hides both plumes and rewinds their lifetimes, so a later Enable(true) plays them from
        /// the start.
        /// </summary>
        public void Reset()
        {
            Enable(false);
            leftPlume.Reset();
            rightPlume.Reset();
        }

        public void Enable(bool enabled)
        {
            // Making a particle visible starts its lifetime timer. The particle hides itself again
            // once LifeSpan has elapsed.
            leftPlume.isVisible = enabled;
            rightPlume.isVisible = enabled;
        }

        public void Update(GameTime gameTime)
        {
            leftPlume.Update(gameTime);
            rightPlume.Update(gameTime);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            leftPlume.Draw(gameTime, spriteBatch);
            rightPlume.Draw(gameTime, spriteBatch);
        }
    }
}
