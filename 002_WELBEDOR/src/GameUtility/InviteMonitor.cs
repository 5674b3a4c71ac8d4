/*
 * Reacts from anywhere in the game when the player accepts a network invite, by forcing a screen
 * change. The constructor hooks the static NetworkSession.InviteAccepted event, so the handler
 * runs without any screen asking for it. The handler raises the static IsInvite flag and stops all
 * sound. It then checks GameRule.IsGameStart: either it drops any open session and switches to
 * online play before queueing the invite-join screens, or it queues the title-bound screens.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using WELBEDOR.GameManager;
using WELBEDOR.GameScreen;

namespace WELBEDOR.GameUtility
{
    //ハンドルされていないGamer Supportシグナルを処理
    class InviteMonitor : GameComponent
    {
        /// <summary>
        /// Kept so the event handler can queue the next screens.
        /// </summary>
        ScreenManager screenManager;

        public static bool IsInvite { get; set; }

        public InviteMonitor(Game game, ScreenManager sm) : base(game)
        {
            screenManager = sm;
            NetworkSession.InviteAccepted += InviteAcceptedEventHandler;
        }

        void InviteAcceptedEventHandler(object sender, InviteAcceptedEventArgs e)
        {
            InviteMonitor.IsInvite = true;

            GameSound.StopAll();
            //ゲーム内であれば、オンラインセッションフローへ強制移行
            if (GameRule.IsGameStart)
            {
                //ネットワークセッション破棄
                if (NetworkHelper.IsExist)
                {
                    NetworkHelper.DisposeSession();
                }

                //ゲームモードチェンジ
                GameRule.CurrentGameMode = GameRule.GameMode.Online;
                
                //次のスクリーン監視状態へ
                TransitionScreen.SetNextScreens(screenManager,
                                                new BackGroundScreenA(),
                                                new FallingScreen(),
                                                new InviteJoinSessionScreen()
                                                );
            }
            //ゲーム外であれば、強制的にタイトル画面へ移行
            else
            {
                TransitionScreen.SetNextScreens(screenManager,
                                                new BackGroundScreenB(),
                                                new FallingScreen()
                                                );
                BackGroundScreenB.BootScreen = BackGroundScreenB.Screen.Title;    
            }
        }
    }
}
