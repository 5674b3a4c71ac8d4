/*
 * Holds one player's state: finger counts for each hand as current, previous and decided values,
 * trigger readings, record and rank data, and per-player options. The finger helpers compare or
 * copy these Finger values, and SetInputFinger turns a trigger reading into a FingerStatus.
 * PacketWriteProperty and PacketReadProperty send and receive the record and option fields, and
 * both must use the same field order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace WELBEDOR
{
    /// <summary>
    /// 現在何本指が立っているかを示す変数を格納する構造体
    /// </summary>
    public struct Finger
    {
        /// <summary>
        /// 左手 現在何本指が立っているか
        /// </summary>
        public FingerStatus Left { get; set; }
        /// <summary>
        /// 右手 現在何本指が立っているか
        /// </summary>
        public FingerStatus Right { get; set; }
    }

    // Xbox360版のPlayerInfoの必要な部分を抽出しました
    public class PlayerInfo
    {
        // プレイヤーの勝率などのデータを読み込んだ
        // ネットワーク用フラグ
        private bool isReadData;

        /// <summary>
        /// 現在何本指が立っているかを示す変数
        /// </summary>
        public Finger NowFinger;
        /// <summary>
        /// ひとつ前に何本指が立っていたかを示す変数
        /// </summary>
        public Finger PrevFinger;
        /// <summary>
        /// 決定した指の本数
        /// </summary>
        public Finger DecisionFinger;

        /// <summary>
        /// Rank is sent as an int and cast back to GameRule.Rank when received.
        /// </summary>
        public GameRule.Rank Rank { set; get; }
        public int TotalRecord{ set; get; }
        public int WinRecord { set; get; }
        public bool IsLoserDog { set; get; }
        public int LoserCount { set; get; }	// ドベが今延べ何人目か
        public string Country { set; get; }
        public float LeftTriggerValue { set; get; }
		public float RightTriggerValue { set; get; }

        /// <summary>
        /// UpdateAssign用
        /// </summary>
        public int GameAssignNumber { set; get; }
        // 海外版で追加した項目
        public bool IsParent { set; get; }      //  親かどうかを示すフラグ
		public bool IsLeft { set; get; }    // これは左かな

        //   Steam版のみで用意してある項目
        public int HandMotionType { set; get; }     //  手のモーション表現のタイプ
        public int HandSizeType { set; get; }       //  手のサイズ
        public int ShakeMotionType { set; get; }    //  シェイクのタイプ
        public int VoiceType { set; get; }      //  ボイスタイプ
        //    End


        public PlayerInfo()
        {
			// Current and previous fingers start equal, so UpdateFinger reports no change until
			// NowFinger is set. The decision starts at None.
			NowFinger.Left = FingerStatus.MostBottom;
			NowFinger.Right = FingerStatus.MostBottom;
            PrevFinger.Left = FingerStatus.MostBottom;
			PrevFinger.Right = FingerStatus.MostBottom;
			DecisionFinger.Left = FingerStatus.None;
			DecisionFinger.Right = FingerStatus.None;
			IsLeft = false;

            //   Steam版のみで用意してある項目
            HandMotionType = 0;
            HandSizeType = 0;
            ShakeMotionType = 0;
            VoiceType = 0;
            //  End
        }

        /// <summary>
        /// 現在何本指が立っているかに対して、
        /// 決定したときの何本指が立っているかを代入
        /// </summary>
        public void CopyDecisionFinger()
        {
            // Overwrites the current fingers with the decided ones. PrevFinger is untouched, so a
            // following UpdateFinger reports a change if the two differ.
            NowFinger.Left = DecisionFinger.Left;
            NowFinger.Right = DecisionFinger.Right;
        }

        /// <summary>
        /// 決定したときの指の本数の値を
        /// 初期化（FingerStatus.None = -1）
        /// </summary>
        public void DecisionFingerInitialize()
        {
            // Resets both hands to None, the same value the constructor uses for an undecided
            // choice.
            DecisionFinger.Left = FingerStatus.None;
			DecisionFinger.Right = FingerStatus.None;
        }

        /// <summary>
        /// トリガー入力から現在何本指なのかを返す
        /// </summary>
        /// <param name="triggerValue"></param>
        /// <returns></returns>
        public FingerStatus SetInputFinger( float triggerValue )
        {
            // Scales and truncates: 0.35 gives 3 and 1.0 gives 10. Nothing is stored; the value is
            // only returned.
            FingerStatus finger = (FingerStatus)(int)( triggerValue * 10.0f );
            return finger;
        }

        /// <summary>
        /// 現在何本指が立っているか更新用のメソッド
        /// 入力してある 指の本数が変わっていたら
        /// trueを返す
        /// </summary>
        /// <returns></returns>
        public bool UpdateFinger()
        {
            // Only compares. PrevFinger is not updated here, so a change keeps being reported
            // until PrevFinger is assigned.
            if( PrevFinger.Left != NowFinger.Left || PrevFinger.Right != NowFinger.Right )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 各クライアント情報を他のクライアントに
        /// 送信用パケットを書き込むメソッド
        /// </summary>
        /// <param name="packetWriter"></param>
        public void PacketWriteProperty( PacketWriter packetWriter )
        {
            // Field order and types must match PacketReadProperty exactly: int, bool, int, int,
            // string, then four ints. A new field must be added at the same place in both methods.
            packetWriter.Write( (int)Rank );
            packetWriter.Write( IsLoserDog );
            packetWriter.Write( TotalRecord );
            packetWriter.Write( WinRecord );
            packetWriter.Write( Country );
            packetWriter.Write( HandMotionType );
            packetWriter.Write( HandSizeType );
            packetWriter.Write( ShakeMotionType );
            packetWriter.Write( VoiceType );
        }

        /// <summary>
        /// パケット受信側の処理をする
        /// </summary>
        /// <param name="packetReader"></param>
        public void PacketReadProperty( PacketReader packetReader )
        {
            // Only the first call reads. While isReadData is set, later calls return without
            // consuming anything from packetReader, so the reader's position is left unchanged.
            if( isReadData )
            {
                return;     //  一回読み込んで終了
            }
            isReadData = true;

            Rank = (GameRule.Rank)packetReader.ReadInt32();
            IsLoserDog = packetReader.ReadBoolean();
            TotalRecord = packetReader.ReadInt32();
            WinRecord = packetReader.ReadInt32();
            Country = packetReader.ReadString();
            HandMotionType = packetReader.ReadInt32();
            HandSizeType = packetReader.ReadInt32();
            ShakeMotionType = packetReader.ReadInt32();
            VoiceType = packetReader.ReadInt32();
        }
    }
}
