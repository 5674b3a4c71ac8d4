/*
 * Abstract base for 2D sprite effects. It supplies empty virtual LoadContent, Initialize, Dispose,
 * Update and Draw hooks for subclasses to override, and a protected isActive flag for subclasses
 * to set and check. Four protected helpers each return a per-frame step for linear change: the
 * total change from start to end, divided by the duration in milliseconds, times this frame's
 * elapsed milliseconds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

using WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// 2Dスプライト用のアニメーションクラスの基礎クラス
    ///  2011/03/08
    /// </summary>
    public abstract class SpriteAnimation
    {
        #region フィールド

        /// <summary>
        /// Set and read only by subclasses; the base class never reads it.
        /// </summary>
        protected bool isActive;     //アクティブかどうか

        #endregion フィールド

        #region メソッド

        protected SpriteAnimation() {}


        /// <summary>
        /// コンテンツマネージャー
        /// </summary>
        /// <param name="content"></param>
        public virtual void LoadContent( ScreenManager screenManager, ContentManager content) { }

        /// <summary>
        /// イニシャライズ
        /// </summary>
        public virtual void Initialize() { }

        /// <summary>
        /// ディスポーズ
        /// </summary>
        public virtual void Dispose() { }



        /// <summary>
        /// アルファ値を計算する
        /// </summary>
        /// <param name="startAlpha">開始値</param>
        /// <param name="endAlpha">終了値</param>
        /// <param name="time">掛かる時間</param>
        /// <param name="gameTime">ゲームタイム</param>
        protected float  CalculateAlphaValue( float startAlpha, float endAlpha, TimeSpan time, GameTime gameTime )
        {
            // Returns a delta to add, not the new value: 0 to 255 over 500 ms with a 16 ms frame
            // gives 255/500*16 = 8.16. The duration must be nonzero, because a zero TimeSpan
            // divides by zero and yields infinity or NaN.
            float alpha =  ((endAlpha - startAlpha) / (float)time.TotalMilliseconds) * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            return alpha;
        }

        /// <summary>
        /// 拡大縮小値を計算する
        /// </summary>
        /// <param name="startScale">開始値</param>
        /// <param name="endScale">終了値</param>
        /// <param name="time">掛かる時間</param>
        /// <param name="gameTime">ゲームタイム</param>
        /// <returns></returns>
        protected float CalculateScaleValue(float startScale, float endScale, TimeSpan time, GameTime gameTime)
        {
            // Same linear step as the alpha helper: scale 1 to 2 over 1000 ms with a 20 ms frame
            // gives 0.02. A shrink, where end is below start, gives a negative step.
            float scale = ((endScale - startScale) / (float)time.TotalMilliseconds) * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            return scale;
        }

        /// <summary>
        /// 角度計算
        /// </summary>
        /// <param name="startRotate">開始値</param>
        /// <param name="endRotate">終了値</param>
        /// <param name="time">掛かる時間</param>
        /// <param name="gameTime">ゲームタイム</param>
        /// <returns></returns>
        protected float CalculateRotateValue(float startRotate, float endRotate, TimeSpan time, GameTime gameTime)
        {
            // Works in whatever unit start and end use, and the step is not wrapped. For example,
            // 0 to 2π over 1000 ms with a 16 ms frame gives about 0.1005.
            float rotate = ((endRotate - startRotate) / (float)time.TotalMilliseconds) * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            return rotate;
        }

        /// <summary>
        /// ベクトル値を計算する
        /// </summary>
        protected Vector2 CalculateVector2Value(Vector2 startVec, Vector2 endVec, TimeSpan time, GameTime gameTime)
        {
            //計算
            Vector2 value = ((endVec - startVec) / (float)time.TotalMilliseconds) * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Each component is divided and scaled separately: (0,0) to (100,-50) over 500 ms with
            // a 10 ms frame gives (2,-1).
            return value;

        }

        /// <summary>
        /// Empty defaults let callers hold any subclass as a SpriteAnimation and call Update and
        /// Draw each frame. A subclass overrides only the hooks it needs.
        /// </summary>
        public virtual void Update( GameTime gameTime ){}
        public virtual void Draw( GameTime gameTime ,ScreenManager screenManager){}

        #endregion メソッド
    }
}
