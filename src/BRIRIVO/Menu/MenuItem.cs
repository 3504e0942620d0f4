/*
 * Base for menu entries: it holds a label plus selected, active and disabled flags, gives
 * subclasses an empty virtual Update for input, and draws the label right-aligned against a
 * supplied position shifted by a per-item offset. Active or enabled items are drawn in black and
 * disabled inactive ones in gray.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENVOLOR;

namespace BRIRIVO
{
    public abstract class MenuItem
    {
        public string Name { get; set; }
        public bool isSelected { get; set; }
        public bool isActive { get; set; }

        public bool isDisabled { get; set; }

        Color Color;

        Vector2 UnderlinePosition;
        Texture2D underlineTexture;
        Vector2 PositionOffset;

        public MenuItem(Game game, string MenuName, Vector2 offset)
        {
            this.Name = MenuName;
            Color = Color.Black;
            PositionOffset = offset;
        }

        public virtual void Update(GameTime gameTime, InputState input) { }

        /// <summary>
        /// The label's right edge lands at position.X plus PositionOffset.X. For example, with
        /// position.X 500, a label 120 pixels wide and offset X 10, drawing starts at 390. isActive
        /// is checked first, so an item that is both active and disabled is still drawn black, not
        /// gray.
        /// </summary>
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch, SpriteFont font, Vector2 position)
        {
            // If the The Option is active - selected 
            if (isActive)
            {
                spriteBatch.DrawString(font,
                    this.Name,
                    new Vector2(
                    position.X - font.MeasureString(this.Name).X + PositionOffset.X,
                    position.Y + PositionOffset.Y),
                    Color.Black);
            }
            else
            {
                if (!isDisabled)
                {
                    spriteBatch.DrawString(font,
                        this.Name,
                        new Vector2(
                        position.X - font.MeasureString(this.Name).X + PositionOffset.X,
                        position.Y + PositionOffset.Y),
                        Color.Black);
                }
                else
                {
                    spriteBatch.DrawString(font,
                        this.Name,
                        new Vector2(
                        position.X - font.MeasureString(this.Name).X + PositionOffset.X,
                        position.Y + PositionOffset.Y),
                        Color.Gray);
                }
            }
        }
    }
}
