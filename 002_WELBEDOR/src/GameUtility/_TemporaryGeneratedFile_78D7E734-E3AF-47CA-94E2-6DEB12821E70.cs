/*
 * Plays a one-shot game start intro: a localized title string slides up into a full-screen black
 * frame and blinks, a dividing line opens across the frame, three frame pieces fly off screen, and
 * the string slides up and out. Callers run LoadContent, Initialize and StartAnimation in that
 * order, then call Update and Draw each frame until IsFinish is true. Update runs one step of the
 * scene machine in animationScene per call. Each step adds a time-scaled per-frame increment and
 * snaps to exact end values once its time or target is reached. Nothing moves or draws while
 * isActive is false.
 */
namespace WELBEDOR.GameUtility
{
    #region Using Statements
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using WELBEDOR.GameManager;
    #endregion

    /// <summary>
    /// ゲームスタートの演出アニメーション
    /// </summary>
    public class GameStartSpriteAnimation : SpriteAnimation
    {
        // *** Member
        // ******************************************************
        private enum AnimationScene
        {
            /// <summary>
            /// Scenes run in declaration order. Each handler sets the next scene when it ends, and
            /// SlideOutString ends the whole animation instead of moving on.
            /// </summary>
            SlideInString,
            Idle,
            CutFrame,
            SlideOutFrame,
            SlideOutString,
        }

        /// <summary>
        /// Current step. Initialize resets it to SlideInString, so Initialize has to run again
        /// before the animation can start over from the beginning.
        /// </summary>
        private AnimationScene animationScene;

        // *** Property
        // **************************************************************************
        /// <summary>
        /// 動作が終了したかどうか
        /// </summary>
        public bool IsFinish
        {
            // Set true only when SlideOutString lands the string at its end position, and cleared
            // again by Initialize.
            get;
            private set;
        }

        // 黒枠画像
        readonly Rectangle blackFrameSourceRect = new Rectangle        // 黒枠画像読み込み矩形
                    (0, 0,                     // 読み込み左上座標
                    512, 287);                  // 読み込み大きさ
        /// <summary>
        /// DrawBlackFrame passes this same 1280 by 720 draw rectangle and the 512 by 287 source
        /// rectangle for all four frame sprites.
        /// </summary>
        readonly Rectangle blackFrameDrawRect = new Rectangle         // 黒枠画像表示矩形
                    (0, 0,                     // 黒枠左上座標
                    1280, 720);                 // 黒枠大きさ
        /// <summary>
        /// Center frame. It is drawn last among the frame sprites, so it covers the three pieces
        /// that start at the same position, until CutFrame sets its alpha to 0.
        /// </summary>
        SpriteStatus blackFrameImage;                                   // 黒枠画像

        // 黒枠の横に飛び出す画像（左から出てくる画像）
        SpriteStatus blackLeftFrameImage;                               // 黒枠左画像
        // 黒枠の横に飛び出す画像（右上から出てくる画像）
        SpriteStatus blackRightUpFrameImage;                            // 黒枠右側上画像
        // 黒枠の横に飛び出す画像（右下から出てくる画像）
        SpriteStatus blackRightDownFrameImage;                          // 黒枠右側下画像

        // ゲームスタートの文字
        SpriteStatus frontStringImage;                                  // 表面の文字
        SpriteStatus backStringImage;                                   // 裏面の文字
        readonly Vector2 stringOrigin = new Vector2(256, 64);      // 文字原点

        // 黒枠と文字の座標
        readonly Vector2 blackFrameStartPosition = new Vector2(640, 360);      // 黒枠画像初期座標(中央座標)
        /// <summary>
        /// End points for the three pieces in SlideOutFrame. Each starts at blackFrameStartPosition
        /// (640, 360), so the left piece travels 740 pixels left (640 to -100), the upper one 740
        /// up (360 to -380) and the lower one 740 down (360 to 1100).
        /// </summary>
        readonly Vector2 blackFrameMovedLeftPosition = new Vector2(-100, 360);  // 黒枠左側画像最終座標
        readonly Vector2 blackFrameMovedRightUpPosition             // 黒枠右側画像最終座標（上）
            = new Vector2(640, -380);
        readonly Vector2 blackFrameMovedRightDownPosition          // 黒枠右側画像最終座標（下）
            = new Vector2(640, 1100);

