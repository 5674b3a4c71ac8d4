/*
 * Returns the graphics device to the depth, blending and texture addressing settings that 3D
 * drawing expects after a SpriteBatch pass.
 */
namespace WELBEDOR
{
    using Microsoft.Xna.Framework.Graphics;

    public static class SpriteBatchHelper
    {
        /// <summary>
        /// SpriteBatchで処理した後の描画ステートのリセット。
        /// </summary>
        /// <param name="graphicsDevice">グラフィックスデバイス</param>
        public static void Restore(GraphicsDevice graphicsDevice)
        {
            // SpriteBatch turns depth testing off, turns alpha blending and alpha testing on, and
            // sets clamp addressing; these lines reverse that.
            graphicsDevice.RenderState.DepthBufferEnable = true;
            graphicsDevice.RenderState.AlphaBlendEnable = false;
            graphicsDevice.RenderState.AlphaTestEnable = false;

            graphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            graphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
        }
    }
}
