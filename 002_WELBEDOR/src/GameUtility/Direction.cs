namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// 方向（左右）
    /// </summary>
    public enum Direction
    {
        // 左向き
        Left,

        // 右向き
        Right,
    }
}
