/*
 * Loads and holds the texture maps a hand model needs: a hand diffuse and specular pair, plus
 * wrist diffuse, specular, environment mask and cube maps. Create picks the wrist maps by rank and
 * a gold or silver cube map, while CreateLoseTexture picks a fixed wrist set and loads no cube
 * map. Until one of them runs, every getter returns null; HandModel.Draw reads the getters for
 * each part.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using WELBEDOR.GameManager;

using StandardModelLibrary;

namespace WELBEDOR.GameUtility
{
	/// <summary>
	/// モデルの表示に必要なﾃｸｽﾁｬ
	/// </summary>
	public class HandModelTexture
	{
		private Texture2D handDiffuseMap;		//! 手のﾃﾞｨﾌｭｰｽﾞ
		private Texture2D handSpecularMap;		//! 手のｽﾍﾟｷｭﾗｰ
		private Texture2D wristDiffuseMap;		//! 手首のﾃﾞｨﾌｭｰｽﾞ
		private Texture2D wristSpecularMap;		//! 手首のｽﾍﾟｷｭﾗｰ
		private Texture2D wristEnvMaskMap;		//! 手首の環境ﾏｽｸ
		private TextureCube wristCubeMap;		//! 手首の環境ｽﾍﾟｷｭﾗｰ(ｷｭｰﾌﾞ)

		public Texture2D HandDiffuseMap
		{
			get { return handDiffuseMap; }
		}

		public Texture2D HandSpecularMap
		{
			get { return handSpecularMap; }
		}

		public Texture2D WristDiffuseMap
		{
			get { return wristDiffuseMap; }
		}

		public Texture2D WristSpecularMap
		{
			get { return wristSpecularMap; }
		}

		public Texture2D WristEnvMaskMap
		{
			get { return wristEnvMaskMap; }
		}

		public TextureCube WristCubeMap
		{
			get { return wristCubeMap; }
		}

		/// <summary>
		/// 準備
		/// </summary>
		public void Create(ScreenManager screenManager, ContentManager content, GameRule.Rank rank)
		{

			//簡易化
			string ModelLoadPath_tx	= "GameModel\\Hand\\wrist_tx_";
			string ModelLoadPath_cm	= "GameModel\\Hand\\wrist_cm_";

			//手首のﾃｸｽﾁｬー
            handDiffuseMap = screenManager.Game.Content.Load<Texture2D>("GameModel\\Hand\\hand_tx");
            // The hand pair comes from the game's own ContentManager, while the wrist maps below
            // come from the content argument, so unloading that argument frees only the wrist
            // maps.
            handSpecularMap = screenManager.Game.Content.Load<Texture2D>("GameModel\\Hand\\hand_sp");

			// The rank number plus one, written as two digits: a rank that casts to 0 gives "01",
			// so the diffuse path ends in wrist_tx_01 and the mask path in wrist_cm_01.
			string rankMoji = string.Format("{0:D2}", (int)rank + 1);
			wristDiffuseMap = content.Load<Texture2D>(ModelLoadPath_tx + rankMoji);
			wristSpecularMap = content.Load<Texture2D>(ModelLoadPath_tx + rankMoji);
			wristEnvMaskMap = content.Load<Texture2D>(ModelLoadPath_cm + rankMoji);

			//--------------------------------------------
			//環境ｽﾍﾟｷｭﾗｰ読み込み		※失敗することあり
			if (rank == GameRule.Rank.God)
			{
				// Only the God rank gets the gold cube map; every other rank gets silver.
				wristCubeMap = content.Load<TextureCube>("GameModel\\Gold_CM");
			}
			else
			{
				wristCubeMap = content.Load<TextureCube>("GameModel\\Silver_CM");
			}
		}


		/// <summary>
		/// 負けてる時用	違う番号で見つけてくるようになってるので注意()
		/// </summary>
		public void CreateLoseTexture(ScreenManager screenManager, ContentManager content)
		{

			//簡易化
			string ModelLoadPath_tx = "GameModel\\Hand\\wrist_tx_";
			string ModelLoadPath_cm = "GameModel\\Hand\\wrist_cm_";

			//手首のﾃｸｽﾁｬー
            handDiffuseMap = screenManager.Game.Content.Load<Texture2D>("GameModel\\Hand\\hand_tx");
            handSpecularMap = screenManager.Game.Content.Load<Texture2D>("GameModel\\Hand\\hand_sp");

			// This is the fixed "00" set, below the "01" that Create forms for a rank of 0. No
			// cube map is loaded here, so on a fresh instance, as HandModel.LoadContent makes,
			// WristCubeMap stays null.
			string rankMoji = string.Format("{0:D2}", 0);
			wristDiffuseMap = content.Load<Texture2D>(ModelLoadPath_tx + rankMoji);
			wristSpecularMap = content.Load<Texture2D>(ModelLoadPath_tx + rankMoji);
			wristEnvMaskMap = content.Load<Texture2D>(ModelLoadPath_cm + rankMoji);

		}
	}
}
