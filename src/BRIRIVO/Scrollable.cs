/*
 * A sprite whose drawn Y is shifted by the shared Main.ScrollY, scaled by a per-instance layer
 * factor. This lets layers scroll at different speeds. Update logic stays in the base or derived
 * classes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENVOLOR;

namespace BRIRIVO
{
    public class Scrollable : Sprite
    {
        protected float layer = 1.0f;

        public Scrollable(Game game, string filename, float layer)
            : base(game, filename)
        {
            this.layer = layer;
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (isVisible && Texture != null)
            {
                Colour = new Color(Colour.R, Colour.G, Colour.B, Alpha);
                if (DrawCentered)
                {
                    Center = new Vector2(Texture.Width / 2.0f, Texture.Height / 2.0f);
                    // Screen Y is Position.Y minus layer times ScrollY. With ScrollY 200, layer
                    // 1.0 draws 200 pixels higher and layer 0.5 draws 100 higher, so lower layers
                    // appear to move more slowly.
                    spriteBatch.Draw(Texture, new Vector2(Position.X, Position.Y + (layer * -Main.ScrollY)), new Rectangle(0, 0, Texture.Width, Texture.Height), Color.FromNonPremultiplied(Colour.ToVector4()), Rotation, Center, Scale, SpriteEffects.None, 0.0f);
                }
                else
                {
                    spriteBatch.Draw(Texture, new Vector2(Position.X + Center.X, Position.Y + Center.Y + (layer * -Main.ScrollY)), new Rectangle(0, 0, Texture.Width, Texture.Height), Color.FromNonPremultiplied(Colour.ToVector4()), Rotation, Center, Scale, SpriteEffects.None, 0.0f);
                }
            }
        }
    }
}
