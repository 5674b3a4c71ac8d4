using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameBase;
using WELBEDOR.GameScreen;
using WELBEDOR.GameUtility;
using Xunit;

namespace WELBEDOR.Tests
{
    /// <summary>Training with the trial lifted by the test: challengers, the end of a run, the result screen, the CPU.</summary>
    public class TrainingTests
    {
        /// <summary>From the title (a first start: no file, the notice) through mode select into Training.</summary>
        static void StartTraining(GameDriver game)
        {
            if (game.Find<ModeSelectScreen>() == null)
            {
                game.WaitFor<TitleScreen>();
                game.PressUntil("Start", () => game.Find<CreateFileScreen>() != null, "save file notice");
                game.PressUntil("A", () => game.Find<ModeSelectScreen>() != null, "mode select");
            }
            game.Frames(30);
            foreach (string line in "Left Left Left Left Left Right Right Right A".Split(' ')) game.Type(line, 40);
            game.WaitFor<TrainingMainScreen>();
        }

        /// <summary>Calls on each of the player's turns (the selector stays at 0) until the condition holds.</summary>
        static bool Play(GameDriver game, Func<bool> condition, int maxFrames)
        {
            for (int frame = 0; frame < maxFrames && !condition(); frame++)
            {
                if (frame % 20 == 0) game.Type("A", 0);
                game.Frames(1);
            }
            return condition();
        }

        /// <summary>
        /// Wins a challenger: both thumbs down and a call of 0, which the easy CPU meets by raising
        /// none. Starts again from mode select if the CPU wins first.
        /// </summary>
        static void WinOneChallenger(GameDriver game)
        {
            for (int run = 0; run < 3; run++)
            {
                StartTraining(game);
                game.Type("lt 1", 0);
                game.Type("rt 1", 0);
                if (Play(game, () => GameRule.TrainingWinCount == 1 || game.Find<TrainingMainScreen>() == null, 6000)
                    && GameRule.TrainingWinCount == 1) return;
                game.PressUntil("A", () => game.Find<ModeSelectScreen>() != null, "mode select after a lost run");
            }
            Assert.Fail("no challenger won in three runs");
        }

        /// <summary>Thumbs up and calls of 0: the player's calls all fail, and the CPU wins in the end.</summary>
        static void Lose(GameDriver game)
        {
            game.Type("lt 0", 0);
            game.Type("rt 0", 0);
            Assert.True(Play(game, () => game.Find<TrainingResultScreen>() != null, 40000), "never reached: the result screen");
        }

        [Fact]
        public void RunPastOneChallengerToALossShowsTheResultAndSavesThePoints()
        {
            using (GameDriver game = new GameDriver(trialLifted: true))
            {
                WinOneChallenger(game);
                // the next challenger is called out, then counted in the corner
                game.Until(() => DrawLog.LastFrame.Any(l => l.StartsWith(@"texture Game2DTexture\WinPersonCount ") && l.Contains("Width:128")), "challenger call");
                game.Until(() => DrawLog.LastFrame.Any(l => l.StartsWith(@"texture Game2DTexture\PointNumber at {X:200 Y:10 ")), "challenger count");
                Lose(game);
                Assert.Equal(1, GameRule.TrainingWinCount);
                Assert.Equal(GameRule.ResultState.Lose, GameRule.Result);

                game.PressUntil("A", () => game.Find<SaveFilePopup>() != null, "save popup", 200);
                game.WaitFor<ModeSelectScreen>();

                int bonus = Enumerable.Range(0, Profile.maxMedalNumber).Where(i => MedalSpriteAnimation.IsClearMedalType[i]).Sum(i => Profile.MedalBonus[i]);
                Assert.True(MedalSpriteAnimation.IsClearMedalType[(int)MedalType.FirstSuccess]);
                Assert.Equal(1 + bonus, Profile.TotalPoint);
                Assert.Equal(1, Profile.TotalWinCount);
                Assert.Equal(1, Profile.ConsecutiveWinCount);
                byte[] save = File.ReadAllBytes(Directory.GetFiles(game.StorageFolder, "save.data", SearchOption.AllDirectories).Single());
                Assert.Equal(Profile.TotalPoint, BitConverter.ToInt32(save, 2));
            }
        }

        [Theory]
        [InlineData(99, GameRule.ResultState.Lose)]
        [InlineData(100, GameRule.ResultState.Win)]
        public void HundredWinsEndTheRunBelowThatTheNextChallengerComes(int winCount, GameRule.ResultState endedBy)
        {
            using (GameDriver game = new GameDriver(trialLifted: true))
            {
                WinOneChallenger(game);
                GameRule.TrainingWinCount = winCount;
                Lose(game);
                Assert.Equal(endedBy, GameRule.Result);
                Assert.Equal(winCount, GameRule.TrainingWinCount);
            }
        }

        /// <summary>How often, in 400 calls, the CPU raises a thumb where the easy CPU raises none.</summary>
        [Theory]
        [InlineData(false, 0, 0, 80)]     // not parent, no wins: easy 95 times in 100
        [InlineData(false, 95, 200, 400)] // not parent, 95 wins: never easy
        [InlineData(true, 0, 200, 400)]   // the parent is never easy
        public void TheCpuIsEasyOnlyWhenNotParentLessSoWithEachWin(bool isParent, int winCount, int min, int max)
        {
            TrainingAIControl ai = new TrainingAIControl();
            int raised = 0;
            for (int i = 0; i < 400; i++)
            {
                ai.SelectNumber(4);
                bool left = false, right = false;
                // the player shows both thumbs and the call is 1: the easy CPU, already met, raises none
                ai.ControlFinger(ref left, ref right, false, isParent, 1, true, true, winCount);
                if (left || right) raised++;
            }
            Assert.InRange(raised, min, max);
        }
    }
}
