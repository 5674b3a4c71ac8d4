/*
 * Runs the mode-select menu: six mode panels lie side by side on a strip that slides one step left
 * or right, the chosen panel at full alpha and the others at half. An explanation image fades out
 * and rises back in for each new choice, and a profile plate that carries a 3D render of two hands
 * slides down or up when Y is pressed. Update runs every animation from elapsed milliseconds, then
 * handles the screen's own transition. Active plus a decision or cancel starts a fade-out and
 * switches to TransitionOn, and once the fade ends the next screens are queued or the screen
 * exits. UpdateInput only sets the flags and modeType that Update reads, and Draw shows the
 * current state.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SkinningModel;

using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;

namespace WELBEDOR.GameScreen
{
    /// <summary>
    /// Screen state goes Active, then TransitionOn after a decision or cancel starts a fade-out.
    /// The follow-up work waits in Update until ScreenManager.IsFading is false.
    /// </summary>
    internal class ModeSelectScreen : BaseScreen
    {
        #region Constant

        /// <summary>
        /// Source rectangle of the title texture. Initialize also uses its size to shift the title
        /// up and left.
        /// </summary>
        private readonly Rectangle modeTitleRect = new Rectangle(0, 0, 256, 64);
        /// <summary>
        /// Six cells of the Mode_Image atlas in two columns of 455x256, indexed by (int)GameMode:
        /// index i sits at column i % 2, row i / 2, so index 3 is at (455, 256).
        /// </summary>
        private readonly Rectangle[] modeImageRect = new Rectangle[]
        {
            new Rectangle(  0,   0, 455, 256),
            new Rectangle(455,   0, 455, 256),

            new Rectangle(  0, 256, 455, 256),
            new Rectangle(455, 256, 455, 256),

            new Rectangle(  0, 512, 455, 256),
            new Rectangle(455, 512, 455, 256),
        };

        /// <summary>
        /// One 455x256 cell of the disabled-online overlay. DrawNoSelectOnlineImage moves its Y by
        /// a NotSelectOnlineType row.
        /// </summary>
        private readonly Rectangle disableModeImageSourceRect = new Rectangle(0, 0, 455, 256);

        /// <summary>
        /// Panels are drawn stretched from a 455x256 source cell to this 512x288 destination size.
        /// </summary>
        private readonly Rectangle modeImageDrawRect = new Rectangle(0, 0, 512, 288);
        /// <summary>
        /// Source cell used for the Training overlay drawn in trial mode.
        /// </summary>
        private readonly Rectangle modeImageSrcRect = new Rectangle(0, 0, 455, 256);
        /// <summary>
        /// One 512x128 caption strip. DrawModeImage picks the row for mode i at Y = 128 * i in the
        /// caption textures.
        /// </summary>
        private readonly Rectangle modeSelectRect = new Rectangle(0, 0, 512, 128);
           
        /// <summary>
        /// Not readonly: CalcModeMessageRect rewrites X and Y to pick the explanation cell, and the
        /// 512x256 size stays fixed.
        /// </summary>
        private Rectangle modeMessageRect = new Rectangle(0, 0, 512, 256);

        /// <summary>
        /// Duration of one panel slide, and also of the panel alpha fade that runs with it.
        /// </summary>
        private readonly TimeSpan moveTime = TimeSpan.FromMilliseconds(350);
        /// <summary>
        /// Time for a new explanation to rise from modeMessageStartPos to modeMessagePosition while
        /// fading from 0 to 255.
        /// </summary>
        private readonly TimeSpan messagePopupTime = TimeSpan.FromMilliseconds(250);
        /// <summary>
        /// Time for the old explanation to fade from 255 to 0 before it is replaced.
        /// </summary>
        private readonly TimeSpan messageRemoveTime = TimeSpan.FromMilliseconds(100);
        /// <summary>
        /// Half period of the caption highlight pulse: 350 ms up from 0 to 255, then 350 ms back
        /// down.
        /// </summary>
        private readonly TimeSpan stringBackIntervalTime = TimeSpan.FromMilliseconds(350);
        /// <summary>
        /// Time for the profile plate to travel fully between its start and end Y.
        /// </summary>
        private readonly TimeSpan profileMoveTime = TimeSpan.FromMilliseconds(350);

        /// <summary>
        /// basePosition for each selected mode, with panel 0's X falling 640 per step.
        /// DrawModeImage adds index * correctPosition, so with a 640 spacing the selected panel
        /// always lands at X 640.
        /// </summary>
        private readonly Vector2[] modeImagePositions = new Vector2[6]
        {
            new Vector2(640, 330),
            new Vector2(0, 330),
            new Vector2(-640, 330),
            new Vector2(-1280, 330),
            new Vector2(-1920, 330),
            new Vector2(-2560, 330),
        };

        /// <summary>
        /// Horizontal spacing between neighbouring panels: half the screen width.
        /// </summary>
        private readonly Vector2 correctPosition = new Vector2(SEScreen.Width / 2, 0);

        /// <summary>
        /// Rest position of the explanation image. 470 to 590 is 120 pixels, so a new message rises
        /// 120 pixels as it fades in.
        /// </summary>
        private readonly Vector2 modeMessagePosition = new Vector2(640, 470);
        private readonly Vector2 modeMessageStartPos = new Vector2(640, 590);

        /// <summary>
        /// The plate starts 256 pixels above the top edge. Its X centres a 1024-wide plate on the
        /// screen.
        /// </summary>
        private Vector2 profileStartPosition = new Vector2(SEScreen.Width / 2 - 1024 / 2, -256);
        /// <summary>
        /// Open position: the plate slides down 216 pixels, from Y -256 to -40.
        /// </summary>
        private Vector2 profileEndPosition = new Vector2(SEScreen.Width / 2 - 1024 / 2, -40);

        /// <summary>
        /// The arrows sit 300 pixels either side of X 640, where the selected panel is drawn.
        /// </summary>
        private readonly Vector2 leftArrowPosition = new Vector2(340, 330);
        private readonly Vector2 rightArrowPosition = new Vector2(940, 330);
        /// <summary>
        /// One full 360-degree turn of the arrow phase. Alpha follows |sin|, so the arrows pulse
        /// twice in this time, once per second.
        /// </summary>
        private readonly TimeSpan arrowAlphaIntervalTime = TimeSpan.FromMilliseconds(2000);

        /// <summary>
        /// Button captions for the message box shown when online play is refused.
        /// </summary>
        private string[] buttonCaptionsJa = { "戻る" };
        private string[] buttonCaptionsEn = { "Back" };

        #endregion

        #region Enum

        /// <summary>
        /// The value is a row index in the disabled-online texture: TrialMode is row 0 and
        /// NoAllowOnline is row 1.
        /// </summary>
        public enum NotSelectOnlineType
        {
            TrialMode,
            NoAllowOnline,
        }

        private enum ArrowType
        {
            Left,
            Right,
        }

        #endregion

        #region Struct

        /// <summary>
        /// Texture plus animated alpha. Alpha holds 0 to 255 as a float, and SpriteColor only picks
        /// it up when UpdateColor runs, so setting Alpha alone changes nothing on screen.
        /// </summary>
        private class SpriteData
        {
            public Texture2D Texture { get; set; }

            public Vector2 Position { get; set; }

            public Color SpriteColor { get; private set; }

            public Vector2 Origin { get; private set; }

            public float Alpha { get; set; }

            public SpriteData(ContentManager content, string path)
            {
                // Loads through whichever ContentManager is passed in. That manager, not this
                // object, decides when the asset is unloaded.
                Texture = content.Load<Texture2D>(path);
                Position = Vector2.Zero;
                Origin = Vector2.Zero;
                SpriteColor = Color.White;
                Alpha = 0;
                // Alpha starts at 0, so the sprite is invisible until a caller raises Alpha and
                // calls UpdateColor again.
                UpdateColor();
            }

            public void Dispose()
            {
                // Nulling Texture makes a second Dispose call do nothing.
                if (Texture != null)
                {
                    Texture.Dispose();
                    Texture = null;
                }
            }

            public void UpdateColor()
            {
                // Only A changes, and RGB stay white. The float is cut to a byte, so 127.9 becomes
                // 127.
                Color color = SpriteColor;
                color.A = (byte)Alpha;
                SpriteColor = color;
            }
            
            public void SetOrigin(float x, float y)
            {
                Vector2 origin = Vector2.Zero;
                origin.X = x;
                origin.Y = y;
                Origin = origin;
            }
        }

        /// <summary>
        /// Panel state for each mode. alpha is animated as a float and copied into color.A by the
        /// screen's UpdateColor. isSelect is only written in Initialize.
        /// </summary>
        public struct ModeTextureData
        {
            public bool isSelect;

            public float alpha;

            public Color color;
        }

        #endregion
       
        #region Field

        /// <summary>
        /// Content manager owned by this screen and emptied in UnloadContent. The title and hand
        /// models are loaded through Game.Content instead and outlive it.
        /// </summary>
        private ContentManager content;

        /// <summary>
        /// Mode currently chosen, and the index used for panels, captions and the explanation
        /// image.
        /// </summary>
        private GameRule.GameMode modeType;
        /// <summary>
        /// Mode the current slide starts from. It equals modeType when no slide is running, and
        /// MoveModeImage only catches it up when the slide ends.
        /// </summary>
        private GameRule.GameMode prevModeType;
        /// <summary>
        /// Mode whose explanation is on screen. It lags modeType until the old message has faded to
        /// 0.
        /// </summary>
        private GameRule.GameMode messageType;

        private Layout layout;

        private WELBEDOR.GameUtility.ProfileBox profileBox;

        private SpriteData modeTitle;

        /// <summary>
        /// One entry per mode, indexed by (int)GameMode, maxMode long.
        /// </summary>
        private ModeTextureData[] modeTextureData;
        private Texture2D modeImage;
        private Texture2D modeSelectString;
        private SpriteData modeSelectStringBack;
        private Texture2D disableOnlineModeImage;
        private Texture2D disableFreeModeImage;
        /// <summary>
        /// Direction of the caption highlight pulse: true while fading in.
        /// </summary>
        private bool isFadeInBackEffect;

        private Texture2D modeExplanationImage;

        /// <summary>
        /// Current draw position of the explanation, animated between modeMessageStartPos and
        /// modeMessagePosition.
        /// </summary>
        private Vector2 modeMessageDrawPos;

        /// <summary>
        /// Top-centre origin, so the explanation is centred horizontally on its draw position.
        /// </summary>
        private Vector2 modeMessageOrigin;

        /// <summary>
        /// Explanation alpha as a float, 0 to 255. Update uses the exact value 255 to know the
        /// pop-up is done.
        /// </summary>
        private float modeMessageAlpha;

        private Vector2 modeImageOrigin;

        private Vector2 modeSelectOrigin;

        /// <summary>
        /// X offset of panel 0. It moves between modeImagePositions entries during a slide and
        /// every panel is placed from it.
        /// </summary>
        private Vector2 basePosition;

        /// <summary>
        /// Current plate position, clamped to profileStartPosition and profileEndPosition.
        /// </summary>
        private Vector2 profilePosition;

        private ButtonIconSprite buttonIcon;

        /// <summary>
        /// Gamer captured at LoadContent. Their privileges decide whether online play and purchases
        /// are offered.
        /// </summary>
        private SignedInGamer gamer;

        /// <summary>
        /// Time spent in the current slide, reset to zero when it ends.
        /// </summary>
        private TimeSpan timeCounter;

        /// <summary>
        /// Set by cancel input. It leads to a fade-out and ExitScreen, and blocks further input.
        /// </summary>
        private bool isExitScreen = false;

        /// <summary>
        /// Set by decision input. Update either queues the next screens after the fade or clears it
        /// again when online play is refused.
        /// </summary>
        private bool isDecide = false;
        /// <summary>
        /// True while panels slide. It blocks mode input and pauses the caption pulse.
        /// </summary>
        private bool isMoveImage = false;
        /// <summary>
        /// Target state of the profile plate, toggled by Y. Update moves the plate toward the
        /// matching end every frame.
        /// </summary>
        private bool isOpenProfile = false;

        private Texture2D arrowTexture;
        private bool isShowLeftArrow = false;
        private bool isShowRightArrow = false;
        /// <summary>
        /// Covers one half of the arrow texture. DrawArrow moves its X to pick the left or right
        /// arrow.
        /// </summary>
        private Rectangle arrowSourceRect;

        private Vector2 arrowOrigin;
        private float arrowAlpha = 0;
        /// <summary>
        /// Arrow pulse phase in degrees, 0 up to below 360.
        /// </summary>
        private float arrowAlphaSin = 0;

        #region HandModel

        /// <summary>
        /// Alpha levels on the 0 to 255 byte scale: maxAlpha for the chosen panel and faded-in
        /// items, halfAlpha for the other panels, minAlpha for hidden items.
        /// </summary>
        private const int maxAlpha = 255;
        private const int halfAlpha = 120;
        private const int minAlpha = 0;

        private const int maxArrowType = 2;
        /// <summary>
        /// Degrees in one full phase cycle, used for the arrow pulse and the hand camera turn.
        /// </summary>
        private const float maxSin = 360.0f;
        /// <summary>
        /// Number of mode panels. It must match the length of modeImageRect, modeImagePositions and
        /// modeTextureData.
        /// </summary>
        private const int maxMode = 6;

        /// <summary>
        /// Time for one full 360-degree turn of the hand camera.
        /// </summary>
        private readonly TimeSpan handCameraRotateTime = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Full white ambient term. With every light slot set to NullLight, the hands are lit by
        /// ambient only.
        /// </summary>
        private Vector3 handAmbientColor = new Vector3(1);

        /// <summary>
        /// Light with zero vectors and zero strength, used to switch off the four light slots of
        /// the hand effect.
        /// </summary>
        private readonly Light NullLight = new Light(Vector3.Zero, Vector3.Zero, Vector3.Zero, 0);

        private Camera handCamera;
        private float handCameraYDegree;

        private SkinModel modelLeft;
        private SkinModel modelRight;

        /// <summary>
        /// Places the left and right hands 20 units apart on X.
        /// </summary>
        private Matrix leftHandWorld = Matrix.CreateTranslation(-10.0f, 0, 0);
        private Matrix rightHandWorld = Matrix.CreateTranslation(10.0f, 0, 0);

        /// <summary>
        /// Read from GameInput each input frame and used as a fraction of the hand animation's
        /// length.
        /// </summary>
        private float leftTriggerValue;
        private float rightTriggerValue;

        //keyframeの保存
        private TimeSpan targetLeftKeyframe;
        /// <summary>
        /// targetX is the animation time matching the current trigger value. nowX chases it at
        /// real-time speed, so the hands close and open smoothly instead of jumping.
        /// </summary>
        private TimeSpan targetRightKeyframe;
        private TimeSpan nowLeftKeyframe;
        private TimeSpan nowRightKeyframe;

        private HandModel handModelLeft;
        private HandModel handModelRight;

        /// <summary>
        /// Hold each hand's skin transforms as 64 Vector4 values, rewritten every draw.
        /// </summary>
        private FlipTexture2D skinTextureLeft;
        private FlipTexture2D skinTextureRight;
        /// <summary>
        /// 256x256 offscreen target for the hands, with a depth buffer of the same size.
        /// </summary>
        private RenderTarget2D renderTarget;
        private readonly Vector2 renderTargetSize = new Vector2(256, 256);
        private DepthStencilBuffer depthStencil;
        /// <summary>
        /// Copy of the back buffer taken at the start of Draw, then drawn again as this screen's
        /// background.
        /// </summary>
        private ResolveTexture2D resolveBackBuffer;
        /// <summary>
        /// The 256x256 hand render is drawn shrunk to 150x150. X and Y follow the plate through
        /// SetHandPosition.
        /// </summary>
        private Rectangle handDrawRect = new Rectangle(0, 0, 150, 150);
        private readonly Vector2 handDrawPosition = new Vector2(130, 60);
        #endregion

        #endregion

        #region Property

        #endregion

        #region Method

        #region Constructor

        public ModeSelectScreen()
        {
        }

        #endregion

        #region Initializer

        /// <summary>
        /// Order matters here: Initialize needs layout, modeTitle and modeSelectStringBack to
        /// exist, and profilePosition is set in Initialize before Update moves the plate.
        /// </summary>
        public override void LoadContent()
        {
            content = new ContentManager(ScreenManager.Game.Services, "Content");

            // Same size and format as the back buffer, so Draw can resolve the whole back buffer
            // into it.
            resolveBackBuffer = new ResolveTexture2D
                (
                    ScreenManager.GraphicsDevice,
                    ScreenManager.GraphicsDevice.PresentationParameters.BackBufferWidth,
                    ScreenManager.GraphicsDevice.PresentationParameters.BackBufferHeight,
                    1,
                    ScreenManager.GraphicsDevice.PresentationParameters.BackBufferFormat
                );

            layout = new Layout(ScreenManager.GraphicsDevice.Viewport);

            // Loaded through Game.Content, so UnloadContent's content.Unload does not release it.
            modeTitle = new SpriteData(ScreenManager.Game.Content, LocalizeManager.GetLocalizeAssetName("Game2DTexture\\Mode_Title", ScreenManager.Game.Content));
            modeImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\Mode_Image", content));
            modeSelectString = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\Mode_Select_1", content));
            modeSelectStringBack = new SpriteData(content, LocalizeManager.GetLocalizeAssetName("Game2DTexture\\Mode_Select_2", content));
            modeExplanationImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\Mode_Explain", content));
            disableOnlineModeImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\DisableModeImage_online", content));
            disableFreeModeImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\DisableModeImage_100", content));

            // The texture holds both arrows side by side. The source rectangle covers one half,
            // and the origin is its centre.
            arrowTexture = content.Load<Texture2D>("Game2DTexture\\mode_selsect_cursor");
            arrowSourceRect = Rectangle.Empty;
            arrowSourceRect.Width = arrowTexture.Width / 2;
            arrowSourceRect.Height = arrowTexture.Height;
            arrowOrigin = new Vector2(arrowSourceRect.Width / 2f, arrowSourceRect.Height / 2f);

            gamer = Gamer.SignedInGamers[GameInput.GamePlayerIndex];

            profileBox = new WELBEDOR.GameUtility.ProfileBox();
            profileBox.LoadContent(ScreenManager);
            profileBox.Initialize();
            // The plate starts at the hidden start position above the screen.
            profileBox.BeginProfile(profileStartPosition, (int)Profile.Rank, Profile.GetNextPoint(), Profile.TotalGameCount, Profile.TotalWinCount, Profile.IsLoserDog);
            buttonIcon = new ButtonIconSprite();
            buttonIcon.LoadContent(ScreenManager);
            // Initialize resets selection, alphas and positions from GameRule.CurrentGameMode.
            this.Initialize();
            InitializeCamera();

            // The hand models come from Game.Content, so they stay loaded after this screen
            // unloads.
            modelLeft = ScreenManager.Game.Content.Load<SkinModel>("GameModel\\Hand\\l_hand");
            modelRight = ScreenManager.Game.Content.Load<SkinModel>("GameModel\\Hand\\r_hand");

            handModelLeft = new HandModel();
            handModelRight = new HandModel();
            handModelLeft.LoadContent(modelLeft, ScreenManager, content, Profile.Rank, Profile.IsLoserDog);
            handModelRight.LoadContent(modelRight, ScreenManager, content, Profile.Rank, Profile.IsLoserDog);
            // Each hand gets its own skin-transform texture, refilled from its model in
            // DrawHandModelToRenderTarget.
            skinTextureLeft = new FlipTexture2D(ScreenManager.GraphicsDevice, 64, 1, 1, TextureUsage.Linear, SurfaceFormat.Vector4);
            skinTextureRight = new FlipTexture2D(ScreenManager.GraphicsDevice, 64, 1, 1, TextureUsage.Linear, SurfaceFormat.Vector4);

            renderTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, (int)renderTargetSize.X, (int)renderTargetSize.Y, 1, SurfaceFormat.Color);
            depthStencil = new DepthStencilBuffer(ScreenManager.GraphicsDevice, (int)renderTargetSize.X, (int)renderTargetSize.Y, DepthFormat.Depth24);

            base.LoadContent();

            // Marks the player as being in a menu for the gamer presence shown to others.
            Gamer.SignedInGamers[GameInput.GamePlayerIndex].Presence.PresenceMode = GamerPresenceMode.AtMenu;

            // Starts the fade-in. Update's transition branch does nothing until
            // ScreenManager.IsFading turns false.
            ScreenManager.StartFadeScreen(FadeScreenType.In, TransitionScreen.DefaultFadeTime);
        }

        private void Initialize()
        {
            // The selection starts at the last mode stored in GameRule.CurrentGameMode.
            // prevModeType and messageType are set equal to it, so no slide or message change runs
            // on the first frame.
            modeType = GameRule.CurrentGameMode;
            prevModeType = modeType;
            messageType = modeType;

            CalcModeMessageRect();

            // The title is anchored at the top-left and then moved by a quarter of its width and
            // half its height: 256 * 0.25 = 64 and 64 * 0.5 = 32.
            modeTitle.Position = layout.Place(Vector2.Zero, 0, 0, Alignment.TopLeft);
            Vector2 halfSize = new Vector2(modeTitleRect.Width, modeTitleRect.Height);
            halfSize.X *= 0.25f;
            halfSize.Y *= 0.5f;
            modeTitle.Position -= halfSize;

            modeMessageDrawPos = modeMessagePosition;

            // Top-centre origin, so the explanation is centred on X 640.
            modeMessageOrigin = new Vector2(modeMessageRect.Width / 2, 0);

            // Half the 455x256 source cell. With a destination rectangle, this centres each
            // 512x288 panel on its draw position.
            modeImageOrigin = new Vector2(modeImageRect[0].Width / 2, modeImageRect[0].Height / 2);

            modeSelectOrigin = new Vector2(modeSelectRect.Width / 2, modeSelectRect.Height / 2);

            modeTextureData = new ModeTextureData[maxMode];

            for (int index = 0; index < maxMode; index++)
            {
                modeTextureData[index].alpha = maxAlpha;
                modeTextureData[index].color = Color.White;
                modeTextureData[index].isSelect = false;
            }

            modeTitle.Alpha = maxAlpha;
            modeMessageAlpha = maxAlpha;

            arrowAlpha = 0;

            // Overrides the loop above: the selected panel gets 255 and every other panel gets
            // halfAlpha 120.
            for (int index = 0; index < maxMode; index++)
            {
                if (index == (int)modeType)
                {
                    modeTextureData[index].alpha = maxAlpha;
                }
                else
                {
                    modeTextureData[index].alpha = halfAlpha;
                }
            }

            // Copies the new alphas into the colours before the first Draw.
            UpdateColor();

            modeTextureData[(int)modeType].isSelect = true;

            // The strip is placed straight at the selected mode, with no slide.
            basePosition = modeImagePositions[(int)modeType];

            profilePosition = profileStartPosition;

            isFadeInBackEffect = true;
            isExitScreen = false;

            profilePosition = profileStartPosition;
        }

        /// <summary>
        /// Releases what this screen created or loaded through its own content manager. Assets
        /// loaded through Game.Content stay loaded.
        /// </summary>
        public override void UnloadContent()
        {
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

            if (renderTarget != null)
            {
                renderTarget.Dispose();
                renderTarget = null;
            }

            if (depthStencil != null)
            {
                depthStencil.Dispose();
                depthStencil = null;
            }

            if (resolveBackBuffer != null)
            {
                resolveBackBuffer.Dispose();
                resolveBackBuffer = null;
            }

            if (skinTextureLeft != null)
            {
                skinTextureLeft.Dispose();
                skinTextureLeft = null;
            }

            if (skinTextureRight != null)
            {
                skinTextureRight.Dispose();
                skinTextureRight = null;
            }

            base.UnloadContent();
        }

        #endregion

        #region Helper

        /// <summary>
        /// そもそもオンライン対戦が可能かどうかをチェックします
        /// </summary>
        bool IsOnlineEnable()
        {
            // Online play is allowed only when the captured gamer's privileges allow online
            // sessions.
            if (gamer.Privileges.AllowOnlineSessions)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Update and Draw

        private void OpenProfile(GameTime gameTime)
        {
            // Constant speed: 216 pixels over 350 ms is about 0.617 pixels per ms. This runs every
            // frame while open, and the clamp holds the plate at the end.
            Vector2 distance = (profileEndPosition - profileStartPosition) / (float)profileMoveTime.TotalMilliseconds;

            profilePosition += distance * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (profilePosition.Y >= profileEndPosition.Y)
            {
                profilePosition = profileEndPosition;
            }

            // The plate and the hand render move together.
            profileBox.BackPlatePosition = profilePosition;

            this.SetHandPosition(profilePosition);
        }

        private void CloseProfile(GameTime gameTime)
        {
            // Runs every frame while closed, including at start. At the start position the step
            // moves further up and the clamp puts the plate back.
            Vector2 distance = (profileStartPosition - profileEndPosition) / (float)profileMoveTime.TotalMilliseconds;

            profilePosition += distance * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (profilePosition.Y <= profileStartPosition.Y)
            {
                profilePosition = profileStartPosition;
            }

            profileBox.BackPlatePosition = profilePosition;

            this.SetHandPosition(profilePosition);
        }

        private void SetHandPosition(Vector2 position)
        {
            // The hands sit at (130, 60) from the plate's corner. With the plate open at Y -40,
            // the hand rectangle's top is at Y 20.
            handDrawRect.X = (int)(position.X + handDrawPosition.X);
            handDrawRect.Y = (int)(position.Y + handDrawPosition.Y);
        }

        private void MoveModeImage(GameTime gameTime)
        {
            // The panel alphas fade over the same 350 ms as the slide.
            FadeModeImage(gameTime, moveTime);

            // Speed is set from the start and end of this slide. Input moves one step at a time
            // and is blocked during a slide, so moving from index 1 to 2 covers -640 pixels at
            // about -1.83 pixels per ms.
            Vector2 distance = (modeImagePositions[(int)modeType] - modeImagePositions[(int)prevModeType]) / (float)moveTime.TotalMilliseconds;

            basePosition += distance * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            timeCounter += gameTime.ElapsedGameTime;
            // At the end the position snaps to the new mode's offset. prevModeType is only caught
            // up here, which keeps the per-frame distance constant for the whole move.
            if (timeCounter >= moveTime)
            {
                basePosition = modeImagePositions[(int)modeType];

                prevModeType = modeType;

                // The alphas are snapped to their final values, so the fade always ends exact even
                // if a frame skipped part of it.
                for (int index = 0; index < maxMode; index++)
                {
                    if (index == (int)modeType)
                    {
                        modeTextureData[index].alpha = maxAlpha;
                    }
                    else
                    {
                        modeTextureData[index].alpha = halfAlpha;
                    }
                }

                timeCounter = TimeSpan.Zero;
                isMoveImage = false;
            }
        }

        /// <summary>
        /// Moves the selected panel toward 255 and every other panel toward halfAlpha at (255 -
        /// 120) / time per ms, about 0.386 per ms for 350 ms. Both directions are clamped.
        /// </summary>
        private void FadeModeImage(GameTime gameTime ,TimeSpan time)
        {
            for (int index = 0; index < maxMode; index++)
            {
                if (index == (int)modeType)
                {
                    float distance = (float)(maxAlpha - halfAlpha) / (float)time.TotalMilliseconds;

                    modeTextureData[index].alpha += distance * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (modeTextureData[index].alpha >= maxAlpha)
                    {
                        modeTextureData[index].alpha = maxAlpha;
                    }
                }
                else
                {
                    float distance = -(float)(maxAlpha - halfAlpha) / (float)time.TotalMilliseconds;

                    modeTextureData[index].alpha += distance * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (modeTextureData[index].alpha <= halfAlpha)
                    {
                        modeTextureData[index].alpha = halfAlpha;
                    }
                }
            }
        }

        /// <summary>
        /// Triangle-wave pulse of the highlight behind the selected caption, 255 / 350 or about
        /// 0.729 alpha per ms each way. Update skips it during a slide, and input restarts it from
        /// 0 on each change.
        /// </summary>
        private void FadeBackEffect(GameTime gameTime)
        {
            if (isFadeInBackEffect)
            {
                float distance = (float)(maxAlpha - minAlpha) / (float)stringBackIntervalTime.TotalMilliseconds;

                modeSelectStringBack.Alpha += distance * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (modeSelectStringBack.Alpha >= maxAlpha)
                {
                    modeSelectStringBack.Alpha = maxAlpha;
                    isFadeInBackEffect = false;
                }
            }
            else
            {
                float distance = (float)(maxAlpha - minAlpha) / (float)stringBackIntervalTime.TotalMilliseconds;

                modeSelectStringBack.Alpha -= distance * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (modeSelectStringBack.Alpha <= minAlpha)
                {
                    modeSelectStringBack.Alpha = minAlpha;
                    isFadeInBackEffect = true;
                }
            }
        }

        private void CalcModeMessageRect()
        {
            // The explanation atlas is two columns of 512x256 cells, picked from modeType. For
            // index 3 the cell is X 512, Y 256.
            int index = (int)modeType;
            modeMessageRect.X = 512 * (index % 2);
            modeMessageRect.Y = 256 * (index / 2);
        }

        private void RemoveModeMessage(GameTime gameTime)
        {
            // Fades from 255 to 0 in 100 ms, 2.55 per ms. If modeType changes again while a
            // message is rising, the fade-out starts from the alpha it has reached.
            float distance = (float)(maxAlpha - minAlpha) / (float)messageRemoveTime.TotalMilliseconds;

            modeMessageAlpha -= distance * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (modeMessageAlpha <= minAlpha)
            {
                modeMessageAlpha = minAlpha;
                modeMessageDrawPos = modeMessageStartPos;
                // Only once the old text is invisible does the shown mode switch. The position
                // resets to the lower start point and the new cell is picked, which lets Update's
                // pop-up branch take over next frame.
                messageType = modeType;

                CalcModeMessageRect();
            }
        }

        private void PopupModeMessage(GameTime gameTime)
        {
            // Rises 120 pixels in 250 ms, 0.48 per ms, while alpha rises 1.02 per ms. Both reach
            // their end in the same time, and the clamp snaps position and alpha together.
            Vector2 distance = (modeMessagePosition - modeMessageStartPos) / (float)messagePopupTime.TotalMilliseconds;

            modeMessageDrawPos += distance * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            float fade = (float)(maxAlpha - minAlpha) / (float)messagePopupTime.TotalMilliseconds;

            modeMessageAlpha += fade * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (modeMessageAlpha >= maxAlpha)
            {
                modeMessageAlpha = maxAlpha;
                modeMessageDrawPos = modeMessagePosition;
            }
        }

        private void CheckShowArrow()
        {
            // Tutorial is the left end and Option the right end of the mode range, matching the
            // clamps in UpdateInput, so the arrow pointing past an end is hidden.
            isShowLeftArrow = true;
            isShowRightArrow = true;

            if (modeType == GameRule.GameMode.Tutorial)
            {
                isShowLeftArrow = false;
            }

            if (modeType == GameRule.GameMode.Option)
            {
                isShowRightArrow = false;
            }
        }

        private void UpdateArrow(GameTime gameTime)
        {
            //キー周期を刻む
            arrowAlphaSin += (maxSin / (float)arrowAlphaIntervalTime.TotalMilliseconds) * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            //360 -> 0
            if (arrowAlphaSin >= maxSin)
            {
                // The phase is reset to 0 instead of wrapping by 360, so the small overshoot is
                // dropped.
                arrowAlphaSin = 0;
            }

            //モードが切り替わった瞬間に表示する
            if (isMoveImage)
            {
                // While a slide runs the phase is held at 0, which gives alpha 0. After the slide
                // the pulse starts again from invisible.
                arrowAlphaSin = 0;
            }

            // Alpha = 255 * |sin(phase)|: phase 90 or 270 gives 255, and 0 or 180 gives 0.
            arrowAlpha = maxAlpha * (float)(Math.Abs(Math.Sin(MathHelper.ToRadians(arrowAlphaSin))));
        }

        private void UpdateColor()
        {
            // Copies every float alpha into the byte alpha of the colour Draw uses, for the
            // panels, the title and the caption highlight.
            for (int index = 0; index < maxMode; index++)
            {
                modeTextureData[index].color.A = (byte)modeTextureData[index].alpha;
            }

            modeTitle.UpdateColor();
            modeSelectStringBack.UpdateColor();
        }

        private void InitializeCamera()
        {
            // The hand camera is rebuilt with the turn angle reset to 0.
            handCamera = new Camera();

            handCameraYDegree = 0;
            handCamera.Initialize
                (
                    MathHelper.ToRadians(45),
                    1,
                    1,
                    5000,
                    new Vector3(0,0,50),
                    new Vector3(0,0,0)
                );
        }

        private void HandCameraRotate(GameTime gameTime)
        {
            // 360 degrees over 20,000 ms is 0.018 degrees per ms.
            float angle = maxSin / (float)handCameraRotateTime.TotalMilliseconds;

            // Holds only this frame's share of the turn, about 0.3 degrees for a 16.7 ms frame,
            // not a running total.
            handCameraYDegree = angle * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            handCamera.Rotation(0, MathHelper.ToRadians(handCameraYDegree), 0);
        }

        private void ModelUpdate(GameTime gameTime)
        {
            //Take001のdurationを取得
            TimeSpan leftDuration = handModelLeft.Model.Takes["Take 001"].Duration;
            // Both hands need a take named "Take 001". The lookup is by that exact name.
            TimeSpan rightDuration = handModelRight.Model.Takes["Take 001"].Duration;

            // The whole take length in milliseconds is used; the minus one keeps the target just
            // inside the take's end.
            float mLeftDuration = (float)leftDuration.TotalMilliseconds - 1;
            float mRightDuration = (float)rightDuration.TotalMilliseconds - 1;

            //(時間 × 値)でtargetのキー数を決める
            targetLeftKeyframe = TimeSpan.FromMilliseconds(mLeftDuration * leftTriggerValue);
            // Trigger value times the take length: with a 1000 ms take and a value of 0.5, the
            // target is 999 * 0.5 = 499.5 ms.
            targetRightKeyframe = TimeSpan.FromMilliseconds(mRightDuration * rightTriggerValue);

            this.nowLeftKeyframe = UpdateNowKeyframe(gameTime, targetLeftKeyframe, nowLeftKeyframe);
            this.nowRightKeyframe = UpdateNowKeyframe(gameTime, targetRightKeyframe, nowRightKeyframe);

            // The models are posed at the chased time, not the target.
            handModelLeft.Model.Update(nowLeftKeyframe, false);
            handModelRight.Model.Update(nowRightKeyframe, false);
        }

        private TimeSpan UpdateNowKeyframe(GameTime gameTime, TimeSpan targetKeyframe, TimeSpan nowKeyframe)
        {
            // Moves now toward target by one frame's elapsed time and clamps so it never
            // overshoots. When they are equal, nothing changes. With now 100 ms, target 130 ms and
            // 16 ms frames: 116, then 132 clamped to 130.
            if (nowKeyframe > targetKeyframe)
            {
                nowKeyframe -= gameTime.ElapsedGameTime;
                if (nowKeyframe < targetKeyframe)
                {
                    nowKeyframe = targetKeyframe;
                }
            }
            else if (nowKeyframe < targetKeyframe)
            {
                nowKeyframe += gameTime.ElapsedGameTime;
                if (nowKeyframe > targetKeyframe)
                {
                    nowKeyframe = targetKeyframe;
                }
            }

            return nowKeyframe;
        }

        public override void Update(GameTime gameTime)
        {
            // Per-frame order: camera, slide, message, highlight pulse, colours, plate, hands,
            // arrows, then the screen transition.
            handCamera.Update(gameTime);

            if (isMoveImage)
            {
                MoveModeImage(gameTime);
            }

            // While the shown message is out of date it fades out. Once RemoveModeMessage has
            // matched messageType, the next branch pops the new one in.
            if (messageType != modeType)
            {
                RemoveModeMessage(gameTime);
            }

            if (messageType == modeType && modeMessageAlpha != maxAlpha)
            {
                PopupModeMessage(gameTime);
            }

            // The caption highlight pulse is paused during a slide.
            if (!isMoveImage)
            {
                FadeBackEffect(gameTime);
            }

            // Must come after every alpha change this frame, so Draw sees the new values.
            UpdateColor();

            profileBox.Update(gameTime);
            if (isOpenProfile)
            {
                OpenProfile(gameTime);
            }
            else
            {
                CloseProfile(gameTime);
            }

            HandCameraRotate(gameTime);
            ModelUpdate(gameTime);

            UpdateArrow(gameTime);

            CheckShowArrow();

            // Second stage of a transition: the fade-out started in the Active branch below has
            // finished.
            if (!ScreenManager.IsFading)
            {
                if (ScreenState == BaseScreen.State.TransitionOn)
                {
                    if (isDecide)
                    {
                        switch (modeType)
                        {
                            // Online, Medal and Option keep the menu BGM playing. FreePlay,
                            // Training and Tutorial stop it before their screens are queued.
                            case GameRule.GameMode.Online:
                                {
                                    GameRule.CurrentGameMode = GameRule.GameMode.Online;

                                    TransitionScreen.SetNextScreens(ScreenManager, new BaseScreen[]
                                            {new BackGroundScreenA(), new FallingScreen(), new OnlineSessionScreen()}
                                    );

                                    break;
                                }

                            case GameRule.GameMode.FreePlay:
                                {
                                    GameSound.StopBgm(GameSound.Bgm.Menu);

                                    GameRule.CurrentGameMode = GameRule.GameMode.FreePlay;

                                    TransitionScreen.SetNextScreens(ScreenManager, new BaseScreen[]
                                            { new FreePlayMainScreen() }
                                    );

                                    break;
                                }

                            case GameRule.GameMode.Training:
                                {
                                    GameSound.StopBgm(GameSound.Bgm.Menu);

                                    GameRule.CurrentGameMode = GameRule.GameMode.Training;

                                    TransitionScreen.SetNextScreens(ScreenManager, new BaseScreen[]
                                            { new TrainingMainScreen()}
                                    );

                                    break;
                                }

                            case GameRule.GameMode.Tutorial:
                                {
                                    GameSound.StopBgm(GameSound.Bgm.Menu);

                                    GameRule.CurrentGameMode = GameRule.GameMode.Tutorial;

                                    TransitionScreen.SetNextScreens(ScreenManager, new BaseScreen[]
                                            { new TutorialMainScreen()}
                                    );

                                    break;
                                }

                            case GameRule.GameMode.Medal:
                                {
                                    GameRule.CurrentGameMode = GameRule.GameMode.Medal;

                                    TransitionScreen.SetNextScreens(ScreenManager, new BaseScreen[]
                                            {new BackGroundScreenC(), new BrowseMedalScreen()}
                                    );

                                    break;
                                }

                            case GameRule.GameMode.Option:
                                {
                                    GameRule.CurrentGameMode = GameRule.GameMode.Option;

                                    TransitionScreen.SetNextScreens(ScreenManager, new BaseScreen[]
                                            {new BackGroundScreenA(), new OptionScreen()}
                                    );

                                    break;
                                }
                        }
                    }

                    // A cancel ends here, once the fade-out is complete.
                    if (isExitScreen)
                    {
                        ExitScreen();
                    }
                }
            }

            // First stage: a cancel or an accepted decision starts the fade-out and moves to
            // TransitionOn. The stage above finishes the job once the fade ends.
            if (ScreenState == BaseScreen.State.Active)
            {
                if (isExitScreen)
                {
                    // Storing the highlighted mode means Initialize restores it the next time this
                    // screen opens.
                    GameRule.CurrentGameMode = modeType;

                    modeSelectStringBack.Alpha = minAlpha;
                    isFadeInBackEffect = true;

                    ScreenManager.StartFadeScreen(FadeScreenType.Out, TransitionScreen.DefaultFadeTime);
                    ScreenState = BaseScreen.State.TransitionOn;
                }
                else
                {
                    if (isDecide)
                    {
                        // Without the online privilege, choosing Online shows a refusal box in
                        // Japanese or English, depending on the system language. isDecide is
                        // cleared and the screen stays Active.
                        if (!IsOnlineEnable() && modeType == GameRule.GameMode.Online)
                        {
                            if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
                            {
                                Guide.BeginShowMessageBox
                                    (
                                        GameInput.GamePlayerIndex,
                                        "現在、このサービスはご利用出来ません。",
                                        "Xbox LIVEゴールドメンバーシップまたはオンラインプレイの許可が必要です。",
                                        buttonCaptionsJa,
                                        0,
                                        MessageBoxIcon.Alert,
                                        null,
                                        null
                                    );
                            }
                            else
                            {
                                Guide.BeginShowMessageBox
                                    (
                                        GameInput.GamePlayerIndex,
                                        "Online services cannot be used. ",
                                        "You do not have necessary permission of the Online-play.",
                                        buttonCaptionsEn,
                                        0,
                                        MessageBoxIcon.Alert,
                                        null,
                                        null
                                    );
                            }

                            isDecide = false;
                        }
                        else
                        {
                            // Every other accepted decision fades out. The mode switch then runs
                            // in the TransitionOn branch above.
                            ScreenManager.StartFadeScreen(FadeScreenType.Out, TransitionScreen.DefaultFadeTime);
                            ScreenState = BaseScreen.State.TransitionOn;
                        }
                    }
                }
            }

            base.Update(gameTime);
        }

        public override void UpdateInput(GameTime gameTime)
        {
            // Input is ignored during any fade and after a cancel. else-if means at most one of
            // cancel, Y, decision, left, right or X acts per frame.
            if (!ScreenManager.IsFading)
            {
                if (!isExitScreen)
                {
                    if (GameInput.IsJustCancel())
                    {
                        GameSound.PlaySe(GameSound.Se.Cancel);

                        isExitScreen = true;
                    }
                    else if (GameInput.IsJustYDown())
                    {
                        GameSound.PlaySe(GameSound.Se.PickoutSelect);

                        // The plate can be toggled even during a slide, and Update moves it toward
                        // the new end.
                        isOpenProfile = !isOpenProfile;
                    }
                    else if (!isMoveImage)
                    {
                        if (GameInput.IsJustDecision())
                        {
                            // In trial mode a decision on Online or Training is ignored without a
                            // sound. Those panels offer a purchase instead.
                            if (!(Guide.IsTrialMode && (modeType == GameRule.GameMode.Online || modeType == GameRule.GameMode.Training)))
                            {
                                GameSound.PlaySe(GameSound.Se.Decision);

                                isDecide = true;
                            }
                        }
                        else if (GameInput.IsLeft())
                        {
                            prevModeType = modeType;

                            // Steps down by one and clamps at Tutorial, the lowest mode. Pressing
                            // left at Tutorial steps past and back, so modeType equals
                            // prevModeType and no slide starts.
                            modeType--;

                            if (modeType <= GameRule.GameMode.Tutorial)
                            {
                                modeType = GameRule.GameMode.Tutorial;
                            }
                        }
                        else if (GameInput.IsRight())
                        {
                            prevModeType = modeType;

                            // Steps up by one and clamps at Option, the highest mode, the same way
                            // as left.
                            modeType++;

                            if (modeType >= GameRule.GameMode.Option)
                            {
                                modeType = GameRule.GameMode.Option;
                            }
                        }
                        else if (Guide.IsTrialMode)
                        {
                            if (modeType == GameRule.GameMode.Online ||
                                modeType == GameRule.GameMode.Training)
                            {
                                // X opens the marketplace only on a trial-locked mode, only when
                                // the gamer may buy content, and only when the Guide is not
                                // already shown.
                                if (GameInput.IsJustXDown() && gamer.Privileges.AllowPurchaseContent && !Guide.IsVisible)
                                {
                                    Guide.ShowMarketplace(GameInput.GamePlayerIndex);
                                }
                            }
                        }

                        // A real change starts the slide and restarts the caption highlight from
                        // 0. Update sees messageType != modeType and swaps the explanation.
                        if (prevModeType != modeType)
                        {
                            GameSound.PlaySe(GameSound.Se.Select);

                            isMoveImage = true;

                            modeSelectStringBack.Alpha = minAlpha;
                            isFadeInBackEffect = true;
                        }
                    }

                    // The trigger values are read every frame unless fading or exiting, even
                    // during a slide.
                    leftTriggerValue = GameInput.GetLeftHandValue();
                    rightTriggerValue = GameInput.GetRightHandValue();
                }
            }

            base.UpdateInput(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Screens drawn earlier this frame are kept in resolveBackBuffer before the render
            // target is switched for the hands. They are redrawn below as the background.
            ScreenManager.GraphicsDevice.ResolveBackBuffer(resolveBackBuffer);
            this.DrawHandModelToRenderTarget();
            Texture2D handTexture = renderTarget.GetTexture();

            // After the back buffer is cleared to white, the resolved image covers the full screen
            // again.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.White, 1.0f, 0);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            spriteBatch.Draw(resolveBackBuffer, Vector2.Zero, Color.White);

            // Draw order sets the layering: title, arrows, panels, explanation, profile plate,
            // then the hands on top of the plate.
            DrawSprite(spriteBatch, modeTitle.Texture, modeTitle.Position, modeTitleRect, modeTitle.Origin, modeTitle.SpriteColor);
            DrawArrow(spriteBatch);
            DrawModeImage(spriteBatch);
            DrawModeMessage(spriteBatch);

            profileBox.Draw(gameTime, spriteBatch);

            spriteBatch.Draw(handTexture, handDrawRect, Color.White);

            // The BuySoft icon replaces Decide on trial-locked modes, and appears only when
            // purchasing is allowed.
            if (Guide.IsTrialMode && (modeType == GameRule.GameMode.Online || modeType == GameRule.GameMode.Training))
            {
                if (gamer.Privileges.AllowPurchaseContent)
                {
                    buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.BuySoft, 0.3f, 0, Alignment.BottomRight);
                }
            }
            else
            {
                buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Decide, 0.3f, 0, Alignment.BottomRight);
            }

            buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Cancel, 0.2f, 0, Alignment.BottomRight);
            buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Profile, 0.1f, 0, Alignment.BottomRight);

            spriteBatch.End();
            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);

            base.Draw(gameTime);
        }

        private void DrawSprite(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle? sourceRect, Vector2 origin, Color color)
        {
            // Draws at a position with scale 1, rotation 0 and layer depth 1.
            spriteBatch.Draw(texture, position, sourceRect, color, 0, origin, 1, SpriteEffects.None, 1);
        }

        private void DrawSprite(SpriteBatch spriteBatch, Texture2D texture, Rectangle drawRect, Rectangle? sourceRect, Vector2 origin, Color color)
        {
            // Destination-rectangle version. The source cell is stretched to drawRect, and the
            // origin is given in source pixels.
            spriteBatch.Draw(texture, drawRect, sourceRect, color, 0, origin, SpriteEffects.None, 1);
        }

        private void DrawModeImage(SpriteBatch spriteBatch)
        {
            for (int index = 0; index < maxMode; index++)
            {
                // Panel i sits i * correctPosition to the right of basePosition.
                Vector2 drawPosition = basePosition + correctPosition * index;

                Rectangle drawRect = modeImageDrawRect;
                drawRect.X = (int)drawPosition.X;
                drawRect.Y = (int)drawPosition.Y;

                Rectangle selectRect = modeSelectRect;
                selectRect.Y = modeSelectRect.Height * index;

                // The normal panel and caption are drawn unless Online is locked (trial mode or no
                // privilege) or Training is in trial mode. Only the selected panel gets the
                // pulsing highlight behind its caption.
                if (index != (int)GameRule.GameMode.Online ||
                    (!Guide.IsTrialMode && IsOnlineEnable()))
                {
                    if (index != (int)GameRule.GameMode.Training ||
                        (!Guide.IsTrialMode))
                    {
                        DrawSprite(spriteBatch, modeImage, drawRect, modeImageRect[index], modeImageOrigin, modeTextureData[index].color);
                        DrawSprite(spriteBatch, modeSelectString, drawPosition, selectRect, modeSelectOrigin, modeTextureData[index].color);

                        if (index == (int)modeType)
                        {
                            DrawSprite(spriteBatch, modeSelectStringBack.Texture, drawPosition, selectRect, modeSelectOrigin, modeSelectStringBack.SpriteColor);
                        }
                    }
                }

                // For Online, DrawNoSelectOnlineImage draws nothing when online is available, so
                // the normal panel shows alone.
                if (index == (int)GameRule.GameMode.Online)
                {
                    DrawNoSelectOnlineImage(spriteBatch, drawRect, modeTextureData[index].color);
                }

                if (index == (int)GameRule.GameMode.Training && Guide.IsTrialMode)
                {
                    // The overlays use the panel's own colour, so they dim and brighten with the
                    // selection like normal panels.
                    DrawSprite(spriteBatch, disableFreeModeImage, drawRect, modeImageSrcRect, modeImageOrigin, modeTextureData[index].color);
                }
            }
        }

        private void DrawModeMessage(SpriteBatch spriteBatch)
        {
            Color color = Color.White;
            color.A = (byte)modeMessageAlpha;
            // modeMessageRect was set for messageType, so the old text keeps showing while it
            // fades out.
            DrawSprite(spriteBatch, modeExplanationImage, modeMessageDrawPos, modeMessageRect, modeMessageOrigin, color);
        }

        private void DrawNoSelectOnlineImage(SpriteBatch spriteBatch, Rectangle drawRect, Color color)
        {
            // Trial mode uses row 0. Without the trial and without the privilege, row 1 starts at
            // Y 256. Otherwise nothing is drawn.
            Rectangle rect = disableModeImageSourceRect;

            if (Guide.IsTrialMode)
            {
                rect.Y = 0;
                DrawSprite(spriteBatch, disableOnlineModeImage, drawRect, rect, modeImageOrigin, color);
            }
            else
            {
                if (!IsOnlineEnable())
                {
                    rect.Y = disableModeImageSourceRect.Height * (int)NotSelectOnlineType.NoAllowOnline;
                    DrawSprite(spriteBatch, disableOnlineModeImage, drawRect, rect, modeImageOrigin, color);
                }
            }
        }

        private void DrawArrow(SpriteBatch spriteBatch)
        {
            // The shared pulse alpha applies to both arrows.
            Color color = Color.White;
            color.A = (byte)arrowAlpha;

            Rectangle rect = arrowSourceRect;
            // The left half of the texture is the left arrow, and the right half starting at
            // arrowSourceRect.Width is the right arrow.
            rect.X = 0;

            if (isShowLeftArrow)
            {
                spriteBatch.Draw(arrowTexture, leftArrowPosition, rect, color, MathHelper.ToRadians(0), arrowOrigin, 1, SpriteEffects.None, 1);
            }

            rect.X = arrowSourceRect.Width;

            if (isShowRightArrow)
            {
                spriteBatch.Draw(arrowTexture, rightArrowPosition, rect, color, MathHelper.ToRadians(0), arrowOrigin, 1, SpriteEffects.None, 1);
            }
        }

        /// <summary>
        /// 3Dモデルの作成
        /// </summary>
        private void DrawHandModelToRenderTarget()
        {

            // Renders both hands into renderTarget with its own depth buffer, then puts back the
            // original depth buffer and the back buffer. Draw resolves the back buffer before
            // calling this and reads renderTarget afterwards.
            DepthStencilBuffer originalDepthStencilBuffer = ScreenManager.GraphicsDevice.DepthStencilBuffer;

            // GraphicsDeviceにレンダーターゲットを設定
            ScreenManager.GraphicsDevice.SetRenderTarget(0, renderTarget);
            ScreenManager.GraphicsDevice.DepthStencilBuffer = depthStencil;
            ScreenManager.GraphicsDevice.RenderState.DepthBufferEnable = true;

            // 透明な背景色をセット
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.TransparentBlack, 1, 0);

            // Flip runs before each SetData, and the Texture read after it is the one given to the
            // effect. The transforms are the ones posed in ModelUpdate.
            skinTextureLeft.Flip();
            skinTextureLeft.Texture.SetData<Vector4>(handModelLeft.Model.GetSkinTransformsAsVector4());
            skinTextureRight.Flip();
            skinTextureRight.Texture.SetData<Vector4>(handModelRight.Model.GetSkinTransformsAsVector4());

            // Both hands share one view-projection and eye position, and differ only in their
            // world translation.
            Matrix viewProj = handCamera.View * handCamera.Projection;
            Vector3 eyePosition = handCamera.Position;

            DrawHandModel(handModelLeft, ref leftHandWorld, ref viewProj, ref eyePosition, skinTextureLeft.Texture);
            DrawHandModel(handModelRight, ref rightHandWorld, ref viewProj, ref eyePosition, skinTextureRight.Texture);

            // The original depth buffer is restored before the target is reset to the back buffer.
            ScreenManager.GraphicsDevice.DepthStencilBuffer = originalDepthStencilBuffer;
            ScreenManager.GraphicsDevice.SetRenderTarget(0, null);
        }

        private void DrawHandModel(HandModel model, ref Matrix World, ref Matrix ViewProjection, ref Vector3 EyePosition, Texture2D skinTexture)
        {

            // モデル全体のメッシュで繰り返す
            foreach (SkinModelPart mp in model.Model.ModelParts)
            {

                // Every part of the model gets the same effect settings before a single Draw call.
                // Alpha 1 keeps the hands opaque, and the four NullLights leave ambient light
                // only.
                mp.Effect.CurrentTechnique = mp.Effect.RenderTechnique;
                mp.Effect.Alpha = 1.0f;
                mp.Effect.World = World;
                mp.Effect.ViewProjection = ViewProjection;
                mp.Effect.EyePosition = EyePosition;
                mp.Effect.SkinTexture = skinTexture;
                mp.Effect.AmbientColor = handAmbientColor;
                mp.Effect.Light1 = NullLight;
                mp.Effect.Light2 = NullLight;
                mp.Effect.Light3 = NullLight;
                mp.Effect.Light4 = NullLight;

            }

            model.Draw(ScreenManager.GraphicsDevice);
        }

        #endregion

        #endregion
    }
}
