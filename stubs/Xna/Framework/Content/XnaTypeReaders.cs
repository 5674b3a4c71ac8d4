// Stands in for XNA 3.1's built-in content type readers (Microsoft.Xna.Framework.Content). Not Microsoft's code.
// Each reads what stubs/ContentTool writes for that type (see ContentReader for the file layout).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    static class XnaTypeReaders
    {
        /// <summary>
        /// Texture2DReader and TextureCubeReader read only sizes, so the textures carry no pixel
        /// data, and EffectReader takes text where XNA's reads compiled effect code.
        /// </summary>
        static readonly Dictionary<string, Func<ContentReader, object>> readers = new Dictionary<string, Func<ContentReader, object>>
        {
            { "Int32Reader", input => input.ReadInt32() },
            { "StringReader", input => input.ReadString() },
            { "TimeSpanReader", input => new TimeSpan(input.ReadInt64()) },
            { "MatrixReader", input => input.ReadMatrix() },
            // width, height
            { "Texture2DReader", input => new Texture2D(input.GraphicsDevice, input.ReadInt32(), input.ReadInt32()) },
            // edge length
            { "TextureCubeReader", input => new TextureCube(input.GraphicsDevice, input.ReadInt32(), 1, TextureUsage.None, SurfaceFormat.Color) },
            // the effect code (UTF-8 text: technique and param lines)
            { "EffectReader", input => new Effect(input.GraphicsDevice, Encoding.UTF8.GetBytes(input.ReadString()), CompilerOptions.None, null) },
            // the name of a vertex type of Microsoft.Xna.Framework.Graphics with VertexElements
            { "VertexDeclarationReader", input => new VertexDeclaration(input.GraphicsDevice,
                (VertexElement[])typeof(VertexDeclaration).Assembly.GetType("Microsoft.Xna.Framework.Graphics." + input.ReadString()).GetField("VertexElements").GetValue(null)) },
            // size in bytes, the bytes
            { "VertexBufferReader", input =>
                {
                    int size = input.ReadInt32();
                    VertexBuffer buffer = new VertexBuffer(input.GraphicsDevice, size, BufferUsage.WriteOnly);
                    buffer.SetData(input.ReadBytes(size));
                    return buffer;
                } },
            // 32-bit indices or not, size in bytes, the bytes
            { "IndexBufferReader", input =>
                {
                    IndexElementSize elementSize = input.ReadBoolean() ? IndexElementSize.ThirtyTwoBits : IndexElementSize.SixteenBits;
                    int size = input.ReadInt32();
                    IndexBuffer buffer = new IndexBuffer(input.GraphicsDevice, size, BufferUsage.WriteOnly, elementSize);
                    buffer.SetData(input.ReadBytes(size));
                    return buffer;
                } },
            // see SpriteFont
            { "SpriteFontReader", input => new SpriteFont(input) },
        };

        internal static ContentTypeReader Create(string name, Func<string, Type> findType)
        {
            Func<ContentReader, object> read;
            if (readers.TryGetValue(name, out read))
            {
                return new BuiltInReader(read);
            }
            int open = name.IndexOf('[');
            if (open < 0)
            {
                return (ContentTypeReader)Activator.CreateInstance(findType(name));
            }
            Type[] arguments = name.Substring(open + 1, name.Length - open - 2).Split(',').Select(findType).ToArray();
            Type reader = name.StartsWith("ListReader[") ? typeof(ListReader<>) : typeof(DictionaryReader<,>);
            return (ContentTypeReader)Activator.CreateInstance(reader.MakeGenericType(arguments));
        }

        class BuiltInReader : ContentTypeReader
        {
            readonly Func<ContentReader, object> read;

            public BuiltInReader(Func<ContentReader, object> read) { this.read = read; }

            internal override object ReadAny(ContentReader input) { return read(input); }
        }

        /// <summary>count, then each item as an object</summary>
        class ListReader<T> : ContentTypeReader<List<T>>
        {
            protected internal override List<T> Read(ContentReader input, List<T> existingInstance)
            {
                int count = input.ReadInt32();
                List<T> list = new List<T>(count);
                for (int i = 0; i < count; i++)
                {
                    list.Add(input.ReadObject<T>());
                }
                return list;
            }
        }

        /// <summary>count, then each key and value as objects</summary>
        class DictionaryReader<TKey, TValue> : ContentTypeReader<Dictionary<TKey, TValue>>
        {
            protected internal override Dictionary<TKey, TValue> Read(ContentReader input, Dictionary<TKey, TValue> existingInstance)
            {
                int count = input.ReadInt32();
                Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>(count);
                for (int i = 0; i < count; i++)
                {
                    dictionary.Add(input.ReadObject<TKey>(), input.ReadObject<TValue>());
                }
                return dictionary;
            }
        }
    }
}
