using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// メダル画面で選択したメダルの説明文を表示するクラス
    /// </summary>
    public class MedalExplainSystem
    {
        #region 列挙体

        /// <summary>
        /// 説明文の表示状態
        /// </summary>
        enum ExplainState
        {
            /// <summary>非表示</summary>
            Hide,
            /// <summary>開いている途中</summary>
            Open,
            /// <summary>表示中</summary>
            Show,
            /// <summary>閉じている途中</summary>
            Close,
        }

        #endregion

        #region フィールド

        //開閉にかける時間.
        readonly TimeSpan openCloseTime = TimeSpan.FromMilliseconds(200);

        //画面を暗くするアルファ値.
        const float maxDarkAlpha = 128.0f;
        //説明ウィンドウのアルファ値.
        const float maxWindowAlpha = 220.0f;
        const float maxAlpha = 255.0f;

        /// <summary>
        /// The window is centred on the 1280x720 screen and opens from its middle line.
        /// </summary>
        readonly Rectangle windowRect = new Rectangle(240, 200, 800, 320);

        /// <summary>
        /// The medal icon atlas is the one the medal screen uses: 4 icons per column, so medal 7
        /// is column 1, row 3.
        /// </summary>
        readonly Rectangle medalSourceRect = new Rectangle(0, 0, 128, 128);
        const int maxMedalSourceRow = 4;
        readonly Vector2 medalOrigin = new Vector2(64.0f, 64.0f);
        readonly Vector2 medalPosition = new Vector2(340.0f, 310.0f);

        /// <summary>
        /// One 576x128 cell of text per medal, stacked by medal number: medal 3 is at Y 384.
        /// </summary>
        readonly Rectangle explainSourceRect = new Rectangle(0, 0, 576, 128);
        readonly Vector2 explainPosition = new Vector2(420.0f, 230.0f);

        //所持数の表示位置(中心X座標と上端).
        readonly Vector2 countPosition = new Vector2(340.0f, 400.0f);

        //ボタンアイコンの表示位置.
        readonly Vector2 decideIconPosition = new Vector2(776.0f, 476.0f);
        readonly Vector2 cancelIconPosition = new Vector2(904.0f, 476.0f);

        //取得済みと未取得のメダルの色.
        readonly Color medalActiveColor = Color.White;
        readonly Color medalNonActiveColor = Color.Black;

        //説明文テクスチャー.
        Texture2D explainTexture;
        //メダル画像テクスチャー.
        Texture2D medalTexture;
        //ウィンドウと画面を暗くするテクスチャー.
        Texture2D blackTexture;
        //所持数のフォント.
        SpriteFont countFont;
        //入力アイコン描画.
        ButtonIconSprite buttonIcon;

        //画面全体の矩形.
        Rectangle screenRect;

        //所持数の文字列.
        StringBuilder countStringBuilder;

        //表示状態.
        ExplainState state;
        //開き具合(0:閉じている～1:開いている).
        float openRate;

        //説明中のメダル.
        int medal;
        //説明中のメダルの所持数.
        int count;
        //アメニティが使えるようになる所持数.
        int unlock;

        #endregion

        #region プロパティ

        /// <summary>
        /// 説明文を表示しているか（開閉中も含む）
        /// </summary>
        public bool IsShowExplain
        {
            get { return state != ExplainState.Hide; }
        }

        /// <summary>
        /// 開閉のアニメーション中か
        /// </summary>
        public bool IsAnimation
        {
            get { return state == ExplainState.Open || state == ExplainState.Close; }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// コンテンツの読み込み.
        /// </summary>
        /// <param name="content">画面のコンテンツマネージャー</param>
        /// <param name="screenManager"></param>
        public void LoadContent(ContentManager content, ScreenManager screenManager)
        {
            explainTexture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(@"Game2DTexture\MedalExplain", content));
            medalTexture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(@"Game2DTexture\MedalIcon", content));
            blackTexture = content.Load<Texture2D>(@"Game2DTexture\BlackPixel");
            countFont = content.Load<SpriteFont>(@"GameFont\ProfileBoxFont");

            buttonIcon = new ButtonIconSprite();
            buttonIcon.LoadContent(screenManager);

            screenRect = new Rectangle(0, 0,
                                       screenManager.GraphicsDevice.Viewport.Width,
                                       screenManager.GraphicsDevice.Viewport.Height);

            countStringBuilder = new StringBuilder();
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        public void Initialize()
        {
            state = ExplainState.Hide;
            openRate = 0.0f;
        }

        /// <summary>
        /// 説明文の表示を開始する.
        /// </summary>
        /// <param name="medal">説明するメダル</param>
        /// <param name="count">メダルの所持数</param>
        /// <param name="unlock">アメニティが使えるようになる所持数</param>
        public void BeginExplain(int medal, int count, int unlock)
        {
            this.medal = medal;
            this.count = count;
            this.unlock = unlock;

            // The count line reads "count / unlock", e.g. "3 / 5".
            countStringBuilder.Length = 0;
            countStringBuilder.AppendNumber(count);
            countStringBuilder.Append(" / ");
            countStringBuilder.AppendNumber(unlock);

            state = ExplainState.Open;
        }

        /// <summary>
        /// 説明文の表示を終了する.
        /// </summary>
        public void EndExplaion()
        {
            // Closing starts from the current opening, so a close during the opening turns back
            // without a jump.
            if (state != ExplainState.Hide)
            {
                state = ExplainState.Close;
            }
        }

        /// <summary>
        /// 更新処理.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            float step = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / openCloseTime.TotalMilliseconds);

            if (state == ExplainState.Open)
            {
                openRate += step;
                if (openRate >= 1.0f)
                {
                    openRate = 1.0f;
                    state = ExplainState.Show;
                }
            }
            else if (state == ExplainState.Close)
            {
                openRate -= step;
                if (openRate <= 0.0f)
                {
                    openRate = 0.0f;
                    state = ExplainState.Hide;
                }
            }
        }

        /// <summary>
        /// 描画処理.
        /// </summary>
        /// <param name="screenManager"></param>
        public void Draw(ScreenManager screenManager)
        {
            if (state == ExplainState.Hide)
            {
                return;
            }

            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            spriteBatch.Begin();

            //画面を暗くする.
            spriteBatch.Draw(blackTexture, screenRect, new Color(Color.Black, maxDarkAlpha / maxAlpha * openRate));

            //ウィンドウ(中央から上下に開く).
            Rectangle rect = windowRect;
            rect.Height = (int)(windowRect.Height * openRate);
            rect.Y = windowRect.Y + (windowRect.Height - rect.Height) / 2;
            spriteBatch.Draw(blackTexture, rect, new Color(Color.Black, maxWindowAlpha / maxAlpha * openRate));

            // The contents show only once the window is fully open, so they never stick out of a
            // half-open window.
            if (state == ExplainState.Show)
            {
                DrawMedal(spriteBatch);

                Rectangle sourceRect = explainSourceRect;
                sourceRect.Y = explainSourceRect.Height * medal;
                spriteBatch.Draw(explainTexture, explainPosition, sourceRect, Color.White);

                Vector2 position = countPosition;
                position.X -= countFont.MeasureString(countStringBuilder).X / 2;
                spriteBatch.DrawString(countFont, countStringBuilder, position, Color.White);

                // The decide icon appears only when the medal can switch its option on, which is
                // when the medal screen accepts the decide button.
                if (count >= unlock)
                {
                    buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Decide, decideIconPosition);
                }
                buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Cancel, cancelIconPosition);
            }

            spriteBatch.End();
            SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
        }

        /// <summary>
        /// メダルを描画する.
        /// </summary>
        /// <param name="spriteBatch"></param>
        void DrawMedal(SpriteBatch spriteBatch)
        {
            Rectangle sourceRect = medalSourceRect;
            sourceRect.X = (medal / maxMedalSourceRow) * medalSourceRect.Width;
            sourceRect.Y = (medal % maxMedalSourceRow) * medalSourceRect.Height;

            // An unearned medal is a black silhouette, as on the medal screen.
            Color color = (count > 0) ? medalActiveColor : medalNonActiveColor;

            spriteBatch.Draw(medalTexture, medalPosition, sourceRect, color,
                             0.0f, medalOrigin, 1.0f, SpriteEffects.None, 1.0f);
        }

        #endregion
    }
}
