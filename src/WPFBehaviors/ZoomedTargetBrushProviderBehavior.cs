/*
 * Supplies a VisualBrush showing an enlarged piece of the associated element around the mouse
 * pointer. While IsActive is true and the behavior is attached, each mouse move sets the brush's
 * Viewbox to a rectangle ZoomRectWidth/ZoomFactor by ZoomRectHeight/ZoomFactor, centred on the
 * pointer and clipped to the element's bounds. Leaving the element, turning IsActive off or
 * detaching sets the brush to null. The brush is created on the first move after it was cleared
 * and then reused until it is cleared again.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace FTM.Shared.Controls.WPFBehaviors
{
    public class ZoomedTargetBrushProviderBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// Needed so the behavior can be created from XAML.
        /// </summary>
        public ZoomedTargetBrushProviderBehavior() { }

        /// <summary>
        /// The Size supplies the rectangle width and height; a zero or negative value fails the
        /// property validation and throws ArgumentException.
        /// </summary>
        public ZoomedTargetBrushProviderBehavior(Size zoomRectSize, double zoomFactor = 1.0)
        {
            ZoomRectWidth = zoomRectSize.Width;
            ZoomRectHeight = zoomRectSize.Height;
            ZoomFactor = zoomFactor;
        }

        #region IsActive DependencyProperty

        public static readonly DependencyProperty IsActiveProperty =
        DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(ZoomedTargetBrushProviderBehavior),
        new PropertyMetadata(true, IsActivePropertyChanged));

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private static void IsActivePropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var thisBehavior = (ZoomedTargetBrushProviderBehavior)d;

            // Before attachment there is no element to subscribe to; OnAttached applies the
            // IsActive value at that point.
            if (thisBehavior.AssociatedObject == null)
                return;

            if ((bool)e.NewValue)
                thisBehavior.ActivateFunctionality();
            else
                thisBehavior.DeactivateFunctionality();
        }

        #endregion

        #region ZoomRectWidth DependencyProperty

        /// <summary>
        /// Default 1.0; the validate callback rejects zero and negative values.
        /// </summary>
        public static readonly DependencyProperty ZoomRectWidthProperty =
            DependencyProperty.Register(nameof(ZoomRectWidth), typeof(double), typeof(ZoomedTargetBrushProviderBehavior),
            new PropertyMetadata(1.0), IsPositiveDoubleValue);

        public double ZoomRectWidth
        {
            get { return (double)GetValue(ZoomRectWidthProperty); }
            set { SetValue(ZoomRectWidthProperty, value); }
        }

        #endregion

        #region ZoomRectHeight DependencyProperty

        public static readonly DependencyProperty ZoomRectHeightProperty =
            DependencyProperty.Register(nameof(ZoomRectHeight), typeof(double), typeof(ZoomedTargetBrushProviderBehavior),
            new PropertyMetadata(1.0), IsPositiveDoubleValue);

        public double ZoomRectHeight
        {
            get { return (double)GetValue(ZoomRectHeightProperty); }
            set { SetValue(ZoomRectHeightProperty, value); }
        }

        #endregion

        #region ZoomFactor DependencyProperty

        public static readonly DependencyProperty ZoomFactorProperty =
            DependencyProperty.Register(nameof(ZoomFactor), typeof(double), typeof(ZoomedTargetBrushProviderBehavior),
            new PropertyMetadata(1.0), IsPositiveDoubleValue);

        public double ZoomFactor
        {
            get { return (double)GetValue(ZoomFactorProperty); }
            set { SetValue(ZoomFactorProperty, value); }
        }

        #endregion

        #region ZoomedTargetBrush DependencyProperty

        /// <summary>
        /// The key is private, so only this class can replace the brush, while consumers can bind
        /// to it read-only.
        /// </summary>
        private static readonly DependencyPropertyKey ZoomedTargetBrushPropertyKey =
            DependencyProperty.RegisterReadOnly("ZoomedTargetBrush", typeof(VisualBrush), typeof(ZoomedTargetBrushProviderBehavior),
            new PropertyMetadata());

        public static readonly DependencyProperty ZoomedTargetBrushProperty =
            ZoomedTargetBrushPropertyKey.DependencyProperty;

        public VisualBrush ZoomedTargetBrush
        {
            get { return (VisualBrush)GetValue(ZoomedTargetBrushProperty); }
            private set { SetValue(ZoomedTargetBrushPropertyKey, value); }
        }

        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();

            if (IsActive)
                ActivateFunctionality();
        }

        protected override void OnDetaching()
        {
            DeactivateFunctionality();
            base.OnDetaching();
        }

        private void ActivateFunctionality()
        {
            AssociatedObject.MouseMove += AssociatedObject_MouseMove;
            AssociatedObject.MouseLeave += AssociatedObject_MouseLeave;
        }

        private void DeactivateFunctionality()
        {
            AssociatedObject.MouseLeave -= AssociatedObject_MouseLeave;
            AssociatedObject.MouseMove -= AssociatedObject_MouseMove;

            // Cleared so anything bound to the brush stops showing a stale view of the element.
            ZoomedTargetBrush = null;
        }

        private void AssociatedObject_MouseLeave(object sender, MouseEventArgs e)
        {
            ZoomedTargetBrush = null;
        }

        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            // Position relative to the element, the space in which the brush's absolute Viewbox
            // is read.
            UpdateZoomedTargetBrush(e.GetPosition(AssociatedObject));
        }

        private void UpdateZoomedTargetBrush(Point elementPoint)
        {
            // Stretch.Uniform keeps the aspect ratio of the clipped rectangle, and absolute
            // Viewbox units read it in the element's own device-independent units rather than as
            // fractions.
            if (ZoomedTargetBrush == null)
            {
                ZoomedTargetBrush = new VisualBrush(AssociatedObject)
                {
                    Stretch = Stretch.Uniform,
                    ViewboxUnits = BrushMappingMode.Absolute
                };
            }
            else if (ZoomedTargetBrush.IsFrozen)
            {
                // A frozen brush cannot be modified, so the update is skipped for as long as it
                // stays frozen.
                return;
            }

            // Dividing by the factor narrows the sampled area: width 100 with factor 2 samples 50
            // units, which a target 100 units wide then draws twice as large.
            var zoomRectWidthCorrectedByZoomFactor = ZoomRectWidth / ZoomFactor;
            var zoomRectHeightCorrectedByZoomFactor = ZoomRectHeight / ZoomFactor;

            // With the pointer at (10, 40) and a 50 by 50 rectangle this gives x -15, y 15, width
            // 50, height 50.
            var zoomRectFloatedJustInThePointerCenter = new Rect(
                elementPoint.X - zoomRectWidthCorrectedByZoomFactor / 2,
                elementPoint.Y - zoomRectHeightCorrectedByZoomFactor / 2,
                zoomRectWidthCorrectedByZoomFactor,
                zoomRectHeightCorrectedByZoomFactor);

            // The element bounds in its own coordinates, from its top-left to its bottom-right
            // corner.
            var elementRect = new Rect(new Point(), AssociatedObject.RenderSize);

            // Clipping keeps the Viewbox inside the element: the example above, on a large
            // element, becomes x 0, y 15, width 35, height 50, so the view shrinks near an edge
            // instead of sampling empty space.
            ZoomedTargetBrush.Viewbox = Rect.Intersect(elementRect, zoomRectFloatedJustInThePointerCenter);
        }

        /// <summary>
        /// Shared by the three size properties; NaN fails the comparison and is rejected too.
        /// </summary>
        private static bool IsPositiveDoubleValue(object value) => (double)value > 0.0;
    }
}
