/*
 * Shows one 512x256 cell of a result-message sheet, chosen by a GameRule.ResultState, as a sprite
 * that slides up 30 pixels while fading in, waits, and then either fades out or stops.
 * RegistAnimation resets the sprite, timer and flags and arms the sequence. Update steps a small
 * state machine keyed on the sprite's AlphaState (FadeIn, Idle, FadeOut), and Draw renders the
 * selected cell. LoadContent must run before Initialize or RegistAnimation, because the sprite
 * object is created there. When the sequence ends, IsFinish turns true and isActive stops further
 * updates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// リザルト画面演出アニメーションクラス
    /// 2011/03/08
    /// </summary>
    public class ResultSpriteAnimation : SpriteAnimation
    {
        /// <summary>
        /// Fade-in and fade-out each take 500 ms, so alpha changes by 255/500 = 0.51 per
        /// millisecond, about 8.5 per 16.7 ms frame.
        /// </summary>
        readonly TimeSpan fadeInTime  = TimeSpan.FromMilliseconds( 500 );
        readonly TimeSpan fadeOutTime = TimeSpan.FromMilliseconds( 500 );
        /// <summary>
        /// Hold time at full alpha. Update leaves Idle only once the accumulated time is strictly
        /// greater than this.
        /// </summary>
        readonly TimeSpan waitTime    = TimeSpan.FromMilliseconds( 1500);

        /// <summary>
        /// UpdatePopup slides at this distance divided by the fade-in time, 30/500 = 0.06 px per
        /// ms, so the slide and the fade both take about 500 ms.
        /// </summary>
        const float setPositionY      = 30;               //動き始めの位置

        //読み込むファイルの画像の全体の大きさ
        readonly Rectangle sourceRect = new Rectangle( 0, 0, 512, 256 );

        /// <summary>
        /// 640 is half of the 1280-pixel back buffer width set in WELBEDORGame. Because the origin
        /// is the cell's top center, the message ends horizontally centered with its top at y 50.
        /// </summary>
        readonly Vector2 defaultPosition = new Vector2( 640, 50 );


        #region プロパティ,フィールド

        SpriteStatus resultMessageSprite;   //リザルトメッセージ

        TimeSpan timeCount;                 //時間計測用

        Vector2 registPosition;             //登録座標
        Vector2 nowPosition;                //現在座標

        float movePositionY;                //動くY値

        bool isWaitFinish;                  //待ち時間で演出を終了するかのフラグ

        GameRule.ResultState resultStatus;  //リザルトメッセージの状態

        public bool IsFinish{get;set;}      //演出終了フラグ

        #endregion プロパティ,フィールド

        public ResultSpriteAnimation(){}

        /// <summary>
        /// コンテンツマネージャー
        /// </summary>
        /// <param name="content"></param>
        public override void LoadContent(ScreenManager screenManager,ContentManager content)
        {
            resultMessageSprite = new SpriteStatus();

            resultMessageSprite.Texture = content.Load<Texture2D>( LocalizeManager.GetLocalizeAssetName("Game2DTexture\\ResultMessageImage",content)  );

        }

        public override void Dispose()
        {
            // The null check lets Dispose run twice. After Dispose, LoadContent must run again
            // before Initialize or RegistAnimation can be used.
            if (resultMessageSprite != null)
            {
                resultMessageSprite.Dispose();
                resultMessageSprite = null;
            }
            base.Dispose();
        }

        public override void Initialize()
        {
             // This needs the sprite created in LoadContent. Both RegistAnimation overloads call
             // Initialize first on every registration.
             resultMessageSprite.Update();
            base.Initialize();
        }


        #region サイズ取得用プロパティ
        /// <summary>
        /// Width, Height and GetSize report one sheet cell (512x256), not the whole texture.
        /// </summary>
        public float Width
        {
            get { return sourceRect.Width; }
        }
        public float Height
        {
            get { return sourceRect.Height; }
        }
        public Vector2 GetSize()
        {
            Vector2 size = Vector2.Zero;
            size.X = sourceRect.Width;
            size.Y = sourceRect.Height;
            return size;
        }
        #endregion サイズ取得用プロパティ

        /// <summary>
        /// Arms the sequence at defaultPosition: alpha 0 in FadeIn, origin at the cell's top
        /// center, start 30 px below the resting point, timer zeroed. When isFinish is true, the
        /// message stays at full alpha after the wait and ends without fading out.
        /// </summary>
        public void RegistAnimation( GameRule.ResultState resultStatus ,bool isFinish)
        {
            Initialize();

            this.resultStatus = resultStatus;
            isWaitFinish = isFinish;

            resultMessageSprite.AlphaState = AlphaState.FadeIn;
            resultMessageSprite.Alpha = 0;

            IsFinish = false;

            Vector2 origin = Vector2.Zero;

            // Integer division gives 512 / 2 = 256. Y stays 0, so Position marks the top center of
            // the cell.
            origin.X = sourceRect.Width  / 2;

            resultMessageSprite.Origin = origin;

            registPosition = defaultPosition;

            nowPosition = registPosition;

            movePositionY = setPositionY;

            // The sprite starts 30 px below the resting point, for example y 80 for the default y
            // 50.
            nowPosition.Y += movePositionY; 

            resultMessageSprite.Position = nowPosition;

            resultMessageSprite.Update();

            timeCount = TimeSpan.Zero;

            isActive = true;
        }

        /// <summary>
        /// Identical to the other overload except that the resting point is the given position. The
        /// sprite starts 30 px below it and slides up to it.
        /// </summary>
        public void RegistAnimation(GameRule.ResultState resultStatus, bool isFinish,Vector2 position)
        {
            Initialize();

            this.resultStatus   = resultStatus;
            isWaitFinish        = isFinish;

            resultMessageSprite.AlphaState = AlphaState.FadeIn;
            resultMessageSprite.Alpha = 0;

            IsFinish = false;

            Vector2 origin = Vector2.Zero;

            origin.X = sourceRect.Width / 2;

            resultMessageSprite.Origin = origin;

            registPosition = position;

            nowPosition = registPosition;

            movePositionY   = setPositionY;

            nowPosition.Y  += movePositionY;

            resultMessageSprite.Position = nowPosition;

            resultMessageSprite.Update();

            timeCount = TimeSpan.Zero;

            isActive = true;
        }

        /// <summary>
        /// ポップアップ
        /// </summary>
        private void UpdatePopup( GameTime gameTime )
        {
            // Slide speed in px per ms (0.06). It is scaled by each frame's elapsed milliseconds,
            // and the offset is clamped at 0 so a long frame cannot carry the sprite above its
            // resting point.
            float time = setPositionY / (float) fadeInTime.TotalMilliseconds;

            movePositionY -= time * (float) gameTime.ElapsedGameTime.TotalMilliseconds;

            if( movePositionY < 0 )
            {
                movePositionY = 0;
            }


            // The position is rebuilt from registPosition every frame rather than accumulated, so
            // the remaining offset alone decides where the sprite is.
            nowPosition     = registPosition;
            nowPosition.Y   += movePositionY;

            resultMessageSprite.Position = nowPosition;

            //アルファ値の処理
            float alpha     = 255 / (float)fadeInTime.TotalMilliseconds;

            resultMessageSprite.Alpha += alpha * (float) gameTime.ElapsedGameTime.TotalMilliseconds;

            // Reaching full alpha, not the end of the slide, switches to Idle. Both run for 500 ms
            // at their rates, so they end together up to frame rounding.
            if (resultMessageSprite.Alpha > 255)
            {
                resultMessageSprite.Alpha               = 255;
                resultMessageSprite.AlphaState          = AlphaState.Idle;
            }
        }

        /// <summary>
        /// 非表示
        /// </summary>
        private void UpdateRemove(GameTime gameTime)
        {
            // Fade-out uses the same rate, 0.51 alpha per millisecond, downward from 255.
            float alpha = 255 / (float) fadeOutTime.TotalMilliseconds;

            resultMessageSprite.Alpha -= alpha * (float) gameTime.ElapsedGameTime.TotalMilliseconds;

            // Once alpha drops below 0, it is clamped to fully transparent. IsFinish then tells
            // callers the sequence is over, and isActive stops Update.
            if (resultMessageSprite.Alpha < 0)
            {
                resultMessageSprite.Alpha = 0;

                IsFinish = true;

                isActive = false;
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (isActive)
            {
                switch (resultMessageSprite.AlphaState)
                {
                        //登場
                    case AlphaState.FadeIn:
                        UpdatePopup( gameTime );
                        break;

                        //待機
                    case AlphaState.Idle:
                        // Counts only time spent in Idle, because RegistAnimation zeroes it and
                        // the fade phases never touch it.
                        timeCount += gameTime.ElapsedGameTime;

                        if( timeCount > waitTime )
                        {
                            //待ち時間終了フラグが立っていた場合
                            if( isWaitFinish )
                            { 
                                isWaitFinish = false;

                                isActive = false;

                                IsFinish = true;
                            }
                            //通常動作
                            else
                            {
                                resultMessageSprite.AlphaState = AlphaState.FadeOut;
                            }
                        }
                        break;

                        //非表示
                    case AlphaState.FadeOut:
                        UpdateRemove( gameTime );
                        break;

                }

                // Runs after the state step, so the sprite's own update sees the position and
                // alpha set in this frame.
                resultMessageSprite.Update();

                base.Update(gameTime);
            }
        }

        public override void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            //読み込む画像を範囲指定
            Rectangle updateRect = sourceRect;

            // Selects the cell by state: X = 512 * (int)resultStatus, so a state value of 2 reads
            // x 1024 to 1536. Y stays 0 and the size stays 512x256.
            updateRect.X = sourceRect.Width * (int) resultStatus;


            //画像を表示
            SpriteBatch spriteBatch = screenManager.SpriteBatch;

            spriteBatch.Begin();

            resultMessageSprite.Draw(spriteBatch,updateRect);
            
            spriteBatch.End();

            //spriteBatchの描画設定を戻す
            SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
        }

    }

}
