/*
 * Shows a row of win icons for a count and animates them one at a time. RegistAnimation builds one
 * icon state per ten and one per remaining unit, and shifts the row's start to the left. While the
 * sprite's alpha state is FadeIn, Update calls ShowIcon each frame, which fades in and shrinks the
 * current icon. ShowIcon then moves to the next icon and sets IsFinish after the last one. Draw
 * renders every enabled icon from the one shared SpriteStatus. LoadContent must run before
 * RegistAnimation or Draw, because it creates the list and the sprite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace WELBEDOR.GameUtility
{
	public class TrainingWinIconSprite : SpriteAnimation
	{
		public bool IsFinish { get; set; }

		private const float maxScale = 3.0f;
		private const float normalScale = 1.0f;
		private const int smallCount = 1;
		private const int normalCount = 5;
		private const int largeCount = 10;
		private const int extraLargeCount = 50;
		private readonly TimeSpan fadeInTime = TimeSpan.FromMilliseconds( 90 );
		private readonly TimeSpan scalingDownTime = TimeSpan.FromMilliseconds( 250 );
		private readonly Rectangle sourceRect = new Rectangle( 0, 0, 128, 128 );
		private readonly int width = 50;
		
		private SpriteStatus winMarkSprite;
		private Vector2 position;
		private int drawCount;
		/// <summary>
		/// Ordered with all ten-unit icons first, then the single-unit ones; the list index is also
		/// the icon's horizontal slot.
		/// </summary>
		private List<IconState> iconState;
		/// <summary>
		/// Index of the icon ShowIcon is animating; icons before it are finished and icons after it
		/// stay disabled.
		/// </summary>
		private int iconIndex;

		public enum SizeState
		{
			Small,
			Normal,
		}

		public class IconState
		{
			public SizeState sizeType;
			public bool Enable{ get; set;}
			public float Scale{ get; set; }
			public float Alpha{ get; set; }
			public IconState( SizeState sizeType )
			{
				this.sizeType = sizeType;
				this.Enable = false;
				// Each icon starts three times its normal size and fully transparent, and Draw
				// skips it until ShowIcon enables it.
				this.Scale = 3;
				this.Alpha = 0;
			}
		}

		//-------------------------------
		// ロード
		//-------------------------------
		public TrainingWinIconSprite() : base()
		{
		}

		public override void LoadContent( WELBEDOR.GameManager.ScreenManager screenManager, ContentManager content )
		{
			winMarkSprite = new SpriteStatus();
			winMarkSprite.Texture = content.Load<Texture2D>( LocalizeManager.GetLocalizeAssetName( @"Game2DTexture\WinIcon_Training", content ) );

			iconState = new List<IconState>();
		}

		public override void Dispose()
		{
			if( winMarkSprite != null )
			{
				winMarkSprite.Dispose();
				winMarkSprite = null;
			}
			base.Dispose();
		}

		//-------------------------------
		// 初期化
		//-------------------------------
		public override void Initialize()
		{
			base.Initialize();
		}


		public Vector2 GetSize()
		{
			Vector2 size = Vector2.Zero;
			size.X = sourceRect.Width;
			size.Y = sourceRect.Height;
			return size;
		}

		public void RegistAnimation( Vector2 position, int drawCount )
		{
			this.position = position;
			this.drawCount = drawCount;
			this.iconIndex = 0;
			IsFinish = false;
			isActive = true;

			winMarkSprite.AlphaState = AlphaState.FadeIn;

			iconState.Clear();
			SetIconState( drawCount );

			//半分を引く
			this.position.X = this.position.X - ( iconState.Count/2 ) * width;

			//IconStateが奇数なら小さいスプライトを足してるので、
			//基準値をずらす
			if( iconState.Count % 2 > 0 )
			{
				this.position.X = this.position.X - width;
			}
		}

		private void SetIconState( int count )
		{
			// Example: 23 gives largeNum 2 and leaves 3, so the list gets 2 Normal icons, then 3
			// Small ones. Zero or negative counts add nothing.
			int largeNum = count / TrainingWinIconSprite.largeCount;

			//10個単位のアイコン状態をセット
			if( largeNum > 0 )
			{
				for( int num = 0; num < largeNum; ++num )
				{
					iconState.Add( new IconState( SizeState.Normal ) );
				}
				count -= TrainingWinIconSprite.largeCount * largeNum;
			}

			int dotNum = count / TrainingWinIconSprite.smallCount;

			//小さいマークを足分表示
			if( dotNum > 0 )
			{
				for( int num = 0; num < dotNum; ++num )
				{
					iconState.Add( new IconState( SizeState.Small ) );
				}
				count -= dotNum;
			}
		}

		private void ShowIcon( GameTime gameTime )
		{
			if( iconState.Count != 0 )
			{
				iconState[ iconIndex ].Enable = true;

				//アイコンのフェードイン処理
				float fadeRate = 255.0f / (float)fadeInTime.TotalMilliseconds;
				// The fade rate is 255 / 90 per millisecond, so an icon reaches full alpha after
				// about 90 ms.
				iconState[ iconIndex ].Alpha += fadeRate * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
				if( iconState[ iconIndex ].Alpha >= 255 ){
					iconState[ iconIndex ].Alpha = 255;
				}
				//アイコンの縮小処理
				float tmp = 2.0f / (float)scalingDownTime.TotalMilliseconds;

				// The scale drops 2 / 250 per millisecond, from 3 to 1 in about 250 ms, so each
				// icon takes roughly a quarter second.
				iconState[ iconIndex ].Scale -= tmp * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

				if( iconState[ iconIndex ].Scale <= normalScale )
				{
					// Plays once per icon, because the index moves on in the same step.
					GameSound.PlaySe( GameSound.Se.WinIcon );

					iconState[ iconIndex ].Scale = normalScale;
					iconIndex++;

					if( iconIndex >= iconState.Count ) 
					{
						winMarkSprite.AlphaState = AlphaState.Idle;
						IsFinish = true;
					}
				}
			}
			else
			{
				// With no icons the animation ends on the first update.
				winMarkSprite.AlphaState = AlphaState.Idle;
				IsFinish = true;	
			}
		}

		//-------------------------------
		// 更新＆描画
		//-------------------------------
		public override void Update(  GameTime gameTime )
		{
			if( isActive )
			{
				// Icons advance while the sprite fades in: RegistAnimation sets FadeIn, and
				// ShowIcon sets Idle once the last icon is shown.
				if( winMarkSprite.AlphaState == AlphaState.FadeIn )
				{
					ShowIcon( gameTime );
				}

				base.Update( gameTime );
			}
		}

		public override void Draw( GameTime gameTime, WELBEDOR.GameManager.ScreenManager screenManager )
		{
			int tmp = 0;
			SpriteBatch spriteBatch = screenManager.SpriteBatch;

			spriteBatch.Begin();

			for( int num = 0; num < iconState.Count; ++num )
			{
				if( !iconState[ num ].Enable ) 
				{
					continue;
				}

				Rectangle sourceRect = this.sourceRect;
				// SizeState picks the 128-pixel column in the texture: Small uses X 0 and Normal
				// uses X 128.
				sourceRect.X = this.sourceRect.Width * (int)iconState[ num ].sizeType;

				tmp = width * num;
				Vector2 position = this.position;
				position.X = position.X + tmp;

				// One SpriteStatus is reused for every icon, so its alpha, scale and position are
				// overwritten before each draw.
				winMarkSprite.Alpha = iconState[ num ].Alpha;
				winMarkSprite.Scale = iconState[ num ].Scale;
				winMarkSprite.Position = position;
				winMarkSprite.Update();

				winMarkSprite.Draw( spriteBatch, sourceRect );
			}

			spriteBatch.End();

			SpriteBatchHelper.Restore( screenManager.GraphicsDevice );
		}
	}
}
