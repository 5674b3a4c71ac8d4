/*
 * Shows the training-mode result screen: it plays a chain of result animations one after another,
 * writes the run's results into the player profile, then saves on the decide button and fades back
 * to the mode-select menu. LoadContent creates the sprites, then Initialize works out the points,
 * medal bonus and rank-up and calls UpdateRecord, so the profile changes before any animation
 * plays. Each Update first moves the phase machine in SetSpriteAnimation, then updates every
 * sprite, then drives the save flow through isDecide, isBeginSave, isSave and isExitScreen.
 * UpdateInput sets isDecide only after the Idle phase has enabled input.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;

namespace WELBEDOR.GameScreen
{
    /// <summary>
    /// トレーニングモード結果画面
    /// </summary>
    class TrainingResultScreen : BaseScreen
    {
        /// <summary>
        /// リザルトの演出フェーズ
        /// </summary>
        public enum ResultScene
        {
            /// <summary>
            /// 撃... のアニメーション表示
            /// </summary>
            KillString,

            /// <summary>
            /// 撃.!! のアニメーション表示
            /// </summary>
            KillIcon,

            /// <summary>
            /// ベストレコード表示
            /// </summary>
            BestRecord,

            /// <summary>
            /// メダル表示
            /// </summary>
            GetMedal,

            /// <summary>
            /// ＋？点表示
            /// </summary>
            GetPoint,

            /// <summary>
            /// ランクアップ表示
            /// </summary>
            RankUp,

            /// <summary>
            /// 表示が終了して、決定ボタン入力の待ち状態
            /// </summary>
            Idle,
        }

        /// <summary>
        /// 保存ポップアップ表示にかかる時間
        /// </summary>
        private TimeSpan saveFileTime;

        #region 座標・画像
        /// <summary>
        /// 撃!!スライド開始位置
        /// </summary>
        readonly Vector2 winCountSlidePos = new Vector2(0, +20);

        /// <summary>
        /// 画面レイアウト
        /// </summary>
        Layout layout;

        /// <summary>
        /// モードタイトル画像表示座標
        /// </summary>
        Vector2 modeTitlePos;

        /// <summary>
        /// モードタイトル画像
        /// </summary>
        Texture2D modeTitleImage;

        /// <summary>
        /// モードタイトルのソース矩形
        /// </summary>
        readonly Rectangle modeTitleSourceRect = new Rectangle(0, 256, 256, 64);

        /// <summary>
        /// 撃！！の表示座標
        /// </summary>
        Vector2 winCountPosition;

        /// <summary>
        /// ティーたちの表示座標
        /// </summary>
        Vector2 winIconPosition;
        #endregion

        /// <summary>
        /// キルアニメーションアイコンをエフェクトを出して消して戻り開始する時間
        /// </summary>
        readonly TimeSpan bestRecordShowStartTime = TimeSpan.FromMilliseconds(1000);

        /// <summary>
        /// ＋？点を表示する座標
        /// </summary>
        readonly Vector2 getPointPosition = new Vector2(500, 500);

        /// <summary>
        /// 撃アニメーション
        /// </summary>
        WELBEDOR.GameUtility.WinCountSpriteAnimation winCountSprite;

        /// <summary>
        /// キルアニメーションアイコン
        /// </summary>
        TrainingWinIconSprite winIconSprite;

        /// <summary>
        /// ベストレコードアニメーション
        /// </summary>
        BestRecordSpriteAnimation bestRecordSprite;

        /// <summary>
        /// メダル入手演出アニメーション
        /// </summary>
        GetMedalSpriteAnimation getMedalSprite;

        /// <summary>
        /// ポイント演出アニメーション
        /// </summary>
        GetPointSprite getPointSprite;

        /// <summary>
        /// ランクアップアニメーション
        /// </summary>
        RankUpSpriteAnimation rankUpSprite;

        /// <summary>
        ///  キルアニメーションアイコンをエフェクトを出して消して戻す経過時間
        /// </summary>
        TimeSpan endWinIconElapseTime;

        /// <summary>
        /// アイコンを表示
        /// </summary>
        ButtonIconSprite buttonIcon;

        /// <summary>
        /// 表示フェーズ
        /// </summary>
        ResultScene resultScene;
        
        /// <summary>
        /// コンテンツマネージャ
        /// </summary>
        ContentManager content;

        /// <summary>
        /// セーブファイルポップアップ
        /// </summary>
        SaveFilePopup saveFilePopup;

        /// <summary>
        /// セーブファイル表示を行った時間の保存
        /// </summary>
        TimeSpan saveElapseTime;

        /// <summary>
        /// キャッシュデバイス管理クラス
        /// </summary>
        StorageManager storageManager;

        /// <summary>
        /// 撃ち落とし数
        /// </summary>
        int getPoint;

        /// <summary>
        /// 総点数に反映するボーナス数
        /// </summary>
        int bonusPoint;

        /// <summary>
        /// 入力受付可能か
        /// </summary>
        bool inputEnable;

        /// <summary>
        /// セーブデータ書き込み開始
        /// </summary>
        bool isBeginSave;

        /// <summary>
        /// セーブデータ書き込み完了
        /// </summary>
        bool isSave;

        /// <summary>
        /// 決定ボタン入力
        /// </summary>
        bool isDecide;

        /// <summary>
        /// ランクアップしたか
        /// </summary>
        bool isRankUp;

        /// <summary>
        /// 画面を抜けるか
        /// </summary>
        bool isExitScreen;

        /// <summary>
        /// ストレージデバイスが選択されていない時に表示される、メッセージボタン文字（日本語）
        /// </summary>
        private string[] noSelectStorageButtonsJa = new[] { "はい", "いいえ" };

        /// <summary>
        /// ストレージデバイスが選択されていない時に表示される、メッセージボタン文字（英語）
        /// </summary>
        private string[] noSelectStorageButtonsEn = new[] { "Yes", "No" };

        /// <summary>
        /// セーブエラー時に表示される、メッセージボタン文字（日本語）
        /// </summary>
        private string[] saveErrorButtonsJa = new[] { "戻る" };

        /// <summary>
        /// セーブエラー時に表示される、メッセージボタン文字（英語）
        /// </summary>
        private string[] saveErrorButtonsEn = new[] { "Back" };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TrainingResultScreen()
            : base()
        {

        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void LoadContent()
        {
            // This content manager belongs to the screen, and every sprite loads through it.
            // UnloadContent unloads and disposes it, so none of those sprites may be used after
            // that.
            content = new ContentManager(ScreenManager.Game.Services, "Content");
            layout = new Layout(ScreenManager.GraphicsDevice.Viewport);
            // The manager is looked up from the game services with an as-cast. SaveData and Update
            // call it without a null check, so the service must be registered before this screen
            // loads.
            storageManager = ScreenManager.Game.Services.GetService(typeof(StorageManager)) as StorageManager;
            // This must come after layout is built, because the sprite positions come from it. It
            // must also come before Initialize, which calls rankUpSprite.Initialize.
            LoadSpriteAnimation();
            // The title image is loaded through the game's shared content manager, not the
            // screen's own, so UnloadContent does not release it.
            modeTitleImage = ScreenManager.Game.Content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\Mode_Title", ScreenManager.Game.Content));

            // Initialize ends with UpdateRecord, which changes the profile. bestRecordSprite has
            // already read the old best record during LoadSpriteAnimation, so this order keeps the
            // old record for the new-record comparison.
            Initialize();
            ScreenManager.StartFadeScreen(FadeScreenType.In, 250);
        }

        /// <summary>
        /// 値の初期化
        /// </summary>
        void Initialize()
        {
            modeTitlePos = layout.Place(new Vector2(modeTitleSourceRect.Width, modeTitleSourceRect.Height), 0, 0, Alignment.TopLeft);
            // The 256x64 title is moved left by a quarter of its width (64) and up by half its
            // height (32). If Place returned (0,0), the title would be drawn at (-64,-32), partly
            // off the top-left corner.
            modeTitlePos.X -= modeTitleSourceRect.Width * 0.25f;
            modeTitlePos.Y -= modeTitleSourceRect.Height * 0.5f;

            //セーブ完了表示時間
            saveFileTime = TimeSpan.FromMilliseconds(ScreenManager.Game.TargetElapsedTime.TotalMilliseconds * 120);

            //アニメーションのフェーズをスタート
            resultScene = ResultScene.KillString;

            // The points for the run equal the training kill count, one point per kill.
            getPoint = GameRule.TrainingWinCount;
            // The medal bonus is only counted when there was at least one kill. A zero-kill run
            // gets neither bonus nor medals, and UpdateRecord uses the same guard.
            if (getPoint > 0)
            {
                // The loop checks 15 medal slots, so IsClearMedalType and MedalBonus need at least
                // 15 entries. For example, if slots 2 and 5 are cleared with bonuses 3 and 10,
                // bonusPoint becomes 13.
                for (int i = 0; i < 15; i++)
                {
                    if (MedalSpriteAnimation.IsClearMedalType[i])
                    {
                        bonusPoint += Profile.MedalBonus[i];
                    }
                }
            }

            //ランクアップするかどうか
            if (getPoint > 0 && Profile.IsRankUp(getPoint + bonusPoint))
            {
                // The rank-up check uses kills plus bonus and runs before UpdateRecord adds those
                // points to TotalPoint.
                isRankUp = true;
            }

            if (isRankUp)
            {
                // Profile.Rank has not been recalculated yet, so this compares the current rank
                // plus one with Master. The Master variant plays when that next rank is Master,
                // and the ordinary variant plays otherwise.
                if ((byte)Profile.Rank + 1 == (byte)GameRule.Rank.Master)
                {
                    rankUpSprite.Initialize(RankUpSpriteAnimation.RankUpType.Master);
                }
                else
                {
                    rankUpSprite.Initialize(RankUpSpriteAnimation.RankUpType.Up);
                }
            }
            
            //レコードを更新
            UpdateRecord();
        }

        /// <summary>
        /// アニメーションスプライトの各ロード
        /// </summary>
        void LoadSpriteAnimation()
        {
            winCountSprite = new WinCountSpriteAnimation();
            winCountSprite.LoadContent(ScreenManager, content);
            // The kill-count text is centred horizontally, 10% down the screen, and uses the same
            // start and end position with the (0,+20) slide offset.
            winCountPosition = layout.Place(winCountSprite.GetSize(), 0, 0.1f, Alignment.TopCenter);
            winCountSprite.Initialize(winCountPosition, winCountPosition, winCountSlidePos);
            // The count is registered here, but the animation is only checked for completion once
            // the KillString phase runs.
            winCountSprite.RegistAnimation(GameRule.TrainingWinCount);

            //トレーニングの時は勝率の計算が特殊なのでキルマークアニメーション初期化
            winIconSprite = new TrainingWinIconSprite();
            winIconSprite.LoadContent(ScreenManager, content);
            winIconSprite.Initialize();
            // A zero size makes this a plain anchor point, centred and 30% down. It is only handed
            // to the icon sprite when the KillIcon phase starts.
            winIconPosition = layout.Place(Vector2.Zero, 0, 0.3f, Alignment.TopCenter);

            //新記録！
            bestRecordSprite = new BestRecordSpriteAnimation();
            bestRecordSprite.LoadContent(ScreenManager, content);
            // This receives the stored best kill count before UpdateRecord can raise it, together
            // with this run's count.
            bestRecordSprite.Initialize(Profile.ConsecutiveWinCount, GameRule.TrainingWinCount);

            //メダルボーナス
            getMedalSprite = new GetMedalSpriteAnimation(MedalSpriteAnimation.IsClearMedalType, Profile.MedalBonus);
            // The medal animation uses the same cleared-medal flags and bonus table that
            // Initialize sums into bonusPoint.
            getMedalSprite.LoadContent(ScreenManager, content);
            getMedalSprite.Initialize();

            //ポイント数
            getPointSprite = new GetPointSprite();
            getPointSprite.LoadContent(ScreenManager, content);
            getPointSprite.Initialize();

            //ランクアップ表示
            rankUpSprite = new RankUpSpriteAnimation();
            // The rank-up sprite is only loaded here. Its Initialize call with a type happens in
            // Initialize, and only when isRankUp is set.
            rankUpSprite.LoadContent(ScreenManager, content);

            //アイコン表示スプライト初期化
            buttonIcon = new ButtonIconSprite();
            // The button icon is drawn only after the Idle phase enables input.
            buttonIcon.LoadContent(ScreenManager);

            //ポップアップの初期化
            saveFilePopup = new SaveFilePopup();
        }

        /// <summary>
        /// コンテント解放
        /// </summary>
        public override void UnloadContent()
        {
            // Each resource is released only if it is still set and is then nulled, so a second
            // call does nothing.
            if (content != null)
            {
                content.Unload();
                content.Dispose();
                content = null;
            }

            if (winCountSprite != null)
            {
                winCountSprite.Dispose();
                winCountSprite = null;
            }

            if (winIconSprite != null)
            {
                winIconSprite.Dispose();
                winIconSprite = null;
            }

            if (bestRecordSprite != null)
            {
                bestRecordSprite.Dispose();
                bestRecordSprite = null;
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
        }

        /// <summary>
        /// レコードデータの更新
        /// </summary>
        void UpdateRecord()
        {
            // 連勝数
            if (Profile.ConsecutiveWinCount <= GameRule.TrainingWinCount)
            {
                // ConsecutiveWinCount holds the best training kill count and is raised when this
                // run ties or beats it. For example, a best of 7 and a run of 9 gives 9, while a
                // run of 5 leaves 7.
                Profile.ConsecutiveWinCount = GameRule.TrainingWinCount;
            }
            
            // ゲームデータ更新
            Profile.TotalGameCount += GameRule.TrainingWinCount + 1;
            // Each kill counts as a won game, plus one final lost game. For example, 4 kills add 5
            // to TotalGameCount and 4 to TotalWinCount.
            Profile.TotalWinCount += GameRule.TrainingWinCount;

            // ポイント
            Profile.TotalPoint += getPoint + bonusPoint;

            // メダル取得
            if (getPoint > 0)
            {
                // Each cleared medal slot adds one to that medal's count, under the same one-kill
                // guard as the bonus.
                for (int i = 0; i < 15; i++)
                {
                    if (MedalSpriteAnimation.IsClearMedalType[i])
                    {
                        Profile.Medal[i]++;
                    }
                }
            }

            // 新しいランク計算
            Profile.UpdateRank();
        }

        /// <summary>
        /// データをセーブする
        /// </summary>
        void SaveData()
        {
            // This passes the whole profile, already updated by UpdateRecord, to the storage
            // manager. Update then polls the manager each frame to find out whether the save
            // succeeded, failed, or had no device.
            storageManager.Save(
                GameInput.GamePlayerIndex,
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
        /// スプライトアニメーションのアニメーションタイミング管理
        /// </summary>
        /// <param name="gameTime">経過時間</param>
        void SetSpriteAnimation(GameTime gameTime)
        {
            // Each phase waits for its own animation to report completion, then starts the next
            // animation and moves on, so there is at most one phase change per frame.
            switch (resultScene)
            {
                case ResultScene.KillString:
                    if (winCountSprite.IsFinish)
                    {
                        // The kill icons start only after the kill-count text has finished.
                        winIconSprite.RegistAnimation(winIconPosition, GameRule.TrainingWinCount);
                        resultScene = ResultScene.KillIcon;
                    }
                    break;

                case ResultScene.KillIcon:
                    if (winIconSprite.IsFinish)
                    {
                        // Once the icons finish, frame times are added up until 1000 ms has passed
                        // before the best-record animation starts. At 60 frames per second that is
                        // about 60 frames.
                        endWinIconElapseTime += gameTime.ElapsedGameTime;
                        if (endWinIconElapseTime >= bestRecordShowStartTime)
                        {
                            bestRecordSprite.StartAnimation();
                            resultScene = ResultScene.BestRecord;
                        }
                    }
                    break;

                case ResultScene.BestRecord:
                    if (bestRecordSprite.IsFinish)
                    {
                        // A zero-kill run skips the medal phase and goes straight to the point
                        // display.
                        if (getPoint > 0)
                        {
                            getMedalSprite.StartAnimation();
                            resultScene = ResultScene.GetMedal;
                        }
                        else
                        {
                            // bonusPoint only grows when getPoint is above zero, so on this branch
                            // the display shows 0.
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
                    // This phase waits for IsHold, not IsFinish, before moving on to the rank-up
                    // or Idle phase.
                    if (getPointSprite.IsHold)
                    {
                        if (isRankUp)
                        {
                            rankUpSprite.StartAnimation();
                            resultScene = ResultScene.RankUp;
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

                case ResultScene.Idle:
                    if (!inputEnable)
                    {
                        // Reaching Idle is the only place input is enabled. This shows the button
                        // icon in Draw and lets UpdateInput accept the decide button.
                        inputEnable = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// スプライトアニメーションの更新
        /// </summary>
        /// <param name="gameTime">経過時間</param>
        void UpdateSpriteAnimation(GameTime gameTime)
        {
            // All six sprites are updated every frame in every phase. Because this runs after
            // SetSpriteAnimation, a sprite started this frame gets its first update in the same
            // frame.
            winCountSprite.Update(gameTime);
            winIconSprite.Update(gameTime);
            bestRecordSprite.Update(gameTime);
            getMedalSprite.Update(gameTime);
            getPointSprite.Update(gameTime);
            rankUpSprite.Update(gameTime);
        }

        /// <summary>
        /// セーブデータが選択されていないことを知らせるメッセージの結果
        /// </summary>
        /// <param name="result">ボタン結果</param>
        void NoSelectStorageEventHandler(IAsyncResult result)
        {
            int? chooseOutput;
            chooseOutput = null;

            // EndShowMessageBox gives the index of the pressed button, or null if the box was
            // closed without a choice.
            chooseOutput = Guide.EndShowMessageBox(result);
            if (chooseOutput == null || chooseOutput == 1)
            {
                // Index 1 ("No") or a dismissed box cancels the save attempt and clears isDecide,
                // so the player can press decide again to retry.
                isBeginSave = false;
                isDecide = false;
            }
            else if (chooseOutput != null && chooseOutput == 0)
            {
                // Index 0 ("Yes") means continue without saving, so the screen exits.
                isExitScreen = true;
            }
        }

        /// <summary>
        /// 通常更新
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            SetSpriteAnimation(gameTime);       //アニメーションタイミング管理
            UpdateSpriteAnimation(gameTime);    //アニメーションアニメーションの更新

            if (isDecide && !isBeginSave)
            {
                // In trial mode nothing is saved and the screen exits straight away.
                if (!Guide.IsTrialMode)
                {
                    SaveData();
                    isBeginSave = true;
                }
                else
                {
                    isExitScreen = true;
                }
            }

            // Storage state is only polled while no Guide window is visible, and it is checked
            // every frame until one of the outcomes below applies.
            if (!Guide.IsVisible && isBeginSave)
            {
                if (storageManager.IsNoSelectDevice())
                {
                    // When no device is selected, the message box warns the player and sets index
                    // 1, "No", as the default button.
                    if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
                    {
                        Guide.BeginShowMessageBox(
                            GameInput.GamePlayerIndex,
                            "保存先が選択されていません！",
                            "セーブを完了せずに、このままゲームを続けますか？",
                            noSelectStorageButtonsJa,
                            1,
                            MessageBoxIcon.Warning,
                            NoSelectStorageEventHandler,
                            null
                        );
                    }
                    else
                    {
                        Guide.BeginShowMessageBox(
                            GameInput.GamePlayerIndex,
                            "Storage has not been selected. ",
                            "Do you continue without saving?",
                            noSelectStorageButtonsEn,
                            1,
                            MessageBoxIcon.Warning,
                            NoSelectStorageEventHandler,
                            null
                        );
                    }
                }
                else if (storageManager.IsSaved())
                {
                    // A successful save shows the popup and starts the display timer below.
                    ScreenManager.AddScreen(saveFilePopup);
                    isSave = true;
                }
                else if (storageManager.IsSaveError() || storageManager.IsDisconnect())
                {
                    // On a save error or disconnect, both flags are reset so the next decide press
                    // tries to save again. The message box has only a back button and no callback.
                    isBeginSave = false;
                    isDecide = false;

                    if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
                    {
                        Guide.BeginShowMessageBox(
                            GameInput.GamePlayerIndex,
                            "保存中にエラーが発生しました。",
                            "保存機器を再度接続し直してください。",
                            saveErrorButtonsJa,
                            0,
                            MessageBoxIcon.Alert,
                            null,
                            null
                        );
                    }
                    else
                    {
                        Guide.BeginShowMessageBox(
                            GameInput.GamePlayerIndex,
                            "A write error occurred during operation!",
                            "Please reconnect the storage device.",
                            saveErrorButtonsEn,
                            0,
                            MessageBoxIcon.Alert,
                            null,
                            null
                        );
                    }
                    GC.Collect();
                }
            }

            if (isSave)
            {
                // saveFileTime is 120 frames' worth of TargetElapsedTime. At a target of 1/60 s
                // that is 2000 ms, after which the popup is removed and the screen exits.
                saveElapseTime += gameTime.ElapsedGameTime;

                if (saveElapseTime > saveFileTime)
                {
                    isSave = false;
                    isExitScreen = true;
                    ScreenManager.RemoveScreen(saveFilePopup);
                }
            }

            // The exit waits until the screen is active and no Guide window is open, so a pending
            // message box closes first. Setting TransitionOn stops this block from starting the
            // fade twice.
            if (isExitScreen && ScreenState == State.Active && !Guide.IsVisible)
            {
                ScreenManager.StartFadeScreen(FadeScreenType.Out, TransitionScreen.DefaultFadeTime);
                ScreenState = State.TransitionOn;
            }

            // After the fade-out finishes, the menu music starts, the next screens are queued, and
            // the background screen is told to open on mode select.
            if (ScreenState == State.TransitionOn && !ScreenManager.IsFading)
            {
                GameSound.PlayBgm(GameSound.Bgm.Menu);
                TransitionScreen.SetNextScreens(ScreenManager, new BackGroundScreenB(), new FallingScreen());
                BackGroundScreenB.BootScreen = BackGroundScreenB.Screen.ModeSelect;
            }
        }

        /// <summary>
        /// 1P・2P別更新
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        public override void UpdateInput(GameTime gameTime)
        {
            // Decide is accepted only when the screen is active, the Idle phase has been reached,
            // the button was just pressed, and the saved popup is not showing.
            if (ScreenState == State.Active && inputEnable && GameInput.IsJustDecision() && !isSave)
            {
                isDecide = true;
            }
        }

        /// <summary>
        /// 画像描画
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        public override void Draw(GameTime gameTime)
        {
            // The sprites draw themselves first, and the title and button icon are then drawn in a
            // separate sprite batch.
            winCountSprite.Draw(gameTime, ScreenManager);
            winIconSprite.Draw(gameTime, ScreenManager);
            bestRecordSprite.Draw(gameTime, ScreenManager);
            getMedalSprite.Draw(gameTime, ScreenManager);
            getPointSprite.Draw(gameTime, ScreenManager);
            rankUpSprite.Draw(gameTime, ScreenManager);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            //モードタイトル
            spriteBatch.Draw(modeTitleImage, modeTitlePos, modeTitleSourceRect, Color.White);
            if (inputEnable)
            {
                // The "next" button icon is drawn at the bottom right, only once input is enabled.
                buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Next, 0.1f, 0f, Alignment.BottomRight);
            }

            spriteBatch.End();

            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);
        }
    }
}
