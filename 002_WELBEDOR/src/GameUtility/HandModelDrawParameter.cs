using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameManager;
using SkinningModel;

namespace WELBEDOR.GameUtility
{
	/// <summary>
	/// 通常描画用手モデル描画パラメータ
	/// </summary>
	public class HandDrawParameter
	{
		/// <summary>
		/// 描画するかどうか
		/// </summary>
		public bool IsDraw { get; set; }

		/// <summary>
		/// 描画するモデル
		/// </summary>
		public SkinModel Model { get; set; }

		/// <summary>
		/// 使いたいテクスチャ群
		/// </summary>
		public HandModelTexture Textures { get; set; }

		/// <summary>
		/// [Skin]使いたいテクスチャ
		/// </summary>
		public Texture2D SkinTexture { get; set; }

		/// <summary>
		/// ワールド変換行列
		/// </summary>
		public Matrix World { get; set; }

		/// <summary>
		/// カメラのビュープロジェクション行列
		/// </summary>
		public Matrix CameraViewProjcetion { get; set; }

		/// <summary>
		/// ぼかし具合
		/// </summary>
		public float Alpha { get; set; }
	}

	/// <summary>
	/// 深度描画用手モデル描画パラメータ
    /// MEMO カメラ内の手モデルの深度を描画
	/// </summary>
	public class HandDepthDrawParameter
	{
		/// <summary>
		/// 描画するかどうか
		/// </summary>
        public bool IsDraw;

		/// <summary>
		/// ワールド変換行列
		/// </summary>
        public Matrix World;

		/// <summary>
		/// [Skin]使いたいテクスチャ
		/// </summary>
        public Texture2D SkinTexture;
	}


	/// <summary>
	/// スクリーンスペース深度描画用手モデル描画パラメータ
    /// MEMO ライトから見た手モデルの深度を描画
	/// </summary>
	public class HandScreenSpaceDepthDrawParameter
	{
		/// <summary>
		/// 描画するかどうか
		/// </summary>
        public bool IsDraw;

		/// <summary>
		/// ワールド変換行列
		/// </summary>
        public Matrix World;

		/// <summary>
		/// [Skin]使いたいテクスチャ
		/// </summary>
        public Texture2D SkinTexture;

		/// <summary>
		/// 影
		/// </summary>
        public Texture2D ShadowMap;
	}
}
