/*
 * Runs a screen that keeps confetti falling by feeding effects to a shared Confetti game
 * component. LoadContent reuses a Confetti already in the game's components, or creates and
 * registers one; it then enables the component but hides it, and builds the camera. Each Update
 * passes the camera matrices to the confetti and spawns a new batch every half second. Draw picks
 * the texture set from the profile flag and draws the confetti itself. UnloadContent only disables
 * the component, leaving it registered for the next time this screen loads.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameManager;
using WELBEDOR.GameBase;

namespace WELBEDOR.GameScreen
{
    /// <summary>
    /// 紙吹雪が舞うスクリーンです
    /// </summary>
    class FallingScreen : BaseScreen
    {
        private GraphicsDevice graphics;
        private ContentManager content;
        private Camera camera;

        private Confetti confetti;
        private TimeSpan registElapseTime;
        /// <summary>
        /// Spawn interval; with fallCount pieces per spawn this gives about 20 pieces per second.
        /// </summary>
        private readonly TimeSpan registerEffectIntervalTime = TimeSpan.FromMilliseconds(500);

        private readonly Vector3 basePosition = new Vector3(100.0f, 400.0f, 0.0f);
        private readonly Vector3 defaultArea = new Vector3(700.0f, 0.0f, 700.0f);
        private readonly Vector3 defaultGravity = new Vector3(-1.0f, -2.0f, 0.0f);

        private const int fallCount = 10;

        public FallingScreen()
        {
        }

        // 紙吹雪のコンポーネントの準備
        public override void LoadContent()
        {
            content = new ContentManager(ScreenManager.Game.Services, "Content");
            graphics = ScreenManager.Game.GraphicsDevice;

            foreach (GameComponent component in ScreenManager.Game.Components)
            {
                // Exact type comparison, so a subclass of Confetti would not be reused.
                if (component.GetType() == typeof(Confetti))
                {
                    confetti = component as Confetti;
                    break;
                }
            }
            if (confetti == null)
            {
                confetti = new Confetti(ScreenManager.Game);
                ComponentHelper.Add(ScreenManager.Game, confetti, ComponentHelper.UpdateOrder.Game,
                                                                  ComponentHelper.DrawOrder.Game);
            }
            confetti.Enabled = true;
            // Visible is off so the game does not draw the component on its own; this screen draws
            // it through UserDraw during its own Draw.
            confetti.Visible = false;

            registElapseTime = TimeSpan.Zero;

            // Initialize needs graphics for the aspect ratio, so it must run after the device is
            // fetched above.
            Initialize();
            base.LoadContent();
        }

        private void Initialize()
        {
            registElapseTime = TimeSpan.Zero;

            camera = new Camera();

            // Uses a 45 degree field of view in radians, an aspect ratio taken from the viewport
            // (1280x720 gives about 1.78), a range of 1 to 500, and the two positions
            // Camera.Initialize takes.
            camera.Initialize(
                            MathHelper.ToRadians(45),
                            (float)graphics.Viewport.Width / (float)graphics.Viewport.Height,
                            1f,
                            500f,
                            new Vector3(0f, -10f, 500f),
                            new Vector3(0, 80, 0));
        }

        public override void UnloadContent()
        {
            // The component stays in Game.Components, so the next LoadContent finds and re-enables
            // it instead of adding a second one.
            confetti.Enabled = false;

            if (content != null)
            {
                content.Unload();
                content.Dispose();
                content = null;
            }

            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            camera.Update(gameTime);

            // Matrices are passed every frame so the confetti uses the camera state after this
            // frame's update.
            confetti.SetCamera(camera.View, camera.Projection);

            registElapseTime += gameTime.ElapsedGameTime;

            if (registElapseTime >= registerEffectIntervalTime)
            {
                // The counter is reset rather than reduced, so time past 500 ms is dropped. For
                // example, at 16.7 ms per frame the 30th frame reaches about 501 ms, spawns, and
                // counting restarts from zero.
                registElapseTime = TimeSpan.Zero;

                confetti.RegistEffect(fallCount, basePosition, defaultArea, defaultGravity, 2.0f);
            }

        }

        public override void Draw(GameTime gameTime)
        {

            // The flag is read every frame, so a profile change switches the confetti texture
            // right away.
            if (Profile.IsSpecialFallEffect == true)
            {
                confetti.IsSpecialTexture = true;
            }
            else
            {
                confetti.IsSpecialTexture = false;
            }

            confetti.UserDraw(gameTime);
            base.Draw(gameTime);
        }
    }
}
