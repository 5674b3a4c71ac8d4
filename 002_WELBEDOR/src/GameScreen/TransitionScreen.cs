/*
 * Replaces the running screens with a new set. SetNextScreens asks every current screen to exit
 * and adds a TransitionScreen that holds the target screens. On Update, that screen requests its
 * own exit and adds each non-null target to the manager. Until then it only clears the back buffer
 * to black.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;

namespace WELBEDOR.GameScreen
{
    public class TransitionScreen : BaseScreen
    {
        /// <summary>
        /// ゲーム画面のフェードの時間
        /// </summary>
        public static readonly int DefaultFadeTime = 125;

        private BaseScreen[] nextScreens;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="sm"></param>
        /// <param name="nextScreens"></param>
        private TransitionScreen(ScreenManager sm, params BaseScreen[] nextScreens)
        {
            this.nextScreens = nextScreens;
        }

        /// <summary>
        /// The constructor is private, so a transition can be created only through this static
        /// method.
        /// </summary>
        public static void SetNextScreens(ScreenManager sm, params BaseScreen[] nextScreens)
        {
            // 動いている画面（明確には、動くことにコマンドを発行した画面）はすべて状態を落ちさせる
            foreach (BaseScreen screen in sm.GetScreens())
            {
                screen.ExitScreen();
            }

            // まだ動いてない画面がロードのトランジションがあって、その場合に続けられて出来ないので、
            // トランジション用のインスタンスを画面に追加しておく。
            TransitionScreen ts = new TransitionScreen(sm, nextScreens);
            // The transition instance is added after all current screens have been asked to exit,
            // so the targets are added only from its Update.
            sm.AddScreen(ts);
        }

        public override void LoadContent()
        {
        }

        public override void UnloadContent()
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            ExitScreen();

            foreach (BaseScreen screen in nextScreens)
            {
                // Null entries are skipped, so callers may pass optional screens in nextScreens.
                if (screen != null)
                {
                    ScreenManager.AddScreen(screen);
                }
            }
        }

        public override void UpdateInput(GameTime gameTime)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.Black);
        }
    }
}
