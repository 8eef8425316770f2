/*
 * Negates a boolean in both directions, so either way round gives the same result; any value that
 * is not a bool converts to null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Shared.Converter
{
    public class BoolInvertConverter : IValueConverter
    {
        public BoolInvertConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
                return !(bool)value;
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
                return !(bool)value;
            return null;
        }
    }
}
