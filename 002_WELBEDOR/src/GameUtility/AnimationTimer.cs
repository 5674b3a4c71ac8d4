/*
 * Measures how far a timed animation has run. A caller creates it with a duration, calls Begin to
 * zero the clock, then calls Update once per frame. Each Update adds that frame's elapsed game
 * time to CurrentTime and sets Progressed to CurrentTime divided by Duration, clamped to the range
 * 0 to 1.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using WELBEDOR.GameUtility;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// CurrentTime keeps growing past Duration while Progressed stays at 1. With a 500 ms duration,
    /// updates totalling 250 ms give 0.5, and updates totalling 600 ms give 1. Calling Begin again
    /// restarts the same timer without making a new instance.
    /// </summary>
    public class AnimationTimer
    {
        #region プロパティ
        /// <summary>
        /// 再生時間
        /// </summary>
        public TimeSpan Duration { get; private set; }

        /// <summary>
        /// 進行状態。
        /// 0 ～ 1
        /// </summary>
        public float Progressed { get; private set; }

        /// <summary>
        /// 現在時刻
        /// Beginで０
        /// </summary>
        public TimeSpan CurrentTime { get; private set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public AnimationTimer(TimeSpan duration)
        {
            // 指定された再生時間を代入
            Duration = duration;
        }
        #endregion

        #region メソッド
        /// <summary>
        /// アニメーションの開始時に呼ぶ。
        /// 進行度情報をクリアする。
        /// </summary>
        public void Begin()
        {
            // 進行度情報クリア
            Progressed = 0f;
            // 現在時刻も初期化
            CurrentTime = TimeSpan.Zero;
        }

        /// <summary>
        /// 各フレームで呼ぶことで、進行度情報を更新する。
        /// </summary>
        /// <param name="gameTime">経過時間。Effect全体で同じものを使う</param>
        public void Update(GameTime gameTime)
        {
            // 現在時刻を更新
            CurrentTime += gameTime.ElapsedGameTime;
            // 再生時間をミリ秒に変換して、Progressed 値を計算する
            Progressed = MathHelper.Clamp(
                (float)(CurrentTime.TotalMilliseconds /
                        Duration.TotalMilliseconds), 0f, 1f);
        }
        #endregion
    }
}
