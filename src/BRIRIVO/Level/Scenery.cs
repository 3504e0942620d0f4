/*
 * Defines three Scrollable scenery pieces, each passing a texture path and a number to the base
 * constructor. The mountains are drawn 1.3 times larger, the rocket stand is placed at Y 370, and
 * a spaceship starts far above at Y -4500 and keeps drifting sideways.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    class Mountains : Scrollable
    {
        public Mountains(Game game)
            : base(game, "Land/mountains", 0.3f)
        {
            Scale = 1.3f;
        }
    }

    class Land : Scrollable
    {
        public Land(Game game)
            : base(game, "Land/RocketStand", 1f)
        {
            Position = new Vector2(0, 370);
        }
    }

    class SpaceShip: Scrollable
    {
        public SpaceShip(Game game)
            : base(game, "Level/Spaceship", 0.1f)
        {
            Position = new Vector2(300, -4500);
        }

        public override void Update(GameTime gameTime)
        {
            // The ship moves right 3 units per second, and once past the right edge it jumps back
            // to X -300, so it enters again from the left.
            Position = Position + new Vector2(3f * (float)gameTime.ElapsedGameTime.TotalSeconds, 0);

            if (Position.X > Globals.Constants.RESOLUTION_X)
            {
                Position = new Vector2(-300, Position.Y);
            }

            base.Update(gameTime);
        }
    }

}
