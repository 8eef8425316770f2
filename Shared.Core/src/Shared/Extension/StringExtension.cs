/*
 * Adds a Contains overload that takes a StringComparison, so case can be ignored.
 */
using System;

namespace Shared.Extension
{
    public static class StringExtension
    {
        /// <summary>
        /// 文字列検索拡張メソッド：文字列に指定した文字列があるかを判定する(大文字小文字を無視しての判定が容易に行える)
        /// </summary>
        /// <param name="source">判定元文字列</param>
        /// <param name="toCheck">判定する文字列</param>
        /// <param name="comp">判定時の一致条件</param>
        /// <returns>ヒットしたら、true</returns>
        public static bool Contains(this string source, string toCheck, System.StringComparison comp)
        {
            // A null source makes the comparison null >= 0, which is false; "Hello" with "ELL" and
            // OrdinalIgnoreCase finds index 1 and gives true.
            return (source?.IndexOf(toCheck, comp) >= 0);
        }
    }
}
