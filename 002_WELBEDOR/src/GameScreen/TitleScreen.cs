using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;
using WELBEDOR.GameBase;

namespace WELBEDOR.GameScreen
{
    /// <summary>
    /// タイトル画面
    /// </summary>
    internal class TitleScreen : BaseScreen
    {
        #region Fields
        
        /// <summary>
        /// Stages of the title flow: Idle waits for a confirmed sign-in, Load reads the profile or
        /// handles its prompts, and Transition starts the fade-out once.
        /// </summary>
        private enum TitleScene
        {
            /// <summary> アイドル </summary>
            Idle,
            /// <summary> ロード </summary>
            Load,
            /// <summary> 遷移 </summary>
            Transition
        }


        /// <summary>
        /// Alpha bounds on the 0–255 scale of Color.A, so SetAlpha can cast the float straight to a
        /// byte.
        /// </summary>
        private const float maxAlpha = 255.0f;
        private const float minAlpha = 0.0f;

        /// <summary>
        /// Screen positions of each image's centre, since each is drawn around an origin at half
        /// its size.
        /// </summary>
        private readonly Vector2 titlePos = new Vector2(640, 300);
        private readonly Vector2 messagePos = new Vector2(640, 500);
        private readonly Vector2 copyrightPos = new Vector2(640, 670);

        /// <summary>
        /// Time for one full swing of the message from opaque to clear, or back; SetTime derives it
        /// from the game's frame time.
        /// </summary>
        private TimeSpan messageFadeTime; // フェード速度

        private ContentManager content;

        private Texture2D titleImage; // タイトル画像
        private Texture2D messageImage; // メッセージ画像
        private Texture2D copyrightImage;

        /// <summary>
        /// Reads the player's saved profile; during the Load stage Update polls its state methods
        /// every frame.
        /// </summary>
        private LoadProfile loadProfile;

        private Color titleColor; // タイトル色
        private float titleAlpha; // タイトル透明値
        private Vector2 titleOrigin; // タイトル原点

        private Color messageColor; // メッセージ色
        private float messageAlpha; // メッセージ透明値
        private Vector2 messageOrigin; // メッセージ原点
        private Vector2 copyrightOrigin; // 著作権原点


        /// <summary>
        /// Direction of the message pulse: true while alpha rises toward maxAlpha, false while it
        /// falls toward minAlpha.
        /// </summary>
        private bool isFadeInMessage; // メッセージのフェードイン
        /// <summary>
        /// Set once the Transition stage has started the fade-out; when that fade ends, Update
        /// leaves the screen or follows an invite.
        /// </summary>
        private bool isExitScreen; // 画面切替フラグ
        /// <summary>
        /// Raised by UpdateInput on a start press and cleared whenever the player must press start
        /// again, as after a missing sign-in, a read error or unconnected storage.
        /// </summary>
        private bool isDecide; // 決定段階フラグ
        /// <summary>
        /// Guards BeginLoad so the profile load and its popup start only once per attempt.
        /// </summary>
        private bool isBeginLoad; // ロードが始まったか
        /// <summary>
        /// Set by the storage prompt callback when the player dismisses the box or picks its second
        /// button.
        /// </summary>
        private bool isNotConnect; // デバイスを接続しなかった
        /// <summary>
        /// Set by the storage prompt callback when the player picks the first button, to play on
        /// without saving.
        /// </summary>
        private bool isNotLoadGameStart; // ロードせずに開始

        /// <summary>
        /// Minimum time the load runs before Update calls EndLoad; after that EndLoad is called on
        /// every frame while the Load stage waits for a result.
        /// </summary>
        private readonly TimeSpan loadWaitTime = TimeSpan.FromMilliseconds(2000);
        private TimeSpan loadElapseTime;

        TitleScene titleScene;

        #endregion

        public TitleScreen()
        {
            GameInput.ResetGameStart();
        }

        private LoadPopupScreen loadPopupScreen;

        /// <summary>
        /// 保存せずに開始したか
        /// </summary>
        public bool IsNotLoadGameStart
        {
            get { return isNotLoadGameStart; }
        }

