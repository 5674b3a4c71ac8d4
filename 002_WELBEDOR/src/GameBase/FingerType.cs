namespace WELBEDOR.GameBase
{
    /// <summary>
    /// 指の種類（左右）
    /// </summary>
    public enum FingerType
    {
        //左
        Left,

        //右
        Right,
    }
}
