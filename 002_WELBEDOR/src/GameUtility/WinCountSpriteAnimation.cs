/*
 * Animates a win-count readout. A localized label and up to three digit sprites fade in together,
 * then the shown number counts up from zero to the target, one step per addNumberTime.
 * RegistAnimation starts a run, and Update routes by the label sprite's AlphaState: FadeIn goes to
 * UpdatePopup, Idle to UpdateWait. Update also rebuilds the digit array every frame, and IsFinish
 * tells the caller the count has reached its target. LoadContent must run before RegistAnimation,
 * Update and Draw, since they use the sprites and digit array it creates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using WELBEDOR.GameManager;
using WELBEDOR.GameBase;

namespace WELBEDOR.GameUtility
{
    public class WinCountSpriteAnimation : SpriteAnimation
    {
        private readonly TimeSpan fadeInTime  = TimeSpan.FromMilliseconds(85);
        private readonly TimeSpan addNumberTime  = TimeSpan.FromMilliseconds(50);
        /// <summary>
        /// Horizontal step between digits: each higher digit is placed 60 pixels left of the one
        /// before.
        /// </summary>
        private const int numberWidth = 60;
        private const int maxDigit = 3;
        /// <summary>
        /// One cell of the digit strip: digit n is taken from x = 128 * n.
        /// </summary>
        private readonly Rectangle numberSourceRect = new Rectangle(0, 0, 128, 128);

        private SpriteStatus winCountSprite;

        private Vector2 stringPosition;
        private Vector2 numberPosition;
        private Vector2 slidePosition;
        TimeSpan timeCounter;

        public bool IsFinish { get; private set; }

        private int winCount;
        private int drawCount;

        private SpriteStatus numberStatus;

        /// <summary>
        /// Digits of drawCount, least significant first.
        /// </summary>
        private int[] drawWinCount;

        public WinCountSpriteAnimation()
            : base()
        {

        }

        public override void LoadContent(ScreenManager screenManager, Microsoft.Xna.Framework.Content.ContentManager content)
        {
            winCountSprite = new SpriteStatus();
            winCountSprite.Texture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(@"Game2DTexture\WinCountString", content));

            numberStatus = new SpriteStatus();
            numberStatus.Texture = content.Load<Texture2D>(@"Game2DTexture\WinCountNumber");

            drawWinCount = new int[maxDigit];
        }

        public void Initialize(Vector2 stringPosition, Vector2 numberPosition, Vector2 slidePosition)
        {
            this.stringPosition = stringPosition;
            this.numberPosition = numberPosition;
            this.slidePosition = slidePosition;
            base.Initialize();
        }

        public override void Dispose()
        {
            // The null checks and the reset to null make a second Dispose harmless.
            if (winCountSprite != null)
            {
                winCountSprite.Dispose();
                winCountSprite = null;
            }

            if (numberStatus != null)
            {
                numberStatus.Dispose();
                numberStatus = null;
            }

            base.Dispose();
        }

        public Vector2 GetSize()
        {
            Vector2 size = Vector2.Zero;
            size.X = winCountSprite.Texture.Width;
            size.Y = winCountSprite.Texture.Height;
            return size;
        }

        /// <summary>
        /// Restarts from a displayed count of zero, with both sprites transparent and in FadeIn,
        /// which sends the following Updates to UpdatePopup.
        /// </summary>
        public void RegistAnimation(int winCount)
        {
            this.winCount = winCount;
            this.drawCount = 0;

            winCountSprite.Alpha = 0.0f;
            numberStatus.Alpha = 0.0f;

            winCountSprite.AlphaState = AlphaState.FadeIn;            
            numberStatus.AlphaState = AlphaState.FadeIn;
            winCountSprite.Update();
            numberStatus.Update();

            isActive = true;
            IsFinish = false;
        }

        private void DrawCountUpdate()
        {
            int digit = 0;
            int digitNum = 0;
            int i = 1;
            // The do-while writes at least one digit, so a count of 0 still shows a 0. For 47,
            // slot 0 gets 7 and the quotient 4 continues; slot 1 gets 4 and the quotient 0 stops.
            do
            {
                int number = (drawCount / i) % 10;
                drawWinCount[digitNum] = number;
                i *= 10;
                digit = drawCount / i;
                digitNum++;

                // Caps the loop at three slots, so for counts above 999 only the lowest three
                // digits are kept.
                if (digitNum >= maxDigit)
                {
                    digit = 0;
                }
            } 
            while (digit != 0);
        }

        private void UpdatePopup(GameTime gameTime)
        {
            // Alpha gained per millisecond: 255 / 85 = 3.0, so at about 16.7 ms a frame the fade
            // takes roughly six frames.
            float addInAlpha = (float)(255.0f / fadeInTime.TotalMilliseconds);
            winCountSprite.Alpha += addInAlpha * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // The digits follow the label's alpha so both appear together.
            numberStatus.Alpha = winCountSprite.Alpha;
            if (winCountSprite.Alpha >= 255.0f)
            {
                winCountSprite.Alpha = 255.0f;
                numberStatus.Alpha = 255.0f;
                // Switching to Idle moves Update on to UpdateWait.
                winCountSprite.AlphaState = AlphaState.Idle;
                numberStatus.AlphaState = AlphaState.Idle;
            }
        }

        private void UpdateWait(GameTime gameTime)
        {
            // A target of zero finishes at once without waiting.
            if (drawCount == winCount)
            {
                IsFinish = true;
                return;
            }

            timeCounter += gameTime.ElapsedGameTime;
            if (timeCounter >= addNumberTime)
            {
                // Resetting to zero rather than subtracting drops leftover time, so each step
                // takes at least 50 ms. For example, a target of 5 needs at least 250 ms after the
                // fade.
                timeCounter = TimeSpan.Zero;
                drawCount++;
                if (drawCount >= winCount)
                {
                    drawCount = winCount;
                    IsFinish = true;
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (isActive)
            {
                switch (winCountSprite.AlphaState)
                {
                    case AlphaState.FadeIn:
                        UpdatePopup(gameTime);
                        break;

                    case AlphaState.Idle:
                        UpdateWait(gameTime);
                        break;
                }

                DrawCountUpdate();

                winCountSprite.Update();
                numberStatus.Update();
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            SpriteBatch spriteBatch = screenManager.SpriteBatch;

            spriteBatch.Begin();

            winCountSprite.Position = stringPosition;
            winCountSprite.Draw(spriteBatch);

            int digit = 1;
            for (int i = 0; i < maxDigit; i++)
            {
                Vector2 vec = numberPosition;

                vec.X -= numberWidth * i;

                // Languages other than Japanese place the digits 245 pixels further right.
                if (LocalizeManager.GetTwoLetterISOLanguageName() != "ja")
                {
                    vec.X += 245;
                }

                
                numberStatus.Position = vec;

                Rectangle rect = numberSourceRect;
                rect.X += numberSourceRect.Width * drawWinCount[i];
                numberStatus.Draw(spriteBatch, rect);

                // digit becomes 10, 100, then 1000 on successive passes, and the loop stops once
                // drawCount has no higher digit. For 47, slots 0 and 1 are drawn, then it stops
                // because 47 / 100 == 0.
                digit *= 10;

                if (drawCount / digit == 0)
                {
                    break;
                }
            }

            spriteBatch.End();
            SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
        }
    }
}
