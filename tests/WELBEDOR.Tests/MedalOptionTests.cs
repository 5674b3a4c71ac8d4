using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameBase;
using WELBEDOR.GameScreen;
using WELBEDOR.GameUtility;
using Xunit;

namespace WELBEDOR.Tests
{
    /// <summary>The medal browser (medals won, their amenities, on the hands in play) and the options, with their saves.</summary>
    public class MedalOptionTests
    {
        // The 112-byte save (version 100): voice type at 78, hand size at 90, amenity flags from 96.
        const int VoiceAt = 78, HandSizeAt = 90, AmenityAt = 96;

        /// <summary>Writes the save file as the game writes it, into the device's "WELBEDOR" container.</summary>
        static string WriteSave(string folder, int[] medal)
        {
            string path = Path.Combine(folder, "WELBEDOR", "save.data");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write((byte)100);
                writer.Write((byte)0);
                for (int i = 0; i < 4; i++) writer.Write(0);
                for (int i = 0; i < Profile.maxMedalNumber; i++) writer.Write(medal[i]);
                for (int i = 0; i < 4; i++) writer.Write(0);
                writer.Write(new byte[2 + Profile.maxMedalNumber + 1]);
            }
            return path;
        }

        static int[] Medals(int index, int count)
        {
            int[] medal = new int[Profile.maxMedalNumber];
            medal[index] = count;
            return medal;
        }

        /// <summary>Steps the mode select right or left, then decides, until the screen opens.</summary>
        static T OpenMode<T>(GameDriver game, string direction, int steps) where T : BaseScreen
        {
            game.Frames(60);
            for (int i = 0; i < steps; i++) game.Type(direction, 30);
            game.Type("A");
            return game.WaitFor<T>();
        }

