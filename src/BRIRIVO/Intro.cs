/*
 * Plays a timed launch intro. Update advances a clock capped at 2.5 seconds and a background
 * scroll, and eases the logo up from the bottom of the screen while it grows from nothing to full
 * size. When the clock first reaches its cap, Update fires the loaded callback once, and from then
 * on Draw shows the status text. Draw paints two copies of the star base side by side, then the
 * logo, then the earth image over them.
 */
using FENVOLOR;
using FENVOLOR.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace BRIRIVO
{
    class Intro
    {
        Texture2D logo;
        Texture2D earth;
        Texture2D starBase;
        SpriteFont font;
        float scroll = 0f;
        float logoPosition = Globals.Constants.RESOLUTION_Y;
        float scale = 0;

        float time = 0f;
        bool isLoaded = false;
        
        public string Text { get; set; }

        public Intro(Game game)
        {
            logo = game.Content.Load<Texture2D>("Menu/AvatarRocketTitle");
            earth = game.Content.Load<Texture2D>("Intro/earth");
            starBase = game.Content.Load<Texture2D>("Intro/starBase");
            font = game.Content.Load<SpriteFont>("Fonts/mediumFont28");
            Text = "preparing for launch";
        }

        public void Update(GameTime gameTime)
        {
            scroll += 2.5f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Capping time at 2.5 holds the easing at its end value, and isLoaded lets loaded fire
            // only on the first frame past 2.5 seconds, not on every later frame.
            if (time > 2.5f)
            {
                time = 2.5f;
                if (!isLoaded)
                {
                    loaded(this);
                    isLoaded = true;
                }
            }
            // SmoothStep eases in and out over the 2.5 seconds. For example, at time 1.25 the
            // fraction is 0.5, so the logo's Y is midway between RESOLUTION_Y and 50 and its scale
            // is 0.5.
            logoPosition = MathHelper.SmoothStep(Globals.Constants.RESOLUTION_Y, 50f, time / 2.5f);

            scale = MathHelper.SmoothStep(0, 1f, time / 2.5f);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Main.Graphics.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();
            // This copy sits one screen width left of the second one, so the pair still covers the
            // screen as scroll grows by 2.5 pixels per second.
            spriteBatch.Draw(starBase, new Vector2(-Globals.Constants.RESOLUTION_X + scroll, 0), Color.White);
            spriteBatch.Draw(starBase, new Vector2(scroll, 0), Color.White);
            // With the origin at the texture's centre, scaling grows the logo around its middle,
            // and the added half sizes put its top-left corner at (267, logoPosition) at full
            // scale.
            spriteBatch.Draw(logo, new Vector2(267 + logo.Width / 2, logoPosition + logo.Height / 2), new Rectangle(0, 0, logo.Width, logo.Height), Color.White, 0, new Vector2(logo.Width / 2, logo.Height / 2), scale, SpriteEffects.None, 0);
            spriteBatch.Draw(earth, new Vector2(0, 0), Color.White);
            // Subtracting half the measured text size centres the status text on the screen.
            if (time >= 2.5f)
                spriteBatch.DrawString(font, Text, new Vector2(Globals.Constants.RESOLUTION_X / 2 - font.MeasureString(Text).X / 2, Globals.Constants.RESOLUTION_Y / 2 - font.MeasureString(Text).Y / 2), Color.White);
            spriteBatch.End();
        }

        public delegate void FiredEvent(object sender);
        public FiredEvent loaded;
    }


}
