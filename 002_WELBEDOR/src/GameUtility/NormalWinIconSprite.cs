/*
 * Shows a centred row of win icons that appear one at a time. Each icon fades in while shrinking
 * from three times its size to normal, with a sound as it settles. LoadContent creates the shared
 * sprite and the per-icon list, and RegistAnimation fills the list and starts playback. Update
 * advances only the current icon while the sprite is in FadeIn. Draw reuses the one sprite for
 * every enabled icon, loading that icon's position, alpha and scale into it before drawing.
 * LoadContent must run before RegistAnimation or Draw, since both use the list it creates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// 勝ち点表示UI(ノーマルモード)
    /// </summary>
    public class NormalWinIconSprite : SpriteAnimation
    {
        /// <summary>
        /// 勝ち点の状態
        /// </summary>
        public class IconState
        {
            /// <summary>
            /// 勝ち点を表示するかどうか
            /// </summary>
            public bool Enable { get; set; }

            /// <summary>
            /// 勝ち点の大きさ
            /// </summary>
            public float Scale { get; set; }

            /// <summary>
            /// 勝ち点の透明度
            /// </summary>
            public float Alpha { get; set; }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public IconState()
            {
                // A new icon is hidden, transparent and at its largest size until ShowIcon reaches
                // it.
                Enable = false;
                Scale = maxScale;
                Alpha = 0f;
            }
        }

        /// <summary>
        /// アニメーションが終了したか
        /// </summary>
        public bool IsFinish { get; set; }

        /// <summary>
        /// 拡大の最大値
        /// </summary>
        private const float maxScale = 3f;
        
        /// <summary>
        /// 拡大の初期値
        /// </summary>
        private const float normalScale = 1f;

        /// <summary>
        /// １つの勝ち点画像の横幅
        /// </summary>
        private const int width = 50;

        /// <summary>
        /// フィールド定数
        /// </summary>
        private readonly System.TimeSpan fadeInTime = System.TimeSpan.FromMilliseconds(90);
        /// <summary>
        /// Each icon fades in over 90 ms and shrinks over 250 ms, so the shrink decides when the
        /// next icon starts.
        /// </summary>
        private readonly System.TimeSpan scalingDownTime = System.TimeSpan.FromMilliseconds(250);

        /// <summary>
        /// 演出用の星画像
        /// </summary>
        private SpriteStatus winMarkSprite;

        /// <summary>
        /// 描画位置
        /// </summary>
        private Vector2 position;

        /// <summary>
        /// 描画する星の数
        /// </summary>
        private int drawCount;

        /// <summary>
        /// 指定位置の星の状態
        /// </summary>
        private System.Collections.Generic.List<IconState> iconState;

        /// <summary>
        /// 表示させる星のインデックス
        /// </summary>
        private int iconIndex;


        public NormalWinIconSprite()
        {
        }

        public override void LoadContent( ScreenManager screenManager, ContentManager content )
        {
            winMarkSprite = new SpriteStatus();
            // 星画像を読みこむ
            winMarkSprite.Texture = content.Load<Texture2D>( "Game2DTexture\\WinIcon_Normal" );

            // The list is created only here. RegistAnimation clears it and then fills it.
            iconState = new System.Collections.Generic.List<IconState>();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// 演出の登録処理
        /// </summary>
        /// <param name="position">描画位置</param>
        /// <param name="drawCount">描画する星の数</param>
        public void RegistAnimation( Vector2 position, int drawCount )
        {
            this.position = position;
            this.drawCount = drawCount;
            // Playback restarts at the first entry of the list, which holds only the icons of
            // this call.
            iconIndex = 0;
            IsFinish = false;
            isActive = true;
            // FadeIn is the state Update checks to keep ShowIcon running, and ShowIcon sets Idle
            // when the last icon settles.
            winMarkSprite.AlphaState = AlphaState.FadeIn;

            iconState.Clear();
            for( int i = 0; i < drawCount; ++i )
            {
                iconState.Add( new IconState() );
            }

            // Centre the row on the given position: with 3 icons X moves left 50, then 25 more
            // because the count is odd (75 in total). With 2 icons it moves left 50.
            this.position.X -= (iconState.Count / 2) * width;
            if( (iconState.Count % 2f) > 0 )
            {
                this.position.X -= width / 2f;
            }
        }

        /// <summary>
        /// 星の演出を１つごとに行う
        /// </summary>
        /// <param name="gameTime"></param>
        private void ShowIcon( GameTime gameTime )
        {
            // With zero icons registered the animation ends on the first update.
            if( iconState.Count != 0 )
            {
                // Enabling the icon here lets Draw include it from its first animated frame.
                iconState[ iconIndex ].Enable = true;

                // アイコンをフェードインさせる
                iconState[ iconIndex ].Alpha += CalculateAlphaValue( 0, 255, fadeInTime, gameTime );
                if( iconState[ iconIndex ].Alpha >= 255 )
                {
                    iconState[ iconIndex ].Alpha = 255;
                }

                // アイコンを最大値から初期値まで変化させる
                iconState[ iconIndex ].Scale += CalculateScaleValue( maxScale, normalScale, scalingDownTime, gameTime );
                // When the current icon reaches normal size it is fixed there, plays its sound and
                // hands over to the next. Finished icons keep their final alpha and scale.
                if( iconState[ iconIndex ].Scale <= normalScale )
                {
                    iconState[ iconIndex ].Scale = normalScale;

                    GameSound.PlaySe( GameSound.Se.WinIcon );

                    ++iconIndex;

                    // すべてのアイコンを演出を終了する
                    if( iconIndex >= iconState.Count )
                    {
                        winMarkSprite.AlphaState = AlphaState.Idle;
                        IsFinish = true;
                    }
                }
            }
            else
            {
                winMarkSprite.AlphaState = AlphaState.Idle;
                IsFinish = true;
            }
        }

        public override void Update( GameTime gameTime )
        {
            // Icons progress only while active and while the sprite is in FadeIn; the base update
            // also runs only while active.
            if( isActive )
            {
                if( winMarkSprite.AlphaState == AlphaState.FadeIn )
                {
                    ShowIcon( gameTime );
                }

                base.Update( gameTime );
            }
        }

        public override void Draw( GameTime gameTime, ScreenManager screenManager )
        {
            // Draw checks neither isActive nor IsFinish, so enabled icons stay on screen after the
            // animation ends, until the next RegistAnimation clears the list.
            int posX = 0;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            spriteBatch.Begin();
            for (int i = 0; i < iconState.Count; ++i)
            {
                if (iconState[i].Enable == true)
                {
                    // Icon i sits 50 pixels right of the centred start, so 3 icons are at offsets
                    // 0, 50 and 100.
                    posX = width * i;

                    // 画像の描画位置ごとに現在の演出の状態を変更する
                    Vector2 pos = position;
                    pos.X += posX;
                    winMarkSprite.Alpha = iconState[i].Alpha;
                    winMarkSprite.Scale = iconState[i].Scale;
                    winMarkSprite.Position = pos;
                    winMarkSprite.Update();
                    winMarkSprite.Draw( spriteBatch );
                }
            }
            spriteBatch.End();
            SpriteBatchHelper.Restore( screenManager.GraphicsDevice );
        }
    }
}
