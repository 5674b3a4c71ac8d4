/*
 * Holds match-wide settings as static members on a struct, so every part of the game reads and
 * writes the same values and instances carry no data. Initialize restores the defaults: online
 * mode, player 1 of a 2-player match, control mode A, not host, no training wins, a Win result and
 * the game not started.
 */
namespace WELBEDOR
{
    /// <summary>
    /// ゲーム中の状態変更
    /// </summary>
    public struct GameRule
    {
        public enum GameMode
        {
            Tutorial,
            Online,
            FreePlay,
            Training,
            Medal,
            Option,
        }

        public enum Rank
        {
            White,
            Gray,
            Yellow,
            Orange,
            Green,
            Blue,
            Purple,
            Brown,
            Black,
            Master,
            God,
            /// <summary>
            /// Max follows God, so its value 11 equals the number of ranks before it.
            /// </summary>
            Max,
        }

        public enum ControlMode
        {
            A, B,
        }

        /// <summary>
        /// ボタンモードID。
        /// </summary>
        public static ControlMode controlMode;

        /// <summary> マッチング人数 </summary>
        public static int PlayerMax { get; set; }
        /// <summary> 接続時、何番目にログインした人か </summary>
        public static int PlayerNumber { get; set; }
        /// <summary> 接続時、何番目にログインした人か </summary>
        public static int PlayerOrder { get; set; }
        /// <summary> マッチングアレンジで作成したものかそうでないか。 </summary>
        public static bool IsHost { get; set; }

        /// <summary> トレーニングモードで、勝ち数を記録するための。 </summary>
        public static int TrainingWinCount { get; set; }

        /// <summary> CS用から移殖により、デフォルトをオンラインに設定する </summary>
        public static GameMode CurrentGameMode { get; set; }

        public enum ResultState
        {
            Win,
            Lose,
        }

        /// <summary> 試合中の勝ち負けの記録です。 </summary>
        public static ResultState Result { get; set; }

        /// <summary> 勝利した人=親として、最初に攻撃できる。 </summary>
        public static bool IsGameStart { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
        public static void Initialize()
        {
            // Overwrites all nine static values at once, so anything set before the call is
            // replaced.
            PlayerNumber = 1;
            PlayerOrder = 1;
            PlayerMax = 2;
            controlMode = ControlMode.A;
            IsHost = false;
            TrainingWinCount = 0;
            CurrentGameMode = GameMode.Online;
            Result = ResultState.Win;
            IsGameStart = false;
        }

        // Xbox で追加
        #region Session -- 
        public enum SessionCapacity
        {
            /// <summary>
            /// The explicit values make a cast to int give the player count directly, 2 or 4.
            /// </summary>
            Two = 2,
            Four = 4
        }

        public enum SessionProperty
        {
            SessionCapacity,
            Rank,
            IsLoserDog
        }

        #endregion
    }
}
