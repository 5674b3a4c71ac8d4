using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameManager;
using WELBEDOR.GameScreen;
using WELBEDOR.GameUtility;
using Xunit;

namespace WELBEDOR.Tests
{
    /// <summary>
    /// The second game of an online test. It runs in its own load context, with its own copy of the game and
    /// the stand-in (and so its own Profile, GameRule, Guide and input); the first game talks to it only
    /// through this plain delegate, and the two meet over the loopback sessions as two consoles would.
    /// </summary>
    public static class OnlinePeer
    {
        public static Func<string, string> Start(string gamertag)
        {
            GameDriver game = new GameDriver(trialLifted: true);
            Environment.SetEnvironmentVariable("WELBEDOR_GAMERTAG", gamertag);
            return line =>
            {
                string[] words = line.Split(new[] { ' ' }, 2);
                switch (words[0])
                {
                    case "frames": game.Frames(int.Parse(words[1])); return null;
                    case "type": TypedInput.Execute(words[1]); return null;
                    case "modeselect": OnlineTests.ToModeSelect(game); return null;
                    case "screens": return string.Join(",", game.Screens.GetScreens().Select(s => s.GetType().Name));
                    case "profile": return Profile.TotalGameCount + " " + Profile.TotalWinCount + " " + Profile.IsLoserDog;
                    case "gamestart": return GameRule.IsGameStart.ToString();
                    case "session": return NetworkHelper.IsExist.ToString();
                    case "trial": Guide.SimulateTrialMode = true; return null;
                    case "dispose": game.Dispose(); return null;
                }
                throw new ArgumentException(line);
            };
        }
    }

    /// <summary>The second game's own copies of the game, its libraries, the stand-in and this bridge, from the test's folder.</summary>
    sealed class GameContext : AssemblyLoadContext
    {
        public static readonly string[] Own = { "Microsoft.Xna.Framework", "StandardModelLibrary", "SkinningModel", "WELBEDOR", "WELBEDOR.Tests" };

        public GameContext() : base("second game", true) { }

        protected override Assembly Load(AssemblyName name)
        {
            return Own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
        }
    }

    /// <summary>Online play between two games on this machine, through the game's own screens.</summary>
    public class OnlineTests : IDisposable
    {
        readonly GameContext context = new GameContext();
        readonly GameDriver a;
        readonly Func<string, string> b;

        public OnlineTests()
        {
            Environment.SetEnvironmentVariable("WELBEDOR_NET_PORT", "47850");
            Environment.SetEnvironmentVariable("WELBEDOR_GAMERTAG", "Alice");
            a = new GameDriver(trialLifted: true);
            ToModeSelect(a);

            foreach (string name in GameContext.Own) context.LoadFromAssemblyName(new AssemblyName(name));
            Type peer = context.Assemblies.Single(x => x.GetName().Name == "WELBEDOR.Tests").GetType(typeof(OnlinePeer).FullName);
            b = (Func<string, string>)peer.GetMethod("Start").Invoke(null, new object[] { "Bob" });
            b("modeselect");
            TypedInput.Execute("A");
            b("type A");
            Until(() => a.Find<OnlineSessionScreen>() != null && BScreens.Contains("OnlineSessionScreen"), "the session lists");
        }

        public void Dispose()
        {
            b("dispose");
            a.Dispose();
            // The game keeps its session search in a static, which the next test's game would find under way.
            NetworkHelper.DisposeSession();
            context.Unload();
            Environment.SetEnvironmentVariable("WELBEDOR_NET_PORT", null);
            Environment.SetEnvironmentVariable("WELBEDOR_GAMERTAG", null);
        }

        /// <summary>With a save file on the storage device, so that Start leads to mode select and not to the tutorial.</summary>
        internal static void ToModeSelect(GameDriver game)
        {
            StorageManager storage = (StorageManager)game.Game.Services.GetService(typeof(StorageManager));
            // The device is chosen afresh by a load, as the title does (the game keeps it in a static).
            storage.Load();
            Assert.True(storage.IsNotFile());
            storage.Save(new StorageManager.StoreData());
            Assert.True(storage.IsSaved());
            game.ToModeSelect();
        }