        /// <summary>
        /// コンテンツを読み込む
        /// </summary>
        public override void LoadContent()
        {
            // A screen-local ContentManager lets UnloadContent release just these textures without
            // touching assets owned by other screens.
            content = new ContentManager(
                ScreenManager.Game.Services,
                "Content");
            titleImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\TitleImage", content));
            messageImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\TitleMessageImage", content));
            copyrightImage = content.Load<Texture2D>("Game2DTexture\\copyright");

            loadPopupScreen = new LoadPopupScreen();

            // Must follow the texture loads, because Initialize reads their sizes for the origins.
            Initialize();

            base.LoadContent();
        }


        /// <summary>
        /// 時間を設定
        /// </summary>
        private void SetTime()
        {
            // The fade lasts 60 frames of the target frame time; at a target of 1/60 s that is
            // about 16.67 ms × 60 ≈ 1000 ms.
            TimeSpan targetElapseTime = ScreenManager.Game.TargetElapsedTime;

            // ボタンフェードのミリ秒を設定
            messageFadeTime = TimeSpan.FromMilliseconds(targetElapseTime.TotalMilliseconds * 60);
        }


        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize()
        {
            // 原点の設定
            titleOrigin.X = titleImage.Width / 2;
            // Integer division halves each size, so an odd width such as 301 gives an origin of
            // 150 and the image is centred to within a pixel.
            titleOrigin.Y = titleImage.Height / 2;
            messageOrigin.X = messageImage.Width / 2;
            messageOrigin.Y = messageImage.Height / 2;
            copyrightOrigin.X = copyrightImage.Width / 2;
            copyrightOrigin.Y = copyrightImage.Height / 2;

            // 色
            titleColor = Color.White;
            // Both start fully opaque; titleAlpha never changes afterwards, so the title stays
            // solid and only the message pulses.
            titleAlpha = maxAlpha;
            messageColor = Color.White;
            messageAlpha = maxAlpha;

            // Copies the starting alphas into the colours so the first Draw already uses them.
            SetAlpha();

            // 時間を設定
            SetTime();

            // メニューのフェードインで初期化
            titleScene = TitleScene.Idle;
            // messageAlpha already sits at maxAlpha, so the first FadeMessage call clamps it and
            // flips the direction, and the pulse begins by dimming.
            isFadeInMessage = true;
            isExitScreen = false;
            isBeginLoad = false;
            isDecide = false;
            isNotConnect = false;
            // A new LoadProfile is made on every Initialize, so no load state carries over from an
            // earlier visit.
            loadProfile = new LoadProfile();
            loadProfile.LoadContent(ScreenManager);

            // Return visits fade in from white and the first boot fades in from black; the flag is
            // read here before it is set below, and that order decides the colour.
            if (ScreenManager.IsNotFirstBoot)
            {
                ScreenManager.StartFadeScreen(FadeScreenType.In, TransitionScreen.DefaultFadeTime, Color.White);
            }
            else
            {
                ScreenManager.StartFadeScreen(FadeScreenType.In, TransitionScreen.DefaultFadeTime, Color.Black);
            }

            ScreenManager.IsNotFirstBoot = true;
        }


        /// <summary>
        /// 破棄する
        /// </summary>
        public override void UnloadContent()
        {
            // The null check and reset make a second UnloadContent call do nothing.
            if (content != null)
            {
                content.Unload();
                content.Dispose();
                content = null;
            }

            base.UnloadContent();
        }


        /// <summary>
        /// メッセージのフェードの処理
        /// </summary>
        private void FadeMessage(GameTime gameTime)
        {
            if (isFadeInMessage)
            {
                // The rate is maxAlpha per messageFadeTime, applied per elapsed millisecond: with
                // a 1000 ms fade it is 0.255 per ms, so a 16.67 ms frame moves alpha by about
                // 4.25.
                float rate = maxAlpha / (float)messageFadeTime.TotalMilliseconds;

                messageAlpha += rate * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                // Clamping at each bound and reversing keeps alpha inside 0–255 for the byte cast
                // in SetAlpha.
                if (messageAlpha >= maxAlpha)
                {
                    messageAlpha = maxAlpha;
                    isFadeInMessage = false;
                }
            }
            else
            {
                float rate = maxAlpha / (float)messageFadeTime.TotalMilliseconds;

                messageAlpha -= rate * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (messageAlpha <= minAlpha)
                {
                    messageAlpha = minAlpha;
                    isFadeInMessage = true;
                }
            }
        }


