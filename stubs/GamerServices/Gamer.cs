// Stands in for XNA's gamer profiles (Microsoft.Xna.Framework.GamerServices): one profile signed in on controller one.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        /// <summary>
        /// An empty component here; XNA's component runs the gamer services each frame.
        /// </summary>
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }

    public abstract class Gamer
    {
        protected Gamer()
        {
        }

        public string Gamertag { get; protected set; }

        public object Tag { get; set; }

        public static SignedInGamerCollection SignedInGamers { get; } =
            new SignedInGamerCollection(new[] { new SignedInGamer(PlayerIndex.One) });
    }

    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
            Gamertag = Environment.GetEnvironmentVariable("GAMERTAG") ?? Environment.UserName;
        }

        public PlayerIndex PlayerIndex { get; }

        /// <summary>
        /// Fixed to true here, unlike XNA, which reports the profile's real LIVE sign-in.
        /// </summary>
        public bool IsSignedInToLive => true;

        public bool IsGuest => false;

        public GamerPrivileges Privileges { get; } = new GamerPrivileges();

        public GamerPresence Presence { get; } = new GamerPresence();

        public int PartySize => 1;

        public AvatarDescription Avatar { get; } = AvatarDescription.CreateRandom();

        /// <summary>
        /// Always empty here; XNA lists the profile's friends.
        /// </summary>
        public FriendCollection GetFriends()
        {
            return new FriendCollection();
        }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers) : base(gamers)
        {
        }

        public SignedInGamer this[PlayerIndex index] => this.FirstOrDefault(g => g.PlayerIndex == index);
    }

    public class FriendGamer : Gamer
    {
    }

    public class FriendCollection : ReadOnlyCollection<FriendGamer>
    {
        internal FriendCollection() : base(new FriendGamer[0])
        {
        }
    }

    public enum GamerPresenceMode
    {
        GameOver,
        OnlineVersus,
        Paused,
        Score,
        SinglePlayer
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }

        public int PresenceValue { get; set; }
    }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions => true;
    }

    public class GamerPrivilegeException : Exception
    {
    }
}
