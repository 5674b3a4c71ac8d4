using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using WELBEDOR.GameBase;
using WELBEDOR.GameUtility;

namespace WELBEDOR.GameScreen
{
    /// <summary>
    /// オンライン対戦を実行する
    /// ゲームメイン
    /// </summary>
    class OnlineMainScreen : BaseScreen
    {
        /// <summary>
        /// コンテンツ
        /// </summary>
        private ContentManager content;

        /// <summary>
        /// オンライン対戦システム
        /// </summary>
        private OnlineGameSystem onlineGameSystem;

        /// <summary>
        /// 送信用パケット
        /// </summary>
        private PacketWriter packetWriter;

        /// <summary>
        /// 受信用パケット
        /// </summary>
        private PacketReader packetReader;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OnlineMainScreen()
        {
        }

        /// <summary>
        /// コンテンツの読みこみ
        /// </summary>
        public override void LoadContent()
        {
            this.content = new ContentManager(ScreenManager.Game.Services, "Content");

            packetWriter = new PacketWriter();
            packetReader = new PacketReader();

            // Seats are numbered before Initialize, which reads each gamer's seat number.
            onlineGameSystem = new OnlineGameSystem(content);
            onlineGameSystem.SetNetworkPlayer();
            onlineGameSystem.Initialize(ScreenManager);
            onlineGameSystem.LoadContent(ScreenManager);

            // 参加者全員のモデルを、送られてきたランクで席の番号に読み込む
            for (int i = 0; i < NetworkHelper.NetworkSession.AllGamers.Count; i++)
            {
                PlayerInfo playerInfo = NetworkHelper.NetworkSession.AllGamers[i].Tag as PlayerInfo;
                onlineGameSystem.LoadPlayerModel(playerInfo.GameAssignNumber, content, playerInfo.Rank, playerInfo.IsLoserDog);
            }

            //40は対戦ゲーム中という意味
            Gamer.SignedInGamers[GameInput.GamePlayerIndex].Presence.PresenceMode = (GamerPresenceMode)40;
        }

        /// <summary>
        /// コンテンツのクリア
        /// </summary>
        public override void UnloadContent()
        {
            if (content != null)
            {
                content.Unload();
                content.Dispose();
                content = null;
            }

            // Set to null so the send step and UpdateInput, which still run in the frame this
            // screen leaves, skip the unloaded system.
            if (onlineGameSystem != null)
            {
                onlineGameSystem.UnloadContent();
                onlineGameSystem = null;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Packets are read before the scenes run and this frame's data is sent after them,
            // so a flag raised by a scene goes out in the same frame.
            ReceiveData();

            onlineGameSystem.Update(gameTime, ScreenManager);

            SendData();
        }

        /// <summary>
        /// 届いているパケットを全て読み込む
        /// </summary>
        private void ReceiveData()
        {
            NetworkGamer sender;

            // Every gamer's packets are read, this console's own included: the parent moves on
            // by the number it sent itself, and the notices are counted for every gamer.
            while (NetworkHelper.UpdateReceiveData(packetReader, out sender))
            {
                // 送信者が分からないパケットは読まない
                if (sender != null)
                {
                    onlineGameSystem.ReadData(packetReader, sender);
                }
            }
        }

        /// <summary>
        /// 現在のシーンの情報を送信する
        /// </summary>
        private void SendData()
        {
            // セッションが破棄された後や画面が終了した後は送らない
            if (onlineGameSystem == null || !NetworkHelper.IsExist)
            {
                return;
            }

            switch (onlineGameSystem.Scene)
            {
                // 親の情報（ホスト）
                case OnlineGameSystem.SubScene.Setting:
                    onlineGameSystem.SendSetting(packetWriter);
                    break;

                // 親決定の演出終了の通知と指の状態
                case OnlineGameSystem.SubScene.SetParent:
                    onlineGameSystem.SendSetParent(packetWriter);
                    break;

                // 決定した数字と指の状態
                case OnlineGameSystem.SubScene.NumberSelect:
                    onlineGameSystem.SendNumberSelect(packetWriter);
                    break;

                // 決定した指
                case OnlineGameSystem.SubScene.JudgementTurn:
                    onlineGameSystem.SendJudgmentTurn(packetWriter);
                    break;
            }
        }

        /// <summary>
        ///入力の更新 
        /// </summary>
        /// <param name="gameTime"></param>
        public override void UpdateInput(GameTime gameTime)
        {
            if (onlineGameSystem != null)
            {
                onlineGameSystem.UpdateInput();
            }
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // 画面を黒でクリアする
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            onlineGameSystem.Draw(gameTime);
        }
    }
}
