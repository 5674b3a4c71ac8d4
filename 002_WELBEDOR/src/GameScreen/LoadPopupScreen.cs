/*
 * Draws a popup screen: a one-texel backdrop stretched over the whole viewport and tinted
 * see-through, with a localized message image centred on top. The message asset is fixed at
 * construction but only loaded and measured in LoadContent. LoadContent must run before Draw,
 * because Draw uses the textures and rectangles it fills.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;

namespace WELBEDOR.GameScreen
{
    public class LoadPopupScreen : BaseScreen
    {
        private Texture2D texture;
        private Texture2D backTexture;
        private Rectangle rect;
        private Rectangle backRect;
        /// <summary>
        /// Samples only the first texel of the backdrop texture, so stretching it across backRect
        /// gives one flat colour.
        /// </summary>
        private Rectangle backSourceRect = new Rectangle(0, 0, 1, 1);
        /// <summary>
        /// Tint for the backdrop: alpha 100 out of 255 lets the screen underneath show through.
        /// </summary>
        private Color backColor = new Color(255, 255, 255, 100);
        /// <summary>
        /// 表示するメッセージ画像（ローカライズ前の名前）
        /// </summary>
        private readonly string messageAssetName;

        /// <summary>
        /// The default popup shows the load message image.
        /// </summary>
        public LoadPopupScreen()
            : this("Game2DTexture\\LoadPopup")
        {

        }

        /// <summary>
        /// 別のメッセージで同じポップアップを出す（SaveFilePopup）
        /// </summary>
        protected LoadPopupScreen(string messageAssetName)
            : base()
        {
            this.messageAssetName = messageAssetName;
        }

        public override void LoadContent()
        {
            // The message is loaded first because its width and height decide the centred
            // rectangle below.
            texture = ScreenManager.Game.Content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(messageAssetName, ScreenManager.Game.Content));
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
            // The backdrop is drawn before the message so the message stays on top.
            ScreenManager.SpriteBatch.Draw(backTexture, backRect, backSourceRect, backColor);
            ScreenManager.SpriteBatch.Draw(texture, rect, Color.White);
            ScreenManager.SpriteBatch.End();
            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);
            base.Draw(gameTime);
        }
    }
}
