/*
 * Turns a Selector into an overlay that sits on the image surface and tracks whether its
 * face-highlight items should be active. UpdateLayoutPosition places and sizes the control after
 * each viewport change. Mouse presses, wheel turns and UpdateZoomImage set a flag that lets the
 * next layout update re-enable the items. SetSelectedItem raises a selection event and then
 * disables them again. Enabled-state changes go out through ChildEnabledChanged, and
 * SolidColorAnimation lets ColorAnimation endpoints be set as brushes.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using FTM.Shared.Controls.WPFControls.ImageViewer2.EventArgs;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.Tools.ProfileCrop
{
    public class FaceHighlightItemsControl : Selector
    {
        static FaceHighlightItemsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (FaceHighlightItemsControl),
                new FrameworkPropertyMetadata(typeof (FaceHighlightItemsControl)));
        }

        /// <summary>
        /// Set by mouse down, mouse wheel or UpdateZoomImage(activateItems); read by
        /// UpdateLayoutPosition to re-enable items; cleared by SetSelectedItem only when the items
        /// were enabled.
        /// </summary>
        private bool _isMouseAction;
        /// <summary>
        /// Last rect passed to UpdateLayoutPosition; OnMouseDown compares it against the selected
        /// item's data rect.
        /// </summary>
        private Rect _selectedRect;
        private bool _privateIsChildEnabled;
        /// <summary>
        /// The setter raises ChildEnabledChanged only while BehaviorShowingItemsIsEnabled is true.
        /// OnItemsChanged and the property callback write the backing field directly, so they skip
        /// this setter's event.
        /// </summary>
        private bool PrivateIsChildEnabled
        {
            get
            {
                return _privateIsChildEnabled;
            }
            set
            {
                _privateIsChildEnabled = value;
                if (BehaviorShowingItemsIsEnabled)
                {
                    ChildEnabledChanged?.Invoke(
                        this, new FaceHighlightItemsEnabledArgs(_privateIsChildEnabled));
                }
            }
        }

        public event EventHandler<ZoomEventArgs> ZoomChanged;
        public event EventHandler<FaceHighlightItemsEnabledArgs> ChildEnabledChanged;
        public event EventHandler<FaceHighlightPositionArgs> EveryTimeItemSelectionChanged;

        public static readonly DependencyProperty BehaviorShowingItemsIsEnabledProperty =
            DependencyProperty.Register(
                "BehaviorShowingItemsIsEnabled",
                typeof (bool),
                typeof (FaceHighlightItemsControl),
                new PropertyMetadata(true, OnChildEnabledChanged));

        /// <summary>
        /// Raises ChildEnabledChanged with the new value unconditionally, then syncs the field
        /// directly rather than through the setter, so the change produces exactly one event.
        /// </summary>
        private static void OnChildEnabledChanged(DependencyObject d, 
            DependencyPropertyChangedEventArgs e)
        {
            var control = d as FaceHighlightItemsControl;
            if (control == null) return;
            var isEnabled = (bool) e.NewValue;
            control.ChildEnabledChanged?.Invoke(
                control, new FaceHighlightItemsEnabledArgs(isEnabled));
            control._privateIsChildEnabled = isEnabled;
        }

        public bool BehaviorShowingItemsIsEnabled
        {
            get { return (bool) GetValue(BehaviorShowingItemsIsEnabledProperty); }
            set { SetValue(BehaviorShowingItemsIsEnabledProperty, value); }
        }

        public static readonly DependencyProperty ShowItemsOnStartProperty =
            DependencyProperty.Register(
                "ShowItemsOnStart",
                typeof(bool),
                typeof(FaceHighlightItemsControl),
                new PropertyMetadata(true));

        public bool ShowItemsOnStart
        {
            get
            {
                return (bool)GetValue(ShowItemsOnStartProperty);
            }
            set
            {
                SetValue(ShowItemsOnStartProperty, value);
            }
        }

        public double ImageZoom { get; private set; }

        /// <summary>
        /// Items are switched on if the left button is down at call time or an earlier mouse or
        /// zoom action left the flag set. Position comes from the image's rect on the surface,
        /// while the size comes from NewImageRect.
        /// </summary>
        public void UpdateLayoutPosition(PositionEventArgs e, Rect selectedRect)
        {
            if (!PrivateIsChildEnabled)
            {
                if (MouseButtonState.Pressed == Mouse.LeftButton || _isMouseAction)
                {
                    PrivateIsChildEnabled = true;
                }
            }

            _selectedRect = selectedRect;
            var imagesRect = ProfileCropTool.GetImageOnSurface(e.NewViewPort, e.NewImageRect);
            Canvas.SetLeft(this, imagesRect.Left);
            Canvas.SetTop(this, imagesRect.Top);
            Width = e.NewImageRect.Width;
            Height = e.NewImageRect.Height;
        }

        /// <summary>
        /// True when the rect matches the selected item's data rect within 0.2 percent. With no
        /// selected item the item rect stays empty, so an empty argument also counts as a match.
        /// </summary>
        private bool IsDestinationPlace(Rect selectedRect)
        {
            var selectedItemRect = Rect.Empty;
            IFaceHighlightItemData dataSelectedItem = SelectedItem as IFaceHighlightItemData;
            if (dataSelectedItem != null)
            {
                selectedItemRect = dataSelectedItem.GetDataRect();
            }
            return IsRectEqualsWithPrecision(selectedRect, selectedItemRect, 0.2);
        }

        public void SetSelectedItem(object context)
        {
            var selectedItemRect = Rect.Empty;
            IFaceHighlightItemData dataSelectedItem = context as IFaceHighlightItemData;
            if (dataSelectedItem != null)
            {
                selectedItemRect = dataSelectedItem.GetDataRect();
            }
            // Raised before SelectedItem is assigned, so handlers still see the previous
            // selection, and it fires even when the same context is selected again.
            EveryTimeItemSelectionChanged?.Invoke(
                this, new FaceHighlightPositionArgs(selectedItemRect,context));

            SelectedItem = context;
            if (PrivateIsChildEnabled)
            {
                // Clears both flags, so later layout updates leave the items disabled until a new
                // mouse or zoom action sets _isMouseAction.
                _isMouseAction = PrivateIsChildEnabled = false;
            }
        }

        public void UpdateZoomImage(double zoom, bool activateItems=false)
        {
            // Passing false clears any pending mouse-action flag, so the next layout update will
            // not enable items.
            _isMouseAction = activateItems;
            ImageZoom = zoom;
            ZoomChanged?.Invoke(this, new ZoomEventArgs(Rect.Empty, ImageZoom));
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Resets the enabled state to the start setting on any collection change, writing the
            // field so no event is raised.
            _privateIsChildEnabled = ShowItemsOnStart;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // A click while the view is not on the selected item's rect re-enables the items;
            // either way the click marks a mouse action.
            if (!IsDestinationPlace(_selectedRect))
            {
                PrivateIsChildEnabled = true;
            }
            _isMouseAction = true;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            _isMouseAction = true;
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is FaceHighlightItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // New containers start enabled per ShowItemsOnStart; items that already are
            // FaceHighlightItem are used as-is and keep their own IsEnabled.
            return new FaceHighlightItem { IsEnabled = ShowItemsOnStart };
        }

        private bool IsRectEqualsWithPrecision(Rect rect1, Rect rect2, double percentPrecision)
        {
            if (rect1.IsEmpty && rect2.IsEmpty)
            {
                return true;
            }
            if (rect1.IsEmpty || rect2.IsEmpty)
            {
                return false;
            }
            // Tolerance is percentPrecision percent of the smaller width, applied to X, Y, width
            // and height alike. For example, widths 200 and 210 at 0.2 give 200/100*0.2 = 0.4, so
            // the width difference of 10 fails, and the comparisons are strict.
            double percent = Math.Min(rect1.Width, rect2.Width)/100*percentPrecision;
            var height = Math.Abs(rect1.Height - rect2.Height) < percent;
            var width = Math.Abs(rect1.Width - rect2.Width) < percent;
            var x = Math.Abs(rect1.X - rect2.X) < percent;
            var y = Math.Abs(rect1.Y - rect2.Y) < percent;
            return x && y && width && height;
        }
    }

    public class SolidColorAnimation : ColorAnimation
    {
        /// <summary>
        /// The getter builds a new brush on every read and returns null when To is unset; setting
        /// null clears To.
        /// </summary>
        public SolidColorBrush ToBrush
        {
            get
            {
                if (To.HasValue)
                {
                    return new SolidColorBrush(To.Value);
                }
                return null;
            }
            set
            {
                To = value?.Color;
            }
        }

        /// <summary>
        /// Mirrors ToBrush for the From endpoint.
        /// </summary>
        public SolidColorBrush FromBrush
        {
            get
            {
                if (From.HasValue)
                {
                    return new SolidColorBrush(From.Value);
                }
                return null;
            }
            set
            {
                From = value?.Color;
            }
        }
    }
}