        /// <summary>
        /// 透明値を設定する
        /// </summary>
        private void SetAlpha()
        {
            // The byte cast drops the fraction, so an alpha of 127.9 becomes 127.
            titleColor.A = (byte)titleAlpha;
            messageColor.A = (byte)messageAlpha;
        }

        /// <summary>
        /// ストレージデバイス選択時のイベント処理。
        /// </summary>
        private void NoSelectStorageEventHandler(IAsyncResult result)
        {
            int? choseMessageBoxButton;

            // The returned index follows the button arrays: 0 is the first button (Yes), 1 the
            // second (No), and null means the box closed without a choice.
            choseMessageBoxButton = Guide.EndShowMessageBox(result);

            // Dismissing the box or choosing No sends the player back to press start again;
            // choosing Yes starts without saving. This callback runs when the Guide finishes, so
            // the Load stage of Update reads these flags on a later frame.
            if (choseMessageBoxButton == null || choseMessageBoxButton == 1)
            {
                isNotConnect = true;
            }
            else if (choseMessageBoxButton == 0)
            {
                isNotLoadGameStart = true;
            }
        }


        /// <summary>
        /// 更新処理
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // The message pulse advances every frame, even while a screen fade runs.
            FadeMessage(gameTime);

            // Colours and the exit check update only when no screen fade is running, so the exit
            // waits for the fade-out started in Transition to finish.
            if (!ScreenManager.IsFading)
            {
                SetAlpha();

                if (isExitScreen)
                {
                    // A pending invite goes to the online session screens instead of simply
                    // exiting this screen.
                    if (WELBEDOR.GameUtility.InviteMonitor.IsInvite)
                    {
                        GameRule.CurrentGameMode = GameRule.GameMode.Online;

                        TransitionScreen.SetNextScreens(ScreenManager, new BackGroundScreenA(), new FallingScreen(), new InviteJoinSessionScreen());
                    }
                    else
                    {
                        ExitScreen();
                    }
                }
            }

