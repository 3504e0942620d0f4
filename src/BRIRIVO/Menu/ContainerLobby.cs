/*
 * Runs the online lobby screen. It reads controller input to toggle readiness, leave, send invites
 * and cycle the game mode, runs a three-second countdown once every gamer is ready, and draws an
 * eight-row roster sorted by points. Update and Draw both read the shared network session through
 * Main.live and the mode through Main.GameMode, which the host writes to session property 1 and
 * every machine reads back. Starting a match sets calculateScore, so when the session next returns
 * to the lobby the host ranks players, awards points and sends them out. While Podium is visible,
 * both methods hand their work to it.
 */
using System;
using System.Collections.Generic;
using System.Linq; 
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;  
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FENVOLOR;  
using FENVOLOR.Helpers;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace BRIRIVO
{
    class ContainerLobby
    {
        /// <summary>
        /// font draws the roster, rank labels and status text; font16 draws the mode descriptions
        /// and the "the host" / "is ready" tags.
        /// </summary>
        SpriteFont font, font16;

        /// <summary>
        /// Highlighted mode images; Draw shows the one that matches Main.GameMode, at half scale.
        /// </summary>
        Texture2D starsSelected;
        Texture2D bestOfFiveSelected;
        Texture2D toTheMoonSelected;

        /// <summary>
        /// Prompt buttons drawn with a label; buttonY is a plain texture used only beside the "Send
        /// Invite" row.
        /// </summary>
        MenuButton buttonA, buttonX, buttonB;
        Texture2D buttonY;

        Texture2D speaker,speakerSelected,speakerMute;

        public delegate void FiredEvent(object sender);

        /// <summary>
        /// Invoked with this lobby as sender when a non-guest local gamer presses B while not
        /// ready, and from Draw when no session exists. It is called without a null check, so it
        /// must be assigned before then.
        /// </summary>
        public FiredEvent back;
        SoundEffect sfxMenuSwoosh;

        /// <summary>
        /// When visible, it takes over Update and Draw; it is reset each time a match starts.
        /// </summary>
        public Podium Podium { get; set; }
        /// <summary>
        /// Update does nothing while this is false; Draw does not check it.
        /// </summary>
        public bool isActive { get; set; }

        public ContainerLobby(Game game)
        {
            font = game.Content.Load<SpriteFont>("Fonts/smallFont"); 
            font16 = game.Content.Load<SpriteFont>("Fonts/Roughage16");

            starsSelected = game.Content.Load<Texture2D>("Menu/LIVE/54StarsHighlighted");
            bestOfFiveSelected = game.Content.Load<Texture2D>("Menu/LIVE/BestOfFiveHighlighted");
            toTheMoonSelected = game.Content.Load<Texture2D>("Menu/LIVE/ToTheMoonHighlighted");

            buttonA = new MenuButton(game, MenuButton.ControllerButton.A);
            buttonB = new MenuButton(game, MenuButton.ControllerButton.B);
            buttonX = new MenuButton(game, MenuButton.ControllerButton.X);
            buttonY = game.Content.Load<Texture2D>("Menu/Buttons/Y");


            sfxMenuSwoosh = game.Content.Load<SoundEffect>("Sounds/MenuSwoosh"); 


            speaker = game.Content.Load<Texture2D>("Menu/LIVE/speakerWhite");
            speakerSelected = game.Content.Load<Texture2D>("Menu/LIVE/speakerOrange");
            speakerMute = game.Content.Load<Texture2D>("Menu/LIVE/speakerMute");

            Podium = new Podium(game);

            isActive = false;
            calculateScore = false;
        }

        /// <summary>
        /// Countdown shown as "Starts in N". Update lowers it once per accumulated second and the
        /// host starts the match at 0. It returns to 3 whenever the all-ready condition fails or
        /// scores are calculated.
        /// </summary>
        int iSecondsRemaining = 3;
        /// <summary>
        /// Set when a match starts. CalculateScores clears it the next time Update sees the session
        /// in the Lobby state, so points are awarded once per finished match.
        /// </summary>
        public bool calculateScore { get; set; }
        /// <summary>
        /// Seconds gathered toward the next countdown tick; set back to 0 each time it reaches 1.
        /// </summary>
        float timeToStart;

        /// <summary>
        /// Does nothing unless calculateScore is set. It clears the flag and re-arms the countdown
        /// on every machine, but only a local host gamer ranks players and sends the new totals.
        /// </summary>
        private void CalculateScores()
        {
            if (calculateScore)
            {
                iSecondsRemaining = 3;
                calculateScore = false;
                foreach (LocalNetworkGamer gamer in Main.live.NetworkSession.LocalGamers)
                {
                    if (gamer.IsHost)
                    {
                        List<LivePlayer> players = new List<LivePlayer>();
                        // Each gamer's Tag is read as a LivePlayer; a gamer whose Tag is not a
                        // LivePlayer adds a null entry to the list.
                        foreach (NetworkGamer player in Main.live.NetworkSession.AllGamers)
                        {
                            players.Add(player.Tag as LivePlayer);
                        }

                        // Picks the ranking metric for the mode. NoneSelected and BestOfFive use
                        // the best single height, ToTheMoon uses the summed height and Stars uses
                        // the star count. For example, BestOfFive MaxHeights of 50, 120 and 80
                        // sort to 120, 80, 50.
                        switch (Main.GameMode)
                        {
                            case GameMode.NoneSelected:
                                players = players.OrderByDescending(x => x.MaxHeight).ToList();
                                break;
                            case GameMode.BestOfFive:
                                players = players.OrderByDescending(x => x.MaxHeight).ToList();
                                break;
                            case GameMode.ToTheMoon:
                                players = players.OrderByDescending(x => x.TotalHeight).ToList();
                                break;
                            case GameMode.Stars:
                                players = players.OrderByDescending(x => x.Stars).ToList();
                                break;
                        }

                        // Three or more players: the first three gain 3, 2 and 1 points, and
                        // anyone ranked lower gains nothing. Exactly two: 2 and 1. A lone player
                        // gains nothing. Continuing the example, the 120 player goes up by 3, the
                        // 80 player by 2 and the 50 player by 1.
                        if (players.Count() >= 3)
                        {
                            players[0].Score += 3;
                            players[1].Score += 2;
                            players[2].Score += 1;
                        } if (players.Count() == 2)
                        {
                            players[0].Score += 2;
                            players[1].Score += 1;
                        }

                        // One reliable, in-order packet per gamer, carrying the sendScore tag,
                        // that gamer and its running total, so every machine can update the
                        // matching LivePlayer.
                        foreach (NetworkGamer player in Main.live.NetworkSession.AllGamers)
                        {
                            LivePlayer p = player.Tag as LivePlayer;
                            Main.live.PacketWriter.Write((int)LIVE.NetworkState.sendScore);
                            Main.live.PacketWriter.Write(p.Gamer);
                            Main.live.PacketWriter.Write(p.Score);
                            gamer.SendData(Main.live.PacketWriter, SendDataOptions.ReliableInOrder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame lobby logic. Scoring from a finished match runs first, then input and the
        /// countdown are handled while Podium is hidden, and Podium's own Update runs while it is
        /// shown.
        /// </summary>
        public void Update(GameTime gameTime, InputState input)
        { 
            if (isActive){
                buttonX.Update(gameTime);
                buttonA.Update(gameTime);
                buttonB.Update(gameTime);

                // Scores are only tallied once the session is back in the lobby, after a match has
                // set calculateScore.
                if (Main.live.NetworkSession != null && Main.live.NetworkSession.SessionState == NetworkSessionState.Lobby)
                {
                    CalculateScores();
                }

                if (!Podium.isVisible)
                {

                    if (Main.live.NetworkSession != null)
                    {
                        if (Main.live.NetworkSession.SessionState == NetworkSessionState.Lobby)
                        {
                            // B steps back one level for each non-guest local gamer: a ready gamer
                            // becomes unready, and one who is not ready leaves through the back
                            // delegate. The swoosh plays in both cases.
                            if (input.IsNewButtonPress(Buttons.B, GameHelper.ControllingPlayer))
                            {
                                foreach (LocalNetworkGamer gamer in Main.live.NetworkSession.LocalGamers)
                                {
                                    if (!gamer.IsGuest)
                                    {
                                        if (gamer.IsReady)
                                        {
                                            gamer.IsReady = false;
                                        }else{
                                            back(this);
                                        }
                                        if (GameSettings.isSFXEnabled)
                                        {
                                            sfxMenuSwoosh.Play();
                                        }
                                    }
                                }

                            }
                            // Y opens the party sessions screen if the controlling player is in a
                            // party of more than one; otherwise it opens the game invite screen
                            // for that player.
                            if (input.IsNewButtonPress(Buttons.Y, GameHelper.ControllingPlayer))
                            {
                                bool hasShownPartySessions = false;
                                foreach (SignedInGamer player in Gamer.SignedInGamers)
                                {
                                    if (player.PlayerIndex == GameHelper.ControllingPlayer.Value)
                                    {
                                        if (player.PartySize > 1)
                                        {
                                            Guide.ShowPartySessions(player.PlayerIndex);
                                            hasShownPartySessions = true;
                                            break;
                                        }
                                    }
                                }

                                if (!hasShownPartySessions)
                                {
                                    Guide.ShowGameInvite(GameHelper.ControllingPlayer.Value, null);
                                }
                            }
                            // A marks every local gamer that is not yet ready as ready, playing
                            // the swoosh once for each gamer it changes.
                            if (input.IsNewButtonPress(Buttons.A, GameHelper.ControllingPlayer))
                            {
                                foreach (LocalNetworkGamer gamer in Main.live.NetworkSession.LocalGamers)
                                {
                                    if (!gamer.IsReady)
                                    {
                                        gamer.IsReady = true;
                                        if (GameSettings.isSFXEnabled)
                                        {
                                            sfxMenuSwoosh.Play();
                                        }
                                    }
                                }
                            }

                            if (Main.live.NetworkSession != null)
                            {
                                foreach (LocalNetworkGamer gamer in Main.live.NetworkSession.LocalGamers)
                                {
                                    // Only a host that is not ready can change the game mode, so a
                                    // ready host must unready with B first.
                                    if (!gamer.IsReady && gamer.IsHost)
                                    {
                                        if (input.IsNewButtonPress(Buttons.X, GameHelper.ControllingPlayer))
                                        {
                                            // Stars wraps round to BestOfFive; any other mode
                                            // advances to the next GameMode value.
                                            if (Main.GameMode == GameMode.Stars)
                                            {
                                                Main.GameMode = GameMode.BestOfFive;
                                            }
                                            else
                                            {
                                                Main.GameMode += 1;
                                            }
                                            if (GameSettings.isSFXEnabled)
                                            {
                                                sfxMenuSwoosh.Play();
                                            }

                                            Main.live.NetworkSession.ResetReady();
                                            Main.live.NetworkSession.SessionProperties[1] = (int)Main.GameMode;
                                        }
                                    }
                                }
                            }

                            if (Main.live.NetworkSession != null)
                            {
                                // The countdown needs every gamer ready and at least two gamers in
                                // the session. Otherwise the else branch puts it back to 3.
                                if (Main.live.NetworkSession.IsEveryoneReady && Main.live.NetworkSession.AllGamers.Count > 1)
                                {
                                    foreach (LocalNetworkGamer gamer in Main.live.NetworkSession.LocalGamers)
                                    {
                                        if (!gamer.IsGuest)
                                        {
                                            if (gamer.IsHost)
                                            {
                                                // The host closes the session to late joiners once
                                                // the countdown is under way.
                                                Main.live.NetworkSession.AllowJoinInProgress = false;
                                            }

                                            // Frame time builds up until a full second has passed.
                                            // At 60 frames per second, about 60 updates take
                                            // iSecondsRemaining from 3 to 2, so the match starts
                                            // roughly three seconds after everyone is ready.
                                            timeToStart += (float)gameTime.ElapsedGameTime.TotalSeconds;

                                            if (timeToStart >= 1f)
                                            {
                                                iSecondsRemaining -= 1;
                                                timeToStart = 0f;
                                            }

                                            // Only the host calls StartGame. Other machines leave
                                            // the menu through the Playing check below once the
                                            // session state changes.
                                            if (iSecondsRemaining == 0)
                                            {
                                                if (gamer.IsHost)
                                                {
                                                    Main.live.NetworkSession.StartGame();
                                                    Main.menu.isVisible = false;
                                                    Main.isStartOfNetworkSession = false;
                                                    calculateScore = true;
                                                    Podium.Reset();
                                                }
 
                                            }
                                            // While the countdown runs, each non-guest local
                                            // gamer's per-match stats are zeroed and a reset
                                            // packet is sent on every update. The packet carries
                                            // the reset tag followed by Attempts, MaxHeight,
                                            // Stars, Height and TotalHeight, in that order.
                                            LivePlayer player = gamer.Tag as LivePlayer;

                                            player.Attempts = 0;
                                            player.MaxHeight = 0;
                                            player.Stars = 0;
                                            player.Height = 0;
                                            player.TotalHeight = 0;

                                            Main.live.PacketWriter.Write((int)LIVE.NetworkState.reset);
                                            Main.live.PacketWriter.Write(player.Attempts);
                                            Main.live.PacketWriter.Write(player.MaxHeight);
                                            Main.live.PacketWriter.Write(player.Stars);
                                            Main.live.PacketWriter.Write(player.Height);
                                            Main.live.PacketWriter.Write(player.TotalHeight);
                                            gamer.SendData(Main.live.PacketWriter, SendDataOptions.ReliableInOrder);
                                        }
                                    }
                                }
                                else
                                {
                                    iSecondsRemaining = 3;
                                }
                            }
                        }
                        if (Main.live.NetworkSession != null)
                        {
                            // Once the session is Playing, every machine hides the menu, arms
                            // scoring for the return to the lobby and clears the podium.
                            if (Main.live.NetworkSession.SessionState == NetworkSessionState.Playing)
                            {
                                Main.menu.isVisible = false;
                                Main.isStartOfNetworkSession = false;
                                calculateScore = true;
                                Podium.Reset();
                            }
                            // Keeps the local mode in step with the mode the host published.
                            Main.GameMode = (GameMode)Main.live.NetworkSession.SessionProperties[1];
                        }
                    }
                }
                else
                {
                    Podium.Update(gameTime, input);
                }
            }
        }

        /// <summary>
        /// Draws the lobby at the given origin. Every element is placed at a fixed offset from
        /// position, and Podium's Draw is used instead while it is visible.
        /// </summary>
        public void Draw(GameTime gameTime,SpriteBatch spriteBatch, Vector2 position)
        {
            if (!Podium.isVisible)
            {
                // The mode image and its description are chosen from Main.GameMode; NoneSelected
                // draws neither.
                switch (Main.GameMode)
                {
                    case GameMode.Stars:
                        spriteBatch.Draw(starsSelected, new Vector2(position.X + 53, position.Y - 25), new Rectangle(0, 0, starsSelected.Width, starsSelected.Height), Color.White, 0, new Vector2(0, 0), .5f, SpriteEffects.None, 0);
                        spriteBatch.DrawString(font16, "With unlimited fuel, be the first \n\rto collect 54 stars before anyone else.", new Vector2(position.X + 150, position.Y - 20), Color.Black);
                        break;
                    case GameMode.BestOfFive:
                        spriteBatch.Draw(bestOfFiveSelected, new Vector2(position.X + 53, position.Y - 25), new Rectangle(0, 0, bestOfFiveSelected.Width, bestOfFiveSelected.Height), Color.White, 0, new Vector2(0, 0), .5f, SpriteEffects.None, 0);
                        spriteBatch.DrawString(font16, "Players have 5 attempts to\n\rpost their highest score.", new Vector2(position.X + 150, position.Y - 20), Color.Black);
                        break;
                    case GameMode.ToTheMoon:
                        spriteBatch.Draw(toTheMoonSelected, new Vector2(position.X + 53, position.Y - 25), new Rectangle(0, 0, toTheMoonSelected.Width, toTheMoonSelected.Height), Color.White, 0, new Vector2(0, 0), .5f, SpriteEffects.None, 0);
                        spriteBatch.DrawString(font16, "The player with the highest combined score\n\rafter 5 attempts wins this challenge", new Vector2(position.X + 150, position.Y - 20), Color.Black);
                        break;
                }
                // i counts the roster rows drawn so far. Row i sits at position.Y + 70 + 30 * i,
                // and the "1st" label for row 0 is drawn here ahead of the loop.
                int i = 0;
                spriteBatch.DrawString(font,"1st", new Vector2(position.X + 100 - font.MeasureString("1st").X / 2, position.Y + 70), Color.Black);
                spriteBatch.DrawString(font, "Points", new Vector2(position.X + 620 - font.MeasureString("Points").X / 2, position.Y + 40), Color.Black);

                if (Main.live.NetworkSession != null)
                {
                    // Takes a snapshot of every gamer so the rows can be sorted by score; the
                    // array has exactly one slot per gamer.
                    TopEight[] topEight = new TopEight[Main.live.NetworkSession.AllGamers.Count];
                    int c = 0;
                    foreach (NetworkGamer gamer in Main.live.NetworkSession.AllGamers)
                    {
                        if (gamer.Tag is LivePlayer)
                        {
                            topEight[c] = new TopEight();
                            topEight[c].GamerTag = gamer.Gamertag;
                            topEight[c].hasVoice = gamer.HasVoice;
                            topEight[c].isHost = gamer.IsHost;
                            topEight[c].isMutedByLocalUser = gamer.IsMutedByLocalUser;
                            topEight[c].isTalking = gamer.IsTalking;
                            topEight[c].Score = ((LivePlayer)gamer.Tag).Score;
                            topEight[c].isReady = gamer.IsReady;
                        }
                        else
                        {
                            // A gamer whose Tag is not yet a LivePlayer is still listed, with a
                            // score of 0.
                            topEight[c] = new TopEight();
                            topEight[c].GamerTag = gamer.Gamertag;
                            topEight[c].hasVoice = gamer.HasVoice;
                            topEight[c].isHost = gamer.IsHost;
                            topEight[c].isMutedByLocalUser = gamer.IsMutedByLocalUser;
                            topEight[c].isTalking = gamer.IsTalking;
                            topEight[c].Score = 0;
                            topEight[c].isReady = gamer.IsReady;
                        }
                        c++;
                    }
                    try
                    {
                        // The sort runs inside a try block that discards any exception; if the
                        // sort fails, the rows keep the session's order.
                        topEight = topEight.OrderByDescending(x => x.Score).ToArray();
                    }
                    catch { }

                    for (int j = 0; j < topEight.Length; j++)
                    {
                        if (topEight[j] != null)
                        {
                            // The three speaker icons share one spot, so a talking or muted icon
                            // is drawn over the plain one.
                            if (topEight[j].hasVoice)
                            {
                                spriteBatch.Draw(speaker, new Vector2(position.X + 145, position.Y + 70 + 30 * i), Color.White);
                            }
                            if (topEight[j].isTalking)
                            {
                                spriteBatch.Draw(speakerSelected, new Vector2(position.X + 145, position.Y + 70 + 30 * i), Color.White);
                            }
                            if (topEight[j].isMutedByLocalUser)
                            {
                                spriteBatch.Draw(speakerMute, new Vector2(position.X + 145, position.Y + 70 + 30 * i), Color.White);
                            }

                            spriteBatch.DrawString(font, topEight[j].GamerTag, new Vector2(position.X + 190, position.Y + 70 + 30 * i), Color.Black);
                            spriteBatch.DrawString(font, topEight[j].Score.ToString(), new Vector2(position.X + 625 - font.MeasureString(topEight[j].Score.ToString()).X / 2, position.Y + 70 + 30 * i), Color.Black);
                            // The host gets a "the host" tag 12 pixels after its gamertag, green
                            // when ready and red when not.
                            if (topEight[j].isHost)
                            {
                                if (topEight[j].isReady)
                                {
                                    spriteBatch.DrawString(font16, "the host", new Vector2(position.X + 190 + font.MeasureString(topEight[j].GamerTag).X + 12, position.Y + 75 + 30 * i), Color.DarkGreen);
                                }
                                else
                                {
                                    spriteBatch.DrawString(font16, "the host", new Vector2(position.X + 190 + font.MeasureString(topEight[j].GamerTag).X + 12, position.Y + 75 + 30 * i), Color.DarkRed);
                                }
                            }

                            // For a host row, the ready text is pushed further right by the width
                            // of "the host" so it follows that tag.
                            if (topEight[j].isReady)
                            {
                                if (topEight[j].isHost)
                                {
                                    spriteBatch.DrawString(font16, "is ready", new Vector2(position.X + 190 + font.MeasureString("the host").X + font.MeasureString(topEight[j].GamerTag).X + 8, position.Y + 75 + 30 * i), Color.DarkGreen);

                                }
                                else
                                {
                                    spriteBatch.DrawString(font16, "is ready", new Vector2(position.X + 190 + font.MeasureString(topEight[j].GamerTag).X + 8, position.Y + 75 + 30 * i), Color.DarkGreen);
                                }
                            }
                            else
                                if (topEight[j].isHost)
                                {
                                    spriteBatch.DrawString(font16, "is not ready", new Vector2(position.X + 190 + font.MeasureString("the host").X + font.MeasureString(topEight[j].GamerTag).X + 8, position.Y + 75 + 30 * i), Color.DarkRed);
                                }
                                else
                                {
                                    spriteBatch.DrawString(font16, "is not ready", new Vector2(position.X + 190 + font.MeasureString(topEight[j].GamerTag).X + 8, position.Y + 75 + 30 * i), Color.DarkRed);
                                }

                            // Rank labels are centred on x + 100. Rows 1 and 2 read "2nd" and
                            // "3rd", and later rows use "th", so with four gamers the labels run
                            // 1st, 2nd, 3rd, 4th.
                            if (i == 1)
                            {
                                spriteBatch.DrawString(font, "2nd", new Vector2(position.X + 100 - font.MeasureString("2nd").X / 2, position.Y + 70 + (i * 30)), Color.Black);
                            }
                            if (i == 2)
                            {
                                spriteBatch.DrawString(font, (i + 1) + "rd", new Vector2(position.X + 100 - font.MeasureString((i + 1) + "rd").X / 2, position.Y + 70 + (i * 30)), Color.Black);
                            }
                            if (i > 2)
                            {
                                spriteBatch.DrawString(font, (i + 1) + "th", new Vector2(position.X + 100 - font.MeasureString((i + 1) + "th").X / 2, position.Y + 70 + (i * 30)), Color.Black);
                            }

                            i++;
                        }
                    }
                    // When fewer than seven rows hold gamers, the next row becomes a grey-ranked
                    // "Send Invite" row with the Y button, matching the Y handling in Update.
                    if (i < 7)
                    {
                        if (i == 1)
                        {
                            spriteBatch.DrawString(font, "2nd", new Vector2(position.X + 100 - font.MeasureString("2nd").X / 2, position.Y + 70 + (i * 30)), Color.DarkGray);
                        }
                        if (i == 2)
                        {
                            spriteBatch.DrawString(font, (i + 1) + "rd", new Vector2(position.X + 100 - font.MeasureString((i + 1) + "rd").X / 2, position.Y + 70 + (i * 30)), Color.DarkGray);
                        }
                        if (i > 2)
                        {
                            spriteBatch.DrawString(font, (i + 1) + "th", new Vector2(position.X + 100 - font.MeasureString((i + 1) + "th").X / 2, position.Y + 70 + (i * 30)), Color.DarkGray);
                        }

                        spriteBatch.DrawString(font, "Send Invite", new Vector2(position.X + 190, position.Y + 70 + 30 * i), Color.Black);
                        spriteBatch.Draw(buttonY, new Vector2(position.X + 145, position.Y + 67 + 30 * i), new Rectangle(0, 0, buttonY.Width, buttonY.Height), Color.White, 0, new Vector2(0), .6f , SpriteEffects.None, 0);
                        i++;
                    }
                }
                // Pads the roster with grey "empty" rows up to eight. For example, three gamers
                // fill rows 0 to 2, the invite takes row 3, and rows 4 to 7 read empty.
                for (int j = i; j < 8; j++)
                {
                    spriteBatch.DrawString(font, "empty", new Vector2(position.X + 190, position.Y + 70 + 30 * i), Color.DarkGray);
                    if (i == 2) {
                        spriteBatch.DrawString(font, (i + 1) + "rd", new Vector2(position.X + 100 - font.MeasureString((i + 1) + "rd").X / 2, position.Y + 70 + (i * 30)), Color.DarkGray);
                    }
                    else{
                        spriteBatch.DrawString(font, (i + 1) + "th", new Vector2(position.X + 100 - font.MeasureString((i + 1) + "th").X / 2, position.Y + 70 + (i * 30)), Color.DarkGray);
                    }
                    i++;
                }

                if (Main.live.NetworkSession != null)
                {
                    // Prompts are drawn for each local gamer. Ready gamers see the countdown or a
                    // waiting message plus Unready on B. Gamers who are not ready see Ready on A
                    // and Leave on B, and a host also sees Game Type on X.
                    foreach (LocalNetworkGamer gamer in Main.live.NetworkSession.LocalGamers)
                    {
                        if (gamer.IsReady)
                        {
                            if (gamer.IsHost)
                            {
                                if (iSecondsRemaining < 4)
                                {
                                    // A ready host alone in the session is told to wait for more
                                    // players; the countdown needs at least two.
                                    if (Main.live.NetworkSession.AllGamers.Count > 1)
                                    {
                                        if (Main.live.NetworkSession.IsEveryoneReady)
                                        {
                                            // Nothing is shown once the count reaches 0, the frame
                                            // on which the host starts the match.
                                            if (iSecondsRemaining > 0)
                                            {
                                                spriteBatch.DrawString(font, "Starts in " + iSecondsRemaining, new Vector2(position.X + 550, position.Y + 330), Color.Black);
                                            }
                                        }
                                        else
                                        {
                                            spriteBatch.DrawString(font, "Waiting for players", new Vector2(position.X + 450, position.Y + 330), Color.Black);
                                        }
                                    }
                                    else
                                    {
                                        spriteBatch.DrawString(font, "Waiting for more players", new Vector2(position.X + 400, position.Y + 330), Color.Black);
                                    }
                                }
                                else
                                {
                                    buttonA.Draw(gameTime, spriteBatch, " Start", new Vector2(position.X + 620, position.Y + 325));
                                }
                            }
                            else
                            {
                                if (iSecondsRemaining < 4)
                                {
                                    if (Main.live.NetworkSession.IsEveryoneReady)
                                    {
                                        if (iSecondsRemaining > 0)
                                        {
                                            spriteBatch.DrawString(font, "Starts in " + iSecondsRemaining, new Vector2(position.X + 550, position.Y + 330), Color.Black);
                                        }
                                    }
                                    else
                                    {
                                        spriteBatch.DrawString(font, "Waiting for players", new Vector2(position.X + 450, position.Y + 330), Color.Black);
                                    }
                                }
                            }

                            buttonB.Draw(gameTime, spriteBatch, " Unready", new Vector2(position.X + 135, position.Y + 325));
                        }
                        else
                        {
                            if (gamer.IsHost)
                            {
                                buttonX.Draw(gameTime, spriteBatch, "  Game Type", new Vector2(position.X + 360, position.Y + 325));
                            }
                            buttonA.Draw(gameTime, spriteBatch, " Ready", new Vector2(position.X + 620, position.Y + 325));
                            buttonB.Draw(gameTime, spriteBatch, " Leave", new Vector2(position.X + 135, position.Y + 325));
                        } 
                    }
                }
                else
                {
                    // With no session there is nothing to list, so the lobby is closed through the
                    // back delegate and the frame ends here.
                    back(this);
                    return;
                }
            }
            else
            {
                Podium.Draw(gameTime, spriteBatch, position);
            }
        }
    }

    /// <summary>
    /// A per-frame snapshot of one gamer's name, points and voice, host and ready state, used by
    /// Draw to sort and render the roster rows.
    /// </summary>
    public class TopEight
    {
        public bool isTalking { get; set; }
        public bool hasVoice { get; set; }
        public bool isMutedByLocalUser { get; set; }
        public bool isReady { get; set; }

        public int Score { get; set; }
        public bool isHost { get; set; }
        public string GamerTag { get; set; }

        public TopEight()
        {

        }
    }
}
