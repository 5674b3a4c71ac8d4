namespace WELBEDOR.GameBase
{
    /// <summary>
    /// 部屋の種類を指定
    /// </summary>
    public enum RoomVariety
    {
        /// <summary>
        /// 通常部屋
        /// </summary>
        Normal,

        /// <summary>
        /// コロシアム
        /// </summary>
        Coliseum,
    }
}
