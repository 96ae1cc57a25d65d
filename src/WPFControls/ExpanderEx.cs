/*
 * Declares an Expander whose default look is taken from a style keyed by its own type, plus four
 * Style-typed dependency properties for the up, down, left and right toggle-button variants. The
 * class only stores these four styles; it never reads them itself, so they take effect only where
 * a template or style binds to them. Each defaults to null until set in XAML, a style or code.
 */
using System.Windows;
using System.Windows.Controls;

namespace FTM.Shared.Controls.WPFControls
{
    /// <summary>
    /// An Expander with back-down, back-up, back-left and back-right button style.
    /// </summary>
    public class ExpanderEx : Expander
    {
        static ExpanderEx()
        {
            // Without this override the control would keep Expander's default style key, and WPF
            // would look up Expander's theme style instead of one keyed by typeof(ExpanderEx).
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExpanderEx),
                new FrameworkPropertyMetadata(typeof(ExpanderEx)));
        }

        // The style of up-style toggle button
        public static readonly DependencyProperty ToggleButtonUpStyleProperty =
            DependencyProperty.Register("ToggleButtonUpStyle", typeof(Style), typeof(ExpanderEx),
            new PropertyMetadata(null));

        /// <summary>
        /// The CLR wrappers only forward to GetValue and SetValue, because XAML, bindings and
        /// styles set the dependency property directly and bypass the wrapper. Any logic added to a
        /// setter would be skipped in those cases.
        /// </summary>
        public Style ToggleButtonUpStyle
        {
            get { return (Style)GetValue(ToggleButtonUpStyleProperty); }
            set { SetValue(ToggleButtonUpStyleProperty, value); }
        }

        // The style of down-style toggle button
        public static readonly DependencyProperty ToggleButtonDownStyleProperty =
            DependencyProperty.Register("ToggleButtonDownStyle", typeof(Style), typeof(ExpanderEx),
            new PropertyMetadata(null));

        public Style ToggleButtonDownStyle
        {
            get { return (Style)GetValue(ToggleButtonDownStyleProperty); }
            set { SetValue(ToggleButtonDownStyleProperty, value); }
        }

        // The style of left-style toggle button
        public static readonly DependencyProperty ToggleButtonLeftStyleProperty =
            DependencyProperty.Register("ToggleButtonLeftStyle", typeof(Style), typeof(ExpanderEx),
            new PropertyMetadata(null));

        public Style ToggleButtonLeftStyle
        {
            get { return (Style)GetValue(ToggleButtonLeftStyleProperty); }
            set { SetValue(ToggleButtonLeftStyleProperty, value); }
        }

        // The style of right-style toggle button
        public static readonly DependencyProperty ToggleButtonRightStyleProperty =
            DependencyProperty.Register("ToggleButtonRightStyle", typeof(Style), typeof(ExpanderEx),
            new PropertyMetadata(null));

        public Style ToggleButtonRightStyle
        {
            get { return (Style)GetValue(ToggleButtonRightStyleProperty); }
            set { SetValue(ToggleButtonRightStyleProperty, value); }
        }
    }
}