            switch (titleScene)
            {
                case TitleScene.Idle:
                    // Moves on only once the player is signed in; the sign-in guide opened by
                    // UpdateInput keeps Guide.IsVisible true until it closes.
                    if (isDecide && NetworkHelper.IsSignedIn(WELBEDOR.GameUtility.GameInput.GamePlayerIndex))
                    {
                        titleScene = TitleScene.Load;
                    }
                    // プロフィールが選択されていない場合の処理。
                    if (!Guide.IsVisible)
                    {
                        // Reached after the sign-in guide closes with no profile signed in: an
                        // alert is shown, and isDecide is cleared so the next start press tries
                        // again.
                        if (isDecide && !NetworkHelper.IsSignedIn(WELBEDOR.GameUtility.GameInput.GamePlayerIndex))
                        {
                            if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
                            {
                                Guide.BeginShowMessageBox(WELBEDOR.GameUtility.GameInput.GamePlayerIndex,
                                    "プロフィールが選択されていません。",
                                    "サインインが完了しないとゲームを続けることが出来ません。",
                                    noSignInButtonsJa,
                                    0,
                                    MessageBoxIcon.Alert,
                                    null, null);
                            }
                            else
                            {
                                Guide.BeginShowMessageBox(WELBEDOR.GameUtility.GameInput.GamePlayerIndex,
                                    "GamerProfile has not been selected.",
                                    "Please Sign-In. Otherwise, it is impossible to keep playing the game.",
                                    noSignInButtonsEn,
                                    0,
                                    MessageBoxIcon.Alert,
                                    null, null);
                            }
                            isDecide = false;
                        }
                    }
                    break;
                case TitleScene.Load:
                    // Each block here waits while the Guide is visible, so a new message box only
                    // opens when none is showing.
                    if (!Guide.IsVisible)
                    {
                        if (!isBeginLoad && isDecide)
                        {
                            // Trial mode skips the profile load and goes straight to the tutorial.
                            if (!Guide.IsTrialMode)
                            {
                                // The load and its popup start once; isBeginLoad blocks repeats
                                // until an error or an unconnected device resets it.
                                loadProfile.BeginLoad();
                                ScreenManager.AddScreen(loadPopupScreen);
                                isBeginLoad = true;
                            }
                            else
                            {
                                GameRule.CurrentGameMode = GameRule.GameMode.Tutorial;
                                titleScene = TitleScene.Transition;
                            }
                        }
                    }
                    if (!Guide.IsVisible)
                    {
                        // 保存機器が選択されていない場合の処理。
                        if (loadProfile.IsNoSelectDevice())
                        {
                            // Default button index 1 focuses the second button, so a quick confirm
                            // declines playing without saving; the answer arrives in
                            // NoSelectStorageEventHandler.
                            if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
                            {
                                Guide.BeginShowMessageBox(WELBEDOR.GameUtility.GameInput.GamePlayerIndex,
                                    "保存先が選択されていません！",
                                    "保存せずにこのままゲームを開始しますか？",
                                    noSelectStorageButtonsJa,
                                    1,
                                    MessageBoxIcon.Warning,
                                    new AsyncCallback(NoSelectStorageEventHandler), null);
                            }
                            else
                            {
                                Guide.BeginShowMessageBox(WELBEDOR.GameUtility.GameInput.GamePlayerIndex,
                                    "Storage has not been selected. ",
                                    "Do you continue without saving?",
                                    noSelectStorageButtonsEn,
                                    1,
                                    MessageBoxIcon.Warning,
                                    new AsyncCallback(NoSelectStorageEventHandler), null);
                            }
                        }
                    }
                    
                    if (!Guide.IsVisible)
                    {
                        // Time is counted only while a load is running; once loadWaitTime has
                        // passed, EndLoad is called on each frame until one of the checks below
                        // moves the flow on.
                        if (isBeginLoad)
                        {
                            loadElapseTime += gameTime.ElapsedGameTime;
                            if (loadElapseTime > loadWaitTime)
                            {
                                loadProfile.EndLoad();
                            }
                        }
                        // Results are checked in this order: a loaded profile selects Online mode
                        // and a missing save file selects Tutorial mode; both close the popup and
                        // move to Transition.
                        if (loadProfile.IsSuccess())
                        {
                            GameRule.CurrentGameMode = GameRule.GameMode.Online;
                            ScreenManager.RemoveScreen(loadPopupScreen);
                            titleScene = TitleScene.Transition;
                        }
                        else if (loadProfile.IsNotFile())
                        {
                            GameRule.CurrentGameMode = GameRule.GameMode.Tutorial;
                            ScreenManager.RemoveScreen(loadPopupScreen);
                            titleScene = TitleScene.Transition;
                        }
                        else if (loadProfile.IsError()
                            || loadProfile.IsDisconnect())
                        {
                            // On an error or disconnect the stage stays at Load, but the flags and
                            // timer are reset, so the next start press in UpdateInput begins a
                            // fresh load.
                            isBeginLoad = false;
                            isDecide = false;
                            ScreenManager.RemoveScreen(loadPopupScreen);
                            loadElapseTime = TimeSpan.Zero;

                            if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
                            {
                                Guide.BeginShowMessageBox(WELBEDOR.GameUtility.GameInput.GamePlayerIndex,
                                    "読込み中にエラーが発生しました！",
                                    "保存機器を接続し直してください。",
                                    loadErrorButtonsJa,
                                    0,
                                    MessageBoxIcon.Alert,
                                    null, null);
                            }
                            else
                            {
                                Guide.BeginShowMessageBox(WELBEDOR.GameUtility.GameInput.GamePlayerIndex,
                                    "A read error occurred during operation!",
                                    "Please reconnect the storage device.",
                                    loadErrorButtonsEn,
                                    0,
                                    MessageBoxIcon.Alert,
                                    null, null);
                            }

                            GC.Collect();
                        }
                        else if (isNotConnect)
                        {
                            // An unconnected device also returns to waiting for a start press,
                            // with the stage still at Load.
                            ScreenManager.RemoveScreen(loadPopupScreen);
                            isBeginLoad = false;
                            isDecide = false;
                            isNotConnect = false;
                        }
                        else if (isNotLoadGameStart)
                        {
                            // Playing without storage goes to Tutorial mode.
                            titleScene = TitleScene.Transition;
                            ScreenManager.RemoveScreen(loadPopupScreen);
                            GameRule.CurrentGameMode = GameRule.GameMode.Tutorial;
                        }

                    }
                    break;
                case TitleScene.Transition:
                    // The fade-out starts only once; the exit check at the top of Update acts when
                    // it finishes.
                    if (!isExitScreen)
                    {
                        ScreenManager.StartFadeScreen(FadeScreenType.Out, TransitionScreen.DefaultFadeTime);
                        isExitScreen = true;
                    }
                    break;
            }

