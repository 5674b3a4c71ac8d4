using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameScreen;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WELBEDOR.Tests
{
    /// <summary>
    /// Runs the real WELBEDORGame on the shipped content, one frame a step, driven by the start's typed lines.
    /// The game keeps statics (Profile, GameRule, Guide, input), so tests run one at a time.
    /// </summary>
    sealed class GameDriver : IDisposable
    {
        public readonly WELBEDORGame Game;
        public readonly string StorageFolder;

        /// <param name="trialLifted">Lifts the trial by the test's own call, as only a test may.</param>
        /// <param name="storageFolder">The storage device's folder; a fresh one when null.</param>
        public GameDriver(bool trialLifted = false, string storageFolder = null)
        {
            StorageFolder = storageFolder ?? Path.Combine(Path.GetTempPath(), "welbedor-test-" + Guid.NewGuid().ToString("N"));
            if (storageFolder == null) Directory.CreateDirectory(StorageFolder);
            Environment.SetEnvironmentVariable("WELBEDOR_STORAGE", StorageFolder);
            Guide.SimulateTrialMode = !trialLifted;
            // as in a new process: no storage device chosen yet (StorageManager keeps it in a static)
            typeof(StorageManager).GetField("device", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Game = new WELBEDORGame();
            Game.RunOneFrame();
        }

        public ScreenManager Screens
        {
            get { return Game.Components.OfType<ScreenManager>().Single(); }
        }

        public T Find<T>() where T : BaseScreen
        {
            return Screens.GetScreens().OfType<T>().FirstOrDefault();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++) Game.RunOneFrame();
        }

        /// <summary>Runs one typed line, then lets the given frames pass (a button is held for one).</summary>
        public void Type(string line, int frames = 2)
        {
            TypedInput.Execute(line);
            Frames(frames);
        }

        /// <summary>Steps frames until the condition holds; fails after maxFrames.</summary>
        public void Until(Func<bool> condition, string what, int maxFrames = 1800)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return;
                Game.RunOneFrame();
            }
            Assert.Fail("never reached: " + what);
        }

        /// <summary>Presses the line every few frames until the condition holds.</summary>
        public void PressUntil(string line, Func<bool> condition, string what, int maxPresses = 60, int framesBetween = 10)
        {
            for (int i = 0; i < maxPresses; i++)
            {
                if (condition()) return;
                Type(line, framesBetween);
            }
            Assert.True(condition(), "never reached: " + what);
        }

        public T WaitFor<T>(int maxFrames = 1800) where T : BaseScreen
        {
            Until(() => Find<T>() != null, typeof(T).Name, maxFrames);
            return Find<T>();
        }

        /// <summary>From the logo, through the title (Start, sign-in), to the mode select screen.</summary>
        public ModeSelectScreen ToModeSelect()
        {
            WaitFor<TitleScreen>();
            PressUntil("Start", () => Find<ModeSelectScreen>() != null || Guide.IsVisible, "mode select");
            return WaitFor<ModeSelectScreen>();
        }

        public void Dispose()
        {
            if (Guide.IsVisible) Guide.AnswerMessageBox(null);
            if (Gamer.SignedInGamers[PlayerIndex.One] != null) SignedInGamer.SignOut(PlayerIndex.One);
            TypedInput.Execute("lt 0");
            TypedInput.Execute("rt 0");
            Game.Dispose();
            Guide.SimulateTrialMode = true;
            try { Directory.Delete(StorageFolder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