        /// <summary>
        /// The string travels from y 720 to y 360 on entry and from 360 to 0 on exit, both over
        /// slideStringTime, with x fixed at 640. That is why the arrival checks compare only Y.
        /// </summary>
        readonly Vector2 stringStartPosition = new Vector2(640, 720);      // 文字初期座標
        readonly Vector2 stringIdlePosition = new Vector2(640, 360);       // 表示中文字座標
        readonly Vector2 stringEndPosition = new Vector2(640, 0);         // 文字最終座標

        // 動作時間
        readonly TimeSpan fadeStringTime = TimeSpan.FromMilliseconds(150);           // 文字フェードインアウトの時間
        readonly TimeSpan slideStringTime = TimeSpan.FromMilliseconds(150);            // 文字スライドインアウトの時間
        readonly TimeSpan idleTime = TimeSpan.FromMilliseconds(1000);                // 演出表示の時間
        readonly TimeSpan cutFrameTime = TimeSpan.FromMilliseconds(300);             // 画面分割中の時間
        readonly TimeSpan slideFrameTime = TimeSpan.FromMilliseconds(300);            // 画面分割後のスライド時間
        /// <summary>
        /// One full 360-degree sweep of stringAlphaSin takes this long. Because the alpha uses the
        /// absolute sine, the back string peaks twice per sweep, once every 125 ms.
        /// </summary>
        readonly TimeSpan stringBlinkIntervalTime = TimeSpan.FromMilliseconds(250);  // 文字が光る間隔
        /// <summary>
        /// Per-step clocks, each accumulated only while its own step runs and zeroed by Initialize.
        /// </summary>
        TimeSpan idleElapseTime;                                                       // idle中の時間
        TimeSpan slideFrameElapseTime;                                                 // slideFrame中の時間

        // 分割線
        Texture2D frameLineImage;                                                // ゲームスタートの黒背景の読み込み画像
        /// <summary>
        /// X, Y, Z and W hold the rectangle's left, top, width and height as floats. Fractional
        /// per-frame steps therefore accumulate instead of being lost to integer rounding, and
        /// CutFrame copies them into the Rectangle fields each frame.
        /// </summary>
        Vector4 frameLineLoadVec4;                                               // 読み込む座標ベクター
        Vector4 frameLineShowVec4;                                               // 書き込む座標ベクター
        Rectangle frameLineSourceRect;                                           // 画像読み込み矩形
        Rectangle frameLineDrawRect;                                             // 画像書き込み矩形
        /// <summary>
        /// Kept between 0 and 255 and cast to a byte for the line color's alpha in
        /// DrawCutFrameLine.
        /// </summary>
        float frameLineAlpha;                                                    // 指定するAlpha値
        TimeSpan frameElapseTime;                                                // 黒背景展開中の時間
        /// <summary>
        /// Start and end values describe a zero-sized rectangle at the center growing to full size.
        /// The source goes from (256, 144, 0, 0) to (0, 0, 512, 288), and the draw rectangle from
        /// (640, 360, 0, 0) to (0, 0, 1280, 720). X and Y shrink by half of what width and height
        /// gain, so the rectangle stays centered throughout.
        /// </summary>
        readonly Vector4 lineSourceStartVec = new Vector4        // 読み込むベクター初期値
                    (256, 144, 0, 0);
        readonly Vector4 lineSourceEndVec = new Vector4         // 読み込むベクター最終値
                    (0, 0, 512, 288);
        readonly Vector4 lineDrawStartVec = new Vector4          // 書き込むベクター初期値
                    (640, 360, 0, 0);
        readonly Vector4 lineDrawEndVec = new Vector4           // 書き込むベクター最終値
                    (0, 0, 1280, 720);

        // 文字が光る間
        float stringAlphaSin;               // αの増減値の計算
        /// <summary>
        /// Degrees, not radians. BlinkBackString wraps stringAlphaSin back to 0 when it reaches
        /// this value.
        /// </summary>
        const float maxSin = 360;           // 角度の最大値
        /// <summary>
        /// True from the end of SlideInString until SlideOutFrame ends. While it is false, Update
        /// forces the back string's alpha to 0 every frame.
        /// </summary>
        bool isShowBackString;              // 裏の文字を表示するかどうか

