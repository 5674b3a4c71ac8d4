using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// 対戦中、画面の隅に挑戦人数を表示するスプライトです。
    /// 赤い文字のチャレンジャー（ChallengerNumberCallSpriteB）と同じ画像を小さく表示します。
    /// </summary>
    public class ChallengerNumberSprite : SpriteAnimation
    {
        /// <summary>
        /// フェードの状態。
        /// </summary>
        private enum FadeState
        {
            /// <summary>
            /// フェードしていない。
            /// </summary>
            None,

            /// <summary>
            /// フェードイン。
            /// </summary>
            FadeIn,

            /// <summary>
            /// フェードアウト。
            /// </summary>
            FadeOut,
        }

        /// <summary>
        /// 最大桁数。
        /// </summary>
        private const int maxDigit = 3;

        /// <summary>
        /// 表示倍率。
        /// </summary>
        private const float scale = 0.5f;

        /// <summary>
        /// 数字の間隔（等倍時）。
        /// </summary>
        private const float numberWidth = 60f;

        /// <summary>
        /// 一の位から文字1までの間隔（等倍時）。
        /// </summary>
        private const float string1Offset = 70f;

        /// <summary>
        /// 文字1から文字2までの間隔（等倍時）。
        /// </summary>
        private const float string2Offset = 120f;

        /// <summary>
        /// 日本語以外の文字のずらし幅（等倍時）。
        /// </summary>
        private const float stringOffsetEn = 40f;

        /// <summary>
        /// フェードイン時間。
        /// </summary>
        private readonly TimeSpan fadeInTime = TimeSpan.FromMilliseconds( 300 );

        /// <summary>
        /// フェードアウト時間。
        /// </summary>
        private readonly TimeSpan fadeOutTime = TimeSpan.FromMilliseconds( 300 );

        /// <summary>
        /// 数字表示元矩形。
        /// </summary>
        private readonly Rectangle numberSourceRect = new Rectangle( 0, 0, 128, 128 );

        /// <summary>
        /// 文字1表示元矩形。
        /// </summary>
        private readonly Rectangle string1SourceRect = new Rectangle( 0, 0, 128, 128 );

        /// <summary>
        /// 文字2表示元矩形。
        /// </summary>
        private readonly Rectangle string2SourceRect = new Rectangle( 128, 0, 128, 128 );

        /// <summary>
        /// 数字テクスチャ。
        /// </summary>
        private Texture2D numberTexture;

        /// <summary>
        /// 文字テクスチャ。
        /// </summary>
        private Texture2D stringTexture;

        /// <summary>
        /// 表示する数字（一の位から）。
        /// </summary>
        private int[] number;

        /// <summary>
        /// 表示する桁数。
        /// </summary>
        private int nowDigit;

        /// <summary>
        /// 表示座標（左上）。
        /// </summary>
        private Vector2 position;

        /// <summary>
        /// 透過値。
        /// </summary>
        private float alpha;

        /// <summary>
        /// フェードの状態。
        /// </summary>
        private FadeState fadeState;


        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public ChallengerNumberSprite()
        {
        }

        /// <summary>
        /// コンテンツロードイベントです。
        /// </summary>
        /// <param name="screenManager">スクリーンマネージャ。</param>
        /// <param name="content">コンテンツマネージャ。</param>
        public override void LoadContent( ScreenManager screenManager, ContentManager content )
        {
            this.numberTexture = content.Load<Texture2D>( "Game2DTexture\\PointNumber" );
            this.stringTexture = content.Load<Texture2D>( LocalizeManager.GetLocalizeAssetName( "Game2DTexture\\WinPersonCount", content ) );

            this.number = new int[ maxDigit ];

            base.LoadContent( screenManager, content );
        }

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public override void Initialize()
        {
            this.alpha = 0f;
            this.nowDigit = 0;
            this.fadeState = FadeState.None;
            this.isActive = false;

            base.Initialize();
        }

        /// <summary>
        /// 表示する挑戦人数と座標を設定します。
        /// </summary>
        /// <param name="challengerNumber">挑戦人数。</param>
        /// <param name="position">表示座標（左上）。</param>
        public void SetData( int challengerNumber, Vector2 position )
        {
            this.position = position;

            // 桁数を調べる。
            // Counts at most maxDigit digits, as ChallengerNumberCallSpriteB does: 1234 shows 234.
            this.nowDigit = 1;
            int divide = 10;
            for ( int i = 1; i < maxDigit; i++ )
            {
                if ( challengerNumber / divide == 0 )
                {
                    break;
                }
                divide *= 10;
                this.nowDigit++;
            }

            // number[0] is the ones digit.
            int rest = challengerNumber;
            for ( int i = 0; i < this.nowDigit; i++ )
            {
                this.number[ i ] = rest % 10;
                rest /= 10;
            }
        }

        /// <summary>
        /// フェードインを開始します。
        /// </summary>
        public void StartFadeIn()
        {
            // Starts from the current alpha, so a fade-in that interrupts a fade-out does not
            // flash.
            this.fadeState = FadeState.FadeIn;
            this.isActive = true;
        }

        /// <summary>
        /// フェードアウトを開始します。
        /// </summary>
        public void StartFadeOut()
        {
            // Nothing to fade when it is not shown.
            if ( this.isActive )
            {
                this.fadeState = FadeState.FadeOut;
            }
        }

        /// <summary>
        /// 更新処理を行います。
        /// </summary>
        /// <param name="gameTime">ゲーム時間。</param>
        public override void Update( GameTime gameTime )
        {
            if ( this.fadeState == FadeState.FadeIn )
            {
                this.alpha += this.CalculateAlphaValue( 0f, 255f, fadeInTime, gameTime );
                if ( this.alpha >= 255f )
                {
                    // 表示完了。
                    this.alpha = 255f;
                    this.fadeState = FadeState.None;
                }
            }
            else if ( this.fadeState == FadeState.FadeOut )
            {
                this.alpha += this.CalculateAlphaValue( 255f, 0f, fadeOutTime, gameTime );
                if ( this.alpha <= 0f )
                {
                    // 非表示にする。
                    this.alpha = 0f;
                    this.fadeState = FadeState.None;
                    this.isActive = false;
                }
            }

            base.Update( gameTime );
        }

        /// <summary>
        /// 描画処理を行います。
        /// </summary>
        /// <param name="gameTime">ゲーム時間。</param>
        /// <param name="screenManager">スクリーンマネージャ。</param>
        public override void Draw( GameTime gameTime, ScreenManager screenManager )
        {
            if ( this.isActive )
            {
                SpriteBatch spriteBatch = screenManager.SpriteBatch;
                spriteBatch.Begin();

                Color color = Color.White;
                // The fades clamp alpha to 0..255 for this byte cast.
                color.A = (byte)this.alpha;

                // 数字を表示する（上の桁から左詰め）。
                Vector2 drawPosition = this.position;
                for ( int i = this.nowDigit - 1; i >= 0; i-- )
                {
                    Rectangle sourceRect = this.numberSourceRect;
                    sourceRect.X = this.numberSourceRect.Width * this.number[ i ];

                    spriteBatch.Draw( this.numberTexture, drawPosition, sourceRect, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 1f );
                    drawPosition.X += numberWidth * scale;
                }

                // 文字を表示する。
                // drawPosition is now one digit past the ones digit; step back to it and add the
                // gaps the call sprite uses.
                Vector2 string1Position = drawPosition;
                string1Position.X += ( string1Offset - numberWidth ) * scale;
                if ( LocalizeManager.GetTwoLetterISOLanguageName() != "ja" )
                {
                    string1Position.X += stringOffsetEn * scale;
                }
                Vector2 string2Position = string1Position;
                string2Position.X += string2Offset * scale;

                spriteBatch.Draw( this.stringTexture, string1Position, this.string1SourceRect, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 1f );
                spriteBatch.Draw( this.stringTexture, string2Position, this.string2SourceRect, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 1f );

                spriteBatch.End();
                SpriteBatchHelper.Restore( screenManager.GraphicsDevice );
            }

            base.Draw( gameTime, screenManager );
        }
    }
}
