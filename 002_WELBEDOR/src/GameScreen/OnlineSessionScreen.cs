/*
 * Runs the online lobby search screen: it searches for player-match sessions, lists up to six of
 * the found sessions at a time, and lets the player scroll, join one, create a room or go back.
 * The first Update starts a search, and Update adds elapsed milliseconds until 5000 is reached.
 * EndSearchSession then collects the results into foundSessions and UpdateSessionList copies the
 * visible window into sessionList. UpdateInput only sets flags, and Update acts on them on a later
 * frame: it polls the join result, shows popups and fades out. Once the fade ends, Update picks
 * the next screens. The visible window is shared state: selectSession is the highlighted row and
 * correctionSession is the index of the first found session shown.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;
	
namespace WELBEDOR.GameScreen
{
	/// <summary>
	/// オンライン：ゲームロビー検索スクリーン
	/// </summary>
	class OnlineSessionScreen : BaseScreen
	{
		#region Fields

		// Sprites
		ContentManager		content;

		/// <summary>
		/// Used only in Initialize, to place the title.
		/// </summary>
		Layout					layout;


		SpriteFont				sessionListFont;

		// ゲームロビーリスト
		struct SessionList
		{
			/// <summary>
			/// A null tag marks an empty row, and DrawSession skips rows whose tag is null.
			/// </summary>
			public String	gamerTag;
			/// <summary>
			/// Copied from Properties[1] of the found session and used as the row index into the
			/// rank icon sheet.
			/// </summary>
			public int		rank;
			/// <summary>
			/// Holds 2, 4 or 0, as mapped by GetSessionMaxPlayer.
			/// </summary>
			public int		maxPlayerSession;
			/// <summary>
			/// The session's GamerCount; DrawHandIcon draws one icon per gamer.
			/// </summary>
			public int		prePlayerSession;
			/// <summary>
			/// True when Properties[2] equals 1; the rank icon then uses the loserDog row instead
			/// of the rank.
			/// </summary>
			public bool		isLoserDog;
		}

		// 定数
		const float				upCursorRotate = 90.0f;									// 上方向カーソルの回転角度
		/// <summary>
		/// Given in degrees and converted with MathHelper.ToRadians when drawing.
		/// </summary>
		const float				downCursorRotate = -90.0f;								// 下方向カーソルの回転角度
		const float				handWidth = 90.0f;										// アイコンの表示間隔
		/// <summary>
		/// Compared against milliseconds accumulated from ElapsedGameTime in SearchSessionProcess.
		/// </summary>
		const float				maxSearchSessionDuration = 5000.0f;						// ゲームロビー検索時間（ミリ秒）
		const int				roomCapacityFour = 4;									// ゲームロビー満員人数
		const int				roomCapacityTwo = 2;									// ゲームロビー満員人数
		/// <summary>
		/// Row of the rank icon sheet drawn when isLoserDog is set, giving a source Y of 11 * 64 =
		/// 704.
		/// </summary>
		const int				loserDog = 11;											// 負け犬アイコンを表示する行数
		const int				sessionRankWidht = 32;									// ゲームロビー探索半径（幅）
		const int				sessionRankHeight = 32;									// ゲームロビー探索半径（高さ）
		/// <summary>
		/// Length of foundSessions, so scrolling can reach at most 32 sessions.
		/// </summary>
		const int				maxSearchSession = 32;									// ゲームロビー検索数
		/// <summary>
		/// Length of sessionList and the number of visible rows.
		/// </summary>
		const int				maxDrawSession = 6;										// ゲームロビー表示数
		const float				correctionListPosY = 5.0f;								// ゲームロビー表示位置微調整用
		/// <summary>
		/// Vertical step between rows; for example, row 2 is drawn at Y = 150 + 2 * 64 = 278.
		/// </summary>
		const float				spaceListPosY = 64.0f;
		const float				fontSize = 16.0f;

		// タイトル
		readonly Rectangle					sessionTitleSrcRect = new Rectangle(0, 64, 256, 64);
		Texture2D							sessionTitleImage;
		Vector2								sessionTitlePos;

		// ゲームロビー画像
		readonly Rectangle					rankIconSourceRect = new Rectangle(0, 0, 128, 64);
		readonly Rectangle					roomIconSourceRect = new Rectangle(0, 0, 256, 64);
		readonly Rectangle					cursorIconSourceRect = new Rectangle(0, 0, 32, 32);
		readonly Vector2					cursorOrigin = new Vector2(16.0f, 16.0f);

		/// <summary>
		/// Absolute position of the list header image.
		/// </summary>
		readonly Vector2					sessionIndexPos = new Vector2(120.0f, 100.0f);
		/// <summary>
		/// Position of row 0; every other row is offset from it by spaceListPosY.
		/// </summary>
		readonly Vector2					sessionListDrawPos = new Vector2(130.0f, 150.0f);

		/// <summary>
		/// Offsets of the rank, room and hand icons from each row's position; for row 0 the rank
		/// icon lands at (360, 130).
		/// </summary>
		readonly Vector2					rankPosition = new Vector2(230.0f, -20.0f);
		readonly Vector2					roomPosition = new Vector2(350.0f, -20.0f);
		readonly Vector2					handPosition = new Vector2(560.0f, -20.0f);

		readonly Vector2					linePosition = new Vector2(0.0f, 10.0f);

		/// <summary>
		/// Up and down arrows are centred on these points through cursorOrigin.
		/// </summary>
		readonly Vector2					upCursorPosition = new Vector2(640.0f, 100.0f);
		readonly Vector2					downCursorPosition = new Vector2(640.0f, 550.0f);
	
		Texture2D							sessionIndexImage;
		Texture2D							rankIconImage;
		Texture2D							roomIconImage;
		Texture2D							handIconImage;
		Texture2D							selectLineImage;

		// ゲームロビーの検索
		NetworkHelper.FoundSession[]			foundSessions = new NetworkHelper.FoundSession[maxSearchSession];
		// ゲームロビーのリスト
		SessionList[]							sessionList = new SessionList[maxDrawSession];
		// ゲームロビーが見つからないポップアップ
		SessionSearchPopup						sessionSearchPopup = new SessionSearchPopup();
		// ゲームロビーに入れないポップアップ
		SessionJoinFailPopup					sessionJoinFailPopup = new SessionJoinFailPopup();
		// ゲームロビーに接続中ポップアップ
		SessionJoinPopup						sessionJoinPopup = new SessionJoinPopup();

		// ゲームロビーが見つからない時の表示用
		Rectangle								noSessionsSourceRect;
		Vector2									noSessionsOrigin;
		readonly Vector2						noSessionsPosition = new Vector2(640.0f, 360.0f);

		// Texture
		Texture2D							noSessionsImage;

		// Flags
		bool								isDecision = false;
		/// <summary>
		/// Once isCancel or isCreate is set, UpdateInput stops accepting input, so only one exit
		/// path can be chosen.
		/// </summary>
		bool								isCancel = false;
		bool								isCreate = false;
		bool								isFirstSessionSearch = false;
		
		// セッション操作
		bool								isSearchSession = false;
		/// <summary>
		/// Set when a join succeeds; it triggers the fade-out that leads to the guest transition.
		/// </summary>
		bool								isJoinSession = false;
		/// <summary>
		/// True from BeginJoinSession until Update sees the Connected result and ends the join.
		/// </summary>
		bool								isBeginJoinSession = false;
		float								searchSessionDuration = 0.0f;

		// セッション選択
		int									selectSession = 0;
		/// <summary>
		/// Index in foundSessions of the first visible row; the highlighted session is
		/// correctionSession + selectSession.
		/// </summary>
		int									correctionSession = 0;

		// ボタンガイド用
		ButtonIconSprite					buttonIcon;

		// ゲームロビーに入れない時の表示用
		TimeSpan						joinFailCountTime;
		/// <summary>
		/// How long the join-fail popup stays before a new search starts.
		/// </summary>
		readonly TimeSpan				joinFailPopupTime = TimeSpan.FromSeconds(2);
		// セッション参加した時の画面の遷移用
		bool							isJoinFail = false;

		// カーソル
		Texture2D						cursorIcon;
		bool							isShowUpCursor = false;
		bool							isShowDownCursor = false;
		/// <summary>
		/// Flipped every cursorShowIntervalTime while an arrow is shown, making the arrows blink.
		/// </summary>
		bool							isDrawCursor;
		TimeSpan						cursorElapseTime;
		readonly TimeSpan				cursorShowIntervalTime = TimeSpan.FromMilliseconds(500);
		#endregion


		#region Constructor

		/// <summary>
		/// Reads the signed-in gamer at GameInput.GamePlayerIndex, so a gamer is assumed to be
		/// signed in on that index.
		/// </summary>
		public OnlineSessionScreen()
		{
			// プレゼンスをゲーム検索中に設定
			SignedInGamer signedInGamer = Gamer.SignedInGamers[GameInput.GamePlayerIndex];
			signedInGamer.Presence.PresenceMode = GamerPresenceMode.LookingForGames;
		}
		#endregion


		#region Methods

		/// <summary>
		/// 読み込み処理
		/// </summary>
		public override void LoadContent()
		{
			// コンテンツマネージャ作成
			content = new ContentManager(ScreenManager.Game.Services, "Content");

			// 座標管理クラス設定
			layout = new Layout(ScreenManager.Game.GraphicsDevice.Viewport);

			// フェードイン
			ScreenManager.StartFadeScreen(WELBEDOR.GameManager.FadeScreenType.In, 125);

			// ゲームロビーフォント
			sessionListFont = content.Load<SpriteFont>("GameFont\\GamerTagFont");

			// ゲームロビー画像の読み込み
			sessionIndexImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\session_index", content));
			// タイトル画像
			sessionTitleImage = ScreenManager.Game.Content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\Mode_Title", ScreenManager.Game.Content));
			// ランクアイコン
			rankIconImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\ProfileBoxRankName", content));
			// 部屋アイコン
			roomIconImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\SessionRoomIcon", content));
			// 人数アイコン
			handIconImage = content.Load<Texture2D>("Game2DTexture\\SessionHandIcon");
			// 選択ライン
			selectLineImage = content.Load<Texture2D>("Game2DTexture\\SessionSelectLine");
			
			// カーソル画像
			cursorIcon = content.Load<Texture2D>("Game2DTexture\\NumselCursor");
			
			// セッションが見つからない時の画像
			noSessionsImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\SessionSearchMissing", content));
				
			// ボタンガイド用
			buttonIcon = new ButtonIconSprite();
			// Initialize runs last because it reads noSessionsImage and layout, which are both set
			// above.
			buttonIcon.LoadContent(ScreenManager);

			// 初期化処理
			this.Initialize();
		}

		/// <summary>
		/// 開放処理
		/// </summary>
		public override void UnloadContent()
		{
			// コンテンツマネージャ破棄
			if (content != null)
			{
				// Unloads only assets loaded through this screen's own manager; the title image
				// comes from Game.Content and stays loaded.
				content.Unload();
				content.Dispose();
				content = null;
			}
		}

		/// <summary>
		/// セッション実験初期化処理
		/// </summary>
		private void Initialize()
		{
			// タイトル座標指定
			sessionTitlePos = layout.Place(new Vector2(sessionTitleSrcRect.Width, sessionTitleSrcRect.Height), 0.0f, 0.0f, Alignment.TopLeft);
			// Moves the title left by a quarter of its width (64) and up by half its height (32)
			// from the top-left placement.
			sessionTitlePos.X -= sessionTitleSrcRect.Width * 0.25f;
			sessionTitlePos.Y -= sessionTitleSrcRect.Height * 0.5f;

			// ゲームロビーが見つからない時の画像の領域と中心
			noSessionsSourceRect = new Rectangle(0, 0, noSessionsImage.Width, noSessionsImage.Height);
			// Centre origin, so the "no sessions" image is drawn centred on (640, 360).
			noSessionsOrigin = new Vector2(noSessionsImage.Width / 2.0f, noSessionsImage.Height / 2.0f);

			cursorElapseTime = TimeSpan.Zero;
			isShowUpCursor = false;
			isShowDownCursor = false;
		}

		/// <summary>
		/// セッション接続処理
		/// </summary>
		private void BeginJoinSession()
		{
			// Joins by absolute index; for example, with row 3 selected and the window scrolled by
			// 2, session 5 is joined.
			NetworkHelper.BeginJoinSession(selectSession + correctionSession);
		}

		/// <summary>
		/// セッション接続の終了処理
		/// </summary>
		/// <returns></returns>
		private bool EndJoinSession()
		{
			// Called only after Update sees JoinSessionResult become Connected; the result is then
			// checked again, and only Joinable counts as success.
			NetworkHelper.EndJoinSession();

			switch (NetworkHelper.JoinSessionResult)
			{
				case NetworkHelper.JoinResult.Joinable:		// セッション参加可
					return true;
						
				case NetworkHelper.JoinResult.NotJoinable:	// 満員
				case NetworkHelper.JoinResult.NotFound:		// 見つからない
				default:									// その他
					return false;
			}
		}

		/// <summary>
		/// セッション検索処理
		/// </summary>
		private void BeginSearchSession()
		{
			// Guard: a search already in progress is not restarted by the X button or by a join
			// failure.
			if (isSearchSession == false)
			{
				isSearchSession = true;
				selectSession = 0;
				searchSessionDuration = 0.0f;
				// メモリ初期化
				for (int i = 0; i < foundSessions.Length; i++)
				{
					// Clears stale results so that IsExist is false for every slot before the new
					// search fills it.
					foundSessions[i].ClearParameter();
				}

				for(int i=0; i<sessionList.Length; i++)
				{
					// Rows are cleared to empty strings here, and EndSearchSession sets them to
					// null.
					sessionList[i].gamerTag = string.Empty;
					sessionList[i].rank = 0;
					sessionList[i].maxPlayerSession = 0;
					sessionList[i].prePlayerSession = 0;
					sessionList[i].isLoserDog = false;
				}
				// 開始処理
                NetworkHelper.AsyncBeginSearchSession(NetworkHelper.GameSessionType.PlayerMatch, 1, null);
				// 検索中ポップアップ表示
				ScreenManager.AddScreen(sessionSearchPopup);
			}
		}

		/// <summary>
		/// セッション検索終了処理
		/// </summary>
		private void EndSearchSession()
		{
			if (isSearchSession == true)
			{
				// Fills foundSessions with the results; slots without a session stay cleared.
				NetworkHelper.AsyncEndSearchSession(foundSessions);
				
				selectSession = 0;
				correctionSession = 0;
				for (int i = 0; i < maxDrawSession; i++)
				{
					// Null tags leave a row undrawn; if row 0 stays null, DrawSession shows the
					// "no sessions" image.
					sessionList[i].gamerTag = null;
					sessionList[i].rank = 0;
					sessionList[i].maxPlayerSession = 0;
					sessionList[i].prePlayerSession = 0;
					sessionList[i].isLoserDog = false;
				}
				// Refills the rows from the top of the new results, because correctionSession was
				// just reset to 0.
				UpdateSessionList();
				isSearchSession = false;
				// 検索中ポップアップ解除
				ScreenManager.RemoveScreen(sessionSearchPopup);
			}
		}


		/// <summary>
		/// セッション検索中処理
		/// </summary>
		/// <param name="time"></param>
		private void SearchSessionProcess(TimeSpan time)
		{
			// セッション検索中
			if (isSearchSession == true)
			{
				// At 60 frames per second this adds about 16.7 ms per frame, so the search ends
				// after roughly 300 frames.
				searchSessionDuration += (float)time.TotalMilliseconds;
				// 指定時間経過
				if (searchSessionDuration >= maxSearchSessionDuration)
				{
					// 終了処理
					EndSearchSession();
					searchSessionDuration = 0.0f;
				}
			}
		}


		/// <summary>
		/// ゲームロビーリストの更新
		/// </summary>
		private void UpdateSessionList()
		{
			// Overwrites only rows whose found session exists, and the others keep their cleared
			// values. DownSelectList keeps correctionSession at 26 or less, so correctionSession +
			// i never goes past index 31.
			for (int i = 0; i < maxDrawSession; i++)
			{
				if (foundSessions[correctionSession + i].IsExist)
				{
					sessionList[i].gamerTag = foundSessions[correctionSession + i].GamerTag;
					// Property slots used: 0 is the room mode, 1 is the rank and 2 is the loser
					// flag.
					sessionList[i].rank = foundSessions[correctionSession + i].Properties[1];
					sessionList[i].maxPlayerSession = GetSessionMaxPlayer(foundSessions[correctionSession + i].Properties[0]);
					sessionList[i].prePlayerSession = foundSessions[correctionSession + i].GamerCount;
					if (foundSessions[correctionSession + i].Properties[2] == 1)
					{
						sessionList[i].isLoserDog = true;
					}
					else
					{
						sessionList[i].isLoserDog = false;
					}
				}
			}
		}

		/// <summary>
		/// Maps the room mode property to a capacity: 2 gives 2, 4 gives 4, and any other value
		/// gives 0.
		/// </summary>
		private int GetSessionMaxPlayer(int mode)
		{
			switch (mode)
			{
				case 2:
					return roomCapacityTwo;

				case 4:
					return roomCapacityFour;

				default:
					return 0;
			}
		}

		/// <summary>
		/// 上方向の選択
		/// </summary>
		private void UpSelectList()
		{
			// Moving up from row 0 scrolls the window up one session and keeps the cursor on row
			// 0; at the very top the cursor stays on row 0.
			selectSession--;
			if (selectSession < 0)
			{
				if (correctionSession == 0)
				{
					selectSession = 0;
				}
				else
				{
					correctionSession--;
					selectSession = 0;
				}
			}
		}

		/// <summary>
		/// 下方向の選択
		/// </summary>
		private void DownSelectList()
		{
			// Absolute index of the session below the cursor; for example, with the window
			// scrolled by 2 and row 5 selected, this is 8. It must exist before the cursor moves.
			int nextIndex = correctionSession + selectSession + 1;
			if (nextIndex >= foundSessions.Length)
				return;
			if(foundSessions[nextIndex].IsExist)
			{
				selectSession++;
				// Moving past the last visible row keeps the cursor on row 5 and scrolls the
				// window down by one.
				if (selectSession >= sessionList.Length)
				{
					selectSession = sessionList.Length - 1;
					correctionSession++;
				}
			}
			
		}

		private void ControlCursor(GameTime gameTime)
		{
			// The up arrow is shown whenever the window has been scrolled.
			if (correctionSession > 0)
			{
				isShowUpCursor = true;
			}
			else
			{
				isShowUpCursor = false;
			}

			// The down arrow is shown when sessions exist past the window; for example, an offset
			// of 0 with 6 visible rows and 8 found gives 6 < 8, so it is shown.
			if (correctionSession + maxDrawSession < NetworkHelper.FoundSessionNumber)
			{
				isShowDownCursor = true;
			}
			else
			{
				isShowDownCursor = false;
			}

			// Both arrows are hidden while searching or when nothing was found.
			if (isSearchSession || !foundSessions[0].IsExist)
			{
				isShowUpCursor = false;
				isShowDownCursor = false;
			}

			if (isShowUpCursor || isShowDownCursor)
			{
				// Blinks by toggling visibility each time 500 ms has built up.
				cursorElapseTime += gameTime.ElapsedGameTime;
				if (cursorElapseTime >= cursorShowIntervalTime)
				{
					cursorElapseTime = TimeSpan.Zero;
					isDrawCursor = !isDrawCursor;
				}
			}
			else
			{
				// With no arrows shown, the timer resets and visibility is set to true, so the
				// next arrow appears immediately.
				isDrawCursor = true;
				cursorElapseTime = TimeSpan.Zero;
			}
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		/// <param name="gameTime">ゲーム時間</param>
		public override void Update(GameTime gameTime)
		{
			// 初回開始
			if (isFirstSessionSearch == false)
			{
				// The first search starts on the first Update and only once; later searches come
				// from the X button or after a join failure.
				BeginSearchSession();
				isFirstSessionSearch = true;
			}

			// 検索終了
			if (isSearchSession == false)
			{
				// Runs every frame while idle, so the rows follow the scroll offset changed by
				// UpdateInput.
				UpdateSessionList();
			}
			// 検索中
			else
			{
				// Counts search time only while searching; the timeout ends the search through
				// EndSearchSession.
				SearchSessionProcess(gameTime.ElapsedGameTime);
			}

			//Cursor
			//------------------------------------------------------------------
			// カーソルの管理
			ControlCursor(gameTime);
			//------------------------------------------------------------------

			// 決定押した時
			if (isDecision)
			{
				// 次の更新で実行するため無効化
				isDecision = false;
				
				// The decision flag from UpdateInput is consumed here, and the join starts on this
				// frame.
				isBeginJoinSession = true;
				BeginJoinSession();
			}

			if (isBeginJoinSession)
			{
				// Polled every frame until NetworkHelper reports Connected, and only then is the
				// join ended and checked.
				if (NetworkHelper.JoinSessionResult == NetworkHelper.JoinResult.Connected)
				{
					isBeginJoinSession = false;
					if (EndJoinSession())
					{
						// PlayerMax is set only for room modes 2 and 4; any other value leaves it
						// unchanged.
						isJoinSession = true;
						// プレイヤー人数設定
						if (NetworkHelper.NetworkSession.SessionProperties[0] == 2)
						{
							GameRule.PlayerMax = 2;
						}
						else if (NetworkHelper.NetworkSession.SessionProperties[0] == 4)
						{
							GameRule.PlayerMax = 4;
						}
					}
					else
					{
						// ゲームロビーに入れない表示
						ScreenManager.RemoveScreen(sessionJoinPopup);
						// Replaces the connecting popup, added when the decision was made, with
						// the failure popup.
						ScreenManager.AddScreen(sessionJoinFailPopup);

						// 計算終了 時間初期化
						joinFailCountTime = TimeSpan.Zero;
						// Starts the two-second timer that removes the failure popup.
						isJoinFail = true;
					}
				}
			}

			//ゲームロビーに入れない表示
			if (isJoinFail)
			{
				// Once more than two seconds have passed, the popup is removed, the join result is
				// reset and a new search begins.
				joinFailCountTime += gameTime.ElapsedGameTime;
				if (joinFailCountTime > joinFailPopupTime)
				{
					// 参加できないゲームロビーの表示解除
					isJoinFail = false;
					ScreenManager.RemoveScreen(sessionJoinFailPopup);
					NetworkHelper.ResetJoinSessionResult();
					BeginSearchSession();
				}
			}

			// 画面フェードを完了した場合
			if (ScreenManager.IsFading == false)
			{
				// 現在、アクティブ状態
				if (ScreenState == State.Active)
				{
					// Runs only once any fade has ended. Each exit flag marks the screen
					// TransitionOn and starts a 250 fade-out, and the next time fading finishes
					// the branch below picks the next screens. Input is locked once any flag is
					// set, so only one flag applies.
					if (isJoinSession)
					{
						ScreenState = State.TransitionOn;
						ScreenManager.StartFadeScreen(WELBEDOR.GameManager.FadeScreenType.Out, 250);
					}
					else if (isCancel)
					{
						ScreenState = State.TransitionOn;
						ScreenManager.StartFadeScreen(WELBEDOR.GameManager.FadeScreenType.Out, 250);
					}
					else if (isCreate)
					{
						ScreenState = State.TransitionOn;
						ScreenManager.StartFadeScreen(WELBEDOR.GameManager.FadeScreenType.Out, 250);
					}
				}
				// 現在、終了状態
				else if (ScreenState == State.TransitionOn)
				{
					if (isJoinSession)
					{
						// ゲームロビーAにゲストとして参加
						NetworkHelper.ResetJoinSessionResult();
						GameRule.IsHost = false;
						// Joins as a guest, so the wait screen is entered with IsHost false.
						TransitionScreen.SetNextScreens(ScreenManager, new BackGroundScreenA(), new FallingScreen(),new OnlineWaitScreen());
					}
					else if (isCreate)
					{
						// ゲームロビーAにホストとして参加
						isCreate = false;
						GameRule.IsHost = true;
						TransitionScreen.SetNextScreens(ScreenManager, new BackGroundScreenA(), new FallingScreen(),new OnlineWaitScreen());
					}
					else if (isCancel)
					{
						// OnlineModeSelectScreenに画面を戻す
						TransitionScreen.SetNextScreens(ScreenManager, new BackGroundScreenB(), new FallingScreen());
						// The background screen is told to boot into mode select after it has been
						// queued.
						BackGroundScreenB.BootScreen = BackGroundScreenB.Screen.ModeSelect;
					}
				}
			}

			// Called after this screen's own state changes for the frame.
			base.Update(gameTime);
		}

		/// <summary>
		/// 入力更新処理
		/// </summary>
		/// <param name="gameTime">ゲーム時間</param>
		public override void UpdateInput(GameTime gameTime)
		{
			// 検索中・参加処理以外
			if (!isBeginJoinSession && !isJoinSession && !isSearchSession && !isCancel && !isCreate && !isDecision)
			{
				// 上
                if (GameInput.IsJustUp())
				{
					// This branch is reached only when no search, join or exit is pending; the
					// keys are checked in order and at most one acts per frame.
					UpSelectList();
					GameSound.PlaySe(GameSound.Se.Select);
				}
				// 下
                else if (GameInput.IsJustDown())
				{
					DownSelectList();
					GameSound.PlaySe(GameSound.Se.Select);
				}
				// セッション検索(X)
                else if (GameInput.IsJustXDown())
				{
					// Starts a new search; while it runs, DrawLobbyScene hides the list and the
					// popup is shown instead.
					BeginSearchSession();
				}
				// セッション作成(Y)
                else if (GameInput.IsJustYDown())
				{
					GameSound.PlaySe(GameSound.Se.Decision);
					// Leads to the host transition once the fade-out completes.
					isCreate = true;
				}
				// 決定
                else if (GameInput.IsJustDecision())
				{
					// Joining is allowed only when at least one session was found; the connecting
					// popup is added here and removed again if the join fails.
					if (foundSessions[0].IsExist)
					{
						GameSound.PlaySe(GameSound.Se.Decision);
						// 接続中ポップアップ表示
						ScreenManager.AddScreen(sessionJoinPopup);
						isDecision = true;
					}
				}
				// キャンセル
                else if (GameInput.IsJustCancel())
				{
					GameSound.PlaySe(GameSound.Se.Cancel);
					// Leads back to mode select once the fade-out completes.
					isCancel = true;
				}
			}
		}

		/// <summary>
		/// 描画処理
		/// </summary>
		/// <param name="gameTime">ゲーム時間</param>
		public override void Draw(GameTime gameTime)
		{
			SpriteBatch			spriteBatch = ScreenManager.SpriteBatch;
			SpriteFont			font = ScreenManager.DebugFont;

			// SaveState lets SpriteBatch restore the device state it changes when End is called.
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

			// タイトル
			spriteBatch.Draw(sessionTitleImage, sessionTitlePos, sessionTitleSrcRect, Color.White);
			
			// ロビー画面表示
			DrawLobbyScene(spriteBatch);
			
			// ボタンガイド描画
			DrawButtonIcon(spriteBatch);

			// カーソルアイコン表示
			DrawCursorIcon(spriteBatch);

			spriteBatch.End();
			
			// Resets render states after sprite drawing for any later 3D or sprite drawing.
			SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);
		}

		/// <summary>
		/// ゲームロビー描画
		/// </summary>
		private void DrawLobbyScene(SpriteBatch spriteBatch)
		{
			// ゲームロビー列挙
			if (isSearchSession == false)
			{
				// The list is drawn only when no search is running.
				DrawSession(spriteBatch, sessionListDrawPos);
			}
		}
		
		/// <summary>
		/// ゲームロビー描画
		/// </summary>
		private void DrawSession(SpriteBatch spriteBatch, Vector2 startPos)
		{
			const float space = spaceListPosY;

			bool found = false;

			spriteBatch.Draw(sessionIndexImage, sessionIndexPos, Color.White);

			// The selection bar is drawn only when row 0 has a session, offset by selectSession *
			// 64.
			if (sessionList[0].gamerTag != null)
			{
				found = true;
				Vector2 drawPos = startPos;
				drawPos += new Vector2(0.0f, space * selectSession);
				DrawSelectLine(spriteBatch, drawPos);
			}
			for (int i = 0; i < maxDrawSession; i++)
			{
				Vector2 drawPos = startPos;
				drawPos += new Vector2(0.0f, space * i);
				
				if (sessionList[i].gamerTag != null)
				{
					spriteBatch.DrawString(sessionListFont, sessionList[i].gamerTag, drawPos, Color.Black);
					DrawRankIcon(spriteBatch, drawPos, sessionList[i].rank, sessionList[i].isLoserDog);
					DrawRoomIcon(spriteBatch, drawPos, sessionList[i].maxPlayerSession);
					DrawHandIcon(spriteBatch, drawPos, sessionList[i].prePlayerSession);
				}
			}

			// ゲームロビーが見つからなかった時の表示
			if (found == false)
			{
				// Drawn centred on noSessionsPosition through the centre origin set in Initialize.
				spriteBatch.Draw(noSessionsImage, noSessionsPosition, noSessionsSourceRect, Color.White, 0.0f, noSessionsOrigin, 1.0f, SpriteEffects.None, 1.0f);
			}
		}

		/// <summary>
		/// ランクアイコン表示
		/// </summary>
		/// <param name="spriteBatch"></param>
		/// <param name="position"></param>
		/// <param name="rank"></param>
		private void DrawRankIcon(SpriteBatch spriteBatch, Vector2 position, int rank, bool isLoserDog)
		{
			Rectangle drawRect = rankIconSourceRect;

			if (!isLoserDog)
			{
				// Each rank is a 64-pixel strip of the sheet; for example, rank 3 reads from Y =
				// 192.
				drawRect.Y += rankIconSourceRect.Height * rank;
			}
			else
			{
				drawRect.Y += rankIconSourceRect.Height * loserDog;
			}

			Vector2 drawPos = position + rankPosition;
			spriteBatch.Draw(rankIconImage, drawPos, drawRect, Color.White);
		}

		/// <summary>
		/// ゲームロビー状態表示 (開催中 or 参加者待ち)
		/// </summary>
		/// <param name="spriteBatch"></param>
		private void DrawRoomIcon(SpriteBatch spriteBatch, Vector2 position, int roomCapacity)
		{
			Rectangle drawRect = roomIconSourceRect;
			
			switch(roomCapacity)
			{
				// A four-player room uses the second strip at Y = 64; capacities 2 and 0 use the
				// first strip.
				case roomCapacityFour:
					drawRect.Y += roomIconSourceRect.Height;
					break;

				default:
					break;
			}

			Vector2 drawPos = position + roomPosition;
			spriteBatch.Draw(roomIconImage, drawPos, drawRect, Color.White);
		}

		/// <summary>
		/// 現在の人数表示
		/// </summary>
		/// <param name="spriteBatch"></param>
		/// <param name="position"></param>
		/// <param name="roomInPlayer"></param>
		private void DrawHandIcon(SpriteBatch spriteBatch, Vector2 position, int roomInPlayer)
		{
			// One hand icon per gamer, spaced 90 pixels apart; for example, 3 gamers give X
			// offsets of 560, 650 and 740 from the row.
			for(int i=0; i<roomInPlayer; i++)
			{
				Vector2 drawPos = position + handPosition; 
				drawPos.X += handWidth * i;
				spriteBatch.Draw(handIconImage, drawPos, Color.White);
			}
		}

		/// <summary>
		/// ロビーの選択領域
		/// </summary>
		/// <param name="spriteBatch"></param>
		private void DrawSelectLine(SpriteBatch spriteBatch, Vector2 position)
		{
			// The bar sits 10 pixels below the row's text position.
			Vector2 drawVector = position + linePosition;
			spriteBatch.Draw(selectLineImage, drawVector, Color.White);
		}
		
		/// <summary>
		/// ボタンガイド表示
		/// </summary>
		/// <param name="spriteBatch"></param>
		private void DrawButtonIcon(SpriteBatch spriteBatch)
		{
			// 部屋に入るボタン
			if (!isSearchSession && !isJoinSession && !isJoinFail && !isDecision && foundSessions[0].IsExist)
			{
				// The join guide is shown only when results exist, which matches the check on
				// Decision in UpdateInput.
				buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Decide, 0.4f, 0.0f, Alignment.BottomRight);
			}

			if (!isSearchSession && !isJoinSession && !isJoinFail && !isDecision)
			{
				// Horizontal offsets 0.3, 0.2 and 0.1 stack the guides from the bottom-right
				// anchor, next to the join guide at 0.4.
				buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Cancel, 0.3f, 0.0f, Alignment.BottomRight);
				buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Search, 0.2f, 0.0f, Alignment.BottomRight);
				buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.MakeRoom, 0.1f, 0.0f, Alignment.BottomRight);
			}
		}

		/// <summary>
		/// カーソル表示処理
		/// </summary>
		/// <param name="spriteBatch"></param>
		private void DrawCursorIcon(SpriteBatch spriteBatch)
		{
			if (isDrawCursor)
			{
				if (isShowUpCursor)
				{
					// Rotated about its 16x16 centre, so the same cursor texture points up or
					// down.
					spriteBatch.Draw(cursorIcon, upCursorPosition, cursorIconSourceRect, Color.White, MathHelper.ToRadians(upCursorRotate), cursorOrigin, 1.0f, SpriteEffects.None, 1.0f);
				}
				if (isShowDownCursor)
				{
					spriteBatch.Draw(cursorIcon, downCursorPosition, cursorIconSourceRect, Color.White, MathHelper.ToRadians(downCursorRotate), cursorOrigin, 1.0f, SpriteEffects.None, 1.0f);
				}
			}
		}

		#endregion
	}
}