        // ******************************************************************************************

        /// <summary>
        /// ゲームスタートのアニメーションクラスのコンストラクタ
        /// </summary>
        public GameStartSpriteAnimation()
        {
        }

        /// <summary>
        /// 画像の読み込み
        /// </summary>
        /// <param name="screenManager">スクリーンマネージャー</param>
        /// <param name="content">コンテンツマネージャー</param>
        public override void LoadContent(ScreenManager screenManager, ContentManager content)
        {
            // 黒枠画像読み込み
            blackFrameImage = new SpriteStatus();
            blackFrameImage.Texture = content.Load<Texture2D>("Game2DTexture\\GameStartBlackFrame");

            // 黒枠左側の黒枠
            blackLeftFrameImage = new SpriteStatus();
            blackLeftFrameImage.Texture = content.Load<Texture2D>("Game2DTexture\\GameStartBlackLeftFrame");

            // 黒枠右側上の黒枠
            blackRightUpFrameImage = new SpriteStatus();
            blackRightUpFrameImage.Texture = content.Load<Texture2D>("Game2DTexture\\GameStartBlackRightUpFrame");

            // 黒枠右側下の黒枠
            blackRightDownFrameImage = new SpriteStatus();
            blackRightDownFrameImage.Texture = content.Load<Texture2D>("Game2DTexture\\GameStartBlackRightDownFrame");

            // 表面文字画像
            frontStringImage = new SpriteStatus();
            // Both string textures load under the name LocalizeManager.GetLocalizeAssetName
            // returns for the base path. The frame and line textures use fixed paths.
            frontStringImage.Texture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\GameStartFrontString", content));

            // 裏面文字画像
            backStringImage = new SpriteStatus();
            backStringImage.Texture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\GameStartBackString", content));
            // 分割線
            frameLineImage = content.Load<Texture2D>("Game2DTexture\\GameStartBlackFrameLine");
            base.LoadContent(screenManager, content);
        }

        /// <summary>
        /// オブジェクトが終了する時の処理
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // Must run after LoadContent, because it writes to the SpriteStatus objects created
            // there. It also resets the clocks, positions and flags the steps rely on, so it
            // precedes any rerun.
            animationScene = AnimationScene.SlideInString;

            // 黒枠画像
            blackFrameImage.Alpha = 255;
            blackLeftFrameImage.Alpha = 255;
            blackRightUpFrameImage.Alpha = 255;
            blackRightDownFrameImage.Alpha = 255;

            // ゲームスタートの文字
            frontStringImage.Alpha = 0;
            // Both strings start invisible. SlideInString fades the front one in, and
            // BlinkBackString drives the back one.
            backStringImage.Alpha = 0;

            // 分割線
            frameLineAlpha = 255;

            // 画像の原点設定
            Vector2 frameOrigin = new Vector2(blackFrameSourceRect.Width / 2f, blackFrameSourceRect.Height / 2f);
            // The origin is the center of the 512 by 287 source rectangle, (256, 143.5), and all
            // four frame sprites share it.
            blackFrameImage.Origin = frameOrigin;
            blackLeftFrameImage.Origin = frameOrigin;
            blackRightUpFrameImage.Origin = frameOrigin;
            blackRightDownFrameImage.Origin = frameOrigin;
            frontStringImage.Origin = stringOrigin;
            backStringImage.Origin = stringOrigin;

            // スプライトを更新
            UpdateSpriteStatus();

            // 画像の座標指定
            blackFrameImage.Position = blackFrameStartPosition;
            blackLeftFrameImage.Position = blackFrameStartPosition;
            blackRightUpFrameImage.Position = blackFrameStartPosition;
            blackRightDownFrameImage.Position = blackFrameStartPosition;
            // Only the front string gets a start position here; UpdateSpriteStatus copies it onto
            // the back string on every active Update.
            frontStringImage.Position = stringStartPosition;

            // 分割線の座標指定
            frameLineLoadVec4 = lineSourceStartVec;
            frameLineShowVec4 = lineDrawStartVec;

