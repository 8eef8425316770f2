/*
 * XAML markup extension that builds a one-way MultiBinding from a format and its arguments, each
 * of which may be a binding or a constant. A string format becomes the MultiBinding's
 * StringFormat. A bound format is added as the first child binding, and the nested
 * BoundFormatConverter then formats the remaining values with it. One static converter instance is
 * shared by every extension instance.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace Shared.Extension
{
    public class FormatExtension : MarkupExtension
    {
        private static IMultiValueConverter converter_ = new BoundFormatConverter();
        public class BoundFormatConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values.Length == 0)
                {
                    // The first value is always taken as the format string, so at least one value
                    // is required.
                    throw new ArgumentException("values must have at least one element", nameof(parameter));
                }
                var formatString = values[0].ToString();
                try
                {
                    // Up to three arguments are passed to string.Format directly; more are passed
                    // as an array of all but the first value. E.g. ["{0} of {1}", 3, 5] gives "3
                    // of 5".
                    switch (values.Length)
                    {
                        case 1:
                            return formatString;
                        case 2:
                            return string.Format(formatString, values[1]);
                        case 3:
                            return string.Format(formatString, values[1], values[2]);
                        case 4:
                            return string.Format(formatString, values[1], values[2], values[3]);
                        default:
                            return string.Format(formatString, values.Skip(1).ToArray());
                    }
                }
                catch (FormatException)
                {
                    // When placeholders outnumber the values, e.g. "{0} {1}" with one value, the
                    // format comes back marked with [FormatError] instead of throwing.
                    return "[FormatError]" + formatString;
                }
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                // Only one-way use is supported, matching the OneWay MultiBinding built below.
                throw new NotSupportedException();
            }
        }

        public FormatExtension(object format, object arg1) : this(format, new[] { arg1 }) { }
        public FormatExtension(object format, object arg1, object arg2) : this(format, new[] { arg1, arg2 }) { }
        public FormatExtension(object format, object arg1, object arg2, object arg3) : this(format, new[] { arg1, arg2, arg3 }) { }
        private readonly object format_;
        private readonly object[] extensionArgs_;

        public FormatExtension(object format, object[] args)
        {
            // Any other format is rejected at construction, because ProvideValue handles only
            // these two cases.
            if (!(format is string) && !(format is BindingBase))
            {
                throw new ArgumentException("format must be string or binding", nameof(format));
            }
            format_ = format;
            extensionArgs_ = args;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var mBinding = new MultiBinding { Mode = BindingMode.OneWay };
            if (format_ is BindingBase)
            {
                mBinding.Bindings.Add((BindingBase)format_);
                mBinding.Converter = converter_;
            }
            else
            {
                mBinding.StringFormat = format_.ToString();
            }
            // Argument order sets the placeholder numbers. With a bound format, the i-th argument
            // fills {i}, because the format itself is value 0 in the converter.
            foreach (var arg in extensionArgs_)
            {
                // A constant is wrapped in a Binding whose Source is the value itself, so it takes
                // part in the MultiBinding like a bound value.
                var binding = arg as BindingBase ?? new Binding { Source = arg };
                mBinding.Bindings.Add(binding);
            }
            // Returns what the MultiBinding provides for this target, so the property stays bound
            // and updates instead of receiving one fixed string.
            return mBinding.ProvideValue(serviceProvider);
        }
    }
}
