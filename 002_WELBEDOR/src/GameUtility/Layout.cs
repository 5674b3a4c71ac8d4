using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// 配置の基準位置（組み合わせて使用する）
    /// </summary>
    [Flags]
    public enum Alignment
    {
        /// <summary>左寄せ</summary>
        Left = 0x01,
        /// <summary>右寄せ</summary>
        Right = 0x02,
        /// <summary>左右中央</summary>
        Center = 0x04,
        /// <summary>上寄せ</summary>
        Top = 0x08,
        /// <summary>下寄せ</summary>
        Bottom = 0x10,

        /// <summary>左上</summary>
        TopLeft = Top | Left,
        /// <summary>上中央</summary>
        TopCenter = Top | Center,
        /// <summary>右下</summary>
        BottomRight = Bottom | Right,
    }

    /// <summary>
    /// タイトルセーフエリア内に矩形を配置するレイアウト管理クラス
    /// </summary>
    public struct Layout
    {
        #region フィールド

        /// <summary>
        /// タイトルセーフエリア（配置の基準になる領域）
        /// </summary>
        public Rectangle SafeArea;

        #endregion

        #region メソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="viewport">配置先のビューポート</param>
        public Layout(Viewport viewport)
        {
            SafeArea = viewport.TitleSafeArea;
        }

        /// <summary>
        /// 矩形の配置位置（左上座標）を求める
        /// </summary>
        /// <param name="size">配置する矩形のサイズ</param>
        /// <param name="horizontalMargin">横の余白（セーフエリアの幅に対する割合）</param>
        /// <param name="verticalMargin">縦の余白（セーフエリアの高さに対する割合）</param>
        /// <param name="alignment">配置の基準位置</param>
        /// <returns>矩形の左上座標</returns>
        public Vector2 Place(Vector2 size, float horizontalMargin, float verticalMargin, Alignment alignment)
        {
            // Margins are fractions of the safe area and are measured inward from the chosen edge:
            // at 1280x720 the safe area is 1152x648 at (64, 36), so BottomRight with 0.1 puts a
            // 128x32 icon at (1216 - 115.2 - 128, 648 - 32). Center moves the margin to the right
            // of the middle.
            float marginX = SafeArea.Width * horizontalMargin;
            float marginY = SafeArea.Height * verticalMargin;

            Vector2 position = Vector2.Zero;

            //横位置
            if ((alignment & Alignment.Right) != 0)
            {
                position.X = SafeArea.Right - size.X - marginX;
            }
            else if ((alignment & Alignment.Center) != 0)
            {
                position.X = SafeArea.X + (SafeArea.Width - size.X) * 0.5f + marginX;
            }
            else
            {
                position.X = SafeArea.X + marginX;
            }

            //縦位置
            if ((alignment & Alignment.Bottom) != 0)
            {
                position.Y = SafeArea.Bottom - size.Y - marginY;
            }
            else
            {
                position.Y = SafeArea.Y + marginY;
            }

            return position;
        }

        #endregion
    }
}
