/*
 * Runs a free-play match by handing each frame to a FreePlayGameSystem. LoadContent builds the
 * system on a private content manager, initializes it and loads its content. It then fills slot 0
 * with the signed-in player at the profile's rank and every other slot up to GameRule.PlayerNumber
 * with a bot at a random rank, and finally sets the gamer's presence. Update, UpdateInput and Draw
 * forward to the system, and UnloadContent releases the content manager and drops the system.
 */
namespace WELBEDOR.GameScreen
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.GamerServices;
    using WELBEDOR.GameBase;
    using WELBEDOR.GameUtility;
    using System;

    /// <summary>
    /// フリープレイのメイン画面
    /// </summary>
    class FreePlayMainScreen : BaseScreen
    {
        /// <summary>
        /// 表示コンテンツ
        /// </summary>
        ContentManager content;

        /// <summary>
        /// フリープレイ用のゲームシステムクラス
        /// </summary>
        FreePlayGameSystem freePlayGameSystem;

        public FreePlayMainScreen()
        {
        }

        public override void LoadContent()
        {
            // コンテンツの生成
            content = new ContentManager(ScreenManager.Game.Services, "Content");

            // Initialize and LoadContent run before any player model is loaded, so the system is
            // ready when LoadPlayerModel is called.
            freePlayGameSystem = new FreePlayGameSystem(content);
            freePlayGameSystem.Initialize(ScreenManager);
            freePlayGameSystem.LoadContent(ScreenManager);

            // プレイヤーのロード。プロフィールのランクを使用する
            freePlayGameSystem.LoadPlayerModel(0, content, Profile.Rank, Profile.IsLoserDog);

            // ボットのロード。ランクはランダムに決める
            Random rand = new Random();
            for (int i = 1; i < GameRule.PlayerNumber; ++i)
            {
                // Next(9) returns a value from 0 to 8, which is cast straight to GameRule.Rank.
                int rankRand = rand.Next(9);
                freePlayGameSystem.LoadPlayerModel(i, content, (GameRule.Rank)rankRand, false);
            }

            // 現在プレイ中に変更
            SignedInGamer gamer = Gamer.SignedInGamers[GameInput.GamePlayerIndex];
            gamer.Presence.PresenceMode = GamerPresenceMode.PracticeMode;
        }

        public override void UnloadContent()
        {
            if (content != null)
            {
                content.Unload();
                content.Dispose();
                content = null;
            }

            if (freePlayGameSystem != null)
            {
                freePlayGameSystem.UnloadContent();
                freePlayGameSystem = null;
            }

        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            freePlayGameSystem.Update(gameTime, ScreenManager);
        }

        public override void UpdateInput(GameTime gameTime)
        {
            // This guard makes input a no-op once UnloadContent has set the system to null.
            if (freePlayGameSystem != null)
            {
                freePlayGameSystem.UpdateInput();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            freePlayGameSystem.Draw(ScreenManager, gameTime);
        }
    }
}
