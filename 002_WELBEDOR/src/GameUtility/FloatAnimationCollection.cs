/*
 * Plays a piecewise-linear float track over the FloatKeyFrame entries held in the base Collection.
 * Begin rewinds to the first frame and starts playback. Each Update adds frame time, interpolates
 * currentValue between the current frame and the next by their KeyTimes, and moves to the next
 * segment once time passes the next frame. After the last segment it either restarts through Begin
 * when IsRepeat is set or sets IsCompleted. Frames need ascending KeyTimes and there must be at
 * least two, because Update always reads the frame after the current one.
 */
#region Using Statements
using System;
using System.Collections.ObjectModel;

using Microsoft.Xna.Framework;
#endregion

namespace WELBEDOR.GameUtility
{
    public class FloatAnimationCollection : Collection<FloatKeyFrame>
    {
        #region member

        /// <summary>
        /// 現在の時間
        /// </summary>
        TimeSpan currentTime;

        /// <summary>
        /// 現在の場所
        /// </summary>
        public float currentValue;

        /// <summary>
        /// 現在の再生しているキーフレームのインデックス
        /// </summary>
        int currentKeyIndex;

        /// <summary>
        /// 再生し終わった
        /// </summary>
        public bool IsCompleted;

        /// <summary>
        /// 繰り返しを許可するか
        /// </summary>
        public bool IsRepeat;

        /// <summary>
        /// アニメーションをやっているか
        /// </summary>
        bool isAnimating;
        #endregion

        #region start animation
        /// <summary>
        /// アニメーションスタート
        /// </summary>
        public void Begin()
        {
            // Rewinding time and index together restarts from the first segment; IsCompleted is
            // cleared so a finished, non-repeating track can be replayed.
            currentTime = TimeSpan.Zero;
            currentKeyIndex = 0;
            isAnimating = true;
            IsCompleted = false;
        }
        #endregion

 
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            if (isAnimating)
            {
                //現在の経過時間取得
                currentTime += gameTime.ElapsedGameTime;

                // 次のキーフレームまでの時間取得
                TimeSpan span = this[currentKeyIndex + 1].KeyTime - this[currentKeyIndex].KeyTime;
                // 何割移動するか
                double progressed = (currentTime.TotalSeconds - this[currentKeyIndex].KeyTime.TotalSeconds)
                    / span.TotalSeconds;

                // キーフレームが飛ばされていたら移動終了
                if (progressed > 1.0)
                {
                    // If time has jumped past the next frame, the value snaps to that frame's
                    // value instead of overshooting it.
                    currentValue = this[currentKeyIndex + 1].Value;
                    progressed -= 1.0;
                }
                else
                {
                    // 現在地を移動割合をもとに計算取得
                    currentValue = this[currentKeyIndex].Value
                     + (this[currentKeyIndex + 1].Value - this[currentKeyIndex].Value) * (float)progressed;
                }

                // At most one segment is advanced per Update, so a long frame that skips several
                // keyframes is caught up over the following updates, each snapping to a frame
                // value.
                if (currentTime > this[currentKeyIndex + 1].KeyTime)
                {
                    currentKeyIndex++;
                    // Reaching the last frame's index means no segment remains after it.
                    if (currentKeyIndex >= this.Items.Count - 1)
                    {
                        Completed();
                    }
                }
            }
        }


        /// <summary>
        /// アニメーションの終了処理
        /// </summary>
        private void Completed()
        {
            isAnimating = false;
            //  繰り返しが許可されていたら
            if (IsRepeat)
            {
                // Repeating restarts at time zero, so any time already past the last frame is
                // dropped rather than carried into the next loop.
                Begin();
            }
            // 繰り返しが許可されていなかったら
            else
            {
                IsCompleted = true;
            }

        }
    }
}
