/*
 * Drives a fresh game through its startup with GameDriver, checking screens, sign-in and trial
 * mode after each step, then checks that pressing the right stick flips the safe-area overlay.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.DebugUtility;
using WELBEDOR.GameScreen;
using Xunit;

namespace WELBEDOR.Tests
{
    /// <summary>The start: logo, title, sign-in, mode select, in the trial as the game starts; the debug overlay.</summary>
    public class StartTests
    {
        [Fact]
        public void LogoThenTitleThenStartSignsInAndOpensModeSelectInTheTrial()
        {
            using (GameDriver game = new GameDriver())
            {
                Assert.NotNull(game.Find<LogoScreen>());
                // The logo is checked by a texture line in the last frame's draw log, not only by
                // its screen object.
                Assert.Contains(DrawLog.LastFrame, line => line.StartsWith(@"texture Game2DTexture\Logo "));

                game.WaitFor<TitleScreen>();
                // No gamer is signed in before the start press.
                Assert.Null(Gamer.SignedInGamers[PlayerIndex.One]);

                game.ToModeSelect();

                Assert.Equal("Player", Gamer.SignedInGamers[PlayerIndex.One].Gamertag);
                Assert.True(Guide.IsTrialMode);
                Assert.Null(game.Find<TitleScreen>());
            }
        }

        [Fact]
        public void RightStickPressTogglesTheSafeAreaOverlay()
        {
            using (GameDriver game = new GameDriver())
            {
                SafeAreaRenderer overlay = game.Game.Components.OfType<SafeAreaRenderer>().Single();
                // The starting visibility is read, not assumed, so the test holds either way.
                bool before = overlay.Visible;

                game.Type("RightStick");
                Assert.Equal(!before, overlay.Visible);

                // A second press restores the first state, so the press toggles rather than sets.
                game.Type("RightStick");
                Assert.Equal(before, overlay.Visible);
            }
        }
    }
}
