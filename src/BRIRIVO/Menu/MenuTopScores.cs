/*
 * Shows the top-scores menu page and switches between a world and a friends scoreboard. While the
 * item is selected, Update flips the board on a new A press and plays a swoosh. The right
 * thumbstick moves fPos, which is clamped to the entry count of the current board. Draw turns fPos
 * into a fraction r of that count and shifts every row up by up to (count - 5) * 35 pixels. It
 * draws only rows whose Y falls strictly between 250 and 480, and it moves the scroll-bar mover
 * between Y 285 and 440 by the same fraction.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using FENVOLOR;
using FENVOLOR.Helpers;

namespace BRIRIVO
{
    class MenuTopScores: MenuItem
    {
        SpriteFont font;
        SpriteFont smallFont;
        SoundEffect menuSwoosh;
        Texture2D scrollBar;
        Texture2D scrollBarMover;
        bool showWorldLeaderboard = true;
        MenuButton buttonA;
        /// <summary>
        /// Scroll position measured against the entry count: 0 is the top of the list and count is
        /// the bottom.
        /// </summary>
        float fPos = 0;
        Single scrollY = 0f;
        /// <summary>
        /// Set in Draw from the board being shown, and then used for both r and the scroll range.
        /// </summary>
        int count;

        public MenuTopScores(Game game)
            : base(game, "Top Scores", new Vector2(0, 100))
        {
            font = game.Content.Load<SpriteFont>("Fonts/TopScores");
            smallFont = game.Content.Load<SpriteFont>("Fonts/smallFont");
            menuSwoosh = game.Content.Load<SoundEffect>("Sounds/MenuSwoosh");
            scrollBar = game.Content.Load<Texture2D>("Menu/ScrollBar");
            scrollBarMover = game.Content.Load<Texture2D>("Menu/ScrollBarMover");

            buttonA = new MenuButton(game, MenuButton.ControllerButton.A);
        }

        public override void Update(GameTime gameTime, InputState input)
        {
            if (isSelected)
            {
                buttonA.Update(gameTime);

                if (input.IsNewButtonPress(Buttons.A, GameHelper.ControllingPlayer))
                {
                    showWorldLeaderboard = !showWorldLeaderboard;
                    menuSwoosh.Play();
                }

                // Tilting the stick down past -0.5 scrolls toward later entries at 20 units per
                // second, and tilting it up scrolls back. Tilts inside ±0.5 do nothing.
                if (input.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Right.Y < -0.5f)
                {
                    fPos += 20 * (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                if (input.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Right.Y > 0.5f)
                {
                    fPos -= 20 * (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                // The clamp runs after the toggle, so switching to a shorter board pulls fPos back
                // into that board's range in the same frame.
                fPos = MathHelper.Clamp(fPos, 0, showWorldLeaderboard ? Main.sessionMenu.TopScores.TopScores.Count() : Main.sessionMenu.TopScores.TopFriendScores.Count());
            }


            base.Update(gameTime, input);
        }


        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, SpriteFont font, Vector2 position)
        {
            base.Draw(gameTime, spriteBatch, font, position);

            if (isSelected)
            {
                // comptue relative scrollbar mover position
                float r = 0;
                if (showWorldLeaderboard)
                    count = Main.sessionMenu.TopScores.TopScores.Count();
                else
                    count = Main.sessionMenu.TopScores.TopFriendScores.Count();


                // For example, with 20 entries and fPos 10, r is 0.5. The rows then shift up by
                // 0.5 * (20 - 5) * 35 = 262.5 pixels, and the mover sits at Y 362.5.
                r = fPos / count;
                // Boards with fewer than six entries never scroll. This also replaces the NaN that
                // 0 / 0 gives for an empty board.
                if (count < 6)
                    r = 0;


                if (showWorldLeaderboard)
                {
                    spriteBatch.DrawString(font, "World Scoreboard", new Vector2(position.X + 228, position.Y - 20), Color.Black);
                }
                else
                {
                    spriteBatch.DrawString(font, "Friends Scoreboard", new Vector2(position.X + 218, position.Y - 20), Color.Black);
                }

                spriteBatch.DrawString(smallFont, "Position", new Vector2(position.X + 80, position.Y + 45), Color.Black);
                spriteBatch.DrawString(smallFont, "Gamer", new Vector2(position.X + 220, position.Y + 45), Color.Black);
                spriteBatch.DrawString(smallFont, "Height", new Vector2(position.X + 550, position.Y + 45), Color.Black);

                int i = 0;
                if (showWorldLeaderboard)
                {
                    foreach (var v in Main.sessionMenu.TopScores.TopScores)
                    {
                        int scrollRange = (count - 5) * 35;
                        Color c = Color.Black;
                        // Placeholder rows are grey. The controlling player's own gamertag is
                        // checked second, so red wins over grey.
                        if (v.GamerTag == "Empty")
                            c = Color.Gray;

                        if (v.GamerTag == SignedInGamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag)
                            c = Color.Red;

                        // Rows are drawn only while their shifted Y lies strictly between 250 and
                        // 480 on screen. Rows outside that window are skipped but still counted.
                        if (position.Y + 80 + 35 * i - MathHelper.Lerp(0, scrollRange, r) > 250 && position.Y + 80 + 35 * i - MathHelper.Lerp(0, scrollRange, r) < 480)
                        {
                            // draw position on leaderboard
                            spriteBatch.DrawString(smallFont, (i + 1).ToString(), new Vector2(position.X + 115 - smallFont.MeasureString((i + 1).ToString()).X / 2, position.Y + 80 + 35 * i - MathHelper.Lerp(0, scrollRange, r)), c);
                            // draw gamer's name
                            spriteBatch.DrawString(smallFont, v.GamerTag, new Vector2(position.X + 220, position.Y + 80 + 35 * i - MathHelper.Lerp(0, scrollRange, r)), c);
                            // draw gamer's top score centered in its column
                            spriteBatch.DrawString(smallFont, v.TopScore.ToString(), new Vector2(position.X + 585 - smallFont.MeasureString((v.TopScore).ToString()).X / 2, position.Y + 80 + 35 * i - MathHelper.Lerp(0, scrollRange, r)), c);
                        }
                        // i counts every entry, drawn or not, so the rank number and the row
                        // offset both follow list order.
                        i++;
                    }
                    // The button label names the board that the next A press will switch to.
                    buttonA.Draw(gameTime, spriteBatch, " Friends", new Vector2(position.X + 620, position.Y + 325));
                }
                else
                {
                    // Mirrors the world loop for the friends list, with the same colouring, window
                    // and scroll shift.
                    foreach (var v in Main.sessionMenu.TopScores.TopFriendScores)
                    {
                        int scrollRange = (count - 5) * 35;
                        Color c = Color.Black;
                        if (v.GamerTag == "Empty")
                            c = Color.Gray;

                        if (v.GamerTag == SignedInGamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag)
                            c = Color.Red;

                        if (position.Y + 80 + 35 * i - MathHelper.Lerp(0, scrollRange, r) > 250 && position.Y + 80 + 35 * i - MathHelper.Lerp(0, scrollRange, r) < 480)
                        {
                            // draw position on leaderboard
                            spriteBatch.DrawString(smallFont, (i + 1).ToString(), new Vector2(position.X + 115 - smallFont.MeasureString((i + 1).ToString()).X / 2, position.Y + 80 + 35 * i - MathHelper.Lerp(0, scrollRange, r)), c);
                            // draw gamer's name
                            spriteBatch.DrawString(smallFont, v.GamerTag, new Vector2(position.X + 220, position.Y + 80 + 35 * i - MathHelper.Lerp(0, scrollRange, r)), c);
                            // draw gamer's top score centered in its column
                            spriteBatch.DrawString(smallFont, v.TopScore.ToString(), new Vector2(position.X + 585 - smallFont.MeasureString((v.TopScore).ToString()).X / 2, position.Y + 80 + 35 * i - MathHelper.Lerp(0, scrollRange, r)), c);
                        }
                        i++;
                    }
                    buttonA.Draw(gameTime, spriteBatch, " World", new Vector2(position.X + 620, position.Y + 325));
                }

                // The mover's Y follows r: 285 at the top of the list and 440 at the bottom.
                scrollY = MathHelper.Lerp(285f, 440f, r);

                // The bar is drawn at 83% of its texture size at fixed screen coordinates, so it
                // does not move with the position argument.
                spriteBatch.Draw(scrollBar, new Vector2(1067, 285), new Rectangle(0, 0, scrollBar.Width, scrollBar.Height), Color.White, 0f, new Vector2(0, 0), 0.83f, SpriteEffects.None, 0);
                spriteBatch.Draw(scrollBarMover, new Vector2(1060, scrollY), Color.White);
            }
        }
    }
}
