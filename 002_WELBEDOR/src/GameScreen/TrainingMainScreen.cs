using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;
using Microsoft.Xna.Framework.GamerServices;

namespace WELBEDOR.GameScreen
{
	/// <summary>
	/// トレーニングを実行する
	/// ゲームメイン
	/// </summary>
	class TrainingMainScreen : BaseScreen
	{
        /// <summary>
        /// コンテンツ
        /// </summary>
        private ContentManager content;

        /// <summary>
        /// トレーニングシステム
        /// </summary>
        private TrainingGameSystem trainingGameSystem;

        /// <summary>
        /// コンストラクタ
        /// </summary>
		public TrainingMainScreen()
        {
        }

        /// <summary>
        /// コンテンツの読みこみ
        /// </summary>
        public override void LoadContent()
        {
            // グローバルコンテンツのロード
            this.content = new ContentManager( ScreenManager.Game.Services, "Content" );

            // Initialize runs before LoadContent, and both run before any player model is loaded.
            trainingGameSystem = new TrainingGameSystem(content);
            trainingGameSystem.Initialize(ScreenManager);
            trainingGameSystem.LoadContent(ScreenManager);

            // プレイヤーのモデルを読み込む
            trainingGameSystem.LoadPlayerModel( 0, content, Profile.Rank, Profile.IsLoserDog );
			// The opponent in slot 1 is one rank above the player in slot 0. Black stays Black, and
			// God, the last rank with hand textures, stays God.
			int rank = ( int ) Profile.Rank;
			if ( rank == ( int ) GameRule.Rank.Black )
			{
				rank = ( int ) GameRule.Rank.Black;
			}
			else if ( rank != ( int ) GameRule.Rank.God )
			{
				++rank;
			}
			// The opponent is never loaded with the loser variant.
			trainingGameSystem.LoadPlayerModel(1, content, ( GameRule.Rank ) rank, false);

            Gamer.SignedInGamers[GameInput.GamePlayerIndex].Presence.PresenceMode = GamerPresenceMode.ConfiguringSettings;
        }

        /// <summary>
        /// コンテンツのクリア
        /// </summary>
        public override void UnloadContent()
        {
            // グローバルコンテンツをアンロードして解放する
            if ( content != null )
            {
                // The content is unloaded before disposal. Setting it to null makes a repeated
                // call skip this block.
                content.Unload();
                content.Dispose();
                content = null;
            }

            if (trainingGameSystem != null)
            {
                trainingGameSystem.UnloadContent();
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update( GameTime gameTime )
        {
            // Base screen logic runs before the training system advances.
            base.Update( gameTime );

            trainingGameSystem.Update(gameTime, ScreenManager);
        }

        /// <summary>
        ///入力の更新 
        /// </summary>
        /// <param name="gameTime"></param>
        public override void UpdateInput( GameTime gameTime )
        {                        
            trainingGameSystem.UpdateInput();
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw( GameTime gameTime )
        {
            // 画面を黒でクリアする
            ScreenManager.GraphicsDevice.Clear( Color.Black );

            trainingGameSystem.Draw(gameTime);
        }
    }
}
