// Stands in for XNA 3.1's Guide (Microsoft.Xna.Framework.GamerServices). Not Microsoft's code.
// A message box stays open (IsVisible) until AnswerMessageBox is called by the start's typed input
// or by a test; sign-in and the storage selector finish at once. The game is an unpaid trial:
// IsTrialMode is true until a test sets SimulateTrialMode = false.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Error,
        Warning,
        Alert
    }

    public static class Guide
    {
        static string boxTitle, boxText;
        static List<string> boxButtons;
        static int boxFocus;
        static MessageBoxIcon boxIcon;
        static GuideResult boxResult;

        static Guide() { SimulateTrialMode = true; }

        public static bool SimulateTrialMode { get; set; }
        public static bool IsTrialMode { get { return SimulateTrialMode; } }
        public static bool IsVisible { get { return boxResult != null; } }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            if (IsVisible) throw new InvalidOperationException("The Guide is already visible.");
            boxTitle = title;
            boxText = text;
            boxButtons = new List<string>(buttons);
            boxFocus = focusButton;
            boxIcon = icon;
            boxResult = new GuideResult(callback, state);
            return boxResult;
        }

        public static int? EndShowMessageBox(IAsyncResult result) { return (int?)((GuideResult)result).Value; }

        /// <summary>Closes the open box with a button (its index), or cancels it with null; runs its callback.</summary>
        public static void AnswerMessageBox(int? button)
        {
            GuideResult result = boxResult;
            if (result == null || button < 0 || button >= boxButtons.Count) return;
            boxResult = null;
            result.Complete(button);
        }

        /// <summary>The open box as text (title, text, numbered buttons), or null when none is open.</summary>
        public static string DescribeMessageBox()
        {
            if (boxResult == null) return null;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Guide message box (" + boxIcon + "): " + boxTitle);
            sb.AppendLine(boxText);
            for (int i = 0; i < boxButtons.Count; i++)
                sb.AppendLine("  answer " + i + ": " + boxButtons[i] + (i == boxFocus ? "  (focus)" : ""));
            sb.Append("  cancel: close with no button");
            return sb.ToString();
        }

        /// <summary>Signs a local profile in on controller one at once; its gamertag is WELBEDOR_GAMERTAG.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (Gamer.SignedInGamers[PlayerIndex.One] != null) return;
            string gamertag = Environment.GetEnvironmentVariable("WELBEDOR_GAMERTAG");
            SignedInGamer.SignIn(new SignedInGamer(string.IsNullOrEmpty(gamertag) ? "Player" : gamertag, PlayerIndex.One));
        }

        /// <summary>
        /// Finishes at once. The one device is the folder WELBEDOR_STORAGE names (default: WELBEDOR/Storage in
        /// the user's local application data, made if missing); a named folder that does not exist means
        /// no device is attached, and the result holds null.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            string folder = Environment.GetEnvironmentVariable("WELBEDOR_STORAGE");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WELBEDOR", "Storage");
                Directory.CreateDirectory(folder);
            }
            StorageDevice device = Directory.Exists(folder) ? new StorageDevice(folder) : null;
            return GuideResult.Now(callback, state, device);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result) { return (StorageDevice)((GuideResult)result).Value; }

        // No marketplace is to be had: nothing is shown and nothing is bought, so the trial goes on.
        public static void ShowMarketplace(PlayerIndex player) { }

        public static void ShowGameInvite(PlayerIndex player, IEnumerable<Gamer> recipients)
        {
            Net.NetworkSession.SendInvite();
        }
    }

    internal class GuideResult : IAsyncResult
    {
        readonly AsyncCallback callback;

        public GuideResult(AsyncCallback callback, object state) { this.callback = callback; AsyncState = state; }

        public object AsyncState { get; private set; }
        public bool IsCompleted { get; private set; }
        public bool CompletedSynchronously { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(IsCompleted); } }
        public object Value { get; private set; }

        public void Complete(object value)
        {
            Value = value;
            IsCompleted = true;
            if (callback != null) callback(this);
        }

        public static GuideResult Now(AsyncCallback callback, object state, object value)
        {
            GuideResult result = new GuideResult(callback, state);
            result.CompletedSynchronously = true;
            result.Complete(value);
            return result;
        }
    }
}
