/*
 * A balloon sprite starts at a random X from 100 to 899 at Y -1000 and drifts toward higher X and
 * lower Y. Reset picks a fresh random start.
 */
using System;
using Microsoft.Xna.Framework;

using FENVOLOR;
using FENVOLOR.Helpers;

namespace BRIRIVO
{
    public class HotAirBalloon : Scrollable
    {
        #region Methods

        public HotAirBalloon(Game game, string filename)
            : base(game, filename, .2f)
        {
            // Each balloon gets its own layer value between 0.17 and 0.21. This replaces whatever
            // the base constructor left in the field.
            layer = GameHelper.RandomNumberBetween(0.17f, 0.21f);
            Position = new Vector2(GameHelper.Random.Next(100, 900), -1000f);
        }

        public void Reset()
        {
            Position = new Vector2(GameHelper.Random.Next(100, 900), -1000f);
        }

        public override void Update(GameTime gameTime)
        {
            // The step is scaled by elapsed seconds: 3 units per second in X and -4 in Y. At 60
            // fps that is 0.05 and about -0.067 per frame.
            Position += new Vector2(3 * (float)gameTime.ElapsedGameTime.TotalSeconds, -4 * (float)gameTime.ElapsedGameTime.TotalSeconds);

            // Only X wraps, back to 0. Y keeps decreasing, so only Reset brings the balloon back
            // to its start height.
            if (Position.X > Globals.Constants.RESOLUTION_X)
                Position = new Vector2(0, Position.Y);

            base.Update(gameTime);
        }
        #endregion
    }
}
