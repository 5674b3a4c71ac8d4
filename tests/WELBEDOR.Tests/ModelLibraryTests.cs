/*
 * Loads the hand and room models through the game's content pipeline in a real XNA Game, then
 * checks their data and drawing. Each test gets a fresh Game whose first frame creates the
 * graphics device before any model loads. The hand tests compare bone world matrices from
 * GetBoneMatrix with keyframe transforms. They also compare the flattened skin transforms, which
 * SkinTransform rebuilds into matrices, with inverse-bind times world, all within AssertNear's
 * tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinningModel;
using StandardModelLibrary;
using Xunit;

namespace WELBEDOR.Tests
{
    /// <summary>
    /// Both model libraries, loaded from the placeholder content through their own readers, as the game loads them.
    /// </summary>
    public class ModelLibraryTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test has its own Game, disposed in
        /// Dispose.
        /// </summary>
        readonly Game game = new Game();

        public ModelLibraryTests()
        {
            // As WELBEDORGame: a GraphicsDeviceManager, content under "Content"; the first frame creates the device.
            new GraphicsDeviceManager(game);
            game.Content.RootDirectory = "Content";
            game.RunOneFrame();
        }

        public void Dispose()
        {
            game.Dispose();
        }

        [Theory]
        [InlineData(@"GameModel\Hand\l_hand")]
        [InlineData(@"GameModel\Hand\r_hand")]
        public void HandHasTake001AndItsBonesStartInTheBindPose(string assetName)
        {
            SkinModel hand = game.Content.Load<SkinModel>(assetName);

            // The model must hold exactly one take, lasting under a second.
            Assert.Equal(new[] { "Take 001" }, hand.TakeNames);
            Assert.InRange(hand.Takes["Take 001"].Duration, TimeSpan.FromMilliseconds(1), TimeSpan.FromMilliseconds(999));
            Assert.InRange(hand.BoneNames.Count, 2, 16);
            // Exactly one model part, drawn with the skinning effect.
            Assert.IsType<SkinModelEffect>(Assert.Single(hand.ModelParts).Effect);
            // Loading plays the take from time 0, where the pose is the bind pose: every skin transform is identity.
            for (int bone = 0; bone < hand.BoneNames.Count; bone++)
            {
                AssertNear(Matrix.Identity, SkinTransform(hand, bone));
            }
        }

        [Fact]
        public void UpdateSetsEachKeyedBoneToItsLastKeyframe()
        {
            SkinModel hand = game.Content.Load<SkinModel>(@"GameModel\Hand\r_hand");
            // World matrices are captured before Update. They build the inverse-bind part of the
            // expected skin transforms and prove that each keyed bone moved.
            Matrix[] bindWorld = hand.BoneNames.Select(hand.GetBoneMatrix).ToArray();
            TimeSpan time = TimeSpan.FromMilliseconds(250);

            hand.Update(time, false);

            // The placeholder's take bends the thumb, whose bones hang from "hand".
            Dictionary<string, string> parents = new Dictionary<string, string> { { "thumb_1", "hand" }, { "thumb_2", "thumb_1" }, { "thumb_3", "thumb_2" } };
            // For each bone, the last keyframe at or before 250 ms is the one Update must have
            // applied.
            foreach (var keyframe in hand.Takes["Take 001"].KeyFrames.Where(k => k.Time <= time).GroupBy(k => k.Bone).Select(g => g.Last()))
            {
                string name = hand.BoneNames[keyframe.Bone];
                Matrix world = hand.GetBoneMatrix(name);
                // XNA multiplies row vectors, so world = keyframe × parent world. parents[name]
                // throws for any bone not in the map, so the take must key only the thumb bones.
                AssertNear(keyframe.Transform * hand.GetBoneMatrix(parents[name]), world);
                // The skin transform is the inverse bind world times the current world, which is
                // identity for a bone that has not moved.
                AssertNear(Matrix.Invert(bindWorld[keyframe.Bone]) * world, SkinTransform(hand, keyframe.Bone));
                Assert.NotEqual(bindWorld[keyframe.Bone], world);
            }
        }

        [Fact]
        public void LoopingTakeWrapsAndAnEarlierTimePlaysFromTheStart()
        {
            SkinModel hand = game.Content.Load<SkinModel>(@"GameModel\Hand\l_hand");
            TimeSpan duration = hand.Takes["Take 001"].Duration;
            hand.Update(TimeSpan.FromMilliseconds(100), false);
            Matrix early = hand.GetBoneMatrix("thumb_3");
            // With true, the 300 ms is added to the current 100 ms, so late is the pose at 400 ms.
            // The final assert relies on this.
            hand.Update(TimeSpan.FromMilliseconds(300), true);
            Matrix late = hand.GetBoneMatrix("thumb_3");
            Assert.NotEqual(early, late);

            // With false, the time is set outright, so going back to 100 ms reproduces early
            // exactly.
            hand.Update(TimeSpan.FromMilliseconds(100), false);
            Assert.Equal(early, hand.GetBoneMatrix("thumb_3"));

            // The looping take wraps duration + 400 ms to the same point as 400 ms, the time of
            // late.
            hand.Update(duration + TimeSpan.FromMilliseconds(400), false);
            Assert.Equal(late, hand.GetBoneMatrix("thumb_3"));
        }

        [Theory]
        [InlineData(@"GameModel\room_01")]
        [InlineData(@"GameModel\room_02")]
        public void RoomDrawsEachPartWithItsStandardModelEffect(string assetName)
        {
            StandardModel room = game.Content.Load<StandardModel>(assetName);
            Assert.NotEmpty(room.ModelParts);
            Assert.All(room.ModelParts, part => Assert.IsType<StandardModelEffect>(part.Effect));

            // The draw gets its own DrawLog frame, so LastFrame holds only this room's calls, one
            // per model part.
            DrawLog.BeginFrame();
            room.Draw(game.GraphicsDevice);
            DrawLog.EndFrame();

            Assert.Equal(room.ModelParts.Count, DrawLog.LastFrame.Count);
        }

        static Matrix SkinTransform(SkinModel model, int bone)
        {
            // The skin transforms form a flat Vector4 array with four rows per bone, so bone 2
            // takes entries 8 to 11.
            Vector4[] rows = model.GetSkinTransformsAsVector4().Skip(bone * 4).Take(4).ToArray();
            return new Matrix(rows[0].X, rows[0].Y, rows[0].Z, rows[0].W, rows[1].X, rows[1].Y, rows[1].Z, rows[1].W,
                rows[2].X, rows[2].Y, rows[2].Z, rows[2].W, rows[3].X, rows[3].Y, rows[3].Z, rows[3].W);
        }

        static void AssertNear(Matrix expected, Matrix actual)
        {
            Func<Matrix, float[]> values = m => new[] { m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
                m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44 };
            // All 16 elements are compared within 1e-4, so float rounding from inversion and
            // multiplication does not fail the test. The message shows both matrices.
            Assert.True(values(expected).Zip(values(actual), (e, a) => Math.Abs(e - a)).All(d => d < 1e-4f), "expected " + expected + ", got " + actual);
        }
    }
}
