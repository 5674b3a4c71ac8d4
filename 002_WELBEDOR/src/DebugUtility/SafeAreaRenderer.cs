/*
 * Draws a debug overlay of two translucent frames over the screen: a red band between 90% and 100%
 * of the viewport and a green band between 80% and 90%. This lets content that gets cut off at the
 * screen edges still be checked. Initialize fetches DebugManager from the game services and throws
 * if it is absent, and Draw later borrows its SpriteBatch. LoadContent builds both SafeAreaData
 * frames from the viewport size at that moment, and UnloadContent disposes them. Update flips
 * Visible whenever Tab or player one's right stick is newly pressed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace WELBEDOR.DebugUtility
{
    /// <summary>
    /// テレビで見切れる環境でも起動チェックが出来るようにデバッグ表示
    /// </summary>
    class SafeAreaRenderer : DrawableGameComponent
    {
        /// <summary>
        /// Holds one frame as four rectangles plus a 1x1 texture of its color. The frame is the gap
        /// between a centered rectangle scaled by maxSafeAreaRatio and a smaller one scaled by
        /// minSafeAreaRatio.
        /// </summary>
        private class SafeAreaData : IDisposable
        {
            private Texture2D Texture;

            public Rectangle rectUp;
            public Rectangle rectDown;
            public Rectangle rectLeft;
            public Rectangle rectRight;

            public SafeAreaData(GraphicsDevice graphicsDevice, Rectangle clientArea, float minSafeAreaRatio, float maxSafeAreaRatio, Color color)
            {
                // A single pixel of the frame color is stretched over each rectangle when drawing,
                // so one texture serves all four sides.
                Texture = new Texture2D(graphicsDevice, 1, 1);
                Texture.SetData(new Color[] { color });
                CalcOutOfSafeArea(clientArea, minSafeAreaRatio, maxSafeAreaRatio);
            }

            /// <summary>
            /// 安全箇所外の矩形を計算
            /// </summary>
            private void CalcOutOfSafeArea(Rectangle clientArea, float minSafeAreaRatio, float maxSafeAreaRatio)
            {
                // Worked example for a 1280x720 client with ratios 0.8 and 0.9: strip width 1152
                // and strip height 720*0.1*0.5 = 36, padding 64 and 36. Top is (64,36,1152,36) and
                // the bottom starts at 720-36-36 = 648. The sides are 64 wide at x 64 and 1152,
                // running from y 72 to 648.
                double upAndDownWidth = clientArea.Width * maxSafeAreaRatio;
                double upAndDownHeight = clientArea.Height * (maxSafeAreaRatio - minSafeAreaRatio) * 0.5f;
                //小数点以下があると見えない。四捨五入
                upAndDownWidth = Math.Round(upAndDownWidth);
                upAndDownHeight = Math.Round(upAndDownHeight);

                // Padding is the margin outside the outer rectangle on each side, truncated by the
                // int cast; with a max ratio of 1.0 it is zero and the frame touches the viewport
                // edges.
                int padingX = (int)(clientArea.Width * (1f - maxSafeAreaRatio) * 0.5f);
                int padingY = (int)(clientArea.Height * (1f - maxSafeAreaRatio) * 0.5f);

                //上
                rectUp.X = clientArea.X + padingX;
                rectUp.Y = clientArea.Y + padingY;
                rectUp.Width = (int)upAndDownWidth;
                rectUp.Height = (int)upAndDownHeight;

                //下
                rectDown.X = clientArea.X + padingX;
                // The bottom strip is placed up from clientArea.Height, which equals the bottom
                // edge because LoadContent passes a client area starting at 0,0.
                rectDown.Y = clientArea.Height - padingY - (int)upAndDownHeight;
                rectDown.Width = (int)upAndDownWidth;
                rectDown.Height = (int)upAndDownHeight;

                //左右
                double leftAndRightWidth = clientArea.Width * (maxSafeAreaRatio - minSafeAreaRatio) * 0.5f;
                double leftAndRightHeight = clientArea.Height * maxSafeAreaRatio;

                //左
                rectLeft.X = clientArea.X + padingX;
                // Side strips fill only the height between the top and bottom strips, so the
                // corners are not painted twice, which would make them darker under the
                // half-transparent color.
                rectLeft.Y = rectUp.Bottom;
                rectLeft.Width = (int)leftAndRightWidth;
                rectLeft.Height = (rectDown.Top - rectUp.Bottom);

                //右
                rectRight.X = clientArea.Right - padingX - (int)leftAndRightWidth;
                rectRight.Y = rectUp.Bottom;
                rectRight.Width = (int)leftAndRightWidth;
                rectRight.Height = (rectDown.Top - rectUp.Bottom);
            }


            public void Draw(SpriteBatch spriteBatch)
            {
                // A white tint leaves the texture's own half-transparent color unchanged.
                spriteBatch.Draw(Texture, rectUp, Color.White);
                spriteBatch.Draw(Texture, rectDown, Color.White);
                spriteBatch.Draw(Texture, rectLeft, Color.White);
                spriteBatch.Draw(Texture, rectRight, Color.White);
            }

            public void Dispose()
            {
                // The null check and reset make a second Dispose call do nothing.
                if (this.Texture != null)
                {
                    Texture.Dispose();
                    Texture = null;
                }

                GC.SuppressFinalize(this);
            }
        }

        private DebugManager debugManager;
        private SafeAreaData titleSafeArea;
        private SafeAreaData actionSafeArea;

        public SafeAreaRenderer(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            //DebugManagerを取得
            debugManager = this.Game.Services.GetService(typeof(DebugManager)) as DebugManager;

            //取得失敗にしていた場合には例外を投げる
            if (debugManager == null)
            {
                // Draw dereferences debugManager, so a missing service is reported here instead of
                // as a null reference on the first frame.
                throw new InvalidOperationException("DebugManagerが登録されていません");
            }

            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Rectangles are computed once from the viewport at load time and are not recalculated
            // afterwards.
            Rectangle clientArea = new Rectangle(0, 0,
                                                  this.GraphicsDevice.Viewport.Width,
                                                  this.GraphicsDevice.Viewport.Height);

            //ActionSafeArea
            actionSafeArea = new SafeAreaData(this.GraphicsDevice, clientArea, 0.9f, 1.0f, new Color(Color.Red, 0.5f));
            //TitleSafeArea
            titleSafeArea = new SafeAreaData(this.GraphicsDevice, clientArea, 0.8f, 0.9f, new Color(Color.Green, 0.5f));

            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            // Each frame owns a texture, so both are disposed and nulled here; LoadContent
            // rebuilds them if content is loaded again.
            if (titleSafeArea != null)
            {
                titleSafeArea.Dispose();
                titleSafeArea = null;
            }

            if (actionSafeArea != null)
            {
                actionSafeArea.Dispose();
                actionSafeArea = null;
            }

            base.UnloadContent();
        }

        /// <summary>
        /// Tabキーまたは右スティック押し込みで表示を切り替える
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            //Tabで表示を切り替える
            if (InputHelper.IsJustDown(Keys.Tab, PlayerIndex.One, Buttons.RightStick) == true)
            {
                // Hiding the component stops the game from calling Draw, while Update keeps
                // running so the same input can turn it back on.
                this.Visible = !this.Visible;
            }


            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            Draw(debugManager.SpriteBatch);

            base.Draw(gameTime);
        }


        public void Draw(SpriteBatch spriteBatch)
        {
            // One batch with default alpha blending holds all eight rectangles; the two frames
            // only touch and never overlap, so their drawing order does not change the result.
            spriteBatch.Begin();

            actionSafeArea.Draw(spriteBatch);
            titleSafeArea.Draw(spriteBatch);

            spriteBatch.End();
        }
    }
}
