/*
 * Records, as one value, whether each side is up and whether each side has won.
 */
namespace WELBEDOR.GameBase
{
    public struct PlayerData
    {
        public bool IsLeftUp { get; set; }
        public bool IsRightUp { get; set; }
        public bool IsLeftWin { get; set; }
        public bool IsRightWin { get; set; }
    }
}
