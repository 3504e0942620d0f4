/*
 * Network tests in which the game talks to Peer, a second session run in the same process. Peer
 * hosts or joins through NetworkSession, sends packets made of an id and its values, and after
 * each Update turns packets from remote gamers into strings such as "sendScores Tester 777" in
 * Got, which the tests search. Pump updates Peer before each game frame for up to 900 frames, so
 * both sides advance together. The tests cover the leaderboard score exchange, a paid LIVE Party
 * stars game through to its podium, and joining by an accepted invite.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRIRIVO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace AvatarRockets.Tests
{
    public class NetTests
    {
        [Fact]
        public void LeaderboardSwapsTopScoresWithTheOtherSide()
        {
            Harness.Play(game =>
            {
                game.ToTitle();
                using Peer dev = Peer.Host("HostPlayer01", 31, 0, 1, -1);
                // Pressing Start on the title makes the game join dev's session, as the version 1
                // packet it sends there shows.
                game.Press(Keys.Enter);
                Assert.True(dev.Pump(game, () => dev.Got.Contains("version 1") && !Harness.Get<bool>(game, "isMainMenu")));
                Main.sessionMenu.TopScores.IsHighScore(new Score("Tester", 700));
                Main.sessionMenu.TopScores.IsHighScore(new Score("Tester", 777)); // a kept score (sends nothing)
                Assert.Equal(777, Main.sessionMenu.TopScores.TopScores.Single(s => s.GamerTag == "Tester").TopScore);
                dev.Send(LIVE.NetworkState.sendScores, "HostPlayer01", 4321);
                dev.Send(LIVE.NetworkState.requestAllScores);
                // The game must answer with its kept 777 and, by the end, be host of a session of
                // its own.
                Assert.True(dev.Pump(game, () => dev.Got.Contains("sendScores Tester 777") && Main.live.NetworkSession?.LocalGamers[0].IsHost == true));
                Assert.Contains(Main.sessionMenu.TopScores.TopScores, s => s.GamerTag == "HostPlayer01" && s.TopScore == 4321);
                Assert.Equal(0, Main.live.NetworkSession.SessionProperties[0]); // left HostPlayer01, hosts its own

                using Peer other = Peer.Join(game, "Other", 0);
                // Other sends the game's own Main.Version, so the versions match; the game then
                // requests all scores and passes on both entries it holds, its own and
                // HostPlayer01's.
                other.Send(LIVE.NetworkState.version, Main.Version);
                Assert.True(other.Pump(game, () => other.Got.Contains("requestAllScores")));
                Assert.Contains("sendScores Tester 777", other.Got);
                Assert.Contains("sendScores HostPlayer01 4321", other.Got);
                other.Send(LIVE.NetworkState.sendScores, "Other", 55);
                // Other's 55 must join the game's list.
                Assert.True(other.Pump(game, () => Main.sessionMenu.TopScores.TopScores.Any(s => s.GamerTag == "Other" && s.TopScore == 55)));
            });
        }

        [Fact]
        public void PaidLivePartyGameEndsWithPointsTwoAndOne()
        {
            // Trial mode is off for this run only; Play turns it back on at the end.
            Guide.IsTrialMode = false;
            Harness.Play(game =>
            {
                game.ToTitle();
                game.Press(Keys.Enter);
                Assert.True(game.Until(() => Main.live.NetworkSession != null && !Harness.Get<bool>(game, "isMainMenu")));
                foreach (Keys key in new[] { Keys.Down, Keys.Left, Keys.Space, Keys.Space }) game.Press(key); // LIVE Party, 54 Stars, Find Game
                // The game's session advertises 3 in property 0 once Find Game runs, and the mode
                // is Stars; other then finds it by those two values.
                Assert.True(game.Until(() => Main.live.NetworkSession?.SessionProperties[0] == 3));
                Assert.Equal(GameMode.Stars, Main.GameMode);

                using Peer other = Peer.Join(game, "Other", 3, (int)GameMode.Stars);
                Assert.True(other.Pump(game, () => Main.live.NetworkSession.AllGamers.Count == 2));
                other.Send(LIVE.NetworkState.version, Main.Version); // as an invited joiner: the host's points come in a packet of their own
                Assert.True(other.Pump(game, () => other.Got.Contains("sendScore Tester 0")));
                // A readies the game's player and the joiner readies itself, after which the
                // session reaches Playing.
                game.Press(Keys.Space);
                other.Session.LocalGamers[0].IsReady = true;
                Assert.True(other.Pump(game, () => other.Session.SessionState == NetworkSessionState.Playing));
                // Other sends a position packet of three ints, the first of which the game records
                // as Height 1500, and 54 stars; the game must then score the round and send both
                // results.
                other.Send(LIVE.NetworkState.showPosition, 1500, 1, 1500);
                other.Send(LIVE.NetworkState.sendStar, 54);
                Assert.True(other.Pump(game, () => other.Got.Contains("sendScore Tester 1") && other.Got.Contains("sendScore Other 2")));

                // After scoring, the session is back in the lobby, and the game has sent at least
                // one position packet of its own.
                Assert.Equal(NetworkSessionState.Lobby, other.Session.SessionState);
                Assert.Contains(other.Got, g => g.StartsWith("showPosition "));
                LivePlayer me = (LivePlayer)Main.live.NetworkSession.LocalGamers[0].Tag, them = (LivePlayer)Main.live.NetworkSession.RemoteGamers[0].Tag;
                // The side that sent 54 stars gets 2 points and the local player 1.
                Assert.Equal((1, 2, 1500, 54), (me.Score, them.Score, them.Height, them.Stars));

                Podium podium = Harness.Get<MenuLiveParty>(Main.menu, "menuLIVEParty").containerLobby.Podium;
                Assert.True(podium.isVisible);
                Assert.True(game.Until(() => !podium.isVisible, 1200)); // its countdown runs out
                // Once the podium hides, its countdown field is expected back at 15.
                Assert.Equal(15, Harness.Get<int>(podium, "iCountDown"));
            });
        }

        [Fact]
        public void AcceptedInviteJoinsTheInvitingSession()
        {
            Harness.Play(game =>
            {
                game.ToTitle();
                using Peer inviter = Peer.Host("Inviter", 8, 7, 2, (int)GameMode.BestOfFive);
                // The game's player one accepts the invite; in its own frames the game joins,
                // sends version 1 and opens the party lobby.
                NetworkSession.AcceptInvite(inviter.Session, Gamer.SignedInGamers[PlayerIndex.One]);
                Assert.True(inviter.Pump(game, () => inviter.Got.Contains("version 1") && Harness.Get<MenuLiveParty>(Main.menu, "menuLIVEParty").containerLobby.isActive));
                Assert.Equal("Inviter", Main.live.NetworkSession.RemoteGamers.Single().Gamertag);
                Assert.Equal("Tester", inviter.Session.RemoteGamers.Single().Gamertag);
                // The mode comes from the inviter's session, which put BestOfFive in its
                // properties.
                Assert.Equal(GameMode.BestOfFive, Main.GameMode);
            });
        }
    }

    // The other side: a session the test drives through the loopback replacement, reading packets as LIVE does.
    sealed class Peer : IDisposable
    {
        /// <summary>
        /// The other side's session, created by Host or Join and disposed with the Peer.
        /// </summary>
        public NetworkSession Session;
        /// <summary>
        /// Packets from remote gamers in the order received, each written by Read as the id's name
        /// followed by its values.
        /// </summary>
        public List<string> Got = new List<string>();

        /// <summary>
        /// SignedInGamers is read while GAMERTAG is still Tester; the new player-two profile takes
        /// the given gamertag, and GAMERTAG goes back to Tester even if that throws.
        /// </summary>
        static SignedInGamer[] Profile(string gamertag)
        {
            _ = Gamer.SignedInGamers;
            Environment.SetEnvironmentVariable("GAMERTAG", gamertag);
            try { return new[] { new SignedInGamer(PlayerIndex.Two) }; }
            finally { Environment.SetEnvironmentVariable("GAMERTAG", "Tester"); }
        }

        /// <summary>
        /// Copies values by position, so Host(…, 0, 3, Stars) sets properties 0, 1 and 2.
        /// </summary>
        static NetworkSessionProperties Properties(int?[] values)
        {
            NetworkSessionProperties properties = new NetworkSessionProperties();
            for (int i = 0; i < values.Length; i++) properties[i] = values[i];
            return properties;
        }

        public static Peer Host(string gamertag, int maxGamers, int privateSlots, params int?[] properties)
        {
            // Begin and EndCreate run back to back, so this returns only once the session exists.
            return new Peer { Session = NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.PlayerMatch, Profile(gamertag), maxGamers, privateSlots, Properties(properties), null, null)) };
        }

        // The game admits the joiner in its own frames.
        public static Peer Join(Main game, string gamertag, params int?[] search)
        {
            using AvailableNetworkSessionCollection found = NetworkSession.EndFind(NetworkSession.BeginFind(NetworkSessionType.PlayerMatch, Profile(gamertag), Properties(search), null, null));
            // Single throws unless exactly one session matches the search values.
            IAsyncResult joining = NetworkSession.BeginJoin(found.Single(), null, null);
            // Until gives the join at most 1200 game frames.
            game.Until(() => joining.IsCompleted);
            return new Peer { Session = NetworkSession.EndJoin(joining) };
        }

        public void Send(params object[] values)
        {
            PacketWriter writer = new PacketWriter();
            foreach (object v in values)
                if (v is string s) writer.Write(s); else if (v is short h) writer.Write(h); else writer.Write(Convert.ToInt32(v));
            // Reliable and in order, so a sendScores sent before requestAllScores arrives first.
            Session.LocalGamers[0].SendData(writer, SendDataOptions.ReliableInOrder);
        }

        // Game frames with this side's session pumped before each.
        public bool Pump(Main game, Func<bool> condition)
        {
            // Update runs inside the condition, so packets are collected before each check,
            // including one before the first frame and one after the last.
            return game.Until(() =>
            {
                Update();
                return condition();
            }, 900);
        }

        public void Update()
        {
            // Session.Update moves the network along before the packets waiting for this side are
            // read.
            Session.Update();
            PacketReader reader = new PacketReader();
            // Drains every waiting packet through one reader; packets sent by a local gamer, this
            // side's own, are skipped.
            while (Session.LocalGamers[0].IsDataAvailable)
            {
                Session.LocalGamers[0].ReceiveData(reader, out NetworkGamer sender);
                if (!sender.IsLocal) Got.Add(Read(reader));
            }
        }

        // One id per packet, as LIVE.ReadIncomingPackets reads it.
        static string Read(BinaryReader r)
        {
            // The first int of each packet is its id; the enum's name begins the string, and ids
            // not listed give the name alone.
            LIVE.NetworkState id = (LIVE.NetworkState)r.ReadInt32();
            switch (id)
            {
                case LIVE.NetworkState.version: return id + " " + r.ReadInt16();
                case LIVE.NetworkState.sendStar: return id + " " + r.ReadInt32();
                case LIVE.NetworkState.sendScores:
                case LIVE.NetworkState.sendScore: return id + " " + r.ReadString() + " " + r.ReadInt32();
                case LIVE.NetworkState.showPosition: return id + " " + r.ReadInt32() + " " + r.ReadInt32() + " " + r.ReadInt32();
                default: return id.ToString();
            }
        }

        public void Dispose()
        {
            // Ends this side's session, which the tests do through using when a test ends.
            Session.Dispose();
        }
    }
}
