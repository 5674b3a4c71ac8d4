/*
 * Runs a training match in which the signed-in player (index 0) faces a series of CPU challengers
 * (index 1). The match ends when the win count reaches 100 or the player loses. Update runs one
 * handler for the current SubScene, moving Setting → Waiting → NumberSelect → JudgementTurn. From
 * there a miss goes back to NumberSelect, and a success goes on to RemoveHand, Result and
 * ChangeCharacter, which loops back to Waiting with a new opponent. UpdateInput fills the player's
 * trigger values and number choice, and AINumberThink and AiFingerSelect fill the same playerInfo
 * and turnParameter data for the CPU. LoadContent must run before Update or Draw, because it
 * creates the sprites and AI controller those methods use.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameManager;
using WELBEDOR.GameBase;
using WELBEDOR.GameScreen;
namespace WELBEDOR.GameUtility
{
    class TrainingGameSystem : WELBEDOR.GameBase.GameSystem
    {
        #region Constant
        /// <summary>
        /// Fixed at two: the human player and one CPU; the constructor copies it into
        /// GameRule.PlayerNumber, which the per-player loops use.
        /// </summary>
        const int TrainingMaxPlayer = 2;
        #endregion

        #region Enum
        /// <summary>
        /// Stages of a bout that Update dispatches on; ChangeScene moves between them.
        /// </summary>
        public enum SubScene
        {
            // シーン
 	        Setting = 0,
            Waiting,
            NumberSelect,
            JudgementTurn,
            RemoveHand,
            ChangeCharacter,
            Result
        }
        #endregion

        #region variable

        public SubScene Scene{get; set;} // どのシーンを今表示しているか
        /// <summary>
        /// Screen position given to the challenger number sprite when a bout starts.
        /// </summary>
        readonly Vector2 challengerNumberPosition = new Vector2(200, 10);
        /// <summary>
        /// How long the CPU waits as parent before choosing a number; compared against aiTimeCount.
        /// </summary>
        TimeSpan aiThinkTime = TimeSpan.FromSeconds(2.0f);
        /// <summary>
        /// Start point, before rotation by the CPU's RotateMtx, from which a new challenger's hands
        /// slide in during ChangeCharacter.
        /// </summary>
        readonly Vector3 otherStartPosition = new Vector3(0,40,40);
        /// <summary>
        /// AddHand divides both distance and alpha by these 1000 ms, so the slide and the fade-in
        /// finish together after about one second.
        /// </summary>
        readonly TimeSpan addHandTime = TimeSpan.FromMilliseconds(1000);

        /// <summary>
        /// Per-player trigger values and parent flag, indexed 0 for the player and otherNumber for
        /// the CPU; rebuilt in Initialize.
        /// </summary>
        List<PlayerInfo> playerInfo;
        /// <summary>
        /// Index of the CPU opponent in every per-player array.
        /// </summary>
        readonly int otherNumber = 1;
        /// <summary>
        /// Set by Update after a won result finishes; ChangeCharacterScene slides the characters in
        /// only while it is true and clears it once both are in place.
        /// </summary>
        bool isAddPlayer = false;
        TrainingAIControl aiControl;
        /// <summary>
        /// Time accumulated while the CPU is parent; reset to zero when the CPU commits a number
        /// and in Initialize.
        /// </summary>
        TimeSpan aiTimeCount = TimeSpan.Zero;
        /// <summary>
        /// Delay after the start animation before the red challenger call is shown.
        /// </summary>
        readonly TimeSpan waitTime = TimeSpan.FromMilliseconds(1000);

        /// <summary>
        /// Once true, Update waits for the fade to end and then moves to the result screens.
        /// </summary>
        bool isGameFinish = false;
        ChallengerNumberSprite challengerNumberSprite;
        ChallengerNumberCallSpriteB challengerNumberCallSprite;
        PauseScreen pauseScreen;
        /// <summary>
        /// Shown challenger count; Initialize starts it at otherNumber (1) and each win adds one,
        /// so the third opponent shows 3.
        /// </summary>
        int challengerNumber = 0;
        /// <summary>
        /// Keeps the battle BGM from restarting each time a new challenger's Waiting scene ends.
        /// </summary>
        bool isPlayBgm = false;
        /// <summary>
        /// Time since the start animation finished, compared with waitTime.
        /// </summary>
        TimeSpan waitElapseTime = TimeSpan.Zero;
        #endregion

        #region constructor
        /// <summary>
        /// Fixes the match at two players and resets the training win count. Player 0 is named from
        /// the signed-in gamer at GameInput.GamePlayerIndex, and the other slot gets a random CPU
        /// name.
        /// </summary>
        public TrainingGameSystem(ContentManager content)
            : base(content)
        {
            GameRule.PlayerNumber = TrainingMaxPlayer;
            GameRule.TrainingWinCount = 0;
            playerName = new string[GameRule.PlayerNumber];
            for (int i = 0; i < GameRule.PlayerNumber; i++)
            {
                if (i == 0)
                {
                    playerName[i] = Gamer.SignedInGamers[GameInput.GamePlayerIndex].Gamertag;
                }
                else
                {
                    playerName[i] = CpuNames.RandomGetName();
                }
            }
        }
        #endregion

        #region method
        /// <summary>
        /// Calls base.LoadContent, then creates the AI controller and both challenger sprites
        /// against the given ScreenManager and loads the coliseum background. Update and Draw
        /// dereference these objects, so this must run first.
        /// </summary>
        public void LoadContent(ScreenManager screenManager)
        {
            base.LoadContent();
            aiControl = new TrainingAIControl();
            aiControl.Initialize();
            challengerNumberSprite = new ChallengerNumberSprite();
            challengerNumberSprite.LoadContent(screenManager, Content);
            challengerNumberSprite.Initialize();
            challengerNumberCallSprite = new ChallengerNumberCallSpriteB();
            challengerNumberCallSprite.LoadContent(screenManager, Content);
            challengerNumberCallSprite.Initialize();
            pauseScreen = new PauseScreen();
            InitializeBackground(Content, RoomVariety.Coliseum);
        }

        /// <summary>
        /// Rebuilds playerInfo with one entry per player before base.Initialize. It then points
        /// challengerNumber at the first opponent, turns the CPU around and enters Setting.
        /// </summary>
        public override void Initialize(ScreenManager screenManager)
        {
            playerInfo = new List<PlayerInfo>();
            for (int i = 0; i < TrainingMaxPlayer; i++)
            {
                playerInfo.Add(new PlayerInfo());
            }

            base.Initialize(screenManager);
            challengerNumber = otherNumber;
            // 180 degrees, so the CPU faces the opposite way from player 0.
            playerStatus[otherNumber].rotatePlayerY = 180;
            ChangeScene(SubScene.Setting);
            aiTimeCount = TimeSpan.Zero;
            loseMotionType = LoseMotionType.Flying;
            // 手のモーション設定
            SetSpecialData();
        }



        /// <summary>
        /// Only player 0 takes its hand, shake and size types from Profile; the CPU's hand and
        /// shake types are re-rolled in WaitingScene.
        /// </summary>
        private void SetSpecialData()
        {
            //ユーザーの手のみスペシャルのデータをセットする
            playerStatus[0].handMotionType = (PlayerStatus.HandMotionType)Profile.HandMotionType; 
            playerStatus[0].shakeMotionType = (PlayerStatus.ShakeMotionType)Profile.ShakeMotionType;
            playerStatus[0].handSizeType = (PlayerStatus.HandSizeType)Profile.HandSizeType;
        }

        /// <summary>
        /// Disposes the two challenger sprites and drops the AI reference; each is nulled, so a
        /// second call skips them.
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();
            if (aiControl != null)
            {
                aiControl = null;
            }
            if (challengerNumberSprite != null)
            {
                challengerNumberSprite.Dispose();
                challengerNumberSprite = null;
            }
            if (challengerNumberCallSprite != null)
            {
                challengerNumberCallSprite.Dispose();
                challengerNumberCallSprite = null;
            }
            
        }

        // シーンを変更する
        protected void ChangeScene(SubScene scene)
        {
            // sceneTimer restarts at -1 on every transition, including one to the scene already
            // showing.
            Scene = scene;
            sceneTimer = -1;
        }

        /// <summary>
        /// Runs each NumberSelect frame; only while the CPU is parent does it count time. After
        /// aiThinkTime (2 s) it commits a number the way UpdateInput does for the player: it picks
        /// a number, starts the decision animation, lowers all raised hands and moves to
        /// JudgementTurn.
        /// </summary>
        void AINumberThink(GameTime gameTime)
        {
            // 親ターン以外は何もしない
            if (playerInfo[otherNumber].IsParent)
            {
                aiTimeCount += gameTime.ElapsedGameTime;
                if (aiTimeCount > aiThinkTime)
                {
                    aiTimeCount = TimeSpan.Zero;
                    //自分でも相手の番号を指す
                    turnParameter.SelectedNumber = aiControl.SelectNumber(numberSelector.MaxNumber);
                    numberSelector.IsDecisionAnimation = true;
                    // 警戒の手をけす
                    for(int i = 0; i< GameRule.PlayerNumber ; i++)
                    {
                        playerData[i].IsLeftUp = false;
                        playerData[i].IsRightUp = false;
                        //手のアニメーションを最初の状態(拡大縮小の状態)に戻す
                        playerStatus[i].LeftHand.targetKeyFrame = TimeSpan.Zero;
                        playerStatus[i].RightHand.targetKeyFrame = TimeSpan.Zero;
                    }
                    // コール速度をランダム
                    Random rand = new Random();
                    int number = rand.Next(3);
                    if( number == 0 )
                    {
                        callSpeed = CallSpeed.Slow;
                    }
                    else if( number == 1)
                    {
                        callSpeed = CallSpeed.Normal;
                    }
                    else if( number == 2)
                    {
                        callSpeed = CallSpeed.Fast;
                    }
                    ChangeScene(SubScene.JudgementTurn);
                }
            }
        }
        /// <summary>
        /// Pushes both players' current trigger values into their finger keyframe targets; the
        /// player's values come from UpdateInput and the CPU's from AiFingerSelect.
        /// </summary>
        protected override void UpdateFinger()
        {

            for (int i = 0; i < GameRule.PlayerNumber; i++)
            {
                UpdateTargetKeyframe(i, playerInfo[i].LeftTriggerValue, playerInfo[i].RightTriggerValue);
            }
        }
        /// <summary>
        /// Decides the CPU's raised fingers at the moment of the call. The result is written both
        /// as IsLeftUp/IsRightUp and as trigger values 1 or 0, so the following UpdateFinger and
        /// CountUpFingers see the CPU's choice.
        /// </summary>
        void AiFingerSelect()
        {
            //AIのコンピュータは相手の番号が分からないので逆の番号を入れる。
            bool isMe = (parentNumber == otherNumber) ? true :false;

            // A player hand counts as raised only if it has not already won and its trigger is at
            // least UpCountValue; a won right hand is never counted, whatever its trigger reads.
            bool isNowLeftSelectNumbrt = false, isNowRightSelectNumber = false;
            if (!playerData[0].IsLeftWin && playerInfo[0].LeftTriggerValue >= UpCountValue)
            {
                isNowLeftSelectNumbrt = true;
            }
            if (!playerData[0].IsRightWin && playerInfo[0].RightTriggerValue >= UpCountValue)
            {
                isNowRightSelectNumber = true;
            }
            bool isLeft = false, isRight = false;
            // The AI also receives its own right-hand win state, the called number and the current
            // training win count.
            aiControl.ControlFinger(ref isLeft, ref isRight, playerData[otherNumber].IsRightWin, isMe,
                turnParameter.SelectedNumber, isNowLeftSelectNumbrt, isNowRightSelectNumber,GameRule.TrainingWinCount);
            playerData[otherNumber].IsLeftUp = isLeft;
            if (playerData[otherNumber].IsLeftUp)
            {
                playerInfo[otherNumber].LeftTriggerValue = 1;
            }
            else
            {
                playerInfo[otherNumber].LeftTriggerValue = 0;
            }
            playerData[otherNumber].IsRightUp = isRight;
            if(playerData[otherNumber].IsRightUp)
            {
                playerInfo[otherNumber].RightTriggerValue = 1;
            }
            else
            {
                playerInfo[otherNumber].RightTriggerValue = 0;
            }
        }
        // プレイヤーの親を更新する
        protected override void UpdateParent()
        { 
            // Only the player whose index equals parentNumber ends with IsParent true, so call
            // this after every change to parentNumber.
            for (int i = 0; i < TrainingMaxPlayer; i++)
            {
                playerInfo[i].IsParent = false; // いったんリセット
                if (parentNumber == i)
                {
                    playerInfo[i].IsParent = true;
                }
            }
        }
        /// <summary>
        /// Advances one hand a frame's worth along the line from startPosition to defaultPosition,
        /// both rotated by rotateMtx, while raising alpha, and returns true on arrival. Movement
        /// and alpha scale with elapsed ms over addHandTime: at about 16.7 ms per frame, alpha
        /// gains about 0.0167 and reaches 1 after roughly 60 frames.
        /// </summary>
        bool AddHand(Vector3 startPosition,Matrix rotateMtx, ref Matrix transMtx, ref Vector3 position, ref float alpha, GameTime gameTime)
        {
            // 手の位置(x,y)
            Vector3 end = Vector3.Transform(defaultPosition, rotateMtx);
            Vector3 start = Vector3.Transform(startPosition, rotateMtx);
            // 最終地点まで行く。
            if (end == position)
            {
                return true;
            }
            /*アニメーション(秒数　÷　スライド時間(ms) ×　経過時間(ms))*/
            position = position + ((end - start) / (float)addHandTime.TotalMilliseconds) * ((float)gameTime.ElapsedGameTime.TotalMilliseconds);
            /*α値*/
            alpha = alpha + ((1.0f / (float)addHandTime.TotalMilliseconds) * ((float)gameTime.ElapsedGameTime.TotalMilliseconds));
            // Completion is decided by alpha, not distance; reaching 1 snaps the hand exactly onto
            // end and clamps alpha.
            if (alpha >= 1.0f)
            {
                position = end;
                alpha = 1.0f;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Slides both hands of one player in and returns true only once both AddHand calls report
        /// done; both hands advance every frame, whatever the state of the other.
        /// </summary>
        bool AddCharacter(int number, Vector3 startPos, GameTime gameTime)
        {
            bool bolLeft = false;
            bool bolRight = false;
            // 表示する2回呼んでreturnしなければ手の動きは2倍
            bolLeft = AddHand(startPos, playerStatus[number].RotateMtx, ref playerStatus[number].LeftHand.TranslateMatrix,
                    ref playerStatus[number].LeftHand.BasePosition, ref playerStatus[number].LeftHand.Alpha, gameTime);
            bolRight = AddHand(startPos, playerStatus[number].RotateMtx, ref playerStatus[number].RightHand.TranslateMatrix,
                    ref playerStatus[number].RightHand.BasePosition, ref playerStatus[number].RightHand.Alpha, gameTime);
            if (bolLeft)
            {
                if (bolRight)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Puts a player back in place for a new bout. It sets the facing, clears the removal
        /// animation state, re-enables both hands at the rotated start point and forces a status
        /// update so the new placement applies at once.
        /// </summary>
        void PlayerStatusInitialize(int number, Vector3 startPosition, float rotatePlayerY, bool isFingerUp)
        {
            playerStatus[number].rotatePlayerY = rotatePlayerY;

            // 削除されていた手を元に戻す
            ResetDeleteHandStatus(ref playerStatus[number].LeftHand);
            ResetDeleteHandStatus(ref playerStatus[number].RightHand);

            playerStatus[number].LeftHand.IsEnable = true;
            playerStatus[number].RightHand.IsEnable = true;
            // PlayerStatusの移動
            playerStatus[number].LeftHand.BasePosition = Vector3.Transform(startPosition, playerStatus[number].RotateMtx);
            playerStatus[number].RightHand.BasePosition = Vector3.Transform(startPosition, playerStatus[number].RotateMtx);
            // 手のアップデートを強制的に呼びだす。
            playerStatus[number].Update();
            playerStatus[number].Enable = true;

            // Player 0 is reset with isFingerUp true, so its raised-hand state and finger
            // keyframes carry over; the CPU gets false, so its hands start lowered with keyframes
            // at zero.
            if (!isFingerUp)
            {
                // 警戒の手の値を初期化する。
                playerData[number].IsLeftUp = false;
                playerData[number].IsRightUp = false;
                // 指のアニメーションを初期化する
                playerStatus[number].LeftHand.targetKeyFrame = TimeSpan.Zero;
                playerStatus[number].LeftHand.nowKeyFrame = TimeSpan.Zero;
                playerStatus[number].RightHand.targetKeyFrame = TimeSpan.Zero;
                playerStatus[number].RightHand.nowKeyFrame = TimeSpan.Zero;
            }
        }
        /// <summary>
        /// Zeroes every field of the removal animation, so a hand removed in the last bout starts
        /// its next removal from rest.
        /// </summary>
        void ResetDeleteHandStatus(ref PlayerStatus.Hand hand)
        {
            hand.DeletePosition = Vector3.Zero;
            hand.DeleteRotateX = 0;
            hand.DeleteRotateY = 0;
            hand.DeleteRotateZ = 0;
            hand.DeleteVelocity = 0;
            hand.DeleteSin = 0;
            hand.DeleteElapseTime = TimeSpan.Zero;
        }
        // 時間が経ったときの処理
        void LimitOverProcess()
        {
            // Called when the player's time runs out: commits whatever number the selector shows,
            // exactly as a button press would, except that the call speed is always Normal.
            timeLimitter.Initialize();
            turnParameter.SelectedNumber = numberSelector.GetDecisionNumber();
            //medalが出現する処理
            medalSprite.CheckSelectNumber(turnParameter.SelectedNumber);
            GameSound.PlaySe(GameSound.Se.Decision);
            numberSelector.IsDecisionAnimation = true;
            // 警戒の手をけす
            for (int i = 0; i < GameRule.PlayerNumber; i++)
            {
                playerData[i].IsLeftUp = false;
                playerData[i].IsRightUp = false;
                //手のアニメーションを最初の状態(拡大縮小の状態)に戻す
                playerStatus[i].LeftHand.targetKeyFrame = TimeSpan.Zero;
                playerStatus[i].RightHand.targetKeyFrame = TimeSpan.Zero;
            }
            callSpeed = CallSpeed.Normal;
            ChangeScene(SubScene.JudgementTurn);
        }
        #region シーン
        /// <summary>
        /// Starts the start animation and switches to Waiting in the same frame, so Setting lasts a
        /// single update.
        /// </summary>
        public override void SettingScene(GameTime gameTime)
        {
            if (IsSceneFirstFrame())// シーンが始まったら実行
            {
                gameStartSprite.StartAnimation();
            }
            base.SettingScene(gameTime); // 親の処理
            ChangeScene(SubScene.Waiting);
        }

        public override void WaitingScene(GameTime gameTime)
        {
            if (IsSceneFirstFrame())// シーンが始まったら実行
            {
                //手のモーションを変更する
                Random rand = new Random();
                // rand.Next(10) gives 0 to 9 and rand.Next(3) gives 0 to 2, so each new challenger
                // gets a random hand and shake motion.
                playerStatus[1].handMotionType = (PlayerStatus.HandMotionType)rand.Next(10);
                playerStatus[1].shakeMotionType = (PlayerStatus.ShakeMotionType)rand.Next(3);
            }
            // Getsetフレームのあとに行いたい処理
            if (gameStartSprite.IsFinish)
            {
                waitElapseTime += gameTime.ElapsedGameTime;
                // IsGameStart stops the challenger call from being restarted every frame once the
                // 1 s delay has passed.
                if (waitElapseTime >= waitTime && !IsGameStart)
                {
                    // 赤い文字のチャレンジャーをセットする処理
                    challengerNumberCallSprite.StartAnimation(challengerNumber);
                    IsGameStart = true;
                }
                // 赤い文字のチャレンジャーの処理が終わると文字を入れ替える
                if (challengerNumberCallSprite.IsFinish)
                {
                    // RotatePlayer is called each frame until it reports the turn complete; only
                    // then does the FIGHT call start.
                    if (RotatePlayer(gameTime))
                    {
                        fightCallSprite.StartAnimation();
                        
                        GameSound.PlaySe(GameSound.Se.GameStart);
                        
                        // アルファ値を初期化する
                        challengerNumberCallSprite.Initialize();
                    }
                }
                
            }
            // 180度回転するまで繰り返す

            // FIGHT!!の文字が終わったら
            if (fightCallSprite.IsFinish)
            {
                // 文字の動きを初期化する
                fightCallSprite.Initialize();
                IsGameStart = false;
                // The human player is parent at the start of every bout.
                parentNumber = 0;
                if (!isPlayBgm)
                {
                    GameSound.PlayBgm(GameSound.Bgm.Battle);
                    isPlayBgm = true;
                }
                // チャレンジャーの表示する
                {
                    challengerNumberSprite.SetData(challengerNumber, challengerNumberPosition);
                    challengerNumberSprite.StartFadeIn();
                }
                // Must follow the parentNumber assignment, so playerInfo[0].IsParent is true when
                // NumberSelect begins.
                UpdateParent();
                ChangeScene(SubScene.NumberSelect);
            }
            // 指の長さを更新する
            UpdateFinger();
            base.WaitingScene(gameTime); // 親の処理
        }

        /// <summary>
        /// On entry it begins number selection and starts the time limit only when the player is
        /// parent; the CPU's choice is timed by AINumberThink instead.
        /// </summary>
        public override void NumberSelectScene(GameTime gameTime)
        {
            if (IsSceneFirstFrame()) // シーンが始まったら実行
            {
                BeginNumberSelect();

                // CPUが親の時は時間は進行しない
                if ( parentNumber == 0 )
                {
                    timeLimitter.Begin();
                }
            }
            //手の長さなどはMeの変化があり、たいにアニメする必要なし
            UpdateFinger();

            //AIの選択
            AINumberThink(gameTime);

            // プレイヤーが親で、かつ、制限時間を超過して、手が移動し終わったら
            if (timeLimitter.IsFinish && !numberSelector.IsMove)
            {
                // The timeout commits only once the selector has stopped moving, so the committed
                // number is the one on screen. The limiter is stopped here and reinitialized in
                // LimitOverProcess, so it fires once.
                timeLimitter.Stop();
                LimitOverProcess();
            }
            base.NumberSelectScene(gameTime);
        }
        /// <summary>
        /// Runs the call in stages across frames. The decision animation ends and the count-in
        /// starts, then the call sprite finishes and fingers are fixed and counted. A wait timer
        /// then runs until the up-count animation, and at standby the result is judged. When either
        /// call sprite finishes, the outcome picks the next scene and parenthood passes on.
        /// </summary>
        public override void JudgementTurnScene(GameTime gameTime)
        {
            //アニメーション終了時
            if (numberSelector.DecisionNumberAnimation(gameTime))
            {
                // 数値更新
                turnParameter.IsNumberDecision = true;
                StartIsseno(callSpeed);

            }
            //じゃんけん前は動く。
            if (judgmentWaitTimer == TimeSpan.Zero)
            {
                // Hands keep moving only until the fingers are fixed; judgmentWaitTimer above zero
                // marks that point.
                UpdateHandMotion(gameTime);
            }
            // "こっちが宣言したら宣言完了"
            if (turnParameter.IsNumberDecision && !isJudgmentComplete)
            {
                //宣言後
                if (parentNumber == 0 && decisionTimer == decisionCount)
                {
                    // decisionTimer still equals decisionCount only on the first frame after the
                    // decision, because it is decremented just below, so the player's own call is
                    // registered once.
                    decideMyCallSprite.RegistAnimation(turnParameter.SelectedNumber, voiceType[parentNumber]);
                }
                decisionTimer -= gameTime.ElapsedGameTime;
                
                    // On the first frame the call sprite finishes, the call is voiced, the CPU's
                    // fingers are chosen and all raised fingers are counted. Adding elapsed time
                    // makes judgmentWaitTimer positive, so later frames take the else branch.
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
                                                turnParameter.SelectedNumber, voiceType[parentNumber]);
                        }
                        isQuickMotion = true;
                        //AIが親の時はかならず自分が指をだしていなければいけないので相手（コンピュ－タ－）に
                        //指の情報をつめて、更新する。
                        AiFingerSelect();
                        // Must follow AiFingerSelect so the CPU's new trigger values are animated
                        // and counted.
                        UpdateFinger();
                        //相手の指を調べる
                        turnParameter.UpCount = CountUpFingers();
                        AddUpCountSprite();
                        medalSprite.CheckFinger(playerData[0].IsLeftWin, playerData[0].IsRightWin, playerData[0].IsLeftUp, playerData[0].IsRightUp);

                        judgmentWaitTimer += gameTime.ElapsedGameTime;

                    }
                    else if (judgmentWaitTimer > TimeSpan.Zero)
                    {
                        //指の動きを止める
                        for (int i = 0; i < GameRule.PlayerNumber; i++)
                        {
                            if (playerStatus[i].Enable)
                            {
                                ReturnShakeDefault(gameTime, ref playerStatus[i]);
                                ReturnShakeDefault(gameTime, ref playerStatus[i]);
                            }
                        }
                        judgmentWaitTimer += gameTime.ElapsedGameTime;

                        // The finger count display starts only after upCountStartTime has passed
                        // since the fingers were fixed.
                        if (judgmentWaitTimer > upCountStartTime)
                        {
                            upCountSprite.StartAnimation(true);
                        }
                    }
                // isJudgmentComplete keeps this block from repeating; turnParameter.IsSuccess is
                // passed to EndAnimation only after JudgmentCount has run.
                if ( upCountSprite.IsStandby ) { 
                    isQuickMotion = false;
                    // じゃんけん完了
                    isJudgmentComplete = true;
                    // 指の本数を数える
                    JudgmentCount();
                    // 数える
                    upCountSprite.EndAnimation(turnParameter.IsSuccess);
                }
            }

            // 両方のメロディの処理が終わったかどうか
            if (decideCallSprite.IsFinish || decideMyCallSprite.IsFinish)
            {
                // 計算成功時
                if (turnParameter.IsSuccess)
                {
                    // 最初の成功の場合
                    if (!playerData[parentNumber].IsRightWin)
                    {
                        FirstSuccessProcess();
                        SuccessRightHandProcess();
                    }
                    // 最後の成功の場合（勝利）
                    else
                    {
                        WinProcess();
                        SuccessLeftHandProcess();
                        if (parentNumber != 0)
                        {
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

                //指のアニメーションを最初の状態(拡大縮小の状態)に戻す
                playerInfo[otherNumber].LeftTriggerValue = 0.0f;
                playerInfo[otherNumber].RightTriggerValue = 0.0f;
                // 警戒の手を非表示にする
                for (int i = 0; i < GameRule.PlayerNumber; i++)
                {
                    playerData[i].IsLeftUp = false;
                    playerData[i].IsRightUp = false;
                }
                // ChangeParent must come before UpdateParent so the IsParent flags follow the new
                // parent; ResetJudgment then clears the turn for the next NumberSelect.
                ChangeParent();
                UpdateParent();
                ResetJudgment();
            }
        }
        /// <summary>
        /// Runs the removal animations chosen by the judgement. A finished right-hand removal
        /// returns to NumberSelect; a left-hand removal, run while IsPlayerMove is set, disables
        /// that player and moves to Result.
        /// </summary>
        public override void RemoveScene(GameTime gameTime)
        {
            base.RemoveScene(gameTime); // 親の処理

            // 右手除去
            if (RemoveRightHand(gameTime))
            {
                ChangeScene(SubScene.NumberSelect);
                // 振動指定
                GameInput.SetVibration(0.0f, 0.0f);
            }
            //左手除去処理
            if (IsPlayerMove)
            {
                bool playerIsMove = false;

                {
                    if (RemoveLeftHand(gameTime))
                    {
                        playerStatus[deleteNumber].Enable = false;
                        playerIsMove = true;
                    }
                }
                if (playerIsMove)
                {
                    IsPlayerMove = false;
                    // 振動指定
                    GameInput.SetVibration(0.0f, 0.0f);
                    ChangeScene(SubScene.Result);
                    SetLoseMotionType();

                    isPlayLoseMotion = true;
                    // 文字をページアウトする
                    challengerNumberSprite.StartFadeOut();
                    //プレイヤーが最後まで残っていた場合
                    if (playerData[0].IsLeftWin && playerData[0].IsRightWin)
                    {
                        GameRule.Result = GameRule.ResultState.Win;
                        GameSound.PlaySe(GameSound.Se.WinImpact);
                    }
                    // プレイヤーが死んだ場合
                    else
                    {
                        // Lose is set only when nowPlayerNumber equals otherNumber (1).
                        if(nowPlayerNumber == otherNumber)
                        {
                            GameRule.Result = GameRule.ResultState.Lose;
                        }
                    }
                }

            }
        }
        public override void ResultScene(GameTime gameTime)
        {
            // Waits until the lose motion finishes, then acts once, because it leaves for
            // ChangeCharacter in the same frame. A win raises the win and medal counts, advances
            // the challenger number and draws a new CPU name; a loss only registers the lose
            // animation.
            if (!isPlayLoseMotion)
            {
                // プレイヤーが勝利している場合は次のシーンへ行く
                if (GameRule.Result == GameRule.ResultState.Win)
                {
                    GameRule.TrainingWinCount++;
                    //メダルカウントを更新させる
                    medalSprite.TrainingWinCount = GameRule.TrainingWinCount;
                    challengerNumber++;
                    // Slot 1 is the CPU; CreateNameTexture then rebuilds the name display from
                    // playerName.
                    playerName[1] = CpuNames.RandomGetName();

                    // 文字作成
                    CreateNameTexture();
                    resultSprite.RegistAnimation(GameRule.ResultState.Win,false);
                }
                else if (GameRule.Result == GameRule.ResultState.Lose) // 敗北時だけこの処理を通る
                {
                    resultSprite.RegistAnimation(GameRule.ResultState.Lose,true);

                }
                ChangeScene(SubScene.ChangeCharacter);
            }
            base.ResultScene(gameTime); // 親の処理

        }
        private void ChangeCharacterScene(GameTime gameTime)
        {
            // Does nothing until Update sets isAddPlayer after a won result; then both characters
            // slide in each frame, and once both have arrived the round restarts at Waiting. After
            // a loss isAddPlayer stays false, so this scene idles while the screen fades out.
            if (isAddPlayer)
            {
                bool playerAdd = false;

                bool otherAdd = false;
                playerAdd = AddCharacter(0,deletePosition, gameTime);
                otherAdd = AddCharacter(otherNumber, otherStartPosition, gameTime);
                if (playerAdd)
                {
                    if (otherAdd)
                    {
                        isAddPlayer = false;
                        // シーンを最初に戻してあげる
                        ChangeScene(SubScene.Waiting);
                    }
                }
            }
        }
        #endregion

        public void Update(GameTime gameTime, ScreenManager screenManager)
        {
            // ポーズ画面を想定している。
            if (screenManager.ScreensCount < 2)
            {
                if (!screenManager.IsFading)
                {
                    //敵味方の管理
                    Update(gameTime);
                    challengerNumberSprite.Update(gameTime);
                    challengerNumberCallSprite.Update(gameTime);
                    switch (Scene)
                    {
                        // ゲームがスタートする前
                        case SubScene.Setting:
                            SettingScene(gameTime);
                            break;
                        // プレイヤーが見ていない状態
                        case SubScene.Waiting:
                            WaitingScene(gameTime);
                            break;
                        // 数字を選択するシーン
                        case SubScene.NumberSelect:
                            NumberSelectScene(gameTime);
                            break;
                        // じゃんけんする数字を選んで戻ってきた時の処理
                        case SubScene.JudgementTurn:
                            JudgementTurnScene(gameTime);
                            break;
                        // 手を除去する処理
                        case SubScene.RemoveHand:
                            RemoveScene(gameTime);
                            break;
                        // リザルトシーン
                        case SubScene.Result:
                            ResultScene(gameTime);
                            break;
                        // プレイヤーが戦う準備をするシーン
                        case SubScene.ChangeCharacter:
                            ChangeCharacterScene(gameTime);
                            break;
                        default:
                            break;
                    }

                }
                // After the result animation, a win with fewer than 100 wins readies the next
                // bout. The 100th win has already made TrainingWinCount 100 in ResultScene, so
                // that bout fades out and ends the game here; any result other than Win also ends
                // it.
                if (resultSprite.IsFinish)
                {
                    if (GameRule.Result == GameRule.ResultState.Win)
                    {
                        if (GameRule.TrainingWinCount < 100)
                        {
                            // isAddPlayer starts the slide-in in ChangeCharacterScene; the player
                            // re-enters from deletePosition keeping its finger state, and the CPU
                            // from otherStartPosition turned 180 degrees.
                            isAddPlayer = true;
                            // プレイヤー
                            PlayerStatusInitialize(0, deletePosition, 0, true);
                            // 敵
                            PlayerStatusInitialize(1, otherStartPosition, 180, false);
                            for (int i = 0; i < GameRule.PlayerNumber; i++)
                            {
                                playerData[i].IsLeftWin = false;
                                playerData[i].IsRightWin = false;
                            }
                            medalSprite.Reset();
                            //指を立たせるアニメーションを初期化
                            UpdateFingerAnimation(gameTime);
                            // 数字ｾﾚｸﾀｰの初期化
                            numberSelector.DataInitialize(GameRule.PlayerNumber * 2);
                        }
                        // 100所得したとき
                        else
                        {
                            screenManager.StartFadeScreen( FadeScreenType.Out, TransitionScreen.DefaultFadeTime );
                            // ゲーム終了
                            isGameFinish = true;
                        }
                    }
                    else
                    {
                        screenManager.StartFadeScreen(FadeScreenType.Out, TransitionScreen.DefaultFadeTime);
                        isGameFinish = true;

                    }
                    // Cleared so this block handles each finished result only once.
                    resultSprite.IsFinish = false;
                }
                // Waits for the fade started above to end before clearing medals, stopping the BGM
                // and moving to the training result screens.
                if (!screenManager.IsFading && isGameFinish)
                {

                    medalSprite.SetClearMedal();
                    GameSound.StopBgm(GameSound.Bgm.Battle);
                    // リザルト画面に移っていく
                    TransitionScreen.SetNextScreens(screenManager,
                        new ResultBackGroundScreen(ResultBackGroundScreen.TileType.Training),
                        new TrainingResultScreen());
                }
            }
        }
        public override void UpdateInput()
        {
            // Pause pushes pauseScreen unless a fade is running, which raises the screen count
            // that Update checks. Otherwise, in NumberSelect while the player is parent, the
            // selector is active and time remains, left and right move the target and a call
            // button commits the number.
            if (GameInput.IsPause())
            {
                if (!screenManager.IsFading)
                {
                    screenManager.AddScreen(pauseScreen);
                }
            }
            else
            {
                //プレイヤーが親になった時の処理。
                if (Scene == SubScene.NumberSelect && playerInfo[0].IsParent && numberSelector.IsActive && !timeLimitter.IsFinish)
                {

                    //右に数字を進める
                    if (GameInput.IsRight())
                    {
                        numberSelector.AddTargetNumber();
                    }
                    //左に数字を戻す
                    else if (GameInput.IsLeft())
                    {
                        numberSelector.SubTargetNumber();
                    } 

                    // A call is accepted only once the selector has stopped, so the committed
                    // number matches the one on screen.
                    if (!numberSelector.IsMove)
                    {

                        if (GameInput.IsCallFast() || GameInput.IsCallNormal() || GameInput.IsCallSlow())
                        {
                            timeLimitter.Stop();
                            timeLimitter.Initialize();
                            turnParameter.SelectedNumber = numberSelector.GetDecisionNumber();
                            //medalが出現する処理
                            medalSprite.CheckSelectNumber(turnParameter.SelectedNumber);
                            GameSound.PlaySe(GameSound.Se.Decision);
                            numberSelector.IsDecisionAnimation = true;
                            // 警戒の手をけす
                            for (int i = 0; i < GameRule.PlayerNumber; i++)
                            {
                                playerData[i].IsLeftUp = false;
                                playerData[i].IsRightUp = false;
                                //手のアニメーションを最初の状態(拡大縮小の状態)に戻す
                                playerStatus[i].LeftHand.targetKeyFrame = TimeSpan.Zero;
                                playerStatus[i].RightHand.targetKeyFrame = TimeSpan.Zero;
                            }
                            // コール速度を決定する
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
            // Trigger values are read on every call, even when pausing, and feed UpdateFinger and
            // AiFingerSelect.
            playerInfo[0].LeftTriggerValue = GameInput.GetLeftHandValue();
            playerInfo[0].RightTriggerValue = GameInput.GetRightHandValue();
            
        }
        public override void Draw(GameTime gameTime)
        {
            // Draw order sets layering: the challenger number goes under the shared sprites, and
            // the red challenger call is drawn last.
            base.Draw(gameTime);
            DrawBillBoard(gameTime);
            challengerNumberSprite.Draw(gameTime, screenManager);
            DrawSprite(gameTime);
            challengerNumberCallSprite.Draw(gameTime, screenManager);
        }
        #endregion
    }
}