            // 経過時間を初期化する
            idleElapseTime = TimeSpan.Zero;
            slideFrameElapseTime = TimeSpan.Zero;
            frameElapseTime = TimeSpan.Zero;

            IsFinish = false;
            // Stays false until StartAnimation, so Update and Draw do no work between Initialize
            // and the start call.
            isActive = false;

            base.Initialize();
        }

        /// <summary>
        /// 演出を動かす
        /// </summary>
        public void StartAnimation()
        {
            // Only sets the flag and resets nothing. Called again after IsFinish without
            // Initialize, it resumes at SlideOutString, which finishes again on the next Update.
            isActive = true;
        }

        /// <summary>
        /// スプライト更新
        /// </summary>
        private void UpdateSpriteStatus()
        {
            blackFrameImage.Update();
            blackLeftFrameImage.Update();
            blackRightUpFrameImage.Update();
            blackRightDownFrameImage.Update();
            frontStringImage.Update();
            backStringImage.Update();
            // Runs after the front sprite's Update and copies its position, so the blinking back
            // string always sits exactly under the front string.
            backStringImage.Position = frontStringImage.Position;
        }

        /// <summary>
        /// 表示しているゲームスタートの文字を光らせる
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        private void BlinkBackString(GameTime gameTime)
        {
            // Advances the angle by 360 degrees per 250 ms of game time. For example, a 16.7 ms
            // frame adds 1.44 * 16.7, about 24 degrees.
            stringAlphaSin += ((maxSin) / (float)stringBlinkIntervalTime.TotalMilliseconds)
                                    * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Wraps to 0 rather than subtracting 360, so any overshoot past 360 is dropped and the
            // angle stays between 0 and just under 360.
            if (stringAlphaSin >= maxSin)
            {
                stringAlphaSin = 0;
            }

            // The absolute sine gives 0 at 0 and 180 degrees and 255 at 90 and 270. At 30 degrees
            // the alpha is 255 * 0.5 = 127.5, and Clamp keeps the result within 0 to 255.
            backStringImage.Alpha = MathHelper.Clamp(255 * (float)Math.Abs(Math.Sin(MathHelper.ToRadians(stringAlphaSin))), 0, 255);
        }

        /// <summary>
        /// ベクトルの計算を行う
        /// </summary>
        /// <param name="startVec">初期値ベクトル</param>
        /// <param name="endVec">最終ベクトル</param>
        /// <param name="time">動作時間</param>
        /// <param name="gameTime">ゲーム時間</param>
        /// <returns>今フレームの移動量</returns>
        private Vector4 CalculateVector4(Vector4 startVec, Vector4 endVec, TimeSpan time, GameTime gameTime)
        {
            // Returns a per-frame step, not a position: the whole change (end minus start) is
            // split evenly over time and scaled by this frame's milliseconds. For the source
            // rectangle over 300 ms, a 16 ms frame gives (-256, -144, 512, 288) / 300 * 16, about
            // (-13.7, -7.7, 27.3, 15.4). A zero time yields infinite or NaN components rather than
            // an exception.
            Vector4 naviPosition = (endVec - startVec) / (float)time.TotalMilliseconds
                                                    * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            return naviPosition;
        }

        // *** 各演出アニメーション *** //
        /// <summary>
        /// 文字がスライドインする
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        private void SlideInString(GameTime gameTime)
        {
            // 文字のフェードイン
            frontStringImage.Alpha += CalculateAlphaValue(0f, 255f, fadeStringTime, gameTime);
            // Clamped after adding the step, since the accumulated alpha can pass 255 on the last
            // frame of the fade.
            if (frontStringImage.Alpha >= 255)
            {
                frontStringImage.Alpha = 255;
            }

            // 文字のスライドイン
            frontStringImage.Position += CalculateVector2Value(stringStartPosition, stringIdlePosition,
                                                                slideStringTime, gameTime);
            // Arrival is judged by Y alone because the string moves straight up at x 640. Snapping
            // to stringIdlePosition removes any overshoot, and setting isShowBackString here
            // starts the blink.
            if (frontStringImage.Position.Y <= stringIdlePosition.Y)
            {
                frontStringImage.Position = stringIdlePosition;
                isShowBackString = true;
                animationScene = AnimationScene.Idle;
            }
        }

