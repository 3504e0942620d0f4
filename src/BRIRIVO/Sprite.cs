/*
 * The base drawable: it holds transform, visibility, colour and alpha. It loads its texture
 * through the content manager and draws it with SpriteBatch, either centered on Position or with
 * Position as the unrotated top-left corner. Subclasses override the empty Update overloads.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENVOLOR;

namespace BRIRIVO
{
    public abstract class Sprite
    {
        public Vector2 Position { get; set; }
        public float Scale { get; set; }
        public float Rotation { get; set; }
        public bool isVisible { get; set; }
        public Texture2D Texture { get; set; }
        public Color Colour { get; set; }

        public byte Alpha { get; set; }
        public Vector2 Center { get; set; }

        public bool DrawCentered { get; set; }

        public Sprite(Game game, string filename)
        {
            // With a null filename no texture is loaded, and Draw then skips the sprite until
            // Texture is assigned.
            if (filename != null)
                Texture = game.Content.Load<Texture2D>(filename);
            Scale = 1.0f;
            Rotation = 0.0f;
            isVisible = true;
            Alpha = 255;
            Colour = Color.White;
            DrawCentered = false;
        }

        public virtual void Update(GameTime gameTime) { }
        public virtual void Update(GameTime gameTime, InputState inputState) { }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (isVisible && Texture != null)
            {
                // Alpha is folded into Colour before each draw, so setting Alpha alone changes
                // transparency.
                Colour = new Color(Colour.R, Colour.G, Colour.B, Alpha);
                if (DrawCentered)
                {
                    Center = new Vector2(Texture.Width / 2.0f, Texture.Height / 2.0f);
                    spriteBatch.Draw(Texture, new Vector2(Position.X, Position.Y), new Rectangle(0, 0, Texture.Width, Texture.Height), Color.FromNonPremultiplied(Colour.ToVector4()), Rotation, Center, Scale, SpriteEffects.None, 0.0f);
                }
                else
                {
                    // Adding Center to Position while using Center as the origin keeps the
                    // top-left at Position when rotation is 0 and scale is 1. Rotation and scaling
                    // still pivot about Center.
                    spriteBatch.Draw(Texture, new Vector2(Position.X + Center.X, Position.Y + Center.Y), new Rectangle(0, 0, Texture.Width, Texture.Height), Color.FromNonPremultiplied(Colour.ToVector4()), Rotation, Center, Scale, SpriteEffects.None, 0.0f);
                }

            }
        }
    }
}
