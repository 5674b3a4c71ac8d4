/*
 * Wraps the keyboard and up to four gamepads behind static queries that compare the previous
 * frame's state with the current one. Update, run as a game component once per frame, moves each
 * current snapshot into the old slot and reads fresh states. Every query reads only these stored
 * snapshots, so results stay the same within a frame. Pad queries index the arrays by PlayerIndex
 * and return false, zero or Vector2.Zero for a disconnected pad, while vibration calls go straight
 * to GamePad. IsDown and IsJustDown check a key and a pad button in one call.
 */
namespace WELBEDOR
{
    #region Using Statements
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    #endregion
    
    /// <summary>
    /// A helper class for input.
    /// </summary>
    public class InputHelper : GameComponent
    {
        #region プロパティ --

        /// <summary>
        /// Matches the four defined PlayerIndex values, so (int)player from any of them is a valid
        /// array index.
        /// </summary>
        const int MaxPlayer = 4;
        /// <summary>
        /// Static, so all instances share one set of snapshots. If Update ran twice in one frame,
        /// old would equal current and every Just query would return false. Before the first
        /// Update, these are default states that read as disconnected pads.
        /// </summary>
        static GamePadState[] oldPadState = new GamePadState[MaxPlayer];
        static GamePadState[] currentPadState = new GamePadState[MaxPlayer];
        /// <summary>
        /// The default state has no keys down, so a key already held on the first Update reports
        /// IsJustKeyDown for that frame.
        /// </summary>
        static KeyboardState oldKeyState;
        static KeyboardState currentKeyState;
        #endregion

        #region InputHelper() --

        /// <summary>
        /// 入力を扱うクラスのコンストラクタです。
        /// </summary>
        /// <param name="game">ゲームクラスのインスタンス</param>
        public InputHelper(Game game)
            : base(game)
        {
        }
        #endregion

        #region public void Initialize() --

        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load content.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }
        #endregion

        #region public void Update(GameTime gameTime) --

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            // キー入力
            oldKeyState = currentKeyState;
            // Old is saved before the new read. Otherwise both snapshots would hold the same frame
            // and no edge would ever be seen.
            currentKeyState = Keyboard.GetState();

            // ゲームパッド入力
            for (int i = 0; i < MaxPlayer; i++)
            {
                oldPadState[i] = currentPadState[i];
                // Reads every index whether or not a pad is connected, so a pad plugged in later
                // is picked up on the next Update.
                currentPadState[i] = GamePad.GetState((PlayerIndex)i);
            }

