// Small working replacement for XNA's Microsoft.Xna.Framework.Net (loopback only): gamers in a session and their packets.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkGamer : Gamer
    {
        internal NetworkSession Session;
        internal int Id;
        internal Link Owner;
        internal bool Ready;

        internal NetworkGamer(NetworkSession session, int id, string gamertag, bool isGuest)
        {
            Session = session;
            Id = id;
            Gamertag = gamertag;
            IsGuest = isGuest;
        }

        public bool IsGuest { get; private set; }
        public bool IsLocal { get { return this is LocalNetworkGamer; } }
        public bool IsHost { get { return Id == 0; } }
        public bool IsReady { get { return Ready; } }
        /// <summary>
        /// Voice is not modelled here: these three are always false, whatever XNA would report.
        /// </summary>
        public bool HasVoice { get { return false; } }
        public bool IsTalking { get { return false; } }
        public bool IsMutedByLocalUser { get { return false; } }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        internal Queue<Tuple<NetworkGamer, byte[]>> Inbox = new Queue<Tuple<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, int id, string gamertag, bool isGuest)
            : base(session, id, gamertag, isGuest) { }

        public new bool IsReady
        {
            get { return Ready; }
            set { Session.SetReady(null, Id, value); }
        }

        public bool IsDataAvailable { get { return Inbox.Count > 0; } }

        /// <summary>
        /// The options are ignored here; each packet is queued locally or sent over TCP, so it
        /// arrives reliably and in order whatever was asked.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            Session.Route(null, Id, -1, data.Take());
        }

        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            Session.Route(null, Id, recipient.Id, data.Take());
        }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            Tuple<NetworkGamer, byte[]> packet = Inbox.Dequeue();
            sender = packet.Item1;
            data.Load(packet.Item2);
            return packet.Item2.Length;
        }
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        internal byte[] Take()
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] bytes = stream.ToArray();
            stream.SetLength(0);
            return bytes;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        internal void Load(byte[] bytes)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0;
        }
    }
}
