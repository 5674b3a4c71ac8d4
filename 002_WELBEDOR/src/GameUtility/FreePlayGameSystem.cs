/*
 * Runs a four-player free-play match between the signed-in player in seat 0 and three computer
 * players, as a state machine over SubScene on top of the shared GameSystem base. Update
 * dispatches one scene handler per frame, but only while the game screen is alone and no fade is
 * running. Each handler does its own work, calls the matching base handler, and uses ChangeScene
 * to move on: Setting, Waiting and SetParent, then repeated rounds of NumberSelect and
 * JudgementTurn, with RemoveHand after a successful call, until Result. UpdateInput supplies the
 * human's number choice and trigger values, and the AI methods supply the computer players'
 * numbers and fingers. Once a result is registered, isTransition switches Update to a fade-out
 * that hands off to the result screens.
 */
#region Using Statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using System.Collections.Generic;
using WELBEDOR.GameBase;
using WELBEDOR.GameScreen;

using WELBEDOR.GameManager;
using StandardModelLibrary;
using SkinningModel;

#endregion

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// ロジック制御
    /// </summary>
    class FreePlayGameSystem : GameSystem
    {
        #region Enum
        
        /// <summary>
        /// サブシーン
        /// </summary>
        public enum SubScene
        {
            /// <summary>
            /// 設定
            /// </summary>
            Setting,
            /// <summary>
            /// 待機
            /// </summary>
            Waiting,
            /// <summary>
            /// 親決め
            /// </summary>
            SetParent,
            /// <summary>
            /// 番号選択
            /// </summary>
            NumberSelect,
            /// <summary>
            /// 判定
            /// </summary>
            JudgementTurn,
            /// <summary>
            /// 脱落
            /// </summary>
            RemoveHand,
            /// <summary>
            /// リザルト
            /// </summary>
            Result,
        };
        #endregion

        #region member

        /// <summary>
        /// 最大人数
        /// </summary>
        const int freePlayMaxPlayer = 4;

        /// <summary>
        /// サブシーン
        /// </summary>
        public SubScene Scene { get; set; }

        /// <summary>
        /// CPU思考時間
        /// </summary>
        readonly TimeSpan aiThinkTime = TimeSpan.FromSeconds(3);

        /// <summary>
        /// CPUの思考経過時間
        /// </summary>
        TimeSpan aiTimeCount;

        /// <summary>
        /// プレイヤー定数
        /// </summary>
        List<PlayerInfo> playerInfo;

        /// <summary>
        /// How long WaitingScene waits after the start banner finishes before moving to parent
        /// selection.
        /// </summary>
        readonly TimeSpan waitingTime = TimeSpan.FromSeconds(1.0);
        /// <summary>
        /// Built once in LoadContent and pushed onto the screen stack each time pause is pressed.
        /// </summary>
        PauseScreen pauseScreen;
        AIControl aiControl;
        /// <summary>
        /// Set once the result sprite is registered. From then on Update skips scene dispatch and
        /// runs the ending fade, and UpdateInput ignores number and trigger input.
        /// </summary>
        bool isTransition;
        /// <summary>
        /// Set when the fade-out starts, so the hand-off to the result screens happens on a frame
        /// after the fade has ended.
        /// </summary>
        bool isGameFinish;
        /// <summary>
        /// Counts time in Waiting only after IsGameStart is set. It is never cleared, because
        /// Waiting is entered only once, from Setting.
        /// </summary>
        TimeSpan waitElapseTime;
        #endregion

        #region initialize

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="content"></param>
        public FreePlayGameSystem(ContentManager content)
            : base(content)
        {   
            // These values go into the static GameRule before the name loop, which sizes itself
            // from PlayerNumber. PlayerOrder starts at 1 and is raised later each time a computer
            // parent finishes with both hands.
            GameRule.PlayerNumber = freePlayMaxPlayer;
            GameRule.PlayerOrder = 1;

            Random rand = new Random();

            //プレイヤー名設定
            playerName = new string[GameRule.PlayerNumber];
            for (int i = 0; i < GameRule.PlayerNumber;i++)
            {
                if (i == 0)
                {
                    // Seat 0 is always the signed-in profile at GameInput.GamePlayerIndex; only
                    // seats 1 to 3 get generated names.
                    playerName[i] = ((Gamer)Gamer.SignedInGamers[GameInput.GamePlayerIndex]).Gamertag;
                }
                else
                {
                    bool checkFlag = false;
                    // Draws repeat until no other seat holds the same name. Later seats are still
                    // empty and never match, so only names already picked can force a redraw.
                    while (checkFlag==false)
                    {
                        checkFlag=true;
                        // The draw uses the index range of the Japanese list, and GetName then
                        // picks the list for the current language and clamps indexes past its end.
                        playerName[i] = CpuNames.GetName(rand.Next(CpuNames.Names.Length));

                        for (int j = 0; j < GameRule.PlayerNumber; j++)
                        {
                            if(playerName[i] == playerName[j] && i != j)
                            {
                                checkFlag = false;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize(ScreenManager screenManager)
        {
            // One PlayerInfo per seat, indexed like playerStatus and playerData. Seat 0's trigger
            // values come from input, and seats 1 to 3 get theirs from the AI.
            playerInfo = new List<PlayerInfo>();
            for (int i = 0; i < GameRule.PlayerNumber; i++)
            {
                playerInfo.Add(new PlayerInfo());
            }

            // ChangeScene also resets sceneTimer, so the first dispatched frame starts Setting as
            // a fresh scene.
            ChangeScene(SubScene.Setting);
            isTransition = false;
            base.Initialize(screenManager);
            // Runs after base.Initialize, so these per-player hand settings are the last values
            // written.
            SetSpecialData();
        }
        /// <summary>
        /// 個々のプレイヤーに対応した特殊データの登録
        /// </summary>
        private void SetSpecialData()
        {
            // プレイヤー1のデータ設定
            playerStatus[0].handMotionType = (PlayerStatus.HandMotionType)(Profile.HandMotionType);
            // Seat 0 takes its hand motion, shake motion and hand size from the saved profile.
            playerStatus[0].shakeMotionType = (PlayerStatus.ShakeMotionType)Profile.ShakeMotionType;
            playerStatus[0].handSizeType = (PlayerStatus.HandSizeType)Profile.HandSizeType;       
            // プレイヤー2以降はランダムで設定
            Random r = new Random();
            for (int i = 1; i < GameRule.PlayerNumber; i++)
            {
                // Computer players get a random hand motion from 0 to 9 and a shake motion from 0
                // to 2. Their hand size is left as it was.
                playerStatus[i].handMotionType = (PlayerStatus.HandMotionType)(r.Next(10));
                playerStatus[i].shakeMotionType = (PlayerStatus.ShakeMotionType)r.Next(3);
            }
        }
        /// <summary>
        /// ロードコンテンツ
        /// </summary>
        public void LoadContent(ScreenManager screenManager)
        {
            base.LoadContent();

            // 背景初期化
            InitializeBackground(Content, RoomVariety.Coliseum);

            pauseScreen = new PauseScreen();

            aiControl = new AIControl();
            // The AI must exist before the first NumberSelect or JudgementTurn, because
            // AINumberThink and AIFingerSelect call into it.
            aiControl.Initialize();
        }
        /// <summary>
        /// アンロードコンテンツ
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();
            if (aiControl != null)
            {
                aiControl = null;
            }
        }
        /// <summary>
        /// シーン変更
        /// </summary>
        /// <param name="scene"></param>
        protected void ChangeScene(SubScene scene)
        {
            Scene = scene;
            // Every scene change resets sceneTimer to -1. SetParentScene and NumberSelectScene use
            // IsSceneFirstFrame to run their one-time setup after such a reset.
            sceneTimer = -1;
        }
        #endregion

        #region update
        /// <summary>
        /// 親更新
        /// </summary>
        protected override void UpdateParent()
        {
            // Exactly one seat ends up with IsParent set, the one equal to parentNumber. For
            // example, parentNumber 2 leaves seats 0, 1 and 3 false.
            for (int i = 0; i < freePlayMaxPlayer;i++ )
            {
                playerInfo[i].IsParent = false;

                if (parentNumber == i)
                {
                    playerInfo[i].IsParent = true;
                }
            }
        }

        /// <summary>
        /// CPU番号選択処理
        /// </summary>
        /// <param name="gameTime"></param>
        private void AINumberThink(GameTime gameTime)
        {
            // CPU思考時間
            if (!playerInfo[0].IsParent)
            {
                // CPU操作
                aiTimeCount += gameTime.ElapsedGameTime;
                // When a computer is the parent, it waits for more than three seconds of
                // accumulated frame time before committing. The counter is cleared only at the
                // moment it commits.
                if (aiTimeCount > aiThinkTime)
                {
                    aiTimeCount = TimeSpan.Zero;

                    // CPUの数字選択を取得
                    turnParameter.SelectedNumber = aiControl.SelectNumber(numberSelector.MaxNumber);
                    // The computer's number is bounded by the selector's current MaxNumber, and
                    // the same decision animation as for a human choice then starts.
                    numberSelector.IsDecisionAnimation = true;

                    // 指アニメーション初期化
                    for (int i = 0; i < GameRule.PlayerNumber; i++)
                    {
                        // Every seat's raised flags and hand keyframes are cleared, so all fingers
                        // are down before the call, matching the human and timeout paths.
                        playerData[i].IsLeftUp = false;
                        playerData[i].IsRightUp = false;
                        playerStatus[i].LeftHand.targetKeyFrame = TimeSpan.Zero;
                        playerStatus[i].RightHand.targetKeyFrame = TimeSpan.Zero;
                    }

                    Random r = new Random();
                    // Next(3) yields 0, 1 or 2, so one of the three branches below always sets the
                    // call speed, each with equal chance.
                    int speed = r.Next(3);

                    // 遅い速度
                    if (speed == 0)
                    {
                        callSpeed = CallSpeed.Slow;
                    }
                    // 普通の速度
                    else if (speed == 1)
                    {
                        callSpeed = CallSpeed.Normal;
                    }
                    // 速い速度
                    else if (speed == 2)
                    {
                        callSpeed = CallSpeed.Fast;
                    }

                    ChangeScene(SubScene.JudgementTurn);
                }
            }
        }

        /// <summary>
        /// CPU指選択
        /// </summary>
        private void AIFingerSelect()
        {
            // CPU操作
            for (int i = 1; i < GameRule.PlayerNumber; i++)
            {
                // CPU用指選択
                if (i == parentNumber)
                {
                    // Each computer decides its fingers from whether it is the parent, its current
                    // raised state and which of its hands have already won. Seat 0 is skipped
                    // because the human's fingers come from the triggers.
                    playerData[i].IsLeftUp = aiControl.LeftFingerControl(true, playerData[i].IsLeftUp, playerData[i].IsLeftWin, playerData[i].IsRightWin);
                    playerData[i].IsRightUp = aiControl.RightFingerControl(true, playerData[i].IsRightUp, playerData[i].IsLeftWin, playerData[i].IsRightWin);
                }
                else
                {
                    playerData[i].IsLeftUp = aiControl.LeftFingerControl(false, playerData[i].IsLeftUp, playerData[i].IsLeftWin, playerData[i].IsRightWin);
                    playerData[i].IsRightUp = aiControl.RightFingerControl(false, playerData[i].IsRightUp, playerData[i].IsLeftWin, playerData[i].IsRightWin);
                }

                // AI choices are binary, so the trigger value is either fully down (0) or fully up
                // (1), unlike the human's analog triggers.
                playerInfo[i].LeftTriggerValue = 0.0f;
                if (playerData[i].IsLeftUp)
                {
                    playerInfo[i].LeftTriggerValue = 1.0f;
                }
                playerInfo[i].RightTriggerValue = 0.0f;
                if (playerData[i].IsRightUp)
                {
                    playerInfo[i].RightTriggerValue = 1.0f;
                }

                aiControl.ResetFinger();
            }
        }
        /// <summary>
        /// 制限時間オーバー時の処理
        /// </summary>
        private void LimitOverProcess()
        {
            // Mirrors the manual decision in UpdateInput, except that the number is whatever the
            // selector shows when time runs out and the call speed is always Normal.
            timeLimitter.Initialize();
            // 選択した番号を登録
            turnParameter.SelectedNumber = numberSelector.GetDecisionNumber();
            // メダルスプライト表示
            medalSprite.CheckSelectNumber(turnParameter.SelectedNumber);

            GameSound.PlaySe(GameSound.Se.Decision);
            numberSelector.IsDecisionAnimation = true;

            // 指アニメーション初期化
            for (int i = 0; i < freePlayMaxPlayer; i++)
            {
                playerData[i].IsLeftUp = false;
                playerData[i].IsRightUp = false;
                playerStatus[i].LeftHand.targetKeyFrame = TimeSpan.Zero;
                playerStatus[i].RightHand.targetKeyFrame = TimeSpan.Zero;
            }

            callSpeed = WELBEDOR.GameBase.CallSpeed.Normal;
            ChangeScene(SubScene.JudgementTurn);
        }
        #endregion

        #region update Finger
        /// <summary>
        /// 指更新
        /// </summary>
        protected override void UpdateFinger()
        {
            // 指の角度をプレイヤー情報と同じにする
            for (int i = 0; i < GameRule.PlayerNumber;i++)
            {
                // Trigger values between 0 and 1 become each hand's target keyframe, so human and
                // AI fingers animate through the same path.
                UpdateTargetKeyframe(i, playerInfo[i].LeftTriggerValue, playerInfo[i].RightTriggerValue);
            }
        }
        #endregion

        #region Setting 
        /// <summary>
        /// シーン設定
        /// </summary>
        /// <param name="gameTime"></param>
        public override void SettingScene(GameTime gameTime)
        {
            // Setting lasts a single frame: base setup runs, the start banner begins, and Waiting
            // follows.
            base.SettingScene(gameTime);

            gameStartSprite.StartAnimation();

            ChangeScene(SubScene.Waiting);
        }
        #endregion

        #region Waiting
        /// <summary>
        /// 待機シーン
        /// </summary>
        /// <param name="gameTime"></param>
        public override void WaitingScene(GameTime gameTime)
        {
            base.WaitingScene(gameTime);

            UpdateHandMotion(gameTime);

            // The frame that sets IsGameStart and starts the battle music adds no wait time;
            // counting starts on the following frame.
            if (gameStartSprite.IsFinish && !IsGameStart)
            {
                IsGameStart = true;
                GameSound.PlayBgm(GameSound.Bgm.Battle);
            }
            else if(IsGameStart)
            {
                waitElapseTime += gameTime.ElapsedGameTime;
            }

            // Example: at 60 frames per second the scene moves to parent selection about 60 frames
            // after the banner ends.
            if (waitElapseTime >= waitingTime)
            {
                ChangeScene(SubScene.SetParent);
            }
        }
        #endregion

        #region ParentSelect 
        /// <summary>
        /// 親割り当てシーン
        /// </summary>
        /// <param name="gameTime"></param>
        public override void SetParentScene(GameTime gameTime)
        {
            // シーン最初のフレーム
            if (IsSceneFirstFrame())
            {
                // 親決め
                Random rnd = new Random();
                // Next(4) picks any seat from 0 to 3, the human included, once each time this
                // scene is entered.
                parentNumber = rnd.Next(freePlayMaxPlayer);

                parentSelectSprite.RegistAnimation(parentNumber);
                cameraMotion.Initialize();
                cameraMotion.Start(gameTime);
            }

            // 親割り当てアニメーション終了
            if (parentSelectSprite.IsAnimationFinish)
            {
                // IsParent flags change only after the reveal animation ends. Clearing
                // IsAnimationFinish makes this block run once.
                UpdateParent();
                parentSelectSprite.IsAnimationFinish = false;
                fightCallSprite.StartAnimation();

                GameSound.PlaySe(GameSound.Se.GameStart);
            }

            // 風をきるアニメーションが終了したら
            if (fightCallSprite.IsFinish)
            {
                // The scene stays here until the fight call animation finishes, and fingers keep
                // following their trigger values meanwhile.
                ChangeScene(SubScene.NumberSelect);
            }

            // 指移動
            UpdateFinger();

            // 基本処理呼び出し
            base.SetParentScene(gameTime);
        }
        #endregion

        #region NumberSelect 
        /// <summary>
        /// 番号選択シーン
        /// </summary>
        /// <param name="gameTime"></param>
        public override void NumberSelectScene(GameTime gameTime)
        {
            // シーン最初のフレーム
            if (IsSceneFirstFrame())
            {
                BeginNumberSelect();

                //自分の時のみ制限時間が存在する
                if (parentNumber == 0)
                {
                    // Only a human parent gets a time limit; a computer parent decides through
                    // AINumberThink instead.
                    timeLimitter.Begin();
                }
            }

            // 指アニメーション
            UpdateFinger();

            // CPUの番号処理
            AINumberThink(gameTime);

            // 制限時間を経過した時の処理
            if (timeLimitter.IsFinish && !numberSelector.IsMove)
            {
                // Expiry is acted on only after the selector has stopped moving, so the number
                // read by LimitOverProcess is a settled one.
                timeLimitter.Stop();
                LimitOverProcess();
            }

            // 基本処理呼び出し
            base.NumberSelectScene(gameTime);
        }
        #endregion

        #region JudgementTurn 
        /// <summary>
        /// 判定ターンシーン
        /// </summary>
        /// <param name="gameTime"></param>
        public override void JudgementTurnScene(GameTime gameTime)
        {
            // シェイクモーションを減衰
            if (judgmentWaitTimer == TimeSpan.Zero)
            {
                // Hand motion updates only until the judgment wait starts; after that, the waiting
                // branch below eases shaking hands back instead.
                UpdateHandMotion(gameTime);
            }

            // 番号✕アニメーション
            if (numberSelector.DecisionNumberAnimation(gameTime))
            {
                // When DecisionNumberAnimation returns true, the number is marked decided and the
                // call starts at the speed chosen in NumberSelect.
                turnParameter.IsNumberDecision = true;

                // イッセーのアニメーション開始
                StartIsseno(callSpeed);
            }

            // 番号決定✕アニメーション終了し、判定処理が終了していない場合
            if (turnParameter.IsNumberDecision && !isJudgmentComplete)
            {
                //親が自分だった場合
                if (parentNumber == 0)
                {
                    // The comparison comes before the decrement below, so once decisionTimer has
                    // dropped it no longer matches and the human's balloon is not registered
                    // again.
                    if (decisionTimer == decisionCount)
                    {
                        // 親がコールした番号の吹き出しのスプライトを表示
                        decideMyCallSprite.RegistAnimation(turnParameter.SelectedNumber, voiceType[parentNumber]);
                    }
                }

                // カウント減算
                decisionTimer -= gameTime.ElapsedGameTime;

                // 番号決定✕アニメーション後の待機時間開始
                if (judgmentWaitTimer == TimeSpan.Zero && callSprite.IsFinish)
                {
                    // Clearing callSprite.IsFinish and making judgmentWaitTimer non-zero means
                    // this reveal branch runs once per turn, after which the waiting branch takes
                    // over.
                    callSprite.IsFinish = false;

                    // 親がコールした番号の吹き出しのスプライトを表示
                    if (parentNumber == 0)
                    {                        
                        decideMyCallSprite.StartCall();
                    }
                    // CPUの場合
                    else
                    {
                        decideCallSprite.RegistAnimation(defaultPosition,playerStatus[parentNumber].rotate,
                            turnParameter.SelectedNumber, voiceType[parentNumber]);
                    }

                    isQuickMotion = true;

                    // 指をはねさせる
                    AIFingerSelect();
                    // Computer fingers are chosen at the reveal and applied immediately, so every
                    // hand is posed before the raised fingers are counted.
                    UpdateFinger();

                    // 上がっている指の本数を計算
                    AddUpCountSprite();

                    // The medal display looks only at seat 0's won hands and raised fingers.
                    medalSprite.CheckFinger(playerData[0].IsLeftWin,playerData[0].IsRightWin,playerData[0].IsLeftUp,playerData[0].IsRightUp);

                    // 上がっている指の本数カウント
                    turnParameter.UpCount = CountUpFingers();

                    // Adding one frame's time makes the timer non-zero, which sends later frames
                    // to the waiting branch.
                    judgmentWaitTimer += gameTime.ElapsedGameTime;
                }
                // 待機中
                else if (judgmentWaitTimer > TimeSpan.Zero)
                {
                    // 指とかをふわふわ動かす
                    for (int i = 0; i < GameRule.PlayerNumber; i++)
                    {
                        // Only seats still in play ease their shake back toward rest; seats
                        // removed in RemoveScene are skipped.
                        if(playerStatus[i].Enable)
                        {
                            ReturnShakeDefault(gameTime,ref playerStatus[i]);
                            ReturnShakeDefault(gameTime,ref playerStatus[i]);
                        }
                    }

                    judgmentWaitTimer += gameTime.ElapsedGameTime;

                    // 指を上げている本数カウントアニメーション開始
                    if (judgmentWaitTimer > upCountStartTime)
                    {
                        // Once the wait passes upCountStartTime, this start call repeats on every
                        // waiting frame until the count animation is on standby.
                        upCountSprite.StartAnimation(true);
                    }
                }

                // カウントアニメーション終了
                if (upCountSprite.IsStandby)
                {
                    // When the count animation reaches standby the turn is judged once.
                    // isJudgmentComplete stops this block, and JudgmentCount decides whether the
                    // parent's call succeeded.
                    isQuickMotion = false;

                    // ターン判定終了
                    isJudgmentComplete = true;

                    // 親の場合宣言した数の判定
                    JudgmentCount();

                    // 勝利ｏｒ敗北マークアニメーション
                    upCountSprite.EndAnimation(turnParameter.IsSuccess);
                }
            }
            
            // イッセーのアニメーション終了　かつ　ターン判定終了
            if (decideCallSprite.IsFinish || decideMyCallSprite.IsFinish)
            {
                // 判定成功
                if (turnParameter.IsSuccess)
                {
                    //親の右手が生きている場合
                    if (!playerData[parentNumber].IsRightWin)
                    {
                        // 一回目の成功
                        FirstSuccessProcess();
                    
                        //右手が上がっている場合脱落
                        SuccessRightHandProcess();
                    }
                    else
                    {
                        //勝利処理
                        WinProcess();

                        //右手が上がっている場合脱落
                        SuccessLeftHandProcess();
                        // A parent whose right hand had already won has now won with both hands.
                        // With two players left this leaves a single loser, so the losing motion
                        // is queued for the result.
                        if (nowPlayerNumber == 2)
                        {
                            isPlayLoseMotion = true;
                            SetLoseMotionType();
                        }
                        // A computer parent that finishes leaves the match, so there is one fewer
                        // active player and the human's finishing place moves down by one. For
                        // example, if two computers finish first, PlayerOrder goes 1, 2, 3.
                        if (parentNumber != 0)
                        {
                            nowPlayerNumber--;
                            GameRule.PlayerOrder += 1;
                        }
                    }

                    // Both success branches go to RemoveHand to take away the retired hand; a
                    // failed call goes straight back to NumberSelect.
                    ChangeScene(SubScene.RemoveHand);

                    
                }
                // 判定失敗
                else
                {
                    ChangeScene(SubScene.NumberSelect);
                }

                // 指を戻す
                for (int i = 1; i < GameRule.PlayerNumber; i++)
                {
                    // Only computer triggers are reset, because seat 0's are rewritten from input
                    // every frame in UpdateInput.
                    playerInfo[i].LeftTriggerValue = 0.0f;
                    playerInfo[i].RightTriggerValue = 0.0f;
                }

                //指立てフラグを倒す
                for (int i = 0; i < GameRule.PlayerNumber; i++)
                {
                    playerData[i].IsLeftUp = false;
                    playerData[i].IsRightUp = false;
                }

                // 親交代
                ChangeParent();
                // The parent changes whether the call succeeded or failed, and IsParent flags are
                // refreshed right away so the next NumberSelect sees the new parent.
                UpdateParent();

                // 判定初期化
                ResetJudgment();
            }

            // 基本処理呼び出し
            base.JudgementTurnScene(gameTime);
        }
        #endregion

        #region remove
        /// <summary>
        /// 脱落シーン
        /// </summary>
        /// <param name="gameTime"></param>
        public override void RemoveScene(GameTime gameTime)
        {
            base.RemoveScene(gameTime);

            // 右手をしまう
            // 右手取りしまっていたらスルー
            if(RemoveRightHand(gameTime))
            {
                // When RemoveRightHand returns true, the right-hand removal is over: vibration
                // stops and play returns to NumberSelect.
                GameInput.SetVibration(0f, 0f);
                ChangeScene(SubScene.NumberSelect);
            }

            // もし、プレイヤーが動いている場合
            if (IsPlayerMove)
            {
                // A left-hand removal ends only on a frame where both the hand withdrawal and the
                // player's pull-back report true; both are checked every frame.
                bool isRemoveLeftHand = false;
                bool isSubMoveCircle = false;

                // カメラ用後退処理
                if (RemoveLeftHand(gameTime))
                {
                    // The seat whose left hand is removed is disabled, which also drops it from
                    // the shake easing in JudgementTurnScene.
                    playerStatus[deleteNumber].Enable = false;
                    isRemoveLeftHand = true;
                }

                // 十分に引いているかを返す
                if (SubPlayerMoveCircle())
                {
                    isSubMoveCircle = true;
                }

                // 左手で両方チェックが終わっている場合
                if (isRemoveLeftHand)
                {
                    // 十分に引いていたら終了
                    if (isSubMoveCircle)
                    {
                        IsPlayerMove = false;
                        GameInput.SetVibration(0f, 0f);
                        // NumberSelect is the default next scene, and the checks below replace it
                        // with Result when the match is over.
                        ChangeScene(SubScene.NumberSelect);

                        // If both of seat 0's hands have won, the human has finished, and that
                        // counts as a win.
                        if (playerData[0].IsLeftWin && playerData[0].IsRightWin)
                        {
                            GameRule.Result = GameRule.ResultState.Win;
                            ChangeScene(SubScene.Result);
                            return;
                        }

                        // 残りプレイヤーが自プレイヤーのみであるか
                        if (nowPlayerNumber == 1)
                        {
                            // One remaining player at this point means every computer has finished
                            // while the human is still in, so the match ends as a loss.
                            GameRule.Result = GameRule.ResultState.Lose;
                            ChangeScene(SubScene.Result);        
                        }
                    }
                }
            }

        }
        #endregion

        #region result
        /// <summary>
        /// リザルト処理
        /// </summary>
        /// <param name="gameTime"></param>
        public override void ResultScene(GameTime gameTime)
        {
            // ジョウゾメコールをしていたらリザルトスプライトの開始はやらない
            if (!isPlayLoseMotion)
            {
                // When the losing motion is queued, this block is skipped and only the base
                // handler runs, so isTransition stays false and Result keeps being dispatched.
                if (GameRule.Result == GameRule.ResultState.Win)
                {
                    GameSound.PlaySe(GameSound.Se.WinImpact);
                    resultSprite.RegistAnimation(GameRule.ResultState.Win, true);
                }
                else if (GameRule.Result == GameRule.ResultState.Lose)
                {
                    resultSprite.RegistAnimation(GameRule.ResultState.Lose, true);
                }

                // From the next frame on, Update stops dispatching scenes and runs the ending
                // sequence.
                isTransition = true;
            }

            base.ResultScene(gameTime);
        }
        #endregion

        #region Update
        /// <summary>
        /// ゲームシステムのアップデート
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="screenManager"></param>
        public void Update(GameTime gameTime, ScreenManager screenManager)
        {
            // A second screen, such as the pause screen added in UpdateInput, or an active fade
            // freezes all game logic, including the base update.
            if (screenManager.ScreensCount < 2 && !screenManager.IsFading)
            {
                Update(gameTime);

                if (!isTransition)
                {
                    switch (Scene)
                    {
                        //-------------------------------------------------
                        // 設定
                        //-------------------------------------------------
                        case SubScene.Setting:
                            SettingScene(gameTime);
                            break;
                        //-------------------------------------------------
                        // 待機
                        //-------------------------------------------------
                        case SubScene.Waiting:
                            WaitingScene(gameTime);
                            break;
                        //-------------------------------------------------
                        // 親の割り当て
                        //-------------------------------------------------
                        case SubScene.SetParent:
                            SetParentScene(gameTime);
                            break;
                        //-------------------------------------------------
                        // 番号選択
                        //-------------------------------------------------
                        case SubScene.NumberSelect:
                            NumberSelectScene(gameTime);
                            break;
                        //-------------------------------------------------
                        // 決定処理
                        //-------------------------------------------------
                        case SubScene.JudgementTurn:
                            JudgementTurnScene(gameTime);
                            break;
                        //-------------------------------------------------
                        // 脱落
                        //-------------------------------------------------
                        case SubScene.RemoveHand:
                            RemoveScene(gameTime);
                            break;
                        //-------------------------------------------------
                        // リザルト
                        //-------------------------------------------------
                        case SubScene.Result:
                            ResultScene(gameTime);
                            break;
                    }
                    // While scenes are still dispatched the method returns here, so the ending
                    // code below runs only after isTransition is set.
                    return;
                }

                // During the ending, shake motion keeps updating so hands stay in motion while the
                // result plays.
                UpdateShakeMotion(gameTime);

                // リザルトスプライトが終了したら
                if (resultSprite.IsFinish)
                {
                    // The fade-out starts when the result animation finishes. Clearing the finish
                    // flag keeps it from being started again.
                    screenManager.StartFadeScreen(FadeScreenType.Out, TransitionScreen.DefaultFadeTime);
                    resultSprite.IsFinish = false;
                    isGameFinish = true;
                }
                // トランジジョンを終えたら
                if (!screenManager.IsFading && isGameFinish)
                {
                    #region 2010/05/24 勝利メダルを立てる処理
                    medalSprite.SetClearMedal();
                    GameSound.StopBgm(GameSound.Bgm.Battle);
                    // After the fade, the clear medal is set and the battle music stops. The next
                    // screens are a result background tiled for a win or a loss, followed by the
                    // normal result screen.
                    TransitionScreen.SetNextScreens(screenManager,
                         new ResultBackGroundScreen(GameRule.Result == GameRule.ResultState.Win ?
                            ResultBackGroundScreen.TileType.Win : ResultBackGroundScreen.TileType.Lose),
                        new NormalResultScreen());
                    #endregion
                }
            }
        }
        #endregion

        #region UpdateInput
        /// <summary>
        /// 入力更新
        /// </summary>
        public override void UpdateInput()
        {
            bool inputPause = GameInput.IsPause();
            if (inputPause)
            {
                // A pause press skips this frame's trigger reading whether or not the pause screen
                // opens; during a fade the pause screen is not added.
                if (!screenManager.IsFading)
                {
                    screenManager.AddScreen(pauseScreen);
                    return;
                }
            }
            else if (!isTransition)
            {
                if (Scene == SubScene.NumberSelect)
                {
                    // 親の時のみ数字を選択できる
                    if (playerInfo[0].IsParent)
                    {
                        // Choosing is allowed only while the selector is active and time remains.
                        // Left and right change the target, and a call button commits only when
                        // the selector is not moving.
                        if (numberSelector.IsActive && !timeLimitter.IsFinish)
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
                                // Any of the three call buttons commits the number, and the steps
                                // match LimitOverProcess apart from the call speed.
                                if (GameInput.IsCallFast() || GameInput.IsCallNormal() || GameInput.IsCallSlow())
                                {
                                    timeLimitter.Stop();
                                    timeLimitter.Initialize();
                                    // 選択した番号を登録
                                    turnParameter.SelectedNumber = numberSelector.GetDecisionNumber();
                                    // メダルスプライト表示
                                    medalSprite.CheckSelectNumber(turnParameter.SelectedNumber);

                                    GameSound.PlaySe(GameSound.Se.Decision);
                                    numberSelector.IsDecisionAnimation = true;

                                    // 指アニメーション初期化
                                    for (int i = 0; i < freePlayMaxPlayer; i++)
                                    {
                                        playerData[i].IsLeftUp = false;
                                        playerData[i].IsRightUp = false;
                                        playerStatus[i].LeftHand.targetKeyFrame = TimeSpan.Zero;
                                        playerStatus[i].RightHand.targetKeyFrame = TimeSpan.Zero;
                                    }

                                    // Normal is checked first, then Fast, then Slow, so if several
                                    // call buttons are down at once the earliest in that order
                                    // decides the speed.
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
                    }
                }
                // The human's analog hand values are read every frame in every scene, except
                // during pause presses and the ending, and UpdateFinger turns them into finger
                // poses.
                playerInfo[0].LeftTriggerValue = GameInput.GetLeftHandValue();
                playerInfo[0].RightTriggerValue = GameInput.GetRightHandValue();
            }
        }
        #endregion

        #region draw
        /// <summary>
        /// ゲームシステムの描画
        /// </summary>
        /// <param name="screenManager"></param>
        /// <param name="gameTime"></param>
        public void Draw(ScreenManager screenManager, GameTime gameTime)
        {
            base.Draw(gameTime);
            DrawBillBoard(gameTime);
            DrawSprite(gameTime);
        }
        #endregion
    }
}
