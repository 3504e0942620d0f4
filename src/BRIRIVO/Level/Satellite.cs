/*
 * A scrollable sprite at layer 0.12, placed at a random x from 100 to 999 and y -2100. It spins
 * about its texture center at 0.07 radians per second.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENVOLOR.Helpers;

namespace BRIRIVO
{
    public class Satellite : Scrollable
    {
        public Satellite(Game game)
            : base(game, "Level/Satelitte", 0.12f)
        {
            Position = new Vector2(GameHelper.Random.Next(100, 1000), -2100);
            Center = new Vector2(Texture.Width / 2, Texture.Height / 2);
        }        

        public override void Update(GameTime gameTime)
        {
            Rotation += (float)gameTime.ElapsedGameTime.TotalSeconds*0.07f;
            base.Update(gameTime);
        }
    }
}
