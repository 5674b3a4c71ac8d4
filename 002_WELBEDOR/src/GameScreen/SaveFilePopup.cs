using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;

namespace WELBEDOR.GameScreen
{
    /// <summary>
    /// セーブが完了したことを知らせるポップアップ
    /// 表示と削除は呼び出し元の画面が行う
    /// </summary>
    public class SaveFilePopup : BaseScreen
    {
        private Texture2D texture;
        private Texture2D backTexture;
        private Rectangle rect;
        private Rectangle backRect;
        /// <summary>
        /// 背景は左上の1ピクセルだけを使う
        /// </summary>
        private Rectangle backSourceRect = new Rectangle(0, 0, 1, 1);
        private Color backColor = new Color(255, 255, 255, 100);

        public SaveFilePopup()
            : base()
        {

        }

        /// <summary>
        /// Both textures come from the game's shared content (the save message is preloaded in
        /// WELBEDORGame), so a popup that was never added can still be removed safely.
        /// </summary>
        public override void LoadContent()
        {
            texture = ScreenManager.Game.Content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\SaveMessage", ScreenManager.Game.Content));
            // 画面の中央に表示する
            rect = new Rectangle(ViewportHelper.CenterWidth(ScreenManager.GraphicsDevice, texture.Width),
                                 ViewportHelper.CenterHeight(ScreenManager.GraphicsDevice, texture.Height),
                                 texture.Width,
                                 texture.Height
                                 );
            backTexture = ScreenManager.Game.Content.Load<Texture2D>("Game2DTexture\\BlackPixel");
            backRect = new Rectangle(0, 0, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height);
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin();
            // 半透明の黒で後ろの画面を暗くする
            ScreenManager.SpriteBatch.Draw(backTexture, backRect, backSourceRect, backColor);
            ScreenManager.SpriteBatch.Draw(texture, rect, Color.White);
            ScreenManager.SpriteBatch.End();
            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);
            base.Draw(gameTime);
        }
    }
}
