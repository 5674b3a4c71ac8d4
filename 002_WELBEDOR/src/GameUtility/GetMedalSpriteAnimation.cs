/*
 * Reveals each cleared medal in turn. The medal fades in while sliding down to a fixed height,
 * then its bonus-point figure rises above it, fades in and fades out before the next medal starts.
 * The constructor copies the clear flags and per-medal points, Initialize builds per-medal arrays
 * from the flags, and StartAnimation sets the base class's isActive flag, without which Update and
 * Draw do nothing. Update steps a state machine over AnimationScene, with activeMedalCount naming
 * the medal in progress. IsFinish becomes true once every medal has been shown or at once when
 * none were cleared.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using WELBEDOR.GameManager;
namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// 獲得バッジのスプライトアニメーションクラス
    /// </summary>
    public class GetMedalSpriteAnimation : SpriteAnimation
    {
        /// <summary>アニメーションのシーン</summary>
        private enum AnimationScene
        { 
            /// <summary>
            /// For each medal the scenes run in the order listed, and after FadeOutBonusPoint the
            /// next medal starts again at FadeInMedal. Idle is entered only at the end, and Update
            /// has no case for it, so nothing moves there.
            /// </summary>
            FadeInMedal,
            FadeInBonusPoint,
            FadeOutBonusPoint,
            Idle,
        };
        /// <summary>1行で表示できるバッジアイコンの最大数</summary>
        private const int maxMedalSourceRow = 4;
        /// <summary>バッジの初期開始可能横幅</summary>
        private const float positionDefaultWidth = 80f;
        /// <summary>バッジを表示する毎の横幅の狭まる長さ</summary>
        private const float positionMoveWidth = 2f;
        /// <summary>バッジの移動高さ</summary>
        private const float moveY = 450f;
        /// <summary>数字表示位置</summary>
        private const float numberDrawX = 32f;
        /// <summary>数字の長さ</summary>
        private const float numberWidth = 26f;
        /// <summary>数字の移動高さ</summary>
        private const float pointMoveY = -0.5f;
        /// <summary>表示する数字の最大数</summary>
        private const int maxDigit = 3 ;
        /// <summary>バッジのフェードイン時間</summary>
        private readonly TimeSpan medalFadeInTime = TimeSpan.FromMilliseconds( 50d );
        /// <summary>バッジの移動時間</summary>
        private readonly TimeSpan medalMoveTime = TimeSpan.FromMilliseconds( 200d );
        /// <summary>コンテンツから取得するバッジイメージの矩形</summary>
        private readonly Rectangle medalSourceRect = new Rectangle(0, 0, 128, 128);
        /// <summary>バッジのイメージの原点</summary>
        private readonly Vector2 medalOrigin = new Vector2(64f, 64f);
        /// <summary>獲得したバッジの初期表示位置</summary>
        private readonly Vector2 medaldefaultStartPosition = new Vector2(300f,350f);
        /// <summary>コンテンツから取得する数字イメージの矩形</summary>
        private readonly Rectangle pointNumberSourceRect = new Rectangle(0, 0, 32, 32);
        /// <summary>ボーナスポイントのフェードイン時間</summary>
        private readonly TimeSpan pointFadeInTime = TimeSpan.FromMilliseconds( 50d );
        /// <summary>ボーナスポイントの移動時間</summary>
        private readonly TimeSpan pointMoveTime = TimeSpan.FromMilliseconds(300d);
        /// <summary>ボーナスポイントのフェードアウト時間</summary>
        private readonly TimeSpan pointFadeOutTime = TimeSpan.FromMilliseconds(200d);

        /// <summary>バッジアニメーション終了かどうか</summary>
        public bool IsFinish { get; private set; } 
        /// <summary>現在のアニメーションシーン</summary>
        private AnimationScene scene;
        /// <summary>クリアしたバッジの配列</summary>
        private bool[] isClearMedalType;
        /// <summary>バッジイメージ</summary>
        private Texture2D medalTexture;
        /// <summary>表示するバッジの数</summary>
        private int drawMedalCount;
        /// <summary>表示するバッジ番号の配列</summary>
        private int[] medalType;
        /// <summary>バッジの初期表示位置</summary>
        private Vector2 medalStartPosition;
        /// <summary>バッジの表示可能横幅</summary>
        private float positionWidth;
        /// <summary>表示するバッジの座標の配列</summary>
        private Vector2[] medalPosition;
        /// <summary>表示するバッジのα値の配列</summary>
        private float[] medalAlpha;
        /// <summary>バッジの取得ＳＥ再生フラグ</summary>
        private bool isPlayGetMedalSe;
        /// <summary>表示中のアイテムアニメーション</summary>
        private int activeMedalCount;
        /// <summary>「BONUS POINT!!」テクスチャ</summary>
        private Texture2D pointStringTexture;
        /// <summary>ボーナスポイント数字テクスチャ</summary>
        private Texture2D pointNumberTexture;
        /// <summary>ボーナスポイント表示座標</summary>
        private Vector2 pointPosition;
        /// <summary>ボーナスポイントの移動高さ</summary>
        private float pointPositionY;
        /// <summary>ボーナスポイントのα値</summary>
        private float pointAlpha;
        /// <summary>ボーナスポイント表示経過時間</summary>
        private TimeSpan pointMoveElapseTime;
        /// <summary>各バッジポイントの配列</summary>
        private int[] medalBonusPoint;
        /// <summary>表示するボーナスポイントの数字の配列</summary>
        private int[] drawBonusPoint;
        /// <summary>表示する数字上限値</summary>
        private int drawDigit;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="isClearMedalType">クリアしたバッジの配列</param>
        /// <param name="medalBonusPoint">各バッジポイントの配列</param>
        public GetMedalSpriteAnimation(bool[] isClearMedalType, int[] medalBonusPoint)
        {
            // Both arrays are copied element by element, so Initialize can clear flags in this
            // copy without touching the caller's array. A null argument throws
            // NullReferenceException on Length.
            this.isClearMedalType = new bool[isClearMedalType.Length];
            for (int i = 0; i < isClearMedalType.Length; ++i)
            {
                this.isClearMedalType[i] = isClearMedalType[i];
            }
            this.medalBonusPoint = new int[medalBonusPoint.Length];
            for (int i = 0; i < medalBonusPoint.Length; ++i)
            {
                this.medalBonusPoint[i] = medalBonusPoint[i];
            }
        }
        
        /// <summary>
        /// コンテンツの読み込み
        /// </summary>
        /// <param name="screenManager">スクリーンマネージャ</param>
        /// <param name="content">コンテンツマネージャ</param>
        public override void LoadContent(ScreenManager screenManager, ContentManager content)
        {
            // All three textures are loaded only here and Draw uses them, so LoadContent must run
            // before the first Draw.
            medalTexture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\MedalIcon", content));
            pointNumberTexture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\GetMedalNumber", content));
            pointStringTexture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\GetMedalString", content));
            base.LoadContent(screenManager, content);
        }

        /// <summary>
        /// 解放処理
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
            // The parameterless overload starts medals at (300, 350), 100 pixels above the 450
            // stop height used by FadeInMedal.
            Initialize(medaldefaultStartPosition);
            base.Initialize();
        }
        
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="medalStartPosition">バッジの初期座標</param>
        public void Initialize(Vector2 medalStartPosition)
        {
            // drawMedalCount is added to from its current value, and the placement loop below
            // clears every flag it reads, so this method expects a freshly constructed instance.
            this.medalStartPosition = medalStartPosition;

            //クリアしたバッジ数を調べる
            for (int i = 0; i < isClearMedalType.Length; i++)
            {
                if (isClearMedalType[i])
                {
                    drawMedalCount++;
                }
            }
            //初回の表示時の横幅の狭まる長さを、バッジ数から取得する
            positionWidth = positionDefaultWidth - drawMedalCount * positionMoveWidth;
            //バッジの数で配列を初期化
            medalPosition = new Vector2[drawMedalCount];
            medalAlpha = new float[drawMedalCount];
            medalType = new int[drawMedalCount];
            //クリア済みなら表示用として、バッジ番号を配列に登録
            for (int i = 0; i < drawMedalCount; i++)
            {
                // Each pass takes the lowest-numbered flag still set and clears it, so medalType
                // lists cleared medal numbers in ascending order. For example, flags {false, true,
                // false, true} give medalType {1, 3}.
                for (int j = 0; j < isClearMedalType.Length; j++)
                {
                    if (isClearMedalType[j])
                    {
                        medalType[i] = j;
                        isClearMedalType[j] = false;
                        break;
                    }
                }
                medalPosition[i] = medalStartPosition;
                // Spacing is positionWidth, which shrinks by 2 for each medal. With 3 medals it is
                // 80 - 3*2 = 74, giving X offsets 0, 74 and 148 from the start position.
                medalPosition[i].X += i * positionWidth;
                // Alpha 0 hides medals not yet reached, because Draw draws every slot from the
                // first frame.
                medalAlpha[i] = 0;
            }
            //ボーナスポイント表示の初期化処理
            InitBonusPoint(); 
            // Resetting the scene, the sound flag and the active index here puts the state machine
            // back at the first medal.
            scene = AnimationScene.FadeInMedal;
            isPlayGetMedalSe = false;
            activeMedalCount = 0;
            base.Initialize();
        }
        
        /// <summary>
        /// ボーナスポイント表示の初期化
        /// Updateで初期化するとたまに表示が乱れてしまったので、メソッド化しました
        /// </summary>
        private void InitBonusPoint()
        {
            // A fresh digit array means no digit from the previous medal's figure survives when
            // fewer digits are written.
            drawBonusPoint = new int[maxDigit];
            drawDigit = 0;
            pointPosition = Vector2.Zero;
            pointPositionY = 0f;
            pointAlpha = 0;
            pointMoveElapseTime = TimeSpan.Zero;
        }
        
        /// <summary>
        /// アニメーション開始
        /// </summary>
        public void StartAnimation()
        {
            // Update and Draw both check isActive, so the animation stays frozen and invisible
            // until this is called.
            isActive = true;
        }

        /// <summary>
        /// ボーナスポイントの数字を配列に登録する
        /// </summary>
        /// <param name="number">表示するボーナスポイントの数値</param>
        /// <param name="drawNumber">表示するボーナスポイントの数字の配列</param>
        private void SetDrawNumber(int number, ref int[] drawNumber)
        {
            //表示ケタ数の初期化
            drawDigit = 0;
            //表示したい数の一番上の桁から順に配列に登録する
            int digit = 10;
            // digit and temp bracket one decimal place per pass: number % digit / temp isolates
            // it, starting at the ones place, so drawNumber holds digits lowest first. For 125 the
            // passes give 5, then 2, then 1, with drawDigit 3. For 7 or 0 the loop stops after one
            // digit.
            int temp = 1;
            for (int i = 0; i < maxDigit; i++)
            {
                //int値は型の特徴上、必ず小数点以下は切り捨てされる
                int slncresult = number;
                slncresult %= digit;
                slncresult /= temp;

                drawNumber[i] = slncresult;
                drawDigit ++;
                // The loop stops once no higher digit remains. Because maxDigit is 3, values from
                // 1000 up keep only their lowest three digits, so 1234 yields 4, 3, 2.
                if (number / digit == 0)
                {
                    break;
                }
                digit *= 10;
                temp *= 10;
            }
        }
        
        /// <summary>
        /// バッジをフェードインさせる
        /// </summary>
        /// <param name="gameTime">ゲームの進行状況</param>
        private void FadeInMedal(GameTime gameTime)
        {
            //バッジが無い時は、アニメーション終了
            if (drawMedalCount == 0)
            {
                // With no cleared medals the sequence ends on the first active update, without
                // playing any sound.
                IsFinish = true;
                scene = AnimationScene.Idle;
                return;
            }
            // バッジ取得ＳＥを再生
            if (!isPlayGetMedalSe)
            {
                // The flag limits the get-medal sound to once per medal rather than once per
                // frame. It is cleared again when the medal lands.
                GameSound.PlaySe(GameSound.Se.GetMedal);
                isPlayGetMedalSe = true;
            }

            //α値を加算
            medalAlpha[activeMedalCount] += CalculateAlphaValue(0, 255, medalFadeInTime, gameTime);
            // CalculateAlphaValue supplies this frame's increment toward 255 over the 50 ms
            // fade-in. The cap keeps the value in range for the byte cast in DrawMedal.
            if (medalAlpha[activeMedalCount] >= 255)
            {
                medalAlpha[activeMedalCount] = 255;
            }
            //バッジを移動させる
            medalPosition[activeMedalCount].Y += (moveY - medalStartPosition.Y) / (float)medalMoveTime.TotalMilliseconds * gameTime.ElapsedGameTime.Milliseconds;
            //バッジが所定の高さまできたら、ボーナスポイント表示の処理へ変更
            if (medalPosition[activeMedalCount].Y >= moveY)
            {
                // The speed is the drop distance over 200 ms, applied per elapsed millisecond:
                // from Y 350 to 450 that is 0.5 px/ms, about 8 px in a 16 ms frame. Any overshoot
                // is snapped back to 450, and a start Y already at or past 450 lands on the first
                // frame.
                medalPosition[activeMedalCount].Y = moveY;
                //ボーナスポイントの初期化処理
                InitBonusPoint();
                // Points are looked up by the medal's type number, not its display index, so
                // medalBonusPoint needs an entry at every cleared type number.
                SetDrawNumber(medalBonusPoint[medalType[activeMedalCount]], ref drawBonusPoint);
                isPlayGetMedalSe = false;
                GameSound.PlaySe(GameSound.Se.GetBonusPoint);
                // The bonus-point sound plays once here, on the frame the medal lands.
                scene = AnimationScene.FadeInBonusPoint;
            }
        }
        
        /// <summary>
        /// ボーナスポイントをフェードインさせる
        /// </summary>
        /// <param name="gameTime">ゲームの進行状況</param>
        private void FadeInBonusPoint(GameTime gameTime)
        {
            //α値を加算
            pointAlpha += CalculateAlphaValue(0, 255, pointFadeInTime, gameTime);
            if (pointAlpha >= 255)
            {
                pointAlpha = 255;
            }
            // Elapsed time ends the rise after 300 ms, but the -0.5 px step below is applied once
            // per frame, so the distance risen depends on the frame count.
            pointMoveElapseTime += gameTime.ElapsedGameTime;
            //座標を移動
            pointPositionY += pointMoveY;
            // The figure is re-anchored to the landed medal every frame and lifted by the
            // accumulated pointPositionY.
            pointPosition = medalPosition[activeMedalCount];
            pointPosition.Y += pointPositionY;
            //所定の時間を経過していたら、ボーナスポイント非表示の処理へ変更
            if (pointMoveElapseTime >= pointMoveTime)
            {
                scene = AnimationScene.FadeOutBonusPoint;
            }
        }
        
        /// <summary>
        /// ボーナスポイントをフェードアウトさせる
        /// </summary>
        /// <param name="gameTime">ゲームの進行状況</param>
        private void FadeOutBonusPoint(GameTime gameTime)
        {
            //α値を減算
            pointAlpha += CalculateAlphaValue(255, 0, pointFadeOutTime, gameTime);
            //座標を移動
            pointPositionY += pointMoveY;
            // The rise continues through the fade-out from where the fade-in left it.
            pointPosition = medalPosition[activeMedalCount];
            pointPosition.Y += pointPositionY;
            //透過が０になったら、次へ移行
            if (pointAlpha <= 0)
            {
                // Clamping to 0 keeps the byte cast in DrawBonusPoint from wrapping once the fade
                // overshoots.
                pointAlpha = 0;
                //次のバッジ表示へ移行である為、アクティブになっているバッジを加算
                activeMedalCount++;
                //全てのバッジが表示し終えていたら、アニメーション終了
                if (activeMedalCount == drawMedalCount)
                {
                    // After the last medal the machine parks in Idle. The medals stay drawn at
                    // full alpha while isActive remains set.
                    IsFinish = true;
                    scene = AnimationScene.Idle;
                    return;
                }
                //未終了時は、バッジのフェードイン処理に変更
                scene = AnimationScene.FadeInMedal;
            }
        }
        
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="gameTime">ゲームの進行状況</param>
        public override void Update(GameTime gameTime)
        {
            //アニメーション中で無ければ、処理しない
            if (isActive)
            {
                // Idle has no case, so once finished, updates only reach the base class.
                switch (scene)
                {
                    case AnimationScene.FadeInMedal:
                        FadeInMedal( gameTime );
                        break;
                    case AnimationScene.FadeInBonusPoint:
                        FadeInBonusPoint( gameTime );
                        break;
                    case AnimationScene.FadeOutBonusPoint:
                        FadeOutBonusPoint( gameTime ); 
                        break;
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// 描画処理
        /// </summary>
        /// <param name="gameTime">ゲームの進行状況</param>
        /// <param name="screenManager">スクリーンマネージャ</param>
        public override void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            if (isActive)
            {
                SpriteBatch spriteBatch = screenManager.SpriteBatch;
                //アニメーション中なら、バッジと「BONUS POINT!!」を表示
                spriteBatch.Begin();
                // Every slot is drawn each frame. Medals not yet reached are invisible only
                // because their alpha is still 0.
                for (int i = 0; i < drawMedalCount; i++)
                {
                    DrawMedal(i, spriteBatch);
                }
                // The bonus figure is drawn in every scene, including before the first medal lands
                // and in Idle, with its current alpha, which is 0 at those times.
                DrawBonusPoint(spriteBatch);
                spriteBatch.End();

                SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
            }
            base.Draw(gameTime, screenManager);
        }
        
        /// <summary>
        /// バッジの表示処理
        /// </summary>
        /// <param name="number">表示するバッジ</param>
        /// <param name="spriteBatch">スプライトバッチ</param>
        private void DrawMedal(int number, SpriteBatch spriteBatch)
        {
            Color allColor = Color.White;
            allColor.A = (byte)medalAlpha[number];
            Rectangle sourceRect = medalSourceRect;
            // The sheet holds 4 medals per column: the column is type / 4 and the row is type % 4.
            // Type 5 reads the tile at (128, 128), and type 6 the tile at (128, 256).
            sourceRect.X = medalSourceRect.Width * (medalType[number] / maxMedalSourceRow);
            sourceRect.Y = medalSourceRect.Height * (medalType[number] % maxMedalSourceRow);
            // The origin (64, 64) centres the 128-pixel tile on medalPosition.
            spriteBatch.Draw(medalTexture, medalPosition[number], sourceRect, allColor, 0f, medalOrigin, 1f, SpriteEffects.None, 1f);
        }

        /// <summary>
        /// ボーナスポイントの表示処理
        /// </summary>
        /// <param name="spriteBatch">スプライトバッチ</param>
        private void DrawBonusPoint(SpriteBatch spriteBatch)
        {
            //アニメーションのα値を各イメージのα値にセットして、反映させている
            Color allColor = Color.White;
            allColor.A = (byte)pointAlpha;

            // The bonus label is drawn with its top-left corner at pointPosition, while the digits
            // extend to its left.
            spriteBatch.Draw(pointStringTexture, pointPosition, allColor);
            for (int i = 0; i < drawDigit; i++)
            {
                Vector2 drawPosition = pointPosition;
                // Digits step leftward: i = 0 at X-32, i = 1 at X-58, i = 2 at X-84. Because the
                // lowest digit is stored first, it ends up rightmost, so 125 reads 1 2 5 left to
                // right.
                drawPosition.X -= numberDrawX + numberWidth * i;
                Rectangle sourceRect = pointNumberSourceRect;
                // Each digit's glyph is the 32-pixel-wide cell at X = 32 * digit in the number
                // strip.
                sourceRect.X = pointNumberSourceRect.Width * drawBonusPoint[i];
                spriteBatch.Draw( pointNumberTexture, drawPosition, sourceRect, allColor );
            }
        }        
    }
}
