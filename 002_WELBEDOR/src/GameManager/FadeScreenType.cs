/*
 * Fade states for the screen; None, as the first member, is the default value 0.
 */
namespace WELBEDOR.GameManager
{
    /// <summary>
    /// フェードアウト・フェードイン時のスクリーンの状態
    /// </summary>
    public enum FadeScreenType
    {
        None,

        In,

        Out,
    }
}
