/*
 * Scrollable background layer built from the "Land/secondlayer" asset and the value 0.4, with no
 * added behavior.
 */
using Microsoft.Xna.Framework;

using FENVOLOR;

namespace BRIRIVO
{
    class CityBack : Scrollable
    {
        #region Methods

        public CityBack(Game game)
            : base(game, "Land/secondlayer", 0.4f)
        {

        }
        #endregion
    }
}
