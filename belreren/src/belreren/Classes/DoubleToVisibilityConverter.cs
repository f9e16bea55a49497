/*
 * Shows a bound double as Visible only inside the inclusive range 0 to 100, and hides it
 * otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace belreren.Classes
{
    [ValueConversion(typeof(double), typeof(Visibility))]
    public sealed class DoubleToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any non-double value hides the element.
            if (!(value is double d))
                return Visibility.Hidden;

            // Example: 100 stays Visible, while 100.5 or -1 gives Hidden.
            return (d > 100 || d < 0) ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0d;
        }

    }

}
