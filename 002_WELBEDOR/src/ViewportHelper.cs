using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace WELBEDOR
{
    /// <summary>
    /// レイアウト用ヘルパー．
    /// </summary>
    public static class ViewportHelper
    {
        /// <summary>
        /// 横幅センターの座標を取得.
        /// </summary>
        /// <param name="graphics">W取得元のGraphicsデバイス</param>
        /// <returns>W軸センター座標</returns>
        public static int CenterWidth(GraphicsDevice graphics)
        {
            // The viewport width is halved with integer division, so an odd width rounds down,
            // e.g. 1281 gives 640.
            return graphics.Viewport.Width / 2;
        }

        /// <summary>
        /// 指定されたマテリアルからセンター座標を出す時に利用.
        /// </summary>
        /// <param name="graphics">W取得元のGraphicsデバイス</param>
        /// <param name="texture">センター座標出すのに利用するマテリアル</param>
        /// <returns>センターを図るW座標</returns>
        public static int CenterWidth(GraphicsDevice graphics, Texture2D texture)
        {
            //横幅センターを取得し、引数の値を利用して位置を引く
            return CenterWidth(graphics) - texture.Width / 2;
        }

        /// <summary>
        /// 指定された横幅からセンター座標を出す時に利用.
        /// </summary>
        /// <param name="graphics">W取得元のGraphicsデバイス</param>
        /// <param name="Width">Widthを指定</param>
        /// <returns>センターを図るW座標</returns>
        public static int CenterWidth(GraphicsDevice graphics, int Width)
        {
            //横幅センターを取得し、引数の値を利用して位置を引く
            return CenterWidth(graphics) - Width / 2;
        }


        /// <summary>
        /// 1）縦幅センターの座標を取得.
        /// </summary>
        /// <param name="graphics">H取得元のGraphicsデバイス</param>
        /// <returns>H軸センター座標</returns>
        public static int CenterHeight(GraphicsDevice graphics)
        {
            // The viewport height is halved with integer division, e.g. 720 gives 360. The
            // overloads below subtract half the item size so the item is centered, e.g. a 100-high
            // item gives 310.
            return graphics.Viewport.Height / 2;
        }

        /// <summary>
        /// 2）指定されたマテリアルからセンター座標を出す時に利用.
        /// </summary>
        /// <param name="graphics">H取得元のGraphicsデバイス</param>
        /// <param name="texture">センター座標出すのに利用するマテリアル</param>
        /// <returns>センターを図るH座標</returns>
        public static int CenterHeight(GraphicsDevice graphics, Texture2D texture)
        {
            //縦幅センターを取得し、引数の値を利用して位置を引く
            return CenterHeight(graphics) - texture.Height / 2;
        }

        /// <summary>
        /// 2）指定された縦幅からセンター座標を出す時に利用.
        /// </summary>
        /// <param name="graphics">H取得元のGraphicsデバイス</param>
        /// <param name="Height">Heightを指定</param>
        /// <returns>センターを図るH座標</returns>
        public static int CenterHeight(GraphicsDevice graphics, int Height)
        {
            //縦幅センターを取得し、引数の値を利用して位置を引く
            return CenterHeight(graphics) - Height / 2;
        }
    }
}
