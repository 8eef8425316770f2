/*
 * Dapper type handler that converts database values to DateTimeOffset and back. It treats stored
 * times as wall-clock times in the machine's local zone at that zone's standard offset. Parse
 * sends the raw value through TryGetDateTime, which accepts a DateTime, a date string or an
 * integer count of seconds since 1970, and then attaches the offset. SetValue does the reverse and
 * writes a plain DateTime.
 */
using Dapper;
using System;
using System.Data;

namespace Shared.Data
{
    public class DateTimeOffsetTypeHandler : SqlMapper.TypeHandler<DateTimeOffset>
    {
        public static DateTimeOffsetTypeHandler Default { get; } = new DateTimeOffsetTypeHandler();
        

        static readonly TimeZoneInfo databaseTimeZone = TimeZoneInfo.Local;
        static readonly DateTime unixOrigin = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        public DateTimeOffsetTypeHandler()
        {
        }

        public override DateTimeOffset Parse(object value)
        {
            DateTime dateTimeValue;
            if (!TryGetDateTime(value, out dateTimeValue))
            {
                throw new InvalidOperationException(string.Format("Unable to parse value {0} as DateTimeOffset", value));
            }
            // Attaching a positive offset to a time at or before the minimum UTC instant would be
            // out of range. Such times are therefore returned as DateTimeOffset.MinValue.
            if (dateTimeValue.ToUniversalTime() <= DateTimeOffset.MinValue.UtcDateTime)
            {
                return DateTimeOffset.MinValue;
            }

            // BaseUtcOffset ignores daylight saving. In a zone at +01:00 that has summer time, a
            // stored 12:00 is read as 12:00+01:00 all year.
            return new DateTimeOffset(dateTimeValue, databaseTimeZone.BaseUtcOffset);
        }

        public override void SetValue(IDbDataParameter parameter, DateTimeOffset value)
        {
            // Example: with a base offset of +09:00, 03:00+00:00 becomes 12:00. Only that DateTime
            // is sent, and the offset is dropped.
            DateTime dt = value.ToOffset(databaseTimeZone.BaseUtcOffset).DateTime;
            parameter.Value = dt;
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
                dateTimeValue = DateTime.Parse(txt);
                return true;
            }

            long ticks;
            // Numbers are read as Unix seconds, so 86400 becomes 1970-01-02 00:00. A malformed
            // string never reaches this point because DateTime.Parse above throws FormatException.
            if (long.TryParse(value?.ToString() ?? string.Empty, out ticks))
            {
                dateTimeValue = unixOrigin.AddSeconds(ticks);

                return true;
            }

            float dblValue;
            if (float.TryParse(value?.ToString() ?? string.Empty, out dblValue))
            {
                throw new InvalidOperationException("Unsupported Sqlite datetime type, REAL.");
            }

            return false;
        }
    }
}
