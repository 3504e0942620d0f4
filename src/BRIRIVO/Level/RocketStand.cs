/*
 * Shows the Rocket/RocketStand texture as a scrollable sprite at layer factor 1 and adds no
 * behavior of its own.
 */
using Microsoft.Xna.Framework;

namespace BRIRIVO
{
    class RocketStand : Scrollable
    {
        public RocketStand(Game game)
            : base(game, "Rocket/RocketStand", 1)
        {
        }
    }
}
