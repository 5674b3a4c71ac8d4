// Stands in for XNA 3.1's Gamer, SignedInGamer and their parts (Microsoft.Xna.Framework.GamerServices).
// Not Microsoft's code. A signed-in gamer is a local profile made by Guide.ShowSignIn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        protected Gamer(string gamertag) { Gamertag = gamertag; }

        public static SignedInGamerCollection SignedInGamers { get { return signedInGamers; } }
        public string Gamertag { get; protected set; }
        public object Tag { get; set; }
        public bool IsDisposed { get; protected set; }

        // Every profile on this machine is a local one: the machine's region and a blank picture.
        public GamerProfile GetProfile() { return new GamerProfile(); }

        public IAsyncResult BeginGetProfile(AsyncCallback callback, object asyncState)
        {
            return GuideResult.Now(callback, asyncState, GetProfile());
        }
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        readonly GamerPresence presence = new GamerPresence();
        readonly GamerPrivileges privileges = new GamerPrivileges();

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex) : base(gamertag) { PlayerIndex = playerIndex; }

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsGuest { get { return false; } }
        public GamerPresence Presence { get { return presence; } }
        public GamerPrivileges Privileges { get { return privileges; } }

        internal static void SignIn(SignedInGamer gamer)
        {
            SignedInGamers.Items[gamer.PlayerIndex] = gamer;
            if (SignedIn != null) SignedIn(null, new SignedInEventArgs(gamer));
        }

        /// <summary>Signs the gamer on this controller out (the start's typed input, or a test).</summary>
        public static void SignOut(PlayerIndex playerIndex)
        {
            SignedInGamer gamer = SignedInGamers[playerIndex];
            if (gamer == null) return;
            SignedInGamers.Items.Remove(playerIndex);
            gamer.IsDisposed = true;
            if (SignedOut != null) SignedOut(null, new SignedOutEventArgs(gamer));
        }
    }

    public class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        internal readonly SortedDictionary<PlayerIndex, SignedInGamer> Items = new SortedDictionary<PlayerIndex, SignedInGamer>();

        public SignedInGamer this[PlayerIndex index]
        {
            get { SignedInGamer gamer; return Items.TryGetValue(index, out gamer) ? gamer : null; }
        }

        public IEnumerator<SignedInGamer> GetEnumerator() { return Items.Values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    // A local profile may buy content (the marketplace itself sells nothing here), and play online
    // unless the game is a trial, as on XNA.
    public class GamerPrivileges
    {
        public bool AllowOnlineSessions { get { return !Guide.IsTrialMode; } }
        public bool AllowPurchaseContent { get { return true; } }
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    // Only the modes the game names; it also sets raw numbers (43, 51) from the console's own list.
    public enum GamerPresenceMode
    {
        AtMenu,
        ConfiguringSettings,
        LookingForGames,
        PracticeMode,
        StoryMode,
        TutorialMode
    }

    public class GamerProfile
    {
        Texture2D gamerPicture;

        public RegionInfo Region { get { return RegionInfo.CurrentRegion; } }
        // Nothing here disposes a profile.
        public bool IsDisposed { get { return false; } }

        // A blank 64x64 picture (gamer pictures are that size) on the game's graphics device.
        public Texture2D GamerPicture
        {
            get
            {
                if (gamerPicture == null)
                {
                    gamerPicture = new Texture2D(GamerServicesComponent.Current.GraphicsDevice, 64, 64);
                    gamerPicture.Name = "GamerPicture";
                }
                return gamerPicture;
            }
        }
    }

    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException() : base("The gamer does not have the privilege for this operation.") { }
    }
}
