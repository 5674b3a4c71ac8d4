/*
 * Fades a name banner in and out: a plate, a localized label image, and a name string
 * right-aligned against the label, with shadows on the label and name. StartAnimation copies the
 * name and restarts the fade-in, and StopAnimation requests the fade-out. Update advances
 * whichever fade is running and copies the alpha into both draw colours, while Draw renders only
 * while isActive is set. A finished fade-out clears isActive, which is what lets StartAnimation
 * accept a new name.
 */
using System;
using System.Linq;
using System.Text;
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
    public class ParentNameSpriteAnimation : SpriteAnimation
    {
        private readonly Vector2 imagePosition = new Vector2(1150.0f, 50.0f);
        /// <summary>
        /// The shadow copies sit 2 pixels right of and below the main label and text.
        /// </summary>
        private readonly Vector2 imageShadowPosition = new Vector2(1152.0f, 52.0f);

        //プレート画像
        private readonly Vector2 platePosition = new Vector2(1045.0f, 65.0f);
        /// <summary>
        /// Plate source size: its centre (180, 32) becomes the draw origin, so the plate drawn at
        /// (1045, 65) spans x 865 to 1225 and y 33 to 97.
        /// </summary>
        private readonly Rectangle plateSourceRect = new Rectangle(0, 0, 360, 64);
        private Texture2D parentNameString;
        private Texture2D parentNamePlate;
        private SpriteFont font;

        private StringBuilder stringBuilder;
        private readonly Vector2 fontPosition = new Vector2(-1.0f, -3.0f);

        private readonly TimeSpan fadeTime = TimeSpan.FromMilliseconds(250);

        private Color shadowColor;
        private Color color;
        /// <summary>
        /// Kept as a float from 0 to 255 so fractional per-frame steps accumulate; only SetAlpha
        /// truncates it to a byte.
        /// </summary>
        private float alpha;

        private float stringScale = 1.0f;
        private Vector2 plateOrigin;

        private bool isFadeIn;
        private bool isFadeOut;

        public ParentNameSpriteAnimation()
            : base()
        {

        }

        public override void LoadContent(ScreenManager screenManager, ContentManager content)
        {
            parentNameString = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(@"Game2DTexture\ParentNameString", content));
            parentNamePlate = content.Load<Texture2D>(@"Game2DTexture\ParentNamePlate");
            font = content.Load<SpriteFont>(@"GameFont\ProfileBoxFont");

            stringBuilder = new StringBuilder();

            base.LoadContent(screenManager, content);
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Initialize()
        {
            color = Color.White;
            shadowColor = Color.Black;
            alpha = 0.0f;
            plateOrigin = new Vector2(plateSourceRect.Width / 2, plateSourceRect.Height / 2);

            SetAlpha();

            isFadeIn = false;
            isFadeOut = false;
            isActive = false;

            base.Initialize();
        }

        private void SetAlpha()
        {
            // Only the alpha byte changes. The fades clamp the float to 0–255, so the cast never
            // wraps.
            color.A = (byte)alpha;
            shadowColor.A = (byte)alpha;
        }

        public void StartAnimation(string name)
        {
            // Ignored while a banner is showing or fading out, so a new name appears only after
            // the previous fade-out finishes.
            if (!isActive)
            {
                stringBuilder.Length = 0;
                stringBuilder.Append(name);

                Initialize();

                isFadeIn = true;
                isActive = true;
            }
        }

        /// <summary>
        /// Has no visible effect on an inactive banner, because Update skips it; the flag it sets
        /// is cleared again by the next StartAnimation through Initialize.
        /// </summary>
        public void StopAnimation()
        {
            isFadeIn = false;
            isFadeOut = true;
        }

        private void FadeIn(GameTime gameTime)
        {
            alpha += CalculateAlphaValue(0.0f, 255.0f, fadeTime, gameTime);
            // The clamp removes the last frame's overshoot and ends the fade-in; alpha then holds
            // at 255 until StopAnimation.
            if (alpha >= 255.0f)
            {
                alpha = 255.0f;

                isFadeIn = false;
            }
        }

        private void FadeOut(GameTime gameTime)
        {
            alpha += CalculateAlphaValue(255.0f, 0.0f, fadeTime, gameTime);

            if (alpha <= 0.0f)
            {
                alpha = 0.0f;

                isFadeOut = false;
                // Clearing isActive hides the banner and re-enables StartAnimation.
                isActive = false;
            }
        }
        
        public override void Update(GameTime gameTime)
        {
            if (isActive)
            {
                // Fade-out is checked first, so a StopAnimation during a fade-in turns it around
                // from the current alpha instead of from 255.
                if (isFadeOut)
                {
                    FadeOut(gameTime);
                }
                else if (isFadeIn)
                {
                    FadeIn(gameTime);
                }

                SetAlpha();
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            if (isActive)
            {
                SpriteBatch spriteBatch = screenManager.SpriteBatch;
                spriteBatch.Begin();
                // The default Begin draws in call order, so the label covers the plate and the
                // name is drawn last.
                DrawPlate(spriteBatch);
                DrawTexture(spriteBatch);
                DrawString(spriteBatch);
                spriteBatch.End();
                SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
            }

            base.Draw(gameTime, screenManager);
        }

        private void DrawTexture(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(parentNameString, imageShadowPosition, shadowColor);
            spriteBatch.Draw(parentNameString, imagePosition, color);
        }

        private void DrawString(SpriteBatch spriteBatch)
        {
            Vector2 drawPosition = imagePosition + fontPosition;
            Vector2 shadowPosition = imageShadowPosition + fontPosition;

            // Subtracting the scaled text width right-aligns the name so it ends just left of the
            // label. For example, a 200-pixel name starts at x 1150 - 1 - 200 = 949.
            drawPosition.X -= font.MeasureString(stringBuilder).X * stringScale;
            shadowPosition.X -= font.MeasureString(stringBuilder).X * stringScale;

            spriteBatch.DrawString(font, stringBuilder, shadowPosition, shadowColor, 0f, Vector2.Zero, stringScale, SpriteEffects.None, 1f);
            spriteBatch.DrawString(font, stringBuilder, drawPosition, color, 0f, Vector2.Zero, stringScale, SpriteEffects.None, 1f);
        }

        private void DrawPlate(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(parentNamePlate, platePosition, plateSourceRect, color, 0f, plateOrigin, 1.0f, SpriteEffects.None, 1f);
        }
    }
}
