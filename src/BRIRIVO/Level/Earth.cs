/*
 * Creates a Scrollable earth layer from the Effects/earth asset, placed at Y -650.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    class Earth : Scrollable
    {
        public Earth(Game game)
            : base(game, "Effects/earth",0.03f)
        {
            Position = new Vector2(0, -650);
        }
    }
}
