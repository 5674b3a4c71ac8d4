/*
 * Holds the player's ranking record, settings and medal tables as static members of one
 * process-wide profile. Initialize must run before any member that reads NextRankPoint or the
 * medal arrays, since those stay null until then. Rank advances by comparing the running
 * TotalPoint with NextRankPoint at the index of the current rank.
 */
using WELBEDOR.GameBase;

namespace WELBEDOR
{
    /// <summary>
    /// The private constructor and sealed class mean no instances are ever made, and all access
    /// goes through the static members.
    /// </summary>
    public sealed class Profile
    {
        /// <summary>
        /// This value sizes the four medal arrays that Initialize creates.
        /// </summary>
        public const int maxMedalNumber = 15;

        /// <summary>プロフィール情報</summary>
        private static GameRule.Rank rank;

        private Profile()
        {
        }

        //=============================
        // 他クラスで扱わない情報
        //=============================

        public static int[] NextRankPoint { get; private set; }
        public static int[] UnLockMedal { get; private set; }
        public static int[] MedalBonus { get; private set; }

        
        /// <summary> ランク </summary>
        public static GameRule.Rank Rank 
        {
            get { return rank; }
            set { rank = value; }
        }
        /// <summary>ゲーム実績点</summary>
        public static int TotalPoint { get; set; }
        /// <summary>プレイ回数</summary>
        public static int TotalGameCount { get; set; }
        /// <summary>総合勝ち数</summary>
        public static int TotalWinCount { get; set; }
        /// <summary>最大戦績</summary>
        public static int ConsecutiveWinCount { get; set; }

        /// <summary>勝率</summary>
        public static int WinningPercentage
        {
            get
            {
                if (TotalGameCount == 0)
                {
                    return 0;
                }
                // For example, 7 wins in 9 games gives 0.777… times 100, which truncates to 77.
                // The zero check before it makes a profile with no games report 0.
                float value = (float)TotalWinCount / TotalGameCount;
                value *= 100;
                return (int)value;
            }
        }

        /// <summary>コントローラーの振動のオンオフ</summary>
        public static bool IsVibration { get; set; }

        /// <summary>メダルのプロフィール情報</summary>
        public static int[] Medal { get; set; }

    
        /// <summary>ゲームボイスの種類</summary>
        public static int VoiceType { get; set; }

        /// <summary>コール中の手の動きの種類</summary>
        public static int HandMotionType { get; set; }

        /// <summary>敗者の振られ方の種類</summary>
        public static int ShakeMotionType { get; set; }

        /// <summary>手のサイズの種類</summary>
        public static int HandSizeType { get; set; }

        /// <summary>敗者の剥がれる手の強調表示のオンオフ</summary>
        public static bool IsSpecialFallEffect { get; set; }

        /// <summary>リザルトシーンで表示される背景のオンオフ</summary>
        public static bool IsSpecialBackGround { get; set; }

        /// <summary>メダルの特典を有効化する</summary>
        public static bool[] IsEnableAmenity { get; set; }

        /// <summary> 負け組の文字列を負け犬の遠吠えに変更する処理 </summary>
        public static bool IsLoserDog { get; set; }

        public static int GetNextPoint()
        {
            // 最大ランクでは無い場合のみ処理
            if (rank != GameRule.Rank.God)
            {
                // For example, at rank index 2 with TotalPoint 20, this returns 32 minus 20, which
                // is 12. The result can be zero or negative if points have passed the threshold
                // before UpdateRank runs.
                return NextRankPoint[(int)rank] - TotalPoint;
            }
            return 0;
        }

        /// <summary>ランクアップ処理</summary>
        public static void UpdateRank()
        {
            // The loop repeats so one large gain can climb several ranks in one call. For example,
            // from index 0 with TotalPoint 40, it passes 8, 16 and 32, then stops at index 3
            // because 48 is still 8 points away. It never goes past God.
            bool isUp;
            do
            {
                isUp = false;
                // 次ランクに必要な総合ポイント以上の場合、ランクアップ
                if ((NextRankPoint[(int)rank] - TotalPoint) <= 0)
                {
                    if (rank != GameRule.Rank.God)
                    {
                        rank++;
                        isUp = true;
                    }
                }
            } while (isUp == true);
        }

