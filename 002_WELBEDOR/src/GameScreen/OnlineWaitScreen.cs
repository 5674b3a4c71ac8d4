/*
 * Runs the online waiting screen: a host first picks a two- or four-player room and an optional
 * number of private slots, then creates a network session, while a joining player starts directly
 * in the lobby. Update and UpdateInput dispatch on sceneType; the input handlers only raise flags
 * such as isDecision, isCancel and isCreateSession, and the per-frame update methods consume and
 * clear them, often only after the screen fade has finished. SetData fills the local gamer's
 * PlayerInfo tag from the profile and hooks the session events; each join triggers a broadcast of
 * that info, and UpdateRobbyScene reads incoming packets into the sender's tag. Game start, cancel
 * or a lost session each fade out and then move to another screen.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using WELBEDOR.GameManager;
using WELBEDOR.GameBase;
using WELBEDOR.GameUtility;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace WELBEDOR.GameScreen
{
	/// <summary>
	/// 待機画面のクラス
	/// オンライン状態のロビールームとセッション現在いるプレーヤーの設定
	/// </summary>
	class OnlineWaitScreen : BaseScreen
	{
		#region Field

		//進行状況のシーン変数. ルームを作る場合と作ったルームに入ったプレーヤー用のシーンの2つ
		enum SceneType
		{
			CreateRoom, //ルーム作成
			/// <summary>
			/// Entered at construction by a joining player, or by the host right after
			/// CreateSession succeeds.
			/// </summary>
			SessionRobby, //プレーヤーが作られたセッションに入ったらこっちのが表示される
		}

		//ルームを作る場合のシーン変数
		private enum CreateRoomType
		{
			MaxPlayer,    //何人用のゲームにするのか? 2人or4人
			PrivateSlot,  //プライベートスロットをどうするのか?
			/// <summary>
			/// Has no update, input or draw branch of its own, so while it is current nothing
			/// happens for the room selection.
			/// </summary>
			SelectRoom,
		}

		//何人用部屋を作るのかの変数
		private enum RoomMode
		{ 
			/// <summary>
			/// The values double as indices: One is 0 and Four is 1, matching the order of
			/// roomModeDrawPosition and roomModePosition.
			/// </summary>
			One, 
			Four,
		}

		//プライベートスロットメッセージのフェードフラグ
		private enum PrivateSlotMessageState
		{
			FadeIn,
			Idle,
			FadeOut,
		}

		// Constants

		private const int maxAlpha = 255;

		// Resources
		private ContentManager content;  //ContentManagerコンテンツマネージャ
		private NumberSelector numberSelector; //NumberSelector数字セレクタ
		private Layout layout;
		private SpriteFont sessionSpriteFont;

		//進行状況を示すシーン変数をPrivateで登録
		private SceneType sceneType;

		//ルーム作成の進行状況を示す変数
		private CreateRoomType createRoomScene;

		//何人用ルーム作成を行っているかを示す変数
		private RoomMode roomMode;

		// Drawing 画像のリソース登録
		private Texture2D sessionTitleImage;
		private Texture2D sessionRoomSelectTwoImage;
		private Texture2D sessionRoomSelectFourImage;
		private Texture2D sessionCreateMessageImage;
		private Texture2D sessionFrameImage;
		private Texture2D sessionArrowImage;

		//プライベートスロットメッセージ画像
		private Texture2D privateSlotMessageImage;

		//シーン矩形
		readonly Rectangle sessionTitleSrcRect = new Rectangle(0, 128, 256, 64);  //タイトルのRectangle

		readonly Rectangle createRoomTitleRect = new Rectangle(0, 0, 1024, 64); //ルーム作成タイトルのRectangle

		readonly Rectangle roomSrcRect = new Rectangle(0, 0, 512, 256);  //Roomの矩形

		// Drawing Position
		private Vector2 sessionTitlePos; //セッションタイトルポジション

		readonly Vector2 createRoomTitlePosition = new Vector2(640.0f, 200.0f); //セッションルーム作成タイトルポジション

		//各ルームの描画場所を入れる変数
		private Vector2[] roomModePosition;
		/// <summary>
		/// Resting positions of the two room images. roomModePosition holds the animated copies,
		/// and these values are the targets the animations clamp back to.
		/// </summary>
		readonly Vector2[] roomModeDrawPosition = new Vector2[2] 
		{
			new Vector2(108, 300),new Vector2(620, 300),
		};

		//決定した場合の移動幅
		readonly Vector2 roomModeDecisionMovePosition = new Vector2(0.0f, 80.0f);

		//決定後の移動時間
		readonly TimeSpan roomModeDecisionMoveTime = new TimeSpan(0, 0, 0, 0, 300);

		//プライベートスロットメッセージのフェード時間
		readonly TimeSpan privateSlotMessageFadeTime = new TimeSpan(0, 0, 0, 0, 250);
		private Vector2 privateSlotMessagePos;

		//プライベートメッセージの状態と透明度
		int privateSlotMessageAlpha;
		/// <summary>
		/// Drives FadeAniamtionToPrivateSlot; Idle means the alpha is held at whatever value the
		/// last fade ended on.
		/// </summary>
		PrivateSlotMessageState privateSloatMsgState;

		readonly Vector2 createRoomTitleOrigin = new Vector2(512, 32);

		/// <summary>
		/// Top-left corners of the player frames in a four-player lobby, 148 pixels apart, indexed
		/// by the gamer's position in AllGamers.
		/// </summary>
		readonly Vector2[] sessionFourPosition = new Vector2[4]
		{
			new Vector2(384.0f, 80.0f),
			new Vector2(384.0f, 228.0f),
			new Vector2(384.0f, 376.0f),
			new Vector2(384.0f, 524.0f),
		};

		/// <summary>
		/// Frame corners for a two-player lobby, used instead of sessionFourPosition when
		/// GameRule.PlayerMax is 2.
		/// </summary>
		readonly Vector2[] sessionTwoPosition = new Vector2[2]
		{
			new Vector2(384.0f, 238.0f),
			new Vector2(384.0f, 376.0f),
		};

		//プロフィール表示のクラス
		SessionProfileBox profileBox;

		//矢印の表示場所
		private Vector2 sessionArrowPos;

		// Resources
		bool isDecision;   //セッションタイトルから部屋を作る場合、またはキャンセルした場合の部屋の選択表示へ行く条件
		/// <summary>
		/// Set by the cancel input. The update methods act on it only once the fade started with it
		/// has finished, and then clear it or change screens.
		/// </summary>
		bool isCancel;     //キャンセルした場合、false
		/// <summary>
		/// True while the selected room image is sliding up toward the private-slot step or back
		/// down. Input is ignored until it clears.
		/// </summary>
		bool isSelectRoomAnimation;
		/// <summary>
		/// Raised together with isDecision when a room is confirmed. UpdateCreateRoomScene clears
		/// it just before CreateSession, so the session is created once.
		/// </summary>
		bool isCreateSession;
		/// <summary>
		/// Makes the lobby start its end-of-session fade-out only once after NetworkHelper stops
		/// reporting a session.
		/// </summary>
		bool isSessionEnd;  //セッションが終了した場合
		bool isStart;       //ゲームを開始した場合

		//ボタンアイコンを表示する用にボタンアイコンクラスをインスタンス化
		ButtonIconSprite buttonIcon;

		/// <summary>
		/// Search properties passed to NetworkHelper.CreateSession. Only the first three entries
		/// are ever assigned; the rest stay 0.
		/// </summary>
		int[] searchProperties;
		private PacketWriter packetWriter;
		private PacketReader packetReader;
		/// <summary>
		/// Filled by NetworkHelper.UpdateReceiveData with the gamer whose packet was read this
		/// frame, or null.
		/// </summary>
		private NetworkGamer gamer;

		/// <summary>
		/// Ensures the local gamer is marked ready only once, on the first lobby frame after the
		/// fade.
		/// </summary>
		bool playerIsReady;

		//プライベートスロットの数
		private int privateSlot;

		//2人か4人かの最大値を入れる場所
		private int entryPlayer;

		//RoomModeの数. ONLINEで部屋は2つある
		private int RoomModeCount = 2;

		#endregion Field

		#region Constructor

		/// <summary>
		/// コンストラクタ
		/// 初期化と各Setの処理
		/// </summary>
		public OnlineWaitScreen()
		{
			// The host must first choose a room, while a non-host is already in a session and goes
			// straight to the lobby.
			if (GameRule.IsHost)
			{
				sceneType = SceneType.CreateRoom;
			}
			else
			{
				sceneType = SceneType.SessionRobby;
			}
			roomMode = RoomMode.One;

			privateSlot = 0;
		}

		#endregion Constructor

		#region Methods

		/// <summary>
		/// リソースの読み込みメソッドオーバーライド
		/// 画像・テクスチャの読み込みなど
		/// </summary>
		public override void LoadContent()
		{
			// The screen owns its own ContentManager, so UnloadContent can release everything
			// loaded through it at once; the title image comes from the game's shared content
			// instead and is not released here.
			content = new ContentManager(ScreenManager.Game.Services, "Content");
			layout = new Layout(ScreenManager.Game.GraphicsDevice.Viewport);

			sessionSpriteFont = content.Load<SpriteFont>(@"GameFont\GamerTagFont");

			// Fades in over 250 ms. The create-room update logic is skipped while
			// ScreenManager.IsFading is true.
			ScreenManager.StartFadeScreen(FadeScreenType.In, 250);

			//画像ロード
			sessionTitleImage = ScreenManager.Game.Content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\Mode_Title",ScreenManager.Game.Content));

			// Each asset name goes through LocalizeManager first, so the localized variant is the
			// one loaded.
			sessionCreateMessageImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\SessionCreateMessageImage",content));
			sessionRoomSelectTwoImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\SessionRoomSelectTwoImage",content));
			sessionRoomSelectFourImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\SessionRoomSelectFourImage",content));
			sessionFrameImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\SessionFrameImage",content));
			sessionArrowImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\Player_pointer",content));
			privateSlotMessageImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\PrivateSlotMessage",content));
			// Eight entries are allocated here; CreateSession fills indices 0 to 2 before the
			// session is created.
			searchProperties = new int[8];
			packetWriter = new PacketWriter();
			packetReader = new PacketReader();
			buttonIcon = new ButtonIconSprite();
			buttonIcon.LoadContent(ScreenManager);
			profileBox = new SessionProfileBox();
			profileBox.LoadContent(content);

			//時間変数にルーム作成をType指定で入れる
			createRoomScene = CreateRoomType.MaxPlayer;

			//数字セレクトを横に持っている場合用のロード
			numberSelector = new NumberSelector("Game2DTexture\\NumberSelectorImage", 128, 128);
			// The selector was constructed with a 128 by 128 cell size, which the positioning code
			// later halves to 64 to center it.
			numberSelector.LoadContent(this.ScreenManager, content);

			//プライベートスロットメッセージのフラグ状態に応じて透明の度合い
			privateSloatMsgState = PrivateSlotMessageState.Idle;
			privateSlotMessageAlpha = 0;

			// A non-host is already in a session at this point, so its PlayerInfo and event
			// handlers are set up now. The host does this inside CreateSession.
			if (GameRule.IsHost == false)
			{
				SetData();
			}
			// Must run after layout is created above, because it places the title through layout.
			DataInitialize();

			//部屋の数だけ回す
			roomModePosition = new Vector2[RoomModeCount];
			// Starts each animated room position at its resting position so the slide animations
			// have a baseline.
			for (int pos = 0; pos < RoomModeCount; pos++)
			{
				roomModePosition[pos] = roomModeDrawPosition[pos];
			}

			//プレゼンス（プレイヤーの状態）MODEを変えている.
			//40は対戦ゲーム中という意味
			//43は対戦募集中という意味
			Gamer.SignedInGamers[GameInput.GamePlayerIndex].Presence.PresenceMode = (GamerPresenceMode)43;
		}

		/// <summary>
		/// コンテンツのアンロードメソッドオーバーライド
		/// </summary>
		public override void UnloadContent()
		{
			// Each resource is disposed and nulled, so a second call skips what was already
			// released.
			if (content != null)
			{
				content.Unload();
				content.Dispose();
				content = null;
			}

			if (profileBox != null)
			{
				profileBox.Dispose();
				profileBox = null;
			}

			if (numberSelector != null)
			{
				numberSelector.Dispose();
				numberSelector = null;
			}
		}

		/// <summary>
		/// ゲーマーがセッションに加わった際に呼ばれるメソッド
		/// </summary>
		private void GamerJoinedEventHandler(object sender, GamerJoinedEventArgs e)
		{
			// Remote gamers get an empty PlayerInfo for incoming packets to be read into. The
			// local gamer's tag is created in SetData and left alone here.
			if (e.Gamer.IsLocal == false)
			{
				e.Gamer.Tag = new PlayerInfo();
			}

			//ゲーマーが現在1人以上いる場合、自分の情報を他プレーヤーに送信している

			if (NetworkHelper.NetworkSession.AllGamers.Count > 1)
			{
				(NetworkHelper.NetworkSession.LocalGamers[0].Tag as PlayerInfo).PacketWriteProperty(packetWriter);
				// With two or more gamers in the session, the local PlayerInfo is sent reliably to
				// everyone, so a newcomer learns about players who were already present.
				NetworkHelper.SendData(packetWriter, SendDataOptions.Reliable);
			}
		}

		/// <summary>
		/// セッション終了した際に破棄するメソッド
		/// </summary>
		public void SessionEndEventHandler(object sender, NetworkSessionEndedEventArgs e)
		{
			//強制終了用メソッド
			NetworkHelper.DisposeSession();
		}

		/// <summary>
		/// ゲームが始まった際にフェードアウトして、isStartをtrueにしている
		/// </summary>
		public void GameStartEventHandler(object sender, GameStartedEventArgs e)
		{
			// The actual screen change waits in UpdateRobbyScene until this 250 ms fade-out has
			// finished and isStart is set.
			ScreenManager.StartFadeScreen(FadeScreenType.Out, 250);
			GameSound.PlaySe(GameSound.Se.Decision);

			//ゲームが始まった場合にisStartをtrueに変更
			isStart = true;
		}

		/// <summary>
		/// ルーム作成時、セッションTitleの座標定め等の初期化処理
		/// memo: offset入ってない状態での初期座標設定はここでやる
		/// </summary>
		private void DataInitialize()
		{
			// Title Position
			sessionTitlePos = layout.Place(
				new Vector2(sessionTitleSrcRect.Width, sessionTitleSrcRect.Height), 0.1f, 0.1f, Alignment.TopLeft);

			// layout.Place puts the title at 10% of the viewport from the top-left. The title is
			// then pulled left by a quarter of its 256 width (64 px) and up by half of its 64
			// height (32 px).
			sessionTitlePos.X -= sessionTitleSrcRect.Width * 0.25f;
			sessionTitlePos.Y -= sessionTitleSrcRect.Height * 0.5f;
		}

		/// <summary>
		/// 外のクラスで作ったデータを転送し、名前・トータル・ウィン・ランク・持っているモーションタイプ.etc.を読み込み、プレーヤーに送るTag情報処理
		/// </summary>
		void SetData()
		{
			// A fresh PlayerInfo replaces any existing tag before the profile values are copied
			// in, and GamerJoinedEventHandler broadcasts it.
			NetworkHelper.NetworkSession.LocalGamers[0].Tag = new PlayerInfo();

			PlayerInfo data = NetworkHelper.NetworkSession.LocalGamers[0].Tag as PlayerInfo;

			data.Rank = Profile.Rank;
			data.TotalRecord = (int)Profile.TotalGameCount;
			data.WinRecord = (int)Profile.TotalWinCount;
			data.HandMotionType = Profile.HandMotionType;
			data.HandSizeType = Profile.HandSizeType;
			data.ShakeMotionType = Profile.ShakeMotionType;
			data.IsLoserDog = Profile.IsLoserDog;
			data.VoiceType = Profile.VoiceType;
			GamerProfile profile = Gamer.SignedInGamers[GameInput.GamePlayerIndex].GetProfile();
			// Region comes from the signed-in gamer's profile, and the three-letter ISO region
			// name is what the lobby shows as the country.
			data.Country = profile.Region.ThreeLetterISORegionName;

			//ゲームのステータスに人が加わった時、人数が離れて抜けた時、ゲームが始まった時のハンドラのEvent Centerネットワークセッションのメンバーイベント
			NetworkHelper.NetworkSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(GamerJoinedEventHandler);
			// SessionEnded disposes the session through NetworkHelper. UpdateRobbyScene then sees
			// that no session exists and fades back to the session screen.
			NetworkHelper.NetworkSession.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(SessionEndEventHandler);
			NetworkHelper.NetworkSession.GameStarted += new EventHandler<GameStartedEventArgs>(GameStartEventHandler);

			// 参加前に加わっていたゲーマーにも同じ処理をする
			foreach (NetworkGamer joined in NetworkHelper.NetworkSession.AllGamers)
			{
				// Gamers already in the session raised no GamerJoined event for this screen, so
				// the handler is replayed for each of them. Every replay also rebroadcasts the
				// local info once more than one gamer is present.
				GamerJoinedEventHandler(this, new GamerJoinedEventArgs(joined));
			}

		}

		//指定したセッションの最大人数・privateSlot・プロパティー検索を選び、セッション作成を呼び出す
		void CreateSession(int maxSessionPlayer, int privateSlot)
		{
			// Callers pass only 2 or 4 here, since GameRule.PlayerMax is set from roomMode just
			// before. Any other value would leave searchProperties[0] unchanged.
			int searchNumber = maxSessionPlayer;

			//検索用プロパティーを入れているint型. [0]=2人の部屋か4人の部屋. [1]=ランク帯, [2]=Loser犬かNot loser犬かの確認
			switch (searchNumber)
			{
				case 2:
					searchProperties[0] = 2;
					GameRule.PlayerMax = 2;
					break;
				case 4:
					searchProperties[0] = 4;
					GameRule.PlayerMax = 4;
					break;
			}
			// Index 1 carries the host's rank and index 2 carries the loser-dog flag as 1 or 0, so
			// a four-player room of a rank-3 loser-dog host searches as {4, 3, 1, 0, ...}.
			searchProperties[1] = (int)Profile.Rank;

			if (Profile.IsLoserDog == true)
			{
				searchProperties[2] = 1;
			}
			else
			{
				searchProperties[2] = 0;
			}

			// Creates a player-match session with one local gamer, the chosen maximum and private
			// slot count, and the search properties.
			NetworkHelper.CreateSession(
				NetworkHelper.GameSessionType.PlayerMatch, 1, maxSessionPlayer, privateSlot, searchProperties);
			// Host migration is enabled so the session can continue with a new host if the creator
			// drops.
			NetworkHelper.NetworkSession.AllowHostMigration = true;

			//ゲーマーにデータ入れる
			SetData();
		}

		private void LeaveSession()
		{
			NetworkHelper.DisposeSession();
		}

		private void ChangeScene(SceneType scene)
		{
			sceneType = scene;
		}

		//非同期コールバックのメソッド
		private void AsyncCallback(IAsyncResult ar)
		{
			NetworkGamer gamer = (NetworkGamer)ar.AsyncState;
		}

		//非同期ゲーマーのプロフィールのメソッド
		private void BeginGetGamerProfile(Gamer gamer)
		{
			gamer.BeginGetProfile(new AsyncCallback(AsyncCallback), gamer);
		}

		/// <summary>
		/// プライベートスロットメッセージのフェードアニメーション
		/// </summary>
		private void FadeAniamtionToPrivateSlot(GameTime gameTime)
		{
			if (privateSloatMsgState == PrivateSlotMessageState.FadeIn)
			{
				//まず、フェードインしていく. 除算は整数で行っている
				int value = maxAlpha / (int)privateSlotMessageFadeTime.TotalMilliseconds * (int)gameTime.ElapsedGameTime.TotalMilliseconds;
				privateSlotMessageAlpha += value;

				//フェードインでてきてMax値ならばIdleする
				if (privateSlotMessageAlpha >= maxAlpha)
				{
					// The clamp keeps the alpha within 0..255 before the byte cast in
					// DrawSelectPrivateSlot.
					privateSlotMessageAlpha = maxAlpha;
					privateSloatMsgState = PrivateSlotMessageState.Idle;
				}
			}
			else if (privateSloatMsgState == PrivateSlotMessageState.FadeOut)
			{
				// Same per-frame step as the fade-in, subtracted and clamped at 0.
				int value = maxAlpha / (int)privateSlotMessageFadeTime.TotalMilliseconds * (int)gameTime.ElapsedGameTime.TotalMilliseconds;
				privateSlotMessageAlpha -= value;

				//フェードアウトしていく. フェードアウトした結果透明Minならば、Idleを行う
				if (privateSlotMessageAlpha <= 0)
				{
					privateSlotMessageAlpha = 0;
					privateSloatMsgState = PrivateSlotMessageState.Idle;
				}
			}
		}

		/// <summary>
		/// フレーム毎の更新処理オーバーライド. とあるシーンの処理を呼んでいる
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			switch (sceneType)
			{
				case SceneType.CreateRoom:
					UpdateCreateRoomScene(gameTime);
					break;
				case SceneType.SessionRobby:
					UpdateRobbyScene(gameTime);
					break;
			}
			// The base update runs after the scene logic, on every frame and in both scenes.
			base.Update(gameTime);
		}

		/// <summary>
		/// ルームを作る場合のメインの処理. プライベートスロットの処理
		/// またはプレーヤー内でプレーヤーを選んだ場合のプレーヤーが作ったルームに入ってきたプレーヤーの処理
		/// </summary>
		private void UpdateCreateRoomScene(GameTime gameTime)
		{
			//プライベートメッセージのフェードアニメーション
			this.FadeAniamtionToPrivateSlot(gameTime);

			//数字セレクトのアップデート処理
			numberSelector.Update(gameTime);

			// Pending decisions and cancels are held while a fade runs and applied on the first
			// frame after it ends. This is how Decision waits out the 250 ms fade-out before the
			// session is created.
			if (!ScreenManager.IsFading)
			{
				switch (createRoomScene)
				{
					//ルームTypeがプレーヤー選びの場合
					case CreateRoomType.MaxPlayer:

						//Yボタンが押され、decisionがtrueの場合、ルーム参加処理を行う
						UpdateToSelectEntryPlayer(gameTime);
						// For a direct Decision the entry step only sets PlayerMax and clears
						// isDecision, because isCreateSession is also set and the creation block
						// below takes over.
						break;

					//ルームTypeがプライベートスロットの場合
					case CreateRoomType.PrivateSlot:

						//解放セレクト処理
						UpdateToSelectPrivateSlot(gameTime);
						// Reached after the Y-button path. Confirming here sets privateSlot from
						// the selector, and the creation block then uses it.
						break;
					case CreateRoomType.SelectRoom:
						break;
				}

				//部屋を作成する場合、フェードアウトを行って、作成特性をいじる
				if (isCreateSession == true)
				{
					// Fades back in, because a Decision from the first step faded the screen out.
					// The lobby is therefore revealed with a fade-in.
					ScreenManager.StartFadeScreen(FadeScreenType.In, 250);

					GameRule.PlayerMax = 2;
					if (RoomMode.Four == roomMode)
					{
						GameRule.PlayerMax = 4;
					}

					//一度だけ処理したい
					isCreateSession = false;

					// privateSlot is 0 unless a value was confirmed in the private-slot step;
					// cancelling that step resets it to 0.
					CreateSession(GameRule.PlayerMax, privateSlot);
							
					//スクリーンチェンジ
					ChangeScene(SceneType.SessionRobby);
				}
		 
			}
		}

		/// <summary>
		/// Yボタンprivateスロット解放選択
		///  何人用ルームを作るのかと何人用ルームに参加するのかの用途
		/// </summary>
		private void UpdateToSelectEntryPlayer(GameTime gameTime)
		{
			//Yボタンを押して、decisionがtrue の場合
			if (isDecision == true)
			{
				// Recomputed from roomMode each time, so toggling the room before confirming
				// always yields 2 or 4.
				GameRule.PlayerMax = 2;
				if (RoomMode.Four == roomMode)
				{
					GameRule.PlayerMax = 4;
				}

				//一度だけ処理したいのでここで戻す
				isDecision = false;


				//部屋作成フラグがfalseならば、部屋に参加する
				if (isCreateSession == false)
				{
					//プレーヤー数の判定. Oneだったら2を、Fourだったら4を入れてnumberSelectorの判定をいじっている
					if (roomMode == RoomMode.One)
					{
						// entryPlayer sets the room size and the selector's range below: 2 allows
						// at most 1 private slot and 4 at most 3.
						entryPlayer = 2;
					}
					else if (roomMode == RoomMode.Four)
					{
						entryPlayer = 4;
					}
					//Movingアニメーションの判定
					isSelectRoomAnimation = true;
				}
			}

			//Move アニメーショントリガー
			if (isSelectRoomAnimation == true)
			{
				//移動するPositionの移動値・移動するのにかかる時間　.それで移動させる速さを決める

				Vector2 add = roomModeDecisionMovePosition / (float)roomModeDecisionMoveTime.TotalMilliseconds;
				// The room slides 80 px up in 300 ms: 80 / 300 is about 0.267 px per ms, so a 16
				// ms frame moves it about 4.3 px up (negated because the movement is upward).
				add *= ((float)gameTime.ElapsedGameTime.TotalMilliseconds) * -1.0f;

				roomModePosition[(int)roomMode] += add;

				// The slide stops once Y reaches the resting Y minus 80, for example 300 - 80 =
				// 220, and is clamped there so a long frame cannot overshoot.
				if (roomModePosition[(int)roomMode].Y <= roomModeDrawPosition[(int)roomMode].Y - roomModeDecisionMovePosition.Y)
				{
					roomModePosition[(int)roomMode].Y = roomModeDrawPosition[(int)roomMode].Y - roomModeDecisionMovePosition.Y;
					//演出処理完了
					isSelectRoomAnimation = false;

					// The private-slot step takes over on the next frame, and its own input
					// handler starts reading left, right, Decision and cancel.
					createRoomScene = CreateRoomType.PrivateSlot;

					//人数選択場所の設定
					//entryPlayerが2の場合
					if (entryPlayer == 2)
					{
						// Subtracting 64, half the 128-pixel selector size, centers the selector
						// horizontally under the chosen room image, 450 px down.
						numberSelector.Position = new Vector2(roomModeDrawPosition[0].X + sessionRoomSelectTwoImage.Width / 2.0f - 64.0f, 450.0f);
					}
					//nonEntryPlayerの場合
					else
					{
						numberSelector.Position = new Vector2(roomModeDrawPosition[1].X + sessionRoomSelectFourImage.Width / 2.0f - 64.0f, 450.0f);
					}

					//バックイメージの真ん中に行かないと周りこめになるから65を足す
					numberSelector.BackImagePosition = new Vector2(numberSelector.Position.X + 65.0f, numberSelector.Position.Y + 65.0f);

					//Backのskが半身がでているからなのか、領域率を下がっている位置に行ってしまうので、x座標を60.0f足している
					privateSlotMessagePos.X = (numberSelector.Position.X - privateSlotMessageImage.Width / 2.0f) + 60.0f;
					// The message sits 128 px under the selector, the selector's full cell height,
					// so the two do not overlap.
					privateSlotMessagePos.Y = numberSelector.Position.Y + 128.0f;


					//選べる最大値を入れている
					numberSelector.DataInitialize((entryPlayer - 1));

					//開始します！
					numberSelector.IsBegin = true;

					//フェードイン開始
					privateSloatMsgState = PrivateSlotMessageState.FadeIn;
				}
			}

			//Bボタンを押して、isCancel,ScreenManager.IsFading=false の場合
			if (ScreenManager.IsFading == false && isCancel == true)
			{
				// Reached only once the cancel fade-out has finished, because this method runs
				// only when not fading. Clearing the flag stops the transition from being queued
				// twice.
				isCancel = false;

				//オンラインセッション画面へ遷移
				TransitionScreen.SetNextScreens(ScreenManager, new BackGroundScreenA(),new FallingScreen(), new OnlineSessionScreen());

			}
		}

		/// <summary>
		/// プライベートスロット解放選択
		/// 解放するか、解放しないかを選びそれに応じて処理
		/// </summary>
		private void UpdateToSelectPrivateSlot(GameTime gameTime)
		{
			if (isDecision == true)
			{
				isDecision = false;
				// The selector's chosen number becomes the private slot count. The creation block
				// in UpdateCreateRoomScene runs in the same frame, because the input also set
				// isCreateSession.
				privateSlot = numberSelector.GetDecisionNumber();
			}

			//キャンセルした場合、選択を止めて部屋を元の位置に戻している
			if (isCancel == true)
			{
				isCancel = false;

				//選択表示をなしに
				numberSelector.IsStop = true;
				// Cancelling reverses the step: the selector stops, the message fades out and the
				// room slides back down.
				privateSloatMsgState = PrivateSlotMessageState.FadeOut;
				isSelectRoomAnimation = true;
			}

			if (isSelectRoomAnimation == true)
			{
				Vector2 add = roomModeDecisionMovePosition / (float)roomModeDecisionMoveTime.TotalMilliseconds;
				// Same 80 px per 300 ms speed as the upward slide, but positive, so the room moves
				// back down.
				add *= ((float)gameTime.ElapsedGameTime.TotalMilliseconds);

				roomModePosition[(int)roomMode] += add;

				if (roomModePosition[(int)roomMode].Y >= roomModeDrawPosition[(int)roomMode].Y)
				{
					roomModePosition[(int)roomMode].Y = roomModeDrawPosition[(int)roomMode].Y;
					isSelectRoomAnimation = false;

					// On return to the first step the selection is cleared, so a later direct
					// Decision creates a room without private slots.
					privateSlot = 0;
					createRoomScene = CreateRoomType.MaxPlayer;
				}
			}
		}

		private void UpdateArrowPosition()
		{
			// The local gamer's index in AllGamers selects the frame slot. The arrow is placed
			// just left of that frame and centered on it vertically, and the method returns at the
			// first match.
			for (int i = 0; i < NetworkHelper.NetworkSession.AllGamers.Count; i++)
			{
				if (NetworkHelper.NetworkSession.AllGamers[i].Equals(NetworkHelper.NetworkSession.LocalGamers[0]))
				{
					Vector2 playesFramePos;
					if (GameRule.PlayerMax == 2)
					{
						playesFramePos = sessionTwoPosition[i];
					}
					else
					{
						playesFramePos = sessionFourPosition[i];
					}

					// Subtracting the arrow width makes its right edge touch the frame's left
					// edge, for example at X = 384 minus the arrow width.
					sessionArrowPos.X = playesFramePos.X - sessionArrowImage.Width;
					sessionArrowPos.Y = playesFramePos.Y + (sessionFrameImage.Height / 2.0f) - (sessionArrowImage.Height / 2.0f);
					return;
				}
			}
		}

		private void UpdateRobbyScene(GameTime gameTime)
		{
			// While a session exists, packets are read, the arrow is updated, and game start,
			// cancel and readiness are handled. Otherwise the screen fades out once and returns to
			// the session screen.
			if (NetworkHelper.IsExist)
			{
				//Update用ネットワークメソッド
				NetworkHelper.UpdateReceiveData(packetReader, out gamer);

				//矢印更新
				UpdateArrowPosition();

				//データを送ってきたゲーマーがいる場合
				if (gamer != null)
				{
					//indexにそのゲーマーのインデックスを入れている。
					int index = NetworkHelper.NetworkSession.AllGamers.IndexOf(gamer);

					// The tag set in GamerJoinedEventHandler is the PlayerInfo the packet is read
					// into, so the sender's lobby profile is updated in place.
					PlayerInfo data = gamer.Tag as PlayerInfo;

					//プレーヤーデータを読む
					if (data != null)
					{
						data.PacketReadProperty(packetReader);

					}
				}

				//ゲームスタートのフェードアウトが終了した場合、isStartがtrueの場合
				if (isStart == true)
				{
					//フェードアウト
					if (ScreenManager.IsFading == false)
					{
						//音を止めている
						GameSound.StopBgm(GameSound.Bgm.Menu);

						// The player count for the match is taken from the session just before
						// switching screens.
						GameRule.PlayerNumber = NetworkHelper.NetworkSession.AllGamers.Count;

						//メインのシーンへ移行
						TransitionScreen.SetNextScreens(ScreenManager, new OnlineMainScreen());
					}
				}
				else if (isCancel == true)
				{
					if (ScreenManager.IsFading == false)
					{
						// The session is left only after the cancel fade-out ends, so the lobby
						// keeps being drawn during the fade.
						LeaveSession();

						//オンラインセッション画面へ遷移
						TransitionScreen.SetNextScreens(ScreenManager, new BackGroundScreenA(), new FallingScreen(), new OnlineSessionScreen());
					}
				}

				//自分の情報送信
				if (ScreenManager.IsFading == false)
				{
					//知らない場合、receiveできない
					if (playerIsReady == false)
					{
						// Marking the local gamer ready lets the host's IsEveryoneReady check
						// pass, and that check gates the start input and the Start icon.
						playerIsReady = true;
						NetworkHelper.NetworkSession.LocalGamers[0].IsReady = true;
					}
				}
			}
			//ネットワークがない場合、セッションは終了
			else
			{
				if (isSessionEnd == false)
				{
					//一度だけセッションを終了する場合のフェードアウト
					isSessionEnd = true;
					// Started once; on later frames the code only waits for IsFading to drop.
					ScreenManager.StartFadeScreen(FadeScreenType.Out, 250);
				}

				//セッションが終了してフェードアウトが終了した場合、またはシーンをKillした場合
				if (ScreenManager.IsFading == false)
				{
					//オンラインセッション画面へ遷移
					TransitionScreen.SetNextScreens(ScreenManager, new BackGroundScreenA(), new FallingScreen(), new OnlineSessionScreen());
				}
			}
		}

		/// <summary>
		/// 入力のアップデートオーバーライド
		/// </summary>
		public override void UpdateInput(GameTime gameTime)
		{
			switch (sceneType)
			{
				case SceneType.CreateRoom:
					UpdateInputToCreateRoomScene();
					break;
				case SceneType.SessionRobby:
					UpdateInputToSessionRobbyScene();
					break;
			}
		}

		/// <summary>
		/// 入力処理 
		/// updateInput共通処理&RoomTypeに応じてルーム作成の処理を切り分けている
		/// </summary>
		private void UpdateInputToCreateRoomScene()
		{
			// Input is ignored while a decision or cancel is pending, during a fade, or while a
			// room is sliding, so each press is acted on at most once.
			if (isDecision == false && isCancel == false && ScreenManager.IsFading == false && isSelectRoomAnimation == false)
			{
				//時間変数の判定
				switch (createRoomScene)
				{
					case CreateRoomType.MaxPlayer:
						UpdateInputToSessionSelectPlayer();
						break;
					case CreateRoomType.PrivateSlot:
						UpdateInputToSelectPrivateSlot();
						break;
					case CreateRoomType.SelectRoom:
						break;
				}
			}
		}

		/// <summary>
		/// ルーム作成時、プレーヤー数を決める際の入力処理メソッド
		/// </summary>
		private void UpdateInputToSessionSelectPlayer()
		{
			// 左右で決める[現在どの部屋を選んでいるか]
			if (GameInput.IsJustRight() || GameInput.IsJustLeft())//(キーボード左右キー又はボタン左右移動)
			{
				// With two rooms, left and right both toggle between them.
				GameSound.PlaySe(GameSound.Se.Select);

				//一つ目のルームを選んでいた場合、4人用ルームにいく
				if (roomMode == RoomMode.One)
				{
					roomMode = RoomMode.Four;
				}
				//それ以外の場合は1つ目のルームに行く
				else
				{
					roomMode = RoomMode.One;
				}
			}
			//決定ボタンで進む
			else if (GameInput.IsJustDecision())
			{
				GameSound.PlaySe(GameSound.Se.Decision);

				//250ミリ秒で切り替わるようにしている
				ScreenManager.StartFadeScreen(FadeScreenType.Out, 250);

				isDecision = true;
				// A direct Decision sets both flags: the room is created right after the fade
				// without going through the private-slot step.
				isCreateSession = true;
			}
			//Yボタンならprivateスロット選択へ
			else if (GameInput.IsJustYDown())
			{
				GameSound.PlaySe(GameSound.Se.Decision);
				// Only isDecision is set, so the room slides up and the private-slot step opens
				// instead of a session being created.
				isDecision = true;
			}
			//Bボタンでキャンセル
			else if (GameInput.IsJustCancel())
			{
				GameSound.PlaySe(GameSound.Se.Cancel);

				//250ミリ秒で切り替わるようにしている
				ScreenManager.StartFadeScreen(FadeScreenType.Out, 250);

				isCancel = true;
			}
		}

		/// <summary>
		/// プライベートスロットの使用数を決めるための入力処理
		/// </summary>
		private void UpdateInputToSelectPrivateSlot()
		{
			// Input waits until the selector reports itself active.
			if (numberSelector.IsActive == true)
			{
				//右の場合
				if (GameInput.IsJustRight())
				{
					GameSound.PlaySe(GameSound.Se.Select);
					numberSelector.AddTargetNumber();
				}
				//左の場合
				else if (GameInput.IsJustLeft())
				{
					GameSound.PlaySe(GameSound.Se.Select);
					numberSelector.SubTargetNumber();
				}
				//決定の場合
				else if (GameInput.IsJustDecision())
				{
					GameSound.PlaySe(GameSound.Se.Decision);

					isDecision = true;
					isCreateSession = true;
				}
				//Bの場合
				else if (GameInput.IsJustCancel())
				{
					GameSound.PlaySe(GameSound.Se.Cancel);
					// No fade is started here; UpdateToSelectPrivateSlot handles the cancel on the
					// next frame by sliding the room back.
					isCancel = true;
				}
			}
		}

		/// <summary>
		/// プレーヤーが作ったルームに入ってきたプレーヤーの待機画面の共通処理
		/// </summary>
		private void UpdateInputToSessionRobbyScene()
		{
			// Lobby input is accepted only while the session exists, is in the Lobby state, no
			// cancel is pending and no fade runs.
			if (NetworkHelper.IsExist && isCancel == false && NetworkHelper.NetworkSession.SessionState == NetworkSessionState.Lobby && ScreenManager.IsFading == false)
			{
				//自分がホストでゲーム開始で始められる場合
				if (GameInput.IsJustDecision() && NetworkHelper.NetworkSession.IsHost == true && NetworkHelper.NetworkSession.IsEveryoneReady == true)
				{
					//プレーヤーが2人以上いる場合
					if (NetworkHelper.NetworkSession.AllGamers.Count > 1)
					{
						// StartGame raises GameStarted, whose handler fades out and sets isStart;
						// UpdateRobbyScene then moves to the match.
						NetworkHelper.NetworkSession.StartGame();
					}
				}
				else
				{
					//Bボタンでフェードアウト
					if (GameInput.IsJustCancel())
					{
						GameSound.PlaySe(GameSound.Se.Cancel);

						ScreenManager.StartFadeScreen(FadeScreenType.Out, 250);

						// Unmarking readiness before leaving keeps the host from starting a game
						// that includes this player during the fade.
						NetworkHelper.NetworkSession.LocalGamers[0].IsReady = false;

						isCancel = true;
					}
					//ホストがYボタンを押した場合
					else if (GameInput.IsJustYDown())
					{
						//現在のプレーヤー数が 最大プレーヤー数を超えない場合
						if (NetworkHelper.NetworkSession.IsHost == true && NetworkHelper.NetworkSession.MaxGamers > NetworkHelper.NetworkSession.AllGamers.Count)
						{
							// Invites are offered only to the host and only while the room has
							// free places.
							Guide.ShowGameInvite(GameInput.GamePlayerIndex, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// 画面の描画オーバーライド
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
			SpriteFont font = this.ScreenManager.DebugFont;

			// Immediate sort mode draws the sprites in call order, so the title drawn last ends up
			// on top of both scenes.
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

			//sceneTypeが部屋作成の場合、プレーヤーが作ったルームに入ってきたプレーヤーの画面
			switch (sceneType)
			{
				case SceneType.CreateRoom:
					DrawCreateRoomScene(spriteBatch, font);
					break;
				case SceneType.SessionRobby:
					DrawSessionRobbyScene(spriteBatch, font);
					break;
			}

			//どのシーンでもセッション画面はでているのでここ
			spriteBatch.Draw(sessionTitleImage, sessionTitlePos, sessionTitleSrcRect, Color.White);

			spriteBatch.End();
		}


		/// <summary>
		/// ルーム作成の共通描画処理
		/// </summary>
		private void DrawCreateRoomScene(SpriteBatch spriteBatch, SpriteFont font)
		{

			//プレーヤーを入れる描画処理
			DrawSelectSessionPlayer(spriteBatch, font);


			//ルーム作成の場合、ルームModeがプライベートスロットセッションの場合

			if (createRoomScene == CreateRoomType.PrivateSlot)
			{
				// The selector and message are drawn only during the private-slot step, on top of
				// the room images.
				DrawSelectPrivateSlot(spriteBatch, font);
			}
			
			if (createRoomScene == CreateRoomType.MaxPlayer)
			{
				// The icons are stacked from the bottom right by offset 0.1 per step; the first
				// step shows three icons and the private-slot step two.
				buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Decide, 0.3f, 0.0f, Alignment.BottomRight);
				buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Cancel, 0.2f, 0.0f, Alignment.BottomRight);
				buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.PrivateSlot, 0.1f, 0.0f, Alignment.BottomRight);
			}
			else if (createRoomScene == CreateRoomType.PrivateSlot)
			{
				buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Decide, 0.2f, 0.0f, Alignment.BottomRight);
				buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Cancel, 0.1f, 0.0f, Alignment.BottomRight);
			}

		}

		private void DrawSelectSessionPlayer(SpriteBatch spriteBatch, SpriteFont font)
		{
			//2人用か4人用の選択のタイトル部分
			spriteBatch.Draw(sessionCreateMessageImage, createRoomTitlePosition, createRoomTitleRect, Color.White, 0.0f, createRoomTitleOrigin, 1.0f, SpriteEffects.None, 0.0f);

			//2人用画像表示
			DrawRoom(spriteBatch, RoomMode.One, roomMode, sessionRoomSelectTwoImage);

			//4人用画像表示
			DrawRoom(spriteBatch, RoomMode.Four, roomMode, sessionRoomSelectFourImage);
		}

		private void DrawSelectPrivateSlot(SpriteBatch spriteBatch, SpriteFont font)
		{
			//数字セレクター
			numberSelector.Draw(spriteBatch);

			//プライベートスロットメッセージ
			Color drawColor = Color.White;
			// The fade alpha goes only into the alpha channel; the byte cast relies on
			// FadeAniamtionToPrivateSlot clamping it to 0..255.
			drawColor.A = (byte)privateSlotMessageAlpha;
			spriteBatch.Draw(privateSlotMessageImage, privateSlotMessagePos, drawColor);
		}

		/// <summary>
		/// プレーヤーが作ったルームに入ってきたプレーヤーの待機画面描画処理
		/// </summary>
		private void DrawSessionRobbyScene(SpriteBatch spriteBatch, SpriteFont font)
		{
			if (NetworkHelper.IsExist)
			{
				//Frameを
				int i;
				// Frames are drawn for every slot up to PlayerMax, so empty places stay visible as
				// empty frames.
				for (i = 0; i < GameRule.PlayerMax; i++)
				{
					if (GameRule.PlayerMax == 4)
					{
						spriteBatch.Draw(sessionFrameImage, sessionFourPosition[i], Color.White);
					}
					else if (GameRule.PlayerMax == 2)
					{
						spriteBatch.Draw(sessionFrameImage, sessionTwoPosition[i], Color.White);
					}
				}

				if (NetworkHelper.IsExist)
				{
					//Playerの情報を表示している
					for (i = 0; i < NetworkHelper.NetworkSession.AllGamers.Count; i++)
					{
						// Each gamer's profile is drawn in the slot matching its index in
						// AllGamers, the same index UpdateArrowPosition uses.
						PlayerInfo playerData = NetworkHelper.NetworkSession.AllGamers[i].Tag as PlayerInfo;
						NetworkGamer gamer = NetworkHelper.NetworkSession.AllGamers[i] as NetworkGamer;

						//ランクの表示場所を指定.  4人用セッションの場合
						if (GameRule.PlayerMax == 4)
						{
							//sessionFourPosition[i]に表示する
							profileBox.DrawProfile(spriteBatch, sessionFourPosition[i],
								gamer.Gamertag, playerData.Country, playerData.TotalRecord, playerData.WinRecord,
								(int)playerData.Rank, playerData.IsLoserDog);
						}
						//2人用セッションの場合
						else if (GameRule.PlayerMax == 2)
						{
							//sessionTwoPositon[i] に表示する
							profileBox.DrawProfile(spriteBatch, sessionTwoPosition[i],
								gamer.Gamertag, playerData.Country, playerData.TotalRecord, playerData.WinRecord,
								(int)playerData.Rank, playerData.IsLoserDog);
						}
					}
				}

				//矢印表示
				spriteBatch.Draw(sessionArrowImage, sessionArrowPos, Color.White);

				// iconSize is the icon's offset, which grows by 0.1 for each icon drawn. When the
				// Invite icon is absent, Remove and Start each move one step to the right.
				float iconSize = 0.1f;

				//セッションにいるゲーマーが最大人数未満かつ、ホストだった場合、Inviteを出す
				if (NetworkHelper.NetworkSession.AllGamers.Count < NetworkHelper.NetworkSession.MaxGamers && NetworkHelper.NetworkSession.IsHost == true)
				{
					buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Invite, iconSize, 0.0f, Alignment.BottomRight);
					iconSize += 0.1f;
				}

				//Removeはホストだろうがプレーヤーだろうが表示する
				buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.RemoveRoom, iconSize, 0.0f, Alignment.BottomRight);
				iconSize += 0.1f;

				//今みているプレーヤーがホストで２人以上プレーヤーがいる場合
				if (NetworkHelper.NetworkSession.LocalGamers[0].IsHost &&NetworkHelper.NetworkSession.AllGamers.Count >= 2&& NetworkHelper.NetworkSession.IsEveryoneReady)
				{
					//全員がisReadyだった場合、ホストがSTARTを表示する
					buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Start, iconSize, 0.0f, Alignment.BottomRight);
				}
			}
		}

		/// <summary>
		/// ルーム画像表示の共通処理
		/// </summary>
		private void DrawRoom(SpriteBatch spriteBatch, RoomMode mode, RoomMode selectMode, Texture2D texture)
		{
			// Each room texture holds two 256-pixel-high states stacked vertically. The selected
			// room uses the lower half, with source Y = 256.
			Rectangle tmpRect = roomSrcRect;

			if (mode == selectMode)
			{
				//(512/2)
				tmpRect.Y = roomSrcRect.Height;
			}
			// Drawn at the animated position, so the selected room slides with the enter and
			// cancel animations.
			spriteBatch.Draw(texture, roomModePosition[(int)mode], tmpRect, Color.White);
		}

		#endregion Method
	}
}
