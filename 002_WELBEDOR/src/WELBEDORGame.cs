using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;
using WELBEDOR.GameScreen;
using WELBEDOR.DebugUtility;

namespace WELBEDOR
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class WELBEDORGame : Game
    {
        //スクリーンの幅
        const int ScreenWidth  = 1280;

        //スクリーンの高さ
        const int ScreenHeight = 720;

        GraphicsDeviceManager graphics;


        /// <summary>
        /// Constructor
        /// </summary>
        public WELBEDORGame()
        {
            // The device manager must be created in the constructor so the preferred settings
            // below are applied when the device is first built.
            graphics = new GraphicsDeviceManager(this);

            //プロファイルをXbox360に指定
            graphics.MinimumVertexShaderProfile = ShaderProfile.VS_3_0;
            graphics.MinimumPixelShaderProfile = ShaderProfile.PS_3_0;

            graphics.PreferredBackBufferWidth = ScreenWidth;
            graphics.PreferredBackBufferHeight = ScreenHeight;
            // Multisampling is only requested here; the actual sample count and quality are chosen
            // in PreparingDeviceSettingsEventHandler.
            graphics.PreferMultiSampling = true;

            // Must be attached before the device is created, otherwise the multisample choice is
            // never applied.
            graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(PreparingDeviceSettingsEventHandler);

            //60FPS
            this.IsFixedTimeStep = true;

            Content.RootDirectory = "Content";
        }

        //マルチサンプル
        void PreparingDeviceSettingsEventHandler(object sender, PreparingDeviceSettingsEventArgs e)
        {
            // Tries four samples, then two, against the current display format, and keeps the
            // first one the hardware supports. If neither is supported, the presentation
            // parameters are left untouched.
            GraphicsAdapter adapter = e.GraphicsDeviceInformation.Adapter;
            SurfaceFormat format = adapter.CurrentDisplayMode.Format;

            foreach (MultiSampleType type in new MultiSampleType[] { MultiSampleType.FourSamples, MultiSampleType.TwoSamples })
            {
                int quality = 0;
                if (adapter.CheckDeviceMultiSampleType(DeviceType.Hardware, format, false, type, out quality))
                {
                    // The check reports the number of quality levels, and valid quality indices
                    // run from zero to that count minus one, so a count of 4 gives quality 3.
                    e.GraphicsDeviceInformation.PresentationParameters.MultiSampleQuality = quality - 1;
                    e.GraphicsDeviceInformation.PresentationParameters.MultiSampleType = type;
                    // Returns at once so a supported four-sample setting is not overwritten by two
                    // samples.
                    return;
                }
            }
        }


        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Add our components.
            //ゲーマーサービス
            ComponentHelper.Add(this, new GamerServicesComponent(this), ComponentHelper.UpdateOrder.Game);
            //インプットヘルパー
            ComponentHelper.Add(this, new InputHelper(this), ComponentHelper.UpdateOrder.Game);
            //ネットワークヘルパー
            ComponentHelper.Add(this, new NetworkHelper(this), ComponentHelper.UpdateOrder.Game);
            //サウンドマネージャ
            ComponentHelper.Add(this, new SoundManager(this), ComponentHelper.UpdateOrder.Game);

            //ゲームスクリーン
            ComponentHelper.Add(this, new ScreenManager(this, new BackGroundScreenA(), new LogoScreen()), ComponentHelper.UpdateOrder.Game, ComponentHelper.DrawOrder.Game);

            //ゲームルールクラス
            GameRule.Initialize();

            //プロファイルクラス
            Profile.Initialize();

            // Add our services.
            //ストレージマネージャー
            Services.AddService(typeof(StorageManager), new StorageManager(this));

            //デバッグマネージャー
            ComponentHelper.Add(this, new DebugManager(this), ComponentHelper.UpdateOrder.Debug, ComponentHelper.DrawOrder.Debug);
            //セーフエリア表示（Tabキーまたは右スティック押し込みで切り替え）
            SafeAreaRenderer safeAreaRenderer = new SafeAreaRenderer(this);
            safeAreaRenderer.Visible = false;
            ComponentHelper.Add(this, safeAreaRenderer, ComponentHelper.UpdateOrder.DebugUI, ComponentHelper.DrawOrder.DebugUI);

            // Components added above are initialized by this call, so they must be registered
            // before it runs.
            base.Initialize();
        }


        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            //シャドウマップの作成
            ShadowMap.CreateShadowMap(GraphicsDevice);

            //モデル読み込み・手
            Content.Load<SkinningModel.SkinModel>("GameModel\\Hand\\l_hand");
            // These loads keep no result; they warm the shared content cache so later screens
            // loading the same asset names get the already loaded copy without a stall.
            Content.Load<SkinningModel.SkinModel>("GameModel\\Hand\\r_hand");
            Content.Load<Texture2D>("GameModel\\Hand\\hand_tx");
            Content.Load<Texture2D>("GameModel\\Hand\\hand_sp");

            //ポーズ画面画像
            Content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\PauseImage", Content));

            //タイトル画面背景
            Content.Load<Texture2D>("Game2DTexture\\bg_title");
            // Localized images go through LocalizeManager so the cached asset name matches the one
            // the screens will ask for.
            Content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\ABXYbutton", Content));
            Content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\Mode_Title", Content));

            Content.Load<Texture2D>("Game2DTexture\\BlackPixel");
            //ローディング画像
            Content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\LoadPopup", Content));
            //セーブ画像
            Content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\SaveMessage", Content));
        }


        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Unloads everything the shared content manager holds, including the preloaded assets
            // above.
            Content.Unload();
        }


        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }


        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
