/*
 * A starry background layer that scrolls at factor 0.02 and fades out as the view scrolls upward.
 * Reset makes it fully opaque again.
 */
using Microsoft.Xna.Framework;
using FENVOLOR.Helpers;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    class CloudLayer : Scrollable
    {
        public CloudLayer(Game game)
            : base(game, "Effects/starsBackground", 0.02f)
        {
            Scale = 1.0f;
            Position = new Vector2(0, -1100);
        }

        public void Reset()
        {
               Alpha = 255;
        }

        public override void Update(GameTime gameTime)
        {
            if (Main.ScrollY > -17800)
                Alpha = (byte)(255 - -Main.ScrollY / 70);

            if (Alpha <= 1)
                Alpha = 0;

            base.Update(gameTime);
        }
    }
}
