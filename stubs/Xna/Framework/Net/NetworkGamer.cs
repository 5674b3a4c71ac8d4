// Stands in for XNA 3.1's NetworkGamer, LocalNetworkGamer and GamerCollection (Microsoft.Xna.Framework.Net).
// Not Microsoft's code.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkGamer : Gamer
    {
        internal readonly NetworkSession Session;
        internal readonly int Id;
        internal bool Ready;

        internal NetworkGamer(NetworkSession session, int id, string gamertag) : base(gamertag)
        {
            Session = session;
            Id = id;
        }

        // The host's own gamer joins its session first; when it leaves, the next one to have joined is host.
        public bool IsHost { get { return Session.AllGamers[0] == this; } }
        public bool IsLocal { get { return this is LocalNetworkGamer; } }
        public bool IsReady { get { return Ready; } }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        internal readonly Queue<KeyValuePair<NetworkGamer, byte[]>> Inbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, int id, string gamertag) : base(session, id, gamertag) { }

        public new bool IsReady
        {
            get { return Ready; }
            set { Ready = value; Session.Send((byte)'R', w => w.Write(value)); }
        }

        public bool IsDataAvailable { get { return Inbox.Count > 0; } }

        // The packet goes to every gamer of the session, this one included; the writer is emptied.
        // Everything travels reliably and in order.
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            byte[] bytes = data.Take();
            Session.Send((byte)'D', w => { w.Write(bytes.Length); w.Write(bytes); });
        }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet = Inbox.Dequeue();
            sender = packet.Key;
            data.Fill(packet.Value);
            return packet.Value.Length;
        }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> gamers) : base(gamers) { }
    }
}
