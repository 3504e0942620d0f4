/*
 * A menu entry that takes the controlling player through online play in three stages: choosing a
 * game mode with the pad, picking a session type in containerSessionType, then waiting in
 * containerLobby. Pressing A copies the chosen mode to Main.GameMode, and the session-type click
 * either starts a search or creates a private session. If Main.live.hasSynchedCompleted is not yet
 * set, the click is deferred and Update replays it later. Each asynchronous find, create or join
 * is wrapped in a ThreadSession, added to Main.live.threads, and finished by a handler here that
 * moves the screen to the lobby. While this happens, hasFocus, the containers' isActive flags and
 * Main.live.Message are the state shared between Update, Draw and these handlers.
 */
using System;
using System.Diagnostics;
using FENVOLOR;
using FENVOLOR.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace BRIRIVO
{
    class MenuLiveParty : MenuItem
    {
        /// <summary>
        /// Each mode has a plain and a highlighted texture; Draw uses the highlighted one for the
        /// current gameMode.
        /// </summary>
        private Texture2D stars, starsSelected, bestOfFive, bestOfFiveSelected, toTheMoon, toTheMoonSelected;
        private MenuButton buttonA;

        private SoundEffect sfxSwoosh;

        private SpriteFont smallFont;

        /// <summary>
        /// Update invokes this directly when B is pressed, so a handler must be attached before
        /// that can happen.
        /// </summary>
        public FiredEvent back;
        /// <summary>
        /// This is the local selection that Left and Right cycle through; it is copied to
        /// Main.GameMode only when A is pressed.
        /// </summary>
        public GameMode gameMode  { get; set; }

        /// <summary>
        /// True while the mode picker handles input. It becomes false once A hands control to the
        /// containers, and TurnOff and ExitSessionTypeScreen set it back to true.
        /// </summary>
        public bool hasFocus = true;
      
        public ContainerSessionType containerSessionType;
        public ContainerLobby containerLobby;

        /// <summary>
        /// Set when a session type is chosen before Main.live.hasSynchedCompleted. Update retries
        /// the choice once the flag is set, and meanwhile Draw shows "Checking LIVE status...".
        /// </summary>
        private bool isWaitingToCreateGame = false;
        /// <summary>
        /// The last session type clicked; both the event-style find completion handler and the
        /// deferred retry in Update read it.
        /// </summary>
        private SessionType sessionType;

        public MenuLiveParty(Game game) : base(game, "LIVE Party", new Vector2(0, 50))
        {
            stars = game.Content.Load<Texture2D>("Menu/LIVE/54Stars");
            starsSelected = game.Content.Load<Texture2D>("Menu/LIVE/54StarsHighlighted");
            bestOfFive = game.Content.Load<Texture2D>("Menu/LIVE/BestOfFive");
            bestOfFiveSelected = game.Content.Load<Texture2D>("Menu/LIVE/BestOfFiveHighlighted");
            toTheMoon = game.Content.Load<Texture2D>("Menu/LIVE/ToTheMoon");
            toTheMoonSelected = game.Content.Load<Texture2D>("Menu/LIVE/ToTheMoonHighlighted");

            buttonA = new MenuButton(game, MenuButton.ControllerButton.A);
            // The picker starts on BestOfFive, not on NoneSelected.
            gameMode = GameMode.BestOfFive;

            smallFont = game.Content.Load<SpriteFont>(@"Fonts/smallFont");
            sfxSwoosh = game.Content.Load<SoundEffect>(@"Sounds/MenuSwoosh");

            // The session-type container reports going back and its chosen type through these two
            // events.
            containerSessionType = new ContainerSessionType(game);
            containerSessionType.back += ExitSessionTypeScreen;
            containerSessionType.click += SessionTypeClicked;

            containerLobby = new ContainerLobby(game);
            containerLobby.back += ContainerBackPressed;
            
        }

        /// <summary>
        /// Hides and resets the podium, stops score calculation, deactivates both containers and
        /// returns focus to the mode picker; it does not leave the network session.
        /// </summary>
        public void TurnOff()
        {
            containerLobby.calculateScore = false;
            containerLobby.Podium.isVisible = false;
            containerLobby.Podium.Reset();
            containerLobby.isActive = false;
            hasFocus = true;
            containerSessionType.isActive = false;
            containerSessionType.isBusyCreatingOrSearching = false;
        }

        /// <summary>
        /// Re-enables scoring and shows a freshly reset podium; unlike TurnOff, it leaves focus and
        /// the containers' active flags unchanged.
        /// </summary>
        public void Reset()
        {
            containerLobby.calculateScore = true;
            containerLobby.Podium.isVisible = true;
            containerLobby.Podium.Reset();            
        }
  
        /// <summary>
        /// Leaves any current session, then starts an asynchronous search. Slot 0 of the search
        /// properties is 3 and slot 1 is the mode, so it looks for sessions created with the same
        /// values. The result arrives in FindGameSessionsOperationCompleted. Exceptions are only
        /// traced, which leaves the screen showing its previous message.
        /// </summary>
        public void FindGameSessions(SessionType sessionType)
        {
            try
            {
                if (Main.live.NetworkSession != null)
                {
                    Main.live.LeaveSession();
                }
                NetworkSessionProperties searchProperties = new NetworkSessionProperties();
                // Slot 0 holds the same value that the FindGame branch below writes when it
                // creates an open session.
                searchProperties[0] = 3;
                searchProperties[1] = (int)Main.GameMode;
                var gamers = Main.live.ChooseGamers(Main.live.NetworkSessionType, GameHelper.ControllingPlayer.Value);
                IAsyncResult nr = NetworkSession.BeginFind(Main.live.NetworkSessionType, gamers, searchProperties, null, null);
                ThreadSession threadSession = new ThreadSession(nr);
                threadSession.OperationCompleted += FindGameSessionsOperationCompleted;
                Main.live.threads.Add(threadSession);
                Main.live.Message = "Searching for game session...";

            }
            catch (Exception e)
            {
                Trace.WriteLine("FindSessionsMenuEntrySelected: " + e);
            }
        }

        /// <summary>
        /// Goes back from the lobby to the session-type screen and clears its busy flag so the
        /// player can choose again, then leaves the session.
        /// </summary>
        private void ContainerBackPressed(object sender)
        {
            containerLobby.isActive = false;
            containerSessionType.isActive = true;
            containerSessionType.isBusyCreatingOrSearching = false;
            Main.live.LeaveSession();
        }

        /// <summary>
        /// The completion event does not carry the session type, so the type stored by
        /// SessionTypeClicked is passed on.
        /// </summary>
        private void FindGameSessionsOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            Trace.WriteLine("Find Game Session Completed");
            FindGameSessionsOperationCompleted(sessionType, e);
        }

        /// <summary>
        /// Ends the search. If nothing was found, it disposes the empty result and creates a
        /// session with matching properties; otherwise it joins the first session it can start
        /// joining. Nothing happens if Main.live.KillConnection is set, which lets a pending search
        /// be abandoned.
        /// </summary>
        public void FindGameSessionsOperationCompleted(SessionType sessionType, OperationCompletedEventArgs e)
        {
            try
            {
                if (Main.live.KillConnection) return;
                Main.live.availableSessions = NetworkSession.EndFind(e.AsyncResult);
                if (Main.live.availableSessions.Count == 0)
                {
                    Main.live.Message = "Unable to find any available sessions";
                    Main.live.availableSessions.Dispose();
                    IAsyncResult nr;
                    var gamers = Main.live.ChooseGamers(Main.live.NetworkSessionType, GameHelper.ControllingPlayer.Value);
                    NetworkSessionProperties properties = new NetworkSessionProperties();

                    // Slot 0 is 3 for FindGame and 2 for PrivateGame, and slot 1 is the mode's
                    // integer. For example, FindGame with ToTheMoon stores 3 and 2, which a later
                    // FindGame search for ToTheMoon matches.
                    switch (sessionType)
                    {
                        case SessionType.FindGame:
                        {
                            properties[0] = 3;
                            break;
                        }
                        case SessionType.PrivateGame:
                        {
                            properties[0] = 2;
                            break;
                        }
                    }

                    properties[1] = (int)Main.GameMode;

                    // The arguments are at most 8 gamers and the number of private slots: 7 for a
                    // private game, none for an open one.
                    if (sessionType == SessionType.PrivateGame)
                    {
                        Main.live.Message = "Creating a Private Game";
                        nr = NetworkSession.BeginCreate(Main.live.NetworkSessionType, gamers, 8, 7, properties, null, null);
                    }
                    else
                    {
                        Main.live.Message = "Creating an Open game";
                        // NumPrivateGamerSlots = 0
                        nr = NetworkSession.BeginCreate(Main.live.NetworkSessionType, gamers, 8, 0, properties, null, null);
                    }


                    ThreadSession threadSession = new ThreadSession(nr);
                    threadSession.OperationCompleted += CreateGameSessionOperationCompleted;
                    Main.live.threads.Add(threadSession);
                    Trace.WriteLine("Create Game Session as no game sessions were found");
                    // This replaces the earlier "Creating a ..." text, so the player sees this
                    // message whichever branch ran.
                    Main.live.Message = "Creating an open game session";
                }
                else
                {
                    Main.live.Message = "Found sessions, attempting to connect...";
                    // Join the first session we found.
                    foreach (AvailableNetworkSession availableSession in Main.live.availableSessions)
                    {
                        try
                        {
                            Main.live.Message = "Joining session: " + availableSession.HostGamertag;
                            IAsyncResult nr = NetworkSession.BeginJoin(availableSession, null, null);
                            ThreadSession threadSession = new ThreadSession(nr);
                            threadSession.OperationCompleted += JoinGameSessionOperationCompleted;
                            Main.live.threads.Add(threadSession);
                            break;
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine("Error " + ex);
                            Main.live.Message = "Hmm, error";
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex);
            }
        }

        /// <summary>
        /// When the network game ends, the main menu is hidden.
        /// </summary>
        public void NetworkSession_GameEnded(object sender, GameEndedEventArgs e)
        {
            Main.menu.isVisible = false;
        }

        /// <summary>
        /// Ends the join and hooks the session's joined, left, host-changed and game-ended events.
        /// It then sends the game version to the session and runs one round of packet reading and a
        /// session Update before switching to the lobby.
        /// </summary>
        public void JoinGameSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                if (Main.live.KillConnection) return;
                Main.live.NetworkSession = NetworkSession.EndJoin(e.AsyncResult);
                Main.live.NetworkSession.GamerJoined += Main.live.GamerJoined;
                Main.live.NetworkSession.GameEnded += NetworkSession_GameEnded;
                Main.live.NetworkSession.HostChanged += Main.live.networkSession_HostChanged;
                Main.live.NetworkSession.GamerLeft += Main.live.GamerLeft;
            
                Main.live.Message = "Joined";

                foreach (LocalNetworkGamer gamer in Main.live.NetworkSession.LocalGamers)
                {
                    if (gamer != null)
                    {
                        //0 = Game version
                        Main.live.PacketWriter.Write((int)LIVE.NetworkState.version);                        
                        Main.live.PacketWriter.Write(Main.Version);
                        gamer.SendData(Main.live.PacketWriter, SendDataOptions.Reliable);
                        Trace.WriteLine("Sending Gamers Game Version number to the server");
                    }
                }

                foreach (LocalNetworkGamer gamer in Main.live.NetworkSession.LocalGamers)
                {
                    Main.live.ReadIncomingPackets(gamer);
                }

                // NetworkSession.Update pumps the session so that the data written above is sent.
                Main.live.NetworkSession.Update();

                containerSessionType.isActive = false;
                containerLobby.isActive = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex);
            }
            // These run after the try/catch, so even a failed join disposes the search results and
            // marks sync as completed, which lets a deferred choice run again.
            Main.live.availableSessions.Dispose();
            Main.live.hasSynchedCompleted = true;
        }

        /// <summary>
        /// Creates a session directly, without searching first. sessionType only picks the value
        /// for properties slot 0, while isPrivate separately chooses 7 or 0 private slots.
        /// SessionTypeClicked passes PrivateGame together with true.
        /// </summary>
        public void CreateGameSession(PlayerIndex playerIndex, NetworkSessionType type, SessionType sessionType, bool isPrivate)
        {
            try
            {
                if (Main.live.NetworkSession != null)
                {
                    Main.live.LeaveSession();
                }
                var gamers = Main.live.ChooseGamers(type, playerIndex);
                IAsyncResult nr;
                NetworkSessionProperties properties = new NetworkSessionProperties();

                switch (sessionType)
                {
                    case SessionType.FindGame:
                        {
                            properties[0] = 3;
                            break;
                        }
                    case SessionType.PrivateGame:
                        {
                            properties[0] = 2;
                            break;
                        }
                }

                properties[1] = (int)Main.GameMode;

                if (isPrivate)
                {
                    Main.live.Message = "Creating a Private Game";
                    nr = NetworkSession.BeginCreate(type, gamers, 8, 7, properties, null, null);
                }
                else
                {
                    Main.live.Message = "Creating an Open game";
                    // NumPrivateGamerSlots = 0
                    nr = NetworkSession.BeginCreate(type, gamers, 8, 0, properties, null, null);
                }

                ThreadSession threadSession = new ThreadSession(nr);
                threadSession.OperationCompleted += CreateGameSessionOperationCompleted;
                Main.live.threads.Add(threadSession);
                Trace.WriteLine("Create Game Session - Initializing to HOST a session");
            }
            catch (Exception e)
            {
                Console.WriteLine("CreateSessionMenuEntrySelected: " + e);
            }
        }

        /// <summary>
        /// Main.live finishes the creation. The lobby is then shown, and each signed-in gamer who
        /// is on LIVE with the online-sessions privilege gets a fixed presence mode.
        /// </summary>
        private void CreateGameSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            Trace.WriteLine("Create Game Session Completed");
            Main.live.CreateGameSessionOperationCompleted(sender, e);

            containerSessionType.isActive = false;
            containerLobby.isActive = true;

            foreach (var gamer in Gamer.SignedInGamers)
            {
                if (gamer.IsSignedInToLive & gamer.Privileges.AllowOnlineSessions)
                {
                    gamer.Presence.PresenceMode = (GamerPresenceMode)43;
                }
            }
        }

        /// <summary>
        /// Stores the chosen type for later handlers, then acts at once if LIVE sync has completed,
        /// or otherwise defers through isWaitingToCreateGame.
        /// </summary>
        private void SessionTypeClicked(object sender, SessionType sessionType)
        {
            this.sessionType = sessionType;

            switch (sessionType)
            {
                case SessionType.FindGame:
                {
                    if (Main.live.hasSynchedCompleted == true)
                    {
                        FindGameSessions(sessionType);
                    }
                    else
                    {
                        isWaitingToCreateGame = true;
                    }
                    break;
                }
                case SessionType.PrivateGame:
                {
                    if (Main.live.hasSynchedCompleted == true)
                    {
                        CreateGameSession(GameHelper.ControllingPlayer.Value, NetworkSessionType.PlayerMatch, sessionType, true);
                    }
                    else
                    {
                        isWaitingToCreateGame = true;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Only returns focus to the mode picker; the container itself is not deactivated here.
        /// </summary>
        private void ExitSessionTypeScreen(object sender)
        {
            hasFocus = true;
        }

        public delegate void FiredEvent(object sender);

        /// <summary>
        /// Runs only while this item is both active and selected. With focus, it handles B, Left,
        /// Right and A. Without focus, it switches to the lobby once a session is ready, updates
        /// both containers and replays a deferred choice. base.Update runs in every case.
        /// </summary>
        public override void Update(GameTime gameTime, InputState input)
        {
            if (isActive && isSelected)
            {
                if (hasFocus)
                {
                    buttonA.Update(gameTime);

                    if (input.IsNewButtonPress(Buttons.B, GameHelper.ControllingPlayer))
                    {
                        containerSessionType.isActive = false;
                        back(this);
                    }

                    //Left
                    if (input.IsNewButtonPress(Buttons.DPadLeft, GameHelper.ControllingPlayer) || (input.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.X < -0.5f && input.LastGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.X > -0.5f))
                    {
                        if (gameMode == GameMode.BestOfFive)
                        {
                            gameMode = GameMode.Stars;
                        }
                        else
                        {
                            gameMode--;
                        }
                        if (GameSettings.isSFXEnabled) sfxSwoosh.Play();
                    }

                    //Right
                    if (input.IsNewButtonPress(Buttons.DPadRight, GameHelper.ControllingPlayer) || (input.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.X > 0.5f && input.LastGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.X < 0.5f))
                    {
                        // Moving right wraps from Stars back to BestOfFive, so NoneSelected is
                        // never reached by cycling.
                        if (gameMode == GameMode.Stars)
                        {
                            gameMode = GameMode.BestOfFive;
                        }
                        else
                        {
                            gameMode++;
                        }
                        if (GameSettings.isSFXEnabled) sfxSwoosh.Play();
                    }

                    // Hands input to the session-type container and commits the mode to
                    // Main.GameMode, which find and create read for slot 1.
                    if (input.IsNewButtonPress(Buttons.A, GameHelper.ControllingPlayer))
                    {
                        hasFocus = false;
                        containerSessionType.isActive = true;
                        if (GameSettings.isSFXEnabled) sfxSwoosh.Play();
                        Main.GameMode = gameMode;
                        switch (gameMode)
                        {
                            case GameMode.NoneSelected:
                                break;
                            case GameMode.BestOfFive:
                                break;
                            case GameMode.ToTheMoon:
                                break;
                            case GameMode.Stars:
                                break;
                        }
                    }
                }
                else
                {
                    if (!containerLobby.isActive)
                    {
                        // Slot 0 above 1 covers both values written here, 2 and 3, so a session
                        // created or joined through either path opens the lobby.
                        if (Main.live.NetworkSession != null && Main.live.NetworkSession.SessionProperties[0] > 1)
                        {
                            containerSessionType.isActive = false;
                            containerLobby.isActive = true;
                        }
                    }
                    // Both containers are updated every frame, whichever of them is active.
                    containerSessionType.Update(gameTime, input);
                    containerLobby.Update(gameTime, input);

                    // The flag is cleared before the call, so the deferred find or private create
                    // runs only once.
                    if (isWaitingToCreateGame && Main.live.hasSynchedCompleted)
                    {
                        isWaitingToCreateGame = false;
                        switch (sessionType)
                        {
                            case SessionType.FindGame:
                                FindGameSessions(sessionType);
                                break;
                            case SessionType.PrivateGame:
                                CreateGameSession(GameHelper.ControllingPlayer.Value, NetworkSessionType.PlayerMatch,
                                    sessionType, true);
                                break;
                        }
                    }
                }
            }
            base.Update(gameTime, input);
        }

        /// <summary>
        /// With focus, draws the three mode tiles at x offsets 70, 285 and 500, highlighting the
        /// current mode, along with its description and a "Next" prompt. NoneSelected gets no
        /// highlight and no prompt. Without focus, it draws the active containers instead.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, SpriteFont font, Vector2 position)
        {
            base.Draw(gameTime, spriteBatch, font, position);

            if (isSelected)
            {
                if (hasFocus)
                {
                    switch (gameMode)
                    {
                        case GameMode.NoneSelected:
                            spriteBatch.Draw(bestOfFive, new Vector2(position.X + 70, position.Y - 8), Color.White);
                            spriteBatch.Draw(toTheMoon, new Vector2(position.X + 285, position.Y - 8), Color.White);
                            spriteBatch.Draw(stars, new Vector2(position.X + 500, position.Y - 8), Color.White);
                            spriteBatch.DrawString(smallFont, "Play online against your friends", new Vector2(position.X + 70, position.Y + 200), Color.Black);
                            break;
                        case GameMode.Stars:
                            spriteBatch.Draw(bestOfFive, new Vector2(position.X + 70, position.Y - 8), Color.White);
                            spriteBatch.Draw(toTheMoon, new Vector2(position.X + 285, position.Y - 8), Color.White);
                            spriteBatch.Draw(starsSelected, new Vector2(position.X + 500, position.Y - 8), Color.White);
                            spriteBatch.DrawString(smallFont, "With unlimited fuel, be the first to collect\n\r54 stars before anyone else", new Vector2(position.X + 70, position.Y + 200), Color.Black);
                            buttonA.Draw(gameTime, spriteBatch, "Next", new Vector2(position.X + 620, position.Y + 325));
                            break;
                        case GameMode.BestOfFive:
                            spriteBatch.Draw(bestOfFiveSelected, new Vector2(position.X + 70, position.Y - 8), Color.White);
                            spriteBatch.Draw(toTheMoon, new Vector2(position.X + 285, position.Y - 8), Color.White);
                            spriteBatch.Draw(stars, new Vector2(position.X + 500, position.Y - 8), Color.White);
                            spriteBatch.DrawString(smallFont, "Players have 5 attempts to post their highest score.", new Vector2(position.X + 70, position.Y + 200), Color.Black);
                            buttonA.Draw(gameTime, spriteBatch, "Next", new Vector2(position.X + 620, position.Y + 325));
                            break;
                        case GameMode.ToTheMoon:
                            spriteBatch.Draw(bestOfFive, new Vector2(position.X + 70, position.Y - 8), Color.White);
                            spriteBatch.Draw(toTheMoonSelected, new Vector2(position.X + 285, position.Y - 8), Color.White);
                            spriteBatch.Draw(stars, new Vector2(position.X + 500, position.Y - 8), Color.White);
                            spriteBatch.DrawString(smallFont, "The player with the highest combined score\n\rafter 5 attempts wins this challenge", new Vector2(position.X + 70, position.Y + 200), Color.Black);
                            buttonA.Draw(gameTime, spriteBatch, "Next", new Vector2(position.X + 620, position.Y + 325));
                            break;
                    }
                }
                else
                {
                    if (containerSessionType.isActive)
                    {
                        if (isWaitingToCreateGame)
                        {
                            // While a choice is deferred, a fixed status text is shown instead of
                            // Main.live.Message.
                            containerSessionType.Draw(gameTime, spriteBatch, position, "Checking LIVE status...");
                        }
                        else
                        {
                            containerSessionType.Draw(gameTime, spriteBatch, position, Main.live.Message);
                        }
                    }
                    if (containerLobby.isActive)
                    {
                        containerLobby.Draw(gameTime, spriteBatch, position);
                    }
                }
            }
        }
    }
}
