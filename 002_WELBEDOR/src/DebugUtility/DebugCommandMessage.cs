/*
 * Message kinds that IDebugEchoListner.Echo receives; numbering starts at 1, so default value 0
 * matches no member.
 */
#region Using

using WELBEDOR.DebugUtility;

#endregion

namespace WELBEDOR.DebugUtility
{
    /// <summary>
    /// 標準・エラー・警告メッセージの列挙体
    /// </summary>
    public enum DebugCommandMessage
    {
        Standard = 1,
        Error = 2,
        Warning = 3,
    }
}
