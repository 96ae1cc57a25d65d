/*
 * A base behavior that routes the drag-and-drop events of its attached UIElement to overridable
 * hooks and to an optional IDropVisualizer that draws feedback. DragEnter takes a snapshot of the
 * DropVisualizer property as the current visualizer and calls Prepare. DragOver calls
 * UpdateLocation, and DragLeave and Drop call Release and clear the snapshot. Each visualizer call
 * gets a new DropFeedbackContext wrapping that event's DragEventArgs, and the subclass hook runs
 * before it. The default OnDragOver scrolls a ListBox near its top or bottom edge, acting only on
 * every eleventh DragOver.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace FTM.Shared.Controls.WPFTools.DragDrop
{
    public abstract class DropBehaviorBase : Behavior<UIElement>
    {
        public static readonly DependencyProperty DropVisualizerProperty =
            DependencyProperty.Register("DropVisualizer", typeof(IDropVisualizer), typeof(DropBehaviorBase), new PropertyMetadata(null));

        /// <summary>
        /// TurnIsDraggingOn sets this field and _currentDropVisualizer together, and
        /// TurnIsDraggingOff clears them together.
        /// </summary>
        private bool _isDragging;
        private IDropVisualizer _currentDropVisualizer;
        /// <summary>
        /// Throttles auto-scrolling. DragLeave does not reset it, so the count carries over from
        /// one drag to the next.
        /// </summary>
        private int _dragOverCount;

        /// <summary>
        /// A read-only adapter that shows visualizers the element and the drag data, keys, effects
        /// and position of one DragEventArgs.
        /// </summary>
        private class DropFeedbackContext : IDropVisualizerContext
        {
            private readonly DragEventArgs _args;


            public DropFeedbackContext(UIElement dropElement, DragEventArgs args)
            {
                DropElement = dropElement ?? throw new System.ArgumentNullException("dropElement");
                _args = args ?? throw new System.ArgumentNullException("args");
            }


            public UIElement DropElement { get; }
            /// <summary>
            /// Throws InvalidCastException when the event's original source is not a UIElement.
            /// </summary>
            public UIElement OriginalDropElement { get { return (UIElement)_args.OriginalSource; } }


            public IDataObject Data { get { return _args.Data; } }
            public DragDropKeyStates KeyStates { get { return _args.KeyStates; } }
            public DragDropEffects AllowedEffects { get { return _args.AllowedEffects; } }

            public Point GetPosition(IInputElement relativeTo)
            {
                return _args.GetPosition(relativeTo);
            }
        }

        public IDropVisualizer DropVisualizer
        {
            get { return (IDropVisualizer)GetValue(DropVisualizerProperty); }
            set { SetValue(DropVisualizerProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.DragEnter += AssociatedObject_DragEnter;
            AssociatedObject.DragOver += AssociatedObject_DragOver;
            AssociatedObject.DragLeave += AssociatedObject_DragLeave;
            AssociatedObject.Drop += AssociatedObject_Drop;
        }
        /// <summary>
        /// Unsubscribes from all four events, so the element no longer calls into this behavior
        /// once it is detached.
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.Drop -= AssociatedObject_Drop;
            AssociatedObject.DragLeave -= AssociatedObject_DragLeave;
            AssociatedObject.DragOver -= AssociatedObject_DragOver;
            AssociatedObject.DragEnter -= AssociatedObject_DragEnter;

            base.OnDetaching();
        }

        private bool IsDragging
        {
            get { return _isDragging; }
        }
        private IDropVisualizer CurrentDropVisualizer
        {
            get { return _currentDropVisualizer; }
        }
        private void TurnIsDraggingOn(IDropVisualizer dropVisualizer)
        {
            _currentDropVisualizer = dropVisualizer;
            _isDragging = true;
        }
        private void TurnIsDraggingOff()
        {
            _isDragging = false;
            _currentDropVisualizer = null;
        }

        private void AssociatedObject_DragEnter(object sender, DragEventArgs e)
        {
            // The visualizer is captured at DragEnter, so a change to DropVisualizer during a drag
            // takes effect only on the next drag.
            TurnIsDraggingOn(DropVisualizer);

            OnDragEnter((UIElement)sender, e);

            CurrentDropVisualizer?.Prepare(new DropFeedbackContext((UIElement)sender, e));

            // Marking the event handled stops the bubbling DragEnter from reaching ancestor
            // elements.
            e.Handled = true;
        }

        protected virtual void OnDragEnter(UIElement dropElement, DragEventArgs e) { }

        private void AssociatedObject_DragOver(object sender, DragEventArgs e)
        {
            OnDragOver((UIElement)sender, e);

            CurrentDropVisualizer?.UpdateLocation(new DropFeedbackContext((UIElement)sender, e));

            e.Handled = true;
        }
        protected virtual void OnDragOver(UIElement dropElement, DragEventArgs e)
        {
            var listBox = dropElement as ListBox;
            if (listBox == null)
                return;
            
            this._dragOverCount++;
            if (this._dragOverCount <= 10)
                return;

            this._dragOverCount = 0;

            // Depth-first search for the first ScrollViewer inside the ListBox.
            var scrollViewer = FindVisualChild<ScrollViewer>(listBox);
            double tolerance = 10;
            double verticalPos = e.GetPosition(listBox).Y;
            double offset = 1;

            // Within 10 units of either edge the view moves by 1. With ActualHeight 300, Y 5
            // scrolls up, Y 295 scrolls down and Y 150 does nothing.
            if (verticalPos < tolerance) // Scroll up.
            {
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - offset);
            }
            else if (verticalPos > listBox.ActualHeight - tolerance) //Scroll down.
            {
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + offset);
            }
        }

        /// <summary>
        /// A depth-first pre-order search that returns the first descendant of type childItem, or
        /// null if there is none; obj itself is not tested.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        private void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            OnDragLeave((UIElement)sender, e);

            // Release runs before the state is cleared, so the visualizer captured at DragEnter
            // can remove what its Prepare added.
            CurrentDropVisualizer?.Release(new DropFeedbackContext((UIElement)sender, e));

            TurnIsDraggingOff();

            e.Handled = true;
        }
        protected virtual void OnDragLeave(UIElement dropElement, DragEventArgs e) { }

        private void AssociatedObject_Drop(object sender, DragEventArgs e)
        {
            OnDrop((UIElement)sender, e);

            CurrentDropVisualizer?.Release(new DropFeedbackContext((UIElement)sender, e));

            TurnIsDraggingOff();
        }
        /// <summary>
        /// Subclasses carry out the drop here; it runs before the visualizer is released.
        /// </summary>
        protected abstract void OnDrop(UIElement dropElement, DragEventArgs e);
    }
}
