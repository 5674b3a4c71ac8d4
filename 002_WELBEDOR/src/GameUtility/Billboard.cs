/*
 * Draws textured quads that keep facing the camera. Update stores the camera's view and projection
 * and builds a billboard matrix: it removes the view's translation and inverts what remains, so a
 * quad's local axes follow the camera's orientation. The DrawPrimitive overloads chain into one
 * that keeps only the translation of the given world matrix and puts the camera-facing rotation
 * before it. That overload then fills the BasicEffect and draws four vertices as two indexed
 * triangles. Effect must be assigned and Update must run before drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
    public class Billboard
    {
        //最大頂点数
        protected const int MaxVertex = 4;
        //最大アルファ値
        protected const float MaxAlpha = 1f;
        //最小アルファ値
        protected const float MinAlpha = 0f;

        /// <summary>
        /// Per-quad state: visibility, half sizes, world matrix and alpha, with a four-vertex array
        /// whose corner positions UpdateVertex rebuilds from the half sizes.
        /// </summary>
        public class Data
        {
            public bool isShow;
            public VertexPositionTexture[] vertex;
            public float scaleX;
            public float scaleY;
            public Matrix world;
            public float alpha;

            public Data()
            {
                vertex = new VertexPositionTexture[MaxVertex];

                isShow = false;
                scaleX = 0.0f;
                scaleY = 0.0f;
                alpha = 0.0f;
            }
            /// <summary>
            /// Only X and Y of each corner change, and scaleX and scaleY are half the width and
            /// height. For example, scaleX 2 and scaleY 1 give (-2,1), (2,1), (-2,-1), (2,-1): a
            /// quad 4 wide and 2 tall, ordered top-left, top-right, bottom-left, bottom-right as
            /// indices expects.
            /// </summary>
            public void UpdateVertex()
            {
                vertex[0].Position.X = -scaleX;
                vertex[0].Position.Y = scaleY;
                vertex[1].Position.X = scaleX;
                vertex[1].Position.Y = scaleY;
                vertex[2].Position.X = -scaleX;
                vertex[2].Position.Y = -scaleY;
                vertex[3].Position.X = scaleX;
                vertex[3].Position.Y = -scaleY;
            }
        }
        #region filed
        protected Matrix view, projection, billboard;

        public BasicEffect Effect { get; set; }
        public VertexDeclaration VertexDeclaration { get; private set; }

        protected readonly Vector2 topLeft = new Vector2(0, 0);
        protected readonly Vector2 topRight = new Vector2(1, 0);
        protected readonly Vector2 bottomLeft = new Vector2(0, 1);
        protected readonly Vector2 bottomRight = new Vector2(1, 1);

        #endregion filed

        //インデックス配列
        protected static int[] indices = { 0, 1, 2, 2, 1, 3 };
        #region constructor
        public Billboard(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }
        #endregion constructor
        #region method
        public virtual void LoadContent(ScreenManager screenManager)
        {
            // Built from VertexPositionTexture's element layout on the screen manager's device, so
            // each vertex carries a position and a texture coordinate.
            VertexDeclaration = new VertexDeclaration(screenManager.GraphicsDevice, VertexPositionTexture.VertexElements);
        }
        public virtual void Dispose()
        {
        }

        private void UpdateMatrix(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        private void CalcBillboardMatrixFromViewMatrix(Matrix view)
        {
            //主なアイデア
            //１．viewからビルボード行列bbを求める
            //２．ワールド行列にビルボード行列をかける
            //ビルボードの作り方には２パターンある
            //①正規直交化したview行列の逆行列
            //４ｘ４行列の性質から下記の方法を使うことができる。
            //カメラの平行移動成分を消去して、さらに逆行列を求める。

            //１．view行列の逆行列→ビルボード用行列

            //コピー
            billboard = view;
            //平行移動成分を消す
            billboard.M41 = 0.0f;		// t.x -ｶﾒﾗだけの移動成分を抽出
            // XNA matrices use row vectors, so the camera translation sits in M41 to M43. Zeroing
            // that row leaves only the view's rotation, and the inverse of that rotation turns a
            // quad to face the camera.
            billboard.M42 = 0.0f;
            billboard.M43 = 0.0f;
            //本当は平行移動成分の比率１を消すべきだが、それをやると逆行列を作成できないので、
            //行列式が１になるように１を入れる。
            billboard.M44 = 1.0f;

            //ビルボードの作成
            billboard = Matrix.Invert(billboard);
        }

        public virtual void Update(GameTime gameTime, Matrix view, Matrix projection)
        {
            UpdateMatrix(view, projection);

            CalcBillboardMatrixFromViewMatrix(view);
        }

        public virtual void Draw(GameTime gameTime, ScreenManager screenManager)
        {
        }
        /// <summary>
        /// プリミティブ描画.
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="transMtx"></param>
        /// <param name="view"></param>
        /// <param name="projection"></param>
        /// <param name="vertex"></param>
        public void DrawPrimitive(GraphicsDevice graphics, Matrix transMtx, Matrix view, Matrix projection,
            VertexPositionTexture[] vertex,float alpha)
        {
            // Vector3.One leaves the texture untinted, and no extra rotation is applied.
            DrawPrimitive(graphics, transMtx, view, projection, vertex, alpha, Vector3.One);
        }
        /// <summary>
        /// プリミティブ描画.\n
        /// 色付き
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="transMtx"></param>
        /// <param name="view"></param>
        /// <param name="projection"></param>
        /// <param name="vertex"></param>
        public void DrawPrimitive(GraphicsDevice graphics, Matrix transMtx, Matrix view, Matrix projection,
            VertexPositionTexture[] vertex, float alpha, Vector3 color)
        {
            DrawPrimitive(graphics, transMtx, Matrix.Identity, view, projection, vertex, alpha, color);
        }
        /// <summary>
        /// プリミティブ描画.
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="transMtx"></param>
        /// <param name="view"></param>
        /// <param name="projection"></param>
        /// <param name="vertex"></param>
        public void DrawPrimitive(GraphicsDevice graphics, Matrix transMtx, Matrix rotateMtx, Matrix view, Matrix projection,
            VertexPositionTexture[] vertex, float alpha, Vector3 color)
        {
            //原点からのワールド平行移動を重視したいので、ワールド平行移動以外を削除する
            Vector3 t = transMtx.Translation;
            // A transMtx that also scales or rotates, such as CreateScale(3) *
            // CreateTranslation(5,0,0), is reduced to CreateTranslation(5,0,0). Size then comes
            // only from the vertex positions, and orientation only from billboard and rotateMtx.
            transMtx = Matrix.CreateTranslation(t);

            //行列の乗算順番に注意
            if (rotateMtx == Matrix.Identity)
            {
                Effect.World = billboard * transMtx;
            }
            else
            {
                // With row vectors the leftmost matrix applies first: rotateMtx spins the quad in
                // its own plane, billboard turns it toward the camera, and transMtx moves it into
                // place. The identity branch gives the same result with one product fewer.
                Effect.World = rotateMtx * billboard * transMtx;
            }

            Effect.View = view;
            Effect.Projection = projection;
            Effect.Alpha = alpha;
            Effect.DiffuseColor = color;
            // Pushes the changed effect parameters before the draw call. That call reads four
            // vertices and six indices, giving indices.Length / 3 = 2 triangles.
            Effect.CommitChanges();

            //描画
            graphics.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertex, 0, vertex.Length, indices, 0, indices.Length / 3);
            //PrimitiveType.TriangleListとはいえ、三角形*2の4頂点なわけで2次元。

        }
        #endregion method
    }
}
