/*
 * Shows an end-of-round podium with the top three players of the current network session as
 * animated 3D avatars over a 2D backdrop. While visible, Update sorts the session's players by the
 * score that fits the game mode and gives the first three their avatars and podium spots. It then
 * hides the podium after a fifteen second countdown or on an A press. Draw must be called inside
 * an open SpriteBatch, because it ends the batch to render the avatars in 3D and begins it again.
 * Reset clears the per-place flags so the next showing can load new avatars.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using BRIRIVO;
using FENVOLOR;
using FENVOLOR.Helpers;
using Microsoft.Xna.Framework.Net;

namespace BRIRIVO
{
    class Podium
    {
        private Texture2D podium;
        private Texture2D buttonA;
        private SpriteFont font;
        /// <summary>
        /// Seconds left before the podium hides itself; it goes back to 15 whenever the podium
        /// closes.
        /// </summary>
        private Int32 iCountDown = 15;
        /// <summary>
        /// Time gathered toward the next one-second tick of the countdown.
        /// </summary>
        private float elapsedTime;
        private PodiumAvatar placed2nd;
        private PodiumAvatar placed1st;
        private PodiumAvatar placed3rd;

        /// <summary>
        /// Set once a place has been given an avatar, so later frames do not rebuild it; only Reset
        /// clears them.
        /// </summary>
        private bool p1Enabled;
        private bool p2Enabled;
        private bool p3Enabled;

        public bool isVisible { get; set;}

        public Podium(Game game)
        {
            font = game.Content.Load<SpriteFont>("Fonts/smallFont");
            podium = game.Content.Load<Texture2D>("Menu/LIVE/Podium");
            buttonA = game.Content.Load<Texture2D>("Menu/Buttons/A");

            // All three places start with random avatars until Update gives them the ranked
            // players' own; the vectors set their heights and sides on the podium.
            placed1st = new PodiumAvatar(null, 1);
            placed1st.Position = new Vector3(0, 1, 0);

            placed2nd = new PodiumAvatar(null, 2);
            placed2nd.Position = new Vector3(-1, 0.3f, 0);

            placed3rd = new PodiumAvatar(null, 3);
            placed3rd.Position = new Vector3(1.1f, 0, 0);
        }

        /// <summary>
        /// Call before showing the podium again, or the places keep the avatars of the earlier
        /// ranking.
        /// </summary>
        public void Reset()
        {
            p1Enabled = false;
            p2Enabled = false;
            p3Enabled = false;
        }

        public void Update(GameTime gameTime, InputState input)
        {
            if (isVisible)
            {
                // Counts the ranked players; with no network session it stays 0, which hides
                // second and third place below.
                Int32 iCount = 0;

                if (Main.live.NetworkSession != null)
                {
                    List<LivePlayer> livePlayers = new List<LivePlayer>();
                
                    foreach (NetworkGamer gamer in Main.live.NetworkSession.AllGamers)
                    {
                        // Each gamer's Tag is read as its LivePlayer, so the list follows the
                        // order of AllGamers.
                        livePlayers.Add( gamer.Tag as LivePlayer);
                    }

                    // NoneSelected and BestOfFive both rank by MaxHeight, and modes not listed
                    // keep the session order; OrderByDescending keeps ties in their first order.
                    switch (Main.GameMode)
                    {
                        case GameMode.NoneSelected:
                            livePlayers = livePlayers.OrderByDescending(x =>x.MaxHeight).ToList();
                            break;

                        case GameMode.BestOfFive:
                            livePlayers = livePlayers.OrderByDescending(x => x.MaxHeight).ToList();
                            break;

                        case GameMode.ToTheMoon:
                            livePlayers = livePlayers.OrderByDescending(x => x.TotalHeight).ToList();
                            break;

                        case GameMode.Stars:
                            livePlayers = livePlayers.OrderByDescending(x => x.Stars).ToList();
                            break;
                    }

                    // Only the first three entries change anything; later players are counted but
                    // not shown.
                    foreach (LivePlayer player in livePlayers)
                    {
                        iCount++;

                        if (iCount == 1)
                        {
                            placed1st.isVisible = true;

                            // A player with no avatar description gets a random avatar instead,
                            // still only once per showing.
                            if (player.AvatarDescription != null)
                            {
                                if (!p1Enabled)
                                {
                                    placed1st.ChangeAvatar(player.AvatarDescription);
                                    p1Enabled = true;
                                }
                            }
                            else
                            {
                                if (!p1Enabled)
                                {
                                    placed1st.ChangeAvatar(AvatarDescription.CreateRandom().Description);
                                    p1Enabled = true;
                                }
                            }                            
                        }

                        if (iCount == 2)
                        {
                            placed2nd.isVisible = true;

                            if (player.AvatarDescription != null)
                            {
                                if (!p2Enabled)
                                {
                                    placed2nd.ChangeAvatar(player.AvatarDescription);
                                    p2Enabled = true;
                                }
                            }
                            else
                            {
                                if (!p2Enabled)
                                {
                                    placed2nd.ChangeAvatar(AvatarDescription.CreateRandom().Description);
                                    p2Enabled = true;
                                }
                            }
                        }

                        if (iCount == 3)
                        {
                            placed3rd.isVisible = true;

                            if (player.AvatarDescription != null)
                            {
                                if (!p3Enabled)
                                {
                                    placed3rd.ChangeAvatar(player.AvatarDescription);
                                    p3Enabled = true;
                                }
                            }
                            else
                            {
                                if (!p3Enabled)
                                {
                                    placed3rd.ChangeAvatar(AvatarDescription.CreateRandom().Description);
                                    p3Enabled = true;
                                }
                            }
                        }
                    }
                }

                // With one player, iCount is 1 and both lower places are hidden; with two, only
                // third place is hidden.
                if (iCount < 2)
                {
                    placed2nd.isVisible = false;
                }

                if (iCount < 3)
                {
                    placed3rd.isVisible = false;
                }

                // Sets each avatar's world, view and projection every frame before Draw uses them.
                placed1st.Update();
                placed2nd.Update();
                placed3rd.Update();

                // Adds this frame's seconds; the countdown drops by one each time this passes a
                // full second.
                elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;;

                if (elapsedTime >= 1)
                {
                    // Any time past the full second is dropped, so each tick can run a little over
                    // one second.
                    elapsedTime = 0;
                    iCountDown--;

                    // After fifteen ticks iCountDown reaches 0, so the podium hides and the count
                    // is ready at 15 for next time.
                    if (iCountDown < 1)
                    {
                        iCountDown = 15;
                        isVisible = false;
                    }
                }

                // An A press from the controlling player closes the podium at once and resets the
                // countdown and its timer.
                if (input.IsNewButtonPress(Buttons.A, GameHelper.ControllingPlayer))
                {
                    isVisible = false;
                    iCountDown = 15;
                    elapsedTime = 0;
                }
            }
        }

        /// <summary>
        /// The backdrop, button and label are placed at fixed offsets from position.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position)
        {
            if (isVisible)
            {
                spriteBatch.Draw(podium, new Vector2(position.X + 200, position.Y + 95), Color.White);
               spriteBatch.Draw(buttonA, new Vector2(position.X + 540, position.Y + 325), new Rectangle(0, 0, buttonA.Width, buttonA.Height), Color.White, 0, new Vector2(), 0.7f, SpriteEffects.None, 0);
               spriteBatch.DrawString(font, "Next", new Vector2(position.X + 585, position.Y + 330), Color.Black);

                // The SpriteBatch is ended so the avatars can draw with the 3D device state set by
                // Enable3DDrawing.
                spriteBatch.End();

                GameHelper.Enable3DDrawing(Main.Graphics.GraphicsDevice);

                placed2nd.Draw(gameTime);
                placed1st.Draw(gameTime);
                placed3rd.Draw(gameTime);

                // The batch is begun again with default settings so the caller's later sprite
                // calls and its own End still work.
                spriteBatch.Begin();
            }
        }
    }
}
