/*
 * Shows a BitmapSource inside a viewport that can be moved and zoomed, and keeps the scroll bars,
 * the zoom value and an optional tool in step with it. Position and scale are both held in the
 * ViewPort rectangle, which is in control coordinates; the built-in layouts keep it square, with
 * its side standing for the image's longer side. CalcImageRect letterboxes the image inside that
 * square, and Zoom is the viewport side divided by the image's longer pixel side. Dragging, the
 * wheel, the scroll bars, resizing, a new source or an outside Zoom change all build a target
 * rectangle, shift it with CalculateCorrectPosition to respect RestrictionRectangle, and hand it
 * to SetViewPort. SetViewPort raises a cancellable event and then animates ViewPort; the ViewPort
 * callback recomputes Zoom and the scroll bars. No layout happens until the template grid has
 * loaded, and the IsInternalUpdate and IsScrollBarUpdate flags stop these property callbacks from
 * feeding back into each other.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using FTM.Shared.Controls.WPFControls.ImageViewer2.EventArgs;
using FTM.Shared.Controls.WPFControls.ImageViewer2.Interface;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2
{
    /// <summary>
    /// Viser bilder med zoom og movement
    /// </summary>
    public class ImageViewer : ContentControl
    {
        #region Dependency Propertys
        /// <summary>
        /// ImageSource Dependency property
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty
            = DependencyProperty.Register("ImageSource",
                                    typeof(BitmapSource), typeof(ImageViewer),
                                    new PropertyMetadata(null, OnImageSourceChanged));

        /// <summary>
        /// ViewerSurface Dependency property
        /// </summary>
        public static readonly DependencyProperty ViewerSurfaceProperty
            = DependencyProperty.Register("ViewerSurface", typeof(Rect), typeof(ImageViewer),
            new PropertyMetadata(new Rect()));

        /// <summary>
        /// ImageSize Dependency property
        /// </summary>
        public static readonly DependencyProperty ImageSizeProperty
            = DependencyProperty.Register("ImageSize", typeof(Rect), typeof(ImageViewer),
            new PropertyMetadata(new Rect()));

        /// <summary>
        /// RestrictionRectangle Dependency property
        /// </summary>
        public static readonly DependencyProperty RestrictionRectangleProperty
            = DependencyProperty.Register("RestrictionRectangle",
                                    typeof(Rect), typeof(ImageViewer),
                                    new PropertyMetadata(Rect.Empty, OnRestrictionRectangleChanged));

        /// <summary>
        /// RestrictionRectangleBehavior Dependency property
        /// </summary>
        public static readonly DependencyProperty RestrictionRectangleBehaviorProperty
            = DependencyProperty.Register("RestrictionRectangleBehavior",
                                     typeof(Enums.Restriction), typeof(ImageViewer),
                                     new PropertyMetadata(Enums.Restriction.FitToScreen, OnRestrictionRectangleBehaviorChanged));

        /// <summary>
        /// ImageStartPosition Dependency property
        /// </summary>
        public static readonly DependencyProperty ImageStartPositionProperty
            = DependencyProperty.Register("ImageStartPosition",
                                     typeof(Enums.Stretch), typeof(ImageViewer),
                                     new PropertyMetadata(Enums.Stretch.None));

        /// <summary>
        /// ViewPort Dependency property
        /// </summary>
        public static readonly DependencyProperty ViewPortProperty
            = DependencyProperty.Register("ViewPort",
                                    typeof(Rect), typeof(ImageViewer),
                                    new PropertyMetadata(Rect.Empty, OnViewPortChanged));

        /// <summary>
        /// ScrollBarsVisibility Dependency property
        /// </summary>
        public static readonly DependencyProperty ScrollBarsVisibilityProperty
            = DependencyProperty.Register("ScrollBarsVisibility",
                                    typeof(ScrollBarVisibility), typeof(ImageViewer),
                                    new PropertyMetadata(ScrollBarVisibility.Auto, OnScrollBarVisibility));

        /// <summary>
        /// BehaviorZoom Dependency property
        /// </summary>
        public static readonly DependencyProperty BehaviorZoomProperty
            = DependencyProperty.Register("BehaviorZoom",
                                    typeof(Enums.Stretch), typeof(ImageViewer),
                                    new PropertyMetadata(Enums.Stretch.FitToImage, OnBehaviorZoomChanged));

        /// <summary>
        /// MinZoomBehavior Dependency property
        /// </summary>
        public static readonly DependencyProperty MinZoomBehaviorProperty
            = DependencyProperty.Register("MinZoomBehavior",
                                    typeof(Enums.Stretch), typeof(ImageViewer),
                                    new PropertyMetadata(Enums.Stretch.FitToImage));
        /// <summary>
        /// Zoom Dependency Property
        /// </summary>
        public static readonly DependencyProperty ZoomProperty
            = DependencyProperty.Register("Zoom",
                    typeof(double), typeof(ImageViewer),
                    new FrameworkPropertyMetadata((double)1, OnZoomChanged, OnCoerceValue));
        #endregion

        #region Fields

        /// <summary>
        /// Template part "MainImage". Its Loaded event finishes initialization, and its centre is
        /// the anchor for SetZoom(double) and InternalSetZoom.
        /// </summary>
        private Grid _mainGrid;
        /// <summary>
        /// Optional template parts "VerticalScrollBar" and "HorizontalScrollBar". UpdateScrollBars
        /// skips its work unless both are present.
        /// </summary>
        private ScrollBar _verticalScrollBar;
        private ScrollBar _horizontalScrollBar;
        #endregion

        #region Events
        /// <summary>
        /// Raised from OnZoomChanged once the control is initialized, for internal zoom updates as
        /// well as outside ones.
        /// </summary>
        public event EventHandler<ZoomEventArgs> ZoomChanged;

        /// <summary>
        /// Raised by SetViewPort before anything moves. Handlers can cancel the move, replace
        /// NewViewPort, ask for the BehaviorZoom layout or set the animation time.
        /// </summary>
        public event EventHandler<PositionEventArgs> ImagePositionChange;

        /// <summary>
        /// Raised from OnViewPortChanged every time the ViewPort property changes, which includes
        /// the intermediate values written by the animation.
        /// </summary>
        public event EventHandler<PositionEventArgs> ImagePositionChanging;

        /// <summary>
        /// Raised after a new image has been laid out, either when the grid first loads or when the
        /// source changes on an initialized control.
        /// </summary>
        public event EventHandler<ImageSourceEventArgs> ImageSourceChanged;

        /// <summary>
        /// Raised on resize while an image is shown. A handler that sets ApplyCustomViewPort
        /// supplies the viewport to use instead of the BehaviorZoom layout.
        /// </summary>
        public event EventHandler<ViewerSizeEventArgs> ViewerSizeChanged;
        #endregion

        #region CTor
        /// <summary>
        /// MaxZoom, MinZoom and StepZoom are plain properties read by the coercion code. MinZoom
        /// keeps 0.01 only while MinZoomBehavior is None or the image size is empty. A StepZoom of
        /// 10 means a zoom change of 0.1 per wheel notch, and 200 ms is the default animation time.
        /// </summary>
        public ImageViewer()
        {
            MaxZoom = 10;
            MinZoom = 0.01;
            StepZoom = 10;
            TimeSpanMilliSec = 200;
            DefaultCursor = Cursors.Arrow;

            using (var memory = new MemoryStream(GlobalResources.grab))
            {
                // The drag cursor is built from an embedded resource stream.
                DragCursor = new Cursor(memory);
            }

            DefaultStyleKey = typeof(ImageViewer);
            // The storyboard animates this control's ViewPort property with a cubic ease, so every
            // animated step passes through the ViewPort callback.
            Animation = new AnimationViewPort(this, new PropertyPath(ViewPortProperty), new CubicEase { EasingMode = EasingMode.EaseInOut });
            // Stays in place until Content is set to an IImageTool.
            CurrentTool = new DefaultImageTool();
        }
        #endregion

        #region Properties
        public BitmapSource ImageSource
        {
            // A null or non-bitmap value leaves ImageSize and the viewport as they were, because
            // the change callback returns early.
            get { return GetValue(ImageSourceProperty) as BitmapSource; }
            set { SetValue(ImageSourceProperty, value); }
        }

        public Rect ViewerSurface
        {
            // Written by OnRenderSizeChanged as the control's size at the origin. The fit
            // calculations and min-zoom behaviours measure against it.
            get { return (Rect)GetValue(ViewerSurfaceProperty); }
            set { SetValue(ViewerSurfaceProperty, value); }
        }

        public Rect ImageSize
        {
            // Size in source pixels (PixelWidth and PixelHeight), not device-independent units.
            // Zero until a bitmap is assigned.
            get { return (Rect)GetValue(ImageSizeProperty); }
            set { SetValue(ImageSizeProperty, value); }
        }

        /// <summary>
        /// Ограничивает перемещение картинки
        /// </summary>
        public Rect RestrictionRectangle
        {
            // In control coordinates. CalculateCorrectPosition pulls the image back inside it,
            // CropImage uses it as the crop frame, and FitToRestriction sizes against it. Each
            // change recomputes MinZoom.
            get { return (Rect)GetValue(RestrictionRectangleProperty); }
            set { SetValue(RestrictionRectangleProperty, value); }
        }

        public Enums.Restriction RestrictionRectangleBehavior
        {
            // FitToScreen makes RestrictionRectangle follow the control's actual size; Infinity
            // sets it to Rect.Empty. Any other value leaves it untouched.
            get { return (Enums.Restriction)GetValue(RestrictionRectangleBehaviorProperty); }
            set { SetValue(RestrictionRectangleBehaviorProperty, value); }
        }

        public Enums.Stretch ImageStartPosition
        {
            // Layout used when an image first appears. None falls back to
            // CalculateStartImagePosition, which shows the image at MinZoom.
            set { SetValue(ImageStartPositionProperty, value); }
            get { return (Enums.Stretch)GetValue(ImageStartPositionProperty); }
        }

        /// <summary>
        /// Содержит информацию о положении изображения. Может использоваться для биндинга
        /// </summary>
        public Rect ViewPort
        {
            set
            {
                // Any change with a non-empty rectangle runs OnViewPortChanged, which derives Zoom
                // and refreshes the scroll bars.
                SetValue(ViewPortProperty, value);
            }
            get { return (Rect)GetValue(ViewPortProperty); }
        }

        public ScrollBarVisibility ScrollBarsVisibility
        {
            // Applied only after initialization. Auto shows a bar only while that bar is enabled.
            get { return (ScrollBarVisibility)GetValue(ScrollBarsVisibilityProperty); }
            set { SetValue(ScrollBarsVisibilityProperty, value); }
        }

        public Enums.Stretch BehaviorZoom
        {
            // Layout reapplied on every resize. Dragging, wheel zoom and scrolling reset it to
            // None, which keeps the current viewport.
            get { return (Enums.Stretch)GetValue(BehaviorZoomProperty); }
            set { SetValue(BehaviorZoomProperty, value); }
        }

        public Enums.Stretch MinZoomBehavior
        {
            // Chooses how CalcMinZoomByBehavior derives the lower zoom bound from the viewer or
            // restriction size.
            get { return (Enums.Stretch)GetValue(MinZoomBehaviorProperty); }
            set { SetValue(MinZoomBehaviorProperty, value); }
        }

        public double Zoom
        {
            // Goes through OnCoerceValue. An outside assignment queues InternalSetZoom, so the
            // viewport follows later on the dispatcher.
            set
            {
                SetValue(ZoomProperty, value);
            }
            get
            {
                return (double)GetValue(ZoomProperty);

            }
        }

        public double MaxZoom { get; set; }

        /// <summary>
        /// Overwritten by SetMinZoom whenever the template is applied, the source changes or the
        /// restriction changes.
        /// </summary>
        public double MinZoom { get; set; }

        /// <summary>
        /// Percent of zoom per wheel notch, so 10 adds or removes 0.1.
        /// </summary>
        public double StepZoom { get; set; }

        /// <summary>
        /// Letterboxed image area relative to the viewport's top-left corner. It is recalculated in
        /// many places, including inside ToImageSpace.
        /// </summary>
        public Rect ImageRect { get; private set; }

        /// <summary>
        /// Set when the template grid loads. Before that, source, zoom and behaviour changes only
        /// store values.
        /// </summary>
        public bool IsControlInitialized { get; private set; }

        private AnimationViewPort Animation { get; set; }

        /// <summary>
        /// True only during SetInternalCurrentValue, so the Zoom and scroll-bar callbacks can tell
        /// internal writes apart from outside ones.
        /// </summary>
        private bool IsInternalUpdate { get; set; }

        private Cursor DefaultCursor { get; set; }

        private Cursor DragCursor { get; set; }

        /// <summary>
        /// Pointer position where a drag began. It is null whenever no drag is in progress.
        /// </summary>
        private Point? MouseCapturePos { get; set; }

        /// <summary>
        /// Viewport top-left corner at the start of a drag, which the pointer offset is added to.
        /// </summary>
        private Point MouseDelta { get; set; }

        private double TimeSpanMilliSec { get; set; }

        /// <summary>
        /// False (the default) until the first UpdateScrollBars has run, and false again while it
        /// writes the bars. In both states the value-changed handlers ignore changes.
        /// </summary>
        private bool IsScrollBarUpdate { get; set; }

        /// <summary>
        /// Controls whether moving and zooming are allowed, and can draw an overlay that SaveImage
        /// renders with the image.
        /// </summary>
        private IImageTool CurrentTool { get; set; }
        #endregion

        #region Internal Structure
        /// <summary>
        /// Range and position computed by ToScrollValue for one scroll bar.
        /// </summary>
        struct ScrollBarValues
        {
            public double Value { get; set; }
            public double Maximum { get; set; }
            public double Minimum { get; set; }
        }

        /// <summary>
        /// A struct stored in the IImageTool-typed CurrentTool, so it lives boxed. Activation and
        /// Deactivation therefore change the IsActive of that box. It never draws and allows both
        /// moving and zooming.
        /// </summary>
        struct DefaultImageTool : IImageTool
        {
            public System.Windows.FrameworkElement RenderChild
            {
                get { return null; }
            }

            public bool IsDraws
            {
                get { return false; }
            }

            public bool CanMovingView
            {
                get { return true; }
            }

            public bool CanZoomingView
            {
                get { return true; }
            }

            public bool IsActive { get; private set; }

            public void Activation(ImageViewer viewer, System.EventArgs args)
            {
                IsActive = true;
            }

            public void Deactivation()
            {
                IsActive = false;
            }
        }
        #endregion

        #region Properties Updates
        /// <summary>
        /// Before initialization this only records ImageSize; OnMainGridLoaded does the first
        /// layout. Afterwards it stops any animation, activates the tool, recomputes MinZoom, picks
        /// a start viewport, and raises ImageSourceChanged.
        /// </summary>
        private static void OnImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageViewer viewer = d as ImageViewer;

            if (viewer is null)
            {
                return;
            }

            if (!(e.NewValue is BitmapSource image))
            {
                return;
            }

            // Example: a 1600×1200 bitmap gives (0,0,1600,1200).
            viewer.ImageSize = new Rect(0, 0, image.PixelWidth, image.PixelHeight);

            if (viewer.IsControlInitialized)
            {
                viewer.Animation?.Stop();
                if (!viewer.CurrentTool.IsActive)
                {
                    viewer.CurrentTool.Activation(viewer, System.EventArgs.Empty);
                }
                // MinZoom must come first, because CalculateStartImagePosition scales by it.
                viewer.SetMinZoom(viewer.CalcMinZoomByBehavior());
                Rect vpTo = (viewer.ImageStartPosition == Enums.Stretch.None) ? viewer.CalculateStartImagePosition() : viewer.GetRectByBehavior(viewer.ImageStartPosition);
                // Resets the animation's stored From and To to the target, so an earlier
                // animation's endpoints are not kept.
                viewer.Animation?.InitAnimation(vpTo);
                viewer.ImageRect = viewer.CalcImageRect(vpTo.Size, viewer.ImageSize.Size);
                // Setting a dependency property to an equal value raises no change callback, so
                // the instance handler is called directly to refresh Zoom and the scroll bars for
                // the new image.
                if (vpTo.Equals(viewer.ViewPort))
                {
                    viewer.OnViewPortChanged(viewer.ViewPort, vpTo);
                }
                else
                {
                    viewer.SetInternalCurrentValue(ViewPortProperty, vpTo);
                }
                var eventArgs = new ImageSourceEventArgs(vpTo, viewer.ImageRect);
                viewer.ImageSourceChanged?.Invoke(viewer, eventArgs);
            }
        }

        /// <summary>
        /// A new restriction can change the FitToRestriction bound, so MinZoom is recomputed.
        /// </summary>
        private static void OnRestrictionRectangleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = d as ImageViewer;
            if (viewer is null)
            {
                return;
            }
            viewer.SetMinZoom(viewer.CalcMinZoomByBehavior());
        }

        /// <summary>
        /// Recomputes RestrictionRectangle for the new behaviour, which in turn runs the
        /// restriction callback above.
        /// </summary>
        private static void OnRestrictionRectangleBehaviorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = d as ImageViewer;
            if (viewer is null)
            {
                return;
            }

            viewer.CalculateRectangleRestriction();
        }

        /// <summary>
        /// Rect.Empty is skipped, so clearing ViewPort does not touch Zoom or the scroll bars.
        /// </summary>
        private static void OnViewPortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ImageViewer viewer)
            {
                if (e.NewValue is Rect rect)
                {
                    if (!rect.IsEmpty)
                    {
                        viewer.OnViewPortChanged((Rect)e.OldValue, rect);
                    }
                }
            }
        }

        /// <summary>
        /// Changes made before the template bars exist or during an internal update are not applied
        /// here; OnApplyTemplate applies the current value later.
        /// </summary>
        private static void OnScrollBarVisibility(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ImageViewer viewer)
            {
                if (e.NewValue is ScrollBarVisibility visibility)
                {
                    if (!viewer.IsControlInitialized || viewer.IsInternalUpdate)
                    {
                        return;
                    }
                    viewer.SetScrollBarVisibility(visibility);
                }
            }
        }

        /// <summary>
        /// Moves straight to the new layout without animation and without raising
        /// ImagePositionChange. None maps to the current ViewPort, so it leaves the view in place.
        /// </summary>
        private static void OnBehaviorZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = d as ImageViewer;
            if (viewer is null || !viewer.IsControlInitialized)
            {
                return;
            }

            viewer.SetInternalCurrentValue(ViewPortProperty, viewer.GetRectByBehavior((Enums.Stretch)e.NewValue));
        }

        /// <summary>
        /// Used by the Zoom property. A non-double value or a non-ImageViewer owner yields
        /// double.Epsilon.
        /// </summary>
        private static object OnCoerceValue(DependencyObject d, object baseValue)
        {
            if (!(baseValue is double zoom))
            {
                return double.Epsilon;
            }

            if (!(d is ImageViewer viewer))
            {
                return double.Epsilon;
            }

            // Clamps to [MinZoom, MaxZoom] and rounds to 4 places. With the defaults, 12.3 becomes
            // 10 and 0.123456 becomes 0.1235.
            return Math.Round(Math.Min(viewer.MaxZoom, Math.Max(zoom, viewer.MinZoom)), 4);
        }

        /// <summary>
        /// Listeners are told about every change once the control is initialized. Only outside
        /// writes go on to move the viewport.
        /// </summary>
        private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ImageViewer owner)
            {
                if (e.NewValue is double zoom)
                {
                    if (owner.IsControlInitialized)
                    {
                        owner.ZoomChanged?.Invoke(owner, new ZoomEventArgs(owner.ViewPort, zoom));
                        if (owner.IsInternalUpdate == false)
                        {
                            // Deferred through the dispatcher, so the viewport is rebuilt after
                            // the current property change has finished.
                            owner.Dispatcher.BeginInvoke((Action)delegate
                            {
                                owner.InternalSetZoom(zoom);
                            });
                        }
                    }
                }
            }
        }

        #endregion Properties Updates

        /// <summary>
        /// Wires the template parts and sets up the mouse-up handling. MinZoom and scroll-bar
        /// visibility are applied now, but the layout waits for the grid's Loaded event.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _horizontalScrollBar = GetTemplateChild("HorizontalScrollBar") as ScrollBar;
            _verticalScrollBar = GetTemplateChild("VerticalScrollBar") as ScrollBar;

            _mainGrid = GetTemplateChild("MainImage") as Grid;
            if (_mainGrid != null)
            {
                _mainGrid.Loaded += OnMainGridLoaded;
            }

            if (_verticalScrollBar != null)
            {
                _verticalScrollBar.ValueChanged += OnVerticalScrollBarValueChanged;
                _verticalScrollBar.IsEnabledChanged += OnScrollBarEnabledChanged;
            }
            if (_horizontalScrollBar != null)
            {
                _horizontalScrollBar.ValueChanged += OnHorizontalScrollBarValueChanged;
                _horizontalScrollBar.IsEnabledChanged += OnScrollBarEnabledChanged;
            }

            // At this point ViewerSurface may still be empty, so the value is recomputed again
            // when an image is laid out.
            SetMinZoom(CalcMinZoomByBehavior());

            // With Auto and the default isEnabled of false, both bars start collapsed until their
            // IsEnabled changes.
            SetScrollBarVisibility(ScrollBarsVisibility);

            // Both handlers are attached for the same event. The first runs only when the event is
            // still unhandled and snaps the view back into bounds. The second, registered with
            // handledEventsToo, always ends the drag.
            AddHandler(MouseLeftButtonUpEvent, new System.Windows.RoutedEventHandler(OnMouseLeftButtonUp));
            AddHandler(MouseLeftButtonUpEvent, new System.Windows.RoutedEventHandler(OnGlobalMouseLeftButtonUp), true);
        }

        #region Save functions

        /// <summary>
        /// Renders at the bitmap's pixel size and 96 dpi. The source becomes the background of a
        /// temporary canvas, and a drawing tool's element is stretched to the same size on top of
        /// it.
        /// </summary>
        public BitmapSource SaveImage()
        {
            // отрисовка картинки с инструментом
            var renderImage = new RenderTargetBitmap((int)ImageSize.Width, (int)ImageSize.Height, 96, 96, PixelFormats.Default);
            var viewPort = new Canvas { Height = ImageSize.Height, Width = ImageSize.Width, Background = new ImageBrush(ImageSource) };
            viewPort.Measure(ImageSize.Size);
            viewPort.Arrange(ImageSize);
            if (CurrentTool != null && CurrentTool.IsDraws)
            {
                var parent = CurrentTool.RenderChild;
                parent.Height = ImageSize.Height;
                parent.Width = ImageSize.Width;
                viewPort.Children.Add(parent);
                viewPort.UpdateLayout();
            }
            renderImage.Render(viewPort);
            // The overlay leaves the temporary canvas, so a tool can hand the same element to the
            // next save.
            viewPort.Children.Clear();
            return renderImage;
        }

        /// <summary>
        /// Maps RestrictionRectangle back to source pixels. Throws ArgumentException when the
        /// truncated pixel rectangle is not inside ImageSize.
        /// </summary>
        public BitmapSource CropImage()
        {
            var pos = ToImageSpace(RestrictionRectangle.Location);//картинка относительно Canvas
            // Control coordinates are divided by Zoom. Example: with the viewport and ImageRect at
            // the origin, Zoom 0.5 and a restriction at (100,50) sized 200×100, the crop is
            // (200,100) sized 400×200.
            var cropImageRect = new Rect((Point)((Vector)pos / Zoom), (Size)((Vector)RestrictionRectangle.Size / Zoom));
            if (!ImageSize.Contains(new Rect((int)cropImageRect.X, (int)cropImageRect.Y, (int)cropImageRect.Width, (int)cropImageRect.Height)))
                throw new ArgumentException("The cropping rectangle is out of the image.");

            var rect = new Int32Rect((int)cropImageRect.X, (int)cropImageRect.Y,
                                     (int)cropImageRect.Width, (int)cropImageRect.Height);
            return new CroppedBitmap(ImageSource, rect);
        }
        #endregion

        /// <summary>
        /// Устанавливает Zoom
        /// </summary>
        /// <param name="zoom">Значения Zoom</param>
        /// <returns>Возвращает установленное значения Zoom</returns>
        public double SetZoom(double zoom)
        {
            // Returns 0 before the template is applied. Otherwise zooms about the centre of the
            // main grid.
            if (_mainGrid is null) return 0;

            return SetZoom(zoom,
                new System.Windows.Point(_mainGrid.ActualWidth / 2, _mainGrid.ActualHeight / 2));
        }

        /// <summary>
        /// Устанавливает Zoom
        /// </summary>
        /// <param name="zoom">Значения Zoom</param>
        /// <param name="center">Позиция мыши или центр виртуального окна(изображения),
        /// используя позицию мыши Zoom изменяется относительно изображения,
        /// в ином случаии Zoom измененяется относительно окна</param>
        /// <returns>Возвращает установленное значения Zoom</returns>
        public double SetZoom(double zoom, System.Windows.Point center)
        {
            // CoerceZoom returns a change in viewport side in pixels, not a zoom factor.
            // GetViewPortPictureZoom turns that into a rectangle anchored at center, and the
            // result is then shifted into the restriction.
            var newViewPort = GetViewPortPictureZoom(center, CoerceZoom(zoom));
            SetViewPort(OffsetViewPort(CalculateCorrectPosition(newViewPort), newViewPort));

            // Returns the Zoom property as it stands when SetViewPort returns.
            return Zoom;
        }

        /// <summary>
        /// Animated move to rect. Uses the tool's MoveViewPortTimeSpan when the tool implements
        /// IAnimationBehavior and the value is non-negative, otherwise TimeSpanMilliSec (200 ms by
        /// default).
        /// </summary>
        public void PSetViewPort(Rect rect)
        {
            var durationMilliSec = TimeSpanMilliSec;
            var animationBeh = CurrentTool as IAnimationBehavior;

            if (animationBeh?.MoveViewPortTimeSpan != null && animationBeh.MoveViewPortTimeSpan >= 0)
            {
                durationMilliSec = animationBeh.MoveViewPortTimeSpan;
            }

            PSetViewPort(rect, TimeSpan.FromMilliseconds(durationMilliSec));
        }

        /// <summary>
        /// An empty rectangle is ignored. Otherwise the target is corrected into the restriction
        /// before SetViewPort animates to it.
        /// </summary>
        public void PSetViewPort(Rect rect, Duration duration)
        {
            if (rect.IsEmpty)
            {
                return;
            }

            SetViewPort(OffsetViewPort(CalculateCorrectPosition(rect), rect), duration);
        }

        /// <summary>
        /// Written as an internal update, but OnBehaviorZoomChanged still runs and applies the
        /// chosen layout immediately.
        /// </summary>
        public void SetBehaviorZoom(Enums.Stretch stretch)
        {
            SetInternalCurrentValue(BehaviorZoomProperty, stretch);
        }

        #region Mouse Actions
        /// <summary>
        /// A drag starts only when the tool allows moving and the press lands on the displayed
        /// image. The displayed image's size is the source pixel size times Zoom.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!CurrentTool.CanMovingView)
            {
                return;
            }

            var pos = e.GetPosition(this);
            if (!new Rect(new Point(), (Vector)ImageSize.Size * Zoom).Contains(ToImageSpace(pos)))
            {
                return;
            }

            Animation.Stop();
            // A drag switches off automatic refitting, so a later resize keeps the user's
            // position.
            ZoomBehaviorToNone();

            MouseCapturePos = pos;
            MouseDelta = ViewPort.TopLeft;
            // SubTree capture keeps move and button-up events coming to this control while the
            // pointer is outside it.
            Mouse.Capture(this, CaptureMode.SubTree);
        }

        /// <summary>
        /// Follows the pointer only while a drag captured by OnMouseLeftButtonDown is still under
        /// way with the left button held.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!(IsMouseCaptured && MouseCapturePos != null && e.LeftButton != MouseButtonState.Released))
            {
                return;
            }
            base.OnMouseMove(e);
            if (!CurrentTool.CanMovingView)
            {
                return;
            }
            // Example: a press at (100,100) with the viewport at (-50,0), then a move to (130,90),
            // gives a new top-left corner of (-20,-10). No bounds correction is made until the
            // button is released.
            Vector delta = e.GetPosition(this) - (System.Windows.Point)MouseCapturePos;
            if (DragCursor != Cursor && delta.Length > 0)
            {
                Cursor = DragCursor;
            }
            SetPicturePosition(delta + MouseDelta, false);
        }

        /// <summary>
        /// Ends a drag by animating the viewport back inside the restriction over TimeSpanMilliSec.
        /// Without an active drag it only restores the cursor.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, System.Windows.RoutedEventArgs e)
        {
            ReleaseMouseCapture();
            Cursor = DefaultCursor;
            if (MouseCapturePos is null || !CurrentTool.CanMovingView)
            {
                return;
            }
            MouseCapturePos = null;
            this.SetViewPort(OffsetViewPort(CalculateCorrectPosition(ViewPort)), TimeSpan.FromMilliseconds(TimeSpanMilliSec));
        }

        /// <summary>
        /// Runs after OnMouseLeftButtonUp and also when another element handled the event. In that
        /// case the drag ends without the snap-back animation.
        /// </summary>
        private void OnGlobalMouseLeftButtonUp(object sender, System.Windows.RoutedEventArgs e)
        {
            ReleaseMouseCapture();
            MouseCapturePos = null;
            Cursor = DefaultCursor;
        }

        /// <summary>
        /// Zooms one step per wheel event about the pointer, or about the tool's fixed point when
        /// it implements IZoomingBehavior with UseStaticPoint.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!CurrentTool.CanZoomingView || ImageSource is null)
            {
                return;
            }

            ZoomBehaviorToNone();

            var tool = CurrentTool as IZoomingBehavior;

            var pos = (true == (tool?.UseStaticPoint)) ? tool.ZoomingPoint : e.GetPosition(_mainGrid);

            // Only the sign of e.Delta matters, so one wheel event changes the zoom by one step.
            var newViewPort = GetViewPortPictureZoom(pos, CalculateZoomDelta(e.Delta > 0, tool));
            SetViewPort(OffsetViewPort(CalculateCorrectPosition(newViewPort), newViewPort));
        }
        #endregion Mouse Actions

        /// <summary>
        /// A new Content that is an IImageTool becomes the active tool; anything else brings back
        /// the default tool. Activation and deactivation wait until the control is initialized.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            if (oldContent == newContent)
            {
                return;
            }

            base.OnContentChanged(oldContent, newContent);

            if (IsControlInitialized)
            {
                (oldContent as IImageTool)?.Deactivation();
            }

            CurrentTool =
                (newContent as IImageTool) ??
                    new DefaultImageTool();

            if (IsControlInitialized)
            {
                CurrentTool.Activation(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Keeps ViewerSurface and the restriction in step with the control's size. When an image
        /// is shown, it then re-lays out using the handler's viewport or the BehaviorZoom layout,
        /// with no animation by default.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            ViewerSurface = new Rect(new Point(), sizeInfo.NewSize);
            CalculateRectangleRestriction();

            if (ImageSource != null)
            {
                var args = new ViewerSizeEventArgs(sizeInfo.NewSize, ViewPort);
                ViewerSizeChanged?.Invoke(this, args);

                Rect vp =
                    !args.ApplyCustomViewPort ?
                    GetRectByBehavior(BehaviorZoom) : args.ViewPort;

                SetViewPort(OffsetViewPort(CalculateCorrectPosition(vp), vp));
            }
        }

        #region ScrollBar Events
        /// <summary>
        /// Moves the viewport opposite to the bar's value. Raising the value by 100 shifts
        /// ViewPort.X by -100, which matches ToScrollValue, where value is minimum minus X.
        /// </summary>
        private void OnHorizontalScrollBarValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsScrollBarUpdate)
            {
                return;
            }
            ZoomBehaviorToNone();
            // No bounds correction is applied here; the bar's range is what limits the movement.
            Rect vpOffset = LocationViewPort(new Point(ViewPort.X + e.OldValue - e.NewValue, ViewPort.Y));
            SetViewPort(vpOffset);
        }

        private void OnVerticalScrollBarValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsScrollBarUpdate)
            {
                return;
            }
            ZoomBehaviorToNone();
            Rect vpOffset = LocationViewPort(new Point(ViewPort.X, ViewPort.Y + e.OldValue - e.NewValue));
            SetViewPort(vpOffset);
        }

        /// <summary>
        /// The bar's Orientation value (0 for horizontal, 1 for vertical) selects which bar
        /// SetScrollBarVisibility updates.
        /// </summary>
        private void OnScrollBarEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            System.Windows.Controls.Orientation orientation = ((ScrollBar)sender).Orientation;
            SetScrollBarVisibility(ScrollBarsVisibility, (bool)e.NewValue, (byte)orientation);
        }
        #endregion ScrollBar Events


        #region Mouse Events

        /// <summary>
        /// Completes initialization: sets the restriction, marks the control ready, lays out any
        /// existing image, activates the tool and raises ImageSourceChanged.
        /// </summary>
        private void OnMainGridLoaded(object sender, RoutedEventArgs e)
        {
            CalculateRectangleRestriction();
            IsControlInitialized = true;

            if (ImageSource is null)
            {
                return;
            }

            // With ImageStartPosition None this returns the current ViewPort, which defaults to
            // Rect.Empty. That case falls through to CalculateStartImagePosition.
            Rect vpTo = GetRectByBehavior(ImageStartPosition);
            if (vpTo.IsEmpty)
            {
                vpTo = CalculateStartImagePosition();
            }

            SetMinZoom(CalcMinZoomByBehavior());
            SetInternalViewPortAndUpdateImageRect(vpTo);

            // Zoom is taken from the letterboxed height. For a landscape image the ImageRect
            // height is viewport side × height/width, so the result equals side / width.
            double zoom = (0 == ImageSize.Height ? 0 : ImageRect.Height / ImageSize.Height);
            SetInternalCurrentValue(ZoomProperty, zoom);
            CurrentTool.Activation(this, System.EventArgs.Empty);
            ImageSourceChanged?.Invoke(this, new ImageSourceEventArgs(ViewPort, ImageRect));
        }
        #endregion Mouse Events

        /// <summary>
        /// Runs for every ViewPort change, including each animation step. It derives Zoom from the
        /// longer sides, which needs a non-zero image and viewport.
        /// </summary>
        private void OnViewPortChanged(Rect oldViewPort, Rect newViewPort)
        {
            double maxImageSide = Math.Max(ImageSize.Width, ImageSize.Height);
            double maxVPSide = Math.Max(newViewPort.Width, newViewPort.Height);
            if (maxImageSide == 0 || maxVPSide == 0)
            {
                return;
            }
            // Example: an 800-unit viewport over a 1600×1200 image gives 800 / 1600 = 0.5.
            double zoom = Math.Round((maxVPSide / maxImageSide), 4);

            Rect newImageRect = CalcImageRect(newViewPort.Size, ImageSize.Size);
            var args = new PositionEventArgs(oldViewPort, newViewPort, ImageRect, newImageRect);
            ImagePositionChanging?.Invoke(this, args);

            // Written through SetInternalCurrentValue, so OnZoomChanged sees IsInternalUpdate and
            // does not queue InternalSetZoom, which would otherwise move the viewport again from
            // inside a viewport change.
            SetInternalCurrentValue(ZoomProperty, zoom);
            UpdateScrollBars();
        }

        /// <summary>
        /// Moves the viewport's top-left corner to pos with no animation and no bounds correction.
        /// A pos of exactly (0,0) is ignored.
        /// </summary>
        private void SetPicturePosition(System.Windows.Point pos, bool isUpdate = true)
        {
            if (((Vector)pos).Length == 0)
            {
                return;
            }
            var newViewPort = LocationViewPort(pos);

            SetViewPort(newViewPort);
        }

        /// <summary>
        /// Sets the viewport directly, without ImagePositionChange or animation, and updates
        /// ImageRect first so the ViewPort callback sees the matching image area.
        /// </summary>
        private void SetInternalViewPortAndUpdateImageRect(System.Windows.Rect rect)
        {
            ImageRect = CalcImageRect(rect.Size, ImageSize.Size);
            SetCurrentValue(ViewPortProperty, rect);
        }

        #region Service functions

        /// <summary>
        /// Builds a rectangle whose width and height are both reduced by deltaPixels; a negative
        /// value enlarges it. The point's relative position in the image is clamped to [0,1] and
        /// becomes a fraction of the viewport.
        /// </summary>
        private System.Windows.Rect GetViewPortPictureZoom(System.Windows.Point point, double deltaPixels)
        {
            var imagePos = ToImageSpace(point);
            double x = CalibrationValue(imagePos.X / ImageRect.Width);
            double y = CalibrationValue(imagePos.Y / ImageRect.Height);
            double dw = (ImageRect.Width * x + ImageRect.X) / ViewPort.Width;
            double dh = (ImageRect.Height * y + ImageRect.Y) / ViewPort.Height;
            // When the viewport is wider than the viewer, the offset follows the point's fraction
            // so it stays under the pointer. Otherwise half the delta keeps the viewport centred.
            // Example: deltaPixels -1000 with the point at the middle (dw 0.5) moves X by -500.
            var offsetX = ViewPort.X + (ViewPort.Width > ViewerSurface.Width ? deltaPixels * dw : deltaPixels / 2);
            var offsetY = ViewPort.Y + (ViewPort.Height > ViewerSurface.Height ? deltaPixels * dh : deltaPixels / 2);
            var height = ViewPort.Height - deltaPixels;
            var width = ViewPort.Width - deltaPixels;

            return new Rect(offsetX, offsetY, width, height);
        }

        /// <summary>
        /// A viewPort argument equal to default(Rect), meaning zero at the origin, stands for the
        /// current ViewPort. The size is kept and only the location changes.
        /// </summary>
        private Rect LocationViewPort(System.Windows.Point position, Rect viewPort = default(Rect))
        {
            if (viewPort == default(Rect))
            {
                viewPort = ViewPort;
            }

            return new Rect(position.X, position.Y, viewPort.Width, viewPort.Height);
        }

        /// <summary>
        /// Adds the correction vector from CalculateCorrectPosition to the viewport's location.
        /// </summary>
        private Rect OffsetViewPort(System.Windows.Vector position, Rect viewPort = default(Rect))
        {
            if (viewPort == default(Rect))
            {
                viewPort = ViewPort;
            }
            return LocationViewPort(new Point(viewPort.X + position.X, viewPort.Y + position.Y), viewPort);
        }

        /// <summary>
        /// Rewrites both bars from the image's on-screen rectangle. The flag is cleared during the
        /// writes so the value-changed handlers do not move the viewport in return.
        /// </summary>
        private void UpdateScrollBars()
        {
            if (_horizontalScrollBar is null || _verticalScrollBar is null || ImageSource is null)
            {
                return;
            }

            IsScrollBarUpdate = false;
            var imageSurface = ImageToSurface(ViewPort, ImageRect);
            var horizontal = ToScrollValue(imageSurface.Width, imageSurface.X, ViewerSurface.Width);
            _horizontalScrollBar.Minimum = horizontal.Minimum;
            _horizontalScrollBar.Maximum = horizontal.Maximum;
            _horizontalScrollBar.Value = horizontal.Value;

            var vertical = ToScrollValue(imageSurface.Height, imageSurface.Y, ViewerSurface.Height);
            _verticalScrollBar.Maximum = vertical.Maximum;
            _verticalScrollBar.Minimum = vertical.Minimum;
            _verticalScrollBar.Value = vertical.Value;

            IsScrollBarUpdate = true;
        }

        /// <summary>
        /// Letterboxes an image into a viewport size along its longer side. Returns a zero
        /// rectangle when there is no source. Example: an 800×800 viewport with a 1600×1200 image
        /// gives (0,100,800,600).
        /// </summary>
        private Rect CalcImageRect(Size viewPort, Size imageSize)
        {
            if (ImageSource is null)
            {
                return new Rect();
            }

            double maxSide = Math.Max(imageSize.Width, imageSize.Height);
            double relation = Math.Min(imageSize.Width, imageSize.Height) / maxSide;
            double x1, y1, imageWidth, imageHeight;

            // Equal sides fall to the else branch, where relation is 1 and the height fills the
            // viewport.
            if (imageSize.Width > imageSize.Height)
            {
                imageWidth = viewPort.Width;
                imageHeight = imageWidth * relation;
                x1 = 0;
                y1 = (viewPort.Height - imageHeight) / 2;
            }
            else
            {
                imageHeight = viewPort.Height;
                imageWidth = imageHeight * relation;
                x1 = (viewPort.Width - imageWidth) / 2;
                y1 = 0;
            }
            return new Rect(x1, y1, imageWidth, imageHeight);
        }

        /// <summary>
        /// Clamps to [0,1], so points outside the image anchor at its nearest edge.
        /// </summary>
        private double CalibrationValue(double value)
        {
            if (value >= 1)
            {
                return 1;
            }
            if (value <= 0)
            {
                return 0;
            }
            return value;
        }

        /// <summary>
        /// Returns how far the viewport has to move so that the image it would show stays inside
        /// RestrictionRectangle. Xpos and Ypos each handle one axis.
        /// </summary>
        private Vector CalculateCorrectPosition(Rect viewPort)
        {
            var newImageRect = CalcImageRect(viewPort.Size, ImageSize.Size);
            var surface = ImageToSurface(viewPort, newImageRect);
            return new Vector(Xpos(surface), Ypos(surface));
        }

        /// <summary>
        /// An image wider than the restriction may not leave a gap at either edge; a narrower one
        /// must stay fully inside. Example with restriction (0,0,800,600): width 1000 at X 100
        /// gives -100, and at X -300 gives 100. Width 500 at X 400 gives -100.
        /// </summary>
        private double Xpos(Rect imageSurface)
        {
            // With Rect.Empty (the Infinity behaviour) the infinite bounds make the comparisons
            // fail, so no correction is returned.
            if (imageSurface.Width >= RestrictionRectangle.Width)
            {
                if (imageSurface.X >= RestrictionRectangle.X)
                {
                    return RestrictionRectangle.X - imageSurface.X;
                }
                if (imageSurface.X - RestrictionRectangle.Width - RestrictionRectangle.X <= -imageSurface.Width)
                {
                    return (RestrictionRectangle.Width + RestrictionRectangle.X) - imageSurface.X - imageSurface.Width;
                }
            }
            else
            {
                if (imageSurface.X < RestrictionRectangle.X)
                {
                    return RestrictionRectangle.X - imageSurface.X;
                }
                if (RestrictionRectangle.Width + RestrictionRectangle.X < imageSurface.Width + imageSurface.X)
                {
                    return (RestrictionRectangle.Width + RestrictionRectangle.X) - (imageSurface.Width + imageSurface.X);
                }
            }
            return 0;
        }

        /// <summary>
        /// Same rule as Xpos for the vertical axis. Example with restriction height 600: image
        /// height 800 at Y 50 gives -50, and height 400 at Y -20 gives 20.
        /// </summary>
        private double Ypos(Rect imageSurface)
        {
            if (imageSurface.Height >= RestrictionRectangle.Height)
            {
                if (imageSurface.Y > RestrictionRectangle.Y)
                {
                    return RestrictionRectangle.Y - imageSurface.Y;
                }
                if (imageSurface.Y - RestrictionRectangle.Height - RestrictionRectangle.Y < -imageSurface.Height)
                {
                    return (RestrictionRectangle.Height + RestrictionRectangle.Y) - imageSurface.Y - imageSurface.Height;
                }
            }
            else
            {
                if (imageSurface.Y < RestrictionRectangle.Y)
                {
                    return RestrictionRectangle.Y - imageSurface.Y;
                }
                if (RestrictionRectangle.Height + RestrictionRectangle.Y < imageSurface.Height + imageSurface.Y)
                {
                    return (RestrictionRectangle.Height + RestrictionRectangle.Y) - (imageSurface.Height + imageSurface.Y);
                }
            }
            return 0;
        }

        /// <summary>
        /// Sole entry point for animated moves. Raises ImagePositionChange, applies the handler's
        /// choices, sets ImageRect to the final value right away, and animates from the current
        /// viewport. The duration defaults to zero.
        /// </summary>
        private void SetViewPort(Rect rectTo, Duration? duration = null)
        {
            var newImageRect = CalcImageRect(rectTo.Size, ImageSize.Size);
            var args = new PositionEventArgs(ViewPort, rectTo, ImageRect, newImageRect);
            ImagePositionChange?.Invoke(this, args);

            if (args.Cancel)
            {
                return;
            }

            // The handler's own time takes precedence over the caller's duration, which itself
            // takes precedence over zero.
            var nv = args.UsingZoomBehavior ? GetRectByBehavior(BehaviorZoom) : args.NewViewPort;
            var timeDur = args.TimeChangeViewPort ?? (duration ?? TimeSpan.Zero);

            ImageRect = CalcImageRect(nv.Size, ImageSize.Size);
            // Animation.Start ignores the call when the old viewport is empty.
            Animation.Start(args.OldViewPort, nv, timeDur);
        }

        /// <summary>
        /// Example: StepZoom 10 and Zoom 0.5 give 0.6 on a forward wheel event and 0.4 on a
        /// backward one. A zooming tool may compute its own factor from the current zoom and the
        /// step. The result is a pixel delta, not a zoom.
        /// </summary>
        private double CalculateZoomDelta(bool isApprox, IZoomingBehavior tool = null)
        {
            var dir = isApprox ? 1 : -1;
            var zoom = dir * StepZoom / 100;
            var newZoom = tool != null ? tool.CalcZoomFactor(Zoom, zoom) : Zoom + zoom;

            return CoerceZoom(newZoom);
        }

        /// <summary>
        /// Clamps like OnCoerceValue, then returns the change in viewport side for that zoom.
        /// Example: ViewPort width 800 and a 1600×1200 image at zoom 1 give 800 - 1600 = -800, so
        /// the viewport grows to 1600.
        /// </summary>
        private double CoerceZoom(double zoom)
        {
            double newZoom = Math.Round(Math.Min(MaxZoom, Math.Max(zoom, MinZoom)), 4);
            return ViewPort.Width - Math.Max(ImageSize.Height, ImageSize.Width) * newZoom;
        }

        /// <summary>
        /// Side of the square viewport that fits the image inside the viewer. The width is capped
        /// by MaxZoom. Example on an 800×600 viewer: a 1600×1200 image gives 800, and a 1000×2000
        /// image gives 600.
        /// </summary>
        private double CalculateMaxSideImage(Size size)
        {
            if (ImageSource is null)
            {
                return 0;
            }

            double proportion = size.Height / size.Width;
            double width = Math.Min(ViewerSurface.Width, size.Width * MaxZoom);
            double height = width * proportion;
            if (height > ViewerSurface.Height)
            {
                return Math.Max(ViewerSurface.Height / proportion, ViewerSurface.Height);
            }
            return Math.Max(width, height);
        }

        /// <summary>
        /// Top-left corner that centres a square of this side on the viewer, so it can be negative
        /// when the square is larger.
        /// </summary>
        private System.Windows.Point CalculateViewPortPosition(double side)
        {
            return new System.Windows.Point((ViewerSurface.Width - side) / 2, (ViewerSurface.Height - side) / 2);
        }

        /// <summary>
        /// A zero or empty image keeps the current MinZoom. Example for an 800×600 viewer and a
        /// 1600×1600 image: FitToImage gives 0.375 and UniformToFill gives 0.5.
        /// </summary>
        private double CalcMinZoomByBehavior()
        {
            if (ImageSize.IsEmpty || ImageSize.Width == 0 || ImageSize.Height == 0)
            {
                return MinZoom;
            }

            switch (MinZoomBehavior)
            {
                case Enums.Stretch.FitToImage:
                    return Math.Min(ViewerSurface.Height / ImageSize.Height, ViewerSurface.Width / ImageSize.Width);
                case Enums.Stretch.FitToHeight:
                    return ViewerSurface.Height / ImageSize.Height;
                case Enums.Stretch.FitToWidth:
                    return ViewerSurface.Width / ImageSize.Width;
                case Enums.Stretch.UniformToFill:
                    return Math.Max(ViewerSurface.Height / ImageSize.Height, ViewerSurface.Width / ImageSize.Width);
                case Enums.Stretch.FitToRestriction:
                    return Math.Min(RestrictionRectangle.Height / ImageSize.Height, RestrictionRectangle.Width / ImageSize.Width);
                case Enums.Stretch.None:
                default:
                    return MinZoom;
            }
        }

        /// <summary>
        /// Never above MaxZoom, so the coercion range stays valid.
        /// </summary>
        private void SetMinZoom(double zoom)
        {
            MinZoom = Math.Min(MaxZoom, zoom);
        }

        /// <summary>
        /// Converts control coordinates to coordinates relative to the displayed image's top-left
        /// corner. Recomputing ImageRect from the current viewport is a side effect that later code
        /// relies on.
        /// </summary>
        private System.Windows.Point ToImageSpace(System.Windows.Point point)
        {
            ImageRect = CalcImageRect(ViewPort.Size, ImageSize.Size);
            return new System.Windows.Point(point.X - ViewPort.X - ImageRect.X, point.Y - ViewPort.Y - ImageRect.Y);
        }

        /// <summary>
        /// Assigning RestrictionRectangle here triggers OnRestrictionRectangleChanged, which
        /// recomputes MinZoom.
        /// </summary>
        private void CalculateRectangleRestriction()
        {
            switch (RestrictionRectangleBehavior)
            {
                case Enums.Restriction.Infinity:
                    if (RestrictionRectangle.IsEmpty)
                    {
                        return;
                    }
                    RestrictionRectangle = Rect.Empty;
                    break;
                case Enums.Restriction.FitToScreen:
                    RestrictionRectangle = new Rect(new Point(), new Size(ActualWidth, ActualHeight));
                    break;
            }
        }

        /// <summary>
        /// Square viewport of the given side centred on the viewer. Example: side 800 on an 800×600
        /// viewer gives (0,-100,800,800).
        /// </summary>
        private Rect FitViewPort(double side)
        {
            var imageSize = new Size(side, side);
            var x0y0 = CalculateViewPortPosition(side);

            return new Rect(x0y0, imageSize);
        }

        /// <summary>
        /// Translates a stretch mode into a target viewport. Any unlisted mode, including None,
        /// returns the current ViewPort unchanged.
        /// </summary>
        private Rect GetRectByBehavior(Enums.Stretch stretch)
        {
            switch (stretch)
            {
                case Enums.Stretch.FitToImage:
                    return GetRectFitToImage();
                case Enums.Stretch.FitToHeight:
                    return GetRectFitToHeight();
                case Enums.Stretch.FitToWidth:
                    return GetRectFitToWidth();
                case Enums.Stretch.FitToRestriction:
                    return GetRectFitToRestriction();
                case Enums.Stretch.FitToCenter:
                    return GetRectFitToCenter();
                default:
                    return ViewPort;
            }
        }

        /// <summary>
        /// The square takes the restriction's longer side and is centred on the viewer, not on the
        /// restriction.
        /// </summary>
        private Rect GetRectFitToRestriction()
        {
            double img = Math.Max(RestrictionRectangle.Width, RestrictionRectangle.Height);
            return FitViewPort(img);
        }

        /// <summary>
        /// Fixed square with side 100, centred on the viewer.
        /// </summary>
        private Rect GetRectFitToCenter()
        {
            return FitViewPort(100);
        }

        /// <summary>
        /// Uses the side from CalculateMaxSideImage, so the whole image is visible and centred.
        /// </summary>
        private Rect GetRectFitToImage()
        {
            var side = CalculateMaxSideImage(ImageSize.Size);
            return FitViewPort(side);
        }

        /// <summary>
        /// The height is NaN when both image sides are zero, and that case becomes 0. Example: an
        /// 800-wide viewer and a 1600×1200 image give max(600, 800) = 800.
        /// </summary>
        private Rect GetRectFitToWidth()
        {
            double height = ViewerSurface.Width * ImageSize.Height / ImageSize.Width;
            if (double.IsNaN(height))
            {
                height = 0;
            }
            double side = Math.Max(height, ViewerSurface.Width);
            return FitViewPort(side);
        }

        /// <summary>
        /// Example: a 600-high viewer and a 1600×1200 image give max(800, 600) = 800.
        /// </summary>
        private Rect GetRectFitToHeight()
        {
            double width = Math.Max(ViewerSurface.Height * ImageSize.Width / ImageSize.Height, ViewerSurface.Height);
            return FitViewPort(width);
        }
        #endregion Service functions

        /// <summary>
        /// Written as an internal update, but OnBehaviorZoomChanged still runs and reapplies the
        /// current ViewPort, so the view does not move.
        /// </summary>
        private void ZoomBehaviorToNone()
        {
            SetInternalCurrentValue(BehaviorZoomProperty, Enums.Stretch.None);
        }

        /// <summary>
        /// An orientation of 2 updates both bars, 1 only the vertical bar, and 0 only the
        /// horizontal bar. Both template bars must be present for the bars selected.
        /// </summary>
        private void SetScrollBarVisibility(ScrollBarVisibility visibility, bool isEnabled = false, byte orientation = 2)
        {
            var v = System.Windows.Visibility.Collapsed;

            switch (visibility)
            {
                case ScrollBarVisibility.Disabled:
                case ScrollBarVisibility.Hidden:
                    v = System.Windows.Visibility.Collapsed;
                    break;
                case ScrollBarVisibility.Visible:
                    v = System.Windows.Visibility.Visible;
                    break;
                case ScrollBarVisibility.Auto:
                    v = isEnabled ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    break;
            }

            if (2 == orientation || 1 == orientation)
            {
                _verticalScrollBar.Visibility = v;
            }
            if (2 == orientation || 0 == orientation)
            {
                _horizontalScrollBar.Visibility = v;
            }
        }

        /// <summary>
        /// Handles outside Zoom assignments, queued from OnZoomChanged. It zooms about the main
        /// grid's centre in the same way as SetZoom(double).
        /// </summary>
        private void InternalSetZoom(double zoom)
        {
            if (!IsControlInitialized)
            {
                return;
            }
            var point = new System.Windows.Point(_mainGrid.ActualWidth / 2, _mainGrid.ActualHeight / 2);
            var newViewPort = GetViewPortPictureZoom(point, CoerceZoom(zoom));
            var pos = CalculateCorrectPosition(newViewPort);
            SetViewPort(OffsetViewPort(pos, newViewPort));
        }

        /// <summary>
        /// Используется для обновления свойств элемента, но исключает выполнение (вызов) колбэков. 
        /// </summary>
        private void SetInternalCurrentValue(DependencyProperty property, object value)
        {
            // The property's change callback runs inside SetCurrentValue while the flag is set, so
            // callbacks that check IsInternalUpdate can skip their work. SetCurrentValue also
            // keeps any existing binding in place.
            IsInternalUpdate = true;
            this.SetCurrentValue(property, value);
            IsInternalUpdate = false;
        }

        /// <summary>
        /// Square viewport for the image scaled by MinZoom. Example: MinZoom 0.375 with a 1600×1600
        /// image gives a 600×600 square. It also refreshes the restriction and sets ImageRect.
        /// </summary>
        private Rect CalculateStartImagePosition()
        {
            var mul = (Size)((Vector)ImageSize.Size * MinZoom);
            var maxSide = Math.Max(mul.Height, mul.Width);
            var viewPort = new Size(maxSide, maxSide);
            CalculateRectangleRestriction();
            ImageRect = CalcImageRect(viewPort, mul);
            // This checks the framework's IsInitialized flag, not IsControlInitialized. Before
            // that flag is set, the square sits at the origin instead of being centred.
            var offset = !IsInitialized ?
                new Point() : new Point(0.5 * (ViewerSurface.Width - viewPort.Width), 0.5 * (ViewerSurface.Height - viewPort.Height));

            return new Rect(offset, viewPort);
        }

        /// <summary>
        /// Maps the image's on-screen extent to a bar range of [-2·size, -size - viewer] with value
        /// = minimum - position. Example: size 2000, viewer 800 and X -500 give the range [-4000,
        /// -2800] and value -3500. The maximum clamp runs before the minimum clamp.
        /// </summary>
        private static ScrollBarValues ToScrollValue(double viewPortSize, double value, double picViewSize)
        {
            double minimum = -viewPortSize * 2;
            double maximum = -viewPortSize - picViewSize;
            double v = minimum - value;
            if (v > maximum)
            {
                v = maximum;
            }
            if (v < minimum)
            {
                v = minimum;
            }
            var res = new ScrollBarValues();
            res.Value = v;
            res.Maximum = maximum;
            res.Minimum = minimum;
            return res;
        }

        /// <summary>
        /// Moves ImageRect from viewport-relative into control coordinates by adding the viewport's
        /// location.
        /// </summary>
        public static Rect ImageToSurface(Rect viewPort, Rect imageRect)
        {
            var x = viewPort.X + imageRect.X;
            var y = viewPort.Y + imageRect.Y;
            return new Rect(x, y, imageRect.Width, imageRect.Height);
        }

        #region Animation
        /// <summary>
        /// Wraps one controllable storyboard that animates a Rect property of the given element.
        /// Pausing before each new start means only one animation drives the property.
        /// </summary>
        private class AnimationViewPort
        {
            private RectAnimation _animation;

            private Storyboard _storyboard;

            private FrameworkElement _parent;

            public Rect From { get; private set; }

            public Rect To { get; private set; }

            public Duration Duration { get; private set; }

            public AnimationViewPort(FrameworkElement parent, PropertyPath propertyPath, IEasingFunction function)
            {
                _parent = parent;

                _storyboard = new Storyboard();
                _animation = new RectAnimation { EasingFunction = function };
                _storyboard.Children.Add(_animation);
                Storyboard.SetTarget(_animation, parent);
                Storyboard.SetTargetProperty(_animation, propertyPath);
            }

            /// <summary>
            /// Sets both endpoints to rect, so the animation holds that value when it next runs.
            /// </summary>
            public void InitAnimation(Rect rect)
            {
                _animation.From = _animation.To = From = To = rect;
            }

            /// <summary>
            /// An empty start rectangle is ignored. Otherwise the running animation is paused, new
            /// endpoints and duration are set, and it begins again.
            /// </summary>
            public void Start(Rect from, Rect to, Duration duration)
            {
                if (from.IsEmpty)
                {
                    return;
                }

                _storyboard.Pause(_parent);

                _animation.From = From = from;
                _animation.To = To = to;
                _animation.Duration = Duration = duration;
                // Begun as controllable so that later Pause calls on the same element take effect.
                _storyboard.Begin(_parent, true);
            }

            /// <summary>
            /// Pausing rather than removing leaves the property at its current animated value.
            /// </summary>
            public void Stop()
            {
                _storyboard.Pause(_parent);
            }

        }
        #endregion Animation
    }
}
