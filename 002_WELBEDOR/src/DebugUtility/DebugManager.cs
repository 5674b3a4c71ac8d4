#region Using

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace WELBEDOR.DebugUtility
{
    /// <summary>
    /// デバッグ表示用のコンポーネントが共有するSpriteBatchを管理する
    /// ゲームサービスとして登録されるので、各コンポーネントはServicesから取得して使う
    /// </summary>
    public class DebugManager : DrawableGameComponent
    {
        #region プロパティ

        /// <summary>
        /// デバッグ描画用のSpriteBatch
        /// </summary>
        public SpriteBatch SpriteBatch { get; private set; }

        #endregion

        #region 初期化

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="game">ゲームインスタンス</param>
        public DebugManager(Game game)
            : base(game)
        {
            // Registered at construction, so a debug component's Initialize finds it whatever
            // order the components were added in.
            game.Services.AddService(typeof(DebugManager), this);
        }

        /// <summary>
        /// Content読み込み
        /// </summary>
        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);

            base.LoadContent();
        }

        /// <summary>
        /// Content開放
        /// </summary>
        protected override void UnloadContent()
        {
            if (SpriteBatch != null)
            {
                SpriteBatch.Dispose();
                SpriteBatch = null;
            }

            base.UnloadContent();
        }

        #endregion
    }
}
