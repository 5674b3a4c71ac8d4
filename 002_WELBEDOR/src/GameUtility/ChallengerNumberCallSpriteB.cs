using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
	/// <summary>
	/// 挑戦人数のスプライトアニメーションです。
	/// ※Aとやってることほとんど一緒。
	/// ※画像と座標変えた部分は違います。
	/// </summary>
	public class ChallengerNumberCallSpriteB : SpriteAnimation
	{
		/// <summary>
		/// 演出のシーン。
		/// </summary>
		private enum AnimationScene
		{
			/// <summary>
			/// スライドイン。
			/// </summary>
			SlideIn,

			/// <summary>
			/// 静止。
			/// </summary>
			Idle,

			/// <summary>
			/// スライドアウト。
			/// </summary>
			SlideOut,
		}

		/// <summary>
		/// 最大桁数。
		/// </summary>
		private const int maxDigit = 3;

		/// <summary>
		/// 画面中央X座標。
		/// </summary>
		private const float halfPositionX = 320f;

		/// <summary>
		/// スライドアウト時の移動座標。
		/// </summary>
		private const float maxPositionX = 640f;

		/// <summary>
		/// フェード時間。
		/// </summary>
		private TimeSpan fadeTime = TimeSpan.FromMilliseconds( 200 );

		/// <summary>
		/// スライドイン時間。
		/// </summary>
		private TimeSpan slideInTime = TimeSpan.FromMilliseconds( 200 );

		/// <summary>
		/// スライドアウト時間。
		/// </summary>
		private TimeSpan slideOutTime = TimeSpan.FromMilliseconds( 200 );

		/// <summary>
		/// 待機時間。
		/// </summary>
		private TimeSpan idleTime = TimeSpan.FromMilliseconds( 500 );

		/// <summary>
		/// 数字表示座標。
		/// </summary>
		private Vector2[] numberPosition = new Vector2[]{
			new Vector2( 250f, 250f ),
			new Vector2( 190f, 250f ),
			new Vector2( 130f, 250f )
		};

		/// <summary>
		/// 文字1表示座標。
		/// </summary>
		private Vector2 string1Position = new Vector2( 320f, 250f );

		/// <summary>
		/// 文字2表示座標。
		/// </summary>
		private Vector2 string2Position = new Vector2( 440f, 250f );

		/// <summary>
		/// 数字テクスチャ。
		/// </summary>
		private Texture2D numberTexture = null;

		/// <summary>
		/// 文字テクスチャ。
		/// </summary>
		private Texture2D stringTexture = null;

		/// <summary>
		/// 数字表示元矩形。
		/// </summary>
		private readonly Rectangle numberSourceRect = new Rectangle( 0, 0, 128, 128 );

		/// <summary>
		/// 文字1表示元矩形。
		/// </summary>
		private readonly Rectangle string1SourceRect = new Rectangle( 0, 0, 128, 128 );

		/// <summary>
		/// 文字2表示元矩形。
		/// </summary>
		private readonly Rectangle string2SourceRect = new Rectangle( 128, 0, 128, 128 );

		/// <summary>
		/// 表示中心。
		/// </summary>
		private readonly Vector2 origin = new Vector2( 64f, 64f );

		/// <summary>
		/// 表示シーン。
		/// </summary>
		private AnimationScene scene = AnimationScene.SlideIn;

		/// <summary>
		/// 終了フラグ。
		/// </summary>
		public bool IsFinish { get; private set; }

		/// <summary>
		/// 移動座標。
		/// </summary>
		private float movePositionX = 0f;

		/// <summary>
		/// 透過値。
		/// </summary>
		private float alpha = 0f;

		/// <summary>
		/// 表示する数字。
		/// </summary>
		private int[] number = null;

		/// <summary>
		/// 表示する桁数。
		/// </summary>
		private int nowDigit = 0;

		/// <summary>
		/// アイドル経過時間。
		/// </summary>
		private TimeSpan idleElapseTime = TimeSpan.Zero;


		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public ChallengerNumberCallSpriteB()
		{
		}

		/// <summary>
		/// コンテンツロードイベントです。
		/// </summary>
		/// <param name="screenManager">スクリーンマネージャ。</param>
		/// <param name="content">コンテンツマネージャ。</param>
		public override void LoadContent( ScreenManager screenManager, ContentManager content )
		{
			// テクスチャを取得。
			this.numberTexture = content.Load<Texture2D>( "Game2DTexture\\PointNumber" );
			this.stringTexture = content.Load<Texture2D>( LocalizeManager.GetLocalizeAssetName( "Game2DTexture\\WinPersonCount", content ) );

			// 表示する数字配列。
			this.number = new int[ ChallengerNumberCallSpriteB.maxDigit ];

			base.LoadContent( screenManager, content );
		}

		/// <summary>
		/// アンロードイベントです。
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// 初期化を行います。
		/// </summary>
		public override void Initialize()
		{
			// 各変数を初期化。
			this.movePositionX = 0f;
			this.alpha         = 0f;
			this.nowDigit      = 0;
			this.scene         = AnimationScene.SlideIn;
			this.idleElapseTime = TimeSpan.Zero;

			// 終了フラグを下げる。
			this.IsFinish = false;

			base.Initialize();
		}

		/// <summary>
		/// スプライトアニメーションの開始を行います。
		/// </summary>
		/// <param name="number">表示する数字。</param>
		public void StartAnimation( int number )
		{
			// Initialize must run before SetNumber and before isActive is raised. This makes a
			// restart begin at the slide-in with no leftover offset, alpha or idle time.
			this.Initialize();
			// The number array is allocated in LoadContent, so LoadContent must have run before
			// any animation starts.
			this.SetNumber( number );
            GameSound.PlaySe(GameSound.Se.Select);
			this.isActive = true;
		}

		/// <summary>
		/// 表示する数字を設定します。
		/// </summary>
		/// <param name="challengerNumber">挑戦人数。</param>
		private void SetNumber( int challengerNumber )
		{
			// 桁数を調べる。
			nowDigit = 1;
			// Counts digits by dividing by 10, then 100, and stopping at the first zero quotient.
			// The count never exceeds maxDigit. Example: 57 gives 2 digits, 0 gives 1 digit, and
			// 1234 gives 3 digits and shows 234.
			int divide = 10;
			for ( int i=1; i<maxDigit; i++ )
			{
				int divideAns = challengerNumber / divide;
				divide *= 10;
				if ( divideAns == 0 )
				{
					break;
				}
				nowDigit++;
			}

			// 桁数と数字を設定。
			for ( int i=0; i<nowDigit; i++ )
			{
				// number[0] holds the ones digit and is drawn at numberPosition[0], the rightmost
				// slot at x 250. The digits therefore extend leftward from the caption.
				number[i] = this.GetDigitNumber( challengerNumber, i );
			}
		}

		/// <summary>
		/// 指定した桁の数値を取得します。
		/// </summary>
		/// <param name="number">指定した数字。</param>
		/// <param name="digit">指定した桁。</param>
		/// <returns>指定した桁の数字。</returns>
		private int GetDigitNumber( int number, int digit )
		{
			// Picks one decimal digit. For 357 and digit 1, lengemes is 10, 357 % 100 = 57, and 57
			// / 10 = 5.
			int lengemes = 1;
			for ( int i=0; i<digit; i++ )
			{
				lengemes *= 10;
			}
			number %= lengemes * 10;
			number /= lengemes;

			return number;
		}

		/// <summary>
		/// 文字スライドインの処理を行います。
		/// </summary>
		/// <param name="gameTime">ゲーム時間。</param>
		private void SlideInString( GameTime gameTime )
		{
			// フェード処理。
			float alphaValue = this.CalculateAlphaValue( 0f, 255f, fadeTime, gameTime );
			this.alpha += alphaValue;
			if ( this.alpha >= 255f )
			{
				// 表示完了。
				this.alpha = 255f;
			}

			// スライドイン処理。
			this.movePositionX += halfPositionX / (float)slideInTime.TotalMilliseconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			// Moves at 320 / 200 = 1.6 px per ms, so the slide-in takes about 200 ms and ends at
			// the 320 offset before idling.
			if ( this.movePositionX >= halfPositionX )
			{
				this.movePositionX = halfPositionX;

				// 静止シーンへ移行。
				this.scene = AnimationScene.Idle;
			}
		}

		/// <summary>
		/// 静止シーンの処理を行います。
		/// </summary>
		/// <param name="gameTime">ゲーム時間。</param>
		private void IdleScene( GameTime gameTime )
		{
			this.idleElapseTime += gameTime.ElapsedGameTime;
			// 待機時間が過ぎたら次の演出へ。
			if ( this.idleElapseTime > this.idleTime )
			{
				// Waits strictly longer than 500 ms. The select sound plays once here as the
				// slide-out begins, just as it did at the start.
				this.scene = AnimationScene.SlideOut;

				GameSound.PlaySe(GameSound.Se.Select);
			}
		}

		/// <summary>
		/// 文字スライドアウトの処理を行います。
		/// </summary>
		/// <param name="gameTime">ゲーム時間。</param>
		private void SlideOutString( GameTime gameTime )
		{
			// フェードアウト処理。
			float alphaValue = this.CalculateAlphaValue( 0f, 255f, slideOutTime, gameTime );
			this.alpha -= alphaValue;
			if ( this.alpha <= 0f )
			{
				// 表示完了。
				this.alpha = 0f;
			}

			// スライドアウト処理。
			this.movePositionX += halfPositionX / (float)slideOutTime.TotalMilliseconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			// Moves at the same 1.6 px per ms, so going from 320 to 640 also takes about 200 ms.
			// Clearing isActive stops the scene updates and the drawing.
			if ( this.movePositionX >= maxPositionX )
			{
				this.movePositionX = maxPositionX;

				// 終了フラグをあげる。
				this.IsFinish = true;
				this.isActive = false;
			}
		}

		/// <summary>
		/// 更新処理を行います。
		/// </summary>
		/// <param name="gameTime">ゲーム時間。</param>
		public override void Update( GameTime gameTime )
		{
			if ( this.isActive )
			{
				// 現在の演出シーンによって処理を分ける。
				switch ( this.scene )
				{
				case AnimationScene.SlideIn:
					this.SlideInString( gameTime );
					break;

				case AnimationScene.Idle:
					this.IdleScene( gameTime );
					break;

				case AnimationScene.SlideOut:
					this.SlideOutString( gameTime );
					break;
				}
			}

			// Runs every frame, active or not.
			base.Update( gameTime );
		}

		/// <summary>
		/// 描画処理を行います。
		/// </summary>
		/// <param name="gameTime">ゲーム時間。</param>
		/// <param name="screenManager">スクリーンマネージャ。</param>
		public override void Draw( GameTime gameTime, ScreenManager screenManager )
		{
			if ( this.isActive )
			{
				// スプライト描画。
				SpriteBatch spriteBatch = screenManager.SpriteBatch;
				spriteBatch.Begin();

				// 数字、文字描画。
				this.DrawNumber( spriteBatch );
				this.DrawString( spriteBatch );

				spriteBatch.End();
				// レストアしなきゃ3D描画に影響っぽい？
				SpriteBatchHelper.Restore( screenManager.GraphicsDevice );
			}

			base.Draw( gameTime, screenManager );
		}

		/// <summary>
		/// 数字の描画処理を行います。
		/// </summary>
		/// <param name="spriteBatch"></param>
		private void DrawNumber( SpriteBatch spriteBatch )
		{
			// 描画色作成。
			Color numberColor = Color.White;
			// The byte cast relies on the fade clamps keeping alpha within 0 to 255.
			numberColor.A = (byte)this.alpha;

			// 数字を表示する。
			for ( int i=0; i<this.nowDigit; i++ )
			{
				// 表示する数字座標設定。
				Rectangle numberSourceRect = this.numberSourceRect;
				// Each digit reads a 128-pixel-wide cell at x = 128 × digit. For example, 7 reads
				// x = 896.
				numberSourceRect.X = this.numberSourceRect.Width * this.number[i];

				// 座標設定。
				Vector2 position = this.numberPosition[i];
				position.X += this.movePositionX;

				// 表示。
				spriteBatch.Draw( this.numberTexture, position, numberSourceRect, numberColor, 0f, this.origin, 1f, SpriteEffects.None, 1f );
			}
		}

		/// <summary>
		/// 文字の描画処理を行います。
		/// </summary>
		/// <param name="spriteBatch"></param>
		private void DrawString( SpriteBatch spriteBatch )
		{
			// 描画色作成。
			Color stringColor = Color.White;
			stringColor.A = (byte)this.alpha;

			// 座標設定。
			Vector2 position1 = this.string1Position;
			Vector2 position2 = this.string2Position;
			position1.X += this.movePositionX;
			position2.X += this.movePositionX;

			// Non-Japanese captions shift 40 px right as a pair, which keeps the gap between the
			// two caption parts.
			if ( LocalizeManager.GetTwoLetterISOLanguageName() != "ja" )
			{
				position1.X += 40f;
				position2.X += 40f;
			}

			// 表示。
			spriteBatch.Draw( this.stringTexture, position1, this.string1SourceRect, stringColor, 0f, this.origin, 1f, SpriteEffects.None, 1f );
			spriteBatch.Draw( this.stringTexture, position2, this.string2SourceRect, stringColor, 0f, this.origin, 1f, SpriteEffects.None, 1f );
		}
	}
}
