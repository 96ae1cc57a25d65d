/*
 * Hosts one FrameworkElement as the adorner's only visual and logical child. The child is measured
 * with no size limit and placed at its own desired size, OffsetX/OffsetY from the adorned
 * element's top-left. Changing an offset only re-arranges and does not re-measure. When the
 * adorner leaves its layer it releases the child and from then on reports no children.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace FTM.Shared.Controls.WPFControls
{
    /// <summary>
    /// Shows an element over the adorned one, at OffsetX/OffsetY from its top-left corner.
    /// </summary>
    public class FrameworkElementAdorner : Adorner
    {
        /// <summary>
        /// Set to null when the adorner leaves its layer; the child count, measure and arrange all
        /// treat null as having no child.
        /// </summary>
        private FrameworkElement _child;
        private double _offsetX;
        private double _offsetY;

        public FrameworkElementAdorner(FrameworkElement child, FrameworkElement adornedElement)
            : base(adornedElement)
        {
            _child = child;
            AddLogicalChild(child);
            AddVisualChild(child);
        }

        public double OffsetX
        {
            get { return _offsetX; }
            // Invalidating the arrange is enough here: an offset moves the child but does not
            // change its size.
            set { _offsetX = value; InvalidateArrange(); }
        }

        public double OffsetY
        {
            get { return _offsetY; }
            set { _offsetY = value; InvalidateArrange(); }
        }

        protected override int VisualChildrenCount => _child == null ? 0 : 1;

        /// <summary>
        /// The index is not checked, so the one child comes back for any index.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return _child;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // An infinite constraint lets the child take its natural size whatever the adorned
            // element's size. The adorner then wants exactly that size, or 0x0 with no child.
            _child?.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return _child?.DesiredSize ?? new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The child keeps its desired size, so it can reach past finalSize; the adorner still
            // reports finalSize as its own.
            _child?.Arrange(new Rect(new Point(OffsetX, OffsetY), _child.DesiredSize));
            return finalSize;
        }

        /// <summary>
        /// Lets the element go once the adorner leaves its layer, so it can be shown elsewhere.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            // Once this runs, _child is null, so adding the adorner to a layer again shows
            // nothing.
            if (VisualParent == null && _child != null)
            {
                RemoveVisualChild(_child);
                RemoveLogicalChild(_child);
                _child = null;
            }
        }
    }
}
