#region Using

using System;
using System.Text;

#endregion

namespace WELBEDOR
{
    /// <summary>
    /// StringBuilderに数値を追加する拡張メソッドを提供します。
    /// ToString()を使わないため、毎フレーム呼んでもガベージが発生しません。
    /// </summary>
    public static class StringBuilderExtensions
    {
        #region フィールド

        /// <summary>
        /// 数値を文字にするための作業用バッファ
        /// </summary>
        static readonly char[] numberBuffer = new char[64];

        /// <summary>
        /// 10の累乗（小数点以下の桁数用）
        /// </summary>
        static readonly ulong[] powerOfTen =
        {
            1, 10, 100, 1000, 10000, 100000, 1000000, 10000000,
        };

        #endregion

        #region メソッド

        /// <summary>
        /// 整数を追加します。
        /// </summary>
        /// <param name="builder">追加先</param>
        /// <param name="number">追加する数値</param>
        public static void AppendNumber(this StringBuilder builder, int number)
        {
            // Widened to long first, so int.MinValue can be negated.
            long value = number;
            AppendDigits(builder, value < 0, (ulong)Math.Abs(value), 0, AppendNumberOptions.None);
        }

        /// <summary>
        /// 小数を指定した桁数で追加します。
        /// </summary>
        /// <param name="builder">追加先</param>
        /// <param name="number">追加する数値</param>
        /// <param name="decimalCount">小数点以下の桁数</param>
        public static void AppendNumber(this StringBuilder builder, float number, int decimalCount)
        {
            AppendNumber(builder, number, decimalCount, AppendNumberOptions.None);
        }

        /// <summary>
        /// 小数を指定した桁数とオプションで追加します。
        /// </summary>
        /// <param name="builder">追加先</param>
        /// <param name="number">追加する数値</param>
        /// <param name="decimalCount">小数点以下の桁数（0～7）</param>
        /// <param name="options">符号・桁区切りのオプション</param>
        public static void AppendNumber(this StringBuilder builder, float number, int decimalCount, AppendNumberOptions options)
        {
            // The value is scaled to a whole number of the last decimal place and rounded half away
            // from zero, so 35.25 with one decimal becomes 353 and is written "35.3".
            double scaled = Math.Round(Math.Abs((double)number) * powerOfTen[decimalCount], MidpointRounding.AwayFromZero);
            AppendDigits(builder, number < 0, (ulong)scaled, decimalCount, options);
        }

        /// <summary>
        /// 数値を右から順にバッファへ書き、まとめて追加します。
        /// </summary>
        /// <param name="builder">追加先</param>
        /// <param name="isNegative">負の数か</param>
        /// <param name="number">符号を除いた数値（小数点以下の桁も含む）</param>
        /// <param name="decimalCount">小数点以下の桁数</param>
        /// <param name="options">符号・桁区切りのオプション</param>
        static void AppendDigits(StringBuilder builder, bool isNegative, ulong number, int decimalCount, AppendNumberOptions options)
        {
            // A value that rounds to zero gets no sign, so -0.01 with one decimal is "0.0".
            bool isZero = (number == 0);
            int index = numberBuffer.Length;

            //小数部
            for (int i = 0; i < decimalCount; i++)
            {
                numberBuffer[--index] = (char)('0' + (int)(number % 10));
                number /= 10;
            }
            if (decimalCount > 0)
            {
                numberBuffer[--index] = '.';
            }

            //整数部(0でも1桁は書く)
            int digitCount = 0;
            do
            {
                // NumberGroup puts a comma before every third digit: 1234567 is "1,234,567".
                if ((options & AppendNumberOptions.NumberGroup) != 0 && digitCount > 0 && digitCount % 3 == 0)
                {
                    numberBuffer[--index] = ',';
                }
                numberBuffer[--index] = (char)('0' + (int)(number % 10));
                number /= 10;
                digitCount++;
            }
            while (number > 0);

            //符号
            if (isNegative && !isZero)
            {
                numberBuffer[--index] = '-';
            }
            else if ((options & AppendNumberOptions.PositiveSign) != 0 && !isZero)
            {
                numberBuffer[--index] = '+';
            }

            builder.Append(numberBuffer, index, numberBuffer.Length - index);
        }

        #endregion
    }
}
