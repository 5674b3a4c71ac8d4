using System;
using System.Collections.Generic;

namespace SkinningModel
{
    /// <summary>
    /// テイククラス
    /// </summary>
    public class AnimationTake
    {
        /// <summary>
        /// デュレーションプロパティ
        /// </summary>
        private TimeSpan durationValue;
        
        /// <summary>
        /// キーフレームプロパティ
        /// </summary>
        private IList<Keyframe> keyframesValue;

        /// <summary>
        /// 名前プロパティ
        /// </summary>
        private string nameValue;

        /// <summary>
        /// 初期化を行う
        /// </summary>
        /// <param name="name"></param>
        /// <param name="duration"></param>
        /// <param name="keyframes"></param>
        public AnimationTake(string name, TimeSpan duration, IList<Keyframe> keyframes)
        {
            // Values are stored as given without validation or copying, so later changes to the
            // keyframe list show through KeyFrames.
            nameValue = name;
            durationValue = duration;
            keyframesValue = keyframes;
        }

        /// <summary>
        /// テイクの最大時間
        /// </summary>
        public TimeSpan Duration
        {
            // Length of the take as supplied by the loader; this class does not check it against
            // keyframe times.
            get { return durationValue; }
        }

        /// <summary>
        /// キーフレーム一覧
        /// </summary>
        public IList<Keyframe> KeyFrames
        {
            get { return keyframesValue; }
        }

        /// <summary>
        /// テイク名
        /// </summary>
        public String Name
        {
            get { return nameValue; }
        }

    }
}
