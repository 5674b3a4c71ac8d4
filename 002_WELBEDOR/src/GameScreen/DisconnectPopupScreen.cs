namespace WELBEDOR.GameScreen
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using WELBEDOR.GameBase;
    using WELBEDOR.GameUtility;

    /// <summary>
    /// 切断したプレイヤーを知らせるポップアップの表示を行う画面クラスです。
    /// 一定時間表示した後、自分で閉じます。
    /// </summary>
    class DisconnectPopupScreen : BaseScreen
    {
        /// <summary>
        /// メッセージ画像の1行の高さ（512x512の画像を8行に分けている）
        /// </summary>
        const int messageLineHeight = 512 / 8;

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
        /// ゲーマータグのフォント
        /// </summary>
        SpriteFont gamerTagFont;

        /// <summary>
        /// 背景画像の描画位置
        /// </summary>
        Rectangle backgroundDrawRect;

        /// <summary>
        /// メッセージ画像の原点
        /// </summary>
        Vector2 origin;

        /// <summary>
        /// ゲーマータグの原点
        /// </summary>
        Vector2 gamerTagOrigin;

        /// <summary>
        /// 残り人数の原点
        /// </summary>
        Vector2 playersLeftOrigin;

        /// <summary>
        /// 経過時間
        /// </summary>
        TimeSpan showElapseTime;

        /// <summary>
        /// 切断したプレイヤーのゲーマータグ
        /// </summary>
        readonly string gamerTag;

        /// <summary>
        /// 残っているプレイヤーの人数（表示用の文字列）
        /// </summary>
        readonly string playersLeftString;

        /// <summary>
        /// ターンをやり直すか
        /// </summary>
        readonly bool isReset;

        /// <summary>
        /// The message texture is the one GameEndPopupScreen uses, one 64-pixel line per message:
        /// line 0 "has disconnected", line 1 the game end (GameEndPopupScreen), line 2 the
        /// "players left" label, line 3 "the turn starts again", line 4 "play goes on after this
        /// turn".
        /// </summary>
        readonly Rectangle disconnectSourceRect = new Rectangle(0, messageLineHeight * 0, 512, messageLineHeight);
        readonly Rectangle playersLeftSourceRect = new Rectangle(0, messageLineHeight * 2, 512, messageLineHeight);
        readonly Rectangle resetSourceRect = new Rectangle(0, messageLineHeight * 3, 512, messageLineHeight);
        readonly Rectangle continueSourceRect = new Rectangle(0, messageLineHeight * 4, 512, messageLineHeight);

        /// <summary>
        /// 各表示位置
        /// </summary>
        readonly Vector2 gamerTagPosition = new Vector2(640, 240);
        readonly Vector2 disconnectPosition = new Vector2(640, 300);
        readonly Vector2 playersLeftPosition = new Vector2(640, 364);
        readonly Vector2 playersLeftNumberPosition = new Vector2(640 + 160, 364);
        readonly Vector2 turnMessagePosition = new Vector2(640, 428);

        /// <summary>
        /// 背景の表示色
        /// </summary>
        readonly Color backgroundColor = new Color((byte)255, (byte)255, (byte)255, (byte)100);

        /// <summary>
        /// ポップアップ表示を終了するまでの時間
        /// </summary>
        readonly TimeSpan showTime = TimeSpan.FromSeconds(2.0);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="gamerTag">切断したプレイヤーのゲーマータグ</param>
        /// <param name="playersLeft">残っているプレイヤーの人数</param>
        /// <param name="isReset">ターンをやり直すか</param>
        public DisconnectPopupScreen(string gamerTag, int playersLeft, bool isReset)
            : base()
        {
            this.gamerTag = gamerTag;
            this.playersLeftString = playersLeft.ToString();
            this.isReset = isReset;
        }

        public override void LoadContent()
        {
            // Same split as GameEndPopupScreen: the localized message is released with this
            // screen, the shared black pixel stays in the game's content.
            content = new ContentManager(ScreenManager.Game.Services, "Content");
            backgroundImage = ScreenManager.Game.Content.Load<Texture2D>("Game2DTexture\\BlackPixel");
            messageImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\DisconnectMessage", content));
            gamerTagFont = content.Load<SpriteFont>("GameFont\\GamerTagFont");

            // 画像と文字列はそれぞれの中心を表示位置に合わせる
            origin = new Vector2(disconnectSourceRect.Width / 2f, disconnectSourceRect.Height / 2f);
            gamerTagOrigin = gamerTagFont.MeasureString(gamerTag) / 2f;
            playersLeftOrigin = gamerTagFont.MeasureString(playersLeftString) / 2f;
            backgroundDrawRect = new Rectangle(0, 0, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height);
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
            // The game system waits until it is the only screen left, so the popup closes itself.
            showElapseTime += gameTime.ElapsedGameTime;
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

            // 背景を半透明の黒で暗くする
            sb.Draw(backgroundImage, backgroundDrawRect, backgroundColor);

            // 「○○が切断しました」
            sb.DrawString(gamerTagFont, gamerTag, gamerTagPosition, Color.White, 0f, gamerTagOrigin, 1.0f, SpriteEffects.None, 1f);
            sb.Draw(messageImage, disconnectPosition, disconnectSourceRect, Color.White, 0, origin, 1, SpriteEffects.None, 1);

            // 残りの人数
            sb.Draw(messageImage, playersLeftPosition, playersLeftSourceRect, Color.White, 0, origin, 1, SpriteEffects.None, 1);
            sb.DrawString(gamerTagFont, playersLeftString, playersLeftNumberPosition, Color.White, 0f, playersLeftOrigin, 1.0f, SpriteEffects.None, 1f);

            // ターンをやり直すか、このターンの後に続けるか
            if (isReset)
            {
                sb.Draw(messageImage, turnMessagePosition, resetSourceRect, Color.White, 0, origin, 1, SpriteEffects.None, 1);
            }
            else
            {
                sb.Draw(messageImage, turnMessagePosition, continueSourceRect, Color.White, 0, origin, 1, SpriteEffects.None, 1);
            }

            sb.End();

            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);

            base.Draw(gameTime);
        }
    }
}
