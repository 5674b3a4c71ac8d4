/*
 * Draws an animated "thinking" bubble as a billboard in 3D. RegistAnimation places it at a world
 * matrix and picks a left, right or center bubble from a rotation, and Update then advances a
 * four-state machine each frame. The bubble and icon fade in together, and the icon cycles through
 * three frames every half second until EndAnimation switches it to a final frame. That final frame
 * gets a dim-then-brighten pulse, after which both quads rise toward a rotated offset while fading
 * out and IsFinish is set. Draw renders two textured quads from one shared vertex state, the
 * bubble and a smaller icon in front of it, with alpha blending enabled. LoadContent must run
 * before RegistAnimation, because it creates the vertex state and the effect.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility

{
    /// <summary>
    /// 考え中クラスです。
    /// </summary>
    public class ThinkingAnimation : Billboard
    {
		/// <summary>
        /// 考え中演出の状態。
        /// </summary>
        public enum AnimationState
        {
            /// <summary>
            /// Bubble and icon fade in together over fadeInTime, then Wait follows.
            /// </summary>
            Add,
            /// <summary>
            /// The icon cycles frames One to Three; Update never leaves this state by itself, only
            /// EndAnimation does.
            /// </summary>
            Wait,
            /// <summary>
            /// Entered only from EndAnimation; runs the dim-then-brighten pulse on the Decide
            /// frame.
            /// </summary>
            Think,
            /// <summary>
            /// Moves the quad and fades it out, ending with IsFinish true and IsActive false.
            /// </summary>
            Remove,
        }
        /// <summary>
        /// 思考終了時の演出。
        /// </summary>
        public enum DecideState
        {
            /// <summary>
            /// Brightening half of the pulse, which follows Sub.
            /// </summary>
            Add,
            /// <summary>
            /// Dimming half, set first by RegistAnimation; the icon alpha falls to halfAlpha before
            /// Add takes over.
            /// </summary>
            Sub,
        }
        /// <summary>
        /// 吹き出しの種類。
        /// </summary>
        public enum FukidashiVariety
        {
            /// <summary>
            /// Used only when the registered rotation is exactly 180 degrees.
            /// </summary>
            Center,
            Left,
            Right,
        }
        /// <summary>
        /// 何回目の思考演出か。
        /// </summary>
        public enum ThinkingState
        {
            /// <summary>
            /// Each member's integer value is the frame index in the ThinkWaiting strip, One being
            /// 0 and Decide 3, so ChangeThinkTextureCoordinate depends on this order.
            /// </summary>
            One,
            Two,
            Three,
            /// <summary>
            /// ThinkControl wraps back to One on reaching this member, so the Decide frame appears
            /// only after EndAnimation.
            /// </summary>
            Decide,
        }

		/// <summary>
		/// 次の思考までの時間。
		/// </summary>
		private readonly TimeSpan thinkTime = TimeSpan.FromMilliseconds( 500 );

		/// <summary>
		/// フェードIN時間。
		/// </summary>
		private readonly TimeSpan fadeInTime = TimeSpan.FromMilliseconds( 85 );

		/// <summary>
		/// フェードOUT時間。
		/// </summary>
		private readonly TimeSpan fadeOutTime = TimeSpan.FromMilliseconds( 250 );

		/// <summary>
		/// 思考中フェード時間。
		/// </summary>
		private readonly TimeSpan thinkFadeTime = TimeSpan.FromMilliseconds( 170 );

		/// <summary>
		/// 消滅時の位置。
		/// </summary>
		private readonly Vector3 DeletePosition = new Vector3( 0f, 43f, 60f );

		/// <summary>
		/// ハーフアルファ値。
		/// </summary>
		private readonly float halfAlpha = 0.25f;

		/// <summary>
		/// 吹き出し拡大X値。
		/// </summary>
		private const float fukidashiScaleX = 15f;

		/// <summary>
		/// 吹き出し拡大Y値。
		/// </summary>
		private const float fukidashiScaleY = 15f;

		/// <summary>
		/// 思考中表示拡大X値。
		/// </summary>
		private const float thinkScaleX = 4f;

		/// <summary>
		/// 思考中表示拡大Y値。
		/// </summary>
		private const float thinkScaleY = 4f;

		/// <summary>
		/// 思考中表示テクスチャ幅。
		/// </summary>
		private const float thinkTextureWidth = 0.25f;

		/// <summary>
		/// 思考中表示テクスチャ高さ。
		/// </summary>
		private const float thinkTextureHeight = 1f;


		/// <summary>
		/// コンテンツマネージャ。
		/// </summary>
		private ContentManager content = null;

		/// <summary>
		/// 頂点状態。
		/// </summary>
		private Data vertexState = null;

		/// <summary>
		/// 思考中表示テクスチャ。
		/// </summary>
		private Texture2D thinkWating = null;

		/// <summary>
		/// 吹き出しテクスチャ（中心）。
		/// </summary>
		private Texture2D thinkFukidashi_C = null;

		/// <summary>
		/// 吹き出しテクスチャ（左）。
		/// </summary>
		private Texture2D thinkFukidashi_L = null;

		/// <summary>
		/// 吹き出しテクスチャ（右）。
		/// </summary>
		private Texture2D thinkFukidashi_R = null;

        /// <summary>
        /// 吹き出しの種類。
        /// </summary>
        private FukidashiVariety fukidashi = FukidashiVariety.Center;

        /// <summary>
        /// 何回目の思考演出か。
        /// </summary>
        private ThinkingState thinkingState = ThinkingState.One;

        /// <summary>
        /// 考え中演出の状態。
        /// </summary>
        private AnimationState animationState = AnimationState.Add;
        /// <summary>
        /// 思考終了時の演出。
        /// </summary>
        private DecideState decideState = DecideState.Sub;

        /// <summary>
        /// 時間カウンタ。
        /// </summary>
        private TimeSpan timeCounter = TimeSpan.Zero;

		/// <summary>
		/// アクティブフラグ。
		/// </summary>
		public bool IsActive { get; private set; }

		/// <summary>
		/// 終了フラグ。
		/// ※特殊な使い方してるから、IsActive使わずに用意しました。
		/// </summary>
		public bool IsFinish { get; set; }

		/// <summary>
		/// 思考中表示左上テクスチャ座標。
		/// </summary>
		private Vector2 thinkTopLeft = new Vector2();

		/// <summary>
		/// 思考中表示右上テクスチャ座標。
		/// </summary>
		private Vector2 thinkTopRight = new Vector2();

		/// <summary>
		/// 思考中表示左下テクスチャ座標。
		/// </summary>
		private Vector2 thinkBottomLeft = new Vector2();

		/// <summary>
		/// 思考中表示右下テクスチャ座標。
		/// </summary>
		private Vector2 thinkBottomRight = new Vector2();

		/// <summary>
		/// 吹き出しの透過値。
		/// </summary>
		private float fukidashiAlpha = 0f;

		/// <summary>
		/// 思考中表示の透過値。
		/// </summary>
		private float thinkAlpha = 0f;

        /// <summary>
        /// 回転行列。
        /// </summary>
        private Matrix rotateMtx;

		/// <summary>
		/// デフォルト座標。
		/// </summary>
		private Vector3 defaultPosition;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="view">ビュー行列。</param>
        /// <param name="projection">射影行列。</param>
        public ThinkingAnimation( Matrix view, Matrix projection )
            : base( view, projection )
        {
        }

        /// <summary>
        /// コンテンツロードイベントです。
        /// </summary>
        /// <param name="screenManager">スクリーンマネージャ。</param>
        public override void LoadContent( ScreenManager screenManager )
        {
			// 今回専用のコンテンツマネージャを作成。
			this.content = new ContentManager( screenManager.Game.Services, "Content" );

            // テクスチャ読み込み。
            this.thinkWating        = this.content.Load<Texture2D>( "Game2DTexture\\ThinkWaiting" );
            // One bubble texture per FukidashiVariety; Draw chooses among them by the fukidashi
            // field.
            this.thinkFukidashi_C   = this.content.Load<Texture2D>( "Game2DTexture\\ThinkFukidashi_C" );
			this.thinkFukidashi_L	= this.content.Load<Texture2D>( "Game2DTexture\\ThinkFukidashi_L" );
			this.thinkFukidashi_R	= this.content.Load<Texture2D>( "Game2DTexture\\ThinkFukidashi_R" );

			// Defaults only; RegistAnimation sets both again for every registration.
			this.fukidashi = FukidashiVariety.Center;
			this.thinkingState = ThinkingState.One;

			// A BasicEffect with no effect pool; TextureEnabled makes it sample Effect.Texture,
			// which Draw switches between the bubble and the icon.
			this.Effect = new BasicEffect( screenManager.GraphicsDevice, null );
			this.Effect.TextureEnabled = true;

			// 頂点状態を生成。
			this.vertexState = new Data();

            base.LoadContent( screenManager );
        }

        /// <summary>
        /// アンロードイベントです。
        /// </summary>
        public override void Dispose()
        {
            // The dedicated ContentManager owns all four textures, so unloading it releases them;
            // the null checks skip the work when LoadContent never ran or Dispose already ran.
            if ( this.content != null )
            {
                this.content.Unload();
                this.content.Dispose();
                this.content = null;
            }

            if ( this.Effect != null )
            {
                this.Effect.Dispose();
                this.Effect = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// 演出を登録します。
        /// </summary>
        /// <param name="world">ワールド行列。</param>
        /// <param name="rotate">回転量。</param>
        public void RegistAnimation( Matrix world, float rotate )
        {
			// vertexState is created in LoadContent, so calling this before LoadContent throws a
			// NullReferenceException.
			this.vertexState.world = world;
			this.vertexState.isShow = true;
            // Rotation about the Y axis by rotate degrees; RemoveAnimation uses it to turn
            // DeletePosition toward this billboard's facing.
            this.rotateMtx = Matrix.CreateRotationY( MathHelper.ToRadians( rotate ) );
			// Start point kept for RemoveAnimation, which measures the whole rise from here.
			this.defaultPosition = world.Translation;
			this.fukidashiAlpha = 0f;
			this.thinkAlpha = 0f;

			// 自分の方向によって吹き出しを向けさせる。
			// 1 -  左
			// 2 -  右
			// 3 -  中心
			if ( rotate > 180f )
			{
				// For example, rotate 270 gives Left, 90 gives Right and exactly 180 gives Center;
				// a value near 180 but not equal to it does not count as center.
				this.fukidashi = FukidashiVariety.Left;
			}
			else if ( rotate < 180f )
			{
				this.fukidashi = FukidashiVariety.Right;
			}
			else
			{
				this.fukidashi = FukidashiVariety.Center;
			}

			// 状態のセット。
            this.thinkingState  = ThinkingState.One;
            // A new registration restarts from the fade-in, and the decide pulse always begins
            // with its dimming half.
            this.animationState = AnimationState.Add;
            this.decideState    = DecideState.Sub;

			// テクスチャ座標のコピー。
			this.ChangeThinkTextureCoordinate();

			// 時間リセット。
			this.timeCounter = TimeSpan.Zero;

			this.IsFinish = false;
			this.IsActive = true;
        }

        /// <summary>
        /// 演出を終了させます。
        /// </summary>
        public void EndAnimation()
        {
			// 考え中じゃなくなったアイコンへ変更。
			this.thinkingState = ThinkingState.Decide;

			// 思考終了演出へ変更。
			this.animationState = AnimationState.Think;

			// テクスチャ座標のコピー。
			this.ChangeThinkTextureCoordinate();
			// None of these assignments checks IsActive or the current state, so a call during Add
			// stops the fade-in and starts the pulse from the partly faded alpha.
			this.timeCounter = TimeSpan.Zero;
        }

        /// <summary>
        /// ポップアップの更新処理を行います。
        /// </summary>
        /// <param name="gameTime">ゲーム時間。</param>
        private void UpdatePopup( GameTime gameTime )
        {
			// フェードイン演出へ。
			float fade = 1f / (float)this.fadeInTime.TotalMilliseconds;
			// Both alphas rise by 1/85 per millisecond, so a 16 ms frame adds about 0.19 and full
			// opacity arrives after about six frames.
			this.fukidashiAlpha += fade * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			this.thinkAlpha += fade * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			// Only fukidashiAlpha is tested; both start at 0 and rise by the same amount, so
			// thinkAlpha is clamped along with it.
			if ( this.fukidashiAlpha >= 1f )
			{
				this.fukidashiAlpha = 1f;
				this.thinkAlpha = 1f;
				this.animationState = AnimationState.Wait;
			}
        }

        /// <summary>
        /// 演出回数を制御します。
        /// </summary>
        /// <param name="gameTime">ゲーム時間。</param>
        private void ThinkControl( GameTime gameTime )
        {
            this.timeCounter += gameTime.ElapsedGameTime;
            // The test is strictly greater than 500 ms: at 16 ms per frame the frame changes on
            // the 32nd frame (512 ms), and the counter restarts at zero without keeping the
            // leftover time.
            if ( this.timeCounter > this.thinkTime )
            {
                this.timeCounter = TimeSpan.Zero;
                // Enum increment goes One, Two, Three, and the check below turns Decide back into
                // One.
                this.thinkingState++;
                if ( this.thinkingState == ThinkingState.Decide )
                {
                    this.thinkingState = ThinkingState.One;
                }

                // テクスチャ座標のコピー。
                this.ChangeThinkTextureCoordinate();
            }
        }

        /// <summary>
        /// 思考終了時の演出。
        /// </summary>
        /// <param name="gameTime">ゲーム時間。</param>
        private void DecideAnimation( GameTime gameTime )
        {
            // Rate that covers the span from 1 down to halfAlpha within thinkFadeTime, (1 - 0.25)
            // / 170 or about 0.0044 per millisecond; both halves of the pulse use it.
            float alphaHalfFade = (1f - this.halfAlpha) / (float)this.thinkFadeTime.TotalMilliseconds;
            if ( this.decideState == DecideState.Sub )
            {
                // 指定範囲までフェード。
                this.thinkAlpha -= alphaHalfFade * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if ( this.thinkAlpha <= this.halfAlpha )
                {
                    this.thinkAlpha = this.halfAlpha;
                    // Switches to brightening once halfAlpha is reached, and the clamp drops
                    // whatever step overshot it this frame.
                    this.decideState = DecideState.Add;
                }
            }
            else if ( this.decideState == DecideState.Add )
            {
                // 完全に表示。
                this.thinkAlpha += alphaHalfFade * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if ( this.thinkAlpha >= 1f )
                {
                    this.thinkAlpha = 1f;
                    // The bubble alpha stays unchanged through the pulse, so only the icon dims
                    // and brightens.
                    this.animationState = AnimationState.Remove;
                }
            }
        }

		/// <summary>
		/// 消滅した演出を行います。
		/// </summary>
		/// <param name="gameTime">ゲーム時間。</param>
        private void RemoveAnimation( GameTime gameTime )
		{
			// 上昇演出。
			Vector3 distance = Vector3.Transform( this.DeletePosition, this.rotateMtx ) - this.defaultPosition;
			// The distance is measured from defaultPosition, not the current position, so every
			// millisecond adds the same step; after fadeOutTime the quad has moved the whole
			// distance and sits at the rotated DeletePosition.
			Vector3 addPosition = distance / (float)this.fadeOutTime.TotalMilliseconds;
			Vector3 position = this.vertexState.world.Translation;
			position += addPosition * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

			// The world matrix becomes a pure translation, so any rotation or scale from the
			// matrix given to RegistAnimation is dropped from here on.
			this.vertexState.world = Matrix.CreateTranslation( position );

			// フェードアウト演出。
			float fade = 1f / (float)this.fadeOutTime.TotalMilliseconds;
			this.fukidashiAlpha -= fade * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			this.thinkAlpha -= fade * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			// fukidashiAlpha is normally 1 on entering Remove, so at 1/250 per millisecond this is
			// reached after about 250 ms.
			if ( this.fukidashiAlpha <= 0f )
			{
				this.IsFinish = true;
				this.IsActive = false;
			}
		}

        /// <summary>
        /// テクスチャ座標を取得します。
        /// </summary>
        private void SetFukidashiTextureCoordinate()
        {
            // Uses the topLeft, topRight, bottomLeft and bottomRight fields rather than the think
            // frame fields, so the bubble never uses the frame chosen by
            // ChangeThinkTextureCoordinate.
            this.vertexState.vertex[0].TextureCoordinate = topLeft;
            this.vertexState.vertex[1].TextureCoordinate = topRight;
            this.vertexState.vertex[2].TextureCoordinate = bottomLeft;
            this.vertexState.vertex[3].TextureCoordinate = bottomRight;
        }

        /// <summary>
        /// 表示する思考中テクスチャ座標を切り替えます。
        /// </summary>
        private void ChangeThinkTextureCoordinate()
        {
			// Picks one quarter-width column of ThinkWaiting by state index: Two gives u from 0.25
			// to 0.5 and Decide gives 0.75 to 1.0, while v always spans 0 to 1.
			float x = ThinkingAnimation.thinkTextureWidth * (int)this.thinkingState;
			this.thinkTopLeft.X = x;
			this.thinkTopLeft.Y = 0f;
			this.thinkTopRight.X = x + ThinkingAnimation.thinkTextureWidth;
			this.thinkTopRight.Y = 0f;
			this.thinkBottomLeft.X = x;
			this.thinkBottomLeft.Y = ThinkingAnimation.thinkTextureHeight;
			this.thinkBottomRight.X = x + ThinkingAnimation.thinkTextureWidth;
			this.thinkBottomRight.Y = ThinkingAnimation.thinkTextureHeight;
        }

        /// <summary>
        /// 思考中表示テクスチャ座標を取得します。
        /// </summary>
        private void SetThinkTextureCoordinate()
        {
			// Draw calls this just before drawing the icon, because the same four vertices held
			// the bubble's coordinates for the previous quad.
			this.vertexState.vertex[0].TextureCoordinate = this.thinkTopLeft;
			this.vertexState.vertex[1].TextureCoordinate = this.thinkTopRight;
			this.vertexState.vertex[2].TextureCoordinate = this.thinkBottomLeft;
			this.vertexState.vertex[3].TextureCoordinate = this.thinkBottomRight;
        }

        /// <summary>
        /// 更新処理を行います。
        /// </summary>
        /// <param name="gameTime">ゲーム時間。</param>
        /// <param name="view">カメラのビュー行列。</param>
        /// <param name="projection">カメラの射影行列。</param>
        public override void Update( GameTime gameTime, Matrix view, Matrix projection )
        {
            // Neither the state machine nor base.Update runs while inactive, so a finished
            // animation stays frozen until the next RegistAnimation.
            if ( this.IsActive )
            {
                switch ( this.animationState )
                {
                    case AnimationState.Add:
                        this.UpdatePopup( gameTime );
						break;
                    case AnimationState.Wait:
                        this.ThinkControl( gameTime );
						break;
                    case AnimationState.Think:
                        this.DecideAnimation( gameTime );
						break;
                    case AnimationState.Remove:
                        this.RemoveAnimation( gameTime );
						break;
                }

                base.Update( gameTime, view, projection );
            }
        }

        /// <summary>
        /// 描画処理を行います。
        /// </summary>
        /// <param name="gameTime">ゲーム時間。</param>
        /// <param name="screenManager">スクリーンマネージャ。</param>
        public override void Draw( GameTime gameTime, ScreenManager screenManager )
        {
            if ( this.IsActive )
            {
                // テクスチャを書いた板を作るので、宣言を GraphicsDevice に伝えます。
                screenManager.GraphicsDevice.VertexDeclaration = this.VertexDeclaration;

                // 半透過を有効にします。
                screenManager.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                // Blend factors for the alpha channel; they are set to One and One again after
                // both quads are drawn.
                screenManager.GraphicsDevice.RenderState.AlphaSourceBlend = Blend.SourceAlpha;
                screenManager.GraphicsDevice.RenderState.AlphaDestinationBlend = Blend.InverseSourceAlpha;

                this.Effect.Begin();
                this.Effect.CurrentTechnique.Passes[0].Begin();

				// 吹き出し描画。
				this.vertexState.alpha = this.fukidashiAlpha;
				// The single vertexState serves both quads, so alpha and scale are set and
				// UpdateVertex is called before each DrawPrimitive.
				this.vertexState.scaleX = ThinkingAnimation.fukidashiScaleX;
				this.vertexState.scaleY = ThinkingAnimation.fukidashiScaleY;
				this.vertexState.UpdateVertex();

				// The variety was chosen from the rotation in RegistAnimation.
				switch ( this.fukidashi )
				{
				case FukidashiVariety.Center:
					this.Effect.Texture = this.thinkFukidashi_C;
					break;
				case FukidashiVariety.Left:
					this.Effect.Texture = this.thinkFukidashi_L;
					break;
				case FukidashiVariety.Right:
					this.Effect.Texture = this.thinkFukidashi_R;
					break;
				}

				this.SetFukidashiTextureCoordinate();
                this.DrawPrimitive( screenManager.GraphicsDevice, this.vertexState.world, view, projection, this.vertexState.vertex, this.vertexState.alpha );

				// 思考中表示描画。
				this.vertexState.alpha = this.thinkAlpha;
				this.vertexState.scaleX = ThinkingAnimation.thinkScaleX;
				this.vertexState.scaleY = ThinkingAnimation.thinkScaleY;
				this.vertexState.UpdateVertex();

				this.Effect.Texture = this.thinkWating;
				this.SetThinkTextureCoordinate();

				// 少し前面に出す。
				Vector3 translation = this.vertexState.world.Translation;
				// Moves the icon one unit along world Z so it is drawn in front of the bubble; the
				// new matrix is a pure translation, so only the position carries over.
				++translation.Z;
                this.DrawPrimitive( screenManager.GraphicsDevice, Matrix.CreateTranslation( translation ), view, projection, this.vertexState.vertex, this.vertexState.alpha );

                this.Effect.CurrentTechnique.Passes[0].End();
                this.Effect.End();

                // 半透過を無効にします。
                screenManager.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                screenManager.GraphicsDevice.RenderState.AlphaSourceBlend = Blend.One;
                screenManager.GraphicsDevice.RenderState.AlphaDestinationBlend = Blend.One;

                base.Draw( gameTime, screenManager );
            }
        }
    }
}
