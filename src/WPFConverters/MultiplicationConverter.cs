/*
 * Multiplies the bound value by a numeric binding parameter in decimal arithmetic and converts the
 * product to the binding's target type; ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace FTM.Shared.Controls.WPFConverters
{
    public class MultiplicationConverter : IValueConverter
    {
        public static MultiplicationConverter Instance { get; } = new MultiplicationConverter();


        private MultiplicationConverter() { }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both operands are parsed with the invariant culture, so a string parameter needs '.'
            // as its decimal separator whatever the UI culture: "1.5" times 4 gives 6.
            var convertedValue = System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            var convertedParameter = System.Convert.ToDecimal(parameter, CultureInfo.InvariantCulture);

            return System.Convert.ChangeType(convertedValue * convertedParameter, targetType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
