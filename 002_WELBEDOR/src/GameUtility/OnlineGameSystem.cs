/*
 * Runs the networked version of the finger game as a SubScene state machine layered on GameSystem,
 * stepped once per frame by Update and fed by UpdateInput. Scenes move from setting and waiting,
 * through parent selection, number selection and judgement, to hand removal, result and leaving,
 * with a separate DisconnectPlayer scene for players who drop out. Outgoing traffic is driven by
 * flags (IsSend, IsFingerSend) that the scene code raises and the Send methods consume and clear
 * through PacketManager. Incoming packets go through ReadData, which checks each packet's length
 * and writes into the PlayerInfo object stored in each gamer's Tag. Players are addressed both by
 * session index in AllGamers and by GameAssignNumber, a per-machine seat on which the local player
 * is always seat 0.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using SkinningModel;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameScreen;
using WELBEDOR.GameUtility;
using StandardModelLibrary;

namespace WELBEDOR.GameUtility
{
   /// <summary>
   /// Online game system. Every player's state lives in the PlayerInfo held in NetworkGamer.Tag,
   /// and most loops here cast each Tag without a null check. The class therefore expects every
   /// gamer in the session to carry a PlayerInfo before Initialize runs.
   /// </summary>
   internal class OnlineGameSystem : GameSystem
    {

#region メンバ

        private const int DummyNumber = 20;

        /// <summary>
        /// Progress states read by the switch in Update. They should be changed only through
        /// ChangeScene, so that sceneTimer is reset together with Scene.
        /// </summary>
        public enum SubScene
        {
            Setting,
            Waiting,
            SetParent,
            NumberSelect,
            JudgementTurn,
            RemoveHand,
            Result ,
            LeftGame ,
            DisconnectPlayer ,
        }

        /// <summary>
        /// Created in Initialize. Every Send and Read method writes or reads through it, so
        /// Initialize must run before any packet is handled.
        /// </summary>
        private PacketManager packetManager;

        /// <summary>
        /// 親が決定したタイミングを送ったか？
        /// </summary>
        private bool IsSendDecisionFinger;

        /// <summary>
        /// 切断された通信の情報
        /// </summary>
        private bool[] isDisconnect;
        
        /// <summary>
        /// 同期通信を待つ時間
        /// </summary>
        private readonly TimeSpan diconnectWaitTime = TimeSpan.FromMilliseconds(1000);
        
        /// <summary>
        /// Limit for waitElapseTime in WaitingScene. Once one second has built up there, the scene
        /// is forced to SetParent.
        /// </summary>
        private readonly TimeSpan waitingTime = TimeSpan.FromSeconds(1);

        /// <summary>
        /// 親が選んだ数字の到着した通信の数
        /// </summary>
        private int parentFinishCount;

        /// <summary>
        /// Set once in LeftGameScene when a fade-out starts. It keeps a second fade from starting,
        /// and after the fade ends it is what triggers session disposal and the screen change.
        /// </summary>
        private bool isFadeOut;

        /// <summary>
        /// Raised by DisconnectPlayerScene when only one player remains. LeftGameScene then goes
        /// back to the session list instead of the result screens, and DisconnectPlayerScene starts
        /// counting toward diconnectWaitTime.
        /// </summary>
        private bool isBackSessionList;

        /// <summary>
        /// 切断された際にreset処理を行うか
        /// </summary>
        private bool isDisconnectReset;

        /// <summary>
        /// 切断されたかのフラグ
        /// </summary>
        private bool isDisconnectPlayer;

        /// <summary>
        /// 切断されたプレイヤーの数
        /// </summary>
        private int disconnectPlayer;

        /// <summary>
        /// 切断されてから待っている時間
        /// </summary>
        private TimeSpan diconnectElapseTime;

        /// <summary>
        /// 勝っているか
        /// </summary>
        private bool isWin;

        /// <summary>
        /// 開始前の待機時間
        /// </summary>
        private TimeSpan waitElapseTime;

        /// <summary>
        /// Waitingしているかのフラグ
        /// </summary>
        private bool isWaiting ;

        /// <summary>
        /// ゲーム開始前の同期情報を送ったかのフラグ
        /// </summary>
        private bool isParentInfoSent ;

        /// <summary>
        /// 現在の進行状態
        /// </summary>
        public SubScene Scene { get; set; }

        /// <summary>
        /// 親が送るデータかのフラグ
        /// </summary>
        public bool IsSend { get; set; }

        /// <summary>
        /// 指の状態を送信するか
        /// </summary>
        public bool IsFingerSend { get; set; }

        /// <summary>
        /// データを受け取ったかのフラグ
        /// <remark>親クライアント用</remark>
        /// </summary>
        public bool IsRead { get; set; }

#endregion

#region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="content"></param>
        public OnlineGameSystem(ContentManager content)
            : base(content)
        {
            // Subscribed at construction, so a gamer leaving at any point in the game reaches
            // GamerLeftEventHandler, including during Setting.
            NetworkHelper.NetworkSession.GamerLeft += GamerLeftEventHandler;
            // Starts at 1. JudgementTurnScene increments it each time a non-parent local player
            // sees the parent finish with a win.
            GameRule.PlayerOrder = 1;

            // Indexed by GameAssignNumber (seat), not by session order. Initialize fills it that
            // way.
            playerName = new string[GameRule.PlayerNumber];
            // One flag per seat, raised by GamerLeftEventHandler. DisconnectPlayerScene consumes
            // and clears each flag while disabling that seat's hands.
            isDisconnect = new bool[GameRule.PlayerNumber];
        }

#endregion

#region メソッド
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="screenManager">スクリーンマネージャ</param>
        public override void Initialize(ScreenManager screenManager)
        {
            // Base initialization runs first. After it, the scene starts at Setting.
            base.Initialize(screenManager);

            // Setting is the first scene. It waits until the parent has been chosen and shared
            // before anything else runs.
            this.Scene = SubScene.Setting;

            // SetParentScene compares this count with AllGamers.Count, so it must start at zero
            // for each game.
            this.parentFinishCount = 0;

            // プレイヤーの名前と音声タイプを登録
            for (int i = 0; i < GameRule.PlayerNumber; i++)
            {
                // For each seat i, this scans every gamer for the one whose GameAssignNumber
                // equals i, so names and voices are stored by seat. For example, if the local
                // player is session index 2 of 3, it holds seat 0, so playerName[0] receives that
                // gamer's Gamertag. At least PlayerNumber gamers with PlayerInfo tags are expected
                // here, otherwise the indexer or the null tag throws.
                for (int j = 0; j < GameRule.PlayerNumber; j++)
                {
                    PlayerInfo playerInfo = NetworkHelper.NetworkSession.AllGamers[j].Tag as PlayerInfo;
                    if (i == playerInfo.GameAssignNumber)
                    {
                        this.playerName[i] = NetworkHelper.NetworkSession.AllGamers[j].Gamertag;
                        this.voiceType[i] = playerInfo.VoiceType;
                    }
                } 
            }
            // This loop goes in session order but writes by seat, copying each player's hand
            // motion, shake motion and hand size choices. They are stored in PlayerInfo as
            // integers and cast back to the PlayerStatus enum types.
            for (int i = 0; i < GameRule.PlayerNumber; i++)
            {
                PlayerInfo info = NetworkHelper.NetworkSession.AllGamers[i].Tag as PlayerInfo;
                this.playerStatus[info.GameAssignNumber].handMotionType = (PlayerStatus.HandMotionType)info.HandMotionType;
                this.playerStatus[info.GameAssignNumber].shakeMotionType = (PlayerStatus.ShakeMotionType)info.ShakeMotionType;
                this.playerStatus[info.GameAssignNumber].handSizeType = (PlayerStatus.HandSizeType)info.HandSizeType;
            }

            // パケットマネージャーの初期化
            this.packetManager = new PacketManager();
        }

       /// <summary>
        /// コンテンツの使用開始
        /// </summary>
        /// <param name="screenManager">スクリーンマネージャ</param>
        /// <remarks>
        /// このメソッドで画下に1枚のイラストを描画している
        /// </remarks>
        public void LoadContent(ScreenManager screenManager)
        {
            // Base content loads first. The background for RoomVariety.Normal is then built from
            // the same Content manager.
            base.LoadContent();
            this.InitializeBackground(this.Content, RoomVariety.Normal);

        }

        /// <summary>
        /// コンテンツの使用終了
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// ギャマーが退出した際のイベント
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        void GamerLeftEventHandler(object sender, GamerLeftEventArgs e)
        {
            // Gamers whose Tag is not a PlayerInfo are ignored entirely.
            PlayerInfo playerInfo = e.Gamer.Tag as PlayerInfo;
            if (playerInfo != null)
            {
                // IsLeft is set by this class when a player leaves as part of the normal flow: the
                // parent who won in JudgementTurnScene, everyone when one player remains, and the
                // local player after the result. Those departures are not treated as
                // disconnections.
                if (!playerInfo.IsLeft)
                {
                    // 二人しかいない場合は切断させない
                    if (nowPlayerNumber >= 2)
                    {
                        // The departure is counted only while the local player has not won.
                        // LeftGameScene later subtracts this count from GameRule.PlayerNumber, and
                        // the popup below shows PlayerNumber minus this count.
                        if (!isWin)
                        {
                            this.disconnectPlayer++;
                        }
                        this.nowPlayerNumber--;
                        // Flagged by seat so that DisconnectPlayerScene can disable exactly that
                        // player's hands later.
                        this.isDisconnect[playerInfo.GameAssignNumber] = true;

                        // The departed seat's win flags are cleared so that later judgement and
                        // result checks do not see stale wins.
                        playerData[playerInfo.GameAssignNumber].IsLeftWin = false;
                        playerData[playerInfo.GameAssignNumber].IsRightWin = false;
                        // Every seat's Y rotation is reset, not only the departed one's, so the
                        // circle of players can be rearranged afterwards.
                        for (int i = 0; i < GameRule.PlayerNumber; i++)
                        {
                            playerStatus[i].rotatePlayerY = 0f;
                        }

                        // isDisconnectReset is true during number selection, during judgement
                        // before all fingers are decided, and in DisconnectPlayer. In those
                        // windows the turn is repaired immediately. Elsewhere the repair waits for
                        // isDisconnectPlayer to be noticed at the scene's exit.
                        if (isDisconnectReset)
                        {
                            // If the departed player was the parent, the parent passes on at once
                            // so that the next turn has one.
                            if (parentNumber == playerInfo.GameAssignNumber)
                            {
                                this.ChangeParent();
                            }

                            // 進行はシーン状況によって変化する
                            switch (Scene)
                            {
                                // 親が数字選択している状態の切断
                                case SubScene.NumberSelect:
                                    // The parent's number selection is halted because the turn is
                                    // about to be abandoned.
                                    numberSelector.IsStop = true;
                                    break;
                                // 子はもちろん、親があい子を出す状態の切断
                                case SubScene.JudgementTurn:
                                    // Clearing IsSendDecisionFinger lets the local decision be
                                    // captured and sent again in the restarted turn. The count
                                    // sprite and judgement data are reset to match.
                                    this.IsSendDecisionFinger = false;
                                    upCountSprite.Initialize();
                                    this.ResetJudgment();
                                    break;
                            }

                            // Icon and parent-name animations are stopped because the parent may
                            // have changed above.
                            this.playerIconSprite.StopIconAnimation();
                            this.parentNameSprite.StopAnimation();
                        }

                        // The popup receives the leaver's Gamertag and the remaining count. For
                        // example, 4 seats with one counted disconnection shows 3.
                        screenManager.AddScreen(new DisconnectPopupScreen(e.Gamer.Gamertag, GameRule.PlayerNumber - disconnectPlayer , isDisconnectReset));
                        // Either switch to DisconnectPlayer now, or set isDisconnectPlayer.
                        // SetParentScene, JudgementTurnScene and RemoveScene check that flag when
                        // they finish and then go to DisconnectPlayer instead of NumberSelect.
                        if (isDisconnectReset)
                        {
                            // これが通るときはホストが変わっている
                            this.ChangeScene(OnlineGameSystem.SubScene.DisconnectPlayer);
                        }
                        else
                        {
                            isDisconnectPlayer = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ネットワークプレイヤーの配置を決定する
        /// </summary>
        public void SetNetworkPlayer()
        {
            // Falls back to 0 if no session gamer matches the local Gamertag.
            int serverNumber = 0;

            // ローカルプレイヤーがサーバーの何番目にいるのかを見つけ出す
            // ホストであればローカルプレイヤーが0になっている
            int i;
            // The loop does not break, so if several gamers matched, the last match would set
            // serverNumber.
            for (i = 0; i < NetworkHelper.NetworkSession.AllGamers.Count; i++)
            {
                if (NetworkHelper.NetworkSession.AllGamers[i].Gamertag == NetworkHelper.NetworkSession.LocalGamers[0].Gamertag)
                {
                    serverNumber = i;
                }
            }
            
            // Seats are handed out in session order starting from the local gamer and wrapping
            // past the end. With 4 gamers and the local one at index 2, indices 2, 3, 0 and 1 get
            // seats 0, 1, 2 and 3. Each machine runs this itself, so seats are relative to that
            // machine. For that reason parent information travels as a session index instead.
            for (int gameAssignNumber = 0; gameAssignNumber < GameRule.PlayerNumber; gameAssignNumber++)
            {
                // プレイヤーの変更
                PlayerInfo info = NetworkHelper.NetworkSession.AllGamers[serverNumber].Tag as PlayerInfo;
                // Written straight into the PlayerInfo held by the gamer's Tag. Initialize and
                // every later seat lookup read it from there.
                info.GameAssignNumber = gameAssignNumber;

                serverNumber++;
                if (serverNumber >= NetworkHelper.NetworkSession.AllGamers.Count)
                {
                    serverNumber = 0;
                }
            }
        }

        /// <summary>
        /// 親を更新する
        /// </summary>
        protected override void UpdateParent()
        {
            // Every flag is cleared first, so only gamers whose seat equals parentNumber stay
            // marked as parent.
            for (int i = 0; i < NetworkHelper.NetworkSession.AllGamers.Count; i++)
            {
                PlayerInfo playerInfo = NetworkHelper.NetworkSession.AllGamers[i].Tag as PlayerInfo;
                playerInfo.IsParent = false;
                if (playerInfo.GameAssignNumber == this.parentNumber)
                {
                    playerInfo.IsParent = true;
                }
            }
        }

        /// <summary>
        /// クライアントにゲームの初期情報を送る（子用）
        /// </summary>
        /// <param name = "packetWriter">送信先の情報</param>
        public void SendSetting(PacketWriter packetWriter)
        {
            // IsSend is raised by SettingScene on the host only, so only the host picks and
            // announces the parent.
            if (this.IsSend)
            {
                // 同期情報がパケット落ちした際に再送する
                do
                {
                    // RandomSelectParent chooses parentNumber and UpdateParent marks the matching
                    // gamer. The loop repeats until some gamer has been marked and the packet
                    // written. Once isParentInfoSent is true it stays true, so SettingScene does
                    // not re-arm IsSend afterwards.
                    RandomSelectParent();
                    UpdateParent();

                    for (int i = 0; i < NetworkHelper.NetworkSession.AllGamers.Count; i++)
                    {
                        PlayerInfo playerInfo = NetworkHelper.NetworkSession.AllGamers[i].Tag as PlayerInfo;
                        if (playerInfo.IsParent)
                        {
                            // Sends the session index i rather than the seat, because seat numbers
                            // differ from machine to machine. ReadParent maps the index back
                            // through AllGamers.
                            this.packetManager.SendSetParent(i, packetWriter);
                            this.isParentInfoSent = true;
                        }
                    }
                } while (!isParentInfoSent);
                // Cleared only after the send, so the next frame does not pick a new parent.
                this.IsSend = false;
            }
        }

        /// <summary>
        /// クライアントに親情報を送る
        /// </summary>
        /// <param name = "packetWriter">送信先の情報</param>
        public void SendSetParent(PacketWriter packetWriter)
        {
            // Sends one ChangeNumberSelect notice when the parent-selection animation ends.
            // Clearing IsAnimationFinish stops a repeat on later frames. Each received notice
            // increments parentFinishCount, which SetParentScene compares with AllGamers.Count.
            if (this.parentSelectSprite.IsAnimationFinish)
            {
                this.packetManager.SendChangeNumberSelect(packetWriter);
                this.parentSelectSprite.IsAnimationFinish = false;
            }
            // IsFingerSend is raised in Update whenever the local PlayerInfo.UpdateFinger returns
            // true. The current finger state is sent once and the flag is cleared.
            if (this.IsFingerSend)
            {
                PlayerInfo playerInfo = NetworkHelper.NetworkSession.LocalGamers[0].Tag as PlayerInfo;
                this.packetManager.SendFingerStatus(playerInfo.NowFinger, packetWriter);
                this.IsFingerSend = false;
            }
        }

        /// <summary>
        /// 番号決定フェーズの送信
        /// </summary>
        /// <param name="packetWriter">送信先の情報</param>
        public void SendNumberSelect(PacketWriter packetWriter)
        {
            // ローカルプレイヤーの情報処理
            PlayerInfo playerInfo = NetworkHelper.NetworkSession.LocalGamers[0].Tag as PlayerInfo;
            // The whole phase is skipped if the local gamer has no PlayerInfo tag.
            if (playerInfo != null)
            {
                // During number selection IsSend comes from EndNumberSelect after the decision
                // animation. It sends the chosen number and call speed that receivers apply in
                // ReadCallState.
                if (IsSend)
                {
                    this.packetManager.SendCallState(this.turnParameter.SelectedNumber, this.callSpeed, packetWriter);
                    this.IsSend = false;
                }

                // Finger updates keep flowing during number selection so that other machines can
                // animate this player's hand.
                if (IsFingerSend)
                {
                    this.packetManager.SendFingerStatus(playerInfo.NowFinger, packetWriter);
                    this.IsFingerSend = false;
                }
            }
        }

        /// <summary>
        /// 指を決定した際の送信
        /// </summary>
        /// <param name="packetWriter">送信先の情報</param>
        public void SendJudgmentTurn(PacketWriter packetWriter)
        {
            // IsSend is raised by JudgementTurnScene when the local player's fingers are locked.
            // The locked DecisionFinger is sent once.
            if (this.IsSend)
            {
                PlayerInfo playerInfo = NetworkHelper.NetworkSession.LocalGamers[0].Tag as PlayerInfo;
                this.packetManager.SendDecisionFingerStatus(playerInfo.DecisionFinger, packetWriter);
                this.IsSend = false;
            }
        }

        /// <summary>
        /// 受け取ったデータを読み込む
        /// </summary>
        /// <param name="packetReader">読み取り情報</param>
        /// <param name="gamer">受け取ってきたギャマーの情報</param>
        public void ReadData(PacketReader packetReader, NetworkGamer gamer)
        {
            // The first byte selects the packet type. Each length check below counts the whole
            // packet including this byte: 2 for SetParent, 1 for the bare ChangeSelectNumber
            // notice, and 3 for the finger and call packets.
            PacketType receiveType = (PacketType)packetReader.ReadByte();
            PlayerInfo playerInfo = gamer.Tag as PlayerInfo;

            // Types not listed are ignored after their type byte has been read.
            switch (receiveType)
            {
                // 親選択情報
                case PacketType.SetParent:
                    if (packetReader.Length != 2)
                    {
                        // A length mismatch throws ArgumentOutOfRangeException out of ReadData,
                        // and the rest of that packet is not read.
                        throw new ArgumentOutOfRangeException("パケットを正しく受信出来ていません");
                    }
                    ReadParent(packetReader);
                    break;
            
                // 数字決定情報の受信完了通知（子用）
                case PacketType.ChangeSelectNumber:
                    if (packetReader.Length != 1)
                    {
                        throw new ArgumentOutOfRangeException("パケットを正しく受信出来ていません");
                    }
                    // Counts one notice per packet. The sender's identity is not recorded.
                    this.parentFinishCount++;
                    break;
              
                // 指の状態の受信（子用）
                case PacketType.FingerStatus:
                    if (packetReader.Length != 3)
                    {
                        throw new ArgumentOutOfRangeException("パケットを正しく受信出来ていません");
                    }
                    // Writes into the sender's PlayerInfo, which is found through the gamer
                    // argument.
                    this.ReadFingerStatus(packetReader, gamer);
                    break;
             
                // 番号情報とスピード情報の受信（子用）
                case PacketType.CallState:
                    if (packetReader.Length != 3)
                    {
                        throw new ArgumentOutOfRangeException("パケットを正しく受信出来ていません");
                    }
                    // Receiving the call state also moves this machine into JudgementTurn.
                    this.ReadCallState(packetReader, gamer);
                    break;
    
                // 指を握った情報（子用）
                case PacketType.JudgmentFignerStatus:
                    if (packetReader.Length != 3)
                    {
                        throw new ArgumentOutOfRangeException("パケットを正しく受信出来ていません");
                    }
                    // Stores the sender's locked fingers. AllPlayerFingerDecision polls them.
                    this.ReadDecisioFingerStatus(packetReader, gamer);
                    break;
            }
        }

        /// <summary>
        /// 親情報を受け取る
        /// </summary>
        /// <param name="packetReader">受け取った情報</param>
        public void ReadParent(PacketReader packetReader)
        {
            // Stays 0 if ReadSetParent does not assign it.
            int parentGamerNumber = 0;
            // 親情報を取ってくる
            if (!IsRead)
            {
                // Only the first SetParent packet is applied while IsRead is false. SettingScene
                // clears IsRead after turning the session index into a seat. For example, an index
                // of 1 marks AllGamers[1] as parent and clears every other gamer.
                this.packetManager.ReadSetParent(out parentGamerNumber, packetReader);
                
                for (int i = 0; i < NetworkHelper.NetworkSession.AllGamers.Count; i++)
                {
                    PlayerInfo playerInfo = NetworkHelper.NetworkSession.AllGamers[i].Tag as PlayerInfo;
                
                    playerInfo.IsParent = false;
                    if (parentGamerNumber == i)
                    {
                        playerInfo.IsParent = true;
                    }
                }
                // Signals SettingScene that the parent is known.
                this.IsRead = true;
            }
        }

        /// <summary>
        /// ギャマー情報の解析（指）
        /// </summary>
        /// <param name="packetReader">受け取った情報</param>
        /// <param name="gamer">ギャマー間情報</param>
        private void ReadFingerStatus(PacketReader packetReader, NetworkGamer gamer)
        {
            PlayerInfo playerInfo = gamer.Tag as PlayerInfo;
            // Passed by ref so the reader writes the sender's NowFinger in place. UpdateFinger
            // turns it into trigger values on the next scene update.
            this.packetManager.ReadFingerStatus(ref playerInfo.NowFinger, packetReader);
        }

          /// <summary>
        /// ギャマー情報の解析（事前）
        /// </summary>
        /// <param name="packetReader">受け取った情報</param>
        /// <param name="gamer">ギャマー間情報</param>
        private void ReadCallState(PacketReader packetReader, NetworkGamer gamer)
        {
            // 番号の取得
            int selectedNumber = 0;
            // callSpeed is filled directly by ref, so this machine uses the parent's chosen speed
            // in StartIsseno.
            this.packetManager.ReadCallState(ref selectedNumber, ref this.callSpeed, packetReader);
            this.turnParameter.SelectedNumber = selectedNumber;
            // Setting IsNumberDecision lets JudgementTurnScene begin its judgement.
            this.turnParameter.IsNumberDecision = true;

            // 初期化
            this.RestAllFinger();

            // Receivers jump straight to judgement once the number arrives. The hands have already
            // been reset so that the round starts from a known pose.
            ChangeScene(SubScene.JudgementTurn);
        }

        /// <summary>
        /// 全員の指の状態を初期状態にする
        /// </summary>
        private void RestAllFinger()
        {
            // Each gamer's fingers are set to MostBottom and pushed to the model. A trigger value
            // is the enum's integer divided by 10, so a status stored as 5 would become 0.5f.
            for (int i = 0; i < NetworkHelper.NetworkSession.AllGamers.Count; i++)
            {
                PlayerInfo playerInfo = NetworkHelper.NetworkSession.AllGamers[i].Tag as PlayerInfo;

                // Unlike UpdateFinger, gamers without a PlayerInfo tag are skipped here.
                if (playerInfo != null)
                {
                    // 指を初期化
                    playerInfo.NowFinger.Left = FingerStatus.MostBottom;
                    playerInfo.NowFinger.Right = FingerStatus.MostBottom;

                    // トリガーを取得
                    playerInfo.LeftTriggerValue = (int)playerInfo.NowFinger.Left / 10.0f;
                    // The trigger values are derived from the enum values just written, so the
                    // keyframe targets match the reset state.
                    playerInfo.RightTriggerValue = (int)playerInfo.NowFinger.Right / 10.0f;

                    // 指の状態を反映
                    UpdateTargetKeyframe(playerInfo.GameAssignNumber, playerInfo.LeftTriggerValue, playerInfo.RightTriggerValue);
                }
            }
        }

        /// <summary>
        /// ギャマー情報の解析（決定指）
        /// </summary>
        /// <param name="packetReader">受け取った情報</param>
        /// <param name="gamer">ギャマー間情報</param>
        private void ReadDecisioFingerStatus(PacketReader packetReader, NetworkGamer gamer)
        {
            PlayerInfo playerInfo = gamer.Tag as PlayerInfo;
            // Passed by ref into the sender's DecisionFinger. A value other than None on both
            // hands counts as decided.
            this.packetManager.ReadDecisionFingerStatus(ref playerInfo.DecisionFinger, packetReader);
        }

        /// <summary>
        /// Every scene switch goes through this method, so sceneTimer restarts whenever Scene
        /// changes.
        /// </summary>
        protected void ChangeScene(SubScene scene)
        {
            this.Scene = scene;
            // The scene methods test IsSceneFirstFrame for their one-time setup, and that setup
            // follows this reset.
            this.sceneTimer = -1;
        }

        /// <summary>
        /// 番号決定フェーズ終了後の処理
        /// </summary>
        /// <param name="gameTime">ゲーム時間情報</param>
        private void EndNumberSelect(GameTime gameTime)
        {
            // 数字決め演出が終わったら
            if (this.numberSelector.DecisionNumberAnimation(gameTime))
            {
                // 自身の情報を送る
                this.IsSend = true;
            }
        }

        /// <summary>
        /// 指に表示しているスプライトの状態を更新する
        /// </summary>
        protected override void UpdateFinger()
        {
            // Converts every gamer's NowFinger, local or received, into trigger values. For
            // example, a value of 10 gives 1.0f, and UpdateTargetKeyframe applies it to that
            // gamer's seat.
            for (int i = 0; i < NetworkHelper.NetworkSession.AllGamers.Count; i++)
            {
                PlayerInfo playerInfo = NetworkHelper.NetworkSession.AllGamers[i].Tag as PlayerInfo;

                // トリガーを取得
                playerInfo.LeftTriggerValue = (int)playerInfo.NowFinger.Left / 10.0f;
                playerInfo.RightTriggerValue = (int)playerInfo.NowFinger.Right / 10.0f;

                // 指の状態を反映
                UpdateTargetKeyframe(playerInfo.GameAssignNumber, playerInfo.LeftTriggerValue, playerInfo.RightTriggerValue);
            }
        }

        /// <summary>
        /// 掛け声の決め手がやったかどうか
        /// </summary>
        /// <returns>全員がやったか</returns>
        private bool AllPlayerFingerDecision()
        {
            // Returns false as soon as any gamer has None on either hand. With no gamers in the
            // session it returns true.
            bool allClear = true;

            for (int i = 0; i < NetworkHelper.NetworkSession.AllGamers.Count; i++)
            {
                PlayerInfo playerInfo = NetworkHelper.NetworkSession.AllGamers[i].Tag as PlayerInfo;
                if (playerInfo.DecisionFinger.Left == FingerStatus.None || playerInfo.DecisionFinger.Right == FingerStatus.None)
                {
                    allClear = false;
                }
            }

            if (allClear)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 時間制限が過ぎた際の処理
        /// </summary>
        private void LimitOverProcess()
        {
            // 時間制限を初期化
            this.timeLimitter.Initialize();

            // This forced decision mirrors the button path in UpdateInput. It takes the selector's
            // current number and always uses Normal speed.
            this.turnParameter.IsNumberDecision = true;
            // The medal sprite is told the chosen number, as in the manual path.
            this.turnParameter.SelectedNumber = this.numberSelector.GetDecisionNumber();
            this.medalSprite.CheckSelectNumber(this.turnParameter.SelectedNumber);
            // Starting the decision animation leads EndNumberSelect to raise IsSend, so the forced
            // number is broadcast like a chosen one.
            this.numberSelector.IsDecisionAnimation = true;
            this.callSpeed = CallSpeed.Normal;
        }

        /// <summary>
        ///　ゲーム情報の初期化シーンの更新
        /// </summary>
        /// <param name="gameTime">ゲーム時間情報</param>
        public override void SettingScene(GameTime gameTime)
        {
            // ネットワークに参加しているプレイヤーがいるか
            if (NetworkHelper.IsExist)
            {
                // シーンが始まった瞬間であれば
                if (IsSceneFirstFrame())
                {
                    // On entry the game-start animation begins. WaitingScene waits for it to
                    // finish.
                    this.gameStartSprite.StartAnimation();

                    // During setup a departure only sets isDisconnectPlayer. No in-turn repair is
                    // attempted yet.
                    this.isDisconnectReset = false;
                    base.SettingScene(gameTime);
                  
                    // ホストの場合クライアントにパケットを送信
                    if (NetworkHelper.NetworkSession.LocalGamers[0].IsHost)
                    {
                        // Only the host arms IsSend, so only the host runs SendSetting and picks
                        // the parent.
                        this.IsSend = true;
                    }
                }

                // 親子の情報が確定しているのならば送信する
                if (NetworkHelper.NetworkSession.IsHost && !this.IsSend && !this.isParentInfoSent)
                {
                    this.IsSend = true;
                }

                // パケットを受け取ったのならば
                if (IsRead)
                {
                    // Translates the parent flag set by ReadParent into the local seat number.
                    // parentNumber is a seat from here on.
                    for(int i = 0; i < NetworkHelper.NetworkSession.AllGamers.Count ; i ++)
                    {
                        PlayerInfo playerInfo = NetworkHelper.NetworkSession.AllGamers[i].Tag as PlayerInfo ;
                        if(playerInfo.IsParent)
                        {
                            parentNumber = playerInfo.GameAssignNumber ;
                        }
                    }

                    // Cleared so that a later SetParent packet can be applied again.
                    IsRead = false;

                    // 二人しかいなくて切断されていたら
                    if (NetworkHelper.NetworkSession.AllGamers.Count == 1)
                    {
                        // When only one gamer is left in the session, the camera is reset and
                        // stopped and the game goes straight to disconnection handling.
                        this.cameraMotion.Initialize();
                        this.cameraMotion.Stop(gameTime);
                        this.ChangeScene(SubScene.DisconnectPlayer);
                    }
                    else
                    {
                        // With two or more gamers the game moves on to Waiting.
                        this.ChangeScene(SubScene.Waiting);
                    }
                }
            }
        }

        /// <summary>
        /// 以下のシーンに進むための待機時間
        /// </summary>
        /// <param name="gameTime"></param>
        /// <remarks>
        /// NTの開始演出が終わるまで待つ
        /// </remarks>
        public override void WaitingScene(GameTime gameTime)
        {
            // Base waiting logic runs first. Hands keep moving while the intro plays.
            base.WaitingScene(gameTime);
            // 手の動作を更新する
            this.UpdateHandMotion(gameTime);

                // When the start animation ends, the battle BGM starts and the game moves to
                // SetParent. isWaiting keeps this from repeating.
                if (gameStartSprite.IsFinish && !isWaiting)
                {
                    GameSound.PlayBgm(GameSound.Bgm.Battle);
                    this.ChangeScene(SubScene.SetParent);

                    // 待ちフラグを立てる
                    isWaiting = true;
                }
                else if (isWaiting)
                {
                    // The wait time builds up only after isWaiting has been raised.
                    this.waitElapseTime += gameTime.ElapsedGameTime;
                }

            // At one second of accumulated wait, the game moves to SetParent regardless of the
            // branch above.
            if (waitElapseTime >= waitingTime)
            {
                this.ChangeScene(SubScene.SetParent);
            }
        
        }

        /// <summary>
        /// 親決定シーンの処理
        /// </summary>
        /// <param name="gameTime">ゲーム時間情報</param>
        public override void SetParentScene(GameTime gameTime)
        {
            // ネットワークに参加しているプレイヤーがいるか
            if (NetworkHelper.IsExist)
            {
                // On entry the camera is restarted and the parent-selection animation is
                // registered for the parent's seat.
                if (IsSceneFirstFrame())
                {
                    this.cameraMotion.Initialize();
                    this.cameraMotion.Start(gameTime);
                    this.parentSelectSprite.RegistAnimation(this.parentNumber);
                }
                // Waits until a ChangeNumberSelect notice has been counted for every gamer in the
                // session. IsGameStart makes the fight call and its sound play once.
                if (this.parentFinishCount == NetworkHelper.NetworkSession.AllGamers.Count)
                {
                    if (!IsGameStart)
                    {
                        fightCallSprite.StartAnimation();
                        GameSound.PlaySe(GameSound.Se.GameStart);
                        IsGameStart = true;
                    }
                }
                // After the fight call, a deferred disconnection sends the game to
                // DisconnectPlayer instead of NumberSelect.
                if (fightCallSprite.IsFinish)
                {
                    if (this.isDisconnectPlayer)
                    {
                        this.ChangeScene(SubScene.DisconnectPlayer);
                    }
                    else
                    {
                        this.ChangeScene(SubScene.NumberSelect);
                    }
                }

                // 指の状態を取得
                this.UpdateFinger();
                base.SetParentScene(gameTime);
            }
        }

       /// <summary>
        /// 数字決定シーンの処理
        /// </summary>
        /// <param name="gameTime">ゲーム時間情報</param>
        /// <remarks>
        /// 親のプレイヤーが数字を決定する
        /// </remarks>
        public override void NumberSelectScene(GameTime gameTime)
        {
            // ネットワークに参加しているプレイヤーがいるか
            if (NetworkHelper.IsExist)
            {
                if (IsSceneFirstFrame())
                {
                    // Parent flags are refreshed from parentNumber on entry, because ChangeParent
                    // may have moved the parent since SetParent.
                    UpdateParent() ;
                    // From here on a departure repairs the turn immediately in
                    // GamerLeftEventHandler.
                    this.isDisconnectReset = true;
                    this.BeginNumberSelect();

                    // Seat 0 is always the local player, so only the machine whose player is the
                    // parent runs the time limit.
                    if (parentNumber == 0)
                    {
                        this.timeLimitter.Begin();
                    }
                }

                // 指のトリガー値取得
                this.UpdateFinger();

                // Runs the decision animation each frame. Once it reports completion, IsSend is
                // raised for SendNumberSelect.
                this.EndNumberSelect(gameTime);
                // The forced decision happens only after the limit runs out and the selector has
                // stopped moving, so the number it picks is settled.
                if (this.timeLimitter.IsFinish && !this.numberSelector.IsMove)
                {
                    this.timeLimitter.Stop();
                    this.LimitOverProcess();
                }
                base.NumberSelectScene(gameTime);   
            }
        }

        /// <summary>
        /// 指を握るシーンの処理
        /// </summary>
        /// <param name="gameTime">ゲーム時間情報</param>
        public override void JudgementTurnScene(GameTime gameTime)
        {
            if (NetworkHelper.IsExist)
            {
                // Nothing happens until a number is known, whether from the parent's input, the
                // time limit or a received CallState.
                if (this.turnParameter.IsNumberDecision)
                {
                    if (!this.isJudgmentComplete)
                    {
                        // 親は掛け声の詳細をここで処理する
                        if (this.parentNumber == 0)
                        {
                            // Only the parent's machine registers its own call animation, using
                            // the parent's voice type.
                            this.decideMyCallSprite.RegistAnimation(this.turnParameter.SelectedNumber, this.voiceType[parentNumber]);
                        }

                        // decisionTimer equals decisionCount only before its first decrement
                        // below, so the call starts once per turn at the agreed callSpeed.
                        if (this.decisionTimer == this.decisionCount)
                        {
                            this.StartIsseno(this.callSpeed);
                        }

                        // カウントを進める
                        this.decisionTimer -= gameTime.ElapsedGameTime;

                        // 決めてからの揺らしを有効にする
                        if (this.judgmentWaitTimer == TimeSpan.Zero)
                        {
                            // 手の動作を更新する
                            this.UpdateHandMotion(gameTime);
                        }

                        // スプライト側からの判定回りが終わったらかどうか
                        if (this.callSprite.IsFinish && !this.IsSendDecisionFinger)
                        {
                            // The sprite's finish flag is cleared and IsSendDecisionFinger is
                            // latched, so the local fingers are captured once per turn.
                            this.callSprite.IsFinish = false;

                            // 今プレイしている指の状態を決定した指に変える
                            PlayerInfo playerInfo = NetworkHelper.NetworkSession.LocalGamers[0].Tag as PlayerInfo;
                            // The local hands' state at the end of the call becomes the locked
                            // decision.
                            playerInfo.DecisionFinger = playerInfo.NowFinger;

                            // SendJudgmentTurn sends the locked fingers on the next send pass.
                            this.IsSend = true;
                            this.IsSendDecisionFinger = true;
                        }

                        // 全員の指の決定が終わったのであれば
                        if (AllPlayerFingerDecision())
                        {
                            // judgmentWaitTimer is still zero only on the first frame after all
                            // decisions arrive, because it grows below. This block therefore runs
                            // once per turn.
                            if (judgmentWaitTimer == TimeSpan.Zero)
                            {
                                // Once every decision is in, a departure no longer resets the
                                // turn. It only sets the deferred flag.
                                this.isDisconnectReset = false;

                                // 親に関する演出に移る
                                if (this.parentNumber == 0)
                                {
                                    // The parent's machine plays its own call. Other machines
                                    // place the parent's call at its seat's rotation and voice.
                                    this.decideMyCallSprite.StartCall();
                                }
                                else
                                {
                                    this.decideCallSprite.RegistAnimation(this.defaultPosition, playerStatus[this.parentNumber].rotate, this.turnParameter.SelectedNumber, voiceType[this.parentNumber]);
                                }
                                // Quick motion stays on until the count sprite reaches standby.
                                this.isQuickMotion = true;

                                // 指の状態を変える
                                for (int i = 0; i < NetworkHelper.NetworkSession.AllGamers.Count; i++)
                                {
                                    // Every hand is shown in its locked state. A decided value of
                                    // 10 becomes a trigger of 1.0f.
                                    PlayerInfo playerInfo = NetworkHelper.NetworkSession.AllGamers[i].Tag as PlayerInfo;
                                    playerInfo.LeftTriggerValue = (int)playerInfo.DecisionFinger.Left / 10.0f;
                                    playerInfo.RightTriggerValue = (int)playerInfo.DecisionFinger.Right / 10.0f;
                                    UpdateTargetKeyframe(playerInfo.GameAssignNumber, playerInfo.LeftTriggerValue, playerInfo.RightTriggerValue);
                                }


                                // The up-count display is added here, and UpCount is then set by
                                // CountUpFingers.
                                this.AddUpCountSprite();

                                // 合否の判定を適用する
                                medalSprite.CheckFinger(playerData[0].IsLeftWin, playerData[0].IsRightWin , playerData[0].IsLeftUp , playerData[0].IsRightUp);
 
                                // 上がっている指の数
                                this.turnParameter.UpCount = CountUpFingers();

                                // 勝っているかを見る
                                if(turnParameter.UpCount == turnParameter.SelectedNumber && this.playerData[0].IsRightWin)
                                {
                                    // isWin requires the count to match the called number while
                                    // seat 0's right hand has already won. Once set,
                                    // GamerLeftEventHandler stops counting later departures as
                                    // disconnections.
                                    isWin = true;
                                }
                            }

                            // 手の動作をデフォルトに戻す。
                            for (int i = 0; i < GameRule.PlayerNumber; i++ )
                            {
                                // Only enabled seats have their shake motion returned to default.
                                if( playerStatus[i].Enable )
                                {
                                    // 揺らし動作を解除
                                    ReturnShakeDefault(gameTime, ref this.playerStatus[i]);
                                    ReturnShakeDefault(gameTime, ref this.playerStatus[i]);
                                }
                            }
                        

                            // カウントを進める
                            judgmentWaitTimer += gameTime.ElapsedGameTime;
                            // The count animation starts once upCountStartTime has passed since
                            // all decisions arrived.
                            if (judgmentWaitTimer > upCountStartTime)
                            {
                                this.upCountSprite.StartAnimation(true);
                            }
                        }

                        // The standby state of the count sprite ends the judgement phase for this
                        // turn.
                        if (this.upCountSprite.IsStandby)
                        {
                            // 手の動作をデフォルトに戻す。
                            this.isQuickMotion = false;

                            // Raising isJudgmentComplete stops the whole block above on later
                            // frames.
                            this.isJudgmentComplete = true;

                            // 決めた指の状態を初期のものにする
                            for (int i = 0; i < NetworkHelper.NetworkSession.AllGamers.Count; i++)
                            {
                                PlayerInfo playerInfo = NetworkHelper.NetworkSession.AllGamers[i].Tag as PlayerInfo;
                                // Each decision is copied before it is reinitialized, so the next
                                // turn starts with fresh decisions.
                                playerInfo.CopyDecisionFinger();
                                playerInfo.DecisionFingerInitialize();
                            }

                            // 合致しているかを調べる
                            JudgmentCount();
             
                            // カウント終了
                            this.upCountSprite.EndAnimation(this.turnParameter.IsSuccess);
                        }
                    }

                    // 掛け声の再生が終わったか
                    if (decideCallSprite.IsFinish || decideMyCallSprite.IsFinish)
                    {
                        // On a success, a parent whose right hand has not won clears it first. A
                        // parent who had already won it wins the game and removes its left hand.
                        if (this.turnParameter.IsSuccess)
                        {
                            // Read before the branch so that the parent check below uses the local
                            // gamer.
                            PlayerInfo playerInfo = NetworkHelper.NetworkSession.LocalGamers[0].Tag as PlayerInfo;

                            // playerData is indexed by the parent's seat.
                            if (!this.playerData[parentNumber].IsRightWin)
                            {
                                this.FirstSuccessProcess();
                                this.SuccessRightHandProcess();
                            }
                            else
                            {
                                this.WinProcess();
                                this.SuccessLeftHandProcess();

                                // 勝つ手が出ても二人しかいなかった場合
                                if (nowPlayerNumber == 2)
                                {
                                    // With two players, the parent's win ends the game, so the
                                    // lose motion is flagged. ResultScene waits while
                                    // isPlayLoseMotion is set.
                                    this.isPlayLoseMotion = true;
                                }

                                // 親ではない場合は勝った消す情報を送る
                                if (!playerInfo.IsParent )
                                {
                                    // On a non-parent machine, the finishing parent advances the
                                    // order and reduces the live count. Its gamer is marked IsLeft
                                    // so that its later departure is not handled as a
                                    // disconnection.
                                    GameRule.PlayerOrder++;
                                    nowPlayerNumber--;
                                    for (int i = 0; i < NetworkHelper.NetworkSession.AllGamers.Count; i++)
                                    {
                                        playerInfo  = NetworkHelper.NetworkSession.AllGamers[i].Tag as PlayerInfo;
                                        if (playerInfo.GameAssignNumber == parentNumber)
                                        {
                                            playerInfo.IsLeft = true;
                                        }
                                    }
                                }

                                // When one player remains, every gamer is marked IsLeft, so
                                // nobody's departure counts as a disconnection.
                                if (nowPlayerNumber == 1)
                                {
                                    for (int i = 0; i < NetworkHelper.NetworkSession.AllGamers.Count; i++)
                                    {
                                        playerInfo = NetworkHelper.NetworkSession.AllGamers[i].Tag as PlayerInfo;
                                        playerInfo.IsLeft = true;
                                    }
                                }
                            }
                           
                            // Every success path goes on to hand removal.
                            this.ChangeScene(SubScene.RemoveHand);
                        }
                        else
                        {
                            // On a failure the parent passes on. Departures during the next
                            // selection are repaired immediately again.
                            this.ChangeParent();
                            this.isDisconnectReset = true;

                            // 切断直後であれば切断後のシーンに移行する
                            if (this.isDisconnectPlayer)
                            {
                                // A departure deferred during this turn is handled before the next
                                // number selection.
                                this.ChangeScene(SubScene.DisconnectPlayer);
                            }
                            else
                            {
                                this.ChangeScene(SubScene.NumberSelect);
                            }
                        }

                        // The latch is cleared so that the next turn can capture the local fingers
                        // again.
                        this.IsSendDecisionFinger = false;

                         // 判定を初期化
                        this.ResetJudgment();
                    }
                }
            }
        }

        /// <summary>
        /// 片方の手を退場させるシーン
        /// </summary>
        /// <param name="gameTime">ゲーム時間情報</param>
        public override void RemoveScene(GameTime gameTime)
        {
            if (NetworkHelper.IsExist)
            {
                // Base removal logic runs before the first-frame check.
                base.RemoveScene(gameTime);
                if (IsSceneFirstFrame())
                {
                    // During hand removal a departure only sets the deferred flag.
                    this.isDisconnectReset = false;
                }
                // Once the right hand has been removed, vibration stops, the next scene is chosen
                // and the parent passes on after the switch.
                if (RemoveRightHand(gameTime))
                {
                    GameInput.SetVibration(0, 0);

                    // 切断直後であれば切断後のシーンに移行する
                    if (this.isDisconnectPlayer)
                    {
                        this.ChangeScene(SubScene.DisconnectPlayer);
                    }
                    else
                    {
                        this.ChangeScene(SubScene.NumberSelect);
                    }
                    this.ChangeParent();
                }

                // The IsPlayerMove path covers removing a left hand and then moving the remaining
                // players around the circle.
                if (IsPlayerMove)
                {
                    bool isPlayerMove = false;
                    bool isRemoveLeft = false;
                    // 片方の指を捨てる
                    if (RemoveLeftHand(gameTime))
                    {
                        // The seat in deleteNumber is disabled once its left hand has gone.
                        playerStatus[this.deleteNumber].Enable = false;
                        isRemoveLeft = true;
                    }

                    // 自身の情報を引っ張ってくる
                    PlayerInfo playerInfo = NetworkHelper.NetworkSession.LocalGamers[0].Tag as PlayerInfo;

                    // 勝利している場合
                    if ((this.playerData[playerInfo.GameAssignNumber].IsLeftWin && this.playerData[playerInfo.GameAssignNumber].IsRightWin) || this.nowPlayerNumber == 1)
                    {
                        // A local winner, or the last player left, has nobody to rearrange, so the
                        // move counts as already done.
                        isPlayerMove = true;
                    }

                    // プレイヤー移動処理
                    else if (SubPlayerMoveCircle())
                    {
                        // SubPlayerMoveCircle returns true when the circle movement has finished.
                        isPlayerMove = true;
                    }

                    // 指を捨てたのであれば
                    if (isRemoveLeft)
                    {
                        // Both conditions are evaluated in the same frame, so the scene changes
                        // only on a frame where the left-hand removal and the move both report
                        // done.
                        if (isPlayerMove)
                        {
                            // Cleared so that this block does not run again for the same removal.
                            this.IsPlayerMove = false;
                            GameInput.SetVibration(0, 0);

                            // 指を捨てた判定がある
                            if (playerInfo != null)
                            {
                                // 自分が勝利していたら
                                if (this.playerData[playerInfo.GameAssignNumber].IsLeftWin && this.playerData[playerInfo.GameAssignNumber].IsRightWin)
                                {
                                    // The local player won both hands, so the result is a Win.
                                    GameRule.Result = GameRule.ResultState.Win;
                                    this.ChangeScene(OnlineGameSystem.SubScene.Result);
                                }
                                // 2人しかいないくて負けているならば
                                else if(!this.isDisconnectPlayer && this.nowPlayerNumber == 1)
                                {
                                    // With one player left and no pending disconnection, the local
                                    // player has lost.
                                    GameRule.Result = GameRule.ResultState.Lose;
                                    this.ChangeScene(OnlineGameSystem.SubScene.Result);
                                }
                                // 切断直後であれば切断後のシーンに移行する
                                else if (this.isDisconnectPlayer)
                                {
                                    // A departure deferred during removal is handled first, and
                                    // the parent passes on.
                                    this.ChangeScene(SubScene.DisconnectPlayer);
                                    this.ChangeParent();
                                }
                                else
                                {
                                    // Otherwise the next turn begins with a new parent.
                                    this.ChangeScene(SubScene.NumberSelect);
                                    this.ChangeParent();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 勝敗結果表示シーンの処理
        /// </summary>
        /// <param name="gameTime">ゲーム時間情報</param>
        public override void ResultScene(GameTime gameTime)
        {
            if (NetworkHelper.IsExist)
            {
                // 環境処理
                if (this.isPlayLoseMotion == false)
                {
                    // Waits while isPlayLoseMotion is set. Once it is clear, the result animation
                    // is registered for the outcome and the game moves on to LeftGame on the next
                    // frame.
                    if (GameRule.Result == GameRule.ResultState.Win)
                    {
                        // Only a win plays the impact sound effect.
                        this.resultSprite.RegistAnimation(GameRule.ResultState.Win, true);
                        GameSound.PlaySe(GameSound.Se.WinImpact);
                    }
                    else if (GameRule.Result == GameRule.ResultState.Lose)
                    {
                        this.resultSprite.RegistAnimation(GameRule.ResultState.Lose, true);
                    }

                    this.ChangeScene(OnlineGameSystem.SubScene.LeftGame);
                }

                // base.ResultScene runs every frame here, including the frame that switches scene.
                base.ResultScene(gameTime);
            }
        }

        /// <summary>
        /// ゲームを退出するシーン
        /// </summary>
        /// <param name="screenManager">スクリーンマネージャ</param>
        /// <param name="gameTime">ゲーム時間情報</param>
        public void LeftGameScene(ScreenManager screenManager, GameTime gameTime)
        {
            // ネットワークが存在するなら
            if (NetworkHelper.IsExist)
            {
                // Shake motion keeps updating while the game waits to leave.
                base.UpdateShakeMotion(gameTime) ; 
                // リザルト画面を見て、切断フラグが立っていなまたは退出を押されたら
                if (!isFadeOut && this.resultSprite.IsFinish)
                {
                    // When the result animation ends, the local player is marked IsLeft so that
                    // other machines do not count this departure as a disconnection, and the
                    // fade-out starts.
                    isFadeOut = true;
                    PlayerInfo playerInfo = NetworkHelper.NetworkSession.LocalGamers[0].Tag as PlayerInfo;
                    playerInfo.IsLeft = true;
                    screenManager.StartFadeScreen(FadeScreenType.Out, TransitionScreen.DefaultFadeTime);
                }
                // 切断してまたは退出を押されたら
                if (!isFadeOut && this.isBackSessionList)
                {
                    // The session-list route fades out without waiting for a result animation.
                    isFadeOut = true;
                    screenManager.StartFadeScreen(FadeScreenType.Out, TransitionScreen.DefaultFadeTime);
                }

                // Teardown waits until the fade has completed, and isFadeOut makes sure a fade was
                // actually started.
                if (this.isFadeOut && !screenManager.IsFading)
                {
                    // The network session is disposed before the next screens are set.
                    NetworkHelper.DisposeSession();

                    GameSound.StopBgm(GameSound.Bgm.Battle);

                    // Players who disconnected are removed from the total. For example, 4 players
                    // with 1 counted disconnection leaves 3.
                    GameRule.PlayerNumber -= this.disconnectPlayer;
                    this.medalSprite.SetClearMedal();
                    // リザルト画面からの退出であれば、リザルト画面前まで戻り
                    if (!this.isBackSessionList)
                    {
                        // The tile defaults to Lose and switches to Win only for a Win result.
                        ResultBackGroundScreen.TileType tile = ResultBackGroundScreen.TileType.Lose;

                        if (GameRule.Result == GameRule.ResultState.Win)
                        {
                            tile = ResultBackGroundScreen.TileType.Win;
                        }
                        // Leaving after a result shows the result background and the online result
                        // screen.
                        TransitionScreen.SetNextScreens(screenManager, new ResultBackGroundScreen(tile), new OnlineResultScreen());
                    }
                    // ゲーム中からの退出であれば、セッション一覧画面に戻る
                    else
                    {
                        GameSound.PlayBgm(GameSound.Bgm.Menu); 
                        // Leaving mid-game restores the menu BGM and returns to the session list
                        // screens.
                        TransitionScreen.SetNextScreens(screenManager, new BackGroundScreenA() , new FallingScreen(), new OnlineSessionScreen());
                    }
                }
            }           
        }

        /// <summary>
        /// 切断プレイヤーがいるかの更新処理
        /// </summary>
        public void DisconnectPlayerScene(GameTime gameTime)
        {
            if (NetworkHelper.IsExist)
            {
                if (IsSceneFirstFrame())
                {
                    // The deferred flag is consumed on entry. Further departures then repair the
                    // state immediately.
                    this.isDisconnectPlayer = false;
                    this.isDisconnectReset = true;
                    // 振動を止める
                    GameInput.SetVibration(0, 0);

                    // Seat 0 is always the local player on this machine, so only the other seats
                    // can be flagged.
                    for (int i = 1; i < GameRule.PlayerNumber; i++)
                    {
                        if (isDisconnect[i])
                        {
                             // プレイヤーを消す
                            playerStatus[i].LeftHand.IsEnable = false;
                            playerStatus[i].RightHand.IsEnable = false;
                            playerStatus[i].Enable = false;
                            // The flag is cleared so that entering this scene again does not
                            // process the same seat twice.
                            isDisconnect[i] = false;

                            // 切断したプレイヤーが親であった場合は親を変える
                            if (this.parentNumber == i)
                            {
                                // If the departed player was the parent, the parent passes on and
                                // the IsParent flags are rebuilt to match.
                                this.ChangeParent();
                                UpdateParent();
                            }
                        }
                    }
                    // The number selector is rebuilt from MaxUpFinger, which reflects the players
                    // who remain.
                    numberSelector.Initialize(MaxUpFinger());
                }

                // Nothing proceeds while screenManager holds more than one screen, such as after
                // the handler's AddScreen of the disconnect popup.
                if (this.screenManager.ScreensCount == 1)
                {
                    // 3人以上から2人になったとき
                    if (nowPlayerNumber == 1 && !this.isBackSessionList)
                    {
                        // When only one player remains, the end popup is shown once and
                        // isBackSessionList is latched.
                        this.isBackSessionList = true;
                        screenManager.AddScreen(new GameEndPopupScreen());
                    }
                    else if (nowPlayerNumber > 1)
                    {
                        // While more than one player remains, the circle is rearranged before the
                        // next number selection.
                        if (SubPlayerMoveCircle())
                        {
                            this.ChangeScene(SubScene.NumberSelect);
                        }
                    }

                    if (this.isBackSessionList)
                    {
                        // About one second after the end popup, the game switches to LeftGame,
                        // which sees isBackSessionList and returns to the session list.
                        this.diconnectElapseTime += gameTime.ElapsedGameTime;
                        if (this.diconnectElapseTime > this.diconnectWaitTime)
                        {
                            this.ChangeScene(SubScene.LeftGame);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ゲームシステムの更新処理
        /// </summary>
        /// <param name="gameTime">ゲーム時間情報</param>
        /// <param name="screenManager">スクリーンマネージャ</param>
        public void Update(GameTime gameTime, ScreenManager screenManager)
        {
            // Base update runs every frame. Scene logic is skipped while a fade is in progress.
            base.Update(gameTime);

            // フェードしていなければ処理を受け付ける
            if (!screenManager.IsFading)
            {
                // 現在のシーンの更新処理
                switch (Scene)
                {
                    case SubScene.Setting:
                        this.SettingScene(gameTime);
                        break;

                    case SubScene.Waiting:
                        this.WaitingScene(gameTime);
                        break;

                    // 親を決めてた時
                    case SubScene.SetParent:
                        this.SetParentScene(gameTime);
                        break;

                    case SubScene.NumberSelect:
                        this.NumberSelectScene(gameTime);
                        break;

                    case SubScene.JudgementTurn:
                        this.JudgementTurnScene(gameTime);
                        break;

                    // 片方の手を捨てる時の進行
                    case SubScene.RemoveHand:
                        this.RemoveScene(gameTime);
                        break;

                    // プレイヤーの勝利表示
                    case SubScene.Result:
                        this.ResultScene(gameTime);
                        break;

                    // ゲームを退出
                    case SubScene.LeftGame:
                        // LeftGameScene takes the screenManager argument because it starts fades
                        // and sets the next screens.
                        this.LeftGameScene(screenManager,gameTime);
                        break;

                    // 切断者が来たときのシーン処理
                    case SubScene.DisconnectPlayer:
                        this.DisconnectPlayerScene(gameTime);
                        break;
                }
            }

            // ネットワークに参加しているプレイヤーがいるか
            if (NetworkHelper.IsExist)
            {
                // Finger changes are still flagged for sending while fading, after the scene step.
                PlayerInfo playerInfo = NetworkHelper.NetworkSession.LocalGamers[0].Tag as PlayerInfo;
                if (playerInfo.UpdateFinger())
                {
                    this.IsFingerSend = true;
                }
            }
        }

        public override void UpdateInput()
        {
            // ネットワークに参加しているプレイヤーがいるか
            if (NetworkHelper.IsExist)
            {
                // 番号を決める場面の入力受付
                PlayerInfo playerInfo = NetworkHelper.NetworkSession.LocalGamers[0].Tag as PlayerInfo;
                // Number input is accepted only from the parent, only in NumberSelect, only before
                // a number has been decided, and only while the selector is active and time
                // remains.
                if (this.Scene == SubScene.NumberSelect && playerInfo.IsParent && !this.turnParameter.IsNumberDecision && this.numberSelector.IsActive && !this.timeLimitter.IsFinish)
                {
                    // 右に指が曲がっていたら番号を増やす
                    if (true == GameInput.IsRight())
                    {
                        // Bending the fingers to the right raises the target number and bending
                        // them to the left lowers it. The else makes sure only one direction
                        // applies per frame.
                        numberSelector.AddTargetNumber();
                    }
                    // 左に指が曲がっていたら番号を減らす
                    else if (true == GameInput.IsLeft())
                    {
                        numberSelector.SubTargetNumber();
                    }

                    // A decision is accepted only after the selector has stopped moving, so the
                    // number it settles on is the one shown.
                    if (!this.numberSelector.IsMove)
                    {
                        // Any of the three call inputs decides the number. The speed then follows
                        // Normal, then Fast, then Slow in that priority if several are pressed at
                        // once.
                        if (GameInput.IsCallFast() || GameInput.IsCallNormal() || GameInput.IsCallSlow())
                        {
                            // 時間制限が終了
                            this.timeLimitter.Stop();

                            // This follows the same steps as LimitOverProcess, except that the
                            // speed comes from the input.
                            this.turnParameter.IsNumberDecision = true;
                            this.turnParameter.SelectedNumber = this.numberSelector.GetDecisionNumber();
                            this.medalSprite.CheckSelectNumber(this.turnParameter.SelectedNumber);
                            this.numberSelector.IsDecisionAnimation = true;

                            // 掛け声のスピードを設定する
                            if (GameInput.IsCallNormal())
                            {
                                this.callSpeed = CallSpeed.Normal;
                            }
                            else if (GameInput.IsCallFast())
                            {
                                this.callSpeed = CallSpeed.Fast;
                            }
                            else if (GameInput.IsCallSlow())
                            {
                                this.callSpeed = CallSpeed.Slow;
                            }
                        }
                    }
                }

                // コントローラの入力取得
                playerInfo.PrevFinger = playerInfo.NowFinger;
                // The previous state is saved before the new trigger values are read.
                // SetInputFinger maps each trigger to a finger status, and the PrevFinger and
                // NowFinger pair is what Update's PlayerInfo.UpdateFinger call works from.
                playerInfo.LeftTriggerValue = GameInput.GetLeftHandValue();
                playerInfo.RightTriggerValue = GameInput.GetRightHandValue();

                // 指をビット演算
                playerInfo.NowFinger.Left = playerInfo.SetInputFinger(playerInfo.LeftTriggerValue);
                playerInfo.NowFinger.Right = playerInfo.SetInputFinger(playerInfo.RightTriggerValue);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            // Billboards are drawn after the base scene, and sprites last, so the 2D elements come
            // after the 3D content.
            this.DrawBillBoard(gameTime);
            this.DrawSprite(gameTime);
        }
#endregion
    }
}
