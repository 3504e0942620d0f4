/*
 * Shows the results screen after an attempt: the last score, recent scores, and session best. It
 * also lists either friend top scores or, in BestOfFive and ToTheMoon, a live ranking of the
 * session's gamers. UpdateHiScore records a score in TopScores and, while Main.onceOnly holds,
 * writes TopScores and Main.Records to HiScores.xml on the storage device. Update handles Back to
 * leave, X to message friends, and right-stick scrolling through fPos. Draw renders, advances the
 * pulse and hotseat animations, and in network modes counts down five seconds once every player
 * has finished, then hides and fires MenuClick. Reset arms the hotseat prompt on every third call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FENVOLOR.Helpers;
using FENVOLOR;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Audio;

namespace BRIRIVO
{
    public class SessionEndMenu
    {
        Texture2D background;
        /// <summary>
        /// Five prompt frames indexed by iHotseatFrame from 0 to TOTAL_FRAMES (4).
        /// </summary>
        Texture2D[] hotseat = new Texture2D[5];
        SpriteFont mainScoreFont;
        SpriteFont topScoresFont;
        SpriteFont smallFont;
        SpriteFont mediumFont;

        Texture2D scrollBar;
        Texture2D scrollBarMover;
        float scrollY;
        /// <summary>
        /// Scroll position, clamped by Update to between 0 and the entry count; Draw divides it by
        /// the count to get a 0 to 1 scroll fraction.
        /// </summary>
        float fPos; //For scrolling only

        /// <summary>
        /// Set by Draw once every network gamer has finished this attempt; cleared when the
        /// countdown ends.
        /// </summary>
        bool countDown;
        /// <summary>
        /// Seconds gathered toward the next countdown tick, reset to 0 on each whole second.
        /// </summary>
        float elapsedTime;
        /// <summary>
        /// Seconds left on the countdown label, restored to 5 when it reaches 0.
        /// </summary>
        int iSeconds = 5;

        Texture2D pressAtoRestart;

        MenuButton buttonX;

        /// <summary>
        /// Whether the hotseat prompt is drawn; armed by Reset and cleared when the frame sequence
        /// finishes.
        /// </summary>
        bool showHotSeat;
        float animTime;
        int iHotSeatCount;
        /// <summary>
        /// Frame TOTAL_FRAMES is the idle state, in which Draw waits 3 seconds before stepping
        /// through frames 0 to 3.
        /// </summary>
        int iHotseatFrame = TOTAL_FRAMES;

        public delegate void FiredEvent(object sender);
        /// <summary>
        /// Invoked when the screen closes: after Back with a signed-in profile, or when the network
        /// countdown runs out.
        /// </summary>
        public FiredEvent MenuClick;

        public bool isVisible { get; set; }
        public Scores TopScores { get; set; }
        /// <summary>
        /// Pulse phase between 0 and 1, moved by Draw in the current direction and turned at each
        /// end.
        /// </summary>
        float speed;
        bool direction = true;
        /// <summary>
        /// Pulse scale from 0.96 to 1.04, applied to the countdown text and the restart prompt.
        /// </summary>
        float scale;
        const int TOTAL_FRAMES = 4;

        public SessionEndMenu(Game game)
        {
            background = game.Content.Load<Texture2D>("Menu/SplashBackground");
            mainScoreFont = game.Content.Load<SpriteFont>("Fonts/MainScore");
            topScoresFont = game.Content.Load<SpriteFont>("Fonts/TopScores");
            smallFont = game.Content.Load<SpriteFont>("Fonts/smallFont");
            mediumFont = game.Content.Load<SpriteFont>("Fonts/mediumFont28");

            scrollBar = game.Content.Load<Texture2D>("Menu/ScrollBar");
            scrollBarMover = game.Content.Load<Texture2D>("Menu/ScrollBarMover");
            pressAtoRestart = game.Content.Load<Texture2D>("Menu/pressAtoStart");

            buttonX = new MenuButton(game, MenuButton.ControllerButton.X);

            // Asset names run HotseatAnyController1 to 5, so array index i loads asset i + 1.
            for (int i = 0; i < hotseat.Count(); i++)
                hotseat[i] = game.Content.Load<Texture2D>("Menu/Session/HotseatAnyController" + (i+1));

            isVisible = false;
            TopScores = new Scores();
        }

        public void UpdateNetworkScore(Score hiScore)
        {
            // Only checks the table through IsHighScore; unlike UpdateHiScore it adds nothing to
            // the recent list and saves nothing.
            TopScores.IsHighScore(hiScore.GamerTag, hiScore.TopScore);
        }

        public void UpdatePartyScore(Score hiScore)
        {
            // A strictly higher score replaces the party record; a tie keeps the existing holder.
            if (hiScore.TopScore > Main.Records.PartyRecord.TopScore)
            {
                Main.Records.PartyRecord = hiScore;
            }
        }

        private void reselectPromptCallback(IAsyncResult ar)
        {
        }

        /// <summary>
        /// Records the score in TopScores and the recent list, then, only while Main.onceOnly is
        /// set, serialises the tables and Main.Records to HiScores.xml in the AvatarRockets
        /// container. Any exception is caught and written to the trace log.
        /// </summary>
        public void UpdateHiScore(Score hiScore)
        {
            try
            {
                TopScores.IsHighScore(hiScore.GamerTag, hiScore.TopScore);
                TopScores.AddToRecentList(hiScore.GamerTag, hiScore.TopScore);

                if (Main.onceOnly)
                {
                    // Skips saving when a device is known but has less than 1,000,000 bytes free.
                    if (GameHelper.StorageDeviceManager.Device != null && GameHelper.StorageDeviceManager.Device.FreeSpace < 1000000)
                        return;
                           
                    // The device prompt is directed at the controller that currently owns the
                    // menu.
                    GameHelper.StorageDeviceManager.PlayerToPrompt = GameHelper.ControllingPlayer.Value;
                    StorageContainer container = null;

                    if (GameHelper.StorageDeviceManager.Device != null && GameHelper.StorageDeviceManager.Device.IsConnected)
                        container = GameHelper.StorageDeviceManager.Device.OpenContainer("AvatarRockets");

                    // Without an open container the player is asked to pick a device and the
                    // method returns; this save is not retried here.
                    if (container == null)
                    {
                        GameHelper.StorageDeviceManager.PromptForDevice();
                        return;
                    }

                    try
                    {
                        Trace.WriteLine("Saving HiScores");
                        HiScores hiScores = new HiScores();
                        // The table is copied into a list so it can be serialised into the
                        // HiScores object.
                        hiScores.TopScores = TopScores.TopScores.ToList();
                        hiScores.Records = Main.Records;
                        /*Store the save file name in a string, then combine this with the
                        path to our save location.*/
                        string filepath = Path.Combine(container.Path, "HiScores.xml");

                        /*Open a file for writing. If the file exists, it will be overwritten.
                        If it doesn't, a new one will be created. Once it is open, it will
                        be assigned a filestream and thus will be accessible through the
                        filestream object.*/
                        using Stream stream = File.Create(filepath);

                        //Create a new XmlSerializer instance with the type of the save data.
                        XmlSerializer serializer = new XmlSerializer(typeof(HiScores));

                        /*Serialize the object, and close the stream*/
                        serializer.Serialize(stream, hiScores);

                        stream.Close();
                        Trace.WriteLine("Save HiScores DONE");
                    }
                    catch (Exception ex)
                    {
                        // A failed write is only logged; execution still reaches the container
                        // disposal below.
                        Trace.WriteLine("Save HiScores Error: " + ex);
                    }             
                    
                    if (container != null)
                        container.Dispose();
                }
            
            }
            catch (Exception ex)
            {
                // Catches failures outside the save block, such as from the score tables or the
                // storage checks, and logs them.
                Trace.WriteLine("NO WAYS!!! " + ex);
            }
        }

        public void Update(GameTime gameTime, InputState input)
        {
            // Input is ignored while the screen is hidden.
            if (isVisible)
            {
                Main.showExtraHelp = false;

                // Back is accepted only outside the network modes, where the countdown closes the
                // screen instead.
                if (Main.GameMode != GameMode.BestOfFive && Main.GameMode != GameMode.ToTheMoon)
                {
                    PlayerIndex index;
                    if (input.IsNewButtonPress(Buttons.Back, null, out index))
                    {
                        isVisible = false;
                        // Whoever pressed Back becomes the controlling player for everything
                        // below.
                        GameHelper.ControllingPlayer = index;

                        // When the stored personal best belongs to another gamertag, the first
                        // table entry with the new player's gamertag becomes their personal best.
                        if (GameHelper.ValidGamerProfileSignIn() && Main.Records.PersonalBest.GamerTag != Gamer.SignedInGamers[index].Gamertag)
                        {
                            for (int i = 0; i < Main.sessionMenu.TopScores.TopScores.Count(); i++)
                            {
                                if (Main.sessionMenu.TopScores.TopScores[i].GamerTag == Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag)
                                {
                                    Main.Records.PersonalBest = new Score(Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, Main.sessionMenu.TopScores.TopScores[i].TopScore);                                
                                    break;
                                }                         
                            }
                        }

                        // With a valid profile the menu closes through MenuClick; otherwise the
                        // sign-in guide opens for one pane.
                        if (GameHelper.ValidGamerProfileSignIn())
                            MenuClick(this);
                        else
                        {
                            if (!Guide.IsVisible)
                            {
                                // Clearing the controlling player makes the null check below stop
                                // input handling until a player is chosen again.
                                GameHelper.ControllingPlayer = null;
                                Guide.ShowSignIn(1, false); 
                            }
                        }
                    }
                }

                if (GameHelper.ControllingPlayer == null)
                    return;

                // The X compose action is offered only to Live profiles that are not guests,
                // matching the button Draw shows.
                if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                {
                    if (!Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsGuest)
                    {
                        buttonX.Update(gameTime);
                        if (input.IsNewButtonPress(Buttons.X, GameHelper.ControllingPlayer.Value) && !Guide.IsVisible)
                        {
                                // Sends the player's personal best score in a message addressed to
                                // their friends list.
                                Guide.ShowComposeMessage(GameHelper.ControllingPlayer.Value,
                                    "Try beat my personal best score of " + Main.Records.PersonalBest.TopScore + " in Avatar Rockets, it's in the Indie Games section under Game Marketplace",
                                     Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].GetFriends());
                        }
                    }
                }

                // Stick down scrolls down the list at 20 units per second; with 10 entries,
                // holding it moves through the whole list in half a second.
                if (input.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Right.Y < -0.5f)                
                    fPos += 20f*(float)gameTime.ElapsedGameTime.TotalSeconds;                
                if (input.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Right.Y > 0.5f)                
                    fPos -= 20f*(float)gameTime.ElapsedGameTime.TotalSeconds;
               
                // In network modes the range is the session's gamer count; otherwise it is the
                // size of the top score table.
                if (Main.GameMode == GameMode.BestOfFive || Main.GameMode == GameMode.ToTheMoon)                
                    fPos = MathHelper.Clamp(fPos, 0, Main.live.NetworkSession.AllGamers.Count);                                    
                else                
                    fPos = MathHelper.Clamp(fPos, 0, TopScores.TopScores.Count());
            }
        }
        /// <summary>
        /// Draws only while visible. Beyond drawing, it can reset the game mode, start and run the
        /// countdown, close the screen, and advance the animations.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (isVisible)
            {
                spriteBatch.Draw(background, new Vector2(0, 0), Color.White);
                //Main score
                spriteBatch.DrawString(mainScoreFont, Main.Records.LastAttempt.TopScore.ToString(), new Vector2(638 - mainScoreFont.MeasureString(Main.Records.LastAttempt.TopScore.ToString()).X / 2, 156), Color.Black);
                // The gamertag is right-aligned to end 8 pixels left of the score, which is
                // centred on X 638; a score 100 pixels wide spans 588 to 688, so the tag ends at
                // 580.
                spriteBatch.DrawString(topScoresFont, Main.Records.LastAttempt.GamerTag.ToString(),
                    new Vector2(630 - mainScoreFont.MeasureString(Main.Records.LastAttempt.TopScore.ToString()).X / 2 - topScoresFont.MeasureString(Main.Records.LastAttempt.GamerTag.ToString()).X, 156), Color.Black);

                //Draw recent scores
                for (int i = 0; i < TopScores.RecentList.Count(); i++)
                {
                    // Recent rows are 38 pixels apart from Y 295, tags at X 172 and scores
                    // right-aligned to X 610.
                    spriteBatch.DrawString(topScoresFont, TopScores.RecentList[i].GamerTag, new Vector2(172, 295 + 38 * i), Color.Black);
                    spriteBatch.DrawString(topScoresFont, TopScores.RecentList[i].TopScore.ToString(), new Vector2(610 - topScoresFont.MeasureString(TopScores.RecentList[i].TopScore.ToString()).X, 295 + 38 * i), Color.Black);
                }

                //Draw top friend scores that fall within the scroll bounds 
                int iCount = TopScores.TopScores.Count();
                // Scroll fraction: fPos 4 with 8 entries gives 0.5.
                float scrollAmount = fPos / iCount;

                // Without a network session the mode falls back to NoneSelected, so the network
                // branch below runs only with a session present.
                if (Main.live.NetworkSession == null)
                    Main.GameMode = GameMode.NoneSelected;

                if (Main.GameMode == GameMode.BestOfFive || Main.GameMode == GameMode.ToTheMoon)
                {
                    // The number of session gamers replaces the table size for scrolling.
                    iCount = Main.live.NetworkSession.AllGamers.Count;

                    scrollAmount = fPos / iCount;
                    // At the clamp maximum fPos equals the count, giving 1, and this returns the
                    // list to the top.
                    if (scrollAmount >= 1)
                        scrollAmount = 0;

                    // With five or fewer players the list fits and is not scrolled.
                    if (iCount < 6)
                        scrollAmount = 0;

                    int iPlacement = 0;
                    int iPlacedPlayers = 0;
                    // Each gamer's Tag holds the LivePlayer that carries their heights and attempt
                    // count.
                    List<LivePlayer> order = new List<LivePlayer>();
                    foreach (NetworkGamer gamer in Main.live.NetworkSession.AllGamers)
                    {
                        order.Add(gamer.Tag as LivePlayer);
                    }

                    if (Main.GameMode == GameMode.BestOfFive)
                    {
                        // BestOfFive ranks by best single height; ToTheMoon ranks by TotalHeight
                        // plus current Height.
                        order = order.OrderByDescending(x => x.MaxHeight).ToList();
                    }
                    else
                    {
                        order = order.OrderByDescending(x => x.TotalHeight + x.Height).ToList();
                    }

                    foreach (LivePlayer player in order)
                    {
                        // Pixels needed to reveal rows past the fifth: 8 players give 114, and a
                        // fraction of 0.5 lifts every row 57 pixels.
                        int iExtraOffset = (iCount - 5) * 38;
                        Color drawColour = Color.Black;

                        // A player whose attempt count matches Main.Attempts has finished and is
                        // counted toward the countdown; others are drawn in red.
                        if (player.Attempts == Main.Attempts)
                        {
                            drawColour = Color.Black;
                            iPlacedPlayers++;
                        }
                        else
                        {
                            drawColour = Color.Red;
                        }
                        // Unlike the friend list below, these rows are drawn without clipping to
                        // the visible band.
                        spriteBatch.DrawString(topScoresFont, player.Gamer, new Vector2(671, 295 + 38 * iPlacement - MathHelper.Lerp(0, iExtraOffset, scrollAmount)), drawColour);

                        if (Main.GameMode == GameMode.BestOfFive)
                        {
                            spriteBatch.DrawString(topScoresFont, player.MaxHeight.ToString(),
                                new Vector2(1063 - topScoresFont.MeasureString(player.MaxHeight.ToString()).X, 295 + 38 * iPlacement - MathHelper.Lerp(0, iExtraOffset, scrollAmount)), drawColour);
                        }
                        else
                        {
                            // The ToTheMoon figure shown is MaxHeight plus TotalHeight.
                            int iTotal = player.MaxHeight + player.TotalHeight;
                            spriteBatch.DrawString(topScoresFont, iTotal.ToString(),
                                new Vector2(1063 - topScoresFont.MeasureString(iTotal.ToString()).X, 295 + 38 * iPlacement - MathHelper.Lerp(0, iExtraOffset, scrollAmount)), drawColour);
                        }
                        iPlacement++;
                    }

                    // The countdown starts once every gamer has finished and then runs until it
                    // closes the screen.
                    if (countDown == false && iPlacedPlayers == Main.live.NetworkSession.AllGamers.Count)
                        countDown = true;

                }
                else
                {
                    // The loop covers the friend list, while iCount and the scroll range come from
                    // the full top score table.
                    for (int i = 0; i < TopScores.TopFriendScores.Count(); i++)
                    {
                        int iExtraOffset = (iCount - 5) * 38;
                        // Only rows with Y strictly between 272 and 465 are drawn; unscrolled,
                        // rows 0 to 4 sit at 295 to 447 and row 5 at 485 is hidden.
                        if (295 + 38 * i - MathHelper.Lerp(0, iExtraOffset, scrollAmount) > 272 && 295 + 38 * i - MathHelper.Lerp(0, iExtraOffset, scrollAmount) < 465)
                        {
                            spriteBatch.DrawString(topScoresFont, TopScores.TopFriendScores[i].GamerTag,
                                new Vector2(671, 295 + 38 * i - MathHelper.Lerp(0, iExtraOffset, scrollAmount)), Color.Black);
                            spriteBatch.DrawString(topScoresFont, TopScores.TopFriendScores[i].TopScore.ToString(),
                                new Vector2(1063 - topScoresFont.MeasureString(TopScores.TopFriendScores[i].TopScore.ToString()).X, 295 + 38 * i - MathHelper.Lerp(0, iExtraOffset, scrollAmount)), Color.Black);
                        }
                    }
                }
                // The session best is shown only after a gamertag has been recorded for it.
                if (Main.Records.SessionBest.GamerTag != null)
                {
                    // Placed like the main score: the tag ends 8 pixels left of the score, which
                    // is centred on X 638.
                    spriteBatch.DrawString(smallFont, Main.Records.SessionBest.GamerTag.ToString(), new Vector2(630 - mediumFont.MeasureString(Main.Records.SessionBest.TopScore.ToString()).X / 2 - smallFont.MeasureString(Main.Records.SessionBest.GamerTag).X, 555), Color.Black);
                    spriteBatch.DrawString(mediumFont, Main.Records.SessionBest.TopScore.ToString(), new Vector2(638 - mediumFont.MeasureString(Main.Records.SessionBest.TopScore.ToString()).X / 2, 555), Color.Black);
                }
                
                //Scroll bar
                if (scrollAmount <= 1 && iCount > 5)
                {
                    // The slider travels from Y 285 to 440; a fraction of 0.5 places it at 362.5.
                    scrollY = MathHelper.Lerp(285, 285 + 155, scrollAmount);
                    spriteBatch.Draw(scrollBar, new Vector2(1075, 285), new Rectangle(0, 0, scrollBar.Width, scrollBar.Height), Color.White, 0, new Vector2(0, 0), 0.83f, SpriteEffects.None, 0);
                    spriteBatch.Draw(scrollBarMover, new Vector2(1068, scrollY), Color.White);
                }

                //Pulse
                if (direction) speed += 0.45f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                else speed -= 0.45f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                // The phase changes 0.45 per second and reverses at 0 and 1, about 2.2 seconds
                // each way.
                if (speed > 1)
                {
                    speed = 1;
                    direction = false;
                }
                if (speed < 0)
                {
                    speed = 0;
                    direction = true;
                }

                // SmoothStep eases the scale so the pulse slows at each end.
                scale = MathHelper.SmoothStep(0.96f, 1.04f, speed);

                if (countDown)
                {
                    elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                    // Each whole second takes one off the label, so counting from 5 takes about
                    // five seconds.
                    if (elapsedTime >= 1)
                    {
                        elapsedTime = 0;
                        iSeconds--;
                    }

                    // At zero the counter is reset for the next round, the attempt count
                    // increases, and MenuClick fires; returning skips the rest of this frame's
                    // drawing.
                    if (iSeconds == 0)
                    {
                        iSeconds = 5;
                        isVisible = false;
                        countDown = false;
                        Main.Attempts++;
                        MenuClick(this);
                        return;
                    }

                    // Attempts below 5 show "launching in", Attempt 5 shows "back to lobby in",
                    // and 6 or more show no label.
                    if (Main.Attempts < 6)
                    {
                        if (Main.Attempts < 5)
                        {
                            // The origin is the text's centre, so the pulse scale grows and
                            // shrinks about the centre.
                            spriteBatch.DrawString(smallFont, "launching in " + iSeconds, new Vector2(945, 595 + smallFont.MeasureString("1").Y / 2),
                          Color.Black, 0, new Vector2(smallFont.MeasureString("launching in " + iSeconds).X / 2, smallFont.MeasureString("1").Y / 2), scale, SpriteEffects.None, 0);
                        }
                        else
                        {
                            spriteBatch.DrawString(smallFont, "back to lobby in " + iSeconds, new Vector2(925, 595 + smallFont.MeasureString("1").Y / 2),
                           Color.Black, 0, new Vector2(smallFont.MeasureString("back to lobby in " + iSeconds).X / 2, smallFont.MeasureString("1").Y / 2), scale, SpriteEffects.None, 0);
                        }
                    }
                }
                else if (Main.GameMode == GameMode.BestOfFive || Main.GameMode == GameMode.ToTheMoon)
                {
                    // Shown in network modes while some players have not finished the current
                    // attempt.
                    spriteBatch.DrawString(smallFont, "players still busy", new Vector2(945, 595 + smallFont.MeasureString("1").Y / 2),
                    Color.Black, 0, new Vector2(smallFont.MeasureString("players still busy").X / 2, smallFont.MeasureString("1").Y / 2), scale, SpriteEffects.None, 0);
                }
                else
                {
                    // Drawn about its centre so the pulse scales it in place.
                    spriteBatch.Draw(pressAtoRestart, new Vector2(843 + pressAtoRestart.Width / 2, 590 + pressAtoRestart.Height / 2),
                  new Rectangle(0, 0, pressAtoRestart.Width, pressAtoRestart.Height), Color.White, 0, new Vector2(pressAtoRestart.Width / 2, pressAtoRestart.Height / 2), scale, SpriteEffects.None, 0);
                }

                //"New Personal Best!"
                if (Main.Records.PersonalBest.TopScore == Main.Records.LastAttempt.TopScore)
                {
                    // Matching scores mean the last attempt equals the personal best, whether
                    // newly set or tied.
                    spriteBatch.DrawString(topScoresFont, "New personal best!",
                           new Vector2(630 - mainScoreFont.MeasureString(Main.Records.LastAttempt.TopScore.ToString()).X / 2 - topScoresFont.MeasureString("New personal best!").X, 183), Color.Red);


                    // The Tell your friends button is drawn under the same Live and non-guest
                    // conditions that Update uses for X.
                    if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                    {
                        if (!Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsGuest)
                        {
                            buttonX.Draw(gameTime, spriteBatch, "    Tell your friends", new Vector2(820 + 135, 175));
                        }
                    }
                }

                animTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                // After Reset, idle frame 4 shows for 3 seconds, then frames 0 to 3 follow at 0.35
                // seconds each, and returning to 4 hides the prompt: about 4.4 seconds in all.
                if (iHotseatFrame == TOTAL_FRAMES)
                {
                    if (animTime >= 3)
                    {
                        animTime = 0;
                        if (iHotseatFrame == TOTAL_FRAMES)
                        {
                            iHotseatFrame = 0;
                        }
                        else
                        {
                            iHotseatFrame++;
                        }
                    }
                }
                else
                {
                    // Each 0.35-second step advances one frame; reaching TOTAL_FRAMES ends the
                    // sequence.
                    if (animTime >= 0.35f)
                    {
                        animTime = 0;
                        iHotseatFrame++;
                        if (iHotseatFrame == TOTAL_FRAMES)
                        {
                            showHotSeat = false;
                        }
                    }
                }
                // The hotseat prompt appears only outside network play.
                if (Main.GameMode == GameMode.NoneSelected && showHotSeat)
                {
                    // The source rectangle uses the first frame's size for every frame, drawn at
                    // 0.7 scale.
                    spriteBatch.Draw(hotseat[iHotseatFrame], new Vector2(950, 490), new Rectangle(0, 0, hotseat[0].Width, hotseat[0].Height), Color.White, 0, new Vector2(), 0.7f, SpriteEffects.None, 0);
                }
            }
        }
        /// <summary>
        /// Every third call resets the counter and restarts the hotseat prompt from its idle frame
        /// with a fresh timer.
        /// </summary>
        public void Reset()
        {
            iHotSeatCount++;

            if (iHotSeatCount >= 3)
            {
                iHotSeatCount = 0;
                showHotSeat = true;
                iHotseatFrame = TOTAL_FRAMES;
                animTime = 0;
            }           
        }
    }
}
