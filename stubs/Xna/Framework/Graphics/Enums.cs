// Stands in for the graphics enumerations of XNA Game Studio 3.1 (Microsoft.Xna.Framework.Graphics). Not Microsoft's code.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Each enum holds only some of XNA's members, so its numbers need not match XNA's.
    /// </summary>
    public enum SurfaceFormat { Color, Single, Vector4 }
    public enum TextureUsage { None, Linear }
    public enum DepthFormat { Depth24, Depth24Stencil8 }
    public enum BufferUsage { WriteOnly }
    public enum IndexElementSize { SixteenBits, ThirtyTwoBits }
    public enum MultiSampleType { None, TwoSamples, FourSamples }
    public enum DeviceType { Hardware }
    public enum ShaderProfile { PS_3_0, VS_3_0 }
    public enum CompilerOptions { None }
    public enum PrimitiveType { TriangleList }
    [Flags] public enum ClearOptions { Target = 1, DepthBuffer = 2 }
    public enum Blend { Zero, One, SourceAlpha, InverseSourceAlpha }
    public enum TextureAddressMode { Wrap }
    public enum SpriteBlendMode { AlphaBlend }
    public enum SpriteSortMode { Deferred, Immediate, BackToFront }
    public enum SaveStateMode { None, SaveState }
    [Flags] public enum SpriteEffects { None = 0 }
    public enum VertexElementFormat { Vector2, Vector3 }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage { Position, TextureCoordinate }
}
