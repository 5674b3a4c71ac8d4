// Stands in for the smaller types of XNA 3.1's Microsoft.Xna.Framework.Net: session types and states,
// session properties, found sessions, join errors and event arguments. Not Microsoft's code.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Only two session types here; XNA 3.1's NetworkSessionType also has Local and Ranked.
    /// </summary>
    public enum NetworkSessionType
    {
        SystemLink,
        PlayerMatch,
    }

    /// <summary>
    /// Only the lobby and playing states here; XNA 3.1's NetworkSessionState also has Creating and
    /// Ended.
    /// </summary>
    public enum NetworkSessionState
    {
        Lobby,
        Playing,
    }

    public enum NetworkSessionJoinError
    {
        SessionNotFound,
        SessionNotJoinable,
        SessionFull,
    }

    public class NetworkSessionJoinException : Exception
    {
        public NetworkSessionJoinException(NetworkSessionJoinError joinError)
            : base("The session could not be joined: " + joinError)
        {
            JoinError = joinError;
        }

        public NetworkSessionJoinError JoinError { get; private set; }
    }

    // Eight integer properties, each of them unset (null) until given a value.
    public class NetworkSessionProperties
    {
        internal const int Count = 8;
        readonly int?[] values = new int?[Count];

        public int? this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }

        // A search matches a session that has every property the search sets.
        internal bool Matches(NetworkSessionProperties search)
        {
            for (int i = 0; i < Count; i++)
            {
                if (search != null && search[i] != null && search[i] != values[i]) return false;
            }
            return true;
        }
    }

    public class AvailableNetworkSession
    {
        internal readonly int Port;
        internal readonly string Gamertag;

        internal AvailableNetworkSession(int port, string gamertag)
        {
            Port = port;
            Gamertag = gamertag;
        }

        public int CurrentGamerCount { get; internal set; }
        public string HostGamertag { get; internal set; }
        public NetworkSessionProperties SessionProperties { get; internal set; }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions) : base(sessions) { }

        public void Dispose() { }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GameStartedEventArgs : EventArgs { }

    public class NetworkSessionEndedEventArgs : EventArgs { }

    public class InviteAcceptedEventArgs : EventArgs { }
}
