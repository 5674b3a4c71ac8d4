using System;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// Enum of Packet type.
    /// いろいろな種類のパケット
    /// </summary>
    public enum PacketType
    {
        /// <summary>
        /// 親との関係付け
        /// </summary>
        SetParent,

        /// <summary>
        /// 親から選択番号を更新する
        /// </summary>
        ChangeSelectNumber,

        /// <summary>
        /// 子から指の状態を更新する
        /// </summary>
        FingerStatus,

        /// <summary>
        /// 子から合図状態を更新する
        /// </summary>
        CallState,

        /// <summary>
        /// 判定要求。親から子へ
        /// </summary>
        JudgmentFignerStatus,
    }
}
