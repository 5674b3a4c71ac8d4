/*
 * Shows the session title graphic while the player joins a network session they were invited to,
 * then sends them either to the online waiting screens or back to mode select. Once the fade-in
 * has finished, Update clears the invite flag, starts the invited join through NetworkHelper and
 * shows a join popup. It then polls NetworkHelper.JoinSessionResult every frame until the result
 * is Connected, and EndJoinSession finishes the join and reports whether it succeeded. On success
 * the player maximum is read from the first session property, and a fade-out leads to the waiting
 * screens as a non-host. On failure a failure popup stays up for two seconds before the screen
 * returns to mode select.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;

namespace WELBEDOR.GameScreen
{
    /// <summary>
    /// 招待参加スクリーンのクラス
    /// </summary>
    class InviteJoinSessionScreen : BaseScreen
    {
        #region variables

        /// <summary>
        /// Screen-local content manager, created in LoadContent and unloaded and disposed in
        /// UnloadContent. The title texture is loaded through the shared Game.Content, so unloading
        /// this one does not release it.
        /// </summary>
        ContentManager content;
        /// <summary>
        /// Built from the viewport in LoadContent and used only by Initialize, so it must exist
        /// before Initialize runs.
        /// </summary>
        Layout layout;

        //Imageの原点は左上

        //セッションタイトル
        Texture2D sessionTitleImage;
        /// <summary>
        /// Top-left draw position of the title strip, set in Initialize.
        /// </summary>
        Vector2 sessionTitlePos;
        /// <summary>
        /// Selects the 256x64 strip that starts 64 px down in the Mode_Title texture.
        /// </summary>
        readonly Rectangle sessionTitleSrcRect = new Rectangle(0, 64, 256, 64);

        //シーン切替フラグ
        bool isJoinSession;
        /// <summary>
        /// Set once the join has been started, so the start block in Update runs only on the first
        /// non-fading frame.
        /// </summary>
        bool isBeginJoinSession;

        //ポップアップ用
        readonly TimeSpan joinFailPopupTime = TimeSpan.FromSeconds(2.0f);
        /// <summary>
        /// Time the failure popup has been on screen. It is reset to zero when a failure is
        /// detected and compared against joinFailPopupTime.
        /// </summary>
        TimeSpan joinFailCountTime;
        /// <summary>
        /// While true, Update advances joinFailCountTime and closes the failure popup after two
        /// seconds.
        /// </summary>
        bool isJoinFail;
        /// <summary>
        /// Both popups are kept as fields so the same instances that were added can later be passed
        /// to RemoveScreen.
        /// </summary>
        SessionJoinFailPopup sessionJoinFailPopup = new SessionJoinFailPopup();
        SessionJoinPopup sessionJoinPopup = new SessionJoinPopup();

        #endregion

        #region Initialization

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public InviteJoinSessionScreen()
        {
            //プレゼンスを変更
            Gamer.SignedInGamers[GameInput.GamePlayerIndex].Presence.PresenceMode =
                (GamerPresenceMode)43;
        }

        /// <summary>
        /// ゲームアセットを読み込み
        /// </summary>
        public override void LoadContent()
        {
            // Root folder "Content" matches the usual XNA content root for this screen's own
            // loads.
            content = new ContentManager(ScreenManager.Game.Services, "Content");
            layout = new Layout(ScreenManager.Game.GraphicsDevice.Viewport);

            //フェードイン
            ScreenManager.StartFadeScreen(FadeScreenType.In, 125);

            // The asset name is resolved to a localized variant before loading.
            sessionTitleImage = ScreenManager.Game.Content.Load<Texture2D>(
                LocalizeManager.GetLocalizeAssetName(
                    @"Game2DTexture\Mode_Title", ScreenManager.Game.Content));

            // Runs after layout is assigned, because Initialize places the title through it.
            Initialize();
        }

        /// <summary>
        /// ゲームアセットを解放
        /// </summary>
        public override void UnloadContent()
        {
            if (content != null)
            {
                content.Unload();
                content.Dispose();
                content = null;
            }
        }

        /// <summary>
        /// 各アセットを初期化
        /// </summary>
        private void Initialize()
        {
            //画像の位置を定める
            sessionTitlePos = layout.Place(new Vector2(sessionTitleSrcRect.Width, sessionTitleSrcRect.Height),
                0, 0, Alignment.TopLeft);
            // Moves the placed point left by a quarter of the strip width (64 px) and up by half
            // its height (32 px), so the strip sits partly off the top-left corner.
            sessionTitlePos.X -= sessionTitleSrcRect.Width * 0.25f;
            sessionTitlePos.Y -= sessionTitleSrcRect.Height * 0.5f;
        }

        #endregion

        #region セッション参加

        /// <summary>
        /// Finishes the invited join and returns true only when the result is Joinable. NotFound,
        /// NotJoinable and any other result all give false. Update calls it only after the result
        /// has become Connected.
        /// </summary>
        private bool EndJoinSession()
        {
            NetworkHelper.EndInvitedJoinSession();
            if (NetworkHelper.JoinSessionResult == NetworkHelper.JoinResult.Joinable)
            {
                return true;
            }
            else if ((NetworkHelper.JoinSessionResult == NetworkHelper.JoinResult.NotFound) ||
                (NetworkHelper.JoinSessionResult == NetworkHelper.JoinResult.NotJoinable))
            {
                return false;
            }
            return false;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// フレームワークの更新
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            //フェード中ではないかつ、未連結状態
            if ((ScreenManager.IsFading == false) && (isBeginJoinSession == false))
            {
                //招待フラグをOFF
                InviteMonitor.IsInvite = false;

                // Set in the same frame as the begin call, so later frames skip this block and the
                // join is not started twice.
                isBeginJoinSession = true;
                NetworkHelper.BeginInvitedJoinSession();
                ScreenManager.AddScreen(sessionJoinPopup);
            }
            //招待参加開始中かつ、参加中
            if ((isBeginJoinSession == true) && (isJoinSession == false))
            {
                //接続状態に成った
                if (NetworkHelper.JoinSessionResult == NetworkHelper.JoinResult.Connected)
                {
                    //セッション参加終了関数を呼び出し、参加結果が参加可能だったら
                    if (EndJoinSession() == true)
                    {
                        // Stops further polling in this block and arms the fade-out branch below.
                        isJoinSession = true;

                        //セッションの最大値が2だったら
                        if ((NetworkHelper.NetworkSession.SessionProperties[0] == 2)
                            && (NetworkHelper.NetworkSession.SessionProperties[0] != null))
                        {
                            // A first session property of 2 gives a two-player maximum and 4 gives
                            // four. Any other value leaves GameRule.PlayerMax unchanged.
                            GameRule.PlayerMax = 2;
                        }
                        //セッションの最大値が4だったら
                        else if ((NetworkHelper.NetworkSession.SessionProperties[0] == 4)
                            && (NetworkHelper.NetworkSession.SessionProperties[0] != null))
                        {
                            GameRule.PlayerMax = 4;
                        }
                    }
                    //参加できなかったら
                    else
                    {
                        //参加ポップアップ削除
                        ScreenManager.RemoveScreen(sessionJoinPopup);

                        //参加失敗ポップアップ追加
                        ScreenManager.AddScreen(sessionJoinFailPopup);

                        // Restarts the popup timer from zero, so the two seconds are counted from
                        // the failure frame.
                        joinFailCountTime = TimeSpan.Zero;
                        isJoinFail = true;
                    }
                }
            }

            //参加失敗中だったら
            if (isJoinFail == true)
            {
                // The popup closes on the first frame where the accumulated time is strictly
                // greater than two seconds.
                joinFailCountTime += gameTime.ElapsedGameTime;

                //一定時間になったら
                if (joinFailCountTime > joinFailPopupTime)
                {
                    // Cleared first so the removal and screen switch below happen only once.
                    isJoinFail = false;

                    //参加失敗ポップアップ削除
                    ScreenManager.RemoveScreen(sessionJoinFailPopup);

                    //フラグをリセット
                    NetworkHelper.ResetJoinSessionResult();

                    //スクリーン追加
                    TransitionScreen.SetNextScreens(ScreenManager,
                        new BackGroundScreenB(), new FallingScreen());
                    //モードセレクトに行け
                    BackGroundScreenB.BootScreen = BackGroundScreenB.Screen.ModeSelect;
                }
            }

            //フェード中ではない場合
            if (ScreenManager.IsFading == false)
            {
                //スクリーンアクティブ中に
                if (ScreenState == BaseScreen.State.Active)
                {
                    //シーン切替フラグが立っていたら
                    if (isJoinSession == true)
                    {
                        //遷移処理
                        ScreenState = State.TransitionOn;
                        // The fade-out lasts 250. Once fading ends while in TransitionOn, the
                        // branch below queues the next screens.
                        ScreenManager.StartFadeScreen(
                            FadeScreenType.Out, 250);
                    }
                }
                //遷移中に
                else if (ScreenState == State.TransitionOn)
                {
                    //シーン切替フラグが立っていたら
                    if (isJoinSession == true)
                    {
                        //フラグをリセット
                        NetworkHelper.ResetJoinSessionResult();

                        // A player who joined through an invite is recorded as a guest, not the
                        // host.
                        GameRule.IsHost = false;
                        //スクリーン追加
                        TransitionScreen.SetNextScreens(ScreenManager,
                            new BackGroundScreenA(), new FallingScreen(), new OnlineWaitScreen());
                    }
                }
            }

            // The base update runs after this screen's own state changes.
            base.Update(gameTime);
        }

        /// <summary>
        /// 入力の更新処理
        /// </summary>
        /// <param name="gameTime"></param>
        public override void UpdateInput(GameTime gameTime)
        {
        }

        /// <summary>
        /// フレームワークの描画
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // Immediate sorting with SaveState keeps the device state so it can be put back after
            // End.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend,
                SpriteSortMode.Immediate, SaveStateMode.SaveState);

            //セッションタイトル画像の描画
            spriteBatch.Draw(sessionTitleImage, sessionTitlePos, sessionTitleSrcRect, Color.White);

            spriteBatch.End();

            // Restores graphics device state after the sprite batch, so later screens draw with
            // the expected settings.
            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);
        }

        #endregion
    }
}