        /// <summary>
        /// 演出を停止表示する
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        private void Idle(GameTime gameTime)
        {
            // Counts from the frame the string arrives, not from StartAnimation.
            idleElapseTime += gameTime.ElapsedGameTime;
            if (idleElapseTime >= idleTime)
            {
                // The battle-start sound plays once, because the scene changes in the same branch
                // and Idle does not run again.
                animationScene = AnimationScene.CutFrame;

                // 効果音
                GameSound.PlaySe(GameSound.Se.BattleStart);
            }
        }

        /// <summary>
        /// 黒枠を分割する
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        private void CutFrame(GameTime gameTime)
        {
            // 黒枠分割
            frameLineLoadVec4 += CalculateVector4(lineSourceStartVec, lineSourceEndVec, cutFrameTime, gameTime);
            // Both rectangles grow by their step every frame. After cutFrameTime they are snapped
            // to the exact end values, so truncated or overshot sums cannot leave a gap.
            frameLineShowVec4 += CalculateVector4(lineDrawStartVec, lineDrawEndVec, cutFrameTime, gameTime);
            frameElapseTime += gameTime.ElapsedGameTime;
            // When the cut completes, the center frame and the line are hidden, leaving only the
            // three pieces that SlideOutFrame moves.
            if (frameElapseTime >= cutFrameTime)
            {
                frameLineShowVec4 = lineDrawEndVec;
                frameLineLoadVec4 = lineSourceEndVec;
                blackFrameImage.Alpha = 0;
                frameLineAlpha = 0;
                animationScene = AnimationScene.SlideOutFrame;
            }

            // These Rectangle fields are refreshed after the end check, so the last frame of the
            // cut draws the snapped full-size values. The float-to-int casts truncate toward zero.
            frameLineSourceRect.X = (int)frameLineLoadVec4.X;
            frameLineSourceRect.Y = (int)frameLineLoadVec4.Y;
            frameLineSourceRect.Width = (int)frameLineLoadVec4.Z;
            frameLineSourceRect.Height = (int)frameLineLoadVec4.W;
            frameLineDrawRect.X = (int)frameLineShowVec4.X;
            frameLineDrawRect.Y = (int)frameLineShowVec4.Y;
            frameLineDrawRect.Width = (int)frameLineShowVec4.Z;
            frameLineDrawRect.Height = (int)frameLineShowVec4.W;
        }

        /// <summary>
        /// 両サイドの黒枠を右や左にスライドアウトする
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        private void SlideOutFrame(GameTime gameTime)
        {
            // Each piece moves by its share of its 740 pixel path every frame. After
            // slideFrameTime, all three are snapped to their end points.
            slideFrameElapseTime += gameTime.ElapsedGameTime;
            blackLeftFrameImage.Position += CalculateVector2Value(blackFrameStartPosition, blackFrameMovedLeftPosition,
                                                                    slideFrameTime, gameTime);
            blackRightUpFrameImage.Position += CalculateVector2Value(blackFrameStartPosition, blackFrameMovedRightUpPosition,
                                                                        slideFrameTime, gameTime);
            blackRightDownFrameImage.Position += CalculateVector2Value(blackFrameStartPosition, blackFrameMovedRightDownPosition,
                                                                        slideFrameTime, gameTime);

            if (slideFrameElapseTime >= slideFrameTime)
            {
                blackLeftFrameImage.Position = blackFrameMovedLeftPosition;
                blackRightUpFrameImage.Position = blackFrameMovedRightUpPosition;
                blackRightDownFrameImage.Position = blackFrameMovedRightDownPosition;
                // Ends the blink here so the back string is hidden while the front string leaves.
                isShowBackString = false;
                animationScene = AnimationScene.SlideOutString;
            }
        }

        /// <summary>
        /// 黒枠表示外に文字がスライドアウトする
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        private void SlideOutString(GameTime gameTime)
        {
            // 文字のフェードアウト
            frontStringImage.Alpha += CalculateAlphaValue(255, 0f, fadeStringTime, gameTime);
            // Clamped at 0 since the fading alpha can drop below zero on its last frame.
            if (frontStringImage.Alpha <= 0)
            {
                frontStringImage.Alpha = 0;
            }

            // 文字のスライドアウト
            frontStringImage.Position += CalculateVector2Value(stringIdlePosition, stringEndPosition,
                                                                slideStringTime, gameTime);
            // Finishing depends only on the string reaching y 0. Both flags flip together, so
            // afterwards Update and Draw skip all work and IsFinish stays true until Initialize.
            if (frontStringImage.Position.Y <= stringEndPosition.Y)
            {
                frontStringImage.Position = stringEndPosition;
                IsFinish = true;
                isActive = false;
            }
        }

