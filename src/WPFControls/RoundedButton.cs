using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FTM.Shared.Controls.WPFControls
{
    public class RoundedButton : Button
    {
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(RoundedButton));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // This implicit Border style, keyed by type, reaches template Borders that set no
            // Style of their own. Binding to this button keeps later CornerRadius changes live.
            // It replaces the one of an earlier template application.
            Style applicationCornerStyle = new Style(typeof(Border));
            applicationCornerStyle.Setters.Add(new Setter(Border.CornerRadiusProperty, new Binding("CornerRadius") { Source = this }));

            Resources[typeof(Border)] = applicationCornerStyle;
        }
    }
}
