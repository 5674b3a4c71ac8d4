namespace WELBEDOR.GameScreen
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.GamerServices;
    using WELBEDOR.GameBase;
    using WELBEDOR.GameUtility;

    /// <summary>
    /// チュートリアルのメイン画面
    /// </summary>
    class TutorialMainScreen : BaseScreen
    {
        /// <summary>
        /// 表示コンテンツ
        /// </summary>
        ContentManager content;

        /// <summary>
        /// チュートリアル用のゲームシステムクラス
        /// </summary>
        TutorialGameSystem tutorialGameSystem;

        public TutorialMainScreen()
        {
        }

        public override void LoadContent()
        {
            // コンテンツの生成
            content = new ContentManager(ScreenManager.Game.Services, "Content");

            // The constructor seats two players; Initialize and LoadContent must run before the
            // player models are loaded.
            tutorialGameSystem = new TutorialGameSystem(content);
            tutorialGameSystem.Initialize(ScreenManager);
            tutorialGameSystem.LoadContent(ScreenManager);

            // プレイヤーのロード。プロフィールのランクを使用する
            tutorialGameSystem.LoadPlayerModel(0, content, Profile.Rank, Profile.IsLoserDog);

            // 練習相手のCPUはプレイヤーと同じランクの手にする
            tutorialGameSystem.LoadPlayerModel(1, content, Profile.Rank, false);

            // 現在チュートリアル中に変更
            Gamer.SignedInGamers[GameInput.GamePlayerIndex].Presence.PresenceMode = GamerPresenceMode.TutorialMode;
        }

        public override void UnloadContent()
        {
            if (content != null)
            {
                content.Unload();
                content.Dispose();
                content = null;
            }

            // Set to null so UpdateInput, which the screen manager still calls in the frame this
            // screen leaves, skips the unloaded system.
            if (tutorialGameSystem != null)
            {
                tutorialGameSystem.UnloadContent();
                tutorialGameSystem = null;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            tutorialGameSystem.Update(gameTime, ScreenManager);
        }

        public override void UpdateInput(GameTime gameTime)
        {
            if (tutorialGameSystem != null)
            {
                tutorialGameSystem.UpdateInput();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            tutorialGameSystem.Draw(ScreenManager, gameTime);
        }
    }
}
