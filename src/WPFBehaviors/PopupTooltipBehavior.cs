/*
 * Shows PopupContent in a Popup placed against the attached element while the pointer is over the
 * element or over the popup. The popup opens when the pointer enters the element. Leaving the
 * element closes it, unless the pointer moved into the popup; then the popup's own MouseLeave
 * closes it once the pointer is over neither. The popup is built once, at attach time, from
 * PopupContent, Placement and the two offsets, so those values are read at that moment.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Markup;

namespace FTM.Shared.Controls.WPFBehaviors
{
    /// <summary>
    /// Content written inside the behavior in XAML becomes PopupContent.
    /// </summary>
    [ContentProperty("PopupContent")]
    public class PopupTooltipBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty PopupContentProperty =
            DependencyProperty.Register(nameof(PopupContent), typeof(UIElement), typeof(PopupTooltipBehavior),
            new PropertyMetadata(null));

        /// <summary>
        /// Defaults to Bottom, which places the popup below the element.
        /// </summary>
        public static readonly DependencyProperty PlacementProperty =
            DependencyProperty.Register(nameof(Placement), typeof(PlacementMode), typeof(PopupTooltipBehavior),
            new PropertyMetadata(PlacementMode.Bottom));

        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.Register(nameof(HorizontalOffset), typeof(double), typeof(PopupTooltipBehavior),
            new PropertyMetadata(0d));

        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.Register(nameof(VerticalOffset), typeof(double), typeof(PopupTooltipBehavior),
            new PropertyMetadata(0d));

        /// <summary>
        /// Created in OnAttached; ClosePopup and every handler use it.
        /// </summary>
        private Popup _popup;

        #region  Properties

        public UIElement PopupContent
        {
            get => (UIElement)GetValue(PopupContentProperty);

            set => SetValue(PopupContentProperty, value);
        }

        public PlacementMode Placement
        {
            get => (PlacementMode)GetValue(PlacementProperty);

            set => SetValue(PlacementProperty, value);
        }

        public double HorizontalOffset
        {
            get => (double)GetValue(HorizontalOffsetProperty);

            set => SetValue(HorizontalOffsetProperty, value);
        }

        public double VerticalOffset
        {
            get => (double)GetValue(VerticalOffsetProperty);

            set => SetValue(VerticalOffsetProperty, value);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Does nothing before attaching, when no popup exists yet.
        /// </summary>
        public void ClosePopup()
        {
            if (_popup != null)
                _popup.IsOpen = false;
        }

        #endregion

        #region Protected methods

        protected override void OnDetaching()
        {
            AssociatedObject.MouseEnter -= OnAssociatedObjectMouseEnter;
            AssociatedObject.MouseLeave -= OnAssociatedObjectMouseLeave;
            AssociatedObject.PreviewMouseDown -= OnAssociatedObjectPreviewMouseDown;
            _popup.MouseLeave -= OnPopupMouseLeave;
        }

        protected override void OnAttached()
        {
            _popup = new Popup
            {
                Child = PopupContent,
                PlacementTarget = AssociatedObject,
                Placement = Placement,
                HorizontalOffset = HorizontalOffset,
                VerticalOffset = VerticalOffset
            };

            AssociatedObject.MouseEnter += OnAssociatedObjectMouseEnter;
            AssociatedObject.MouseLeave += OnAssociatedObjectMouseLeave;
            AssociatedObject.PreviewMouseDown += OnAssociatedObjectPreviewMouseDown;

            base.OnAttached();
        }

        #endregion

        #region private methods

        private void OnAssociatedObjectMouseEnter(object sender, MouseEventArgs e)
        {
            _popup.IsOpen = true;
        }

        /// <summary>
        /// Releases any mouse capture the element holds as soon as a button goes down over it.
        /// </summary>
        void OnAssociatedObjectPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (AssociatedObject.IsMouseCaptured) AssociatedObject.ReleaseMouseCapture();
        }

        private void OnAssociatedObjectMouseLeave(object sender, MouseEventArgs e)
        {
            // The pointer went from the element into the popup, so the popup stays open and its
            // own MouseLeave takes over closing it. Removing the handler before adding it keeps a
            // single subscription however often this branch runs.
            if (_popup.IsMouseOver)
            {
                // need to detach for case when popup is not mouse over (for example when click on AssociatedObject)
                _popup.MouseLeave -= OnPopupMouseLeave;
                _popup.MouseLeave += OnPopupMouseLeave;
                return;
            }

            _popup.IsOpen = false;
        }

        private void OnPopupMouseLeave(object sender, MouseEventArgs e)
        {
            // The pointer came back onto the element, so the popup stays open until the element's
            // own MouseLeave.
            if (AssociatedObject.IsMouseOver)
                return;

            _popup.IsOpen = false;
        }

        #endregion
    }
}
