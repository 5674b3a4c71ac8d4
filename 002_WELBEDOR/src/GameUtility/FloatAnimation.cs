/*
 * Linearly interpolates one float from From to To over Duration, driven by frame time. The
 * constructor sets Current to the start value but leaves the animation inactive. Begin resets
 * elapsed time and activates it, and each Update then adds the frame's elapsed time and recomputes
 * Current from the elapsed fraction. Once elapsed time passes Duration, Current is pinned to To
 * and the animation switches itself off.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace WELBEDOR.GameUtility
{
    public class FloatAnimation
    {
        #region member
        /// <summary>
        /// 開始値を取得、変更を行う
        /// </summary>
        public float From { get; private set; }

        /// <summary>
        /// 終了値を取得、変更を行う
        /// </summary>
        public float To { get; private set; }

        /// <summary>
        /// アニメーション時間を取得、変更を行う
        /// </summary>
        public TimeSpan Duration { get; private set; }

        /// <summary>
        /// アニメーション値を取得する
        /// </summary>
        public float Current { get; private set; }

        /// <summary>
        /// Animationが動作中かを取得する
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        /// 経過時間
        /// </summary>
        private TimeSpan currentTime;

        #endregion

        #region initialize
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="duration"></param>
        public FloatAnimation(float from, float to, TimeSpan duration)
        {
            From = from;
            To = to;
            Duration = duration;
            // Reading Current before Begin, or before the first Update after it, therefore gives
            // the start value.
            Current = from;
        }
        #endregion

        #region schedule
        /// <summary>
        /// アニメーションスタート
        /// </summary>
        public void Begin()
        {
            // Calling Begin again restarts from zero elapsed time, but Current keeps its old value
            // until the next Update.
            currentTime = TimeSpan.Zero;
            IsActive = true;
        }
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            if (IsActive)
            {
                // 経過時間を取得
                currentTime += gameTime.ElapsedGameTime;

                // 現在の経過割合
                double progressed = currentTime.TotalMilliseconds / Duration.TotalMilliseconds;
                if (progressed < 0)
                {
                    progressed = 0;
                }
                // Example: From 0, To 10, Duration 500 ms gives progressed 0.4 and Current 4 after
                // 200 ms. IsActive clears only once elapsed time exceeds Duration, so at exactly
                // 500 ms Current is 10 while the animation still counts as running.
                if (progressed > 1)
                {
                    progressed = 1;
                    IsActive = false;
                }

                // 上げる割合を計算
                Current = From + (To - From) * (float)progressed;    
            }
        }
        #endregion
    }
}
