using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using WELBEDOR.GameManager;
using WELBEDOR.GameScreen;

namespace WELBEDOR.GameUtility
{
    //ゲームを遊んでいるプレイヤーのサインアウトを監視
    class SignedOutMonitor : GameComponent
    {
        ScreenManager screenManager;

        /// <summary>
        /// Raised when the player who started the game signs out; ScreenManager checks it each
        /// update and calls ReturnTitleScreen, which clears it.
        /// </summary>
        public bool IsSignedOut { get; private set; }

        public SignedOutMonitor(Game game, ScreenManager sm) : base(game)
        {
            screenManager = sm;
            // Subscribes to a static event with no unsubscribe, so this monitor stays referenced
            // for as long as the process runs.
            SignedInGamer.SignedOut += SignedOutEventHandler;
        }

        void SignedOutEventHandler(object sender, SignedOutEventArgs e)
        {
            // タイトルでスタートを押したプレイヤーのサインアウトだけを扱う
            // (スタート前はプロフィールを使っていない)
            if (GameInput.IsGameStared && e.Gamer.PlayerIndex == GameInput.GamePlayerIndex)
            {
                IsSignedOut = true;
            }
        }

        /// <summary>
        /// タイトル画面へ戻る
        /// </summary>
        public void ReturnTitleScreen()
        {
            IsSignedOut = false;

            GameSound.StopAll();
            GameInput.SetVibration(0f, 0f);

            //ネットワークセッション破棄
            if (NetworkHelper.IsExist)
            {
                NetworkHelper.DisposeSession();
            }

            //強制的にタイトル画面へ移行
            TransitionScreen.SetNextScreens(screenManager,
                                            new BackGroundScreenB(),
                                            new FallingScreen()
                                            );
            BackGroundScreenB.BootScreen = BackGroundScreenB.Screen.Title;

            // The title always plays the menu music, which StopAll has just stopped.
            GameSound.PlayBgm(GameSound.Bgm.Menu);
        }
    }
}
