using System;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// Enum of Judgment result.
    /// 
    /// 判定結果
    /// </summary>
    public enum JudgmentResult
    {
        // 成功
        Success,

        // 失敗
        Failure,
    }
}
