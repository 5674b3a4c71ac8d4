using Microsoft.Xna.Framework;

namespace WELBEDOR.GameBase
{
    /// <summary>
    /// 注視点を中心に動くカメラクラス
    /// </summary>
    public class Camera
    {
        #region プロパティ

        /// <summary>
        /// 視点（Updateで注視点 + 相対位置から求める）
        /// </summary>
        public Vector3 Position { get; private set; }

        /// <summary>
        /// 注視点
        /// </summary>
        public Vector3 Target { get; set; }

        /// <summary>
        /// 注視点から見た視点の相対位置
        /// </summary>
        public Vector3 ReferenceTranslate { get; set; }

        /// <summary>
        /// ビュー行列
        /// </summary>
        public Matrix View { get; private set; }

        /// <summary>
        /// プロジェクション行列
        /// </summary>
        public Matrix Projection { get; private set; }

        #endregion

        #region メソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Camera()
        {
            View = Matrix.Identity;
            Projection = Matrix.Identity;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="fieldOfView">視野角（ラジアン）</param>
        /// <param name="aspectRatio">アスペクト比</param>
        /// <param name="nearPlaneDistance">ニアクリップ</param>
        /// <param name="farPlaneDistance">ファークリップ</param>
        /// <param name="position">視点</param>
        /// <param name="target">注視点</param>
        public void Initialize(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance, Vector3 position, Vector3 target)
        {
            // The eye is kept as an offset from the target, so moving the target carries the eye
            // with it and Rotation turns the eye around the target.
            Target = target;
            ReferenceTranslate = position - target;

            Projection = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance);

            // The matrices are ready at once, for callers that read View before the first Update.
            UpdateView();
        }

        /// <summary>
        /// 注視点を中心に視点を回転させる（現在の向きに加算）
        /// </summary>
        /// <param name="x">X軸の回転量（ラジアン）</param>
        /// <param name="y">Y軸の回転量（ラジアン）</param>
        /// <param name="z">Z軸の回転量（ラジアン）</param>
        public void Rotation(float x, float y, float z)
        {
            // Each call turns the current offset a little further, so passing one frame's step
            // every frame makes a steady orbit.
            Matrix rotation = Matrix.CreateRotationX(x) * Matrix.CreateRotationY(y) * Matrix.CreateRotationZ(z);
            ReferenceTranslate = Vector3.Transform(ReferenceTranslate, rotation);
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        public void Update(GameTime gameTime)
        {
            UpdateView();
        }

        /// <summary>
        /// 視点とビュー行列を求める
        /// </summary>
        void UpdateView()
        {
            Position = Target + ReferenceTranslate;
            View = Matrix.CreateLookAt(Position, Target, Vector3.Up);
        }

        #endregion
    }
}
