using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameUtility;

namespace WELBEDOR
{
    /// <summary>
    /// 紙吹雪の演出クラス
    /// </summary>
    public class Confetti : DrawableGameComponent
    {
        #region 紙片データ

        /// <summary>
        /// 紙片1枚分の状態
        /// </summary>
        class Paper
        {
            /// <summary>表示中か</summary>
            public bool isShow;
            /// <summary>位置</summary>
            public Vector3 position;
            /// <summary>1フレーム(1/60秒)あたりの移動量</summary>
            public Vector3 velocity;
            /// <summary>表示してからの経過時間</summary>
            public TimeSpan elapseTime;
            /// <summary>揺れの角度（度）</summary>
            public float swingDegree;
            /// <summary>1フレームあたりの揺れの角度（度）</summary>
            public float swingSpeed;
            /// <summary>面内の回転（度）</summary>
            public float rotateZ;
            /// <summary>1フレームあたりの面内の回転（度）</summary>
            public float rotateSpeed;
            /// <summary>大きさ</summary>
            public float scale;
            /// <summary>色</summary>
            public Vector3 color;
        }

        #endregion

        #region 内部変数定義

        /// <summary>同時に表示できる紙片の数</summary>
        const int maxPaper = 256;

        /// <summary>1フレームの時間（ミリ秒）</summary>
        const float frameMilliseconds = 1000.0f / 60.0f;

        /// <summary>紙片の基本の大きさ（半分の幅）</summary>
        const float paperSize = 3.0f;

        /// <summary>紙片の縦横比</summary>
        const float paperAspect = 0.6f;

        /// <summary>左右に揺れる幅（1フレームあたり）</summary>
        const float swingWidth = 1.5f;

        /// <summary>揺れに合わせて傾く最大の角度（度）</summary>
        const float maxTiltDegree = 70.0f;

        /// <summary>紙片が消えるまでの時間</summary>
        readonly TimeSpan lifeTime = TimeSpan.FromSeconds(6);

        /// <summary>消える前に薄くなっていく時間</summary>
        readonly TimeSpan fadeOutTime = TimeSpan.FromSeconds(1);

        /// <summary>紙片の色</summary>
        readonly Vector3[] paperColors =
        {
            new Vector3(1.0f, 0.3f, 0.3f),
            new Vector3(1.0f, 0.9f, 0.3f),
            new Vector3(0.3f, 0.9f, 0.4f),
            new Vector3(0.3f, 0.6f, 1.0f),
            new Vector3(1.0f, 0.5f, 0.9f),
            new Vector3(1.0f, 1.0f, 1.0f),
        };

        /// <summary>紙片</summary>
        Paper[] papers;

        /// <summary>乱数</summary>
        Random random;

        /// <summary>カメラに向けて描画するビルボード</summary>
        Billboard billboard;

        /// <summary>紙片の頂点</summary>
        Billboard.Data paperData;

        /// <summary>頂点宣言</summary>
        VertexDeclaration vertexDeclaration;

        /// <summary>通常の紙片テクスチャ</summary>
        Texture2D paperTexture;

        /// <summary>スペシャル（メダル）の紙片テクスチャ</summary>
        Texture2D specialPaperTexture;

        /// <summary>ビュー行列</summary>
        Matrix view = Matrix.Identity;

        /// <summary>プロジェクション行列</summary>
        Matrix projection = Matrix.Identity;

        #endregion

        #region プロパティ

        /// <summary>
        /// スペシャルの紙片テクスチャで描画するか
        /// </summary>
        public bool IsSpecialTexture { get; set; }

        #endregion

        #region 初期化

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="game">ゲームインスタンス</param>
        public Confetti(Game game)
            : base(game)
        {
            papers = new Paper[maxPaper];
            for (int i = 0; i < papers.Length; i++)
            {
                papers[i] = new Paper();
            }

            random = new Random();
        }

        /// <summary>
        /// Content読み込み
        /// </summary>
        protected override void LoadContent()
        {
            // The textures come from the game-wide content manager, so they stay loaded while the
            // component waits, disabled, for the next FallingScreen.
            paperTexture = Game.Content.Load<Texture2D>("Game2DTexture\\Confetti");
            specialPaperTexture = Game.Content.Load<Texture2D>("Game2DTexture\\Confetti_Medal");

            billboard = new Billboard(view, projection);
            billboard.Effect = new BasicEffect(GraphicsDevice, null);
            billboard.Effect.TextureEnabled = true;

            vertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPositionTexture.VertexElements);

            // One quad is reused for every piece: only its size changes between draws.
            paperData = new Billboard.Data();
            paperData.vertex[0].TextureCoordinate = new Vector2(0, 0);
            paperData.vertex[1].TextureCoordinate = new Vector2(1, 0);
            paperData.vertex[2].TextureCoordinate = new Vector2(0, 1);
            paperData.vertex[3].TextureCoordinate = new Vector2(1, 1);

            base.LoadContent();
        }

        /// <summary>
        /// Content開放
        /// </summary>
        protected override void UnloadContent()
        {
            if (billboard != null)
            {
                billboard.Effect.Dispose();
                billboard.Effect = null;
                billboard = null;
            }
            if (vertexDeclaration != null)
            {
                vertexDeclaration.Dispose();
                vertexDeclaration = null;
            }

            base.UnloadContent();
        }

        #endregion

        #region 登録

