/*
 * Holds one XNA network session and its search and join state in static fields, so any code can
 * create, find, join, send and receive without a reference. A host calls CreateSession. A client
 * calls AsyncBeginSearchSession, then AsyncEndSearchSession to fill FoundSession entries, then
 * either JoinSession or BeginJoinSession, whose callback marks JoinSessionResult Connected before
 * EndJoinSession finishes the join; the invited-join pair works the same way. The component
 * instance only pumps the session each frame and drops it if that throws. Data goes through the
 * first local gamer, and DisposeSession releases the session and search results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using WELBEDOR.GameUtility;

namespace WELBEDOR
{
    /// <summary>ネットワークセッションのヘルパークラス</summary>
    public class NetworkHelper : GameComponent
    {
        /// <summary>ネットワークに置けるローカルゲーマーの最大人数</summary>
        public const int MaxLocalGamerNum = 4;

        /// <summary>ネットワークセッションに参加できるゲーマーの最大人数</summary>
        public const int MaxSessionGamerNum = 31;

        /// <summary>ネットワークセッションに置けるセッションプロパティの最大数</summary>
        public const int MaxPropertyNum = 8;

        /// <summary>ネットワークセッションの種類</summary>
        public enum GameSessionType
        {
            /// <summary>システムリンク</summary>
            SystemLink,

            /// <summary>プレイヤーマッチ</summary>
            PlayerMatch,
        };

        /// <summary>ネットワークセッションへの参加結果</summary>
        public enum JoinResult
        {
             None,          // 受け付けていない
             Connecting,    // 接続処理開始
             Connected,     // 接続完了
             /// <summary>
             /// Both join paths report success as Joinable: JoinSession returns it, and
             /// EndJoinSession or EndInvitedJoinSession set it once the session is held.
             /// </summary>
             Joinable,      // 参加可能
             NotFound,      // セッションが見つからない
             NotJoinable,   // セッションに参加できない
        };

        /// <summary>
        /// ネットワークセッションクラス
        /// </summary>
        private static NetworkSession networkSession;
        /// <summary>
        /// True from a successful create or join until DisposeSession runs, which also happens when
        /// the per-frame session update throws.
        /// </summary>
        public static bool IsExist { get { return ( networkSession != null); } }
        public static NetworkSession NetworkSession { get { return networkSession; } }

        /// <summary>使用可能なセッション情報</summary>
        private static AvailableNetworkSessionCollection availableNetworkSessions;

        /// <summary>見つかったセッションの数</summary>
        public static int FoundSessionNumber { get { return foundSessionNumber; } }
        /// <summary>
        /// AsyncEndSearchSession sets this to the full number of sessions found, which can exceed
        /// the entries actually written when the caller's array is shorter.
        /// </summary>
        private static int foundSessionNumber;

        /// <summary>
        /// Moves from None to Connecting (Begin calls), then to Connected (join callback), then to
        /// Joinable, NotFound or NotJoinable (End calls). ResetJoinSessionResult returns it to
        /// None.
        /// </summary>
        public static JoinResult JoinSessionResult { get; private set; }

        /// <summary>
        /// Non-null while a search is pending. AsyncBeginSearchSession refuses another search until
        /// AsyncEndSearchSession, InitAsyncResult or DisposeSession clears it.
        /// </summary>
        private static IAsyncResult findAsyncResult;
        /// <summary>
        /// Set by both Begin join methods and consumed by the matching End method. Only a
        /// successful End clears it.
        /// </summary>
        private static IAsyncResult joinSessionAsyncResult;

        /// <summary>
        /// A mutable struct: SetParameter and ClearParameter change the instance they are called
        /// on. They take effect on an array element addressed in place, as AsyncEndSearchSession
        /// does, but not on a copy.
        /// </summary>
        public struct FoundSession
        {
            /// <summary>セッションが参加可能かどうか</summary>
            public bool IsExist { get; private set; }
            /// <summary>ゲーマーの数</summary>
            public int GamerCount { get; private set; }
            /// <summary>ホストのゲームタグ</summary>
            public string GamerTag { get; private set; }
            /// <summary>ネットワークセッションプロパティ</summary>
            public int[] Properties { get; private set; }
            /// <summary>パラメータ値をセット</summary>
            /// <param name="session">使用可能なセッション</param>
            public void SetParameter(AvailableNetworkSession session)
            {
                IsExist = true;
                GamerCount = session.CurrentGamerCount;
                GamerTag = session.HostGamertag;
                // A new array is made on each call. Slots whose session property is null stay 0,
                // so an unset property reads the same as one set to 0.
                Properties = new int[MaxPropertyNum];
                for (int i = 0; i < Properties.Length; ++i)
                {
                    int? property = session.SessionProperties[i];
                    if (property != null)
                    {
                        Properties[i] = session.SessionProperties[i].Value;
                    }
                }
            }
            /// <summary>パラメータ値をクリア</summary>
            public void ClearParameter()
            {
                // Entries that are already clear are left alone; otherwise every field returns to
                // its default.
                if (!IsExist) { return; }
                IsExist = false;
                GamerCount = 0;
                GamerTag = null;
                Properties = null;
            }
        }

        public NetworkHelper(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// 参加処理結果の初期化
        /// </summary>
        public static void ResetJoinSessionResult() { JoinSessionResult = JoinResult.None; }

        /// <summary>
        /// 非同期結果の初期化
        /// </summary>
        public static void InitAsyncResult()
        {
            // Forgets both pending async results without ending them or closing their wait
            // handles, so AsyncBeginSearchSession will accept a new search.
            joinSessionAsyncResult = null;
            findAsyncResult = null;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="gameTime">ゲームの進行状況</param>
        public override void Update(GameTime gameTime)
        {
            // The session is pumped only while this component is in the game's component list and
            // enabled. Without it, nothing here calls NetworkSession.Update.
            UpdateNetworkSession();

            base.Update(gameTime);
        }

        /// <summary>
        /// ネットワークセッションの状態を更新
        /// </summary>
        private void UpdateNetworkSession()
        {
            if (networkSession == null) { return; }

            try
            {
                // セッション状態の更新
                networkSession.Update();
            }
            catch (Exception)
            {
                // Any exception from the update disposes the session and the search results, so
                // callers see IsExist turn false instead of the exception.
                DisposeSession();
            }
        }


        //-------------------------------------------------
        // イベントハンドラ
        //-------------------------------------------------

        /// <summary>
        /// ホストセッション発見時に呼ばれる
        /// </summary>
        /// <param name="result">セッション検索の非同期の状態</param>
        private static void FoundHostSessionEventHandler(IAsyncResult result)
        {
        }

        /// <summary>
        /// セッション参加完了時に呼ばれる
        /// </summary>
        /// <param name="result">セッション参加の非同期の状態</param>
        private static void JoinSessionEventHandler(IAsyncResult result)
        {
            // Runs when the async join completes, whether or not it succeeded. A failure surfaces
            // only when the End method calls End and catches the join exception.
            JoinSessionResult = JoinResult.Connected;
        }

        
        //-------------------------------------------------
        // ネットワークセッションの処理
        //-------------------------------------------------

        /// <summary>
        /// プレイヤーIDの登録人数分のゲーマーを収集
        /// </summary>
        /// <param name="sessionType">セッションの種類</param>
        /// <param name="playerIndex">プレイヤーインデックス</param>
        /// <param name="maxLocalGamers">ネットワークに置けるローカルゲーマーの最大人数</param>
        /// <returns>ゲーマーのリスト</returns>
        public static IEnumerable<SignedInGamer> ChooseGamers(NetworkSessionType sessionType, PlayerIndex playerIndex, int maxLocalGamers)
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>();

            // 第一優先プレイヤー
            SignedInGamer firstGamer = Gamer.SignedInGamers[playerIndex];
            // The gamer at playerIndex must be signed in, or GamerPrivilegeException is thrown.
            // CreateSession swallows that exception, but AsyncBeginSearchSession lets it through.
            if (firstGamer == null)
            {
                throw new GamerPrivilegeException();
            }
            gamers.Add(firstGamer);

            // プレイヤーIDを登録している最大人数を求め、決められた人数以下なら
            // その分のゲーマー情報をリストに登録
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                // The list stops growing at maxLocalGamers, counting the first gamer.
                if (gamers.Count >= maxLocalGamers) { break; }
                if (gamer == firstGamer) { continue; }

                // If the first gamer is a guest, the first non-guest met is moved ahead of it and
                // later ones are appended. For example, a guest at playerIndex, then profile A,
                // then guest H, with a maximum of 4, gives [A, guest, H].
                if (firstGamer.IsGuest && !gamer.IsGuest && gamers[0] == firstGamer)
                {
                    gamers.Insert(0, gamer);
                }
                else
                {
                    gamers.Add(gamer);
                }
            }
            return gamers;
        }

        /// <summary>
        /// ゲームタグのセッション種類からネットワークセッションの種類に型変換
        /// </summary>
        /// <param name="src">型変換元</param>
        /// <param name="dst">型変換先</param>
        private static void ConvertSessionTypeFromGameSessionType(GameSessionType src, ref NetworkSessionType dst)
        {
            // Any value other than PlayerMatch maps to SystemLink.
            if (src == GameSessionType.PlayerMatch) { dst = NetworkSessionType.PlayerMatch; }
            else { dst = NetworkSessionType.SystemLink; }
           }

        /// <summary>
        /// 指定プレイヤーがサインイン状態かどうか
        /// </summary>
        /// <param name="index">ログインインデックス</param>
        public static bool IsSignedIn(PlayerIndex index)
        {
            if (Gamer.SignedInGamers[index] == null) { return false; }
            // A disposed gamer object counts as signed out, just like an empty slot.
            if (((Gamer)Gamer.SignedInGamers[index]).IsDisposed) { return false; }

            return true;
        }

        /// <summary>
        /// サインインガイドの表示
        /// </summary>
        public static void ShowSignInGuide()
        { 
            // Opens a one-pane sign-in guide that also accepts local profiles (onlineOnly false),
            // and skips the call while a guide is already showing.
            if (!Guide.IsVisible) { Guide.ShowSignIn(1, false); }
        }

        /// <summary>
        /// ネットワークセッションの作成
        /// </summary>
        /// <param name="createType">セッションの種別</param>
        /// <param name="maxLocalGamers">ローカルゲーマーの最大人数</param>
        /// <param name="maxGamers">登録できるゲーマーの人数</param>
        /// <param name="privateGamerSlots">プライベートスロット（友達専用に空けておくスロット）の数。maxGamersと同数はエラー</param>
        /// <param name="sessionProperties">セッションプロパティ</param>
        public static void CreateSession(GameSessionType createType, int maxLocalGamers, int maxGamers, int privateGamerSlots, int[] sessionProperties)
        {
            if (networkSession != null) { throw new InvalidOperationException("既にセッションは作成されています。"); }
            if (maxLocalGamers < 1 || maxLocalGamers > MaxLocalGamerNum) { throw new ArgumentOutOfRangeException("maxLocalGamers"); }
            if (maxGamers < 2 || maxGamers > MaxSessionGamerNum) { throw new ArgumentOutOfRangeException("maxGamers"); }
            // Private slots must fit in the seats left after the local gamers. With maxGamers 8
            // and maxLocalGamers 2, values from 0 to 6 are accepted.
            if (privateGamerSlots < 0 || privateGamerSlots > maxGamers - maxLocalGamers) { throw new ArgumentOutOfRangeException("privateGamerSlots"); }
            if (sessionProperties != null && sessionProperties.Length > MaxPropertyNum) { throw new ArgumentOutOfRangeException("sessionProperties"); }

            NetworkSessionType type = NetworkSessionType.PlayerMatch;
            // The conversion always overwrites the PlayerMatch default.
            ConvertSessionTypeFromGameSessionType(createType, ref type);

            // A null array creates the session without properties. Otherwise only the given
            // indices are set and the rest stay unset.
            NetworkSessionProperties properties = null;
            if (sessionProperties != null)
            {
                properties = new NetworkSessionProperties();
                for (int i = 0; i < sessionProperties.Length; ++i)
                {
                    properties[i] = sessionProperties[i];
                }
            } 

            // A GamerPrivilegeException from ChooseGamers or NetworkSession.Create is swallowed,
            // leaving networkSession null, so the failure shows only through IsExist. Other
            // exceptions propagate.
            try
            {
                // 第一優先プレイヤーとその他のプレイヤーをプレイヤーIDを登録しているか確認してゲーマーのリストを作成
                IEnumerable<SignedInGamer> gamers = ChooseGamers(type, GameInput.GamePlayerIndex, maxLocalGamers);

                // セッションの作成
                networkSession = NetworkSession.Create(type, gamers, maxGamers, privateGamerSlots, properties);
            }
            catch (GamerPrivilegeException)
            {
            }

        }

        /// <summary>
        /// ネットワークセッションの検索を開始
        /// </summary>
        /// <param name="findType">セッションの種類</param>
        /// <param name="maxLocalGamers">ゲーマーの最大人数</param>
        /// <param name="sessionProperties">セッションプロパティ</param>
        public static void AsyncBeginSearchSession(GameSessionType findType, int maxLocalGamers, int[] sessionProperties)
        {
            if (networkSession != null) { throw new InvalidOperationException("既にセッションは作成されています。"); }
            if (findAsyncResult != null) { throw new InvalidOperationException("既にセッションの検索が開始されています。"); }
            if (maxLocalGamers < 1 || maxLocalGamers > MaxLocalGamerNum) { throw new ArgumentOutOfRangeException("maxLocalGamers"); }            
            if (sessionProperties != null && sessionProperties.Length > MaxPropertyNum) { throw new ArgumentOutOfRangeException("sessionProperties"); }

            // 使用可能なセッション情報を初期化 
            if (availableNetworkSessions != null)
            {
                // Releasing the earlier results means JoinSession and BeginJoinSession reject
                // calls until AsyncEndSearchSession stores new ones.
                availableNetworkSessions.Dispose();
                availableNetworkSessions = null;
            }

            NetworkSessionType type = NetworkSessionType.PlayerMatch;
            ConvertSessionTypeFromGameSessionType(findType, ref type);

            NetworkSessionProperties properties = null;
            if (sessionProperties != null)
            {
                properties = new NetworkSessionProperties();
                for (int i = 0; i < sessionProperties.Length; ++i)
                {
                    properties[i] = sessionProperties[i];
                }
            } 

            // 第一優先プレイヤーとその他のプレイヤーをプレイヤーIDを登録しているか確認してゲーマーのリストを作成
            IEnumerable<SignedInGamer> gamers = ChooseGamers(type, GameInput.GamePlayerIndex, maxLocalGamers);

            // No callback is given, so the caller chooses when to call AsyncEndSearchSession,
            // whose EndFind waits until the search completes.
            findAsyncResult = NetworkSession.BeginFind(type, gamers, properties, null, null);
        }

        /// <summary>
        /// ネットワークセッションの検索を完了
        /// </summary>
        /// <param name="foundSessions">見つかったセッション情報の格納先</param>
        public static void AsyncEndSearchSession(FoundSession[] foundSessions)
        {
            if (networkSession != null) { throw new InvalidOperationException("既にセッションは作成されています。"); }
            if (findAsyncResult == null) { throw new InvalidOperationException("セッションの検索が開始されていません。"); }
            if (foundSessions == null) { throw new ArgumentNullException("foundSessions"); }

            availableNetworkSessions = NetworkSession.EndFind(findAsyncResult);

            // Closing the wait handle and clearing the field lets a new search begin.
            findAsyncResult.AsyncWaitHandle.Close();
            findAsyncResult = null;

            foundSessionNumber = availableNetworkSessions.Count;
            if (availableNetworkSessions.Count > 0)
            {
                for (int i = 0; i < availableNetworkSessions.Count; ++i)
                {
                    // Only as many entries as the caller's array holds are filled. Entries past
                    // the found count keep whatever they held before, and ClearParameter resets
                    // one.
                    if (i >= foundSessions.Length) { break; }
                    foundSessions[i].SetParameter(availableNetworkSessions[i]);
                }
            }
        }

        /// <summary>
        /// ネットワークセッションへ参加
        /// </summary>
        /// <param name="index">参加するセッションのインデックス</param>
        /// <returns>参加結果</returns>
        public static JoinResult JoinSession(int index)
        {
            if (networkSession != null) { throw new InvalidOperationException("既にセッションは作成されています。"); }
            if (availableNetworkSessions == null || availableNetworkSessions.Count <= 0) { throw new InvalidOperationException("利用可能なセッションを検索してない可能性があります。"); }
            // index + 1 > Count rejects any index at or past the end of the found list.
            if (index < 0 || index + 1 > availableNetworkSessions.Count) { throw new ArgumentOutOfRangeException("index"); }

            JoinResult joinResult = JoinResult.Joinable;
            try
            {
                // A blocking join of the chosen search result.
                networkSession = NetworkSession.Join(availableNetworkSessions[index]);
            }
            catch (NetworkSessionJoinException e)
            {
                // Join errors other than these three leave the starting value Joinable, while
                // networkSession stays null.
                switch (e.JoinError)
                {
                    case NetworkSessionJoinError.SessionNotFound:
                        joinResult = JoinResult.NotFound;
                        break;
                    case NetworkSessionJoinError.SessionFull:
                    case NetworkSessionJoinError.SessionNotJoinable:
                        joinResult = JoinResult.NotJoinable;
                        break;
                }
            }
            // The search results are released whether or not the join succeeded, so a retry needs
            // a new search.
            availableNetworkSessions.Dispose();
            availableNetworkSessions = null;

            return joinResult;
        }

        /// <summary>
        /// セッションへの参加の開始処理
        /// </summary>
        /// <param name="index">セッション番号</param>
        public static void BeginJoinSession(int index)
        {
            if (networkSession != null) { throw new InvalidOperationException("既にセッションは作成されています。"); }
            if (availableNetworkSessions == null || availableNetworkSessions.Count <= 0) { throw new InvalidOperationException("利用可能なセッションを検索してない可能性があります。"); }
            if (index < 0 || index + 1 > availableNetworkSessions.Count) { throw new ArgumentOutOfRangeException("index"); }

            // JoinSessionEventHandler sets Connected when the join finishes. The search results
            // stay held until a later search, JoinSession or DisposeSession.
            joinSessionAsyncResult = NetworkSession.BeginJoin(availableNetworkSessions[index], JoinSessionEventHandler, null);
            JoinSessionResult = JoinResult.Connecting;
        }

        /// <summary>
        /// LIVE経由で招待することにより参加する
        /// </summary>
        public static void BeginInvitedJoinSession()
        {
            if (networkSession != null) { throw new InvalidOperationException("既にセッションは作成されています。"); }

            // Joins the session whose invitation was accepted, allowing up to 4 local gamers.
            joinSessionAsyncResult = NetworkSession.BeginJoinInvited(MaxLocalGamerNum, JoinSessionEventHandler, null);
            JoinSessionResult = JoinResult.Connecting;
        }

        /// <summary>
        /// セッションへの参加完了処理
        /// </summary>
        public static void EndJoinSession()
        {
            if (networkSession != null) { throw new InvalidOperationException("既にセッションは作成されています。"); }
            // Requires the callback to have set Connected already; calling earlier throws instead
            // of waiting.
            if (JoinSessionResult != JoinResult.Connected) { throw new InvalidOperationException("まだセッションへの接続が完了していません。joinResultの状態を確認してください"); }
            try
            {
                // セッションに接続完了
                networkSession = NetworkSession.EndJoin(joinSessionAsyncResult);

                // On success the wait handle is closed and cleared. On a join exception it is
                // kept, and for the three handled errors JoinSessionResult becomes NotFound or
                // NotJoinable.
                joinSessionAsyncResult.AsyncWaitHandle.Close();
                joinSessionAsyncResult = null; 
                JoinSessionResult = JoinResult.Joinable;
            }
            catch (NetworkSessionJoinException e)
            {
                switch (e.JoinError)
                {
                    case NetworkSessionJoinError.SessionNotFound:
                        JoinSessionResult = JoinResult.NotFound;
                        break;
                    case NetworkSessionJoinError.SessionFull:
                    case NetworkSessionJoinError.SessionNotJoinable:
                        JoinSessionResult = JoinResult.NotJoinable;
                        break;
                }
            }
        }

        /// <summary>
        /// LIVE経由で招待することにより参加する処理を完了
        /// </summary>
        public static void EndInvitedJoinSession()
        {
            if (networkSession != null) { throw new InvalidOperationException("既にセッションは作成されています。"); }
            if (JoinSessionResult != JoinResult.Connected) { throw new InvalidOperationException("まだセッションへの接続が完了していません。joinResultの状態を確認してください"); }
            try
            {
                // セッションに接続完了
                networkSession = NetworkSession.EndJoinInvited(joinSessionAsyncResult);
                joinSessionAsyncResult.AsyncWaitHandle.Close();
                joinSessionAsyncResult = null;
                JoinSessionResult = JoinResult.Joinable;
            }
            catch (NetworkSessionJoinException e)
            {
                switch (e.JoinError)
                {
                    case NetworkSessionJoinError.SessionNotFound:
                        JoinSessionResult = JoinResult.NotFound;
                        break;
                    case NetworkSessionJoinError.SessionFull:
                    case NetworkSessionJoinError.SessionNotJoinable:
                        JoinSessionResult = JoinResult.NotJoinable;
                        break;
                }
            }
        }

        //-------------------------------------------------
        // データの送受信
        //-------------------------------------------------

        /// <summary>
        /// データの送信
        /// </summary>
        /// <param name="packet"> 送信するパケット</param>
        /// <param name="sendDataOption"> 送信方法のオプション</param>
        public static void SendData(PacketWriter packet, SendDataOptions sendDataOption)
        {
            if (networkSession == null) { throw new InvalidOperationException("またセッションが作成されていません。"); }
            if (packet == null) { throw new ArgumentNullException("packet"); }

            try
            {
                // Only the first local gamer sends. An ObjectDisposedException is swallowed, so a
                // send after the gamer is gone drops the packet without any sign.
                networkSession.LocalGamers[0].SendData(packet, sendDataOption);
            }
            catch (ObjectDisposedException)
            {
                // 既に送信ができない場合があるので、対策
            }
        }

        /// <summary>
        /// データの受信
        /// </summary>
        /// <param name="packet">受信するパケット</param>
        /// <param name="sender">受信したゲーマー</param>
        /// <returns>データパケットを受信できたかどうか</returns>
        public static bool UpdateReceiveData(PacketReader packet, out NetworkGamer sender)
        {
            sender = null;
            if (packet == null) { throw new ArgumentNullException("packet"); }
            // Having no session is not an error here; the call just reports that no data was read.
            if (networkSession == null) { return false; }

            // データが初期化されているかどうか
            if (!networkSession.LocalGamers[0].IsDataAvailable) { return false; }

            try
            {
                // One packet is read per call, and calling again while IsDataAvailable is true
                // reads the next.
                networkSession.LocalGamers[0].ReceiveData(packet, out sender);
            }
            catch (System.ArgumentException)
            {
                // データ送信している最中に行われる可能性があるため、対策
                // 今回はパケットにデータを入れないことにした
                // 実際に受け取れないときは、以下のエラー内容が帰ってくるので、キャッチして、
                // 握りつぶす
                // ArgumentException was unhandled by user code
                // The gamer with the specified network address is not a member of the session.
            }

            // Returns true even when an ArgumentException was swallowed, so true does not
            // guarantee that the packet was filled or sender set.
            return true;
        }
        
        //-------------------------------------------------
        // デストラクタ処理
        //-------------------------------------------------
        /// <summary>
        /// ネットワークセッションの破棄
        /// </summary>
        public static void DisposeSession()
        {
            if (networkSession != null)
            {
                // Disposing and nulling the session makes IsExist false and lets CreateSession or
                // a join run again.
                networkSession.Dispose();
                networkSession = null;
            }
            if (availableNetworkSessions != null)
            {
                availableNetworkSessions.Dispose();
                availableNetworkSessions = null;
            }
            if (findAsyncResult != null)
            {
                // The pending search result is dropped without EndFind. joinSessionAsyncResult and
                // JoinSessionResult are left as they were.
                findAsyncResult = null;
            }
        }
    }
}
