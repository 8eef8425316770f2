/*
 * Dapper type handler for nullable DateTime. It accepts the same kinds of input as the
 * DateTimeOffset handler but keeps the value as a plain DateTime with no zone conversion. Strings
 * are parsed in two parts so that a fractional-second tail is added as rounded ticks. A failure in
 * the string path returns false, and Parse then throws InvalidOperationException.
 */
using Dapper;
using System;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Shared.Data
{
    public class DateTimeTypeHandler : SqlMapper.TypeHandler<DateTime?>
 {   
        public static DateTimeTypeHandler Default { get; } = new DateTimeTypeHandler();
        

        static readonly TimeZoneInfo databaseTimeZone = TimeZoneInfo.Local;
        static readonly DateTime unixOrigin = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        static System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("ja-JP");

        public DateTimeTypeHandler()
        {
        }

        public override DateTime? Parse(object value)
        {
            DateTime dateTimeValue;
            if (!TryGetDateTime(value, out dateTimeValue))
            {
                throw new InvalidOperationException(string.Format("Unable to parse value {0} as DateTimeOffset", value));
            }
            // Values at or before the minimum UTC instant are returned as DateTime.MinValue.
            if (dateTimeValue.ToUniversalTime() <= DateTimeOffset.MinValue.UtcDateTime)
            {
                return DateTime.MinValue;
            }

            return dateTimeValue;
        }

        public override void SetValue(IDbDataParameter parameter, DateTime? value)
        {
            // A null value is sent as DBNull.Value, which the provider writes as SQL NULL.
            parameter.Value = value.HasValue ? value.Value : DBNull.Value;
        }

        bool TryGetDateTime(object value, out DateTime dateTimeValue)
        {
            dateTimeValue = new DateTime();
            if (value is DateTime)
            {
                dateTimeValue = (DateTime)value;

                return true;
            }

            string txt = value as string;
            if (txt != null)
            {               
                try
                {
                    string wholePart;
                    string fractionPart;
                    // The split is at the first dot, and the fraction keeps that dot. Example:
                    // "2020-01-02 03:04:05.25" becomes "2020-01-02 03:04:05" and ".25". Without a
                    // dot, the fraction is "0".
                    if (txt.Contains('.'))
                    {
                        wholePart = txt.Substring(0, txt.IndexOf('.'));
                        fractionPart = txt.Substring(txt.IndexOf('.'));
                    }
                    else
                    {
                        wholePart = txt;
                        fractionPart = "0";
                    }

                    dateTimeValue = DateTime.Parse(wholePart, CultureInfo.InvariantCulture);
                    // Continuing the example: 0.25 × 10,000,000 ticks per second adds 2,500,000
                    // ticks, which is 250 ms.
                    dateTimeValue = dateTimeValue.AddTicks((long)Math.Round(double.Parse(fractionPart, CultureInfo.InvariantCulture) * TimeSpan.TicksPerSecond));
                    return true;
                }
                catch
                {
                    // Any exception from either parse, including one from an unreadable fraction,
                    // becomes false here.
                    return false;
                }
                
            }

            long ticks;
            if (long.TryParse(value?.ToString() ?? string.Empty, out ticks))
            {
                dateTimeValue = unixOrigin.AddSeconds(ticks);

                return true;
            }

            float dblValue;
            // Only values that are neither strings nor DateTime reach this check. For example, a
            // double 1.5 fails the long parse and throws here.
            if (float.TryParse(value?.ToString() ?? string.Empty, out dblValue))
            {
                throw new InvalidOperationException("Unsupported Sqlite datetime type, REAL.");
            }

            return false;
        }
    }
}
