/*
 * Manages one XNA network session as a game component: it creates, finds, joins or accepts invites
 * to sessions, pumps the session each frame, and trades score and player-state packets with remote
 * gamers. Each asynchronous create, find or join call is wrapped in a ThreadSession kept in
 * threads, whose OperationCompleted event is hooked to the matching completion handler, and Update
 * calls Update on every ThreadSession each frame. Completion handlers store the resulting session
 * in networkSession and hook its events, and joiners send a version packet that starts the score
 * exchange handled in ReadIncomingPackets. Status text flows out through Message and
 * NetworkMessage, and LeaveSession drops the session through Dispose.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using FENVOLOR.Helpers;
using System.Diagnostics;
using FENVOLOR;
#endregion

namespace BRIRIVO
{
    /// <summary>
    /// Game component that owns the network session and its packet reader and writer; it must be
    /// registered with the game so Initialize, LoadContent and Update run, and Initialize must run
    /// before Update because Update reads threads.
    /// </summary>
    public class LIVE : DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// Passed to NetworkSession.BeginCreate as the session's maximum gamer count, with zero
        /// private slots.
        /// </summary>
        private const int maxGamers = 31;
        /// <summary>
        /// Cap on how many signed-in local gamers ChooseGamers returns; at 1 only the chosen host
        /// is ever returned.
        /// </summary>
        private const int maxLocalGamers = 1;
        /// <summary>
        /// Gamertag that marks the leaderboard master host: CreateSession gives its sessions
        /// property 0 the value 1, and the find and requestAllScores logic compares host and sender
        /// gamertags against it.
        /// </summary>
        private const string GamerDeveloperTag = "HostPlayer01";
        /// <summary>
        /// Set once this console has received requestAllScores from the master host in a session
        /// whose property 0 is 1; afterwards LeaderBoardFindSessions searches only for ordinary
        /// sessions.
        /// </summary>
        private bool HasSynchedWithDeveloper;
        /// <summary>
        /// Shared reader refilled by each ReceiveData call in ReadIncomingPackets.
        /// </summary>
        private PacketReader packetReader = new PacketReader();
        /// <summary>
        /// Shared writer; every group of writes in this class is followed by one SendData call, so
        /// each packet carries exactly one NetworkState message and its payload.
        /// </summary>
        private PacketWriter packetWriter = new PacketWriter();
        /// <summary>
        /// Pending asynchronous operations; completion handlers are reached through each entry's
        /// OperationCompleted event while Update keeps calling the entries' Update.
        /// </summary>
        public List<ThreadSession> threads;
        /// <summary>
        /// Current session, or null when none exists; LeaveSession and failed create handlers set
        /// it back to null.
        /// </summary>
        private NetworkSession networkSession;

        /// <summary>
        /// Message type read from the most recent incoming packet.
        /// </summary>
        private NetworkState networkState;

        private SpriteFont spriteFont;
        private SpriteBatch spriteBatch;
        private InviteAcceptedEventArgs inviteArgs;
        /// <summary>
        /// Result of the latest BeginFind; the find handlers dispose it when it is empty, and
        /// JoinSessionOperationCompleted disposes it after a join attempt.
        /// </summary>
        public AvailableNetworkSessionCollection availableSessions;


        #endregion
        #region "Enum"
        /// <summary>
        /// Message types sent as the first Int32 of every packet; since the numeric value goes over
        /// the wire, reordering or inserting members changes the meaning of packets exchanged with
        /// consoles running other builds.
        /// </summary>
        public enum NetworkState
        {
            /// <summary>
            /// Sent by a joining gamer with Main.Version; starts the score exchange on the
            /// receiving side.
            /// </summary>
            version,
            /// <summary>
            /// Tells the receiver its version is too old; it leaves the session.
            /// </summary>
            endSession,
            /// <summary>
            /// Payload: gamertag string then Int32 top score; goes to UpdateNetworkScore.
            /// </summary>
            sendScores,
            /// <summary>
            /// No payload; asks the receiver to broadcast its top scores.
            /// </summary>
            requestAllScores,
            acceptedInvite,
            showPosition,
            sendPartyScore,
            /// <summary>
            /// Payload: gamertag string then Int32 score; updates any LivePlayer tag with that
            /// gamertag.
            /// </summary>
            sendScore,
            sendStar,
            sentTotalHeight,
            avatarDescription,
            /// <summary>
            /// Payload: five Int32 values, read as attempts, max height, stars, height, total
            /// height.
            /// </summary>
            reset
        };
        #endregion
       
        #region NetworkSession
        /// <summary>
        /// Gets the network session object.
        /// </summary>
        public NetworkSession NetworkSession
        {
            // Replacing the session here does not hook the session events that the completion
            // handlers hook.
            get { return networkSession; }
            set { networkSession = value; }
        }

        /// <summary>
        /// Gets a packet writer.
        /// </summary>
        public PacketWriter PacketWriter
        {
            get { return packetWriter; }
            set { packetWriter = value; }
        }

        public NetworkSessionType NetworkSessionType
        {
            get;
            set;
        }

        /// <summary>
        /// Set to true by the create, join and join-invited completion handlers, including when the
        /// create or join attempt has failed, so it marks that an attempt finished, not that it
        /// succeeded.
        /// </summary>
        public bool hasSynchedCompleted
        {
            get;
            set;
        }

        public bool isInviteAccepted
        {
            get;
            set;

        }

        /// <summary>
        /// Progress text for session setup and score exchange, overwritten at each step.
        /// </summary>
        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// Text for session events such as joins, leaves and session end; most assignments also set
        /// Main.bShowNetworkMessage so the text is shown.
        /// </summary>
        public string NetworkMessage
        {
            get;
            set;
        }

        public bool KillConnection
        {
            get;
            set;
        }
        #endregion
        /// <summary>
        /// Constructor.
        /// </summary>
        public LIVE(Game game,NetworkSessionType networkSessionType)
            : base(game)
        {
            // Starts with a non-empty placeholder so status text can be drawn before any network
            // step runs.
            Message = ".";
            isInviteAccepted = false;
            NetworkSessionType = networkSessionType;
            hasSynchedCompleted = false;
            KillConnection = false;

            
        }
        public override void Initialize()
        {
            base.Initialize();
            // Created here rather than in the constructor, so Update must not run before
            // Initialize.
            threads = new List<ThreadSession>();
        }


        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // Content.Load throws if the asset is missing, which would stop LoadContent.
            spriteFont = Game.Content.Load<SpriteFont>("Fonts\\liveFont");
            base.LoadContent();
        }

        /// <summary>
        /// Event handler for when a gamer joins the session.
        /// </summary>
        public void GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            // Join notices are shown only when session property 0 is above 1 and a valid profile
            // is signed in, and never for the controlling player's own gamertag.
            if (networkSession.SessionProperties[0] > 1 && networkSession.SessionProperties[0] != null)
            {
                 if (GameHelper.ValidGamerProfileSignIn())
                {
                    // ControllingPlayer.Value throws if ControllingPlayer has no value, so this
                    // relies on a controlling player having been set.
                    if (e.Gamer.Gamertag != SignedInGamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag)
                    {
                        NetworkMessage = "Gamer joined: " + e.Gamer.Gamertag;
                        Main.bShowNetworkMessage = true;
                    }
                }
            }

            // Tags every joining gamer, local or remote, with a LivePlayer once a game mode is
            // chosen; the packet handlers cast Tag to LivePlayer and skip messages whose sender
            // has no tag.
            if (Main.GameMode != GameMode.NoneSelected)
            {
                e.Gamer.Tag = new LivePlayer(e.Gamer.Gamertag, 0);
            }
        }

        #region Sessions


        /// <summary>
        /// Event handler for if a gamer has left the session.
        /// </summary>
        public void GamerLeft(object sender, GamerLeftEventArgs e)
        {
            // Same gating as GamerJoined; here the controlling player's own departure gets its own
            // message instead of being skipped.
            if (networkSession.SessionProperties[0] > 1 && networkSession.SessionProperties[0] != null)
            {
                if (GameHelper.ValidGamerProfileSignIn())
                {
                    if (e.Gamer.Gamertag != SignedInGamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag)
                    {
                        NetworkMessage = "Gamer left: " + e.Gamer.Gamertag;
                    }
                    else
                    {
                        NetworkMessage = "You left the network session";
                    }
                    Main.bShowNetworkMessage = true;

                    
                }
            }
            // When only one gamer remains in a session that is still playing, the game is ended;
            // for example two gamers in Playing, one leaves, AllGamers.Count becomes 1 and EndGame
            // runs.
            if (networkSession.AllGamers.Count == 1 && networkSession.SessionState == NetworkSessionState.Playing)
            {
                NetworkMessage = "Game ended as " + e.Gamer.Gamertag + " left";
                networkSession.EndGame();
                Main.bShowNetworkMessage = true;
            }
        }

        /// <summary>
        /// Event handler for when the host ends the session.
        /// </summary>
        void NetworkSessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            // Set before the switch so every end reason, including unlisted ones, shows its
            // message.
            Main.bShowNetworkMessage = true;
            switch (e.EndReason)
            {
                case NetworkSessionEndReason.ClientSignedOut:
                    {
                        NetworkMessage = "Signed out";
                        break;
                    }
                case NetworkSessionEndReason.HostEndedSession:
                    {
                        NetworkMessage = "Host ended session";
                        break;
                    }
                case NetworkSessionEndReason.RemovedByHost:
                    {
                        NetworkMessage = "Removed by host";
                        break;
                    }
                case NetworkSessionEndReason.Disconnected:
                    {
                        NetworkMessage = "Error disconnected";
                        break;
                    }
                // Any reason not listed above shares the text used for Disconnected.
                default:
                    {
                        NetworkMessage = "Error disconnected";
                        break;
                    }
            }
        }

        /// <summary>
        /// Shows the invite UI only when a session of the requested type exists and the Guide is
        /// closed; a session of another type makes this a no-op, and with no session it only starts
        /// creating one, so no invite is shown on that call.
        /// </summary>
        public void SendInvite(PlayerIndex playerIndex, NetworkSessionType type)
        {
            if (networkSession != null)
            {
                if (networkSession.SessionType == type)
                {

                    if (!(Guide.IsVisible))
                        Guide.ShowGameInvite(playerIndex, null);

                }
            }
            else
            {
                CreateSession(playerIndex, type);
            }
        }

        #endregion



        /// <summary>
        /// Update the session.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Network failures during sign-in checks, session updates or packet reads are traced
            // rather than thrown, so one bad frame does not stop the game loop.
            try
            {
                // With no signed-in gamer the session is neither updated nor read.
                if (Gamer.SignedInGamers.Count > 0)
                {
                    if (networkSession != null)
                    {
                        try
                        {
                            // Pumps the session so events fire and packets arrive; if the session
                            // has ended or Update throws, LeaveSession drops it.
                            networkSession.Update();
                            if (networkSession.SessionState == NetworkSessionState.Ended)
                            {

                                LeaveSession();
                            }
                        }
                        catch
                        {
                            LeaveSession();
                        }

                        // Checked again because LeaveSession above sets networkSession to null.
                        if (networkSession != null)
                            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                            {
                                ReadIncomingPackets(gamer);
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("LIVE Update Error: " + ex);
            }
            // Runs outside the try, so pending operations keep being updated even when the session
            // update failed or no gamer is signed in.
            if(threads.Count >0)
                for (int i = 0; i < threads.Count; i++)
                {
                    threads[i].Update(Game);
                }
            base.Update(gameTime);
        }

        /// <summary>
        /// Reads in packet data for the specified gamer, processes it,
        /// and updates our idea of what that gamer is doing.
        /// </summary>
        public void ReadIncomingPackets(LocalNetworkGamer gamer)
        {
            // Drains every packet waiting for this local gamer; each packet begins with a
            // NetworkState as Int32 followed by that message's payload.
            while (gamer.IsDataAvailable)
            {
                NetworkGamer remoteGamer;

                gamer.ReceiveData(packetReader, out remoteGamer);

                // Packets from local gamers are skipped without reading their payload.
                if (!remoteGamer.IsLocal)
                {
                    networkState = (NetworkState)packetReader.ReadInt32();
                    switch (networkState)
                    {
                        // The remote side found this console's version too old; leaving here and
                        // returning skips any remaining packets for this gamer.
                        case NetworkState.endSession:
                            LeaveSession();
                            NetworkMessage = "You need to upgrade to the new version";
                            return;
                        case NetworkState.version:
                            {
                                System.Diagnostics.Trace.WriteLine("Version info received from " + remoteGamer.Gamertag);
                                // Read as Int16 and compared with Main.Version; if it is lower,
                                // the remote gamer gets endSession and the loop moves on to the
                                // next packet without sending scores.
                                int VersionNumber = packetReader.ReadInt16();
                                Message = "Version number received from " + remoteGamer.Gamertag;
                                if (VersionNumber < Main.Version)
                                {
                                    Message = "You are on Version: " + Main.Version + " and " + remoteGamer.Gamertag + " is on " + VersionNumber;
                                    System.Diagnostics.Trace.WriteLine("ERROR - Gamer trying to join is on the incorrect version");

                                    packetWriter.Write((int)NetworkState.endSession);
                                    gamer.SendData(packetWriter, SendDataOptions.Reliable, remoteGamer);
                                    continue;
                                }

                                System.Diagnostics.Trace.WriteLine("Request the sending of all scores from " + remoteGamer.Gamertag);


                                // Sends each non-zero local top score to the joiner as its own
                                // sendScores packet; for example top scores 500, 0 and 120 produce
                                // two packets.
                                for (int i = 0; i < Main.sessionMenu.TopScores.TopScores.Length; i++)
                                {
                                    if (Main.sessionMenu.TopScores.TopScores[i].TopScore > 0)
                                    {
                                        packetWriter.Write((int)NetworkState.sendScores);
                                        packetWriter.Write(Main.sessionMenu.TopScores.TopScores[i].GamerTag);
                                        packetWriter.Write(Main.sessionMenu.TopScores.TopScores[i].TopScore);

                                        // Sent through Main.live.PacketWriter after writing into
                                        // packetWriter, so the scores go out only when both name
                                        // the same writer.
                                        gamer.SendData(Main.live.PacketWriter, SendDataOptions.Reliable, remoteGamer);
                                    }
                                }

                                System.Diagnostics.Trace.WriteLine("Sent Request");

                                // Asks the joiner to send back its own top scores, so both sides
                                // end up with both lists.
                                packetWriter.Write((int)NetworkState.requestAllScores);
                                gamer.SendData(Main.live.PacketWriter, SendDataOptions.Reliable, remoteGamer);
                                // Also sends this local gamer's current score when it carries a
                                // LivePlayer tag.
                                if (gamer.Tag is LivePlayer)
                                {
                                    System.Diagnostics.Trace.WriteLine("TAG");
                                    packetWriter.Write((int)NetworkState.sendScore);
                                    packetWriter.Write((gamer.Tag as LivePlayer).Gamer);
                                    packetWriter.Write((gamer.Tag as LivePlayer).Score);
                                    Message = "Sent the score: " + (gamer.Tag as LivePlayer).Gamer;
                                    gamer.SendData(Main.live.PacketWriter, SendDataOptions.Reliable, remoteGamer);
                                }

                                System.Diagnostics.Trace.WriteLine("Sent Scores");
                            }
                            break;
                        case NetworkState.requestAllScores:
                            {
                                // Answers with every non-zero top score, sent to all gamers in the
                                // session since SendData is given no recipient.
                                for (int i = 0; i < Main.sessionMenu.TopScores.TopScores.Length; i++)
                                {
                                    if (Main.sessionMenu.TopScores.TopScores[i].TopScore > 0)
                                    {
                                        packetWriter.Write((int)NetworkState.sendScores);
                                        packetWriter.Write(Main.sessionMenu.TopScores.TopScores[i].GamerTag);
                                        packetWriter.Write(Main.sessionMenu.TopScores.TopScores[i].TopScore);

                                        gamer.SendData(Main.live.PacketWriter, SendDataOptions.Reliable);
                                    }
                                }

                                // In a session marked as the master session (property 0 equals 1),
                                // a request from the master host means the scores are now synced,
                                // so this console leaves and searches for an ordinary session.
                                if (networkSession.SessionProperties[0] == 1)
                                {
                                    if (GamerDeveloperTag == remoteGamer.Gamertag)
                                    {
                                        // Pumps the session once more before leaving, so the score
                                        // packets just queued can go out first.
                                        networkSession.Update();
                                        LeaveSession();
                                        HasSynchedWithDeveloper = true;
                                        Message = "Disconnected to allow other users to join HostPlayer01";
                                        // With HasSynchedWithDeveloper now true, this call takes
                                        // the branch that searches for sessions whose property 0
                                        // is 0.
                                        LeaderBoardFindSessions(GameHelper.ControllingPlayer.Value);
                                       
                                    }
                                }

                            }
                            break;
                        case NetworkState.sendScores:
                            {
                                Score score = new Score();
                                score.GamerTag = packetReader.ReadString();
                                score.TopScore = packetReader.ReadInt32();
                                // The received score is stamped with the local time of arrival,
                                // not a time sent by the peer.
                                score.Date = DateTime.Now;
                                Main.sessionMenu.UpdateNetworkScore(score);

                            }
                            break;
                        case NetworkState.sendPartyScore:
                            {
                                Score score = new Score();
                                score.GamerTag = packetReader.ReadString();
                                score.TopScore = packetReader.ReadInt32();
                                score.Date = DateTime.Now;
                                Main.sessionMenu.UpdatePartyScore(score);

                            }
                            break;
                        case NetworkState.showPosition:
                            {
                                // A sender without a LivePlayer tag still has its three values
                                // consumed, so the whole packet is read either way.
                                if (remoteGamer.Tag != null)
                                {
                                    LivePlayer l = remoteGamer.Tag as LivePlayer;

                                    // Payload order is height, attempts, max height, and senders
                                    // must write the three Int32 values in that order.
                                    l.Height = packetReader.ReadInt32();
                                    l.Attempts = packetReader.ReadInt32();
                                    l.MaxHeight = packetReader.ReadInt32();
                                }
                                else
                                {
                                    packetReader.ReadInt32();
                                    packetReader.ReadInt32();
                                    packetReader.ReadInt32();
                                    System.Diagnostics.Trace.WriteLine("Tag is null for " + remoteGamer.Gamertag);

                                }
                            }
                            break;
                        case NetworkState.sendStar:
                            {
                                // A sender without a LivePlayer tag is skipped and its payload
                                // left unread; the next ReceiveData refills the reader anyway.
                                LivePlayer l = remoteGamer.Tag as LivePlayer;
                                if (l == null) break;
                                l.Stars = packetReader.ReadInt32();

                            }
                            break;
                        case NetworkState.sendScore:
                            {
                                string gamertag = packetReader.ReadString();
                                int score = packetReader.ReadInt32();
                                // Applies the score to every gamer whose tag carries that
                                // gamertag, not only to the sender, so a gamer can report another
                                // gamer's score.
                                foreach (NetworkGamer nGamer in networkSession.AllGamers)
                                {
                                    LivePlayer p = nGamer.Tag as LivePlayer;
                                    if (p != null && p.Gamer == gamertag)
                                    {
                                        p.Score = score;
                                    }
                                }

                            }
                            break;
                        case NetworkState.sentTotalHeight:
                            {
                                LivePlayer l = remoteGamer.Tag as LivePlayer;
                                if (l == null) break;
                                // Payload order is total height then max height.
                                l.TotalHeight = packetReader.ReadInt32();
                                l.MaxHeight = packetReader.ReadInt32();

                            }
                            break;
                        case NetworkState.avatarDescription:
                            {
                                LivePlayer p = remoteGamer.Tag as LivePlayer;

                                if (p == null) break;
                                // Reads exactly 1021 bytes, so the sender must write a payload of
                                // that length.
                                p.AvatarDescription = packetReader.ReadBytes(1021);
                            }
                            break;
                        case NetworkState.reset:
                            {
                                LivePlayer l = remoteGamer.Tag as LivePlayer;
                                if (l == null) break;
                                // The five values are read in the order attempts, max height,
                                // stars, height, total height, matching what a sender writes.
                                l.Attempts = packetReader.ReadInt32();
                                l.MaxHeight = packetReader.ReadInt32();
                                l.Stars = packetReader.ReadInt32();
                                l.Height = packetReader.ReadInt32();
                                l.TotalHeight = packetReader.ReadInt32();

                            }
                            break;

                    }
                }
            }
        }
        /// <summary>
        /// Draws the component.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
        /// <summary>
        /// Event handler for when any player presses the A button when the
        /// CreateSessionMenuEntry is highlighted.
        /// </summary>
        public void CreateSession(PlayerIndex playerIndex, NetworkSessionType type)
        {
            try
            {
                // ChooseGamers throws GamerPrivilegeException when no gamer is signed in at
                // playerIndex; the catch below turns that into a console log and no session is
                // created.
                IEnumerable<SignedInGamer> gamers = ChooseGamers(type, playerIndex);
                NetworkSessionProperties props = new NetworkSessionProperties();
                // The master host's session gets property 0 set to 1 so LeaderBoardFindSessions
                // can search for it; everyone else hosts with 0. Property 1 is -1 in both cases.
                if (Gamer.SignedInGamers[playerIndex].Gamertag == GamerDeveloperTag)
                {
                    props[0] = 1;
                    props[1] = -1;
                    Message = "Setting up Master LIVE session as HostPlayer01";
                }
                else
                {
                    props[0] = 0;
                    props[1] = -1;
                    Message = "Setting up LIVE session...";
                }

                // Creation is asynchronous; the session only becomes usable in
                // CreateSessionOperationCompleted once the ThreadSession raises
                // OperationCompleted.
                IAsyncResult result =
                NetworkSession.BeginCreate(type,
                                            gamers, maxGamers, 0,
                                            props,
                                            null, null);
                ThreadSession thread = new ThreadSession(result);
                thread.OperationCompleted +=
                               new EventHandler<OperationCompletedEventArgs>(
                                   CreateSessionOperationCompleted);
                threads.Add(thread);
                System.Diagnostics.Trace.WriteLine("Initializing to HOST a session");
            }
            catch (Exception e)
            {
                Console.WriteLine("CreateSessionMenuEntrySelected: " + e);
            }
        }

        #region Network Operation Completed
        /// <summary>
        /// Event handler for when our asynchronous create session operation
        /// completes.
        /// </summary>
        void CreateSessionOperationCompleted(object sender,
                                             OperationCompletedEventArgs e)
        {
            try
            {
                // EndCreate throws if creation failed; the catch then disposes any session that
                // was assigned and clears it.
                networkSession = NetworkSession.EndCreate(e.AsyncResult);
                // Unlike CreateGameSessionOperationCompleted, this session lets gamers join while
                // a game is running and does not hook HostChanged.
                networkSession.AllowJoinInProgress = true;
                networkSession.AllowHostMigration = true;
                // Hook session events.
                networkSession.GamerJoined += GamerJoined;
                networkSession.GamerLeft += GamerLeft;
                networkSession.SessionEnded += NetworkSessionEnded;

                Message = "HOSTING - Ready";
                System.Diagnostics.Trace.WriteLine("Hosting a Session");
            }
            catch (Exception ex)
            {
                if (networkSession != null)
                {
                    networkSession.Dispose();
                    networkSession = null;
                }
                System.Diagnostics.Trace.WriteLine("CreateSessionOperationCompleted: " + ex);
            }
            // Set after both the success and failure paths so code polling hasSynchedCompleted
            // stops waiting either way.
            hasSynchedCompleted = true;
        }

        /// <summary>
        /// Completion handler for a game-session create: join in progress is off and HostChanged is
        /// hooked, and unlike CreateSessionOperationCompleted it leaves hasSynchedCompleted
        /// unchanged.
        /// </summary>
        public void CreateGameSessionOperationCompleted(object sender,
                                            OperationCompletedEventArgs e)
        {
            try
            {
                networkSession = NetworkSession.EndCreate(e.AsyncResult);
                networkSession.AllowJoinInProgress = false;
                networkSession.AllowHostMigration = true;
                // Hook session events.
                networkSession.GamerJoined += GamerJoined;
                networkSession.GamerLeft += GamerLeft;
                networkSession.SessionEnded += NetworkSessionEnded;
                networkSession.HostChanged += new EventHandler<HostChangedEventArgs>(networkSession_HostChanged);

                Message = "Complete";
                System.Diagnostics.Trace.WriteLine("Hosting a Game Session");
            }
            catch (Exception ex)
            {
                if (networkSession != null)
                {
                    networkSession.Dispose();
                    networkSession = null;
                }
                System.Diagnostics.Trace.WriteLine("CreateSessionOperationCompleted: " + ex);
            }
            
        }

        public void networkSession_HostChanged(object sender, HostChangedEventArgs e)
        {
            // Announces the host change only under the same session property 0 check used for join
            // and leave notices.
            if (networkSession.SessionProperties[0] > 1 && networkSession.SessionProperties[0] != null)
            {
                NetworkMessage = e.NewHost + " is the new host as " + e.OldHost + " has left";
            }
        }

        /// <summary>
        /// Goes through the component's Dispose, which, through the Dispose(bool) override,
        /// disposes the session and sets networkSession to null.
        /// </summary>
        public void LeaveSession()
        {
            Dispose();
            
            System.Diagnostics.Trace.WriteLine("Disposing");
        }
        #endregion
        /// <summary>
        /// Disposes the NetworkSession when the background screen exits.
        /// This will automatically kick everyone out of the session.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only a managed dispose with a live session does anything; the base Dispose(bool) is
            // not called from this override.
            if ((disposing) && (networkSession != null))
            {
                networkSession.Dispose();
                networkSession = null;
            }
        }

        public void InviteAccepted(Game game, InviteAcceptedEventArgs e)
        {
            // Keeps the invite arguments and raises isInviteAccepted before joining; AcceptInvite
            // sets the flag again.
            inviteArgs = e;
            isInviteAccepted = true;
            AcceptInvite(game, e);
        }

        public LIVE FindSessionComponent(Game game)
        {
            // Returns the first LIVE among the game's components, or null when there is none.
            return game.Components.OfType<LIVE>().FirstOrDefault();
        }

        public void AcceptInvite(Game game, InviteAcceptedEventArgs e)
        {
            
            isInviteAccepted = true;
            // The storage device prompt is started before the current session is dropped and the
            // invited join begins.
            GameHelper.StorageDeviceManager.PromptForDevice();
            if (networkSession != null)
            {
                // The current session is left first so the invited session can replace it.
                LeaveSession();
            }
			try
			{
                // Chosen as a PlayerMatch, so the accepting gamer must be signed in at
                // e.Gamer.PlayerIndex; otherwise ChooseGamers throws and the catch only traces it.
                IEnumerable<SignedInGamer> gamers = ChooseGamers(NetworkSessionType.PlayerMatch, e.Gamer.PlayerIndex);
                // The accepting gamer becomes the controlling player, which later find and create
                // calls read through ControllingPlayer.Value.
                GameHelper.ControllingPlayer = e.Gamer.PlayerIndex;


                IAsyncResult result = NetworkSession.BeginJoinInvited(gamers, null, null);
                ThreadSession thread = new ThreadSession(result);
                thread.OperationCompleted += new EventHandler<OperationCompletedEventArgs>(JoinInvitedOperationCompleted);
                threads.Add(thread);
            }
			catch (Exception ex)
			{
                Trace.WriteLine("Error: " + ex);
			}
        }

        private void JoinInvitedOperationCompleted(object sender,
                                              OperationCompletedEventArgs e)
        {
            try
            {
                networkSession = NetworkSession.EndJoinInvited(e.AsyncResult);

                // Joining through an invite always switches the game mode to BestOfFive.
                Main.GameMode = GameMode.BestOfFive;

                // Hook session events.
                networkSession.GamerJoined += GamerJoined;
                networkSession.GamerLeft += GamerLeft;
                networkSession.SessionEnded += NetworkSessionEnded;
                networkSession.HostChanged += new EventHandler<HostChangedEventArgs>(networkSession_HostChanged);

                // Only the first non-guest local gamer sends the version packet; in
                // JoinSessionOperationCompleted every local gamer sends one.
                foreach (LocalNetworkGamer gamer in
                                        networkSession.LocalGamers)
                {
                    if (gamer != null)
                    {
                        if (!gamer.IsGuest)
                        {
                            packetWriter.Write((int)NetworkState.version);
                            packetWriter.Write(Main.Version);
                            gamer.SendData(packetWriter, SendDataOptions.Reliable);
                            System.Diagnostics.Trace.WriteLine("Notify HOST that invite has been accepted");
                            break;
                        }
                    }
                }


                // Pumps the session and drains packets right away so replies that have already
                // arrived are handled before the next frame.
                networkSession.Update();

                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    ReadIncomingPackets(gamer);

                }
                // Set through Main.live rather than this instance, and only on success, because
                // the assignment sits inside the try.
                Main.live.hasSynchedCompleted = true;
                
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Error: " + ex);
            }
        }


        /// <summary>
        /// Event handler for when any player presses the A button when the
        /// FindSessionsMenuEntry is highlighted.
        /// </summary>
        public void LeaderBoardFindSessions(PlayerIndex playerIndex)
        {
            try
            {
                // The master host does not search: it creates the session that other consoles look
                // for.
                if (Gamer.SignedInGamers[playerIndex].Gamertag == GamerDeveloperTag)
                {

                    CreateSession(GameHelper.ControllingPlayer.Value, NetworkSessionType);
                }
                else
                {
                    // Before syncing, the search targets sessions whose property 0 is 1, which
                    // only the master host creates; after syncing it targets ordinary sessions
                    // with property 0 equal to 0.
                    if (!HasSynchedWithDeveloper)
                    {
                        NetworkSessionProperties props = new NetworkSessionProperties();

                        props[0] = 1;
                        props[1] = -1;

                        Message = "Finding session hosted by HostPlayer01";

                        // Any current session is dropped before the search, so the console is out
                        // of sessions while the find runs.
                        if (networkSession != null)
                        {
                            LeaveSession();
                        }

                        IEnumerable<SignedInGamer> gamers = ChooseGamers(NetworkSessionType, playerIndex);
                        IAsyncResult result = NetworkSession.BeginFind(NetworkSessionType,
                                                    gamers, props, null, null);
                        ThreadSession thread = new ThreadSession(result);
                        thread.OperationCompleted +=
                                       new EventHandler<OperationCompletedEventArgs>(
                                           LeaderBoardFindSessionsOperationCompleted);
                        threads.Add(thread);

                    }
                    else
                    {
                        NetworkSessionProperties props = new NetworkSessionProperties();

                        props[0] = 0;
                        props[1] = -1;

                        // This branch uses ControllingPlayer.Value instead of the playerIndex
                        // argument to pick the gamer.
                        IEnumerable<SignedInGamer> gamers = ChooseGamers(NetworkSessionType, GameHelper.ControllingPlayer.Value);
                        IAsyncResult result = NetworkSession.BeginFind(NetworkSessionType,
                                                    gamers, props, null, null);
                        ThreadSession thread = new ThreadSession(result);
                        thread.OperationCompleted +=
                                       new EventHandler<OperationCompletedEventArgs>(
                                           LeaderBoardFindSessionsNonDevOperationCompleted);
                        threads.Add(thread);

                        Message = "Searching for any session (Except HostPlayer01)";
                    }
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("FindSessionsMenuEntrySelected: " + e);
            }
        }

        /// <summary>
        /// Event handler for when our asynchronous find session operation
        /// completes.
        /// </summary>
        void LeaderBoardFindSessionsOperationCompleted(object sender,
                                                  OperationCompletedEventArgs e)
        {
            try
            {
                // An empty result falls back to a search for ordinary sessions; otherwise the
                // first session hosted by the master gamertag is joined.
                availableSessions = NetworkSession.EndFind(e.AsyncResult);

                if (availableSessions.Count == 0)
                {
                    Message = "Unable to find HostPlayer01 session";
                    // The empty collection is disposed before availableSessions is replaced by the
                    // next find's result.
                    availableSessions.Dispose();

                    NetworkSessionProperties props = new NetworkSessionProperties();

                    props[0] = 0;
                    props[1] = -1;
                    IEnumerable<SignedInGamer> gamers = ChooseGamers(NetworkSessionType, GameHelper.ControllingPlayer.Value);
                    IAsyncResult result = NetworkSession.BeginFind(NetworkSessionType,
                                                gamers, props, null, null);
                    ThreadSession thread = new ThreadSession(result);
                    thread.OperationCompleted +=
                                   new EventHandler<OperationCompletedEventArgs>(
                                       LeaderBoardFindSessionsNonDevOperationCompleted);
                    threads.Add(thread);
                    Message = "Searching for any session (Except HostPlayer01)";

                }
                else
                {
                    Message = "Found sessions, double checking that its HostPlayer01";
                    foreach (AvailableNetworkSession session in availableSessions)
                    {
                        try
                        {
                            // Sessions from other hosts are skipped; if none matches, the loop
                            // ends and no further step is started.
                            if (session.HostGamertag == GamerDeveloperTag)
                            {

                                Message = "Joining session: " + session.HostGamertag;
                                IAsyncResult result =
                                    NetworkSession.BeginJoin(session,
                                                             null, null);

                                ThreadSession thread = new ThreadSession(result);

                                thread.OperationCompleted +=
                                    new EventHandler<OperationCompletedEventArgs>(
                                        JoinSessionOperationCompleted);

                                threads.Add(thread);
                                // Only one join is started; the break sits inside the try, so the
                                // loop moves on to the next session only when BeginJoin throws.
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Trace.WriteLine("Error " + ex);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex);
            }
        }

        void LeaderBoardFindSessionsNonDevOperationCompleted(object sender,
                                                OperationCompletedEventArgs e)
        {
            try
            {
                // No sessions leads to hosting a new one, with property 0 set to 0 unless the
                // local gamer is the master host; otherwise the first joinable session is joined.
                availableSessions = NetworkSession.EndFind(e.AsyncResult);

                if (availableSessions.Count == 0)
                {
                    Message = "No sessions found, attempting to create a session";
                    availableSessions.Dispose();
                    CreateSession(GameHelper.ControllingPlayer.Value, NetworkSessionType);

                }
                else
                {
                    Message = "Joining session (not HostPlayer01)";
                    // The first session for which BeginJoin does not throw is joined; the break
                    // inside the try ends the loop after that.
                    foreach (AvailableNetworkSession session in availableSessions)
                    {
                        try
                        {
                            Message = "Joining session: " + session.HostGamertag;
                            IAsyncResult result =
                                NetworkSession.BeginJoin(session,
                                                         null, null);

                            ThreadSession thread = new ThreadSession(result);

                            thread.OperationCompleted +=
                                new EventHandler<OperationCompletedEventArgs>(
                                    JoinSessionOperationCompleted);

                            threads.Add(thread);
                            break;
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Trace.WriteLine("Error " + ex);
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
        /// Event handler for when any player presses the A button when the
        /// FindSessionsMenuEntry is highlighted.
        /// </summary>
        public void FindSessions(PlayerIndex playerIndex)
        {
            try
            {
                // Unlike LeaderBoardFindSessions, this search passes null session properties, so
                // sessions are not filtered by property.
                Message = "Finding session";

                if (networkSession != null)
                {
                    LeaveSession();
                }


                IEnumerable<SignedInGamer> gamers = ChooseGamers(NetworkSessionType, playerIndex);
                IAsyncResult result = NetworkSession.BeginFind(NetworkSessionType,
                                            gamers, null, null, null);
                ThreadSession thread = new ThreadSession(result);
                thread.OperationCompleted +=
                               new EventHandler<OperationCompletedEventArgs>(
                                   FindSessionsOperationCompleted);
                threads.Add(thread);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("FindSessionsMenuEntrySelected: " + e);
            }
        }


        /// <summary>
        /// Event handler for when our asynchronous find session operation
        /// completes.
        /// </summary>
        void FindSessionsOperationCompleted(object sender,
                                                  OperationCompletedEventArgs e)
        {
            try
            {
                // Same flow as the non-master leaderboard search: host a new session when nothing
                // is found, else join the first session whose BeginJoin succeeds.
                availableSessions = NetworkSession.EndFind(e.AsyncResult);

                if (availableSessions.Count == 0)
                {
                    Message = "No session found, attempting to create a session";
                    availableSessions.Dispose();
                    CreateSession(GameHelper.ControllingPlayer.Value, NetworkSessionType);
                }
                else
                {
                    Message = "Joining session";
                    foreach (AvailableNetworkSession session in availableSessions)
                    {
                        try
                        {
                            Message = "Joining session - " + session.HostGamertag;
                            IAsyncResult result =
                                NetworkSession.BeginJoin(session,
                                                         null, null);

                            ThreadSession thread = new ThreadSession(result);

                            thread.OperationCompleted +=
                                new EventHandler<OperationCompletedEventArgs>(
                                    JoinSessionOperationCompleted);

                            threads.Add(thread);
                            break;
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Trace.WriteLine("Error " + ex);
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
        /// Event handler for when our asynchronous join session operation
        /// completes.
        /// </summary>
        void JoinSessionOperationCompleted(object sender,
                                           OperationCompletedEventArgs e)
        {
            try
            {
                // On a successful join every local gamer sends its version, which makes the host
                // run the version check and score exchange in ReadIncomingPackets.
                networkSession = NetworkSession.EndJoin(e.AsyncResult);

                Message = "Joined";
               
                foreach (LocalNetworkGamer gamer in
                             networkSession.LocalGamers)
                {
                    if (gamer != null)
                    {

                        packetWriter.Write((int)NetworkState.version);
                        packetWriter.Write(Main.Version);
                        gamer.SendData(packetWriter, SendDataOptions.Reliable);
                        System.Diagnostics.Trace.WriteLine("Sending Gamers Game Version number to the server");
                    }
                }

                // Packets are read before the Update call below, so only data already received is
                // handled here; the rest is picked up by later Update frames.
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    ReadIncomingPackets(gamer);
                }
                networkSession.Update();

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex);
            }

            // Runs after the try on both success and failure, so the collection that was found is
            // always disposed once the join attempt completes.
            availableSessions.Dispose();
            hasSynchedCompleted = true;
        }

        /// <summary>
        /// Picks a set of players for the new session.
        /// </summary>
        public IEnumerable<SignedInGamer> ChooseGamers(NetworkSessionType sessionType, PlayerIndex playerIndex)
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>();

            // Host is the gamer signed in at playerIndex; SignedInGamers returns null for an empty
            // slot, which is turned into GamerPrivilegeException.
            SignedInGamer host = SignedInGamer.SignedInGamers[playerIndex];

            if (host == null)
            {
                throw new GamerPrivilegeException();
            }

            gamers.Add(host);

            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                // With maxLocalGamers at 1 the count is already 1 after adding the host, so the
                // loop exits on its first pass and the list holds only the host.
                if (gamers.Count >= maxLocalGamers)
                {
                    break;
                }

                if (gamer != host)
                {
                    // For PlayerMatch sessions extra gamers must be signed in to LIVE with
                    // online-session privilege; other session types accept any signed-in gamer.
                    if (sessionType != NetworkSessionType.PlayerMatch ||
                        (gamer.IsSignedInToLive && gamer.Privileges.AllowOnlineSessions))
                    {
                        // When the host is a guest, the first non-guest is moved to the front so a
                        // non-guest leads the list.
                        if (host.IsGuest && !gamer.IsGuest && gamers[0] == host)
                        {
                            gamers.Insert(0, gamer);
                        }
                        else
                        {
                            gamers.Add(gamer);
                        }
                    }
                }
            }

            return gamers;
        }
    }
}
