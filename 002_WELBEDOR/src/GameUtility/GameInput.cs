/*
 * Turns keyboard and gamepad input, read through InputHelper, into game actions for one player.
 * IsGameStart picks that player by finding the first pad, or the keyboard, that presses a start
 * button, and stores it in GamePlayerIndex; every later pad query reads only that pad. Until a
 * start is detected, GamePlayerIndex keeps its default, which is PlayerIndex.One. Directions,
 * triggers, decision and cancel change their pad bindings with GameRule.controlMode: mode B
 * mirrors left and right and swaps pad A and B, while the keyboard keys stay the same. Methods
 * with Just in their name report the first frame of a press; the others report a held button.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// InputHelperのファサード
    /// </summary>
    static class GameInput
    {
        // アプリを開始さセットされるプレイヤー
        public static PlayerIndex GamePlayerIndex { get; private set; }

        // スタートボタンが押されたなら、True
        public static bool IsGameStared { get; private set; }

        /// <summary>
        /// GameStartの状態をリセットする
        /// </summary>
        public static void ResetGameStart()
        {
            // Only clears the flag; GamePlayerIndex keeps the last player until IsGameStart picks
            // a new one.
            IsGameStared = false;
        }

        /// <summary>
        /// ゲームが開始されたなら、と True返却し、GamePlayerIndexを設定する
        /// </summary>
        /// <returns></returns>
        public static bool IsGameStart()
        {
            // Checks pads One to Four in order, so if two pads press on the same frame the lower
            // index wins; the keyboard is checked only when no pad pressed.
            for (int i = 0; i < 4; i++)
            {
                if (InputHelper.IsJustButtonDown((PlayerIndex)i, Buttons.A) ||
                    InputHelper.IsJustButtonDown((PlayerIndex)i, Buttons.Start))
                {
                    // From now on every pad query reads this pad, so controllers held by other
                    // players are ignored.
                    GamePlayerIndex = (PlayerIndex)i;
                    IsGameStared = true;
                    return true;
                }
            }
            // A keyboard start sets player one, so pad queries then read PlayerIndex.One alongside
            // the keyboard.
            if (InputHelper.IsJustKeyDown(Keys.Enter))
            {
                GamePlayerIndex = PlayerIndex.One;
                IsGameStared = true;
                return true;
            }
            // Returns false without clearing IsGameStared, so a flag set earlier stays true until
            // ResetGameStart is called.
            return false;
        }

        #region キーやコントローラの割り当て


        public static bool IsJustUp()
        {
            // Up and down use the same bindings in every mode, so this ignores
            // GameRule.controlMode, unlike the left and right queries.
            if (InputHelper.IsJustKeyDown(Keys.Up) ||
                InputHelper.IsJustButtonDown(GamePlayerIndex, Buttons.DPadUp) ||
                InputHelper.IsJustButtonDown(GamePlayerIndex, Buttons.LeftThumbstickUp))
            {
                return true;
            }
            return false;
        }

        public static bool IsJustDown()
        {
            if (InputHelper.IsJustKeyDown(Keys.Down) ||
                InputHelper.IsJustButtonDown(GamePlayerIndex, Buttons.DPadDown) ||
                InputHelper.IsJustButtonDown(GamePlayerIndex, Buttons.LeftThumbstickDown))
            {
                return true;
            }
            return false;
        }

        public static bool IsJustLeft()
        {
            // Mode B mirrors the pad horizontally: pad right counts as left, while the Left key
            // still means left.
            if (GameRule.controlMode == GameRule.ControlMode.A)
            {
                if (InputHelper.IsJustKeyDown(Keys.Left) ||
                    InputHelper.IsJustButtonDown(GamePlayerIndex, Buttons.DPadLeft) ||
                    InputHelper.IsJustButtonDown(GamePlayerIndex, Buttons.LeftThumbstickLeft))
                {
                    return true;
                }
            }
            else if (GameRule.controlMode == GameRule.ControlMode.B)
            {
                if (InputHelper.IsJustKeyDown(Keys.Left) ||
                    InputHelper.IsJustButtonDown(GamePlayerIndex, Buttons.LeftThumbstickRight) ||
                    InputHelper.IsJustButtonDown(GamePlayerIndex, Buttons.DPadRight))
                {
                    return true;
                }
            }
            // Reached when nothing matched, or when the mode is neither A nor B.
            return false;
        }

        /// <summary>
        /// Reports a held input, so it is true on every frame the input stays down; IsJustLeft is
        /// true only on the first frame.
        /// </summary>
        public static bool IsLeft() //1シーンに複数個所では使用禁止。IsJustLeftをつかってください
        {
            if (GameRule.controlMode == GameRule.ControlMode.A)
            {
                if (InputHelper.IsKeyDown(Keys.Left) ||
                    InputHelper.IsButtonDown(GamePlayerIndex, Buttons.DPadLeft) ||
                    InputHelper.IsButtonDown(GamePlayerIndex, Buttons.LeftThumbstickLeft))
                {
                    return true;
                }
            }
            else if (GameRule.controlMode == GameRule.ControlMode.B)
            {
                if (InputHelper.IsKeyDown(Keys.Left) ||
                    InputHelper.IsButtonDown(GamePlayerIndex, Buttons.LeftThumbstickRight) ||
                    InputHelper.IsButtonDown(GamePlayerIndex, Buttons.DPadRight))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsUp()
        {
            // Both branches test the same three inputs in a different order, so held up gives the
            // same result in either mode.
            if (GameRule.controlMode == GameRule.ControlMode.A)
            {
                if (InputHelper.IsKeyDown(Keys.Up) ||
                    InputHelper.IsButtonDown(GamePlayerIndex, Buttons.DPadUp) ||
                    InputHelper.IsButtonDown(GamePlayerIndex, Buttons.LeftThumbstickUp))
                {
                    return true;
                }
            }
            else if (GameRule.controlMode == GameRule.ControlMode.B)
            {
                if (InputHelper.IsKeyDown(Keys.Up) ||
                    InputHelper.IsButtonDown(GamePlayerIndex, Buttons.LeftThumbstickUp) ||
                    InputHelper.IsButtonDown(GamePlayerIndex, Buttons.DPadUp))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsDown()
        {
            if (GameRule.controlMode == GameRule.ControlMode.A)
            {
                if (InputHelper.IsKeyDown(Keys.Down) ||
                    InputHelper.IsButtonDown(GamePlayerIndex, Buttons.DPadDown) ||
                    InputHelper.IsButtonDown(GamePlayerIndex, Buttons.LeftThumbstickDown))
                {
                    return true;
                }
            }
            else if (GameRule.controlMode == GameRule.ControlMode.B)
            {
                if (InputHelper.IsKeyDown(Keys.Down) ||
                    InputHelper.IsButtonDown(GamePlayerIndex, Buttons.LeftThumbstickDown) ||
                    InputHelper.IsButtonDown(GamePlayerIndex, Buttons.DPadDown))
                {
                    return true;
                }
            }
            return false;
        }

        // トリガーの量を問う(左手)
        public static float GetLeftHandValue()
        {
            if (GameRule.controlMode == GameRule.ControlMode.A)
            {
                // Subtracts from 1, so the value falls as the trigger is pulled; a trigger reading
                // of 0.25 gives 0.75.
                return 1f - InputHelper.GetLeftTrigger(GamePlayerIndex);
            }
            else if (GameRule.controlMode == GameRule.ControlMode.B)
            {
                // Mode B reads the opposite trigger, matching the mirrored left and right
                // directions.
                return 1f - InputHelper.GetRightTrigger(GamePlayerIndex);
            }
            // A mode other than A or B returns 0, the same value a trigger reading of 1 would
            // give.
            return 0f;
        }

        public static bool IsJustRight()
        {
            if (GameRule.controlMode == GameRule.ControlMode.A)
            {
                if (InputHelper.IsJustKeyDown(Keys.Right) ||
                    InputHelper.IsJustButtonDown(GamePlayerIndex, Buttons.LeftThumbstickRight) ||
                    InputHelper.IsJustButtonDown(GamePlayerIndex, Buttons.DPadRight))
                {
                    return true;
                }
            }
            else if (GameRule.controlMode == GameRule.ControlMode.B)
            {
                // In mode B the pad's left directions count as right; the Right key is unchanged.
                if (InputHelper.IsJustKeyDown(Keys.Right) ||
                    InputHelper.IsJustButtonDown(GamePlayerIndex, Buttons.LeftThumbstickLeft) ||
                    InputHelper.IsJustButtonDown(GamePlayerIndex, Buttons.DPadLeft))
                {
                    return true;
                }
            }
            return false;
        }

        //1シーンに複数個所では使用禁止。IsJustRightをつかってください

        public static bool IsRight()
        {
            if (GameRule.controlMode == GameRule.ControlMode.A)
            {
                if (InputHelper.IsKeyDown(Keys.Right) ||
                    InputHelper.IsButtonDown(GamePlayerIndex, Buttons.DPadRight) ||
                    InputHelper.IsButtonDown(GamePlayerIndex, Buttons.LeftThumbstickRight))
                {
                    return true;
                }
            }
            else if (GameRule.controlMode == GameRule.ControlMode.B)
            {
                if (InputHelper.IsKeyDown(Keys.Right) ||
                    InputHelper.IsButtonDown(GamePlayerIndex, Buttons.DPadLeft) ||
                    InputHelper.IsButtonDown(GamePlayerIndex, Buttons.LeftThumbstickLeft))
                {
                    return true;
                }
            }
            return false;
        }

        // トリガーの量を問う(右手)
        public static float GetRightHandValue()
        {
            if (GameRule.controlMode == GameRule.ControlMode.A)
            {
                // Mirrors GetLeftHandValue: mode A reads the right trigger and mode B reads the
                // left one.
                return 1f - InputHelper.GetRightTrigger(GamePlayerIndex);
            }
            else if (GameRule.controlMode == GameRule.ControlMode.B)
            {
                return 1f - InputHelper.GetLeftTrigger(GamePlayerIndex);
            }
            return 0f;
        }

        public static bool IsJustDecision()
        {
            if (GameRule.controlMode == GameRule.ControlMode.A)
            {
                // InputHelper.IsJustDown is given a key and a pad button together; in mode A,
                // decision is Enter or pad A.
                if (InputHelper.IsJustDown(Keys.Enter, GamePlayerIndex,
                    Buttons.A))
                {
                    return true;
                }
            }
            else if (GameRule.controlMode == GameRule.ControlMode.B)
            {
                // Mode B swaps pad A and B between decision and cancel, while the keyboard stays
                // Enter for decision and Back for cancel.
                if (InputHelper.IsJustDown(Keys.Enter, GamePlayerIndex,
                    Buttons.B))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsJustCancel()
        {
            if (GameRule.controlMode == GameRule.ControlMode.A)
            {
                // Pad B cancels in mode A; in mode B, pad B is decision instead.
                if (InputHelper.IsJustDown(Keys.Back, GamePlayerIndex,
                    Buttons.B))
                {
                    return true;
                }
            }
            else if (GameRule.controlMode == GameRule.ControlMode.B)
            {
                if (InputHelper.IsJustDown(Keys.Back, GamePlayerIndex,
                    Buttons.A))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsJustYDown()
        {
            // The X and Y queries do not check GameRule.controlMode, so they use the same bindings
            // in every mode.
            if (InputHelper.IsJustDown(Keys.Y, GamePlayerIndex,
                Buttons.Y))
            {
                return true;
            }

            return false;
        }

        public static bool IsJustXDown()
        {
            if (InputHelper.IsJustDown(Keys.X, GamePlayerIndex,
                Buttons.X))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region 共通コールボタン API 強 中 弱
        /// <summary>
        /// コール強ボタン
        /// </summary>
        /// <returns></returns>
        public static bool IsCallFast()
        {
            // The call buttons ignore the control mode, so in mode B a pad B press can count as
            // both a fast call and a decision on the same frame.
            if(InputHelper.IsJustButtonDown(GamePlayerIndex, Buttons.B) ||
               InputHelper.IsJustKeyDown(Keys.C))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// コールボタン中。
        /// </summary>
        /// <returns></returns>
        public static bool IsCallNormal()
        {
            // Enter also counts here, so one Enter press can satisfy IsCallNormal, IsJustDecision
            // and IsGameStart on the same frame; the X key also triggers IsJustXDown.
            if (InputHelper.IsJustButtonDown(GamePlayerIndex, Buttons.A) ||
               InputHelper.IsJustKeyDown(Keys.X) ||
               InputHelper.IsJustKeyDown(Keys.Enter))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// コールボタン弱
        /// </summary>
        /// <returns></returns>
        public static bool IsCallSlow()
        {
            // Pad X is shared with IsJustXDown, so one press can report both a slow call and X.
            if (InputHelper.IsJustButtonDown(GamePlayerIndex, Buttons.X) ||
               InputHelper.IsJustKeyDown(Keys.Z))
            {
                return true;
            }

            return false;
        }

        public static bool IsPause()
        {
            // Only the chosen player's Start button or the Pause key pauses; other pads cannot.
            if(InputHelper.IsJustButtonDown(GamePlayerIndex, Buttons.Start) ||
                InputHelper.IsJustKeyDown(Keys.Pause))
            {
                return true;
            }

            return false;
        }
        #endregion

        #region Vibration
        /// <summary>
        /// コントローラを振動させます
        /// </summary>
        /// <param name="leftMotor">左モーター</param>
        /// <param name="rightMotor">右モーター</param>
        public static void SetVibration(float leftMotor, float rightMotor)
        {
            // Vibrates only the pad stored in GamePlayerIndex, which is player one's pad if no
            // start has been detected yet.
            InputHelper.SetVibration(GamePlayerIndex, leftMotor, rightMotor);
        }

        #endregion
    }
}
