/*
 * A sky layer that fades in once ScrollY drops below -9000, gaining one alpha step per 35 units:
 * ScrollY -9700 gives 20, and at 0 the layer is hidden.
 */
using Microsoft.Xna.Framework;

namespace BRIRIVO
{
    class Stars : Scrollable
    {
        public Stars(Game game)
            : base(game, "Sky/Stars", 0f)
        {
            Alpha = 0;
        }

        public override void Update(GameTime gameTime)
        {
            Alpha = (byte)MathHelper.Clamp((-Main.ScrollY - 9000) / 35, 0, 255);
            isVisible = Alpha > 0;

            base.Update(gameTime);
        }
    }
}
