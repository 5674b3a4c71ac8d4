/*
 * Runs the table logic shared by every mode of a hand game: each seat has two hands, raises them
 * with trigger values, and the parent seat tries to call the number of raised hands. Per-seat
 * state lives in the playerStatus and playerData arrays. Seat 0 is the local player. Update
 * advances the camera, lights, finger poses and sprites every frame, and subclasses override the
 * virtual scene methods for each phase. Initialize must run before LoadContent, because
 * LoadContent reads screenManager, playerData and the camera; LoadPlayerModel and
 * InitializeBackground must both run before Draw, which draws a light-space shadow map, builds and
 * blurs a screen-space shadow mask, and then draws the room and every hand with it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System.IO;
using SkinningModel;
using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;
using StandardModelLibrary;

namespace WELBEDOR.GameBase
{
    public abstract class GameSystem
    {
        #region 各種定数

        ///////////////////////////////
        /////          各種定数      /////
        //////////////////////////////

        //全員で回れ右する時の角度
        protected const float rotatePlayerMax = 180f;
        //指を立てたと判定される「値」
        protected const float UpCountValue = 0.3f;
        //number配列上での自分の数字
        protected const int myNumber = 0;

        protected const int loseMotionLastIndex = 2;
        protected const float quickDeleteHandVelocity = 1.5f;
        protected const float normalDeleteHandVelocity = 0.6f;

        /// <summary>
        /// Starting value of decisionTimer. Initialize and ResetJudgment both restore it, so each
        /// turn's countdown begins from two seconds.
        /// </summary>
        protected readonly TimeSpan decisionCount = TimeSpan.FromSeconds(2);
        protected readonly TimeSpan judgmentWaitCount = TimeSpan.FromSeconds(3);
        protected readonly TimeSpan upCountStartTime = TimeSpan.FromMilliseconds(200);
        /// <summary>
        /// Sets how long RotatePlayer takes to bring a seat's angle from rotatePlayerMax down to
        /// zero. 180 over 600 ms is 0.3 per millisecond, so a 16 ms frame removes 4.8.
        /// </summary>
        protected readonly TimeSpan rotatePlayerTime = TimeSpan.FromMilliseconds(600);

        /// <summary>
        /// Screen position of the number selector digits, and below it the position of its backing
        /// image; LoadContent hands both to numberSelector.
        /// </summary>
        readonly Vector2 numberDrawPosition = new Vector2(575f, 520f);
        readonly Vector2 numberBackPosition = new Vector2(640f, 585f);
        /// <summary>
        /// Seat-local destination used by the public DeleteHand overload. It is rotated by the
        /// seat's RotateMtx before use, so each hand retreats along its own seat's direction.
        /// </summary>
        protected readonly Vector3 deletePosition = new Vector3(0, 25f, 80f);

        /// <summary>
        /// Seat-local rest point of a hand. FlyingHand, FallingHand and both seat moves rotate it
        /// by a seat's yaw matrix to get the world position that a hand starts from or is placed
        /// at.
        /// </summary>
        protected Vector3 defaultPosition = new Vector3(0, 25f, 40f);//デフォルトでの手の位置
        protected Vector3 upCountPosition = new Vector3(0, 18f, -5f);//数字がUPする位置
        /// <summary>
        /// Offsets for the count marker over a raised hand. AddUpCountSprite rotates them by the
        /// seat's RotateMtx and adds the hand's CountPosition. Left and right mirror each other in
        /// X.
        /// </summary>
        protected Vector3 upCountLeftPosition = new Vector3(2, 16f, -8f);//数字がUPする左手の位置
        protected Vector3 upCountRightPosition = new Vector3(-2, 16f, -8f);//数字がUPする右手の位置

        #region ハンドアニメーション用の定数郡
        // 揺れを止める
        private readonly TimeSpan returnShakeTime = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// Full-strength shake factor. ReturnShakeDefault lowers returnShakeCos from this value to
        /// zero over returnShakeTime.
        /// </summary>
        private readonly float returnMaxCos = 1f;

        /// <summary>
        /// Each sway group pairs per-hand amplitudes with the period of one full cycle.
        /// SetShakeTime picks the period, and UpdateHandMotion scales the amplitudes by the sine,
        /// or by 1 plus the sine, of the seat's shakeSin.
        /// </summary>
        private readonly Vector3 normalLeftShake = new Vector3(0, 0.5f, 0);
        private readonly Vector3 normalRightShake = new Vector3(0, 0.5f, 0);
        private readonly TimeSpan normalShakeTime = TimeSpan.FromMilliseconds(1300);

        /// <summary>
        /// The fighting sway differs between hands only in the sign of Z, so the two hands move
        /// toward opposite sides along Z on each beat.
        /// </summary>
        private readonly Vector3 fightingLeftShake = new Vector3(0.5f, 0f, -3f);
        private readonly Vector3 fightingRightShake = new Vector3(0.5f, 0f, 3f);
        private readonly TimeSpan fightingShakeTime = TimeSpan.FromMilliseconds(800);
        private const float fightingLeftShakeRotateZ = -10f;
        private const float fightingRightShakeRotateZ = -10f;

        /// <summary>
        /// The enjoy sway moves the hands in opposite directions on Y and tilts them in opposite
        /// directions on X, so one rises while the other drops.
        /// </summary>
        private readonly Vector3 enjoyLeftShake = new Vector3(0f, 1.5f, 0f);
        private readonly Vector3 enjoyRightShake = new Vector3(0f, -1.5f, 0f);
        private readonly TimeSpan enjoyShakeTime = TimeSpan.FromMilliseconds(1000);
        private const float enjoyLeftShakeRotateX = 5f;
        private const float enjoyRightShakeRotateX = -5f;

        /// <summary>
        /// The discretion sway is the slowest at 2000 ms per cycle. The hands drift apart on X and
        /// forward on Z together.
        /// </summary>
        private readonly Vector3 discretionLeftShake = new Vector3(-1f, 0f, 2f);
        private readonly Vector3 discretionRightShake = new Vector3(1f, 0f, 2f);
        private readonly TimeSpan discretionShakeTime = TimeSpan.FromMilliseconds(2000);
        private const float discretionLeftShakeRotateX = 5f;
        private const float discretionRightShakeRotateX = 5f;

        /// <summary>
        /// Footwork uses scalar amplitudes because UpdateHandMotion writes each axis on its own:
        /// sine on X and Z, and the absolute cosine on Y.
        /// </summary>
        private readonly TimeSpan footworkShakeTime = TimeSpan.FromMilliseconds(1000);
        private const float footworkShakeY = 1f;
        private const float footworkShakeX = 2f;
        private const float footworkLeftShakeZ = 2f;
        private const float footworkRightShakeZ = -2f;

        /// <summary>
        /// The roll sway pairs these X and Z amplitudes with sine and cosine, so each hand traces a
        /// loop in the XZ plane once every 1500 ms.
        /// </summary>
        private readonly Vector3 rollLeftShake = new Vector3(-1.5f, 0f, 1.5f);
        private readonly Vector3 rollRightShake = new Vector3(1.5f, 0f, 1.5f);
        private readonly TimeSpan rollShakeTime = TimeSpan.FromMilliseconds(1500);
        private const float rollLeftShakeRotateX = 5f;
        private const float rollRightShakeRotateX = 5f;
        private const float rollLeftShakeRotateZ = 5f;
        private const float rollRightShakeRotateZ = -5f;

        /// <summary>
        /// Punch groups give the punching hand large X and Z offsets scaled by 1 plus the sine,
        /// which never goes below zero. The other hand gets only a small Z sway.
        /// </summary>
        private readonly Vector3 leftPunchLeftShake = new Vector3(2f, 0, -4f);
        private readonly Vector3 leftPunchRigthShake = new Vector3(0, 0, 1f);
        private readonly TimeSpan leftPunchShakeTime = TimeSpan.FromMilliseconds(1000);
        private const float leftPunchLeftShakeRotateZ = -10f;
        private const float leftPunchRightShakeRotateZ = 10f;

        private readonly Vector3 rightPunchLeftShake = new Vector3(0, 0, 1f);
        private readonly Vector3 rightPunchRigthShake = new Vector3(-2f, 0, -4f);
        private readonly TimeSpan rightPunchShakeTime = TimeSpan.FromMilliseconds(1000);
        private const float rightPunchLeftShakeRotateZ = -10f;
        private const float rightPunchRightShakeRotateZ = 10f;

        /// <summary>
        /// The happy sway uses the same amplitudes for both hands, with a 35 Z tilt that is the
        /// largest rotation amplitude among the sway groups.
        /// </summary>
        private readonly Vector3 happyLeftShake = new Vector3(3f, 2f, 0f);
        private readonly Vector3 happyRightShake = new Vector3(3f, 2f, 0f);
        private readonly TimeSpan happyShakeTime = TimeSpan.FromMilliseconds(1000);
        private const float happyLeftShakeRotateZ = 35f;
        private const float happyRightShakeRotateZ = 35f;

        /// <summary>
        /// The drive sway bobs the hands in opposite directions on Y and tilts both hands the same
        /// way on Z.
        /// </summary>
        private readonly Vector3 driveLeftShake = new Vector3(0, 1f, 0);
        private readonly Vector3 driveRightShake = new Vector3(0, -1f, 0);
        private readonly TimeSpan driveShakeTime = TimeSpan.FromMilliseconds(1500);
        private const float driveLeftShakeRotateZ = -10f;
        private const float driveRightShakeRotateZ = -10f;

        #endregion

        // 最大の「手の状態？」
        protected const int maxHandMotionType = 10;

        #region シェイクモーション用定数郡

        // 最大のシェイクアニメーションの番号
        protected const int maxShakeMotionType = 3;

        // 通常
        private readonly Vector3 loseNormalLeftShake = new Vector3(0, 0.15f, 0);
        /// <summary>
        /// The lose shakes are short. One cycle takes 100 ms here and 70 ms for Intense and Cross.
        /// UpdateShakeMotion applies them with a plain sine to the position only.
        /// </summary>
        private readonly Vector3 loseNormalRightShake = new Vector3(0, 0.15f, 0);
        private readonly TimeSpan loseNormalShakeTime = TimeSpan.FromMilliseconds(100);

        // 激しく
        private readonly Vector3 loseIntenseLeftShake = new Vector3(-0.4f, 0, 0);
        private readonly Vector3 loseIntenseRightShake = new Vector3(0.4f, 0, 0);
        private readonly TimeSpan loseIntenseShakeTime = TimeSpan.FromMilliseconds(70);

        // クロス
        private readonly Vector3 loseCrossLeftShake = new Vector3(0, 0, 0.6f);
        private readonly Vector3 loseCrossRightShake = new Vector3(0, 0, -0.6f);
        private readonly TimeSpan loseCrossShakeTime = TimeSpan.FromMilliseconds(70);

        // 止める
        private readonly Vector3 stopLeftShake = Vector3.Zero;
        /// <summary>
        /// The Stop amplitudes are zero, so whatever the phase, UpdateShakeMotion writes zero
        /// offsets for a seat in the Stop state.
        /// </summary>
        private readonly Vector3 stopRightShake = Vector3.Zero;
        private readonly TimeSpan stopShakeTime = TimeSpan.Zero;

        #endregion

        #region 通常削除パラメーター

        // 手をフェードアウトさせ全体に補正をかける
        private readonly TimeSpan normalDeleteAlphaTime = TimeSpan.FromMilliseconds(1000);
        /// <summary>
        /// NormalDeleteHand removes this full opacity over normalDeleteAlphaTime. That is 1/1000
        /// per millisecond, about 0.016 per 16 ms frame, so a hand at Alpha 1 is gone after about
        /// 63 such frames.
        /// </summary>
        private const float maxAlpha = 1f;
        /// <summary>
        /// Added to DeletePosition.Z once per call, without scaling by elapsed time, so the drift
        /// speed follows the frame rate.
        /// </summary>
        private const float normalDeleteVelocityZ = 0.5f;

        #endregion

        #region コルクスクリュー削除用

        // 削除
        private readonly Vector3 corkscrewDeletePosition = new Vector3(0, 2f, -0.9f);
        /// <summary>
        /// The corkscrew phase DeleteSin grows 90 per 1000 ms. It reaches 45 after 500 ms, and only
        /// then does the 400 ms alpha fade start, so a full corkscrew lasts about 900 ms.
        /// </summary>
        private readonly TimeSpan corkscrewDeleteTime = TimeSpan.FromMilliseconds(1000);
        private const float corkscrewDeleteRightRotateX = 90f;
        private const float corkscrewDeleteRightRotateZ = 180f;
        private const float corkscrewDeleteLeftRotateX = 90f;
        private const float corkscrewDeleteLeftRotateZ = -180f;
        private readonly TimeSpan corkscrewDeleteAlphaTime = TimeSpan.FromMilliseconds(400);
        /// <summary>
        /// Phase gained over corkscrewDeleteTime. CorkscrewDeleteHand feeds the phase in degrees
        /// into the sine and cosine that shape the path and the spin.
        /// </summary>
        private const float corkscrewDeleteSin = 90f;

        #endregion

        #region モーションに使う定数たち

        // 各モーション用の定数
        private const float motionSpeedValue = 1.5f;
        /// <summary>
        /// Keyframe playback rates relative to game time. The normal rate of 1.5 moves the pose 24
        /// ms of the take per 16 ms frame. This quick rate of 2 moves 32 ms and is used while
        /// isQuickMotion is set.
        /// </summary>
        private const float quickMotionSpeedValue = 2f;

        #endregion

        #region 飛んでくるモーション用定数郡

        // 飛んでくるモーション用の定数郡
        private readonly TimeSpan flyingTime = TimeSpan.FromMilliseconds(700);//Sin上で山が一つできるまでの時間
        private readonly TimeSpan flyingIdleTime = TimeSpan.FromMilliseconds(1000);//停止する時間
        private const float flyingMaxHeight = 20f;//最も高い位置に来た時の値
        private const float flyingMinHeight = 10f;//最も低い位置に来た時の値
        private const float flyingMaxSin = 360f;//一周する大きさ
        private const float flyingHalfSin = 180f;//半分の大きさ
        private readonly Vector3 flyingPositionLeft = new Vector3(-40f, 10f, 40f);//ハンドが飛んでいく最終的な位置
        private readonly Vector3 flyingPositionRight = new Vector3(40f, 10f, 40f);//ハンドが飛んでいく最終的な位置
        /// <summary>
        /// Roll a flying hand reaches by the end of flyingTime. FlyingHand uses it positive for the
        /// left hand and negative for the right, and passing it ends the flight.
        /// </summary>
        private const float flyingMaxRotateZ = 90f;

        #endregion

        #region 落ちてくるモーション用定数郡

        // 落ちてくるモーション用定数郡
        private readonly TimeSpan fallingIdleTime = TimeSpan.FromMilliseconds(1000);//待機時間
        private const float fallingVeloCity = 0.1f;//落下時の定速値
        private const float fallingHeight = -18f;//跳ね始める高さ
        private readonly TimeSpan fallingRotateTime = TimeSpan.FromMilliseconds(250);//スピン時間
        private const float fallingBoundHeight = 8;//バウンドする振幅
        private readonly TimeSpan fallingBoundTime = TimeSpan.FromMilliseconds(500);//バウンドする時間
        private const float fallingBoundSin = 360f;//Sinで一周する値
        private const float fallingMaxRotateZ = 90f;//Zへの回転上限
        private readonly Vector3 fallingLeftPosition = new Vector3(-10f, 28f, 40f);//落ちて行く左ハンドの目標位置
        private readonly Vector3 fallingRightPosition = new Vector3(10f, 28f, 40f);//落ちて行く右ハンドの目標位置

        private const float maxDegrees = 360f;

        #endregion

        #region 下にフェードアウトする用定数

        protected readonly TimeSpan alphaStartTime = TimeSpan.FromMilliseconds(250);
        /// <summary>
        /// Alpha removed per call by the public DeleteHand once the hand is within alphaStart of
        /// its target. The amount is per call, so the fade follows the frame count.
        /// </summary>
        protected float handSubAlpha = 0.03f;
        protected const float alphaStart = 20f; //フェードアウトが始まる高さの基準

        #endregion

        #endregion

        #region プロパティ
        /// <summary>
        /// プロパティ
        /// </summary>

        protected Camera camera = new Camera();
        /// <summary>
        /// Angle step for the seat moves. SubPlayerMoveCircle turns a seat by this much per call.
        /// SubPlayerMoveStraight turns by half of it and moves the hand one unit per call.
        /// </summary>
        private float rotateVelocity = 2f;

        private Random rand;
        protected ScreenManager screenManager;

        // プレイヤーのデータ用構造体
        protected PlayerData[] playerData;

        protected ContentManager Content { get; private set; }
        protected Layout Layout { get; private set; }

        protected SkinModel playerModelLeft;
        protected SkinModel playerModelRight;
        Matrix backgroundMatrix = Matrix.Identity;

        /// <summary>
        /// Per-seat transform and animation state of length GameRule.PlayerNumber, created by
        /// InitModel. Index myNumber (0) is the local player, and most loops skip seats whose
        /// Enable is false.
        /// </summary>
        protected PlayerStatus[] playerStatus;

        /// <summary>
        /// Voice set per seat. Seat 0 takes the profile setting and the others get a random value
        /// from 0 to 5 in Initialize; StartIsseno plays the parent seat's entry.
        /// </summary>
        protected int[] voiceType;

        //各ナンバー用のプロパティ
        protected NumberSelector numberSelector;
        protected SuccessSpriteAnimation successSprite;
        protected DecisionCallSpriteAnimation decideMyCallSprite;
        protected ResultSpriteAnimation resultSprite;
        protected CallSpriteAnimation callSprite;
        protected FightCallSpriteAnimation fightCallSprite;
        protected UpCountSprite upCountSprite;
        protected GameStartSpriteAnimation gameStartSprite;
        protected ParentNameSpriteAnimation parentNameSprite;
        protected MedalSpriteAnimation medalSprite;
        protected DecideCallSprite decideCallSprite;
        protected ParentSelectSprite parentSelectSprite;
        protected PlayerIconSprite playerIconSprite;
        /// <summary>
        /// While started, Update copies its target and position into camera, overriding the
        /// camera's own placement on those frames.
        /// </summary>
        protected GameStartCameraMotion cameraMotion = new GameStartCameraMotion();
        protected NumberSelectTimeLimitter timeLimitter;

        Vector3 ambientColor = new Vector3(0.2f);

        /// <summary>
        /// Three point lights with the same start point and red, green and blue colours. InitLight
        /// rebuilds them 0, 120 and 240 degrees apart around Y, and RotationPointLights keeps
        /// turning them.
        /// </summary>
        SkinningModel.Light Light1 = new SkinningModel.Light(new Vector3(0, 50f, 60), new Vector3(1f, 0f, 0f), new Vector3(1f, 0f, 0f), 500f);
        SkinningModel.Light Light2 = new SkinningModel.Light(new Vector3(0, 50f, 60), new Vector3(0, 1f, 0), new Vector3(0, 1f, 0), 500f);
        SkinningModel.Light Light3 = new SkinningModel.Light(new Vector3(0, 50f, 60), new Vector3(0, 0, 1f), new Vector3(0, 0, 1f), 500f);

        /// <summary>
        /// Starting yaw of each coloured light in degrees. InitLight applies these once when it
        /// places the lights.
        /// </summary>
        float rotateY1 = 0f;
        float rotateY2 = 120f;
        float rotateY3 = 240f;

        /// <summary>
        /// A fourth light with zero diffuse and specular colours, so it adds no colour in either
        /// mode. Both hand and room effects still receive it.
        /// </summary>
        SkinningModel.Light Light4 = new SkinningModel.Light(new Vector3(0f, 40f, 100f), new Vector3(0f), new Vector3(0f), 1000f);

        /// <summary>
        /// True outside the tutorial. Update spins the point lights only while this holds, which
        /// matches InitLight arranging the coloured ring only outside the tutorial.
        /// </summary>
        bool IsRotateLight
        {
            get { return (GameRule.CurrentGameMode == GameRule.GameMode.Tutorial) ? false : true; }
        }

        StandardModelLibrary.StandardModel background;
        /// <summary>
        /// Directional light passed to the room effect every frame. InitLight points it from
        /// lightPosition toward the origin.
        /// </summary>
        DirectionalLight directionalLight = new DirectionalLight();
        Matrix backgroundWorld = Matrix.Identity;

        /// <summary>
        /// Frames since the current scene began. Initialize sets it to -1 and Update adds one per
        /// frame, so after the first Update it is 0 and IsSceneFirstFrame holds. Setting it back to
        /// -1 before the next Update gives a scene a first frame again.
        /// </summary>
        protected int sceneTimer;
        /// <summary>
        /// Seat whose hand is being taken off. The success handlers set it to the parent, and
        /// RemoveScene, RemoveLeftHand, RemoveRightHand and SubPlayerMoveCircle read it.
        /// </summary>
        protected int deleteNumber;
        protected TimeSpan deleteHandTimeCount;
        /// <summary>
        /// Set by FirstSuccessProcess and cleared by RemoveRightHand once the right hand is gone.
        /// RemoveRightHand does nothing while it is false.
        /// </summary>
        protected bool isHandMove = false;
        // クイックモード(貴族タイプの時)フラグ
        protected bool isQuickMotion;

        // 宣言速度
        protected CallSpeed callSpeed;

        // 現在のターンの情報
        protected GameTurnParameter turnParameter;

        /// <summary>
        /// Seat count used as the divisor for seat angles in the two seat moves. Initialize sets it
        /// to GameRule.PlayerNumber.
        /// </summary>
        protected int nowPlayerNumber;
        /// <summary>
        /// Most hands that can still be raised this turn. NumberSelectScene refreshes it from
        /// MaxUpFinger and copies it into the selector.
        /// </summary>
        private int maxFinger;

        /// <summary>
        /// Seat whose turn it is to call. ChangeParent moves it to the next enabled seat, and
        /// RandomSelectParent sets it to any seat index.
        /// </summary>
        protected int parentNumber;

        /// <summary>
        /// Forwards to GameRule.IsGameStart, so the flag is shared through that static state.
        /// UnloadContent clears it.
        /// </summary>
        protected bool IsGameStart { get { return GameRule.IsGameStart; } set { GameRule.IsGameStart = value; } }

        protected bool IsPlayerMove { get; set; }

        protected TimeSpan decisionTimer;
        /// <summary>
        /// Gaussian-blurred copy of shadowMask. Draw passes its texture to both the room pass and
        /// the hand pass as their shadow input.
        /// </summary>
        RenderTarget2D blurredTexture;

        /// <summary>
        /// Size of each name texture. drawStringPosition is its centre, and the black shadow copy
        /// sits 2 pixels right and 2 pixels down from it.
        /// </summary>
        readonly Vector2 renderTargetSize = new Vector2(256, 256);
        readonly Vector2 drawStringPosition = new Vector2(128, 128);
        readonly Vector2 drawStringShadowPosition = new Vector2(130, 130);

        protected Vector2 successImagePosition;
        protected TimeSpan judgmentWaitTimer;
        /// <summary>
        /// Reset to false by ResetJudgment at the start of each turn, together with the other
        /// per-turn flags and timers.
        /// </summary>
        protected bool isJudgmentComplete = false;
        /// <summary>
        /// While true, ResultScene plays the lose motion each frame. PlayLoseHandMotion clears it.
        /// </summary>
        protected bool isPlayLoseMotion;

        protected RoomVariety Room { get; set; }
        /// <summary>
        /// One texture per seat holding the rendered name. LoadContent sizes the array and
        /// CreateNameTexture fills it.
        /// </summary>
        protected Texture2D[] NameTexture { get; private set; }

        #endregion

        /// <summary>
        /// Tells CorkscrewDeleteHand which hand it moves, since the left and right hands spin in
        /// opposite Z directions.
        /// </summary>
        enum HandType
        {
            Left,
            Right,
        }

        /// <summary>
        /// Only stores the content manager. Everything else is set up by Initialize and
        /// LoadContent.
        /// </summary>
        protected GameSystem(ContentManager content)
        {
            Content = content;
        }

        #region グラフィック用各変数
        /// <summary>
        /// Per-seat arrays sized by LoadModel and filled slot by slot in LoadPlayerModel. All seats
        /// share one left and one right SkinModel, so the skin textures carry each seat's own bone
        /// pose to the shader.
        /// </summary>
        GameUtility.HandModelTexture[] handModelTexture;

        FlipTexture2D[] skinTextureLeft;
        FlipTexture2D[] skinTextureRight;
        /// <summary>
        /// Reusable per-seat parameter blocks for the three hand passes. Draw and RenderShadowMap
        /// fill them for the left hands, draw, then fill them again for the right hands.
        /// </summary>
        HandDrawParameter[] handDrawParameter;
        HandDepthDrawParameter[] handDepthDrawParameter;
        HandScreenSpaceDepthDrawParameter[] handScreenSpaceDepthDrawParameter;

        SpriteFont playerIconFont;

        /// <summary>
        /// Shadow light position, 180 units above the origin. That is inside the 185 far plane
        /// InitLight gives the light projection, so the floor still falls within it.
        /// </summary>
        readonly Vector3 lightPosition = new Vector3(0.1f, 180f, 0f);
        Matrix lightView = Matrix.Identity;
        Matrix lightProjection = Matrix.Identity;
        /// <summary>
        /// Converts clip-space coordinates into shadow-map texture coordinates. Initialize builds
        /// it, and Update and the room passes multiply it onto view-projections.
        /// </summary>
        Matrix lightProjToTexture = Matrix.Identity;

        /// <summary>
        /// Recomputed every Update: the camera view times projection, and that product followed by
        /// lightProjToTexture, used to sample the screen-space shadow mask.
        /// </summary>
        Matrix cameraViewProjcetion;
        Matrix cameraViewProjcetionTexture;

        /// <summary>
        /// Light view times projection, and its texture-space form used to sample the shadow map.
        /// Update rebuilds both each frame.
        /// </summary>
        Matrix lightViewProjection;
        Matrix lightViewProjectionTexture;

        /// <summary>
        /// Seat names. CreateNameTexture and NumberSelectScene index it by seat, so it must be
        /// filled for every seat before they run.
        /// </summary>
        protected string[] playerName;

        GaussianFilter gaussianFilter;

        /// <summary>
        /// Screen-space shadow mask, written by the depth passes in Draw and then blurred into
        /// blurredTexture. Both are ShadowMaskSize pixels square.
        /// </summary>
        RenderTarget2D shadowMask;
        const int ShadowMaskSize = 512;
        #endregion

        /// <summary>
        /// Reads screenManager, playerData and the camera matrices, so Initialize must run first.
        /// After it, LoadPlayerModel can fill each seat.
        /// </summary>
        public virtual void LoadContent()
        {
            var device = screenManager.GraphicsDevice;
            LoadModel();
            numberSelector = new NumberSelector("Game2DTexture\\NumberSelectorImage", 128, 128);
            foreach (var dat in playerData)
            {
                // Adds two per seat, one for each hand. For example, four seats add 8.
                // NumberSelectScene later sets the maximum to MaxUpFinger's count on every call.
                numberSelector.MaxNumber += 2;
            }
            numberSelector.Position = numberDrawPosition;
            numberSelector.BackImagePosition = numberBackPosition;
            numberSelector.LoadContent(screenManager, Content);

            LoadSprite();
            Layout = new Layout(screenManager.Game.GraphicsDevice.Viewport);
            // Anchors the success banner at the top centre of the viewport at half the layout's
            // scale; FirstSuccessProcess and WinProcess use this position.
            successImagePosition = Layout.Place(Vector2.Zero, 0, 0.5f, Alignment.TopCenter);

            gaussianFilter = new GaussianFilter(device, Content);
            // Both mask targets copy the multisample settings of the current depth buffer, so that
            // buffer can stay bound while Draw renders into them.
            shadowMask = new RenderTarget2D(device, ShadowMaskSize, ShadowMaskSize,
                1, SurfaceFormat.Color, device.DepthStencilBuffer.MultiSampleType, device.DepthStencilBuffer.MultiSampleQuality);
            blurredTexture = new RenderTarget2D(device, ShadowMaskSize, ShadowMaskSize,
                1, SurfaceFormat.Color, device.DepthStencilBuffer.MultiSampleType, device.DepthStencilBuffer.MultiSampleQuality);

            // One slot per seat. CreateNameTexture fills the slots and hands the array to
            // playerIconSprite.
            NameTexture = new Texture2D[(GameRule.PlayerNumber)];
            playerIconFont = Content.Load<SpriteFont>("GameFont\\GamerTagFont");

            rand = new Random();
        }

        /// <summary>
        /// Creates and loads every sprite. The billboard sprites capture camera.View and
        /// camera.Projection here, so InitCamera, called from Initialize, must have run.
        /// </summary>
        private void LoadSprite()
        {
            successSprite = new SuccessSpriteAnimation();
            successSprite.LoadContent(screenManager, Content);
            successSprite.Initialize();
            resultSprite = new ResultSpriteAnimation();
            resultSprite.LoadContent(screenManager, Content);
            resultSprite.Initialize();
            callSprite = new CallSpriteAnimation();
            callSprite.LoadContent(screenManager, Content);
            decideMyCallSprite = new DecisionCallSpriteAnimation();
            decideMyCallSprite.LoadContent(screenManager, Content);
            fightCallSprite = new FightCallSpriteAnimation();
            fightCallSprite.LoadContent(screenManager, Content);
            fightCallSprite.Initialize();
            upCountSprite = new UpCountSprite(camera.View, camera.Projection);
            upCountSprite.LoadContent(screenManager, Content);
            upCountSprite.Initialize();
            gameStartSprite = new GameStartSpriteAnimation();
            gameStartSprite.LoadContent(screenManager, Content);
            gameStartSprite.Initialize();
            parentNameSprite = new ParentNameSpriteAnimation();
            parentNameSprite.LoadContent(screenManager, Content);
            parentNameSprite.Initialize();
            medalSprite = new MedalSpriteAnimation(GameRule.PlayerNumber);
            medalSprite.LoadContent(Content);
            medalSprite.Initialize();
            medalSprite.InitializeStatic();

            decideCallSprite = new DecideCallSprite(camera.View, camera.Projection);
            decideCallSprite.LoadContent(screenManager);

            parentSelectSprite = new ParentSelectSprite(camera.View, camera.Projection, GameRule.PlayerNumber);
            parentSelectSprite.LoadContent(screenManager);

            playerIconSprite = new PlayerIconSprite(camera.View, camera.Projection);
            playerIconSprite.LoadContent(screenManager);

            timeLimitter = new NumberSelectTimeLimitter();
            timeLimitter.LoadContent(Content);
            timeLimitter.Initialize();
        }


        /// <summary>
        /// Loads the one left and one right hand model that every seat shares, and sizes the
        /// per-seat arrays. Their slots stay null until LoadPlayerModel fills them.
        /// </summary>
        private void LoadModel()
        {
            playerModelLeft = screenManager.Game.Content.Load<SkinModel>("GameModel\\Hand\\l_hand");
            playerModelRight = screenManager.Game.Content.Load<SkinModel>("GameModel\\Hand\\r_hand");

            skinTextureLeft = new FlipTexture2D[(GameRule.PlayerNumber)];
            skinTextureRight = new FlipTexture2D[(GameRule.PlayerNumber)];
            handModelTexture = new HandModelTexture[(GameRule.PlayerNumber)];
            handDrawParameter = new HandDrawParameter[(GameRule.PlayerNumber)];
            handDepthDrawParameter = new HandDepthDrawParameter[(GameRule.PlayerNumber)];
            handScreenSpaceDepthDrawParameter = new HandScreenSpaceDepthDrawParameter[(GameRule.PlayerNumber)];
        }

        /// <summary>
        /// Fills seat index's slots: two skin textures for its bone transforms, its texture set and
        /// its draw parameter blocks. isLoserDog chooses the lose textures over the rank-based
        /// ones.
        /// </summary>
        public void LoadPlayerModel(int index, ContentManager content, GameRule.Rank rank, bool isLoserDog)
        {
            skinTextureLeft[index] = new FlipTexture2D(screenManager.Game.GraphicsDevice, 64, 1, 1,
                TextureUsage.Linear, SurfaceFormat.Vector4, 2);
            skinTextureRight[index] = new FlipTexture2D(screenManager.Game.GraphicsDevice, 64, 1, 1,
                TextureUsage.Linear, SurfaceFormat.Vector4, 2);

            handModelTexture[index] = new HandModelTexture();
            handDrawParameter[index] = new HandDrawParameter();
            handDepthDrawParameter[index] = new HandDepthDrawParameter();
            handScreenSpaceDepthDrawParameter[index] = new HandScreenSpaceDepthDrawParameter();

            if (!isLoserDog)
            {
                LoadHandModel(index, content, rank, playerModelLeft);
                LoadHandModel(index, content, rank, playerModelRight);
                return;
            }

            LoadLoseHandModel(index, content, playerModelLeft);
            LoadLoseHandModel(index, content, playerModelRight);
        }

        protected void LoadHandModel(int index, ContentManager content, GameRule.Rank rank, SkinModel model)
        {
            // Builds the seat's hand and wrist maps through HandModelTexture.Create, using the
            // rank to choose them.
            handModelTexture[index].Create(screenManager, content, rank);
        }

        protected void LoadLoseHandModel(int index, ContentManager content, SkinModel model)
        {
            // Builds the seat's maps through CreateLoseTexture, the path LoadPlayerModel takes for
            // a losing seat.
            handModelTexture[index].CreateLoseTexture(screenManager,content);
        }

        #region 背景と光源情報管理
        /// <summary>
        /// InitLight must come before LoadBackground, because LoadBackground copies Light1 to
        /// Light4 into the room effects as they stand at that point.
        /// </summary>
        protected void InitializeBackground(ContentManager content, RoomVariety room)
        {
            Room = room;
            InitLight();
            LoadBackground(content, room);
        }

        private void LoadBackground(ContentManager content, RoomVariety room)
        {
            // Any room other than Coliseum loads room_01.
            string str = "room_01";

            if (room == RoomVariety.Normal)
            {
                str = "room_01";
            }
            else if (room == RoomVariety.Coliseum)
            {
                str = "room_02";
            }

            background = content.Load<StandardModel>("GameModel\\" + str);
            foreach (StandardModelPart part in background.ModelParts)
            {
                // These values are set once at load. DrawBackgroundModel copies the lights again
                // every frame, so the rotating lights still reach the room.
                part.Effect.AmbientColor = ambientColor;
                part.Effect.Alpha = 1f;

                part.Effect.Light1.Position = Light1.Position;
                part.Effect.Light1.DiffuseColor = Light1.DiffuseColor;
                part.Effect.Light1.SpecularColor = Light1.SpecularColor;
                part.Effect.Light1.SpecularPower = Light1.SpecularPower;
                part.Effect.Light1.Attenuation = Light1.AttenuationParameter;

                part.Effect.Light2.Position = Light2.Position;
                part.Effect.Light2.DiffuseColor = Light2.DiffuseColor;
                part.Effect.Light2.SpecularColor = Light2.SpecularColor;
                part.Effect.Light2.SpecularPower = Light2.SpecularPower;
                part.Effect.Light2.Attenuation = Light2.AttenuationParameter;

                part.Effect.Light3.Position = Light3.Position;
                part.Effect.Light3.DiffuseColor = Light3.DiffuseColor;
                part.Effect.Light3.SpecularColor = Light3.SpecularColor;
                part.Effect.Light3.SpecularPower = Light3.SpecularPower;
                part.Effect.Light3.Attenuation = Light3.AttenuationParameter;

                part.Effect.Light4.Position = Light4.Position;
                part.Effect.Light4.DiffuseColor = Light4.DiffuseColor;
                part.Effect.Light4.SpecularColor = Light4.SpecularColor;
                part.Effect.Light4.SpecularPower = Light4.SpecularPower;
                part.Effect.Light4.Attenuation = Light4.AttenuationParameter;

                // DrawBackgroundModel overwrites this every frame with the width of the mask
                // texture it receives.
                part.Effect.ShadowMapSize = 1024f;
            }
        }
        #endregion

        #region ネーム取得
        /// <summary>
        /// 文字列を与えると、その文字列を描画したテクスチャを作る
        /// </summary>
        /// <param name="name">名前</param>
        /// <returns>名前が描かれているテクスチャ</returns>
        protected Texture2D DrawNameToRenderTarget(string name)
        {
            // Draws the name into a new 256 by 256 target with its own depth buffer. It swaps the
            // device's depth buffer for the duration and returns the target's texture, so each
            // call allocates new targets.
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            Vector2 origin = Vector2.Zero;
            RenderTarget2D renderTarger = new RenderTarget2D(screenManager.GraphicsDevice, (int)renderTargetSize.X, (int)renderTargetSize.Y, 1, SurfaceFormat.Color);
            DepthStencilBuffer stencil = new DepthStencilBuffer(screenManager.GraphicsDevice, (int)renderTargetSize.X, (int)renderTargetSize.Y, DepthFormat.Depth24Stencil8);

            DepthStencilBuffer originalDSB = screenManager.GraphicsDevice.DepthStencilBuffer;

            screenManager.GraphicsDevice.SetRenderTarget(0, renderTarger);
            screenManager.GraphicsDevice.DepthStencilBuffer = stencil;
            // The transparent clear leaves every pixel outside the glyphs empty, so the name can
            // be laid over other images.
            screenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.TransparentBlack, 1f, 0);

            // Setting the origin to half the measured size centres the text on its position. For
            // example, text 100 wide drawn at (128, 128) spans X 78 to 178.
            float halfWidth = playerIconFont.MeasureString(name).X / 2.0f;
            float halfHeight = playerIconFont.MeasureString(name).Y / 2.0f;

            origin.X = halfWidth;
            origin.Y = halfHeight;

            spriteBatch.Begin();
            // The black copy is drawn first, 2 pixels down and right, and the white copy on top
            // gives the name a drop shadow.
            spriteBatch.DrawString(playerIconFont, name, drawStringShadowPosition, Color.Black, 0f, origin, 1.0f, SpriteEffects.None, 1f);
            spriteBatch.DrawString(playerIconFont, name, drawStringPosition, Color.White, 0f, origin, 1.0f, SpriteEffects.None, 1f);
            spriteBatch.End();
            SpriteBatchHelper.Restore(screenManager.GraphicsDevice);

            // Puts back the device's depth buffer before unbinding the target, so later rendering
            // uses the screen's buffer again.
            screenManager.GraphicsDevice.DepthStencilBuffer = originalDSB;
            screenManager.GraphicsDevice.SetRenderTarget(0, null);

            // In XNA the target is unbound before GetTexture, which is why the device's target 0
            // was reset to null just above.
            return renderTarger.GetTexture();
        }
        #endregion

        /// <summary>
        /// Disposes what LoadContent, LoadModel and LoadPlayerModel created and nulls each field,
        /// so anything already released is skipped. It indexes skinTextureLeft and
        /// skinTextureRight, so LoadContent must have run.
        /// </summary>
        public virtual void UnloadContent()
        {
            IsGameStart = false;

            if (numberSelector != null)
            {
                numberSelector.Dispose();
                numberSelector = null;
            }

            if (successSprite != null)
            {
                successSprite.Dispose();
                successSprite = null;
            }

            if (resultSprite != null)
            {
                resultSprite.Dispose();
                resultSprite = null;
            }

            if (callSprite != null)
            {
                callSprite.Dispose();
                callSprite = null;
            }

            if (decideCallSprite != null)
            {
                decideCallSprite.Dispose();
                decideCallSprite = null;
            }

            if (decideMyCallSprite != null)
            {
                decideMyCallSprite.Dispose();
                decideMyCallSprite = null;
            }

            if (decideMyCallSprite != null)
            {
                decideMyCallSprite.Dispose();
                decideMyCallSprite = null;
            }

            if (parentSelectSprite != null)
            {
                parentSelectSprite.Dispose();
                parentSelectSprite = null;
            }

            if (playerIconSprite != null)
            {
                playerIconSprite.Dispose();
                playerIconSprite = null;
            }

            if (fightCallSprite != null)
            {
                fightCallSprite.Dispose();
                fightCallSprite = null;
            }

            // Releases each seat's pair of skin textures. Slots that LoadPlayerModel never filled
            // are null and are skipped.
            for(int i = 0; i < GameRule.PlayerNumber; i++)
            {
            if (skinTextureLeft[i] != null)
            {
                skinTextureLeft[i].Dispose();
                skinTextureLeft[i] = null;
            }
            if (skinTextureRight[i] != null)
            {
                skinTextureRight[i].Dispose();
                skinTextureRight[i] = null;
            }
            }

            if (playerModelLeft != null)
            {
                playerModelLeft.Dispose();
                playerModelLeft = null;
            }
            if (playerModelRight != null)
            {
                playerModelRight.Dispose();
                playerModelRight = null;
            }

            if (gaussianFilter != null)
            {
                gaussianFilter.Dispose();
                gaussianFilter = null;
            }

            if (shadowMask != null)
            {
                shadowMask.Dispose();
                shadowMask = null;
            }

            if (blurredTexture != null)
            {
                blurredTexture.Dispose();
                blurredTexture = null;
            }
        }

        public virtual void Initialize(ScreenManager screenManager)
        {
            // Every later method reaches the device, the game and the sprite batch through this
            // field, so it is stored first.
            this.screenManager = screenManager;

            turnParameter = new GameTurnParameter();
            nowPlayerNumber = 0;
            playerData = new PlayerData[(GameRule.PlayerNumber)];

            // nowPlayerNumber becomes the full seat count here. It sizes voiceType and is the
            // divisor for the seat angles.
            nowPlayerNumber = (GameRule.PlayerNumber);

            voiceType = new int[nowPlayerNumber];
            voiceType[0] = Profile.VoiceType;
            var prand = new Random();
            // Seat 0 keeps the profile voice, and each other seat gets Next(6), a value from 0 to
            // 5.
            for (int i = 1; i < nowPlayerNumber; i++)
            {
                voiceType[i] = prand.Next(6);
            }
            
            turnParameter.SelectedNumber = myNumber;
            decisionTimer = decisionCount;
            judgmentWaitTimer = TimeSpan.Zero;

            IsPlayerMove = false;
            isHandMove = false;
            callSpeed = CallSpeed.Normal;

            // Set to -1 so that the first Update brings it to 0 and the scene methods see their
            // first frame.
            sceneTimer = -1;

            InitModel();

            InitCamera();

            // Maps clip-space X and Y from -1..1 to texture 0..1 with Y flipped, plus half a texel
            // of a 1024 map: halfTexel is 0.5 + 0.00048828125. For x = -1 and w = 1 this gives
            // 0.00049. The zero Z column drops depth from the result.
            const float halfTexel = 0.5f + (0.5f / 1024f);
            lightProjToTexture = new Matrix(
                0.5f, 0, 0, 0,
                0, -0.5f, 0, 0,
                0, 0, 0, 0,
                halfTexel, halfTexel, 0, 1);
        }

        #region 初期化

        /// <summary>
        /// Sets the shadow light's view and projection and the point lights for the current mode.
        /// InitializeBackground calls it before the room effects copy the lights.
        /// </summary>
        private void InitLight()
        {
            directionalLight.Direction = Vector3.Down;
            directionalLight.DiffuseColor = new Vector3(0.4f);
            directionalLight.SpecularColor = Vector3.Zero;
            directionalLight.SpecularPower = 2000f;

            // Place the light such that it is pointing at the player from punctual light.
            directionalLight.Direction = Vector3.Zero - lightPosition;
            directionalLight.Direction.Normalize();
            // Use an arbitrary up vector that is not parallel to the light direction
            var up = Vector3.Cross(directionalLight.Direction, Vector3.Right);

            // Create a view matrix that looks at the player from the light's position
            lightView = Matrix.CreateLookAt(lightPosition, Vector3.Zero, up);

            // A 90 degree field of view with near 50 and far 185 covers the scene from 180 units
            // up. Because the direction is almost straight down, Cross(direction, Right) comes out
            // as +Z for the up vector.
            lightProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2,
                                                                       1.0f,
                                                                       50f, 185f);

            // Outside the tutorial, three coloured lights are rebuilt at their start yaws. Only
            // their constant attenuation term is non-zero.
            if (GameRule.CurrentGameMode != GameRule.GameMode.Tutorial)
            {
                Light1 = new SkinningModel.Light(new Vector3(0, 50f, 60), new Vector3(1f, 0f, 0f), new Vector3(1f, 0f, 0f), 500f);
                rotateY1 = 0f;
                Light2 = new SkinningModel.Light(new Vector3(0, 50f, 60), new Vector3(0, 1f, 0), new Vector3(0, 1f, 0), 500f);
                rotateY2 = 120f;
                Light3 = new SkinningModel.Light(new Vector3(0, 50f, 60), new Vector3(0, 0, 1f), new Vector3(0, 0, 1f), 500f);
                rotateY3 = 240f;
                Light4 = new SkinningModel.Light(new Vector3(0f, 40f, 100f), new Vector3(0f), new Vector3(0f), 1000f);

                Light1.Kconstant = 1.4f;
                Light1.Klinear = 0f;
                Light1.Kquadratic = 0f;

                Light2.Kconstant = 1.4f;
                Light2.Klinear = 0f;
                Light2.Kquadratic = 0f;

                Light3.Kconstant = 1.4f;
                Light3.Klinear = 0f;
                Light3.Kquadratic = 0f;

                // Rotating (0, 50, 60) about Y by 120 degrees gives about (52, 50, -30), and by
                // 240 degrees about (-52, 50, -30), so the three lights start evenly spaced.
                Light1.Position = Vector3.Transform(Light1.Position, Matrix.CreateRotationY(MathHelper.ToRadians(rotateY1)));
                Light2.Position = Vector3.Transform(Light2.Position, Matrix.CreateRotationY(MathHelper.ToRadians(rotateY2)));
                Light3.Position = Vector3.Transform(Light3.Position, Matrix.CreateRotationY(MathHelper.ToRadians(rotateY3)));
            }
            else
            {
                // The tutorial uses a single white overhead light. Lights 2 to 4 have zero colours
                // and add nothing.
                Light1 = new SkinningModel.Light(new Vector3(0f, 100f, 0f), new Vector3(1f, 1f, 1f), new Vector3(0.5f, 0.5f, 0.5f), 2000f);
                Light2 = new SkinningModel.Light(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0), new Vector3(0, 0f, 0f), 1000f);
                Light3 = new SkinningModel.Light(new Vector3(0f, 0f, 0f), new Vector3(0f, 0, 0), new Vector3(0, 0f, 0f), 1000f);
                Light4 = new SkinningModel.Light(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), 1000f);

                Light1.Kconstant = 1;
                Light1.Klinear = 0;
                Light1.Kquadratic = 0;
            }
        }

        private void InitModel()
        {
            // Each seat is initialised twice: once plainly and once with its yaw. Four seats get
            // 0, 90, 180 and 270, and three seats get 0, 120 and 240.
            playerStatus = new PlayerStatus[(GameRule.PlayerNumber)];
            for (int i = 0; i < (GameRule.PlayerNumber); i++)
            {
                playerStatus[i].Initialize();
                playerStatus[i].Initialize(360f / (GameRule.PlayerNumber) * i);
            }
        }

        private void InitCamera()
        {
            // Outside Training the camera looks down from (-55, 88, -55) at a point 20 above the
            // centre. Training puts it in front at (0, 20, 92), looking at height 28.
            if (GameRule.CurrentGameMode != GameRule.GameMode.Training)
            {
                camera.Initialize(MathHelper.ToRadians(50.0f),
                                        (float)screenManager.GraphicsDevice.Viewport.Width / (float)screenManager.GraphicsDevice.Viewport.Height,
                                        1.0f,
                                        500.0f
                                        , new Vector3(-55, 88f, -55)
                                        , new Vector3(0, 20f, 0)
                                        );
            }
            else
            {
                camera.Initialize(MathHelper.ToRadians(50.0f),
                                        (float)screenManager.GraphicsDevice.Viewport.Width / (float)screenManager.GraphicsDevice.Viewport.Height,
                                        1.0f,
                                        500.0f
                                        , new Vector3(0, 20f, 92)
                                        , new Vector3(0, 28f, 0)
                                        );
            }
        }

        #endregion

        protected bool IsSceneFirstFrame()
        {
            // True only on the frame where sceneTimer has just gone from -1 to 0.
            return (sceneTimer == 0) ? true : false;
        }

        protected void CreateNameTexture()
        {
            // Needs playerName filled for every seat and LoadContent done. Each call renders new
            // textures for all seats and passes the array to playerIconSprite.
            for (int i = 0; i < GameRule.PlayerNumber; i++)
            {
                NameTexture[i] = DrawNameToRenderTarget(playerName[i]);
            }
            playerIconSprite.SetNameTexture(NameTexture);
        }

        #region アップデートの仮想関数
        public virtual void SettingScene(GameTime gameTime)
        {
            // The ready voice plays only on the scene's first frame.
            if (IsSceneFirstFrame())
            {
                GameSound.PlayGameVoice(GameSound.GameVoice.ready, GameSound.GameVoiceType.Type0);
            }

            // The name textures and the fade-in request run on every call of this scene.
            CreateNameTexture();

            screenManager.StartFadeScreen(FadeScreenType.In, 500);
        }

        public virtual void WaitingScene(GameTime gameTime)
        {
        }

        public virtual void SetParentScene(GameTime gameTime)
        {
            // Keeps the hands swaying while the parent is being chosen.
            UpdateHandMotion(gameTime);
        }

        // ナンバーを開始するか（親が親でなくなるまでは行うことはない）
        protected void BeginNumberSelect()
        {
            // Only starts the selector when the local seat is the parent.
            if (parentNumber == myNumber)
            {
                numberSelector.IsBegin = true;
            }
        }

        public virtual void NumberSelectScene(GameTime gameTime)
        {
            if (IsSceneFirstFrame())
            {
                // On the first frame of a turn where the local seat is parent, the medal display
                // counts one more turn.
                if (parentNumber == myNumber)
                {
                    medalSprite.AddTurn();
                    medalSprite.UpdateStrainedTrun();
                }
            }

            // The parent's name is passed to the sprite on every call of this scene.
            parentNameSprite.StartAnimation(playerName[parentNumber]);

            // Updates the selector's upper bound to the hands still in play. If the decided number
            // is now above it, SubAutoTargetNumber is called. For example, the bound falls from 6
            // to 5 once a hand has won.
            maxFinger = MaxUpFinger();
            numberSelector.MaxNumber = maxFinger;
            if (numberSelector.GetDecisionNumber() > maxFinger)
            {
                numberSelector.SubAutoTargetNumber();
            }

            SetPlayerIcon();
            UpdateHandMotion(gameTime);

            // Advances the selection time limit once per call of this scene.
            timeLimitter.Update(gameTime);
        }

        // ターンの判定パート
        public virtual void JudgementTurnScene(GameTime gameTime)
        {
        }

        public virtual void RemoveScene(GameTime gameTime)
        {
            if (IsSceneFirstFrame())
            {
                // Vibration starts on the scene's first frame only if the profile allows it and
                // the hand being removed belongs to another seat.
                if (Profile.IsVibration)
                {
                    if (deleteNumber != myNumber)
                    {
                        GameInput.SetVibration(0, 1f);
                    }
                }
            }

            // Forces the removed seat to Stop for this one update and then restores its type, so
            // only that seat's position offsets are driven by zero amplitudes.
            var temp = playerStatus[deleteNumber].shakeMotionType;
            playerStatus[deleteNumber].shakeMotionType = PlayerStatus.ShakeMotionType.Stop;
            UpdateShakeMotion(gameTime);
            playerStatus[deleteNumber].shakeMotionType = temp;
        }

        public virtual void ResultScene(GameTime gameTime)
        {
            // Plays the lose motion each frame until PlayLoseHandMotion clears the flag.
            if (isPlayLoseMotion)
            {
                PlayLoseHandMotion(gameTime);
            }
        }

        #endregion

        #region アップデート

        /// <summary>
        /// Per-frame step. It refreshes the camera and the matrices that Draw reads, then seat
        /// transforms, the scene timer, the selector, finger poses and sprites.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // While the start camera motion runs, it sets the camera target and the offset from
            // target to position.
            if (cameraMotion.IsStarted)
            {
                cameraMotion.Update(gameTime);
                camera.Target = cameraMotion.CurrentTarget;
                camera.ReferenceTranslate = cameraMotion.CurrentPosition - cameraMotion.CurrentTarget;
            }
            camera.Update(gameTime);
            cameraViewProjcetion = camera.View * camera.Projection;
            // The camera matrix is multiplied by the light's clip-to-texture matrix, so the final
            // passes look up the screen-space mask at each pixel's own screen position.
            cameraViewProjcetionTexture = cameraViewProjcetion * lightProjToTexture;
            lightViewProjection = lightView * lightProjection;
            lightViewProjectionTexture = lightViewProjection * lightProjToTexture;
            backgroundWorld = Matrix.Identity;

            ModelUpdate();

            // Raised after ModelUpdate, so IsSceneFirstFrame is true from this frame's scene code
            // after a reset to -1.
            sceneTimer++;
            numberSelector.Update(gameTime);

            
            UpdateFingerAnimation(gameTime);
            UpdateSpriteAnimation(gameTime);

            // Finger status goes to the medal display for every seat, enabled or not.
            for (int i = 0; i < (GameRule.PlayerNumber); i++)
            {
                medalSprite.UpdateFingerStatus(i, playerData[i].IsLeftWin, playerData[i].IsRightWin);
            }

            // Medal updates are skipped in the tutorial.
            if (GameRule.CurrentGameMode != GameRule.GameMode.Tutorial)
            {
                medalSprite.Update(gameTime);
            }

            if (IsRotateLight)
            {
                RotationPointLights(gameTime);
            }
        }

        #region ライト回転

        /// <summary>
        /// ポイントライトの配置を回転させる
        /// </summary>
        /// <param name="gameTime"></param>
        private void RotationPointLights(GameTime gameTime)
        {
            // One full turn per 4000 ms, so a 16 ms frame turns the lights 1.44 degrees. Each call
            // rotates the current positions, so the turn builds up from where InitLight placed the
            // lights.
            double t = 4000;
            float rotation = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / t) * 360f;

            Light1.Position = Vector3.Transform(Light1.Position, Matrix.CreateRotationY(MathHelper.ToRadians(rotation)));
            Light2.Position = Vector3.Transform(Light2.Position, Matrix.CreateRotationY(MathHelper.ToRadians(rotation)));
            Light3.Position = Vector3.Transform(Light3.Position, Matrix.CreateRotationY(MathHelper.ToRadians(rotation)));
        }
        #endregion

        #region スプライトのアップデート
        private void UpdateSpriteAnimation(GameTime gameTime)
        {
            // Advances every sprite. The billboard sprites also receive this frame's camera
            // matrices so they face the camera.
            successSprite.Update(gameTime);
            resultSprite.Update(gameTime);
            callSprite.Update(gameTime);
            decideMyCallSprite.Update(gameTime);
            fightCallSprite.Update(gameTime);
            upCountSprite.Update(gameTime, camera.View, camera.Projection);
            gameStartSprite.Update(gameTime);
            parentNameSprite.Update(gameTime);

            decideCallSprite.Update(gameTime, camera.View, camera.Projection);
            parentSelectSprite.Update(gameTime, camera.View, camera.Projection);
            playerIconSprite.Update(gameTime, camera.View, camera.Projection);
        }
        #endregion

        public virtual void UpdateInput()
        {
        }

        protected void UpdateTargetKeyframe(int number, float leftTriggerValue, float rightTriggerValue)
        {
            // Maps seat number's two trigger values, from 0 to 1, onto target keyframes and raised
            // flags. A disabled seat is left untouched.
            if (playerStatus[number].Enable)
            {
                // Both hand models are driven only by their Take 001 clip, whose length sets the
                // scale for the triggers.
                TimeSpan leftHandTotalKeyFrame = playerModelLeft.Takes["Take 001"].Duration;
                TimeSpan rightHandTotalKeyFrame = playerModelRight.Takes["Take 001"].Duration;

                // Trigger values from 0 to 1 scale along the take. Taking 1 ms off keeps a fully
                // pressed trigger just short of the take's end. For example, a 500 ms take with a
                // 0.5 trigger gives a target of 249.5 ms.
                float leftHandTotalMillisecond = (float)leftHandTotalKeyFrame.TotalMilliseconds - 1;
                float rightHandTotalMillisecond = (float)rightHandTotalKeyFrame.TotalMilliseconds - 1;

                playerStatus[number].LeftHand.targetKeyFrame = TimeSpan.FromMilliseconds(leftHandTotalMillisecond * leftTriggerValue);
                playerStatus[number].RightHand.targetKeyFrame = TimeSpan.FromMilliseconds(rightHandTotalMillisecond * rightTriggerValue);

                // A hand that has already won keeps its raised flag as it was. For the others,
                // anything above UpCountValue (0.3) counts as raised, so exactly 0.3 does not.
                if (!playerData[number].IsLeftWin)
                {
                    if (leftTriggerValue > UpCountValue)
                    {
                        playerData[number].IsLeftUp = true;
                    }
                    else
                    {
                        playerData[number].IsLeftUp = false;
                    }
                }

                if (!playerData[number].IsRightWin)
                {
                    if (rightTriggerValue > UpCountValue)
                    {
                        playerData[number].IsRightUp = true;
                    }
                    else
                    {
                        playerData[number].IsRightUp = false;
                    }
                }
            }
        }

        // プレイヤー全体の指の状態を決める
        protected virtual void UpdateFinger()
        { }

        #region キーフレーム更新

        protected void UpdateFingerAnimation(GameTime gameTime)
        {
            // Every seat shares playerModelLeft and playerModelRight. For each enabled hand, the
            // shared model is posed at that seat's nowKeyFrame and its skin transforms are copied
            // into the seat's texture straight away, before the next seat poses the same model.
            // Disabled hands keep their last uploaded pose.
            for (int i = 0; i < (GameRule.PlayerNumber); i++)
            {
                if (playerStatus[i].Enable)
                {
                    if (playerStatus[i].LeftHand.IsEnable)
                    {
                        if (!isQuickMotion)
                        {
                            playerStatus[i].LeftHand.nowKeyFrame = UpdateNowKeyframe(gameTime, playerStatus[i].LeftHand.targetKeyFrame, playerStatus[i].LeftHand.nowKeyFrame);
                        }
                        else
                        {
                            playerStatus[i].LeftHand.nowKeyFrame = QuickUpdateNowKeyframe(gameTime, playerStatus[i].LeftHand.targetKeyFrame, playerStatus[i].LeftHand.nowKeyFrame);
                        }
                        playerModelLeft.Pause = false;
                        playerModelLeft.Update(playerStatus[i].LeftHand.nowKeyFrame, false);
                        skinTextureLeft[i].Flip();
                        skinTextureLeft[i].Texture.SetData(playerModelLeft.GetSkinTransformsAsVector4());
                    }

                    if (playerStatus[i].RightHand.IsEnable)
                    {
                        if (!isQuickMotion)
                        {
                            playerStatus[i].RightHand.nowKeyFrame = UpdateNowKeyframe(gameTime, playerStatus[i].RightHand.targetKeyFrame, playerStatus[i].RightHand.nowKeyFrame);
                        }
                        else
                        {
                            playerStatus[i].RightHand.nowKeyFrame = QuickUpdateNowKeyframe(gameTime, playerStatus[i].RightHand.targetKeyFrame, playerStatus[i].RightHand.nowKeyFrame);
                        }

                        playerModelRight.Pause = false;
                        playerModelRight.Update(playerStatus[i].RightHand.nowKeyFrame, false);
                        skinTextureRight[i].Flip();
                        skinTextureRight[i].Texture.SetData(playerModelRight.GetSkinTransformsAsVector4());
                    }
                }
            }
        }

        /// <summary>
        /// Moves nowKeyframe toward targetKeyframe by 1.5 times the elapsed time and clamps at the
        /// target. From 0 toward 300 ms with 16 ms frames it steps 24 ms and lands on 300 on the
        /// 13th frame. Equal values come back unchanged.
        /// </summary>
        private TimeSpan UpdateNowKeyframe(GameTime gameTime, TimeSpan targetKeyframe, TimeSpan nowKeyframe)  //引数2つ増やして左右のtargetKeyframeやnowKeyframeを区別する。
        {
            if (nowKeyframe > targetKeyframe)  //上げる
            {
                nowKeyframe -= TimeSpan.FromMilliseconds(gameTime.ElapsedGameTime.TotalMilliseconds * motionSpeedValue);
                if (nowKeyframe < targetKeyframe)
                {
                    nowKeyframe = targetKeyframe;
                }
            }
            else if (nowKeyframe < targetKeyframe)  //下げる
            {
                nowKeyframe += TimeSpan.FromMilliseconds(gameTime.ElapsedGameTime.TotalMilliseconds * motionSpeedValue);
                if (nowKeyframe > targetKeyframe)
                {
                    nowKeyframe = targetKeyframe;
                }
            }

            return nowKeyframe;
        }


        /// <summary>
        /// Same stepping as UpdateNowKeyframe at twice real time: 32 ms per 16 ms frame, so 0 to
        /// 300 ms takes 10 frames, the last one clamped.
        /// </summary>
        private TimeSpan QuickUpdateNowKeyframe(GameTime gameTime, TimeSpan targetKeyframe, TimeSpan nowKeyframe)  //引数2つ増やして左右のtargetKeyframeやnowKeyframeを区別する。
        {
            if (nowKeyframe > targetKeyframe)  //上げる
            {
                nowKeyframe -= TimeSpan.FromMilliseconds(gameTime.ElapsedGameTime.TotalMilliseconds * quickMotionSpeedValue);
                if (nowKeyframe < targetKeyframe)
                {
                    nowKeyframe = targetKeyframe;
                }
            }
            else if (nowKeyframe < targetKeyframe)  //下げる
            {
                nowKeyframe += TimeSpan.FromMilliseconds(gameTime.ElapsedGameTime.TotalMilliseconds * quickMotionSpeedValue);
                if (nowKeyframe > targetKeyframe)
                {
                    nowKeyframe = targetKeyframe;
                }
            }

            return nowKeyframe;
        }
        #endregion 

        // 全員をまとめて回転する
        protected bool RotatePlayer(GameTime gameTime, ref float rotatePlayerY)
        {
            // Subtracts a share of 180 proportional to elapsed time over 600 ms. Starting from
            // 180, a 16 ms frame takes 4.8, so the value reaches 0 on the 38th frame, clamps there
            // and returns true. A start at or below 0 returns true at once.
            rotatePlayerY -= (rotatePlayerMax) / (float)rotatePlayerTime.TotalMilliseconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (rotatePlayerY <= 0)
            {
                rotatePlayerY = 0;
                return true;
            }
            return false;
        }

        #region ハンドの動き

        private TimeSpan SetShakeTime(PlayerStatus.HandMotionType shakeType)
        {
            // Period of one sway cycle for a motion type. Any type outside the ten cases gives
            // TimeSpan.Zero.
            TimeSpan shakeTime = TimeSpan.Zero;

            switch (shakeType)
            {
                case PlayerStatus.HandMotionType.Normal:
                    shakeTime = normalShakeTime;
                    break;

                case PlayerStatus.HandMotionType.FightingType:
                    shakeTime = fightingShakeTime;
                    break;

                case PlayerStatus.HandMotionType.Hustle:
                    shakeTime = enjoyShakeTime;
                    break;

                case PlayerStatus.HandMotionType.Discretion:
                    shakeTime = discretionShakeTime;
                    break;

                case PlayerStatus.HandMotionType.Footwork:
                    shakeTime = footworkShakeTime;
                    break;

                case PlayerStatus.HandMotionType.Roll:
                    shakeTime = rollShakeTime;
                    break;

                case PlayerStatus.HandMotionType.LeftPunch:
                    shakeTime = leftPunchShakeTime;
                    break;

                case PlayerStatus.HandMotionType.RightPunch:
                    shakeTime = rightPunchShakeTime;
                    break;

                case PlayerStatus.HandMotionType.Happy:
                    shakeTime = happyShakeTime;
                    break;

                case PlayerStatus.HandMotionType.Drive:
                    shakeTime = driveShakeTime;
                    break;
            }

            return shakeTime;
        }

        //ハンドアニメーションの差分行列の更新
        protected void UpdateHandMotion(GameTime gameTime)
        {
            // Builds each enabled seat's sway offsets and tilts from its motion type and shared
            // phase. Rotations that a case does not assign keep their previous values.
            for (int i = 0; i < GameRule.PlayerNumber; i++)
            {
                if (playerStatus[i].Enable)
                {
                    var time = SetShakeTime(playerStatus[i].handMotionType);

                    // Advances the phase 360 degrees per period; a Normal 1300 ms period and a 16
                    // ms frame add about 4.43. ElapsedGameTime.Milliseconds is only the
                    // whole-millisecond part of the elapsed time.
                    playerStatus[i].shakeSin += 360f / (float)time.TotalMilliseconds * gameTime.ElapsedGameTime.Milliseconds;

                    // Passing 360 resets the phase to 0, so the overshoot is dropped and the next
                    // cycle starts at exactly zero.
                    if (playerStatus[i].shakeSin >= 360f)
                    {
                        playerStatus[i].shakeSin = 0f;
                    }

                    switch (playerStatus[i].handMotionType)
                    {
                        // 通常ハンドのシェイク
                        case PlayerStatus.HandMotionType.Normal:
                            playerStatus[i].LeftHand.ShakePosition = normalLeftShake * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            playerStatus[i].RightHand.ShakePosition = normalRightShake * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            break;

                        // 格闘タイプのシェイク
                        case PlayerStatus.HandMotionType.FightingType:
                            playerStatus[i].LeftHand.ShakePosition = fightingLeftShake * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            playerStatus[i].RightHand.ShakePosition = fightingRightShake * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));

                            // The fighting tilts are offset by one so they stay on one side of
                            // zero. The left tilt swings between -20 and 0 and the right between 0
                            // and 20.
                            playerStatus[i].LeftHand.ShakeRotateZ = fightingLeftShakeRotateZ * (1f + (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin)));
                            playerStatus[i].RightHand.ShakeRotateZ = fightingRightShakeRotateZ * (-1f + (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin)));
                            break;

                        // エンジョイタイプのシェイク
                        case PlayerStatus.HandMotionType.Hustle:
                            playerStatus[i].LeftHand.ShakePosition = enjoyLeftShake * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            playerStatus[i].RightHand.ShakePosition = enjoyRightShake * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));

                            // The opposite-signed amplitudes tilt the hands against each other on
                            // X while they bob in opposite directions on Y.
                            playerStatus[i].LeftHand.ShakeRotateX = enjoyLeftShakeRotateX * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            playerStatus[i].RightHand.ShakeRotateX = enjoyRightShakeRotateX * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            break;

                        // 練達タイプのシェイク
                        case PlayerStatus.HandMotionType.Discretion:
                            playerStatus[i].LeftHand.ShakePosition = discretionLeftShake * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            playerStatus[i].RightHand.ShakePosition = discretionRightShake * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));

                            // The discretion tilt uses 1 plus the sine, so both hands tilt on X
                            // between 0 and 10 and never past the rest pose.
                            playerStatus[i].LeftHand.ShakeRotateX = discretionLeftShakeRotateX * (1 + (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin)));
                            playerStatus[i].RightHand.ShakeRotateX = discretionRightShakeRotateX * (1 + (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin)));
                            break;

                        // フットワークタイプのシェイク
                        case PlayerStatus.HandMotionType.Footwork:
                            // From here on the cases write single components. Any axis a case does
                            // not write keeps its earlier value until ResetShakeMatrix zeroes it.
                            playerStatus[i].LeftHand.ShakePosition.X = footworkShakeX * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            playerStatus[i].RightHand.ShakePosition.X = footworkShakeX * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));

                            // The absolute cosine keeps the Y bob at or above 0 and gives two
                            // bounces per cycle.
                            playerStatus[i].LeftHand.ShakePosition.Y = footworkShakeY * (float)Math.Abs(Math.Cos(MathHelper.ToRadians(playerStatus[i].shakeSin)));
                            playerStatus[i].RightHand.ShakePosition.Y = footworkShakeY * (float)Math.Abs(Math.Cos(MathHelper.ToRadians(playerStatus[i].shakeSin)));

                            playerStatus[i].LeftHand.ShakePosition.Z = footworkLeftShakeZ * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            playerStatus[i].RightHand.ShakePosition.Z = footworkRightShakeZ * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            break;

                        // 旋回タイプのシェイク
                        case PlayerStatus.HandMotionType.Roll:
                            playerStatus[i].LeftHand.ShakePosition.X = rollLeftShake.X * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            playerStatus[i].RightHand.ShakePosition.X = rollRightShake.X * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));

                            // Sine on X and cosine on Z trace an ellipse in the XZ plane, 1.5 in
                            // each direction, and the X tilt follows the same cosine.
                            playerStatus[i].LeftHand.ShakePosition.Z = rollLeftShake.Z * (float)Math.Cos(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            playerStatus[i].RightHand.ShakePosition.Z = rollRightShake.Z * (float)Math.Cos(MathHelper.ToRadians(playerStatus[i].shakeSin));

                            playerStatus[i].LeftHand.ShakeRotateX = rollLeftShakeRotateX * (float)Math.Cos(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            playerStatus[i].RightHand.ShakeRotateX = rollRightShakeRotateX * (float)Math.Cos(MathHelper.ToRadians(playerStatus[i].shakeSin));

                            playerStatus[i].LeftHand.ShakeRotateZ = rollLeftShakeRotateZ * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            playerStatus[i].RightHand.ShakeRotateZ = rollRightShakeRotateZ * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));

                            break;

                        // 攻撃的タイプ（左手）のシェイク
                        case PlayerStatus.HandMotionType.LeftPunch:
                            // Because of the 1 plus sine term, the left punch moves X between 0
                            // and 4 and Z between 0 and -8. The right hand only sways 1 on Z.
                            playerStatus[i].LeftHand.ShakePosition.X = leftPunchLeftShake.X * (1f + (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin)));
                            playerStatus[i].LeftHand.ShakePosition.Z = leftPunchLeftShake.Z * (1f + (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin)));
                            playerStatus[i].RightHand.ShakePosition.Z = leftPunchRigthShake.Z * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));

                            playerStatus[i].LeftHand.ShakeRotateZ = leftPunchLeftShakeRotateZ * (1f + (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin)));
                            playerStatus[i].RightHand.ShakeRotateZ = leftPunchRightShakeRotateZ * (1f + (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin)));
                            break;

                        // 攻撃的タイプ（右手）のシェイク
                        case PlayerStatus.HandMotionType.RightPunch:
                            // Mirrors the left punch: the right hand moves X between 0 and -4 and
                            // Z between 0 and -8, and the left hand only sways on Z.
                            playerStatus[i].RightHand.ShakePosition.X = rightPunchRigthShake.X * (1f + (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin)));
                            playerStatus[i].RightHand.ShakePosition.Z = rightPunchRigthShake.Z * (1f + (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin)));
                            playerStatus[i].LeftHand.ShakePosition.Z = rightPunchLeftShake.Z * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));

                            playerStatus[i].RightHand.ShakeRotateZ = rightPunchRightShakeRotateZ * (1f + (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin)));
                            playerStatus[i].LeftHand.ShakeRotateZ = rightPunchLeftShakeRotateZ * (1f + (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin)));
                            break;

                        // 幸運タイプのシェイク
                        case PlayerStatus.HandMotionType.Happy:
                            playerStatus[i].LeftHand.ShakePosition.X = happyLeftShake.X * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            playerStatus[i].RightHand.ShakePosition.X = happyRightShake.X * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));

                            // Y uses the absolute cosine, so both hands hop up to 2 twice per
                            // cycle while swinging 3 on X.
                            playerStatus[i].LeftHand.ShakePosition.Y = happyLeftShake.Y * (float)Math.Abs(Math.Cos(MathHelper.ToRadians(playerStatus[i].shakeSin)));
                            playerStatus[i].RightHand.ShakePosition.Y = happyRightShake.Y * (float)Math.Abs(Math.Cos(MathHelper.ToRadians(playerStatus[i].shakeSin)));

                            playerStatus[i].LeftHand.ShakeRotateZ = happyLeftShakeRotateZ * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            playerStatus[i].RightHand.ShakeRotateZ = happyRightShakeRotateZ * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            break;

                        // 気迫タイプのシェイク
                        case PlayerStatus.HandMotionType.Drive:
                            // Opposite Y amplitudes move the hands apart and back together in step
                            // with a shared Z tilt.
                            playerStatus[i].LeftHand.ShakePosition.Y = driveLeftShake.Y * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            playerStatus[i].RightHand.ShakePosition.Y = driveRightShake.Y * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));

                            playerStatus[i].LeftHand.ShakeRotateZ = driveLeftShakeRotateZ * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            playerStatus[i].RightHand.ShakeRotateZ = driveRightShakeRotateZ * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                            break;
                    }
                }
            }
        }

        // ハンドアニメーションの差分行列の更新
        protected void UpdateShakeMotion(GameTime gameTime)
        {
            // Sways enabled seats with the lose shake named by shakeMotionType. It uses the same
            // phase field as UpdateHandMotion, so switching between them continues from the
            // current phase. Only the position offsets are written here.
            for (int i = 0; i < GameRule.PlayerNumber; i++)
            {
                if (playerStatus[i].Enable)
                {
                    TimeSpan time = TimeSpan.Zero;
                    Vector3 leftShake = Vector3.Zero;
                    Vector3 rightShake = Vector3.Zero;

                    switch (playerStatus[i].shakeMotionType)
                    {
                        case PlayerStatus.ShakeMotionType.Normal:
                            leftShake = loseNormalLeftShake;
                            rightShake = loseNormalRightShake;
                            time = loseNormalShakeTime;
                            break;

                        case PlayerStatus.ShakeMotionType.Intense:
                            leftShake = loseIntenseLeftShake;
                            rightShake = loseIntenseRightShake;
                            time = loseIntenseShakeTime;
                            break;

                        case PlayerStatus.ShakeMotionType.Cross:
                            leftShake = loseCrossLeftShake;
                            rightShake = loseCrossRightShake;
                            time = loseCrossShakeTime;
                            break;

                        case PlayerStatus.ShakeMotionType.Stop:
                            leftShake = stopLeftShake;
                            rightShake = stopRightShake;
                            time = stopShakeTime;
                            break;
                    }

                    // A 70 ms Intense or Cross cycle advances about 82 degrees per 16 ms frame.
                    playerStatus[i].shakeSin += 360f / (float)time.TotalMilliseconds * gameTime.ElapsedGameTime.Milliseconds;

                    if (playerStatus[i].shakeSin >= 360f)
                    {
                        playerStatus[i].shakeSin = 0f;
                    }

                    playerStatus[i].LeftHand.ShakePosition = leftShake * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                    playerStatus[i].RightHand.ShakePosition = rightShake * (float)Math.Sin(MathHelper.ToRadians(playerStatus[i].shakeSin));
                }
            }
        }

        // ハンドシェイクを初期値に戻していく
        protected void ReturnShakeDefault(GameTime gameTime, ref PlayerStatus playerStatus)
        {
            // Zero means the shake has already settled, so nothing is scaled further.
            if (playerStatus.returnShakeCos == 0)
            {
                return;
            }
            // Lowers the factor by 1 per 500 ms. With 16 ms frames it goes 0.968, 0.936, 0.904,
            // and reaches 0 after about 32 frames, where it is clamped.
            playerStatus.returnShakeCos = playerStatus.returnShakeCos - returnMaxCos / (float)returnShakeTime.TotalMilliseconds * gameTime.ElapsedGameTime.Milliseconds;

            if (playerStatus.returnShakeCos <= 0)
            {
                playerStatus.returnShakeCos = 0;
            }

            // The current offsets are multiplied each call, not rebuilt, so the shrink compounds.
            // After three frames an offset is about 0.968 × 0.936 × 0.904, roughly 0.82 of its
            // start. It only settles if nothing rewrites the offsets in between.
            playerStatus.LeftHand.ShakePosition = playerStatus.LeftHand.ShakePosition * playerStatus.returnShakeCos;
            playerStatus.RightHand.ShakePosition = playerStatus.RightHand.ShakePosition * playerStatus.returnShakeCos;

            playerStatus.LeftHand.ShakeRotateX = playerStatus.LeftHand.ShakeRotateX * playerStatus.returnShakeCos;
            playerStatus.RightHand.ShakeRotateX = playerStatus.RightHand.ShakeRotateX * playerStatus.returnShakeCos;

            playerStatus.LeftHand.ShakeRotateY = playerStatus.LeftHand.ShakeRotateY * playerStatus.returnShakeCos;
            playerStatus.RightHand.ShakeRotateY = playerStatus.RightHand.ShakeRotateY * playerStatus.returnShakeCos;

            playerStatus.LeftHand.ShakeRotateZ = playerStatus.LeftHand.ShakeRotateZ * playerStatus.returnShakeCos;
            playerStatus.RightHand.ShakeRotateZ = playerStatus.RightHand.ShakeRotateZ * playerStatus.returnShakeCos;
        }

        // 行列情報をリセットする
        protected void ResetShakeMatrix()
        {
            // Clears every seat, enabled or not, and sets returnShakeCos back to 1 so
            // ReturnShakeDefault can run again. ResetJudgment calls it before each turn.
            for (int i = 0; i < (GameRule.PlayerNumber); i++)
            {
                playerStatus[i].shakeSin = 0;

                playerStatus[i].LeftHand.ShakePosition = Vector3.Zero;
                playerStatus[i].RightHand.ShakePosition = Vector3.Zero;

                playerStatus[i].LeftHand.ShakeRotateX = 0;
                playerStatus[i].RightHand.ShakeRotateX = 0;

                playerStatus[i].LeftHand.ShakeRotateY = 0;
                playerStatus[i].RightHand.ShakeRotateY = 0;

                playerStatus[i].LeftHand.ShakeRotateZ = 0;
                playerStatus[i].RightHand.ShakeRotateZ = 0;

                playerStatus[i].LeftHand.ShakeRotateMatrix = Matrix.Identity;
                playerStatus[i].RightHand.ShakeRotateMatrix = Matrix.Identity;

                playerStatus[i].returnShakeCos = 1f;
            }
        }

        #endregion      

        #region いっせーのせ＞の描画

        protected void StartIsseno(CallSpeed type)
        {
            // Maps this class's CallSpeed onto the sprite's own enum and plays the call with the
            // parent seat's voice. Any other value starts nothing.
            if (type == CallSpeed.Slow)
            {
                callSprite.RegistAnimation(CallSpriteAnimation.CallSpeed.Slow, voiceType[parentNumber]);
            }
            else if (type == CallSpeed.Normal)
            {
                callSprite.RegistAnimation(CallSpriteAnimation.CallSpeed.Normal, voiceType[parentNumber]);
            }
            else if (type == CallSpeed.Fast)
            {
                callSprite.RegistAnimation(CallSpriteAnimation.CallSpeed.Fast, voiceType[parentNumber]);
            }
        }
        #endregion

        #region 指の判定

        protected int CountUpFingers()
        {
            // Counts the raised hands of enabled seats and skips hands that have won. For example,
            // seats with both up, one up, and a won left hand with the right up give 4.
            int upFingers = 0;
            for (int i = 0; i < (GameRule.PlayerNumber); i++)
            {
                if (playerStatus[i].Enable)
                {
                    if (!playerData[i].IsLeftWin)
                    {
                        if (playerData[i].IsLeftUp) upFingers++;
                    }
                    if (!playerData[i].IsRightWin)
                    {
                        if (playerData[i].IsRightUp) upFingers++;
                    }
                }
            }
            return upFingers;
        }

        protected void JudgmentCount()
        {
            // Success when the raised count equals the called number. If the local seat is parent,
            // its own result sprite shows the outcome; otherwise decideCallSprite does.
            if (turnParameter.UpCount == turnParameter.SelectedNumber)
            {
                turnParameter.IsSuccess = true;
                if (parentNumber == myNumber)
                    decideMyCallSprite.EndAnimation(DecisionCallSpriteAnimation.Result.Success);
                else
                    decideCallSprite.EndAnimation(JudgmentResult.Success);
            }
            else//失敗
            {
                turnParameter.IsSuccess = false;

                if (parentNumber == myNumber)
                    decideMyCallSprite.EndAnimation(DecisionCallSpriteAnimation.Result.Miss);
                else
                    decideCallSprite.EndAnimation(JudgmentResult.Failure);
            }
        }

        protected int MaxUpFinger()
        {
            // Two per enabled seat, minus hands that have won. Three enabled seats, one with a won
            // hand, give 5.
            int upFingers = 0;
            for (int i = 0; i < (GameRule.PlayerNumber); i++)
            {
                if (playerStatus[i].Enable)
                {
                    if (!playerData[i].IsLeftWin)
                    {
                        upFingers++;
                    }
                    if (!playerData[i].IsRightWin)
                    {
                        upFingers++;
                    }
                }
            }
            return upFingers;
        }

        #endregion

        #region 親の変更

        /// <summary>
        /// 親の変更パート
        /// </summary>
        public void ChangeParent()
        {
            // Moves to the next seat, wraps past the last seat to 0, and skips disabled seats.
            // With 4 seats, parent 3 and seat 0 disabled, the result is 1. At least one seat must
            // be enabled, or the loop has no exit.
            bool complete = false;
            while (!complete)
            {
                parentNumber++;
                if (parentNumber >= (GameRule.PlayerNumber))
                {
                    parentNumber = 0;
                }

                if (playerStatus[parentNumber].Enable)
                {
                    complete = true;
                }
            }
        }
        #endregion

        #region アップカウントの処理

        protected virtual void UpdateParent()
        {
        }

        public void AddUpCountSprite()
        {
            // Clears the old markers and adds one for each raised hand that has not won, placed at
            // the hand's CountPosition plus the seat-rotated offset.
            upCountSprite.Reset();
            for (int i = 0; i < (GameRule.PlayerNumber); i++)
            {
                if (playerStatus[i].Enable)
                {
                    if (!playerData[i].IsLeftWin)
                    {
                        if (playerData[i].IsLeftUp) upCountSprite.AddCountNumber(playerStatus[i].LeftHand.CountPosition + Vector3.Transform(upCountLeftPosition, playerStatus[i].RotateMtx));
                    }
                    if (!playerData[i].IsRightWin)
                    {
                        if (playerData[i].IsRightUp) upCountSprite.AddCountNumber(playerStatus[i].RightHand.CountPosition + Vector3.Transform(upCountRightPosition, playerStatus[i].RotateMtx));
                    }
                }
            }
        }
        #endregion

        #region 勝敗の判定

        protected void FirstSuccessProcess()
        {
            // Plays the wazaari voice and banner and sets isHandMove, which lets RemoveRightHand
            // begin removing the hand.
            GameSound.PlayGameVoice(GameSound.GameVoice.wazaari, GameSound.GameVoiceType.Type0);
            successSprite.RegistAnimation(successImagePosition, SuccessSpriteAnimation.SuccessState.Wazaari);
            isHandMove = true;
        }

        protected void WinProcess()
        {
            // Plays the ippon voice and banner and sets IsPlayerMove.
            GameSound.PlayGameVoice(GameSound.GameVoice.ippon, GameSound.GameVoiceType.Type0);
            successSprite.RegistAnimation(successImagePosition, SuccessSpriteAnimation.SuccessState.Ippon);
            IsPlayerMove = true;
        }

        protected void SuccessRightHandProcess()
        {
            // Marks the parent's right hand as won and makes the parent the seat whose hand the
            // Remove methods take off.
            playerData[parentNumber].IsRightWin = true;
            deleteNumber = parentNumber;
        }

        protected void SuccessLeftHandProcess()
        {
            // Same as the right-hand case, but for the parent's left hand.
            playerData[parentNumber].IsLeftWin = true;
            deleteNumber = parentNumber;
        }
        #endregion

        #region ターン開始前設定

        /// <summary>
        /// 各フラグや値をリセットする
        /// </summary>
        protected void ResetJudgment()
        {
            // Clears the per-turn flags and timers, stops the icon and parent-name animations, and
            // zeroes every seat's sway so a turn starts from rest.
            turnParameter.IsNumberDecision = false;
            decideMyCallSprite.Reset();
            decideCallSprite.Reset();
            decisionTimer = decisionCount;
            judgmentWaitTimer = TimeSpan.Zero;
            turnParameter.IsSuccess = false;
            isJudgmentComplete = false;
            playerIconSprite.StopIconAnimation();
            parentNameSprite.StopAnimation();
            ResetShakeMatrix();
        }

        /// <summary>
        /// アイコンをアニメーションさせるためのデータを渡す
        /// </summary>
        protected void SetPlayerIcon()
        {
            // Registers each enabled seat with its yaw and a flag set only for the parent, then
            // starts the icon animation.
            for (int i = 0; i < (GameRule.PlayerNumber); i++)
            {
                if (playerStatus[i].Enable)
                {
                    if (i == parentNumber)
                    {
                        playerIconSprite.RegistData(i, true, playerStatus[i].rotate.Y);
                    }
                    else
                    {
                        playerIconSprite.RegistData(i, false, playerStatus[i].rotate.Y);
                    }
                }
            }
            playerIconSprite.StartIconAnimation();
        }


        #endregion

        // 全員が回転移動完了したか
        protected bool RotatePlayer(GameTime gameTime)
        {
            // Advances every seat's rotatePlayerY, enabled or not, and returns true only once all
            // have reached 0. The result array has four slots, so GameRule.PlayerNumber must not
            // exceed 4.
            bool[] rotateComplete = new bool[4];
            for (int i = 0; i < (GameRule.PlayerNumber); i++)
            {
                rotateComplete[i] = RotatePlayer(gameTime, ref playerStatus[i].rotatePlayerY);
            }

            for (int i = 0; i < (GameRule.PlayerNumber); i++)
            {
                if (!rotateComplete[i])
                {
                    return false;
                }
            }

            return true;
        }

        #region その他処理

        protected void RandomSelectParent()
        {
            // Picks any seat index from 0 to PlayerNumber - 1, enabled or not.
            var prand = new Random();
            parentNumber = prand.Next((GameRule.PlayerNumber));
        }
        #endregion

        #region 指の削除

        // 右手が消えるか(プレイヤー移動まで含む)
        protected bool RemoveRightHand(GameTime gameTime)
        {
            // Waits for isHandMove, then runs the seat's removal style on its right hand each
            // call. When the removal finishes, it disables the hand and clears isHandMove.
            if (isHandMove)
            {
                if (DeleteHand(ref playerStatus[deleteNumber].RightHand, 
                    playerStatus[deleteNumber].deleteHandType, gameTime, HandType.Right))
                {
                    playerStatus[deleteNumber].RightHand.IsEnable = false;
                    isHandMove = false;
                    return true;
                }
            }
            return false;
        }

        // 左手が消えるか(プレイヤー移動まで含む)
        protected bool RemoveLeftHand(GameTime gameTime)
        {
            // Does not wait for isHandMove. It runs the removal on the left hand straight away and
            // disables the hand when the removal finishes.
            if (DeleteHand(ref playerStatus[deleteNumber].LeftHand,
                    playerStatus[deleteNumber].deleteHandType, gameTime,HandType.Left))
            {
                playerStatus[deleteNumber].LeftHand.IsEnable = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 各手の削除
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="position"></param>
        /// <param name="alpha"></param>
        /// <returns></returns>
        protected bool DeleteHand(bool enable, Matrix rotateMtx, ref Vector3 position, ref float alpha, PlayerStatus.DeleteHandType deleteHandType)
        {
            // Steps position toward the seat-rotated deletePosition and fades alpha near the end.
            // A hand already disabled counts as done.
            if (!enable)
            {
                return true;
            }

            Vector3 basePosition = Vector3.Transform(deletePosition, rotateMtx);
            float deleteHandVelocity = 0f;

            // Only the Normal type sets a step length, 0.6 per call.
            switch (deleteHandType)
            {
                case PlayerStatus.DeleteHandType.Normal:
                    deleteHandVelocity = normalDeleteHandVelocity;
                    break;
            }

            float distance = Vector3.Distance(basePosition, position);

            // Starting 30 away, the hand moves 0.6 per call and begins fading once within 20. That
            // gives about 33 fading calls of 0.03, close to 1, before the final snap sets alpha to
            // 0 and returns true.
            if (distance >= deleteHandVelocity)
            {
                Vector3 direction = Vector3.Normalize(basePosition - position);
                position += direction * deleteHandVelocity;
                if (distance <= alphaStart)
                    alpha -= handSubAlpha;
            }
            else
            {
                position = basePosition;
                alpha = 0;
                return true;
            }
            return false;

        }

        private bool DeleteHand(ref PlayerStatus.Hand hand, PlayerStatus.DeleteHandType deleteHandType, GameTime gameTime,HandType handType)
        {
            // Dispatches on the removal style and returns true once the hand is finished. A hand
            // already disabled counts as finished.
            if (!hand.IsEnable)
            {
                return true;
            }

            switch (deleteHandType)
            {
                case PlayerStatus.DeleteHandType.Normal:
                    if (NormalDeleteHand(ref hand, gameTime))
                    {
                        return true;
                    }
                    break;

                case PlayerStatus.DeleteHandType.Corkscrew:
                    if (CorkscrewDeleteHand(ref hand, gameTime, handType))
                    {
                        return true;
                    }
                    break;
            }

            return false;
        }

        // 通常の消しかた(手が移動してから消えていくアニメーション)
        private bool NormalDeleteHand(ref PlayerStatus.Hand hand, GameTime gameTime)
        {
            // Drifts the hand back on Z while fading it out over about 1000 ms, and returns true
            // once alpha reaches 0.
            hand.DeletePosition.Z += normalDeleteVelocityZ;

            // Alphaを消す
            hand.Alpha -= maxAlpha / (float)normalDeleteAlphaTime.TotalMilliseconds * gameTime.ElapsedGameTime.Milliseconds;
            if (hand.Alpha <= 0)
            {
                hand.Alpha = 0;
                return true;
            }

            return false;
        }

        private bool CorkscrewDeleteHand(ref PlayerStatus.Hand hand, GameTime gameTime, HandType handType)
        {
            // The phase grows 90 per 1000 ms. The fade only begins after 45, about 500 ms in, and
            // then takes 1 per 400 ms.
            hand.DeleteSin += corkscrewDeleteSin / (float)corkscrewDeleteTime.TotalMilliseconds * gameTime.ElapsedGameTime.Milliseconds;
            if (hand.DeleteSin >= 45f)
            {
                hand.Alpha -= 1f / (float)corkscrewDeleteAlphaTime.TotalMilliseconds * gameTime.ElapsedGameTime.Milliseconds;
                if (hand.Alpha <= 0)
                {
                    hand.Alpha = 0;
                    return true;
                }
            }

            // Each call adds to the position, so the path is a running sum. Z moves by -0.9 × cos
            // and Y by 2 × sin per call, turning from backward toward upward as the phase rises.
            hand.DeletePosition.Z += corkscrewDeletePosition.Z * (float)Math.Cos(MathHelper.ToRadians(hand.DeleteSin));
            hand.DeletePosition.Y += corkscrewDeletePosition.Y * (float)Math.Sin(MathHelper.ToRadians(hand.DeleteSin));

            // Both hands tilt up to 90 on X as the phase rises, while the Z spin is mirrored: +180
            // for the right hand and -180 for the left.
            if (handType == HandType.Right)
            {
                hand.DeleteRotateX = corkscrewDeleteRightRotateX * (float)Math.Sin(MathHelper.ToRadians(hand.DeleteSin));
                hand.DeleteRotateZ = corkscrewDeleteRightRotateZ * (float)Math.Sin(MathHelper.ToRadians(hand.DeleteSin));
            }
            else if (handType == HandType.Left)
            {
                hand.DeleteRotateX = corkscrewDeleteLeftRotateX * (float)Math.Sin(MathHelper.ToRadians(hand.DeleteSin));
                hand.DeleteRotateZ = corkscrewDeleteLeftRotateZ * (float)Math.Sin(MathHelper.ToRadians(hand.DeleteSin));
            }

            return false;
        }
        #endregion

        #region 指の負けモーション

        /// <summary>
        /// ハンドの負けるモーションの種類を決める
        /// </summary>
        protected void SetLoseMotionType()
        {
            // Picks one of the first two LoseMotionType values at random. LoseHandMotion acts only
            // on Falling and Flying.
            var prand = new Random();
            loseMotionType = (LoseMotionType)prand.Next(2);
        }

        protected LoseMotionType loseMotionType;

        protected void PlayLoseHandMotion(GameTime gameTime)
        {
            // Runs the chosen lose motion on both hands of every enabled seat and disables each
            // hand once its motion reports finished.
            for (int i = 0; i < (GameRule.PlayerNumber); i++)
            {
                if (playerStatus[i].Enable)
                {
                    if (LoseHandMotion(gameTime, loseMotionType, playerStatus[i].LeftHand.IsEnable, playerStatus[i].RotateMtx, ref playerStatus[i].LeftHand, FingerType.Left))//左手
                    {
                        playerStatus[i].LeftHand.IsEnable = false;
                    }

                    if (LoseHandMotion(gameTime, loseMotionType, playerStatus[i].RightHand.IsEnable, playerStatus[i].RotateMtx, ref playerStatus[i].RightHand, FingerType.Right))//右手
                    {
                        playerStatus[i].RightHand.IsEnable = false;
                    }

                    // The flag is cleared as soon as any enabled seat has neither hand enabled.
                    if (!playerStatus[i].LeftHand.IsEnable && !playerStatus[i].RightHand.IsEnable)
                    {
                        isPlayLoseMotion = false;
                    }
                }
            }
        }

        protected bool LoseHandMotion(GameTime gameTime, LoseMotionType loseMotionType, bool enable, Matrix rotateMtx, ref PlayerStatus.Hand hand, FingerType finger)
        {
            // Returns whatever the chosen motion reports. Any other motion type returns false.
            if (loseMotionType == LoseMotionType.Falling)
            {
                //落ちる
                if (FallingHand(gameTime, enable, rotateMtx, ref hand, finger))
                {
                    return true;
                }
            }
            else if (loseMotionType == LoseMotionType.Flying)
            {
                //飛ぶ
                if (FlyingHand(gameTime, enable, rotateMtx, ref hand, finger))
                {
                    return true;
                }
            }

            return false;
        }

        // 指が跳ぶモーション
        protected bool FlyingHand(GameTime gameTime, bool enable, Matrix rotateMtx, ref PlayerStatus.Hand hand, FingerType finger)
        {
            // A disabled hand counts as finished.
            if (!enable)
            {
                return true;
            }

            Vector3 endPosition = Vector3.Zero;
            Vector3 basePosition = Vector3.Transform(defaultPosition, rotateMtx);

            float rotateZ = 0;

            if (finger == FingerType.Left)
            {
                endPosition = Vector3.Transform(flyingPositionLeft, rotateMtx);
                rotateZ = flyingMaxRotateZ;
            }
            else if (finger == FingerType.Right)
            {
                endPosition = Vector3.Transform(flyingPositionRight, rotateMtx);
                rotateZ = -flyingMaxRotateZ;
            }

            // Yが高くなったり低くなったりを繰り返す
            // sinを一周分行うと山が一つ
            hand.heightSin += flyingMaxSin / (float)flyingTime.TotalMilliseconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // During the first 180 degrees (350 ms) the hand arcs up to 20, and during the next
            // half only up to 10, so the flight shows a high hop followed by a lower one.
            if (hand.heightSin <= flyingHalfSin)
            {
                hand.Height = (flyingMaxHeight) * (float)Math.Abs(Math.Sin(MathHelper.ToRadians(hand.heightSin)));
            }
            else
            {
                hand.Height = (flyingMinHeight) * (float)Math.Abs(Math.Sin(MathHelper.ToRadians(hand.heightSin)));
            }

            // The roll and BasePosition advance by fixed shares of flyingTime. BasePosition moves
            // by the full offset from base to end over 700 ms, so it reaches the end point only if
            // it started at the rotated defaultPosition.
            hand.rotateZ += rotateZ / (float)flyingTime.TotalMilliseconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            hand.BasePosition += (endPosition - basePosition) / (float)flyingTime.TotalMilliseconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Once the roll passes 90, just after 700 ms, the hand clamps to its end pose and
            // fades over flyingIdleTime, 1000 ms.
            if (Math.Abs(hand.rotateZ) > Math.Abs(rotateZ))
            {
                hand.Height = 0;
                hand.heightSin = flyingMaxSin;//高さ制限　360.0fは山の高さ上限
                hand.rotateZ = rotateZ;//回転軸制限
                hand.BasePosition = endPosition;//位置の制限

                hand.Alpha -= 1 / (float)flyingIdleTime.TotalMilliseconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (hand.Alpha <= 0)
                {
                    // Resets the phase and roll so the same hand state can fly again.
                    hand.rotateZ = 0;
                    hand.heightSin = 0;
                    hand.Alpha = 0;
                    return true;
                }
            }

            return false;
        }

        // 指が落ちるモーション
        protected bool FallingHand(GameTime gameTime, bool enable, Matrix rotateMtx, ref PlayerStatus.Hand hand, FingerType finger)
        {
            // A disabled hand returns false here.
            if (!enable)
            {
                return false;
            }
            float rotateZ = 0;

            Vector3 endPosition = Vector3.Zero;
            Vector3 basePosition = Vector3.Transform(defaultPosition, rotateMtx);

            if (finger == FingerType.Left)
            {
                rotateZ = fallingMaxRotateZ;
                endPosition = Vector3.Transform(fallingLeftPosition, rotateMtx);
            }
            else if (finger == FingerType.Right)
            {
                rotateZ = -fallingMaxRotateZ;
                endPosition = Vector3.Transform(fallingRightPosition, rotateMtx);
            }

            if (!hand.isBounding)
            {
                //下落中
                hand.fallSpeed += fallingVeloCity;
                // The fall speeds up by 0.1 per call, whatever the frame time. Starting from
                // Height 0, the drop after n calls is 0.05 × n × (n + 1), so it passes -18 on call
                // 19 (19 × 20 × 0.05 = 19).
                hand.Height += -hand.fallSpeed;

                if (hand.Height <= fallingHeight)
                {
                    hand.isBounding = true;
                }

            }
            else if (hand.isBounding)
            {
                //下落終了時
                hand.Height = fallingHeight;

                // During the bounce, Height is pinned to -18 and the bounce is added on top. The
                // absolute sine over a full 360 gives two arches, each up to 8, within 500 ms.
                hand.fallSpeed = 0f;

                hand.heightSin += fallingBoundSin / (float)fallingBoundTime.TotalMilliseconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                hand.Height += (fallingBoundHeight) * (float)Math.Abs(Math.Sin(MathHelper.ToRadians(hand.heightSin)));
                hand.BasePosition += (endPosition - basePosition) / (float)fallingBoundTime.TotalMilliseconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                // The spin is faster than the bounce: 90 in 250 ms, then clamped.
                hand.rotateZ += rotateZ / (float)fallingRotateTime.TotalMilliseconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                if (Math.Abs(hand.rotateZ) > Math.Abs(rotateZ))
                {
                    hand.rotateZ = rotateZ;
                }

                // After the second arch, the position snaps to the end point and the hand fades
                // over 1000 ms.
                if (hand.heightSin >= fallingBoundSin)
                {
                    hand.heightSin = fallingBoundSin;
                    hand.BasePosition = endPosition;
                    hand.Alpha -= 1 / (float)fallingIdleTime.TotalMilliseconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                    if(hand.Alpha <= 0)
                    {
                        hand.Alpha = 0;
                        hand.rotateZ = 0;
                        hand.Height = 0;
                        hand.heightSin = 0;
                        // Clearing isBounding along with height, phase and roll lets the hand fall
                        // from the top again next time.
                        hand.isBounding = false;

                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region パブリックメソッドでまとめたｗｗ

        protected void ModelUpdate()
        {
            // Calls PlayerStatus.Update on every enabled seat. Update calls this before the finger
            // poses are refreshed.
            for (int i = 0; i < GameRule.PlayerNumber; i++)
            {
                if (playerStatus[i].Enable)
                {
                    playerStatus[i].Update();
                }
            }
        }

        #endregion

        #region Widthカメラにつかう処理
        /// <summary>
        /// Progress of each seat during a seat move. Skipped seats stay NotMove and do not hold up
        /// completion.
        /// </summary>
        private enum MoveHand
        {
            NotMove,
            Moving,
            Finish
        }

        private bool SubPlayerMoveStraight()
        {
            // Moves only the left hands of enabled seats other than seat 0 toward evenly spaced
            // seats, and returns true when none is still moving.
            float moveAngle = 360f / nowPlayerNumber;
            int i = 1;
            MoveHand[] doneHand = new MoveHand[GameRule.PlayerNumber];
            for (int j = 0; j < GameRule.PlayerNumber; j++)
            {
                doneHand[j] = MoveHand.NotMove;
            }

            for (int j = 1; j < GameRule.PlayerNumber; j++)
            {
                if (playerStatus[j].Enable)
                {
                    bool isFingerMove = false;
                    bool isRotateMove = false;
                    // The target angle is 360 / nowPlayerNumber times i, where i counts only
                    // enabled seats from 1, so the remaining seats close up. With 4 seats, enabled
                    // seats 1 and 3 aim at 90 and 180.
                    Matrix mtx = Matrix.CreateRotationY(MathHelper.ToRadians(moveAngle * i));
                    Vector3 basePosition = Vector3.Transform(defaultPosition, mtx) - playerStatus[j].LeftHand.BasePosition;
                    // The hand moves one unit per call while more than 1 unit (half of
                    // rotateVelocity) away, then snaps to the target.
                    if (basePosition.Length() > rotateVelocity/2)
                    {
                        basePosition = Vector3.Normalize(basePosition);
                        playerStatus[j].LeftHand.BasePosition += basePosition;
                        playerStatus[j].LeftHand.TranslateMatrix = Matrix.CreateTranslation(playerStatus[j].LeftHand.BasePosition);
                    }
                    else
                    {
                        playerStatus[j].LeftHand.BasePosition = Vector3.Transform(defaultPosition, mtx); ;
                        playerStatus[j].LeftHand.TranslateMatrix = Matrix.CreateTranslation(playerStatus[j].LeftHand.BasePosition);
                        isFingerMove = true;
                    }

                    float rotateAngle = (moveAngle * i) - playerStatus[j].rotate.Y;
                    // Turns 1 degree per call toward the target, in the direction of the sign of
                    // the difference, and snaps once within 1.
                    if (Math.Abs(rotateAngle) > rotateVelocity/2)
                    {
                        playerStatus[j].rotate.Y += rotateVelocity / 2 * (rotateAngle / Math.Abs(rotateAngle));
                        playerStatus[j].RotateMtx = Matrix.CreateRotationY(MathHelper.ToRadians(playerStatus[j].rotate.Y));
                    }
                    else
                    {
                        playerStatus[j].rotate.Y = moveAngle * i;
                        playerStatus[j].RotateMtx = Matrix.CreateRotationY(MathHelper.ToRadians(playerStatus[j].rotate.Y));
                        isRotateMove = true;
                    }

                    // A seat counts as finished only when both its position and its turn have
                    // reached their targets.
                    if (isFingerMove && isRotateMove != false)
                    {
                        doneHand[j] = MoveHand.Finish;
                    }
                    else
                    {
                        doneHand[j] = MoveHand.Moving;
                    }



                    i++;
                }
            }

            for (int j = 0; j < GameRule.PlayerNumber; j++)
            {
                if (doneHand[j] == MoveHand.Moving)
                {
                    return false;
                }
            }

            return true;
        }

        protected bool SubPlayerMoveCircle()
        {
            // Turns the enabled seats other than seat 0 and the removed seat toward even spacing
            // around the table, and returns true once none is still turning.
            float moveAngle = 360f / nowPlayerNumber;
            int i = 1;
            MoveHand[] doneHand = new MoveHand[GameRule.PlayerNumber];
            for (int j = 0; j < GameRule.PlayerNumber; j++)
            {
                doneHand[j] = MoveHand.NotMove;
            }
            for (int j = 1; j < GameRule.PlayerNumber; j++)
            {
                if (playerStatus[j].Enable)
                {
                    // The removed seat keeps its place and does not use up a seat number, so the
                    // others spread around it.
                    if (j != deleteNumber)
                    {
                        float rotateAngle = (moveAngle * i) - playerStatus[j].rotate.Y;

                        // Turns 2 degrees per call and snaps once less than 2 remain. Going from
                        // 180 to 120 takes 30 calls.
                        if (Math.Abs(rotateAngle) >= rotateVelocity)
                        {
                            playerStatus[j].rotate.Y += ((moveAngle * i) - playerStatus[j].rotate.Y) / Math.Abs((moveAngle * i) - playerStatus[j].rotate.Y) * rotateVelocity;
                            doneHand[j] = MoveHand.Moving;
                        }
                        else
                        {
                            playerStatus[j].rotate.Y = moveAngle * i;
                            doneHand[j] = MoveHand.Finish;
                        }

                        playerStatus[j].RotateMtx = Matrix.CreateRotationY(MathHelper.ToRadians(playerStatus[j].rotate.Y));

                        // Both hands go to the rotated rest point on every call, so the seat
                        // slides around the circle as its yaw changes.
                        playerStatus[j].LeftHand.BasePosition = Vector3.Transform(defaultPosition, playerStatus[j].RotateMtx);
                        playerStatus[j].RightHand.BasePosition = Vector3.Transform(defaultPosition, playerStatus[j].RotateMtx);
                        i++;
                    }
                }
            }
            for (int j = 0; j < GameRule.PlayerNumber; j++)
            {
                if (doneHand[j] == MoveHand.Moving)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region エフェクト適応の描画

        #region 描画の仮想関数

        /// <summary>
        /// Renders the frame in four steps: the light-space shadow map, a screen-space shadow mask
        /// from the room and hands, a blur of that mask, and then the lit room and hands on the
        /// back buffer.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
            var graphicsDevice = screenManager.GraphicsDevice;
            
            DepthStencilBuffer original = graphicsDevice.DepthStencilBuffer;

            Viewport originalViewport = graphicsDevice.Viewport;

            graphicsDevice.RenderState.DepthBufferEnable = false;

            // To find the shadows, first render the shadow map
            RenderShadowMap(graphicsDevice);

            // Then we can use the SSAO technique to get the shadow mask
            graphicsDevice.SetRenderTarget(0, shadowMask);
            // A white clear means fully lit wherever nothing is drawn into the mask.
            graphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.White, 1.0f, 0);
            DrawBackgroundModelDepth_SS(graphicsDevice, ref backgroundWorld, ref cameraViewProjcetion);

            for (int i = 0; i < GameRule.PlayerNumber; i++)
            {
                // The left hands of all seats are drawn in one call, then the same array is
                // refilled for the right hands, because each side uses its own shared model.
                handScreenSpaceDepthDrawParameter[i].IsDraw = playerStatus[i].LeftHand.IsEnable;
                handScreenSpaceDepthDrawParameter[i].World = playerStatus[i].LeftHand.World;
                handScreenSpaceDepthDrawParameter[i].SkinTexture = skinTextureLeft[i].Texture;
                handScreenSpaceDepthDrawParameter[i].ShadowMap = ShadowMap.ShadowMapTexture;
            }
            DrawHandModelDepth_SS(graphicsDevice, playerModelLeft, handScreenSpaceDepthDrawParameter, ref cameraViewProjcetion, ref lightViewProjection, ref lightViewProjectionTexture);

            for (int i = 0; i < GameRule.PlayerNumber; i++)
            {
                handScreenSpaceDepthDrawParameter[i].IsDraw = playerStatus[i].RightHand.IsEnable;
                handScreenSpaceDepthDrawParameter[i].World = playerStatus[i].RightHand.World;
                handScreenSpaceDepthDrawParameter[i].SkinTexture = skinTextureRight[i].Texture;
                handScreenSpaceDepthDrawParameter[i].ShadowMap = ShadowMap.ShadowMapTexture;
            }
            DrawHandModelDepth_SS(graphicsDevice, playerModelRight, handScreenSpaceDepthDrawParameter, ref cameraViewProjcetion, ref lightViewProjection, ref lightViewProjectionTexture);

            // Then we post-process the shadow mask to blur it
            gaussianFilter.Draw(graphicsDevice, shadowMask, blurredTexture);

            // Alpha blending is on for the final pass, where each hand's Alpha is passed to its
            // effect.
            graphicsDevice.RenderState.AlphaBlendEnable = true;

            // Then we clear the buffers, and render the scene
            graphicsDevice.SetRenderTarget(0, null);
            // Puts back the depth buffer and viewport that were in use before the shadow passes.
            graphicsDevice.DepthStencilBuffer = original;
            graphicsDevice.Viewport = originalViewport;

            graphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);
            // The blurred mask is the shadow input for both the room and the hands.
            var shadowMaskTex = blurredTexture.GetTexture();
            DrawBackgroundModel(screenManager.GraphicsDevice, camera, ref backgroundMatrix, ref cameraViewProjcetion, shadowMaskTex);

            for (int i = 0; i < GameRule.PlayerNumber; i++)
            {
                // CameraViewProjcetion and Textures are set only in this loop. The right-hand pass
                // reuses the same array and keeps them.
                handDrawParameter[i].CameraViewProjcetion = cameraViewProjcetion;
                handDrawParameter[i].IsDraw = playerStatus[i].LeftHand.IsEnable;
                handDrawParameter[i].SkinTexture = skinTextureLeft[i].Texture;
                handDrawParameter[i].Textures = handModelTexture[i];
                handDrawParameter[i].World = playerStatus[i].LeftHand.World;
                handDrawParameter[i].Alpha = playerStatus[i].LeftHand.Alpha;
            }
            DrawHandModel(graphicsDevice, playerModelLeft, handDrawParameter, shadowMaskTex, ref cameraViewProjcetion, ref cameraViewProjcetionTexture);

            for (int i = 0; i < GameRule.PlayerNumber; i++)
            {
                handDrawParameter[i].IsDraw = playerStatus[i].RightHand.IsEnable;
                handDrawParameter[i].SkinTexture = skinTextureRight[i].Texture;
                handDrawParameter[i].World = playerStatus[i].RightHand.World;
                handDrawParameter[i].Alpha = playerStatus[i].RightHand.Alpha;
            }
            DrawHandModel(graphicsDevice, playerModelRight, handDrawParameter, shadowMaskTex, ref cameraViewProjcetion, ref cameraViewProjcetionTexture);
        }

        private void RenderShadowMap(GraphicsDevice graphicsDevice)
        {
            // Writes the light-space depth of the room and of both hand models between
            // ShadowMap.Begin and End. The screen-space pass in Draw then reads
            // ShadowMap.ShadowMapTexture.
            ShadowMap.Begin(graphicsDevice, Color.White);

            DrawBackgroundModelDepth(graphicsDevice, ref backgroundWorld, ref cameraViewProjcetion, ref lightViewProjection, ref lightViewProjectionTexture);

            for (int i = 0; i < GameRule.PlayerNumber; i++)
            {
                handDepthDrawParameter[i].IsDraw = playerStatus[i].LeftHand.IsEnable;
                handDepthDrawParameter[i].World = playerStatus[i].LeftHand.World;
                handDepthDrawParameter[i].SkinTexture = skinTextureLeft[i].Texture;
            }
            DrawHandModelDepth(graphicsDevice, playerModelLeft, handDepthDrawParameter, ref lightViewProjection);

            for (int i = 0; i < GameRule.PlayerNumber; i++)
            {
                handDepthDrawParameter[i].IsDraw = playerStatus[i].RightHand.IsEnable;
                handDepthDrawParameter[i].World = playerStatus[i].RightHand.World;
                handDepthDrawParameter[i].SkinTexture = skinTextureRight[i].Texture;
            }
            DrawHandModelDepth(graphicsDevice, playerModelRight, handDepthDrawParameter, ref lightViewProjection);
            ShadowMap.End(graphicsDevice);
        }

        protected void DrawBillBoard(GameTime gameTime)
        {
            // Draws the 3D-anchored sprites. Their matrices come from the latest
            // UpdateSpriteAnimation.
            parentSelectSprite.Draw(gameTime, screenManager);
            playerIconSprite.Draw(gameTime, screenManager);
            decideCallSprite.Draw(gameTime, screenManager);

            upCountSprite.Draw(gameTime, screenManager);
        }

        protected void DrawSprite(GameTime gameTime)
        {
            // Draws the screen-space sprites and overlays in this order, ending with the time
            // limit and the medals.
            parentNameSprite.Draw(gameTime, screenManager);
            decideMyCallSprite.Draw(gameTime, screenManager);
            numberSelector.Draw(screenManager);
            callSprite.Draw(gameTime, screenManager);



            successSprite.Draw(gameTime, screenManager);
            resultSprite.Draw(gameTime, screenManager);
            fightCallSprite.Draw(gameTime, screenManager);
            gameStartSprite.Draw(gameTime, screenManager);

            timeLimitter.Draw(screenManager);

            medalSprite.Draw(screenManager);
        }

        #region 指モデルの描画

        private void DrawHandModel(GraphicsDevice graphicsDevice, SkinModel model, HandDrawParameter[] parameter,Texture2D shadowMap, ref Matrix cameraViewProjection,ref Matrix cameraViewProjectionTexture)
        {
            // Each model part is drawn for all seats inside one effect pass. Only per-seat values
            // change between draws, and CommitChanges is called before each draw. The first part
            // (type 0) gets the hand maps and every later part the wrist maps, so the model's part
            // order decides which textures apply.
            int type = 0;

            foreach (SkinModelPart entry in model.ModelParts)
            {
                entry.Effect.CurrentTechnique = entry.Effect.RenderWithShadowTechnique;

                entry.Effect.ViewProjection = cameraViewProjection;
                entry.Effect.EyePosition = camera.Position;
                entry.Effect.ViewProjectionTexture = cameraViewProjectionTexture;
                entry.Effect.ShadowMap = shadowMap;
                entry.Effect.Light1 = Light1;
                entry.Effect.Light2 = Light2;
                entry.Effect.Light3 = Light3;
                entry.Effect.Light4 = Light4;

                entry.Effect.Begin();
                entry.Effect.CurrentTechnique.Passes[0].Begin();

                graphicsDevice.VertexDeclaration = entry.VertexDeclaration;
                graphicsDevice.Vertices[0].SetSource(entry.VertexBuffer, 0, entry.VertexStride);
                graphicsDevice.Indices = entry.IndexBuffer;

                for (int i = 0; i < GameRule.PlayerNumber; i++)
                {
                    if (parameter[i].IsDraw)
                    {
                        entry.Effect.World = parameter[i].World;
                        entry.Effect.Alpha = parameter[i].Alpha;
                        entry.Effect.SkinTexture = parameter[i].SkinTexture;
                        if (type == 0)
                        {
                            entry.Effect.DiffuseTexture = parameter[i].Textures.HandDiffuseMap;
                            entry.Effect.SpecularTexture = parameter[i].Textures.HandSpecularMap;
                        }
                        else
                        {
                            entry.Effect.DiffuseTexture = parameter[i].Textures.WristDiffuseMap;
                            entry.Effect.SpecularTexture = parameter[i].Textures.WristSpecularMap;
                            entry.Effect.EnvMaskTexture = parameter[i].Textures.WristEnvMaskMap;
                            entry.Effect.CubeTexture = parameter[i].Textures.WristCubeMap;
                        }
                        entry.Effect.CommitChanges();
                        graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, entry.VertexCount, 0, entry.IndexCount / 3);
                    }
                }
                entry.Effect.CurrentTechnique.Passes[0].End();
                entry.Effect.End();
                type++;
            }

            // Clears the vertex-texture slot the skin texture used. XNA rejects SetData on a
            // texture still set on the device, and UpdateFingerAnimation writes these textures on
            // the next frame.
            graphicsDevice.VertexTextures[0] = null;
        }

        #region 影を描画する

        private void DrawHandModelDepth(GraphicsDevice graphicsDevice, SkinModel model, HandDepthDrawParameter[] parameter, ref Matrix lightViewProjection)
        {
            // Draws each enabled hand's depth from the light with the same per-part, per-seat loop
            // as DrawHandModel. The type counter is not used for texture choice here.
            int type = 0;
            foreach (SkinModelPart entry in model.ModelParts)
            {
                entry.Effect.CurrentTechnique = entry.Effect.DepthTechnique;

                entry.Effect.LightViewProjection = lightViewProjection;

                entry.Effect.Begin();
                entry.Effect.CurrentTechnique.Passes[0].Begin();

                graphicsDevice.VertexDeclaration = entry.VertexDeclaration;
                graphicsDevice.Vertices[0].SetSource(entry.VertexBuffer, 0, entry.VertexStride);
                graphicsDevice.Indices = entry.IndexBuffer;

                for (int i = 0; i < GameRule.PlayerNumber; i++)
                {
                    if (parameter[i].IsDraw)
                    {
                        entry.Effect.World = parameter[i].World;
                        entry.Effect.SkinTexture = parameter[i].SkinTexture;
                        entry.Effect.CommitChanges();
                        graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, entry.VertexCount, 0, entry.IndexCount / 3);
                    }
                }
                entry.Effect.CurrentTechnique.Passes[0].End();
                entry.Effect.End();
                type++;
            }
            graphicsDevice.VertexTextures[0] = null;
        }

        /// <summary>
        /// Shared by the hand and room screen-space passes and the final room draw, so changing it
        /// shifts the shadow comparison in all of them.
        /// </summary>
        const float DepthBias = -0.027f;

        //新しく使ってみた。
        private void DrawHandModelDepth_SS(GraphicsDevice graphicsDevice, SkinModel model, HandScreenSpaceDepthDrawParameter[] parameter, ref Matrix ViewProjection, ref Matrix LightViewProjection, ref Matrix LightViewProjectionTexture)
        {
            // Draws each enabled hand from the camera and compares it against the shadow map
            // through the light matrices, writing the result into the bound mask target.
            foreach (SkinModelPart entry in model.ModelParts)
            {
                entry.Effect.CurrentTechnique = entry.Effect.ScreenSpaceDepthTechnique;

                entry.Effect.ViewProjection = ViewProjection;
                entry.Effect.LightViewProjection = LightViewProjection;
                entry.Effect.LightViewProjectionTexture = LightViewProjectionTexture;
                entry.Effect.DepthBias = DepthBias;
                entry.Effect.ShadowMap = ShadowMap.ShadowMapTexture;

                entry.Effect.Begin();
                entry.Effect.CurrentTechnique.Passes[0].Begin();

                graphicsDevice.VertexDeclaration = entry.VertexDeclaration;
                graphicsDevice.Vertices[0].SetSource(entry.VertexBuffer, 0, entry.VertexStride);
                graphicsDevice.Indices = entry.IndexBuffer;

                for (int i = 0; i < GameRule.PlayerNumber; i++)
                {
                    if (parameter[i].IsDraw)
                    {
                        entry.Effect.World = parameter[i].World;
                        entry.Effect.SkinTexture = parameter[i].SkinTexture;
                        entry.Effect.CommitChanges();
                        graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, entry.VertexCount, 0, entry.IndexCount / 3);
                    }
                }

                entry.Effect.CurrentTechnique.Passes[0].End();
                entry.Effect.End();
            }
            graphicsDevice.VertexTextures[0] = null;
        }
        #endregion

        #endregion

        #region　背景を描画
        private void DrawBackgroundModel(GraphicsDevice graphicsDevice, Camera camera, ref Matrix World, ref Matrix cameraViewProjection, Texture2D shadowMap)
        {
            // Sets up every room part for the final lit pass and then draws the room once.
            foreach (StandardModelPart part in background.ModelParts)
            {
                part.Effect.CurrentTechnique = part.Effect.RenderTechnique;

                part.Effect.World = World;
                part.Effect.ViewProjection = cameraViewProjection;
                part.Effect.EyePosition = camera.Position;
                // Same screen-to-texture mapping the hands get through
                // cameraViewProjcetionTexture, so room and hands sample the mask alike.
                part.Effect.ViewProjectionTexture = cameraViewProjection * lightProjToTexture;
                part.Effect.DirectionalLightDirection = directionalLight.Direction;
                part.Effect.DirectionalLightDiffuseColor = directionalLight.DiffuseColor;
                part.Effect.DirectionalLightSpecularColor = directionalLight.SpecularColor;
                part.Effect.DirectionalLightSpecularPower = directionalLight.SpecularPower;
                part.Effect.DepthBias = DepthBias;
                part.Effect.ShadowMap = shadowMap;
                part.Effect.AmbientColor = ambientColor;
                part.Effect.Alpha = 1f;

                part.Effect.Light1.Position = Light1.Position;
                part.Effect.Light1.DiffuseColor = Light1.DiffuseColor;
                part.Effect.Light1.SpecularColor = Light1.SpecularColor;
                part.Effect.Light1.SpecularPower = Light1.SpecularPower;
                part.Effect.Light1.Attenuation = Light1.AttenuationParameter;

                part.Effect.Light2.Position = Light2.Position;
                part.Effect.Light2.DiffuseColor = Light2.DiffuseColor;
                part.Effect.Light2.SpecularColor = Light2.SpecularColor;
                part.Effect.Light2.SpecularPower = Light2.SpecularPower;
                part.Effect.Light2.Attenuation = Light2.AttenuationParameter;

                part.Effect.Light3.Position = Light3.Position;
                part.Effect.Light3.DiffuseColor = Light3.DiffuseColor;
                part.Effect.Light3.SpecularColor = Light3.SpecularColor;
                part.Effect.Light3.SpecularPower = Light3.SpecularPower;
                part.Effect.Light3.Attenuation = Light3.AttenuationParameter;

                part.Effect.Light4.Position = Light4.Position;
                part.Effect.Light4.DiffuseColor = Light4.DiffuseColor;
                part.Effect.Light4.SpecularColor = Light4.SpecularColor;
                part.Effect.Light4.SpecularPower = Light4.SpecularPower;
                part.Effect.Light4.Attenuation = Light4.AttenuationParameter;

                // Tells the effect the mask's real size, 512, overriding the 1024 LoadBackground
                // set.
                part.Effect.ShadowMapSize = shadowMap.Width;
                part.Effect.CommitChanges();
            }

            background.Draw(graphicsDevice);
        }

        private void DrawBackgroundModelDepth(GraphicsDevice graphicsDevice, ref Matrix World, ref Matrix CameraViewProjection, ref Matrix LightViewProjection, ref Matrix LightViewProjectionTexture)
        {
            // Room depth pass into the shadow map. Only the light matrices and world change here.
            foreach (StandardModelPart part in background.ModelParts)
            {
                part.Effect.CurrentTechnique = part.Effect.DepthTechnique;

                part.Effect.ViewProjection = CameraViewProjection;
                part.Effect.World = World;
                part.Effect.LightViewProjection = LightViewProjection;
                part.Effect.LightViewProjectionTexture = LightViewProjectionTexture;
            }
            background.Draw(graphicsDevice);
        }

        private void DrawBackgroundModelDepth_SS(GraphicsDevice graphicsDevice, ref Matrix World, ref Matrix ViewProjection)
        {
            foreach (StandardModelPart part in background.ModelParts)
            {
                part.Effect.CurrentTechnique = part.Effect.ScreenSpaceDepthTechnique;

                part.Effect.World = World;
                part.Effect.ViewProjection = ViewProjection;
                // Rebuilds the light matrices from lightView and lightProjection. They equal the
                // lightViewProjection and lightViewProjectionTexture that Update computes.
                part.Effect.LightViewProjection = lightView * lightProjection;
                part.Effect.LightViewProjectionTexture = lightView * lightProjection * lightProjToTexture;
                part.Effect.DepthBias = DepthBias;
                part.Effect.ShadowMap = ShadowMap.ShadowMapTexture;
            }
            background.Draw(graphicsDevice);
        }
        #endregion

        #endregion

        #endregion

        #endregion
    }
}
