namespace WELBEDOR
{
    /// <summary>
    /// メダルの種類
    /// </summary>
    public enum MedalType
    {
        //初勝利
        FirstSuccess = 0x00,

        //パーフェクト
        Perfect = 0x01,

        //ノーダメージ
        QuickWining = 0x02,

        //チェーンブロック
        LongBattle = 0x03,

        //ガラスの剣
        Adamance = 0x04,

        //小指でカップ
        Silence = 0x05,

        //ブラウン伯爵
        ComeBack = 0x06,

        //石頭
        Softness = 0x07,

        //角度５度
        LikeRight = 0x08,

        //左ギョギョミミ
        LikeLeft = 0x09,

        //右ギョギョミミ
        Strained = 0x0A,

        //よっぱらい
        Brabble = 0x0B,

        //玄人
        Professional = 0x0C,

        //全国８０００万人超A級ランカー
        TheTop = 0x0D,

        //ハンマバトルの女神
        God = 0x0E,
    }
}
