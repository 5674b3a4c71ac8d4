/*
 * Plays a one-shot call-out. The image fades in while shrinking from 2.5x to normal size, holds,
 * then fades out and goes inactive. LoadContent must run before Initialize, because Initialize
 * reads the texture size. StartAnimation re-runs Initialize and sets isActive, and each Update
 * then moves one sprite through FadeIn, Idle and FadeOut using the frame's elapsed milliseconds.
 * When the fade-out reaches zero, IsFinish becomes true and isActive false, so Draw stops
 * rendering.
 */
namespace WELBEDOR.GameUtility
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using WELBEDOR.GameManager;

    /// <summary>
    /// 「Fight!!」コールのアニメーションクラス
    /// </summary>
    public class FightCallSpriteAnimation : SpriteAnimation
    {
        /// <summary>
        /// これはFadeInにかける時間
        /// </summary>
        readonly TimeSpan fadeInTime = TimeSpan.FromMilliseconds(100);
		
		/// <summary>
        /// これはす徐々に消えていく為にかける時間
        /// </summary>
        readonly TimeSpan fadeOutTime = TimeSpan.FromMilliseconds(400);

        /// <summary>
        /// 文字を変化させる時間
        /// </summary>
        readonly TimeSpan changeScaleTime = TimeSpan.FromMilliseconds(200);

        /// <summary>
        /// 待機している時間。この値を超えると終了
        /// </summary>
        readonly TimeSpan idleTime = TimeSpan.FromMilliseconds(700);

        /// <summary>
        /// 文字を描画する座標
        /// </summary>
        readonly Vector2 drawPosition = new Vector2(640, 200);

        /// <summary>
        /// 文字の開始スケール値
        /// </summary>
        const float startScale = 2.5f;

        /// <summary>
        /// 文字の終了スケール値
        /// </summary>
        const float endScale = 1.0f;

        /// <summary>
        /// 文字を表示するスプライト
        /// </summary>
        SpriteStatus gameStart;

        /// <summary>
        /// 待機の経過時間
        /// </summary>
        TimeSpan idleElapseTime;

        /// <summary>
        /// アニメーションが終了したかどうか取得、設定する
        /// </summary>
        public bool IsFinish { get; set; }

        public FightCallSpriteAnimation()
            : base()
        {
        }
		
        /// <summary>
        ///  コンテンツをロードする
        /// </summary>
        /// <param name="screenManager">画面管理</param>
        /// <param name="content">コンテンツ</param>
		public override void LoadContent(ScreenManager screenManager, ContentManager content)
		{
            // A new SpriteStatus is created on each load; Dispose releases it.
            gameStart = new SpriteStatus();
            gameStart.Texture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\FightCall", content));
			
			base.LoadContent(screenManager, content);
		}

        public override void Initialize()
        {
            // 中央に
            gameStart.Origin = new Vector2(gameStart.Texture.Width / 2f, gameStart.Texture.Height / 2f);
            gameStart.Position = drawPosition;

            // 色とスケール値は最初から設定しておく
            gameStart.Scale = startScale;
            // Starting at alpha 0 and scale 2.5 means the image begins invisible and oversized.
            gameStart.Alpha = 0;

            // FadeIn状態にして、更新
            gameStart.AlphaState = AlphaState.FadeIn;
            // Pushes the starting values into the sprite right away, so a Draw before the first
            // Update uses them.
            gameStart.Update();

            // アニメーションする前に経過時間を消しておく
            idleElapseTime = TimeSpan.Zero;

            IsFinish = false;

            // 最初は非アクティブに設定する
            isActive = false;

            base.Initialize();
        }

        public override void Dispose()
        {
            if (gameStart != null)
            {
                gameStart.Dispose();
                gameStart = null;
            }

            base.Dispose();
        }

        public void StartAnimation()
        {
            // Initialize clears isActive, so isActive must be set after this call.
            Initialize();

            isActive = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (isActive)
            {
                float ms = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                // FadeIn状態であれば、文字のスケール値を小さくして、フェードイン状態にしていく
                if (gameStart.AlphaState == AlphaState.FadeIn)
                {
                    // 不透明度の計算 ここから
                    float addAlphaValue = 255f / (float)fadeInTime.TotalMilliseconds;
                    // 255 / 100 ms = 2.55 per ms; a 16.7 ms frame adds about 42.5, so full opacity
                    // is reached in 100 ms.
                    gameStart.Alpha += addAlphaValue * ms;
                    if (gameStart.Alpha >= 255)
                    {
                        gameStart.Alpha = 255;
                    }
                    // ここまで

                    // スケール値の計算 ここから
                    float addScaleValue = -1.5f / (float)changeScaleTime.TotalMilliseconds;
                    // -1.5 / 200 ms spans startScale 2.5 down to endScale 1.0, so at 16.7 ms per
                    // frame the scale drops about 0.125 per frame. The move to Idle depends only
                    // on the scale, so the fade-in phase lasts the full 200 ms even though opacity
                    // peaks at 100 ms.
                    gameStart.Scale += addScaleValue * ms;
                    if (gameStart.Scale <= endScale)
                    {
                        gameStart.Scale = endScale;

                        // 文字が最小サイズになったら、Idle状態にして、しばらく
                        // 待機した後、フェードアウトに入る
                        gameStart.AlphaState = AlphaState.Idle;
                    }
                    // ここまで
                }
                else if (gameStart.AlphaState == AlphaState.Idle)
                {
                    idleElapseTime += gameTime.ElapsedGameTime;
                    // Holds for 700 ms of accumulated game time before fading out.
                    if (idleElapseTime >= idleTime)
                    {
                        gameStart.AlphaState = AlphaState.FadeOut;
                    }
                }
                else if (gameStart.AlphaState == AlphaState.FadeOut)
                {
                    // -255 / 400 ms = -0.6375 per ms, so opacity falls from 255 to 0 in 400 ms;
                    // the whole call lasts about 200 + 700 + 400 = 1300 ms.
                    float addAlphaValue = -255f / (float)fadeOutTime.TotalMilliseconds;
                    gameStart.Alpha += addAlphaValue * ms;
                    if (gameStart.Alpha <= 0)
                    {
                        gameStart.Alpha = 0;

                        // IsFinish stays true until the next Initialize, so callers can poll it
                        // after the image has vanished.
                        IsFinish = true;

                        // フェードアウトが終わったら非アクティブにする
                        isActive = false;
                    }
                }

                // 設定した値からスプライトを更新
                gameStart.Update();
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            // Nothing is drawn before StartAnimation or after the fade-out ends.
            if (isActive)
            {
                SpriteBatch spriteBatch = screenManager.SpriteBatch;
                spriteBatch.Begin();
                gameStart.Draw(spriteBatch);
                spriteBatch.End();

                SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
            }

            base.Draw(gameTime, screenManager);
        }
    }
}
