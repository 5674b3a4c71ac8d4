/*
 * Draws a full-screen background image with a second image laid over it, and makes the overlay
 * pulse by changing its opacity. LoadContent loads both textures and sizes the drawing rectangle
 * to the viewport, so it must run before Draw. Each Update advances an angle through 360 degrees
 * every 8 seconds and turns it into an overlay alpha between 0 and 200. Draw then paints the base
 * image and the tinted overlay on top of it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;

namespace WELBEDOR.GameScreen {
    /// <summary>
    /// 背景の画面
    /// </summary>
    public class BackGroundScreenA : BaseScreen {

        #region Field
        
        /// <summary>
        /// サイン最大値
        /// </summary>
        private const float maxSin = 360f;
        
        /// <summary>
        /// 追加されるサインの不透明度最大値
        /// </summary>
        private const float maxAlpha = 200f;

        /// <summary>
        /// フェードする時間
        /// </summary>
        private readonly TimeSpan fadeTime = TimeSpan.FromSeconds(8);
        
        /// <summary>
        /// 背景テクスチャ
        /// </summary>
        private Texture2D texture;
        
        /// <summary>
        /// 画面を覆う描画範囲
        /// </summary>
        private Rectangle fullscreenRect;
        
        /// <summary>
        /// サインの背景テクスチャ
        /// </summary>
        private Texture2D fadeTexture;
        
        /// <summary>
        /// サインの背景の不透明度
        /// </summary>
        private float fadeAlpha;
        
        /// <summary>
        /// サインの背景の色
        /// </summary>
        private Color fadeColor;
        
        /// <summary>
        /// サインの値
        /// </summary>
        private float fadeSin;
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BackGroundScreenA() {

        }

        /// <summary>
        /// コンテンツの読み込み
        /// </summary>
        public override void LoadContent() {
            texture = ScreenManager.Game.Content.Load<Texture2D>("Game2DTexture\\bg_title");
            // The rectangle is taken from the viewport once, at load time, and both images are
            // stretched to fill it.
            fullscreenRect = new Rectangle(0, 0,
                ScreenManager.Game.GraphicsDevice.Viewport.Width,
                ScreenManager.Game.GraphicsDevice.Viewport.Height);
            fadeTexture =
                ScreenManager.Game.Content.Load<Texture2D>("Game2DTexture\\bg_title_fade");
            // Only the alpha channel of this colour is changed later, so the overlay is never
            // tinted, only faded.
            fadeColor = Color.White;

            base.LoadContent();
        }

        /// <summary>
        /// コンテンツの解放
        /// </summary>
        public override void UnloadContent() {
            base.UnloadContent();
        }

        /// <summary>
        /// 画面の更新
        /// </summary>
        /// <param name="gameTime">フレーム更新にかかった時間</param>
        public override void Update(GameTime gameTime) {
            // The step is degrees per millisecond times the frame's whole-millisecond component.
            // For example, a 16 ms frame gives 360 / 8000 * 16 = 0.72 degrees, so a full cycle
            // takes about 8 seconds.
            fadeSin += maxSin / (float)fadeTime.TotalMilliseconds * gameTime.ElapsedGameTime.Milliseconds;
            // The angle restarts at 0 instead of subtracting 360, so any overshoot is dropped.
            // Since sin(0) and sin(360) are both 0, the alpha does not jump.
            if (fadeSin > maxSin) {
                fadeSin = 0f;
            }
            // Taking the absolute value of the sine gives two peaks per cycle. At 90 and 270
            // degrees the alpha is 200, and at 0 and 180 it is 0, so the overlay brightens about
            // every 4 seconds.
            fadeAlpha = maxAlpha * (float)Math.Abs(Math.Sin(MathHelper.ToRadians(fadeSin)));
            // The cast truncates the fraction. The value never exceeds 200, so it always fits in a
            // byte.
            fadeColor.A = (byte)(fadeAlpha);

            base.Update(gameTime);
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="gameTime">フレーム間処理時間</param>
        public override void Draw(GameTime gameTime) {
            // The back buffer is cleared to black first, so this screen does not depend on what
            // was drawn before it.
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            ScreenManager.SpriteBatch.Begin();
            ScreenManager.SpriteBatch.Draw(texture, fullscreenRect, Color.White);
            // The overlay is drawn after the base image, so its pulsing alpha blends it over the
            // base picture.
            ScreenManager.SpriteBatch.Draw(fadeTexture, fullscreenRect, fadeColor);
            ScreenManager.SpriteBatch.End();
            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);

            base.Draw(gameTime);
        }
    }
}
