using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace AppCore.Converters
{
    /// <summary>
    /// Formats the value with the parameter as a composite format ("Remaining: ${0:0.00}"); with no parameter, the value's text.
    /// </summary>
    public class StringFormatValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var format = parameter as string;
            if (string.IsNullOrEmpty(format))
            {
                return value?.ToString() ?? string.Empty;
            }

            if (!format.Contains("{"))
            {
                format = "{0:" + format + "}";
            }

            try
            {
                return string.Format(culture ?? CultureInfo.CurrentCulture, format, value);
            }
            catch (FormatException)
            {
                return value?.ToString() ?? string.Empty;
            }
        }
    }
}
