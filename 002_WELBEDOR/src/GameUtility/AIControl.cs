/*
 * Picks the training opponent's numbers and finger moves at random, then overrides the coin flips
 * with fixed rules when the opponent is the parent. SelectNumber stores the chosen number and the
 * maximum, and both finger methods read them, so it must run first in a round. Each finger method
 * records its result and reads the other hand's last recorded result, so the order of the two
 * calls decides whether a hand sees the other's choice from this round or an older one.
 * ResetFinger clears those recorded hands, and RecordFinger tallies observed finger patterns.
 */
using System;

namespace WELBEDOR.GameUtility
{
    internal class AIControl
    {
        /// <summary>
        /// トレーニング用AIの指の立てパターンラベル
        /// </summary>
        public struct FingerCounter
        {
            /// <summary>
            /// 両手が上がっていたらカウントアップされる変数
            /// </summary>
            public int TwoUp;

            /// <summary>
            /// 片手が上がっていたらカウントアップされる変数
            /// </summary>
            public int OneUp;

            /// <summary>
            /// どっちも上がっていないとき、カウントアップされる変数
            /// </summary>
            public int NotUp;

            /// <summary>
            /// すべてのカウントを足した数
            /// </summary>
            public int AllCount
            {
                get { return ( TwoUp + OneUp + NotUp ); }
            }
        }

        /// <summary>
        /// 何戦後にデータを保存するか
        /// </summary>
        private const int studyTiming = 6;

        /// <summary>
        /// AIの指状態
        /// </summary>
        private FingerCounter fingerUp;

        /// <summary>
        /// 左指がたっているか
        /// </summary>
        private bool leftUpState;

        /// <summary>
        /// 右指がたっているか
        /// </summary>
        private bool rightUpState;

        /// <summary>
        /// 選ばれた数字
        /// </summary>
        private int selectNumber;

        /// <summary>
        /// 全部の指がたった時の数字
        /// </summary>
        private int maxNumber;

        /// <summary>
        /// ランダムを生成するクラス
        /// </summary>
        System.Random rand;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AIControl()
        {
            rand = new System.Random();
        }

        /// <summary>
        /// Zeroes the three tallies only; the recorded hand states and the chosen number are left
        /// as they are.
        /// </summary>
        public void Initialize()
        {
            fingerUp.NotUp = 0;
            fingerUp.OneUp = 0;
            fingerUp.TwoUp = 0;
        }

        /// <summary>
        /// 指の立てパターンをカウントする
        /// </summary>
        /// <param name="leftUp">左上げたかどうか</param>
        /// <param name="rightUp">右上げたかどうか</param>
        public void RecordFinger(bool leftUp, bool rightUp)
        {
            // Both hands up counts as TwoUp and returns early, so the check below sees at most one
            // raised hand.
            if (leftUp)
            {
                if (rightUp)
                {
                    fingerUp.TwoUp++;
                    return;
                }
            }

            if (leftUp || rightUp)
            {
                fingerUp.OneUp++;
            }
            else
            {
                fingerUp.NotUp++;
            }
        }

        /// <summary>
        /// SelectNumberのAI
        /// </summary>
        /// <param name="maxNum">最大数字</param>
        /// <returns></returns>
        public int SelectNumber(int maxNum)
        {
            maxNumber = maxNum;

            // Next excludes its bound, so the +1 makes maxNum itself possible: with maxNum 2 the
            // result is 0, 1 or 2. Passing maxNum -1 gives Next(0), which returns 0, and anything
            // lower makes Next throw.
            selectNumber = rand.Next(maxNum + 1);

            return selectNumber;
        }

        /// <summary>
        /// 左指の制御
        /// </summary>
        /// <param name="isParent">敵は親かどうか</param>
        /// <param name="leftUp">左指が上がったかどうか</param>
        /// <param name="leftWin">左勝ったかどうか</param>
        /// <param name="rightWin">右勝ったかどうか</param>
        /// <returns></returns>
        public bool LeftFingerControl(bool isParent, bool leftUp, bool leftWin, bool rightWin)
        {
            // The leftUp passed in is replaced by a coin flip, where 0 raises the finger and 1
            // lowers it. The rules below may then override it.
            int randLeft = rand.Next(2);

            if (randLeft == 0)
            {
                leftUp = true;
            }
            else
            {
                leftUp = false;
            }

            // A hand that has already won is always lowered. The fixed rules apply only while it
            // has not won and the opponent is the parent; as a child the coin flip stands.
            if (!leftWin)
            {
                if (isParent)
                {
                    // Branches are tried in order, so with maxNumber 2 and selectNumber 1 the
                    // one-short branch applies, not the selectNumber 1 branch. Calling the full
                    // count forces the finger up.
                    if (maxNumber == selectNumber)
                    {
                        leftUp = true;
                    }
                    else if (maxNumber - selectNumber == 1)
                    {
                        // One short of the maximum: the left is raised only when the right has
                        // neither won nor been recorded as up.
                        if (!rightWin && !rightUpState)
                        {
                            leftUp = true;
                        }
                    }
                    else if (selectNumber == 1)
                    {
                        // Calling 1 while the right is recorded as up lowers the left; otherwise
                        // the coin flip stands.
                        if (rightUpState)
                        {
                            leftUp = false;
                        }
                    }
                    else if (selectNumber == 0)
                    {
                        leftUp = false;
                    }
                }
            }
            else
            {
                leftUp = false;
            }

            // Stored so that a RightFingerControl call made afterwards reads this round's left
            // hand.
            leftUpState = leftUp;

            return leftUp;
        }

        /// <summary>
        /// 右指のAI
        /// </summary>
        /// <param name="isParent">敵は親かどうか</param>
        /// <param name="rightUp">右指が上がったかどうか</param>
        /// <param name="leftWin">左勝ったかどうか</param>
        /// <param name="rightWin">右勝ったかどうか</param> 
        /// <returns></returns>
        public bool RightFingerControl(bool isParent, bool rightUp, bool leftWin, bool rightWin)
        {
            int randRight = rand.Next(2);

            if (randRight == 0)
            {
                rightUp = true;
            }
            else
            {
                rightUp = false;
            }

            // Mirrors the left-hand rules, except that the one-short case checks only the recorded
            // left hand and not leftWin.
            if (!rightWin)
            {
                if (isParent)
                {
                    if (selectNumber == maxNumber)
                    {
                        rightUp = true;
                    }
                    else if (maxNumber - selectNumber == 1)
                    {
                        if (!leftUpState)
                        {
                            rightUp = true;
                        }
                    }
                    else if (selectNumber == 1)
                    {
                        if (leftUpState)
                        {
                            rightUp = false;
                        }
                    }
                    else if (selectNumber == 0)
                    {
                        rightUp = false;
                    }
                }
            }
            else
            {
                rightUp = false;
            }               

            rightUpState = rightUp;
     
            return rightUp;

        }

        /// <summary>
        /// 指の立てパターンをリセットする
        /// </summary>
        public void ResetFinger()
        {
            // After this, the next finger call in a round sees the other hand as down.
            leftUpState = false;
            rightUpState = false;

        }


    }
}
