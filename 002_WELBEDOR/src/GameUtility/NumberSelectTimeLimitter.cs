using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
	/// <summary>
	/// 数字選択中の制限時間を制御します。
	/// </summary>
	public class NumberSelectTimeLimitter
	{
		/// <summary>
		/// シーン。
		/// </summary>
		private enum Scene
		{
			/// <summary>
			/// 何もしない。
			/// </summary>
			Idle,

			/// <summary>
			/// カウントダウンシーン。
			/// </summary>
			CountDown,
		}

		/// <summary>
		/// 最大カウント数。
		/// </summary>
		private const int maxTimeCount = 5;

		/// <summary>
		/// 最大移動座標。
		/// </summary>
		private const float maxMoveX = 480f;

		/// <summary>
		/// ランダム検索最大値。
		/// </summary>
		private const int randValue = 4;

		/// <summary>
		/// ランダムマイナス値。
		/// </summary>
		private const int randMinus = 2;

		/// <summary>
		/// 猶予時間。
		/// </summary>
		private readonly TimeSpan timeLimit = TimeSpan.FromSeconds( 5 );

		/// <summary>
		/// 表示時間。
		/// </summary>
		private readonly TimeSpan moveTime = TimeSpan.FromMilliseconds( 250 );

		/// <summary>
		/// 表示待機時間。
		/// </summary>
		private readonly TimeSpan idleTime = TimeSpan.FromMilliseconds( 750 );

		/// <summary>
		/// 数字表示座標。
		/// </summary>
		private readonly Vector2 numberPosition = new Vector2( 1480f, 550f );

		/// <summary>
		/// 数字表示元矩形。
		/// </summary>
		private readonly Rectangle numberSourceRect = new Rectangle( 0, 0, 128, 128 );

		/// <summary>
		/// 表示中心。
		/// </summary>
		private readonly Vector2 numberOrigin = new Vector2( 64f, 64f );


		/// <summary>
		/// 数字テクスチャ。
		/// </summary>
		private Texture2D numberTexture = null;

		/// <summary>
		/// 表示座標。
		/// </summary>
		private Vector2 nowPosition = new Vector2();

		/// <summary>
		/// 移動座標。
		/// </summary>
		private float moveXPosition = 0f;

		/// <summary>
		/// ランダム座標。
		/// </summary>
		private float randomPositionX = 0f;

		/// <summary>
		/// ランダム座標。
		/// </summary>
		private float randomPositionY = 0f;

		/// <summary>
		/// カウント値。
		/// </summary>
		private int timeCount = 0;

		/// <summary>
		/// 経過時間。
		/// </summary>
		private TimeSpan elapseTime = TimeSpan.Zero;

		/// <summary>
		/// 流すシーン。
		/// </summary>
		private Scene scene = Scene.Idle;

		/// <summary>
		/// 描画可能フラグ。
		/// </summary>
		private bool isActive = false;

		/// <summary>
		/// 終了フラグ。
		/// </summary>
		public bool IsFinish { get; private set; }

		/// <summary>
		/// 乱数作成。
		/// </summary>
		private Random rand = null;


		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public NumberSelectTimeLimitter()
		{
		}

		/// <summary>
		/// コンテンツロードです。
		/// </summary>
		/// <param name="content"></param>
		public void LoadContent( ContentManager content )
		{
			this.numberTexture = content.Load<Texture2D>( "Game2DTexture\\TimeNumberCount" );

			// rand is created here, so LoadContent must run before the countdown reaches the
			// shake.
			this.rand = new Random();
		}

		/// <summary>
		/// コンテンツアンロードです。
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// 初期化を行います。
		/// </summary>
		public void Initialize()
		{
			// 制限時間初期化。
			this.elapseTime = TimeSpan.Zero;
			this.timeCount = NumberSelectTimeLimitter.maxTimeCount;
			this.moveXPosition = 0f;
			this.IsFinish = false;
			this.isActive = false;
			this.scene = Scene.Idle;
		}

		/// <summary>
		/// 計測を開始します。
		/// </summary>
		public void Begin()
		{
			// Begin does not reset anything. Initialize must have run first, or the count resumes
			// from where it stopped.
			this.isActive = true;
		}

		/// <summary>
		/// 計測を終了します。
		/// </summary>
		public void Stop()
		{
			this.Initialize();
			this.isActive = false;
		}

		/// <summary>
		/// 静止シーンの処理を行います。
		/// </summary>
		/// <param name="gameTime">ゲーム時間。</param>
		private void IdleScene( GameTime gameTime )
		{
			this.elapseTime += gameTime.ElapsedGameTime;
			// No numeral moves for the first 5 s. elapseTime is then reset to zero, which the
			// arrival sound check relies on.
			if ( this.elapseTime >= this.timeLimit )
			{
				this.elapseTime = TimeSpan.Zero;
				this.scene = Scene.CountDown;
			}
		}

		/// <summary>
		/// カウントダウンシーンの処理を行います。
		/// </summary>
		private void CountDownScene( GameTime gameTime )
		{
			// Slides at 480 / 250 = 1.92 px per ms using the whole-millisecond part of the frame
			// time. A 16 ms step moves 30.72 px, so arrival takes about 250 ms.
			this.moveXPosition += NumberSelectTimeLimitter.maxMoveX / (float)this.moveTime.TotalMilliseconds * gameTime.ElapsedGameTime.Milliseconds;
			if ( this.moveXPosition >= NumberSelectTimeLimitter.maxMoveX )
			{
				// elapseTime is zero only on the first frame after arrival, so each numeral plays
				// one sound: a tick for 5 to 1 and the start sound for 0.
				if ( this.elapseTime == TimeSpan.Zero )
				{
					if ( this.timeCount > 0 )
					{
						GameSound.PlaySe( GameSound.Se.PickoutSelect );
					}
					else
					{
						GameSound.PlaySe( GameSound.Se.GameStart );
					}
				}

				this.moveXPosition = NumberSelectTimeLimitter.maxMoveX;

				this.elapseTime += gameTime.ElapsedGameTime;

				// 痙攣！
				this.randomPositionX = this.rand.Next( NumberSelectTimeLimitter.randValue ) - NumberSelectTimeLimitter.randMinus;
				this.randomPositionY = this.rand.Next( NumberSelectTimeLimitter.randValue ) - NumberSelectTimeLimitter.randMinus;

				// After 750 ms of shaking, the numeral returns to the start of its slide. Counts
				// run from 5 down to 0, six numerals in all, and the limiter finishes only after 0
				// has shaken. The total is about 5 s of waiting plus 6 × 1 s.
				if ( this.elapseTime >= this.idleTime )
				{
					// 痙攣終了。
					this.randomPositionX = 0f;
					this.randomPositionY = 0f;

					this.elapseTime = TimeSpan.Zero;
					this.moveXPosition = 0f;

					if ( this.timeCount > 0 )
					{
						// 次のカウント。
						--this.timeCount;
					}
					else
					{
						// 制限時間終了。
						this.IsFinish = true;
						this.isActive = false;
					}
				}
			}
		}

		/// <summary>
		/// 更新を行います。
		/// </summary>
		/// <param name="gameTime">ゲーム時間。</param>
		public void Update( GameTime gameTime )
		{
			if ( this.isActive )
			{
				switch ( this.scene )
				{
				case Scene.Idle:
					this.IdleScene( gameTime );
					break;
				case Scene.CountDown:
					this.CountDownScene( gameTime );
					break;
				}

				// 表示座標セットアップ。
				this.nowPosition = this.numberPosition;
				// At moveXPosition 0 the numeral sits at x 1480, and at 480 it sits at x 1000.
				this.nowPosition.X -= this.moveXPosition;
			}
		}

		/// <summary>
		/// 描画を行います。
		/// </summary>
		/// <param name="screenManager">スクリーンマネージャ。</param>
		public void Draw( ScreenManager screenManager )
		{
			if ( this.isActive )
			{
				// スプライト描画。
				SpriteBatch spriteBatch = screenManager.SpriteBatch;
				spriteBatch.Begin();

				// 数字描画。
				this.DrawNumber( spriteBatch );

				spriteBatch.End();

				// レストアしなきゃ3D描画に影響っぽい？
				SpriteBatchHelper.Restore( screenManager.GraphicsDevice );
			}
		}

		/// <summary>
		/// 数字を描画します。
		/// </summary>
		/// <param name="spriteBatch"></param>
		public void DrawNumber( SpriteBatch spriteBatch )
		{
			Rectangle numberSourceRect = this.numberSourceRect;
			// timeCount picks the 128-pixel cell at x = 128 × timeCount. For example, 5 reads x =
			// 640.
			numberSourceRect.X = this.numberSourceRect.Width * this.timeCount;

			Vector2 position = this.nowPosition;
			position.X += this.randomPositionX;
			position.Y += this.randomPositionY;

			spriteBatch.Draw( this.numberTexture, position, numberSourceRect, Color.White, 0f, this.numberOrigin, 1f, SpriteEffects.None, 1f );
		}
	}
}
