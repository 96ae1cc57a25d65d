/*
 * Lets the user choose a square region of an image shown in an ImageViewer. On template
 * application it adds a bordered rectangle to the main grid and clips the grid so it draws only
 * outside a centred square, which also becomes the viewer's restriction rectangle. Viewer position
 * changes are turned into SelectedRect in image pixels. An external SelectedRect, a chosen face or
 * a switch to FitToImage is turned back into a viewport. The slider and the viewer's zoom limits
 * are kept in step through ExponentialRange objects that share one zoom service. Activation and
 * OnApplyTemplate may come in either order; the later one calls InitViewer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using FTM.Shared.Controls.WPFControls.ImageViewer2.EventArgs;
using FTM.Shared.Controls.WPFControls.ImageViewer2.Enums;
using FTM.Shared.Controls.WPFControls.ImageViewer2.Interface;
using FTM.Shared.Controls.WPFControls.ImageViewer2.Services;
using Stretch = FTM.Shared.Controls.WPFControls.ImageViewer2.Enums.Stretch;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.Tools.ProfileCrop
{
    public class ProfileCropTool : ContentControl, IImageTool, IAnimationBehavior, IZoomingBehavior
    {
        /// <summary>
        /// Only the width (30) is read: the largest zoom is the restriction side divided by it, so
        /// a 300-pixel square gives zoom 10.
        /// </summary>
        private static Rect MinRect = new Rect(0, 0, 30, 30);
        /// <summary>
        /// Gap used to keep range ends apart, both in ExponentialRange and when the fit zoom
        /// exceeds MaxPossibleZoom.
        /// </summary>
        private static double MinExponentialStep = .0001;

        // because of too small Viewport values represents as Infinity value 
        private static double MaxPossibleZoom = 100d;
        /// <summary>
        /// The crop rectangle is sized two thicknesses larger than the restriction square, so the
        /// one-pixel stroke drawn inside its bounds surrounds the square.
        /// </summary>
        private static double Border_Thickness = 1;
        private static Brush Border_Brush = new SolidColorBrush(Color.FromRgb(169, 169, 169));

        Grid _mainGrid;
        private Slider _zoomSlider;
        private ImageViewer _viewer;
        /// <summary>
        /// Both geometries are created once and have their Rect updated on every layout pass.
        /// </summary>
        private RectangleGeometry _backgroundGeometry;
        private RectangleGeometry _cropGeometry;
        /// <summary>
        /// Created in code rather than taken from the template, and centred in the main grid.
        /// </summary>
        private Rectangle _cropRectangle;
        FaceHighlightItemsControl _faceItemsControl;
        private Button _autoZoomButton;

        public ProfileCropTool()
        {
            DefaultStyleKey = typeof (ProfileCropTool);
            // Each instance gets its own zoom service, which every ExponentialRange of this tool
            // then reconfigures.
            _zoomService = new BezierCurveService();
        }
        /// <summary>
        /// Maps between zoom factors and slider positions (GetValue and GetExponent); its bounds
        /// are whatever the last SetValue call gave it.
        /// </summary>
        private IZoomService _zoomService;
        /// <summary>
        /// Saved on Activation and written back to the viewer on Deactivation.
        /// </summary>
        private double _viewerDefaultMinZoom;
        private double _viewerDefaultMaxZoom;

        /// <summary>
        /// True only while the tool writes SelectedRect itself, so OnSelectedChanged does not push
        /// that value back into the viewer.
        /// </summary>
        bool IsInternalUpdate { get; set; }
        /// <summary>
        /// Set at the end of OnApplyTemplate; until then selection and start-position changes do
        /// not touch the viewer.
        /// </summary>
        bool IsInitVisualTree { get; set; }


        #region Dependency properties

        /// <summary> Данное свойство отвечает за: определенная часть выбранного фрагмента. </summary>
        public static readonly DependencyProperty SelectedRectProperty =
            DependencyProperty.Register("SelectedRect", typeof(Rect), typeof(ProfileCropTool), new PropertyMetadata(Rect.Empty, OnSelectedChanged));

        /// <summary>
        /// Reacts only to outside assignments made after the template and viewer exist. The work is
        /// queued on the dispatcher and uses the rect captured now, then applies the viewport at
        /// once with no animation.
        /// </summary>
        static void OnSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ProfileCropTool owner) || !(e.NewValue is Rect rect)) return;
            if (owner._viewer == null || owner.IsInternalUpdate || !owner.IsInitVisualTree) return;
            owner.Dispatcher.BeginInvoke(new Action(() =>
            {
                var newViewPort = owner.GetNewViewPort(rect);
                owner._viewer.BehaviorZoom = Stretch.None;
                owner._viewer.PSetViewPort(newViewPort, TimeSpan.Zero);
            }));
        }
        /// <summary>
        /// Region in image pixel coordinates, as computed by CalcCurrentSelectRect from the
        /// restriction square.
        /// </summary>
        public Rect SelectedRect
        {
            get { return (Rect)GetValue(SelectedRectProperty); }
            set { SetValue(SelectedRectProperty, value); }
        }

        /// <summary> Данное свойство отвечает за: максимальная разрешенная кратность приближения. </summary>
        public static readonly DependencyProperty BoundaryMaxZoomProperty =
            DependencyProperty.Register("BoundaryMaxZoom", typeof(double), typeof(ProfileCropTool), new PropertyMetadata(4d));
        /// <summary>
        /// Floor for the computed maximum zoom, and the upper bound given to the zoom service on
        /// Activation.
        /// </summary>
        public double BoundaryMaxZoom
        {
            get { return (double)GetValue(BoundaryMaxZoomProperty); }
            set { SetValue(BoundaryMaxZoomProperty, value); }
        }

        /// <summary> Данное свойство отвечает за: Внешние отступы между краем viewer а и границами рестрикшена  вычисленная для квадратного изображения. </summary>
        public static readonly DependencyProperty CropAreaMarginProperty =
            DependencyProperty.Register("CropAreaMargin", typeof(Thickness), typeof(ProfileCropTool), new PropertyMetadata(default(Thickness)));
        /// <summary>
        /// Top and Bottom shrink the square's side; Left and Top are minimum offsets of its corner
        /// from the viewer edge.
        /// </summary>
        public Thickness CropAreaMargin
        {
            get { return (Thickness)GetValue(CropAreaMarginProperty); }
            set { SetValue(CropAreaMarginProperty, value); }
        }

        /// <summary> Данное свойство отвечает за: минимальная разрешенная кратность увеличения. </summary>
        public static readonly DependencyProperty BoundaryMinZoomProperty =
            DependencyProperty.Register("BoundaryMinZoom", typeof(double), typeof(ProfileCropTool), new PropertyMetadata(.01));
        /// <summary>
        /// Floor for the computed minimum zoom, and the lower bound given to the zoom service on
        /// Activation.
        /// </summary>
        public double BoundaryMinZoom
        {
            get { return (double)GetValue(BoundaryMinZoomProperty); }
            set { SetValue(BoundaryMinZoomProperty, value); }
        }

        /// <summary> Данное свойство отвечает за: держать изображение по центру. </summary>
        public static readonly DependencyProperty IsImageCenteredProperty =
            DependencyProperty.Register("IsImageCentered", typeof(bool), typeof(ProfileCropTool), new PropertyMetadata(true));
        /// <summary>
        /// When true, GetNewViewPort centres a selection narrower or shorter than the restriction
        /// square.
        /// </summary>
        public bool IsImageCentered
        {
            get { return (bool)GetValue(IsImageCenteredProperty); }
            set { SetValue(IsImageCenteredProperty, value); }
        }

        /// <summary> Данное свойство отвечает за: режим отображения изображения при его открытии. </summary>
        public static readonly DependencyProperty StartPositionProperty =
            DependencyProperty.Register("ImageStartPosition", typeof(Stretch), typeof(ProfileCropTool), new PropertyMetadata(Stretch.FitToImage, OnImageStartPositionChanged));

        static void OnImageStartPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ProfileCropTool owner) || !(e.NewValue is Stretch value)) return;
            // Only switching to FitToImage after the template is ready and the tool has its viewer
            // refits the current selection, with no animation.
            if (value == Stretch.FitToImage && owner.IsInitVisualTree && owner._viewer != null)
            {
                var newViewPort = owner.GetNewViewPort(owner.SelectedRect);
                owner._viewer.PSetViewPort(newViewPort, TimeSpan.Zero);
            }
        }
        /// <summary>
        /// Copied to the viewer in InitViewer and again on each image change.
        /// </summary>
        public Stretch ImageStartPosition
        {
            get { return (Stretch)GetValue(StartPositionProperty); }
            set { SetValue(StartPositionProperty, value); }
        }

        /// <summary> Данное свойство отвечает за: Указывает длительность анимаций с перемещениями изображения внутри viewer'а. </summary>
        public static readonly DependencyProperty DurationAnimationProperty =
            DependencyProperty.Register("DurationAnimation", typeof(Duration), typeof(ProfileCropTool), new PropertyMetadata(new Duration(TimeSpan.FromSeconds(1))));
        /// <summary>
        /// Used for the animated viewport moves after a face is chosen or a new image is fitted.
        /// </summary>
        public Duration DurationAnimation
        {
            get { return (Duration)GetValue(DurationAnimationProperty); }
            set { SetValue(DurationAnimationProperty, value); }
        }

        /// <summary> Данное свойство отвечает за: распознанные лица (рамки) на изображении. </summary>
        public static readonly DependencyProperty CropFacesSourceProperty =
            DependencyProperty.Register("CropFacesSource", typeof(IEnumerable), typeof(ProfileCropTool), new PropertyMetadata(null));
        /// <summary>
        /// The auto zoom button cycles only through items that implement IFaceHighlightItemData;
        /// other items are skipped.
        /// </summary>
        public IEnumerable CropFacesSource
        {
            get { return (IEnumerable)GetValue(CropFacesSourceProperty); }
            set { SetValue(CropFacesSourceProperty, value); }
        }

        /// <summary> Данное свойство отвечает за: выбранная рамка на изображении. </summary>
        public static readonly DependencyProperty SelectedFaceProperty =
            DependencyProperty.Register("SelectedFace", typeof (object), typeof (ProfileCropTool), new PropertyMetadata(null));
        /// <summary>
        /// Written from the face control's selection; auto zoom picks the face after this one.
        /// </summary>
        public object SelectedFace
        {
            get { return GetValue(SelectedFaceProperty); }
            set { SetValue(SelectedFaceProperty, value); }
        }

        /// <summary> Данное свойство отвечает за: подсказка для оператора, в каком состоянии находится инструмент надо рамку выбрать или нет. </summary>
        public static readonly DependencyProperty IsFaceHighlightEnabledProperty =
            DependencyProperty.Register("IsFaceHighlightEnabled", typeof (bool), typeof (ProfileCropTool), new PropertyMetadata(true));
        public bool IsFaceHighlightEnabled
        {
            get { return (bool)GetValue(IsFaceHighlightEnabledProperty); }
            set { SetValue(IsFaceHighlightEnabledProperty, value); }
        }

        /// <summary> Данное свойство отвечает за: состояние, для отрисовки рамок на фотографии. </summary>
        public static readonly DependencyProperty IsVisibleHighlightFaceOnStartProperty =
            DependencyProperty.Register("IsVisibleHighlightFaceOnStart", typeof (bool), typeof (ProfileCropTool), new PropertyMetadata(true));
        public bool IsVisibleHighlightFaceOnStart
        {
            get { return (bool)GetValue(IsVisibleHighlightFaceOnStartProperty); }
            set { SetValue(IsVisibleHighlightFaceOnStartProperty, value); }
        }
        #endregion


        /// <summary>
        /// Holds a min and max zoom plus a current zoom. The constructor pushes the bounds into the
        /// shared zoom service, so Value is the slider position of OriginalValue under those
        /// bounds. The setters keep Start and End from being equal.
        /// </summary>
        private class ExponentialRange
        {
            private IZoomService _zoomService;
            public double OriginalValue { get; private set; }
            private double _start;
            private double _end;

            public double Start
            {
                get { return _start; }
                set
                {
                    _start = value;
                    // Equal ends move End down by MinExponentialStep, e.g. Start 2 with End 2
                    // leaves End at 1.9999.
                    if (_end == _start)
                        _end -= MinExponentialStep;
                }
            }

            public double End
            {
                get { return _end; }
                set
                {
                    _end = value;
                    // Equal ends move Start up by MinExponentialStep.
                    if (_end == _start)
                        _start += MinExponentialStep;
                }
            }

            public double Value
            {
                // Read from the service on each access, so a range built later with other bounds
                // changes what this one returns.
                get { return _zoomService.GetValue(OriginalValue); }
            }

            public ExponentialRange(double start, double end, double value, IZoomService service)
            {
                // End is set first, so for equal inputs the Start setter runs last and lowers End.
                End = end;
                Start = start;
                OriginalValue = value;
                _zoomService = service;
                // Resets the shared service's bounds on each construction.
                _zoomService.SetValue(Start, End);
            }
        }

        /// <summary>
        /// Template parts are optional here, but InitViewer and the viewer handlers later use the
        /// slider, grid and face control directly.
        /// </summary>
        public override void OnApplyTemplate()
        {
            _zoomSlider = GetTemplateChild("ZoomSlider") as Slider;
            _mainGrid = GetTemplateChild("MainGrid") as Grid;
            _faceItemsControl = GetTemplateChild("CropFacesControl") as FaceHighlightItemsControl;
            _autoZoomButton = GetTemplateChild("AutoZoomButton") as Button;

            if (_zoomSlider != null)
            {
                // Stays disabled until the viewer reports an image (InitViewer and
                // OnViewerImageSourceChanged enable it).
                _zoomSlider.IsEnabled = false;
                _zoomSlider.ValueChanged += OnZoomSliderValueChanged;
                // Marks presses as handled so they do not travel further up the element tree.
                _zoomSlider.MouseDown += (s, a) => a.Handled = true;
            }

            if (_mainGrid != null)
            {
                _cropRectangle = new Rectangle
                {
                    Stroke = Border_Brush,
                    StrokeThickness = Border_Thickness,
                    SnapsToDevicePixels = true,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                _mainGrid.Children.Add(_cropRectangle);
                _mainGrid.UpdateLayout();
            }

            // The viewer is already set if Activation ran before the template was applied.
            if (_viewer != null)
            {
                var restrictionBorder = GetRestrictionBorder();
                InitViewer(restrictionBorder);
            }

            if (_faceItemsControl != null)
                _faceItemsControl.EveryTimeItemSelectionChanged += OnFaceSelectionChanged;

            if (_autoZoomButton != null)
                _autoZoomButton.Click += OnAutoZoomButtonClicked;

            // Set last, so handlers gated on it see a fully built tree.
            IsInitVisualTree = true;
        }

        /// <summary>
        /// The face is recorded even when its rect is empty; only a non-empty rect updates
        /// SelectedRect and animates the viewport to it.
        /// </summary>
        private void OnFaceSelectionChanged(object sender, FaceHighlightPositionArgs e)
        {
            SelectedFace = e.Item;
            if (e.RectPositon.IsEmpty) return;
            InternalUpdateSelectedRect(e.RectPositon);
            var newViewPort = GetNewViewPort(e.RectPositon);
            _viewer.PSetViewPort(newViewPort, DurationAnimation);
        }

        /// <summary>
        /// Subscribes first, then UpdateToolLayout sets the restriction rectangle and slider range.
        /// The passed rect is then assigned again, zoom-out is limited to fitting the restriction,
        /// and the slider is enabled only when an image is loaded.
        /// </summary>
        private void InitViewer(Rect restrictionRect)
        {
            _viewer.ZoomChanged += OnViewerZoomChanged;
            _viewer.ImagePositionChange += OnViewPortPositionChange;
            _viewer.ImagePositionChanging += OnViewPortPositionChanging;
            _viewer.ImageSourceChanged += OnViewerImageSourceChanged;
            _viewer.ViewerSizeChanged += OnViewerSizeChange;
            UpdateToolLayout();

            _viewer.RestrictionRectangleBehavior = Restriction.Custom;
            _viewer.RestrictionRectangle = restrictionRect;
            _viewer.MinZoomBehavior = Stretch.FitToRestriction;
            _viewer.ImageStartPosition = ImageStartPosition;
            _viewer.BehaviorZoom = Stretch.None;
            _zoomSlider.IsEnabled = _viewer.ImageSource != null;
        }

        /// <summary>
        /// Converts the slider position back to a zoom factor, updates the face highlights with
        /// activation on, then zooms the viewer.
        /// </summary>
        private void OnZoomSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var exponentVal = _zoomService.GetExponent(e.NewValue);
            UpdateFaceHighlightRects(exponentVal, true);
            _viewer.SetZoom(exponentVal);
        }

        /// <summary>
        /// Relayouts, then resets the selection. Passing the image rect as both arguments yields
        /// the whole image in pixels; e.g. an 800x600 image shown at 400x300 gives (0,0,800,600).
        /// </summary>
        private void OnViewerImageSourceChanged(object sender, ImageSourceEventArgs e)
        {
            UpdateToolLayout();
            _viewer.ImageStartPosition = ImageStartPosition;
            UpdateSelectedRect(e.ImageRect, e.ImageRect);

            // The assignment enables the slider exactly when an image exists; only then, with
            // FitToImage, is the selection fitted with animation.
            if ((_zoomSlider.IsEnabled = _viewer.ImageSource != null) && ImageStartPosition == Stretch.FitToImage)
            {
                var newViewPort = GetNewViewPort(SelectedRect);
                _viewer.PSetViewPort(newViewPort, DurationAnimation);
            }
        }
        /// <summary>
        /// After relayout, a non-empty selection is kept by handing the viewer a custom viewport
        /// that shows the same region.
        /// </summary>
        private void OnViewerSizeChange(object sender, ViewerSizeEventArgs e)
        {
            UpdateToolLayout();
            if (SelectedRect.IsEmpty) return;
            e.ApplyCustomViewPort = true;
            e.ViewPort = GetNewViewPort(SelectedRect);
        }

        /// <summary>
        /// While moving, only face highlights follow; SelectedRect waits for the finished change.
        /// </summary>
        private void OnViewPortPositionChanging(object sender, PositionEventArgs e)
        {
            var globalImageRect = GetImageOnSurface(e.NewViewPort, e.NewImageRect);
            var rect = CalcCurrentSelectRect(globalImageRect, _viewer.RestrictionRectangle);
            _faceItemsControl.UpdateLayoutPosition(e, rect);
        }

        /// <summary>
        /// Converts the final image position to viewer coordinates and stores the new selection.
        /// </summary>
        private void OnViewPortPositionChange(object sender, PositionEventArgs e)
        {
            var globalImageRect = GetImageOnSurface(e.NewViewPort, e.NewImageRect);
            UpdateSelectedRect(globalImageRect, _viewer.RestrictionRectangle);
        }

        /// <summary>
        /// Builds a range from the current slider limits and the viewer's new zoom;
        /// SetValuesToZoomSlider also writes those limits back to the viewer.
        /// </summary>
        private void OnViewerZoomChanged(object sender, ZoomEventArgs e)
        {
            var range = new ExponentialRange(_zoomSlider.Minimum, _zoomSlider.Maximum, e.Zoom, _zoomService);
            UpdateFaceHighlightRects(range.OriginalValue);
            SetValuesToZoomSlider(range);
        }

        /// <summary>
        /// Orders faces by Left plus Top truncated to int, so top-left faces come first; OrderBy
        /// keeps source order for ties. Any exception while reading the faces leaves the list null
        /// and the click does nothing. E.g. faces at (10,10), (50,0) and (0,100) sort by 20, 50 and
        /// 100.
        /// </summary>
        private void OnAutoZoomButtonClicked(object sender, RoutedEventArgs e)
        {
            IList<IFaceHighlightItemData> faces = null;
            try
            {
                faces = CropFacesSource?.OfType<IFaceHighlightItemData>().OrderBy(f =>
                {
                    var rect = f.GetDataRect();
                    return (int) (rect.Left + rect.Top);
                }).ToList();
            }catch(Exception){}
             
            // Returns the face after the current one, or the first when there is no current face,
            // it is not in the list or it is last; null when the list is empty.
            IFaceHighlightItemData GetNextFace(IFaceHighlightItemData currentFace, IList<IFaceHighlightItemData> facesList)
            {
                if (currentFace != null)
                {
                    var index = faces.IndexOf(currentFace);
                    if (index >= 0)
                    {
                        if ((++index) < faces.Count)
                            return faces[index];
                    }
                }
                return faces.FirstOrDefault();
            }

            if (faces == null) return;
            var selectedNextFaceObject = GetNextFace(SelectedFace as IFaceHighlightItemData, faces);
            if (selectedNextFaceObject != null && _faceItemsControl != null)
                _faceItemsControl.SetSelectedItem(selectedNextFaceObject);
        }


        /// <summary>
        /// An empty result, from a zero image size, leaves SelectedRect unchanged.
        /// </summary>
        private void UpdateSelectedRect(Rect imageRect, Rect restrRect)
        {
            var rect = CalcCurrentSelectRect(imageRect, restrRect);
            if (rect.IsEmpty) return;
            InternalUpdateSelectedRect(rect);
        }

        /// <summary>
        /// Scale is the displayed longest side over the pixel longest side, rounded to four places.
        /// The restriction's offset from the image origin and its size are divided by it. E.g. a
        /// 1000x800 image shown at 500x400 from (100,50), with restriction (150,150,300,300): scale
        /// 0.5 gives (100,200,600,600).
        /// </summary>
        private Rect CalcCurrentSelectRect(Rect imageRect, Rect restrRect)
        {
            var maxSide = Math.Max(_viewer.ImageSize.Width, _viewer.ImageSize.Height);
            var imageSize = Math.Max(imageRect.Width, imageRect.Height);
            if (maxSide == 0 || imageSize == 0) return Rect.Empty;
            var delta = Math.Round(imageSize / maxSide, 4);
            return new Rect(
                (Point)(Point.Subtract(restrRect.Location, imageRect.Location) / delta),
                (Vector) restrRect.Size / delta);
        }

        /// <summary>
        /// SetValue runs OnSelectedChanged synchronously, so the flag is seen there and the value
        /// is not sent back to the viewer.
        /// </summary>
        private void InternalUpdateSelectedRect(Rect rect)
        {
            IsInternalUpdate = true;
            SetValue(SelectedRectProperty, rect);
            IsInternalUpdate = false;
        }


        /// <summary>
        /// Square centred in the viewer whose side is the smaller viewer dimension minus top and
        /// bottom margins, never below 0. E.g. 800x600 with margins 20: side 560 at (120,20). Empty
        /// when there is no viewer or it has no size.
        /// </summary>
        private Rect GetVisualObjectCrop()
        {
            if (_viewer == null) return Rect.Empty;

            var height = _viewer.ActualHeight;
            var width = _viewer.ActualWidth;
            if (0 == height || 0 == width) return Rect.Empty;

            var rectSize = Math.Max(0, Math.Min(height, width) - CropAreaMargin.Top - CropAreaMargin.Bottom);
            var rectSizeStruct = new Size(rectSize, rectSize);

            var cx = width / 2 - rectSizeStruct.Width / 2;
            var cy = height / 2 - rectSizeStruct.Height / 2;
            return new Rect(new Point(Math.Max(CropAreaMargin.Left, cx), Math.Max(CropAreaMargin.Top, cy)), rectSizeStruct);
        }


        /// <summary>
        /// Also resizes the crop rectangle as a side effect, so it needs the rectangle from
        /// OnApplyTemplate.
        /// </summary>
        private Rect GetRestrictionBorder()
        {
            var rect = GetVisualObjectCrop();
            var rectThickness = Border_Thickness * 2;
            _cropRectangle.Width = rect.Width + rectThickness;
            _cropRectangle.Height = rect.Height + rectThickness;
            return rect;
        }

        /// <summary>
        /// The handler is detached so these writes do not call SetZoom again. Minimum and Maximum
        /// take the raw range ends and mirror them to the viewer; Value takes the service mapping
        /// of the current zoom.
        /// </summary>
        private void SetValuesToZoomSlider(ExponentialRange range)
        {
            UpdateFaceHighlightRects(range.OriginalValue);
            _zoomSlider.ValueChanged -= OnZoomSliderValueChanged;
            _zoomSlider.Minimum = _viewer.MinZoom = range.Start;
            _zoomSlider.Value = range.Value;
            _zoomSlider.Maximum = _viewer.MaxZoom = range.End;
            _zoomSlider.ValueChanged += OnZoomSliderValueChanged;
        }

        /// <summary>
        /// The crop area must be set first, since the limits are computed from the new restriction
        /// rectangle.
        /// </summary>
        private void UpdateToolLayout()
        {
            SetVisibleCropArea();
            var range = CalculateLimitsSize();
            SetValuesToZoomSlider(range);
        }

        /// <summary>
        /// E.g. a 300-pixel square and a 1200x900 image: max 300/30 = 10 and min 300/1200 = 0.25,
        /// then raised to at least BoundaryMaxZoom 4 and BoundaryMinZoom .01. A missing image or
        /// square falls back to the boundaries. A NaN zoom or one below the minimum starts at the
        /// minimum.
        /// </summary>
        private ExponentialRange CalculateLimitsSize()
        {
            var maxZoom = double.NaN;
            var minZoom = double.NaN;

            var imageRectangle = _viewer.ImageSize;
            var restrRectangle = _viewer.RestrictionRectangle;

            if (imageRectangle.Width != 0 && imageRectangle.Height != 0 && restrRectangle.Height != 0 && restrRectangle.Width != 0)
            {
                maxZoom = ((Vector)restrRectangle.Size / MinRect.Width).X;
                minZoom = _viewer.RestrictionRectangle.Width / Math.Max(imageRectangle.Height, imageRectangle.Width);
                // When even the fit zoom exceeds MaxPossibleZoom, max is pulled just under min so
                // the pair stays ordered.
                if (minZoom > MaxPossibleZoom) maxZoom = minZoom - ProfileCropTool.MinExponentialStep;
            }

            // NaN or infinite limits fall back to the boundary values; finite ones are never below
            // them.
            maxZoom = double.IsNaN(maxZoom) || double.IsInfinity(maxZoom) ? BoundaryMaxZoom : Math.Max(BoundaryMaxZoom, maxZoom);
            minZoom = double.IsNaN(minZoom) || double.IsInfinity(minZoom) ? BoundaryMinZoom : Math.Max(BoundaryMinZoom, minZoom);

            var currentZoom = double.IsNaN(_viewer.Zoom) || _viewer.Zoom < minZoom ? minZoom : _viewer.Zoom;
            return new ExponentialRange(minZoom, maxZoom, currentZoom, _zoomService);
        }

        /// <summary>
        /// The Exclude combination makes the grid draw only outside the crop square; a new
        /// CombinedGeometry is assigned on each call.
        /// </summary>
        private void SetVisibleCropArea()
        {
            var backgroundRectangle = new Rect(0, 0, _viewer.ActualWidth, _viewer.ActualHeight);
            _viewer.RestrictionRectangle = GetRestrictionBorder();

            if (_backgroundGeometry == null)
                _backgroundGeometry = new RectangleGeometry(backgroundRectangle);
            _backgroundGeometry.Rect = backgroundRectangle;

            var cropRectangle = _viewer.RestrictionRectangle;
            if (_cropGeometry == null)
                _cropGeometry = new RectangleGeometry(cropRectangle);
            _cropGeometry.Rect = cropRectangle;

            _mainGrid.Clip = new CombinedGeometry(GeometryCombineMode.Exclude, _backgroundGeometry, _cropGeometry);
        }

        /// <summary>
        /// Zoom is the square's longer side over the selection's longer side, and the viewport puts
        /// the selection's corner on the square's corner. E.g. a 300x300 square at (250,20),
        /// selection (200,100,150,100) on a 1000x800 image: zoom 2, rect (400,200,300,200), centred
        /// to Y 150, viewport (-150,-130,2000,1600), squared to (-150,-330,2000,2000). Returns
        /// empty before the viewer is initialised or for an invalid rect.
        /// </summary>
        private Rect GetNewViewPort(Rect selectedRect)
        {
            if (!_viewer.IsControlInitialized || IsInvalidRect(selectedRect)) return Rect.Empty;
            var maxSideLength = Math.Max(selectedRect.Height, selectedRect.Width);
            var zoomFactor = Math.Max(_viewer.RestrictionRectangle.Height, _viewer.RestrictionRectangle.Width) / maxSideLength;
            // Raises the slider and viewer maximum so the needed zoom is allowed.
            if (zoomFactor > _viewer.MaxZoom)
                SetValuesToZoomSlider(new ExponentialRange(_viewer.MinZoom, zoomFactor, zoomFactor, _zoomService));

            var imageRect = new Rect((Point)Vector.Multiply(zoomFactor, (Vector)selectedRect.Location), Vector.Multiply(zoomFactor, (Vector)selectedRect.Size));

            if (IsImageCentered)
            {
                imageRect = CenteredImage(imageRect);
            }
            var viewPortLocation = new Point(_viewer.RestrictionRectangle.X - imageRect.X, _viewer.RestrictionRectangle.Y - imageRect.Y);
            var viewPortSize = new Size(_viewer.ImageSize.Width * zoomFactor, _viewer.ImageSize.Height * zoomFactor);
            return IncludeImageToViewPort(new Rect(viewPortLocation, viewPortSize));
        }

        /// <summary>
        ///     Подбирает вьюпорт, таким образом что бы изображение полностью в него вошло,
        ///     нужно для того что бы зумить только по ширине или высоте изображения, отодвигая его на середину выбранной оси.
        /// </summary>
        private Rect IncludeImageToViewPort(Rect imageRect)
        {
            // Uses the longer side for both dimensions and moves the origin back by half the
            // difference on the shorter axis, e.g. 2000x1600 moves Y back by 200.
            if (imageRect.IsEmpty) return imageRect;
            double x, y, width, height;
            if (imageRect.Width > imageRect.Height)
            {
                height = width = imageRect.Width;
                x = 0;
                y = (imageRect.Width - imageRect.Height) / 2;
            }
            else
            {
                height = width = imageRect.Height;
                y = 0;
                x = (imageRect.Height - imageRect.Width) / 2;
            }
            return new Rect(imageRect.X - x, imageRect.Y - y, width, height);
        }

        /// <summary>
        /// On each axis where the selection is smaller than the square, moves its origin back by
        /// half the leftover so it sits in the middle; larger axes are unchanged.
        /// </summary>
        private Rect CenteredImage(Rect rect)
        {
            if (_viewer.RestrictionRectangle.Height > rect.Height)
                rect.Y = rect.Y - (_viewer.RestrictionRectangle.Height - rect.Height) / 2.0;
            if (_viewer.RestrictionRectangle.Width > rect.Width)
                rect.X = rect.X - (_viewer.RestrictionRectangle.Width - rect.Width) / 2.0;
            return rect;
        }

        /// <summary>
        /// Requires the face control from the template.
        /// </summary>
        private void UpdateFaceHighlightRects(double zoom, bool activateHighlight = false)
        {
           _faceItemsControl.UpdateZoomImage(zoom, activateHighlight);
        }

        #region IImageTool

        public bool IsActive { get; private set; }

        /// <summary>
        /// Ignores a null viewer or a second activation. Keeps the viewer's own limits for
        /// Deactivation and resets the service to the boundary zooms. Without a template yet,
        /// OnApplyTemplate finishes the setup.
        /// </summary>
        public void Activation(ImageViewer viewer, System.EventArgs args)
        {
            if (viewer == null || IsActive) return;
            _viewer = viewer;
            _viewerDefaultMinZoom = _viewer.MinZoom;
            _viewerDefaultMaxZoom = _viewer.MaxZoom;
            _zoomService.SetValue(BoundaryMinZoom, BoundaryMaxZoom);
            if (IsInitVisualTree)
            {
                var restrictionBorder = GetRestrictionBorder();
                InitViewer(restrictionBorder);
            }
            IsActive = true;
        }

        /// <summary>
        /// Undoes Activation: restores the zoom limits, drops the handlers and returns the
        /// restriction to FitToScreen; the viewer reference is kept.
        /// </summary>
        public void Deactivation()
        {
            if (_viewer == null || !IsActive) return;
            _viewer.MinZoom = _viewerDefaultMinZoom;
            _viewer.MaxZoom = _viewerDefaultMaxZoom;
            _viewer.ZoomChanged -= OnViewerZoomChanged;
            _viewer.ImagePositionChange -= OnViewPortPositionChange;
            _viewer.ImagePositionChanging -= OnViewPortPositionChanging;
            _viewer.ImageSourceChanged -= OnViewerImageSourceChanged;
            _viewer.ViewerSizeChanged -= OnViewerSizeChange;
            _viewer.RestrictionRectangleBehavior = Restriction.FitToScreen;
            _viewer.BehaviorZoom = Stretch.None;
            IsActive = false;
        }

        public FrameworkElement RenderChild => null;

        public bool IsDraws => false;

        public bool CanMovingView => true;

        public bool CanZoomingView => true;

        public int MouseWheelTimeSpan => 0;

        public int MouseUpTimeSpan => -1;

        public int ViewerResizeTimeSpan => -1;

        public int SetZoomTimeSpan => 0;

        public int MoveViewPortTimeSpan => 200;

        public bool UseStaticPoint => true;

        /// <summary>
        /// The centre of the main grid.
        /// </summary>
        public Point ZoomingPoint => new Point(_mainGrid.ActualWidth / 2, _mainGrid.ActualHeight / 2);

        public Func<double, double, double> CalcZoomFactor
        {
            get
            {
                // Steps are added in slider space: the zoom is mapped to a slider position, moved
                // by step and mapped back to a zoom.
                return (value, step) => _zoomService.GetExponent(_zoomService.GetValue(value) + step);
            }
        }

        /// <summary>
        /// Вспомогательный метод,
        /// который понимает является ли изображение не валидным
        /// т.к. в случае жалобы Scene has been terminated
        /// интерфейс рушился.
        /// </summary>
        public static bool IsInvalidRect(Rect rect)
        {
            // Empty, all-zero or any NaN component counts as invalid; infinite values pass.
            if (!rect.IsEmpty)
                if (0 != rect.X || 0 != rect.Y || 0 != rect.Width || 0 != rect.Height)
                    return double.IsNaN(rect.X) || double.IsNaN(rect.Y) || double.IsNaN(rect.Width) ||
                           double.IsNaN(rect.Height);
            return true;
        }

        /// <summary>
        ///     Переводит те геометрические и размерные параметры изображения, что есть у заказчика,
        ///     в глобальные, т.е. относительно вью
        /// </summary>
        /// <param name="viewPort">current view port size</param>
        /// <param name="imageRect">image rect size</param>
        public static Rect GetImageOnSurface(Rect viewPort, Rect imageRect)
        {
            // Shifts the image rect by the viewport origin and keeps its size.
            var x = viewPort.X + imageRect.X;
            var y = viewPort.Y + imageRect.Y;
            return new Rect(x, y, imageRect.Width, imageRect.Height);
        }

        #endregion
    }
}
