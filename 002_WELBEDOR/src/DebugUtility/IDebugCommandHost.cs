#region Using

using WELBEDOR.DebugUtility;

#endregion

namespace WELBEDOR.DebugUtility
{
    /// <summary>
    /// デバッグコマンドを実行するホストのインターフェース
    /// コマンドの実行結果はEchoで出力する
    /// </summary>
    public interface IDebugCommandHost : IDebugEchoListner
    {
    }
}