            base.Update(gameTime);
        }


        /// <summary>
        /// 入力処理
        /// </summary>
        public override void UpdateInput(GameTime gameTime)
        {
            // Input is ignored during any screen fade, and isDecide blocks repeat presses until
            // Update clears it.
            if (!ScreenManager.IsFading)
            {
                if (!isDecide && GameInput.IsGameStart())
                {
                    WELBEDOR.GameUtility.GameSound.PlaySe(WELBEDOR.GameUtility.GameSound.Se.Decision);
                    // A player who is not signed in gets the sign-in guide, and the stage is
                    // forced back to Idle, where Update waits for the guide to close.
                    if (!NetworkHelper.IsSignedIn(WELBEDOR.GameUtility.GameInput.GamePlayerIndex))
                    {
                        titleScene = TitleScene.Idle;
                        NetworkHelper.ShowSignInGuide();
                        isDecide = true;
                    }
                    else
                    {
                        isDecide = true;
                    }
                }
            }

            base.UpdateInput(gameTime);
        }


        /// <summary>
        /// 描画する
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            DrawSprite(spriteBatch, titleImage, titlePos, titleOrigin, titleColor);
            DrawSprite(spriteBatch, messageImage, messagePos, messageOrigin, messageColor);
            DrawSprite(spriteBatch, copyrightImage, copyrightPos, copyrightOrigin, Color.White);

            spriteBatch.End();

            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);

            base.Draw(gameTime);
        }


        #region Draw Sprite method

        /// <summary>
        /// 2D画像を描画する
        /// </summary>
        private void DrawSprite(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Vector2 origin, Color color)
        {
            // A null source rectangle draws the whole texture.
            DrawSprite(spriteBatch, texture, position, null, origin, color);
        }


        /// <summary>
        /// 2D画像を描画する
        /// </summary>
        private void DrawSprite(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle? sourceRect, Vector2 origin, Color color)
        {
            // No rotation, unit scale and layer depth 1.0; the origin makes position the image's
            // centre, as set up in Initialize.
            spriteBatch.Draw(texture, position, sourceRect, color, 0, origin, 1.0f, SpriteEffects.None, 1.0f);
        }

        #endregion

        #region Private fields


        /// <summary>
        /// Button order matters: NoSelectStorageEventHandler treats index 0 as yes and 1 as no, and
        /// the storage prompt opens with index 1 focused.
        /// </summary>
        private readonly string[] noSelectStorageButtonsJa = { "はい", "いいえ" };
        private readonly string[] noSelectStorageButtonsEn = { "Yes", "No" };
        private readonly string[] loadErrorButtonsJa = { "戻る" };
        private readonly string[] loadErrorButtonsEn = { "Back" };
        private readonly string[] noSignInButtonsJa = { "戻る" };
        private readonly string[] noSignInButtonsEn = { "Back" };

        #endregion
    }
}
