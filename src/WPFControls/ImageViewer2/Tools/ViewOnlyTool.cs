/*
 * An image tool for view-only display that fits the image into a centred square and stops the user
 * from scrolling, moving or zooming. Activation sets up the viewer and subscribes to size changes
 * of both the viewer and the tool and to image changes. Each of those events recomputes the square
 * and applies it through PSetViewPort at once. Deactivation removes the subscriptions but does not
 * undo the viewer settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FTM.Shared.Controls.WPFControls.ImageViewer2.Enums;
using FTM.Shared.Controls.WPFControls.ImageViewer2.Interface;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.Tools
{
    public class ViewOnlyTool : ContentControl, IImageTool
    {
        /// <summary>
        /// Set by Activation and kept after Deactivation; SetNewSizeViewer does nothing until it is
        /// set.
        /// </summary>
        private ImageViewer _viewer;

        public static readonly DependencyProperty ImageMarginProperty = DependencyProperty.Register("ImageMargin", 
            typeof(Thickness), typeof(ViewOnlyTool), new PropertyMetadata(default(Thickness)));
        public Thickness ImageMargin
        {
            get
            {
                return (Thickness) GetValue(ImageMarginProperty);
            }
            set => SetValue(ImageMarginProperty, value);
        }

        public ViewOnlyTool()
        {
            DefaultStyleKey = typeof(ViewOnlyTool);
            // The square is derived from ActualWidth and ActualHeight, which are zero before load,
            // so the layout is also applied once the tool loads.
            Loaded += (s, a) => { SetNewSizeViewer(); };
        }
        public bool IsActive { get; private set; }

        public void Activation(ImageViewer viewer, System.EventArgs args)
        {
            if (viewer == null)
                return;
            _viewer = viewer;
            _viewer.ScrollBarsVisibility = ScrollBarVisibility.Disabled;
            _viewer.RestrictionRectangleBehavior = Restriction.FitToScreen;
            _viewer.SetBehaviorZoom(Stretch.None);
            _viewer.ViewerSizeChanged += OnViewerSizeChanged;
            _viewer.ImageSourceChanged += OnViewerImageSourceChanged;
            SizeChanged += OnToolSizeChanged;
            // If the tool is not loaded yet, the Loaded handler applies the layout later.
            if (IsLoaded)
                SetNewSizeViewer();
            IsActive = true;
        }

        public void Deactivation()
        {
            // Deactivation without a prior activation does nothing.
            if (_viewer == null)
                return;
            SizeChanged -= OnToolSizeChanged;
            _viewer.ViewerSizeChanged -= OnViewerSizeChanged;
            _viewer.ImageSourceChanged -= OnViewerImageSourceChanged;
            IsActive = false;
        }

        public FrameworkElement RenderChild => null;
        public bool IsDraws => false;
        public bool CanMovingView => false;
        public bool CanZoomingView => false;

        private void OnViewerSizeChanged(object sender, EventArgs.ViewerSizeEventArgs e) => SetNewSizeViewer();
        private void OnViewerImageSourceChanged(object sender, EventArgs.ImageSourceEventArgs e) => SetNewSizeViewer();
        private void OnToolSizeChanged(object sender, SizeChangedEventArgs e) => SetNewSizeViewer();
        

        private void SetNewSizeViewer()
        {
            if (_viewer == null)
                return;
            var newImageRect = GetImagePosition(_viewer.RenderSize);
            // A zero duration applies the view port at once, with no animation.
            _viewer.PSetViewPort(newImageRect, TimeSpan.FromSeconds(0));
        }

        /// <summary>
        /// Example: a tool of 400×300 with top and bottom margins of 20 gives a side of 300 − 40 +
        /// 5 = 265. In a 500×400 viewer, left = 250 − 132.5 = 117.5 and top = 200 − 132.5 = 67.5,
        /// each then raised to at least the left or top margin.
        /// </summary>
        private Rect GetImagePosition(Size viewerSize)
        {
            const int border = 5;
            var imageSide = Math.Max(0, Math.Min(ActualHeight, ActualWidth) - ImageMargin.Top - ImageMargin.Bottom + border);
            var imageSize = new Size(imageSide, imageSide);
            var left = viewerSize.Width / 2 - imageSize.Width / 2;
            var top = viewerSize.Height / 2 - imageSize.Height / 2;
            return new Rect(new Point(Math.Max(ImageMargin.Left, left), Math.Max(ImageMargin.Top, top)), imageSize);
        }
    }
}