        /// <summary>
        /// 自身の処理更新
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        public override void Update(GameTime gameTime)
        {
            // All motion is skipped while inactive, but base.Update still runs on every call.
            if (isActive)
            {
                // *** 各画像の更新
                switch (animationScene)
                {
                    case AnimationScene.SlideInString:
                        SlideInString(gameTime);
                        break;
                    case AnimationScene.Idle:
                        Idle(gameTime);
                        break;
                    case AnimationScene.CutFrame:
                        CutFrame(gameTime);
                        break;
                    case AnimationScene.SlideOutFrame:
                        SlideOutFrame(gameTime);
                        break;
                    case AnimationScene.SlideOutString:
                        SlideOutString(gameTime);
                        break;
                }

                // 表示中のゲームスタートの文字をひからせる
                if (isShowBackString)
                {
                    // Blinking runs after the step handler, so the frame on which SlideInString
                    // arrives already blinks.
                    BlinkBackString(gameTime);
                }
                else
                {
                    // Forced to 0 on every frame outside the blink window, so a partly lit back
                    // string cannot linger.
                    backStringImage.Alpha = 0;
                }

                // Runs after the step and the blink, so the back string copies the front string's
                // position from this same frame.
                UpdateSpriteStatus();
            }

            base.Update(gameTime);
        }

        // *** Draw *** //
        /// <summary>
        /// スプライトを描画する。
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        /// <param name="screenManager">スクリーンマネージャー</param>
        public override void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            if (isActive)
            {
                SpriteBatch spriteBatch = screenManager.SpriteBatch;
                // Opens its own batch and ends it before Restore, so Draw must not be called while
                // another Begin is open on the same SpriteBatch.
                spriteBatch.Begin();

                // Call order sets the layering: frame pieces first, then the cut line over them,
                // then the strings on top.
                DrawBlackFrame(spriteBatch);
                DrawCutFrameLine(spriteBatch);
                DrawString(spriteBatch);

                spriteBatch.End();

                SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
            }

            base.Draw(gameTime, screenManager);
        }

        /// <summary>
        /// 黒枠描画
        /// </summary>
        /// <param name="spriteBatch">スプライトバッチ</param>
        private void DrawBlackFrame(SpriteBatch spriteBatch)
        {
            blackLeftFrameImage.Draw(spriteBatch, blackFrameDrawRect, blackFrameSourceRect);
            blackRightUpFrameImage.Draw(spriteBatch, blackFrameDrawRect, blackFrameSourceRect);
            blackRightDownFrameImage.Draw(spriteBatch, blackFrameDrawRect, blackFrameSourceRect);
            // Drawn after the three pieces so it hides them while all four share the start
            // position.
            blackFrameImage.Draw(spriteBatch, blackFrameDrawRect, blackFrameSourceRect);
        }

        /// <summary>
        /// 文字の画像の描画
        /// </summary>
        /// <param name="spriteBatch">スプライトバッチ</param>
        private void DrawString(SpriteBatch spriteBatch)
        {
            // Back string first, so the blinking copy lies beneath the front string.
            backStringImage.Draw(spriteBatch);
            frontStringImage.Draw(spriteBatch);
        }

        /// <summary>
        /// 分割線の描画
        /// </summary>
        /// <param name="spriteBatch">スプライトバッチ</param>
        private void DrawCutFrameLine(SpriteBatch spriteBatch)
        {
            Color fadeColor = Color.White;
            // Only the alpha byte changes. frameLineAlpha is 255 until the cut ends and 0 after,
            // so the line is visible only through the end of CutFrame.
            fadeColor.A = (byte)frameLineAlpha;
            spriteBatch.Draw(frameLineImage, frameLineDrawRect, frameLineSourceRect, fadeColor);
        }
    }
}
