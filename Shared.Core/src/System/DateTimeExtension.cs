using System;
using System.Runtime.CompilerServices;

namespace System
{
    public static class DateTimeExtension
    {
        /// <summary>
        /// DateTimeをDateTimeString文字列に変換する
        /// </summary>
        /// <param name="dt">値</param>
        /// <returns>変換した文字列（文字列のDateTimeは、2024/12/06 13:25:10や、"2024/12/06 14:09:40 +09:00"のように"/"や":"の区切り文字記号を使用しません）</returns>
        public static string ToDateTimeString(this DateTime dt)
        {
            return $"{dt.Ticks}";
        }
        /// <summary>
        /// DateTimeString文字列をDateTimeに変換する
        /// </summary>
        /// <param name="str">文字列（文字列のDateTimeは、20241206132510や、"20241206140940+09:00"のように"/"や":"の区切り記号を使用しません）</param>
        /// <returns>変換した値</returns>
        public static DateTime FromDateTimeString(this string str)
        {
            return new DateTime(long.Parse(str));
        }
        /// <summary>
        /// "DateTime"の構造体を年×1000＋年間通算日（YYYYDDD）の数値に変換する
        /// </summary>
        /// <param name="dt">変換するDateTime"構造体</param>
        /// <returns>変換された数値</returns>
        /// 例：<code>DateTime dt = DateTime.Now; var lngDt = dt.ToDateLong();</code>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static long ToDateLong(this DateTime dt)
        {
            return ((dt.Year * 1000) + dt.DayOfYear);
        }
        /// <summary>
        /// "DateTime"?の構造体を年×1000＋年間通算日（YYYYDDD）の数値に変換する（nullの場合は0）
        /// </summary>
        /// <param name="dt">変換するDateTime"構造体</param>
        /// <returns>変換された数値</returns>
        /// 例：<code>DateTime? dt = DateTime.Now; var lngDt = dt.ToDateLong();</code>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static long ToDateLong(this DateTime? dt)
        {
            if (dt == null) { return 0; }
            return ((dt.Value.Year * 1000) + dt.Value.DayOfYear);
        }

    }
}
