/*
 * Chooses a computer player's number and finger moves for a training round. SelectNumber picks a
 * random number and stores the upper bound that SetFinger compares against later, so it must run
 * before ControlFinger. ControlFinger first rolls whether this turn plays easy, which can happen
 * only when the player is not the parent. An easy turn reacts to the human player's raised fingers
 * in EasySetFinger; any other turn follows fixed random rules in SetFinger. Results come back
 * through two ref flags, and some branches leave a flag unwritten, so it keeps the caller's value.
 */
using System;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// 定数になっているが順にTrainingStart()にて初期化を行うと親とお客は同じCPUが適用されるので注意
    /// </summary>
    class TrainingAIControl
    {
        /// <summary>
        /// The base percent chance that a non-parent plays easy; each win the caller counts lowers
        /// it by one.
        /// </summary>
        const int easyProbability = 95;
        const int maxProbability = 100;

        /// <summary>
        /// These constants are compared with Next(2) results, to choose a finger or to decide
        /// whether a finger goes up.
        /// </summary>
        const int left = 0;
        const int right = 1;

        const int down = 0;
        const int up = 1;

        const int maxUpFinger = 2;

        bool isEasy;
        int maxNumber;

        Random rand;

        public TrainingAIControl()
        {
            rand = new Random();
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// nレジストメソッド続き
        /// </summary>
        /// <param name="maxNum"></param>
        /// <returns></returns>
        public int SelectNumber(int maxNum)
        {
            maxNumber = maxNum;

            // The bound given to Next is exclusive, so maxNum 2 gives 0, 1 or 2 with equal odds.
            int selectNum = rand.Next(maxNum + 1);

            return selectNum;
        }

        /// <summary>
        /// cpuの能力の設定とそれを返すメソッド
        /// 現在の仕様の場合、3回連続で正解された場合強くなるというシステム
        /// ここでも3回連続で正解された場合のシーケンスを打っているので
        /// あらゆるインスタンス(グローバル)でゲームシーンのlistを変更
        /// ゲームシーンをnウィンドウを呼ぶ宣言文以下に記すと
        /// 参照した物にのみ影響を与えられます。
        /// あとは、弱いという名目上 正解率は％で決めました。
        /// </summary>
        /// <param name="isParent"></param>
        /// <param name="winCount"></param>
        /// <returns></returns>
        private bool SetCpuAbility(bool isParent, int winCount)
        {
            if (isParent == false)
            {
                int probability;
                // With winCount 5 the chance is 90, so a Next(100) result below 90 means an easy
                // turn nine times in ten; at 95 or more wins the chance is 0 and easy turns stop.
                probability = easyProbability - winCount;
                if (probability < 0)
                {
                    probability = 0;
                }

                int rand = this.rand.Next(maxProbability);
                if (rand < probability)
                {
                    return true;
                }
            }
            else
            {
                // A parent never plays easy, so ControlFinger always sends a parent to SetFinger.
                return false;
            }
            return false;
        }

        /// <summary>
        /// nレジストコントロールファインガ続き
        /// </summary>
        /// <param name="leftFinger"></param>
        /// <param name="rightFinger"></param>
        /// <param name="rightWin"></param>
        /// <param name="isParent"></param>
        public void ControlFinger(ref bool leftFinger, ref bool rightFinger, bool rightWin, bool isParent, int selectedNumber, bool playerLeftFinger, bool playerRightFinger, int winCount)
        {
            isEasy = SetCpuAbility(isParent, winCount);
            // Counts the player's raised fingers, from 0 to 2, for EasySetFinger to compare with
            // the chosen number.
            int upFingerNumber = 0;
            if (playerLeftFinger == true)
            {
                upFingerNumber++;
            }

            if (playerRightFinger == true)
            {
                upFingerNumber++;
            }

            if (isEasy == true)
            {
                EasySetFinger(ref leftFinger, ref rightFinger, rightWin, upFingerNumber, selectedNumber);

            }
            else
            {
                SetFinger(ref leftFinger, ref rightFinger, rightWin, isParent, selectedNumber);
            }
        }

        private void EasySetFinger(ref bool leftFinger, ref bool rightFinger, bool rightWin, int upFingerNumber, int selectedNumber)
        {

            // Raises only the fingers needed for the player and the CPU together to reach
            // selectedNumber; for example, with selected 3 and the player at 1, the CPU raises two
            // fingers. If the player is already at or above the number, both fingers go down.
            if (upFingerNumber < selectedNumber)
            {
                if ((selectedNumber - upFingerNumber) >= 2)
                {
                    leftFinger = true;
                    // When rightWin is true the right finger stays down, so at most the left
                    // finger is raised.
                    if (rightWin == false)
                    {
                        rightFinger = true;
                    }
                    else
                    {
                        rightFinger = false;
                    }
                }
                else
                {
                    // One finger is chosen at random; the other is not assigned and keeps the
                    // value passed in.
                    int rand = this.rand.Next(2);
                    if (rightWin == false)
                    {
                        if (rand == left)
                        {
                            leftFinger = true;
                        }
                        else if (rand == right)
                        {
                            rightFinger = true;
                        }
                    }
                    else
                    {
                        leftFinger = true;
                    }
                }
            }
            else
            {
                leftFinger = false;
                rightFinger = false;
            }
        }

        private void SetFinger(ref bool leftFinger, ref bool rightFinger, bool rightWin, bool isParent, int selectedNumber)
        {

            int rand = this.rand.Next(2);
            int rand2 = this.rand.Next(2);
            if (isParent == true)
            {
                // The cases are checked in order against the bound stored by SelectNumber. When
                // selectedNumber equals the bound, both fingers go up, except that the right stays
                // down if rightWin is true; with bound 2 and number 1, the "one below" case wins.
                // Any value not matched leaves both flags as passed in.
                if (maxNumber == selectedNumber)
                {
                    leftFinger = true;
                    if (rightWin == false)
                    {
                        rightFinger = true;
                    }
                    else
                    {
                        rightFinger = false;
                    }
                }
                else if ((maxNumber - selectedNumber) == 1)
                {

                    if (rightWin == false)
                    {
                        if (rand2 == up)
                        {
                            rightFinger = true;
                        }
                        else if (rand2 == down)
                        {
                            rightFinger = false;
                        }
                    }
                    else
                    {
                        rightFinger = false;
                    }

                    // If the right finger went up, the left is random; otherwise the left is
                    // forced up, so at least one finger shows.
                    if (rightFinger == true)
                    {
                        if (rand == up)
                        {
                            leftFinger = true;
                        }
                        else if (rand == down)
                        {
                            leftFinger = false;
                        }
                    }
                    else
                    {
                        leftFinger = true;
                    }
                }
                else if (selectedNumber == 1)
                {
                    if (rightWin == false)
                    {
                        if (rand2 == up)
                        {
                            rightFinger = true;
                        }
                        else if (rand2 == down)
                        {
                            rightFinger = false;
                        }
                    }
                    else
                    {
                        rightFinger = false;
                    }

                    // With the right finger up the left goes down, keeping the count at one;
                    // otherwise the left is random, giving 0 or 1.
                    if (rightFinger == true)
                    {
                        leftFinger = false;
                    }
                    else
                    {
                        if (rand == up)
                        {
                            leftFinger = true;
                        }
                        else if (rand == down)
                        {
                            leftFinger = false;
                        }
                    }
                }
                else if (selectedNumber == 0)
                {
                    leftFinger = false;
                    rightFinger = false;
                }
            }
            else
            {
                // A non-parent that did not roll an easy turn ignores the numbers: the left finger
                // is random, and the right is random unless rightWin keeps it down.
                if (rand == up)
                {
                    leftFinger = true;
                }
                else if (rand == down)
                {
                    leftFinger = false;
                }

                if (rightWin == false)
                {
                    if (rand2 == up)
                    {
                        rightFinger = true;
                    }
                    else if (rand2 == down)
                    {
                        rightFinger = false;
                    }
                }
                else
                {
                    rightFinger = false;
                }
            }
        }
    }
}
