/*
 * A panel that places each face highlight over the image by scaling its data rectangle by the
 * image zoom of the enclosing FaceHighlightItemsControl. On load it finds that control and listens
 * to its ZoomChanged, and each zoom change triggers a new arrange pass. Measure gives children
 * unlimited room and asks for no space of its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FTM.Shared.Controls.WPFControls.ImageViewer2.EventArgs;
using FTM.Shared.Controls.WPFUtils;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.Tools.ProfileCrop
{
    /// <summary>
    /// A simple panel to control the position of highlighting faces
    /// </summary>
    public class HighlightingFacesPanel : Panel
    {
        /// <summary>
        /// Set on load and used for the zoom; until then ArrangeOverride does no placement.
        /// </summary>
        private FaceHighlightItemsControl _parent;

        private double ImageZoom
        {
            get { return _parent.ImageZoom; }
        }

        public HighlightingFacesPanel()
        {
            Loaded += OnLoaded;
            // The parent's handler goes with each unload, and the next load subscribes again.
            Unloaded += (s, a) => { if (_parent != null) _parent.ZoomChanged -= OnParentZoomChanged; };
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _parent = VisualTreeHelpers.FindVisualParent<FaceHighlightItemsControl>(this);
            // A panel that is not inside a FaceHighlightItemsControl fails as soon as it loads.
            if (null == _parent)
                throw new ArgumentNullException("_parent");
            _parent.ZoomChanged += OnParentZoomChanged;
            InvalidateArrange();
        }

        private void OnParentZoomChanged(object sender, ZoomEventArgs e) => InvalidateArrange();


        private Rect GetChildRefPos(FrameworkElement child)
        {
            if (child == null)
                throw new ArgumentNullException("element");
            var data = child.DataContext as IFaceHighlightItemData;
            if (data != null)
                return data.GetDataRect();
            return Rect.Empty;
        }

        /// <summary>
        /// Each coordinate is scaled by the zoom: data (10, 20, 30, 40) at zoom 2 becomes (20, 40,
        /// 60, 80). Empty data or a NaN or infinite zoom collapses the child to a zero rectangle at
        /// the origin.
        /// </summary>
        private Rect CalcChildPos(Rect refChildPos)
        {
            if (refChildPos.IsEmpty || double.IsNaN(ImageZoom) || double.IsInfinity(ImageZoom))
                return new Rect();
            var left = refChildPos.X * ImageZoom;
            var top = refChildPos.Y * ImageZoom;
            var width = refChildPos.Width * ImageZoom;
            var height = refChildPos.Height * ImageZoom;
            return new Rect(left, top, width, height);
        }

        /// <summary>
        /// Children are measured without limits so each reports its own size, and the panel returns
        /// zero because it only overlays the image.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            var availableSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (UIElement child in InternalChildren)
                child?.Measure(availableSize);
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Before load there is no zoom to scale by, so children keep their previous
            // arrangement.
            if (null == _parent)
                return finalSize;
            foreach (FrameworkElement child in InternalChildren)
            {
                var refChildPos = GetChildRefPos(child);
                var childPos = CalcChildPos(refChildPos);
                child.Arrange(childPos);
            }
            return finalSize;
        }
    }
}
