/*
 * A content control for one highlighted face, whose visual state follows both mouse input and
 * events from the enclosing FaceHighlightItemsControl. A left press records where it started and
 * enters Pressed. A release while that point is still set asks the parent to select this item's
 * DataContext, and any mouse move clears the point first, so a drag never selects. The parent is
 * found up the visual tree once and cached; handlers are attached on Loaded and detached when the
 * visual parent changes. Every state change goes through GoToState, which also records the state
 * name.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FTM.Shared.Controls.WPFControls.ImageViewer2.EventArgs;
using FTM.Shared.Controls.WPFUtils;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.Tools.ProfileCrop
{
    public class FaceHighlightItem : ContentControl
    {
        /// <summary>
        /// These names are passed to VisualStateManager.GoToState and must match state names in the
        /// default style's template; otherwise that call finds no state and the look does not
        /// change.
        /// </summary>
        private static class State
        {
            public const string Normal = "Normal";
            public const string MouseOver = "MouseOver";
            public const string Pressed = "Pressed";
            public const string Disabled = "Disabled";
            public const string Selected = "Selected";
            public const string Unselected = "Unselected";
            public const string CommonStates = "CommonStates";
        }

        /// <summary>
        /// Makes the control take the default style keyed by its own type rather than the style
        /// inherited from ContentControl.
        /// </summary>
        static FaceHighlightItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FaceHighlightItem),
                new FrameworkPropertyMetadata(typeof(FaceHighlightItem)));
        }

        /// <summary>
        /// Holds a value only between a left press and the next mouse move or release. OnMouseUp
        /// selects only while it is set, so press, drag, release does not select.
        /// </summary>
        private Point? _mouseStartPosition;
        private FaceHighlightItemsControl _parentSelector;
        /// <summary>
        /// This is the last name passed to GoToState, which can be Selected or Unselected as well
        /// as the common states. The move and wheel handlers read it to skip needless transitions.
        /// </summary>
        private string _currentCommonState;

        /// <summary>
        /// Create new <see cref="FaceHighlightItem"/>
        /// </summary>
        public FaceHighlightItem()
        {
            // The parent is found only once the item is in the visual tree. Loaded fires again
            // after each unload, so the handlers are removed before they are added.
            Loaded += (s, a) =>
            {
                ParentSelector.SelectionChanged -= OnParentSelectionChanged;
                ParentSelector.ChildEnabledChanged -= OnEnabledChanged;
                ParentSelector.SelectionChanged += OnParentSelectionChanged;
                ParentSelector.ChildEnabledChanged += OnEnabledChanged;
            };
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // This runs after the template is applied, so the states it names now exist, and the
            // first state matches the current IsEnabled value.
            GoToState(IsEnabled ? State.Normal : State.Disabled, true);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (MouseButtonState.Pressed == e.LeftButton)
            {
                _mouseStartPosition = e.GetPosition(this);
                GoToState(State.Pressed);
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (MouseButtonState.Released == e.LeftButton)
            {
                GoToState(State.MouseOver);
                if (_mouseStartPosition.HasValue)
                {
                    e.Handled = true;
                    // Selection is requested by data, not by container. The Selected look is set
                    // only in OnParentSelectionChanged, not here.
                    ParentSelector.SetSelectedItem(DataContext);
                }
            }
        }

        /// <summary>
        /// On removal from an old parent the cached parent is still that old one, so the handlers
        /// are removed from it; the cache is then cleared, so the next load finds the new parent.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            if (oldParent == null)
                return;
            ParentSelector.SelectionChanged -= OnParentSelectionChanged;
            ParentSelector.ChildEnabledChanged -= OnEnabledChanged;
            _parentSelector = null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Moving while pressed cancels the press and goes back to Normal, so the item does not
            // stay shown as pressed during a drag.
            if (State.Pressed == _currentCommonState)
                GoToState(State.Normal);
            _mouseStartPosition = null;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (State.MouseOver != _currentCommonState)
                GoToState(State.MouseOver);
        }


        protected override void OnMouseEnter(MouseEventArgs e)
        {
            if (MouseButtonState.Released == e.LeftButton)
                GoToState(State.MouseOver);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            if (IsEnabled)
                GoToState(State.Normal);
        }


        /// <summary>
        /// Removed items are checked before added ones, so if the same data appears in both lists
        /// the item ends in Selected.
        /// </summary>
        private void OnParentSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ListContainsItem(e.RemovedItems, DataContext))
                GoToState(State.Unselected);
            if (ListContainsItem(e.AddedItems, DataContext))
                GoToState(State.Selected);
        }

        private void OnEnabledChanged(object sender, FaceHighlightItemsEnabledArgs e)
        {
            // The state changes only when the value really differs. SetCurrentValue then updates
            // IsEnabled without replacing any binding or local value source on it.
            if (e.IsEnabled != IsEnabled)
                GoToState(e.IsEnabled ? State.Normal : State.Disabled);
            SetCurrentValue(IsEnabledProperty, e.IsEnabled);
        }

        /// <summary>
        /// The first read walks up the visual tree and caches the result; OnVisualParentChanged
        /// clears the cache so the next load looks again.
        /// </summary>
        private FaceHighlightItemsControl ParentSelector
        {
            get
            {
                if (null == _parentSelector)
                    _parentSelector = VisualTreeHelpers.FindVisualParent<FaceHighlightItemsControl>(this);
                return _parentSelector;
            }
        }

        private void GoToState(string state, bool useTransition = false)
        {
            _currentCommonState = state;
            VisualStateManager.GoToState(this, _currentCommonState, useTransition);
        }

        /// <summary>
        /// Matching uses item.Equals, so data with value equality matches equal copies. The item
        /// (the DataContext) must not be null, or the call throws.
        /// </summary>
        private static bool ListContainsItem(IList list, object item)
        {
            foreach (var obj in list)
            {
                if (item.Equals(obj))
                    return true;
            }
            return false;
        }
    }
}
