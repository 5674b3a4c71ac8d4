using System;
using WELBEDOR.GameManager;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// リザルト画面で順位のテキスト（○人中○位）を表示する演出クラス
    /// </summary>
    class OrderTextSpriteAnimation : SpriteAnimation
    {
        /// <summary>
        /// 順位テキスト表示スプライト
        /// </summary>
        SpriteStatus orderTextSprite;

        /// <summary>
        /// 順位テキストのソース矩形
        /// </summary>
        Rectangle drawSourceRect;

        /// <summary>
        /// 表示位置（テキストの中心）
        /// </summary>
        readonly Vector2 position;

        /// <summary>
        /// アニメーションが終了したかどうか
        /// </summary>
        public bool IsFinish { get; private set; }

        /// <summary>
        /// フェードイン時間
        /// </summary>
        readonly TimeSpan fadeInTime = TimeSpan.FromMilliseconds(150);

        /// <summary>
        /// 縮小時間
        /// </summary>
        readonly TimeSpan changeScaleTime = TimeSpan.FromMilliseconds(250);

        /// <summary>
        /// 出現時の拡大率
        /// </summary>
        const float bigScale = 2.0f;

        /// <summary>
        /// 表示時の拡大率
        /// </summary>
        const float smallScale = 1.0f;

        /// <summary>
        /// One 256x64 cell per text: the column is the number of players minus one and the row is
        /// the order minus one, so "2nd of 4" is the cell at (768, 64).
        /// </summary>
        readonly Rectangle sourceRect = new Rectangle(0, 0, 256, 64);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="playerNumber">プレイヤー数</param>
        /// <param name="playerOrder">プレイヤーの順位（1から）</param>
        /// <param name="position">表示位置（テキストの中心）</param>
        public OrderTextSpriteAnimation(int playerNumber, int playerOrder, Vector2 position)
        {
            this.position = position;

            drawSourceRect = sourceRect;
            drawSourceRect.X = sourceRect.Width * (playerNumber - 1);
            drawSourceRect.Y = sourceRect.Height * (playerOrder - 1);
        }

        /// <summary>
        /// コンテンツ読み込み処理
        /// </summary>
        /// <param name="screenManager"></param>
        /// <param name="content"></param>
        public override void LoadContent(ScreenManager screenManager, ContentManager content)
        {
            orderTextSprite = new SpriteStatus();
            orderTextSprite.Texture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(@"Game2DTexture\OrderTextImage", content));
            // The origin is the cell centre, so the text shrinks onto its position.
            orderTextSprite.Origin = new Vector2(sourceRect.Width / 2, sourceRect.Height / 2);
            orderTextSprite.Position = position;
        }

        /// <summary>
        /// 後始末
        /// </summary>
        public override void Dispose()
        {
            if (orderTextSprite != null)
            {
                orderTextSprite.Dispose();
                orderTextSprite = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            orderTextSprite.Alpha = SpriteStatus.MinAlpha;
            orderTextSprite.Scale = bigScale;
            orderTextSprite.AlphaState = AlphaState.Idle;
            orderTextSprite.Update();

            IsFinish = false;
            isActive = false;

            base.Initialize();
        }

        /// <summary>
        /// アニメーション開始
        /// </summary>
        public void RegistAnimation()
        {
            // Reinitializing lets the text be played again from the large, clear start.
            Initialize();

            orderTextSprite.AlphaState = AlphaState.FadeIn;
            isActive = true;
        }

        /// <summary>
        /// FadeIn時の処理
        /// </summary>
        /// <param name="gameTime"></param>
        void UpdatePopup(GameTime gameTime)
        {
            // The alpha is full after 150 ms, before the 250 ms shrink lands.
            orderTextSprite.Alpha += CalculateAlphaValue(SpriteStatus.MinAlpha, SpriteStatus.MaxAlpha, fadeInTime, gameTime);
            if (orderTextSprite.Alpha > SpriteStatus.MaxAlpha)
            {
                orderTextSprite.Alpha = SpriteStatus.MaxAlpha;
            }

            orderTextSprite.Scale += CalculateScaleValue(bigScale, smallScale, changeScaleTime, gameTime);

            //縮小が終わったら終了へ移行
            if (orderTextSprite.Scale <= smallScale)
            {
                orderTextSprite.Scale = smallScale;
                orderTextSprite.Alpha = SpriteStatus.MaxAlpha;
                orderTextSprite.AlphaState = AlphaState.Idle;

                //サウンド
                GameSound.PlaySe(GameSound.Se.Count);

                IsFinish = true;
            }
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            if (isActive == true)
            {
                if (orderTextSprite.AlphaState == AlphaState.FadeIn)
                {
                    //ポップアップ処理
                    UpdatePopup(gameTime);
                }

                //各値の更新
                orderTextSprite.Update();
            }
        }

        /// <summary>
        /// 描画処理
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="screenManager"></param>
        public override void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            // Nothing is drawn until RegistAnimation, so the text does not show before its turn.
            if (isActive == true)
            {
                SpriteBatch spriteBatch = screenManager.SpriteBatch;
                spriteBatch.Begin();
                orderTextSprite.Draw(spriteBatch, drawSourceRect);
                spriteBatch.End();

                SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
            }
        }
    }
}
