/*
 * Holds and computes the pose of a player's two hands for 3D drawing. One struct keeps the facing
 * angle, the motion and size modes, and a Hand struct for each side, whose offsets and angles
 * other code writes. Initialize(float) places both hands as a mirrored pair around a rotated base
 * point. Update then rebuilds each hand's World matrix from a scale, a stack of rotations and a
 * translation made of base, side, shake and fall offsets plus height. Because both types are
 * structs, every change lands only on the instance it is made on, and a copy taken earlier keeps
 * the old values.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using WELBEDOR.GameUtility;
using WELBEDOR.GameManager;
#endregion

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// プレイヤーの状態
    /// </summary>
    public struct PlayerStatus
    {
        /// <summary>
        /// 手の形の動き
        /// </summary>
        public enum HandMotionType
        {
            Normal,         // 通常
            FightingType,   // ファイティングポーズ
            Hustle,         // あせったよ〜
            Discretion,     // 遠慮するよ〜(欧米テイスト)
            Footwork,       // フットワークしてる
            Roll,           // 回転中
            LeftPunch,      // 左手パンチ
            RightPunch,     // 右手パンチ
            Happy,          // ガッツポーズ
            Drive,          // 運転中
        }

        public enum ShakeMotionType
        {
            Normal,         // 通常
            Intense,        // 激しい揺れ(手前から奥側にかけて大きく動く)
            Cross,          // クロス(交差するように動く)
            Stop,           // 揺れ固定(映像しょぼかったから音楽に合わせて止める次第)
        }

        /// <summary>
        /// 消える時の回転(落表演出用)
        /// </summary>
        public enum DeleteHandType
        {
            Normal,         // 落ちる動きに準ずる
            Corkscrew,      // ねじれて落ちる
        }

        /// <summary>
        /// 手のサイズ
        /// </summary>
        public enum HandSizeType
        {
            Normal,         // 通常のサイズ
            Small,          // 小さい        
            Mini,           // さらに小さい
            Micro,          // 超小さい
        }

        /// <summary>
        /// 手に関する情報
        /// </summary>
        public struct Hand
        {
            // 有効フラグ
            public bool IsEnable;

            // 手首から見た直前のポジション
            public Vector3 BasePosition;

            // 基準位置からの回転しているポジション
            public Vector3 SidePosition;

            // 溜めポジション位置
            public Vector3 Position;

            // カウント用
            public Vector3 CountPosition;

            /// <summary>
            /// Initialize(float) and Update rebuild World from the matrices below. In XNA's
            /// row-vector order ScaleMatrix applies first and TranslateMatrix last. RotateMatrix is
            /// only reset, because the world matrix uses a rotation composed fresh each frame.
            /// </summary>
            public Matrix World;
            public Matrix TranslateMatrix;
            public Matrix RotateMatrix;
            public Matrix ScaleMatrix;
            public float Alpha;
            public TimeSpan nowKeyFrame;
            public TimeSpan targetKeyFrame;

            /// <summary>
            /// Shake offsets are in the player's unrotated frame: Update rotates ShakePosition by
            /// the facing matrix before adding it. It also turns the three angles, given in
            /// degrees, into ShakeRotateMatrix, applied X, then Y, then Z.
            /// </summary>
            public Vector3 ShakePosition;
            public float ShakeRotateX;
            public float ShakeRotateY;
            public float ShakeRotateZ;
            public Matrix ShakeRotateMatrix;

            /// <summary>
            /// 落ちる時の位置と回転
            /// </summary>
            public Vector3 DeletePosition;
            /// <summary>
            /// Angles are in degrees. Update rotates about X by DeleteRotateX, then by
            /// DeleteRotateZ about the forward axis tilted by that same X rotation. DeletePosition
            /// is rotated into the facing frame and added to Position, like the shake offset.
            /// </summary>
            public float DeleteRotateX;
            public float DeleteRotateY;
            public float DeleteRotateZ;
            public Matrix DeleteRotateMatrix;
            public float DeleteVelocity;
            public float DeleteSin;
            public TimeSpan DeleteElapseTime;

            /// <summary>
            /// 横に倒れる手の処理
            /// </summary>
            public float rotateZ;

            /// <summary>
            /// 手の高さ
            /// </summary>
            public float Height { get; set; }
            
            /// <summary>
            /// 落ちるときの加速度
            /// </summary>
            public float heightSin;

            /// <summary>
            /// 落ちる加速度
            /// </summary>
            public float fallSpeed;

            /// <summary>
            /// 落下中にバウンド処理を行うかのフラグ
            /// </summary>
            public bool isBounding;

            /// <summary>
            /// Resets every field to neutral values: identity matrices, zero offsets, angles and
            /// times, Alpha 1 and IsEnable true. World becomes identity, so the hand sits at the
            /// origin until Initialize(float) or Update computes it again.
            /// </summary>
            public void Initialize()
            {
                IsEnable = true;
                TranslateMatrix = Matrix.Identity;
                RotateMatrix = Matrix.Identity;
                ScaleMatrix = Matrix.Identity;
                World = Matrix.Identity;
                BasePosition = Vector3.Zero;
                SidePosition = Vector3.Zero;
                Position = Vector3.Zero;
                CountPosition = Vector3.Zero;
                Alpha = 1.0f;
                nowKeyFrame = TimeSpan.Zero;
                targetKeyFrame = TimeSpan.Zero;
                rotateZ = 0;
                Height = 0;
                heightSin = 0;
                fallSpeed = 0;
                isBounding = false;
                ShakePosition = Vector3.Zero;
                ShakeRotateX = 0;
                ShakeRotateY = 0;
                ShakeRotateZ = 0;
                ShakeRotateMatrix = Matrix.Identity;
                DeletePosition = Vector3.Zero;
                DeleteRotateX = 0;
                DeleteRotateY = 0;
                DeleteRotateZ = 0;
                DeleteRotateMatrix = Matrix.Identity;
                DeleteVelocity = 0;
                DeleteSin = 0;
                DeleteElapseTime = TimeSpan.Zero;
            }
        }

        /// <summary>
        /// プレイヤーが有効であるかどうかのフラグ
        /// 無効時は描画を行わない
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// プレイヤーの回転角度
        /// </summary>
        public Vector3 rotate;

        public Matrix RotateMtx { get; set; }

        public float rotatePlayerY;
        public float scale;

        public HandMotionType handMotionType;
        public ShakeMotionType shakeMotionType;
        public float shakeSin;
        public float returnShakeCos;

        public DeleteHandType deleteHandType;
        public HandSizeType handSizeType;

        public Hand LeftHand;
        public Hand RightHand;

        /// <summary>
        /// プレイヤー初期設定用
        /// </summary>
        public void Initialize()
        {
            // Leaves the player hidden and the hands neutral. rotatePlayerY and scale are not
            // touched here, so they keep their earlier values until Initialize(float) sets them,
            // or until Update sets scale.
            Enable = false;
            rotate = Vector3.Zero;
            RotateMtx = Matrix.Identity;

            handMotionType = HandMotionType.Normal;
            shakeMotionType = ShakeMotionType.Normal;
            shakeSin = 0;
            // The start values 0 and 1 equal the sine and cosine of a zero angle.
            returnShakeCos = 1;
            deleteHandType = DeleteHandType.Normal;
            handSizeType = HandSizeType.Normal;

            // LeftHand and RightHand are fields, so these calls change the stored structs in
            // place; called through a property they would change a copy.
            LeftHand.Initialize();
            RightHand.Initialize();
        }

        /// <summary>
        /// 手の初期設定
        /// </summary>
        /// <param name="theta"></param>
        public void Initialize(float theta)
        {
            LeftHand.Initialize();
            RightHand.Initialize();

            // The base point and side offset are in the player's unrotated frame, with the hands 8
            // units either side of (0, 25, 40). For example, with theta = 90 and rotatePlayerY = 0
            // the base becomes (40, 25, 0) and the side offset becomes (0, 0, -8). The left hand
            // therefore lands at (40, 25, 8) and the right hand at (40, 25, -8).
            Vector3 basePosition = new Vector3(0, 25, 40);
            Vector3 sidePosition = new Vector3(8, 0, 0);

            handMotionType = HandMotionType.Normal;
            shakeMotionType = ShakeMotionType.Normal;
            shakeSin = 0;
            returnShakeCos = 1;

            // 手の表示設定
            Enable = true;

            // 左右の手の回転角度を初期化
            RotateMtx = Matrix.CreateRotationY(MathHelper.ToRadians(theta));
            // rotate keeps theta in degrees on Y, while RotateMtx holds the same turn as a matrix.
            // rotatePlayerY is an extra Y turn in degrees that Update stacks after RotateMtx; it
            // is zeroed here, so at this point both describe the same facing.
            rotate = new Vector3(0, theta, 0);
            rotatePlayerY = 0;
            scale = 1.0f;

            deleteHandType = DeleteHandType.Normal;
            handSizeType = HandSizeType.Normal;

            // Leftのポジション
            LeftHand.BasePosition = Vector3.Transform(basePosition, RotateMtx);

            Matrix rotateMatrix = RotateMtx * Matrix.CreateRotationY(MathHelper.ToRadians(rotatePlayerY));
            // The left hand takes the negated side offset and the right hand the positive one,
            // which mirrors the pair about the base point.
            LeftHand.SidePosition = Vector3.Transform(-sidePosition, rotateMatrix);
            LeftHand.Position = LeftHand.BasePosition + LeftHand.SidePosition;
            // CountPosition starts equal to Position; Update later keeps it free of shake, fall
            // and height offsets.
            LeftHand.CountPosition = LeftHand.BasePosition + LeftHand.SidePosition;
            LeftHand.ScaleMatrix = Matrix.CreateScale(scale);
            LeftHand.TranslateMatrix = Matrix.CreateTranslation(LeftHand.Position);
            // Uses the same Scale * rotation * Translate order as Update. The per-hand Z, shake
            // and fall rotations are left out because all of them are zero at this point.
            LeftHand.World =
                LeftHand.ScaleMatrix * rotateMatrix * LeftHand.TranslateMatrix;
            LeftHand.Alpha = 1.0f;
            LeftHand.rotateZ = 0.0f;
            LeftHand.Height = 0.0f;
            LeftHand.heightSin = 0.0f;

            // Rightのポジション
            RightHand.BasePosition = Vector3.Transform(basePosition, RotateMtx);

            // Recomputed from the same inputs, so it matches the matrix used for the left hand.
            rotateMatrix = RotateMtx * Matrix.CreateRotationY(MathHelper.ToRadians(rotatePlayerY));
            RightHand.SidePosition = Vector3.Transform(sidePosition, rotateMatrix);
            RightHand.Position = RightHand.BasePosition + RightHand.SidePosition;
            RightHand.CountPosition = RightHand.BasePosition + RightHand.SidePosition;
            RightHand.ScaleMatrix = Matrix.CreateScale(scale);
            RightHand.TranslateMatrix = Matrix.CreateTranslation(RightHand.Position);
            RightHand.World =
                RightHand.ScaleMatrix * rotateMatrix * RightHand.TranslateMatrix;
            RightHand.Alpha = 1.0f;
            RightHand.rotateZ = 0.0f;
            RightHand.Height = 0.0f;
            RightHand.heightSin = 0.0f;
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        public void Update()
        {
            // Maps the size mode to a uniform scale: Micro 0.2, Mini 0.4, Small 0.8, Normal 1.0.
            // The switch has no default branch, so any other value leaves scale at its previous
            // value.
            switch (handSizeType)
            {
                case HandSizeType.Micro:
                    scale = 0.2f;
                    break;
                case HandSizeType.Mini:
                    scale = 0.4f;
                    break;
                case HandSizeType.Small:
                    scale = 0.8f;
                    break;
                case HandSizeType.Normal:
                    scale = 1.0f;
                    break;
            }

            // In XNA's row-vector order these rotations apply X, then Y, then Z. The angles are
            // stored in degrees and converted every frame.
            LeftHand.ShakeRotateMatrix =
                Matrix.CreateRotationX(MathHelper.ToRadians(LeftHand.ShakeRotateX)) *
                Matrix.CreateRotationY(MathHelper.ToRadians(LeftHand.ShakeRotateY)) *
                Matrix.CreateRotationZ(MathHelper.ToRadians(LeftHand.ShakeRotateZ));
            RightHand.ShakeRotateMatrix =
                Matrix.CreateRotationX(MathHelper.ToRadians(RightHand.ShakeRotateX)) *
                Matrix.CreateRotationY(MathHelper.ToRadians(RightHand.ShakeRotateY)) *
                Matrix.CreateRotationZ(MathHelper.ToRadians(RightHand.ShakeRotateZ));

            LeftHand.DeleteRotateMatrix =
                Matrix.CreateRotationX(MathHelper.ToRadians(LeftHand.DeleteRotateX));
            RightHand.DeleteRotateMatrix =
                Matrix.CreateRotationX(MathHelper.ToRadians(RightHand.DeleteRotateX));

            // Vector3.Forward is (0, 0, -1), and turning it by the X rotation gives the axis about
            // which DeleteRotateZ spins the hand. Example: DeleteRotateX = 90 turns the axis to
            // (0, 1, 0), so DeleteRotateZ then spins the hand about world up.
            Vector3 leftDeleteRotateVector = Vector3.Transform(
                Vector3.Forward, LeftHand.DeleteRotateMatrix);
            Vector3 rightDeleteRotateVector = Vector3.Transform(
                Vector3.Forward, RightHand.DeleteRotateMatrix);

            Matrix leftDeleteRotateMatrix = Matrix.CreateFromAxisAngle(
                leftDeleteRotateVector, MathHelper.ToRadians(LeftHand.DeleteRotateZ));
            Matrix rightDeleteRotateMatrix = Matrix.CreateFromAxisAngle(
                rightDeleteRotateVector, MathHelper.ToRadians(RightHand.DeleteRotateZ));


            // Both hands share one scale matrix, taken from the size mode.
            LeftHand.ScaleMatrix =
            RightHand.ScaleMatrix = Matrix.CreateScale(scale);

            // This is the same 8-unit side offset as in Initialize(float). It is rotated again
            // every frame, so the hands follow changes to RotateMtx and rotatePlayerY.
            Vector3 sidePosition = Vector3.Zero;
            sidePosition.X = 8;

            Matrix rotateMatrix = RotateMtx * Matrix.CreateRotationY(MathHelper.ToRadians(rotatePlayerY));
            // The left hand's full rotation applies in this order: its own Z tilt, the shake, the
            // fall X turn, the fall spin about the tilted axis, then the player's facing and the
            // extra Y turn. The hand-local turns come first, so the hand turns in its own frame
            // before the facing swings it around.
            Matrix getChipRotateMatrix =
               Matrix.CreateRotationZ(MathHelper.ToRadians(LeftHand.rotateZ)) *
               LeftHand.ShakeRotateMatrix * LeftHand.DeleteRotateMatrix *
               leftDeleteRotateMatrix * RotateMtx *
               Matrix.CreateRotationY(MathHelper.ToRadians(rotatePlayerY));
            // Right-hand counterpart of the matrix above, built from RightHand's angles.
            Matrix punchMotionRotateMatrix =
               Matrix.CreateRotationZ(MathHelper.ToRadians(RightHand.rotateZ)) *
               RightHand.ShakeRotateMatrix * RightHand.DeleteRotateMatrix *
               rightDeleteRotateMatrix * RotateMtx *
               Matrix.CreateRotationY(MathHelper.ToRadians(rotatePlayerY));


            LeftHand.SidePosition = Vector3.Transform(-sidePosition, rotateMatrix);
            RightHand.SidePosition = Vector3.Transform(sidePosition, rotateMatrix);

            // Shake and fall offsets are given in the player's frame and turned by the facing
            // matrix. With theta = 90, for example, a ShakePosition of (0, 0, 1) moves the hand
            // along world +X instead of world Z.
            Vector3 shakePosition = Vector3.Transform(
                LeftHand.ShakePosition, rotateMatrix);
            Vector3 punchMotionShakePosition = Vector3.Transform(
                RightHand.ShakePosition, rotateMatrix);

            Vector3 deletePosition = Vector3.Transform(
                LeftHand.DeletePosition, rotateMatrix);
            Vector3 punchMotionDeletePosition = Vector3.Transform(
                RightHand.DeletePosition, rotateMatrix);

            LeftHand.Position = LeftHand.BasePosition +
                LeftHand.SidePosition + shakePosition + deletePosition;
            RightHand.Position = RightHand.BasePosition +
                RightHand.SidePosition + punchMotionShakePosition + punchMotionDeletePosition;
            // CountPosition keeps only the base and side offsets, so shake, fall and Height do not
            // affect it.
            LeftHand.CountPosition = LeftHand.BasePosition + LeftHand.SidePosition;
            RightHand.CountPosition = RightHand.BasePosition + RightHand.SidePosition;
            // Height is added in world Y after the rotated offsets, so the facing does not turn
            // it.
            LeftHand.Position.Y += LeftHand.Height;
            RightHand.Position.Y += RightHand.Height;
            LeftHand.TranslateMatrix = Matrix.CreateTranslation(LeftHand.Position);
            RightHand.TranslateMatrix = Matrix.CreateTranslation(RightHand.Position);
            // Scale first, then the rotation stack, then the move to Position.
            LeftHand.World =
                LeftHand.ScaleMatrix * getChipRotateMatrix * LeftHand.TranslateMatrix;
            RightHand.World =
                RightHand.ScaleMatrix * punchMotionRotateMatrix * RightHand.TranslateMatrix;
        }
    }
}
