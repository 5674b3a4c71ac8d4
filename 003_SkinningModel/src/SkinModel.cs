/*
 * Reads one mesh part's counts, vertex stride, declaration, buffers and effect from compiled
 * content, and wraps an array of parts in a read-only collection with a struct enumerator. Part
 * fields are read in a fixed order; the effect arrives later through a shared-resource callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SkinningModel
{
    public sealed class SkinModelPart
    {
        // Number of vertices or indices inside the buffer.
        private Int32 vertexCount;
        private Int32 indexCount;
        // Amount of bytes for each vertex.
        private Int32 vertexStride;
        // Data structure for a vertex.
        private VertexDeclaration vertexDeclaration;
        // Vertex and index buffers.
        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;
        // Effect chain.
        private SkinModelEffect effect;
        public Int32 VertexCount
        {
            get { return this.vertexCount; }
        }
        public Int32 IndexCount
        {
            get { return this.indexCount; }
        }
        public Int32 VertexStride
        {
            get { return this.vertexStride; }
        }
        public VertexDeclaration VertexDeclaration
        {
            get { return this.vertexDeclaration; }
        }
        public VertexBuffer VertexBuffer
        {
            get { return this.vertexBuffer; }
        }
        public IndexBuffer IndexBuffer
        {
            get { return this.indexBuffer; }
        }
        public SkinModelEffect Effect
        {
            get { return this.effect; }
        }
        internal SkinModelPart(GraphicsDevice graphicsDevice, ContentReader input)
        {
            // Fields are read in the exact order they were written; reading one out of order
            // shifts every later value.
            this.vertexCount = input.ReadInt32();
            this.indexCount = input.ReadInt32();
            this.vertexStride = input.ReadInt32();
            this.vertexDeclaration = input.ReadObject<VertexDeclaration>();
            this.vertexBuffer = input.ReadObject<VertexBuffer>();
            this.indexBuffer = input.ReadObject<IndexBuffer>();
            // The ContentReader reads shared resources after the main asset and only then runs
            // this callback, so Effect stays null until the asset finishes loading; each part then
            // gets its own SkinModelEffect.
            input.ReadSharedResource<Effect>(delegate(Effect value)
            {
                this.effect = new SkinModelEffect(graphicsDevice, value);
            });
        }
    }
    public sealed class StandardModelPartCollection : ReadOnlyCollection<SkinModelPart>
    {
        private SkinModelPart[] partsArray;
        public StandardModelPartCollection(SkinModelPart[] list)
            : base(list)
        {
            this.partsArray = list;
        }
        /// <summary>
        /// Hides the base GetEnumerator so foreach on this type uses the struct enumerator;
        /// enumerating through an interface still uses the base one.
        /// </summary>
        public StandardModelPartCollection.Enumerator GetEnumerator()
        {
            return new StandardModelPartCollection.Enumerator(this.partsArray);
        }
        public struct Enumerator : IEnumerator<SkinModelPart>, IDisposable, System.Collections.IEnumerator
        {
            private SkinModelPart[] parts;
            private Int32 index;
            internal Enumerator(SkinModelPart[] list)
            {
                this.parts = list;
                this.index = -1;
            }
            /// <summary>
            /// Reading Current before the first MoveNext or after it returns false indexes outside
            /// the array and throws.
            /// </summary>
            public SkinModelPart Current
            {
                get { return this.parts[this.index]; }
            }
            public void Dispose()
            {
            }
            /// <summary>
            /// Pre-increments from -1, so with two parts the calls return true (index 0), true
            /// (index 1), then false (index 2).
            /// </summary>
            public Boolean MoveNext()
            {
                return ++this.index < this.parts.Length;
            }
            public void Reset()
            {
                this.index = -1;
            }
            Object System.Collections.IEnumerator.Current
            {
                get { return this.Current; }
            }
        }
    }
}
