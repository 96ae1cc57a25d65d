/*
 * Converts double binding values between device-independent pixels and points, handing the
 * arithmetic to TransformUtils. Each of the two shared instances fixes one direction, and
 * ConvertBack swaps From and To, so an instance converts both ways. The private static Convert
 * picks a branch by source unit and then by target unit. When both units match, the value comes
 * back unchanged.
 */
using FTM.Shared.Controls.WPFUtils;

using System;
using System.Globalization;
using System.Windows.Data;

namespace FTM.Shared.Controls.WPFConverters
{
    public sealed class MeasureUnitConverter : IValueConverter
    {
        public enum MeasureUnit { DIP, Point }

        public static MeasureUnitConverter DipToPointInstance { get; } = new MeasureUnitConverter(MeasureUnit.DIP, MeasureUnit.Point);
        public static MeasureUnitConverter PointToDipInstance { get; } = new MeasureUnitConverter(MeasureUnit.Point, MeasureUnit.DIP);

        private MeasureUnitConverter(MeasureUnit from, MeasureUnit to)
        {
            From = from;
            To = to;
        }


        public MeasureUnit From { get; }
        public MeasureUnit To { get; }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, From, To);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, To, From);
        }


        /// <summary>
        /// Unboxes value straight to double, so an int, a string or null throws
        /// InvalidCastException or NullReferenceException; targetType, parameter and culture play
        /// no part.
        /// </summary>
        private static object Convert(object value, MeasureUnit from, MeasureUnit to)
        {
            switch (from)
            {
                case MeasureUnit.DIP:
                    return ConvertFromDIP((double)value, to);
                case MeasureUnit.Point:
                    return ConvertFromPoint((double)value, to);
                default:
                    // Reached only for enum values outside the two declared members; the inner
                    // switches throw the same way.
                    throw new NotImplementedException();
            }
        }

        private static object ConvertFromDIP(double value, MeasureUnit to)
        {
            switch (to)
            {
                case MeasureUnit.DIP:
                    return value;
                case MeasureUnit.Point:
                    return TransformUtils.DipToPoint(value);
                default:
                    throw new NotImplementedException();
            }
        }
        private static object ConvertFromPoint(double value, MeasureUnit to)
        {
            switch (to)
            {
                case MeasureUnit.DIP:
                    return TransformUtils.PointToDip(value);
                case MeasureUnit.Point:
                    return value;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
