/*
 * Keeps an ordered list of BaseScreen objects and runs them as one DrawableGameComponent. Each
 * frame Update walks the screens from the last added to the first, gives input only to the topmost
 * one while the game window is active, and then advances a full-screen fade. Draw paints the
 * screens from first to last, skipping hidden ones, and lays the fade overlay on top. A sign-out
 * reported by the SignedOutMonitor pre-empts the whole update. Screens added before Initialize get
 * their content in LoadContent, while screens added or removed later load or unload at once,
 * guided by isInitialized.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Audio;
using WELBEDOR.GameBase;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameUtility;

using Microsoft.Xna.Framework.GamerServices;




namespace WELBEDOR.GameManager
{
    /// <summary>
    /// スクリーン管理クラス
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {

        #region 変数宣言

        /// <summary>フェードをかける時間</summary>
        const int fadeKeepFrameCount = 3;

        /// <summary>
        /// 各画面格納用リスト
        /// </summary>
        List<BaseScreen> screens;
        /// <summary>
        /// 更新で使用するリスト
        /// </summary>
        List<BaseScreen> updateScreens;

        /// <summary>2D画像管理用</summary>
        SpriteBatch spriteBatch;

        /// <summary>デバックで使用するフォント</summary>
        SpriteFont debugFont;

        /// <summary>
        /// Set only after base.Initialize, which in XNA's DrawableGameComponent runs LoadContent,
        /// so screens already in the list are loaded there; AddScreen and RemoveScreen load or
        /// unload content themselves only once this is true, so no screen is loaded twice.
        /// </summary>
        bool isInitialized;

        /// <summary>フェード用テクスチャー</summary>
        Texture2D fadeTexture;
        /// <summary>フェードの状態</summary>
        FadeState fadeState;
        /// <summary>フェードかける種類</summary>
        FadeScreenType fadeScreenType;
        /// <summary>デフォルトフェード色</summary>
        readonly Color DefaultFadeColor = Color.Black;
        /// <summary>フェード色格納用</summary>
        Color currentFadeColor;
        /// <summary>フェードのアルファ値保持</summary>
        float fadeAlphaValue;
        /// <summary>フェードかける合計時間</summary>
        float fadeDuration;
        /// <summary>フェードかけた時間格納用</summary>
        float fadeElapsed;

        /// <summary>サインアウト時の処理保持変数</summary>
        SignedOutMonitor signedOutMonitor;

        /// <summary>招待状態保持用</summary>
        InviteMonitor inviteMonitor;


        #endregion

        #region 画面状態フラグ

        /// <summary> 最初の起動であるかを取得/設定 </summary>
        public bool IsNotFirstBoot
        {
            get;
            set;
        }

        #endregion


        #region プロパティ

        /// <summary> spriteBatchの取得プロパティ </summary>
        public SpriteBatch SpriteBatch { get { return spriteBatch; } }

        /// <summary> デバック用フォント情報の取得プロパティ </summary>
        public SpriteFont DebugFont { get { return debugFont; } }

        /// <summary> フェード中か </summary>
        public bool IsFading
        {
            get
            {
                // Only the Run state counts; once a fade-out reaches full opacity the state
                // becomes Keep, and this returns false even though the overlay still covers the
                // screen.
                if (fadeState == FadeState.Run) { return true; }
                return false;
            }
        }

        /// <summary>
        /// 画面数を取得 
        /// </summary>
        public int ScreensCount
        {
            get { return screens.Count; }
        }

        #endregion


        /// <summary> 状態 </summary>
        private enum FadeState
        {
            /// <summary> フェードしてない </summary>
            Stop,
            /// <summary> フェード中 </summary>
            Run,
            /// <summary> フェード保持中 </summary>
            Keep
        }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="game"></param>
        /// <param name="initialScreens"></param>
        public ScreenManager(Game game, params BaseScreen[] initialScreens)
            : base(game)
        {
            // 最初は空の状態から
            screens = new List<BaseScreen>();
            // Working copy, filled from screens at the start of every Update and emptied as the
            // screens are updated.
            updateScreens = new List<BaseScreen>();

            // 引数で渡された画面をリストに格納
            foreach (BaseScreen screen in initialScreens)
            {
                // isInitialized is still false here, so these screens get their content later from
                // LoadContent.
                AddScreen(screen);
            }

        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;

            // Both monitors get a reference to this manager and are registered as separate game
            // components; Update reads signedOutMonitor every frame, so Initialize must have run
            // first.
            signedOutMonitor = new SignedOutMonitor(Game, this);
            inviteMonitor = new InviteMonitor(Game, this);

            ComponentHelper.Add(Game, signedOutMonitor, ComponentHelper.UpdateOrder.Game);
            ComponentHelper.Add(Game, inviteMonitor, ComponentHelper.UpdateOrder.Game);
        }

        /// <summary>
        /// スプライトバッチ作成
        /// 画像、フォントロード
        /// </summary>
        protected override void LoadContent()
        {
            // spritBatchを作成
            spriteBatch = new SpriteBatch(GraphicsDevice);

            //ロード用コンテンツ
            ContentManager content = Game.Content;

            // フェード画像ロード
            fadeTexture = content.Load<Texture2D>("Game2DTexture\\fadeTexture");

            // デバック用フォント情報ロード
            debugFont = content.Load<SpriteFont>("DebugAsset\\DebugFont");

            // 各画面にコンテンツのロード
            foreach (BaseScreen screen in screens)
            {
                screen.LoadContent();
            }

        }

        /// <summary>
        /// プログラム終了後各画面のコンテンツを破棄
        /// </summary>
        protected override void UnloadContent()
        {
            foreach (BaseScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }


        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // サインアウトチェックを行う
            if (signedOutMonitor.IsSignedOut == true)
            {
                // After a sign-out no screen is updated this frame: the fade is cleared so no
                // overlay lingers, and the monitor takes the game back to the title screen.
                ResetFadeScreen();
                signedOutMonitor.ReturnTitleScreen();
                return;
            }

            // Copying the list lets screens add or remove screens inside their own Update without
            // disturbing this loop; RemoveScreen also drops a removed screen from this copy, so it
            // is not updated later in the same frame.
            updateScreens.Clear();

            // 管理してる画面を格納
            foreach (BaseScreen screen in screens)
            {
                updateScreens.Add(screen);
            }

            bool otherScreenHasFocus = false;

            BaseScreen updateScreen;

            // 各画面の処理
            while (updateScreens.Count > 0)
            {
                // Screens are taken from the end of the list, so the most recently added one is
                // updated first; for a list Title, Menu, Popup the order is Popup, Menu, Title.
                updateScreen = updateScreens[updateScreens.Count - 1];

                updateScreens.RemoveAt(updateScreens.Count - 1);

                // Every screen gets Update, but only the first one taken, the topmost, gets
                // UpdateInput, and only while the game window is active; when the window is
                // inactive no screen reads input that frame.
                updateScreen.Update(gameTime);

                //otherScreenHasFocus変数の値による処理
                //ゲームがアクティブ状態かつotherSceenHasFocus変数の値はfalse時処理
                if (!otherScreenHasFocus && Game.IsActive)
                {
                    //先頭の画面から入力を受付 上書きされないようにotherScreenHasFocusの値はtrue
                    updateScreen.UpdateInput(gameTime);
                    otherScreenHasFocus = true;
                }
            }

            // The fade advances after all screens, so a fade started by a screen this frame
            // already counts this frame's elapsed time.
            ParentUpdate(gameTime);

        }

        /// <summary>
        /// ScreenManagerの更新処理
        /// </summary>
        /// <param name="gameTime"></param>
        private void ParentUpdate(GameTime gameTime)
        {
            if (fadeScreenType != FadeScreenType.None)
            {
                UpdateFadeScreen(gameTime);
            }
        }

        /// <summary>
        /// フェード処理
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateFadeScreen(GameTime gameTime)
        {
            // Elapsed time accumulates in milliseconds and is clamped to fadeDuration below, so
            // the ratio never goes past 1.
            fadeElapsed += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // In Keep the overlay stays at full alpha and only the clock advances; nothing in this
            // method ends Keep, so it lasts until ResetFadeScreen or a new StartFadeScreen.
            if (fadeState == FadeState.Keep)
            {
                if (fadeElapsed > fadeDuration)
                {
                    fadeElapsed = fadeDuration;
                }
                return;
            }
            if (fadeElapsed > fadeDuration)
            {
                fadeElapsed = fadeDuration;
            }

            // A duration of zero counts as a fade that has already finished.
            float fadeRatio = fadeDuration > 0 ? fadeElapsed / fadeDuration : 1.0f;

            // フェードの状態で処理
            switch (fadeScreenType)
            {
                //フェードイン状態
                case FadeScreenType.In:

                    //アルファ値計算
                    fadeAlphaValue = 1.0f - fadeRatio;

                    // With a 500 ms fade-in, 250 ms in gives ratio 0.5 and alpha 0.5; at 500 ms
                    // alpha reaches 0 and ResetFadeScreen sets the type to None, so the overlay is
                    // neither updated nor drawn again.
                    if (fadeAlphaValue <= 0.0f)
                    {
                        //アルファ値が0以下ならフェードを停止
                        ResetFadeScreen();
                    }
                    break;

                //フェードアウト状態
                case FadeScreenType.Out:

                    //アルファ値計算
                    fadeAlphaValue = fadeRatio;

                    // A fade-out does not stop on its own: at full alpha it switches to Keep, and
                    // the overlay stays drawn at alpha 1.
                    if (fadeAlphaValue >= 1.0f)
                    {
                        //アルファ値が1以上なら
                        fadeState = FadeState.Keep;

                        // The duration becomes three target frames, e.g. 3 × 16.67 ms ≈ 50 ms at
                        // 60 frames per second; in Keep this value only bounds the clamp of
                        // fadeElapsed.
                        fadeDuration = fadeKeepFrameCount * (float)Game.TargetElapsedTime.TotalMilliseconds;

                    }

                    break;

            }
        }

        #region 描画

        /// <summary>
        /// 描画処理
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // 各画面ごと処理
            foreach (BaseScreen screen in screens)
            {
                // 画面が隠れてる状態では描画処理を行わない
                if (screen.ScreenState == BaseScreen.State.Hidden) continue;

                // 各画面の描画処理実行
                screen.Draw(gameTime);
            }

            // Screens draw from first to last, so later screens paint over earlier ones, and the
            // fade overlay comes after all of them.
            ParentDraw(gameTime);
        }


        /// <summary>
        /// ScreenManagerの描画処理
        /// </summary>
        /// <param name="gameTime"></param>
        private void ParentDraw(GameTime gameTime)
        {
            if (fadeScreenType != FadeScreenType.None)
            {
                // The fade texture is stretched over the whole viewport and tinted with
                // currentFadeColor at fadeAlphaValue, inside its own Begin/End pair followed by
                // SpriteBatchHelper.Restore.
                DrawFadeScreen(gameTime);
            }
        }

        /// <summary>
        /// フェード時の描画処理
        /// </summary>
        /// <param name="gameTime"></param>
        private void DrawFadeScreen(GameTime gameTime)
        {
            //ビューポートの幅高さを取得
            Viewport viewport = GraphicsDevice.Viewport;

            //描画開始
            spriteBatch.Begin();

            //フェードの黒テクスチャー描画 アルファ値あり
            spriteBatch.Draw(fadeTexture, new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color(currentFadeColor, fadeAlphaValue));

            //描画終了
            spriteBatch.End();

            //spriteBatchの後始末
            SpriteBatchHelper.Restore(GraphicsDevice);
        }

        #endregion


        #region スクリーン管理操作系

        /// <summary>
        /// 画面の追加
        /// </summary>
        /// <param name="screen"></param>
        public void AddScreen(BaseScreen screen)
        {
            // The back-reference is set before LoadContent runs, both for screens added before
            // Initialize and for those added after it.
            screen.ScreenManager = this;

            // 初期化後の場合はコンテンツをロードする必要がある為LoadContent
            if (isInitialized) { screen.LoadContent(); }

            screens.Add(screen);
        }

        /// <summary>
        /// 画面を削りたいときに削除処理
        /// </summary>
        /// <param name="screen"></param>
        public void RemoveScreen(BaseScreen screen)
        {
            // 初期化終わっているならUnloadContent
            if (isInitialized) { screen.UnloadContent(); }

            // List.Remove does nothing for a screen that is not in the list, though UnloadContent
            // above has already been called on it.
            screens.Remove(screen);

            // 更新予定の画面リストから除外
            updateScreens.Remove(screen);
        }

        /// <summary>
        /// 今持っているスクリーン情報の取得
        /// </summary>
        /// <returns></returns>
        public BaseScreen[] GetScreens()
        {
            // Returns a copy, so callers may add or remove screens while iterating the result.
            return screens.ToArray();
        }

        #endregion


        #region フェード操作系

        /// <summary>
        /// デフォルトカラーでフェード開始作業開始
        /// </summary>
        /// <param name="type"></param>
        /// <param name="milliSeconds"></param>
        public void StartFadeScreen(FadeScreenType type, int milliSeconds)
        {
            StartFadeScreen(type, milliSeconds, DefaultFadeColor);
        }

        /// <summary>
        /// フェードに必要な情報などを格納してフェード開始作業を開始
        /// </summary>
        /// <param name="type">フェードの状態</param>
        /// <param name="milliSeconds">フェードかける時間</param>
        /// <param name="color">フェード色</param>
        public void StartFadeScreen(FadeScreenType type, int milliSeconds, Color color)
        {
            // Resetting first discards any running or held fade, including its elapsed time, so a
            // new fade always starts from zero.
            ResetFadeScreen();

            fadeState = FadeState.Run;
            fadeScreenType = type;
            // A value of 0 makes the next update treat the fade as finished: a fade-in resets at
            // once and a fade-out goes straight to Keep.
            fadeDuration = milliSeconds;
            currentFadeColor = color;

            // フェードインかフェードアウトを判定して作業を開始
            switch (fadeScreenType)
            {
                // フェードインの場合
                case FadeScreenType.In:
                    // A fade-in starts fully covered and clears; a fade-out starts clear and
                    // covers.
                    fadeAlphaValue = 1;
                    break;

                // フェードアウトの場合
                case FadeScreenType.Out:
                    fadeAlphaValue = 0;
                    break;
            }

        }

        /// <summary>
        /// フェードを止める処理
        /// </summary>
        public void ResetFadeScreen()
        {
            fadeState = FadeState.Stop;
            // Type None stops both ParentUpdate and ParentDraw from touching the fade.
            fadeScreenType = FadeScreenType.None;
            fadeDuration = 0;
            fadeElapsed = 0;
            fadeAlphaValue = 0;
            currentFadeColor = DefaultFadeColor;
        }

        #endregion

    }
}