        string BScreens { get { return b("screens"); } }

        /// <summary>Steps both games a frame at a time until the condition holds.</summary>
        void Until(Func<bool> condition, string what, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return;
                a.Frames(1);
                b("frames 1");
                if (i % 8 == 0) Thread.Sleep(1);
            }
            Assert.Fail("never reached: " + what + " / A: " + string.Join(",", a.Screens.GetScreens().Select(s => s.GetType().Name)) + " / B: " + BScreens);
        }

        string AScreens { get { return string.Join(",", a.Screens.GetScreens().Select(s => s.GetType().Name)); } }

        /// <summary>Presses a line on one game every few frames (both games running) until the condition holds.</summary>
        void PressUntil(bool onA, string line, Func<bool> condition, string what)
        {
            for (int i = 0; i < 60 && !condition(); i++)
            {
                if (onA) TypedInput.Execute(line); else b("type " + line);
                Frames(10);
            }
            Until(condition, what, 1);
        }

        void Frames(int count)
        {
            for (int i = 0; i < count; i++) { a.Frames(1); b("frames 1"); }
        }

        string Screens(bool onA) { return onA ? AScreens : BScreens; }

        /// <summary>Alice (or Bob) makes a room for two and waits in its lobby.</summary>
        void ToRoom(bool byAlice = true)
        {
            PressUntil(byAlice, "Y", () => Screens(byAlice).Contains("OnlineWaitScreen"), "the room maker");
            PressUntil(byAlice, "A", () => (byAlice ? NetworkHelper.IsExist.ToString() : b("session")) == "True", "the room");
        }

        /// <summary>One makes a room for two; the other searches again, finds it and joins; both stand ready in the lobby.</summary>
        void ToLobby(bool byAlice = true)
        {
            ToRoom(byAlice);
            PressUntil(!byAlice, "X", () => Screens(!byAlice).Contains("SessionSearchPopup"), "the search");
            Until(() => !Screens(!byAlice).Contains("SessionSearchPopup"), "the end of the search");
            PressUntil(!byAlice, "A", () => NetworkHelper.IsExist && NetworkHelper.NetworkSession.AllGamers.Count == 2, "both in the room");
            Until(() => Screens(!byAlice).Contains("OnlineWaitScreen") && NetworkHelper.NetworkSession.IsEveryoneReady, "both in the lobby, everyone ready");
        }

        /// <summary>Plays turns, each parent calling the most thumbs (no trigger is held, so every thumb is up), until the condition holds.</summary>
        void PlayUntil(Func<bool> condition, string what)
        {
            for (int i = 0; i < 500 && !condition(); i++)
            {
                OnlineMainScreen main = a.Find<OnlineMainScreen>();
                string press = main != null && i % 5 == 4 ? "A" : "Right";
                TypedInput.Execute(press);
                b("type " + press);
                Frames(10);
            }
            Until(condition, what, 1);
        }

