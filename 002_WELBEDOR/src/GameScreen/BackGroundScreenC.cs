/*
 * Draws a full-screen backdrop. LoadContent loads one texture from the game's shared content
 * manager and sizes a rectangle to the viewport, and each Draw clears to black and stretches that
 * texture over the rectangle.
 */
namespace WELBEDOR.GameScreen
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Graphics;
	using WELBEDOR.GameManager;
	using WELBEDOR.GameBase;
	
	class BackGroundScreenC : BaseScreen
	{
        Texture2D texture;
        Rectangle fullscreenRect;
		
		public BackGroundScreenC() : base()
		{
		}
		
		public override void LoadContent()
		{
            texture = ScreenManager.Game.Content.Load<Texture2D>("Game2DTexture\\bg_title_Medal");
            // The rectangle is taken once, at load time, so a later viewport change is not
            // reflected until LoadContent runs again.
            fullscreenRect = new Rectangle(
                0,
                0,
                ScreenManager.Game.GraphicsDevice.Viewport.Width,
                ScreenManager.Game.GraphicsDevice.Viewport.Height);
		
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
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();

            spriteBatch.Draw(texture, fullscreenRect, Color.White);

            spriteBatch.End();

            // Resets the device states that SpriteBatch changed, so later drawing starts from
            // known settings.
            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);
			
			base.Draw(gameTime);
		}
	}
}
