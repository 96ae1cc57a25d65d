/*
 * Maps a string binding value to a Visibility, with one configurable result each for a null
 * string, an empty string and any other string. The two shared instances cover common cases: one
 * collapses only null, the other collapses null and empty. The public constructor builds other
 * mappings. ConvertBack throws, so the converter fits only one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FTM.Shared.Controls.WPFConverters
{
    public sealed class StringToVisibilityConverter : IValueConverter
    {
        public static StringToVisibilityConverter NullStringIsCollapsedInstance { get; } = new StringToVisibilityConverter(Visibility.Collapsed, Visibility.Visible, Visibility.Visible);
        public static StringToVisibilityConverter NullEmptyStringIsCollapsedInstance { get; } = new StringToVisibilityConverter(Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible);


        public StringToVisibilityConverter(Visibility nullStringVisibility, Visibility emptyStringVisibility, Visibility nonNullEmptyStringVisibility)
        {
            NullStringVisibility = nullStringVisibility;
            EmptyStringVisibility = emptyStringVisibility;
            NonNullEmptyStringVisibility = nonNullEmptyStringVisibility;
        }


        public Visibility NullStringVisibility { get; }
        public Visibility EmptyStringVisibility { get; }
        /// <summary>
        /// Returned for any string of length one or more, including one made only of whitespace.
        /// </summary>
        public Visibility NonNullEmptyStringVisibility { get; }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws InvalidCastException for a non-string value, while null passes and
            // selects NullStringVisibility.
            string stringValue = (string)value;
            if (stringValue == null)
                return NullStringVisibility;

            if (stringValue.Length == 0)
                return EmptyStringVisibility;

            return NonNullEmptyStringVisibility;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
