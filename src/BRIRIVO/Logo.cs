/*
 * Draws the title sprite and a pulsing caption. Update ping-pongs a 0..1 phase at 0.45 per second
 * and smooth-steps it into a scale between 0.96 and 1.04. Draw shows "Press START" or "loading
 * profile", depending on Main.onceOnly. Each caption is drawn twice, white offset by one pixel and
 * then black, which gives it a shadow, and it scales about its own center.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    class Logo : Sprite
    {
        SpriteFont font;
        /// <summary>
        /// Never assigned, so the captions are drawn unrotated.
        /// </summary>
        float rotation;
        float speed;
        float scale = 1.0f;
        bool direction = true;

        public Logo(Game game)
            : base(game, "Menu/AvatarRocketTitle")
        {
            font = game.Content.Load<SpriteFont>("Fonts/mediumFont28");
        }

        public override void Update(GameTime gameTime)
        {
            if (direction == true)
            {
                speed += 0.45f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                speed -= 0.45f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            // Clamps and reverses at each end, so the phase runs from 0 to 1 in about 2.2 seconds
            // and then back again.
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
            // E.g. phase 0.5 gives scale 1.0, and the ends give 0.96 and 1.04.
            scale = MathHelper.SmoothStep(0.96f, 1.04f, speed);

            base.Update(gameTime);
        }

        public override void  Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (Main.onceOnly == true)
            {
                // Position is 300 plus half the text size and the origin is half the text size, so
                // the unscaled top-left lands at (301, 301) and scaling pivots on the text's
                // middle.
                spriteBatch.DrawString(font, "Press START", new Vector2(1 + 300 + font.MeasureString("Press START").X / 2, 1 + 300 + font.MeasureString("Press START").Y / 2), Color.White, rotation,
                    new Vector2(font.MeasureString("Press START").X / 2, font.MeasureString("Press START").Y / 2), scale, SpriteEffects.None, 0.0f);
                // The black copy goes at (300, 300), one pixel up and left of the white one, which
                // shows around it as an edge.
                spriteBatch.DrawString(font, "Press START", new Vector2(300 + font.MeasureString("Press START").X / 2, 300 + font.MeasureString("Press START").Y / 2), Color.Black, rotation,
                    new Vector2(font.MeasureString("Press START").X / 2, font.MeasureString("Press START").Y / 2), scale, SpriteEffects.None, 0.0f);
            }
            else
            {
                spriteBatch.DrawString(font, "loading profile", new Vector2(1 + 300 + font.MeasureString("loading profile").X / 2, 1 + 300 + font.MeasureString("loading profile").Y / 2), Color.White, rotation,
                    new Vector2(font.MeasureString("loading profile").X / 2, font.MeasureString("loading profile").Y / 2), scale, SpriteEffects.None, 0.0f);
                spriteBatch.DrawString(font, "loading profile", new Vector2(300 + font.MeasureString("loading profile").X / 2, 300 + font.MeasureString("loading profile").Y / 2), Color.Black, rotation,
                    new Vector2(font.MeasureString("loading profile").X / 2, font.MeasureString("loading profile").Y / 2), scale, SpriteEffects.None, 0.0f);
            }
                base.Draw(gameTime, spriteBatch);
        }
    }
}
