// Stands in for XNA Game Studio 3.1's GraphicsDevice and the state hanging off it
// (Microsoft.Xna.Framework.Graphics). Not Microsoft's code. It draws no pixels: it keeps the state
// that is set and records each draw in DrawLog.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; } = 1280;
        public int BackBufferHeight { get; set; } = 720;
        public SurfaceFormat BackBufferFormat { get; set; } = SurfaceFormat.Color;
        public MultiSampleType MultiSampleType { get; set; }
        public int MultiSampleQuality { get; set; }
    }

    public struct DisplayMode
    {
        public SurfaceFormat Format { get; internal set; }
    }

    /// <summary>The one adapter. Having no pixels to draw, it accepts every format and sample count.</summary>
    public sealed class GraphicsAdapter
    {
        public static GraphicsAdapter DefaultAdapter { get; } = new GraphicsAdapter();

        public DisplayMode CurrentDisplayMode { get { return new DisplayMode { Format = SurfaceFormat.Color }; } }

        /// <summary>
        /// Always reports support with one quality level here, whatever the arguments; XNA asks the
        /// adapter and can answer false.
        /// </summary>
        public bool CheckDeviceMultiSampleType(DeviceType deviceType, SurfaceFormat surfaceFormat, bool isFullScreen,
            MultiSampleType sampleType, out int qualityLevels)
        {
            qualityLevels = 1;
            return true;
        }

        /// <summary>
        /// Always true here; XNA answers whether the depth format works with both surface formats.
        /// </summary>
        public bool CheckDepthStencilMatch(DeviceType deviceType, SurfaceFormat adapterFormat,
            SurfaceFormat renderTargetFormat, DepthFormat depthStencilFormat)
        {
            return true;
        }
    }

    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float MinDepth { get; set; }
        public float MaxDepth { get; set; }

        /// <summary>The centred 90% of the viewport.</summary>
        public Rectangle TitleSafeArea
        {
            get { return new Rectangle(X + Width / 20, Y + Height / 20, Width * 9 / 10, Height * 9 / 10); }
        }
    }

    public class RenderState
    {
        public bool AlphaBlendEnable { get; set; }
        public Blend AlphaSourceBlend { get; set; } = Blend.One;
        public Blend AlphaDestinationBlend { get; set; }
        public bool AlphaTestEnable { get; set; }
        public bool DepthBufferEnable { get; set; } = true;
    }

    public class SamplerState
    {
        public TextureAddressMode AddressU { get; set; }
        public TextureAddressMode AddressV { get; set; }
    }

    public sealed class SamplerStateCollection
    {
        readonly SamplerState[] states = new SamplerState[16];

        public SamplerState this[int index]
        {
            get { return states[index] ?? (states[index] = new SamplerState()); }
        }
    }

    public sealed class TextureCollection
    {
        readonly Texture[] textures = new Texture[16];

        public Texture this[int index]
        {
            get { return textures[index]; }
            set { textures[index] = value; }
        }
    }

    public sealed class VertexStream
    {
        public VertexBuffer VertexBuffer { get; private set; }
        public int OffsetInBytes { get; private set; }
        public int VertexStride { get; private set; }

        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
            VertexBuffer = vb;
            OffsetInBytes = offsetInBytes;
            VertexStride = vertexStride;
        }
    }

    public sealed class VertexStreamCollection
    {
        readonly VertexStream[] streams = new VertexStream[16];

        public VertexStream this[int index]
        {
            get { return streams[index] ?? (streams[index] = new VertexStream()); }
        }
    }

    public class GraphicsDevice
    {
        RenderTarget2D renderTarget;

        /// <summary>The effect whose pass is between Begin and End, if any.</summary>
        internal Effect ActiveEffect;

        public GraphicsDevice(PresentationParameters presentationParameters)
        {
            PresentationParameters = presentationParameters;
            DepthStencilBuffer = new DepthStencilBuffer(this, presentationParameters.BackBufferWidth,
                presentationParameters.BackBufferHeight, DepthFormat.Depth24Stencil8)
            {
                MultiSampleType = presentationParameters.MultiSampleType,
                MultiSampleQuality = presentationParameters.MultiSampleQuality
            };
            Viewport = FullViewport(presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight);
        }

        public PresentationParameters PresentationParameters { get; private set; }
        public Viewport Viewport { get; set; }
        public DepthStencilBuffer DepthStencilBuffer { get; set; }
        public RenderState RenderState { get; } = new RenderState();
        public SamplerStateCollection SamplerStates { get; } = new SamplerStateCollection();
        public TextureCollection VertexTextures { get; } = new TextureCollection();
        public VertexStreamCollection Vertices { get; } = new VertexStreamCollection();
        public VertexDeclaration VertexDeclaration { get; set; }
        public IndexBuffer Indices { get; set; }

        static Viewport FullViewport(int width, int height)
        {
            return new Viewport { Width = width, Height = height, MaxDepth = 1 };
        }

        /// <summary>
        /// Clears nothing here, since there are no pixels; XNA fills the render target with the
        /// colour.
        /// </summary>
        public void Clear(Color color)
        {
        }

        /// <summary>
        /// Also empty: the options, depth and stencil are ignored, where XNA clears the chosen
        /// buffers.
        /// </summary>
        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
        }

        /// <summary>The viewport is reset to the whole target, or to the back buffer for null.</summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            this.renderTarget = renderTarget;
            Viewport = renderTarget == null
                ? FullViewport(PresentationParameters.BackBufferWidth, PresentationParameters.BackBufferHeight)
                : FullViewport(renderTarget.Width, renderTarget.Height);
        }

        /// <summary>
        /// Copies nothing here; XNA copies the back buffer into resolveTarget.
        /// </summary>
        public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
        {
        }

        /// <summary>
        /// Draws nothing: only the vertex count is logged, and the buffers and indices set on the
        /// device are not read.
        /// </summary>
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex,
            int numVertices, int startIndex, int primitiveCount)
        {
            Record("model " + numVertices + " vertices");
        }

        /// <summary>Recorded with the texture and alpha of the BasicEffect being applied.</summary>
        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset,
            int numVertices, int[] indexData, int indexOffset, int primitiveCount) where T : struct
        {
            BasicEffect effect = ActiveEffect as BasicEffect;
            Record(effect == null ? "polygon " + primitiveCount + " triangles"
                : "polygon " + DrawLog.NameOf(effect.Texture) + " alpha " + effect.Alpha.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>Draws into a render target are marked with its size.</summary>
        internal void Record(string line)
        {
            DrawLog.Add(renderTarget == null ? line : line + " in target " + renderTarget.Width + "x" + renderTarget.Height);
        }
    }
}
