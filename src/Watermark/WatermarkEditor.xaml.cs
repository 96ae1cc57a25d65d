using System.Windows;

namespace FTM.Shared.Controls.Watermark
{
    /// <summary>
    /// Edits a watermark over the image it will mark; OK closes it with a true dialog result.
    /// </summary>
    public partial class WatermarkEditor
    {
        public WatermarkEditor()
        {
            InitializeComponent();
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
