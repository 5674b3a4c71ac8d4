#region Using


#endregion

namespace WELBEDOR.GameBase
{
    /// <summary>
    /// 合図のスピード
    /// </summary>
    public enum CallSpeed
    {
        //低速
        Slow,

        //普通
        Normal,

        //高速
        Fast,
    }
}
