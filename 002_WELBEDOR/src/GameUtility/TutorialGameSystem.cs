/*
 * Runs a two-player tutorial match, the human in slot 0 against one CPU, as a state machine over
 * SubScene that Update(gameTime, screenManager) steps once per frame. Update runs nothing while
 * another screen is stacked, a tutorial message is open or the screen is fading. UpdateInput
 * writes the human's trigger values into playerInfo[0], AIFingerSelect writes the CPU's, and
 * UpdateFinger turns both into hand keyframes. A number chosen by the parent leads to
 * JudgementTurn, then to RemoveHand on success or back to NumberSelect on failure. Result ends
 * with a fade-out to the result screens, and messages are queued at fixed points along the way.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameScreen;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// チュートリアルの動作を制御するクラス
    /// </summary>
    internal class TutorialGameSystem : GameSystem
    {
        // 最大プレイヤー人数
        const int tutorialMaxPlayer = 2;

        // 図解シーンの画像が５枚なので
        const int endOneLoopTurn = 5;

        // CPUの考える最大待ち時間
        readonly TimeSpan aiThinkTime = TimeSpan.FromSeconds(3);

        /// <summary>
        /// CPUが考えている時間
        /// </summary>
        private TimeSpan aiTimeCount;

        /// <summary>
        /// プレイヤーの情報
        /// </summary>
        private List<PlayerInfo> playerInfo;

        /// <summary>
        /// 現在実行しているサブシーンの種類
        /// </summary>
        public SubScene Scene { get; set; }

        /// <summary>
        /// サブシーンの種類
        /// </summary>
        public enum SubScene
        {
            Setting,            // 初期設定シーン
            Waiting,            // スタートを待っているシーン
            SetParent,          // 親を決めるシーン
            NumberSelect,       // 親が数字を決めているシーン
            JudgementTurn,      // 判定シーン
            RemoveHand,         // 負けたプレイヤーの手を剥す処理のシーン
            Result              // 結果発表シーン
        };

        /// <summary>
        /// チュートリアルメッセージクラス
        /// </summary>
        private TutorialMessageControl tutorialMessage;

        /// <summary>
        /// ポーズ画面
        /// </summary>
        private PauseScreen pauseScreen;

        /// <summary>
        /// CPU操作
        /// </summary>
        private AIControl aiControl;

        /// <summary>
        /// トランジション演出を行っているか
        /// </summary>
        private bool isTransition;

        /// <summary>
        /// ゲームが終了したか
        /// </summary>
        private bool isGameFinish;

        /// <summary>
        /// Player slot 0 takes the gamertag of the signed-in gamer at GameInput.GamePlayerIndex.
        /// Every other slot draws random CPU names until its name matches no other slot. With two
        /// players, this redraw only happens when the CPU name equals the gamertag.
        /// </summary>
        public TutorialGameSystem(ContentManager content)
            : base(content)
        {
            GameRule.PlayerNumber = tutorialMaxPlayer;
            GameRule.PlayerOrder = 1;

            Random random = new Random();
            playerName = new string[GameRule.PlayerNumber];
            for (int index = 0; index < GameRule.PlayerNumber; index++)
            {
                if (index == 0)
                {
                    playerName[index] = Gamer.SignedInGamers[GameInput.GamePlayerIndex].Gamertag;
                }
                else
                {
                    // breakFlag is set back to true before each draw, and any clash found by the
                    // inner loop clears it, which forces another draw.
                    bool breakFlag = false;
                    while (!breakFlag)
                    {
                        breakFlag = true;
                        playerName[index] = CpuNames.GetName(random.Next(CpuNames.Names.Length));

                        for (int index2 = 0; index2 < GameRule.PlayerNumber; index2++)
                        {
                            if (playerName[index] == playerName[index2] && index != index2)
                            {
                                breakFlag = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One PlayerInfo is created per player before the first scene runs, because UpdateParent,
        /// UpdateFinger and UpdateInput index playerInfo directly.
        /// </summary>
        public override void Initialize(ScreenManager screenManager)
        {
            // リストの初期化
            playerInfo = new List<PlayerInfo>();
            for (int index = 0; index < GameRule.PlayerNumber; index++)
            {
                // プレイヤー情報を初期化
                playerInfo.Add(new PlayerInfo());
            }

            // チュートリアルシーンへ
            ChangeScene(SubScene.Setting);

            isTransition = false;

            base.Initialize(screenManager);
        }

        /// <summary>
        /// Update and UpdateInput dereference tutorialMessage, and the game loop uses pauseScreen
        /// and aiControl, so this must run before the first Update.
        /// </summary>
        public void LoadContent(ScreenManager screenManager)
        {
            // 舞台のロード
            base.LoadContent();
            InitializeBackground(Content, RoomVariety.Coliseum);

            tutorialMessage = new TutorialMessageControl();
            tutorialMessage.LoadContent(screenManager, Content);
            tutorialMessage.Initialize();

            pauseScreen = new PauseScreen();
            aiControl = new AIControl();
            aiControl.Initialize();
        }

        /// <summary>
        /// 素材の削除
        /// </summary>
        public override void UnloadContent()
        {
            // The message control is disposed and its reference cleared, so a later UnloadContent
            // call skips it.
            base.UnloadContent();

            // チュートリアルメッセージの削除
            if (tutorialMessage != null)
            {
                tutorialMessage.Dispose();
                tutorialMessage = null;
            }

            if (aiControl != null)
            {
                aiControl = null;
            }
        }

        /// <summary>
        /// チュートリアルシーンへ変更する
        /// </summary>
        /// <param name="scene">移行するシーンの種類</param>
        protected void ChangeScene(SubScene scene)
        {
            Scene = scene;
            // sceneTimer is set back to -1 so the next scene starts with a fresh counter.
            // IsSceneFirstFrame and the 60-tick check in NumberSelectScene both read this counter.
            sceneTimer = -1;
        }

        /// <summary>
        /// 親の情報を更新
        /// </summary>
        protected override void UpdateParent()
        {
            // Only the slot equal to parentNumber ends up with IsParent true. If parentNumber is
            // outside 0..1, no slot is marked as parent.
            for (int index = 0; index < tutorialMaxPlayer; index++)
            {
                playerInfo[index].IsParent = false;
                if (parentNumber == index)
                {
                    playerInfo[index].IsParent = true;
                }
            }
        }

        /// <summary>
        /// AIが親の時、数字を返すか決める
        /// </summary>
        private void AINumberThink(GameTime gameTime)
        {
            // This runs only when the CPU is parent. Elapsed time adds up each frame, and the
            // first frame that goes strictly past three seconds picks the number. At 60 frames per
            // second that is about frame 181. aiTimeCount is zeroed only when it fires, so the
            // next CPU turn counts from zero again.
            if (!playerInfo[0].IsParent)
            {
                aiTimeCount += gameTime.ElapsedGameTime;
                if (aiTimeCount > aiThinkTime)
                {
                    aiTimeCount = TimeSpan.Zero;
                    // The CPU's decision follows the same steps as the human's in UpdateInput. All
                    // raised-finger flags and hand keyframes are cleared before judgment begins.
                    turnParameter.SelectedNumber = aiControl.SelectNumber(numberSelector.MaxNumber);

                    numberSelector.IsDecisionAnimation = true;

                    for (int index = 0; index < GameRule.PlayerNumber; index++)
                    {
                        playerData[index].IsLeftUp = false;
                        playerData[index].IsRightUp = false;
                        playerStatus[index].LeftHand.targetKeyFrame = TimeSpan.Zero;
                        playerStatus[index].RightHand.targetKeyFrame = TimeSpan.Zero;
                    }

                    // コール
                    Random rand = new Random();
                    // Next(3) returns 0, 1 or 2, which map to Slow, Normal and Fast, so every
                    // branch assigns callSpeed.
                    int type = rand.Next(3);
                    if (type == 0)
                    {
                        callSpeed = CallSpeed.Slow;
                    }
                    else if (type == 1)
                    {
                        callSpeed = CallSpeed.Normal;

                    }
                    else if (type == 2)
                    {
                        callSpeed = CallSpeed.Fast;
                    }

                    ChangeScene(SubScene.JudgementTurn);
                }
            }
        }

        /// <summary>
        /// AIの入力
        /// </summary>
        private void AIFingerSelect()
        {
            // The loop starts at 1 because slot 0 is the human, whose fingers come from
            // UpdateInput. The true or false first argument tells AIControl whether this CPU is
            // the parent this turn.
            for (int playerIndex = 1; playerIndex < GameRule.PlayerNumber; playerIndex++)
            {
                if (playerIndex == parentNumber)
                {
                    // プレイヤーが親ならば
                    playerData[playerIndex].IsLeftUp = aiControl.LeftFingerControl(true, playerData[playerIndex].IsLeftUp, playerData[playerIndex].IsLeftWin, playerData[playerIndex].IsRightWin);
                    playerData[playerIndex].IsRightUp = aiControl.RightFingerControl(true, playerData[playerIndex].IsRightUp, playerData[playerIndex].IsLeftWin, playerData[playerIndex].IsRightWin);
                }
                else
                {
                    playerData[playerIndex].IsLeftUp = aiControl.LeftFingerControl(false, playerData[playerIndex].IsLeftUp, playerData[playerIndex].IsLeftWin, playerData[playerIndex].IsRightWin);
                    playerData[playerIndex].IsRightUp = aiControl.RightFingerControl(false, playerData[playerIndex].IsRightUp, playerData[playerIndex].IsLeftWin, playerData[playerIndex].IsRightWin);
                }

                // The CPU's boolean finger choice becomes a trigger value of 0 or 1. UpdateFinger
                // can then feed CPU and human, whose values come from analog triggers, through the
                // same UpdateTargetKeyframe path.
                playerInfo[playerIndex].LeftTriggerValue = 0f;
                playerInfo[playerIndex].RightTriggerValue = 0f;
                if (playerData[playerIndex].IsLeftUp)
                {
                    playerInfo[playerIndex].LeftTriggerValue = 1f;
                }
                if (playerData[playerIndex].IsRightUp)
                {
                    playerInfo[playerIndex].RightTriggerValue = 1f;
                }

                // 出し方を忘れる
                aiControl.ResetFinger();
            }
        }

        /// <summary>
        /// 制限時間を超えた時の処理
        /// </summary>
        private void LimitOverProcess()
        {
            // 現在選択中の数字で決定する
            timeLimitter.Initialize();

            // This is reached when time runs out. It takes whatever number the selector currently
            // shows and applies the same reset as a manual call, but the call speed is always
            // Normal.
            turnParameter.SelectedNumber = numberSelector.GetDecisionNumber();
            medalSprite.CheckSelectNumber(turnParameter.SelectedNumber);
            GameSound.PlaySe(GameSound.Se.Decision);
            numberSelector.IsDecisionAnimation = true;

            for (int index = 0; index < tutorialMaxPlayer; index++)
            {
                playerData[index].IsLeftUp = false;
                playerData[index].IsRightUp = false;
                playerStatus[index].LeftHand.targetKeyFrame = TimeSpan.Zero;
                playerStatus[index].RightHand.targetKeyFrame = TimeSpan.Zero;
            }

            // コール
            callSpeed = CallSpeed.Normal;

            ChangeScene(SubScene.JudgementTurn);
        }

        /// <summary>
        /// プレイヤーの指のキーフレームを決める
        /// </summary>
        protected override void UpdateFinger()
        {
            // The trigger values are written in UpdateInput for slot 0 and in AIFingerSelect for
            // CPUs, so this must run after them to show the latest choice.
            for (int index = 0; index < GameRule.PlayerNumber; index++)
            {
                UpdateTargetKeyframe(index, playerInfo[index].LeftTriggerValue,
                                               playerInfo[index].RightTriggerValue);
            }

        }

        /// <summary>
        /// 設定シーン
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        public override void SettingScene(GameTime gameTime)
        {
            // The setting scene lasts one frame: it starts the start sprite and moves straight to
            // Waiting.
            base.SettingScene(gameTime);

            // 「始め」表示開始
            gameStartSprite.StartAnimation();
            ChangeScene(SubScene.Waiting);
        }

        /// <summary>
        /// 開始を待っているシーン
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        public override void WaitingScene(GameTime gameTime)
        {
            base.WaitingScene(gameTime);

            // On the frame the start sprite finishes, the game is marked started and the start
            // message is queued. Update skips scenes while a message is active, so the move to
            // SetParent happens on a later frame that reaches this scene again.
            UpdateHandMotion(gameTime);
            if (gameStartSprite.IsFinish && !IsGameStart)
            {
                IsGameStart = true;
                GameSound.PlayBgm(GameSound.Bgm.Battle);
                
                // 開始前の指示をキュー
                tutorialMessage.RegistMessage(TutorialMessageControl.MessageType.StartMessage);
            }
            else if (IsGameStart)
            {
                ChangeScene(SubScene.SetParent);
                tutorialMessage.RegistMessage(TutorialMessageControl.MessageType.SetParent);
            }
        }

        /// <summary>
        /// 親を決める演出
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        public override void SetParentScene(GameTime gameTime)
        {
            // In the tutorial the human is always the first parent, so parentNumber is fixed to 0
            // rather than drawn.
            if (IsSceneFirstFrame())
            {
                // プレイヤーが親
                parentNumber = 0;
                parentSelectSprite.RegistAnimation(parentNumber);
                cameraMotion.Initialize();
                cameraMotion.Start(gameTime);
            }

            if (parentSelectSprite.IsAnimationFinish)
            {
                UpdateParent();

                // Clearing IsAnimationFinish makes this block run once. The parent flags are
                // updated, and the fight call starts. When the fight call finishes, the scene
                // moves to NumberSelect.
                parentSelectSprite.IsAnimationFinish = false;
                fightCallSprite.StartAnimation();
                GameSound.PlaySe(GameSound.Se.GameStart);
            }

            if (fightCallSprite.IsFinish)
            {
                ChangeScene(SubScene.NumberSelect);
            }

            UpdateFinger();

            base.SetParentScene(gameTime);
        }

        /// <summary>
        /// 親が選んでいるシーン
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        public override void NumberSelectScene(GameTime gameTime)
        {
            if (IsSceneFirstFrame())
            {
                // The number selection is set up once per entry. The number-select message and the
                // time limit are started only when the human is parent, so a CPU turn has no time
                // limit here.
                BeginNumberSelect();
                if (parentNumber == 0)
                {
                    tutorialMessage.RegistMessage(TutorialMessageControl.MessageType.NumberSelect);
                    timeLimitter.Begin();
                }
            }

            // With a CPU parent, the other-turn message is registered once sceneTimer reaches 60,
            // and again on every later frame while the scene lasts.
            if(parentNumber != 0 && sceneTimer >= 60)
            {
                tutorialMessage.RegistMessage(TutorialMessageControl.MessageType.OtherTurn);
            }

            UpdateFinger();

            AINumberThink(gameTime);

            // 制限時間が過ぎていて、一定時間操作していない場合
            if (timeLimitter.IsFinish && !numberSelector.IsMove)
            {
                // 制限時間停止
                timeLimitter.Stop();
                // The timeout takes effect only when the limit has passed and the selector is not
                // moving, so an animation already in progress is allowed to settle first.
                LimitOverProcess();
            }

            base.NumberSelectScene(gameTime);
        }

        /// <summary>
        /// プレイヤーの指を上げた状態かを判定するシーン
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        public override void JudgementTurnScene(GameTime gameTime)
        {
            // Hand motion is updated only until the judgment wait starts. After that,
            // ReturnShakeDefault takes over the hands.
            if (judgmentWaitTimer == TimeSpan.Zero)
            {
                UpdateHandMotion(gameTime);
            }

            // When the number animation reports done, the number is marked decided, the
            // finger-control message is queued, and the call starts at the chosen callSpeed.
            if (numberSelector.DecisionNumberAnimation(gameTime))
            {
                turnParameter.IsNumberDecision = true;
                tutorialMessage.RegistMessage(TutorialMessageControl.MessageType.ControlFinger);
                StartIsseno(callSpeed);
            }

            if (turnParameter.IsNumberDecision && !isJudgmentComplete)
            {
                // 自分が親ならコールを登録
                if (parentNumber == 0 && decisionTimer == decisionCount)
                {
                    // decisionTimer equals decisionCount only before its first decrement, so the
                    // human parent's own call is registered once per turn.
                    decideMyCallSprite.RegistAnimation(turnParameter.SelectedNumber,
                        voiceType[parentNumber]);
                }

                decisionTimer -= gameTime.ElapsedGameTime;

                // This block runs on the frame the call finishes, while judgmentWaitTimer is still
                // zero. Adding elapsed time at its end makes the timer nonzero, so the block never
                // repeats and the else branch takes over.
                if (judgmentWaitTimer == TimeSpan.Zero && callSprite.IsFinish)
                {
                    callSprite.IsFinish = false;

                    if (parentNumber == 0)
                    {
                        decideMyCallSprite.StartCall();
                    }
                    else
                    {
                        decideCallSprite.RegistAnimation(defaultPosition, playerStatus[parentNumber].rotate,
                            turnParameter.SelectedNumber,
                            voiceType[parentNumber]);
                    }

                    isQuickMotion = true;

                    // The CPU's fingers are chosen only at this moment. They are then pushed into
                    // keyframes, and the fingers raised by all players are counted for judgment.
                    AIFingerSelect();
                    UpdateFinger();

                    // モーションが完了したら、判定を出す
                    AddUpCountSprite();

                    // メダルの判定
                    medalSprite.CheckFinger(
                        playerData[0].IsLeftWin, playerData[0].IsRightWin,
                        playerData[0].IsLeftUp, playerData[0].IsRightUp);

                    // 立っている指の数を数える
                    turnParameter.UpCount = CountUpFingers();

                    judgmentWaitTimer += gameTime.ElapsedGameTime;
                }
                else if (judgmentWaitTimer > TimeSpan.Zero)
                {
                    // Each enabled player's shake is eased back toward keyframe 0, with
                    // ReturnShakeDefault called twice per frame.
                    for (int index = 0; index < GameRule.PlayerNumber; index++)
                    {
                        if (playerStatus[index].Enable)
                        {
                            // プレイヤーを振るモーションから純粋なキーフレーム０に戻す
                            ReturnShakeDefault(gameTime, ref playerStatus[index]);
                            ReturnShakeDefault(gameTime, ref playerStatus[index]);
                        }
                    }

                    judgmentWaitTimer += gameTime.ElapsedGameTime;

                    // Once the wait passes upCountStartTime, the up-count animation is started
                    // again on every later frame.
                    if (judgmentWaitTimer > upCountStartTime)
                    {
                        upCountSprite.StartAnimation(true);
                    }
                }

                // UpCountアニメーションの終了を監視
                if (upCountSprite.IsStandby)
                {
                    // When the up-count animation reaches standby, judgment is closed.
                    // JudgmentCount then decides turnParameter.IsSuccess, which is passed to
                    // EndAnimation.
                    isQuickMotion = false;
                    isJudgmentComplete = true;

                    // 立っている指の数を判定する
                    JudgmentCount();
                    upCountSprite.EndAnimation(turnParameter.IsSuccess);
                }
            }

            // リザルトシーン終了の確認
            if (decideCallSprite.IsFinish || decideMyCallSprite.IsFinish)
            {
                // On success, the parent's first win takes the right hand. A parent that had
                // already won the right hand wins with the left, and the match moves to RemoveHand
                // either way.
                if (turnParameter.IsSuccess)
                {
                    if (!playerData[parentNumber].IsRightWin)
                    {
                        FirstSuccessProcess();
                        SuccessRightHandProcess();
                    }
                    else
                    {
                        WinProcess();
                        SuccessLeftHandProcess();

                        // 残りが二人なら負けモーションを再生
                        if (nowPlayerNumber == 2)
                        {
                            // The lose motion plays only when exactly two players remain.
                            isPlayLoseMotion = true;
                            SetLoseMotionType();
                        }

                        if (parentNumber != 0)
                        {
                            // When the CPU parent wins its second hand, the human drops out. With
                            // nowPlayerNumber at 2, this gives nowPlayerNumber 1 and PlayerOrder
                            // 2, and RemoveScene then sets the result to Lose.
                            nowPlayerNumber--;
                            GameRule.PlayerOrder++;
                        }
                    }

                    ChangeScene(SubScene.RemoveHand);
                }
                else
                {
                    ChangeScene(SubScene.NumberSelect);
                }

                // 成功か失敗に関わらず、すべての操作をはずす
                for (int index = 1; index < GameRule.PlayerNumber; index++)
                {
                    // The CPU triggers are zeroed from index 1 up because the human's are read
                    // again from input each frame. ChangeParent runs before UpdateParent so the
                    // IsParent flags follow the new parent.
                    playerInfo[index].LeftTriggerValue = 0f;
                    playerInfo[index].RightTriggerValue = 0f;
                }
                for (int index = 0; index < GameRule.PlayerNumber; index++)
                {
                    playerData[index].IsLeftUp = false;
                    playerData[index].IsRightUp = false;
                }

                ChangeParent();
                UpdateParent();
                ResetJudgment();
            }
        }

        /// <summary>
        /// 負けた指の処理を行っているシーン
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        public override void RemoveScene(GameTime gameTime)
        {
            // 指の成敗の演出
            base.RemoveScene(gameTime);

            // 右の指を剥す
            if (RemoveRightHand(gameTime))
            {
                // Once the right hand is fully removed, the result message is shown, vibration
                // stops and play returns to number selection.
                tutorialMessage.RegistMessage(TutorialMessageControl.MessageType.JudgmentResult);
                // バイブレーション停止
                GameInput.SetVibration(0, 0);

                ChangeScene(SubScene.NumberSelect);
            }

            // プレイヤー位置を変更する
            if (IsPlayerMove)
            {
                // firstMove and secondMove are local, so both the left-hand removal and the circle
                // move must report true on the same frame. Only then does the player move end and
                // a result get chosen.
                bool firstMove = false;
                bool secondMove = false;

                if (RemoveLeftHand(gameTime))
                {
                    // The removed player is disabled as soon as its left hand is gone, even if the
                    // circle move has not finished.
                    playerStatus[deleteNumber].Enable = false;
                    firstMove = true;
                    tutorialMessage.RegistMessage(TutorialMessageControl.MessageType.WinConditional);
                }
                
                if (SubPlayerMoveCircle())
                {
                    secondMove = true;
                }

                if (firstMove)
                {
                    if(secondMove)
                    {
                        IsPlayerMove = false;

                        // バイブレーション停止
                        GameInput.SetVibration(0, 0);

                        // NumberSelect is set first and replaced by Result when the human has won
                        // both hands or only one player remains.
                        ChangeScene(SubScene.NumberSelect);

                        // リザルトシーンへ
                        if (playerData[0].IsLeftWin && playerData[0].IsRightWin)
                        {
                            GameRule.Result = GameRule.ResultState.Win;
                            ChangeScene(SubScene.Result);
                        }
                        else if (nowPlayerNumber == 1)
                        {
                            GameRule.Result = GameRule.ResultState.Lose;
                            ChangeScene(SubScene.Result);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 結果発表シーン
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        public override void ResultScene(GameTime gameTime)
        {
            // Registration is held back while the lose motion plays. Once isTransition is set,
            // Update stops dispatching scenes, so the result sprite is registered on a single
            // frame.
            if (!isPlayLoseMotion)
            {
                if (GameRule.Result == GameRule.ResultState.Win)
                {
                    GameSound.PlaySe(GameSound.Se.WinImpact);
                    resultSprite.RegistAnimation(GameRule.ResultState.Win, true);
                }
                else if (GameRule.Result == GameRule.ResultState.Lose)
                {
                    resultSprite.RegistAnimation(GameRule.ResultState.Lose, true);
                }

                isTransition = true;
            }

            base.ResultScene(gameTime);
        }

        /// <summary>
        /// シーンを更新する
        /// </summary>
        public void Update(GameTime gameTime, ScreenManager screenManager)
        {
            // 重複表示を防止
            if (screenManager.ScreensCount < 2)
            {
                // Fewer than two screens means nothing, such as the pause screen, is stacked above
                // this one. The message still updates, but the game itself waits until the message
                // closes and no fade is running.
                tutorialMessage.Update(gameTime);

                // メッセージが表示されていない等
                if (!tutorialMessage.isActive)
                {
                    if (!screenManager.IsFading)
                    {
                        // 共通する更新処理
                        Update(gameTime);

                        // トランジション演出上、更新処理をスキップする
                        if (isTransition == false)
                        {
                            // シーン更新
                            switch (Scene)    // 現在のチュートリアルシーン
                            {
                                // Only the current SubScene's method runs, so a ChangeScene call
                                // takes effect on the next frame.
                                case SubScene.Setting:
                                    SettingScene(gameTime);
                                    break;
                                case SubScene.Waiting:
                                    WaitingScene(gameTime);
                                    break;
                                case SubScene.SetParent:
                                    SetParentScene(gameTime);
                                    break;
                                case SubScene.NumberSelect:
                                    NumberSelectScene(gameTime);
                                    break;
                                case SubScene.JudgementTurn:
                                    JudgementTurnScene(gameTime);
                                    break;
                                case SubScene.RemoveHand:
                                    RemoveScene(gameTime);
                                    break;
                                case SubScene.Result:
                                    ResultScene(gameTime);
                                    break;
                            }
                        }
                        else
                        {
                            // シェイクモーション
                            UpdateShakeMotion(gameTime);

                            // シェイクモーションが終了してから、リザルト画面へ遷移する
                            if (resultSprite.IsFinish)
                            {
                                // フェードアウトを開始
                                screenManager.StartFadeScreen(
                                    FadeScreenType.Out,
                                    TransitionScreen.DefaultFadeTime);

                                // Clearing IsFinish makes the fade-out start only once.
                                // isGameFinish then marks that a fade to the result screens is
                                // under way.
                                resultSprite.IsFinish = false;

                                isGameFinish = true;
                            }

                            // フェードアウトの終了を確認してから、
                            // リザルト画面に移行する
                            if (!screenManager.IsFading && isGameFinish)
                            {
                                // The outer check skips this whole block while fading, so this
                                // branch runs on the first frame after the fade-out ends. It
                                // records the clear medal, stops the battle music and hands over
                                // to the result screens.
                                medalSprite.SetClearMedal();
                                GameSound.StopBgm(GameSound.Bgm.Battle);

                                ResultBackGroundScreen.TileType type =
                                    ResultBackGroundScreen.TileType.Lose;
                                if (GameRule.Result == GameRule.ResultState.Win)
                                {
                                    type = ResultBackGroundScreen.TileType.Win;
                                }
                                // 背景スクリーン及びリザルト画面をセットする
                                TransitionScreen.SetNextScreens(screenManager,
                                    new ResultBackGroundScreen(type),
                                    new NormalResultScreen());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 入力を更新
        /// </summary>
        public override void UpdateInput()
        { 
            // ポーズ開始
            if (GameInput.IsPause())
            {
                // Pause takes priority over every other input, but it is not opened during a fade.
                if (!screenManager.IsFading)
                {
                    screenManager.AddScreen(pauseScreen);
                }
            }
            else if (tutorialMessage.isActive)
            {
                // メッセージ表示中
                if(tutorialMessage.isInputEnable &&
                    GameInput.IsJustDecision())
                {
                    // While a message is shown, input only closes it, and only once the message
                    // allows input.
                    GameSound.PlaySe(GameSound.Se.Decision);
                    // メッセージを閉じる
                    tutorialMessage.CloseMessage();
                }
            }
            else
            {
                // Number selection needs all four conditions together: NumberSelect scene, human
                // parent, selector active and time left.
                if (!isTransition)
                {
                    if (Scene == SubScene.NumberSelect &&   // 数字を決める入力
                        playerInfo[0].IsParent &&   // プレイヤーが親
                        numberSelector.IsActive &&  // ナンバーセレクタのカメラが逸れていない
                        !timeLimitter.IsFinish)     // 制限時間が終了していない
                    {
                        if (GameInput.IsRight())
                        {
                            numberSelector.AddTargetNumber();
                        }
                        else if (GameInput.IsLeft())
                        {
                            numberSelector.SubTargetNumber();
                        }
                        else if (!numberSelector.IsMove)
                        {
                            // 選んだ数字を決定
                            if (GameInput.IsCallFast() || GameInput.IsCallNormal() || GameInput.IsCallSlow())
                            {
                                // 制限時間停止
                                timeLimitter.Stop();
                                // The call buttons are read only when the selector is not moving,
                                // so a number still sliding into place cannot be locked in.
                                timeLimitter.Initialize();

                                turnParameter.SelectedNumber = numberSelector.GetDecisionNumber();
                                medalSprite.CheckSelectNumber(turnParameter.SelectedNumber);
                                GameSound.PlaySe(GameSound.Se.Decision);

                                numberSelector.IsDecisionAnimation = true;

                                for (int index = 0; index < tutorialMaxPlayer; index++)
                                {
                                    playerData[index].IsLeftUp = false;
                                    playerData[index].IsRightUp = false;
                                    playerStatus[index].LeftHand.targetKeyFrame = TimeSpan.Zero;
                                    playerStatus[index].RightHand.targetKeyFrame = TimeSpan.Zero;
                                }

                                // If several call buttons are held at once, Normal wins over Fast
                                // and Fast wins over Slow.
                                if (GameInput.IsCallNormal())
                                {
                                    callSpeed = CallSpeed.Normal;
                                }
                                else if (GameInput.IsCallFast())
                                {
                                    callSpeed = CallSpeed.Fast;
                                }
                                else if (GameInput.IsCallSlow())
                                {
                                    callSpeed = CallSpeed.Slow;
                                }

                                ChangeScene(SubScene.JudgementTurn);
                            }
                        }
                    }

                    // The human's trigger values are read every frame when no transition is
                    // running, not only during selection. UpdateFinger turns them into hand
                    // keyframes.
                    playerInfo[0].LeftTriggerValue = GameInput.GetLeftHandValue();
                    playerInfo[0].RightTriggerValue = GameInput.GetRightHandValue();
                }
            }
        }

        /// <summary>
        /// 描画する
        /// </summary>
        public void Draw(ScreenManager screenManager, GameTime gameTime)
        {
            base.Draw(gameTime);

            DrawBillBoard(gameTime);
            DrawSprite(gameTime);

            // The message is drawn after the scene, billboards and sprites, so it draws over them.
            tutorialMessage.Draw(screenManager);
        }
    }
}
