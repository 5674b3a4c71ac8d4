/*
 * Bit flags for appending numbers; members combine with bitwise OR, so PositiveSign | NumberGroup
 * is 3.
 */
#region Using

using System;

#endregion

namespace WELBEDOR
{
    /// <summary>
    /// Xboxアプリケーションの数値変換のオプションを提供します。
    /// このオプションは列挙型として実装されています。
    /// </summary>
    [FlagsAttribute]
    public enum AppendNumberOptions
    {
        None = 0x00000000,
        PositiveSign = 0x00000001,
        NumberGroup = 0x00000002
    }
}