        static PlayerStatus PlayerHands(GameDriver game)
        {
            object system = typeof(FreePlayMainScreen).GetField("freePlayGameSystem", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(game.Find<FreePlayMainScreen>());
            return ((PlayerStatus[])typeof(GameSystem).GetField("playerStatus", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system))[0];
        }

        static bool Drew(string start)
        {
            return DrawLog.LastFrame.Any(line => line.StartsWith(start));
        }

        [Fact]
        public void MedalsWonShowAndAnUnlockedAmenityIsSavedAndShowsOnTheHandsInFreePlay()
        {
            using (GameDriver game = new GameDriver(trialLifted: true))
            {
                // medal 12 (hand size) won 5 times, its unlock count; medal 13 once of 1, medal 0 3 times of 20
                int[] medal = Medals(12, 5);
                medal[13] = 1;
                medal[0] = 3;
                string save = WriteSave(game.StorageFolder, medal);
                game.ToModeSelect();
                OpenMode<BrowseMedalScreen>(game, "Right", 3);
                game.Frames(30);

                // won medals in colour at their cells (column i / 3, row i % 3), the others black
                Assert.True(Drew(@"texture Game2DTexture\MedalIcon at {X:976 Y:186 Width:128 Height:128} color {R:255 G:255 B:255"));
                Assert.True(Drew(@"texture Game2DTexture\MedalIcon at {X:176 Y:186 Width:128 Height:128} color {R:255 G:255 B:255"));
                Assert.True(Drew(@"texture Game2DTexture\MedalIcon at {X:176 Y:336 Width:128 Height:128} color {R:0 G:0 B:0"));

                // medal 0 explains itself but is locked (3 of 20): deciding sets nothing
                game.Type("A", 30);
                Assert.True(Drew(@"texture Game2DTexture\MedalExplain "));
                game.Type("A", 30);
                Assert.True(Drew(@"texture Game2DTexture\MedalExplain "));
                game.Type("B", 30);
                Assert.False(Drew(@"texture Game2DTexture\MedalExplain "));

                // medal 12 (column 4 by wrapping left) is unlocked: deciding sets it
                game.Type("Left", 5);
                game.Type("A", 30);
                game.Type("A", 30);
                Assert.True(Drew(@"texture Game2DTexture\SetAmenity at {X:976 Y:186 "));
                Assert.False(Drew(@"texture Game2DTexture\MedalExplain "));

                game.Type("B");
                game.WaitFor<SaveFilePopup>();
                game.WaitFor<ModeSelectScreen>();
                byte[] saved = File.ReadAllBytes(save);
                Assert.Equal(112, saved.Length);
                Assert.Equal((int)HandModel.HandSize.Big, BitConverter.ToInt32(saved, HandSizeAt));
                Assert.Equal(1, saved[AmenityAt + 12]);
                Assert.True(Profile.IsEnableAmenity[12]);

                OpenMode<FreePlayMainScreen>(game, "Left", 2);
                game.Frames(5);
                PlayerStatus hands = PlayerHands(game);
                Assert.Equal(PlayerStatus.HandSizeType.Small, hands.handSizeType);
                Assert.Equal(0.8f, hands.LeftHand.ScaleMatrix.M11, 3);
            }
        }

        [Fact]
        public void AnOptionChangedIsSavedAndLoadedBack()
        {
            byte[] saved;
            using (GameDriver game = new GameDriver(trialLifted: true))
            {
                string save = WriteSave(game.StorageFolder, new int[Profile.maxMedalNumber]);
                game.ToModeSelect();
                OpenMode<OptionScreen>(game, "Right", 4);
                game.Frames(30);

                // the next voice down, twice, and the vibration switched
                game.Type("Down", 30);
                game.Type("Down", 30);
                bool vibration = Profile.IsVibration;
                game.Type("X", 30);
                Assert.Equal(0, Profile.VoiceType);

                game.Type("B");
                Assert.Equal(2, Profile.VoiceType);
                Assert.Equal(!vibration, Profile.IsVibration);
                game.WaitFor<SaveFilePopup>();
                game.WaitFor<ModeSelectScreen>();
                saved = File.ReadAllBytes(save);
                Assert.Equal(2, BitConverter.ToInt32(saved, VoiceAt));
            }

            // loaded back by a new start from that save (the vibration flag has no place in the 112 bytes)

            string folder = Path.Combine(Path.GetTempPath(), "welbedor-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "WELBEDOR"));
            File.WriteAllBytes(Path.Combine(folder, "WELBEDOR", "save.data"), saved);
            using (GameDriver game = new GameDriver(trialLifted: true, storageFolder: folder))
            {
                game.ToModeSelect();
                Assert.Equal(2, Profile.VoiceType);
            }
        }

        /// <summary>
        /// With no storage device the save asks to go on unsaved: "No" undoes the change in Profile (the
        /// amenity flags; the vibration flag and the voice as they were) and stays on the screen; cancelling
        /// again asks again, and "Yes" leaves with the change kept and nothing saved.
        /// </summary>
        [Theory]
        [InlineData("medals")]
        [InlineData("vibration")]
        [InlineData("voice")]
        public void ADeclinedSaveWithNoDeviceIsUndoneAndTheScreenStays(string change)
        {
            string folder = Path.Combine(Path.GetTempPath(), "welbedor-test-" + Guid.NewGuid().ToString("N"));
            using (GameDriver game = new GameDriver(trialLifted: true, storageFolder: folder))
            {
                game.WaitFor<TitleScreen>();
                game.PressUntil("Start", () => Guide.IsVisible, "the no-device box");
                game.Type("answer 0");
                game.PressUntil("A", () => game.Find<ModeSelectScreen>() != null, "mode select");
                Profile.Medal[12] = 5;
                Func<bool> changed;
                if (change == "medals")
                {
                    OpenMode<BrowseMedalScreen>(game, "Right", 4);
                    game.Frames(30);
                    game.Type("Left", 5);
                    game.Type("A", 30);
                    game.Type("A", 30);
                    changed = () => Profile.IsEnableAmenity[12];
                }
                else if (change == "vibration")
                {
                    OpenMode<OptionScreen>(game, "Right", 5);
                    game.Frames(30);
                    game.Type("X", 30);
                    changed = () => !Profile.IsVibration;
                }
                else
                {
                    // only the voice changed: the vibration flag must stay as it was
                    OpenMode<OptionScreen>(game, "Right", 5);
                    game.Frames(30);
                    int voice = Profile.VoiceType;
                    bool vibration = Profile.IsVibration;
                    game.Type("Down", 30);
                    changed = () => Profile.VoiceType != voice || Profile.IsVibration != vibration;
                }

                game.Type("B");
                Assert.True(Guide.IsVisible);
                Assert.True(changed());
                game.Type("answer 1", 60);
                Assert.False(changed());
                Assert.False(Guide.IsVisible);
                Assert.Contains(game.Screens.GetScreens(), s => s is BrowseMedalScreen || s is OptionScreen);

                game.Type("B");
                Assert.True(Guide.IsVisible);
                game.Type("answer 0");
                game.WaitFor<ModeSelectScreen>();
                Assert.True(changed());
                Assert.False(Directory.Exists(folder));
            }
        }
    }
}
