/*
 * A scrolling background layer shows the Land/CityScape texture and passes 0.55 to its Scrollable
 * base.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace BRIRIVO
{
    class City : Scrollable
    {

        public City(Game game)
            : base(game, "Land/CityScape", 0.55f)
        {
        }
    }
}
