/*
 * Loads a model from content data as a part count, the parts and a tag object, then draws each
 * part with that part's own effect. The constructor must read the stream in exactly the order the
 * content writer wrote it, because each field is read in place with no markers between them.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace StandardModelLibrary
{
    public class StandardModel
    {
        private StandardModelPartCollection modelParts;
        private Object tag;

        /// <summary>
        /// 三角形リストを取得します。
        /// </summary>
        public StandardModelPartCollection ModelParts
        {
            get { return modelParts; }
        }

        /// <summary>
        /// モデルタグを取得します。
        /// </summary>
        public Object Tag
        {
            get { return tag; }
        }

        /// <summary>
        /// コンテントパイプラインからシリアライズされたモデルデータを読み込みます。
        /// </summary>
        /// <param name="input"></param>
        internal StandardModel(GraphicsDevice graphicsDevice, ContentReader input)
        {
            // The stream opens with the part count, and each StandardModelPart constructor then
            // reads its own fields, so the tag is read only after the last part.
            int meshCount = input.ReadInt32();
            StandardModelPart[] list = new StandardModelPart[meshCount];
            for (int i = 0; i < meshCount; i++)
            {
                list[i] = new StandardModelPart(graphicsDevice, input);
            }
            this.modelParts = new StandardModelPartCollection(list);
            this.tag = input.ReadObject<Object>();
        }

     
        /// <summary>
        /// このモデルを描画します。
        /// </summary>
        /// <param name="graphicsDevice"></param>
        public void Draw(GraphicsDevice graphicsDevice)
        {
            // Each effect runs whatever technique is currently selected, so the caller picks depth
            // or lighting rendering and sets matrices and lights before calling Draw; only pass 0
            // of that technique runs.
            foreach (var meshPart in this.modelParts)
            {
                // CommitChanges sends parameter values set through the effect's properties since
                // the last begin, before the pass starts using them.
                meshPart.Effect.CommitChanges();
                meshPart.Effect.Begin();

                meshPart.Effect.CurrentTechnique.Passes[0].Begin();
                graphicsDevice.VertexDeclaration = meshPart.VertexDeclaration;
                graphicsDevice.Vertices[0].SetSource(meshPart.VertexBuffer, 0, meshPart.VertexStride);
                graphicsDevice.Indices = meshPart.IndexBuffer;
                // A triangle list uses three indices per triangle, so 36 indices draw 12
                // primitives; drawing starts at index 0 with no base vertex offset and spans
                // VertexCount vertices.
                graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, meshPart.VertexCount, 0, meshPart.IndexCount / 3);
                meshPart.Effect.CurrentTechnique.Passes[0].End();

                meshPart.Effect.End();
            }
        }
    }
}
