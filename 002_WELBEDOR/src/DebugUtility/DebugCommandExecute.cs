#region Using
using System;
using System.Collections.Generic;
using WELBEDOR.DebugUtility;
#endregion

namespace WELBEDOR.DebugUtility
{
    /// <summary>
    /// デバッグ時・コマンド実行処理
    /// </summary>
    /// <param name="host">IDebugCommandHostを継承したインスタンス</param>
    /// <param name="command">コマンド名</param>
    /// <param name="arguments">引数（必要パラメーター）</param>
    public delegate void DebugCommandExecute(IDebugCommandHost host, String command, IList<String> arguments);
}
