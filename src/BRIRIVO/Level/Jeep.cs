/*
 * A jeep sprite that drives right at 20 pixels per second from (700, 620) and jitters vertically
 * by a pixel. Two tyre sprites spin at 15 radians per second and are drawn over the body. Reset
 * returns the jeep to its starting point.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    class Jeep : Scrollable
    {
        Texture2D wheel;
        float wheelRotation;

        public Jeep(Microsoft.Xna.Framework.Game game) : base(game, "Level/Jeep", 1f)
        {
            wheel = game.Content.Load<Texture2D>("Level/tyre");
            Position = new Vector2(700, 620);
        }

        public void Reset()
        {
            Position = new Vector2(700, 620);
        }

        public override void Update(GameTime gameTime)
        {
            float speed = 20 * (float)gameTime.ElapsedGameTime.TotalSeconds;
            wheelRotation += 15 * (float)gameTime.ElapsedGameTime.TotalSeconds;
            
            Position += new Vector2(speed, 0);
            // Y is rebuilt from the fixed 620 baseline every frame instead of being added to, so
            // the random jitter never builds up into drift.
            Position = new Vector2(Position.X, 620 + FENVOLOR.Helpers.GameHelper.Random.Next(-1, 1));

            
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);
            // The tyres sit 12 and 40 pixels across and 28 pixels down from the body. Adding half
            // the tyre size to the position and using the tyre centre as the origin makes each
            // tyre spin in place. Subtracting Main.ScrollY shifts the tyres with the scroll
            // offset.
            spriteBatch.Draw(wheel, new Vector2(Position.X + 12 + wheel.Width / 2, Position.Y + 28 + wheel.Height / 2 + -Main.ScrollY), new Rectangle(0, 0, wheel.Width, wheel.Height), 
                Color.White, wheelRotation, new Vector2(wheel.Width / 2, wheel.Height / 2), 1, SpriteEffects.None, 0);
            spriteBatch.Draw(wheel, new Vector2(Position.X + 40 + wheel.Width / 2, Position.Y + 28 + wheel.Height / 2 + -Main.ScrollY), new Rectangle(0, 0, wheel.Width, wheel.Height), 
                Color.White, wheelRotation, new Vector2(wheel.Width / 2, wheel.Height / 2), 1, SpriteEffects.None, 0);
        }

    }
}