        [Fact]
        public void TwoGamesPlayAMatchFromTheSessionListThroughTheLobbyToTheResult()
        {
            ToLobby();
            Assert.Equal(new[] { "Alice", "Bob" }, NetworkHelper.NetworkSession.AllGamers.Select(g => g.Gamertag));
            Assert.NotNull(((PlayerInfo)NetworkHelper.NetworkSession.AllGamers[1].Tag).Country);

            PressUntil(true, "A", () => a.Find<OnlineMainScreen>() != null && BScreens.Contains("OnlineMainScreen"), "the match");
            Until(() => GameRule.IsGameStart, "the fight call");
            PlayUntil(() => a.Find<OnlineResultScreen>() != null && BScreens.Contains("OnlineResultScreen"), "both results");
            PressUntil(true, "A", () => a.Find<OnlineSessionScreen>() != null, "Alice back at the session list");
            PressUntil(false, "A", () => BScreens.Contains("OnlineSessionScreen"), "Bob back at the session list");
            Assert.False(GameRule.IsGameStart);

            // One won and one lost: the loser wears the loser-dog flag; Alice's record is saved.
            string alice = Profile.TotalGameCount + " " + Profile.TotalWinCount + " " + Profile.IsLoserDog;
            Assert.Contains("1 1 False", new[] { alice, b("profile") });
            Assert.Contains("1 0 True", new[] { alice, b("profile") });
            byte[] save = File.ReadAllBytes(Directory.GetFiles(a.StorageFolder, "*", SearchOption.AllDirectories).Single());
            Assert.Equal(1, BitConverter.ToInt32(save, 6));
        }

        /// <summary>Bob quits, a gamer or the one who made the session (then Alice's game takes the session over as its host).</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void APeerQuittingMidMatchBringsTheDisconnectPopupThenWithOneLeftTheEndPopup(bool bobMadeTheSession)
        {
            ToLobby(!bobMadeTheSession);
            PressUntil(!bobMadeTheSession, "A", () => a.Find<OnlineMainScreen>() != null && BScreens.Contains("OnlineMainScreen"), "the match");
            Until(() => GameRule.IsGameStart, "the fight call");

            b("dispose");
            Until(() => a.Find<DisconnectPopupScreen>() != null, "the disconnect popup");
            Assert.Contains(DrawLog.LastFrame, line => line.Contains("\"Bob\""));
            Until(() => a.Find<GameEndPopupScreen>() != null, "the end popup");
            Until(() => a.Find<OnlineSessionScreen>() != null, "the session list");
            Assert.False(NetworkHelper.IsExist);
            Assert.False(GameRule.IsGameStart);
        }

        /// <summary>Bob accepts Alice's invite at mode select (it leads him through the title) or in a free-play game (straight in).</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AnInviteAcceptedTypedLeadsIntoTheInvitersLobby(bool inGame)
        {
            PressUntil(false, "B", () => BScreens.Contains("ModeSelectScreen"), "Bob back at mode select");
            if (inGame)
            {
                Frames(120);
                b("type Right");
                Frames(60);
                b("type A");
                Until(() => b("gamestart") == "True", "Bob's free-play game under way");
            }
            ToRoom();
            // Alice invites until Bob's typed "invite" finds her invite waiting and his screens start to change.
            PressUntil(true, "Y", () => { b("type invite"); return BScreens.Contains("TransitionScreen"); }, "Bob accepting the invite");
            if (!inGame)
            {
                Until(() => BScreens.Contains("TitleScreen"), "Bob at the title");
                PressUntil(false, "Start", () => BScreens.Contains("InviteJoinSessionScreen"), "Bob joining by the invite");
            }
            Until(() => BScreens.Contains("OnlineWaitScreen") && NetworkHelper.NetworkSession.AllGamers.Count == 2, "Bob in Alice's lobby");
            Assert.Equal(new[] { "Alice", "Bob" }, NetworkHelper.NetworkSession.AllGamers.Select(g => g.Gamertag));
            Assert.Equal("False", b("gamestart"));
        }

        [Fact]
        public void AGameInTheTrialTakesNoInvite()
        {
            PressUntil(false, "B", () => BScreens.Contains("ModeSelectScreen"), "Bob back at mode select");
            b("trial");
            ToRoom();
            for (int i = 0; i < 10; i++)
            {
                TypedInput.Execute("Y");
                Frames(10);
                b("type invite");
                Frames(10);
            }
            Frames(120);
            Assert.Equal("ModeSelectScreen", BScreens.Split(',').Last());
            Assert.DoesNotContain("TitleScreen", BScreens);
            Assert.Equal("False", b("session"));
            Assert.Single(NetworkHelper.NetworkSession.AllGamers);
        }
    }
}
