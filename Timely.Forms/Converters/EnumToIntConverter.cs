/*
 * Converts enum values to their integer values and back for data binding.
 */
namespace Timely.Forms.Converters
{
    using System;
    using System.Globalization;
    using Xamarin.Forms;

    public class EnumToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Enum @enum)
            {
                return System.Convert.ToInt32(@enum);
            }
            else
            {
                // Non-enum input, including null, maps to -1.
                return -1;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The enum type comes from the converter parameter, and the integer must name a
            // defined member of it; anything else throws.
            if (value is int && parameter is Type type && type.IsEnum && Enum.IsDefined(type, value))
            {
                return Enum.ToObject(type, (int)value);
            }
            else
            {
                throw new InvalidOperationException();
            }
        }
    }
}
