/*
 * Tracks per-match statistics fed in by the game and turns them into medal conditions: turns,
 * streaks of raised fingers, repeated and covered selection numbers, and each player's win flags.
 * When a medal is newly earned, it plays a short animation of the medal icon and its caption.
 * Every Update re-evaluates all conditions into isTempClearMedalType. When no animation is
 * running, the first medal set there but not yet in the static IsClearMedalType is marked there
 * and animated through Falling, Shaking, Idle and FadeOut. InitializeStatic must run before the
 * first Update, and Initialize before each match, because Update indexes both arrays.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// メダル獲得演出クラス
    /// </summary>
    public class MedalSpriteAnimation
    {
        #region 定数宣言

        /// <summary>
        /// Length of both medal flag arrays; a MedalType cast to int is used directly as the index.
        /// </summary>
        const int maxMedalNumber = 15;			// メダルの数
        const int maxCatenaUpFinger = 4;		// 指を立てた数の連続
        const int maxCatenaNoUp = 4;			// 指を立てない数の連続
        const int maxCatenaSameNumber = 4;		// 同じ数字の連続
        const int longTrun = 7;					// 長期戦の最小ターン数
        const int shortTrun = 2;				// 短期戦の最大ターン数
        const int brabbleTrun = 3;				// おしゃべりの最小ターン数
        const int maxStrainedTrun = 3;			// 苦戦の最小ターン数
        const int myNumber = 0;					// 自分の番号
        const int maxGamePlayer = 4;			// ゲーム中プレイヤー人数
        const int maxGameUpFinger = 8;			// ゲーム中指の最大本数
        const int maxSelectedNumber = 8;		// 選択した数の最大数
        const int ProfessionalLevel = 10;		// 10 回連続勝利で壽メダル獲得
        const int TopLevel = 50;				// 50 回連続勝利で極メダル獲得
        const int GodLevel = 100;				// 100回連続勝利で神メダル獲得

        /// <summary>
        /// Rows per column in the icon sheet; DrawIcon fills each 128-pixel column with four medals
        /// from top to bottom before moving right.
        /// </summary>
        const int maxMedalSourceRow = 4;

        /// <summary>
        /// Added to the fall velocity once per Update call and not scaled by elapsed time, so the
        /// fall speed depends on the frame rate.
        /// </summary>
        const float gravitationalAcceleration = 0.98f;			// 落下時の重力加速度
        const float maxYPosition = 250f;		// メダル落下時の最大 Y 座標
        const float maxShakeSin = 720f;			// iconShakeSin が取る最大値
        const float randomHeightSin = 360f;		// iconHeightSin が取る最大値
        /// <summary>
        /// Equals 360, so the first full sine period of the 720-degree shake uses the larger
        /// amplitudes and the second uses the smaller ones.
        /// </summary>
        const float changeShakeSin = maxShakeSin / 2;// 第1振動から第2振動へ切り替える値
        const float maxAlpha = 255f;			// 最大アルファ値
        const float minAlpha = 0f;				// 最小アルファ値

        #endregion
        /// <summary>
        /// 前回クリアしたメダルデータ
        /// </summary>
        public static bool[] IsClearMedalType { get; set; }

        /// <summary>
        /// 訓練での勝利数を取得・設定
        /// </summary>
        public int TrainingWinCount { get; set; }

        /// <summary>
        /// Flags for conditions met in the current match; they are only ever set to true until
        /// Initialize allocates a new array.
        /// </summary>
        bool[] isTempClearMedalType;	// 一時的なメダルデータ
        int trunCount;					// ターン数
        int catenaLeftUpCount;			// 連続指を立てた数（相手）
        int catenaRightUpCount;			// 連続指を立てた数（自分）
        int catenaNotUpFinger;			// 連続指を立て無かった数
        int catenaSameNumber;			// 連続同数値選択数
        /// <summary>
        /// Starts at 9 so that, with four players and valid numbers 0–8, the first selection never
        /// counts as a repeat.
        /// </summary>
        int prevSelectNumber;			// 前回の選択した数
        /// <summary>
        /// Indexed by the selected number; its length is twice the player count plus one (9 for
        /// four players), and CheckSoftness needs every entry set.
        /// </summary>
        bool[] isSelectNumber;			// 選択した数の履歴
        FingerStatus[] fingerStatus;	// 指の状態
        int maxPlayerNumber;			// 参加選手数
        bool isHostile;					// 宿敵
        bool isPlayerWin;				// プレイヤーの勝利
        /// <summary>
        /// Number of UpdateStrainedTrun calls in which every player had IsRightWin, counted since
        /// the last new IsLeftWin.
        /// </summary>
        int strainedTrun;				// 苦戦
        AnimationScene scene;			// メダル獲得演出シーン
        Texture2D iconTexture;			// メダルアイコンテクスチャ
        /// <summary>
        /// Chooses which icon cell and caption row are drawn; it holds the medal currently being
        /// animated.
        /// </summary>
        MedalType activeType;			// メダルの種類

        Vector2 iconPosition;			// メダルアイコンの座標
        float iconYPosition;			// メダルの落下座標
        float iconShakeHeight;			// メダルの振動高さ
        float iconShakeRotate;			// メダルの振動回転値
        float iconShakeWidth;			// メダルの振動幅
        float iconRandomHeight;			// メダルのランダム高さ
        float iconFallVelocity;			// メダルの速度
        float iconShakeSin;				// 振動のための変量
        float iconHeightSin;			// ランダム高さのための変量
        float iconAlpha;				// 透過値
        Color iconColor;				// 色

        /// <summary>
        /// Icon anchor; the drawn Y adds the fall offset (0–250), so the icon lands at Y 550.
        /// </summary>
        readonly Vector2 iconDefaultPosition = new Vector2(250f, 300f);
        readonly Rectangle iconSourceRect = new Rectangle(0, 0, 128, 128);
        /// <summary>
        /// Origin at the centre of the 128×128 cell, so rotation turns the icon about its middle.
        /// </summary>
        readonly Vector2 iconOrigin = new Vector2(128f / 2f, 128f / 2f);

        Texture2D stringTexture;		// メダル説明文字列テクスチャ

        readonly Vector2 stringPosition = new Vector2(250f, 620f);
        readonly Rectangle stringSourceRect = new Rectangle(0, 0, 256, 32);
        readonly Vector2 stringOrigin = new Vector2(256f / 2f, 32f / 2f);
        float stringAlpha;										// 透過値
        Color stringColor;										// 色

        readonly TimeSpan iconFadeInTime = TimeSpan.FromMilliseconds(250);	// メダルアイコンのフェードインに掛かる時間
        readonly TimeSpan shakeTime = TimeSpan.FromMilliseconds(750);			// 振動演出に掛かる時間
        readonly TimeSpan idleTime = TimeSpan.FromMilliseconds(1000);			// アイドル時の演出に掛かる時間
        readonly TimeSpan iconFadeOutTime = TimeSpan.FromMilliseconds(250);	// メダルアイコンのフェードアウトに掛かる時間
        readonly TimeSpan stringFadeTime = TimeSpan.FromMilliseconds(250);	// メダル説明文字列のフェードインアウトに掛かる時間
        readonly float firstShakeHeight = -5f;			// 第1振動のメダルの振動高さ
        readonly float secondShakeHeight = -2.5f;		// 第2振動のメダルの振動高さ
        readonly float firstShakeRotate = -5f;			// 第1振動のメダルの振動回転値
        readonly float secondShakeRotate = -2.5f;		// 第2振動のメダルの振動回転値
        readonly float firstShakeWidth = 5f;			// 第1振動のメダルの振動幅
        readonly float secondShakeWidth = 2.5f;			// 第2振動のメダルの振動幅
        readonly float maxRandomHeight = 10f;			// メダルのランダム高さの最大値
        TimeSpan idleElapseTime;	// アイドル演出時の経過時間
        /// <summary>
        /// False by default, so the first Update looks for a medal to start instead of advancing a
        /// scene.
        /// </summary>
        bool isActiveAnimation;		// メダル獲得演出の状態

        /// <summary>
        /// アニメーションシーンの種類
        /// </summary>
        enum AnimationScene
        {
            Falling,		// メダル落下
            Shaking,		// メダル振動
            Idle,			// 何もしない
            FadeOut			// アウト
        }

        /// <summary>
        /// 指の状態
        /// </summary>
        public struct FingerStatus
        {
            public bool IsLeftWin;
            public bool IsRightWin;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="maxPlayerNumber"></param>
        public MedalSpriteAnimation(int maxPlayerNumber)
        {
            this.maxPlayerNumber = maxPlayerNumber;

            // Selectable numbers run from 0 to twice the player count inclusive, hence the extra
            // entry.
            int maxSelectNumber = maxPlayerNumber * 2;
            isSelectNumber = new bool[maxSelectNumber + 1];
            // Index 0 (myNumber) is the local player; the medal checks treat indices 1 and up as
            // the other players.
            fingerStatus = new FingerStatus[maxPlayerNumber];
        }

        /// <summary>
        /// コンテンツを読み込む
        /// </summary>
        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            // Draw uses both textures on every call, so LoadContent must run before drawing.
            iconTexture 
                = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(
                @"Game2DTexture\MedalIcon", content));

            stringTexture
               = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(
               @"Game2DTexture\MedalString", content));
        }

        /// <summary>
        /// リソースを開放する
        /// </summary>
        public void Dispose()
        {

        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // A new array is allocated rather than cleared in place, which also separates it from
            // IsClearMedalType after SetClearMedal has made them one array.
            isTempClearMedalType = new bool[maxMedalNumber];
            for (int medalIndicator = 0; medalIndicator < maxMedalNumber; medalIndicator++)
            {
                isTempClearMedalType[medalIndicator] = false;
            }

            for (int indicator = 0; indicator < maxPlayerNumber; indicator++)
            {
                fingerStatus[indicator].IsLeftWin = false;
                fingerStatus[indicator].IsRightWin = false;
            }

            trunCount = 0;
            strainedTrun = 0;
            catenaLeftUpCount = 0;
            catenaRightUpCount = 0;
            catenaNotUpFinger = 0;
            catenaSameNumber = 0;
            prevSelectNumber = 9;
            isHostile = false;
            isPlayerWin = false;

            // InitializeSprite leaves both alphas at 0, so nothing is visible until an animation
            // starts.
            InitializeSprite();
        }

        /// <summary>
        /// 静的変数の初期化
        /// </summary>
        public void InitializeStatic()
        {
            // Clears the cross-match record of medals already shown; Update reads this array, so
            // this must run before the first Update.
            IsClearMedalType = new bool[maxMedalNumber];
            for (int medalIndicator = 0; medalIndicator < maxMedalNumber; medalIndicator++)
            {
                IsClearMedalType[medalIndicator] = false;
            }
        }

        /// <summary>
        /// スプライトの初期化
        /// </summary>
        public void InitializeSprite()
        {
            // Puts every animated value back at its start; when an animation begins, the caller
            // overwrites activeType right after this call.
            scene = AnimationScene.Falling;
            activeType = MedalType.FirstSuccess;
            idleElapseTime = TimeSpan.Zero;
            iconYPosition = 0;
            iconShakeHeight = 0;
            iconShakeRotate = 0;
            iconShakeWidth = 0;
            iconRandomHeight = 0;
            iconShakeSin = 0;
            iconHeightSin = 0;
            iconFallVelocity = 0;
            iconAlpha = 0;
            iconColor = Color.White;
            stringAlpha = 0;
            stringColor = Color.White;

            // Applies the zeroed values at once, so Draw uses the start position and zero alpha
            // even before the next Update.
            UpdateSprite();
        }

        /// <summary>
        /// ターンごとの変数の初期化
        /// </summary>
        public void Reset()
        {
            // Clears only the per-turn counters and flags; finger statuses, the selection history
            // and both medal arrays are kept.
            trunCount = 0;
            strainedTrun = 0;
            catenaLeftUpCount = 0;
            catenaRightUpCount = 0;
            catenaNotUpFinger = 0;
            catenaSameNumber = 0;
            prevSelectNumber = 9;
            isHostile = false;
            isPlayerWin = false;
        }

        /// <summary>
        /// 達成したデータを設定
        /// </summary>
        public void SetClearMedal()
        {
            // Assigns the array reference, so the static flags and the temporary flags are one
            // array until the next Initialize allocates a new one.
            IsClearMedalType = isTempClearMedalType;
        }

        /// <summary>
        /// ターンの経過を累積
        /// </summary>
        public void AddTurn()
        {
            trunCount++;
        }

        /// <summary>
        /// 苦戦エフェクトの更新
        /// </summary>
        public void UpdateStrainedTrun()
        {
            // A new IsLeftWin reported since the last call (isPlayerWin) ends a running strained
            // streak, and isPlayerWin is false after this block in every case. The streak then
            // grows by one only if every player currently has IsRightWin; e.g. three such calls
            // with no new left win between them reach maxStrainedTrun.
            if (strainedTrun != 0)
            {
                if (isPlayerWin)
                {
                    strainedTrun = 0;
                    isPlayerWin = false;
                }
            }
            else
            {
                isPlayerWin = false;
            }


            for (int indicator = 0; indicator < maxPlayerNumber; indicator++)
            {
                if (!fingerStatus[indicator].IsRightWin)
                {
                    // A player without IsRightWin leaves the count unchanged; it neither grows nor
                    // resets.
                    return;
                }
            }

            strainedTrun++;
        }

        /// <summary>
        /// 勝敗から指の状態を確認
        /// </summary>
        /// <param name="isLeftWin"></param>
        /// <param name="isRightWin"></param>
        /// <param name="isLeft"></param>
        /// <param name="isRight"></param>
        public void CheckFinger(bool isLeftWin, bool isRightWin, bool isLeft, bool isRight)
        {
            // Each side's streak changes only while that side's win flag is false; it grows when
            // that side alone is raised and resets otherwise. For example, four calls in a row
            // with only isLeft true bring catenaLeftUpCount to 4, which CheckLikeLeft accepts.
            if (!isLeftWin)
            {
                if (isLeft && !isRight)
                {
                    catenaLeftUpCount++;
                }
                else
                {
                    catenaLeftUpCount = 0;
                }
            }

            if (!isRightWin)
            {
                if (isRight & !isLeft)
                {
                    catenaRightUpCount++;
                }
                else
                {
                    catenaRightUpCount = 0;
                }
            }

            // The silence streak ignores the win flags and counts calls in which neither side is
            // raised.
            if (!isRight && !isLeft)
            {
                catenaNotUpFinger++;
            }
            else
            {
                catenaNotUpFinger = 0;
            }
        }

        /// <summary>
        /// 選択された数のチェック
        /// </summary>
        /// <param name="selectNumber"></param>
        public void CheckSelectNumber(int selectNumber)
        {
            // The counter counts repeats after the first pick: picking 3 five times in a row
            // yields 0, 1, 2, 3, 4, so Adamance (4 or more) needs five identical picks.
            if (prevSelectNumber == selectNumber)
            {
                catenaSameNumber++;
            }
            else
            {
                prevSelectNumber = selectNumber;
                catenaSameNumber = 0;

            }

            // A number outside 0 to twice the player count throws IndexOutOfRangeException.
            isSelectNumber[selectNumber] = true;
        }

        /// <summary>
        /// 特定のルールを満たしているか
        /// </summary>
        private void CheckSpecialRule()
        {
            // Runs on every Update and only ever sets flags, so a medal once met stays met for the
            // rest of the match.
            CheckFirstSucces();
            CheckPerfectWinning();
            CheckQuickWinning();
            CheckLongBattle();
            CheckAdamance();
            CheckSilence();
            CheckComeBack();
            CheckSoftness();
            CheckLikeRight();
            CheckLikeLeft();
            CheckStrained();
            CheckBrabble();
            CheckTrainingWinCount();
        }

        /// <summary>
        /// 初勝利
        /// </summary>
        private void CheckFirstSucces()
        {
            // Met when the local player alone has IsRightWin; any other player holding it cancels
            // the medal.
            if (fingerStatus[myNumber].IsRightWin)
            {
                for (int indicator = 1; indicator < maxPlayerNumber; indicator++)
                {
                    if (fingerStatus[indicator].IsRightWin)
                    {
                        return;
                    }
                }

                isTempClearMedalType[(int)MedalType.FirstSuccess] = true;
            }
        }

        /// <summary>
        /// 完勝
        /// </summary>
        private void CheckPerfectWinning()
        {
            // Needs the local player's IsLeftWin while no other player has IsRightWin.
            if (fingerStatus[myNumber].IsLeftWin)
            {
                for (int indicator = 1; indicator < maxPlayerNumber; indicator++)
                {
                    if (fingerStatus[indicator].IsRightWin)
                    {
                        return;
                    }
                }

                isTempClearMedalType[(int)MedalType.Perfect] = true;
            }
        }

        /// <summary>
        /// 短期戦
        /// </summary>
        private void CheckQuickWinning()
        {
            // trunCount counts AddTurn calls, so a left win recorded within at most two turns
            // qualifies.
            if (trunCount <= shortTrun && fingerStatus[myNumber].IsLeftWin)
            {
                isTempClearMedalType[(int)MedalType.QuickWining] = true;
            }
        }

        /// <summary>
        /// 長期戦
        /// </summary>
        private void CheckLongBattle()
        {
            // Needs only seven or more turns; no win is required.
            if (trunCount >= longTrun)
            {
                isTempClearMedalType[(int)MedalType.LongBattle] = true;
            }
        }

        /// <summary>
        /// 頑なな人
        /// </summary>
        private void CheckAdamance()
        {
            if (catenaSameNumber >= maxCatenaSameNumber)
            {
                isTempClearMedalType[(int)MedalType.Adamance] = true;
            }
        }

        /// <summary>
        /// 沈黙
        /// </summary>
        private void CheckSilence()
        {
            if (catenaNotUpFinger >= maxCatenaNoUp)
            {
                isTempClearMedalType[(int)MedalType.Silence] = true;
            }
        }

        /// <summary>
        /// 起死回生
        /// </summary>
        private void CheckComeBack()
        {
            // isHostile stays set once CheckHostile has seen the local player without IsRightWin
            // while all others had it; an IsLeftWin held by the local player alone then earns the
            // medal.
            if (isHostile && fingerStatus[myNumber].IsLeftWin)
            {
                for (int indicator = 1; indicator < maxPlayerNumber; indicator++)
                {
                    if (fingerStatus[indicator].IsLeftWin)
                    {
                        return;
                    }
                }

                isTempClearMedalType[(int)MedalType.ComeBack] = true;
            }
        }

        /// <summary>
        /// 柔軟性
        /// </summary>
        private void CheckSoftness()
        {

            // Every number from 0 to the maximum must have been picked at least once, e.g. all
            // nine of 0–8 for four players.
            for (int indicator = 0; indicator < isSelectNumber.Length; indicator++)
            {
                if (!isSelectNumber[indicator])
                {
                    return;
                }
            }

            isTempClearMedalType[(int)MedalType.Softness] = true;
        }

        /// <summary>
        /// 右指大臣
        /// </summary>
        private void CheckLikeRight()
        {
            if (catenaRightUpCount >= maxCatenaUpFinger)
            {
                isTempClearMedalType[(int)MedalType.LikeRight] = true;
            }
        }

        /// <summary>
        /// 左指大臣
        /// </summary>
        private void CheckLikeLeft()
        {
            if (catenaLeftUpCount >= maxCatenaUpFinger)
            {
                isTempClearMedalType[(int)MedalType.LikeLeft] = true;
            }
        }

        /// <summary>
        /// 苦戦
        /// </summary>
        private void CheckStrained()
        {
            if (strainedTrun >= maxStrainedTrun)
            {
                isTempClearMedalType[(int)MedalType.Strained] = true;
            }
        }

        /// <summary>
        /// おしゃべり
        /// </summary>
        private void CheckBrabble()
        {
            // After three or more turns, met while no player, the local one included, has
            // IsRightWin.
            if (trunCount >= brabbleTrun)
            {
                for (int indicator = 0; indicator < maxPlayerNumber; indicator++)
                {
                    if (fingerStatus[indicator].IsRightWin)
                    {
                        return;
                    }
                }

                isTempClearMedalType[(int)MedalType.Brabble] = true;
            }
        }

        /// <summary>
        /// 指の状態を更新
        /// </summary>
        /// <param name="number"></param>
        /// <param name="isLeftWin"></param>
        /// <param name="isRightWin"></param>
        public void UpdateFingerStatus(int number, bool isLeftWin, bool isRightWin)
        {
            // isPlayerWin is raised only when IsLeftWin changes from false to true, so repeating
            // the same win report does not raise it again.
            if (!fingerStatus[number].IsLeftWin)
            {
                if (isLeftWin)
                {
                    isPlayerWin = true;
                }
            }


            fingerStatus[number].IsLeftWin = isLeftWin;
            fingerStatus[number].IsRightWin = isRightWin;
        }

        /// <summary>
        /// 宿敵
        /// </summary>
        private void CheckHostile()
        {
            // Called on every Update before the medal checks; it only ever sets isHostile, which
            // only Reset and Initialize clear.
            if (!fingerStatus[myNumber].IsRightWin)
            {
                for (int indicator = 1; indicator < maxPlayerNumber; indicator++)
                {
                    if (!fingerStatus[indicator].IsRightWin)
                    {
                        return;
                    }
                }

                isHostile = true;
            }
        }

        /// <summary>
        /// 道を極めるメダル
        /// 連続勝利数のチェック
        /// </summary>
        private void CheckTrainingWinCount()
        {
            // The thresholds are cumulative: 50 wins set both Professional and TheTop, and 100
            // wins set all three.
            if (TrainingWinCount >= ProfessionalLevel)
            {
                isTempClearMedalType[(int)MedalType.Professional] = true;
            }

            if (TrainingWinCount >= TopLevel)
            {
                isTempClearMedalType[(int)MedalType.TheTop] = true;
            }

            if (TrainingWinCount >= GodLevel)
            {
                isTempClearMedalType[(int)MedalType.God] = true;
            }
        }

        #region アニメーションシーン

        /// <summary>
        /// 落下演出
        /// </summary>
        /// <param name="gameTime"></param>
        private void FallSprite(GameTime gameTime)
        {
            // Alpha grows by 255 / 250 = 1.02 per millisecond of the frame's Milliseconds
            // component, with the fraction dropped. For example, 16 ms adds 16.32, so the icon is
            // opaque after about 16 frames, well before it lands.
            iconAlpha
                += maxAlpha
                / (float)iconFadeInTime.TotalMilliseconds
                * gameTime.ElapsedGameTime.Milliseconds;

            if (iconAlpha >= maxAlpha)
            {
                iconAlpha = maxAlpha;
            }

            // Velocity gains 0.98 per call, so after n calls the drop is 0.98 × n(n+1)/2. 22 calls
            // give 247.94 and 23 give 270.48, which is clamped to 250, so the fall ends on the
            // 23rd call.
            iconFallVelocity += gravitationalAcceleration;

            iconYPosition += iconFallVelocity;
            if (iconYPosition >= maxYPosition)
            {
                iconYPosition = maxYPosition;

                // The cheer plays once, on landing, because the scene changes in the same step.
                GameSound.PlaySe(GameSound.Se.WinCheer);
                scene = AnimationScene.Shaking;
            }

        }

        /// <summary>
        /// 揺れる演出
        /// </summary>
        /// <param name="gameTime"></param>
        private void ShakeSprite(GameTime gameTime)
        {
            // The caption begins fading in only when the shake starts.
            stringAlpha
               += maxAlpha
               / (float)stringFadeTime.TotalMilliseconds
               * gameTime.ElapsedGameTime.Milliseconds;

            if (stringAlpha >= maxAlpha)
            {
                stringAlpha = maxAlpha;
            }

            // The shake phase advances 720 / 750 = 0.96 degrees per millisecond and the height
            // phase 0.48, so after about 750 ms the shake has run two sine periods and the height
            // one.
            iconShakeSin
                += maxShakeSin
                / (float)shakeTime.TotalMilliseconds
                * gameTime.ElapsedGameTime.Milliseconds;

            iconHeightSin
                += randomHeightSin
                / (float)shakeTime.TotalMilliseconds
                * gameTime.ElapsedGameTime.Milliseconds;

            // The first period (below 360 degrees) uses amplitudes of 5 and the second uses 2.5,
            // so the wobble shrinks.
            if (iconShakeSin < changeShakeSin)
            {
                // Abs keeps the height offset at zero or below, so the icon only bounces upward on
                // screen, twice per period.
                iconShakeHeight
                    = firstShakeHeight
                    * (float)Math.Abs(Math.Sin(MathHelper.ToRadians(iconShakeSin)));

                // Rotation is kept in degrees here and converted to radians in DrawIcon.
                iconShakeRotate
                    = firstShakeRotate
                    * (float)Math.Sin(MathHelper.ToRadians(iconShakeSin));

                iconShakeWidth
                    = firstShakeWidth
                    * (float)Math.Sin(MathHelper.ToRadians(iconShakeSin));
            }
            else
            {
                iconShakeHeight
                    = secondShakeHeight
                    * (float)Math.Abs(Math.Sin(MathHelper.ToRadians(iconShakeSin)));

                iconShakeRotate
                    = secondShakeRotate
                    * (float)Math.Sin(MathHelper.ToRadians(iconShakeSin));

                iconShakeWidth
                    = secondShakeWidth
                    * (float)Math.Sin(MathHelper.ToRadians(iconShakeSin));
            }

            iconRandomHeight
                = maxRandomHeight
                * (float)Math.Sin(MathHelper.ToRadians(iconHeightSin));

            // Every offset is zeroed on leaving the shake, so the icon rests exactly at its
            // landing position during Idle.
            if (iconShakeSin >= maxShakeSin)
            {
                iconShakeSin = 0;
                iconHeightSin = 0;
                iconShakeHeight = 0;
                iconRandomHeight = 0;
                iconShakeRotate = 0;
                iconShakeWidth = 0;
                scene = AnimationScene.Idle;
            }
        }

        /// <summary>
        /// ただ写している演出
        /// </summary>
        /// <param name="gameTime"></param>
        private void IdleScene(GameTime gameTime)
        {
            idleElapseTime += gameTime.ElapsedGameTime;

            // The comparison is strict, so the icon rests for just over 1000 ms.
            if (idleElapseTime > idleTime)
            {
                scene = AnimationScene.FadeOut;
            }
        }

        /// <summary>
        /// フェードアウト演出
        /// </summary>
        /// <param name="gameTime"></param>
        private void FadeOutSprite(GameTime gameTime)
        {
            stringAlpha
               -= maxAlpha
               / (float)stringFadeTime.TotalMilliseconds
               * gameTime.ElapsedGameTime.Milliseconds;

            if (stringAlpha <= minAlpha)
            {
                stringAlpha = minAlpha;
            }

            iconAlpha
                -= maxAlpha
                / (float)iconFadeOutTime.TotalMilliseconds
                * gameTime.ElapsedGameTime.Milliseconds;

            // The scene ends when the icon is transparent and the caption is forced to 0 with it;
            // clearing isActiveAnimation lets the next Update pick the next pending medal.
            if (iconAlpha <= minAlpha)
            {
                iconAlpha = minAlpha;
                stringAlpha = 0f;
                isActiveAnimation = false;
            }
        }

        #endregion

        /// <summary>
        /// スプライトの更新
        /// </summary>
        private void UpdateSprite()
        {
            // The byte casts truncate the float alphas, which the clamps keep within 0–255.
            iconColor.A = (byte)iconAlpha;
            stringColor.A = (byte)stringAlpha;

            iconPosition.X = iconDefaultPosition.X + iconShakeWidth;
            // Screen Y combines the anchor, the fall offset and both shake offsets, e.g. 300 + 250
            // = 550 after landing with no shake.
            iconPosition.Y
                = iconDefaultPosition.Y
                + iconYPosition
                + iconShakeHeight
                + iconRandomHeight;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // The sprite is built from the values left by the previous step before the scene
            // advances, so drawing lags the scene logic by one Update.
            UpdateSprite();

            // CheckHostile runs before the medal checks, so CheckComeBack sees a hostile state set
            // in this same Update.
            CheckHostile();
            CheckSpecialRule();

            if (isActiveAnimation)
            {
                switch (scene)
                {
                    case AnimationScene.Falling:
                        FallSprite(gameTime);
                        break;

                    case AnimationScene.Shaking:
                        ShakeSprite(gameTime);
                        break;

                    case AnimationScene.Idle:
                        IdleScene(gameTime);
                        break;

                    case AnimationScene.FadeOut:
                        FadeOutSprite(gameTime);
                        break;
                }
            }
            else
            {
                // Scans in index order, so lower-numbered medals are shown first. Marking the
                // medal in IsClearMedalType at once means each medal animates only once, and the
                // others wait for later Updates.
                for (int medalIndicator = 0; medalIndicator < maxMedalNumber; medalIndicator++)
                {
                    // 条件が達成されておりメダルを獲得していないメダルを選択する
                    if (isTempClearMedalType[medalIndicator]
                        && !IsClearMedalType[medalIndicator])
                    {
                        isActiveAnimation = true;
                        InitializeSprite();           // スプライトの初期化とシーンの設定
                        IsClearMedalType[medalIndicator] = true;
                        // Set after InitializeSprite, which would otherwise reset it to
                        // FirstSuccess.
                        activeType = (MedalType)medalIndicator;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="screenManager"></param>
        public void Draw(ScreenManager screenManager)
        {
            SpriteBatch spriteBatch = screenManager.SpriteBatch;

            spriteBatch.Begin();

            // Both sprites are drawn on every call, even with no animation running; their alphas
            // are 0 then after InitializeSprite or a finished fade-out.
            DrawIcon(spriteBatch);
            DrawString(spriteBatch);

            spriteBatch.End();

            SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
        }

        /// <summary>
        /// アイコン絵の描画
        /// </summary>
        /// <param name="spriteBatch"></param>
        private void DrawIcon(SpriteBatch spriteBatch)
        {
            Rectangle tempSourceRect = iconSourceRect;
            // Medals are laid out column by column, four per column, e.g. type 6 gives X = 128 ×
            // (6 / 4) = 128 and Y = 128 × (6 % 4) = 256.
            tempSourceRect.X = iconSourceRect.Width * ((int)activeType / maxMedalSourceRow);
            tempSourceRect.Y = iconSourceRect.Height * ((int)activeType % maxMedalSourceRow);

            spriteBatch.Draw(
                iconTexture,
                iconPosition,
                tempSourceRect,
                iconColor,
                MathHelper.ToRadians(iconShakeRotate),
                iconOrigin,
                1.0f,
                SpriteEffects.None,
                1.0f);
        }

        /// <summary>
        /// 文章の描画
        /// </summary>
        /// <param name="spriteBatch"></param>
        private void DrawString(SpriteBatch spriteBatch)
        {
            Rectangle tempSourceRect = stringSourceRect;
            // Captions are stacked in a single column of 256×32 rows, e.g. type 6 reads the row at
            // Y = 192.
            tempSourceRect.Y = stringSourceRect.Height * (int)activeType;

            spriteBatch.Draw(
                stringTexture,
                stringPosition,
                tempSourceRect,
                stringColor,
                0,
                stringOrigin,
                1.0f,
                SpriteEffects.None,
                1.0f);
        }
    }
}
