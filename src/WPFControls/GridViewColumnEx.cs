/*
 * Extends a GridView column with MinWidth and MaxWidth and keeps Width clamped between them.
 * Setting Width runs CoerceWidthValue, and changing either limit runs OnWidthLimitChanged, which
 * coerces Width again. Negative limits fail validation.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FTM.Shared.Controls.WPFControls
{
    /// <summary>
    /// Represents a column in a GridView control. With support of MinWidth and MaxWidth.
    /// </summary>
    public class GridViewColumnEx : GridViewColumn
    {
        /// <summary>
        /// new constructor
        /// </summary>
        static GridViewColumnEx()
        {
            MinWidthProperty = DependencyProperty.Register("MinWidth", typeof(double),
                                    typeof(GridViewColumnEx),
                                    new PropertyMetadata((double)0, OnWidthLimitChanged),
                                    IsMinWidthValid);
            MaxWidthProperty = DependencyProperty.Register("MaxWidth", typeof(double),
                                    typeof(GridViewColumnEx),
                                    new PropertyMetadata(double.PositiveInfinity, OnWidthLimitChanged),
                                    IsMaxWidthValid);

            // Width keeps NaN (automatic sizing) as its default but gains the clamping coercion
            // for this type only.
            WidthProperty.OverrideMetadata(typeof(GridViewColumnEx),
                                    new PropertyMetadata(double.NaN, null, CoerceWidthValue));
        }

        private static object CoerceWidthValue(DependencyObject d, object baseValue)
        {
            double width = (double)baseValue;
            double minWidth = (double)d.GetValue(MinWidthProperty);
            double maxWidth = (double)d.GetValue(MaxWidthProperty);
            // Example: width 50, min 80, max 200 gives Max(50,80)=80, then Min(80,200)=80. If min
            // exceeds max (min 300, max 200, width 250), the result is Min(300,200)=200, so
            // MaxWidth wins. A NaN width stays NaN, because Math.Max and Math.Min return NaN when
            // either argument is NaN.
            return Math.Min(Math.Max(width, minWidth), maxWidth);
        }

        /// <summary>
        /// Width is coerced again whenever a limit changes, so the limits hold whatever order the
        /// three are set in.
        /// </summary>
        private static void OnWidthLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(WidthProperty);
        }

        public static readonly DependencyProperty MinWidthProperty;
        public double MinWidth
        {
            get { return (double)GetValue(MinWidthProperty); }
            set { SetValue(MinWidthProperty, value); }
        }
        private static bool IsMinWidthValid(object value)
        {
            // NaN fails this test, so MinWidth rejects it; a failed validation makes the set throw
            // ArgumentException.
            return (double)value >= 0.0;
        }

        public static readonly DependencyProperty MaxWidthProperty;
        public double MaxWidth
        {
            get { return (double)GetValue(MaxWidthProperty); }
            set { SetValue(MaxWidthProperty, value); }
        }
        private static bool IsMaxWidthValid(object value)
        {
            // PositiveInfinity passes, which is what lets the default leave Width unbounded above.
            return (double)value >= 0.0;
        }
    }
}
