/*
 * Maps a Visibility binding value to a bool through three configured results, one for each
 * Visibility member. VisibleIsTrueInstance gives true only for Visible, and VisibleIsFalseInstance
 * gives false for Visible and true for Hidden and Collapsed. ConvertBack throws, so use it only in
 * one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FTM.Shared.Controls.WPFConverters
{
    public sealed class VisibilityToBooleanConverter : IValueConverter
    {
        public static VisibilityToBooleanConverter VisibleIsTrueInstance { get; } = new VisibilityToBooleanConverter(true, false, false);
        public static VisibilityToBooleanConverter VisibleIsFalseInstance { get; } = new VisibilityToBooleanConverter(false, true, true);


        public VisibilityToBooleanConverter(bool visibleBoolValue, bool hiddenBoolValue, bool collapsedBoolValue)
        {
            VisibleBoolValue = visibleBoolValue;
            HiddenBoolValue = hiddenBoolValue;
            CollapsedBoolValue = collapsedBoolValue;
        }


        public bool VisibleBoolValue { get; }
        public bool HiddenBoolValue { get; }
        public bool CollapsedBoolValue { get; }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing needs a boxed Visibility; null or another type throws before any case
            // is chosen.
            switch ((Visibility)value)
            {
                case Visibility.Visible:
                    return VisibleBoolValue;
                case Visibility.Hidden:
                    return HiddenBoolValue;
                case Visibility.Collapsed:
                    return CollapsedBoolValue;
                default:
                    // Reached only for integers cast to Visibility outside the three defined
                    // members.
                    throw new NotImplementedException("Unknown visibility value!");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
