/*
 * Plays the normal-rule result sequence, works out the points the player gained or lost, writes
 * them into the profile, then waits for a decision press to save and return to mode select.
 * LoadContent loads every sprite before Initialize, because Initialize starts the win or lose
 * title, computes points and rank-up, and updates the profile record once. Update then steps
 * through ResultScene, starting each sprite once the previous one reports finished, and only while
 * no fade is running. Reaching Idle enables input. A decision then drives the save through
 * StorageManager, message boxes and a popup, followed by a fade-out.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;

namespace WELBEDOR.GameScreen
{
	/// <summary>
	/// 通常ルールのリザルト画面クラス
	/// </summary>
	class NormalResultScreen : BaseScreen
	{
		#region フィールド

		//---------------------------------------------------
		// DrawRelated

		ContentManager content;				// コンテンツマネージャ
		Layout layout;						// レイアウト情報
		/// <summary>
		/// Worked out once in Initialize from the layout and the source rectangle size.
		/// </summary>
		Vector2 modeTitlePos;				// モード名の描画位置

		Texture2D modeTitleImage;			// モード名

		// ResultScene
		public enum ResultScene {
			Title,			// リザルトのタイトル
			OrderPlate,		// プレイヤーの順位
			OrderText,	// 順位のテキスト
			WinIcon,	// 勝利アイコン
			GetMedal,		// 獲得したメダル
			GetPoint,		// 獲得したポイント
			RankUp,		// ランクアップ
			Idle,		// 演出終了後の待機
		};
		/// <summary>
		/// Current step of the result sequence; Update only moves it forward one step at a time,
		/// and Idle is the last step.
		/// </summary>
		ResultScene resultScene;

		// Sprite
		ResultSpriteAnimation resultSprite;				// リザルトのスプライト
		WinOrderSpriteAnimation winOrderSprite;		// 自分の順位のスプライト
		OrderTextSpriteAnimation orderTextSprite;		// 順位のテキストのスプライト
		NormalWinIconSprite winIconSprite;				// 勝利アイコンのスプライト
		GetMedalSpriteAnimation getMedalSprite;			// 獲得したメダルのスプライト
		GetPointSprite getPointSprite;					// 獲得したポイントのスプライト
		RankUpSpriteAnimation rankUpSprite;				// ランクアップのスプライト
		ButtonIconSprite buttonIcon;					// ボタンアイコンのスプライト

		SaveFilePopup saveFilePopup;					// セーブ中のスプライト
		/// <summary>
		/// Grows only while a save has finished and no Guide window is open; it is compared against
		/// saveFileTime.
		/// </summary>
		TimeSpan saveElapseTime;						// セーブ経過時間

		// GameManager
		StorageManager storageManager;					// ストレージ管理クラス

		//---------------------------------------------------
		// GameRule

		int getPoint;									// 獲得ポイント
		/// <summary>
		/// Sum of Profile.MedalBonus over the cleared medal flags; it is only accumulated when
		/// getPoint is not zero.
		/// </summary>
		int bonusPoint;									// ボーナスポイント
		/// <summary>
		/// Set only for last place, to minus the number of opponents.
		/// </summary>
		int lossPoint;									// 失ったポイント

		//---------------------------------------------------
		// Input

		bool inputEnable;								// 決定ボタン and スキップボタンの入力が可能
		/// <summary>
		/// Set once SaveData has been called, so a held decision cannot start a second save; it is
		/// cleared by "No", a closed box or a save error.
		/// </summary>
		bool isBeginSave;								// セーブ開始
		/// <summary>
		/// Set when the storage manager reports the save is done; starts the popup timer.
		/// </summary>
		bool isSave;									// セーブ
		/// <summary>
		/// Set by UpdateInput; Update reads it to start saving or to exit in trial mode.
		/// </summary>
		bool isDecide;									// 決定
		bool isRankUp;									// ランクアップ

		//---------------------------------------------------
		// ExitScreen

		bool isExitScreen;								// 終了画面

		//---------------------------------------------------
		// readonly

		readonly Vector2 winOrderPosition = new Vector2(450.0f, 320.0f);	//　自分の順位の描画位置
		readonly Vector2 winOrderMove = new Vector2(-50.0f, 0.0f);	//　自分の順位のスプライトの移動量
		readonly Vector2 orderTextPosition = new Vector2(700.0f, 300.0f);	//　順位のテキストの描画位置
		readonly Vector2 winIconPosition = new Vector2(830.0f, 380.0f);	//　勝利アイコンの描画位置
		readonly Vector2 getPointPosition = new Vector2(500.0f, 500.0f);	//　獲得ポイントの描画位置

		/// <summary>
		/// Its 256x64 size also sets the offsets applied to modeTitlePos in Initialize.
		/// </summary>
		readonly Rectangle modeTitleSourceRect = new Rectangle(0, 256, 256, 64);	// モード名のソース矩形

		/// <summary>
		/// Minimum time the saving popup stays on screen before the exit fade starts.
		/// </summary>
		readonly TimeSpan saveFileTime = TimeSpan.FromSeconds(2.0f);	// セーブ中の経過時間

		// (noSelectStorageのメッッセージで使用)
		// マルチランゲージの為だけにハードコードしてます
		string[] noSelectStorageButtonsJa = { "はい", "いいえ" };
		/// <summary>
		/// Button order matters: NoSelectStorageEventHandler treats index 0 as continue without
		/// saving and index 1 as stay.
		/// </summary>
		string[] noSelectStorageButtonsEn = { "Yes", "No" };

		// (saveError and disconnectのメッセージで使用)
		// マルチランゲージの為だけにハードコードしてます
		string[] saveErrorButtonsJa = { "戻る" };
		string[] saveErrorButtonsEn = { "Back" };

		#endregion

		/// <summary>
		/// NormalResultScreenクラスのコンストラクタ
		/// </summary>
		public NormalResultScreen()
		{
		}

		/// <summary>
		/// このスクリーンで使用するコンテンツをロードして、ゲームの状態を設定します
		/// </summary>
		public override void LoadContent()
		{
			// A screen-owned manager, so UnloadContent can free the sprite assets loaded through
			// it.
			content = new ContentManager(ScreenManager.Game.Services, "Content");
			layout = new Layout(ScreenManager.GraphicsDevice.Viewport);

			LoadSpriteAnimation();

			// This texture goes through the game's shared Content, so unloading this screen's
			// content leaves it loaded.
			modeTitleImage =
				ScreenManager.Game.Content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\Mode_Title",
					content));

			storageManager = ScreenManager.Game.Services.GetService(typeof(StorageManager)) as StorageManager;
			saveFilePopup = new SaveFilePopup();

			// Must come after LoadSpriteAnimation and the layout, since it registers animations on
			// resultSprite and rankUpSprite.
			Initialize();

			ScreenManager.StartFadeScreen(FadeScreenType.In, 250);
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		void Initialize()
		{

			modeTitlePos = layout.Place(new Vector2(modeTitleSourceRect.Width, modeTitleSourceRect.Height), 0.0f, 0.0f, Alignment.TopLeft);
			// For example, 256 * 0.25 shifts the title 64 pixels left and 64 * 0.5 shifts it 32
			// pixels up from the top-left placement.
			modeTitlePos.X -= modeTitleSourceRect.Width * 0.25f;
			modeTitlePos.Y -= modeTitleSourceRect.Height * 0.5f;

			// A zero size at TopCenter gives the top-edge midpoint, which anchors the win or lose
			// title.
			Vector2 placePosition = layout.Place(Vector2.Zero, 0.0f, 0.0f, Alignment.TopCenter);

			// 勝敗
			if (GameRule.Result == GameRule.ResultState.Win)
			{
				GameSound.PlayGameVoice(GameSound.GameVoice.win, GameSound.GameVoiceType.Type0);
				GameSound.PlaySe(GameSound.Se.WinCheer);

				resultSprite.RegistAnimation(GameRule.ResultState.Win, true, placePosition);
			}
			else
			{				
				GameSound.PlaySe(GameSound.Se.Lose);

				resultSprite.RegistAnimation(GameRule.ResultState.Lose, true, placePosition);
			}


			resultScene = ResultScene.Title;

			// With 4 players, 1st gets 3, 3rd gets 1 and 4th gets 0; the 0 case becomes a loss of
			// -(4-1) = -3.
			getPoint = GameRule.PlayerNumber - GameRule.PlayerOrder;
			if (getPoint == 0)
			{
				lossPoint = (GameRule.PlayerNumber - 1) * -1;
				getPoint = lossPoint;
			}
			else   // メダルを手に入れた場合のボーナスを加算する
			{
				// There are 15 medal slots; the bonus only applies when the player was not last.
				for (int i = 0; i < 15; i++)
				{
					if (MedalSpriteAnimation.IsClearMedalType[i])
						bonusPoint += Profile.MedalBonus[i];
				}
			}

			// A rank-up is only possible with positive points, so last place never ranks up here.
			if (getPoint > 0)
			{
				if (Profile.IsRankUp(getPoint + bonusPoint))
				{
					isRankUp = true;
				}
			}

			if (isRankUp)
			{
				// When the next rank is Master the rank-up plays as Master; any other next rank
				// plays the ordinary rank-up.
				if ((byte)Profile.Rank + 1 == (byte)GameRule.Rank.Master)
				{
					rankUpSprite.Initialize(RankUpSpriteAnimation.RankUpType.Master);
				}
				else
				{
					rankUpSprite.Initialize(RankUpSpriteAnimation.RankUpType.Up);
				}
			}

			// Must come after the rank-up check, because it changes TotalPoint and calls
			// UpdateRank; Profile.Rank would already hold the new rank afterwards.
			UpdateRecord();
		}

		/// <summary>
		/// スプライトアニメーションをロードします
		/// </summary>
		void LoadSpriteAnimation()
		{
			// 勝敗のスプライト
			resultSprite = new ResultSpriteAnimation();
			resultSprite.LoadContent(ScreenManager, content);
			// Each sprite loads its content, then resets to its idle state.
			resultSprite.Initialize();

			winOrderSprite = new WinOrderSpriteAnimation();
			winOrderSprite.LoadContent(ScreenManager, content);
			winOrderSprite.Initialize();

			// Built with the player count and order so it can show the matching order text.
			orderTextSprite = new OrderTextSpriteAnimation(GameRule.PlayerNumber, GameRule.PlayerOrder, orderTextPosition);
			orderTextSprite.LoadContent(ScreenManager, content);
			orderTextSprite.Initialize();

			winIconSprite = new NormalWinIconSprite();
			winIconSprite.LoadContent(ScreenManager, content);
			winIconSprite.Initialize();

			// Receives the same flag and bonus arrays that Initialize sums into bonusPoint.
			getMedalSprite = new GetMedalSpriteAnimation(MedalSpriteAnimation.IsClearMedalType, Profile.MedalBonus);
			getMedalSprite.LoadContent(ScreenManager, content);
			getMedalSprite.Initialize();

			getPointSprite = new GetPointSprite();
			getPointSprite.LoadContent(ScreenManager, content);
			getPointSprite.Initialize();

			// ランクアップのスプライト
			rankUpSprite = new RankUpSpriteAnimation();
			// Not initialized here; Initialize calls rankUpSprite.Initialize with a type only when
			// a rank-up occurs.
			rankUpSprite.LoadContent(ScreenManager, content);

			// 決定ボタンのスプライト
			buttonIcon = new ButtonIconSprite();
			buttonIcon.LoadContent(ScreenManager);
		}

		/// <summary>
		/// このスクリーンで使用したコンテンツをアンロードします
		/// </summary>
		public override void UnloadContent()
		{
			// コンテンツマネージャを解放します
			if (content != null)
			{
				// Unload releases every asset loaded through this manager before the manager
				// itself is disposed.
				content.Unload();
				content.Dispose();
				content = null;
			}

			if (resultSprite != null)
			{
				resultSprite.Dispose();
				resultSprite = null;
			}

			if (winOrderSprite != null)
			{
				winOrderSprite.Dispose();
				winOrderSprite = null;
			}

			if (orderTextSprite != null)
			{
				orderTextSprite.Dispose();
				orderTextSprite = null;
			}

			if (winIconSprite != null)
			{
				winIconSprite.Dispose();
				winIconSprite = null;
			}

			if (getMedalSprite != null)
			{
				getMedalSprite.Dispose();
				getMedalSprite = null;
			}

			if (getPointSprite != null)
			{
				getPointSprite.Dispose();
				getPointSprite = null;
			}

			if (rankUpSprite != null)
			{
				rankUpSprite.Dispose();
				rankUpSprite = null;
			}
		}

		/// <summary>
		/// 獲得ポイントや戦績などのレコードを更新します
		/// </summary>
		void UpdateRecord()
		{
			// For example, 2 points plus a 3 bonus adds 5, while last of 4 adds -3 and the total
			// is clamped so it never drops below 0.
			Profile.TotalPoint += getPoint + bonusPoint;
			if (Profile.TotalPoint < 0)
				Profile.TotalPoint = 0;

			Profile.TotalGameCount++;

			// 最下位（プレイヤーの順位と人数が等しい）でなければ勝利数を加算する
			if (GameRule.PlayerOrder != GameRule.PlayerNumber)
				Profile.TotalWinCount++;

			// Recomputes the rank from the new TotalPoint.
			Profile.UpdateRank();

			if (GameRule.Result == GameRule.ResultState.Win)
			{
				// Medal counts only rise on a Win result, using the same 15 flags as the bonus.
				for (int i = 0; i < 15; i++)
				{
					if (MedalSpriteAnimation.IsClearMedalType[i])
						Profile.Medal[i]++;
				}
			}
		}

		/// <summary>
		/// プロフィールを保存
		/// </summary>
		void SaveData()
		{
			// プロフィールを保存
			storageManager.Save(GameInput.GamePlayerIndex,
													(byte)Profile.Rank,
													Profile.TotalPoint,
													Profile.TotalGameCount,
													Profile.TotalWinCount,
													Profile.ConsecutiveWinCount,
													Profile.IsVibration,
													Profile.Medal,
													Profile.VoiceType,
													Profile.HandMotionType,
													Profile.ShakeMotionType,
													Profile.HandSizeType,
													Profile.IsSpecialFallEffect,
													Profile.IsSpecialBackGround,
													Profile.IsEnableAmenity,
													Profile.IsLoserDog);
		}

		/// <summary>
		/// ストレージデバイスを選択していない時のメッセージボックス用イベントハンドラ
		/// </summary>
		/// <param name="result">処理状況</param>
		void NoSelectStorageEventHandler(IAsyncResult result)
		{
			// メッセージボックスの操作を保存し、メッセージボックスが閉じていた場合は変数にnullを格納する
			int? index = Guide.EndShowMessageBox(result);
			// A null index means the box was closed, and 1 is "No"; clearing both flags stops this
			// save path and lets the player press decide again.
			if(index == null || index == 1)
			{
				// 「いいえ」または閉じた場合は、もう一度決定ボタンを押せるようにする
				isBeginSave = false;
				isDecide = false;
				return;
			}

			// 「はい」を選んだ場合は、セーブせずに画面を終了する
			if(index == 0)
			{
				// "Yes" leaves the screen without saving.
				isExitScreen = true;
			}
		}

		/// <summary>
		/// 更新処理メソッド
		/// </summary>
		/// <param name="gameTime">時間の情報を保持したGameTimeオブジェクト</param>
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			//-----------------------------------------------------------

			if(!ScreenManager.IsFading)
			{
				// Each case waits for the current sprite to finish, then starts the next sprite
				// and advances; the whole switch pauses during a fade.
				switch(resultScene)
				{
					case ResultScene.Title:
						if(resultSprite.IsFinish)
						{
							winOrderSprite.RegistAnimation(winOrderPosition, winOrderMove, GameRule.PlayerOrder,
								GameRule.PlayerNumber);
							resultScene = ResultScene.OrderPlate;	// リザルトのタイトル→プレイヤーの順位
						}
						break;

					case ResultScene.OrderPlate:
						if(winOrderSprite.IsFinish)
						{
							orderTextSprite.RegistAnimation();
							resultScene = ResultScene.OrderText;
						}
						break;

					case ResultScene.OrderText:
						if(orderTextSprite.IsFinish)
						{
							winIconSprite.RegistAnimation(winIconPosition, getPoint);
							resultScene = ResultScene.WinIcon;
						}
						break;

					case ResultScene.WinIcon:
						if(winIconSprite.IsFinish)
						{
							// A win shows medals first and then points with the bonus; any other
							// result shows getPoint alone.
							if(GameRule.Result == GameRule.ResultState.Win)
							{
								getMedalSprite.StartAnimation();
								resultScene = ResultScene.GetMedal;
							}
							else
							{
								getPointSprite.StartAnimation(getPoint, getPointPosition);
								resultScene = ResultScene.GetPoint;
							}
						}
						break;

					case ResultScene.GetMedal:
						if(getMedalSprite.IsFinish)
						{
							// The shown total includes the medal bonus already added to the
							// profile in UpdateRecord.
							getPointSprite.StartAnimation(getPoint + bonusPoint, getPointPosition);
							resultScene = ResultScene.GetPoint;
						}
						break;

					case ResultScene.GetPoint:
						// IsHold rather than IsFinish: the sequence moves on once the points
						// sprite settles into its hold state.
						if(getPointSprite.IsHold)
						{
							if(isRankUp)
							{
								rankUpSprite.StartAnimation();
								resultScene = ResultScene.RankUp;
							}
							else
							{
								resultScene = ResultScene.Idle;
							}
						}
						break;

					case ResultScene.RankUp:
						if(rankUpSprite.IsFinish)
						{
							resultScene = ResultScene.Idle;
						}
						break;

					case ResultScene.Idle:
						// 演出が終わったので、入力やスキップを有効にする
						if(!inputEnable)
							inputEnable = true;
						break;
				}

				// Sprites only advance while no fade is running, so animations freeze during
				// fades.
				UpdateSpriteAnimation(gameTime);
			}

			// Runs once per decision, because isBeginSave blocks it from repeating until it is
			// cleared.
			if(isDecide && !isBeginSave)
			{
				// 体験版ではセーブせずに画面を終了する
				if(!Guide.IsTrialMode)
				{
					SaveData();		// セーブ
					isBeginSave = true;
				}
				else
				{
					isExitScreen = true;
				}
			}

			// セーブの状態を確認する
			if(!Guide.IsVisible && isBeginSave)
			{
				// ストレージデバイスを選択していない時
				if(storageManager.IsNoSelectDevice())
				{
					if(LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
					{
						// The default button is index 1, "いいえ", so dismissing with the default
						// keeps the player here.
						Guide.BeginShowMessageBox(GameInput.GamePlayerIndex,
							"保存先が選択されていません！", "セーブを完了せずに、このままゲームを続けますか？", noSelectStorageButtonsJa, 1,
							MessageBoxIcon.Warning, NoSelectStorageEventHandler, null);
					}
					else
					{
						Guide.BeginShowMessageBox(GameInput.GamePlayerIndex,
							"Storage has not been selected. ", "Do you continue without saving?", noSelectStorageButtonsEn, 1,
							MessageBoxIcon.Warning, NoSelectStorageEventHandler, null);
					}
				}
				else if(storageManager.IsSaved())
				{
					// セーブ中の画面表示
					ScreenManager.AddScreen(saveFilePopup);
					// Starts the popup timer below; the actual exit waits for saveFileTime.
					isSave = true;
				}
				else if(storageManager.IsSaveError() || storageManager.IsDisconnect())
				{
					// メッセージが消えた後はもう一回Aボタンを押さないと進まないようにする
					// (入力やスキップを有効にしている)
					isBeginSave = false;
					// Both flags are cleared so that nothing moves on until the player presses
					// decide again after the error box closes.
					isDecide = false;

					if(LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
					{
						Guide.BeginShowMessageBox(GameInput.GamePlayerIndex,
							"保存中にエラーが発生しました。", "保存機器を再度接続し直してください。", saveErrorButtonsJa, 0,
							MessageBoxIcon.Alert, null, null);
					}
					else
					{
						Guide.BeginShowMessageBox(GameInput.GamePlayerIndex,
							"A write error occurred during operation!", "Please reconnect the storage device.", saveErrorButtonsEn, 0,
							MessageBoxIcon.Alert, null, null);
					}

					// リドライブメッセージ対策で、キャッシュをクリアして再ロードしやすくする
					System.GC.Collect();
				}
			}

			// プロファイルを保存した場合、演出を続ける
			if(!Guide.IsVisible && isSave)
			{
				// Time only counts while no Guide window is open.
				saveElapseTime += gameTime.ElapsedGameTime;

				// 一定時間経過したら遷移する
				if(saveElapseTime >= saveFileTime)
				{
					// Once 2 seconds have passed, the popup is removed and the exit is requested.
					ScreenManager.RemoveScreen(saveFilePopup);
					isExitScreen = true;
					isSave = false;
				}
			}

			// Switching to TransitionOn makes this block run only once, so the fade-out starts a
			// single time.
			if(isExitScreen && ScreenState == State.Active && !Guide.IsVisible)
			{
				// 画面遷移を行う場合は必ずScreenStateをTransitionOnに変更する（何度も遷移しないように）
				ScreenState = State.TransitionOn;

				// 画面遷移（フェードアウト）
				ScreenManager.StartFadeScreen(FadeScreenType.Out, TransitionScreen.DefaultFadeTime);
			}

			// リザルト画面からモード選択画面に移る
			if(ScreenState == State.TransitionOn && !ScreenManager.IsFading)
			{
				// Runs once the fade-out has completed, then hands off to the mode-select screens.
				GameSound.PlayBgm(GameSound.Bgm.Menu);

				TransitionScreen.SetNextScreens(ScreenManager, new BackGroundScreenB(), new FallingScreen());

				BackGroundScreenB.BootScreen = BackGroundScreenB.Screen.ModeSelect;
			}
		}

		/// <summary>
		/// スプライトアニメーションの更新処理メソッド
		/// </summary>
		/// <param name="gameTime">時間の情報を保持したGameTimeオブジェクト</param>
		void UpdateSpriteAnimation(GameTime gameTime)
		{
			// Every sprite is updated each call, including ones that have not been started yet.
			resultSprite.Update(gameTime);
			winOrderSprite.Update(gameTime);
			orderTextSprite.Update(gameTime);
			winIconSprite.Update(gameTime);
			getPointSprite.Update(gameTime);
			rankUpSprite.Update(gameTime);
			getMedalSprite.Update(gameTime);
		}

		/// <summary>
		/// 入力処理用のUpdateメソッド（オーバーライド）
		/// </summary>
		/// <param name="gameTime">時間の情報を保持したGameTimeオブジェクト</param>
		public override void UpdateInput(GameTime gameTime)
		{
			// アクティブかつ、入力が有効であれば
			if(ScreenState == State.Active && inputEnable)
			{
				// Only records the press; Update performs the save or the exit.
				if(GameInput.IsJustDecision())
				{
					isDecide = true;
				}
			}
		}

		/// <summary>
		/// スクリーンの描画インターフェイスを実装するメソッド
		/// </summary>
		/// <param name="gameTime">時間の情報を保持したGameTimeオブジェクト</param>
		public override void Draw(GameTime gameTime)
		{
			// スプライトアニメーションの描画(SpriteBatch.Begin()は各クラスで呼ぶので気をつけること)
			resultSprite.Draw(gameTime, ScreenManager);
			// Draw order sets the layering, so later sprites appear on top.
			winOrderSprite.Draw(gameTime, ScreenManager);
			orderTextSprite.Draw(gameTime, ScreenManager);
			winIconSprite.Draw(gameTime, ScreenManager);
			getMedalSprite.Draw(gameTime, ScreenManager);
			getPointSprite.Draw(gameTime, ScreenManager);
			rankUpSprite.Draw(gameTime, ScreenManager);

			SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

			//---------------------------------------------------
			// spriteBatch

			spriteBatch.Begin();

			//---------------------------------------------------
			// 2Dなモード名の描画

			spriteBatch.Draw(modeTitleImage, modeTitlePos, modeTitleSourceRect, Color.White);

			//---------------------------------------------------
			// ボタンアイコンの描画

			if(inputEnable)
				buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Next, 0.1f, 0.0f, Alignment.BottomRight);

			// Ends this screen's own batch; each sprite above begins and ends its own.
			spriteBatch.End();

			SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);
		}
	}
}
