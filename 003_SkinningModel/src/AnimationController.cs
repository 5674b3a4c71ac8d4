using System;
using Microsoft.Xna.Framework;

namespace SkinningModel
{
    /// <summary>
    /// アニメーション制御クラス
    /// </summary>
    public class AnimationController
    {
        /// <summary>
        /// スキンデータ
        /// </summary>
        private SkinData skinningData;

        /// <summary>
        /// 再生中のテイク
        /// </summary>
        private AnimationTake currentTake;

        /// <summary>
        /// 再生中のテイクの現在時間
        /// </summary>
        private TimeSpan currentTime;

        /// <summary>
        /// 次に適用するキーフレームの番号
        /// </summary>
        private int currentKeyframe;

        /// <summary>
        /// ループを行うかどうか
        /// </summary>
        private bool isLoop;

        private Matrix[] boneTransforms;
        private Matrix[] worldTransforms;
        private Matrix[] skinTransforms;

        /// <summary>
        /// 初期化を行う
        /// </summary>
        /// <param name="skinData"></param>
        public AnimationController(SkinData skinData)
        {
            skinningData = skinData;
            boneTransforms = new Matrix[skinData.BindPose.Count];
            worldTransforms = new Matrix[skinData.BindPose.Count];
            skinTransforms = new Matrix[skinData.BindPose.Count];
        }

        /// <summary>
        /// ボーンごとのモデル空間での変換行列
        /// </summary>
        public Matrix[] WorldTransforms
        {
            get { return worldTransforms; }
        }

        /// <summary>
        /// ボーンごとのスキニング行列(逆バインドポーズ × ワールド)
        /// </summary>
        public Matrix[] SkinTransforms
        {
            get { return skinTransforms; }
        }

        /// <summary>
        /// テイク開始
        /// </summary>
        /// <param name="take"></param>
        /// <param name="loop"></param>
        /// <param name="weight">ブレンドの重み。再生するテイクは一つだけなので、姿勢には掛けない</param>
        public void StartTake(AnimationTake take, bool loop, float weight)
        {
            // Every bone goes back to the bind pose and the take plays from its start.
            currentTake = take;
            isLoop = loop;
            Rewind();
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="time">時間</param>
        /// <param name="relativeToCurrentTime">時間を現在時間からの経過時間とするかどうか</param>
        public void Update(TimeSpan time, bool relativeToCurrentTime)
        {
            if (relativeToCurrentTime)
            {
                time += currentTime;
            }

            // A looping take wraps at its duration; any other take stops at its end.
            TimeSpan duration = currentTake.Duration;
            if (isLoop)
            {
                time = TimeSpan.FromTicks(time.Ticks % duration.Ticks);
            }
            else if (time > duration)
            {
                time = duration;
            }

            // Going back in time plays the take again from its start.
            if (time < currentTime)
            {
                Rewind();
            }
            currentTime = time;

            // The keyframes are in time order: each one up to the current time sets its bone's local
            // transform.
            while (currentKeyframe < currentTake.KeyFrames.Count && currentTake.KeyFrames[currentKeyframe].Time <= time)
            {
                Keyframe keyframe = currentTake.KeyFrames[currentKeyframe++];
                boneTransforms[keyframe.Bone] = keyframe.Transform;
            }

            // A parent always comes before its children, so its world transform is ready first.
            for (int bone = 0; bone < boneTransforms.Length; bone++)
            {
                int parent = skinningData.SkeletonHierarchy[bone];
                worldTransforms[bone] = parent < 0 ? boneTransforms[bone] : boneTransforms[bone] * worldTransforms[parent];
                skinTransforms[bone] = skinningData.InverseBindPose[bone] * worldTransforms[bone];
            }
        }

        /// <summary>
        /// バインドポーズに戻してテイクの先頭から再生し直す
        /// </summary>
        private void Rewind()
        {
            skinningData.BindPose.CopyTo(boneTransforms, 0);
            currentTime = TimeSpan.Zero;
            currentKeyframe = 0;
        }
    }
}
