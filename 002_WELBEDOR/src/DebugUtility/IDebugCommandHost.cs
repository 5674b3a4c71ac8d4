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
        /// <summary>
        /// コマンドを登録する
        /// </summary>
        /// <param name="command">コマンド名</param>
        /// <param name="description">コマンドの説明</param>
        /// <param name="callback">コマンド実行時に呼ばれる処理</param>
        void RegisterCommand(string command, string description, DebugCommandExecute callback);
    }
}
