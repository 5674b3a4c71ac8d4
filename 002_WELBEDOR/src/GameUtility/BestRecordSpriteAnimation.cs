/*
 * Plays a staged best-record display. A label, a number of up to three digits and a mark fade in
 * together. If the new win count beats the previous one, a "New Record" string then shrinks into
 * place, and the number fades out, is swapped for the new count and fades back in while that
 * string blinks. Update runs one scene per call, moving from ShowBestRecord through
 * ShowNewRecordString and UpdateRecord to End, which sets IsFinish. Draw renders all four parts
 * every frame from the alpha values these stages change. Update and Draw do their work only while
 * isActive is set, which StartAnimation does.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// ベストレコード更新を知らせる演出
    /// </summary>
    public class BestRecordSpriteAnimation : SpriteAnimation
    {
        #region constant

        /// <summary>
        /// NewRecordのScale最大値
        /// </summary>
        private const float newRecordMaxScale = 1f;

        /// <summary>
        /// NewRecordのScale最小値
        /// </summary>
        private const float newRecordMinScale = 0.5f;

        /// <summary>
        /// 各画像のScale値
        /// </summary>
        private const float imageScale = 0.5f;

        /// <summary>
        /// 最低透明度値
        /// </summary>
        private const float minAlpha = 0f;

        /// <summary>
        /// 最高透明度値
        /// </summary>
        private const float maxAlpha = 255f;

        /// <summary>
        /// 表示する数値の桁数
        /// </summary>
        private const int maxDigit = 3;

        /// <summary>
        /// コサインの最大角度
        /// </summary>
        private const float maxCos = 360f;
        #endregion


        /// <summary>
        /// 演出のシーン
        /// </summary>
        private enum Scene
        {
            /// <summary>
            /// Scenes only move forward in this order, and End is reached straight from
            /// ShowBestRecord when the count did not rise.
            /// </summary>
            ShowBestRecord,		//「ゆうしょう」「かいすう」を表示(フェード)
			ShowNewRecordString,//"NewRecord"と表示(徐々に拡大)
            UpdateBestRecord,	//ベストレコードの表示を更新
            End					//演出終了
        }

        /// <summary>
        /// 演出のシーン
        /// </summary>
        private Scene scene;

		//Sprite表示のフェードタイム
		private readonly System.TimeSpan bestRecordFadeInTime = System.TimeSpan.FromMilliseconds(350);
		/// <summary>
		/// The label fades in over 350 ms. The new-record string shrinks over 700 ms while fading
		/// in over 200 ms. The number fades out and back in over 250 ms each.
		/// </summary>
		private readonly System.TimeSpan newRecordChangeScaleTime = System.TimeSpan.FromMilliseconds(700);
		private readonly System.TimeSpan newRecordFadeInTime = System.TimeSpan.FromMilliseconds(200);
		private readonly System.TimeSpan numberFadeTime = System.TimeSpan.FromMilliseconds(250);

		//画像内のsourceRect
		private readonly Rectangle bestRecordSourceRect = new Rectangle(0, 0, 512, 128);
		/// <summary>
		/// The string texture holds 512 by 128 strips stacked vertically: the label at y 0, the
		/// new-record string at y 128 and the mark at y 256. Digits are 128 by 128 cells in the
		/// number texture.
		/// </summary>
		private readonly Rectangle cutSourceRect = new Rectangle(0, 256, 512, 128);
		private readonly Rectangle numberSourceRect = new Rectangle(0, 0, 128, 128);
		private readonly Rectangle newRecordSourceRect = new Rectangle(0, 128, 512, 128);

		//画像の表示位置
		private readonly Vector2 bestRecordPosition = new Vector2(350, 360);
        /// <summary>
        /// Index 0 is the ones digit on the right, and each higher digit sits 30 pixels further
        /// left, matching the order in which SetDrawNumber fills the array.
        /// </summary>
        private readonly Vector2[] numberPosition = { new Vector2(540, 360), new Vector2(510, 360),  new Vector2(480, 360) };
        private readonly Vector2 cutPosition = new Vector2(650, 360);
        private readonly Vector2 newRecordPosition = new Vector2(890, 360);  

        //"New Record"点滅を行う周期
        private readonly System.TimeSpan blinkStringTime = System.TimeSpan.FromMilliseconds(1000);

        /// <summary>
        /// 数値画像
        /// </summary>
        private Texture2D numberImage;

        /// <summary>
        /// 文字列画像
        /// </summary>
        private Texture2D stringImage;

        /// <summary>
		/// 「Best Record…回」文字列の透明度の値
        /// </summary>
        private float bestRecordAlpha;

        /// <summary>
		/// 「Best Record…回」文字列の原点
        /// </summary>
        private Vector2 bestRecordOrigin;

        /// <summary>
        /// 数値の透明度の値
        /// </summary>
        private float numberAlpha;

        /// <summary>
        /// 数値の原点
        /// </summary>
        private Vector2 numberOrigin;

        /// <summary>
		/// 描画する数値の桁数
        /// </summary>
        private int drawDigit;

        /// <summary>
        /// 現在描画する数値の配列
        /// </summary>
        private int[] number;

        /// <summary>
        /// ?の透明度の値
        /// </summary>
        private float cutAlpha;

        /// <summary>
        /// ?の原点
        /// </summary>
        private Vector2 cutOrigin;

        /// <summary>
        /// newRecord文字の透明度の値
        /// </summary>
        private float newRecordAlpha;

        /// <summary>
        /// newRecordの色データ
        /// </summary>
        private Color newRecordColor;

        /// <summary>
        /// newRecord文字の原点
        /// </summary>
        private Vector2 newRecordOrigin;

        /// <summary>
        /// newRecord文字の大きさ
        /// </summary>
        private float newRecordScale;

        /// <summary>
        /// 前回の勝利回数
        /// </summary>
        private int prevWinCount;

        /// <summary>
        /// 今回の勝利回数
        /// </summary>
        private int nowWinCount;

        /// <summary>
        /// ベスト記録を更新したかどうか
        /// </summary>
        private bool isUpdateRecord;

        /// <summary>
        /// newRecord文字を表示するかどうか
        /// </summary>
        private bool isShowNewRecordString;

        /// <summary>
        /// newRecord文字の点滅用の角度
        /// </summary>
        private float blinkStringCos;

        /// <summary>
        /// 演出が終了したかどうか
        /// </summary>
        public bool IsFinish { get; private set; }

        /// <summary>
        /// Each origin is the centre of its source rectangle, so the positions above are sprite
        /// centres; a 512 by 128 strip gets origin (256, 64). The digit array has maxDigit slots.
        /// </summary>
        public BestRecordSpriteAnimation ()
        {
            //Originの初期化
            bestRecordOrigin = new Vector2 (
                bestRecordSourceRect.Width / 2, bestRecordSourceRect.Height / 2);
            numberOrigin = new Vector2 (
                numberSourceRect.Width / 2, numberSourceRect.Height / 2);
            cutOrigin = new Vector2 (
                cutSourceRect.Width / 2, cutSourceRect.Height / 2);
            newRecordOrigin = new Vector2 (
                newRecordSourceRect.Width / 2, newRecordSourceRect.Height / 2);

            //配列の初期化
            number = new int[3];
        }

        public override void LoadContent ( ScreenManager screenManager, ContentManager content )
        {
			//画像の読みこみ
            numberImage = content.Load<Texture2D> ( "Game2DTexture\\WinCountNumber" );
            // The strings texture's asset name goes through LocalizeManager, so each language can
            // supply its own image.
            stringImage = content.Load<Texture2D> ( LocalizeManager.GetLocalizeAssetName( "Game2DTexture\\WinRecordString", content ) );

            base.LoadContent ( screenManager, content );
        }

        /// <summary>
        /// Releases both textures and nulls them, so a repeated Dispose skips them, before the base
        /// class cleans up.
        /// </summary>
        public override void Dispose ()
        {
            if ( numberImage != null )
            {
                numberImage.Dispose ();
                numberImage = null;
            }

            if ( stringImage != null )
            {
                stringImage.Dispose ();
                stringImage = null;
            }

            base.Dispose ();
        }

        /// <summary>
        /// 演出を初期化する
        /// </summary>
        /// <param name="prevWinCount">前回の勝利回数</param>
        /// <param name="nowWinCount">今回の勝利回数</param>
        public void Initialize ( int prevWinCount, int nowWinCount )
        {
            // Both counts are kept because the comparison in ShowBestRecord decides whether the
            // new-record stages run. The previous count is loaded as the first digits, and
            // nowWinCount replaces them only after they fade out. All alphas start at 0 and the
            // new-record string starts at full scale.
            this.prevWinCount = prevWinCount;
            this.nowWinCount = nowWinCount;

            //透明度の値をリセット
            bestRecordAlpha = minAlpha;
            numberAlpha = minAlpha;
            cutAlpha = minAlpha;
            newRecordAlpha = minAlpha;

            //色の初期化
            newRecordColor = Color.White;

            //大きさの初期化
            newRecordScale = newRecordMaxScale;
            //数値の初期化
            SetDrawNumber ( prevWinCount );

            base.Initialize ();
        }

        /// <summary>
        /// Until this sets isActive, Update runs only the base update and Draw only the base draw.
        /// </summary>
        public void StartAnimation ()
        {
            isActive = true;
        }

        /// <summary>
		/// 「Best Record…回」の文字列を表示
        /// </summary>
        /// <param name="gameTime"></param>
        private void ShowBestRecord ( GameTime gameTime )
        {
			//「Best Record…回」の文字列を表示
            bestRecordAlpha += CalculateAlphaValue ( minAlpha, maxAlpha,
                bestRecordFadeInTime, gameTime );

            //数値も表示
            numberAlpha += CalculateAlphaValue ( minAlpha, maxAlpha,
                bestRecordFadeInTime, gameTime );

            //?を表示
            cutAlpha += CalculateAlphaValue ( minAlpha, maxAlpha,
                bestRecordFadeInTime, gameTime );

            //表示が終了したら、次の演出に移行する
            if ( bestRecordAlpha >= maxAlpha )
            {
                // Only the label's alpha is tested. The three values rise by the same step from
                // the same start, so all three are clamped to 255 together, dropping the last
                // frame's overshoot.
                bestRecordAlpha = maxAlpha;
                numberAlpha = maxAlpha;
                cutAlpha = maxAlpha;

                //前回よりも今回の勝利回数が多いだったら
                if ( nowWinCount > prevWinCount )
                {
                    //newRecord文字の演出に移行する
                    scene = Scene.ShowNewRecordString;
                }
                else
                {
                    //演出を終了する
                    scene = Scene.End;
                }
            }
        }

        /// <summary>
        /// newRecord文字の演出
        /// </summary>
        /// <param name="gameTime"></param>
        private void ShowNewRecordString ( GameTime gameTime )
        {
            //newRecordの文字列を表示
            newRecordAlpha += CalculateAlphaValue ( minAlpha, maxAlpha,
                newRecordFadeInTime, gameTime );

            // Clamped so the byte cast in Draw stays in range. The 200 ms fade ends well before
            // the 700 ms shrink, which alone decides when this stage ends.
            if ( newRecordAlpha >= maxAlpha )
            {
                newRecordAlpha = maxAlpha;
            }

            //newRecord文字を拡大から通常の大きさに変更する
            newRecordScale += CalculateScaleValue ( newRecordMaxScale, newRecordMinScale,
                newRecordChangeScaleTime, gameTime );
            // Scale falls from 1 to 0.5. This branch runs once, because the scene changes in the
            // same call, so the cheer plays once and blinking starts.
            if ( newRecordScale <= newRecordMinScale )
            {
                newRecordScale = newRecordMinScale;

                GameSound.PlaySe ( GameSound.Se.WinCheer );

                isShowNewRecordString = true;

                //ベストレコードを更新する演出に移行する
                scene = Scene.UpdateBestRecord;
            }
        }

        /// <summary>
        /// ベスト記録の更新演出
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateRecord ( GameTime gameTime )
        {
            // The two phases are chosen by isUpdateRecord: fade the old digits out, swap them
            // while transparent, then fade the new ones in.
            if ( isUpdateRecord == false )
            {
                //すでに表示されている数値を消していく
                numberAlpha += CalculateAlphaValue ( maxAlpha, minAlpha,
                    numberFadeTime, gameTime );

                // The digits are swapped only at zero alpha, so the change from the previous count
                // to the new one happens while they are not shown.
                if ( numberAlpha <= minAlpha )
                {
                    numberAlpha = minAlpha;

                    //今回の勝利回数で数値をセットする
                    SetDrawNumber ( nowWinCount );

                    //フラグのON
                    isUpdateRecord = true;
                }
            }
            else
            {
                //数値を徐々に表示していく
                numberAlpha += CalculateAlphaValue ( minAlpha, maxAlpha,
                    numberFadeTime, gameTime );

                //表示が終了したら、演出を終了にもっていく
                if ( numberAlpha >= maxAlpha )
                {
                    // End is handled on the next Update call, which sets IsFinish.
                    numberAlpha = maxAlpha;
                    scene = Scene.End;
                }
            }
        }

        /// <summary>
        /// 描画する数値をセットする
        /// </summary>
        /// <param name="number"></param>
        private void SetDrawNumber ( int number )
        {
            // Splits number into decimal digits from the ones place, one per slot, and counts them
            // in drawDigit. For 42, slot 0 gets 42 % 10 / 1 = 2; since 42 / 10 is 4 the loop goes
            // on, and slot 1 gets 42 % 100 / 10 = 4; since 42 / 100 is 0 it stops with drawDigit
            // 2. Zero gives a single 0 digit. Values of 1000 or more stop after three slots, so
            // 1234 shows as 234.
            drawDigit = 0;
            // １の位から繰り返し処理を行い数値をセットする処理
            int checkValue = 10; // チェックする数値
            int divideValue = 1; // 割る数
            for ( int i = 0; i < maxDigit; ++i )
            {
                int drawValue = number;
                drawValue %= checkValue;
                drawValue /= divideValue;
                this.number[ i ] = drawValue;
                ++drawDigit;
                // Stops once no higher digit remains, so no leading zeros are drawn.
                if ( number / checkValue == 0 )
                {
                    break;
                }
                checkValue *= 10;
                divideValue *= 10;
            }
        }

        /// <summary>
		/// "New Record"と"!?"文字列の点滅演出
        /// </summary>
        /// <param name="gameTime"></param>
        private void BlinkNewRecordString ( GameTime gameTime )
        {
            //コサインの角度を計算
            blinkStringCos += maxCos / ( float ) blinkStringTime.TotalMilliseconds * ( float ) gameTime.ElapsedGameTime.TotalMilliseconds;
            // The angle advances 360 degrees per 1000 ms, for example 6 degrees in a 16.7 ms
            // frame, and restarts at 0 once it reaches 360, dropping the overshoot. Alpha is then
            // 255 times the absolute cosine: full at 0 and 180 degrees and zero at 90 and 270, so
            // the string fades out and back twice per second.
            if ( blinkStringCos >= maxCos )
            {
                blinkStringCos = 0;
            }

            //透明度の値にコサインの値を掛けて、透明具合を変更する
            newRecordAlpha = ( byte ) ( maxAlpha * ( float ) System.Math.Abs ( System.Math.Cos ( MathHelper.ToRadians ( blinkStringCos ) ) ) );
        }

        public override void Update ( GameTime gameTime )
        {
            // Once isShowNewRecordString is set, blinking runs on every active update, including
            // after End, and overwrites the new-record alpha set by the fade-in.
            if ( isActive )
            {
                //演出のシーンによって処理を行う
                switch ( scene )
                {
                    //「ゆうしょう」「かいすう」を表示する
                    case Scene.ShowBestRecord:
                        this.ShowBestRecord ( gameTime );
                        break;

                    //newRecordの文字列を表示する
                    case Scene.ShowNewRecordString:
                        this.ShowNewRecordString ( gameTime );
                        break;

                    //ベストレコードを更新する
                    case Scene.UpdateBestRecord:
                        this.UpdateRecord ( gameTime );
                        break;

                    //演出が終了した
                    case Scene.End:
                        // End changes nothing else, so the final values stay as they are while
                        // callers poll IsFinish.
                        IsFinish = true;
                        break;
                }

                if ( isShowNewRecordString )
                {
                    BlinkNewRecordString ( gameTime );
                }
            }

            // The base update runs every frame, whether active or not.
            base.Update ( gameTime );
        }

        public override void Draw ( GameTime gameTime, ScreenManager screenManager )
        {
            // All four parts are drawn every active frame with their current alpha, which stays 0
            // until their stage raises it.
            if ( isActive )
            {
                //SpriteBatchBlendState.AlphaBlendを使いSpriteBatchを初期化
                SpriteBatch spriteBatch = screenManager.SpriteBatch;
                spriteBatch.Begin ();

                DrawBestRecord ( spriteBatch );

                DrawNumber ( spriteBatch );

                DrawCut ( spriteBatch );

                DrawNewRecordString ( spriteBatch );

                //ブレンドステート・ラスタライザステートの初期化
                spriteBatch.End ();
                //RasterizerState.CullNone, BlendState.AlphaBlendで描画し終わったので、
                //CullClockwise/BlendStateをデフォルトに戻す
                SpriteBatchHelper.Restore ( screenManager.GraphicsDevice );
            }

            base.Draw ( gameTime, screenManager );
        }

        /// <summary>
		/// 「Best Record…回」文字列を表示
        /// </summary>
        /// <param name="spriteBatch"></param>
        private void DrawBestRecord ( SpriteBatch spriteBatch )
        {
            Color c = Color.White;
			// The float alpha, kept between 0 and 255 by the clamps in each stage, becomes the
			// colour's alpha byte.
			c.A = ( byte ) bestRecordAlpha;
			//「Best Record…回」文字列は英語の文字列が長い為、位置をずらす
			Vector2 drawPosition = this.bestRecordPosition;
            // For languages other than Japanese the label is moved 32 pixels left.
            if ( LocalizeManager.GetTwoLetterISOLanguageName() != "ja" )
            {
                drawPosition.X -= 32;
            }

			//「Best Record…回」文字列を表示
            spriteBatch.Draw ( stringImage, drawPosition ,
                this.bestRecordSourceRect, c, 0, this.bestRecordOrigin, imageScale,
                SpriteEffects.None, 1 );
        }

        /// <summary>
        /// 数値を表示
        /// </summary>
        /// <param name="spriteBatch"></param>
        private void DrawNumber ( SpriteBatch spriteBatch )
        {
            Color c = Color.White;
            c.A = ( byte ) numberAlpha;
            for ( int i = 0; i < drawDigit; ++i )
            {
                //描画する数値をsourceRectで指定する
                Rectangle rect = numberSourceRect;
                // Digit d comes from the cell starting at x = 128 * d, so digit 7 uses x 896 in
                // the number texture.
                rect.X = numberSourceRect.Width * number[ i ];

                //描画する場所に合わせてポジションをずらす
                Vector2 drawPosition = numberPosition[ i ];
                // For languages other than Japanese every digit is moved 25 pixels left.
                if ( LocalizeManager.GetTwoLetterISOLanguageName() != "ja" )
                {
                    drawPosition.X -= 25;
                }

                spriteBatch.Draw ( numberImage, drawPosition,
                    rect, c, 0, this.numberOrigin, imageScale,
                    SpriteEffects.None, 1 );
            }
        }

        /// <summary>
        /// ?を表示
        /// </summary>
        /// <param name="spriteBatch"></param>
        private void DrawCut ( SpriteBatch spriteBatch )
        {
            Color cutColor = Color.White;
            cutColor.A = ( byte ) cutAlpha;

            //"？"を表示
            spriteBatch.Draw ( stringImage, this.cutPosition,
                cutSourceRect, cutColor, 0, cutOrigin, imageScale,
                SpriteEffects.None, 1 );
        }

        /// <summary>
        /// ニューレコードを表示
        /// </summary>
        /// <param name="spriteBatch"></param>
        private void DrawNewRecordString ( SpriteBatch spriteBatch )
        {
            // This alpha comes from the fade-in, or from the blink once the shrink has finished.
            this.newRecordColor.A = ( byte ) newRecordAlpha;

            // The new-record string is drawn with newRecordScale instead of imageScale, so it
            // starts at twice the size of the other parts and ends at the same 0.5.
            spriteBatch.Draw ( stringImage, this.newRecordPosition,
                newRecordSourceRect, newRecordColor, 0, newRecordOrigin, newRecordScale,
                SpriteEffects.None, 1 );
        }
    }
}
