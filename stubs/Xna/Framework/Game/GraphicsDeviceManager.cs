// Stands in for GraphicsDeviceManager of XNA Game Studio 3.1 (Microsoft.Xna.Framework).
// Not Microsoft's code: written from the calls that the project makes.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public interface IGraphicsDeviceManager
    {
        void CreateDevice();
    }

    public class GraphicsDeviceInformation
    {
        public GraphicsAdapter Adapter { get; set; }
        public PresentationParameters PresentationParameters { get; set; }
    }

    public class PreparingDeviceSettingsEventArgs : EventArgs
    {
        public PreparingDeviceSettingsEventArgs(GraphicsDeviceInformation information)
        {
            GraphicsDeviceInformation = information;
        }

        public GraphicsDeviceInformation GraphicsDeviceInformation { get; private set; }
    }

    /// <summary>
    /// Registers itself as the game's graphics services and builds the device from the
    /// preferred settings, after PreparingDeviceSettings has had its say.
    /// </summary>
    public class GraphicsDeviceManager : IGraphicsDeviceService, IGraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
        {
            // The back buffer defaults to 1280x720 in this stub, unlike XNA, whose default is
            // 800x600.
            PreferredBackBufferWidth = 1280;
            PreferredBackBufferHeight = 720;
            game.Services.AddService(typeof(IGraphicsDeviceManager), this);
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
        }

        public ShaderProfile MinimumVertexShaderProfile { get; set; }
        public ShaderProfile MinimumPixelShaderProfile { get; set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool PreferMultiSampling { get; set; }
        public GraphicsDevice GraphicsDevice { get; private set; }

        public event EventHandler<PreparingDeviceSettingsEventArgs> PreparingDeviceSettings;

        public void CreateDevice()
        {
            PresentationParameters parameters = new PresentationParameters();
            parameters.BackBufferWidth = PreferredBackBufferWidth;
            parameters.BackBufferHeight = PreferredBackBufferHeight;
            GraphicsDeviceInformation information = new GraphicsDeviceInformation();
            information.Adapter = GraphicsAdapter.DefaultAdapter;
            information.PresentationParameters = parameters;
            if (PreparingDeviceSettings != null) PreparingDeviceSettings(this, new PreparingDeviceSettingsEventArgs(information));
            // The shader profiles and PreferMultiSampling are ignored and no adapter is checked,
            // whereas XNA's manager tests the device against those settings and throws when none
            // fits.
            GraphicsDevice = new GraphicsDevice(information.PresentationParameters);
        }
    }
}
