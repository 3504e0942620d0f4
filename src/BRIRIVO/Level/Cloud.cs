/*
 * A cloud sprite that drifts sideways with the global wind and wraps from the right screen edge
 * back to just off the left. When on layer 1.0, it sets the rocket's cloud-collision flag on a
 * per-pixel overlap. The texture's pixels are read once in the constructor, so each frame's
 * collision test reuses them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENVOLOR.CollisionDetection2D;

namespace BRIRIVO
{
    class Clouds : Scrollable
    {
        public float Layer
        {
            get { return layer; }
            set { layer = value; }
        }

        public float Speed
        {
            get;
            set;
        }

        public Color[] TextureData
        {
            get;
            set;
        }

        public Clouds(Game game, string filename)
            : base(game, filename, 1)
        {
            Speed = 1.2f;
            // Pixel buffer of width × height colors, filled once from the texture for the
            // per-pixel intersection test.
            TextureData = new Color[Texture.Width * Texture.Height];
            Texture.GetData(TextureData);
        }

        public override void Update(GameTime gameTime)
        {
                // Moves by wind speed × elapsed seconds × Speed, so the drift does not depend on
                // frame rate.
                Position = new Vector2(Position.X + Main.WindSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds * Speed, Position.Y);
                if (layer == 1.0f)
                {

                    // Only layer 1.0 clouds take part, and this method only sets the flag, never
                    // clears it.
                    if (CollisionDetection2D.IntersectPixels(new Rectangle((int)Position.X, (int)Position.Y, Texture.Width, Texture.Height), TextureData, Main.Rocket.Rectangle, Main.Rocket.TextureData) == true)
                    {
                        Main.Rocket.isCollidingWithCloud = true;
                    }
                }
                
                // Layers above 1.0 switch to 1.5 on their first update, replacing the constructor
                // default of 1.2.
                if (layer > 1.0f)
                {
                    Speed = 1.5f;
                }
                if (Position.X > Globals.Constants.RESOLUTION_X)
                {
                    // Restarts 100 pixels past the left edge, so the cloud slides back into view.
                    Position = new Vector2(-Texture.Width-100, Position.Y);
                }
           

            base.Update(gameTime);
        }
    }
}
