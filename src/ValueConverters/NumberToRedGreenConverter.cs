/*
 * Chooses a brush for a bound number from the current theme: the negative colour below zero, the
 * positive colour above zero, and the foreground colour at zero, for one-way display only.
 */
using System;
using System.Globalization;

using System.Windows.Data;
using System.Windows.Media;

namespace BB2Replayer.ValueConverters
{
    public class NumberToRedGreenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            App app = System.Windows.Application.Current as App;

            SolidColorBrush scb = new SolidColorBrush((Color)ColorConverter.ConvertFromString(app.Settings.Theme.Foreground));

            double number = 0;
            // TryParse reads value.ToString() with the current culture, not the culture argument.
            // Text that does not parse leaves number at 0 and keeps the foreground brush; "-3"
            // gives the NegativeNumber brush.
            Double.TryParse(value.ToString(), out number);

            if (number < 0)
            {
                scb = new SolidColorBrush((Color)ColorConverter.ConvertFromString(app.Settings.Theme.NegativeNumber));
            }
            else if (number > 0)
            {
                scb = new SolidColorBrush((Color)ColorConverter.ConvertFromString(app.Settings.Theme.PositiveNumber));
            }

            return scb;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
