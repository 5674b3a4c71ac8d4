/*
 * Blurs a render target with a shader. It computes eight normalized Gaussian weights, sends them
 * to the effect, and draws a full-screen quad that samples the source target into the destination
 * target. The constructor loads the effect, binds its parameters and builds the quad's vertex and
 * index buffers, so the graphics device and content are needed before any Draw. Draw saves the
 * device's depth buffer and viewport, renders, then restores them, and Dispose releases the effect
 * and the buffers.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion


namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// ガウシアンフィルタ
    /// </summary>
    public class GaussianFilter : IDisposable
    {
        /// <summary>
        /// Number of weights sent to the shader's Weight array; index 0 is the centre tap.
        /// </summary>
        const int Weights = 8;

        #region Bloom method

        string effectFileName = "ShaderEffect\\GaussianFilter";

        float[] Weight = new float[Weights];

        DepthStencilBuffer SavedDepthStencilBuffer;
        Viewport SavedViewport;
        /// <summary>
        /// Starting spread used by the constructor; a larger value moves more weight away from the
        /// centre.
        /// </summary>
        float Dispersion = 5;

        Viewport viewport;

        Effect effect;
        EffectParameter WeightParameter;
        EffectParameter InvWidthParameter;
        EffectParameter InvHeightParameter;
        EffectParameter TextureParameter;

        VertexDeclaration vertexDeclaration;
        VertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;
        /// <summary>
        /// A quad covering clip space from -1 to 1, with texture coordinates running from (0,0) at
        /// the top left to (1,1) at the bottom right.
        /// </summary>
        private readonly VertexPositionTexture[] Vertices = new VertexPositionTexture[]
			{
				new VertexPositionTexture(new Vector3(-1, 1, 1), new Vector2(0, 0)),
				new VertexPositionTexture(new Vector3(1, 1, 1), new Vector2(1, 0)),
				new VertexPositionTexture(new Vector3(-1, -1, 1), new Vector2(0, 1)),
				new VertexPositionTexture(new Vector3(1, -1, 1), new Vector2(1, 1)),
			};
        /// <summary>
        /// Two triangles, 0-1-2 and 1-3-2, cover the quad.
        /// </summary>
        private readonly int[] Indices = new int[]
			{ 0, 1, 2, 1, 3, 2 };


        /// <summary>
        /// ガウシアンフィルタのコンストラクタ
        /// </summary>
        public GaussianFilter(GraphicsDevice graphicsDevice, ContentManager content)
        {
            // エフェクトファイルを読み込む
            effect = content.Load<Effect>(effectFileName);
            // シェーダー内部のパラメータのリンク

            WeightParameter = effect.Parameters["Weight"];
            InvWidthParameter = effect.Parameters["InvTexWidth"];
            InvHeightParameter = effect.Parameters["InvTexHeight"];
            TextureParameter = effect.Parameters["SourceTexture"];

            // Must follow the parameter lookups, because UpdateWeight writes through
            // WeightParameter.
            UpdateWeight(Dispersion);

            viewport = graphicsDevice.Viewport;

            vertexDeclaration = new VertexDeclaration(graphicsDevice, VertexPositionTexture.VertexElements);
            // Sized for the four quad vertices.
            vertexBuffer = new VertexBuffer(graphicsDevice, VertexPositionTexture.SizeInBytes * 4, BufferUsage.WriteOnly);
            vertexBuffer.SetData(Vertices);

            // Six 32-bit indices, 24 bytes, matching the int array.
            indexBuffer = new IndexBuffer(graphicsDevice, sizeof(int) * Indices.Length, BufferUsage.WriteOnly, IndexElementSize.ThirtyTwoBits);
            indexBuffer.SetData(Indices);
        }


        /// <summary>
        /// ウェイトの更新処理
        /// </summary>
        public void UpdateWeight(float dispersion)
        {
            float total = 0;
            for (int x = 0; x < Weights; x++)
            {
                // Each weight is exp(-x²/(2·dispersion)); with dispersion 5, x = 1 gives about
                // 0.905 and x = 2 about 0.670.
                Weight[x] = (float)Math.Exp(-0.5 * (x * x) / dispersion);
                if (x == 0)
                {
                    total += Weight[x];
                }
                else
                {
                    // Offsets after 0 count twice, so after the division Weight[0] plus twice the
                    // sum of the others equals 1; with dispersion 5 the total is about 5.60, and
                    // Weight[0] becomes about 0.179.
                    total += Weight[x] * 2;
                }
            }
            for (int x = 0; x < Weights; x++)
            {
                Weight[x] /= total;
            }
            WeightParameter.SetValue(Weight);
        }


        #endregion

        /// <summary>
        /// 描画を行う
        /// </summary>
        public void Draw(
            GraphicsDevice graphicsDevice, RenderTarget2D sourceRenderTarget, RenderTarget2D destinationRenderTarget)
        {
            #region Bloom method

            // エフェクトを使用した描画処理

            SavedDepthStencilBuffer = graphicsDevice.DepthStencilBuffer;
            SavedViewport = graphicsDevice.Viewport;

            // The viewport is sized to the destination so the quad fills the whole target.
            viewport.X = 0;
            viewport.Y = 0;
            viewport.Width = destinationRenderTarget.Width;
            viewport.Height = destinationRenderTarget.Height;
            viewport.MinDepth = 0.0f;
            viewport.MaxDepth = 1.0f;

            graphicsDevice.SetRenderTarget(0, destinationRenderTarget);
            graphicsDevice.Viewport = viewport;

            // The target is cleared to white before the quad is drawn over it.
            graphicsDevice.Clear(Color.White);

            effect.Begin();

            // Reciprocals of the destination size, one texel in texture coordinates; a 1280-wide
            // target gives 1/1280 = 0.00078125.
            InvWidthParameter.SetValue(1.0f / destinationRenderTarget.Width);
            InvHeightParameter.SetValue(1.0f / destinationRenderTarget.Height);

            // GetTexture reads the source target's contents, so the source must already be
            // rendered and no longer set on the device.
            TextureParameter.SetValue(sourceRenderTarget.GetTexture());

            // Pushes the parameter values set after effect.Begin to the device before the passes
            // draw.
            effect.CommitChanges();

            for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
            {
                effect.CurrentTechnique.Passes[i].Begin();

                graphicsDevice.VertexDeclaration = vertexDeclaration;
                graphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionTexture.SizeInBytes);

                graphicsDevice.Indices = indexBuffer;

                // Draws four vertices as two triangles, starting at index 0.
                graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

                effect.CurrentTechnique.Passes[i].End();
            }

            effect.End();

            // Unbinding the destination returns drawing to the back buffer; the saved depth buffer
            // and viewport then put the caller's state back.
            graphicsDevice.SetRenderTarget(0, null);

            graphicsDevice.DepthStencilBuffer = SavedDepthStencilBuffer;
            graphicsDevice.Viewport = SavedViewport;

            #endregion
        }


        /// <summary>
        /// リソースを破棄する
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// リソースを破棄する
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Each field is nulled after disposal, so a second Dispose call does nothing.
            if (disposing)
            {
                #region Bloom method

                // 破棄処理

                // nullチェック
                if (effect != null)
                {
                    // 破棄する
                    effect.Dispose();

                    // nullセット
                    effect = null;
                }

                if (vertexDeclaration != null)
                {
                    vertexDeclaration.Dispose();
                    vertexDeclaration = null;
                }

                if (vertexBuffer != null)
                {
                    vertexBuffer.Dispose();
                    vertexBuffer = null;
                }

                if (indexBuffer != null)
                {
                    indexBuffer.Dispose();
                    indexBuffer = null;
                }

                #endregion
            }
        }
    }
}
