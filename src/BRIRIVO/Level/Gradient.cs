/*
 * The whole screen is filled with one stretched row of the sky gradient texture. The row is picked
 * from the vertical scroll, so the sky colour changes as the view scrolls.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using FENVOLOR.Helpers;

namespace BRIRIVO
{
    class Gradient
    {
        Texture2D texture;
        int pos = 719;

        public Gradient(Game game)
        {
            texture = game.Content.Load<Texture2D>("Sky/Gradient1");

        }

        public void Update(GameTime gameTime)
        {
            // With ScrollY at 0 the row is 720, and a ScrollY of -2500 gives 720 - 100 = 620.
            // Results below 0 are clamped to row 0.
            pos = 720 + (int)Main.ScrollY / 25;
            if (pos < 0)
                pos = 0;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, new Rectangle(0, 0, Globals.Constants.RESOLUTION_X, Globals.Constants.RESOLUTION_Y), new Rectangle(0, pos, texture.Width, 1), Color.White); 
        }

    }
}
