/*
 * Encodes and decodes the match messages of a networked game. Each Send method writes a one-byte
 * packet type and byte-sized fields into the given writer and passes it to NetworkHelper.SendData.
 * Each Read method decodes the fields of one message type. The Read methods do not read the type
 * byte, so the caller must already have read it and picked the matching method. Every field is
 * cast to a byte, so values above 255 do not arrive intact. Values that are read are also kept in
 * the private fields.
 */
using WELBEDOR.GameUtility;
using Microsoft.Xna.Framework.Net;
using WELBEDOR.GameBase;

namespace WELBEDOR.GameUtility
{
    public class PacketManager
    {
        /// <summary>
        /// 親の番号
        /// </summary>
        private int parentNumber;

        /// <summary>
        /// 左指がたっているか
        /// </summary>
        private FingerStatus leftFingerUp;

        /// <summary>
        /// 右指がたっているか
        /// </summary>
        private FingerStatus rightFingerUp;

        /// <summary>
        /// 選んだ数字
        /// </summary>
        private int selectNumber;

        /// <summary>
        /// 宣言時左手がたっているか
        /// </summary>
        private FingerStatus decisionLeftFingerUp;

        /// <summary>
        /// 宣言時右手がたっているか
        /// </summary>
        private FingerStatus decisionRightFingerUp;

        /// <summary>
        /// 指がたつタイプ
        /// </summary>
        private CallSpeed type;

        /// <summary>
        /// Every status starts as None and every number as 0 until a matching packet is read.
        /// </summary>
        public PacketManager()
        {
            parentNumber = 0;
            leftFingerUp = FingerStatus.None;
            rightFingerUp = FingerStatus.None;
            selectNumber = 0;
            decisionLeftFingerUp = FingerStatus.None;
            decisionRightFingerUp = FingerStatus.None;
        }

        public void SendSetParent(int parentNumber, PacketWriter packetWriter)
        {
            packetWriter.Write((byte)(PacketType.SetParent));
            // The parent number travels as one byte after the type byte.
            packetWriter.Write((byte)parentNumber);

            NetworkHelper.SendData(packetWriter, SendDataOptions.Reliable);
        }

        /// <summary>
        /// This message has no payload; the type byte alone is the signal.
        /// </summary>
        public void SendChangeNumberSelect(PacketWriter packetWriter)
        {
            packetWriter.Write((byte)(PacketType.ChangeSelectNumber));

            NetworkHelper.SendData(packetWriter, SendDataOptions.Reliable);
        }

        public void SendFingerStatus(Finger finger, PacketWriter packetWriter)
        {
            packetWriter.Write((byte)(PacketType.FingerStatus));
            packetWriter.Write((byte)finger.Left);
            packetWriter.Write((byte)finger.Right);
            // Finger status is sent with SendDataOptions.None, so it may be lost or arrive out of
            // order, while the other messages here use Reliable delivery.
            NetworkHelper.SendData(packetWriter, SendDataOptions.None);
        }

        public void SendCallState(int selectNumber, CallSpeed type, PacketWriter packetWriter)
        {
            packetWriter.Write((byte)(PacketType.CallState));
            packetWriter.Write((byte)selectNumber);
            packetWriter.Write((byte)type);
            NetworkHelper.SendData(packetWriter, SendDataOptions.Reliable);
        }

        public void SendDecisionFingerStatus(Finger finger, PacketWriter packetWriter)
        {
            // Same layout as SendFingerStatus, but a separate type byte and reliable delivery let
            // the receiver tell the decided finger state from the ongoing one.
            packetWriter.Write((byte)(PacketType.JudgmentFignerStatus));
            packetWriter.Write((byte)finger.Left);
            packetWriter.Write((byte)finger.Right);
            NetworkHelper.SendData(packetWriter, SendDataOptions.Reliable);
        }

        public void ReadSetParent(out int parentNumber, PacketReader packetReader)
        {
            // Reads exactly the one byte SendSetParent wrote and returns it through the out
            // parameter.
            this.parentNumber = (int)packetReader.ReadByte();
            parentNumber = this.parentNumber;
        }

        public void ReadFingerStatus(ref Finger finger, PacketReader packetReader)
        {
            // Read left then right, in the order SendFingerStatus and SendDecisionFingerStatus
            // write them.
            leftFingerUp = (FingerStatus)packetReader.ReadByte();
            rightFingerUp = (FingerStatus)packetReader.ReadByte();
            finger.Left = leftFingerUp;
            finger.Right = rightFingerUp;
        }

        public void ReadCallState(ref int selectNumber, ref CallSpeed type, PacketReader packetReader)
        {
            // The number comes first, then the call speed, matching the write order in
            // SendCallState.
            this.selectNumber = (int)packetReader.ReadByte();
            this.type = (CallSpeed)packetReader.ReadByte();
            selectNumber = this.selectNumber;
            type = this.type;
        }

        public void ReadDecisionFingerStatus(ref Finger finger, PacketReader packetReader)
        {
            decisionLeftFingerUp = (FingerStatus)packetReader.ReadByte();
            decisionRightFingerUp = (FingerStatus)packetReader.ReadByte();
            finger.Left = decisionLeftFingerUp;
            finger.Right = decisionRightFingerUp;
        }

    }
}
