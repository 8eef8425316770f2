using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Shared.Converter
{
    /// <summary>
    /// double (or double?) to text and back; text that is not a number leaves the source as it is,
    /// and empty text gives null.
    /// </summary>
    public class DoubleToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => System.Convert.ToString(value, culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => string.IsNullOrWhiteSpace(value as string) ? null
             : double.TryParse((string)value, NumberStyles.Float, culture, out var d) ? d : Binding.DoNothing;
    }

    /// <summary>
    /// int to text and back; text that is not a whole number leaves the source as it is.
    /// </summary>
    public class IntToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => System.Convert.ToString(value, culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => int.TryParse(value as string, NumberStyles.Integer, culture, out var i) ? i : Binding.DoNothing;
    }

    /// <summary>
    /// Point to "X,Y" text and back; other text leaves the source as it is.
    /// </summary>
    public class PointToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Point pt ? $"{pt.X},{pt.Y}" : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parts = (value as string)?.Split(',');
            return parts?.Length == 2 && double.TryParse(parts[0], out var x) && double.TryParse(parts[1], out var y)
                ? new Point(x, y) : Binding.DoNothing;
        }
    }

    /// <summary>
    /// Checks a radio button when the bound enum value equals the ConverterParameter, and sets
    /// that value when the button is checked.
    /// </summary>
    public class EnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Equals(value, parameter);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is true ? parameter : Binding.DoNothing;
    }
}
