/*
 * Loads a skinned model from a content stream and drives its animation. The constructor reads the
 * parts and then a tag object used as skin data, builds an AnimationController over that data and
 * starts the first take. Update advances the controller unless Pause is set, and StartTake
 * switches takes and clears Pause. GetBoneMatrix and GetSkinTransformsAsVector4 read the
 * controller's current transforms. Draw sets no effect parameters itself and renders each part
 * with the first pass of that part's effect.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SkinningModel
{
    /// <summary>
    /// スキニングモデルクラス
    /// </summary>
    public class SkinModel : IDisposable
    {
        private const int BoneMax = 16;
        private GraphicsDevice graphicsDevice;
        AnimationController animationController;
        private List<string> takeNames;
        private SkinData skinningData;
        private object tag;
        StandardModelPartCollection modelParts;
        /// <summary>
        /// Scratch buffer with four Vector4 rows per matrix and room for 16 matrices;
        /// GetSkinTransformsAsVector4 overwrites and returns this same array on each call.
        /// </summary>
        Vector4[] vec = new Vector4[4 * 16];

        /// <summary>
        /// テイク名一覧
        /// </summary>
        public List<string> TakeNames
        {
            get { return takeNames; }
        }

        /// <summary>
        /// ボーン名一覧
        /// </summary>
        public IList<string> BoneNames
        {
            get { return skinningData.BoneNames; }
        }

        /// <summary>
        /// ループを行うかどうか
        /// </summary>
        public bool IsLoop { set; get; }

        /// <summary>
        /// アニメーション更新を行わない
        /// </summary>
        public bool Pause { set; get; }

        /// <summary>
        /// アニメーション一覧
        /// </summary>
        public IDictionary<string, AnimationTake> Takes
        {
            get { return skinningData.AnimationTakes; }
        }

        /// <summary>
        /// モデルパーツ一覧
        /// </summary>
        public StandardModelPartCollection ModelParts
        {
            get { return modelParts; }
        }

        /// <summary>
        /// タグプロパティ
        /// </summary>
        public object Tag { set; get; }

        /// <summary>
        /// SkinModelコンストラクタ
        /// </summary>
        /// <param name="input"></param>
        internal SkinModel(ContentReader input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input", "input is null.");
            }

            // The as-cast yields null for any IGraphicsDeviceManager that is not the concrete
            // GraphicsDeviceManager, and that case throws below.
            GraphicsDeviceManager graphicsDeviceManager = input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceManager)) as GraphicsDeviceManager;
            if (graphicsDeviceManager == null)
            {
                throw new InvalidOperationException("Not Found IGraphicsDeviceManager.");
            }

            // モデルパーツ取得
            int modelPartCount = input.ReadInt32();
            // The reads follow stream order: a part count, then that many parts each reading its
            // own data from the same reader, then one object; changing this order breaks loading.
            SkinModelPart[] modelParts = new SkinModelPart[modelPartCount];
            for (int i = 0; i < modelPartCount; i++)
            {
                modelParts[i] = new SkinModelPart(graphicsDeviceManager.GraphicsDevice, input);
            }
            this.modelParts = new StandardModelPartCollection(modelParts);

            // タグ取得
            this.tag = input.ReadObject<object>();

            // スキンデータ取得
            skinningData = tag as SkinData;
            this.graphicsDevice = graphicsDeviceManager.GraphicsDevice;
            animationController = new AnimationController(skinningData);

            takeNames = CreateTakeNamesList();

            // Needs at least one take; the first name in key order becomes the initial take,
            // started looping with weight 0.
            AnimationTake tx = skinningData.AnimationTakes[TakeNames[0]];
            animationController.StartTake(tx, true, 0);

            // Updates the controller once at time zero, so the new take is evaluated before the
            // first call to Update.
            animationController.Update(TimeSpan.Zero, false);
        }

        /// <summary>
        /// テイク名リスト作成
        /// </summary>
        /// <returns></returns>
        private List<string> CreateTakeNamesList()
        {
            // Copies the keys in the dictionary's enumeration order; the list is a snapshot taken
            // once during construction.
            List<string> takeNames = new List<string>();
            foreach (var take in skinningData.AnimationTakes.Keys)
            {
                takeNames.Add(take);
            }
            return takeNames;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the bone texture is released, and it is nulled so a second Dispose does
                // nothing.
                if (boneTexture != null)
                {
                    boneTexture.Dispose();
                    boneTexture = null;
                }
            }
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="time"></param>
        /// <param name="relativeToCurrentTime"></param>
        public void Update(TimeSpan time, bool relativeToCurrentTime)
        {
            // While paused the call is skipped, so the given time is never passed to the
            // controller.
            if (!Pause)
            {
                animationController.Update(time, relativeToCurrentTime);
            }
        }

        /// <summary>
        /// 描画処理
        /// </summary>
        public void Draw()
        {
            foreach (SkinModelPart part in modelParts)
            {
                // The effect and then its first pass are begun before any buffers are bound, and
                // both are ended in reverse order after the draw; passes past index 0 are not
                // drawn.
                part.Effect.Begin();
                part.Effect.CurrentTechnique.Passes[0].Begin();
                graphicsDevice.VertexDeclaration = part.VertexDeclaration;
                graphicsDevice.Vertices[0].SetSource(part.VertexBuffer, 0, part.VertexStride);
                graphicsDevice.Indices = part.IndexBuffer;
                // A triangle list uses three indices per triangle, so 300 indices draw 100
                // triangles.
                graphicsDevice.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList,
                    0,
                    0,
                    part.VertexCount,
                    0,
                    part.IndexCount / 3);
                part.Effect.CurrentTechnique.Passes[0].End();
                part.Effect.End();
            }
            // Clears vertex texture slot 0 after all parts so no texture stays bound there for
            // later draws.
            graphicsDevice.VertexTextures[0] = null;
        }

        /// <summary>
        /// テイク開始
        /// </summary>
        /// <param name="takeName"></param>
        /// <param name="loop"></param>
        /// <param name="weight"></param>
        public void StartTake(string takeName, bool loop, float weight)
        {
            Pause = false;
            // The dictionary indexer throws KeyNotFoundException for an unknown take name, and by
            // then Pause is already cleared.
            animationController.StartTake(skinningData.AnimationTakes[takeName], loop, weight);
        }


        /// <summary>
        /// 指定されたボーンの変換行列を取得する
        /// </summary>
        /// <param name="boneName">ボーン名</param>
        /// <returns>変換行列</returns>
        public Matrix GetBoneMatrix(string boneName)
        {
            if (boneName == null)
            {
                throw new ArgumentNullException("boneName", "ボーン名がnullです");
            }

            // ボーン名を検索する
            int boneIndex = skinningData.BoneNames.IndexOf(boneName);
            // BoneNames and the controller's WorldTransforms share index order, so the IndexOf
            // result selects this bone's matrix; -1 means no such name.
            if (boneIndex == -1)
            {
                throw new InvalidOperationException("ボーンが見つかりませんでした");
            }

            return animationController.WorldTransforms[boneIndex];
        }

        FlipTexture2D boneTexture;
        /// <summary>
        /// リニアスキニング行列をVector4形式で取得する
        /// </summary>
        /// <returns></returns>
        public Vector4[] GetSkinTransformsAsVector4()
        {
            Matrix[] mat = animationController.SkinTransforms;
            // Matrix i fills vec[4i] through vec[4i+3], one row per element; for example, bone 2's
            // fourth row, M41 to M44, lands in vec[11].
            for (int i = 0; i < mat.GetLength(0); ++i)
            {
                vec[i * 4].X = mat[i].M11;
                vec[i * 4].Y = mat[i].M12;
                vec[i * 4].Z = mat[i].M13;
                vec[i * 4].W = mat[i].M14;
                vec[i * 4 + 1].X = mat[i].M21;
                vec[i * 4 + 1].Y = mat[i].M22;
                vec[i * 4 + 1].Z = mat[i].M23;
                vec[i * 4 + 1].W = mat[i].M24;
                vec[i * 4 + 2].X = mat[i].M31;
                vec[i * 4 + 2].Y = mat[i].M32;
                vec[i * 4 + 2].Z = mat[i].M33;
                vec[i * 4 + 2].W = mat[i].M34;
                vec[i * 4 + 3].X = mat[i].M41;
                vec[i * 4 + 3].Y = mat[i].M42;
                vec[i * 4 + 3].Z = mat[i].M43;
                vec[i * 4 + 3].W = mat[i].M44;
            }
            return vec;
        }
    }
}
