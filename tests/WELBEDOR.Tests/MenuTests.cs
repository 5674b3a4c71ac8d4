/*
 * Drives the game through its menus with GameDriver and checks two things: the screens it reaches,
 * and the static Profile and GameRule state those screens leave behind. The save tests first write
 * or break the file at the path SaveFile builds. PressStart then takes the game from the title
 * past the load popup, so each test sees one load outcome: a first start that makes a file, a
 * current 112-byte file, an older 110-byte file, no device, or a read error. OnTitleIdle checks
 * that a refused or failed load has fallen back to the title. The mode-select tests read the
 * profile box position from DrawLog and move the cursor with typed input.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameScreen;
using WELBEDOR.GameUtility;
using Xunit;

namespace WELBEDOR.Tests
{
    /// <summary>Title, sign-in, the save file and its load outcomes, mode select, sign-out.</summary>
    public class MenuTests
    {
        /// <summary>The save file in the storage folder's container, as StorageManager names them.</summary>
        static string SaveFile(string storageFolder)
        {
            // The container folder is named after the game assembly's AssemblyTitle, read here by
            // reflection, so this path matches whatever title the build carries.
            string title = typeof(StorageManager).Assembly.GetCustomAttribute<AssemblyTitleAttribute>().Title;
            return Path.Combine(storageFolder, title, "save.data");
        }

        /// <summary>Start on the title, then past the load popup (at least two seconds).</summary>
        static void PressStart(GameDriver game)
        {
            game.WaitFor<TitleScreen>();
            // Start is pressed until the load has visibly begun: either the load popup opens, or a
            // Guide message box appears when the load cannot reach a save, as in the no-device and
            // read-error tests.
            game.PressUntil("Start", () => game.Find<LoadPopupScreen>() != null || Guide.IsVisible, "load started");
        }

        static bool OnTitleIdle(GameDriver game)
        {
            // True only when the title shows with neither the load popup nor a Guide box over it.
            // This is the state a refused or failed load must return to.
            return game.Find<TitleScreen>() != null && game.Find<LoadPopupScreen>() == null && !Guide.IsVisible;
        }

        [Fact]
        public void FirstStartMakesDefaultsThenASaveComesBackOnTheNextStart()
        {
            string folder;
            byte[] saved;
            using (GameDriver game = new GameDriver(trialLifted: true))
            {
                folder = game.StorageFolder;
                // This non-default value is set before Start, so the zero asserted at
                // CreateFileScreen proves the first start reset the profile.
                Profile.TotalPoint = 99;
                PressStart(game);
                game.WaitFor<CreateFileScreen>();
                Assert.Equal(0, Profile.TotalPoint);
                Assert.Equal(GameRule.GameMode.Tutorial, GameRule.CurrentGameMode);
                // A dismisses the new-file notice, and CreateFileScreen must then be gone, not
                // left beneath mode select.
                game.PressUntil("A", () => game.Find<ModeSelectScreen>() != null, "mode select after the notice");
                Assert.Null(game.Find<CreateFileScreen>());

                // a screen's save (as OptionScreen.SaveData) through the game's own StorageManager
                Profile.Rank = GameRule.Rank.Orange;
                // Non-default values, including the last array index 14, so a field dropped or
                // misplaced in the file fails one of the asserts after the reload.
                Profile.TotalPoint = 42;
                Profile.TotalWinCount = 5;
                Profile.Medal[14] = 7;
                Profile.HandSizeType = 2;
                Profile.IsEnableAmenity[14] = true;
                Profile.IsLoserDog = true;
                // The game's own StorageManager from its service container, so the file is written
                // under the driver's storage folder, where SaveFile reads it back.
                StorageManager storage = (StorageManager)game.Game.Services.GetService(typeof(StorageManager));
                storage.Save(GameInput.GamePlayerIndex, (byte)Profile.Rank,
                    Profile.TotalPoint, Profile.TotalGameCount, Profile.TotalWinCount,
                    Profile.ConsecutiveWinCount, Profile.IsVibration, Profile.Medal, Profile.VoiceType,
                    Profile.HandMotionType, Profile.ShakeMotionType, Profile.HandSizeType, Profile.IsSpecialFallEffect,
                    Profile.IsSpecialBackGround, Profile.IsEnableAmenity, Profile.IsLoserDog);
                Assert.True(storage.IsSaved());
                saved = File.ReadAllBytes(SaveFile(folder));
                // 112 bytes is the current layout; TheOlder110ByteFileLoads covers the older one.
                Assert.Equal(112, saved.Length);
                // Clears the static Profile so the second game's asserts can only pass if the
                // values come back from the file.
                Profile.Initialize();
            }

            // The saved bytes go back into the same folder before the second driver starts, with
            // the container directory created first in case it is absent.
            Directory.CreateDirectory(Path.GetDirectoryName(SaveFile(folder)));
            File.WriteAllBytes(SaveFile(folder), saved);
            using (GameDriver game = new GameDriver(trialLifted: true, storageFolder: folder))
            {
                PressStart(game);
                game.WaitFor<ModeSelectScreen>();
                Assert.Null(game.Find<CreateFileScreen>());
                // When a file is found on Start the mode is Online, whereas the first start chose
                // Tutorial.
                Assert.Equal(GameRule.GameMode.Online, GameRule.CurrentGameMode);
                Assert.Equal(GameRule.Rank.Orange, Profile.Rank);
                Assert.Equal(42, Profile.TotalPoint);
                Assert.Equal(5, Profile.TotalWinCount);
                Assert.Equal(7, Profile.Medal[14]);
                Assert.Equal(2, Profile.HandSizeType);
                Assert.True(Profile.IsEnableAmenity[14]);
                Assert.True(Profile.IsLoserDog);
            }
        }

        [Fact]
        public void TheOlder110ByteFileLoads()
        {
            using (GameDriver game = new GameDriver(trialLifted: true))
            {
                string file = SaveFile(game.StorageFolder);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // The older layout is written field by field: 1 rank byte, 4 count ints, 15 medal
                // ints, 4 type ints, 2 flags and 15 amenity flags, so 1 + 16 + 60 + 16 + 2 + 15 =
                // 110 bytes.
                using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
                {
                    writer.Write((byte)GameRule.Rank.Green);
                    // Of these counts, 300 reads back as TotalPoint and 4 as ConsecutiveWinCount.
                    foreach (int count in new[] { 300, 20, 11, 4 }) writer.Write(count);
                    // Medal i holds i + 1, so Medal[14] reads back as 15.
                    for (int i = 0; i < 15; i++) writer.Write(i + 1);
                    // The third value (3) reads back as ShakeMotionType and the fourth (1) as
                    // HandSizeType.
                    foreach (int type in new[] { 1, 2, 3, 1 }) writer.Write(type);
                    writer.Write(true);
                    writer.Write(false);
                    // Even indices are true, so index 14 reads true and index 13 false.
                    for (int i = 0; i < 15; i++) writer.Write(i % 2 == 0);
                }
                Assert.Equal(110, new FileInfo(file).Length);

                PressStart(game);
                game.WaitFor<ModeSelectScreen>();
                Assert.Equal(GameRule.Rank.Green, Profile.Rank);
                Assert.Equal(300, Profile.TotalPoint);
                Assert.Equal(4, Profile.ConsecutiveWinCount);
                Assert.Equal(15, Profile.Medal[14]);
                Assert.Equal(3, Profile.ShakeMotionType);
                Assert.Equal(1, Profile.HandSizeType);
                Assert.True(Profile.IsSpecialFallEffect);
                Assert.True(Profile.IsEnableAmenity[14]);
                Assert.False(Profile.IsEnableAmenity[13]);
                Assert.False(Profile.IsLoserDog);
            }
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void NoDeviceAsksWhetherToPlayWithoutSaving(int answer)
        {
            // A fresh, never-created folder under the temp path stands for a missing storage
            // device. The final assert checks that neither answer creates it.
            string missing = Path.Combine(Path.GetTempPath(), "welbedor-no-device-" + Guid.NewGuid().ToString("N"));
            using (GameDriver game = new GameDriver(trialLifted: true, storageFolder: missing))
            {
                PressStart(game);
                game.Until(() => Guide.IsVisible, "the no-device box");
                // The no-device box offers an answer 1 as well as 0, and the theory runs both.
                Assert.Contains("answer 1", Guide.DescribeMessageBox());

                game.Type("answer " + answer);
                // Answer 0 goes on without a save file; answer 1 declines and returns to the
                // title.
                if (answer == 0)
                {
                    // no save file will be made: the notice that nothing is saved, then mode select
                    game.WaitFor<LoadErrorScreen>();
                    Assert.Null(game.Find<CreateFileScreen>());
                    game.PressUntil("A", () => game.Find<ModeSelectScreen>() != null, "mode select");
                    // Without a file the game starts in Tutorial mode, as on a first start.
                    Assert.Equal(GameRule.GameMode.Tutorial, GameRule.CurrentGameMode);
                }
                else
                {
                    // 60 frames let the box close before the title is checked for idle.
                    game.Frames(60);
                    Assert.True(OnTitleIdle(game));
                    // back to idle: Start asks again
                    PressStart(game);
                    game.Until(() => Guide.IsVisible, "the no-device box again");
                }
                Assert.False(Directory.Exists(missing));
            }
        }

        [Fact]
        public void AReadErrorShowsTheErrorBoxAndGoesBackToIdle()
        {
            using (GameDriver game = new GameDriver(trialLifted: true))
            {
                string file = SaveFile(game.StorageFolder);
                // A directory at the save file's path makes reading the file fail, which the game
                // reports through a Guide box instead of the load popup.
                Directory.CreateDirectory(file);
                Profile.TotalPoint = 99;

                PressStart(game);
                game.Until(() => Guide.IsVisible, "the read error box");
                Assert.Null(game.Find<LoadPopupScreen>());
                // The profile is reset to defaults even though the load failed, as the 99 set
                // before Start shows.
                Assert.Equal(0, Profile.TotalPoint);
                // Answer 0, followed by 30 frames, closes the box and must leave the title idle.
                game.Type("answer 0", 30);
                Assert.True(OnTitleIdle(game));

                // the player mends the device and tries again
                Directory.Delete(file);
                PressStart(game);
                // With the directory gone there is no file, so this Start takes the first-start
                // path to CreateFileScreen.
                game.WaitFor<CreateFileScreen>();
            }
        }

        [Fact]
        public void SigningOutReturnsToTheTitle()
        {
            using (GameDriver game = new GameDriver())
            {
                game.ToModeSelect();
                game.Frames(30);

                game.Type("signout");
                game.WaitFor<TitleScreen>();
                Assert.Null(game.Find<ModeSelectScreen>());
                // Sign-out must also empty player one's slot, not only change screens.
                Assert.Null(Gamer.SignedInGamers[PlayerIndex.One]);
            }
        }

        static int ProfileBoxTop()
        {
            // Single throws unless the last frame drew the back plate exactly once. The Y: value
            // is parsed as a signed integer.
            string line = DrawLog.LastFrame.Single(l => l.StartsWith(@"texture Game2DTexture\ProfileBoxBackPlate "));
            return int.Parse(Regex.Match(line, @"Y:(-?\d+)").Groups[1].Value);
        }

        [Fact]
        public void ModeSelectStepsTogglesTheProfileRefusesTrialModesAndCancelsToTheTitle()
        {
            using (GameDriver game = new GameDriver())
            {
                game.ToModeSelect();
                Assert.Empty(Directory.GetFileSystemEntries(game.StorageFolder)); // the trial never loads
                // The box is measured only after the fade-in ends, so both readings compare a
                // settled screen.
                game.Until(() => !game.Screens.IsFading, "fade-in");
                int closed = ProfileBoxTop();

                game.Type("Y", 30);
                // The first Y opens the box, moving it to a larger Y. The second Y brings it back
                // to the same top.
                Assert.True(ProfileBoxTop() > closed);
                game.Type("Y", 30);
                Assert.Equal(closed, ProfileBoxTop());

                game.Type("Left", 30);
                game.Type("Right", 30);
                // Online, then Training, are refused in the trial; X opens a marketplace that buys nothing
                foreach (int steps in new[] { 0, 2 })
                {
                    for (int i = 0; i < steps; i++) game.Type("Right", 30);
                    // A on a mode refused in the trial starts no fade. X then opens the
                    // marketplace, after which trial mode holds and mode select is still shown.
                    game.Type("A", 10);
                    Assert.False(game.Screens.IsFading);
                    game.Type("X", 10);
                    Assert.True(Guide.IsTrialMode);
                    Assert.NotNull(game.Find<ModeSelectScreen>());
                }
                // Three more Rights move on from Training; after B the test expects Option
                // recorded in CurrentGameMode.
                for (int i = 0; i < 3; i++) game.Type("Right", 30);

                game.Type("B");
                game.WaitFor<TitleScreen>();
                Assert.Null(game.Find<ModeSelectScreen>());
                Assert.Equal(GameRule.GameMode.Option, GameRule.CurrentGameMode);
            }
        }

        [Fact]
        public void DecideOpensTheModeAfterTheFadeOut()
        {
            using (GameDriver game = new GameDriver())
            {
                game.ToModeSelect();
                game.Until(() => !game.Screens.IsFading, "fade-in");
                // Four Rights from the starting item reach the medal browser.
                for (int i = 0; i < 4; i++) game.Type("Right", 30);

                // Only 3 frames after A: the fade-out has begun, mode select is still present, and
                // BrowseMedalScreen has not yet been added.
                game.Type("A", 3);
                Assert.True(game.Screens.IsFading);
                Assert.NotNull(game.Find<ModeSelectScreen>());
                Assert.Null(game.Find<BrowseMedalScreen>());

                game.WaitFor<BrowseMedalScreen>();
                Assert.Null(game.Find<ModeSelectScreen>());
                Assert.Equal(GameRule.GameMode.Medal, GameRule.CurrentGameMode);
            }
        }
    }
}
