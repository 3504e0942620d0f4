// Small working replacement for XNA's Microsoft.Xna.Framework.Net (loopback only): sessions hosted over TCP on 127.0.0.1, found through XNA_SESSIONS_DIR.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkSession : IDisposable
    {
        enum Kind : byte { Join, Welcome, Refused, Joined, Left, Ready, Properties, State, Data, End }

        static int invitePort;
        bool isHost, disposed, allowJoinInProgress;
        int maxGamers, publicSlots, nextId, port;
        TcpListener listener;
        List<Link> links = new List<Link>();
        ConcurrentQueue<Tuple<Link, byte[]>> incoming = new ConcurrentQueue<Tuple<Link, byte[]>>();
        Queue<Action> pending = new Queue<Action>();
        List<NetworkGamer> all = new List<NetworkGamer>(), remote = new List<NetworkGamer>();
        List<LocalNetworkGamer> local = new List<LocalNetworkGamer>();

        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;
        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameEndedEventArgs> GameEnded;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;
        /// <summary>
        /// Never raised here; XNA raises it when host migration hands the session to another gamer.
        /// </summary>
        public event EventHandler<HostChangedEventArgs> HostChanged;

        NetworkSession(NetworkSessionType type)
        {
            SessionType = type;
            SessionProperties = new NetworkSessionProperties();
            SessionProperties.Changed = PropertiesChanged;
            AllGamers = new GamerCollection<NetworkGamer>(all);
            LocalGamers = new GamerCollection<LocalNetworkGamer>(local);
            RemoteGamers = new GamerCollection<NetworkGamer>(remote);
        }

        #region Properties
        public NetworkSessionType SessionType { get; private set; }
        public NetworkSessionState SessionState { get; private set; }
        public NetworkSessionProperties SessionProperties { get; private set; }
        public GamerCollection<NetworkGamer> AllGamers { get; private set; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        public GamerCollection<NetworkGamer> RemoteGamers { get; private set; }
        /// <summary>
        /// Stored but never read here: when the host leaves, its Dispose ends the session for
        /// everyone, whereas XNA with migration allowed would choose a new host.
        /// </summary>
        public bool AllowHostMigration { get; set; }

        public bool AllowJoinInProgress
        {
            get { return allowJoinInProgress; }
            set
            {
                allowJoinInProgress = value;
                Advertise();
            }
        }

        public bool IsEveryoneReady
        {
            get { return all.All(g => g.IsReady); }
        }

        static string Folder
        {
            get { return Environment.GetEnvironmentVariable("XNA_SESSIONS_DIR") ?? Path.Combine(Path.GetTempPath(), "XnaSessions"); }
        }
        #endregion

        #region Create, find, join
        static IAsyncResult Begin<T>(Func<T> work, AsyncCallback callback, object asyncState)
        {
            Task<T> task = Task.Factory.StartNew(state => work(), asyncState);
            if (callback != null)
                task.ContinueWith(t => callback(t));
            return task;
        }

        static T End<T>(IAsyncResult result)
        {
            return ((Task<T>)result).GetAwaiter().GetResult();
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers,
            int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> gamers = localGamers.ToList();
            return Begin(() => Create(sessionType, gamers, maxGamers, privateGamerSlots, sessionProperties), callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return End<NetworkSession>(result);
        }

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> gamers = localGamers.ToList();
            return Begin(() => Find(sessionType, gamers, searchProperties), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return End<AvailableNetworkSessionCollection>(result);
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            return Begin(() => Join(availableSession.Port, availableSession.LocalGamers, false), callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return End<NetworkSession>(result);
        }

        public static IAsyncResult BeginJoinInvited(IEnumerable<SignedInGamer> localGamers, AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> gamers = localGamers.ToList();
            int port = invitePort;
            return Begin(() => Join(port, gamers, true), callback, asyncState);
        }

        public static NetworkSession EndJoinInvited(IAsyncResult result)
        {
            return End<NetworkSession>(result);
        }

        // The invite service is not rebuilt: a test hands the invite over here, as if invitee accepted it.
        internal static void AcceptInvite(NetworkSession inviting, SignedInGamer invitee)
        {
            invitePort = inviting.port;
            if (InviteAccepted != null)
                InviteAccepted(null, new InviteAcceptedEventArgs(invitee));
        }

        static NetworkSession Create(NetworkSessionType type, List<SignedInGamer> gamers, int maxGamers, int privateGamerSlots,
            NetworkSessionProperties properties)
        {
            NetworkSession session = new NetworkSession(type);
            session.isHost = true;
            session.maxGamers = maxGamers;
            session.publicSlots = maxGamers - privateGamerSlots;
            properties.Values.CopyTo(session.SessionProperties.Values, 0);
            foreach (SignedInGamer gamer in gamers)
                session.Add(new LocalNetworkGamer(session, session.nextId++, gamer.Gamertag, gamer.IsGuest));
            // Every session here, even of type Local, opens a TCP listener on a free loopback
            // port; XNA plays a Local session on one machine without any network.
            session.listener = new TcpListener(IPAddress.Loopback, 0);
            session.listener.Start();
            session.port = ((IPEndPoint)session.listener.LocalEndpoint).Port;
            new Thread(session.Accept) { IsBackground = true }.Start();
            session.Advertise();
            return session;
        }

        void Accept()
        {
            try
            {
                while (true)
                    new Link(listener.AcceptTcpClient()).Listen(incoming);
            }
            catch (Exception)
            {
                // the listener stopped
            }
        }

        static AvailableNetworkSessionCollection Find(NetworkSessionType type, List<SignedInGamer> gamers, NetworkSessionProperties search)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            foreach (string file in Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.session") : new string[0])
            {
                string[] line;
                try
                {
                    line = File.ReadAllLines(file);
                }
                catch (IOException)
                {
                    continue;
                }
                NetworkSessionState state = (NetworkSessionState)int.Parse(line[1]);
                bool match = line[0] == ((int)type).ToString() && int.Parse(line[2]) > 0 &&
                    (state == NetworkSessionState.Lobby || (state == NetworkSessionState.Playing && bool.Parse(line[3])));
                for (int i = 0; i < 8; i++)
                    if (search != null && search[i] != null && search[i].ToString() != line[5 + i])
                        match = false;
                // Unlike XNA's search, a listed session here must also accept a TCP connection on
                // its port, so files left by a host that did not end cleanly are skipped.
                if (match && Answers(int.Parse(line[4])))
                    found.Add(new AvailableNetworkSession(line[13], int.Parse(line[4]), gamers));
            }
            return new AvailableNetworkSessionCollection(found);
        }

        static bool Answers(int port)
        {
            try
            {
                new TcpClient("127.0.0.1", port).Dispose();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        static NetworkSession Join(int port, List<SignedInGamer> gamers, bool invited)
        {
            Link link = new Link(new TcpClient("127.0.0.1", port));
            link.Send(Message(Kind.Join, w =>
            {
                w.Write(invited);
                w.Write(gamers.Count);
                foreach (SignedInGamer gamer in gamers)
                {
                    w.Write(gamer.Gamertag);
                    w.Write(gamer.IsGuest);
                }
            }));
            BinaryReader r = new BinaryReader(new MemoryStream(link.Read()));
            if ((Kind)r.ReadByte() == Kind.Refused)
            {
                link.Tcp.Close();
                throw new NetworkSessionJoinException("The session is full or its game has started.");
            }
            NetworkSession session = new NetworkSession((NetworkSessionType)r.ReadInt32());
            session.port = port;
            session.SessionState = (NetworkSessionState)r.ReadInt32();
            ReadProperties(r, session.SessionProperties);
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // the joiner's own gamers come last
                int id = r.ReadInt32();
                string gamertag = r.ReadString();
                bool isGuest = r.ReadBoolean();
                NetworkGamer gamer = i < count - gamers.Count ? new NetworkGamer(session, id, gamertag, isGuest)
                    : new LocalNetworkGamer(session, id, gamertag, isGuest);
                gamer.Ready = r.ReadBoolean();
                session.Add(gamer);
            }
            session.links.Add(link);
            link.Listen(session.incoming);
            return session;
        }
        #endregion

        #region Session
        /// <summary>
        /// Handles what arrived and raises the events on the caller's thread.
        /// </summary>
        public void Update()
        {
            Tuple<Link, byte[]> item;
            while (!disposed && incoming.TryDequeue(out item))
                Handle(item.Item1, item.Item2);
            while (!disposed && pending.Count > 0)
                pending.Dequeue()();
        }

        public void StartGame()
        {
            if (isHost)
                SetState(NetworkSessionState.Playing);
        }

        public void EndGame()
        {
            if (isHost)
                SetState(NetworkSessionState.Lobby);
        }

        public void ResetReady()
        {
            if (isHost)
                foreach (NetworkGamer gamer in all)
                    SetReady(null, gamer.Id, false);
        }

        /// <summary>
        /// Leaves the session; the host's leaving ends it for all.
        /// </summary>
        public void Dispose()
        {
            if (isHost)
            {
                Broadcast(Message(Kind.End, w => { }));
                listener.Stop();
                File.Delete(Path.Combine(Folder, port + ".session"));
            }
            foreach (Link link in links)
                link.Tcp.Close();
            foreach (LocalNetworkGamer gamer in local)
                gamer.Inbox.Clear();
            SessionState = NetworkSessionState.Ended;
            disposed = true;
        }
        #endregion

        #region Messages (every one goes through the host)
        static byte[] Message(Kind kind, Action<BinaryWriter> body)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            w.Write(0);
            w.Write((byte)kind);
            body(w);
            byte[] bytes = stream.ToArray();
            BitConverter.GetBytes(bytes.Length - 4).CopyTo(bytes, 0);
            return bytes;
        }

        void Broadcast(byte[] message)
        {
            foreach (Link link in links)
                link.Send(message);
        }

        void Handle(Link from, byte[] message)
        {
            if (message == null)
            {
                links.Remove(from);
                foreach (NetworkGamer gamer in from.Gamers)
                {
                    Remove(gamer);
                    Broadcast(Message(Kind.Left, w => w.Write(gamer.Id)));
                }
                if (!isHost && SessionState != NetworkSessionState.Ended)
                    EndSession(NetworkSessionEndReason.Disconnected);
                Advertise();
                return;
            }
            BinaryReader r = new BinaryReader(new MemoryStream(message));
            switch ((Kind)r.ReadByte())
            {
                case Kind.Join: Admit(from, r); break;
                case Kind.Joined: Add(new NetworkGamer(this, r.ReadInt32(), r.ReadString(), r.ReadBoolean())); break;
                case Kind.Left: Remove(ById(r.ReadInt32())); break;
                case Kind.Ready: SetReady(from, r.ReadInt32(), r.ReadBoolean()); break;
                case Kind.Properties: ReadProperties(r, SessionProperties); break;
                case Kind.State: SetState((NetworkSessionState)r.ReadInt32()); break;
                case Kind.Data: Route(from, r.ReadInt32(), r.ReadInt32(), r.ReadBytes(r.ReadInt32())); break;
                case Kind.End: EndSession(NetworkSessionEndReason.HostEndedSession); break;
            }
        }

        void Admit(Link from, BinaryReader r)
        {
            bool invited = r.ReadBoolean();
            int count = r.ReadInt32();
            if ((SessionState == NetworkSessionState.Playing && !allowJoinInProgress) || all.Count + count > (invited ? maxGamers : publicSlots))
            {
                from.Send(Message(Kind.Refused, w => { }));
                from.Tcp.Close();
                return;
            }
            for (int i = 0; i < count; i++)
            {
                NetworkGamer gamer = new NetworkGamer(this, nextId++, r.ReadString(), r.ReadBoolean());
                gamer.Owner = from;
                from.Gamers.Add(gamer);
                Broadcast(Message(Kind.Joined, w =>
                {
                    w.Write(gamer.Id);
                    w.Write(gamer.Gamertag);
                    w.Write(gamer.IsGuest);
                }));
                Add(gamer);
            }
            from.Send(Message(Kind.Welcome, w =>
            {
                w.Write((int)SessionType);
                w.Write((int)SessionState);
                WriteProperties(w, SessionProperties);
                w.Write(all.Count);
                foreach (NetworkGamer gamer in all)
                {
                    w.Write(gamer.Id);
                    w.Write(gamer.Gamertag);
                    w.Write(gamer.IsGuest);
                    w.Write(gamer.IsReady);
                }
            }));
            links.Add(from);
            Advertise();
        }

        NetworkGamer ById(int id)
        {
            return all.FirstOrDefault(g => g.Id == id);
        }

        void Add(NetworkGamer gamer)
        {
            all.Add(gamer);
            if (gamer.IsLocal)
                local.Add((LocalNetworkGamer)gamer);
            else
                remote.Add(gamer);
            pending.Enqueue(() => { if (GamerJoined != null) GamerJoined(this, new GamerJoinedEventArgs(gamer)); });
        }

        void Remove(NetworkGamer gamer)
        {
            all.Remove(gamer);
            remote.Remove(gamer);
            pending.Enqueue(() => { if (GamerLeft != null) GamerLeft(this, new GamerLeftEventArgs(gamer)); });
        }

        // The host echoes a ready flag to all, the sender too, so everyone ends up with the host's view.
        internal void SetReady(Link from, int id, bool ready)
        {
            ById(id).Ready = ready;
            if (isHost || from == null)
                Broadcast(Message(Kind.Ready, w =>
                {
                    w.Write(id);
                    w.Write(ready);
                }));
        }

        void SetState(NetworkSessionState state)
        {
            if (state == NetworkSessionState.Lobby && SessionState == NetworkSessionState.Playing)
            {
                foreach (NetworkGamer gamer in all)
                    gamer.Ready = false;
                pending.Enqueue(() => { if (GameEnded != null) GameEnded(this, new GameEndedEventArgs()); });
            }
            SessionState = state;
            if (isHost)
            {
                Broadcast(Message(Kind.State, w => w.Write((int)state)));
                Advertise();
            }
        }

        void EndSession(NetworkSessionEndReason reason)
        {
            SessionState = NetworkSessionState.Ended;
            pending.Enqueue(() => { if (SessionEnded != null) SessionEnded(this, new NetworkSessionEndedEventArgs(reason)); });
        }

        void PropertiesChanged()
        {
            if (isHost)
            {
                Broadcast(Message(Kind.Properties, w => WriteProperties(w, SessionProperties)));
                Advertise();
            }
        }

        static void WriteProperties(BinaryWriter w, NetworkSessionProperties properties)
        {
            foreach (int? value in properties.Values)
            {
                w.Write(value.HasValue);
                if (value.HasValue)
                    w.Write(value.Value);
            }
        }

        static void ReadProperties(BinaryReader r, NetworkSessionProperties properties)
        {
            for (int i = 0; i < 8; i++)
                properties.Values[i] = r.ReadBoolean() ? r.ReadInt32() : (int?)null;
        }

        /// <summary>
        /// Hands a packet to this machine's gamers it is for, then on towards the others:
        /// a client's own packets to the host, the host's to every link but the sender's, or to the recipient's link.
        /// </summary>
        internal void Route(Link from, int fromId, int toId, byte[] data)
        {
            NetworkGamer sender = ById(fromId), recipient = ById(toId);
            foreach (LocalNetworkGamer gamer in local)
                if (toId < 0 || gamer == recipient)
                    gamer.Inbox.Enqueue(Tuple.Create(sender, data));
            if (recipient is LocalNetworkGamer || (!isHost && from != null))
                return;
            byte[] message = Message(Kind.Data, w =>
            {
                w.Write(fromId);
                w.Write(toId);
                w.Write(data.Length);
                w.Write(data);
            });
            foreach (Link link in links)
                if (link != from && (toId < 0 || !isHost || (recipient != null && link == recipient.Owner)))
                    link.Send(message);
        }

        // The advertisement read by Find: one file per hosted session, named after its port.
        void Advertise()
        {
            if (!isHost || disposed)
                return;
            Directory.CreateDirectory(Folder);
            string file = Path.Combine(Folder, port + ".session");
            List<string> lines = new List<string> { ((int)SessionType).ToString(), ((int)SessionState).ToString(),
                Math.Max(0, publicSlots - all.Count).ToString(), allowJoinInProgress.ToString(), port.ToString() };
            for (int i = 0; i < 8; i++)
                lines.Add(SessionProperties[i].ToString());
            lines.Add(local[0].Gamertag);
            // Written beside the real file and then moved over it, so a concurrent Find never
            // reads half of one; XNA publishes sessions through LIVE or System Link instead.
            File.WriteAllLines(file + ".tmp", lines);
            File.Move(file + ".tmp", file, true);
        }
        #endregion
    }

    /// <summary>
    /// One TCP connection: length-prefixed messages, read on a background thread into the session's queue.
    /// </summary>
    class Link
    {
        internal TcpClient Tcp;
        internal List<NetworkGamer> Gamers = new List<NetworkGamer>();
        BinaryReader reader;

        internal Link(TcpClient tcp)
        {
            Tcp = tcp;
            tcp.NoDelay = true;
            reader = new BinaryReader(tcp.GetStream());
        }

        internal byte[] Read()
        {
            int length = reader.ReadInt32();
            byte[] bytes = reader.ReadBytes(length);
            if (bytes.Length < length)
                throw new EndOfStreamException();
            return bytes;
        }

        internal void Send(byte[] message)
        {
            try
            {
                Tcp.GetStream().Write(message, 0, message.Length);
            }
            catch (Exception)
            {
                // a broken link is reported by its reader
            }
        }

        internal void Listen(ConcurrentQueue<Tuple<Link, byte[]>> queue)
        {
            new Thread(() =>
            {
                try
                {
                    while (true)
                        queue.Enqueue(Tuple.Create(this, Read()));
                }
                catch (Exception)
                {
                    queue.Enqueue(Tuple.Create(this, (byte[])null));
                }
            }) { IsBackground = true }.Start();
        }
    }
}
