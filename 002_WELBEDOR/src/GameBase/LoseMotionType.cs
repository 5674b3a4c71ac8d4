#region Using


#endregion

namespace WELBEDOR.GameBase
{
    /// <summary>
    /// 負けた時の倒れ方
    /// </summary>
    public enum LoseMotionType
    {
        //ハンマー側に吹っ飛ぶ
        Flying,

        //手前で倒れる
        Falling,
    }
}
