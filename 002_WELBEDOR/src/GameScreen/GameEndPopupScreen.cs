/*
 * Shows a message over a dimmed screen for a fixed time and then exits by itself. LoadContent
 * starts the timer at zero. Update adds each frame's elapsed time and calls ExitScreen once the
 * total passes showTime. Draw paints a stretched backdrop with a translucent tint, then draws one
 * band of the message image centered on a fixed point.
 */
namespace WELBEDOR.GameScreen
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using WELBEDOR.GameBase;
    using WELBEDOR.GameUtility;

    /// <summary>
    /// ゲーム終了ポップアップの表示を行う画面クラスです。
    /// </summary>
    class GameEndPopupScreen : BaseScreen
    {
        /// <summary>
        /// 表示コンテンツの参照
        /// </summary>
        ContentManager content;

        /// <summary>
        /// 背景画像
        /// </summary>
        Texture2D backgroundImage;

        /// <summary>
        /// メッセージ画像
        /// </summary>
        Texture2D messageImage;

        /// <summary>
        /// 背景画像の描画位置
        /// </summary>
        Rectangle backgroundDrawRect;

        /// <summary>
        /// メッセージ画像の原点
        /// </summary>
        Vector2 origin;

        /// <summary>
        /// 経過時間
        /// </summary>
        TimeSpan showElapseTime;

        /// <summary>
        /// 元画像のサイズ
        /// </summary>
        readonly Rectangle sourceRect = new Rectangle(0, (512 / 8) * 1, 512, 512 / 8);

        /// <summary>
        /// メッセージの表示位置
        /// </summary>
        readonly Vector2 position = new Vector2(640, 300);

        /// <summary>
        /// 背景の表示色
        /// </summary>
        readonly Color backgroundColor = new Color((byte)255, (byte)255, (byte)255, (byte)100);

        /// <summary>
        /// ポップアップ表示を終了するまでの時間
        /// </summary>
        readonly TimeSpan showTime = TimeSpan.FromSeconds(2.0);

        public GameEndPopupScreen()
            : base()
        {
        }

        public override void LoadContent()
        {
            content = new ContentManager(ScreenManager.Game.Services, "Content");
            // The backdrop comes from the game's shared content manager, so content.Unload in
            // UnloadContent does not release it; only the message image belongs to this screen's
            // manager.
            backgroundImage = ScreenManager.Game.Content.Load<Texture2D>("Game2DTexture\\BlackPixel");
            messageImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\DisconnectMessage", content));

            // sourceRect is the band at y = 64 with size 512 x 64, so the origin is (256, 32) and
            // the band is centered on position (640, 300).
            origin = new Vector2(sourceRect.Width / 2f, sourceRect.Height / 2f);
            backgroundDrawRect = new Rectangle(0, 0, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height);
            // Reset here so that loading the screen again restarts the full display time.
            showElapseTime = TimeSpan.Zero;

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

        public override void Update(GameTime gameTime)
        {
            showElapseTime += gameTime.ElapsedGameTime;
            // The comparison is strict, so ExitScreen is called on the first update whose running
            // total exceeds two seconds, about 120 updates at 60 per second.
            if (showElapseTime > showTime)
            {
                ExitScreen();
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = ScreenManager.SpriteBatch;
            sb.Begin();

            sb.Draw(backgroundImage, backgroundDrawRect, backgroundColor);
            // Drawn after the backdrop so it sits on top; the layer depth of 1 has no effect under
            // the default Begin sort mode.
            sb.Draw(messageImage, position, sourceRect, Color.White, 0, origin, 1, SpriteEffects.None, 1);

            sb.End();

            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);

            base.Draw(gameTime);
        }
    }
}
