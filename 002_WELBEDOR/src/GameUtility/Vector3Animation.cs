/*
 * Moves a Vector3 in a straight line from From to To over Duration. Progress comes from an
 * AnimationTimer built with the same duration. Begin restarts the timer and activates the
 * animation. Each Update advances the timer and sets Current to From plus the full offset scaled
 * by the timer's progress. Once progress reaches 1, Current snaps to To and the animation switches
 * itself off.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace WELBEDOR.GameUtility
{
    public class Vector3Animation
    {
        #region member
        /// <summary>
        /// アニメーションの開始位置
        /// </summary>
        public Vector3 From { get; private set; }

        /// <summary>
        /// アニメーションの終了位置
        /// </summary>
        public Vector3 To { get; private set; }

        /// <summary>
        /// アニメーション終了時間
        /// </summary>
        public TimeSpan Duration { get; private set; }

        /// <summary>
        /// アニメーションの現在位置
        /// </summary>
        public Vector3 Current { get; private set; }

        /// <summary>
        /// アニメーションが動作中かを取得する
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        /// 経過時間
        /// </summary>
        TimeSpan currentTime;

        AnimationTimer timer;
        #endregion

        #region Vector3Animation
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="duration"></param>
        public Vector3Animation(Vector3 from, Vector3 to, TimeSpan duration)
        {
            From = from;
            To = to;
            // Current starts at From and IsActive stays false until Begin, so an animation that
            // has not started reports its start position.
            Current = from;
            timer = new AnimationTimer(duration);
            Duration = duration;

        }
        #endregion

        #region schedule
        /// <summary>
        /// アニメーションスタート
        /// </summary>
        public void Begin()
        {
            currentTime = TimeSpan.Zero;
            timer.Begin();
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
                // Example: From (0,0,0), To (10,0,0) and progress 0.25 give Current (2.5,0,0).
                timer.Update(gameTime);
                //常に目的地までのベクトルを計算し、経過時間から位置を取得する
                Current = From + Vector3.Multiply(To - From,(float)timer.Progressed);

                // Snapping to To removes any overshoot if the timer reports progress above 1, so
                // the final Current is exactly To.
                if (timer.Progressed >= 1)
                {
                    Current = To;
                    IsActive = false;
                }

            }
        }
        #endregion
    }
}
