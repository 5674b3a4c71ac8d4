namespace WELBEDOR.GameBase
{
    /// <summary>
    /// 画面の大きさ
    /// </summary>
    public static class SEScreen
    {
        /// <summary>
        /// スクリーンの幅（バックバッファの幅と同じ 1280）
        /// </summary>
        public const int Width = 1280;
    }
}
