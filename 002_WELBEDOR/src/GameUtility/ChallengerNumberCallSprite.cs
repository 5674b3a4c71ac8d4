/*
 * Plays a short call-out of a number of up to three digits, followed by two text pieces from a
 * localized texture. StartAnimation splits the number into digits and activates the sprite. Each
 * Update then advances one step of a scene sequence: the number and the two text pieces in turn
 * fade in while shrinking from five times size to normal size, each finishing with a sound. Then
 * everything is held for 300 ms and faded out together, after which the sprite deactivates and
 * IsFinish turns true. Initialize allocates the digit array and resets every scene value, so it
 * has to run before StartAnimation and again before a replay.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using WELBEDOR.GameManager;
using WELBEDOR.GameBase;

namespace WELBEDOR.GameUtility
{
    public class ChallengerNumberCallSprite : SpriteAnimation
    {
        private enum AnimationScene
        {
            Number,
            String1,
            String2,
            Idle,
            Remove
        }

        private const int maxDigit = 3;

        /// <summary>
        /// Each piece starts at five times size and shrinks to its natural 128-pixel size.
        /// </summary>
        private const float bigScale = 5.0f;
        private const float smallScale = 1.0f;

        private readonly TimeSpan fadeInTime = TimeSpan.FromMilliseconds(100);
        private readonly TimeSpan changeScaleTime = TimeSpan.FromMilliseconds(200);
        private readonly TimeSpan idleTime = TimeSpan.FromMilliseconds(300);
        private readonly TimeSpan fadeOutTime = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// Index 0 holds the ones digit at the right, and higher digits step 60 pixels to the left.
        /// </summary>
        private readonly Vector2[] numberPosition =
            new Vector2[]
            {
                new Vector2(570.0f,250.0f),
                new Vector2(510.0f,250.0f),
                new Vector2(450.0f,250.0f),
            };

        private readonly Vector2 string1Position = new Vector2(640.0f, 250.0f);
        private readonly Vector2 string2Position = new Vector2(760.0f, 250.0f);


        /// <summary>
        /// The width is also the cell size in the digit sheet: DrawNumber shifts X by 128 per digit
        /// value, so digit 7 reads from x 896.
        /// </summary>
        private readonly Rectangle numberSourceRect = new Rectangle(0, 0, 128, 128);
        private readonly Rectangle string1SourceRect = new Rectangle(0, 0, 128, 128);
        /// <summary>
        /// The two text pieces are the left and right 128-pixel cells of the same texture.
        /// </summary>
        private readonly Rectangle string2SourceRect = new Rectangle(128, 0, 128, 128);
        /// <summary>
        /// This is the center of a 128-pixel cell, so pieces are positioned and scaled around their
        /// centers.
        /// </summary>
        private readonly Vector2 origin = new Vector2(64, 64);





        private AnimationScene scene;

        private Texture2D numberImage;
        /// <summary>
        /// Alpha values run from 0 to 255 and are cast straight to the color's byte alpha when
        /// drawing.
        /// </summary>
        private float numberAlpha;
        private float numberScale;

        private Int32[] number;
        /// <summary>
        /// Number of valid entries in number, from 1 to 3.
        /// </summary>
        private int nowDigit;

        private Texture2D stringImage;
        private float string1Alpha;
        private float string1Scale;
        private float string2Alpha;
        private float string2Scale;

        /// <summary>
        /// Set only when the fade-out finishes; Initialize clears it.
        /// </summary>
        public bool IsFinish { get; private set; }

        private TimeSpan idleElapseTime;

        public ChallengerNumberCallSprite() : base()
        {

        }


        public override void LoadContent(ScreenManager screenManager, ContentManager content)
        {
            numberImage = content.Load<Texture2D>("Game2DTexture\\PointNumber");
            stringImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\WinPersonCount", content));
            
            base.LoadContent(screenManager, content);
        }


        public override void Dispose()
        {
            base.Dispose();
        }


        public override void Initialize()
        {
            scene = AnimationScene.Number;
            // StartAnimation writes into this array, so Initialize must run before it.
            number = new Int32[maxDigit];
            numberAlpha = 0;
            numberScale = bigScale;

            string1Alpha = 0;
            string1Scale = bigScale;
            string2Alpha = 0;
            string2Scale = bigScale;

            idleElapseTime = TimeSpan.Zero;
            nowDigit = 0;
            IsFinish = false;
            isActive = false;

            base.Initialize();
        }


        private void SetNumber(int challengerNumber)
        {
            // Counting starts at one digit so that zero still shows as a single 0.
            this.nowDigit = 1;

            int jyuu = 10;

            // Divides by 10 and then 100, stopping at the first zero quotient. For 42, 42/10 = 4
            // adds a digit and 42/100 = 0 stops at 2. For 1234 the loop runs out at 3, so only 234
            // is shown.
            for (int i = 1; i < maxDigit; i++)
            {
                int tmpNumber = challengerNumber / jyuu;
                jyuu *= 10;

                if (tmpNumber == 0)
                {
                    break;
                }
                else
                {
                    this.nowDigit++;
                }
            }

            for (int i = 0; i < this.nowDigit; i++)
            {
                // Digits are stored lowest first: 42 gives number[0] = 2 and number[1] = 4.
                this.number[i] = GetDigitNumber(challengerNumber, i);
            }
        }


        /// <summary>
        /// Returns the decimal digit at position digit. For 42 and digit 1: divisor 10, 42 % 100 =
        /// 42, then 42 / 10 = 4.
        /// </summary>
        private int GetDigitNumber(int number, int digit)
        {
            int divisor = 1;

            for (int i = 0; i < digit; i++)
            {
                divisor *= 10;
            }

            number %= (divisor * 10);
            number /= divisor;

            return number;
        }


        public void StartAnimation(int number)
        {
            // Scene, alphas and scales are not reset here, so a replay needs Initialize first.
            SetNumber(number);
            isActive = true;
        }


        private bool ShowSprite(GameTime gameTime, ref float alpha, ref float scale)
        {
            // Alpha grows by the step CalculateAlphaValue gives for this frame's time and is
            // capped at 255.
            alpha += CalculateAlphaValue(0.0f, 255.0f, fadeInTime, gameTime);

            if (alpha >= 255.0f)
            {
                alpha = 255.0f;
            }

            // The piece is done when its scale reaches smallScale; alpha does not end the stage
            // and is only capped.
            scale += CalculateScaleValue(bigScale, smallScale, changeScaleTime, gameTime);

            if (scale <= smallScale)
            {
                scale = smallScale;

                //サウンド
                GameSound.PlaySe(GameSound.Se.Count);

                // The sound plays once per piece, on the frame its shrink completes, and the
                // caller moves on to the next scene.
                return true;
            }

            return false;
        }

        private bool RemoveSprite(GameTime gameTime)
        {
            // The number's alpha drives the fade and is copied to both text pieces, so all three
            // fade together.
            numberAlpha += CalculateAlphaValue(255.0f, 0.0f, fadeOutTime, gameTime);
            string1Alpha = numberAlpha;
            string2Alpha = numberAlpha;

            if (numberAlpha <= 0)
            {
                numberAlpha = 0.0f;
                string1Alpha = 0.0f;
                string2Alpha = 0.0f;

                return true;
            }

            return false;
        }


        public override void Update(GameTime gameTime)
        {
            if (isActive == true)
            {
                // Each branch checks the scene first, so && runs only the current scene's step and
                // at most one scene advances per frame.
                if (scene == AnimationScene.Number &&
                    ShowSprite(gameTime, ref numberAlpha, ref numberScale) == true)
                {
                    scene = AnimationScene.String1;
                }
                else if (scene == AnimationScene.String1 &&
                         ShowSprite(gameTime, ref string1Alpha, ref string1Scale) == true)
                {
                    scene = AnimationScene.String2;
                }
                else if (scene == AnimationScene.String2 &&
                         ShowSprite(gameTime, ref string2Alpha, ref string2Scale) == true)
                {
                    scene = AnimationScene.Idle;
                }
                else if (scene == AnimationScene.Idle &&
                         (idleElapseTime += gameTime.ElapsedGameTime) >= idleTime)
                {
                    // idleElapseTime is added to only inside the Idle check, so it counts just the
                    // time spent idling; once it reaches 300 ms the fade-out begins.
                    scene = AnimationScene.Remove;
                }
                else if (scene == AnimationScene.Remove &&
                         RemoveSprite(gameTime) == true)
                {
                    // scene stays at Remove and isActive is false, so further Updates and Draws do
                    // nothing until Initialize resets the sprite.
                    isActive = false;
                    IsFinish = true;
                }
            }

            base.Update(gameTime);
        }


        public override void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            if (isActive == true)
            {
                SpriteBatch spriteBatch = screenManager.SpriteBatch;

                //終了後SpriteBatchHelperの元に戻すのだ

                spriteBatch.Begin();

                // All three are drawn every frame from the start; pieces not yet reached have
                // alpha 0 and do not show.
                DrawNumber(spriteBatch);
                DrawString1(spriteBatch);
                DrawString2(spriteBatch);

                spriteBatch.End();
                SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
            }

            base.Draw(gameTime, screenManager);
        }


        private void DrawNumber(SpriteBatch spriteBatch)
        {
            Color color = Color.White;
            // The cast truncates the float alpha, which ShowSprite and RemoveSprite keep within 0
            // to 255.
            color.A = (byte)numberAlpha;

            for (int i = 0; i < nowDigit; i++)
            {
                Rectangle rect = numberSourceRect;
                // Picks the cell for this digit value from the horizontal digit strip.
                rect.X = numberSourceRect.Width * number[i];

                spriteBatch.Draw(numberImage,
                                 numberPosition[i],
                                 rect,
                                 color,
                                 0.0f,
                                 origin,
                                 numberScale,
                                 SpriteEffects.None,
                                 1.0f);
            }
        }


        private void DrawString1(SpriteBatch spriteBatch)
        {
            Color color = Color.White;
            color.A = (byte)string1Alpha;

            spriteBatch.Draw(stringImage,
                             string1Position,
                             string1SourceRect,
                             color,
                             0.0f,
                             origin,
                             string1Scale,
                             SpriteEffects.None,
                             1.0f);
        }


        private void DrawString2(SpriteBatch spriteBatch)
        {
            Color color = Color.White;
            color.A = (byte)string2Alpha;

            spriteBatch.Draw(stringImage,
                             string2Position,
                             string2SourceRect,
                             color,
                             0.0f,
                             origin,
                             string2Scale,
                             SpriteEffects.None,
                             1.0f);
        }
    }
}
