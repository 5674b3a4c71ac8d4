/*
 * Runs the medal browsing screen: a 5-by-3 grid of fifteen medals, each tied to an amenity
 * setting, plus a slide-in profile box carrying an image of two skinned hand models posed by hand
 * values from GameInput. UpdateInput moves the cursor, opens the explanation panel and edits a
 * working copy of the amenities. Once cancel sets isTransition, Update copies that array into
 * Profile and steps through a chain of flags while StorageManager saves, until BeginExitScreen
 * starts the fade-out. Draw renders the hands to a render target first, then redraws the resolved
 * back buffer, title, medals, profile box and hand image in one sprite batch. LoadContent must run
 * before Update or Draw, since it builds every resource and calls Initialize.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;
using SkinningModel;
using StandardModelLibrary;

namespace WELBEDOR.GameScreen
{
    /// <summary>
    /// メダル選択・設定画面
    /// </summary>
    class BrowseMedalScreen : BaseScreen
    {
        /// <summary>
        /// Groups amenities so that EnableAmenity can turn off the others that share a category
        /// when one is turned on.
        /// </summary>
        enum AmenityCategory
        {
            Motion,
            Shake,
            Size,
            BackGround,
            Effect,
            Unknown,
        }

        /// <summary>
        /// Per-medal drawing data, indexed by medal number; takeAmount picks lit or dark drawing
        /// and is checked against Profile.UnLockMedal before an amenity can be enabled.
        /// </summary>
        struct MedalDrawState
        {
            public MedalType medalType;
            public Vector2 position;
            public int takeAmount;
        }

        /// <summary>
        /// One entry of the screen's working copy of the amenity settings; isEnable is edited here
        /// and only reaches Profile through SetAmenity.
        /// </summary>
        struct Amenity
        {
            public AmenityCategory category;
            public bool isEnable;
        }

        public BrowseMedalScreen() { }

        //アメニティの数.
        const int maxAmenity = 15;

        //メダルとメダルの間の距離.
        const float medalPositionWidth = 200.0f;
        /// <summary>
        /// Together with medalPositionWidth this spaces the grid; medal 7 is in column 2, row 1, at
        /// (240 + 2*200, 250 + 1*150) = (640, 400).
        /// </summary>
        const float medalPositionHeight = 150.0f;

        /// <summary>
        /// Cells per column in the medal icon sheet, which is laid out differently from the
        /// on-screen 3-row grid; DrawMedal and DrawBackMedal use it to find each medal's 128-pixel
        /// cell.
        /// </summary>
        const int maxMedalSourceRow = 4;

        //メダルの列の数.
        const int maxMedalColunm = 5;

        //メダルの行の数.
        const int maxMedalRow = 3;

        //選択されているメダルが点滅してから経つまでの時間.
        readonly TimeSpan selectMedalFadeTime = TimeSpan.FromSeconds(4);

        //プロフィールボックスが出現・退場にかける時間.
        readonly TimeSpan profileMoveTime = TimeSpan.FromMilliseconds(350);

        /// <summary>
        /// Distance the profile box slides down from profileStartPosition; at full slide its Y is
        /// -256 + 210 = -46.
        /// </summary>
        const float profileMaxMoveY = 210.0f;
        /// <summary>
        /// Starts above the top edge, so with profileBoxMoveY at zero the box and the hand image
        /// are out of view.
        /// </summary>
        Vector2 profileStartPosition = new Vector2(128, -256);

        //画面のコンテンツマネージャー.
        ContentManager content;

        /// <summary>
        /// Built from the viewport in LoadContent; Initialize needs it to place the title, so it
        /// has to exist first.
        /// </summary>
        Layout layout;

        //上のタイトルテクスチャー.
        Texture2D modeTitleTexture;

        //上のタイトル描画場所.
        Vector2 modeTitlePosition;

        //メダル画像テクスチャー.
        Texture2D medalTexture;

        //メダルを取得していない場合に表示するテクスチャー.
        Texture2D medalFadeTexture;

        //メダル画像のソースレクト.
        readonly Rectangle modeTitleSourceRect = new Rectangle(0, 320, 256, 64);
        /// <summary>
        /// One medal cell in the icon sheets; DrawMedal also uses it unchanged as the source of the
        /// amenity marker.
        /// </summary>
        readonly Rectangle medalSourceRect = new Rectangle(0, 0, 128, 128);

        //メダル画像の中心点.
        readonly Vector2 medalOrigin = new Vector2(64.0f, 64);

        //メダル最初の外側の中心座標.
        readonly Vector2 medalBasePosition = new Vector2(240, 250);

        //メダルの状態と焦点状態による色.
        readonly Color medalActiveColor = Color.White;
        /// <summary>
        /// Unowned medals are tinted with this, which zeroes their colour channels and leaves a
        /// dark shape.
        /// </summary>
        readonly Color medalNonActiveColor = Color.Black;

        /// <summary>
        /// メダル描画変数.
        /// </summary>
        MedalDrawState[] medalDrawState;

        //選択してるメダル.
        int selectMedal = 0;

        //メダルを選択している箇所.
        int selectColunm = 0;
        /// <summary>
        /// Cursor position in the grid; UpdateSelectMedal turns the pair into selectMedal on every
        /// Update.
        /// </summary>
        int selectRow = 0;

        //メダルバック↑画像のアルファ値.
        float backMedalAlpha;

        //メダルバック↑画像の点滅処理に使う変数.
        float backMedalFadeSin;

        //入力アイコン描画.
        ButtonIconSprite buttonIcon;

        //プロフィールボックス.
        ProfileBox profileBox;

        //プロフィールボックスのΥの移動量.
        float profileBoxMoveY = 0.0f;

        //プロフィールボックスを表示するかどうか.
        bool isShowProfileBox = false;

        //メダル説明システム.
        MedalExplainSystem medalExplain;

        //開始時アメニティ状態.
        Amenity[] amenity;
        /// <summary>
        /// Set by BeginExitScreen; once true it blocks the save-polling and no-save branches in
        /// Update and, after the fade ends, triggers the move to the next screens.
        /// </summary>
        bool isExitScreen = false;

        /// <summary>
        /// Computed once by CheckChangeAmenity when cancel is pressed; decides whether leaving
        /// writes a save.
        /// </summary>
        bool isChangeAmenity = false;

        //アメニティ設定テクスチャー.
        Texture2D setAmenityTexture;

        //アメニティ設定が反映されるまでに表示する待ち時間.
        readonly TimeSpan saveFileTime = TimeSpan.FromSeconds(2);

        //操作をしていない保存先があった場合の選択肢テキスト.
        string[] noSelectStorageButtonsJa = { "はい", "いいえ" };
        /// <summary>
        /// Button order matters: NoSelectStorageEventHandler treats index 0 as continuing without
        /// saving and index 1 as going back.
        /// </summary>
        string[] noSelectStorageButtonsEn = { "Yes", "No" };

        //エラーが起きた場合に表示する選択肢テキスト.
        string[] saveErrorButtonsJa = { "戻る" };
        /// <summary>
        /// A single button, so index 0 is the error box's only choice.
        /// </summary>
        string[] saveErrorButtonsEn = { "Back" };

        //現在のアメニティを覚えておくため.
        bool[] isOldEnableAmenity;

        //保存が始まってるかフラグ
        bool isBeginSave = false;

        //保存されたかフラグ
        bool isSave = false;

        //保存先を選択していないことを確定したかフラグ
        bool isNoSaveContinue = false;

        //保存管理用.
        StorageManager storageManager;

        //経過時間
        TimeSpan saveElapseTime = TimeSpan.Zero;

        /// <summary>
        /// Set by cancel in UpdateInput; it blocks further input and starts the leave-and-save
        /// sequence in Update. It is cleared again when saving fails or the player goes back from
        /// the no-storage question.
        /// </summary>
        bool isTransition = false;


        /// <summary>
        /// Views the two hand models drawn into renderTarget; created by InitializeCamera.
        /// </summary>
        Camera handCamera;

        //3Dハンド.
        float handCameraYDegree;
        /// <summary>
        /// Time for 360 degrees of hand camera rotation; HandCameraRotate turns it into a per-frame
        /// angle.
        /// </summary>
        readonly TimeSpan handCameraRotateTime = TimeSpan.FromSeconds(20.0f);

        /// <summary>
        /// Loaded through the game's shared content manager rather than this screen's, then passed
        /// to HandModel.LoadContent.
        /// </summary>
        SkinningModel.SkinModel modelLeft;
        SkinningModel.SkinModel modelRight;
        /// <summary>
        /// Latest hand values from GameInput, read only while the grid is browsable; ModelUpdate
        /// scales each take's length by them.
        /// </summary>
        float leftTriggerValue;
        float rightTriggerValue;

        /// <summary>
        /// Where each hand animation should end up; recomputed on every Update from the trigger
        /// values.
        /// </summary>
        TimeSpan targetLeftKeyframe;
        TimeSpan targetRightKeyframe;

        /// <summary>
        /// Current animation time per hand, stepped toward its target by UpdateNowKeyframe so the
        /// pose moves at real-time speed instead of jumping.
        /// </summary>
        TimeSpan nowLeftKeyframe;
        TimeSpan nowRightKeyframe;

        /// <summary>
        /// Full white ambient term; since every light slot gets NullLight, this is the lighting
        /// value DrawHandModel sets.
        /// </summary>
        Vector3 handAmbientColor = new Vector3(1.0f, 1.0f, 1.0f);

        /// <summary>
        /// Places the hands 10 units either side of the origin the camera looks at.
        /// </summary>
        Matrix leftHandWorld = Matrix.CreateTranslation(-10, 0.0f, 0);
        Matrix rightHandWorld = Matrix.CreateTranslation(10, 0.0f, 0);
        /// <summary>
        /// Size of the off-screen hand image; the camera's aspect ratio of 1 matches this square.
        /// </summary>
        readonly Vector2 renderTargetSize = new Vector2(256, 256);

        /// <summary>
        /// Screen rectangle the hand image is stretched into; SetHandPosition moves its corner with
        /// the profile box.
        /// </summary>
        Rectangle handDrawRect = new Rectangle(0, 0, 150, 150);
        readonly Vector2 handDrawPosition = new Vector2(130, 60);

        /// <summary>
        /// Wrappers around the skinned models; DrawHandModel reaches the mesh through their Model
        /// property.
        /// </summary>
        HandModel handModelLeft;
        HandModel handModelRight;

        /// <summary>
        /// Light built from zero vectors and zero strength, assigned to all four light slots of
        /// each hand part.
        /// </summary>
        readonly Light NullLight = new Light(Vector3.Zero, Vector3.Zero, Vector3.Zero, 0f);

        /// <summary>
        /// 64-wide Vector4 textures refilled each frame with the hand skin transforms for the
        /// skinning shader.
        /// </summary>
        FlipTexture2D skinTextureLeft;
        FlipTexture2D skinTextureRight;

        /// <summary>
        /// Off-screen target and a depth buffer of the same 256x256 size for the hands;
        /// resolveBackBuffer holds a copy of what was drawn before this screen's Draw.
        /// </summary>
        RenderTarget2D renderTarget;
        DepthStencilBuffer depthStencil;
        ResolveTexture2D resolveBackBuffer;

        /// <summary>
        /// Degrees in a full cycle; used for the blink phase and for the camera's rotation rate.
        /// </summary>
        const float maxFadeSin = 360.0f;
        /// <summary>
        /// Alpha range of the blinking highlight behind the selected medal.
        /// </summary>
        const float maxAlpha = 255.0f;
        const float minAlpha = 0.0f;

        /// <summary>
        /// メダルのアメニティのカテゴリー配列.
        /// </summary>
        AmenityCategory[] amenityCategory =
        { 
            AmenityCategory.Motion,
            AmenityCategory.Motion,
            AmenityCategory.Motion,
            AmenityCategory.Motion,
            AmenityCategory.Shake,
            AmenityCategory.Motion,
            AmenityCategory.Effect,
            AmenityCategory.Motion,
            AmenityCategory.Motion,
            AmenityCategory.Motion,
            AmenityCategory.Motion,
            AmenityCategory.Shake,
            AmenityCategory.Size,
            AmenityCategory.Size,
            AmenityCategory.Size
        };

        //コンテンツの読み込み.
        public override void LoadContent()
        {
            // A content manager owned by this screen, so UnloadContent can release this screen's
            // textures without touching the game's shared content.
            content = new ContentManager(ScreenManager.Game.Services, "Content");

            layout = new Layout(ScreenManager.GraphicsDevice.Viewport);

            // Asset names go through LocalizeManager so a language-specific texture can be picked.
            modeTitleTexture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(@"Game2DTexture\Mode_Title", content));
            medalTexture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(@"Game2DTexture\MedalIcon", content));
            medalFadeTexture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(@"Game2DTexture\MedalIcon_back", content));
            setAmenityTexture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(@"Game2DTexture\SetAmenity", content));

            buttonIcon = new ButtonIconSprite();
            buttonIcon.LoadContent(ScreenManager);

            profileBox = new ProfileBox();
            profileBox.LoadContent(ScreenManager);
            profileBox.Initialize();
            // Gives the box its off-screen start position and the profile figures it shows.
            profileBox.BeginProfile(profileStartPosition, (int)Profile.Rank, Profile.GetNextPoint(), Profile.TotalGameCount, Profile.TotalWinCount, Profile.IsLoserDog);

            medalExplain = new MedalExplainSystem();
            medalExplain.LoadContent(content, ScreenManager);
            medalExplain.Initialize();

            // Shared StorageManager registered as a game service; Update polls it for the save
            // result.
            storageManager = ScreenManager.Game.Services.GetService(typeof(StorageManager)) as StorageManager;

            //メダルゲット状態を設定する.
            Initialize();

            // Same size and format as the back buffer so Draw can copy the whole screen into it.
            resolveBackBuffer = new ResolveTexture2D(ScreenManager.GraphicsDevice,
                ScreenManager.GraphicsDevice.PresentationParameters.BackBufferWidth,
                ScreenManager.GraphicsDevice.PresentationParameters.BackBufferHeight,
                1,
                ScreenManager.GraphicsDevice.PresentationParameters.BackBufferFormat);

            // The camera must exist before the first Update, which calls handCamera.Update.
            InitializeCamera();

            modelLeft = ScreenManager.Game.Content.Load<SkinningModel.SkinModel>(@"GameModel\Hand\l_hand");
            modelRight = ScreenManager.Game.Content.Load<SkinningModel.SkinModel>(@"GameModel\Hand\r_hand");

            handModelLeft = new HandModel();
            handModelRight = new HandModel();
            // Both hands are set up with the player's rank and IsLoserDog flag.
            handModelLeft.LoadContent(modelLeft, ScreenManager, content, Profile.Rank, Profile.IsLoserDog);
            handModelRight.LoadContent(modelRight, ScreenManager, content, Profile.Rank, Profile.IsLoserDog);

            skinTextureLeft = new FlipTexture2D(ScreenManager.GraphicsDevice, 64, 1, 1, TextureUsage.Linear, SurfaceFormat.Vector4);
            skinTextureRight = new FlipTexture2D(ScreenManager.GraphicsDevice, 64, 1, 1, TextureUsage.Linear, SurfaceFormat.Vector4);

            // Colour target plus a 24-bit depth buffer of equal size, bound together while the
            // hands are drawn.
            renderTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, (int)renderTargetSize.X, (int)renderTargetSize.Y, 1, SurfaceFormat.Color);
            depthStencil = new DepthStencilBuffer(ScreenManager.GraphicsDevice, (int)renderTargetSize.X, (int)renderTargetSize.Y, DepthFormat.Depth24);

            // Sets the rich presence of the gamer signed in at GamePlayerIndex.
            Gamer.SignedInGamers[GameInput.GamePlayerIndex].Presence.PresenceMode = GamerPresenceMode.StoryMode;

            //新規画面を追加した通知.
            base.LoadContent();
        }

        /// <summary>
        /// 画面のコンテンツを閉放する.
        /// </summary>
        public override void UnloadContent()
        {
            // Unloading this screen's content manager frees the textures loaded through it; the
            // hand models came from the game's content manager and are not released here.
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

            // Objects created with new are disposed one by one; each null check lets this run even
            // if LoadContent stopped partway.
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

        /// <summary>
        /// 画面の初期化を行う.
        /// </summary>
        void Initialize()
        {
            // Places the 256x64 title at the layout's top-left, then shifts it left by a quarter
            // width and up by half height: 256*0.25 = 64 and 64*0.5 = 32.
            Vector2 size = new Vector2(modeTitleSourceRect.Width, modeTitleSourceRect.Height);
            modeTitlePosition = layout.Place(size, 0, 0, Alignment.TopLeft);
            Vector2 haffSize = new Vector2(modeTitleSourceRect.Width, modeTitleSourceRect.Height);
            haffSize.X *= 0.25f;
            haffSize.Y *= 0.5f;
            modeTitlePosition -= haffSize;

            //メダルの初期化を行う.
            medalDrawState = new MedalDrawState[maxAmenity];

            // Fills the grid column by column: index i goes to column i / 3 and row i % 3, so
            // medals 0 to 2 form the first column and 12 to 14 the last.
            for (int i = 0; i < medalDrawState.Length; i++)
            {
                int column = i / maxMedalRow;
                int row = i % maxMedalRow;
                Vector2 startPosition = medalBasePosition;
                startPosition.X += column * medalPositionWidth;
                startPosition.Y += row * medalPositionHeight;
                // The enum value equals the index, so drawing code casts between MedalType and the
                // array index.
                medalDrawState[i].medalType = (MedalType)i;
                medalDrawState[i].position = startPosition;
                // Snapshot of the owned count; it is not refreshed while the screen is open.
                medalDrawState[i].takeAmount = Profile.Medal[i];
            }

            backMedalAlpha = minAlpha;
            isExitScreen = false;

            // Loads the working amenity array and the restore snapshot from Profile.
            InitAmenity();

            //フェードインを開始する.
            ScreenManager.StartFadeScreen(FadeScreenType.In, TransitionScreen.DefaultFadeTime);
        }

        void InitAmenity()
        {
            // amenity is the editable copy; isOldEnableAmenity keeps the values seen on entry so a
            // failed or declined save can write them back to Profile.
            amenity = new Amenity[maxAmenity];
            isOldEnableAmenity = new bool[maxAmenity];

            for (int i = 0; i < maxAmenity; i++)
            {
                // Categories come from the fixed table: Motion is 0-3, 5 and 7-10, Shake is 4 and
                // 11, Effect is 6, Size is 12-14.
                amenity[i].category = amenityCategory[i];
                amenity[i].isEnable = Profile.IsEnableAmenity[i];
                isOldEnableAmenity[i] = Profile.IsEnableAmenity[i];
            }
        }

        /// <summary>
        /// Callback for the no-storage message box; it runs when the box closes, and Update acts on
        /// isNoSaveContinue on a later frame.
        /// </summary>
        void NoSelectStorageEventHandler(IAsyncResult result)
        {
            // Null means the box was dismissed without picking a button.
            int? noSelect = Guide.EndShowMessageBox(result);

            // "No" (index 1) or a dismissal restores the flags recorded on entry and clears the
            // sequence flags, returning the player to the grid where cancel can start again.
            if (noSelect != null && noSelect == 1 || noSelect == null)
            {
                for (int i = 0; i < maxAmenity; i++)
                {
                    Profile.IsEnableAmenity[i] = isOldEnableAmenity[i];
                }
                isBeginSave = false;
                isTransition = false;
                isSave = false;
                return;
            }

            // "Yes" lets Update apply the amenities and leave without a save.
            if (noSelect != null && noSelect == 0)
            {
                isNoSaveContinue = true;
            }
        }

        /// <summary>
        /// 選択中のメダルの状態を更新する.
        /// </summary>
        void UpdateSelectMedal()
        {
            // Column-major index matching Initialize's layout; column 2, row 1 gives 2*3 + 1 = 7.
            selectMedal = selectColunm * maxMedalRow + selectRow;
        }

        /// <summary>
        /// 選択中のメダルの後ろに背景メダルを点滅させる処理.
        /// </summary>
        /// <param name="gameTime"></param>
        void FadeBackMedal(GameTime gameTime)
        {
            // Advances the phase by 360 / 4000 = 0.09 degrees per millisecond, so a 16 ms frame
            // adds 1.44 degrees; it uses the Milliseconds component of the elapsed time.
            backMedalFadeSin += ((maxFadeSin / (float)selectMedalFadeTime.TotalMilliseconds) * gameTime.ElapsedGameTime.Milliseconds);

            // Wraps to zero after a full cycle so the phase stays near the 0-360 range.
            if (backMedalFadeSin >= maxFadeSin)
            {
                backMedalFadeSin = 0;
            }

            // The absolute sine peaks at 90 and 270 degrees, so the highlight pulses twice per
            // 4-second cycle, rising from alpha 0 to 255.
            backMedalAlpha = maxAlpha * (float)Math.Abs(Math.Sin(MathHelper.ToRadians(backMedalFadeSin)));
        }

        /// <summary>
        /// プロフィールボックスをスライドインさせる処理.
        /// </summary>
        /// <param name="gameTime"></param>
        void SlideInProfileBox(GameTime gameTime)
        {
            // Moves 210 / 350 = 0.6 pixels per millisecond, so a full slide takes about 350 ms
            // before the clamp holds it at 210.
            profileBoxMoveY += (profileMaxMoveY / (float)profileMoveTime.TotalMilliseconds) * gameTime.ElapsedGameTime.Milliseconds;

            if (profileBoxMoveY >= profileMaxMoveY)
            {
                profileBoxMoveY = profileMaxMoveY;
            }
        }

        /// <summary>
        /// プロフィールボックスをスライドアウトさせる処理.
        /// </summary>
        /// <param name="gameTime"></param>
        void SlideOutProfileBox(GameTime gameTime)
        {
            // Same rate in reverse, clamped at 0 where the box is back above the screen.
            profileBoxMoveY -= (profileMaxMoveY / (float)profileMoveTime.TotalMilliseconds) * gameTime.ElapsedGameTime.Milliseconds;

            if (profileBoxMoveY <= 0)
            {
                profileBoxMoveY = 0;
            }
        }

        /// <summary>
        /// プロフィールボックスを更新する.
        /// </summary>
        /// <param name="gameTime"></param>
        void UpdateProfileBox(GameTime gameTime)
        {
            // Recomputed from the fixed start each frame, so profileBoxMoveY is the only animation
            // state.
            Vector2 position = profileStartPosition;
            position.Y += profileBoxMoveY;
            profileBox.BackPlatePosition = position;
            
            // Keeps the hand image attached to the box.
            SetHandPosition(position);
            profileBox.Update(gameTime);
        }

        void SetHandPosition(Vector2 position)
        {
            // Offset (130, 60) from the box; at full slide the box is at (128, -46), putting the
            // hand rectangle at (258, 14).
            handDrawRect.X = (int)(position.X + handDrawPosition.X);
            handDrawRect.Y = (int)(position.Y + handDrawPosition.Y);
        }

        void InitializeCamera()
        {
            handCamera = new Camera();
            handCameraYDegree = 0;

            // 45-degree field of view, aspect 1, near plane 1, far plane 5000, camera at z = 50
            // looking at the origin.
            handCamera.Initialize(MathHelper.ToRadians(45.0f), 1, 1, 5000, new Vector3(0, 0, 50), new Vector3(0, 0, 0));
        }

        void HandCameraRotate(GameTime gameTime)
        {
            // 360 / 20000 = 0.018 degrees per millisecond.
            float degreePerSeconds = maxFadeSin / (float)handCameraRotateTime.TotalMilliseconds;
            // The angle is recomputed, not accumulated: it holds only this frame's share, such as
            // 0.288 degrees for 16 ms, and that value is passed to Rotation.
            handCameraYDegree = degreePerSeconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            handCamera.Rotation(0, MathHelper.ToRadians(handCameraYDegree), 0);
        }

        void ModelUpdate(GameTime gameTime)
        {
            TimeSpan durationLeft = handModelLeft.Model.Takes["Take 001"].Duration;
            TimeSpan durationRight = handModelRight.Model.Takes["Take 001"].Duration;
            // The top of the trigger range, taken from the whole take length; for example, 500 ms
            // with a trigger at 0.5 gives a target of 499 * 0.5 = 249.5 ms.
            float maxFrameLeft = (float)durationLeft.TotalMilliseconds - 1;
            float maxFrameRight = (float)durationRight.TotalMilliseconds - 1;

            // The trigger values scale the usable length; a value of 0 targets the start of the
            // take.
            targetLeftKeyframe = TimeSpan.FromMilliseconds(maxFrameLeft * leftTriggerValue);
            targetRightKeyframe = TimeSpan.FromMilliseconds(maxFrameRight * rightTriggerValue);

            // Eases toward the target at real-time speed instead of jumping straight to it.
            nowLeftKeyframe = UpdateNowKeyframe(gameTime, targetLeftKeyframe, nowLeftKeyframe);
            nowRightKeyframe = UpdateNowKeyframe(gameTime, targetRightKeyframe, nowRightKeyframe);

            handModelLeft.Model.Update(nowLeftKeyframe, false);
            handModelRight.Model.Update(nowRightKeyframe, false);

        }

        /// <summary>
        /// Steps nowKeyframe toward targetKeyframe by one frame's elapsed time and clamps so it
        /// never overshoots: with now 100 ms, target 110 ms and 16 ms elapsed, the result is 110,
        /// not 116. Equal values come back unchanged.
        /// </summary>
        TimeSpan UpdateNowKeyframe(GameTime gameTime, TimeSpan targetKeyframe, TimeSpan nowKeyframe)
        {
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

        void EnableAmenity(int selectMedal)
        {
            // Turning one amenity on clears every other amenity of its category; enabling 12
            // (Size) clears 13 and 14, while 6 is the only Effect entry and clears nothing.
            amenity[selectMedal].isEnable = true;

            for (int i = 0; i < maxAmenity; i++)
            {
                if (i != selectMedal)
                {
                    if (amenity[i].category == amenity[selectMedal].category)
                    {
                        amenity[i].isEnable = false;
                    }
                }
            }
        }

        void CheckChangeAmenity()
        {
            // Reset first, then set if any of the fifteen working flags differs from what Profile
            // currently holds.
            isChangeAmenity = false;

            for (int i = 0; i < maxAmenity; i++)
            {
                if (amenity[i].isEnable != Profile.IsEnableAmenity[i])
                {
                    isChangeAmenity = true;
                }
            }
        }

        /// <summary>
        /// アメニティを最終的にProfileに反映させる.
        /// </summary>
        void SetAmenity()
        {
            // Copies the working flags into Profile, then derives the typed settings from them.
            for (int i = 0; i < maxAmenity; i++)
            {
                Profile.IsEnableAmenity[i] = amenity[i].isEnable;
            }

            // Motion amenities are tested in a fixed order and the first enabled one wins; with
            // none of them on, the motion falls back to Good.
            if (amenity[0].isEnable)
            {
                Profile.HandMotionType = (int)HandModel.HandMotion.TwoHandNormal;
            }
            else if (amenity[1].isEnable)
            {
                Profile.HandMotionType = (int)HandModel.HandMotion.LeftHandNormal;
            }
            else if (amenity[2].isEnable)
            {
                Profile.HandMotionType = (int)HandModel.HandMotion.RightHandFlick;
            }
            else if (amenity[3].isEnable)
            {
                Profile.HandMotionType = (int)HandModel.HandMotion.TwoHandFlick;
            }
            else if (amenity[5].isEnable)
            {
                Profile.HandMotionType = (int)HandModel.HandMotion.TwoHandKuusyou;
            }
            else if (amenity[7].isEnable)
            {
                Profile.HandMotionType = (int)HandModel.HandMotion.LeftHandFlick;
            }
            else if (amenity[8].isEnable)
            {
                Profile.HandMotionType = (int)HandModel.HandMotion.LeftHandKuusyou;
            }
            else if (amenity[9].isEnable)
            {
                Profile.HandMotionType = (int)HandModel.HandMotion.RightHandKuusyou;
            }
            else if (amenity[10].isEnable)
            {
                Profile.HandMotionType = (int)HandModel.HandMotion.LeftHandTwoHandNormal;
            }
            else
            {
                Profile.HandMotionType = (int)HandModel.HandMotion.Good;
            }

            // Amenity 6 alone decides the special fall effect.
            if (amenity[6].isEnable)
            {
                Profile.IsSpecialFallEffect = true;
            }
            else
            {
                Profile.IsSpecialFallEffect = false;
            }

            // For shake, 4 is tested before 11; with neither on, Normal is used.
            if (amenity[4].isEnable)
            {
                Profile.ShakeMotionType = (int)HandModel.ShakeMotion.Shake;
            }
            else if (amenity[11].isEnable)
            {
                Profile.ShakeMotionType = (int)HandModel.ShakeMotion.Death;
            }
            else
            {
                Profile.ShakeMotionType = (int)HandModel.ShakeMotion.Normal;
            }

            // For size, 12 is tested first, then 13, then 14; with none on, Normal is used.
            if (amenity[12].isEnable)
            {
                Profile.HandSizeType = (int)HandModel.HandSize.Big;
            }
            else if (amenity[13].isEnable)
            {
                Profile.HandSizeType = (int)HandModel.HandSize.Mega;
            }
            else if (amenity[14].isEnable)
            {
                Profile.HandSizeType = (int)HandModel.HandSize.Evmedor;
            }
            else
            {
                Profile.HandSizeType = (int)HandModel.HandSize.Normal;
            }
        }

        /// <summary>
        /// Starting the fade and setting isExitScreen together lets Update wait for the fade to
        /// finish before switching screens.
        /// </summary>
        void BeginExitScreen()
        {
            //フェードアウトを開始する.
            ScreenManager.StartFadeScreen(FadeScreenType.Out, TransitionScreen.DefaultFadeTime);

            //画面を終了フラグをオンにする.
            isExitScreen = true;
        }


        void SaveData()
        {
            // Writes the whole profile, not only the amenities, so it must follow SetAmenity for
            // the derived motion, shake and size values to be current; Update learns the outcome
            // later from storageManager's status checks.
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
        /// 画面の更新作業を行う.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Camera, profile box, highlight, explanation and hand models are updated every frame,
            // even during the leave-and-save sequence.
            handCamera.Update(gameTime);
            UpdateProfileBox(gameTime);
            UpdateSelectMedal();
            FadeBackMedal(gameTime);
            medalExplain.Update(gameTime);
            HandCameraRotate(gameTime);
            ModelUpdate(gameTime);

            // The box eases toward whichever side isShowProfileBox selects; the Y button toggles
            // it.
            if (isShowProfileBox)
            {
                SlideInProfileBox(gameTime);
            }
            else
            {
                SlideOutProfileBox(gameTime);
            }

            // Setting isBeginSave makes this block run once per cancel.
            if (isTransition && !isBeginSave)
            {
                isBeginSave = true;

                // In trial mode the settings are applied to Profile but no save is written.
                if (Guide.IsTrialMode)
                {
                    SetAmenity();
                    BeginExitScreen();
                }
                else if (isChangeAmenity)
                {
                    // Only changed settings lead to a save.
                    SetAmenity();
                    SaveData();
                }
                else
                {
                    // Nothing changed, so leave straight away.
                    BeginExitScreen();
                }
            }

            // Polls the save once Guide is hidden, a save has started and the exit fade has not
            // begun; the trial and unchanged paths already set isExitScreen and skip this.
            if (!Guide.IsVisible && isBeginSave && !isExitScreen)
            {
                //保存先未選択状態の場合.
                if (storageManager.IsNoSelectDevice())
                {
                    //日本語に設定していたら日本語表示に切り替える.
                    if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
                    {
                        // Default button index 1 is "No", so the preselected choice is to go back
                        // to the grid.
                        Guide.BeginShowMessageBox(
                            GameInput.GamePlayerIndex,
                            "保存先が選択されていません！",
                            "セーブを完了せずに、このままゲームを続けますか？",
                            noSelectStorageButtonsJa,
                            1,
                            MessageBoxIcon.Warning,
                            NoSelectStorageEventHandler,
                            null);
                    }
                    else
                    {
                        Guide.BeginShowMessageBox(
                            GameInput.GamePlayerIndex,
                            "Storage has not been selected. ",
                            "Do you continue without saving?",
                            noSelectStorageButtonsEn,
                            1,
                            MessageBoxIcon.Warning,
                            NoSelectStorageEventHandler,
                            null);
                    }
                }
                else if (storageManager.IsSaved())
                {
                    // On success the save popup is shown and isSave starts timing its display.
                    ScreenManager.AddScreen(new SaveFilePopup());
                    isSave = true;
                }
                else if (storageManager.IsSaveError() || storageManager.IsDisconnect())
                {
                    // Clearing these returns control to the grid, where cancel can start the
                    // sequence again.
                    isBeginSave = false;
                    isTransition = false;
                    isSave = false;

                    //保存に失敗した場合、アメニティを以前の状態に戻す.
                    for (int i = 0; i < maxAmenity; i++)
                    {
                        // Restores Profile's amenity flags to the values recorded when the screen
                        // opened.
                        Profile.IsEnableAmenity[i] = isOldEnableAmenity[i];
                    }

                    if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
                    {
                        // Informational box with one Back button and no callback; the flags were
                        // already reset above.
                        Guide.BeginShowMessageBox(
                            GameInput.GamePlayerIndex,
                            "保存中にエラーが発生しました。",
                            "保存機器を再度接続し直してください。",
                            saveErrorButtonsJa,
                            0,
                            MessageBoxIcon.Alert,
                            null,
                            null);
                    }
                    else
                    {
                        Guide.BeginShowMessageBox(
                            GameInput.GamePlayerIndex,
                            "A write error occurred during operation!",
                            "Please reconnect the storage device.",
                            saveErrorButtonsEn,
                            0,
                            MessageBoxIcon.Alert,
                            null,
                            null);
                    }
                }
            }

            // Reached after the player chooses to continue without storage; applies the settings
            // and leaves without a save.
            if (!Guide.IsVisible && isNoSaveContinue && !isExitScreen)
            {
                SetAmenity();
                BeginExitScreen();
            }

            // Timer for the save popup; it advances only while Guide is hidden.
            if (!Guide.IsVisible && isSave)
            {
                saveElapseTime += gameTime.ElapsedGameTime;

                if (saveElapseTime >= saveFileTime)
                {
                    // After two seconds the popup is removed and the exit fade starts; clearing
                    // isSave stops the timer.
                    ScreenManager.RemoveScreen(new SaveFilePopup());
                    BeginExitScreen();
                    isSave = false;
                }
            }

            //フェードが終了していて、画面終了命令がきていたら、
            if (!ScreenManager.IsFading && isExitScreen)
            {
                //スクリーンセット設定.
                BackGroundScreenB.BootScreen = BackGroundScreenB.Screen.ModeSelect;
                // Queues the background screen, told to boot into mode select, and the falling
                // screen as the next screens.
                TransitionScreen.SetNextScreens(ScreenManager,
                new BackGroundScreenB(),
                new FallingScreen());
            }

            //基底クラスの関数を呼ぶ.
            base.Update(gameTime);
        }

        /// <summary>
        /// 画面の入力処理を行う.
        /// </summary>
        ///<param name="gameTime"></param>
        public override void UpdateInput(GameTime gameTime)
        {
            //タイトル画面への移行を開始してないことを確認する.
            if (!isTransition)
            {
                //説明文表示中の場合.
                if (medalExplain.IsShowExplain && !medalExplain.IsAnimation)
                {
                    //決定キーが入力された場合.
                    if (GameInput.IsJustDecision() && medalDrawState[selectMedal].takeAmount >= Profile.UnLockMedal[selectMedal])
                    {
                        // Enabling needs the medal's owned count to reach its unlock threshold;
                        // below it, decision does nothing here and only cancel closes the panel.
                        medalExplain.EndExplaion();
                        EnableAmenity(selectMedal);

                        GameSound.PlaySe(GameSound.Se.Decision);
                    }
                    //キャンセルボタンが入力されたら.
                    if (GameInput.IsJustCancel())
                    {
                        medalExplain.EndExplaion();
                        GameSound.PlaySe(GameSound.Se.Cancel);
                    }
                    
                }
                //説明文表示中でない場合.
                else if (!medalExplain.IsShowExplain && !medalExplain.IsAnimation)
                {
                    // One direction or action is handled per frame, in this priority order.
                    if (GameInput.IsJustUp())
                    {
                        GameSound.PlaySe(GameSound.Se.Select);
                        selectRow--;
                            
                        // Rows wrap: up from row 0 goes to row 2, and down from row 2 returns to
                        // row 0.
                        if (selectRow < 0)
                        {
                            selectRow = maxMedalRow - 1;
                        }
                    }
                    else if (GameInput.IsJustDown())
                    {
                        GameSound.PlaySe(GameSound.Se.Select);
                        selectRow++;
                        
                        if (selectRow == maxMedalRow)
                        {
                            selectRow = 0;
                        }
                    }
                    else if (GameInput.IsJustLeft())
                    {
                        GameSound.PlaySe(GameSound.Se.Select);
                        selectColunm--;
                        
                        // Columns wrap the same way across the five columns, 0 to 4.
                        if (selectColunm < 0)
                        {
                            selectColunm = maxMedalColunm - 1;
                        }
                    }
                    else if (GameInput.IsJustRight())
                    {
                        GameSound.PlaySe(GameSound.Se.Select);
                        selectColunm++;
                        
                        if (selectColunm == maxMedalColunm)
                        {
                            selectColunm = 0;
                        }
                    }
                    else if (GameInput.IsJustDecision())
                    {
                        GameSound.PlaySe(GameSound.Se.Decision);
                        // Opens the explanation with the medal's owned count and unlock threshold;
                        // the branch above then handles enabling.
                        medalExplain.BeginExplain(selectMedal, Profile.Medal[selectMedal], Profile.UnLockMedal[selectMedal]);
                    }
                    //キャンセルボタンが入力されたら.
                    else if (GameInput.IsJustCancel())
                    {
                        GameSound.PlaySe(GameSound.Se.Cancel);
                        // Locks input from here on and records whether anything changed, which
                        // Update uses on its next run.
                        isTransition = true;
                        CheckChangeAmenity();
                    }
                    else if (GameInput.IsJustYDown())
                    {
                        GameSound.PlaySe(GameSound.Se.PickoutSelect);
                        // Toggles the box; SlideInProfileBox and SlideOutProfileBox do the
                        // movement.
                        isShowProfileBox = !isShowProfileBox;
                    }
                    else if (GameInput.IsJustXDown())
                    {
                        // X only turns an amenity off; turning one on goes through the explanation
                        // panel.
                        if (amenity[selectMedal].isEnable)
                        {
                            amenity[selectMedal].isEnable = false;
                        }
                    }

                    // Read only in this browsing state, so the hands keep their last target while
                    // the panel is open or after cancel.
                    leftTriggerValue = GameInput.GetLeftHandValue();
                    rightTriggerValue = GameInput.GetRightHandValue();

                }
            }

            //基底クラスの関数を呼ぶ.
            base.UpdateInput(gameTime);
        }

        /// <summary>
        /// 描画処理を行う.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Copies what earlier screens drew into resolveBackBuffer before the render target
            // switch, because the back buffer is cleared below and redrawn from this copy.
            ScreenManager.GraphicsDevice.ResolveBackBuffer(resolveBackBuffer);

            // The hands are drawn off-screen first so the image can be placed as a sprite later.
            DrawHandModelToRenderTarget();
            Texture2D handModelTexture = renderTarget.GetTexture();

            // Clears the back buffer after the render target is released; the resolved copy is
            // drawn back as the first sprite.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.White, 1.0f, 0);

            //描画ブロック開始.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            //全部のスプライトが終了していたらスプライトを書き始める.
            spriteBatch.Begin();

            spriteBatch.Draw(resolveBackBuffer, Vector2.Zero, Color.White);

            //上のタイトル描画.
            DrawModeTitle(spriteBatch);

            // The highlight for the selected medal is drawn just before its icon so it sits behind
            // it.
            for (int i = 0; i < medalDrawState.Length; i++)
            {
                if (selectMedal == i)
                {
                    DrawBackMedal((MedalType)i, spriteBatch);
                }

                DrawMedal((MedalType)i, spriteBatch);
            }

            DrawProfileBox(gameTime, spriteBatch);

            // The 256x256 hand image is scaled into the 150x150 rectangle that moves with the
            // profile box.
            spriteBatch.Draw(handModelTexture, handDrawRect, Color.White);

            // Button hints are hidden while the explanation panel is shown.
            if (!medalExplain.IsShowExplain)
            {
                // The Disable hint appears only when X would have an effect, matching UpdateInput.
                if (amenity[selectMedal].isEnable)
                {
                    buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Disable, 0.4f, 0, Alignment.BottomRight);
                }
                buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Profile, 0.3f, 0, Alignment.BottomRight);
                buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Decide, 0.2f, 0, Alignment.BottomRight);
                buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Cancel, 0.1f, 0, Alignment.BottomRight);
            }

            //全スプライトの登録を終了する.
            spriteBatch.End();

            // Called after the sprite batch ends and before medalExplain.Draw, which draws outside
            // this batch.
            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);

            medalExplain.Draw(ScreenManager);

            //基底クラスの関数を呼ぶ.
            base.Draw(gameTime);
        }

        /// <summary>
        /// 上のモードタイトル描画メソッド.
        /// </summary>
        /// <param name="spriteBatch"></param>
        void DrawModeTitle(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(
                modeTitleTexture,
                modeTitlePosition,
                modeTitleSourceRect,
                Color.White);
        }

        /// <summary>
        /// メダルを描画するメソッド.
        /// </summary>
        /// <param name="medalType">描画するメダルの種類</param>
        /// <param name="spriteBatch"></param>
        void DrawMedal(MedalType medalType, SpriteBatch spriteBatch)
        {
            // Medal n uses sheet column n / 4 and row n % 4; medal 7 maps to column 1, row 3,
            // source (128, 384).
            Rectangle sourceRect = medalSourceRect;
            int drawColunm = (int)medalType / maxMedalSourceRow;
            int drawRow = (int)medalType % maxMedalSourceRow;

            sourceRect.X = drawColunm * medalSourceRect.Width;
            sourceRect.Y = drawRow * medalSourceRect.Height;

            //メダルを持っていたら.
            if (medalDrawState[(int)medalType].takeAmount > 0)
            {
                // Owned and unowned medals use the same icon cell and differ only in tint.
                spriteBatch.Draw(
                    medalTexture,
                    medalDrawState[(int)medalType].position,
                    sourceRect,
                    medalActiveColor,
                    0.0f,
                    medalOrigin,
                    1.0f,
                    SpriteEffects.None,
                    1.0f);
            }
            //メダルが手に入っていなかったら.
            else
            {
                spriteBatch.Draw(
                    medalTexture,
                    medalDrawState[(int)medalType].position,
                    sourceRect,
                    medalNonActiveColor,
                    0.0f,
                    medalOrigin,
                    1.0f,
                    SpriteEffects.None,
                    1.0f);
            }

            // Enabled amenities get a marker drawn over the medal, always from the sheet's first
            // cell.
            if(amenity[(int)medalType].isEnable)
            {
                spriteBatch.Draw(setAmenityTexture, medalDrawState[(int)medalType].position,
                    medalSourceRect, Color.White,
                    0.0f,
                    medalOrigin,
                    1.0f,
                    SpriteEffects.None,
                    1.0f);
            }
        }

        /// <summary>
        /// メダルの背景描画メソッド.
        /// </summary>
        /// <param name="medalType"></param>
        /// <param name="spriteBatch"></param>
        void DrawBackMedal(MedalType medalType, SpriteBatch spriteBatch)
        {
            Rectangle sourceRect = medalSourceRect;
            int drawColunm = (int)medalType / maxMedalSourceRow;
            int drawRow = (int)medalType % maxMedalSourceRow;

            sourceRect.X = drawColunm * medalSourceRect.Width;
            sourceRect.Y = drawRow * medalSourceRect.Height;

            // Blue with the pulsing alpha from FadeBackMedal; drawn at 1.1 scale around the same
            // origin, it shows as a rim around the medal.
            Color onColor = Color.Blue;
            onColor.A = (byte)backMedalAlpha;

            spriteBatch.Draw(
                medalFadeTexture,
                medalDrawState[(int)medalType].position,
                sourceRect,
                onColor,
                0.0f,
                medalOrigin,
                1.1f,
                SpriteEffects.None,
                1.0f);
        }

        /// <summary>
        /// プロフィールボックスの描画メソッド.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        void DrawProfileBox(GameTime gameTime, SpriteBatch spriteBatch)
        {
            profileBox.Draw(gameTime, spriteBatch);
        }

        /// <summary>
        /// Draws both hands into renderTarget with its own depth buffer, then restores the depth
        /// buffer that was bound before and returns rendering to the back buffer.
        /// </summary>
        void DrawHandModelToRenderTarget()
        {
            //現在の深度バッファを保存する.
            DepthStencilBuffer renderBuffer = ScreenManager.GraphicsDevice.DepthStencilBuffer;

            //モデル描画用にrendertargetの設定.
            ScreenManager.GraphicsDevice.SetRenderTarget(0, renderTarget);

            //深度バッファを設定し、ビューポート全体をクリア.
            ScreenManager.GraphicsDevice.DepthStencilBuffer = depthStencil;
            // Clearing to transparent black leaves only hand pixels opaque when the image is later
            // drawn over the screen.
            ScreenManager.GraphicsDevice.RenderState.DepthBufferEnable = true;
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.TransparentBlack, 1.0f, 0);

            //ジョイントのデータスワップ.
            skinTextureLeft.Flip();
            // Flip is called before writing, so the new skin data goes into whichever texture
            // Texture returns afterwards.
            skinTextureRight.Flip();

            // Uploads each hand's bone transforms, posed by ModelUpdate, as Vector4 data for the
            // shader.
            skinTextureLeft.Texture.SetData(handModelLeft.Model.GetSkinTransformsAsVector4());
            skinTextureRight.Texture.SetData(handModelRight.Model.GetSkinTransformsAsVector4());

            // Both hands share one view-projection matrix and eye position.
            Matrix ViewProjection = handCamera.View * handCamera.Projection;
            Vector3 EyePosition = handCamera.Position;

            //モデルの描画.
            DrawHandModel(handModelLeft, ref leftHandWorld, ref ViewProjection, ref EyePosition, skinTextureLeft.Texture);
            DrawHandModel(handModelRight, ref rightHandWorld, ref ViewProjection, ref EyePosition, skinTextureRight.Texture);

            ScreenManager.GraphicsDevice.DepthStencilBuffer = renderBuffer;
            ScreenManager.GraphicsDevice.SetRenderTarget(0, null);
        }

        /// <summary>
        /// Sets the same world, camera, skin texture and lighting on every part's effect before the
        /// model draws, so one Draw call renders all parts.
        /// </summary>
        void DrawHandModel(HandModel model, ref Matrix World, ref Matrix ViewProjection, ref Vector3 EyePosition, Texture2D skinTexture)
        {
            foreach (SkinModelPart part in model.Model.ModelParts)
            {
                part.Effect.CurrentTechnique = part.Effect.RenderTechnique;
                part.Effect.Alpha = 1f;
                part.Effect.World = World;
                part.Effect.ViewProjection = ViewProjection;
                part.Effect.EyePosition = EyePosition;
                part.Effect.SkinTexture = skinTexture;
                part.Effect.AmbientColor = handAmbientColor;
                // All four lights are NullLight, so the ambient colour is the only lighting value
                // given to the effect.
                part.Effect.Light1 = NullLight;
                part.Effect.Light2 = NullLight;
                part.Effect.Light3 = NullLight;
                part.Effect.Light4 = NullLight;
            }
            model.Draw(ScreenManager.GraphicsDevice);
        }
    }
}
