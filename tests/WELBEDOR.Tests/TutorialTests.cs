/*
 * Drives the tutorial through a GameDriver and reads its private state by reflection, so each test
 * can see the open page, the scene, the parent number and the scene timer as the game holds them.
 * StartTutorial is the shared first step of both tests. It returns the TutorialGameSystem instance
 * that the screen updates, so later reads follow the running game. One test plays to the result,
 * pressing Decide whenever a page takes input and pausing once in a judgement turn. The other
 * checks that an open page holds the scene timer and the time limit until Decide closes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using WELBEDOR.GameBase;
using WELBEDOR.GameScreen;
using WELBEDOR.GameUtility;
using Xunit;
using Page = WELBEDOR.GameUtility.TutorialMessageControl.MessageType;
using Scene = WELBEDOR.GameUtility.TutorialGameSystem.SubScene;

namespace WELBEDOR.Tests
{
    /// <summary>The tutorial: mode select, TutorialMainScreen running TutorialGameSystem, its pages, pause, the result.</summary>
    public class TutorialTests
    {
        /// <summary>A private field of the game, read as the game holds it.</summary>
        static T Get<T>(object owner, string name)
        {
            // GetField with NonPublic does not return private fields declared on a base type, so
            // the loop climbs the chain itself; the first type that declares the name wins.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null) return (T)field.GetValue(owner);
            }
            // A renamed or missing field fails the test here instead of reading a default value.
            throw new MissingFieldException(name);
        }

        /// <summary>Mode select opens on Tutorial for a new player; Decide starts it.</summary>
        static TutorialGameSystem StartTutorial(GameDriver game)
        {
            game.ToModeSelect();
            game.PressUntil("A", () => game.Find<TutorialMainScreen>() != null, "tutorial", 30, 30);
            Assert.Equal(GameRule.GameMode.Tutorial, GameRule.CurrentGameMode);
            // The system is read from the screen's own field, so later reads see the instance the
            // screen drives each frame.
            return Get<TutorialGameSystem>(game.Find<TutorialMainScreen>(), "tutorialGameSystem");
        }

        [Fact]
        public void TutorialShowsEachPageOnceWithThePlayerFirstParentEndsOnTheResultAndReturnsToModeSelect()
        {
            using (GameDriver game = new GameDriver())
            {
                TutorialGameSystem system = StartTutorial(game);
                TutorialMessageControl message = Get<TutorialMessageControl>(system, "tutorialMessage");
                List<Page> pages = new List<Page>();
                // -1 means no number select seen yet; only the first NumberSelect frame sets it.
                int firstParent = -1;
                bool paused = false, wasActive = false;

                // The bound is 12000 frames; if it runs out before the result screen, the asserts
                // below fail.
                for (int frame = 0; frame < 12000 && game.Find<NormalResultScreen>() == null; frame++)
                {
                    // a page is counted when one opens or when another takes its place in the same frame
                    Page shown = Get<Page>(message, "messageType");
                    // The last page is read only when wasActive is true, and the first active
                    // frame always adds a page, so the list is never empty there.
                    if (message.isActive && (!wasActive || shown != pages[pages.Count - 1]))
                        pages.Add(shown);
                    wasActive = message.isActive;
                    if (firstParent < 0 && system.Scene == Scene.NumberSelect)
                        firstParent = Get<int>(system, "parentNumber");

                    // Decide is pressed as soon as a page accepts input, so the later branches run
                    // only while no page is waiting.
                    if (message.isInputEnable)
                        game.Type("A");
                    else if (!paused && system.Scene == Scene.JudgementTurn && !message.isActive)
                    {
                        // Pause as in free play: the game stands still under it; cancel goes back.
                        game.Type("Start", 1);
                        // The timer is read before the 60 paused frames; an equal value afterwards
                        // shows the scene did not advance.
                        int timer = Get<int>(system, "sceneTimer");
                        game.Frames(60);
                        Assert.NotNull(game.Find<PauseScreen>());
                        Assert.Equal(timer, Get<int>(system, "sceneTimer"));
                        game.Type("B", 60);
                        Assert.Null(game.Find<PauseScreen>());
                        paused = true;
                    }
                    else if (system.Scene == Scene.NumberSelect && Get<int>(system, "parentNumber") == 0 && frame % 10 == 0)
                        game.Type("A");
                    else
                        game.Frames(1);
                }

                Assert.NotNull(game.Find<NormalResultScreen>());
                Assert.NotNull(game.Find<ResultBackGroundScreen>());
                Assert.True(paused);
                Assert.Equal(2, GameRule.PlayerNumber);
                // 0 is the player's index, so the player is parent in the first number select.
                Assert.Equal(0, firstParent);
                // Sorting both sides compares them as multisets: every page value appears exactly
                // once, and nothing else appears.
                Assert.Equal(Enum.GetValues<Page>().OrderBy(p => p), pages.OrderBy(p => p));
                // no medals, and the one white light stayed where it was set
                Assert.DoesNotContain(true, MedalSpriteAnimation.IsClearMedalType);
                Assert.Equal(new Vector3(0f, 100f, 0f), Get<SkinningModel.Light>(system, "Light1").Position);

                game.PressUntil("A", () => game.Find<ModeSelectScreen>() != null, "mode select", 60, 20);
                // The tutorial screen must be removed from the stack, not just covered by mode
                // select.
                Assert.Null(game.Find<TutorialMainScreen>());
            }
        }

        [Fact]
        public void APageFreezesTheGameUntilDecideClosesIt()
        {
            using (GameDriver game = new GameDriver())
            {
                TutorialGameSystem system = StartTutorial(game);
                TutorialMessageControl message = Get<TutorialMessageControl>(system, "tutorialMessage");
                NumberSelectTimeLimitter limit = Get<NumberSelectTimeLimitter>(system, "timeLimitter");

                // Closes earlier pages with Decide until the NumberSelect page is the one open,
                // within 2000 steps.
                for (int i = 0; i < 2000 && !(message.isActive && Get<Page>(message, "messageType") == Page.NumberSelect); i++)
                {
                    if (message.isInputEnable) game.Type("A");
                    else game.Frames(1);
                }
                Assert.Equal(Scene.NumberSelect, system.Scene);

                // Decide before the page is fully shown does nothing; 720 frames outlast the limit (5 s, then 5 to 0).
                int timer = Get<int>(system, "sceneTimer");
                game.Type("A");
                game.Frames(720);
                Assert.True(message.isActive);
                Assert.Equal(Scene.NumberSelect, system.Scene);
                // After 720 frames an unchanged sceneTimer and an unfinished limiter show that
                // both stand still while the page is open.
                Assert.Equal(timer, Get<int>(system, "sceneTimer"));
                Assert.False(limit.IsFinish);

                game.Type("A");
                // Allows 120 frames for the page to close; the wait that follows allows 900 for
                // the limit to end the scene.
                game.Until(() => !message.isActive, "page closed", 120);
                // the game goes on: the time limit now runs out and decides the number
                game.Until(() => system.Scene == Scene.JudgementTurn, "time limit decides", 900);
            }
        }
    }
}
