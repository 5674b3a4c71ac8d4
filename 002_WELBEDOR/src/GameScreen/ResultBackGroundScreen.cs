/*
 * Draws an endlessly scrolling result background: a 4-by-6 grid of 256-pixel tiles moves one pixel
 * up and right per Update, and each tile that reaches the right or top limit jumps back to the
 * start of its own diagonal, with a full-screen curtain drawn over the tiles. The TileType given
 * to the constructor picks the pair of textures LoadContent loads. LoadContent then calls
 * Initialize, which needs ScreenManager to be set to lay out the grid.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameBase;


namespace WELBEDOR.GameScreen
{
	class ResultBackGroundScreen : BaseScreen
	{
		#region Fileds

		const float maxYPosition = -128.0f;
		const float maxXPosition = 1408.0f;
		const int maxColumnIndex = 4;
		const int maxRowIndex = 6;

		public enum TileType
		{
			Win,
			Lose,
			Training
		}

		/// <summary>
		/// Restart point for each diagonal, indexed by i + j (0 to 8, matching the nine entries);
		/// each entry has X + Y = 256 × index, the sum a tile keeps while moving by (1, -1). For
		/// example, tile [1,2] starts at (384, 384), sum 768, and restarts at (-128, 896).
		/// </summary>
		readonly Vector2[] startPosition = new Vector2[]{
	 				new Vector2(-128,128),  new Vector2(-128,384),new Vector2(-128,640),new Vector2(-128,896),
					new Vector2(128,896),     new Vector2(384,896)	, new Vector2(640,896), new Vector2(896,896),new Vector2(1152,896),};
		ContentManager content;

		Texture2D tileImage;
		Texture2D curtainImage;

		Vector2[,] position;

		readonly Vector2 tileOrigin = new Vector2(128, 128);
		readonly Rectangle tileSourceRect = new Rectangle(0, 0, 256, 256);

		readonly Vector2 moveDirection = new Vector2(1, -1);

		Rectangle curtainDrawRect;

		TileType tileType;

		#endregion

		#region Constructor

		public ResultBackGroundScreen(TileType tileType)
		{

			position = new Vector2[maxColumnIndex, maxRowIndex];

			this.tileType = tileType;
		}

		#endregion

		#region Load&Dispose

		public override void LoadContent()
		{
			content = new ContentManager(ScreenManager.Game.Services, "Content");

			switch (tileType)
			{
				case TileType.Win:
					tileImage = content.Load<Texture2D>("Game2DTexture\\Result_Win_BG");
					curtainImage = content.Load<Texture2D>("Game2DTexture\\Result_Win_Curtain");
					break;

				case TileType.Lose:
					tileImage = content.Load<Texture2D>("Game2DTexture\\Result_Lose_BG");
					curtainImage = content.Load<Texture2D>("Game2DTexture\\Result_Lose_Curtain");
					break;
					
				case TileType.Training:
					tileImage = content.Load<Texture2D>("Game2DTexture\\Result_Kachinuki_BG");
					curtainImage = content.Load<Texture2D>("Game2DTexture\\Result_Win_Curtain");
					break;
			}
			Initialize();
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

			base.UnloadContent();
		}

		#endregion

		#region UpdateDraw

		public void Initialize()
		{
			for (int i = 0; i < maxColumnIndex; i++)
			{
				for (int j = 0; j < maxRowIndex; j++)
				{
					position[i, j] = Vector2.Zero;
					// These are tile centres, because the draw origin is the tile centre: X = 256j
					// - 128 and Y = 256i + 128, so [0,0] sits at (-128, 128), half off the left
					// edge.
					position[i, j].X = (j * tileSourceRect.Width) - tileOrigin.X;
					position[i, j].Y = (i * tileSourceRect.Height) + tileOrigin.Y;
				}
			}
			curtainDrawRect = new Rectangle(0, 0,
				ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height);

		}

		public override void Update(GameTime gameTime)
		{
			for (int i = 0; i < maxColumnIndex; i++)
			{
				for (int j = 0; j < maxRowIndex; j++)
				{
					// The step is a fixed pixel per call, not scaled by elapsed time. Coordinates
					// stay whole numbers, so the exact limit comparisons are met; [0,0] reaches Y
					// = -128 after 256 calls.
					position[i, j] = position[i, j] + moveDirection;
					if (position[i, j].X == maxXPosition || position[i, j].Y == maxYPosition)
					{
						position[i, j] = startPosition[i + j];
					}
				}
			}

			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			ScreenManager.GraphicsDevice.Clear(Color.Black);

			SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
			spriteBatch.Begin();

			for (int i = 0; i < maxColumnIndex; i++)
			{
				for (int j = 0; j < maxRowIndex; j++)
				{
					spriteBatch.Draw(tileImage, position[i, j], tileSourceRect, Color.White, 0.0f, tileOrigin, 1.0f, SpriteEffects.None, 1.0f);
				}
			}
			
			// Drawn after the tiles in the same batch, so the curtain covers them across the whole
			// viewport.
			spriteBatch.Draw(curtainImage, curtainDrawRect, Color.White);

			spriteBatch.End();

			SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);

			base.Draw(gameTime);
		}

		#endregion
	}
}
