#region Using

using WELBEDOR.DebugUtility;

#endregion

namespace WELBEDOR.DebugUtility
{
    /// <summary>
    /// Echoメソッドを使用する時は、このインターフェースを継承
    /// Echoメソッドの仕様OK
    /// </summary>
    public interface IDebugEchoListner
    {
        /// <summary>
        /// エコーメソッドを使用する時は、このインターフェースを継承
        /// メソッドの仕様OK
        /// </summary>
        /// <param name="messageType">メッセージの種類（列挙）</param>
        /// <param name="text">メッセージの本文</param>
        void Echo(DebugCommandMessage messageType, string text);
    }
}
