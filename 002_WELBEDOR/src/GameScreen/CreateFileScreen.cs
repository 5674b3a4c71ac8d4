/*
 * Shows a centered, localized notice over a dimmed screen and raises IsClose when the decision
 * input arrives. LoadContent creates a private content manager for the notice image and builds a
 * 1x1 texture in code for the dimming layer, and UnloadContent frees both. The screen does not
 * exit by itself; it only sets IsClose, which the owner must poll and act on.
 */
namespace WELBEDOR.GameScreen
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using WELBEDOR.GameBase;
    using WELBEDOR.GameUtility;
    using WELBEDOR.GameManager;

    public class CreateFileScreen : BaseScreen
    {
        /// <summary>
        /// A private manager, so that Unload in UnloadContent frees only this screen's assets.
        /// </summary>
        Microsoft.Xna.Framework.Content.ContentManager content;
        Texture2D texture;
        Texture2D backTexture;
        Rectangle rect;
        Rectangle backSourceRect = new Rectangle(0, 0, 1, 1);
        Rectangle backRect;
        /// <summary>
        /// White tint with alpha 100 of 255, so the dimming layer is drawn partly see-through.
        /// </summary>
        Color backColor = new Color(255, 255, 255, 100);

        /// <summary>
        /// 閉じているか
        /// </summary>
        public bool IsClose { get; private set; }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public CreateFileScreen()
            : base()
        {
        }
		
		public override void LoadContent()
		{
			content = new Microsoft.Xna.Framework.Content.ContentManager(ScreenManager.Game.Services, "Content");

            texture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\CreateFile", content));
            // ViewportHelper supplies the top-left corner that centers the image at its native
            // size.
            rect = new Rectangle(
                ViewportHelper.CenterWidth(ScreenManager.GraphicsDevice, texture.Width),
                ViewportHelper.CenterHeight(ScreenManager.GraphicsDevice, texture.Height),
                (int)(texture.Width),
                (int)(texture.Height));

            // Created directly rather than through the content manager, so UnloadContent must
            // dispose it separately.
            backTexture = new Texture2D(ScreenManager.GraphicsDevice, 1, 1, 0, TextureUsage.None, SurfaceFormat.Color);
			backTexture.SetData(new Color[] { new Color(0f, 0f, 0f, 100f) });
			backRect = new Rectangle(0
									, 0
									, ScreenManager.GraphicsDevice.Viewport.Width
									, ScreenManager.GraphicsDevice.Viewport.Height);
			
			base.LoadContent();
		}
		
		public override void UnloadContent()
		{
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
            bool isEnter = GameInput.IsJustDecision();

			// 決定入力で閉じる
			if (isEnter)
			{
                // Stays true once set; nothing in this screen clears it again.
                IsClose = true;
			}
			
			base.UpdateInput(gameTime);
		}

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin();
            // The dimming layer is drawn first so the notice image lands on top of it.
            ScreenManager.SpriteBatch.Draw(backTexture, backRect, backSourceRect, backColor);
            ScreenManager.SpriteBatch.Draw(texture, rect, Color.White);
            ScreenManager.SpriteBatch.End();

            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);

            base.Draw(gameTime);
        }
    }
}