        /// <summary>ランクアップするか</summary>
        public static bool IsRankUp(int point)
        {
            // 最大ランクの場合、ランクアップ無し
            if (rank == GameRule.Rank.God)
            {
                return false;
            }

            // 次ランクに必要なポイント以上なら、ランクアップ
            if ((NextRankPoint[(int)rank] - (TotalPoint + point)) <= 0)
            {
                // Nothing is changed here, only tested. For example, at index 0 with TotalPoint 5,
                // a point of 3 reaches 8 exactly and returns true.
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Resets every record, setting and table to its starting value.
        /// </summary>
        public static void Initialize()
        { 
            // 通常モード時の実績
            rank = GameRule.Rank.White;
            TotalPoint = 0;
            TotalGameCount = 0;
            TotalWinCount = 0;
            ConsecutiveWinCount = 0;

            // ゲーム設定情報
            IsVibration = true;
            HandMotionType = 0;
            ShakeMotionType = 0;
            HandSizeType = 0;
            IsSpecialBackGround = false;
            IsSpecialFallEffect = false;
            // All four medal arrays share maxMedalNumber entries, so one medal index can address
            // each of them.
            Medal = new int[maxMedalNumber];
            UnLockMedal = new int[maxMedalNumber];
            MedalBonus = new int[maxMedalNumber];
            IsEnableAmenity   = new bool[maxMedalNumber];
            for (int index = 0; index < maxMedalNumber; index++)
            {
                Medal[index] = 0;
                UnLockMedal[index] = 0;
                MedalBonus[index] = 0;
                IsEnableAmenity[index] = false;
            }
            VoiceType = 0;

            // 各ランクの昇進に必要なポイント
            NextRankPoint = new int[11];
            // Each entry is the total TotalPoint needed to leave the rank at that index, compared
            // against the running total rather than points earned within the rank.
            NextRankPoint[0] = 8;
            NextRankPoint[1] = 16;
            NextRankPoint[2] = 32;
            NextRankPoint[3] = 48;
            NextRankPoint[4] = 64;
            NextRankPoint[5] = 96;
            NextRankPoint[6] = 128;
            NextRankPoint[7] = 256;
            NextRankPoint[8] = 512;
            NextRankPoint[9] = 1024;
            NextRankPoint[10] = 9999;

            // ロックを解除するために必要な点
            UnLockMedal[ 0] = 20;
            UnLockMedal[ 1] =  5;
            UnLockMedal[ 2] = 10;
            UnLockMedal[ 3] =  5;
            UnLockMedal[ 4] = 10;
            UnLockMedal[ 5] = 10;
            UnLockMedal[ 6] =  5;
            UnLockMedal[ 7] =  5;
            UnLockMedal[ 8] =  5;
            UnLockMedal[ 9] = 10;
            UnLockMedal[10] =  5;
            UnLockMedal[11] =  5;
            UnLockMedal[12] =  5;
            UnLockMedal[13] =  1;
            UnLockMedal[14] =  1;

            // 制覇した時に得られるクレジットの量
            MedalBonus[ 0] = 1;
            MedalBonus[ 1] = 4;
            MedalBonus[ 2] = 3;
            MedalBonus[ 3] = 2;
            MedalBonus[ 4] = 2;
            MedalBonus[ 5] = 2;
            MedalBonus[ 6] = 5;
            MedalBonus[ 7] = 2;
            MedalBonus[ 8] = 3;
            MedalBonus[ 9] = 2;
            MedalBonus[10] = 3;
            MedalBonus[11] = 2;
            MedalBonus[12] = 5;
            MedalBonus[13] = 50;
            MedalBonus[14] = 100;

        }
    }
}