        /// <summary>
        /// カメラの行列を設定
        /// </summary>
        /// <param name="view">ビュー行列</param>
        /// <param name="projection">プロジェクション行列</param>
        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        /// <summary>
        /// 紙片を登録する
        /// </summary>
        /// <param name="count">登録する枚数</param>
        /// <param name="basePosition">出現範囲の中心</param>
        /// <param name="area">出現範囲の広さ</param>
        /// <param name="gravity">1フレームあたりの落下量</param>
        /// <param name="scale">紙片の大きさ</param>
        public void RegistEffect(int count, Vector3 basePosition, Vector3 area, Vector3 gravity, float scale)
        {
            foreach (Paper paper in papers)
            {
                if (count <= 0)
                {
                    break;
                }
                if (paper.isShow)
                {
                    continue;
                }

                // Each piece starts somewhere in the box of size area centred on basePosition, and
                // falls at 70 to 130 percent of gravity so the pieces spread out as they fall.
                paper.position = basePosition + area * new Vector3(RandomRange(-0.5f, 0.5f),
                                                                   RandomRange(-0.5f, 0.5f),
                                                                   RandomRange(-0.5f, 0.5f));
                paper.velocity = gravity * RandomRange(0.7f, 1.3f);
                paper.elapseTime = TimeSpan.Zero;
                paper.swingDegree = RandomRange(0.0f, 360.0f);
                paper.swingSpeed = RandomRange(2.0f, 6.0f);
                paper.rotateZ = RandomRange(0.0f, 360.0f);
                paper.rotateSpeed = RandomRange(-8.0f, 8.0f);
                paper.scale = scale * RandomRange(0.8f, 1.2f);
                paper.color = paperColors[random.Next(paperColors.Length)];
                paper.isShow = true;

                count--;
            }
            // When every slot is in use the rest of count is dropped; pieces come free as the
            // older ones run out their lifeTime.
        }

        /// <summary>
        /// 範囲内の乱数を取得
        /// </summary>
        float RandomRange(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        #endregion

        #region 更新・描画

        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Speeds are per 1/60 s frame, so a longer frame moves the pieces further.
            float frame = (float)gameTime.ElapsedGameTime.TotalMilliseconds / frameMilliseconds;

            foreach (Paper paper in papers)
            {
                if (!paper.isShow)
                {
                    continue;
                }

                paper.elapseTime += gameTime.ElapsedGameTime;
                if (paper.elapseTime >= lifeTime)
                {
                    paper.isShow = false;
                    continue;
                }

                // The sideways sway follows a sine, so each piece drifts left and right as it
                // falls.
                paper.swingDegree += paper.swingSpeed * frame;
                Vector3 swing = Vector3.Zero;
                swing.X = (float)Math.Sin(MathHelper.ToRadians(paper.swingDegree)) * swingWidth;

                paper.position += (paper.velocity + swing) * frame;
                paper.rotateZ += paper.rotateSpeed * frame;
            }

            billboard.Update(gameTime, view, projection);

            base.Update(gameTime);
        }

        /// <summary>
        /// 紙吹雪を描画する（呼び出し側の描画順で描くため、Drawではなくこちらを呼ぶ）
        /// </summary>
        /// <param name="gameTime"></param>
        public void UserDraw(GameTime gameTime)
        {
            GraphicsDevice device = GraphicsDevice;

            device.VertexDeclaration = vertexDeclaration;
            // Blending is turned on only for the pieces and set back afterwards, as the other
            // billboards do, so the screens drawn later start with blending off.
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.AlphaSourceBlend = Blend.SourceAlpha;
            device.RenderState.AlphaDestinationBlend = Blend.InverseSourceAlpha;

            // The medal texture has its own colours, so it is drawn untinted.
            billboard.Effect.Texture = IsSpecialTexture ? specialPaperTexture : paperTexture;

            billboard.Effect.Begin();
            billboard.Effect.CurrentTechnique.Passes[0].Begin();

            foreach (Paper paper in papers)
            {
                if (!paper.isShow)
                {
                    continue;
                }

                paperData.scaleX = paperSize * paper.scale;
                paperData.scaleY = paperSize * paper.scale * paperAspect;
                paperData.UpdateVertex();

                // The tilt follows the sway, so the piece turns edge-on as it swings and looks like
                // fluttering paper; it stays under 90 degrees, so the front face is always shown.
                float tilt = maxTiltDegree * (float)Math.Sin(MathHelper.ToRadians(paper.swingDegree));
                Matrix rotate = Matrix.CreateRotationX(MathHelper.ToRadians(tilt)) *
                                Matrix.CreateRotationZ(MathHelper.ToRadians(paper.rotateZ));

                // Fades out over the last second of its life.
                TimeSpan remainTime = lifeTime - paper.elapseTime;
                float alpha = MathHelper.Clamp((float)(remainTime.TotalMilliseconds / fadeOutTime.TotalMilliseconds), 0.0f, 1.0f);

                Vector3 color = IsSpecialTexture ? Vector3.One : paper.color;

                billboard.DrawPrimitive(device, Matrix.CreateTranslation(paper.position), rotate,
                                        view, projection, paperData.vertex, alpha, color);
            }

            billboard.Effect.CurrentTechnique.Passes[0].End();
            billboard.Effect.End();

            // 半透明描画を元に戻す
            device.RenderState.AlphaBlendEnable = false;
            device.RenderState.AlphaSourceBlend = Blend.One;
            device.RenderState.AlphaDestinationBlend = Blend.One;
        }

        #endregion
    }
}
