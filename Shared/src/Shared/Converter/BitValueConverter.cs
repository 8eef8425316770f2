/*
 * Binds bits of a flags enum to booleans. Convert reports whether the parameter's bit is set in
 * the value, and ConvertBack writes that bit back into the value that Convert last saw.
 */
using System;
using System.Windows.Data;

namespace Shared.Converter {
    /// <summary>
    /// Converter for values with enummerated flags
    /// </summary>
    public class BitValueConverter : IValueConverter {
        public BitValueConverter() {}
        /// <summary>
        /// Holds the whole flag value from the latest Convert, so ConvertBack on this instance must
        /// follow a Convert.
        /// </summary>
        private int target;

        /// <summary>
        /// A = Converter.convert(B)
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var parameterInt = (int)parameter;
            target = (int)value;
            return (parameterInt & target) != 0;
        }

        /// <summary>
        /// A = B.convertBack()
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Clears the parameter's bit, then sets it again when value is true. E.g. target 5 and
            // parameter 4 give 1 for false and 5 for true, boxed as targetType.
            target &= ~(int)parameter;
            target |= (bool)value ? (int)parameter : 0;
            return Enum.ToObject(targetType, target);
        }
    }
}
