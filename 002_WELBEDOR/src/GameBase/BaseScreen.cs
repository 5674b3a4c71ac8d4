/*
 * Base for every screen the ScreenManager runs: it holds the owning manager and a state, and
 * offers empty virtual hooks for loading, unloading, updating, input and drawing that subclasses
 * override as needed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameManager;

namespace WELBEDOR.GameBase
{
	/// <summary>
	/// Screenをまとめるための大本のクラス。
	/// </summary>
	public abstract class BaseScreen
	{
		#region Fields

		public enum State
		{
			TransitionOn,
			Active,
			Hidden
		}

		ScreenManager screenManager;
		State screenState;

		#endregion

		#region Properties

		public ScreenManager ScreenManager
		{
			get { return screenManager; }
			internal set { screenManager = value; }
		}

		public State ScreenState
		{
			get { return screenState; }
			protected set { screenState = value; }
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Screens start Active; TransitionOn or Hidden apply only when the class or a subclass
		/// sets ScreenState.
		/// </summary>
		protected BaseScreen()
		{
			screenState = State.Active;
		}
		#endregion

		#region Method

		public virtual void LoadContent()
		{
		}

		public virtual void UnloadContent()
		{
		}

		public virtual void Update(GameTime gameTime)
		{
		}

		public virtual void UpdateInput(GameTime gameTime)
		{
		}

		public virtual void Draw(GameTime gameTime)
		{
		}

		/// <summary>
		/// Needs ScreenManager to be set; if it is null this throws.
		/// </summary>
		public void ExitScreen()
		{
			ScreenManager.RemoveScreen(this);
		}
		#endregion
	}
}
