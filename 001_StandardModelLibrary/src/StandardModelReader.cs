/*
 * Content reader that turns serialized StandardModel data into a model, supplying the graphics
 * device that the model's parts need to build their effects.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace StandardModelLibrary
{
    /// <summary>
    /// StandardModelを読み込むためのクラス
    /// </summary>
    /// <remarks>
    /// このクラスは、ランタイムで自動的に追跡されます。明示的に参照を必要とせずに、コンテンツパイプラインを
    /// 通して、StandardModelを送信出来るようにします。
    /// StandardModelは、.xnb ファイルを除いて、それが含まれているアセンブリで必要なので注意してください。
    /// </remarks>
    public class StandardModelReader : ContentTypeReader<StandardModel>
    {
        /// <summary>
        /// existingInstance is ignored, and each call builds a new model.
        /// </summary>
        protected override StandardModel Read(ContentReader input, StandardModel existingInstance)
        {
            System.IServiceProvider serviceProvider = input.ContentManager.ServiceProvider;
            // The graphics service comes from the content manager's services and must be a
            // GraphicsDeviceManager. If the service is missing or is another
            // IGraphicsDeviceService type, the cast yields null and loading stops with the
            // exception below.
            GraphicsDeviceManager graphicsDeviceManager = serviceProvider.GetService(typeof(IGraphicsDeviceService)) as GraphicsDeviceManager;
            if (graphicsDeviceManager == null)
            {
                throw new InvalidOperationException("GraphicsDeviceManagerが取得できませんでした。");
            }
            return new StandardModel(graphicsDeviceManager.GraphicsDevice, input);
        }
    }
}
