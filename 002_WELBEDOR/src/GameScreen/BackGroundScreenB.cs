using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;

namespace WELBEDOR.GameScreen {
    /// <summary>
    /// メニューの背景画面
    /// 背景はBackGroundScreenAと同じで、タイトル画面とモード選択画面の切り替えを行う
    /// </summary>
    class BackGroundScreenB : BackGroundScreenA {

        #region Enum

        /// <summary>
        /// 起動する画面
        /// </summary>
        public enum Screen {
            /// <summary> タイトル画面 </summary>
            Title,
            /// <summary> モード選択画面 </summary>
            ModeSelect
        }

        /// <summary>
        /// 表示しているメニュー
        /// </summary>
        private enum MenuScene {
            /// <summary> 起動前 </summary>
            Boot,
            /// <summary> タイトル画面 </summary>
            Title,
            /// <summary> セーブファイル作成・保存なしの通知 </summary>
            CreateFile,
            /// <summary> モード選択画面 </summary>
            ModeSelect
        }

        #endregion

        #region Field

        /// <summary>
        /// 表示しているメニュー
        /// </summary>
        private MenuScene menuScene;

        /// <summary>
        /// 表示しているタイトル画面またはモード選択画面
        /// </summary>
        private BaseScreen menuScreen;

        /// <summary>
        /// セーブファイル作成の通知画面
        /// </summary>
        private CreateFileScreen createFileScreen;

        /// <summary>
        /// 保存せずに遊ぶときの通知画面
        /// </summary>
        private LoadErrorScreen loadErrorScreen;

        /// <summary>
        /// 通知画面を閉じるフェードアウトを始めたか
        /// </summary>
        private bool isFadeOut;

        #endregion

        #region Property

        /// <summary>
        /// Which screen the next BackGroundScreenB starts with. Callers set it when they queue the
        /// screen; it is read on the screen's first update.
        /// </summary>
        public static Screen BootScreen { get; set; }

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BackGroundScreenB() {
            menuScene = MenuScene.Boot;
        }

        /// <summary>
        /// 画面の更新
        /// </summary>
        /// <param name="gameTime">フレーム更新にかかった時間</param>
        public override void Update(GameTime gameTime) {
            base.Update(gameTime);

            switch (menuScene) {
                case MenuScene.Boot:
                    // Added on the first update, after the screens queued with this one, so the
                    // menu is drawn on top of them and takes the input.
                    if (BootScreen == Screen.Title) {
                        AddTitleScreen();
                    } else {
                        AddModeSelectScreen();
                    }
                    break;

                case MenuScene.Title:
                    // TitleScreen exits itself once the load has set the game mode: Online when a
                    // profile was read, Tutorial when there was none. Outside the trial, a player
                    // with no profile is told that a save file will be made, or, having chosen to
                    // play without saving, that nothing will be saved.
                    if (IsRemoved(menuScreen)) {
                        if (GameRule.CurrentGameMode == GameRule.GameMode.Tutorial && !Guide.IsTrialMode
                            && ((TitleScreen)menuScreen).IsNotLoadGameStart) {
                            loadErrorScreen = new LoadErrorScreen();
                            AddNoticeScreen(loadErrorScreen);
                        } else if (GameRule.CurrentGameMode == GameRule.GameMode.Tutorial && !Guide.IsTrialMode) {
                            createFileScreen = new CreateFileScreen();
                            AddNoticeScreen(createFileScreen);
                        } else {
                            AddModeSelectScreen();
                        }
                    }
                    break;

                case MenuScene.CreateFile:
                    if ((createFileScreen != null && createFileScreen.IsClose) || (loadErrorScreen != null && loadErrorScreen.IsClose)) {
                        if (!isFadeOut) {
                            GameSound.PlaySe(GameSound.Se.Decision);
                            ScreenManager.StartFadeScreen(FadeScreenType.Out, TransitionScreen.DefaultFadeTime);
                            isFadeOut = true;
                        } else if (!ScreenManager.IsFading) {
                            // 通知を閉じてモード選択へ
                            ScreenManager.RemoveScreen(createFileScreen != null ? (BaseScreen)createFileScreen : loadErrorScreen);
                            createFileScreen = null;
                            loadErrorScreen = null;
                            AddModeSelectScreen();
                        }
                    }
                    break;

                case MenuScene.ModeSelect:
                    // モード選択画面をキャンセルで抜けたらタイトルへ戻る
                    if (IsRemoved(menuScreen)) {
                        AddTitleScreen();
                    }
                    break;
            }
        }

        /// <summary>
        /// タイトル画面を追加
        /// </summary>
        private void AddTitleScreen() {
            menuScreen = new TitleScreen();
            ScreenManager.AddScreen(menuScreen);
            menuScene = MenuScene.Title;
        }

        /// <summary>
        /// モード選択画面を追加
        /// </summary>
        private void AddModeSelectScreen() {
            menuScreen = new ModeSelectScreen();
            ScreenManager.AddScreen(menuScreen);
            menuScene = MenuScene.ModeSelect;
        }

        /// <summary>
        /// 通知画面（セーブファイル作成・保存なし）を追加
        /// </summary>
        private void AddNoticeScreen(BaseScreen noticeScreen) {
            ScreenManager.AddScreen(noticeScreen);
            // The title left the screen faded out to black, so it is faded back in for the
            // notice.
            ScreenManager.StartFadeScreen(FadeScreenType.In, TransitionScreen.DefaultFadeTime);
            isFadeOut = false;
            menuScene = MenuScene.CreateFile;
        }

        /// <summary>
        /// 画面がスクリーンマネージャから外れたか
        /// </summary>
        /// <param name="screen">調べる画面</param>
        /// <returns>外れていればtrue</returns>
        private bool IsRemoved(BaseScreen screen) {
            foreach (BaseScreen managedScreen in ScreenManager.GetScreens()) {
                if (managedScreen == screen) {
                    return false;
                }
            }
            return true;
        }
    }
}
