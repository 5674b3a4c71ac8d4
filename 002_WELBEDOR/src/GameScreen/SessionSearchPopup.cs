/*
 * Shows a centered popup that loops through four frames stacked vertically in one localized
 * texture, cross-fading each frame into the next. LoadContent loads the texture through its own
 * content manager, then centers the popup and resets the fade. Update raises the overlay alpha,
 * steps the frame when the fade completes, and recomputes both source rectangles. Draw paints the
 * current frame opaque with the next frame over it at that alpha; the source rectangles are only
 * set in Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using WELBEDOR.GameBase;
using WELBEDOR.GameUtility;

namespace WELBEDOR.GameScreen {
    public class SessionSearchPopup : BaseScreen {
        /// <summary>
        /// Frame i sits at Y = 256 * i, so frames 0 to 3 cover Y 0 to 1023 of the texture.
        /// </summary>
        private const int maxAnimationIndex = 4;
        private const float maxAlpha = 255f;
        private const float minAlpha = 0f;

        private ContentManager content;
        private Texture2D texture;
        readonly private Rectangle sourceRect = new Rectangle(0, 0, 512, 256);
        private Rectangle drawRect;

        readonly private TimeSpan animationFadeInTime = TimeSpan.FromMilliseconds(250);
        private float nextAnimationAlpha = 0;
        private int animationIndex;
        private Rectangle nowSourceRect;
        private Rectangle nextSourceRect;

        public SessionSearchPopup() : base() {
        }

        public override void LoadContent() {
            content = new ContentManager(ScreenManager.Game.Services, "Content");
            string assetName = LocalizeManager.GetLocalizeAssetName("Game2DTexture\\BG_SessionSearchPopup", content);
            texture = content.Load<Texture2D>(assetName);

            Initialize();
        }

        /// <summary>
        /// The null check makes a second unload do nothing.
        /// </summary>
        public override void UnloadContent() {
            if (content != null) {
                content.Unload();
                content.Dispose();
                content = null;
            }
        }

        private void Initialize() {
            animationIndex = 0;
            // Drawn at its native 512x256 size, centered in the viewport.
            drawRect = new Rectangle(ViewportHelper.CenterWidth(ScreenManager.GraphicsDevice, sourceRect.Width), ViewportHelper.CenterHeight(ScreenManager.GraphicsDevice, sourceRect.Height), sourceRect.Width, sourceRect.Height);
            nextAnimationAlpha = minAlpha;
        }

        private void UpdateSourceRect() {
            nowSourceRect = sourceRect;
            nowSourceRect.Y = sourceRect.Height * animationIndex;
            nextSourceRect = sourceRect;
            
            // From the last frame (index 3) the overlay shows frame 0, so the loop wraps smoothly.
            if (animationIndex + 1 >= maxAnimationIndex) {
                nextSourceRect.Y = 0;
                return;
            }
            nextSourceRect.Y = sourceRect.Height * (animationIndex + 1);
        }

        public override void Update(GameTime gameTime) {
            // Alpha gains 255/250 per millisecond; with 16 ms frames it adds about 16.3 per
            // update, so one fade takes about 16 updates.
            nextAnimationAlpha += maxAlpha / (float)animationFadeInTime.TotalMilliseconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // When the overlay is fully opaque it becomes the current frame and restarts
            // transparent, so the swap shows no jump; any overshoot past 255 is dropped.
            if (nextAnimationAlpha >= maxAlpha) {
                nextAnimationAlpha = minAlpha;
                ++animationIndex;
                if (animationIndex >= maxAnimationIndex) {
                    animationIndex = 0;
                }
            }

            UpdateSourceRect();
        }
        public override void Draw(GameTime gameTime) {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            spriteBatch.Draw(texture, drawRect, nowSourceRect, Color.White);
            Color nextColor = Color.White;
            nextColor.A = (byte)nextAnimationAlpha;
            spriteBatch.Draw(texture, drawRect, nextSourceRect, nextColor);

            spriteBatch.End();

            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);
        }
    }
}
