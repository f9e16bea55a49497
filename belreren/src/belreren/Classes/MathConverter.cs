/*
 * Applies Operation to a bound number and the converter parameter, both read as doubles in
 * invariant culture, for one-way bindings only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace belreren.Classes
{
    public sealed class MathConverter : IValueConverter
    {
        static readonly CultureInfo InvariantCulture = CultureInfo.InvariantCulture;

        public MathOperation Operation { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DoConvert(value, parameter, Operation);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        static object DoConvert(object value, object parameter, MathOperation operation)
        {
            // Missing or unset inputs return Binding.DoNothing, which leaves the target's current
            // value in place.
            if (value == null || parameter == null || value == DependencyProperty.UnsetValue || parameter == DependencyProperty.UnsetValue
                || value == DBNull.Value || parameter == DBNull.Value)
            {
                return Binding.DoNothing;
            }

            // A value that is not IConvertible or cannot become a double throws here and ends in
            // DoNothing.
            try
            {
                var left = ToDouble(value);
                var right = ToDouble(parameter);

                switch (operation)
                {
                    case MathOperation.Add:
                        return left + right;
                    case MathOperation.Divide:
                        // Example: 10 with parameter 4 gives 2.5, while a parameter of 0 or below
                        // gives DoNothing.
                        return right > 0 ? left / right : Binding.DoNothing;
                    case MathOperation.Multiply:
                        return left * right;
                    case MathOperation.Subtract:
                        return left - right;
                }
            }
            catch
            {
            }

            // Reached on failure, or for an operation the switch does not list.
            return Binding.DoNothing;
        }

        public static double ToDouble(object value)
        {
            if (value == null)
                return 0;

            // Strings parse with invariant rules, so "0.5" reads as one half in any UI culture.
            return ((IConvertible)value).ToDouble(InvariantCulture);
        }
    }
}
