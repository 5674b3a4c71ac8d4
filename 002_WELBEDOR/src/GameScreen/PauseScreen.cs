/*
 * Shows the pause overlay. The game view fades to black, then a framed menu grows in with the
 * choices to return to the game or to go back to mode select. Choosing mode select first opens a
 * yes/no confirm box with its own animation. Update moves through one animation phase at a time
 * using a chain of boolean flags tested in if/else-if order. UpdateInput reacts only while a menu
 * is fully shown, and it hands control back to Update by setting close flags. The sequence ends
 * either by fading the black background out and exiting, or by starting a screen fade and queuing
 * the mode-select screens. Draw paints every element on every frame and relies on zero alpha to
 * hide the inactive ones.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;
using WELBEDOR.GameUtility;

namespace WELBEDOR.GameScreen {
    /// <summary>
    /// 一時停止画面
    /// </summary>
    public class PauseScreen : BaseScreen {

        /// <summary>
        /// 選択項目
        /// </summary>
        private enum Select {

            /// <summary>
            /// ゲームに戻る
            /// </summary>
            BackGame = 0,

            /// <summary>
            /// モード選択に戻る
            /// </summary>
            BackModeSelect
        }

        /// <summary>
        /// 最終確認選択項目
        /// </summary>
        private enum LastCheck {

            /// <summary>
            /// はい
            /// </summary>
            Yes = 0,

            /// <summary>
            /// いいえ
            /// </summary>
            No
        }

        #region Field
        /// <summary>
        /// 背景の最大不透明度
        /// </summary>
        private const float maxAlpha = 255f;

        /// <summary>
        /// 背景の最小不透明度
        /// </summary>
        private const float minAlpha = 0f;

        /// <summary>
        /// ポーズ枠はじめの拡大率
        /// </summary>
        private const float frameFirstScale = 0.4f;

        /// <summary>
        /// ポーズ枠の最後の拡大率
        /// </summary>
        private const float frameLastScale = 1f;

        #region 共通

        /// <summary>
        /// 背景を暗転にしている時間
        /// </summary>
        private readonly TimeSpan backGroundFadeTime = TimeSpan.FromMilliseconds(250);

        /// <summary>
        /// 枠の不透明度変更にかかる時間
        /// </summary>
        private readonly TimeSpan frameFadeTime = TimeSpan.FromMilliseconds(85);

        /// <summary>
        /// 枠の拡大縮小変更にかかる時間
        /// </summary>
        private readonly TimeSpan frameChangeScaleTime = TimeSpan.FromMilliseconds(160);

        /// <summary>
        /// 文字の不透明度変更にかかる時間
        /// </summary>
        private readonly TimeSpan stringFadeTime = TimeSpan.FromMilliseconds(160);

        /// <summary>
        /// ポーズ画面枠の座標
        /// </summary>
        private readonly Vector2 framePosition = new Vector2(640f, 360f);

        /// <summary>
        /// ポーズ画面枠の描画範囲
        /// </summary>
        private readonly Rectangle frameSourceRect = new Rectangle(0, 0, 512, 256);

        /// <summary>
        /// ポーズ画像枠の中央座標
        /// </summary>
        private Vector2 frameOrigin;

        /// <summary>
        /// ポーズ画像枠の拡大率
        /// </summary>
        private float frameScale;

        /// <summary>
        /// ポーズ画像枠の不透明度
        /// </summary>
        private float frameAlpha;

        /// <summary>
        /// ポーズ枠消滅の経過時間
        /// </summary>
        private TimeSpan frameFadeOutElapseTime;

        #endregion

        #region 選択項目

        /// <summary>
        /// ゲーム画面、モード選択の文字の座標
        /// </summary>
        private readonly Vector2[] selectPosition = new Vector2[] {
            new Vector2(640f,
                330f),
            new Vector2(640f,
                390f),
        };

        /// <summary>
        /// ゲーム画面、モード選択の枠の描画範囲
        /// </summary>
        private readonly Rectangle selectSourceRect = new Rectangle(0, 0, 512, 64);

        /// <summary>
        /// ゲームに戻るの描画範囲(選択中、非選択)
        /// </summary>
        private readonly Rectangle[] backGameSourceRect = new Rectangle[] {
            new Rectangle(0, 256, 512, 64),
            new Rectangle(0, 320, 512, 64)
        };

        /// <summary>
        /// モード選択に戻るの描画範囲(選択中、非選択)
        /// </summary>
        private readonly Rectangle[] backModeSelectSourceRect = new Rectangle[] {
            new Rectangle(0, 384, 512, 64),
            new Rectangle(0, 448, 512, 64)
        };

        /// <summary>
        /// 枠の不透明度
        /// </summary>
        private float selectAlpha;

        /// <summary>
        /// 枠の中央座標
        /// </summary>
        private Vector2 selectOrigin;

        #endregion

        #region 最終確認

        /// <summary>
        /// 最終確認の選択枠の座標
        /// </summary>
        private readonly Vector2[] checkSelectPosition = new Vector2[] {
            new Vector2(512f,
                392f),
            new Vector2(768f,
                392f),
        };

        /// <summary>
        /// 最終確認後の画像枠の描画範囲
        /// </summary>
        private readonly Rectangle checkFrameSourceRect = new Rectangle(512, 64, 512, 128);

        /// <summary>
        /// 最終確認の文章の描画範囲
        /// </summary>
        private readonly Rectangle checkMessageSourceRect = new Rectangle(512, 256, 512, 64);

        /// <summary>
        /// 最終確認の選択の描画範囲
        /// </summary>
        private readonly Rectangle[] checkYesSourceRect = new Rectangle[] {
            new Rectangle(512, 384, 256, 64),
            new Rectangle(512, 448, 256, 64)
        };

        /// <summary>
        /// 最終確認のいいえの描画範囲
        /// </summary>
        private readonly Rectangle[] checkNoSourceRect = new Rectangle[] {
            new Rectangle(768, 384, 256, 64),
            new Rectangle(768, 448, 256, 64)
        };

        /// <summary>
        /// 最終確認の文章の中央座標
        /// </summary>
        private readonly Vector2 checkMessageOrigin;

        /// <summary>
        /// 最終確認の選択の中央座標
        /// </summary>
        private readonly Vector2 checkSelectOrigin;

        /// <summary>
        /// 最終確認の文章の座標
        /// </summary>
        private readonly Vector2 checkMessagePosition = new Vector2(640f, 328f);

        /// <summary>
        /// 最終確認後の画像枠の中央座標
        /// </summary>
        private readonly Vector2 checkFrameOrigin;

        /// <summary>
        /// 最終確認後の画像枠の不透明度
        /// </summary>
        private float checkFrameAlpha;

        /// <summary>
        /// 最終確認後の画像枠の拡大率
        /// </summary>
        private float checkFrameScale;

        /// <summary>
        /// 最終確認後の画像枠の消滅の経過時間
        /// </summary>
        private TimeSpan checkFrameFadeOutElapseTime;

        /// <summary>
        /// 最終確認のメッセージの不透明度
        /// </summary>
        private float checkMessageAlpha;
        #endregion

        /// <summary>
        /// 背景の黒ピクセルテクスチャ
        /// </summary>
        private Texture2D backGroundTexture;

        /// <summary>
        /// 背景の描画範囲
        /// </summary>
        private Rectangle backGroundDrawRect;

        /// <summary>
        /// 背景の不透明度
        /// </summary>
        private float backGroundAlpha;

        /// <summary>
        /// ポーズ画面テクスチャ
        /// </summary>
        private Texture2D pauseTexture;

        /// <summary>
        /// ボタンのアイコンの画像枠
        /// </summary>
        private ButtonIconSprite buttonIcon;

        /// <summary>
        /// ポーズ画面の背景をフェードインさせているか
        /// </summary>
        private bool isFadeInBackGround;

        /// <summary>
        /// ポーズ画面の背景をフェードアウトさせているか
        /// </summary>
        private bool isFadeOutBackGround;

        /// <summary>
        /// 選択枠と文字をフェードインさせているか
        /// </summary>
        private bool isFadeInSelect;

        /// <summary>
        /// 選択枠と文字をフェードアウトさせているか
        /// </summary>
        private bool isFadeOutSelect;

        /// <summary>
        /// 選択枠と文字を表示するか
        /// </summary>
        private bool isShowSelect;

        /// <summary>
        /// 最終確認枠と文字を表示するか
        /// </summary>
        private bool isShowCheck;

        /// <summary>
        /// 最終確認枠と文字をフェードインさせているか
        /// </summary>
        private bool isFadeInCheck;

        /// <summary>
        /// 最終確認枠と文字をフェードアウトさせているか
        /// </summary>
        private bool isFadeOutCheck;

        /// <summary>
        /// モード選択に戻るかどうか
        /// </summary>
        private bool isBackModeSelect;

        /// <summary>
        /// 選択の確認
        /// </summary>
        private bool isBeginSelect;

        /// <summary>
        /// モード選択に戻る際の確認
        /// </summary>
        private bool isBeginCheck;

        /// <summary>
        /// 選択項目
        /// </summary>
        private Select select;

        /// <summary>
        /// 最終確認の選択項目
        /// </summary>
        private LastCheck lastCheck;
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PauseScreen() {
            // Each origin is half of its source rectangle, so sprites are centred on their
            // position and scale about their centre. For example, the 512x256 frame gets the
            // origin (256, 128).
            frameOrigin = new Vector2(frameSourceRect.Width / 2f,
                frameSourceRect.Height / 2f);
            selectOrigin = new Vector2(selectSourceRect.Width / 2f,
                selectSourceRect.Height / 2f);
            checkFrameOrigin = new Vector2(checkFrameSourceRect.Width / 2f,
                checkFrameSourceRect.Height / 2f);
            checkMessageOrigin = new Vector2(checkMessageSourceRect.Width / 2f,
                checkMessageSourceRect.Height / 2f);
            // The yes and no source rectangles are both 256x64, so the origin (128, 32) taken from
            // the yes image also centres the no image.
            checkSelectOrigin = new Vector2(checkYesSourceRect[0].Width / 2f,
                checkYesSourceRect[0].Height / 2f);
        }

        /// <summary>
        /// コンテンツの読み込み
        /// </summary>
        public override void LoadContent() {
            // This texture is stretched over backGroundDrawRect to darken the whole screen behind
            // the menu.
            backGroundTexture =
                ScreenManager.Game.Content.Load<Texture2D>("Game2DTexture\\BlackPixel");
            // The pause image asset name goes through LocalizeManager. Every source rectangle in
            // this class is a region of this one texture.
            pauseTexture =
                ScreenManager.Game.Content.Load<Texture2D>(
                    LocalizeManager.GetLocalizeAssetName("Game2DTexture\\PauseImage",
                        ScreenManager.Game.Content));
            buttonIcon = new ButtonIconSprite();
            // The icon sprite needs ScreenManager to load its content, so it is created here and
            // not in the constructor.
            buttonIcon.LoadContent(ScreenManager);

            // Initialize reads the viewport through ScreenManager, so it runs from LoadContent
            // after the textures are loaded.
            Initialize();
            base.LoadContent();
        }

        /// <summary>
        /// コンテンツの解放
        /// </summary>
        public override void UnloadContent() {
            base.UnloadContent();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize() {
            // Every alpha starts at 0, so nothing of the pause screen is visible until the first
            // fade-in advances.
            backGroundAlpha = minAlpha;
            frameAlpha = minAlpha;
            selectAlpha = minAlpha;
            checkFrameAlpha = minAlpha;
            checkMessageAlpha = minAlpha;

            // Starting from Rectangle.Empty keeps X and Y at 0, so the rectangle covers the
            // viewport from its top-left corner.
            backGroundDrawRect = Rectangle.Empty;
            backGroundDrawRect.Width = ScreenManager.GraphicsDevice.Viewport.Width;
            backGroundDrawRect.Height = ScreenManager.GraphicsDevice.Viewport.Height;

            // Both frames start at 0.4 scale, which is the value the scale-up phases grow from.
            frameScale = frameFirstScale;
            checkFrameScale = frameFirstScale;

            // Only this flag starts the chain. isShowSelect, isShowCheck, isBackModeSelect,
            // isBeginSelect and isBeginCheck are not set here, so they keep the field defaults of
            // a new instance.
            isFadeInBackGround = true;
            isFadeOutBackGround = false;
            isFadeInSelect = false;
            isFadeOutSelect = false;
            isFadeInCheck = false;
            isFadeOutCheck = false;

            frameFadeOutElapseTime = TimeSpan.Zero;
            checkFrameFadeOutElapseTime = TimeSpan.Zero;

            select = Select.BackGame;
            // The confirm box defaults to No, so an accidental confirm press does not leave the
            // game.
            lastCheck = LastCheck.No;
        }

        /// <summary>
        /// 不透明度を上げる
        /// </summary>
        /// <param name="gameTime">フレーム時間</param>
        /// <param name="alpha">不透明度</param>
        /// <param name="minAlpha">最初の不透明度</param>
        /// <param name="maxAlpha">最大の不透明度</param>
        /// <param name="time">変更にかかる時間</param>
        /// <returns>最大の不透明度になったらtrue</returns>
        private bool FadeInSprite(GameTime gameTime, ref float alpha,
            float minAlpha, float maxAlpha, TimeSpan time) {
            //経過時間と変更時間と不透明度から1フレーム毎の変更量を求める
            alpha += CalculateAlphaValue(minAlpha, maxAlpha, time, gameTime);
            //不透明度が最大に達したらtrueを返し終了
            if (alpha >= maxAlpha) {
                // The value is clamped to the target, so a large frame time cannot overshoot.
                // Later calls after reaching the target keep returning true.
                alpha = maxAlpha;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 不透明度を下げる
        /// </summary>
        /// <param name="gameTime">フレーム時間</param>
        /// <param name="alpha">不透明度</param>
        /// <param name="maxAlpha">最初の不透明度</param>
        /// <param name="minAlpha">最小の不透明度</param>
        /// <param name="time">変更にかかる時間</param>
        /// <returns>最小の不透明度になったらtrue</returns>
        private bool FadeOutSprite(GameTime gameTime, ref float alpha,
            float maxAlpha, float minAlpha, TimeSpan time) {
            //経過時間と変更時間と不透明度の差から1フレーム毎の変更量を求める
            alpha += CalculateAlphaValue(maxAlpha, minAlpha, time, gameTime);
            //不透明度が最小に達したらtrueを返し終了
            if (alpha <= minAlpha) {
                // The clamp stops at the lower bound, so a fade-out repeated after finishing stays
                // at minAlpha.
                alpha = minAlpha;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 拡大率を上げる
        /// </summary>
        /// <param name="gameTime">フレーム時間</param>
        /// <param name="scale">拡大率</param>
        /// <param name="minScale">最初の拡大率</param>
        /// <param name="maxScale">最大の拡大率</param>
        /// <param name="time">変更にかかる時間</param>
        /// <returns>最大の拡大率になったらtrue</returns>
        private bool ScalingUpSprite(GameTime gameTime, ref float scale,
            float minScale, float maxScale, TimeSpan time) {
            //経過時間と変更時間と拡大率から1フレーム毎の変更量を求める
            scale += CalculateScaleValue(minScale, maxScale, time, gameTime);
            //拡大率が最大に達したらtrueを返し終了
            if (scale >= maxScale) {
                // The scale is clamped to maxScale, so the frame never draws larger than 1.0.
                scale = maxScale;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 拡大率を下げる
        /// </summary>
        /// <param name="gameTime">フレーム時間</param>
        /// <param name="scale">拡大率</param>
        /// <param name="maxScale">最初の拡大率</param>
        /// <param name="minScale">最小の拡大率</param>
        /// <param name="time">変更にかかる時間</param>
        /// <returns>最小の拡大率になったらtrue</returns>
        private bool ScalingDownSprite(GameTime gameTime, ref float scale,
            float maxScale, float minScale, TimeSpan time) {
            //経過時間と変更時間と拡大率の差から1フレーム毎の変更量を求める
            scale += CalculateScaleValue(maxScale, minScale, time, gameTime);
            //拡大率が最小に達したらtrueを返し終了
            if (scale <= minScale) {
                // The scale is clamped back to minScale, which leaves the frame at its starting
                // scale for the next scale-up.
                scale = minScale;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 不透明度の1フレーム毎の量を求める
        /// </summary>
        /// <param name="startAlpha">開始の不透明度</param>
        /// <param name="endAlpha">終了の不透明度</param>
        /// <param name="time">変更にかかる時間</param>
        /// <param name="gameTime">フレーム時間</param>
        /// <returns>1フレーム毎の変更量</returns>
        private float CalculateAlphaValue(float startAlpha, float endAlpha,
            TimeSpan time, GameTime gameTime) {
            //(不透明度の差 / 変更時間のミリ秒数) * フレームを処理した経過時間
            float value = (endAlpha - startAlpha) / (float)time.TotalMilliseconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // The change is the total difference divided by the duration, times this frame's
            // elapsed milliseconds. For the background, 255 / 250 * 16.67 is about 17 per frame,
            // reaching 255 in about 15 frames. For a fade-out, passing the start and end swapped
            // makes the value negative.
            return value;
        }

        /// <summary>
        /// 拡大率の1フレーム毎の量を求める
        /// </summary>
        /// <param name="startScale">開始の拡大率</param>
        /// <param name="endScale">終了の拡大率</param>
        /// <param name="time">変更にかかる時間</param>
        /// <param name="gameTime">フレーム時間</param>
        /// <returns>1フレーム毎の変更量</returns>
        private float CalculateScaleValue(float startScale, float endScale,
            TimeSpan time, GameTime gameTime) {
            //(拡大率の差 / 変更時間のミリ秒数) * フレームを処理した経過時間
            float value = (endScale - startScale) / (float)time.TotalMilliseconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Same formula for scale. For the frame, (1 - 0.4) / 160 * 16.67 is about 0.0625 per
            // frame, so the grow takes about 10 frames.
            return value;
        }

        /// <summary>
        /// 選択枠を閉じる
        /// </summary>
        private void BeginCloseSelect() {
            // Clearing isShowSelect stops UpdateInput from reading the menu at once. The fade-out
            // flag makes Update run the select fade-out branch on the next frame, because every
            // flag earlier in the chain is false at that point.
            isFadeOutSelect = true;
            isShowSelect = false;
        }

        /// <summary>
        /// 最終確認枠を閉じる
        /// </summary>
        private void BeginCloseCheck() {
            // Same hand-off for the confirm box: input stops, and Update picks up the
            // isFadeOutCheck branch.
            isFadeOutCheck = true;
            isShowCheck = false;
        }

        /// <summary>
        /// 画面の更新
        /// </summary>
        /// <param name="gameTime">フレーム更新にかかった時間</param>
        public override void Update(GameTime gameTime) {
            #region ポーズ遷移
            // The else-if chain means only the first flag that is set advances per frame. The
            // flags are set so that at most one phase is active at a time.
            if (isFadeInBackGround) {
                // Once the black overlay is fully opaque after 250 ms, the menu frame starts
                // growing in.
                if (FadeInSprite(gameTime, ref backGroundAlpha, minAlpha, maxAlpha, backGroundFadeTime)) {
                    isFadeInBackGround = false;
                    isFadeInSelect = true;
                }
            } else if (isFadeOutBackGround) {
                // The reverse fade, used when returning to the game, removes the black overlay
                // over 250 ms before ExitScreen is called.
                if (FadeOutSprite(gameTime, ref backGroundAlpha, maxAlpha, minAlpha, backGroundFadeTime)) {
                    isFadeOutBackGround = false;
                    ExitScreen();
                } 
            #endregion
            #region 選択確認
            } else if (isFadeInSelect) {
                // Frame alpha (85 ms) and scale (160 ms) advance together, and the fade's result
                // is ignored. The longer scale-up gates the next step, and the option text only
                // starts fading in once the frame reaches full size.
                FadeInSprite(gameTime, ref frameAlpha, minAlpha, maxAlpha, frameFadeTime);
                if (ScalingUpSprite(gameTime, ref frameScale, frameFirstScale, frameLastScale,
                    frameChangeScaleTime)) {
                    // isShowSelect turns on only when the text is fully opaque, so input is
                    // ignored during the whole open animation.
                    if (FadeInSprite(gameTime, ref selectAlpha, minAlpha, maxAlpha, stringFadeTime)) {
                        isFadeInSelect = false;
                        isShowSelect = true;
                    }
                }
            } else if (isFadeOutSelect) {
                // Closing runs in reverse. The text fades out over 160 ms first, and only then
                // does the frame begin to shrink.
                if (FadeOutSprite(gameTime, ref selectAlpha, maxAlpha, minAlpha, stringFadeTime)) {
                    ScalingDownSprite(gameTime, ref frameScale, frameLastScale, frameFirstScale,
                        frameChangeScaleTime);

                    // This timer counts only from the frame the text finished fading. The frame
                    // alpha waits until 160 - 85 = 75 ms have passed, so its 85 ms fade ends at
                    // about the same time as the 160 ms shrink.
                    frameFadeOutElapseTime += gameTime.ElapsedGameTime;
                    if (frameFadeOutElapseTime >= frameChangeScaleTime - frameFadeTime) {
                        if (FadeOutSprite(gameTime, ref frameAlpha, maxAlpha, minAlpha, frameFadeTime)) {
                            isFadeOutSelect = false;
                            // The timer is reset so a later close waits the same 75 ms again.
                            // Alpha, scale and select alpha are now back at their start values,
                            // which lets a later fade-in replay the same animation.
                            frameFadeOutElapseTime = TimeSpan.Zero;

                            // isBeginCheck was set by the input that closed the menu. True opens
                            // the confirm box with No preselected; false fades the black
                            // background out and exits back to the game.
                            if (isBeginCheck) {
                                isFadeInCheck = true;
                                lastCheck = LastCheck.No;
                            } else {
                                isFadeOutBackGround = true;
                            }
                        }
                    }
                }
                #endregion
                #region モード選択に戻る遷移
            } else if (isFadeInCheck) {
                // The confirm box opens the same way as the menu: the frame fades and grows
                // together, and the message fades in only after the frame reaches full scale.
                FadeInSprite(gameTime, ref checkFrameAlpha, minAlpha, maxAlpha, frameFadeTime);
                if (ScalingUpSprite(gameTime, ref checkFrameScale, frameFirstScale,
                    frameLastScale, frameChangeScaleTime)) {
                    if (FadeInSprite(gameTime, ref checkMessageAlpha, minAlpha, maxAlpha,
                        stringFadeTime)) {
                        isFadeInCheck = false;
                        isShowCheck = true;
                    }
                }
            } else if (isFadeOutCheck) {
                // The confirm box closes the same way: message first, then the shrink, with the
                // frame fade delayed by its own timer.
                if (FadeOutSprite(gameTime, ref checkMessageAlpha, maxAlpha, minAlpha, stringFadeTime)) {
                    ScalingDownSprite(gameTime, ref checkFrameScale, frameLastScale, frameFirstScale,
                        frameChangeScaleTime);

                    checkFrameFadeOutElapseTime += gameTime.ElapsedGameTime;
                    if (checkFrameFadeOutElapseTime >= frameChangeScaleTime - frameFadeTime) {
                        if (FadeOutSprite(gameTime, ref checkFrameAlpha, maxAlpha, minAlpha, frameFadeTime)) {
                            isFadeOutCheck = false;
                            checkFrameFadeOutElapseTime = TimeSpan.Zero;

                            // isBeginSelect is true for No or Cancel, which reopens the menu from
                            // the reset values. Yes leaves it false and sets isBackModeSelect,
                            // which the final branch handles.
                            if (isBeginSelect) {
                                isFadeInSelect = true;
                            } else {
                                isBackModeSelect = true;
                            }
                        }
                    }
                }
                #endregion
            }
            
            #region ポーズ後処理
            else if (isBackModeSelect) {
                // On the first frame of this phase, the screen state changes from Active to
                // TransitionOn. That starts the screen fade-out and swaps the battle music for the
                // menu music, and the state change keeps this from repeating.
                if (ScreenState == State.Active) {
                    ScreenState = State.TransitionOn;
                    ScreenManager.StartFadeScreen(FadeScreenType.Out, TransitionScreen.DefaultFadeTime);
                    GameSound.StopBgm(GameSound.Bgm.Battle);
                    GameSound.PlayBgm(GameSound.Bgm.Menu);
                } else if (ScreenState == State.TransitionOn && (!ScreenManager.IsFading)) {
                    // Vibration is set to zero before the game screens are replaced.
                    GameInput.SetVibration(0f, 0f);
                    TransitionScreen.SetNextScreens(ScreenManager,
                        new BaseScreen[] {
                            new BackGroundScreenB(),
                            new FallingScreen()
                        });
                    // BackGroundScreenB's static BootScreen is set to ModeSelect alongside queuing
                    // the new background and falling screens.
                    BackGroundScreenB.BootScreen = BackGroundScreenB.Screen.ModeSelect;
                }
            }
            #endregion

            base.Update(gameTime);
        }

        /// <summary>
        /// 入力処理
        /// </summary>
        /// <param name="gameTime">フレーム間処理時間</param>
        public override void UpdateInput(GameTime gameTime) {
            // Input is read only while a menu is fully shown. The else-if order lets at most one
            // of up, down, decide or cancel act per frame.
            if (isShowSelect) {
                if (GameInput.IsJustUp()) {
                    // The sound and change happen only when the choice actually moves. Pressing up
                    // on the top item does nothing, because there is no wrap-around.
                    if (select != Select.BackGame) {
                        GameSound.PlaySe(GameSound.Se.Select);
                        select = Select.BackGame;
                    }
                } else if (GameInput.IsJustDown()) {
                    if (select != Select.BackModeSelect) {
                        GameSound.PlaySe(GameSound.Se.Select);
                        select = Select.BackModeSelect;
                    }
                } else if (GameInput.IsJustDecision()) {
                    // The decision sets isBeginCheck before closing, and the close phase reads it
                    // when the frame has faded out.
                    GameSound.PlaySe(GameSound.Se.Decision);
                    if (select == Select.BackGame) {
                        isBeginCheck = false;
                        BeginCloseSelect();
                    } else if (select == Select.BackModeSelect) {
                        isBeginCheck = true;
                        BeginCloseSelect();
                    }
                } else if (GameInput.IsJustCancel()) {
                    // Cancel behaves like choosing to return to the game.
                    GameSound.PlaySe(GameSound.Se.Cancel);
                    isBeginCheck = false;
                    BeginCloseSelect();
                }
            } else if (isShowCheck) {
                // Left picks Yes and right picks No, matching their x positions of 512 and 768.
                if (GameInput.IsJustLeft()) {
                    if (lastCheck != LastCheck.Yes) {
                        GameSound.PlaySe(GameSound.Se.Select);
                        lastCheck = LastCheck.Yes;
                    }
                } else if (GameInput.IsJustRight()) {
                    if (lastCheck != LastCheck.No) {
                        GameSound.PlaySe(GameSound.Se.Select);
                        lastCheck = LastCheck.No;
                    }
                } else if (GameInput.IsJustDecision()) {
                    // Yes clears isBeginSelect, so the confirm close ends in the mode-select
                    // transition. No sets it, so the menu reopens.
                    GameSound.PlaySe(GameSound.Se.Decision);
                    if (lastCheck == LastCheck.Yes) {
                        isBeginSelect = false;
                        BeginCloseCheck();
                    } else if (lastCheck == LastCheck.No) {
                        isBeginSelect = true;
                        BeginCloseCheck();
                    }
                } else if (GameInput.IsJustCancel()) {
                    // Cancel in the confirm box behaves like No and returns to the menu.
                    GameSound.PlaySe(GameSound.Se.Cancel);
                    isBeginSelect = true;
                    BeginCloseCheck();
                }
            }

            base.UpdateInput(gameTime);
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="gameTime">フレーム間処理時間</param>
        public override void Draw(GameTime gameTime) {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Drawing goes back to front: black overlay, menu frame, options, confirm frame,
            // confirm text. Elements of inactive phases are still drawn, but their alpha is 0.
            spriteBatch.Begin();
            {
                DrawBackGround(spriteBatch);
                DrawFrame(spriteBatch);
                DrawSelect(spriteBatch);
                DrawCheckFrame(spriteBatch);
                DrawCheckMessage(spriteBatch);
                // Button icons appear only when input is accepted, so they are hidden during every
                // animation.
                if (isShowSelect || isShowCheck) {
                    DrawButtonIcon(spriteBatch);
                }
            }
            spriteBatch.End();
            SpriteBatchHelper.Restore(ScreenManager.GraphicsDevice);
            base.Draw(gameTime);
        }

        /// <summary>
        /// 背景の描画
        /// </summary>
        /// <param name="spriteBatch">描画に使用するSpriteBatch</param>
        private void DrawBackGround(SpriteBatch spriteBatch) {
            Color color = Color.White;
            // The texture is tinted white and only its alpha varies. The cast drops the fractional
            // part of the float alpha.
            color.A = (byte)backGroundAlpha;
            spriteBatch.Draw(backGroundTexture,
                backGroundDrawRect,
                color);
        }

        /// <summary>
        /// 画像枠の描画
        /// </summary>
        /// <param name="spriteBatch">描画に使用するSpriteBatch</param>
        private void DrawFrame(SpriteBatch spriteBatch) {
            Color color = Color.White;
            color.A = (byte)frameAlpha;
            // The frame is drawn centred on framePosition with frameScale. The layer depth of 1
            // does not reorder anything, because the default Begin draws in call order.
            spriteBatch.Draw(pauseTexture,
                framePosition,
                frameSourceRect,
                color,
                0f,
                frameOrigin,
                frameScale,
                SpriteEffects.None,
                1f);
        }

        /// <summary>
        /// 選択枠の描画
        /// </summary>
        /// <param name="spriteBatch">描画に使用するSpriteBatch</param>
        private void DrawSelect(SpriteBatch spriteBatch) {
            Color selectColor = Color.White;
            // One alpha is shared by both options, so they fade together. The options are drawn at
            // scale 1, and they only become visible after the frame has finished growing.
            selectColor.A = (byte)selectAlpha;
            //枠と文字画像
            if (select == Select.BackGame) {
                spriteBatch.Draw(pauseTexture,
                    selectPosition[0],
                    backGameSourceRect[0],
                    selectColor,
                    0f,
                    selectOrigin,
                    1f,
                    SpriteEffects.None,
                    1f);
            } else {
                spriteBatch.Draw(pauseTexture,
                    selectPosition[0],
                    backGameSourceRect[1],
                    selectColor,
                    0f,
                    selectOrigin,
                    1f,
                    SpriteEffects.None,
                    1f);
            }
            if (select == Select.BackModeSelect) {
                spriteBatch.Draw(pauseTexture,
                    selectPosition[1],
                    backModeSelectSourceRect[0],
                    selectColor,
                    0f,
                    selectOrigin,
                    1f,
                    SpriteEffects.None,
                    1f);
            } else {
                spriteBatch.Draw(pauseTexture,
                    selectPosition[1],
                    backModeSelectSourceRect[1],
                    selectColor,
                    0f,
                    selectOrigin,
                    1f,
                    SpriteEffects.None,
                    1f);
            }
        }

        /// <summary>
        /// ボタンのアイコンを描画
        /// </summary>
        /// <param name="spriteBatch">描画に使用するSpriteBatch</param>
        private void DrawButtonIcon(SpriteBatch spriteBatch) {
            // The Decide and Cancel icons take different arguments in the menu and in the confirm
            // box.
            if (isShowSelect) {
                buttonIcon.DrawIcon(spriteBatch,
                    ButtonIconSprite.ButtonIcon.Decide,
                    frameFirstScale,
                    0.3f,
                    Alignment.BottomRight);
                buttonIcon.DrawIcon(spriteBatch,
                    ButtonIconSprite.ButtonIcon.Cancel,
                    0.3f,
                    0.3f,
                    Alignment.BottomRight);
            } else if (isShowCheck) {
                buttonIcon.DrawIcon(spriteBatch,
                    ButtonIconSprite.ButtonIcon.Decide,
                    frameFirstScale,
                    frameFirstScale,
                    Alignment.BottomRight);
                buttonIcon.DrawIcon(spriteBatch,
                    ButtonIconSprite.ButtonIcon.Cancel,
                    0.3f,
                    frameFirstScale,
                    Alignment.BottomRight);
            }
        }

        /// <summary>
        /// 最終確認画像枠を描画
        /// </summary>
        /// <param name="spriteBatch">描画に使用するSpriteBatch</param>
        private void DrawCheckFrame(SpriteBatch spriteBatch) {
            Color color = Color.White;
            color.A = (byte)checkFrameAlpha;
            // The confirm frame shares framePosition with the menu frame. The two never show
            // together, because their fades never overlap.
            spriteBatch.Draw(pauseTexture,
                framePosition,
                checkFrameSourceRect,
                color,
                0f,
                checkFrameOrigin,
                checkFrameScale,
                SpriteEffects.None,
                1f);
        }

        /// <summary>
        /// 最終確認の文章と選択を描画
        /// </summary>
        /// <param name="spriteBatch">描画に使用するSpriteBatch</param>
        private void DrawCheckMessage(SpriteBatch spriteBatch) {
            Color messageColor = Color.White;
            // The message and both answers share one alpha, so the whole confirm text fades as a
            // unit.
            messageColor.A = (byte)checkMessageAlpha;
            
            //文章
            spriteBatch.Draw(pauseTexture,
                checkMessagePosition,
                checkMessageSourceRect,
                messageColor,
                0f,
                checkMessageOrigin,
                1f,
                SpriteEffects.None,
                1f);
            
            //はい
            if (lastCheck == LastCheck.Yes) {
                spriteBatch.Draw(pauseTexture,
                    checkSelectPosition[0],
                    checkYesSourceRect[0],
                    messageColor,
                    0f,
                    checkSelectOrigin,
                    1f,
                    SpriteEffects.None,
                    1f);
            } else {
                spriteBatch.Draw(pauseTexture,
                    checkSelectPosition[0],
                    checkYesSourceRect[1],
                    messageColor,
                    0f,
                    checkSelectOrigin,
                    1f,
                    SpriteEffects.None,
                    1f);
            }
            
            //いいえ
            if (lastCheck == LastCheck.No) {
                spriteBatch.Draw(pauseTexture,
                    checkSelectPosition[1],
                    checkNoSourceRect[0],
                    messageColor,
                    0f,
                    checkSelectOrigin,
                    1f,
                    SpriteEffects.None,
                    1f);
            } else {
                spriteBatch.Draw(pauseTexture,
                    checkSelectPosition[1],
                    checkNoSourceRect[1],
                    messageColor,
                    0f,
                    checkSelectOrigin,
                    1f,
                    SpriteEffects.None,
                    1f);
            }
        }
    }
}
