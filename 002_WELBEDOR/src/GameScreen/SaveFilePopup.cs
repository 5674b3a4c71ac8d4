namespace WELBEDOR.GameScreen
{
    /// <summary>
    /// セーブが完了したことを知らせるポップアップ
    /// 表示と削除は呼び出し元の画面が行う
    /// ロード中のポップアップ（LoadPopupScreen）とはメッセージ画像だけが違う
    /// </summary>
    /// <remarks>
    /// Both textures come from the game's shared content (the save message is preloaded in
    /// WELBEDORGame), so a popup that was never added can still be removed safely.
    /// </remarks>
    public class SaveFilePopup : LoadPopupScreen
    {
        public SaveFilePopup()
            : base("Game2DTexture\\SaveMessage")
        {
        }
    }
}
