// Stands in for the game components of XNA Game Studio 3.1 (Microsoft.Xna.Framework).
// Not Microsoft's code: written from the calls that the project makes.
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public interface IGameComponent
    {
        void Initialize();
    }

    public interface IUpdateable
    {
        bool Enabled { get; }
        int UpdateOrder { get; }
        void Update(GameTime gameTime);
    }

    public interface IDrawable
    {
        bool Visible { get; }
        int DrawOrder { get; }
        void Draw(GameTime gameTime);
    }

    public class GameComponent : IGameComponent, IUpdateable, IDisposable
    {
        public GameComponent(Game game)
        {
            Game = game;
            Enabled = true;
        }

        public Game Game { get; private set; }
        public bool Enabled { get; set; }
        public int UpdateOrder { get; set; }

        public virtual void Initialize() { }

        public virtual void Update(GameTime gameTime) { }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>Takes the component out of the game's components.</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && Game != null) Game.Components.Remove(this);
        }
    }

    public class DrawableGameComponent : GameComponent, IDrawable
    {
        bool contentLoaded;

        public DrawableGameComponent(Game game)
            : base(game)
        {
            Visible = true;
        }

        public bool Visible { get; set; }
        public int DrawOrder { get; set; }
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

        /// <summary>Loads content once the device exists.</summary>
        public override void Initialize()
        {
            base.Initialize();
            if (!contentLoaded && GraphicsDevice != null)
            {
                contentLoaded = true;
                LoadContent();
            }
        }

        public virtual void Draw(GameTime gameTime) { }

        protected virtual void LoadContent() { }

        protected virtual void UnloadContent() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && contentLoaded)
            {
                contentLoaded = false;
                UnloadContent();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The game's components. One added before the game is initialized is initialized by
    /// Game.Initialize; one added later is initialized at once.
    /// </summary>
    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
        readonly Game game;

        internal GameComponentCollection(Game game)
        {
            this.game = game;
        }

        protected override void InsertItem(int index, IGameComponent item)
        {
            base.InsertItem(index, item);
            game.ComponentAdded(item);
        }
    }
}
