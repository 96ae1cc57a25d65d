/*
 * Constructs the control's XAML content and then collapses the element named watermarkPanel, so it
 * starts hidden.
 */
using System.Windows.Controls;

namespace FTM.Shared.Controls.WatermarkMediaPanel
{
    /// <summary>
    /// Interaction logic for WatermarkMediaPanel.xaml
    /// </summary>
    public partial class WatermarkMediaPanel : UserControl
    {
        public WatermarkMediaPanel()
        {
            InitializeComponent();
            watermarkPanel.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
