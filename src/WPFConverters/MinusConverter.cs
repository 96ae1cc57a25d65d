/*
 * Subtracts a numeric binding parameter from the bound value in decimal arithmetic and converts
 * the difference to the binding's target type; ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace FTM.Shared.Controls.WPFConverters
{
    public class MinusConverter : IValueConverter
    {
        public static MinusConverter Instance { get; } = new MinusConverter();


        private MinusConverter() { }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var decimalValue = System.Convert.ToDecimal(value);
            var decimalParameter = System.Convert.ToDecimal(parameter);

            // For a double target, value 10 and parameter "3" give 7.0; parsing uses the current
            // thread culture, not the culture argument.
            return System.Convert.ChangeType(decimalValue - decimalParameter, targetType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
