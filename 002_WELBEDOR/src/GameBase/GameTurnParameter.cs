/*
 * Bundles a turn's selected number, up count and two outcome flags into one value.
 */
namespace WELBEDOR.GameBase
{
    public struct GameTurnParameter
    {
        public int SelectedNumber { get; set; }
        public int UpCount { get; set; }
        public bool IsSuccess { get; set; }
        public bool IsNumberDecision { get; set; }
    }
}
