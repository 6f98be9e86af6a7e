/*
 * Formats integers as text for bindings and parses text back to an integer.
 */
namespace Timely.Forms.Converters
{
    using System;
    using System.Globalization;
    using Xamarin.Forms;

    public class IntToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = string.Empty;
            if (value is int intValue)
            {
                // A string converter parameter is used as a numeric format, so "D2" turns 5 into
                // "05". Non-int values give an empty string.
                text = parameter is string format ? intValue.ToString(format) : intValue.ToString();
            }

            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or unparsable text gives null.
            return int.TryParse(value?.ToString(), out var result) ? result : (int?)null;
        }
    }
}
