namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// αの状態
    /// </summary>
    public enum AlphaState
    {
        // フェードイン中。
        FadeIn,

        // 待機中。
        Idle,

        // フェードアウト中。
        FadeOut,
    }
}
