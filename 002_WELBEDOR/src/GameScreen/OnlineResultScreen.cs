/*
 * Plays the end-of-match result for an online game as a chain of sprite animations, records the
 * match in the player's profile and saves it once the player confirms. LoadContent builds the
 * sprites, then Initialize works out the points and any rank-up and applies them to the profile at
 * once. Each Update runs SetSpriteAnimation, a state machine over resultScene that starts the next
 * animation when the current one finishes, and input is enabled on reaching Idle. A decision press
 * makes Update call SaveData and then poll the StorageManager, showing a Guide message box on
 * missing storage or an error, or a popup on success. After the popup time, or when the player
 * chooses to go on without saving, the screen fades out and queues the online session screens.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using WELBEDOR.GameBase;
using WELBEDOR.GameUtility;
using WELBEDOR.GameManager;

namespace WELBEDOR.GameScreen
{
    /// <summary>
    /// オンラインリザルト画面.
    /// </summary>
    class OnlineResultScreen : BaseScreen
    {
        #region Fields

        /// <summary>
        /// Owned by this screen: the sprites load through it, and UnloadContent unloads and
        /// disposes it.
        /// </summary>
        ContentManager content;

        /// <summary>
        /// Current step of the result sequence. Initialize starts it at Title and only
        /// SetSpriteAnimation moves it forward.
        /// </summary>
        ResultScene resultScene;

        #region Layout

        /// <summary>
        /// Handed, together with winOrderMove and the player's order and count, to
        /// winOrderSprite.RegistAnimation when the title animation finishes.
        /// </summary>
        readonly Vector2 winOrderPosition = new Vector2(450.0f, 320.0f);
        readonly Vector2 winOrderMove = new Vector2(-50.0f, 0.0f);
        readonly Vector2 orderTextPosition = new Vector2(700.0f, 300.0f);
        readonly Vector2 winIconPosition = new Vector2(800.0f, 350.0f);
        readonly Vector2 getPointPosition = new Vector2(500.0f, 500.0f);
        /// <summary>
        /// Cuts a 256x64 region starting at y = 256 out of the Mode_Title texture; its size also
        /// feeds the placement in Initialize.
        /// </summary>
        readonly Rectangle modeTitleSourceRect = new Rectangle(0, 256, 256, 64);
        readonly Vector2 loserDogPosition = new Vector2(640.0f, 360.0f);

        /// <summary>
        /// Top-center anchor from the layout, passed to the win or lose title animation.
        /// </summary>
        Vector2 titlePosition;

        Vector2 modeTitlePos;

        Texture2D modeTitleImage;

        #endregion

        #region ResultSprite

        /// <summary>
        /// Each sprite below plays one step of the sequence. SetSpriteAnimation starts the next one
        /// only when the current one reports IsFinish (IsHold for getPointSprite, IsCompleted for
        /// loserDogSprite).
        /// </summary>
        ResultSpriteAnimation resultSprite;

        WinOrderSpriteAnimation winOrderSprite;

        OrderTextSpriteAnimation orderTextSprite;

        NormalWinIconSprite winIconSprite;

        GetMedalSpriteAnimation getMedalSprite;

        GetPointSprite getPointSprite;

        RankUpSpriteAnimation rankUpSprite;

        ButtonIconSprite buttonIconSprite;

        LoserDogSpriteAnimation loserDogSprite;

        #endregion

        #region File Save

        /// <summary>
        /// Added to the ScreenManager when the save succeeds and removed again once saveFileTime
        /// has passed.
        /// </summary>
        SaveFilePopup saveFilePopup;

        /// <summary>
        /// Labels for the missing-storage message box. NoSelectStorageEventHandler treats index 0
        /// as continuing without saving and index 1 as going back.
        /// </summary>
        string[] noSelectStorageButtonsJa = new string[] { "はい", "いいえ" };
        string[] noSelectStorageButtonsEn = new string[] { "Yes", "No" };

        /// <summary>
        /// Single-button labels for the save-error box, which has no callback.
        /// </summary>
        string[] saveErrorButtonsJa = new string[] { "戻る" };
        string[] saveErrorButtonsEn = new string[] { "Back" };

        /// <summary>
        /// How long the save-complete popup stays up. It is measured with saveElapseTime, counting
        /// from the frame isSave is set.
        /// </summary>
        readonly TimeSpan saveFileTime = TimeSpan.FromSeconds(2.0f);

        TimeSpan saveElapseTime;

        StorageManager storageManager;

        #endregion

        /// <summary>
        /// Places beaten, PlayerNumber - PlayerOrder. For last place it is replaced by lossPoint;
        /// with 4 players, order 1 gives 3 and order 4 gives -3.
        /// </summary>
        int getPoint;
        /// <summary>
        /// Sum of medal bonuses. It is added only when getPoint is not zero, so last place always
        /// keeps 0 here.
        /// </summary>
        int bonusPoint;
        int lossPoint;

        /// <summary>
        /// Set once the sequence reaches Idle. It gates the decision input and the drawing of the
        /// Next button icon.
        /// </summary>
        bool inputEnable;

        /// <summary>
        /// True once SaveData has been called and its result is being polled. It is cleared on a
        /// save error or on a No answer, so the next decision press saves again.
        /// </summary>
        bool isBeginSave;

        /// <summary>
        /// Set when the save succeeds; Update then accumulates saveElapseTime until the popup time
        /// runs out.
        /// </summary>
        bool isSave;

        /// <summary>
        /// Set by UpdateInput on a decision press. Together with !isBeginSave it triggers exactly
        /// one SaveData call.
        /// </summary>
        bool isDecide;

        bool isRankUp;

        /// <summary>
        /// Requests the fade-out. Update acts on it only while the screen is Active and no Guide
        /// box is visible.
        /// </summary>
        bool isExitScreen;

        Layout layout;

        #endregion

        #region Method

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public OnlineResultScreen()
        {
        }

        /// <summary>
        /// ロードコンテンツ.
        /// </summary>
        public override void LoadContent()
        {
            // Separate content manager rooted at "Content", so this screen's sprite assets can be
            // unloaded together.
            content = new ContentManager(ScreenManager.Game.Services, "Content");

            layout = new Layout(ScreenManager.GraphicsDevice.Viewport);

            storageManager = ScreenManager.Game.Services.GetService(typeof(StorageManager)) as StorageManager;

            // The localized asset name is resolved with this screen's content manager, but the
            // texture itself is loaded through the game's shared Content.
            modeTitleImage = ScreenManager.Game.Content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(@"Game2DTexture\Mode_Title", content));

            // Must run before Initialize, which calls resultSprite.RegistAnimation and
            // rankUpSprite.Initialize on the sprites built here.
            LoadSpriteAnimation();

            Initialize();

            ScreenManager.StartFadeScreen(FadeScreenType.In, 250);
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        void Initialize()
        {
            // Places a 256x64 box at the top-left of the layout, then shifts it 64 px left (a
            // quarter of the width) and 32 px up (half the height).
            modeTitlePos = layout.Place(new Vector2(modeTitleSourceRect.Width, modeTitleSourceRect.Height), 0, 0, Alignment.TopLeft);
            modeTitlePos.X -= modeTitleSourceRect.Width * 0.25f;
            modeTitlePos.Y -= modeTitleSourceRect.Height * 0.5f;

            resultScene = ResultScene.Title;

            titlePosition = layout.Place(Vector2.Zero, 0, 0, Alignment.TopCenter);

            // Any result other than Win gets the losing sound and title animation here.
            if (GameRule.Result == GameRule.ResultState.Win)
            {
                GameSound.PlayGameVoice(GameSound.GameVoice.win, GameSound.GameVoiceType.Type0);
                GameSound.PlaySe(GameSound.Se.WinCheer);
                resultSprite.RegistAnimation(GameRule.ResultState.Win, true, titlePosition);
            }
            else
            {
                GameSound.PlaySe(GameSound.Se.Lose);
                resultSprite.RegistAnimation(GameRule.ResultState.Lose, true, titlePosition);
            }

            // Example: PlayerNumber 4 and PlayerOrder 2 give 2 points; PlayerOrder 4 gives 0,
            // which selects the loss branch below.
            getPoint = GameRule.PlayerNumber - GameRule.PlayerOrder;

            if (getPoint == 0)
            {
                // Last place loses one point per other player: 4 players give -(4 - 1) = -3.
                // getPoint takes that value so the later sums include it.
                lossPoint = (GameRule.PlayerNumber - 1) * -1;

                getPoint = lossPoint;
            }
            else
            {
                // Checks all 15 medal slots. IsClearMedalType is the same array getMedalSprite
                // received, so the bonus matches the medals shown.
                for (int i = 0; i < 15; ++i)
                {
                    if (MedalSpriteAnimation.IsClearMedalType[i])
                    {
                        bonusPoint += Profile.MedalBonus[i];
                    }
                }
            }

            // The rank-up check runs only for a positive gain and passes IsRankUp the gain plus
            // bonus; last place can never rank up here.
            if (getPoint > 0)
            {
                if (Profile.IsRankUp(getPoint + bonusPoint))
                {
                    isRankUp = true;
                }
            }

            if (isRankUp)
            {
                // Reaching Master from the current rank selects the Master animation. This
                // reads Profile.Rank before UpdateRecord calls UpdateRank.
                if ((byte)Profile.Rank + 1 == (byte)GameRule.Rank.Master)
                {
                    rankUpSprite.Initialize(RankUpSpriteAnimation.RankUpType.Master);
                }
                else
                {
                    rankUpSprite.Initialize(RankUpSpriteAnimation.RankUpType.Up);
                }
            }

            // The profile changes are applied now, before any animation plays. They are written to
            // storage only when SaveData runs after the player confirms.
            UpdateRecord();

            ScreenManager.StartFadeScreen(FadeScreenType.In, 250);
        }

        /// <summary>
        /// Builds every sprite with LoadContent and, for most, Initialize. rankUpSprite is left
        /// uninitialized because Initialize picks its type only when a rank-up happens.
        /// </summary>
        void LoadSpriteAnimation()
        {
            resultSprite = new ResultSpriteAnimation();
            resultSprite.LoadContent(ScreenManager, content);
            resultSprite.Initialize();

            winOrderSprite = new WinOrderSpriteAnimation();
            winOrderSprite.LoadContent(ScreenManager, content);
            winOrderSprite.Initialize();

            // The order text receives the player count, order and position at construction, so
            // GameRule must already hold the final order when the screen loads.
            orderTextSprite = new OrderTextSpriteAnimation(GameRule.PlayerNumber, GameRule.PlayerOrder, orderTextPosition);
            orderTextSprite.LoadContent(ScreenManager, content);
            orderTextSprite.Initialize();

            winIconSprite = new NormalWinIconSprite();
            winIconSprite.LoadContent(ScreenManager, content);
            winIconSprite.Initialize();

            // Gets the same cleared-medal and bonus arrays that Initialize sums into bonusPoint.
            getMedalSprite = new GetMedalSpriteAnimation(MedalSpriteAnimation.IsClearMedalType, Profile.MedalBonus);
            getMedalSprite.LoadContent(ScreenManager, content);
            getMedalSprite.Initialize();

            getPointSprite = new GetPointSprite();
            getPointSprite.LoadContent(ScreenManager, content);
            getPointSprite.Initialize();

            rankUpSprite = new RankUpSpriteAnimation();
            rankUpSprite.LoadContent(ScreenManager, content);

            loserDogSprite = new LoserDogSpriteAnimation();
            loserDogSprite.LoadContent(content);
            loserDogSprite.Initialize();

            // Only constructed here; it is added to the ScreenManager when the save succeeds.
            saveFilePopup = new SaveFilePopup();

            buttonIconSprite = new ButtonIconSprite();
            buttonIconSprite.LoadContent(ScreenManager);
        }

        /// <summary>
        /// コンテンツの解放.
        /// </summary>
        public override void UnloadContent()
        {
            // Each release is null-checked and the field nulled afterwards, so a second call skips
            // what is already gone.
            if (content != null)
            {
                content.Unload();
                content.Dispose();
                content = null;
            }

            if (resultSprite != null)
            {
                resultSprite.Dispose();
                resultSprite = null;
            }

            if (winOrderSprite != null)
            {
                winOrderSprite.Dispose();
                winOrderSprite = null;
            }

            if (orderTextSprite != null)
            {
                orderTextSprite.Dispose();
                orderTextSprite = null;
            }

            if (winIconSprite != null)
            {
                winIconSprite.Dispose();
                winIconSprite = null;
            }

            if (getMedalSprite != null)
            {
                getMedalSprite.Dispose();
                getMedalSprite = null;
            }

            if (getPointSprite != null)
            {
                getPointSprite.Dispose();
                getPointSprite = null;
            }

            if (rankUpSprite != null)
            {
                rankUpSprite.Dispose();
                rankUpSprite = null;
            }

            if (loserDogSprite != null)
            {
                loserDogSprite.Dispose();
                loserDogSprite = null;
            }
        }

        /// <summary>
        /// セーブデータの更新.
        /// </summary>
        void UpdateRecord()
        {
            // Last place can push the total below zero, which the clamp then catches: a total of 2
            // with -3 gives -1, stored as 0.
            Profile.TotalPoint += getPoint + bonusPoint;

            if (Profile.TotalPoint < 0)
            {
                Profile.TotalPoint = 0;
            }

            // Counts every match, win or not.
            ++Profile.TotalGameCount;

            if (GameRule.Result == GameRule.ResultState.Win)
            {
                ++Profile.TotalWinCount;
            }

            // Only a win clears IsLoserDog and increments each cleared medal's counter, while the
            // medal bonus points are added for any non-zero getPoint.
            if (GameRule.Result == GameRule.ResultState.Win)
            {
                Profile.IsLoserDog = false;

                for (int i = 0; i < 15; ++i)
                {
                    if (MedalSpriteAnimation.IsClearMedalType[i])
                    {
                        ++Profile.Medal[i];
                    }
                }
            }

            // Runs after TotalPoint changes. Initialize reads Profile.Rank for the Master check
            // before this call.
            Profile.UpdateRank();
        }

        /// <summary>
        /// データのセーブ.
        /// </summary>
        void SaveData()
        {
            // Writes the current profile for the active player index. Update then reads the
            // outcome by polling IsNoSelectDevice, IsSaved, IsSaveError and IsDisconnect.
            storageManager.Save(GameInput.GamePlayerIndex,
                                (byte)Profile.Rank,
                                Profile.TotalPoint,
                                Profile.TotalGameCount,
                                Profile.TotalWinCount,
                                Profile.ConsecutiveWinCount,
                                Profile.IsVibration,
                                Profile.Medal,
                                Profile.VoiceType,
                                Profile.HandMotionType,
                                Profile.ShakeMotionType,
                                Profile.HandSizeType,
                                Profile.IsSpecialFallEffect,
                                Profile.IsSpecialBackGround,
                                Profile.IsEnableAmenity,
                                Profile.IsLoserDog);
        }

        /// <summary>
        /// Called once per Update before the sprites update, and moves at most one state per frame.
        /// The path is Title, OrderPlate, OrderText, WinIcon, then GetMedal on a win, then
        /// GetPoint, then RankUp, LoserDog or straight to Idle.
        /// </summary>
        void SetSpriteAnimation()
        {
            switch (resultScene)
            {
                case ResultScene.Title:
                    if (resultSprite.IsFinish)
                    {
                        winOrderSprite.RegistAnimation(winOrderPosition, winOrderMove, GameRule.PlayerOrder, GameRule.PlayerNumber);
                        resultScene = ResultScene.OrderPlate;
                    }
                    break;
                case ResultScene.OrderPlate:
                    if (winOrderSprite.IsFinish)
                    {
                        orderTextSprite.RegistAnimation();
                        resultScene = ResultScene.OrderText;
                    }
                    break;
                case ResultScene.OrderText:
                    if (orderTextSprite.IsFinish)
                    {
                        // The win icon gets getPoint without the bonus; the point display later
                        // shows the sum.
                        winIconSprite.RegistAnimation(winIconPosition, getPoint);
                        resultScene = ResultScene.WinIcon;
                    }
                    break;
                case ResultScene.WinIcon:
                    if (winIconSprite.IsFinish)
                    {
                        // A win shows the medals before the points, a loss goes straight to the
                        // points.
                        if (GameRule.Result == GameRule.ResultState.Win)
                        {
                            getMedalSprite.StartAnimation();
                            resultScene = ResultScene.GetMedal;
                        }
                        else if (GameRule.Result == GameRule.ResultState.Lose)
                        {
                            getPointSprite.StartAnimation(getPoint + bonusPoint, getPointPosition);
                            resultScene = ResultScene.GetPoint;
                        }
                    }
                    break;
                case ResultScene.GetMedal:
                    if (getMedalSprite.IsFinish)
                    {   
                        getPointSprite.StartAnimation(getPoint + bonusPoint, getPointPosition);
                        resultScene = ResultScene.GetPoint;
                    }
                    break;
                case ResultScene.GetPoint:

                    // Advances on IsHold rather than IsFinish, so the next step starts while the
                    // point sprite is still holding.
                    if (getPointSprite.IsHold)
                    {
                        if (isRankUp)
                        {
                            rankUpSprite.StartAnimation();
                            resultScene = ResultScene.RankUp;
                        }
                        else if (!Profile.IsLoserDog && GameRule.Result == GameRule.ResultState.Lose)
                        {
                            resultScene = ResultScene.LoserDog;
                            loserDogSprite.Begin();
                            Profile.IsLoserDog = true;
                        }
                        else
                        {
                            resultScene = ResultScene.Idle;
                        }
                    }
                    break;
                case ResultScene.RankUp:
                    if (rankUpSprite.IsFinish)
                    {
                        resultScene = ResultScene.Idle;
                    }
                    break;
                case ResultScene.LoserDog:
                    if (loserDogSprite.IsCompleted)
                    {
                        resultScene = ResultScene.Idle;
                    }
                    break;
                // Terminal state; the only effect is enabling input once.
                case ResultScene.Idle:
                    if (!inputEnable)
                    {
                        inputEnable = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Callback of the missing-storage box. EndShowMessageBox returns the chosen button index,
        /// or null if the box was dismissed.
        /// </summary>
        void NoSelectStorageEventHandler(IAsyncResult result)
        {
            int? guideResult;

            guideResult = Guide.EndShowMessageBox(result);

            // Null or 1 (No) clears both flags so the player can press decide again and retry the
            // save.
            if (guideResult == null || guideResult == 1)
            {
                isBeginSave = false;

                isDecide = false;

                return;
            }

            // 0 (Yes) leaves without saving; the exit waits in Update until the Guide is gone.
            if (guideResult == 0)
            {
                isExitScreen = true;

                return;
            }
        }

        #endregion

        #region Update & Input & Draw

        /// <summary>
        /// 更新処理.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Nothing advances while a fade runs: the animations, save polling, popup timer and
            // exit checks all pause.
            if (!ScreenManager.IsFading)
            {
                base.Update(gameTime);

                // Runs before the sprite updates, so an animation registered this frame also
                // updates this frame.
                SetSpriteAnimation();

                resultSprite.Update(gameTime);
                winOrderSprite.Update(gameTime);
                orderTextSprite.Update(gameTime);
                winIconSprite.Update(gameTime);
                getMedalSprite.Update(gameTime);
                getPointSprite.Update(gameTime);
                rankUpSprite.Update(gameTime);
                loserDogSprite.Update(gameTime);

                #region Save

                // セーブ開始フラグが立っていて、セーブ中でない場合
                if (isDecide && !isBeginSave)
                {
                    // データをセーブする
                    SaveData();

                    // セーブ開始のフラグを立ててセーブ中のフラグを立てる
                    isBeginSave = true;
                }

                // ガイドが呼ばれておらず、セーブ中の場合
                if (!Guide.IsVisible && isBeginSave)
                {
                    // ストレージデバイスが接続されてない場合
                    if (storageManager.IsNoSelectDevice())
                    {
                        // 日本語の場合
                        if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
                        {
                            // ガイドを呼ぶ（ストレージが選択されていないので、プレイヤーに確認するガイド）
                            Guide.BeginShowMessageBox(GameInput.GamePlayerIndex,
                                                        "保存先が選択されていません！",
                                                        "セーブを完了せずに、このままゲームを続けますか？",
                                                        noSelectStorageButtonsJa,
                                                        1,
                                                        MessageBoxIcon.Warning,
                                                        NoSelectStorageEventHandler,
                                                        null);
                        }
                        // 英語の場合
                        else
                        {
                            // Both language variants pass 1 as the default button, which the
                            // handler treats as No.
                            Guide.BeginShowMessageBox(GameInput.GamePlayerIndex,
                                                        "Storage has not been selected. ",
                                                         "Do you continue without saving?",
                                                        noSelectStorageButtonsEn,
                                                        1,
                                                        MessageBoxIcon.Warning,
                                                        NoSelectStorageEventHandler,
                                                        null);
                        }
                    }
                    // 保存が成功した場合
                    else if (storageManager.IsSaved())
                    {
                        // Success path: the popup goes up and isSave starts the exit timer below.
                        ScreenManager.AddScreen(saveFilePopup);

                        isSave = true;
                    }
                    // 保存中にエラーが発生したか、ストレージが切断された場合
                    else if (storageManager.IsSaveError() || storageManager.IsDisconnect())
                    {
                        // ガイドが呼ばれているとお知らせした時からセーブ中にストレージが切塔された時までの間に、タイトルを戻る可能性があるので、フラグをリセットさせておく
                        isBeginSave = false;

                        isDecide = false;

                        // 日本語の場合
                        if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
                        {
                            // ガイドを呼ぶ（保存エラー）
                            Guide.BeginShowMessageBox(GameInput.GamePlayerIndex,
                                                        "保存中にエラーが発生しました。",
                                                        "保存機器を再度接続し直してください。",
                                                        saveErrorButtonsJa,
                                                        0,
                                                        MessageBoxIcon.Alert,
                                                        null,
                                                        null);
                        }
                        // 英語の場合
                        else
                        {
                            // ガイドを呼ぶ（保存エラー）
                            Guide.BeginShowMessageBox(GameInput.GamePlayerIndex,
                                                        "A write error occurred during operation!",
                                                         "Please reconnect the storage device.",
                                                        saveErrorButtonsEn,
                                                        0,
                                                        MessageBoxIcon.Alert,
                                                        null,
                                                        null);
                        }

                        GC.Collect();
                    }
                }

                #endregion

                // セーブに成功した場合、セーブ完了を伝えるポップアップが終わるまでの時間がたったら画面を抜ける
                if (isSave)
                {
                    // Accumulates only on frames that are not fading, since the whole body is
                    // skipped while fading.
                    saveElapseTime += gameTime.ElapsedGameTime;

                    // With saveFileTime at 2 s, the first frame past 2 s removes the popup and
                    // requests the exit.
                    if (saveElapseTime > saveFileTime)
                    {
                        isSave = false;

                        isExitScreen = true;

                        ScreenManager.RemoveScreen(saveFilePopup);
                    }
                }

                // Changing the state to TransitionOn makes this fade-out start only once.
                if (isExitScreen && ScreenState == State.Active && !Guide.IsVisible)
                {
                    ScreenManager.StartFadeScreen(FadeScreenType.Out, TransitionScreen.DefaultFadeTime);

                    ScreenState = State.TransitionOn;
                }

                // Reached on the first frame after the fade-out ends, since the body is skipped
                // while it runs.
                if (ScreenState == State.TransitionOn && !ScreenManager.IsFading)
                {
                    GameSound.PlayBgm(GameSound.Bgm.Menu);

                    // Queues BackGroundScreenA, FallingScreen and OnlineSessionScreen, and sets
                    // BackGroundScreenB to boot into ModeSelect.
                    TransitionScreen.SetNextScreens(ScreenManager, new BackGroundScreenA(), new FallingScreen(), new OnlineSessionScreen());
                    BackGroundScreenB.BootScreen = BackGroundScreenB.Screen.ModeSelect;
                }
            }
        }

        /// <summary>
        /// 入力処理.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void UpdateInput(GameTime gameTime)
        {
            // Accepted only after the sequence reaches Idle and while Active. Extra presses during
            // a save have no effect because isBeginSave blocks a second SaveData.
            if (ScreenState == State.Active && inputEnable && GameInput.IsJustDecision())
            {
                isDecide = true;
            }
        }

        /// <summary>
        /// 描画処理.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Every sprite is drawn each frame whatever the current scene; each is drawn with the
            // ScreenManager before this method's own SpriteBatch pass.
            resultSprite.Draw(gameTime, ScreenManager);
            winOrderSprite.Draw(gameTime, ScreenManager);
            orderTextSprite.Draw(gameTime, ScreenManager);
            winIconSprite.Draw(gameTime, ScreenManager);
            getPointSprite.Draw(gameTime, ScreenManager);
            getMedalSprite.Draw(gameTime, ScreenManager);
            rankUpSprite.Draw(gameTime, ScreenManager);
            loserDogSprite.Draw(gameTime, ScreenManager);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // SpriteBatchのBegin
            spriteBatch.Begin();

            // Draws only the source-rectangle region of the mode title sheet at the offset
            // computed in Initialize.
            spriteBatch.Draw(
                modeTitleImage,
                modeTitlePos,
                modeTitleSourceRect,
                Color.White);

            if (inputEnable)
            {
                // The Next prompt appears only when a decision press will be accepted.
                buttonIconSprite.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Next, 0.1f, 0.0f, Alignment.BottomRight);
            }

            // SpriteBatchのEnd
            spriteBatch.End();

            // スプライトバッチの不具合対策で，２Ｄ描画後の３Ｄ描画用にレンダーステートを設定しなおす.
            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);
        }

        #endregion

        #region ResultScene

        /// <summary>
        /// Steps of the result sequence as SetSpriteAnimation walks them; Idle is the last and is
        /// never left.
        /// </summary>
        public enum ResultScene
        {
            Title,
            OrderPlate,
            OrderText,
            WinIcon,
            GetMedal,
            GetPoint,
            RankUp,
            LoserDog,
            Idle,
        }

        #endregion
    }
}
