/*
 * Turns an expression string into a FormattedString for display, with runs of digits in white and
 * every other character in dark orange. The group separator comes from the resolved button
 * service, so a grouped number such as 1,234 stays one white span.
 */
namespace Timely.Forms.Converters
{
    using System;
    using System.Globalization;
    using Timely.Forms.Services;
    using Xamarin.Forms;

    public class ExpToFormattedConverter : IValueConverter
    {
        /// <summary>
        /// Resolved through the DependencyService on first use rather than when the converter is
        /// constructed.
        /// </summary>
        private readonly Lazy<IButtonService> _buttonService = new Lazy<IButtonService>(() => DependencyService.Resolve<IButtonService>());

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var formatted = new FormattedString();
            // Null, non-string or empty input gives an empty FormattedString.
            if (value is string exp && !string.IsNullOrEmpty(exp))
            {
                for (int i = 0; i < exp.Length; i++)
                {
                    if (char.IsDigit(exp[i]))
                    {
                        int digits = 1;
                        // A run starts at a digit and continues over digits and group separators,
                        // and any other character ends it. For "12+3" this yields the spans "12",
                        // "+" and "3".
                        for (int j = i + 1; j < exp.Length; ++j)
                        {
                            var c = exp[j];
                            if (!char.IsDigit(c) && c != _buttonService.Value.GroupSeparator)
                            {
                                break;
                            }

                            ++digits;
                        }

                        var span = new Span { TextColor = Color.White, Text = string.Empty };
                        formatted.Spans.Add(span);
                        span.Text = exp.Substring(i, digits);
                        // Skips past the run; the loop's own increment then moves to the next
                        // unread character.
                        i += digits - 1;
                    }
                    else
                    {
                        var span = new Span { TextColor = Color.DarkOrange, Text = string.Empty };
                        formatted.Spans.Add(span);
                        span.Text = exp.Substring(i, 1);
                    }
                }
            }

            return formatted;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
