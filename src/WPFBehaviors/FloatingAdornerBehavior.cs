/*
 * Shows a FrameworkElement as a floating adorner over the element the behavior is attached to, and
 * moves it with the mouse while the pointer is over that element. Installing needs a loaded
 * element. It happens on attach when the element is already loaded, or else on each Loaded event,
 * and it removes the previous adorner first; changing Control reinstalls it the same way. While
 * IsActive is true, the MouseMove and MouseLeave handlers show, hide and move the adorner, and
 * they override the mouse cursor with Cursor while it is visible. The read-only attached Target
 * property on Control points back to the adorned element while the adorner is installed.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Markup;
using FTM.Shared.Controls.WPFControls;


namespace FTM.Shared.Controls.WPFBehaviors
{
    /// <summary>
    /// ContentProperty makes an element written as the XAML content of the behavior the value of
    /// Control.
    /// </summary>
    [ContentProperty(nameof(Control))]
    public class FloatingAdornerBehavior : Behavior<FrameworkElement>
    {
        #region Private constant

        /// <summary>
        /// Hidden, unlike Collapsed, keeps the adorner measured and arranged while it is not shown;
        /// every hiding path in this class uses this one value.
        /// </summary>
        const Visibility _invisibleAdornerVisibility = Visibility.Hidden;
        #endregion //Private constant

        #region IsActive DependencyProperty

        /// <summary>
        /// Defaults to true, so a newly attached behavior listens to the mouse right away.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            nameof(IsActive), typeof(bool), typeof(FloatingAdornerBehavior), 
            new PropertyMetadata(true, IsActivePropertyChanged));

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>
        /// Before attaching there are no events to change, and OnAttached subscribes later if the
        /// value is still true. Switching off also hides the adorner and gives the cursor back
        /// through UnsubscribeFromActionEvents.
        /// </summary>
        static void IsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (FloatingAdornerBehavior)d;
            if (behavior.AssociatedObject == null)
                return;

            if ((bool)e.NewValue)
                behavior.SubscribeToActionEvents();
            else
                behavior.UnsubscribeFromActionEvents();
        }
        #endregion //IsActive DependencyProperty

        #region Target DependencyProperty (attached, readonly)

        /// <summary>
        /// Registered through a key that stays private, so only this class can write Target, while
        /// anyone can read it with GetTarget.
        /// </summary>
        static readonly DependencyPropertyKey TargetPropertyKey = DependencyProperty.RegisterAttachedReadOnly(
            "Target", typeof(UIElement), typeof(FloatingAdornerBehavior), new PropertyMetadata());

        public static readonly DependencyProperty TargetProperty = TargetPropertyKey.DependencyProperty;

        /// <summary>
        /// Returns the element a control is currently floating over, or null when that control is
        /// not in an installed adorner.
        /// </summary>
        public static UIElement GetTarget(DependencyObject obj)
        {
            return (UIElement)obj.GetValue(TargetProperty);
        }

        /// <summary>
        /// Only InstallAdorner, UninstallAdorner and ControlPropertyChanged write this property.
        /// </summary>
        static void SetTarget(DependencyObject obj, UIElement value)
        {
            // With no Control there is nothing to point back from.
            obj?.SetValue(TargetPropertyKey, value);
        }

        #endregion //Target DependencyProperty (attached, readonly)

        #region Adorner Control DependencyProperty

        public static readonly DependencyProperty ControlProperty = DependencyProperty.Register(
            nameof(Control), typeof(FrameworkElement), typeof(FloatingAdornerBehavior),
            new PropertyMetadata(null, ControlPropertyChanged));

        public FrameworkElement Control
        {
            get { return (FrameworkElement)GetValue(ControlProperty); }
            set { SetValue(ControlProperty, value); }
        }

        static void ControlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (FloatingAdornerBehavior)d;
            // The old control no longer shows in the adorner, so it no longer points at the element.
            if (e.OldValue is DependencyObject oldControl)
                SetTarget(oldControl, null);

            // When the element is not loaded yet, the Loaded handler installs the new control
            // later, so nothing more is done here.
            if (behavior.AssociatedObject?.IsLoaded ?? false)
            {
                behavior.UninstallAdorner();
                behavior.InstallAdorner();
            }
        }
        #endregion //Adorner Control DependencyProperty

        #region OffsetX DependencyProperty

        /// <summary>
        /// OffsetX and OffsetY are added to the pointer position relative to the element on every
        /// move; the default of 0 adds nothing.
        /// </summary>
        public static readonly DependencyProperty OffsetXProperty = DependencyProperty.Register(
            nameof(OffsetX), typeof(double), typeof(FloatingAdornerBehavior));

        public double OffsetX
        {
            get { return (double)GetValue(OffsetXProperty); }
            set { SetValue(OffsetXProperty, value); }
        }
        #endregion //OffsetX DependencyProperty

        #region OffsetY DependencyProperty

        public static readonly DependencyProperty OffsetYProperty = DependencyProperty.Register(
            nameof(OffsetY), typeof(double), typeof(FloatingAdornerBehavior));

        public double OffsetY
        {
            get { return (double)GetValue(OffsetYProperty); }
            set { SetValue(OffsetYProperty, value); }
        }
        #endregion //OffsetY DependencyProperty

        #region HitTestFilter - custom handler to determine hit test
        /// <summary>
        /// Lets the owner decide on every mouse move, from the event's Source and OriginalSource,
        /// whether the adorner is shown; true shows it. Without a filter, the adorner is shown
        /// whenever the pointer moves over the element.
        /// </summary>
        public interface IHitTestFilter
        {
            bool Perform(object source, object originalSource);
        }

        public static readonly DependencyProperty HitTestFilterProperty =
            DependencyProperty.Register(nameof(HitTestFilter), typeof(IHitTestFilter), typeof(FloatingAdornerBehavior));

        public IHitTestFilter HitTestFilter
        {
            get { return (IHitTestFilter)GetValue(HitTestFilterProperty); }
            set { SetValue(HitTestFilterProperty, value); }
        }
        #endregion

        #region Cursor DependencyProperty
        /// <summary>
        /// Becomes Mouse.OverrideCursor while the adorner is visible; a null Cursor leaves the
        /// normal cursor in place.
        /// </summary>
        public static readonly DependencyProperty CursorProperty =
            DependencyProperty.Register(nameof(Cursor), typeof(Cursor), typeof(FloatingAdornerBehavior));

        public Cursor Cursor
        {
            get { return (Cursor)GetValue(CursorProperty); }
            set { SetValue(CursorProperty, value); }
        }
        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();

            // Uninstalling first drops any adorner still held from an earlier attach, so the layer
            // gets only one from this behavior.
            if (AssociatedObject.IsLoaded)
            {
                UninstallAdorner();
                InstallAdorner();
            }
            else
                AssociatedObject.Loaded += AssociatedObject_Loaded;

            // Subscribing does not need a loaded element; MouseMove does nothing until an adorner
            // exists.
            if (IsActive)
                SubscribeToActionEvents();
        }

        protected override void OnDetaching()
        {
            // The adorner layer is null when the element has none, for example once it has left
            // the visual tree; then there is no layer to remove the adorner from.
            var adornerLayer = AdornerLayer.GetAdornerLayer(AssociatedObject);
            if (_adorner != null)
                adornerLayer?.Remove(_adorner);

            UnsubscribeFromActionEvents();

            AssociatedObject.Loaded -= AssociatedObject_Loaded;

            base.OnDetaching();
        }

        /// <summary>
        /// The adorner currently in the layer, or null before install and after uninstall; every
        /// mouse handler checks it for null.
        /// </summary>
        private FrameworkElementAdorner _adorner;

        /// <summary>
        /// Adding twice would run each handler twice per event. The IsActive callback fires only on
        /// a real change of value, which keeps subscribe and unsubscribe calls paired.
        /// </summary>
        private void SubscribeToActionEvents()
        {
            AssociatedObject.MouseLeave += AssociatedObject_MouseLeave;
            AssociatedObject.MouseMove += AssociatedObject_MouseMove;
        }

        private void UnsubscribeFromActionEvents()
        {
            AssociatedObject.MouseMove -= AssociatedObject_MouseMove;
            AssociatedObject.MouseLeave -= AssociatedObject_MouseLeave;

            if (_adorner != null)
                _adorner.Visibility = _invisibleAdornerVisibility;

            RestoreCursor();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires again after each unload, so the adorner of the last load goes first.
            UninstallAdorner();
            InstallAdorner();
        }

        void InstallAdorner()
        {
            // Callers reach this only from Loaded or after checking IsLoaded, so these throws fire
            // only on a call that skips that check.
            if (AssociatedObject == null)
                throw new InvalidOperationException("AssociatedObject is null!");
            if (!AssociatedObject.IsLoaded)
                throw new InvalidOperationException("AssociatedObject isn't loaded!");

            // Starts hidden, so it first appears once a MouseMove has chosen its visibility and
            // position.
            _adorner = new FrameworkElementAdorner(Control, AssociatedObject)
            {
                Visibility = _invisibleAdornerVisibility,
            };

            var adornerLayer = AdornerLayer.GetAdornerLayer(AssociatedObject);
            adornerLayer.Add(_adorner);

            // A null Control is passed on here and SetTarget ignores it.
            SetTarget(Control, AssociatedObject);
        }

        /// <summary>
        /// Clears the reference and Target even when no adorner was installed, so it can run before
        /// every install.
        /// </summary>
        void UninstallAdorner()
        {
            if (AssociatedObject == null)
                throw new InvalidOperationException("AssociatedObject is null!");
            if (!AssociatedObject.IsLoaded)
                throw new InvalidOperationException("AssociatedObject isn't loaded!");

            var adornerLayer = AdornerLayer.GetAdornerLayer(AssociatedObject);
            if (_adorner != null)
                adornerLayer.Remove(_adorner);

            _adorner = null;

            SetTarget(Control, null);
        }

        void OverrideCursor()
        {
            Mouse.OverrideCursor = Cursor;
        }

        /// <summary>
        /// Clears the override only while it still equals this behavior's Cursor, leaving an
        /// override set elsewhere in place.
        /// </summary>
        void RestoreCursor()
        {
            if (Mouse.OverrideCursor == Cursor)
                Mouse.OverrideCursor = null;
        }

        void AssociatedObject_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_adorner != null)
            {
                // Hides and restores on leave even when no move came in since the last change.
                _adorner.Visibility = _invisibleAdornerVisibility;

                RestoreCursor();
            }
        }

        void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            if (_adorner != null)
            {
                // The ?? operator binds tighter than ?:, so the filter's answer, or true when
                // there is no filter, picks Visible or Hidden.
                _adorner.Visibility = HitTestFilter?.Perform(e.Source, e.OriginalSource) ?? true ? Visibility.Visible : Visibility.Hidden;
                if (_adorner.Visibility == Visibility.Visible)
                    OverrideCursor();
                else
                    RestoreCursor();

                // The position is relative to AssociatedObject. Example: the pointer at (40, 12)
                // with OffsetX 10 and OffsetY -20 gives adorner offsets of (50, -8).
                var screen = e.GetPosition(AssociatedObject);
                _adorner.OffsetX = screen.X + OffsetX;
                _adorner.OffsetY = screen.Y + OffsetY;
            }
        }
    }
}