            base.Update(gameTime);
        }
        #endregion

        #region Keyboard --

        /// <summary>
        /// 指定したキーが押されているかどうか判定する
        /// </summary>
        /// <param name="key">キー識別子</param>
        /// <returns>押された場合true</returns>
        public static bool IsJustKeyDown(Keys key)
        {
            bool result = false;
            // True only on the frame of the press: up in the last snapshot and down in this one.
            // Holding the key gives true once, then false while it stays held.
            if (oldKeyState.IsKeyUp(key) && currentKeyState.IsKeyDown(key))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 指定したキーが離されているかどうか判定する
        /// </summary>
        /// <param name="key">キー識別子</param>
        /// <returns>離された場合true</returns>
        public static bool IsJustKeyUp(Keys key)
        {
            bool result = false;
            // Mirror of IsJustKeyDown, true only on the frame the key is let go.
            if (oldKeyState.IsKeyDown(key) && currentKeyState.IsKeyUp(key))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 指定したキーが押されているかどうか判定する
        /// </summary>
        /// <param name="key">キー識別子</param>
        /// <returns>押された場合true</returns>
        public static bool IsKeyDown(Keys key)
        {
            bool result = false;
            if (currentKeyState.IsKeyDown(key))
                result = true;
            return result;
        }

        /// <summary>
        /// 指定したキーのどれかが押されているかどうか判定する
        /// </summary>
        /// <param name="key">キー識別子の配列</param>
        /// <returns>押された場合true</returns>
        public static bool IsKeyDown(params Keys[] key)
        {
            // Returns on the first pressed key; an empty list gives false.
            foreach (var k in key)
            {
                if (currentKeyState.IsKeyDown(k))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 指定したキーが離されているかどうか判定する
        /// </summary>
        /// <param name="key">キー識別子</param>
        /// <returns>離された場合true</returns>
        public static bool IsKeyUp(Keys key)
        {
            bool result = false;
            if (currentKeyState.IsKeyUp(key))
                result = true;
            return result;
        }

        /// <summary>
        /// 指定したキーのすべてが押されているかどうか判定する
        /// </summary>
        /// <param name="key">キー識別子の配列</param>
        /// <returns>押された場合true</returns>
        public static bool IsKeyDownAll(params Keys[] key)
        {
            // Stops on the first key not pressed. An empty list gives true, the opposite of
            // IsKeyDown with no keys.
            foreach (var k in key)
            {
                if (!currentKeyState.IsKeyDown(k))
                    return false;
            }
            return true;
        }
        #endregion

        #region Gamepad --

        /// <summary>
        /// プレイヤーのゲームパッドが接続されているかどうか判定する
        /// </summary>
        /// <param name="player">ゲームパッドのプレイヤー番号</param>
        /// <returns>判定結果</returns>
        public static bool IsConnected(PlayerIndex player)
        {
            int playerNumber = (int)player;
            // Reads the stored snapshot, so a pad connected during the frame shows up only after
            // the next Update.
            return currentPadState[playerNumber].IsConnected;
        }

        /// <summary>
        /// プレイヤーの指定したボタンが押されているかどうか判定する
        /// </summary>
        /// <param name="player">ゲームパッドのプレイヤー番号</param>
        /// <param name="button">ゲームパッドボタン識別子</param>
        /// <returns>押された場合true</returns>
        public static bool IsButtonDown(PlayerIndex player, Buttons button)
        {
            bool result = false;
            int playerNumber = (int)player;

            // A disconnected pad reports no buttons down.
            if (!currentPadState[playerNumber].IsConnected)
            {
                return false;
            }

            if (currentPadState[playerNumber].IsButtonDown(button))
                result = true;
            return result;
        }

        /// <summary>
        /// A call with a single button binds to the single-button overload, since C# prefers the
        /// normal form over the expanded params form. This overload takes two or more buttons or an
        /// explicit array, and an empty array gives false.
        /// </summary>
        public static bool IsButtonDown(PlayerIndex index, params Buttons[] button)
        {
            foreach (var b in button)
            {
                if (IsButtonDown(index, b))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// プレイヤーの指定したボタンが押されていないかどうか判定する
        /// </summary>
        /// <param name="player">ゲームパッドのプレイヤー番号</param>
        /// <param name="button">ゲームパッドボタン識別子</param>
        /// <returns>押されていない場合true</returns>
        public static bool IsButtonUp(PlayerIndex player, Buttons button)
        {
            bool result = false;
            int playerNumber = (int)player;

            // Also false for a disconnected pad, so IsButtonUp and IsButtonDown are both false
            // then and are not opposites.
            if (!currentPadState[playerNumber].IsConnected)
            {
                return false;
            }

            if (currentPadState[playerNumber].IsButtonUp(button))
                result = true;

            return result;
        }

        /// <summary>
        /// プレイヤーの指定したボタンが今フレームで押されたかどうか判定する
        /// </summary>
        /// <param name="player">ゲームパッドのプレイヤー番号</param>
        /// <param name="button">ゲームパッドボタン識別子</param>
        /// <returns>押された場合true</returns>
        public static bool IsJustButtonDown(PlayerIndex player, Buttons button)
        {
            bool result = false;
            int playerNumber = (int)player;

            if (!currentPadState[playerNumber].IsConnected)
            {
                return false;
            }

            // Only the current snapshot's connection is checked. The old snapshot can be a
            // disconnected state with all buttons up, so a button held while the pad connects
            // counts as just pressed on that frame.
            if (oldPadState[playerNumber].IsButtonUp(button)
                && currentPadState[playerNumber].IsButtonDown(button))
                result = true;
            return result;
        }

        public static bool IsJustButtonDown(PlayerIndex player, params Buttons[] button)
        {
            bool result = false;
            int playerNumber = (int)player;

            if (!currentPadState[playerNumber].IsConnected)
            {
                return false;
            }

            // Any button with a fresh press makes the result true; an empty array falls through to
            // false.
            foreach (var b in button)
            {
                if (IsJustButtonDown(player, b))
                    return true;
            }
            return result;
        }
        /// <summary>
        /// プレイヤーの指定したボタンが今フレームで離されたかどうか判定する
        /// </summary>
        /// <param name="player">ゲームパッドのプレイヤー番号</param>
        /// <param name="button">ゲームパッドボタン識別子</param>
        /// <returns>離された場合true</returns>
        public static bool IsJustButtonUp(PlayerIndex player, Buttons button)
        {
            bool result = false;
            int playerNumber = (int)player;

            if (!currentPadState[playerNumber].IsConnected)
            {
                return false;
            }

            // True on the release frame only. Because of the connection check, a release caused by
            // unplugging the pad gives false.
            if (oldPadState[playerNumber].IsButtonDown(button)
                && currentPadState[playerNumber].IsButtonUp(button))
                result = true;
            return result;
        }

        /// <summary>
        /// プレイヤーの左トリガーの値が、今フレームで指定した値を超えたかを判定する。
        /// </summary>
        /// <param name="player">プレイヤー番号</param>
        /// <param name="value">指定値</param>
        /// <returns>判定結果</returns>
        public static bool IsJustLeftTriggerDown(PlayerIndex player, float value)
        {
            bool result = false;
            int playerNumber = (int)player;

            if (!currentPadState[playerNumber].IsConnected)
            {
                return false;
            }

            var oldTrigger = oldPadState[playerNumber].Triggers;
            var currentTrigger = currentPadState[playerNumber].Triggers;

            // An edge on a threshold. With value 0.5, going from 0.4 to 0.6 gives true, but
            // holding 0.7 on the next frame gives false because the old reading is no longer below
            // 0.5. XNA trigger readings run from 0 to 1, so a value above 1 or at or below 0 never
            // fires.
            if (oldTrigger.Left < value && currentTrigger.Left >= value)
                result = true;

            return result;
        }

        /// <summary>
        /// プレイヤーの右トリガーの値が、今フレームで指定した値を超えたかを判定する。
        /// </summary>
        /// <param name="player">プレイヤー番号</param>
        /// <param name="value">指定値</param>
        /// <returns>判定結果</returns>
        public static bool IsJustRightTriggerDown(PlayerIndex player, float value)
        {
            bool result = false;
            int playerNumber = (int)player;

            if (!currentPadState[playerNumber].IsConnected)
            {
                return false;
            }

            var oldTrigger = oldPadState[playerNumber].Triggers;
            var currentTrigger = currentPadState[playerNumber].Triggers;

            // Same threshold rule as the left trigger, applied to the right trigger.
            if (oldTrigger.Right < value && currentTrigger.Right >= value)
                result = true;

            return result;
        }

        public static bool IsJustPressedDPadUp(PlayerIndex player)
        {
            bool result = false;
            int playerNumber = (int)player;

            if (!currentPadState[playerNumber].IsConnected)
            {
                return false;
            }

            var oldTrigger = oldPadState[playerNumber].DPad;
            var currentTrigger = currentPadState[playerNumber].DPad;

            // Reads the DPad's ButtonState values directly, giving the same press edge as
            // IsJustButtonDown for the up direction.
            if (oldTrigger.Up == ButtonState.Released
                && currentTrigger.Up == ButtonState.Pressed)
                result = true;

            return result;
        }
        public static bool IsJustPressedDPadDown(PlayerIndex player)
        {
            bool result = false;
            int playerNumber = (int)player;

            if (!currentPadState[playerNumber].IsConnected)
            {
                return false;
            }

            var oldTrigger = oldPadState[playerNumber].DPad;
            var currentTrigger = currentPadState[playerNumber].DPad;

            // Down-direction version of the same Released-then-Pressed edge.
            if (oldTrigger.Down == ButtonState.Released
                && currentTrigger.Down == ButtonState.Pressed)
                result = true;

            return result;
        }
        public static bool IsJustPressedDPadLeft(PlayerIndex player)
        {
            bool result = false;
            int playerNumber = (int)player;

            if (!currentPadState[playerNumber].IsConnected)
            {
                return false;
            }

            var oldTrigger = oldPadState[playerNumber].DPad;
            var currentTrigger = currentPadState[playerNumber].DPad;

            // Left-direction version of the same Released-then-Pressed edge.
            if (oldTrigger.Left == ButtonState.Released
                && currentTrigger.Left == ButtonState.Pressed)
                result = true;

            return result;
        }
        public static bool IsJustPressedDPadRight(PlayerIndex player)
        {
            bool result = false;
            int playerNumber = (int)player;

            if (!currentPadState[playerNumber].IsConnected)
            {
                return false;
            }

            var oldTrigger = oldPadState[playerNumber].DPad;
            var currentTrigger = currentPadState[playerNumber].DPad;

            // Right-direction version of the same Released-then-Pressed edge.
            if (oldTrigger.Right == ButtonState.Released
                && currentTrigger.Right == ButtonState.Pressed)
                result = true;

            return result;
        }

        /// <summary>
        /// プレイヤーのゲームパットの左スティックの値を求める
        /// </summary>
        /// <param name="player">プレイヤー番号</param>
        /// <returns>スティックの値を示す座標</returns>
        public static Vector2 GetThumbSticksLeft(PlayerIndex player)
        {
            int playerNumber = (int)player;

            if (!currentPadState[playerNumber].IsConnected)
            {
                // A disconnected pad reads as a centered stick.
                return Vector2.Zero;
            }

            // XNA gives each axis in the range -1 to 1, with positive Y meaning up, the reverse of
            // screen Y.
            return currentPadState[playerNumber].ThumbSticks.Left;
        }

        /// <summary>
        /// プレイヤーのゲームパットの右スティックの値を求める
        /// </summary>
        /// <param name="player">プレイヤー番号</param>
        /// <returns>スティックの値を示す座標</returns>
        public static Vector2 GetThumbSticksRight(PlayerIndex player)
        {
            int playerNumber = (int)player;

            if (!currentPadState[playerNumber].IsConnected)
            {
                return Vector2.Zero;
            }


            // Same range and sign convention as the left stick.
            return currentPadState[playerNumber].ThumbSticks.Right;
        }

        /// <summary>
        /// プレイヤーのゲームパットの左トリガーの値を求める
        /// </summary>
        /// <param name="player">プレイヤー番号</param>
        /// <returns>左トリガーの値</returns>
        public static float GetLeftTrigger(PlayerIndex player)
        {
            int playerNumber = (int)player;

            if (!currentPadState[playerNumber].IsConnected)
            {
                // Returns 0, the same reading as a released trigger, when the pad is disconnected.
                return 0;
            }


            return currentPadState[playerNumber].Triggers.Left;
        }

        /// <summary>
        /// プレイヤーのゲームパットの右トリガーの値を求める
        /// </summary>
        /// <param name="player">プレイヤー番号</param>
        /// <returns>右トリガーの値</returns>
        public static float GetRightTrigger(PlayerIndex player)
        {
            int playerNumber = (int)player;

            if (!currentPadState[playerNumber].IsConnected)
            {
                return 0;
            }

            return currentPadState[playerNumber].Triggers.Right;
        }

        /// <summary>
        /// コントローラーのバイブレーションに値を設定する。
        /// </summary>
        /// <param name="player">プレイヤー番号</param>
        /// <param name="leftMotor">大きいモーターの値</param>
        /// <param name="rightMotor">小さいモーターの値</param>
        public static void SetVibration(PlayerIndex player, float leftMotor, float rightMotor)
        {
            // No connection check is made, and the bool that GamePad.SetVibration returns is
            // dropped. XNA motor speeds run from 0 to 1.
            GamePad.SetVibration(player, leftMotor, rightMotor);
        }

        /// <summary>
        /// コントローラーのバイブレーションを止める。
        /// </summary>
        /// <param name="player">プレイヤー番号</param>
        public static void ResetVibration(PlayerIndex player)
        {
            // Setting both motors to zero stops the vibration.
            GamePad.SetVibration(player, 0, 0);
        }

        /// <summary>
        /// コントローラーのバイブレーションに値を設定する。（すべて）
        /// </summary>
        /// <param name="leftMotor">大きいモーターの値</param>
        /// <param name="rightMotor">小さいモーターの値</param>
        public static void SetVibrationAll(float leftMotor, float rightMotor)
        {
            for (int i = 0; i < MaxPlayer; i++)
            {
                // Sends the same speeds to all four indices whether or not a pad is connected.
                SetVibration((PlayerIndex)i, leftMotor, rightMotor);
            }
        }

        /// <summary>
        /// コントローラーのバイブレーションを止める。（すべて）
        /// </summary>
        public static void ResetVibrationAll()
        {
            for (int i = 0; i < MaxPlayer; i++)
            {
                ResetVibration((PlayerIndex)i);
            }
        }
        #endregion

        /// <summary>
        /// Fails on the first button that is not down, which covers every button of a disconnected
        /// pad. An empty list gives true even for a disconnected pad.
        /// </summary>
        public static bool IsButtonDownAll(PlayerIndex index, params Buttons[] button)
        {
            foreach (var b in button)
            {
                if (!IsButtonDown(index, b))
                    return false;
            }

            return true;
        }

        public static bool IsDown(Keys? key, PlayerIndex? index, Buttons? button)
        {
            // The pad is checked only when both index and button are given, and the key is checked
            // separately. Either one down gives true, and all three null gives false. For example,
            // (Keys.Enter, PlayerIndex.One, Buttons.A) is true while Enter is held or while pad
            // one's A is held.
            if (index != null && button != null)
            {
                if (IsButtonDown((PlayerIndex)index, (Buttons)button))
                    return true;
            }

            if (key != null)
            {
                if (IsKeyDown((Keys)key))
                    return true;
            }

            return false;
        }

        public static bool IsJustDown(Keys? key, PlayerIndex? index, Buttons? button)
        {
            // Same pattern as IsDown but with press edges, so holding either input gives true only
            // on its first frame.
            if (index != null && button != null)
            {
                if (IsJustButtonDown((PlayerIndex)index, (Buttons)button))
                    return true;
            }

            if (key != null)
            {
                if (IsJustKeyDown((Keys)key))
                    return true;
            }

            return false;
        }
    }

}
