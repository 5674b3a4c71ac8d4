using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;

namespace WELBEDOR.GameScreen
{
    /// <summary>
    /// ロゴ画面
    /// 起動して最初に表示され、ロゴを見せた後にタイトル画面へ移る
    /// </summary>
    class LogoScreen : BaseScreen
    {
        #region Fields

        /// <summary>
        /// Start runs for one frame, then the logo fades in, stays for showTime and fades out.
        /// </summary>
        private enum LogoScene
        {
            /// <summary> 開始 </summary>
            Start,
            /// <summary> フェードイン </summary>
            FadeIn,
            /// <summary> 表示 </summary>
            Show,
            /// <summary> フェードアウト </summary>
            FadeOut
        }

        /// <summary>
        /// フェードする時間（ミリ秒）
        /// </summary>
        private const int fadeTime = 500;

        /// <summary>
        /// ロゴを表示する時間
        /// </summary>
        private readonly TimeSpan showTime = TimeSpan.FromSeconds(2.0);

        private ContentManager content;

        private Texture2D logoImage; // ロゴ画像
        private Rectangle logoRect; // ロゴの描画範囲

        private TimeSpan showElapseTime; // 表示している時間

        private LogoScene logoScene;

        #endregion

        public LogoScreen()
        {
        }

        /// <summary>
        /// コンテンツを読み込む
        /// </summary>
        public override void LoadContent()
        {
            // The logo is shown only once, so it has its own content manager and is released with
            // this screen.
            content = new ContentManager(ScreenManager.Game.Services, "Content");
            logoImage = content.Load<Texture2D>("Game2DTexture\\Logo");

            // 画面の中央に表示する
            logoRect = new Rectangle(
                ViewportHelper.CenterWidth(ScreenManager.GraphicsDevice, logoImage.Width),
                ViewportHelper.CenterHeight(ScreenManager.GraphicsDevice, logoImage.Height),
                logoImage.Width,
                logoImage.Height);

            showElapseTime = TimeSpan.Zero;
            logoScene = LogoScene.Start;

            base.LoadContent();
        }

        /// <summary>
        /// 破棄する
        /// </summary>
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

        /// <summary>
        /// 更新処理
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            switch (logoScene)
            {
                case LogoScene.Start:
                    // The sound and the fade start on the first update rather than in
                    // LoadContent, so they begin together with the first drawn frame.
                    GameSound.PlaySe(GameSound.Se.Logo);
                    ScreenManager.StartFadeScreen(FadeScreenType.In, fadeTime);
                    logoScene = LogoScene.FadeIn;
                    break;
                case LogoScene.FadeIn:
                    if (!ScreenManager.IsFading)
                    {
                        logoScene = LogoScene.Show;
                    }
                    break;
                case LogoScene.Show:
                    showElapseTime += gameTime.ElapsedGameTime;
                    if (showElapseTime >= showTime)
                    {
                        ScreenManager.StartFadeScreen(FadeScreenType.Out, fadeTime);
                        logoScene = LogoScene.FadeOut;
                    }
                    break;
                case LogoScene.FadeOut:
                    // フェードアウトが終わったらタイトル画面へ
                    if (!ScreenManager.IsFading)
                    {
                        // The title and mode select share the menu music, which starts here.
                        GameSound.PlayBgm(GameSound.Bgm.Menu);

                        TransitionScreen.SetNextScreens(ScreenManager,
                                                        new BackGroundScreenB(),
                                                        new FallingScreen()
                                                        );
                        BackGroundScreenB.BootScreen = BackGroundScreenB.Screen.Title;
                    }
                    break;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// 描画する
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The screen is not cleared, so the logo is drawn over the background screen added
            // with it.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            spriteBatch.Draw(logoImage, logoRect, Color.White);

            spriteBatch.End();

            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);

            base.Draw(gameTime);
        }
    }
}
