/*
 * Steps a camera through a fixed list of positions and look-at targets at the start of a game,
 * switching to each pose once its time has passed. Initialize fills the list, Start puts the
 * camera on the first pose and resets the clock, Update advances the clock by frame time, and Stop
 * jumps to the last pose. Poses change as cuts, not by blending, and callers read CurrentPosition
 * and CurrentTarget.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// ゲームスタート時のカメラモーションクラス
    /// </summary>
    public class GameStartCameraMotion
    {
        /// <summary>インデックス</summary>
        int index;
        /// <summary>経過時間</summary>
        TimeSpan elapseTime;
        /// <summary>位置情報のリスト</summary>
        List<PositionTarget> positionTargetList;

        /// <summary>現在の位置</summary>
        public Vector3 CurrentPosition
        {
            get;
            private set;
        }
        /// <summary>現在の注視点</summary>
        public Vector3 CurrentTarget
        {
            get;
            private set;
        }
        /// <summary>開始フラグ</summary>
        public bool IsStarted
        {
            get;
            private set;
        }

        /// <summary>
        /// 位置・注視点構造体
        /// </summary>
        struct PositionTarget
        {
            /// <summary>位置</summary>
            public Vector3 Position;
            /// <summary>注視点</summary>
            public Vector3 Target;
            /// <summary>時間</summary>
            public TimeSpan TimeSpan;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="position">位置</param>
            /// <param name="target">注視点</param>
            /// <param name="timeSpan">時間</param>
            public PositionTarget(Vector3 position, Vector3 target, TimeSpan timeSpan)
            {
                Position = position;
                Target = target;
                TimeSpan = timeSpan;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GameStartCameraMotion()
        {
            // The list starts empty; Start and Stop index into it, so Initialize must run first or
            // they throw ArgumentOutOfRangeException.
            positionTargetList = new List<PositionTarget>();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            index = 0;
            positionTargetList.Clear();
            // Each entry's time is when it takes over, measured from Start: 0 s, then 1 s, 2 s and
            // 3 s.
            positionTargetList.Add(new PositionTarget(new Vector3(63f, 0.8f, 56f), new Vector3(0, 23, 0), TimeSpan.FromSeconds(0)));
            positionTargetList.Add(new PositionTarget(new Vector3(-30f, 33.5f, 33.7f), new Vector3(-7, 26, -10.2f), TimeSpan.FromSeconds(1)));
            positionTargetList.Add(new PositionTarget(new Vector3(-18f, 13, -1), new Vector3(28, 39, 77), TimeSpan.FromSeconds(2)));
            positionTargetList.Add(new PositionTarget(new Vector3(0f, 48f, 92f), new Vector3(0, 28, 0), TimeSpan.FromSeconds(3)));
        }

        /// <summary>
        /// 開始処理
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        public void Start(GameTime gameTime)
        {
            // The index and clock are reset, so calling Start again replays the motion.
            IsStarted = true;
            index = 0;
            CurrentPosition = positionTargetList[0].Position;
            CurrentTarget = positionTargetList[0].Target;
            elapseTime = TimeSpan.Zero;
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        public void Update(GameTime gameTime)
        {
            int index1 = index + 1;
            elapseTime += gameTime.ElapsedGameTime;
            
            // At most one pose is passed per call, and the test is strictly greater: with 1.2 s
            // elapsed the index moves from 0 to 1 and the second pose is applied; after 3 s the
            // last pose stays because no later entry exists.
            if (index1 < positionTargetList.Count && elapseTime > positionTargetList[index1].TimeSpan)
            {
                index++;
                if (index1 < positionTargetList.Count)
                {
                    CurrentPosition = positionTargetList[index].Position;
                    CurrentTarget = positionTargetList[index].Target;
                }
            }
        }

        /// <summary>
        /// 停止処理
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        public void Stop(GameTime gameTime)
        {
            CurrentPosition = positionTargetList[positionTargetList.Count - 1].Position;
            CurrentTarget = positionTargetList[positionTargetList.Count - 1].Target;
            // Setting the index past the end stops later Update calls from changing the pose,
            // since index + 1 is then never below Count.
            index = positionTargetList.Count + 1;
        }
    }
}
