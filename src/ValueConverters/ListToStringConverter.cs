/*
 * Joins a bound list of strings into one string with one item per line, and splits edited text
 * back into a list for WPF data binding.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace BB2Replayer.ValueConverters
{
    [ValueConversion(typeof(List<string>), typeof(string))]
    public class ListToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding this converter to a property that is not a string throws instead of
            // converting.
            if (targetType != typeof(string))
            {
                throw new InvalidOperationException("The target must be a string");
            }

            return String.Join(Environment.NewLine, ((List<string>)value).ToArray());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(List<string>))
            {
                throw new InvalidOperationException("The target must be a List<string>");
            }

            // Listing Environment.NewLine first makes a two-character line break count as one
            // separator. StringSplitOptions.None keeps blank lines as empty entries, so "a\n\nb"
            // gives a, an empty string, then b.
            return ((string)value).Split(new string[] { Environment.NewLine, "\n", "\r" }, StringSplitOptions.None).ToList<string>();
        }
    }
}
