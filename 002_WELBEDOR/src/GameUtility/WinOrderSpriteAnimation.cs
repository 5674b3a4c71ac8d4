/*
 * Shows a rank banner cut from one sprite sheet. RegistAnimation places the sprite offset by
 * movePosition and starts a 500 ms fade-in. Update then calls UpdatePopup each frame, so the
 * sprite grows opaque while sliding back by movePosition, and Draw picks the 256×64 row of the
 * sheet that matches the rank. LoadContent must run before Initialize or RegistAnimation, since
 * both touch orderSprite, and IsFinish tells the caller when the fade-in is done.
 */
using System;
using WELBEDOR.GameManager;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// 画面左側に出現する演出クラス
    /// </summary>
    class WinOrderSpriteAnimation : SpriteAnimation
    {
        /// <summary>
        /// 順位情報列挙子
        /// </summary>
        public enum LeftOrder
        {
            /// <summary> １位のとき&lt;&lt;Ex!!</summary>
            First,
            /// <summary> ２位のとき&lt;Ex!</summary>
            Second,
            /// <summary> ３位のとき&lt;Ex</summary>
            Third,
            /// <summary> プレイヤーが最下位のとき</summary>
            Lowest
        }

        /// <summary>
        /// 順位情報表示スプライト
        /// </summary>
        SpriteStatus orderSprite;

        /// <summary>
        /// プレイヤー順位情報
        /// </summary>
        LeftOrder leftOrder;

        /// <summary>
        /// スプライトアニメーション用移動位置
        /// </summary>
        Vector2 registPosition;
        Vector2 movePosition;
        Vector2 nowPosition;

        /// <summary>
        /// アニメーションが終了したかどうか
        /// </summary>
        public bool IsFinish { get; private set; }

        /// <summary>
        /// アニメーション終了時間
        /// </summary>
        readonly TimeSpan fadeInTime = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// One 256×64 cell per LeftOrder value, stacked vertically in enum order.
        /// </summary>
        readonly Rectangle sourceRect = new Rectangle(0, 0, 256, 64);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WinOrderSpriteAnimation()
        {

        }

        /// <summary>
        /// コンテンツ読み込み処理
        /// </summary>
        /// <param name="screenManager"></param>
        /// <param name="content"></param>
        public override void LoadContent(ScreenManager screenManager, ContentManager content)
        {
            orderSprite = new SpriteStatus();
            orderSprite.Texture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(@"Game2DTexture\LeftOrderImage", content));

        }

        /// <summary>
        /// 後始末
        /// </summary>
        public override void Dispose()
        {
            if (orderSprite != null)
            {
                orderSprite.Dispose();
                orderSprite = null;
            }

            base.Dispose();

        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // Starting at alpha 0 keeps the banner invisible until a fade-in raises it.
            orderSprite.Alpha = 0;
            orderSprite.Update();

            base.Initialize();
        }

        /// <summary>
        /// スプライトサイズ取得
        /// </summary>
        /// <returns></returns>
        public Vector2 GetSize()
        {
            // Always the cell size, not the texture size.
            Vector2 size = Vector2.Zero;
            size.X = sourceRect.Width;
            size.Y = sourceRect.Height;
            return size;
        }

        /// <summary>
        /// アニメーション情報登録
        /// </summary>
        public void RegistAnimation(Vector2 position, Vector2 movePosition, int leftOrder, int totalPlayer)
        {
            // Reinitializing resets alpha to 0 so the banner can be played again. IsFinish is
            // cleared here as well.
            Initialize();
            IsFinish = false;

            registPosition = position;
            this.movePosition = movePosition;
            // The sprite starts at position + movePosition, shifted left by half the cell width;
            // e.g. position (640,100) and movePosition (200,0) give (840,100), then X = 712.
            nowPosition = registPosition + this.movePosition;
            nowPosition.X -= sourceRect.Width / 2;
            
            orderSprite.Position = nowPosition;
            // leftOrder is a 1-based rank: 1 maps to First, 2 to Second, 3 to Third.
            this.leftOrder = (LeftOrder)(leftOrder - 1);

            //表示順位が最大プレイヤー数と同じならプレイヤーが最下位で表示
            if (leftOrder == totalPlayer)
            {
                // Last place overrides the rank, e.g. rank 3 of 3 players shows Lowest rather than
                // Third.
                this.leftOrder = LeftOrder.Lowest;
            }

            orderSprite.AlphaState = AlphaState.FadeIn;
            isActive = true;
        }

        /// <summary>
        /// FadeIn時の処理
        /// </summary>
        /// <param name="gameTime"></param>
        public void UpdatePopup(GameTime gameTime)
        {
            //透明度増加量処理
            float alphaAdd = 255.0f / (float)fadeInTime.TotalMilliseconds;
            //位置移動量処理
            Vector2 posAdd = movePosition / (float)fadeInTime.TotalMilliseconds;

            //各値増減
            orderSprite.Alpha += alphaAdd * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Per millisecond, alpha rises by 255 / 500 = 0.51 and the position moves back by
            // movePosition / 500, so after 500 ms the sprite is opaque and has moved by the whole
            // movePosition; at 60 frames per second that is about 8.5 alpha per frame.
            nowPosition -= posAdd * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            orderSprite.Position = nowPosition;

            //透明度が255になったら終了へ移行
            if (orderSprite.Alpha > 255.0f)
            {
                // Once alpha passes 255 it is clamped, the sprite goes Idle so Update stops
                // calling UpdatePopup, and IsFinish is raised.
                orderSprite.Alpha = 255.0f;
                nowPosition = registPosition;
                orderSprite.AlphaState = AlphaState.Idle;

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
                if (orderSprite.AlphaState == AlphaState.FadeIn)
                {
                    //ポップアップ処理
                    UpdatePopup(gameTime);
                }

                //各値の更新
                orderSprite.Update();
            }

        }

        /// <summary>
        /// 描画処理
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="screenManager"></param>
        public override void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            Rectangle scrRect = sourceRect;
            // The rank picks the row: Second gives Y = 64 and Lowest gives Y = 192.
            scrRect.Y = sourceRect.Height * (int)leftOrder;

            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            // The banner uses its own Begin/End pair on the shared SpriteBatch and restores device
            // state afterwards.
            spriteBatch.Begin();
            orderSprite.Draw(spriteBatch, scrRect);
            spriteBatch.End();

            SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
        }
    }
}
