namespace WELBEDOR
{
    /// <summary>
    /// プレイヤーが向いているハンマーの位置を表します。
    /// ※注意※
    /// 下記の座標軸は下×上となっている。　※本来は、上×下な気がする。
    /// そのため、計算の際に+1のしてたり→8+1ではなく、行なうとかってるので注意。
    /// </summary>
    public enum FingerStatus
    {
        //何もない状態
        None = -1,

        //最上
        MostTop = 10,       //右

        //上（高
        HighTop = 9,

        //上
        Top = 8,

        //上（下
        LowTop = 7,

        //中（高
        HighMiddle = 6,

        //中
        Middle = 5,

        //中（下
        LowMiddle = 4,

        //下（高
        HighBottom = 3,

        //下
        Bottom = 2,

        //下（低
        LowBottom = 1,

        //最下
        MostBottom = 0,     //左
    }
}
