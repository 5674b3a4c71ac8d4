/*
 * Lets the player turn controller vibration on or off and choose one of six voices, then on cancel
 * writes the choices to the profile and saves them before going back to mode select. UpdateInput
 * records the player's intent: X toggles a working vibration flag and starts a short test rumble,
 * Up and Down start a 200 ms plate slide to a neighbouring voice, and cancel copies the working
 * values into Profile while keeping the previous ones. Update then saves through StorageManager
 * when something changed outside trial mode. While the Guide is hidden it polls for a missing
 * device, success or an error, and it also animates the rumble shake and plate slide. A successful
 * save, continuing without saving, unchanged settings or trial mode lead to BeginTransition. A
 * "No" answer or a save error restores the previous values and keeps the screen open.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;
using GameInput = WELBEDOR.GameUtility.GameInput;

namespace WELBEDOR.GameScreen
{
    /// <summary>
    /// 設定変更を行うスクリーンクラス
    /// </summary>
    class OptionScreen : BaseScreen
    {
        /// <summary>
        /// ボイスの移動方向
        /// </summary>
        private enum VoicePlateMoveDirection
        {
            /// <summary>
            /// 上
            /// </summary>
            Up,

            /// <summary>
            /// 下
            /// </summary>
            Down,

            /// <summary>
            /// なし
            /// </summary>
            None,
        };

        #region variables

        /// <summary>
        /// Passed as the second SetVibration argument when the test rumble starts.
        /// </summary>
        const float vibrationStrength     = 1.0f;
        /// <summary>
        /// Degrees of sine angle swept over the 250 ms test, which is two full cycles of controller
        /// shake.
        /// </summary>
        const float maxSin                = 720.0f;
        /// <summary>
        /// Peak horizontal shake of the controller image, in pixels.
        /// </summary>
        const float maxVibrationX         = 20.0f;

        /// <summary>
        /// Created in LoadContent for this screen's own textures and unloaded and disposed in
        /// UnloadContent.
        /// </summary>
        ContentManager content;
        /// <summary>
        /// Built from the viewport and used only by SetImagePosition to place the title.
        /// </summary>
        Layout layout;

        //Imageの原点は中心

        //オプションタイトル
        Texture2D optionTitleImage;
        Vector2 optionTitlePos;
        /// <summary>
        /// Selects the 256x64 strip starting 192 px down in the shared Mode_Title texture.
        /// </summary>
        readonly Rectangle optionTitleSrcRect        = new Rectangle(0, 192, 256, 64);

        //コントローラー画像
        Texture2D controllerImage;
        /// <summary>
        /// Half the texture size, so the image is drawn centred on controllerPosition.
        /// </summary>
        Vector2 controllerOrigin;

        //バイブレーション
        Texture2D vibrationImage;
        /// <summary>
        /// The enabled and disabled messages are stacked 64 px apart in one texture, and
        /// DrawSelectVibration picks one based on isVibration.
        /// </summary>
        readonly Rectangle vibrationEnableRect       = new Rectangle(0, 0, 256, 64);
        readonly Rectangle vibrationDisableRect      = new Rectangle(0, 64, 256, 64);

        //キーガイド
        WELBEDOR.GameUtility.ButtonIconSprite buttonIcon;

        //終了フラグ
        bool isCancel;

        //セーブヘルパー
        StorageManager storageManager;

        //セーブ用
        readonly TimeSpan saveFileTime = TimeSpan.FromSeconds(2.0f);
        /// <summary>
        /// Accumulates while the save popup is shown with the Guide hidden, and the transition
        /// starts once it reaches saveFileTime.
        /// </summary>
        TimeSpan saveElapseTime;

        //各座標
        readonly Vector2 controllerPosition          = new Vector2(640, 300);
        readonly Vector2 vibrationMessagePos         = new Vector2(640, 600);
        /// <summary>
        /// Half of the 256x64 message strip, so the message is drawn centred on its position.
        /// </summary>
        readonly Vector2 vibrationMessageOrigin      = new Vector2(128f, 32f);

        //バイブレーションフラグ
        bool isVibration;

        //バイブレーションを行うかどうか
        bool isBeginVibration;
        /// <summary>
        /// Duration of the test rumble. Update calls ResetVibration once vibrationElapseTime
        /// reaches it.
        /// </summary>
        readonly TimeSpan changeVibrationTime        = TimeSpan.FromMilliseconds(250.0f);
        TimeSpan vibrationElapseTime;

        /// <summary>
        /// Current shake angle in degrees, advanced each frame of the test.
        /// </summary>
        float vibrationSinX;
        /// <summary>
        /// Horizontal pixel offset applied to the controller image, between -20 and 20.
        /// </summary>
        float vibrationX;

        //設定変更フラグ
        bool isChangeConfig;

        /// <summary>
        /// True from the SaveData call until the result is handled. While true, Update polls
        /// StorageManager each frame the Guide is hidden.
        /// </summary>
        bool isBeginSave;
        /// <summary>
        /// Set when the save succeeded, which starts the two-second popup timer.
        /// </summary>
        bool isSave;
        /// <summary>
        /// Set when the player picks "Yes" to continue without a storage device, which makes Update
        /// begin the transition.
        /// </summary>
        bool isNoSaveContinue;

        //変更前の設定
        bool prevVibration;
        /// <summary>
        /// Together with prevVibration, holds the Profile values from just before cancel wrote the
        /// working values. They are restored on "No" or on a save error.
        /// </summary>
        int prevVoiceType;

        /// <summary>
        /// Index 0 is "Yes" and index 1 is "No", which matches the indices
        /// NoSelectStorageEventHandler checks.
        /// </summary>
        string[] noSelectStorageButtonsJa = new string[]{ "はい", "いいえ" };
        string[] noSelectStorageButtonsEn = new string[] { "Yes", "No" };

        /// <summary>
        /// A single "Back" button, with no callback attached to the error box.
        /// </summary>
        string[] saveErrorButtonsEn = new string[] { "Back" };
        string[] saveErrorButtonsJa = new string[] { "戻る" };

        #endregion

        #region Initialization

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OptionScreen()
        {
        }

        /// <summary>
        /// ゲームアセットを読み込み
        /// </summary>
        public override void LoadContent()
        {
            content = new ContentManager(ScreenManager.Game.Services, "Content");
            layout = new Layout(ScreenManager.Game.GraphicsDevice.Viewport);
            // The key guide sprite needs the screen manager to load its textures.
            buttonIcon = new ButtonIconSprite();
            buttonIcon.LoadContent(ScreenManager);

            // Loaded through the shared Game.Content, unlike the other textures on this screen.
            optionTitleImage = ScreenManager.Game.Content.Load<Texture2D>(
                LocalizeManager.GetLocalizeAssetName(
                    @"Game2DTexture\Mode_Title", ScreenManager.Game.Content));
            controllerImage = content.Load<Texture2D>(
                LocalizeManager.GetLocalizeAssetName(
                    @"Game2DTexture\PlayReference", content));
            // The origin is the texture centre, used by DrawControllerImage.
            controllerOrigin.X = controllerImage.Width / 2f;
            controllerOrigin.Y = controllerImage.Height / 2f;
            vibrationImage = content.Load<Texture2D>(
                LocalizeManager.GetLocalizeAssetName(
                    @"Game2DTexture\VibrationSelectMessage", content));
            // The working flag starts from the stored profile and is only written back to Profile
            // on cancel.
            isVibration = Profile.IsVibration;

            voicePlate = content.Load<Texture2D>(
                LocalizeManager.GetLocalizeAssetName(
                    @"Game2DTexture\voice_sel", content));
            voiceFrame = content.Load<Texture2D>(
                LocalizeManager.GetLocalizeAssetName(
                    @"Game2DTexture\voice_sel_BG", content));
            // Each load starts with the plate at rest at its default position.
            voicePlatePosition = voicePlateDefaultPosition;
            voicePlateMoveDirection = VoicePlateMoveDirection.None;
            // The working voice starts at the stored one. The wrap logic keeps it in the range 0
            // to 5.
            voiceIndex = Profile.VoiceType;

            //ストレージマネージャーを取得
            storageManager =
                ScreenManager.Game.Services.GetService(typeof(StorageManager)) as StorageManager;

            // Runs after layout is created, because placement uses it.
            SetImagePosition();

            //プレゼンス変更
            Gamer.SignedInGamers[GameInput.GamePlayerIndex].Presence.PresenceMode =
                (GamerPresenceMode)51;

            //フェードイン
            ScreenManager.StartFadeScreen(FadeScreenType.In, 250);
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
        /// セーブデータ選択時のイベント
        /// </summary>
        /// <param name="result"></param>
        private void NoSelectStorageEventHandler(IAsyncResult result)
        {
            int? select = null;
            // Returns the chosen button index, or null if no button was chosen.
            select = Guide.EndShowMessageBox(result);
            // A null result (the box was dismissed) is treated the same as index 1, "No". Both
            // restore the stored settings and drop the pending save.
            if (!select.HasValue || select == 1)
            {
                //いいえが選択されたら振動フラグと声をもとに戻す
                Profile.IsVibration = prevVibration;
                Profile.VoiceType = prevVoiceType;
                isBeginSave = false;
                // Leaving here keeps isNoSaveContinue false, so the player stays on this screen.
                return;
            }

            //保存してよければボタンを押す以外の行為をさせない為にフラグを変える
            if (select == 0)
                isNoSaveContinue = true;
        }

        /// <summary>
        /// 各アセットを初期化
        /// </summary>
        private void SetImagePosition()
        {
            //画像の位置を定める
            optionTitlePos = layout.Place(new Vector2(optionTitleSrcRect.Width, optionTitleSrcRect.Height),
                0, 0, Alignment.TopLeft);
            optionTitlePos.X -= optionTitleSrcRect.Width * 0.25f;
            // Moves the placed point left by 64 px (a quarter of 256) and up by 32 px (half of
            // 64).
            optionTitlePos.Y -= optionTitleSrcRect.Height * 0.5f;
        }

        /// <summary>
        /// データをセーブする
        /// </summary>
        void SaveData()
        {
            //セーブを行う
            storageManager.Save(GameInput.GamePlayerIndex, (byte)Profile.Rank,
                Profile.TotalPoint, Profile.TotalGameCount, Profile.TotalWinCount,
                Profile.ConsecutiveWinCount, Profile.IsVibration, Profile.Medal, Profile.VoiceType,
                Profile.HandMotionType, Profile.ShakeMotionType, Profile.HandSizeType, Profile.IsSpecialFallEffect, Profile.IsSpecialBackGround,
                Profile.IsEnableAmenity, Profile.IsLoserDog);
        }

        /// <summary>
        /// スクリーン遷移を行う
        /// </summary>
        private void BeginTransition()
        {
            // Switching to TransitionOn stops the Active-only logic. Once the fade ends, the first
            // block in Update queues the background and falling screens.
            ScreenState = State.TransitionOn;
            ScreenManager.StartFadeScreen(FadeScreenType.Out, TransitionScreen.DefaultFadeTime);

            //モードセレクトに戻る
            BackGroundScreenB.BootScreen = BackGroundScreenB.Screen.ModeSelect;
        }


        #endregion

        #region Vibration

        /// <summary>
        /// バイブレーションのテスト
        /// </summary>
        private void BeginVibration()
        {
            // Starts the test rumble and resets the shake angle and offset, so each test begins
            // with the image centred.
            isBeginVibration = true;
            vibrationElapseTime = TimeSpan.Zero;

            GameInput.SetVibration(0.0f, vibrationStrength);

            vibrationSinX = 0;
            vibrationX = 0;
        }

        /// <summary>
        /// バイブレーションの解除
        /// </summary>
        private void ResetVibration()
        {
            // Stops the rumble and re-centres the controller image. It is called when the test
            // time ends and every frame of the transition.
            isBeginVibration = false;
            vibrationElapseTime = TimeSpan.Zero;

            GameInput.SetVibration(0.0f, 0.0f);

            vibrationSinX = 0;
            vibrationX = 0;
        }

        #endregion

        #region VAC

        /// <summary>
        /// ボイスプレートの移動
        /// </summary>
        /// <param name="gameTime"></param>
        void MoveVoicePlate(GameTime gameTime)
        {
            // Slides the plate 50 px over 200 ms, which is 0.25 px per ms or about 4.2 px in a
            // 16.7 ms frame. Once the offset passes ±50, the slide ends, the index steps with
            // wraparound and the new voice is previewed.
            if (voicePlateMoveDirection == VoicePlateMoveDirection.Up)
            {
                voicePlateMoveValue -=
                    voicePlateMovePosition.Y / (float)voicePlateMoveTime.TotalMilliseconds *
                    (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                // The Up slide ends when the offset passes -50. The offset is then reset and
                // voiceIndex steps back, wrapping from 0 to 5.
                if (voicePlateMoveValue < -voicePlateMovePosition.Y)
                {
                    voicePlateMoveValue = 0;
                    voicePlateMoveDirection = VoicePlateMoveDirection.None;
                    voiceIndex -= 1;
                    if (voiceIndex < 0)
                        voiceIndex = 5;
                    // Plays the preview line in the newly selected voice.
                    GameSound.PlayGameVoice(GameSound.GameVoice.call_3_one, (GameSound.GameVoiceType)voiceIndex);
                }
            }
            else if (voicePlateMoveDirection == VoicePlateMoveDirection.Down)
            {
                voicePlateMoveValue +=
                    voicePlateMovePosition.Y / (float)voicePlateMoveTime.TotalMilliseconds *
                    (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                // The Down slide ends past +50 and voiceIndex steps forward, wrapping from 5 to 0.
                if (voicePlateMoveValue > voicePlateMovePosition.Y)
                {
                    voicePlateMoveValue = 0;
                    voicePlateMoveDirection = VoicePlateMoveDirection.None;
                    voiceIndex += 1;
                    if (voiceIndex >= 6)
                        voiceIndex = 0;
                    GameSound.PlayGameVoice(GameSound.GameVoice.call_3_one, (GameSound.GameVoiceType)voiceIndex);
                }
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// フレームワークの更新
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            //フェード中でなく遷移中なら
            if (ScreenManager.IsFading == false && ScreenState == State.TransitionOn)
            {
                //バイブレーションOFF
                ResetVibration();

                //スクリーン停止に成ったら戻る
                TransitionScreen.SetNextScreens(ScreenManager,
                    new BackGroundScreenB(), new FallingScreen());
            }
            //Updateに余計な処理が入らないようにここで吸収
            if (ScreenState == State.Active)
            {
                //戻る
                if (isCancel)
                {
                    // isChangeConfig is set on cancel only if the working vibration or voice
                    // differs from the stored profile.
                    if (isChangeConfig)
                    {
                        // In trial mode no save is attempted and the screen leaves straight away.
                        if (!Guide.IsTrialMode)
                        {
                            // The guard makes SaveData run only once for each cancel.
                            if (isBeginSave == false)
                            {
                                isBeginSave = true;
                                isChangeConfig = false;
                                // Clearing isCancel and isChangeConfig stops this branch from
                                // running again while the save is pending.
                                isCancel = false;

                                // The save writes every profile field, including the vibration and
                                // voice values that cancel just committed.
                                SaveData();
                            }
                        }
                        else
                        {
                            BeginTransition();
                        }
                    }
                    else
                    {
                        BeginTransition();
                    }
                }

                // ガイドが表示されていないかつ保存可媚だったら
                if (Guide.IsVisible == false && isBeginSave == true)
                {
                    //ストレージが選択されていない場合
                    if (storageManager.IsNoSelectDevice() == true)
                    {
                        // 多言語対応
                        if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
                        {
                            // The default button is index 1 ("No"), and the answer arrives in
                            // NoSelectStorageEventHandler. While the box is visible, the polling
                            // block above is skipped.
                            Guide.BeginShowMessageBox(GameInput.GamePlayerIndex,
                                       "保存先が選択されていません！",
                                       "セーブを完了せずに、このままゲームを続けますか？",
                                       noSelectStorageButtonsJa, 1, MessageBoxIcon.Warning,
                                       new AsyncCallback(NoSelectStorageEventHandler), null);
                        }
                        else
                        {
                            Guide.BeginShowMessageBox(GameInput.GamePlayerIndex,
                                       "Storage has not been selected. ",
                                       "Do you continue without saving?",
                                       noSelectStorageButtonsEn, 1, MessageBoxIcon.Warning,
                                       new AsyncCallback(NoSelectStorageEventHandler), null);
                        }
                    }
                    //セーブした場合
                    else if (storageManager.IsSaved() == true)
                    {
                        // On success a popup is added and isSave starts the two-second display
                        // timer.
                        ScreenManager.AddScreen(new SaveFilePopup());
                        isSave = true;
                    }
                    //セーブ中にエラーが発生したら
                    else if (storageManager.IsSaveError() == true ||
                        storageManager.IsDisconnect() == true)
                    {
                        // Clearing isBeginSave ends the polling. The stored settings are
                        // restored as in the "No" path.
                        isBeginSave = false;
                        //振動フラグと声をもとに戻す
                        Profile.IsVibration = prevVibration;
                        Profile.VoiceType = prevVoiceType;

                        // 多言語対応
                        if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
                        {
                            // The error box has a single button with default index 0 and no
                            // callback. The screen stays active so the player can try again.
                            Guide.BeginShowMessageBox(GameInput.GamePlayerIndex,
                                "保存中にエラーが発生しました。",
                                "保存機器を再度接続し直してください。",
                                saveErrorButtonsJa, 0, MessageBoxIcon.Error,
                                null, null);
                        }
                        else
                        {
                            Guide.BeginShowMessageBox(GameInput.GamePlayerIndex,
                                "A write error occurred during operation!",
                                "Please reconnect the storage device.",
                                saveErrorButtonsEn, 0, MessageBoxIcon.Error,
                                null, null);
                        }
                    }
                }
                //一定時間ポップアップ表記
                if (Guide.IsVisible == false && isSave == true)
                {
                    saveElapseTime += gameTime.ElapsedGameTime;
                    // At about 16.7 ms per frame, two seconds is roughly 120 frames with the Guide
                    // hidden.
                    if (saveElapseTime >= saveFileTime)
                    {
                        ScreenManager.RemoveScreen(new SaveFilePopup());
                        // The return to mode select starts only after the popup has been shown for
                        // the full time.
                        BeginTransition();
                        isSave = false;
                    }
                }

                // Set by a "Yes" answer, so the screen leaves without saving once the message box
                // has closed.
                if (Guide.IsVisible == false && isNoSaveContinue == true)
                {
                    BeginTransition();
                }

                //振動テスト中だったら
                if (isBeginVibration == true)
                {
                    vibrationElapseTime += gameTime.ElapsedGameTime;

                    // The angle grows by 720/250 = 2.88 degrees per ms, which is about 48 degrees
                    // in a 16.7 ms frame, and reaches two full turns at 250 ms.
                    vibrationSinX += maxSin /
                        (float)changeVibrationTime.TotalMilliseconds *
                        (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                    // The sine keeps the offset between -20 and +20 px. For example, an angle of
                    // 90 degrees gives +20.
                    vibrationX = maxVibrationX * (float)Math.Sin(MathHelper.ToRadians(vibrationSinX));

                    // The shake stops once 250 ms have passed, which also re-centres the image.
                    if (vibrationElapseTime >= changeVibrationTime)
                    {
                        ResetVibration();
                    }
                }

                // The plate slide advances only while the screen is Active.
                MoveVoicePlate(gameTime);
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// 入力の更新処理
        /// </summary>
        /// <param name="gameTime"></param>
        public override void UpdateInput(GameTime gameTime)
        {
            //スクリーンが正常に起動中だったら
            if (ScreenState == State.Active)
            {
                //かける
                if (GameInput.IsJustCancel())
                {
                    // Cancel is ignored during a slide, so the committed voice is always a settled
                    // index.
                    if (voicePlateMoveDirection != VoicePlateMoveDirection.None)
                        return;
                    isCancel = true;
                    // Only a difference from the stored profile marks the settings as changed.
                    // Toggling twice counts as no change.
                    if (isVibration != Profile.IsVibration)
                        isChangeConfig = true;
                    if (voiceIndex != Profile.VoiceType)
                        isChangeConfig = true;

                    // The values are captured before Profile is overwritten, so "No" or a save
                    // error can put them back.
                    prevVibration = Profile.IsVibration;
                    prevVoiceType = Profile.VoiceType;

                    Profile.IsVibration = isVibration;
                    Profile.VoiceType = voiceIndex;

                    //キャンセルSREを再生
                    GameSound.PlaySe(GameSound.Se.Cancel);
                }
                //バイブレーションの設定
                else if (GameInput.IsJustXDown())
                {
                    // Only switching vibration on plays the test rumble. Switching it off leaves
                    // any running test to end on its timer.
                    isVibration = !isVibration;
                    if (isVibration)
                    {
                        BeginVibration();
                    }
                }
                //声選択
                else if (GameInput.IsJustDown())
                {
                    // Only one slide runs at a time, and presses during a slide are dropped.
                    if (voicePlateMoveDirection != VoicePlateMoveDirection.None)
                        return;

                    voicePlateMoveDirection = VoicePlateMoveDirection.Down;

                    // Stops the current voice's preview before sliding to the next one.
                    GameSound.StopGameVoice(GameSound.GameVoice.call_3_one, (GameSound.GameVoiceType)voiceIndex);
                }
                else if (GameInput.IsJustUp())
                {
                    if (voicePlateMoveDirection != VoicePlateMoveDirection.None)
                        return;

                    voicePlateMoveDirection = VoicePlateMoveDirection.Up;

                    GameSound.StopGameVoice(GameSound.GameVoice.call_3_one, (GameSound.GameVoiceType)voiceIndex);
                }
            }
        }

        /// <summary>
        /// フレームワークの描画
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Immediate sorting with SaveState, followed by SpriteBatchHelper.Restore after End,
            // keeps device state consistent for other screens.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend,
                SpriteSortMode.Immediate, SaveStateMode.SaveState);

            //セッションタイトル画像の描画
            spriteBatch.Draw(optionTitleImage, optionTitlePos, optionTitleSrcRect, Color.White);
            //バイブ画像の描画
            DrawControllerImage(spriteBatch);
            DrawSelectVibration(spriteBatch);
            DrawVoicePlate(spriteBatch);
            //キーガイド描画
            buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Cancel, 0.1f, 0.0f, Alignment.BottomRight);
            // The key guide icons are drawn at 0.1 and 0.2 offsets from the bottom-right corner.
            buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Vibration, 0.2f, 0.0f, Alignment.BottomRight);

            spriteBatch.End();

            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);
        }

        /// <summary>
        /// Draws the controller image centred on (640, 300), moved sideways by the current shake
        /// offset.
        /// </summary>
        private void DrawControllerImage(SpriteBatch spriteBatch)
        {
            Vector2 controllerImagePos = controllerPosition;
            controllerImagePos.X += vibrationX;

            spriteBatch.Draw(controllerImage, controllerImagePos, null,
                Color.White, 0.0f, controllerOrigin, 1.0f, SpriteEffects.None, 1.0f);
        }

        /// <summary>
        /// Draws the enabled or disabled strip centred 130 px left of the message position, at
        /// (510, 600).
        /// </summary>
        private void DrawSelectVibration(SpriteBatch spriteBatch)
        {
            if (isVibration == true)
            {
                spriteBatch.Draw(vibrationImage,
                    new Vector2(vibrationMessagePos.X - 130, vibrationMessagePos.Y),
                    vibrationEnableRect, Color.White, 0.0f, vibrationMessageOrigin,
                    1.0f, SpriteEffects.None, 1.0f);
            }
            else
            {
                spriteBatch.Draw(vibrationImage,
                    new Vector2(vibrationMessagePos.X - 130, vibrationMessagePos.Y),
                    vibrationDisableRect, Color.White, 0.0f, vibrationMessageOrigin,
                    1.0f, SpriteEffects.None, 1.0f);
            }
        }

        /// <summary>
        /// Cross-fades two voice plates while sliding. With an offset of 25, moveColor is 0.5, so
        /// the current plate and the incoming plate both get alpha 127. At rest the current plate
        /// is fully opaque.
        /// </summary>
        private void DrawVoicePlate(SpriteBatch spriteBacth)
        {
            //移動方向で不透明度設定
            Color color = Color.White;
            Color newColor = Color.White;
            float moveColor = Math.Abs(voicePlateMoveValue) / voicePlateMovePosition.Y;
            color.A = (byte)(255 * (1 - moveColor));
            newColor.A = (byte)(255 * moveColor);

            // colorUpIndex is the next voice (5 wraps to 0) and colorDownIndex is the previous one
            // (0 wraps to 5). These match the index MoveVoicePlate will select at the end of a
            // Down or Up slide.
            int colorUpIndex = voiceIndex + 1;
            if (colorUpIndex >= 6)
                colorUpIndex = 0;
            int colorDownIndex = voiceIndex - 1;
            if (colorDownIndex < 0)
                colorDownIndex = 5;

            // The source row is voiceIndex × 64 px in the voice sheet. The plate is drawn at x 670
            // and shifted vertically by the slide offset.
            spriteBacth.Draw(voicePlate, new Rectangle((int)voicePlatePosition.X - 130,
                (int)voicePlatePosition.Y + (int)voicePlateMoveValue,
                (int)voicePlateSize.X, (int)voicePlateSize.Y),
                new Rectangle(0, (int)voicePlateSize.Y * voiceIndex,
                (int)voicePlateSize.X, (int)voicePlateSize.Y), color);

            if (voicePlateMoveDirection == VoicePlateMoveDirection.Down)
            {
                // During a Down slide the incoming plate starts 50 px above and moves down into
                // place as the offset grows.
                spriteBacth.Draw(voicePlate, new Rectangle((int)voicePlatePosition.X - 130,
                (int)(voicePlatePosition.Y + voicePlateMoveValue - voicePlateMovePosition.Y),
                (int)voicePlateSize.X, (int)voicePlateSize.Y),
                new Rectangle(0, (int)voicePlateSize.Y * colorUpIndex,
                (int)voicePlateSize.X, (int)voicePlateSize.Y), newColor);
            }
            else if (voicePlateMoveDirection == VoicePlateMoveDirection.Up)
            {
                // During an Up slide the incoming plate starts 50 px below and moves up into
                // place.
                spriteBacth.Draw(voicePlate, new Rectangle((int)voicePlatePosition.X - 130,
                (int)(voicePlatePosition.Y + voicePlateMoveValue + voicePlateMovePosition.Y),
                (int)voicePlateSize.X, (int)voicePlateSize.Y),
                new Rectangle(0, (int)voicePlateSize.Y * colorDownIndex,
                (int)voicePlateSize.X, (int)voicePlateSize.Y), newColor);
            }

            // The frame is drawn last, 30 px above the plate position, so it sits on top of both
            // plates.
            spriteBacth.Draw(voiceFrame, new Vector2(voicePlatePosition.X - 130, voicePlatePosition.Y - 30), Color.White);
        }

        /// <summary>
        /// Slide distance for one voice step, in pixels.
        /// </summary>
        private readonly Vector2 voicePlateMovePosition = new Vector2(0, 50);
        /// <summary>
        /// Resting position of the plate. It is offset by -130 in x when drawn.
        /// </summary>
        private readonly Vector2 voicePlateDefaultPosition = new Vector2(800, 570);
        /// <summary>
        /// Draw size of a plate and the height of one row in the voice sheet.
        /// </summary>
        private readonly Vector2 voicePlateSize = new Vector2(256, 64);
        /// <summary>
        /// Time a full 50 px slide takes.
        /// </summary>
        private readonly TimeSpan voicePlateMoveTime = TimeSpan.FromMilliseconds(200.0f);

        private Texture2D voiceFrame;
        private Texture2D voicePlate;
        /// <summary>
        /// Selected voice, kept in the range 0 to 5 and written to Profile.VoiceType on cancel.
        /// </summary>
        private int voiceIndex;
        private Vector2 voicePlatePosition;
        /// <summary>
        /// Signed slide offset in pixels. It grows toward ±50 during a slide and is reset to 0 when
        /// the slide ends.
        /// </summary>
        private float voicePlateMoveValue;
        private VoicePlateMoveDirection voicePlateMoveDirection;
        #endregion
    }
}
