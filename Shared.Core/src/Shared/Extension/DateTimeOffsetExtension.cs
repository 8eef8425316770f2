/*
 * Turns a DateTimeOffset into the text "ticks,offsetTicks" and back, keeping both the clock ticks
 * and the offset exactly.
 */
using System;

namespace Shared.Extension
{
    public static class DateTimeOffsetExtension
    {
        /// <summary>
        /// DateTimeOffsetをDateTimeOffsetString文字列に変換する
        /// </summary>
        /// <param name="dto">値</param>
        /// <returns>変換した文字列（文字列のⅮateTimeは、2024/12/06 13:25:10や、"2024/12/06 14:09:40 +09:00"のように"/"や":"の区切り文字記号を使用しません）</returns>
        public static string ToDateTimeOffsetString(this DateTimeOffset dto)
        {
            // A +09:00 offset is 324000000000 ticks, so that number becomes the second part.
            return $"{dto.Ticks},{dto.Offset.Ticks}";
        }
        /// <summary>
        /// DateTimeOffsetString文字列をDateTimeOffsetに変換する
        /// </summary>
        /// <param name="str">文字列（文字列のDateTimeは、20241206132510や、"20241206140940+09:00"のように"/"や":"の区切り記号を使用しません）</param>
        /// <returns>変換した値</returns>
        public static DateTimeOffset FromDateTimeOffsetString(this string str)
        {
            var dt = str.Split(',');
            // Needs a comma and two integers: without a comma dt[1] throws
            // IndexOutOfRangeException, and non-numeric parts throw FormatException.
            return new DateTimeOffset(long.Parse(dt[0]),new TimeSpan(long.Parse(dt[1])));
        }
    }
}
