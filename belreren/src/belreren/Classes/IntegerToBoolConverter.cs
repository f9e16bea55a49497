/*
 * Maps a bound integer to true when it is positive, and maps true back to the binding's converter
 * parameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace belreren.Classes
{
    [System.Windows.Data.ValueConversion(typeof(int), typeof(bool))]
    public class IntegerToBoolConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && ((int)value > 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // False or null returns UnsetValue, so no value is produced for the source.
            return value != null && (bool)value ? parameter : DependencyProperty.UnsetValue;
        }
    }
}
