/*
 * A WPF value converter that adds a numeric binding parameter to a double value and clamps the sum
 * at zero, so non-double input and ConvertBack both give 0.0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace FTM.Shared.Controls.WPFConverters
{
    public sealed class DoubleAdditionConverter : IValueConverter
    {
        public static DoubleAdditionConverter Instance { get; } = new DoubleAdditionConverter();


        private DoubleAdditionConverter() { }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                double doubleValue = (double)value;
                // The parameter is parsed with the binding's culture, so value 5 with parameter
                // "-8" gives Math.Max(0, -3) = 0.
                double doubleParameter = System.Convert.ToDouble(parameter, culture.NumberFormat);
                return Math.Max(0, doubleValue + doubleParameter);
            }

            return 0.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0.0;
        }
    }
}
