/*
 * Shows a fixed image in the middle of the screen over a semi-transparent layer that covers the
 * whole viewport, and sets IsClose once the decision input is pressed. LoadContent builds the
 * screen's own ContentManager and a 1x1 texture, and UnloadContent releases both. Each Draw call
 * stretches the 1x1 texture over the viewport first and then draws the image on top of it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using WELBEDOR.GameUtility;
using Microsoft.Xna.Framework.Content;
using WELBEDOR.GameBase;

namespace WELBEDOR.GameScreen
{
    /// <summary>
    /// 読み込み画面が表示された時に表示される画面
    /// 表示するだけの役割であり可視化したい情報を外部クラスから取ってきて表示する
    /// </summary>
    class LoadErrorScreen : BaseScreen
    {
        Rectangle backSourceRect = new Rectangle(0, 0, 1, 1);
        ContentManager content;
        Texture2D texture;
        Texture2D backTexture;
        Rectangle rect;
        Rectangle backRect;
        Color backColor = new Color(255, 255, 255, 100);

        /// <summary>
        /// Only UpdateInput writes this flag, and only ever to true; the code that holds this
        /// screen has to poll it to know when to close.
        /// </summary>
        public bool IsClose { get; private set; } // 読み込み画面を閉じるかの動的動作

        public LoadErrorScreen()
        {

        }
        public override void LoadContent()
        {
            // A private ContentManager lets UnloadContent free only this screen's assets, without
            // unloading anything loaded through other content managers.
            content = new ContentManager(ScreenManager.Game.Services, "Content");
            texture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\LoadError", content));
            //テクスチャを画面の中央となるように転送先の矩形を作る
            rect = new Rectangle(ViewportHelper.CenterWidth(ScreenManager.GraphicsDevice, texture.Width),ViewportHelper.CenterHeight(ScreenManager.GraphicsDevice, texture.Height),texture.Width,texture.Height);


            //背景を半透明にするための処理で使用する色彩情報を作成
            backTexture = new Texture2D(ScreenManager.GraphicsDevice, 1, 1, 0, TextureUsage.None, SurfaceFormat.Color);
            // Draw stretches this single texel over backRect and tints it with backColor, whose
            // alpha of 100 out of 255 leaves the screen behind partly visible.
            backTexture.SetData(new Color[] { new Color(0f, 0f, 0f, (float)backColor.A)});
            //背景を覆う矩形を作る
            backRect = new Rectangle(0, 0, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height);

            base.LoadContent();
        }
        public override void UnloadContent()
        {
            // The null checks and the resets to null let UnloadContent run twice, or before
            // LoadContent, without reaching disposed objects.
            if (content != null)
            {
                content.Unload();
                content.Dispose();
                content = null;
            }

            if (backTexture != null)
            {
                backTexture.Dispose();
                backTexture = null;
            }


            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void UpdateInput(GameTime gameTime)
        {
            // The check runs on every input update; once IsClose is set, no code on this screen
            // clears it.
            if (GameInput.IsJustDecision())
            {
                IsClose = true;
            }
            base.UpdateInput(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin();
            //背景を描画
            ScreenManager.SpriteBatch.Draw(backTexture, backRect, backSourceRect, backColor);
            //テクスチャを描画
            ScreenManager.SpriteBatch.Draw(texture, rect, Color.White);


            ScreenManager.SpriteBatch.End();
            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);

            base.Draw(gameTime);
        }
    }
}
