using Microsoft.Xna.Framework.Graphics;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// シャドウマップ作成クラス
    /// </summary>
    public static class ShadowMap
    {
        // シャドウマップのサイズ
        public const int ShadowMapSize = 1024;

        /// <summary>
        /// 奥行き情報を格納するバッファ
        /// </summary>
        static DepthStencilBuffer depthStencilBuffer;

        /// <summary>
        /// シャドウマップを描画するレンダーターゲット
        /// </summary>
        static RenderTarget2D shadowMap;

        /// <summary>
        /// 描画前の奥行きバッファ
        /// </summary>
        static DepthStencilBuffer savedDepthBuffer;

        /// <summary>
        /// 描画前のビューポート
        /// </summary>
        static Viewport savedViewport;

        /// <summary>
        /// シャドウマップ用のビューポート
        /// </summary>
        static Viewport shadowMapViewport = default(Viewport);

        /// <summary>
        /// シャドウマップを
        /// テクスチャで取得する
        /// </summary>
        public static Texture2D ShadowMapTexture
        { get { return shadowMap.GetTexture(); } }

        /// <summary>
        /// シャドウバッファを作成する
        /// </summary>
        /// <param name="graphicsDevice">グラフィックデバイス</param>
        public static void CreateShadowMap(GraphicsDevice graphicsDevice)
        {
            // Buffers are made once and reused; later calls only reset the viewport.
            if (depthStencilBuffer == null)
            {
                // 奥行きバッファを等倍で生成する
                depthStencilBuffer =
                    new DepthStencilBuffer(
                    graphicsDevice, ShadowMapSize, ShadowMapSize,
                    graphicsDevice.DepthStencilBuffer.Format);
            }

            if (shadowMap == null)
            {
                // The render target is created only if the hardware pairs a single-float target
                // with the current depth format; otherwise shadowMap stays null, and Begin and
                // ShadowMapTexture then have no target to use.
                if (GraphicsAdapter.DefaultAdapter.CheckDepthStencilMatch(
                    DeviceType.Hardware,
                    GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Format,
                    SurfaceFormat.Single,
                    graphicsDevice.DepthStencilBuffer.Format))
                {
                    shadowMap = new RenderTarget2D(graphicsDevice,
                        ShadowMapSize, ShadowMapSize, 1, SurfaceFormat.Single);
                }
            }

            // The viewport matches the 1024 x 1024 map so depth is drawn over the whole texture.
            shadowMapViewport.X = 0;
            shadowMapViewport.Y = 0;
            shadowMapViewport.Width = ShadowMapSize;
            shadowMapViewport.Height = ShadowMapSize;
            shadowMapViewport.MinDepth = 0;
            shadowMapViewport.MaxDepth = 1;
        }

        /// <summary>
        /// 現在の設定を保存し、描画を開始する
        /// </summary>
        public static void Begin(GraphicsDevice graphicsDevice, Color clearColor)
        {
            // The current depth buffer and viewport are kept so End can put them back.
            savedDepthBuffer = graphicsDevice.DepthStencilBuffer;
            savedViewport = graphicsDevice.Viewport;

            graphicsDevice.SetRenderTarget(0, shadowMap);
            graphicsDevice.DepthStencilBuffer = depthStencilBuffer;
            graphicsDevice.Viewport = shadowMapViewport;

            // Clears colour and depth to 1.0, the far value, so any unwritten texel reads as
            // unshadowed depth.
            graphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, clearColor, 1.0f, 0);
        }

        /// <summary>
        /// Must follow Begin: restores the back buffer, then the saved depth buffer, then the
        /// viewport.
        /// </summary>
        public static void End(GraphicsDevice graphicsDevice)
        {
            // レンダーターゲットを外す
            graphicsDevice.SetRenderTarget(0, null);
            graphicsDevice.DepthStencilBuffer = savedDepthBuffer;

            // The viewport is set after the target is unset, which resets it to the back buffer.
            graphicsDevice.Viewport = savedViewport;
        }
    }
}
