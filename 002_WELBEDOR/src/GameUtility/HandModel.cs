/*
 * Renders a skinned hand model with textures chosen by rank or by a losing state, and maps menu
 * choices of hand motion, shake and size onto PlayerStatus numbers. LoadContent stores the
 * SkinModel and builds a new HandModelTexture, and it must run before Draw, which reads both. Draw
 * walks the model's parts in order and issues one indexed draw per part inside that part's effect
 * pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using WELBEDOR.GameManager;
using SkinningModel;
using StandardModelLibrary;

namespace WELBEDOR.GameUtility
{
	public class HandModel
	{
		private SkinModel	model;
		public SkinModel Model
		{
			get { return model; }
		}

		
		private HandModelTexture	texture;			//! 表示するﾃｸｽﾁｬ


		/// <summary>
		/// アメニティで選ぶ手の動き（保存値は PlayerStatus.HandMotionType と同じ番号）
		/// </summary>
		public enum HandMotion
		{
			/// <summary>
			/// Each member takes the number of a PlayerStatus.HandMotionType member, so a value
			/// cast to int can be stored or read back as that type; the same holds for ShakeMotion
			/// and HandSize below.
			/// </summary>
			Good = (int)PlayerStatus.HandMotionType.Normal,
			TwoHandNormal = (int)PlayerStatus.HandMotionType.FightingType,
			LeftHandNormal = (int)PlayerStatus.HandMotionType.Hustle,
			TwoHandFlick = (int)PlayerStatus.HandMotionType.Discretion,
			TwoHandKuusyou = (int)PlayerStatus.HandMotionType.Footwork,
			LeftHandKuusyou = (int)PlayerStatus.HandMotionType.Roll,
			LeftHandFlick = (int)PlayerStatus.HandMotionType.LeftPunch,
			RightHandFlick = (int)PlayerStatus.HandMotionType.RightPunch,
			RightHandKuusyou = (int)PlayerStatus.HandMotionType.Happy,
			LeftHandTwoHandNormal = (int)PlayerStatus.HandMotionType.Drive,
		}

		/// <summary>
		/// アメニティで選ぶ手の揺れ（保存値は PlayerStatus.ShakeMotionType と同じ番号）
		/// </summary>
		public enum ShakeMotion
		{
			Normal = (int)PlayerStatus.ShakeMotionType.Normal,
			Shake = (int)PlayerStatus.ShakeMotionType.Intense,
			Death = (int)PlayerStatus.ShakeMotionType.Cross,
		}

		/// <summary>
		/// アメニティで選ぶ手のサイズ（保存値は PlayerStatus.HandSizeType と同じ番号）
		/// </summary>
		public enum HandSize
		{
			Normal = (int)PlayerStatus.HandSizeType.Normal,
			Big = (int)PlayerStatus.HandSizeType.Small,
			Mega = (int)PlayerStatus.HandSizeType.Mini,
			Evmedor = (int)PlayerStatus.HandSizeType.Micro,
		}

		public HandModel()
		{
		}


		/// <summary>
		/// モデルのロード
		/// </summary>
		public void LoadContent(SkinModel model, ScreenManager screenManager, ContentManager content,GameRule.Rank rank,bool isLoserDog)
		{
			this.model = model;
			// A new texture set is made on every call, so reloading replaces all of the maps
			// instead of keeping maps from an earlier call.
			texture = new HandModelTexture();

			//テクスチャーのロード
			if (!isLoserDog)
			{
				texture.Create(screenManager, content,rank);
			}
			else
			{
				// Losing hands take the fixed wrist set from CreateLoseTexture, and rank is
				// ignored.
				texture.CreateLoseTexture(screenManager, content);
			}
		}

		#region Canvas 集

		/// <summary>
		/// デバック用の描画
		/// </summary>
		/// <param name="graphicsDevice"></param>
		public void Draw( GraphicsDevice graphicsDevice )
		{
			// i counts parts, so only the first part in ModelParts order gets the hand maps and
			// every later part gets the wrist maps.
			int i = 0;
			foreach( SkinModelPart modelPart in model.ModelParts )
			{
				//モデルの準備
				modelPart.Effect.CurrentTechnique = modelPart.Effect.RenderTechnique;
				modelPart.Effect.Begin();
				modelPart.Effect.CurrentTechnique.Passes[0].Begin();

				//必要な情報を描くに設定する
				graphicsDevice.VertexDeclaration = modelPart.VertexDeclaration;
				graphicsDevice.Vertices[0].SetSource( modelPart.VertexBuffer , 0 , modelPart.VertexStride );
				graphicsDevice.Indices = modelPart.IndexBuffer;

				if( i == 0 )
				{
					//手のﾃｸｽﾁｬー設定
					modelPart.Effect.DiffuseTexture = texture.HandDiffuseMap;	
					modelPart.Effect.SpecularTexture = texture.HandSpecularMap;
				}
				else
				{
					//手首のﾃｸｽﾁｬー設定
					modelPart.Effect.DiffuseTexture = texture.WristDiffuseMap;
					modelPart.Effect.SpecularTexture = texture.WristSpecularMap;
					// Only wrist parts set the environment mask and cube map; the hand branch
					// leaves those two effect textures untouched.
					modelPart.Effect.EnvMaskTexture = texture.WristEnvMaskMap;
					modelPart.Effect.CubeTexture = texture.WristCubeMap;
				}

				//描く
				modelPart.Effect.CommitChanges();
				// CommitChanges above pushes the textures that were set after the pass began. For
				// a triangle list the primitive count is IndexCount / 3, so 3600 indices give 1200
				// triangles.
				graphicsDevice.DrawIndexedPrimitives(
					PrimitiveType.TriangleList	,		//表示
					0 ,
					0 ,
					modelPart.VertexCount ,
					0 ,
					modelPart.IndexCount / 3
					);

				//後始末
				modelPart.Effect.CurrentTechnique.Passes[0].End();
				modelPart.Effect.End();

				i++;
			}
		}
		#endregion
	}
}
