/*
 * Holds the watermark editor's working copy of a WatermarkOptions, plus the image being marked.
 * The constructor copies the options into private fields and fills in defaults; the passed object
 * is never written to. Each field is exposed as a property that raises PropertyChanged when set.
 * CurrentWatermarkOptions builds a new WatermarkOptions from the current values on every read, so
 * a caller that discards the editor keeps its original options untouched.
 */
using System.Windows.Media.Imaging;
using FTM.Shared.ViewModels;
using MyFamily.Shared;

namespace FTM.Shared.Controls.Watermark
{
    /// <summary>
    /// The watermark editor's options, edited on a copy so that a cancelled edit changes nothing.
    /// </summary>
    public class WatermarkEditorVm : ViewModelBase
    {
        private string _text;
        private string _fontFamily;
        private double _fontSize;
        private double _angle;
        private double _horizontalMargin;
        private double _verticalMargin;

        public WatermarkEditorVm(WatermarkOptions options, BitmapSource image)
        {
            Image = image;
            // A null argument is replaced by a new WatermarkOptions, so the fields get that
            // object's values and the defaults below.
            options = options ?? new WatermarkOptions();
            _text = options.Text ?? "";
            // An empty or null family becomes "Arial". A size of zero or less becomes 12, so -3
            // gives 12 and 0.5 is kept. The angle and margins are copied as they are.
            _fontFamily = string.IsNullOrEmpty(options.FontFamily) ? "Arial" : options.FontFamily;
            _fontSize = options.FontSize > 0 ? options.FontSize : 12;
            _angle = options.Angle;
            _horizontalMargin = options.HorizontalMargin;
            _verticalMargin = options.VerticalMargin;
        }

        public BitmapSource Image { get; }

        public string Text
        {
            get { return _text; }
            // The setters check nothing and raise PropertyChanged even when the value is
            // unchanged. The defaults above apply only at construction, so a FontSize set to 0
            // here reaches CurrentWatermarkOptions as 0.
            set { _text = value; RaisePropertyChanged(nameof(Text)); }
        }

        public string FontFamily
        {
            get { return _fontFamily; }
            set { _fontFamily = value; RaisePropertyChanged(nameof(FontFamily)); }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; RaisePropertyChanged(nameof(FontSize)); }
        }

        public double Angle
        {
            get { return _angle; }
            set { _angle = value; RaisePropertyChanged(nameof(Angle)); }
        }

        public double HorizontalMargin
        {
            get { return _horizontalMargin; }
            set { _horizontalMargin = value; RaisePropertyChanged(nameof(HorizontalMargin)); }
        }

        public double VerticalMargin
        {
            get { return _verticalMargin; }
            set { _verticalMargin = value; RaisePropertyChanged(nameof(VerticalMargin)); }
        }

        /// <summary>
        /// The options as edited.
        /// </summary>
        public WatermarkOptions CurrentWatermarkOptions => new WatermarkOptions
        {
            Text = Text,
            FontFamily = FontFamily,
            FontSize = FontSize,
            Angle = Angle,
            HorizontalMargin = HorizontalMargin,
            VerticalMargin = VerticalMargin,
        };
    }
}
