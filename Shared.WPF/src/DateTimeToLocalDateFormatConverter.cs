/*
 * One-way WPF converter that shows dates as a short date string and leaves other values as text.
 */
using System;
using System.Windows.Data;

namespace Shared.WPF
{
    public class DateTimeToLocalDateFormatConverter : IValueConverter
    {
        #region IValueConverter メンバ

        /// <summary>
        /// Null stays null. DateTime values are formatted as they are, and DateTimeOffset values
        /// are first moved to local time. ToShortDateString uses the thread's current culture, not
        /// the culture argument. Any other value falls back to ToString.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToShortDateString();
            }
            if (value is DateTimeOffset)
            {
                return ((DateTimeOffset)value).LocalDateTime.ToShortDateString();
            }

            return value.ToString();
        }

        /// <summary>
        /// Throws on every call, so a binding can only use this converter one way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
