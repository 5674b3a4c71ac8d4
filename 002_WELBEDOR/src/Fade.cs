/*
 * Draws a rectangle of one colour over the whole viewport and moves its alpha between 0 and 255 to
 * fade the screen in or out. RegistEffect sets the direction, colour and rate. Update moves alpha
 * by that rate times the elapsed milliseconds. Draw paints the rectangle at that alpha and raises
 * the completion flags that callers poll. A fade-in calls Reset once it is transparent, while a
 * fade-out holds at full opacity until Reset is called from outside.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace WELBEDOR
{
    /// <summary>
    /// Screen遷移演出クラス
    /// </summary>
    public class Fade : DrawableGameComponent
    {
        #region エフェクトタイプ

        /// <summary>
        /// Screenエフェクトのタイプ
        /// </summary>
        public enum FadeType
        {
            None,
            In,
            Out
        }

        #endregion

        #region 内部変数定義

        /// <summary>
        /// Sprite
        /// </summary>
        private SpriteBatch spriteBatch;
        /// <summary>
        /// 描画テクスチャ
        /// </summary>
        private Texture2D textureFade;

        /// <summary>
        /// フェードの状態
        /// </summary>
        private FadeType fadeType;

        /// <summary>
        /// α値
        /// </summary>
        private double alpha;
        /// <summary>
        /// フェード値
        /// </summary>
        private double fadeSpacing;

        /// <summary>
        /// 描画色
        /// </summary>
        private Color color;

        /// <summary>
        /// 描画矩形
        /// </summary>
        private Rectangle rectDraw;

        #endregion

        #region 外部参照変数

        private bool finishFadeOut;

        /// <summary>
        /// フェードアウトの完了判定
        /// </summary>
        public bool FinishFadeOut
        {
            get { return this.finishFadeOut; }
        }

        private bool finishFadeIn;

        /// <summary>
        /// フェードインの完了判定
        /// </summary>
        public bool FinishFadeIn
        {
            get { return this.finishFadeIn; }
        }

        #endregion

        #region
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="game">ゲームインスタンス</param>
        public Fade(Game game)
            : base(game)
        {
            this.Reset();
            // The highest DrawOrder makes this component draw after the game's other drawable
            // components, so the overlay covers them.
            this.DrawOrder = int.MaxValue;
        }

        /// <summary>
        /// Content読み込み
        /// </summary>
        protected override void LoadContent()
        {
            // SpriteBatch
            this.spriteBatch = new SpriteBatch(this.GraphicsDevice);
            // A 1x1 white texture is enough: SpriteBatch stretches it to rectDraw and multiplies
            // it by the tint, so the fade colour comes entirely from the Color passed to Draw.
            this.textureFade = new Texture2D(this.GraphicsDevice, 1, 1, 0, TextureUsage.None, SurfaceFormat.Color);
            this.textureFade.SetData<Color>(new Color[] { Color.White });

            // The rectangle takes the viewport size at load time and is not updated later, so a
            // later viewport change keeps the old size.
            this.rectDraw.X = 0;
            this.rectDraw.Y = 0;
            this.rectDraw.Width = this.GraphicsDevice.Viewport.Width;
            this.rectDraw.Height = this.GraphicsDevice.Viewport.Height;

            base.LoadContent();
        }
        /// <summary>
        /// Content開放
        /// </summary>
        protected override void UnloadContent()
        {
            if (this.textureFade != null)
            {
                this.textureFade.Dispose();
                this.textureFade = null;
            }
            if (this.spriteBatch != null)
            {
                this.spriteBatch.Dispose();
                this.spriteBatch = null;
            }

            base.UnloadContent();
        }

        /// <summary>
        /// フェード状態リセット処理
        /// </summary>
        public void Reset()
        {
            // Reset puts alpha at 0, so the next Draw reports FinishFadeIn as true even if no fade
            // has run; it is also the only place FinishFadeOut is cleared.
            this.fadeType = FadeType.None;
            this.alpha = 0;
            this.color = Color.Black;
            this.finishFadeOut = false;
            this.finishFadeIn = false;
        }
        /// <summary>
        /// 起動検知セット処理
        /// </summary>
        /// <param name="fadeType">起動するフェードの種類</param>
        /// <param name="color">フェードのカラー</param>
        /// <param name="second">演出時間</param>
        public void RegistEffect(FadeType fadeType, Color color, System.TimeSpan second)
        {
            if (fadeType == FadeType.In)
            {
                // A fade-in starts fully opaque and counts down; a fade-out starts transparent and
                // counts up.
                this.alpha = 255;
            }
            else if (fadeType == FadeType.Out)
            {
                this.alpha = 0;
            }
            else
            {
                // FadeType.None returns before any field is touched, leaving a running fade as it
                // was.
                return;
            }

            this.fadeType = fadeType;
            this.color = color;
            // Rate in alpha per millisecond, e.g. 500 ms gives 255 / 500 = 0.51, about 8.5 per
            // 16.7 ms frame, so the fade takes about 30 frames.
            this.fadeSpacing = 255 / second.TotalMilliseconds;
        }

        /// <summary>
        /// フェードの処理中かどうかを取得する
        /// </summary>
        /// <returns>演出している:true 演出していない:false</returns>
        public bool IsFading()
        {
            if (this.fadeType != FadeType.None)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            if (this.fadeType == FadeType.In)
            {
                // When alpha reaches zero or below, Reset snaps it to exactly 0 and sets the type
                // to None, which stops Draw from painting.
                this.alpha -= this.fadeSpacing * gameTime.ElapsedGameTime.TotalMilliseconds;

                // トランジション完了
                if (this.alpha <= 0f)
                {
                    this.Reset();
                }
            }
            else if (this.fadeType == FadeType.Out)
            {
                this.alpha += this.fadeSpacing * gameTime.ElapsedGameTime.TotalMilliseconds;

                // A finished fade-out is clamped at 255 and keeps FadeType.Out, so IsFading stays
                // true and the opaque rectangle keeps being drawn until Reset.
                if (this.alpha >= 255)
                {
                    this.alpha = 255;
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// 描画処理
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Paints while a fade-in still has alpha above zero, or at any point of a fade-out,
            // including its held opaque end.
            if (((this.fadeType == FadeType.In) &&
                (this.alpha > 0f)) ||
                (this.fadeType == FadeType.Out))
            {
                if ((this.spriteBatch != null) && (this.textureFade != null))
                {
                    Color tempColor = this.color;
                    // The cast truncates, e.g. 127.9 becomes 127; alpha stays within 0–255 here,
                    // so it never wraps.
                    tempColor.A = (byte)this.alpha;

                    // 描画
                    this.spriteBatch.Begin();
                    this.spriteBatch.Draw(this.textureFade, this.rectDraw, tempColor);
                    this.spriteBatch.End();
                    // 半透明描画を始めてしまったらRenderStatesを元に戻さないといけない
                    SpriteBatchHelper.Restore(this.GraphicsDevice);


                    // FinishFadeOut is raised here rather than in Update, so it turns true only
                    // after a fully opaque frame has actually been drawn.
                    if (this.fadeType == FadeType.Out && this.alpha == 255)
                    {
                        this.finishFadeOut = true;
                    }
                }
            }

            // FinishFadeIn is recomputed every frame: true whenever alpha is exactly 0, including
            // the idle state after Reset, and false while any alpha remains.
            if (this.alpha == 0)
            {
                // INフェードキー
                this.finishFadeIn = true;
            }
            else
            {
                this.finishFadeIn = false;
            }

            base.Draw(gameTime);
        }
    }
    #endregion
}
