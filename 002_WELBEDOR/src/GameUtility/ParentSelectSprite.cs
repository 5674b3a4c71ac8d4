/*
 * Plays the parent-selection roulette. The constructor places one icon slot per player on a
 * circle, and a highlight steps around the slots quickly, then slowly, until it lands on the
 * chosen player. RegistAnimation resets the shared state and activates the roulette. Each Update
 * then runs the current AnimationScene, moving through Roulette, ShowChild, Wait and Remove, and
 * sets IsAnimationFinish when the fade-out ends. Draw reads the same fields (selectNumber, both
 * alphas, childPositionY) to show the parent icon at the highlighted slot and, once revealed,
 * child icons at every other slot, all using one shared textured quad. LoadContent must run before
 * the first Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
    public class ParentSelectSprite : Billboard
    {
        #region Definition

        // ルーレットの回転数
        private const int quickOrbitCount = 16;	// 足の数に合わせて4の倍数に
        /// <summary>
        /// The slow phase may stop only after more than this many steps (the 9th or later) and only
        /// on stopNumber. With 4 players the 16 quick steps bring selectNumber back to 0, so the
        /// slow phase starts from slot 0.
        /// </summary>
        private const int slowOrbitCount = 8;
        /// <summary>
        /// A full circle in degrees, which the constructor splits evenly among the players.
        /// </summary>
        private const float maxAngle = 360.0f;	// 角度の上限

        /// <summary>
        /// Scenes run in declaration order, and each scene switches to the next one itself; Update
        /// dispatches on the current scene.
        /// </summary>
        public enum AnimationScene    // ルーレットのシーン
        {
			Roulette = 0,	// ルーレットも止まった方を表示
			ShowChild,		// を、徐々に前へ(子の画像を)
			Wait,			// キラキラ
			Remove,			// 消えていく
        }

        /// <summary>
        /// Cleared by RegistAnimation and set only when Remove finishes the fade-out, so callers
        /// can poll it to learn that the animation is over.
        /// </summary>
        public bool IsAnimationFinish { get; set; }

        #endregion

        #region Field

        // リソース用
        ContentManager content;
        Texture2D parentIcon;
        Texture2D childIcon;
        /// <summary>
        /// One world position per player index; index i is both the player number and the slot that
        /// the roulette highlights.
        /// </summary>
        Vector3[] positions;	// 全プレイヤー分だけつくる

        // 親を通知するアイコン行列
        Vector3 childPositionY;	// 親の位置の調整
        /// <summary>
        /// A single quad shared by every icon; DrawPolygon changes only the texture and the
        /// translation for each draw.
        /// </summary>
        Billboard.Data iconData;

        // 親を通知するアイコンの透明度
        float parentIconAlpha;
        float childIconAlpha;


        // シーン配置
        int stopNumber;
        /// <summary>
        /// Index currently highlighted by the roulette. Draw shows the parent icon there, and
        /// Roulette compares it with stopNumber to decide when to stop.
        /// </summary>
        int selectNumber;	// 止めて欲しい場所に近づいたとき回転を遅くする

        // シーン内処理用変数
        int orbitCount;				// 何周したか
        TimeSpan orbitSpeed;	// 回転時間 × maxPlayerで回る時間になる
        /// <summary>
        /// Shared by every scene and reset to zero at each step or scene change, so each scene
        /// times from its own start.
        /// </summary>
        TimeSpan timeCounter;	// waitTime(経過時間関係などに)
        AnimationScene scene;

        /// <summary>
        /// Step periods for the two phases. For example, 16 quick steps take at least 1.2 s and
        /// each slow step at least 0.27 s, because any leftover time is dropped on each step.
        /// </summary>
        readonly TimeSpan quickOrbitSpeed = TimeSpan.FromMilliseconds( 75 );
        readonly TimeSpan slowOrbitSpeed = TimeSpan.FromMilliseconds( 270 );
        /// <summary>
        /// The pause after the roulette stops before the children start rising, then how long all
        /// icons hold before fading.
        /// </summary>
        readonly TimeSpan decideWaitTime = TimeSpan.FromMilliseconds( 500 );
        readonly TimeSpan allStopTime = TimeSpan.FromMilliseconds( 1000 );

        /// <summary>
        /// Parent icons fade in over 90 ms during the roulette, children rise and fade in over 250
        /// ms, and both fade out over 170 ms.
        /// </summary>
        readonly TimeSpan fadeInTime = TimeSpan.FromMilliseconds( 90 );
        readonly TimeSpan fadeInChildTime = TimeSpan.FromMilliseconds( 250 );
        readonly TimeSpan fadeOutTime = TimeSpan.FromMilliseconds( 170 );

        /// <summary>
        /// Offset of slot 0 from the centre; every other slot is this vector rotated about the Y
        /// axis.
        /// </summary>
        readonly Vector3 defaultPosition = new Vector3( 0.0f, 35.0f, 38.0f );	// ｷｬﾗの座標
        /// <summary>
        /// Children start this far below their slot (Y = -5) and rise to it during ShowChild.
        /// </summary>
        readonly Vector3 showChildPosition = new Vector3( 0.0f, -5.0f, 0.0f );	// 子供を通知するY軸が上昇

        readonly Vector2 iconSize = new Vector2( 5.0f, 5.0f );

        int maxPlayer;
        bool isActive;
        /// <summary>
        /// Set once the decide wait has passed in ShowChild; Draw hides the child icons until then.
        /// </summary>
        bool isShowChild;

        #endregion

        #region Initialize

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="view">ビュー行列</param>
        /// <param name="projection">プロジェクション行列</param>
        /// <param name="maxPlayer">ゲームプレイ人数</param>
        public ParentSelectSprite( Matrix view, Matrix projection, int maxPlayer )
			: base( view, projection )
        {
            this.maxPlayer = maxPlayer;

            // ルーレットの位置を設定
            positions = new Vector3[maxPlayer];

            // Example: 4 players give a 90° step, so the slots sit at 0°, 90°, 180° and 270°. Each
            // slot keeps Y = 35 and lies 38 units from the Y axis.
            float angleStep = maxAngle / maxPlayer;
            for( int i = 0; i < maxPlayer; ++i )
            {
                positions[i] = Vector3.Transform( defaultPosition, Matrix.CreateRotationY( MathHelper.ToRadians( angleStep * i ) ) );
            }
        }

        /// <summary>
        /// リソースの読み込み処理
        /// </summary>
        /// <param name="screenManager">スクリーンマネージャ</param>
        public override void LoadContent( ScreenManager screenManager )
        {
            // コンテンツの生成
            content = new ContentManager( screenManager.Game.Services, "Content" );

            // テクスチャの読み込み
            parentIcon = content.Load<Texture2D>( LocalizeManager.GetLocalizeAssetName( "Game2DTexture\\ParentIcon", content ) );
            childIcon = content.Load<Texture2D>( LocalizeManager.GetLocalizeAssetName( "Game2DTexture\\ChildIcon", content ) );

            // データの生成
            // 親を通知するアイコンの行列を生成
			iconData = new Data();
            // The quad is sized 5 by 5 before UpdateVertex builds its vertices. The UVs are set
            // afterwards and map the whole texture onto the four corners.
            iconData.scaleX = iconSize.X;
            iconData.scaleY = iconSize.Y;
            iconData.UpdateVertex();

            // 画像(UV座標)を張り付け
            iconData.vertex[0].TextureCoordinate = new Vector2( 0.0f, 0.0f );
            iconData.vertex[1].TextureCoordinate = new Vector2( 1.0f, 0.0f );
            iconData.vertex[2].TextureCoordinate = new Vector2( 0.0f, 1.0f );
            iconData.vertex[3].TextureCoordinate = new Vector2( 1.0f, 1.0f );

            // 親を通知するアイコンの透明度を決定
			parentIconAlpha = 0.0f;
            childIconAlpha = 0.0f;

            // エフェクトの生成
            Effect = new BasicEffect( screenManager.GraphicsDevice, null );
            Effect.TextureEnabled = true;

            // 初期状態はアニメーションを終了
            isActive = false;

            base.LoadContent( screenManager );
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Initialize()
        {
            // 初期処理(ない場合はタイトル表示から遷移)	
            parentIconAlpha = 0.0f;
            // Hides the icons and stops updating and drawing without touching the scene, the
            // counters or IsAnimationFinish; RegistAnimation is still needed to start a run.
            childIconAlpha = 0.0f;
            isActive = false;
        }

        /// <summary>
        /// 開放処理
        /// </summary>
        public override void Dispose()
        {
            // Unloading the content manager releases the textures it loaded. The fields are set to
            // null so that a second Dispose skips them.
            if (content != null)
            {
                // コンテンツの開放
                content.Unload();
                content.Dispose();
                content = null;
            }

            if( Effect != null )
            {
                // エフェクトの開放
                Effect.Dispose();
                Effect = null;
            }

            base.Dispose();
        }
        #endregion

        #region Update

        /// <summary>
        /// 親選出アニメーションを登録する
        /// </summary>
        /// <param name="selectNumber">親になったプレイヤー</param>
        public void RegistAnimation( int selectNumber )
        {
            // stopNumber must be in 0..maxPlayer-1; otherwise Roulette never matches it and the
            // animation never leaves the roulette.
            stopNumber = selectNumber;
            timeCounter = TimeSpan.Zero;
            scene = AnimationScene.Roulette;
            orbitSpeed = quickOrbitSpeed;
            orbitCount = 0;
            // The highlight restarts at slot 0 on every run; stopNumber is where it must land.
            this.selectNumber = 0;

            // 親を通知するアイコンの位置はここで初期化
            childPositionY = showChildPosition;
            parentIconAlpha = 0.0f;
            childIconAlpha = 0.0f;

            // 利用開始
            isActive = true;

            // アニメーション終了フラグを初期化
            IsAnimationFinish = false;
        }

        // ルーレット表示
        private void Roulette( GameTime gameTime )
        {
            // 透明度調整
            float addAlpha = ( 1.0f / (float)fadeInTime.TotalMilliseconds );
            // Fades in at 1/90 per millisecond, so at about 16.7 ms per frame full opacity takes
            // about 6 frames.
            parentIconAlpha += addAlpha * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if( parentIconAlpha >= 1.0f )
            {
                parentIconAlpha = 1.0f;
            }

            // A step happens when the accumulated time reaches the current period. The counter is
            // then set to zero rather than reduced, so any excess time is dropped.
            timeCounter += gameTime.ElapsedGameTime;

            // 回転中
            if( timeCounter >= orbitSpeed )
            {
                // プレイヤー番号順の位置に並べながら回転する
                selectNumber++;
                GameSound.PlaySe( GameSound.Se.PickoutSelect );
                orbitCount++;

                // カウンタを０にする
                timeCounter = TimeSpan.Zero;

                // 一周したら選出番号を０に戻す
                if( selectNumber >= maxPlayer )
                {
                    selectNumber = 0;
                }
                // 両回転数の調整
                if( orbitSpeed == quickOrbitSpeed && orbitCount >= quickOrbitCount )
                {
                    // After 16 quick steps the count restarts for the slow phase. Because this
                    // runs in the same step, the stop test below cannot pass on the step that
                    // switches speed.
                    orbitCount = 0;
                    orbitSpeed = slowOrbitSpeed;
                }

                // Example with 4 players and stopNumber 2: slow steps 1 to 8 cannot stop, step 9
                // lands on slot 1, and step 10 lands on slot 2 and starts ShowChild.
                if( orbitSpeed == slowOrbitSpeed && orbitCount > slowOrbitCount && selectNumber == stopNumber )
                {
                    // 親を通知するアニメーションへ
                    scene = AnimationScene.ShowChild;
                }
            }
        }

        // 子を表示
        private void ShowChild( GameTime gameTime )
        {
            // timeCounter was zeroed on the final roulette step, so the 500 ms wait counts from
            // the moment the highlight stopped.
            timeCounter += gameTime.ElapsedGameTime;
            if( !isShowChild && timeCounter >= decideWaitTime )
            {
                isShowChild = true;
            }

            if( isShowChild )
            {
                // 親を通知するアイコンが上がってくる
                Vector3 addPosition = showChildPosition / (float)fadeInChildTime.TotalMilliseconds;
                // Moves the offset from (0, -5, 0) toward zero by 5/250 = 0.02 units per
                // millisecond, finishing in about 250 ms together with the alpha.
                childPositionY -= addPosition * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                // 透明度調整
                float addAlpha = ( 1.0f / (float)fadeInChildTime.TotalMilliseconds );
                childIconAlpha += addAlpha * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if( childIconAlpha >= 1.0f )
                {
                    childIconAlpha = 1.0f;
                    // Snaps the offset to exactly zero, since the per-frame steps can overshoot or
                    // fall short.
                    childPositionY = Vector3.Zero;
                    timeCounter = TimeSpan.Zero;

                    // 親が選ばれた時に出す音
                    GameSound.PlaySe( GameSound.Se.Success );

                    // 表示したら最後の待ちアニメへ
                    scene = AnimationScene.Wait;
                }
            }
        }
        // キラキラなどが動く最後の演出を少し行う
        private void Wait( GameTime gameTime )
        {
            // Holds all icons fully visible for 1000 ms before the fade-out.
            timeCounter += gameTime.ElapsedGameTime;

            // 一定時間経過したら消える
            if( timeCounter >= allStopTime )
            {
                timeCounter = TimeSpan.Zero;

                scene = AnimationScene.Remove;
            }
        }

        // 徐々に消えていく演出を行う
        private void Remove( GameTime gameTime )
        {
            // 透明度調整
            float addAlpha = 1.0f / (float)fadeOutTime.TotalMilliseconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Both alphas drop by the same amount per frame. Both are at 1 when Remove starts, so
            // they reach 0 together in about 170 ms.
            childIconAlpha -= addAlpha; // 子の通知をだんだん消す
            if( childIconAlpha <= 0 )
            {
                childIconAlpha = 0;
            }

            parentIconAlpha -= addAlpha; // 親をだんだん消す
            if( parentIconAlpha <= 0 )
            {
                // The end is decided by the parent alpha; the child alpha is forced to 0 here as
                // well so that nothing stays visible.
                parentIconAlpha = 0;
                childIconAlpha = 0;

                // 利用完了
                isActive = false;

                // アニメーション終了フラグを立てる
                IsAnimationFinish = true;
            }
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        /// <param name="view">ビュー行列</param>
        /// <param name="projection">プロジェクション行列</param>
        public override void Update( GameTime gameTime, Matrix view, Matrix projection )
        {
            // Scenes advance only while the sprite is active; base.Update runs every frame
            // regardless.
            if( isActive )
            {
                switch( scene )
                {
                    case AnimationScene.Roulette:
                        Roulette( gameTime );
                        break;
                    case AnimationScene.ShowChild:
                        ShowChild( gameTime );
                        break;
                    case AnimationScene.Wait:
                        Wait( gameTime );
                        break;
                    case AnimationScene.Remove:
                        Remove( gameTime );
                        break;
                    default:
                        break;
                }
            }

            base.Update( gameTime, view, projection );
        }

        #endregion

        #region Draw

        /// <summary>
        /// 描画処理
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        /// <param name="screenManager">スクリーンマネージャ</param>
        public override void Draw( GameTime gameTime, ScreenManager screenManager )
        {
            // 利用中
            if( isActive )
            {
                // The vertex declaration comes from the base class and is set before the shared
                // quad is drawn.
                screenManager.GraphicsDevice.VertexDeclaration = VertexDeclaration;
                GraphicsDevice graphics = screenManager.GraphicsDevice;

                // 描画
                graphics.RenderState.AlphaBlendEnable = true;
                // Source-alpha blending lets the per-icon alpha fade the icons in and out.
                graphics.RenderState.AlphaSourceBlend = Blend.SourceAlpha;
                graphics.RenderState.AlphaDestinationBlend = Blend.InverseSourceAlpha;

                Effect.Begin();
                Effect.CurrentTechnique.Passes[0].Begin();

                // 描画優先度は先にしたほうが重なったときに後ろを先に描画されてしまうため後でやる
                // 左上が 0 なので 左上から右上へ回転
                for( int i = maxPlayer - 1; i >= 0; i-- )
                {
                    // 親を描画
                    if( i == selectNumber )
                    {
                        // Only the slot equal to selectNumber shows the parent icon. After the
                        // stop this is stopNumber, so every other slot shows a child.
                        DrawPolygon( graphics, Effect, parentIcon, positions[i], parentIconAlpha );
                    }
                    else
                    {
                        // Children appear only after the decide wait and are drawn at their slot
                        // plus the rising offset.
                        if( isShowChild )
                        {
                            // 子を描画
                            DrawPolygon( graphics, Effect, childIcon, positions[i] + childPositionY, childIconAlpha );
                        }
                    }
                }

                Effect.CurrentTechnique.Passes[0].End();
                Effect.End();

                // Blending is switched off after the icons so that later draws on this device are
                // not blended.
                graphics.RenderState.AlphaBlendEnable = false;
                graphics.RenderState.AlphaSourceBlend = Blend.One;
                graphics.RenderState.AlphaDestinationBlend = Blend.One;
            }

            base.Draw( gameTime, screenManager );
        }

        /// <summary>
        /// 絵を描く関数
        /// </summary>
        /// <param name="graphics">グラフィック(必要な情報に入っている)</param>
        /// <param name="effect">必要なエフェクト</param>
        /// <param name="texture">(右上、右下、左上、左下)に指定のテクスチャを描きます</param>
        public void DrawPolygon( GraphicsDevice graphics, BasicEffect effect, Texture2D texture, Vector3 position, float alpha )
        {
            // Sets the texture and a translation-only world matrix, then draws the shared quad
            // with the view and projection held by the base class. As a result, every icon has the
            // same size and orientation.
            effect.Texture = texture;
            Matrix world = Matrix.CreateTranslation( position );
            DrawPrimitive( graphics, world, view, projection, iconData.vertex, alpha );
        }
        #endregion
    }
}
