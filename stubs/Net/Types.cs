// Small working replacement for XNA's Microsoft.Xna.Framework.Net (loopback only): its types and event arguments.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }

    public enum NetworkSessionState { Lobby, Playing, Ended }

    public enum NetworkSessionEndReason { ClientSignedOut, HostEndedSession, RemovedByHost, Disconnected }

    // Every option arrives reliably and in order (TCP).
    public enum SendDataOptions { Reliable = 1, InOrder, ReliableInOrder }

    public class NetworkSessionProperties
    {
        internal int?[] Values = new int?[8];
        internal Action Changed;

        public int? this[int index]
        {
            get { return Values[index]; }
            set
            {
                Values[index] = value;
                if (Changed != null)
                    Changed();
            }
        }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> list) : base(list) { }
    }

    public class AvailableNetworkSession
    {
        internal int Port;
        internal List<SignedInGamer> LocalGamers;

        internal AvailableNetworkSession(string hostGamertag, int port, List<SignedInGamer> localGamers)
        {
            HostGamertag = hostGamertag;
            Port = port;
            LocalGamers = localGamers;
        }

        public string HostGamertag { get; private set; }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list) : base(list) { }

        /// <summary>
        /// Empty here, while XNA's Dispose releases what the session search holds.
        /// </summary>
        public void Dispose() { }
    }

    public class NetworkSessionJoinException : Exception
    {
        internal NetworkSessionJoinException(string message) : base(message) { }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        internal GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        internal GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GameEndedEventArgs : EventArgs { }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        internal NetworkSessionEndedEventArgs(NetworkSessionEndReason reason) { EndReason = reason; }
        public NetworkSessionEndReason EndReason { get; private set; }
    }

    // No host migration: never raised.
    public class HostChangedEventArgs : EventArgs
    {
        public NetworkGamer NewHost { get; private set; }
        public NetworkGamer OldHost { get; private set; }
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
        internal InviteAcceptedEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }
}
