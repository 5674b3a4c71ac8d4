// Stands in for XNA 3.1's NetworkSession (Microsoft.Xna.Framework.Net). Not Microsoft's code.
// Every game in a session, the host's own included, is a member connected to the SessionHost; what
// the host relays waits in a queue until Update applies it and raises the events on the game thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkSession : IDisposable
    {
        // The sessions of this game, and the port of the session whose invite it accepted.
        static readonly List<NetworkSession> open = new List<NetworkSession>();
        static int invitedPort = -1;

        TcpClient client;
        Stream stream;
        readonly int port, localId;
        SessionHost host;
        int privateGamerSlots, relayOwner;
        volatile bool allowHostMigration;
        // What the relay told of the session (on the receiving thread), for taking it over.
        readonly SortedList<int, SessionHost.Member> roster = new SortedList<int, SessionHost.Member>();
        bool playing;
        // What this game sends while the relay moves, sent on to the new one.
        readonly object sendLock = new object();
        List<byte[]> held;
        readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();

        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        public GamerCollection<NetworkGamer> AllGamers { get; private set; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        public NetworkSessionProperties SessionProperties { get; private set; }
        public NetworkSessionState SessionState { get; private set; }
        public int MaxGamers { get; private set; }
        // Known to every gamer of the session. Without it the session ends when the game that runs the
        // relay goes; with it the remaining games keep the session under a new host (Migrate).
        public bool AllowHostMigration
        {
            get { return allowHostMigration; }
            set { allowHostMigration = value; Send((byte)'A', w => w.Write(value)); }
        }
        public bool IsDisposed { get; private set; }
        public bool IsHost { get { return localGamers[0].IsHost; } }

        public bool IsEveryoneReady
        {
            get { return allGamers.TrueForAll(gamer => gamer.IsReady); }
        }

        NetworkSession(int port, string gamertag, bool asHost, bool invited, SessionHost host)
        {
            this.port = port;
            this.host = host;
            AllGamers = new GamerCollection<NetworkGamer>(allGamers);
            LocalGamers = new GamerCollection<LocalNetworkGamer>(localGamers);
            try
            {
                client = Wire.Open(port);
                stream = client.GetStream();
                Wire.Send(stream, (byte)'J', w => { w.Write(gamertag); w.Write(asHost); w.Write(invited); });
                BinaryReader reader = new BinaryReader(stream);
                byte answer = reader.ReadByte();
                if (answer != 0) { client.Close(); throw new NetworkSessionJoinException((NetworkSessionJoinError)(answer - 1)); }
                localId = reader.ReadInt32();
                MaxGamers = reader.ReadInt32();
                privateGamerSlots = reader.ReadInt32();
                relayOwner = reader.ReadInt32();
                allowHostMigration = reader.ReadBoolean();
                SessionProperties = Wire.ReadProperties(reader);
                LocalNetworkGamer local = new LocalNetworkGamer(this, localId, gamertag);
                localGamers.Add(local);
                allGamers.Add(local);
                new Thread(() => Receive(reader)) { IsBackground = true }.Start();
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is AggregateException)
            {
                if (client != null) client.Close();
                throw new NetworkSessionJoinException(NetworkSessionJoinError.SessionNotFound);
            }
            lock (open) open.Add(this);
        }

        static string FirstGamertag(IEnumerable<SignedInGamer> gamers)
        {
            foreach (SignedInGamer gamer in gamers) return gamer.Gamertag;
            throw new GamerPrivilegeException();
        }

        // A game in the trial may not play online: no session is made, found or joined.
        static void CheckPrivileges()
        {
            if (Guide.IsTrialMode) throw new GamerPrivilegeException();
        }

        #region Create, find and join

        public static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            CheckPrivileges();
            SessionHost host = new SessionHost(maxGamers, privateGamerSlots, sessionProperties ?? new NetworkSessionProperties());
            try { return new NetworkSession(host.Port, FirstGamertag(localGamers), true, false, host); }
            catch (Exception) { host.Stop(); throw; }
        }

        // Asks every port of the range; a session is found when it has a public slot free, is not
        // under way and has every property that the search names.
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            CheckPrivileges();
            string gamertag = FirstGamertag(localGamers);
            return Run(() =>
            {
                List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
                for (int port = Wire.BasePort; port < Wire.BasePort + Wire.PortCount; port++)
                {
                    AvailableNetworkSession session = Wire.Ask(port, (byte)'I', reader =>
                    {
                        if (reader.ReadByte() != 'i') return null;
                        AvailableNetworkSession s = new AvailableNetworkSession(port, gamertag);
                        s.CurrentGamerCount = reader.ReadInt32();
                        s.HostGamertag = reader.ReadString();
                        int maxGamers = reader.ReadInt32(), privateGamerSlots = reader.ReadInt32();
                        bool playing = reader.ReadBoolean();
                        s.SessionProperties = Wire.ReadProperties(reader);
                        bool joinable = !playing && s.CurrentGamerCount > 0 && s.CurrentGamerCount < maxGamers - privateGamerSlots;
                        return joinable && s.SessionProperties.Matches(searchProperties) ? s : null;
                    });
                    if (session != null) found.Add(session);
                }
                return new AvailableNetworkSessionCollection(found);
            }, callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return End<AvailableNetworkSessionCollection>(result);
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            CheckPrivileges();
            return new NetworkSession(availableSession.Port, availableSession.Gamertag, false, false, null);
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            CheckPrivileges();
            return Run(() => Join(availableSession), callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return End<NetworkSession>(result);
        }

        public static IAsyncResult BeginJoinInvited(int maxLocalGamers, AsyncCallback callback, object asyncState)
        {
            CheckPrivileges();
            int port = invitedPort;
            invitedPort = -1;
            string gamertag = FirstGamertag(Gamer.SignedInGamers);
            return Run(() =>
            {
                if (port < 0) throw new NetworkSessionJoinException(NetworkSessionJoinError.SessionNotFound);
                return new NetworkSession(port, gamertag, false, true, null);
            }, callback, asyncState);
        }

        public static NetworkSession EndJoinInvited(IAsyncResult result)
        {
            return End<NetworkSession>(result);
        }

        // The work runs on a worker thread; the callback comes after it, a frame later at the
        // earliest, so never before the Begin call has returned to the game.
        static IAsyncResult Run<T>(Func<T> work, AsyncCallback callback, object asyncState)
        {
            Task<T> task = new Task<T>(state => work(), asyncState);
            if (callback != null) task.ContinueWith(t => { Thread.Sleep(17); callback(t); });
            task.Start();
            return task;
        }

        static T End<T>(IAsyncResult result)
        {
            return ((Task<T>)result).GetAwaiter().GetResult();
        }

        #endregion

        #region Invites

        /// <summary>Guide.ShowGameInvite: offers the session this game is in to another game on this machine.</summary>
        internal static void SendInvite()
        {
            NetworkSession session;
            lock (open) session = open.Count > 0 ? open[open.Count - 1] : null;
            if (session != null) session.Send((byte)'N', null);
        }

        /// <summary>
        /// Accepts a waiting invite from another game on this machine (the start's typed line
        /// "invite", or a test): raises InviteAccepted, and BeginJoinInvited then joins that session.
        /// A game in the trial may not play online, so it takes no invite.
        /// </summary>
        public static bool AcceptInvite()
        {
            if (Guide.IsTrialMode) return false;
            for (int port = Wire.BasePort; port < Wire.BasePort + Wire.PortCount; port++)
            {
                lock (open) if (open.Exists(session => session.port == port)) continue;
                string claimed = Wire.Ask(port, (byte)'V', reader => reader.ReadByte() == 'v' && reader.ReadBoolean() ? "claimed" : null);
                if (claimed == null) continue;
                invitedPort = port;
                if (InviteAccepted != null) InviteAccepted(null, new InviteAcceptedEventArgs());
                return true;
            }
            return false;
        }

        /// <summary>Ends every session of this game, as quitting the game does.</summary>
        internal static void DisposeAll()
        {
            NetworkSession[] sessions;
            lock (open) sessions = open.ToArray();
            foreach (NetworkSession session in sessions)
            {
                session.Dispose();
                // The relay goes with this game; with migration allowed the other games take it over.
                if (session.host != null) session.host.Stop();
            }
        }

        #endregion

        #region Update and messages

        public void Update()
        {
            if (IsDisposed) throw new ObjectDisposedException("NetworkSession");
            Action action;
            while (!IsDisposed && pending.TryDequeue(out action)) action();
        }

        public void StartGame()
        {
            Send((byte)'S', null);
        }

        internal void Send(byte type, Action<BinaryWriter> body)
        {
            if (IsDisposed) throw new ObjectDisposedException("NetworkSession");
            byte[] message = Wire.Pack(type, body);
            lock (sendLock)
            {
                if (held != null) { held.Add(message); return; }
                // A lost host shows itself in Update as the end of the session, or as its migration.
                try { stream.Write(message, 0, message.Length); }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        NetworkGamer FindGamer(int id)
        {
            return allGamers.Find(gamer => gamer.Id == id);
        }

        void Receive(BinaryReader reader)
        {
            try
            {
                while (true)
                {
                    switch ((char)reader.ReadByte())
                    {
                        case 'j':
                        {
                            int id = reader.ReadInt32();
                            string gamertag = reader.ReadString();
                            bool ready = reader.ReadBoolean();
                            roster[id] = new SessionHost.Member { Id = id, Gamertag = gamertag, IsReady = ready };
                            pending.Enqueue(() => AddGamer(id, gamertag, ready));
                            break;
                        }
                        case 'l':
                        {
                            int id = reader.ReadInt32();
                            roster.Remove(id);
                            pending.Enqueue(() => RemoveGamer(id));
                            break;
                        }
                        case 'r':
                        {
                            int id = reader.ReadInt32();
                            bool ready = reader.ReadBoolean();
                            if (roster.ContainsKey(id)) roster[id].IsReady = ready;
                            if (id != localId) pending.Enqueue(() => { NetworkGamer gamer = FindGamer(id); if (gamer != null) gamer.Ready = ready; });
                            break;
                        }
                        case 'a':
                            allowHostMigration = reader.ReadBoolean();
                            break;
                        case 's':
                            playing = true;
                            pending.Enqueue(() =>
                            {
                                SessionState = NetworkSessionState.Playing;
                                if (GameStarted != null) GameStarted(this, new GameStartedEventArgs());
                            });
                            break;
                        case 'd':
                        {
                            int id = reader.ReadInt32();
                            byte[] data = reader.ReadBytes(reader.ReadInt32());
                            pending.Enqueue(() => localGamers[0].Inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(FindGamer(id), data)));
                            break;
                        }
                    }
                }
            }
            catch (Exception) { }
            BinaryReader next = IsDisposed || !allowHostMigration ? null : Migrate();
            if (next != null) { Receive(next); return; }
            pending.Enqueue(() =>
            {
                if (SessionEnded != null) SessionEnded(this, new NetworkSessionEndedEventArgs());
                Dispose();
            });
        }

        // The relay went with its game, and its gamer with it: the first remaining gamer in joining
        // order takes it over on the same port, and every remaining game joins it again as the same
        // gamer, trying each gamer in turn for a second. The reader of the new relay, or null.
        BinaryReader Migrate()
        {
            lock (sendLock) held = new List<byte[]>();
            int gone = relayOwner;
            roster.Remove(gone);
            foreach (SessionHost.Member candidate in new List<SessionHost.Member>(roster.Values))
            {
                if (candidate.Id == localId)
                {
                    try { host = new SessionHost(port, MaxGamers, privateGamerSlots, SessionProperties, localId, playing, true, roster.Values); }
                    catch (SocketException) { }
                }
                BinaryReader reader = Rejoin();
                if (reader == null) continue;
                relayOwner = candidate.Id;
                pending.Enqueue(() => RemoveGamer(gone));
                return reader;
            }
            lock (sendLock) held = null;
            return null;
        }

        BinaryReader Rejoin()
        {
            Stopwatch clock = Stopwatch.StartNew();
            do
            {
                TcpClient next = null;
                try
                {
                    next = Wire.Open(port);
                    Wire.Send(next.GetStream(), (byte)'M', w => { w.Write(localId); w.Write(localGamers[0].Gamertag); });
                    BinaryReader reader = new BinaryReader(next.GetStream());
                    if (reader.ReadByte() == 0)
                    {
                        lock (sendLock)
                        {
                            client.Close();
                            client = next;
                            stream = next.GetStream();
                            foreach (byte[] message in held) stream.Write(message, 0, message.Length);
                            held = null;
                            if (IsDisposed) client.Close();
                        }
                        return reader;
                    }
                }
                catch (Exception) { }
                if (next != null) next.Close();
                Thread.Sleep(50);
            }
            while (clock.ElapsedMilliseconds < 1000);
            return null;
        }

        // AllGamers stays in joining order (the host's ids), the same in every game.
        void AddGamer(int id, string gamertag, bool ready)
        {
            NetworkGamer gamer = FindGamer(id);
            if (gamer == null)
            {
                gamer = new NetworkGamer(this, id, gamertag);
                int index = allGamers.FindIndex(other => other.Id > id);
                allGamers.Insert(index < 0 ? allGamers.Count : index, gamer);
                gamer.Ready = ready;
            }
            if (GamerJoined != null) GamerJoined(this, new GamerJoinedEventArgs(gamer));
        }

        void RemoveGamer(int id)
        {
            NetworkGamer gamer = FindGamer(id);
            if (gamer == null) return;
            allGamers.Remove(gamer);
            if (GamerLeft != null) GamerLeft(this, new GamerLeftEventArgs(gamer));
        }

        #endregion

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            lock (open) open.Remove(this);
            if (host != null && !AllowHostMigration) host.Stop();
            lock (sendLock) client.Close();
        }
    }
}
