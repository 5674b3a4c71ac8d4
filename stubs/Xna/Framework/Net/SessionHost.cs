// Stands in for the Xbox LIVE side of XNA 3.1's network sessions (Microsoft.Xna.Framework.Net).
// Not Microsoft's code. The game that creates a session runs this host: it listens on the first free
// port of a small range (setting WELBEDOR_NET_PORT and the next ports) at the address of the setting
// WELBEDOR_NET_ADDRESS, keeps the gamer list and relays every message to every gamer, its own included.
// When it goes with its game and the session allows host migration, the first remaining gamer's game
// runs it anew on the same port (NetworkSession.Migrate). Other games find it by asking each port of the
// range. Only sockets are shared, never statics, so two games in one process (each in its own load
// context) meet exactly as two processes do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Microsoft.Xna.Framework.Net
{
    // What goes over the wire: a type byte, then its fields as BinaryWriter writes them.
    // Requests on a fresh connection: 'I' info, 'V' claim an invite, 'J' join, 'M' join again as the
    // same gamer after a migration. A member sends 'R' ready, 'S' start, 'D' data, 'N' invite,
    // 'A' allow host migration; the host sends 'j' joined, 'l' left, 'r' ready, 's' started, 'd' data,
    // 'a' host migration allowed. A closed connection ends the session, unless it migrates.
    internal static class Wire
    {
        public const int PortCount = 16;

        public static IPAddress Address
        {
            get { return IPAddress.Parse(Environment.GetEnvironmentVariable("WELBEDOR_NET_ADDRESS") ?? "127.0.0.1"); }
        }

        public static int BasePort
        {
            get { return int.Parse(Environment.GetEnvironmentVariable("WELBEDOR_NET_PORT") ?? "47710"); }
        }

        public static TcpClient Open(int port)
        {
            TcpClient client = new TcpClient(Address.AddressFamily) { NoDelay = true };
            if (!client.ConnectAsync(Address, port).Wait(1000)) { client.Close(); throw new IOException("no answer"); }
            return client;
        }

        // Asks one port of the range a question; null when nothing (or no game) answers there.
        public static T Ask<T>(int port, byte request, Func<BinaryReader, T> read) where T : class
        {
            try
            {
                using (TcpClient client = Open(port))
                {
                    client.ReceiveTimeout = 1000;
                    Send(client.GetStream(), request, null);
                    return read(new BinaryReader(client.GetStream()));
                }
            }
            catch (Exception) { return null; }
        }

        public static void Send(Stream stream, byte type, Action<BinaryWriter> body)
        {
            byte[] message = Pack(type, body);
            lock (stream) stream.Write(message, 0, message.Length);
        }

        public static byte[] Pack(byte type, Action<BinaryWriter> body)
        {
            MemoryStream message = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(message);
            writer.Write(type);
            if (body != null) body(writer);
            return message.ToArray();
        }

        public static void Write(BinaryWriter writer, NetworkSessionProperties properties)
        {
            for (int i = 0; i < NetworkSessionProperties.Count; i++)
            {
                writer.Write(properties[i].HasValue);
                writer.Write(properties[i] ?? 0);
            }
        }

        public static NetworkSessionProperties ReadProperties(BinaryReader reader)
        {
            NetworkSessionProperties properties = new NetworkSessionProperties();
            for (int i = 0; i < NetworkSessionProperties.Count; i++)
            {
                bool has = reader.ReadBoolean();
                int value = reader.ReadInt32();
                if (has) properties[i] = value;
            }
            return properties;
        }
    }

    internal class SessionHost
    {
        internal class Member
        {
            public int Id;
            public string Gamertag;
            public bool IsReady;
            public TcpClient Client;
        }

        readonly TcpListener listener;
        readonly List<Member> members = new List<Member>();
        readonly int maxGamers, privateGamerSlots;
        readonly NetworkSessionProperties properties;
        int nextId, invites, ownerId;
        bool playing, stopped, allowHostMigration;

        public int Port { get; private set; }

        public SessionHost(int maxGamers, int privateGamerSlots, NetworkSessionProperties properties)
            : this(-1, maxGamers, privateGamerSlots, properties, 0, false, false, new Member[0]) { }

        // Listens on the first free port of the range, or, given a port, takes over a session whose host
        // went with its game: the same port, state and properties, and the remaining gamers, each of them
        // back once its game joins again. The owner is the new host's gamer. A remaining gamer whose game
        // has not joined again within two seconds has left.
        public SessionHost(int port, int maxGamers, int privateGamerSlots, NetworkSessionProperties properties,
            int ownerId, bool playing, bool allowHostMigration, IEnumerable<Member> remaining)
        {
            this.maxGamers = maxGamers;
            this.privateGamerSlots = privateGamerSlots;
            this.properties = properties;
            this.ownerId = ownerId;
            this.playing = playing;
            this.allowHostMigration = allowHostMigration;
            foreach (Member member in remaining)
            {
                members.Add(new Member { Id = member.Id, Gamertag = member.Gamertag, IsReady = member.IsReady });
                nextId = Math.Max(nextId, member.Id + 1);
            }
            for (Port = port < 0 ? Wire.BasePort : port; ; Port++)
            {
                if (Port >= Wire.BasePort + Wire.PortCount) throw new InvalidOperationException("No free port for a session.");
                listener = new TcpListener(Wire.Address, Port);
                try { listener.Start(); break; }
                catch (SocketException) { if (port >= 0) throw; }
            }
            new Thread(Accept) { IsBackground = true }.Start();
            if (members.Count == 0) return;
            new Thread(() =>
            {
                Thread.Sleep(2000);
                lock (members)
                {
                    foreach (Member member in members.FindAll(m => m.Client == null))
                    {
                        members.Remove(member);
                        if (!stopped) Broadcast((byte)'l', w => w.Write(member.Id));
                    }
                    if (members.Count == 0) listener.Stop();
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (members)
            {
                stopped = true;
                foreach (Member member in members) if (member.Client != null) member.Client.Close();
            }
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    client.NoDelay = true;
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }

        void Serve(TcpClient client)
        {
            Stream stream = client.GetStream();
            Member member = null;
            try
            {
                BinaryReader reader = new BinaryReader(stream);
                switch ((char)reader.ReadByte())
                {
                    case 'I':
                        lock (members)
                        {
                            Wire.Send(stream, (byte)'i', w =>
                            {
                                w.Write(members.Count);
                                w.Write(members.Count > 0 ? members[0].Gamertag : "");
                                w.Write(maxGamers);
                                w.Write(privateGamerSlots);
                                w.Write(playing);
                                Wire.Write(w, properties);
                            });
                        }
                        client.Close();
                        return;
                    case 'V':
                        lock (members)
                        {
                            bool claimed = invites > 0;
                            if (claimed) invites--;
                            Wire.Send(stream, (byte)'v', w => w.Write(claimed));
                        }
                        client.Close();
                        return;
                    case 'J':
                        member = Join(client, reader.ReadString(), reader.ReadBoolean(), reader.ReadBoolean());
                        if (member == null) { client.Close(); return; }
                        break;
                    case 'M':
                        member = Rejoin(client, reader.ReadInt32(), reader.ReadString());
                        if (member == null) { client.Close(); return; }
                        break;
                    default:
                        client.Close();
                        return;
                }
                while (true)
                {
                    switch ((char)reader.ReadByte())
                    {
                        case 'R':
                            bool ready = reader.ReadBoolean();
                            lock (members) { member.IsReady = ready; Broadcast((byte)'r', w => { w.Write(member.Id); w.Write(ready); }); }
                            break;
                        case 'S':
                            lock (members) { playing = true; Broadcast((byte)'s', null); }
                            break;
                        case 'D':
                            byte[] data = reader.ReadBytes(reader.ReadInt32());
                            lock (members) Broadcast((byte)'d', w => { w.Write(member.Id); w.Write(data.Length); w.Write(data); });
                            break;
                        case 'N':
                            lock (members) invites++;
                            break;
                        case 'A':
                            bool allow = reader.ReadBoolean();
                            lock (members) { allowHostMigration = allow; Broadcast((byte)'a', w => w.Write(allow)); }
                            break;
                    }
                }
            }
            catch (Exception) { }
            client.Close();
            if (member == null) return;
            lock (members)
            {
                if (members.Remove(member) && !stopped) Broadcast((byte)'l', w => w.Write(member.Id));
                if (members.Count == 0) listener.Stop();
            }
        }

        // The host's own gamer joins first and gets id 0; a game found through the range may use
        // the public slots, an invited one the private slots too. No one joins a game under way.
        Member Join(TcpClient client, string gamertag, bool asHost, bool invited)
        {
            lock (members)
            {
                NetworkSessionJoinError? error = null;
                if (playing || (!asHost && members.Count == 0)) error = NetworkSessionJoinError.SessionNotJoinable;
                else if (members.Count >= (invited || asHost ? maxGamers : maxGamers - privateGamerSlots)) error = NetworkSessionJoinError.SessionFull;
                Stream stream = client.GetStream();
                if (error != null)
                {
                    Wire.Send(stream, (byte)(error.Value + 1), null);
                    return null;
                }
                Member member = new Member { Id = nextId++, Gamertag = gamertag, Client = client };
                Wire.Send(stream, 0, w =>
                {
                    w.Write(member.Id); w.Write(maxGamers); w.Write(privateGamerSlots); w.Write(ownerId); w.Write(allowHostMigration);
                    Wire.Write(w, properties);
                });
                foreach (Member other in members)
                {
                    Wire.Send(stream, (byte)'j', w => { w.Write(other.Id); w.Write(other.Gamertag); w.Write(other.IsReady); });
                }
                members.Add(member);
                Broadcast((byte)'j', w => { w.Write(member.Id); w.Write(member.Gamertag); w.Write(false); });
                return member;
            }
        }

        // A remaining gamer's game joins again after a migration, as the same gamer.
        Member Rejoin(TcpClient client, int id, string gamertag)
        {
            lock (members)
            {
                Member member = members.Find(m => m.Id == id && m.Gamertag == gamertag && m.Client == null);
                Wire.Send(client.GetStream(), (byte)(member == null ? NetworkSessionJoinError.SessionNotFound + 1 : 0), null);
                if (member != null) member.Client = client;
                return member;
            }
        }

        void Broadcast(byte type, Action<BinaryWriter> body)
        {
            foreach (Member member in members)
            {
                if (member.Client == null) continue;
                try { Wire.Send(member.Client.GetStream(), type, body); }
                catch (Exception) { }
            }
        }
    }
}
