// Stands in for XNA Game Studio 3.1's graphics resources: textures, render targets and depth
// buffers (Microsoft.Xna.Framework.Graphics). Not Microsoft's code. They hold sizes and formats,
// and the data set on them, but no pixels are drawn.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class GraphicsResource : IDisposable
    {
        byte[] data = Array.Empty<byte>();

        /// <summary>The asset name, set by the content manager.</summary>
        public string Name { get; set; }

        /// <summary>
        /// Does nothing here; XNA releases the resource and sets IsDisposed.
        /// </summary>
        public void Dispose()
        {
        }

        internal void Store<T>(T[] values) where T : struct
        {
            data = MemoryMarshal.AsBytes(values.AsSpan()).ToArray();
        }

        internal void Load<T>(T[] values) where T : struct
        {
            Span<byte> target = MemoryMarshal.AsBytes(values.AsSpan());
            data.AsSpan(0, Math.Min(data.Length, target.Length)).CopyTo(target);
        }
    }

    public abstract class Texture : GraphicsResource
    {
        public SurfaceFormat Format { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
            : this(graphicsDevice, width, height, 1, TextureUsage.None, SurfaceFormat.Color)
        {
        }

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels,
            TextureUsage usage, SurfaceFormat format)
        {
            Width = width;
            Height = height;
            Format = format;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public void SetData<T>(T[] data) where T : struct
        {
            Store(data);
        }

        public void GetData<T>(T[] data) where T : struct
        {
            Load(data);
        }
    }

    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, numberLevels, TextureUsage.None, format)
        {
        }
    }

    public class TextureCube : Texture
    {
        public TextureCube(GraphicsDevice graphicsDevice, int size, int numberLevels, TextureUsage usage, SurfaceFormat format)
        {
            Size = size;
            Format = format;
        }

        public int Size { get; private set; }
    }

    public class RenderTarget2D : GraphicsResource
    {
        readonly Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : this(graphicsDevice, width, height, numberLevels, format, MultiSampleType.None, 0)
        {
        }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels,
            SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
        {
            texture = new Texture2D(graphicsDevice, width, height, numberLevels, TextureUsage.None, format);
        }

        public int Width { get { return texture.Width; } }
        public int Height { get { return texture.Height; } }

        /// <summary>The texture that the target resolves into; the same one on every call.</summary>
        public Texture2D GetTexture()
        {
            return texture;
        }
    }

    public class DepthStencilBuffer : GraphicsResource
    {
        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format)
        {
            Width = width;
            Height = height;
            Format = format;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public DepthFormat Format { get; private set; }
        public MultiSampleType MultiSampleType { get; internal set; }
        public int MultiSampleQuality { get; internal set; }
    }
}
