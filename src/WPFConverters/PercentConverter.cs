/*
 * Scales a double binding value by a factor passed as the binding parameter: value 200 with
 * parameter "0.25" gives 50. Non-double values give 0.0, and ConvertBack always returns 0.0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace FTM.Shared.Controls.WPFConverters
{
    public sealed class PercentConverter : IValueConverter
    {
        public static PercentConverter Instance { get; } = new PercentConverter();


        private PercentConverter() { }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                double doubleValue = (double)value;
                // The parameter is parsed with the binding's culture, so its decimal separator
                // follows that culture.
                double doubleParameter = System.Convert.ToDouble(parameter, culture.NumberFormat);
                return doubleValue * doubleParameter;
            }

            return 0.0;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0.0;
        }
    }
}
