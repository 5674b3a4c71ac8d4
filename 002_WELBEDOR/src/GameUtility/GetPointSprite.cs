/*
 * Shows a gain or loss message, followed by a number of up to three digits that fades in while
 * shrinking from four times its size and then stays on screen. StartAnimation takes the absolute
 * point value, splits it into digits, lays the digits out right to left from the given position
 * and activates the effect. Update then steps through ShowString, ShowNumber and Hold. A single
 * SpriteStatus draws every digit by moving it before each draw, and the sign of the points chooses
 * the message row. Initialize must run before each StartAnimation, because only Initialize resets
 * the scene and IsHold.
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
    /// ポイントを増加/減少した際に表示する演出。
    /// </summary>
    class GetPointSprite : SpriteAnimation
    {
        //演出の際の時間
        readonly TimeSpan fadeInStringTime = TimeSpan.FromMilliseconds(500.0);
        readonly TimeSpan fadeInNumberTime = TimeSpan.FromMilliseconds(170.0);
        readonly TimeSpan changeScaleTime = TimeSpan.FromMilliseconds(500.0);

        //スプライトのソース矩形
        readonly Rectangle textSrcRect = new Rectangle(0, 0, 512, 128);
        /// <summary>
        /// Digit glyphs are 128 px cells placed side by side, so digit d is read from x = 128*d.
        /// </summary>
        readonly Rectangle numberSrcRect = new Rectangle(0, 0, 128, 128);

        SpriteStatus numberSprite;
        SpriteStatus stringSprite;
        Vector2[] numberPosition;

        int[] number;

        AnimationScene scene;
        enum AnimationScene
        {
            ShowString,
            ShowNumber,
            Hold,
        }

        GetPointType getPointType;
        enum GetPointType
        {
            Gain,
            Loss,
        }

        //描画する桁
        int drawDigit;
        /// <summary>
        /// The horizontal step between digit centres; it is narrower than the 128 px cell, so
        /// neighbouring cells overlap.
        /// </summary>
        const float numberWidth = 70.0f;

        const float bigScale = 4.0f;
        const float normalScale = 1.0f;

        const int maxDigit = 3;

        //HoldはisActiveをfalseにせず、Draw、Updateだけ止める
        public bool IsHold { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GetPointSprite()
            : base()
        {
            numberPosition = new Vector2[maxDigit];

            number = new int[maxDigit];
        }

        /// <summary>
        /// コンテンツを読み込みます。
        /// </summary>
        public override void LoadContent(ScreenManager screenManager, ContentManager content)
        {
            numberSprite = new SpriteStatus();
            numberSprite.Texture = content.Load<Texture2D>("Game2DTexture\\PointNumber");

            stringSprite = new SpriteStatus();
            stringSprite.Texture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\GetPointMessage", content));
        }

        /// <summary>
        /// 解放
        /// </summary>
        public override void Dispose()
        {
            if (numberSprite != null)
            {
                numberSprite.Dispose();
                numberSprite = null;
            }
            if (stringSprite != null)
            {
                stringSprite.Dispose();
                stringSprite = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            scene = AnimationScene.ShowString;

            IsHold = false;

            base.Initialize();
        }

        /// <summary>
        /// アニメーション開始
        /// </summary>
        /// <param name="point"></param>
        /// <param name="position"></param>
        public void StartAnimation(int point, Vector2 position)
        {
            numberSprite.Alpha = 0.0f;
            stringSprite.Alpha = 0.0f;
            // Only the number changes size; the message only fades in.
            numberSprite.Scale = bigScale;

            Vector2 stringBasePos = position;
            Vector2 numberBasePos = position;

            // For other languages the message moves 250 px left and the digits 140 px right, and
            // Draw adds another 80 px to each digit.
            if (LocalizeManager.GetTwoLetterISOLanguageName() != "ja")
            {
                stringBasePos.X -= 250.0f;
                numberBasePos.X += 140.0f;
            }

            stringSprite.Position = stringBasePos;

            //獲得／損した分によって、表示するスプライトの色を分ける
            getPointType = GetPointType.Gain;
            if (point < 0)
            {
                getPointType = GetPointType.Loss;
                // Negative points choose the loss row and are made positive before the digits are
                // split; -25 shows the loss message with 25.
                point *= -1;
            }

            SetDrawNumber(point);

            //表示する桁数を考慮に入れて常に整列した状態で表示する
            for (int i = 0; i < maxDigit; i++)
            {
                numberPosition[i] = numberBasePos;
                // Digit i (0 is the ones place) is centred at base.X - 64 - 70*i and base.Y + 64;
                // with base (600,300), the ones digit sits at (536,364) and the tens at (466,364).
                numberPosition[i].X -= (numberSrcRect.Width + (numberWidth * i));
                numberPosition[i].X += numberSrcRect.Width / 2.0f;
                numberPosition[i].Y += numberSrcRect.Height / 2.0f;
            }

            // A centre origin makes each digit shrink from scale 4 toward its own centre.
            numberSprite.Origin = new Vector2(numberSrcRect.Width / 2.0f, numberSrcRect.Height / 2.0f);

            numberSprite.Update();
            stringSprite.Update();

            isActive = true;
        }

        /// <summary>
        /// 描画する数値を設定
        /// </summary>
        /// <param name="number"></param>
        private void SetDrawNumber(int number)
        {
            // Digits are stored ones first: for 47, 47%10/1 gives 7, 47/10 is not 0 so 47%100/10
            // gives 4, and 47/100 is 0, which stops the loop with drawDigit 2. Zero gives the
            // single digit 0, and 1234 ends after three digits: 4, 3 and 2.
            drawDigit = 0;
            int division = 10;
            int order = 1;

            for (int i = 0; i < maxDigit; i++)
            {
                int digitNumber = number;
                digitNumber = digitNumber % division;
                digitNumber = digitNumber / order;

                this.number[i] = digitNumber;

                drawDigit++;

                // The loop stops once no higher digit remains; entries past drawDigit keep values
                // from earlier runs but are never drawn.
                if (number / division == 0)
                {
                    return;
                }

                division *= 10;
                order *= 10;
            }
        }

        /// <summary>
        /// 文字を表示する
        /// </summary>
        /// <param name="gameTime"></param>
        private void ShowString(GameTime gameTime)
        {
            // The message fades in over 500 ms, and digits start to appear only after that.
            float increment = 255.0f / (float)fadeInStringTime.TotalMilliseconds;
            stringSprite.Alpha += increment * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            //画面に表示されていたら、数値表示に移行する
            if (stringSprite.Alpha >= 255.0f)
            {
                stringSprite.Alpha = 255.0f;
                scene = AnimationScene.ShowNumber;
            }
        }

        /// <summary>
        /// 数値を表示する
        /// </summary>
        /// <param name="gameTime"></param>
        private void ShowNumber(GameTime gameTime)
        {
            // Alpha reaches 255 in 170 ms, while the scale takes 500 ms to fall from 4 to 1, so
            // the digits are fully opaque well before they settle.
            float increment = 255.0f / (float)fadeInNumberTime.TotalMilliseconds;
            numberSprite.Alpha += increment * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (numberSprite.Alpha >= 255.0f)
            {
                numberSprite.Alpha = 255.0f;
            }

            increment = (bigScale - normalScale) / (float)changeScaleTime.TotalMilliseconds;
            numberSprite.Scale -= increment * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (numberSprite.Scale <= normalScale)
            {
                // Runs once, because the scene leaves ShowNumber in the same step.
                GameSound.PlaySe(GameSound.Se.GetPoint);
                numberSprite.Scale = normalScale;
                IsHold = true;

                //次のシーンに移行しても、Hold中はUpdate、DrawともにStopするので問題なし
                scene = AnimationScene.Hold;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            if (isActive)
            {
                switch (scene)
                {
                    case AnimationScene.ShowString:
                        ShowString(gameTime);
                        break;

                    case AnimationScene.ShowNumber:
                        ShowNumber(gameTime);
                        break;
                }

                // The sprites are still updated during Hold, where the switch does nothing.
                stringSprite.Update();
                numberSprite.Update();
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            if (isActive)
            {
                SpriteBatch spriteBatch = screenManager.SpriteBatch;

                spriteBatch.Begin();

                //アニメーション文章
                Rectangle stringRect = textSrcRect;

                if (LocalizeManager.GetTwoLetterISOLanguageName() != "ja")
                {
                    // Other languages use a message strip 1024 px wide.
                    stringRect.Width += textSrcRect.Width;
                }

                stringRect.Y = textSrcRect.Height * (int)getPointType;
                stringSprite.Draw(spriteBatch, stringRect);

                //数字
                for (int i = 0; i < drawDigit; i++)
                {
                    Rectangle numberRect = numberSrcRect;
                    // number[i] chooses the glyph cell, and numberPosition[i] chooses where that
                    // glyph is drawn.
                    numberRect.X = numberSrcRect.Width * number[i];

                    Vector2 position = numberPosition[i];

                    if (LocalizeManager.GetTwoLetterISOLanguageName() != "ja")
                    {
                        position.X += 80.0f;
                    }

                    numberSprite.Position = position;

                    numberSprite.Draw(spriteBatch, numberRect);
                }

                spriteBatch.End();
                SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
            }

            base.Draw(gameTime, screenManager);
        }
    }
}
