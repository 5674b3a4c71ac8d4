/*
 * Drives free play end to end through GameDriver: each FreePlay reaches the game from mode select,
 * swaps the CPUs' random source for a scripted one so their thumbs and calls are known, and reads
 * the game system's private fields back by reflection. PlayTurn waits for each number select,
 * plays the player's turn when the player is the parent, and returns once the call is judged, so a
 * test can assert on each turn's outcome. Further tests check the result points and ranks, pausing
 * and quitting, and that the shadow map restores the viewport.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameBase;
using WELBEDOR.GameScreen;
using WELBEDOR.GameUtility;
using Xunit;
using Scene = WELBEDOR.GameUtility.FreePlayGameSystem.SubScene;

namespace WELBEDOR.Tests
{
    /// <summary>Free play against three CPUs from mode select to the result screen; pause.</summary>
    public class FreePlayTests
    {
        /// <summary>
        /// The CPUs draw their thumbs and calls from AIControl's System.Random; this one makes them known:
        /// every coin flip raises (up) or lowers the thumb, and a CPU parent calls all of them or none.
        /// </summary>
        sealed class ScriptedRandom : Random
        {
            readonly bool up;
            public ScriptedRandom(bool up) { this.up = up; }
            /// <summary>
            /// Two-way draws (maxValue 2) give 0 when up and 1 otherwise; any other range gives its
            /// top value when up and 0 otherwise. For example, Next(4) returns 3 or 0. Only this
            /// overload is scripted.
            /// </summary>
            public override int Next(int maxValue) { return maxValue == 2 ? (up ? 0 : 1) : (up ? maxValue - 1 : 0); }
        }

        /// <summary>A free-play game reached from mode select, with its system's own fields read back.</summary>
        sealed class FreePlay : IDisposable
        {
            public readonly GameDriver Game = new GameDriver();
            public readonly FreePlayGameSystem System;

            /// <summary>
            /// The call order matters: the mode is reached first, then the points are set before
            /// deciding, and the random source is swapped only once the main screen and its system
            /// exist.
            /// </summary>
            public FreePlay(bool cpusUp, int profilePoints = 0, bool trialLifted = false)
            {
                ModeSelectScreen select = Game.ToModeSelect();
                // lifted by the test's own call once in the menu, so that the result saves
                if (trialLifted) Guide.SimulateTrialMode = false;
                // Presses are repeated until the selector lands on free play, and the test then
                // waits for the mode image to stop before deciding with A.
                Game.PressUntil("Right", () => Field<GameRule.GameMode>(select, "modeType") == GameRule.GameMode.FreePlay, "free play");
                Game.Until(() => !Field<bool>(select, "isMoveImage"), "mode image still");
                Profile.TotalPoint = profilePoints;
                Game.Type("A");
                System = Field<FreePlayGameSystem>(Game.WaitFor<FreePlayMainScreen>(), "freePlayGameSystem");
                // Replaces the CPUs' source on the live AIControl, so every later CPU draw follows
                // ScriptedRandom.
                typeof(AIControl).GetField("rand", Flags).SetValue(Field<AIControl>(System, "aiControl"), new ScriptedRandom(cpusUp));
            }

            public int Parent { get { return Field<int>(System, "parentNumber"); } }
            public PlayerData[] Hands { get { return Field<PlayerData[]>(System, "playerData"); } }
            public GameTurnParameter Turn { get { return Field<GameTurnParameter>(System, "turnParameter"); } }
            public NumberSelector Selector { get { return Field<NumberSelector>(System, "numberSelector"); } }
            public bool SeatIn(int seat) { return Field<PlayerStatus[]>(System, "playerStatus")[seat].Enable; }

            /// <summary>Waits for the next call; when the player is the parent, sets the triggers, chooses
            /// the number with left/right and calls it with the button (none: the timer calls).
            /// Returns the parent once the call is judged, or -1 when the game has ended.</summary>
            public int PlayTurn(int call, string button, float lt = 0, float rt = 0)
            {
                // The player's selector must be active before input counts. When a CPU is the
                // parent, the wait only needs the scene to reach number select.
                Game.Until(() => System.Scene == Scene.Result || System.Scene == Scene.NumberSelect && (Parent != 0 || Selector.IsActive), "number select");
                if (System.Scene == Scene.Result) return -1;
                // The parent is captured before judgement because the parent moves on after the
                // call is judged.
                int parent = Parent;
                if (parent == 0)
                {
                    Game.Type("lt " + lt.ToString(CultureInfo.InvariantCulture));
                    Game.Type("rt " + rt.ToString(CultureInfo.InvariantCulture));
                    // The direction is chosen once, from the number shown. Each press is allowed
                    // 20 frames, up to 20 presses, and the number must be settled (not moving)
                    // before the call button is pressed.
                    Game.PressUntil(Selector.GetDecisionNumber() < call ? "Right" : "Left",
                        () => Selector.GetDecisionNumber() == call && !Selector.IsMove, "number " + call, 20, 20);
                    if (button != null) Game.Type(button);
                }
                // Waiting for the judgement to start and then end leaves the scene on what follows
                // the judgement, which is RemoveHand after a hit.
                Game.Until(() => System.Scene == Scene.JudgementTurn, "call");
                Game.Until(() => System.Scene != Scene.JudgementTurn, "judgement");
                return parent;
            }

            /// <summary>Plays turns until the player has called; the CPU calls in between must miss.</summary>
            public void PlayerCalls(int call, string button, float lt = 0, float rt = 0)
            {
                while (PlayTurn(call, button, lt, rt) != 0) Assert.NotEqual(Scene.RemoveHand, System.Scene);
            }

            public void Dispose() { Game.Dispose(); }
        }

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        static T Field<T>(object owner, string name)
        {
            // A private field declared on a base class is not returned through a derived type, so
            // each type up the chain is searched with DeclaredOnly. This is how playerStatus is
            // read from the system.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, Flags | BindingFlags.DeclaredOnly);
                if (field != null) return (T)field.GetValue(owner);
            }
            // A wrong field name fails with the owner's runtime type name.
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        [Fact]
        public void PlayerWinsAGameFromModeSelectToTheResultAndTheProfileHoldsThePoints()
        {
            // With cpusUp false, the CPUs lower their thumbs and a CPU parent calls none. The
            // trial is lifted so that the result can be saved.
            using (FreePlay play = new FreePlay(cpusUp: false, trialLifted: true))
            {
                string[] names = Field<string[]>(play.System, "playerName");
                Assert.Equal("Player", names[0]);
                Assert.All(names.Skip(1), name => Assert.Contains(name, CpuNames.Names_en));
                // Four distinct names means no CPU shares a name with another CPU or with the
                // player.
                Assert.Equal(4, names.Distinct().Count());

                // right trigger pulled (thumb down), left released (up): one raised, called; a hit wins the right hand
                play.PlayerCalls(1, "A", rt: 1);
                Assert.Equal(1, play.Turn.UpCount);
                Assert.True(play.Hands[0].IsRightWin);
                Assert.False(play.Hands[0].IsLeftWin);

                // the second hit wins the left hand and the seat: the player wins out
                play.PlayerCalls(1, "B");
                Assert.True(play.Hands[0].IsLeftWin);

                NormalResultScreen result = play.Game.WaitFor<NormalResultScreen>(3000);
                // Winning out takes the player's seat out of play, which ends the game with the
                // player in first place.
                Assert.False(play.SeatIn(0));
                Assert.Equal(GameRule.ResultState.Win, GameRule.Result);
                Assert.Equal(1, GameRule.PlayerOrder);
                play.Game.Until(() => Field<bool>(result, "inputEnable"), "result shown");
                // Checks that the order text was drawn on the latest frame, not merely that the
                // screen exists.
                Assert.Contains(DrawLog.LastFrame, line => line.StartsWith(@"texture Game2DTexture\OrderTextImage "));

                // 4 - 1 for first place, and the medals won in play: first hit, perfect, quick win, left thumb
                Assert.Equal(new[] { MedalType.FirstSuccess, MedalType.Perfect, MedalType.QuickWining, MedalType.LikeLeft },
                    Enumerable.Range(0, 15).Where(i => MedalSpriteAnimation.IsClearMedalType[i]).Cast<MedalType>());
                // The total is 13, starting from 0 profile points. That passes the first rank
                // threshold of 8 but stays below 16, so the rank is Gray.
                Assert.Equal(3 + 1 + 4 + 3 + 2, Profile.TotalPoint);
                Assert.Equal(GameRule.Rank.Gray, Profile.Rank);
                Assert.Equal(1, Profile.TotalWinCount);
                Assert.Equal(1, Profile.Medal[(int)MedalType.Perfect]);

                play.Game.Type("A");
                play.Game.WaitFor<SaveFilePopup>();
                play.Game.WaitFor<ModeSelectScreen>();
                Assert.NotNull(play.Game.Find<BackGroundScreenB>());
                Assert.NotNull(play.Game.Find<FallingScreen>());
                // The save lies in a container subfolder of the storage folder, so it is searched
                // for recursively and must be the only match.
                using (BinaryReader save = new BinaryReader(File.OpenRead(Directory.GetFiles(play.Game.StorageFolder, "save.data", SearchOption.AllDirectories).Single())))
                {
                    // Skips the leading version byte. The rank byte and then the total points
                    // follow.
                    save.ReadByte();
                    Assert.Equal((byte)GameRule.Rank.Gray, save.ReadByte());
                    Assert.Equal(13, save.ReadInt32());
                }
            }
        }

        [Fact]
        public void CpusWinOutOneByOneEachParentPassingOnEveryCallAndThePlayerLastLeftLoses()
        {
            // With cpusUp true, every CPU thumb is up and a CPU parent calls all of them. The
            // player calls 0 with both thumbs up, so the player never hits. The profile starts at
            // 5 so that the last-place loss can be seen.
            using (FreePlay play = new FreePlay(cpusUp: true, profilePoints: 5))
            {
                int[] hits = new int[4];
                int parent;
                // every thumb is up and a CPU parent calls them all; the player calls none, in vain
                while ((parent = play.PlayTurn(0, "X")) >= 0)
                {
                    // After a judged hit the scene is RemoveHand, so the scene shows whether the
                    // call hit.
                    bool hit = play.System.Scene == Scene.RemoveHand;
                    Assert.Equal(play.Turn.UpCount == play.Turn.SelectedNumber, hit);
                    Assert.Equal(parent != 0, hit);
                    if (hit) hits[parent]++;
                    // A seat's first hit wins its right hand, and its second hit wins its left
                    // hand.
                    Assert.Equal(hits[parent] > 0, play.Hands[parent].IsRightWin);
                    Assert.Equal(hits[parent] > 1, play.Hands[parent].IsLeftWin);

                    // The next parent is the next seat still in play, wrapping after seat 3. For
                    // example, if parent 3 calls and seat 0 is still in, seat 0 becomes the
                    // parent.
                    int next = (parent + 1) % 4;
                    while (!play.SeatIn(next)) next = (next + 1) % 4;
                    Assert.Equal(next, play.Parent);
                }

                // Each CPU needs exactly two hits to win out, and the player scores none.
                Assert.Equal(new[] { 0, 2, 2, 2 }, hits);
                Assert.Equal(new[] { true, false, false, false }, Enumerable.Range(0, 4).Select(play.SeatIn));
                Assert.Equal(GameRule.ResultState.Lose, GameRule.Result);
                Assert.Equal(4, GameRule.PlayerOrder);

                play.Game.WaitFor<NormalResultScreen>(3000);
                // last place loses a point for each other player
                Assert.Equal(5 - 3, Profile.TotalPoint);
                Assert.Equal(0, Profile.TotalWinCount);
            }
        }

        /// <summary>
        /// Row columns are: left trigger, right trigger, call, button (null lets the timer call),
        /// expected thumbs up, expected hit, and expected call speed. In these rows A gives Normal,
        /// B Fast, X Slow, and the timer Normal. The third row's triggers count as one pulled and
        /// one released.
        /// </summary>
        [Theory]
        [InlineData(0f, 0f, 2, "A", 2, true, CallSpeed.Normal)]
        [InlineData(0f, 1f, 2, "B", 1, false, CallSpeed.Fast)]
        [InlineData(0.65f, 0.7f, 1, "X", 1, true, CallSpeed.Slow)]
        [InlineData(1f, 1f, 0, null, 0, true, CallSpeed.Normal)]
        public void ThumbsFollowTheTriggersAndAreCountedAgainstTheCall(float lt, float rt, int call, string button, int upCount, bool hit, CallSpeed speed)
        {
            using (FreePlay play = new FreePlay(cpusUp: false))
            {
                play.PlayerCalls(call, button, lt, rt);
                Assert.Equal(call, play.Turn.SelectedNumber);
                Assert.Equal(upCount, play.Turn.UpCount);
                // The player's first hit is the only one that can win the right hand, so
                // IsRightWin tells whether this call hit.
                Assert.Equal(hit, play.Hands[0].IsRightWin);
                Assert.Equal(speed, Field<CallSpeed>(play.System, "callSpeed"));
            }
        }

        [Theory]
        [InlineData(2, 5, -1, 7, GameRule.Rank.White)]        // 4 - 2, one short of the first threshold (8)
        [InlineData(3, 7, -1, 8, GameRule.Rank.Gray)]         // reaching it exactly
        [InlineData(1, 30, 1, 37, GameRule.Rank.Orange)]      // 3 and a medal's 4 pass 8, 16 and 32 at once
        [InlineData(4, 10, 1, 7, GameRule.Rank.White)]        // last place: -3, no medal bonus
        [InlineData(4, 2, -1, 0, GameRule.Rank.White)]        // never below zero
        public void ResultPointsFollowTheOrderAndRankUpAtTheThresholds(int order, int points, int medal, int total, GameRule.Rank rank)
        {
            // No play takes place here: the statics that the result screen reads are set directly
            // after reaching mode select.
            using (GameDriver game = new GameDriver())
            {
                game.ToModeSelect();
                GameRule.PlayerNumber = 4;
                GameRule.PlayerOrder = order;
                GameRule.Result = order == 1 ? GameRule.ResultState.Win : GameRule.ResultState.Lose;
                Profile.TotalPoint = points;
                // Only the medal at index medal is flagged as won, so a row with -1 flags none.
                MedalSpriteAnimation.IsClearMedalType = Enumerable.Range(0, 15).Select(i => i == medal).ToArray();

                NormalResultScreen result = new NormalResultScreen();
                // The asserts follow at once with no frame stepped, so adding the screen must
                // apply the points, rank and win count.
                game.Screens.AddScreen(result);

                Assert.Equal(total, Profile.TotalPoint);
                Assert.Equal(rank, Profile.Rank);
                Assert.Equal(rank != GameRule.Rank.White, Field<bool>(result, "isRankUp"));
                // Any order above last place counts as a win here.
                Assert.Equal(order < 4 ? 1 : 0, Profile.TotalWinCount);
            }
        }

        [Fact]
        public void StartPausesThePlayResumeGoesOnAndAConfirmedQuitReturnsToModeSelect()
        {
            using (FreePlay play = new FreePlay(cpusUp: false))
            {
                // Waits for number select so that the paused scene has a timer that would
                // otherwise advance.
                play.Game.Until(() => play.System.Scene == Scene.NumberSelect, "number select");
                play.Game.Type("Start");
                Assert.NotNull(play.Game.Find<PauseScreen>());
                int frame = Field<int>(play.System, "sceneTimer");
                play.Game.Frames(120);
                // An unchanged sceneTimer after 120 frames shows that the game system did not
                // update while paused.
                Assert.Equal(frame, Field<int>(play.System, "sceneTimer"));

                // resume (the first item)
                play.Game.PressUntil("A", () => play.Game.Find<PauseScreen>() == null, "resumed");
                play.Game.Frames(2);
                Assert.True(Field<int>(play.System, "sceneTimer") > frame);

                // back to mode select: down, decide, then Yes (left) on the confirmation
                play.Game.Type("Start");
                PauseScreen pause = play.Game.Find<PauseScreen>();
                // Down and A act only once the menu is shown, and Left and A only once the
                // confirmation is shown.
                play.Game.Until(() => Field<bool>(pause, "isShowSelect"), "pause menu");
                play.Game.Type("Down");
                play.Game.Type("A");
                play.Game.Until(() => Field<bool>(pause, "isShowCheck"), "confirmation");
                play.Game.Type("Left");
                play.Game.Type("A");
                play.Game.WaitFor<ModeSelectScreen>();
                // Quitting removes the free-play screen and returns to mode select with its
                // background.
                Assert.Null(play.Game.Find<FreePlayMainScreen>());
                Assert.NotNull(play.Game.Find<BackGroundScreenB>());
            }
        }

        [Fact]
        public void ShadowMapEndGivesBackTheViewportItFound()
        {
            using (GameDriver game = new GameDriver())
            {
                GraphicsDevice device = game.Game.GraphicsDevice;
                // Sets a right-half viewport, with MaxDepth given so the comparison covers a valid
                // depth range, to show that Begin and End restore the viewport that was set rather
                // than a full-screen one.
                Viewport part = new Viewport { X = 640, Width = 640, Height = 720, MaxDepth = 1 };
                device.Viewport = part;
                ShadowMap.Begin(device, Color.White);
                ShadowMap.End(device);
                Assert.Equal(part, device.Viewport);
            }
        }
    }
}
