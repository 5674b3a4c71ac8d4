/*
 * Holds one drawable part of a model: its counts, vertex layout, vertex and index buffers and its
 * effect. All of these are read once from content data and then only exposed through getters. The
 * collection wraps the part array as a read-only list and adds a struct enumerator. Because of it,
 * foreach over the collection, as in StandardModel.Draw, binds to this GetEnumerator instead of
 * the interface one and does not allocate an enumerator object.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Collections.ObjectModel;

namespace StandardModelLibrary
{
    /// <summary>
    /// 三角半リストを定義するクラス
    /// </summary>
    public sealed class StandardModelPart
    {
        /// <summary>
        /// The counts and stride are passed unchanged to the device calls in StandardModel.Draw;
        /// IndexCount is divided by three there to get the triangle count.
        /// </summary>
        private int vertexCount;
        private int indexCount;
        private int vertexStride;
        private VertexDeclaration vertexDeclaration;
        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;
        private StandardModelEffect effect;

        /// <summary>
        /// 頂点数を取得します。
        /// </summary>
        public int VertexCount
        {
            get { return vertexCount; }
        }

        /// <summary>
        /// インデックス数を取得します。
        /// </summary>
        public int IndexCount
        {
            get { return indexCount; }
        }
        /// <summary>
        /// 頂点ストライドを取得します。
        /// </summary>
        public int VertexStride
        {
            get { return vertexStride; }
        }
        /// <summary>
        /// 頂点宣言を取得します。
        /// </summary>
        public VertexDeclaration VertexDeclaration
        {
            get { return vertexDeclaration; }
        }

        /// <summary>
        /// 頂点バッファを取得します
        /// </summary>
        public VertexBuffer VertexBuffer
        {
            get { return vertexBuffer; }
        }

        /// <summary>
        /// インデックスバッファを取得します。
        /// </summary>
        public IndexBuffer IndexBuffer
        {
            get { return indexBuffer; }
        }

        public StandardModelEffect Effect
        {
            get { return effect; }
        }

        /// <summary>
        /// コンテントパイプラインからシリアライズされた三角リストを読み込みます。
        /// </summary>
        /// <param name="input"></param>
        internal StandardModelPart(GraphicsDevice graphicsDevice, ContentReader input)
        {
            // The read order is fixed: three integers, then the declaration, vertex buffer and
            // index buffer objects, then the effect as a shared resource. A writer must emit them
            // in the same order.
            this.vertexCount = input.ReadInt32();
            this.indexCount = input.ReadInt32();
            this.vertexStride = input.ReadInt32();

            this.vertexDeclaration = input.ReadObject<VertexDeclaration>();
            this.vertexBuffer = input.ReadObject<VertexBuffer>();
            this.indexBuffer = input.ReadObject<IndexBuffer>();
            // The effect arrives through a callback rather than as a return value, so the field is
            // set when the content reader resolves the shared resource. Each part's callback wraps
            // the loaded effect in a new StandardModelEffect.
            input.ReadSharedResource<Effect>(effectData => effect = new StandardModelEffect(graphicsDevice, effectData));
        }
    }

    /// <summary>
    /// 三角リストのコレクション
    /// </summary>
    public sealed class StandardModelPartCollection : ReadOnlyCollection<StandardModelPart>
    {
        private StandardModelPart[] partsArray;

        /// <summary>
        /// Keeps the same array that the base collection wraps so the enumerator can index it
        /// directly. A ReadOnlyCollection does not copy its list, so later writes to the array show
        /// through both views.
        /// </summary>
        public StandardModelPartCollection(StandardModelPart[] list) : base(list)
        {
            this.partsArray = list;
        }

        #region パフォーマンス定義(foreach文を高速化させるため)
        public StandardModelPartCollection.Enumerator GetEnumerator()
        {
            return new StandardModelPartCollection.Enumerator(this.partsArray);
        }

        public struct Enumerator : System.Collections.Generic.IEnumerator<StandardModelPart>, IDisposable, System.Collections.IEnumerator
        {
            private StandardModelPart[] parts;
            private int index;

            internal Enumerator(StandardModelPart[] list)
            {
                this.parts = list;
                // Starts before the first element, so MoveNext must be called before Current is
                // read.
                this.index = -1;
            }

            public StandardModelPart Current
            {
                // There is no bounds check, so reading Current before MoveNext, or after MoveNext
                // has returned false, indexes -1 or past the end and throws.
                get { return this.parts[this.index]; }
            }
            public void Dispose()
            {
            }
            public bool MoveNext()
            {
                // Moves to the next slot, then tests it. With three parts the calls return true at
                // index 0, 1 and 2, then false at 3; an empty array returns false on the first
                // call.
                if (++this.index < this.parts.Length)
                {
                    return true;
                }
                return false;
            }

            public void Reset()
            {
                this.index = -1;
            }

            object System.Collections.IEnumerator.Current
            {
                get { return this.Current; }
            }
        }
        #endregion
    }
}
