/*
 * Plays a digit call effect: a 128-pixel digit cell fades in at (640, 584), flashes orange and
 * white while waiting, then shakes and flashes purple once StartCall has been made, and
 * EndAnimation decides how it ends. A Miss draws a cut line across the digit, swaps to separate
 * top and bottom half textures, slides them apart and fades them; a Success goes straight to the
 * fade step. Update dispatches on animationScene each frame, and Draw renders either the whole
 * digit or the halves, chosen by isChangeTexture, plus the cut line. Callers load content once,
 * then call RegistAnimation, StartCall and EndAnimation in that order and poll IsFinish.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// All per-run state lives in fields that RegistAnimation rebuilds; isActive and
    /// CalculateAlphaValue come from the base class.
    /// </summary>
    public class DecisionCallSpriteAnimation : SpriteAnimation
    {
        /// <summary>
        /// 時間表示画像の拡大率最小値
        /// </summary>
        private const float callImageMinScale = 0.0f;

        /// <summary>
        /// 倍率表示画像の拡大率通常値
        /// </summary>
        private const float callImageNormalScale = 1.0f;

        #region フィールド

        /// <summary>
        /// 画像の元サイズ
        /// </summary>
        private readonly Rectangle sourceRect = new Rectangle(0, 0, 128, 128);

        /// <summary>
        /// 数字表示座標
        /// </summary>
        private readonly Vector2 numberPosition = new Vector2(640, 584);

        /// <summary>
        /// 通常色
        /// </summary>
        private readonly Color normalColor = Color.White;
        
        /// <summary>
        /// 判定画面の色
        /// </summary>
        private readonly Color changeColor = Color.Orange;

        /// <summary>
        /// スクラッチ終了後の色
        /// </summary>
        private readonly Color callChangeColor = Color.Purple;

        /// <summary>
        /// 分割した画像のスライド量
        /// </summary>
        private readonly Vector2 slideMovePos = new Vector2(18f, 12f);

        /// <summary>
        /// 切り込み線画像
        /// </summary>
        private Texture2D lineImage;

        /// <summary>
        /// 数字画像のステータス
        /// </summary>
        private SpriteStatus decideSprite;
        /// <summary>
        /// Half textures of the digit, drawn in place of decideSprite once Cut sets
        /// isChangeTexture; Slide moves these and FadeOut fades them.
        /// </summary>
        private SpriteStatus topNumberSprite;
        private SpriteStatus bottomNumberSprite;

        /// <summary>
        /// 表示する数字
        /// </summary>
        private int selectNumber;

        /// <summary>
        /// 切り込み線座標
        /// </summary>
        private float lineX;

        /// <summary>
        /// 切り込み線サイズ
        /// </summary>
        private float lineWidth;

        /// <summary>
        /// 切り込み線描画範囲
        /// </summary>
        private Rectangle lineDrawRect;

        /// <summary>
        /// 切り込み線元サイズ
        /// </summary>
        private Rectangle lineSourceRect;

        /// <summary>
        /// 分割したイメージを上方向へスライドする座標
        /// </summary>
        private Vector2 topSlidePos;

        /// <summary>
        /// 分割したイメージを下方向へスライドする座標
        /// </summary>
        private Vector2 bottomSlidePos;

        /// <summary>
        /// 演出シーン
        /// </summary>
        private AnimationScene animationScene;

        /// <summary>
        /// 文字の出現時間
        /// </summary>
        private readonly TimeSpan fadeInTime = TimeSpan.FromMilliseconds(250.0d);

        /// <summary>
        /// 文字の色の変化時間
        /// </summary>
        private readonly TimeSpan changeColorTime = TimeSpan.FromMilliseconds(120.0d);

        /// <summary>
        /// 文字の色の変化時間(早)
        /// </summary>
        private readonly TimeSpan quickChangeColorTime = TimeSpan.FromMilliseconds(70.0d);

        /// <summary>
        /// 文字が切れる時間
        /// </summary>
        private readonly TimeSpan cuttingTime = TimeSpan.FromMilliseconds(85.0d);

        /// <summary>
        /// スライド時間
        /// </summary>
        private readonly TimeSpan slideTime = TimeSpan.FromMilliseconds(500.0d);

        /// <summary>
        /// フェードアウト時間
        /// </summary>
        private readonly TimeSpan fadeOutTime = TimeSpan.FromMilliseconds(170.0d);

        /// <summary>
        /// 各時間データのキャッシュ用
        /// </summary>
        private TimeSpan colorTimeCount;
        /// <summary>
        /// Accumulates elapsed time during End; when it reaches fadeOutTime (170 ms) the animation
        /// finishes. colorTimeCount times the colour toggles in Wait and Judgment.
        /// </summary>
        private TimeSpan fadeOutTimeCount;

        /// <summary>
        /// 表示する声のタイプ
        /// </summary>
        private int voiceType;

        /// <summary>
        /// スクラッチを止めて台の動作が終わったら
        /// </summary>
        private bool isEndWait;

        /// <summary>
        /// 文字の色を変えます
        /// </summary>
        private bool isChangeColor;

        /// <summary>
        /// 切り込み線が切れたら
        /// </summary>
        private bool isCut;

        /// <summary>
        /// テクスチャを変更してイメージ分の判定表示に変更したら
        /// </summary>
        private bool isChangeTexture;

        /// <summary>
        /// 乱数生成
        /// </summary>
        private Random random;

        /// <summary>
        /// ランダムな数による表示位置
        /// </summary>
        private float randomPositionX;
        /// <summary>
        /// Shake offsets set each frame in Judgment; random.Next(4) - 2 ranges from -2 to 1 pixels
        /// on each axis.
        /// </summary>
        private float randomPositionY;

        #endregion


        #region
        /// <summary>
        /// Scenes run Show, Wait, Judgment, then either Cut, Slide and End on a miss or End
        /// directly on a success; Update dispatches on the current value.
        /// </summary>
        public enum AnimationScene
        {
            /// <summary>
            /// 表示
            /// </summary>
            Show,

            /// <summary>
            /// 待機中
            /// </summary>
            Wait,

            /// <summary>
            /// 判定中
            /// </summary>
            Judgment,

            /// <summary>
            /// 切り込み線を入れます
            /// </summary>
            Cut,

            /// <summary>
            /// スライドします
            /// </summary>
            Slide,

            /// <summary>
            /// 終了
            /// </summary>
            End,
        }

        /// <summary>
        /// Outcome passed to EndAnimation; it picks the sound effect and whether the cut-and-slide
        /// sequence runs.
        /// </summary>
        public enum Result
        {
            /// <summary>
            /// 成功
            /// </summary>
            Success,

            /// <summary>
            /// 失敗
            /// </summary>
            Miss,
        }

        /// <summary>
        /// アニメーションが終了しているか判定
        /// </summary>
        public bool IsFinish { get; private set; }
        #endregion

        /// <summary>
        /// 初期化
        /// </summary>
        public DecisionCallSpriteAnimation()
        {
        }

        /// <summary>
        /// コンテント読み込み
        /// </summary>
        /// <param name="content"></param>
        public override void LoadContent(ScreenManager screenManager, ContentManager content)
        {
            // The whole-digit strip and both half textures are all cut into 128-pixel cells per
            // digit by the same rectangle in DrawNumberSprite.
            decideSprite = new SpriteStatus();
            decideSprite.Texture = content.Load<Texture2D>("Game2DTexture\\" + "DecisionNumberImage");
            lineImage = content.Load<Texture2D>("Game2DTexture\\" + "CutLine");
            topNumberSprite = new SpriteStatus();
            bottomNumberSprite = new SpriteStatus();
            topNumberSprite.Texture = content.Load<Texture2D>("Game2DTexture\\" + "DecideNumberTopImage");
            bottomNumberSprite.Texture = content.Load<Texture2D>("Game2DTexture\\" + "DecideNumberBottomImage");
            random = new Random();
            animationScene = AnimationScene.Show;
            // Starts inactive, so Update and Draw do nothing until RegistAnimation is called.
            isActive = false;
        }

        /// <summary>
        /// リソースを開放します。
        /// </summary>
        public override void Dispose()
        {
            // Each resource is nulled after disposal, so a second Dispose call skips it.
            if (decideSprite != null)
            {
                decideSprite.Dispose();
                decideSprite = null;
            }

            if (topNumberSprite != null)
            {
                topNumberSprite.Dispose();
                topNumberSprite = null;
            }

            if (bottomNumberSprite != null)
            {
                bottomNumberSprite.Dispose();
                bottomNumberSprite = null;
            }

            if (lineImage != null)
            {
                lineImage.Dispose();
                lineImage = null;
            }

            base.Dispose();
        }
        /// <summary>
        /// スプライト画像の中心座標を設定します
        /// </summary>
        /// <param name="number">数字</param>
        /// <param name="numberStatus">数字画像のステータス</param>
        private void SetNumberOrigin(int number, SpriteStatus numberStatus)
        {
            Vector2 origin = Vector2.Zero;
            // Integer halves of the 128 x 128 cell give (64, 64), so each sprite is centred on its
            // Position; the number argument does not change the result.
            origin.X = sourceRect.Width / 2;
            origin.Y = sourceRect.Height / 2;
            numberStatus.Origin = origin;
        }

        #region 工程管理
        /// <summary>
        /// 再生のリセットを行う
        /// </summary>
        public void Reset()
        {
            // Only hides the animation and clears the finish flag; scene, positions and timers
            // stay as they are until the next RegistAnimation rebuilds them.
            IsFinish = false;
            isActive = false;
        }

        /// <summary>
        /// アニメーション登録
        /// </summary>
        /// <param name="selectNumber">表示する数字</param>
        /// <param name="voiceType">表示する声の種類</param>
        public void RegistAnimation(int selectNumber, int voiceType)
        {
            // Registration is ignored while an animation is active, so a call cannot restart one
            // in progress; Reset or the end of FadeOut clears isActive first.
            if (isActive == false)
            {
                // 数字画像ステータス初期化
                this.selectNumber = selectNumber;
                SetNumberOrigin(selectNumber, decideSprite);
                decideSprite.Position = numberPosition;
                // Starting at alpha 0 lets ShowSprite fade the digit in over fadeInTime.
                decideSprite.Alpha = 0.0f;
                decideSprite.Update();
                // 分割した画像のステータス初期化
                topNumberSprite.Alpha = 255;
                bottomNumberSprite.Alpha = 255;
                topNumberSprite.Position = numberPosition;
                bottomNumberSprite.Position = numberPosition;
                SetNumberOrigin(selectNumber, topNumberSprite);
                SetNumberOrigin(selectNumber, bottomNumberSprite);
                topNumberSprite.Update();
                bottomNumberSprite.Update();
                // 分割した画像のスライド方向を変数に入れる
                topSlidePos = Vector2.Zero;
                bottomSlidePos = Vector2.Zero;
                // 切り込み線座標初期化
                lineX = 0.0f;
                // 切り込み線幅初期化
                lineWidth = 0.0f;
                // 切り込み線画像初期化
                lineDrawRect = Rectangle.Empty;
                // The line rectangle is centred on numberPosition but given no width, so
                // DrawCutLine draws nothing until Cut widens it.
                lineDrawRect.X = (int)numberPosition.X - lineImage.Width / 2;
                lineDrawRect.Y = (int)numberPosition.Y - lineImage.Height / 2;
                lineDrawRect.Height = lineImage.Height;
                lineSourceRect = Rectangle.Empty;
                lineSourceRect.Height = lineImage.Height;
                // 演出の時間をリセットします
                fadeOutTimeCount = TimeSpan.Zero;
                // 判定表示をランダムな座標にずらす
                randomPositionX = 0;
                randomPositionY = 0;

                // 声のタイプを設定
                this.voiceType = voiceType;

                // フラグ初期化
                animationScene = AnimationScene.Show;   // シーン初期化
                isActive = true;    // 描画を行う
                isEndWait = false;  // スクラッチが終わるまで待機
                isCut = false;  // まだ切り込み線は消えない

                // アニメーションが終了しているか判定を初期化
                IsFinish = false;
                // Keeps Draw on the whole digit until Cut has finished.
                isChangeTexture = false;

                // 判定までの時間をリセットします
                fadeOutTimeCount = TimeSpan.Zero;
            }
        }

        /// <summary>
        /// 2Dアニメーション開始
        /// </summary>
        public void StartCall()
        {
            // スクラッチが終了するまで判定表示は点滅し続ける
            isEndWait = true;
        }

        /// <summary>
        /// アニメーション終了
        /// </summary>
        /// <param name="result">当選しているか判定する</param>
        public void EndAnimation(Result result)
        {
            // ステータス初期化
            isChangeColor = false;
            // Clears any flash colour and the Judgment shake offset before the result step begins.
            decideSprite.Color = normalColor;
            decideSprite.Position = numberPosition;

            // The scene is switched directly, so this can be called in any scene; a Success skips
            // Cut and Slide, and FadeOut's 170 ms timer then ends the run. A value that is neither
            // member changes only colour and position.
            if (result == Result.Success)
            {
                // 当選しているなら
                GameSound.PlaySe(GameSound.Se.Success);
                animationScene = AnimationScene.End;
            }
            else if (result == Result.Miss)
            {
                // 当選していないなら
                GameSound.PlaySe(GameSound.Se.Failure);
                animationScene = AnimationScene.Cut;
            }
        }

        /// <summary>
        /// ボイスを流します
        /// </summary>
        private void PlayVoice()
        {
            // Maps digits 0 to 8 to their call voice, cast to the caller's voice type; any other
            // selectNumber plays no voice.
            switch (selectNumber)
            {
                case 0:
                    GameSound.PlayGameVoice(GameSound.GameVoice.call_3_zero, (GameSound.GameVoiceType)voiceType);
                    break;
                case 1:
                    GameSound.PlayGameVoice(GameSound.GameVoice.call_3_one, (GameSound.GameVoiceType)voiceType);
                    break;
                case 2:
                    GameSound.PlayGameVoice(GameSound.GameVoice.call_3_two, (GameSound.GameVoiceType)voiceType);
                    break;
                case 3:
                    GameSound.PlayGameVoice(GameSound.GameVoice.call_3_three, (GameSound.GameVoiceType)voiceType);
                    break;
                case 4:
                    GameSound.PlayGameVoice(GameSound.GameVoice.call_3_for, (GameSound.GameVoiceType)voiceType);
                    break;
                case 5:
                    GameSound.PlayGameVoice(GameSound.GameVoice.call_3_five, (GameSound.GameVoiceType)voiceType);
                    break;
                case 6:
                    GameSound.PlayGameVoice(GameSound.GameVoice.call_3_six, (GameSound.GameVoiceType)voiceType);
                    break;
                case 7:
                    GameSound.PlayGameVoice(GameSound.GameVoice.call_3_seven, (GameSound.GameVoiceType)voiceType);
                    break;
                case 8:
                    GameSound.PlayGameVoice(GameSound.GameVoice.call_3_eight, (GameSound.GameVoiceType)voiceType);
                    break;
            }
        }

        /// <summary>
        /// 判定画像をフェードインさせます
        /// </summary>
        /// <param name="gameTime"></param>
        private void ShowSprite(GameTime gameTime)
        {
            // 判定画像を表示させます
            decideSprite.Alpha += CalculateAlphaValue(0, 255, fadeInTime, gameTime);
            // Clamps any overshoot to 255 and moves to Wait in the same frame.
            if (decideSprite.Alpha >= 255)
            {
                // 数値を整合します
                decideSprite.Alpha = 255;
                // シーンを待機状態に推移します
                animationScene = AnimationScene.Wait;
            }
        }

        /// <summary>
        /// 乱数が決まるまで判定表示をフラッシュさせて待機します
        /// </summary>
        /// <param name="gameTime"></param>
        private void Wait(GameTime gameTime)
        {
            // 色の変化計測
            colorTimeCount += gameTime.ElapsedGameTime;
            // Every 120 ms of accumulated time toggles the colour, so one orange-and-white cycle
            // takes 240 ms; the counter resets to zero rather than subtracting the interval, so
            // leftover time is dropped.
            if (colorTimeCount >= changeColorTime)
            {
                colorTimeCount = TimeSpan.Zero;

                // 橙色と白色を往復させます
                if (isChangeColor == false)
                {
                    // 判定画像を橙色に変えます
                    isChangeColor = true;
                    decideSprite.Color = changeColor;
                }
                else
                {
                    // 判定画像を白色に戻します
                    isChangeColor = false;
                    decideSprite.Color = normalColor;
                }
            }

            // スクラッチが終了したら判定画像をシーン変更
            if (isEndWait == true)
            {
                // シーン変更
                animationScene = AnimationScene.Judgment;

                // 判定演出の色を白色に戻します
                PlayVoice();
                // Resetting the timer and colour lets Judgment start its faster flashing from
                // white with a full 70 ms interval; the voice plays only at this transition.
                colorTimeCount = TimeSpan.Zero;
                isChangeColor = false;
                decideSprite.Color = normalColor;
            }
        }

        /// <summary>
        /// ランダムで判定画像をフラッシュさせます
        /// </summary>
        /// <param name="gameTime"></param>
        private void Judgment(GameTime gameTime)
        {
            // ランダムで振動させます
            colorTimeCount += gameTime.ElapsedGameTime;
            // Each frame the digit sits at numberPosition plus a fresh offset; random.Next(4)
            // returns 0 to 3, so a roll of 3 gives +1 and a roll of 0 gives -2.
            randomPositionX = random.Next(4) - 2.0f;
            randomPositionY = random.Next(4) - 2.0f;
            Vector2 position = numberPosition;
            position.X += randomPositionX;
            position.Y += randomPositionY;
            decideSprite.Position = position;

            // スクラッチ終了後の振動は紫色で早く振動させます
            if (colorTimeCount >= quickChangeColorTime)
            {
                // Same toggle as Wait but every 70 ms and with purple; it keeps running until
                // EndAnimation changes the scene.
                colorTimeCount = TimeSpan.Zero;

                // 紫色と白色を往復させます
                if (isChangeColor == false)
                {
                    // 判定発表画像を紫色に変えます
                    isChangeColor = true;
                    decideSprite.Color = callChangeColor;
                }
                else
                {
                    // 判定発表画像を白色に戻します
                    isChangeColor = false;
                    decideSprite.Color = normalColor;
                }
            }
        }

        /// <summary>
        /// 判定画像に切り込み線を入れます
        /// </summary>
        /// <param name="gameTime"></param>
        private void Cut(GameTime gameTime)
        {
            // Two phases: first the line grows left to right to the full texture width over
            // cuttingTime, then its left edge advances so it vanishes from the left over the same
            // time.
            if (isCut == false)
            {
                // 値を計算します
                float perMillisecond = lineImage.Width / (float)cuttingTime.TotalMilliseconds;

                // 切り込み線幅を求めました
                lineWidth += perMillisecond * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                // Speed is texture width / 85 per ms, so a texture 170 pixels wide grows 2 pixels
                // per ms and reaches full width after about 85 ms; clamping keeps the rectangle
                // within the texture.
                if (lineWidth >= lineImage.Width)
                {
                    // 値を調整します
                    lineWidth = lineImage.Width;

                    // 処理を一度だけにします
                    isCut = true;
                }

                // 値を入力します
                lineDrawRect.Width = (int)lineWidth;
                // Draw and source widths match, so the line is only cropped, never scaled.
                lineSourceRect.Width = (int)lineWidth;
            }
            else
            {
                // 値を計算します
                float perMillisecond = lineImage.Width / (float)cuttingTime.TotalMilliseconds;

                // 切り込み線座標を求めます
                lineX += perMillisecond * gameTime.ElapsedGameTime.Milliseconds;

                // Once the left edge reaches the right end none of the line remains; the swap to
                // the half textures happens in the same frame that Slide takes over.
                if (lineX >= lineImage.Width)
                {
                    // 値を調整します
                    lineX = lineImage.Width;

                    // 次の工程に行きます
                    animationScene = AnimationScene.Slide;

                    // テクスチャチェンジ実施
                    isChangeTexture = true;
                }

                // 値を入力します
                lineDrawRect.X = (int)numberPosition.X + ((int)lineX) - lineImage.Width / 2;
                // Draw X moves right by lineX while source X skips the same number of texels, so
                // the remaining part of the line stays in place as it shrinks.
                lineDrawRect.Width = lineImage.Width - (int)lineX;
                lineSourceRect.X = (int)lineX;
                lineSourceRect.Width = lineImage.Width - (int)lineX;
            }
        }

        /// <summary>
        /// 判定表示を左上と右下にずらして分割させます
        /// </summary>
        /// <param name="gameTime"></param>
        private void Slide(GameTime gameTime)
        {
            // 値を計算します
            Vector2 perMillisecond = slideMovePos / (float)slideTime.TotalMilliseconds;

            // 判定画像を分割させます
            topSlidePos.X += -perMillisecond.X * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Speed is (18, 12) / 500 = (0.036, 0.024) per ms, so the top half heads toward offset
            // (-18, +12) and the bottom half toward (+18, -12); in screen coordinates positive Y
            // is down.
            topSlidePos.Y += perMillisecond.Y * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            bottomSlidePos.X += perMillisecond.X * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            bottomSlidePos.Y += -perMillisecond.Y * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Y座標の位置が一定に達したらの処理の変更
            if (MathHelper.Distance(topSlidePos.Y, slideMovePos.Y) < 0.5f)
            {
                // 値を調整する
                topSlidePos.X = -slideMovePos.X;
                // Only the top Y is tested, since all four components move in step; it comes
                // within 0.5 of 12 after about 479 ms, then every offset is snapped to its final
                // value and the fade starts.
                topSlidePos.Y = slideMovePos.Y;
                bottomSlidePos.X = slideMovePos.X;
                bottomSlidePos.Y = -slideMovePos.Y;
                animationScene = AnimationScene.End;
            }

            // 判定画像の座標を入力する
            topNumberSprite.Position = numberPosition + topSlidePos;
            // Offsets are added to the fixed centre each frame instead of being accumulated into
            // Position, so the halves cannot drift.
            bottomNumberSprite.Position = numberPosition + bottomSlidePos;
        }

        /// <summary>
        /// 分割した判定を徐々にフェードアウトさせます
        /// </summary>
        /// <param name="gameTime"></param>
        private void FadeOut(GameTime gameTime)
        {
            // 値を計算します
            float perMillisecond = 255.0f / (float)fadeOutTime.TotalMilliseconds;

            // 分割した判定画像を透過させます
            topNumberSprite.Alpha -= perMillisecond * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Alpha drops by 255 / 170, about 1.5 per ms; the elapsed-time check below, not the
            // alpha, decides when the fade ends.
            bottomNumberSprite.Alpha -= perMillisecond * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // 終了までの過程を計測します
            fadeOutTimeCount += gameTime.ElapsedGameTime;

            // After 170 ms the alpha is forced to 0 and the animation stops itself; IsFinish stays
            // true until the next Reset or RegistAnimation.
            if (fadeOutTimeCount >= fadeOutTime)
            {
                // 値を調整します
                topNumberSprite.Alpha = 0;
                bottomNumberSprite.Alpha = 0;

                // 演出数値をリセットして終了します
                IsFinish = true;
                isActive = false;
            }
        }
        #endregion
        #region アニメーション更新
        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // An inactive animation skips both the scene step and the sprite updates.
            if (isActive)
            {
                // シーンの推移ごとに処理を変更します
                switch (animationScene)
                {
                    case AnimationScene.Show:
                        // 判定画面をフェードインさせます
                        ShowSprite(gameTime);
                        break;
                    case AnimationScene.Wait:
                        // 判定画面を待機状態で表示させます
                        Wait(gameTime);
                        break;
                    case AnimationScene.Judgment:
                        // 判定画面をランダムで表示させます
                        Judgment(gameTime);
                        break;
                    case AnimationScene.Cut:
                        // 判定画面に切り込み線を入れます
                        Cut(gameTime);
                        break;
                    case AnimationScene.Slide:
                        // 判定画面を左上と右下へ滑らせます
                        Slide(gameTime);
                        break;
                    case AnimationScene.End:
                        // 判定画面をフェードアウトさせます
                        FadeOut(gameTime);
                        break;
                }

                // ステータスを更新します
                decideSprite.Update();
                // All three SpriteStatus objects are updated every frame after the scene step,
                // whichever of them Draw will use.
                topNumberSprite.Update();
                bottomNumberSprite.Update();

                base.Update(gameTime);
            }
        }
        #endregion

        #region アニメーション描画
        /// <summary>
        /// 描画処理
        /// </summary>
        /// <param name="gameTime">ゲーム時間情報</param>
        /// <param name="screenManager">スクリーンマネージャー</param>
        public override void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            // Nothing is drawn while inactive, including after FadeOut has ended the animation.
            if (isActive)
            {
                SpriteBatch spriteBatch = screenManager.SpriteBatch;
                spriteBatch.Begin();

                // The whole digit is shown until Cut sets isChangeTexture; from then on only the
                // two halves appear.
                if (isChangeTexture == false)
                {
                    // 判定の表示
                    DrawNumberSprite(spriteBatch, decideSprite);
                }
                else
                {
                    // 分割した判定の表示
                    DrawNumberSprite(spriteBatch, topNumberSprite);
                    DrawNumberSprite(spriteBatch, bottomNumberSprite);
                }

                // 切り込み線の描画
                DrawCutLine(spriteBatch);

                // The cut line is drawn last in the batch, so it lies over the digit; outside Cut
                // its rectangle has zero width.
                spriteBatch.End();
                SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
            }
        }

        /// <summary>
        /// 数字のスライド画像を描画します
        /// </summary>
        /// <param name="spriteBatch">スプライトバッチ</param>
        /// <param name="numberStatus">数字スプライトステータス</param>
        private void DrawNumberSprite(SpriteBatch spriteBatch, SpriteStatus numberStatus)
        {
            // テキスト画像を描画
            Rectangle textRect = sourceRect;
            // Digits sit side by side in 128-pixel cells, so the cell for selectNumber 3 starts at
            // X = 384.
            textRect.X = sourceRect.Width * selectNumber;
            numberStatus.Draw(spriteBatch, textRect);
        }

        /// <summary>
        /// 数字画像の切り込み線を描画します
        /// </summary>
        /// <param name="spriteBatch">スプライトバッチ</param>
        private void DrawCutLine(SpriteBatch spriteBatch)
        {
            // 切り込み線描画
            spriteBatch.Draw(lineImage, lineDrawRect, lineSourceRect, Color.White);
        }
        #endregion
    }
}
