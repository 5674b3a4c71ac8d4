/*
 * Runs a counting animation. Numbered 128×128 cells pop in one after another at a fixed screen
 * point, and each cell after the first is marked by a circle billboard in 3D space. The last
 * number then either swells away or drops and spins away. Calls go LoadContent, Reset,
 * AddCountNumber per counted item (at most eight), StartAnimation, then Update and Draw each
 * frame. Scenes run ShowCount, Idle, Standby; the owner polls IsStandby and calls EndAnimation to
 * enter Remove, which clears isActive once the number has faded.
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
using GameManager = WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
    public class UpCountSprite : SpriteAnimation
    {
        /// <summary>
        /// 画像のアニメーション状態
        /// </summary>
        private enum AnimationScene : int
        {
            /// <summary>
            /// Initialize sets ShowCount as the starting scene. Standby has no case in Update, so
            /// the animation holds there, drawn but unchanged, until EndAnimation switches to
            /// Remove.
            /// </summary>
            ShowCount = 0,
            Idle,
            Standby,
            Remove,
        }

        private AnimationScene animationScene;

        /// <summary>
        /// 画像出現演出時間
        /// </summary>
        private readonly TimeSpan fadeInTime = TimeSpan.FromMilliseconds(80);

        /// <summary>
        /// 拡大/縮小演出時間
        /// </summary>
        private readonly TimeSpan changeScaleTime = TimeSpan.FromMilliseconds(200);

        /// <summary>
        /// 演出待機時間
        /// </summary>
        private readonly TimeSpan idleTime = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// 画像削除演出時間
        /// </summary>
        private readonly TimeSpan removeTime = TimeSpan.FromMilliseconds(300);

        //描画開始時の拡大率,終了時の拡大率
        private const float startScale = 2.0f;
        /// <summary>
        /// The number shrinks from 2× to 1× while it appears and, on success, grows back from 1× to
        /// 2× as it fades out.
        /// </summary>
        private const float endScale = 1.0f;

        //描画開始時の回転角度（度数法）、終了時の回転角度
        private const float startRotate = 0.0f;
        /// <summary>
        /// In degrees: a failed removal spins the number half a turn while it drops from (640, 300)
        /// to (640, 400).
        /// </summary>
        private const float endRotate = 180.0f;

        /// <summary>
        /// 数字画像
        /// </summary>
        private SpriteStatus numberImage;

        /// <summary>
        /// カウント数字画像の元画像の矩形
        /// </summary>
        private readonly Rectangle numberSourceRect = new Rectangle(0, 0, 128, 128);

        /// <summary>
        /// 元画像の原点(カウント数字画像の中心)
        /// </summary>
        private readonly Vector2 numberOrigin = new Vector2(64, 64);

        /// <summary>
        /// 数字画像の表示座標
        /// </summary>
        private readonly Vector2 numberPosition = new Vector2(640,300);

        /// <summary>
        /// 減算演出時に移動する先の座標
        /// </summary>
        private readonly Vector2 movedPosition = new Vector2(640, 400);

        /// <summary>
        /// Becomes true once the last number has rested for 500 ms; the owner can then call
        /// EndAnimation.
        /// </summary>
        public bool IsStandby
        {
            get
            {
                return animationScene == AnimationScene.Standby;
            }
        }

        /// <summary>
        /// 総カウント数
        /// </summary>
        private int totalCountNumber;

        /// <summary>
        /// 画像表示数
        /// </summary>
        private int drawNumber;
       
        /// <summary>
        /// 演出待機時経過時間加算用変数
        /// </summary>
        private TimeSpan idleElapseTime;

        /// <summary>
        /// 減算演出の成功判定
        /// </summary>
        private bool isSuccess;

        /// <summary>
        /// サークル演出で使用する座標
        /// </summary>
        private readonly Vector3 circlePosition = new Vector3 (0, 0, 10);

        /// <summary>
        /// ビュー行列
        /// </summary>
        private Matrix view;

        /// <summary>
        /// 射影行列
        /// </summary>
        private Matrix projection;

        /// <summary>
        /// サークルテキスチャ
        /// </summary>
        private Texture2D circleTexture;

        /// <summary>
        /// 文字下の演出
        /// </summary>
        private Billboard.Data[]circleBillboard;
        private const int MaxVertex = 4;

        //サークル演出開始
        private bool isShowCircle;

        /// <summary>
        /// Circle timings: fade in over 50 ms and grow over 100 ms, then shrink and fade over 100
        /// ms during removal.
        /// </summary>
        private readonly TimeSpan circleFadeInTime = TimeSpan.FromMilliseconds(50);
        private readonly TimeSpan circleScalingDownTime = TimeSpan.FromMilliseconds(100);
        private readonly TimeSpan circleRemoveTime = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// Circle alpha runs from 0 to 1, unlike the sprite's 0 to 255, and circle scale runs from
        /// 0 to 2.
        /// </summary>
        private const float billboardMaxAlpha = 1.0f;
        private const float billboardMinAlpha = 0.0f;
        private const float billboardMaxScale = 2.0f;
        private const float billboardMinScale = 0.0f;

        private Billboard billboard;
        private const int billboardMaxIndex = 8;

        /// <summary>
        /// view and projection must be valid before LoadContent, which builds the Billboard from
        /// them; after that, each Update replaces them.
        /// </summary>
        public UpCountSprite( Matrix view, Matrix projection )
        {
            this.view = view;
            this.projection = projection;
        }

        public override void LoadContent(GameManager.ScreenManager screenManager, ContentManager content)
        {
            //画像の読み込み
            numberImage = new SpriteStatus();
            numberImage.Texture = content.Load<Texture2D>("Game2DTexture\\DecisionNumberImage");

            circleTexture = content.Load<Texture2D>("Game2DTexture\\UpCount_Circle");

            // The Billboard gets its own BasicEffect, textured with the circle image and shared by
            // all circles in Draw.
            billboard = new Billboard(view, projection);
            billboard.LoadContent(screenManager);
            billboard.Effect = new BasicEffect(screenManager.GraphicsDevice, null);
            billboard.Effect.TextureEnabled = true;
            billboard.Effect.Texture = circleTexture;

            // The eight slots set the limit on circles, and so on AddCountNumber calls between
            // resets.
            circleBillboard = new Billboard.Data[8];
            for (int i = 0; i < 8; ++i)
            {
                circleBillboard[i] = new Billboard.Data();
            }

            base.LoadContent(screenManager, content);
        }

        /// <summary>
        /// Only the billboard is released here; the textures were loaded through the
        /// ContentManager.
        /// </summary>
        public override void Dispose()
        {
            if( billboard != null )
            {
                billboard.Dispose();
                billboard = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// StartAnimation calls this at every start, so a replay begins from cell 0. Circles and
        /// totalCountNumber are left for Reset to clear.
        /// </summary>
        public override void Initialize()
        {
            //数字画像の初期化
            InitNumberImage();
            
            //画像表示数を0にする
            drawNumber = 0;

            //減算演出成功判定を初期化
            isSuccess = false;

            //アニメーションを終了する(画像が表示されないようにする)
            isActive = false;

            // Cleared here; StartAnimation sets it again after this method returns.
            isShowCircle = false;

            //画像の出現演出で初期化する
            idleElapseTime = TimeSpan.Zero;
            animationScene = AnimationScene.ShowCount;

            base.Initialize();
        }

        /// <summary>
        /// Puts the number at its start pose: centred on (640, 300) by the (64, 64) origin, 2×
        /// size, unrotated and transparent. It also pushes alpha 0 into the tint so a new cell does
        /// not flash at the previous cell's alpha.
        /// </summary>
        private void InitNumberImage()
        {
            numberImage.Origin = numberOrigin;
            numberImage.Position = numberPosition;
            numberImage.Scale = startScale;
            numberImage.Rotate = startRotate;
            numberImage.Alpha = 0;
            numberImage.Update();
        }

        /// <summary>
        /// Must run after LoadContent and before a round's AddCountNumber calls. It hides all eight
        /// circles, shrinks them to 0, resets their texture corners and empties the count.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < 8; ++i)
            {
                circleBillboard[i].isShow = false;
                circleBillboard[i].alpha = billboardMinAlpha;
                circleBillboard[i].scaleX = billboardMinScale;
                circleBillboard[i].scaleY = billboardMinScale;
                // Maps the quad's corners to the texture's corners; vertex 3 lies opposite vertex
                // 0.
                circleBillboard[i].vertex[0].TextureCoordinate = new Vector2(0f, 0f);
                circleBillboard[i].vertex[1].TextureCoordinate = new Vector2(1f, 0f);
                circleBillboard[i].vertex[2].TextureCoordinate = new Vector2(0f, 1f);
                circleBillboard[i].vertex[3].TextureCoordinate = new Vector2(1f, 1f);
                circleBillboard[i].UpdateVertex();
            }
            totalCountNumber = 0;
        }

        /// <summary>
        /// Two triangles, 0-1-2 and 2-1-3, cover the four-corner quad.
        /// </summary>
        private static int[] indices = new int[] { 0, 1, 2, 2, 1, 3 };

        /// <summary>
        /// Each call fills the next circle slot at the given point plus 10 on Z and raises the
        /// count by one. Three calls give totalCountNumber 3 and use circles 0–2.
        /// </summary>
        public void AddCountNumber(Vector3 position)
        {
            circleBillboard[totalCountNumber].isShow = true;
            circleBillboard[totalCountNumber].world = Matrix.CreateTranslation(position + circlePosition);

            totalCountNumber++;
        }

        /// <summary>
        /// Ignored while the animation is already active. Initialize must run first because it
        /// clears isActive and isShowCircle; the flag is stored afterwards so that reset does not
        /// undo it.
        /// </summary>
        public void StartAnimation(bool isShowCircle)
        {
            if (!isActive)
            {
                Initialize();
                isActive = true;
                this.isShowCircle = isShowCircle;
            }
        }

        /// <summary>
        /// Switches to Remove from whatever scene is current. isSuccess chooses the exit: on
        /// success the number swells and fades, otherwise it drops, spins and fades.
        /// </summary>
        public void EndAnimation(bool isSuccess)
        {
            this.isSuccess = isSuccess;
            animationScene = AnimationScene.Remove;
        }

        /// <summary>
        /// Keeps the latest matrices so Draw uses the same view and projection the billboard was
        /// updated with.
        /// </summary>
        private void UpdateMatrix( Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        /// <summary>
        /// 数字画像(加算演出時)の更新
        /// </summary>
        /// <param name="gameTime">ゲームの経過時間</param>
        private void ShowCount(GameTime gameTime)
        {
            //アルファ値をイージングしながら加算させる
            //最大値を超えたら最大値で固定
            numberImage.Alpha += CalculateAlphaValue(0, SpriteStatus.MaxAlpha, fadeInTime, gameTime);
            // Clamped at 255 so the byte cast in SpriteStatus.Update stays in range.
            if (numberImage.Alpha >= SpriteStatus.MaxAlpha)
            {
                numberImage.Alpha = SpriteStatus.MaxAlpha;
            }

            //数字の拡大率をイージングしながら縮小させる
            numberImage.Scale += CalculateScaleValue(startScale, endScale, changeScaleTime, gameTime);

            //表示中の数字に対応するサークルをフェードイン・拡大させる
            if (drawNumber >= 1)
            {
                // Cell drawNumber is paired with circle drawNumber − 1, and cell 0, shown first,
                // has no circle. Because of this alpha guard, the count sound plays once, on the
                // frame the circle becomes fully opaque.
                if (circleBillboard[drawNumber - 1].alpha < billboardMaxAlpha)
                {
                    circleBillboard[drawNumber - 1].alpha += CalculateAlphaValue(billboardMinAlpha, billboardMaxAlpha, circleFadeInTime, gameTime);
                    if (circleBillboard[drawNumber - 1].alpha >= billboardMaxAlpha)
                    {
                        circleBillboard[drawNumber - 1].alpha = billboardMaxAlpha;
                        GameSound.PlaySe(GameSound.Se.Count);
                    }
                }
                // X and Y grow by the same step toward 2, so checking scaleX alone is enough to
                // clamp both.
                circleBillboard[drawNumber - 1].scaleX += CalculateScaleValue(billboardMinScale, 2f, circleScalingDownTime, gameTime);
                circleBillboard[drawNumber - 1].scaleY += CalculateScaleValue(billboardMinScale, 2f, circleScalingDownTime, gameTime);
                if (circleBillboard[drawNumber - 1].scaleX >= billboardMaxScale)
                {
                    circleBillboard[drawNumber - 1].scaleX = billboardMaxScale;
                    circleBillboard[drawNumber - 1].scaleY = billboardMaxScale;
                }
            }

            // Each time the number settles at 1×, the sprite resets to its start pose and the next
            // cell begins if any remain. With totalCountNumber 3, cells 0, 1, 2 and 3 appear in
            // turn, and the scene moves to Idle once cell 3 settles. With a count of 0, only cell
            // 0 is shown before Idle.
            if (numberImage.Scale <= endScale)
            {
                //数字の拡大率を等倍にしておく
                numberImage.Scale = endScale;

                //総カウント数に達していなかったら
                //数字画像を初期化する
                //画像表示数を加算する
                if (drawNumber < totalCountNumber)
                {
                    InitNumberImage();
                    drawNumber++;
                }
                //総カウント数に達したら,アイドル状態へ
                else if (drawNumber == totalCountNumber)
                {
                    animationScene = AnimationScene.Idle;
                }
            }
        }

        /// <summary>
        /// 画像待機の更新
        /// </summary>
        /// <param name="gameTime"></param>
        private void Idle(GameTime gameTime)
        {
            //経過時間を加算
            idleElapseTime += gameTime.ElapsedGameTime;

            //待機時間になったら,待機完了状態へ
            if (idleElapseTime >= idleTime)
            {
                // No case in Update handles Standby, so the number rests here until EndAnimation.
                animationScene = AnimationScene.Standby;
            }
        }

        /// <summary>
        /// 画像減算演出
        /// </summary>
        /// <param name="gameTime">ゲームの経過時間</param>
        private void RemoveCount(GameTime gameTime)
        {
            //判定が成功なら
            //数字画像を拡大させながら,フェードアウトさせる
            if (isSuccess)
            {
                // On success, alpha falls from 255 to 0 and the scale grows from 1 to 2 over the
                // same 300 ms.
                numberImage.Alpha += CalculateAlphaValue(SpriteStatus.MaxAlpha, SpriteStatus.MinAlpha, removeTime, gameTime);
                numberImage.Scale += CalculateScaleValue(endScale, startScale, removeTime, gameTime);

                //アルファ値が0になったら,アニメーションを終了する
                if (numberImage.Alpha <= SpriteStatus.MinAlpha)
                {
                    numberImage.Alpha = SpriteStatus.MinAlpha;
                    numberImage.Scale = startScale;
                    // Clearing isActive stops Update and Draw. With the count back at 0, a new
                    // round needs Reset and fresh AddCountNumber calls.
                    isActive = false;
                    totalCountNumber = 0;
                }
            }
                //失敗ならば
            else
            {
                //数字画像を移動・回転させながら,フェードアウトさせる
                numberImage.Position += CalculateVector2Value(numberPosition, movedPosition, removeTime, gameTime);
                // On failure, position, rotation and alpha each move toward their end values over
                // 300 ms.
                numberImage.Rotate += CalculateRotateValue(startRotate, endRotate, removeTime, gameTime);
                numberImage.Alpha += CalculateAlphaValue(SpriteStatus.MaxAlpha, SpriteStatus.MinAlpha, removeTime, gameTime);

                //アルファ値が0になる＝フェードアウトし終わったら,
                //アニメーションを終了する
                if (numberImage.Alpha <= SpriteStatus.MinAlpha)
                {
                    numberImage.Position = movedPosition;
                    numberImage.Rotate = endRotate;
                    numberImage.Alpha = SpriteStatus.MinAlpha;
                    
                    isActive = false;
                    totalCountNumber = 0;
                }
            }

            // Each visible circle shrinks from 2 to 0 and fades from 1 to 0 over 100 ms, apart
            // from the number's 300 ms. At alpha 0 it is hidden, and from then on it is neither
            // drawn nor rebuilt.
            for (int i = 0; i < 8; i++)
            {
                if (circleBillboard[i].isShow)
                {
                    float scale = CalculateScaleValue(billboardMaxScale, billboardMinScale, circleRemoveTime, gameTime);
                    circleBillboard[i].scaleX += scale;
                    circleBillboard[i].scaleY += scale;
                    circleBillboard[i].alpha += CalculateScaleValue(billboardMaxAlpha, billboardMinAlpha, circleRemoveTime, gameTime);
                    if(circleBillboard[i].alpha <= 0.0f)
                    {
                        circleBillboard[i].scaleX = billboardMinScale;
                        circleBillboard[i].scaleY = billboardMinScale;
                        circleBillboard[i].alpha = 0.0f;
                        circleBillboard[i].isShow = false;
                    }
                }

            }
        }
        /// <summary>
        /// Takes the current matrices each frame. While the animation is inactive, it skips the
        /// scene work, the tint refresh and the vertex rebuilds.
        /// </summary>
        public void Update(GameTime gameTime, Matrix view, Matrix projection)
        {
            //アニメーション開始フラグがアクティブになったら,
            //演出状態を管理する変数をチェックし,各更新メソッドを呼び出す
            //更新メソッドを呼び出したら,数字画像と減算数字画像更新処理を呼び出す
            if (isActive)
            {
                // Standby has no case here, so in that scene this method only refreshes the sprite
                // tint, the billboard and the circle vertices.
                switch (animationScene)
                {
                    //加算演出
                    case AnimationScene.ShowCount:
                        ShowCount(gameTime);
                        break;
                    //アイドル状態
                    case AnimationScene.Idle:
                        Idle(gameTime);
                        break;
                    //減算演出
                    case AnimationScene.Remove:
                        RemoveCount(gameTime);
                        break;
                }

                //数字画像の更新
                numberImage.Update();
                
                //ビルボードの更新
                billboard.Update(gameTime, view, projection);

                //行列の更新
                UpdateMatrix(view, projection);



                // Visible circles rebuild their vertices through UpdateVertex after this frame's
                // scale and alpha changes.
                for (int i = 0; i < 8; i++)
                {
                    if (circleBillboard[i].isShow)
                    {
                        circleBillboard[i].UpdateVertex();
                    }
                }

            }
        }

        public override void Draw(GameTime gameTime, GameManager.ScreenManager screenManager)
        {
            //アニメーションが開始されたら
            //数字画像、減算数字画像を描画する
            if (isActive)
            {
                GraphicsDevice graphicsDevice = screenManager.GraphicsDevice;
                // Circles are drawn first so the number, which the sprite batch draws afterwards,
                // lands on top of them.
                if (isShowCircle)
                {
                    graphicsDevice.VertexDeclaration = billboard.VertexDeclaration;

                    // These blend states apply only to the circle pass; they are set back before
                    // the sprite batch runs.
                    graphicsDevice.RenderState.AlphaBlendEnable = true;
                    graphicsDevice.RenderState.AlphaSourceBlend = Blend.SourceAlpha;
                    graphicsDevice.RenderState.AlphaDestinationBlend = Blend.InverseSourceAlpha;

                    // The effect and pass Begin calls are closed in reverse order after every
                    // circle has been drawn.
                    billboard.Effect.Begin();
                    billboard.Effect.CurrentTechnique.Passes[0].Begin();

                    for (int i = 0; i < 8; i++)
                    {
                        if (circleBillboard[i].isShow)
                        {
                            // Each circle is drawn with its own world matrix and alpha through the
                            // shared effect.
                            billboard.DrawPrimitive(graphicsDevice, circleBillboard[i].world, view, projection, circleBillboard[i].vertex,
                                circleBillboard[i].alpha);
                        }
                    }

                    billboard.Effect.CurrentTechnique.Passes[0].End();
                    billboard.Effect.End();

                    graphicsDevice.RenderState.AlphaBlendEnable = false;
                    graphicsDevice.RenderState.AlphaSourceBlend = Blend.One;
                    graphicsDevice.RenderState.AlphaDestinationBlend = Blend.One;
                }
                
                SpriteBatch spriteBatch = screenManager.SpriteBatch;
                spriteBatch.Begin();

                DrawNumber(spriteBatch);
                spriteBatch.End();

                //描画状態の復元
                SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
            }

            //基底クラスの描画処理呼び出し
            base.Draw(gameTime, screenManager);
        }

        /// <summary>
        /// カウントの数字画像を描画する
        /// </summary>
        /// <param name="spriteBatch">スプライトバッチ</param>
        private void DrawNumber(SpriteBatch spriteBatch)
        {
            // For example, drawNumber 3 reads X 384–511 of the number strip.
            Rectangle tmpNumRect = numberSourceRect;
            tmpNumRect.X = numberSourceRect.Width * drawNumber; //画像表示数に合わせて矩形をずらして数字を変更する
            numberImage.Draw(spriteBatch, tmpNumRect);
        }

    }
}
