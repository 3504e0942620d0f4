/*
 * Sets up a scrolling backdrop layer that passes the "Land/hills2" texture path and a 0.63 factor
 * to Scrollable, then places it at y 490.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;

namespace BRIRIVO
{ 
    class Hills : Scrollable
    {
        public Hills(Game game) : base(game, "Land/hills2", 0.63f)
        {
            this.Position = new Vector2(0, 490);
        }
    }
}
