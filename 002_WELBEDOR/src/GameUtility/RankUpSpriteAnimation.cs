/*
 * Plays a rank-up celebration as a chain of scenes driven by the scene field. A backdrop fades in,
 * then a banner falls under a constant per-update acceleration while fading in, and the banner
 * shakes twice. Next, rank letters appear one by one while shrinking into place, and a short idle
 * follows before IsFinish is raised. Callers run LoadContent, then Initialize with the rank-up
 * type, then StartAnimation, and call Update and Draw every frame. Each scene method only changes
 * numeric fields; UpdateSpriteState turns them into the banner sprite's position and rotation, and
 * Draw picks image rows and cells from the type and the display language.
 */
namespace WELBEDOR.GameUtility
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using WELBEDOR.GameManager;

    /// <summary>
    /// ランクアップ用のアニメーションクラス
    /// </summary>
    public class RankUpSpriteAnimation : SpriteAnimation
    {
        /// <summary>
        /// 文字の最大スケール値
        /// </summary>
        const float maxScale = 5f;

        /// <summary>
        /// 文字の最小スケール値
        /// </summary>
        const float minScale = 1f;

        /// <summary>
        /// ランクアップ文字の表示数
        /// </summary>
        /// <remarks>日本語</remarks>
        const int normalShowCount = 2;

        /// <summary>
        /// ランクアップ文字の表示数
        /// </summary>
        /// <remarks>海外</remarks>
        const int normalShowCount_en = 1;

        /// <summary>
        /// Master文字の表示数
        /// </summary>
        /// <remarks>日本語</remarks>
        const int masterShowCount = 4;

        /// <summary>
        /// Master文字の表示数
        /// </summary>
        /// <remarks>海外</remarks>
        const int masterShowCount_en = 1;

        /// <summary>
        /// バナーの落下加速度
        /// </summary>
        const float gravitationalAcceleration = 0.98f;

        /// <summary>
        /// バナーを揺らす回数
        /// </summary>
        const int maxShakeCount = 2;

        /// <summary>
        ///  画面背景のフェードインにかける時間
        /// </summary>
        readonly TimeSpan backGroundFadeInTime = TimeSpan.FromMilliseconds(400);

        /// <summary>
        /// 落ちてくるランクアップ・Masterに
        /// かける時間
        /// </summary>
        readonly TimeSpan backImageFadeTime = TimeSpan.FromMilliseconds(200);

        /// <summary>
        /// 2回にわたって揺らしている為に時間の
        /// 配列を生成
        /// </summary>
        readonly TimeSpan[] shakeTime = { TimeSpan.FromMilliseconds(900), TimeSpan.FromMilliseconds(700) };

        /// <summary>
        /// ランク文字を出ししてからフェードインにかける時間
        /// </summary>
        readonly TimeSpan stringFadeInTime = TimeSpan.FromMilliseconds(80);

        /// <summary>
        /// ランク文字を出ししてから、スケール値が変わるのにかける時間
        /// </summary>
        readonly TimeSpan stringScalingDownTime = TimeSpan.FromMilliseconds(200);

        /// <summary>
        /// 待機している時間。この値を超えると終了
        /// </summary>
        readonly TimeSpan idleTime = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// 背景に表示するバナーの元の矩形
        /// </summary>
        readonly Rectangle backImageSourceRect = new Rectangle(0, 0, 512, 256);

        /// <summary>
        /// ランク文字の元画像の矩形
        /// </summary>
        /// <remarks>日本語</remarks>
        readonly Rectangle stringSourceRect = new Rectangle(0, 0, 128, 128);

        /// <summary>
        /// ランク文字の元画像の矩形
        /// </summary>
        /// <remarks>海外</remarks>
        readonly Rectangle stringSourceRect_en = new Rectangle(0, 0, 512, 128);

        /// <summary>
        /// 文字の原点
        /// </summary>
        /// <remarks>日本語</remarks>
        readonly Vector2 stringOrigin = new Vector2(128f / 2f, 128f / 2f);

        /// <summary>
        /// 文字の原点
        /// </summary>
        /// <remarks>海外</remarks>
        readonly Vector2 stringOrigin_en = new Vector2(512f / 2f, 128f / 2f);

        /// <summary>
        /// 背景バナーの開始位置
        /// </summary>
        readonly Vector2 backImageStartPosition = new Vector2(640, 0);

        /// <summary>
        /// ランク上がったときの文字の表示位置
        /// </summary>
        /// <remarks>日本語</remarks>
        readonly Vector2[] rankUpPosition =  { new Vector2(640 - 64, 480), new Vector2(640 + 64, 480) };

        /// <summary>
        /// ランク上がったときの文字の表示位置
        /// </summary>
        /// <remarks>海外</remarks>
        readonly Vector2[] rankUpPosition_en = { new Vector2(640, 480) };

        /// <summary>
        /// Master上がったときの文字の表示位置
        /// </summary>
        /// <remarks>日本語</remarks>
        readonly Vector2[] masterPosition =
		{
			new Vector2(447, 480),
			new Vector2(576, 480),
			new Vector2(704, 480),
			new Vector2(832, 480),
		};

        /// <summary>
        /// Master上がったときの文字の表示位置
        /// </summary>
        /// <remarks>海外</remarks>
        readonly Vector2[] masterPosition_en = { new Vector2(640, 480) };

        /// <summary>
        /// バナー揺らすときの最大高さ
        /// </summary>
        readonly float[] maxShakeHeight = { -15, -5 };

        /// <summary>
        /// バナー揺らすときの最大回転値
        /// </summary>
        readonly float[] maxShakeRotate = { -5, -3, };

        /// <summary>
        /// バナー揺らすときの最大幅
        /// </summary>
        readonly float[] maxShakeWidth = { 15, 5 };

        /// <summary>
        /// バナー揺らすときの高さのランダム値
        /// </summary>
        readonly float[] maxRandomHeight = { 15, 10 };

        /// <summary>
        /// バナーが停止する位置
        /// </summary>
        const float maxBackImageYPosition = 480f;

        /// <summary>
        /// バナーを揺らすときのsin値
        /// </summary>
        const float maxShakeSin = 720f;

        /// <summary>
        /// ランダムの高さを出す時のsin値
        /// </summary>
        const float randomHeightSin = 360f;

        /// <summary>
        /// 背景画像
        /// </summary>
        Texture2D backGroundTexture;

        /// <summary>
        /// 背景の描画位置
        /// </summary>
        Rectangle backGroundDrawRect;

        /// <summary>
        /// 背景の不透明度
        /// </summary>
        float backGroundAlpha;

        /// <summary>
        /// エフェクトとタイトル表示する文字列画像のスプライト
        /// </summary>
        SpriteStatus backImageSprite;

        /// <summary>
        /// ランクアップの画像のY座標
        /// </summary>
        float backImageYPosition;

        /// <summary>
        /// ランクアップの画像を揺らすときの高さ
        /// </summary>
        float shakeHeight;

        /// <summary>
        /// ランクアップの画像を揺らすときの回転値
        /// </summary>
        float shakeRotate;

        /// <summary>
        /// ランクアップの画像を揺らすときの幅
        /// </summary>
        float shakeWidth;

        /// <summary>
        /// ランダムの高さを求める
        /// </summary>
        float randomHeight;

        /// <summary>
        /// バナーの落下速度
        /// </summary>
        float fallVelocity;

        /// <summary>
        /// バナーが揺れている時のsin値
        /// </summary>
        float shakeSin;

        /// <summary>
        /// ランダムの高さを出すためのsin値
        /// </summary>
        float heightSin;

        /// <summary>
        /// バナーが揺れた回数
        /// </summary>
        int shakeCount;

        /// <summary>
        /// ランク文字の画像
        /// </summary>
        Texture2D stringImage;

        /// <summary>
        /// ランクアップ文字の表示する数
        /// </summary>
        int stringShowCount;

        /// <summary>
        /// 今表示しているランクアップ文字の数
        /// </summary>
        int nowShowCount;

        /// <summary>
        /// ランクアップ文字の表示する順番の不透明度
        /// </summary>
        float[] stringAlpha;

        /// <summary>
        /// ランクアップ文字の表示する順番のスケール値
        /// </summary>
        float[] stringScale;

        /// <summary>
        /// ランクアップ文字の表示する順番の表示する位置
        /// </summary>
        Vector2[] stringPosition;

        /// <summary>
        /// 待機の経過時間
        /// </summary>
        TimeSpan idleElapseTime;

        /// <summary>
        /// アニメーションが終了したかどうかを取得、設定する
        /// </summary>
        public bool IsFinish { get; private set; }

        /// <summary>
        /// アニメーションのシーン
        /// バナーをフェードインさせて、
        /// 落下して、揺らして、
        /// 文字がフェードして、
        /// 大きさを変化させて終了
        /// </summary>
        enum AnimationScene
        {
            /// <summary>
            /// Raises backGroundAlpha to 255, then hands over to FallBackImage.
            /// </summary>
            FadeInBackGround,
            /// <summary>
            /// The banner drops from y = 0 to 480 while fading in.
            /// </summary>
            FallBackImage,
            /// <summary>
            /// Two sine-driven wobbles, lasting 900 ms and then 700 ms.
            /// </summary>
            ShakeBackImage,
            /// <summary>
            /// Letters shrink into place one at a time.
            /// </summary>
            ShowString,
            /// <summary>
            /// Waits for idleTime, then sets IsFinish.
            /// </summary>
            Idle,
        }

        /// <summary>
        /// ランクアップ時の文字表示状態
        /// </summary>
        public enum RankUpType
        {
            /// <summary>
            /// Value 0 selects the first row of the banner and letter images.
            /// </summary>
            Up,     // ランクアップ
            /// <summary>
            /// Value 1 selects the second row, one source-rectangle height down.
            /// </summary>
            Master, // Masterにランクアップ
        }

        /// <summary>
        /// ランクアップの状態を取得、設定する
        /// </summary>
        RankUpType type;

        /// <summary>
        /// シーンの状態を取得、設定する
        /// </summary>
        AnimationScene scene;

        public RankUpSpriteAnimation()
            : base()
        {
        }
		
		/// <summary>
        /// コンテンツをロードする
        /// </summary>
        /// <param name="screenManager">画面管理</param>
        /// <param name="content">ロードするコンテンツ</param>
		public override void LoadContent(ScreenManager screenManager, ContentManager content)
		{
			// The backdrop, banner and letter images all come from the caller's content manager,
			// so their lifetime follows that manager.
			backGroundTexture = content.Load<Texture2D>("Game2DTexture\\BlackPixel");
			
			backImageSprite = new SpriteStatus();
			backImageSprite.Texture = content.Load<Texture2D>("Game2DTexture\\RankUpBackGround");
			
			stringImage = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\RankUpString", content));
			
			// 背景の描画位置設定
			backGroundDrawRect = new Rectangle(
				screenManager.Game.GraphicsDevice.Viewport.X, 
				screenManager.Game.GraphicsDevice.Viewport.Y, 
				screenManager.Game.GraphicsDevice.Viewport.Width,
				screenManager.Game.GraphicsDevice.Viewport.Height);
			
			base.LoadContent(screenManager, content);
		}
		
		/// <summary>
        /// リソースを破棄する
        /// </summary>
		public override void Dispose()
		{
			base.Dispose();
		}

        /// <summary>
        /// 初期化する
        /// </summary>
        public override void Initialize()
        {
            // The parameterless form always prepares the Up variant.
            Initialize(RankUpSpriteAnimation.RankUpType.Up);

            base.Initialize();
        }

        /// <summary>
        /// 引数に応じて初期化する
        /// </summary>
        /// <param name="type">表示する文字の状態</param>
        public void Initialize(RankUpSpriteAnimation.RankUpType type)
        {
            Vector2 imageOrigin = Vector2.Zero;
            // The origin is the center of one 512 x 256 banner cell, (256, 128).
            imageOrigin = new Vector2(backImageSourceRect.Width / 2f,
                backImageSourceRect.Height / 2f);
            // 読み込んだデータから設定する
            backImageSprite.Origin = imageOrigin;

            backImageSprite.Alpha = 0;
            backImageSprite.Rotate = 0;
            UpdateSpriteState();

            shakeCount = 0;
            shakeHeight = 0;
            shakeRotate = 0;
            shakeSin = 0;
            shakeWidth = 0;
            randomHeight = 0;
            heightSin = 0;

            // The fall restarts from the top edge with zero velocity.
            backImageYPosition = 0;
            fallVelocity = 0;

            scene = RankUpSpriteAnimation.AnimationScene.FadeInBackGround;

            idleElapseTime = TimeSpan.Zero;

            // Japanese shows one 128 x 128 cell per letter (2 for Up, 4 for Master); other
            // languages show a single 512 x 128 cell.
            if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
            {
                if (type == RankUpType.Up)
                {
                    stringShowCount = 2;
                }
                else if (type == RankUpType.Master)
                {
                    stringShowCount = 4;
                }

                stringPosition = new Vector2[stringShowCount];
                stringScale = new float[stringShowCount];
                stringAlpha = new float[stringShowCount];

                if (type == RankUpType.Up)
                {
                    // stringPosition now refers to the shared readonly array, whose length matches
                    // stringShowCount; Draw only reads it.
                    stringPosition = rankUpPosition;
                }
                else if (type == RankUpType.Master)
                {
                    // The Master layout places four letters at x = 447, 576, 704 and 832, about
                    // 128 pixels apart.
                    stringPosition = masterPosition;
                }
            }
            else
            {
                if (type == RankUpType.Up)
                {
                    stringShowCount = 1;
                }
                else if (type == RankUpType.Master)
                {
                    stringShowCount = 1;
                }

                stringPosition = new Vector2[stringShowCount];
                stringScale = new float[stringShowCount];
                stringAlpha = new float[stringShowCount];

                if (type == RankUpType.Up)
                {
                    // Both non-Japanese variants use one position on the center line, x = 640.
                    stringPosition = rankUpPosition_en;
                }
                else if (type == RankUpType.Master)
                {
                    stringPosition = masterPosition_en;
                }
            }

            for (int i = 0; i < stringShowCount; ++i)
            {
                // Each letter starts fully transparent at scale 5, the same value as maxScale.
                stringScale[i] = 5;
                stringAlpha[i] = 0;
            }

            nowShowCount = 0;

            // Cleared so nothing updates or draws until StartAnimation.
            isActive = false;
            IsFinish = false;

            // Stored for Draw, which uses it to pick the Up or Master row.
            this.type = type;

            base.Initialize();
        }

        /// <summary>
        /// アニメーションを開始する
        /// </summary>
        public void StartAnimation()
        {
            // Assumes Initialize has already run; this call resets nothing.
            isActive = true;
        }

        /// <summary>
        /// 描画に必要なスプライトの座標などを
        /// まとめて更新
        /// </summary>
        void UpdateSpriteState()
        {
            // とりあえずスプライトの各種数値を更新
            Vector2 position = backImageSprite.Position;
            // Example: with shakeWidth 15 the banner's x is 655; with backImageYPosition 480,
            // shakeHeight -15 and randomHeight 10, its y is 475.
            position.X = backImageStartPosition.X + shakeWidth;
            position.Y = backImageYPosition + shakeHeight + randomHeight;
            backImageSprite.Position = position;

            backImageSprite.Rotate = shakeRotate;

            backImageSprite.Update();
        }

        /// <summary>
        /// 背景をフェードインさせる
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        void FadeInBackGround(GameTime gameTime)
        {
            // Adds the per-frame step that CalculateAlphaValue gives for a 0 to 255 change over
            // 400 ms; the scene moves on only once the total reaches 255.
            backGroundAlpha += CalculateAlphaValue(0, 255, backGroundFadeInTime, gameTime);

            // Once the backdrop reaches full opacity it stays there; no later scene lowers
            // backGroundAlpha.
            if (backGroundAlpha >= 255)
            {
                backGroundAlpha = 255;
                scene = AnimationScene.FallBackImage;
            }
        }

        /// <summary>
        /// 背景を落とす
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        void FallBackImage(GameTime gameTime)
        {
            // Fades in over 200 ms but is clamped separately from the fall, so the fall alone
            // decides when the scene ends.
            backImageSprite.Alpha += CalculateAlphaValue(0, 255, backImageFadeTime, gameTime);
            if (backImageSprite.Alpha >= 255)
            {
                backImageSprite.Alpha = 255;
            }

            // Velocity grows by 0.98 per update, not per millisecond, so the fall speed depends on
            // the update rate. After n updates y = 0.98 * n(n+1)/2: 30 updates give about 455.7
            // and 31 give about 486.1. The 31st update therefore clamps y to 480 and starts the
            // shake, about half a second at 60 updates per second.
            fallVelocity += gravitationalAcceleration;
            backImageYPosition += fallVelocity;
            if (backImageYPosition >= maxBackImageYPosition)
            {
                backImageYPosition = maxBackImageYPosition;
                scene = AnimationScene.ShakeBackImage;
            }
        }

        /// <summary>
        /// 背景を揺らす
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        void ShakeBackImage(GameTime gameTime)
        {
            // shakeSin covers 720 degrees and heightSin 360 degrees over the current shakeTime
            // entry; in the 900 ms first shake, a 16.7 ms frame adds about 13.3 and 6.7 degrees.
            shakeSin += maxShakeSin / (float)shakeTime[shakeCount].TotalMilliseconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            heightSin += randomHeightSin / (float)shakeTime[shakeCount].TotalMilliseconds * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // The absolute sine keeps the height offset at or above the rest line. With -15 the
            // banner bobs up to 15 pixels, four times per 720 degrees, because the absolute sine
            // repeats every 180.
            shakeHeight = maxShakeHeight[shakeCount] * (float)Math.Abs(Math.Sin(MathHelper.ToRadians(shakeSin)));
            // Rotation and sideways offset share the plain sine, so the banner tilts and swings in
            // step through two full cycles, within ±5 and ±15 in the first shake.
            shakeRotate = maxShakeRotate[shakeCount] * (float)Math.Sin(MathHelper.ToRadians(shakeSin));
            shakeWidth = maxShakeWidth[shakeCount] * (float)Math.Sin(MathHelper.ToRadians(shakeSin));
            // Despite its name, this value is a deterministic sine over one full cycle. It first
            // lowers and then raises the banner, by up to 15 pixels in the first shake and 10 in
            // the second.
            randomHeight = maxRandomHeight[shakeCount] * (float)Math.Sin(MathHelper.ToRadians(heightSin));

            // The last step may overshoot 720, but every offset is zeroed in the same call, so the
            // banner ends each shake exactly at rest.
            if (shakeSin >= maxShakeSin)
            {
                shakeSin = 0;
                heightSin = 0;

                shakeHeight = 0f;
                randomHeight = 0f;
                shakeRotate = 0;
                shakeWidth = 0;

                ++shakeCount;

                // The scene changes as soon as shakeCount reaches 2, so shakeTime and the other
                // two-element arrays are never read at index 2.
                if (shakeCount >= 2)
                {
                    scene = AnimationScene.ShowString;
                }
            }
        }

        /// <summary>
        /// 文字列を表示する
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        void ShowString(GameTime gameTime)
        {
            // Only the letter at nowShowCount changes; earlier letters keep their final alpha and
            // scale, and later ones stay transparent at scale 5.
            stringAlpha[nowShowCount] += CalculateAlphaValue(0, 255, stringFadeInTime, gameTime);
            if (stringAlpha[nowShowCount] >= 255)
            {
                stringAlpha[nowShowCount] = 255;
            }

            // Uses the step CalculateScaleValue gives for 5 down to 1 over 200 ms. Alpha peaks at
            // 80 ms, but the letter advances only when the scale reaches minScale.
            stringScale[nowShowCount] += CalculateScaleValue(
                maxScale, 
                minScale, 
                stringScalingDownTime, 
                gameTime);
            if (stringScale[nowShowCount] <= minScale)
            {
                stringScale[nowShowCount] = minScale;

                // One rank-up sound plays per letter: four in a row for the Japanese Master
                // banner, and one for each non-Japanese banner.
                GameSound.PlaySe(GameSound.Se.RankUp);

                ++nowShowCount;
                // Switching to Idle in this same call keeps the next update from indexing past the
                // last letter.
                if (nowShowCount == stringShowCount)
                {
                    scene = AnimationScene.Idle;
                    GameSound.PlaySe(GameSound.Se.WinCheer);
                }
            }
        }

        /// <summary>
        /// アニメーションしない
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        void IdleScene(GameTime gameTime)
        {
            idleElapseTime += gameTime.ElapsedGameTime;

            if (idleElapseTime >= idleTime)
            {
                // Only raises the flag: isActive stays true, so Draw keeps showing the last frame
                // until the owner reacts or Initialize runs again.
                IsFinish = true;
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (isActive)
            {
                // Exactly one scene runs per update, so a scene change takes effect on the next
                // frame.
                switch (scene)
                {
                    case AnimationScene.FadeInBackGround:
                        FadeInBackGround(gameTime);
                        break;

                    case AnimationScene.FallBackImage:
                        FallBackImage(gameTime);
                        break;

                    case AnimationScene.ShakeBackImage:
                        ShakeBackImage(gameTime);
                        break;

                    case AnimationScene.ShowString:
                        ShowString(gameTime);
                        break;

                    case AnimationScene.Idle:
                        IdleScene(gameTime);
                        break;
                }

                // アニメーション状態からスプライトの状態を設定
                UpdateSpriteState();
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        /// <param name="screenManager">画面管理</param>
        public override void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            // Nothing is drawn until StartAnimation.
            if (isActive)
            {
                SpriteBatch spriteBatch = screenManager.SpriteBatch;
                spriteBatch.Begin();

                // Under the default Begin, draw order sets the stacking: backdrop, then banner,
                // then letters on top.
                DrawBackGround(spriteBatch);
                DrawBackImage(spriteBatch);
                DrawRankUpString(spriteBatch);

                spriteBatch.End();

                SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
            }

            base.Draw(gameTime, screenManager);
        }

        /// <summary>
        /// 背景の描画
        /// </summary>
        /// <param name="spriteBatch">描画</param>
        void DrawBackGround(SpriteBatch spriteBatch)
        {
            Color color = Color.White;
            // The byte cast truncates, so an alpha of 127.9 draws as 127; the backdrop texture is
            // stretched over the whole viewport.
            color.A = (byte)backGroundAlpha;
            spriteBatch.Draw(backGroundTexture, backGroundDrawRect, color);
        }

        /// <summary>
        /// バナーの描画
        /// </summary>
        /// <param name="spriteBatch">描画</param>
        void DrawBackImage(SpriteBatch spriteBatch)
        {
            Rectangle tempRect = backImageSourceRect;
            // Up (0) reads y = 0 and Master (1) reads y = 256 of the banner image.
            tempRect.Y = backImageSourceRect.Height * (int)type; // ランク・マスターの切り替え
            backImageSprite.Draw(spriteBatch, tempRect);
        }

        /// <summary>
        /// 文字列の描画
        /// </summary>
        /// <param name="spriteBatch">描画</param>
        public void DrawRankUpString(SpriteBatch spriteBatch)
        {
            Rectangle tempRect = stringSourceRect_en;
            Vector2 usedOrigin = stringOrigin_en;
            // Defaults to the 512 x 128 cell and its centered origin, switching to the 128 x 128
            // layout only for Japanese.
            if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
            {
                tempRect = stringSourceRect;
                usedOrigin = stringOrigin;
            }
            tempRect.Y = tempRect.Height * (int)type; // ランク・マスターの切り替え

            for (int i = 0; i < stringShowCount; i++)
            {
                // Letter i reads column i of its row; for the Japanese Master banner, the third
                // letter uses x = 256, y = 128.
                tempRect.X = tempRect.Width * i;   // ランク・マスター文字の種類の切り替え

                Color tempColor = Color.White;
                // Letters not reached yet still have alpha 0 and are drawn invisibly.
                tempColor.A = (byte)stringAlpha[i];
                spriteBatch.Draw(stringImage,
                    stringPosition[i],
                    tempRect,
                    tempColor,
                    0f,
                    usedOrigin,
                    stringScale[i],
                    SpriteEffects.None,
                    1f);
            }
        }
    }
}
