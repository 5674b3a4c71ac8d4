// Stands in for the Game class of XNA Game Studio 3.1 (Microsoft.Xna.Framework).
// Not Microsoft's code: written from the calls that the project makes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Components, services, content and a fixed-step Update/Draw loop; no window.
    /// </summary>
    public class Game : IDisposable
    {
        readonly List<IGameComponent> notYetInitialized = new List<IGameComponent>();
        readonly GameTime gameTime = new GameTime();
        bool started, initialized, contentLoaded, exiting, disposed;

        public Game()
        {
            Services = new GameServiceContainer();
            Components = new GameComponentCollection(this);
            Content = new ContentManager(Services);
            TargetElapsedTime = TimeSpan.FromTicks(166667);
            IsFixedTimeStep = true;
        }

        public GameComponentCollection Components { get; private set; }
        public GameServiceContainer Services { get; private set; }
        public ContentManager Content { get; set; }
        public bool IsFixedTimeStep { get; set; }
        public TimeSpan TargetElapsedTime { get; set; }

        /// <summary>False while a Guide box is open, as on the console.</summary>
        public bool IsActive { get { return !Guide.IsVisible; } }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                IGraphicsDeviceService service = Services.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
                return service == null ? null : service.GraphicsDevice;
            }
        }

        public void Exit()
        {
            exiting = true;
        }

        /// <summary>
        /// Starts the game, then runs frames at the target rate in real time until Exit;
        /// each frame first takes at most one typed line from standard input.
        /// </summary>
        public void Run()
        {
            StartUp();
            TypedInput.Start();
            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan next = TimeSpan.Zero;
            while (!exiting)
            {
                TypedInput.NextLine();
                if (exiting) break;
                Frame();
                next += TargetElapsedTime;
                TimeSpan wait = next - clock.Elapsed;
                if (wait > TimeSpan.Zero) Thread.Sleep(wait);
                else next = clock.Elapsed;
            }
        }

        /// <summary>
        /// One Update and Draw with game time advanced by one step, no waiting;
        /// the first call starts the game (device, Initialize, LoadContent).
        /// </summary>
        public void RunOneFrame()
        {
            StartUp();
            Frame();
        }

        void StartUp()
        {
            if (started) return;
            started = true;
            TypedInput.game = this;
            IGraphicsDeviceManager manager = Services.GetService(typeof(IGraphicsDeviceManager)) as IGraphicsDeviceManager;
            if (manager != null) manager.CreateDevice();
            Initialize();
        }

        void Frame()
        {
            gameTime.Advance(TargetElapsedTime);
            Update(gameTime);
            TypedInput.ReleaseButtons();
            DrawLog.BeginFrame();
            Draw(gameTime);
            DrawLog.EndFrame();
        }

        internal void ComponentAdded(IGameComponent component)
        {
            if (initialized) component.Initialize();
            else notYetInitialized.Add(component);
        }

        /// <summary>Initializes the components added so far, then loads content.</summary>
        protected virtual void Initialize()
        {
            while (notYetInitialized.Count > 0)
            {
                IGameComponent component = notYetInitialized[0];
                notYetInitialized.RemoveAt(0);
                component.Initialize();
            }
            initialized = true;
            if (GraphicsDevice != null)
            {
                contentLoaded = true;
                LoadContent();
            }
        }

        protected virtual void LoadContent() { }

        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (IUpdateable component in Components.OfType<IUpdateable>().OrderBy(c => c.UpdateOrder).ToList())
            {
                if (component.Enabled) component.Update(gameTime);
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (IDrawable component in Components.OfType<IDrawable>().OrderBy(c => c.DrawOrder).ToList())
            {
                if (component.Visible) component.Draw(gameTime);
            }
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            foreach (IDisposable component in Components.OfType<IDisposable>().ToList())
            {
                component.Dispose();
            }
            if (contentLoaded) UnloadContent();
            // A game that ends leaves its network sessions, as quitting does on the console.
            Net.NetworkSession.DisposeAll();
        }
    }
}
