/*
 * An image tool that overlays repeated watermark text on the image viewer. Text, font family, font
 * size and vertical margin are built into a two-copy text geometry held in TextGeometry. The
 * ImageBrush template part's size and the two margins set the ViewPort tile size, and Angle
 * rotates that brush through a matrix kept between changes. After the template is applied, the
 * tool follows the viewer's zoom by taking the viewport size. RenderChild returns a canvas painted
 * with a copy of the brush scaled by 1/zoom. Activation only toggles IsActive.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FTM.Shared.Controls.WPFControls.ImageViewer2.EventArgs;
using FTM.Shared.Controls.WPFControls.ImageViewer2.Interface;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.Tools
{
    public class WaterMarkTool : ContentControl, IImageTool
    {
        /// <summary>
        /// The location is reset to the tool's centre on each resize, and the size is set by
        /// UpdateViewPort; the 1×1 default is only a placeholder until then.
        /// </summary>
        public static readonly DependencyProperty ViewPortProperty = DependencyProperty.Register("ViewPort", typeof(Rect), typeof(WaterMarkTool), new PropertyMetadata(new Rect(0, 0, 1, 1)));

        public static readonly DependencyProperty HorizontalMarginProperty = DependencyProperty.Register("HorizontalMargin", typeof(double), typeof(WaterMarkTool), new PropertyMetadata(0.0, OnHorizontalMarginChanged));

        public static readonly DependencyProperty VerticalMarginProperty = DependencyProperty.Register("VerticalMargin", typeof(double), typeof(WaterMarkTool), new PropertyMetadata(0.0, OnVerticalMarginChanged));

        public static readonly DependencyProperty TextGeometryProperty = DependencyProperty.Register("TextGeometry", typeof(Geometry), typeof(WaterMarkTool), new PropertyMetadata(null));

        public static readonly DependencyProperty TextPenProperty = DependencyProperty.Register("TextPen", typeof(Pen), typeof(WaterMarkTool), new PropertyMetadata(new Pen(Brushes.White, 0.5)));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(WaterMarkTool), new PropertyMetadata(string.Empty, OnTextChanged));

        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(WaterMarkTool), new PropertyMetadata(0.0, OnAngleChanged));

        public static readonly DependencyProperty FontFamilyStringProperty = DependencyProperty.Register("FontFamilyString", typeof(string), typeof(WaterMarkTool), new PropertyMetadata(string.Empty, OnFontFamilyChanged));

        static WaterMarkTool()
        {
            // This overrides the inherited FontSize default to 12 and adds a callback, so font
            // size changes rebuild the geometry.
            FontSizeProperty.OverrideMetadata(typeof(WaterMarkTool), new FrameworkPropertyMetadata(12.0, OnFontSizeChanged));
        }
        public WaterMarkTool()
        {
            DefaultStyleKey = typeof(WaterMarkTool);
            // _matrix builds up the brush rotation across calls to UpdateAngleTransform.
            _matrix = new Matrix();
            _matrixTransform = new MatrixTransform(_matrix);
        }

        public Rect ViewPort
        {
            get { return (Rect)GetValue(ViewPortProperty); }
            set { SetValue(ViewPortProperty, value); }
        }
        private static void OnHorizontalMarginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var watermarktool = d as WaterMarkTool;
            // The horizontal margin changes only the tile width, so no new geometry is built here.
            if (!(e.NewValue is double) || !(e.OldValue is double) || watermarktool == null)
                return;
            watermarktool.UpdateViewPort();
        }
        public double HorizontalMargin
        {
            get { return (double)GetValue(HorizontalMarginProperty); }
            set { SetValue(HorizontalMarginProperty, value); }
        }
        private static void OnVerticalMarginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var watermarktool = d as WaterMarkTool;
            if (!(e.NewValue is double) || watermarktool == null)
                return;
            var n = (double) e.NewValue;
            // The vertical margin is also the spacing between the two text copies, so the geometry
            // is rebuilt before the tile size is updated.
            watermarktool.TextGeometry = GetWatermarkTextGeometry(watermarktool, (string)d.GetValue(TextProperty), n, watermarktool.FontSize, new FontFamily((string)d.GetValue(FontFamilyStringProperty)));
            watermarktool.UpdateViewPort();
        }
        public double VerticalMargin
        {
            get { return (double)GetValue(VerticalMarginProperty); }
            set { SetValue(VerticalMarginProperty, value); }
        }
        public Geometry TextGeometry
        {
            get { return (Geometry)GetValue(TextGeometryProperty); }
            set { SetValue(TextGeometryProperty, value); }
        }
        public Pen TextPen
        {
            get { return (Pen)GetValue(TextPenProperty); }
            set { SetValue(TextPenProperty, value); }
        }
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var watermarktool = d as WaterMarkTool;
            var str = e.NewValue as string;
            if (str == null || watermarktool == null)
                return;
            watermarktool.TextGeometry = GetWatermarkTextGeometry(watermarktool, str, (double)d.GetValue(VerticalMarginProperty), watermarktool.FontSize, new FontFamily((string)d.GetValue(FontFamilyStringProperty)));
            watermarktool.UpdateViewPort();
        }
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        private static void OnFontSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var watermarktool = d as WaterMarkTool;
            if (!(e.NewValue is double) || watermarktool == null)
                return;
            var n = (double)e.NewValue;
            // The geometry is rebuilt only when Text is not null, since FormattedText needs the
            // text.
            if (watermarktool.Text != null)
            {
                watermarktool.TextGeometry = GetWatermarkTextGeometry(watermarktool, (string)d.GetValue(TextProperty), (double)d.GetValue(VerticalMarginProperty), n, new FontFamily((string)d.GetValue(FontFamilyStringProperty)));
                watermarktool.UpdateViewPort();
            }
        }
        private static void OnAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var watermarktool = d as WaterMarkTool;
            if (watermarktool == null)
                return;
            watermarktool.UpdateAngleTransform();
        }
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        private Matrix _matrix;
        private MatrixTransform _matrixTransform;
        public string FontFamilyString
        {
            get { return  (string)GetValue(FontFamilyStringProperty); }
            set { SetValue(FontFamilyStringProperty, value); }
        }
        private static void OnFontFamilyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var watermarktool = d as WaterMarkTool;
            var fontFamilyString = e.NewValue as string;
            if (fontFamilyString == null || watermarktool == null)
                return;
            if (watermarktool.Text != null)
            {
                watermarktool.TextGeometry = GetWatermarkTextGeometry(watermarktool, (string)d.GetValue(TextProperty), (double)d.GetValue(VerticalMarginProperty), watermarktool.FontSize, new FontFamily(fontFamilyString));
                watermarktool.UpdateViewPort();
            }
        }
        
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The tool must be a direct logical child of an ImageViewer; otherwise _viewer is null
            // and subscribing to ZoomChanged below throws.
            _viewer = Parent as ImageViewer;
            _imageBrush = GetTemplateChild("ImageBrush") as ImageBrush;
            SizeChanged += (object s, SizeChangedEventArgs a) =>
            {
                // On each resize the location moves to the centre; the 1×1 size is then replaced
                // by UpdateViewPort.
                ViewPort = new Rect(ActualWidth / 2, ActualHeight / 2, 1, 1);
                UpdateViewPort();
                UpdateAngleTransform();
            };
            _viewer.ZoomChanged += OnViewerZoomChanged;
        }

        private ImageViewer _viewer;
        private ImageBrush _imageBrush;
        private void UpdateViewPort()
        {
            if (_imageBrush == null)
                return;
            // The tile is the brush image plus the margins: a 100×40 image with margins of 20 and
            // 10 gives a 120×50 tile. ImageSource must be set here.
            var imageSize = new Size(_imageBrush.ImageSource.Width + HorizontalMargin, _imageBrush.ImageSource.Height + VerticalMargin);
            ViewPort = new Rect(ViewPort.Location, imageSize);
        }
        private void UpdateAngleTransform()
        {
            if (_imageBrush == null)
                return;
            // GetAngleFromMatrix returns the negated matrix rotation, that is the last Angle
            // applied, so the difference turns the matrix to −Angle around the centre. Starting
            // from 0 with Angle 30, it rotates by −30; a later Angle of 45 rotates by a further
            // −15.
            _matrix.RotateAt(GetAngleFromMatrix(_matrix) - Angle, ActualWidth / 2, ActualHeight / 2);
            _imageBrush.Transform = new MatrixTransform(_matrix);
        }
        private double GetAngleFromMatrix(Matrix matrix)
        {
            // Atan2 of M21 and M11, converted from radians to degrees, lies in (−180, 180].
            return Math.Atan2(matrix.M21, matrix.M11) * 180 / Math.PI;
        }
        private void OnViewerZoomChanged(object sender, ZoomEventArgs e)
        {
            var rect = e.ViewPortRect;
            // The tool takes the viewport size of the zoomed image, so the watermark tiles cover
            // exactly the image area.
            Width = rect.Width;
            Height = rect.Height;
        }

        /// <summary>
        /// The geometry has two copies of the text: the second starts at the first copy's width and
        /// height plus the spacing, so tiling the pair gives a staggered pattern. The transparent
        /// brush means only the outlines carry meaning.
        /// </summary>
        private static GeometryGroup GetWatermarkTextGeometry(WaterMarkTool owner, string text, double spacing, double fontSize, FontFamily fontFamily)
        {
            var geometryGroup = new GeometryGroup();
            Geometry geometry = new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(fontFamily, owner.FontStyle, owner.FontWeight, owner.FontStretch), fontSize, Brushes.Transparent)
                .BuildGeometry(new Point());
            geometryGroup.Children.Add(geometry);
            geometryGroup.Children.Add(new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(fontFamily, owner.FontStyle, owner.FontWeight, owner.FontStretch), fontSize, Brushes.Transparent)
                .BuildGeometry(new Point(geometry.Bounds.Width, geometry.Bounds.Height + spacing)));
            return geometryGroup;
        }


        public bool IsActive { get; private set; }
        /// <summary>
        /// Activation only sets the flag; hooking up the viewer happens in OnApplyTemplate.
        /// </summary>
        public void Activation(ImageViewer viewer, System.EventArgs args)
        {
            IsActive = true;
        }

        public void Deactivation()
        {
            IsActive = false;
        }

        public FrameworkElement RenderChild
        {
            get
            {
                var m = _matrix;
                // Divides by the zoom so the watermark keeps its screen size in the rendered
                // output. Matrix is a value type, so _matrix itself is not changed.
                m.Scale(1.0 / _viewer.Zoom, 1.0 / _viewer.Zoom);
                // CloneCurrentValue gives a separate brush, so setting its Transform leaves the
                // on-screen brush unchanged.
                var brush = _imageBrush.CloneCurrentValue();
                brush.Transform = new MatrixTransform(m);
                return new Canvas { Background = brush };
            }
        }
        public bool IsDraws => true;
        public bool CanMovingView => false;
        /// <summary>
        /// Zooming is allowed because OnViewerZoomChanged and RenderChild adjust the watermark to
        /// the zoom.
        /// </summary>
        public bool CanZoomingView => true;
    }
}
