/*
 * Turns a press-and-move on the attached element into a synchronous WPF drag-and-drop. A mouse
 * press records its screen point, captures the mouse and hooks preview move and up. Once a
 * left-button move passes the system drag distance, capture is dropped and StartDrag does three
 * things: it asks the subclass for a DragInfo, runs DoDragDrop and calls the drop hook matching
 * the result. While the drag runs, the dragged element's feedback and continue-drag events go to
 * overridable hooks and to the visualizer taken at the start. Drag state is set only for that call
 * and cleared in a finally block before ReleaseDragInfo hands the data back.
 */
using System;
using System.Windows;
using System.Windows.Input;
using FTM.Shared.Controls.WPFUtils;
using System.Windows.Interactivity;

namespace FTM.Shared.Controls.WPFTools.DragDrop
{
    public abstract class DragBehaviorBase : Behavior<UIElement>
    {
        /// <summary>
        /// Defaults to All. Nothing in this class reads it; DoDragDrop gets its effects from the
        /// DragInfo, so a subclass must copy this value there for it to matter.
        /// </summary>
        public static readonly DependencyProperty AllowedEffectsProperty =
            DependencyProperty.Register("AllowedEffects", typeof(DragDropEffects), typeof(DragBehaviorBase),
                new PropertyMetadata(DragDropEffects.All));

        /// <summary>
        /// Read once per drag; the visualizer taken at the start is the one released at the end,
        /// even if this property changes meanwhile.
        /// </summary>
        public static readonly DependencyProperty DragVisualizerProperty =
            DependencyProperty.Register("DragVisualizer", typeof(IDragVisualizer), typeof(DragBehaviorBase));

        private static readonly Point _invalidPoint = new Point(double.NaN, double.NaN);

        private bool _isDragging;

        /// <summary>
        /// Screen point of the latest press; the drag threshold is measured from it, and it becomes
        /// the start point given to the visualizer.
        /// </summary>
        private Point _mousePressedScreenPoint = _invalidPoint;
        private Point _startDragScreenPoint = _invalidPoint;

        public DragDropEffects AllowedEffects
        {
            get => (DragDropEffects)GetValue(AllowedEffectsProperty);
            set => SetValue(AllowedEffectsProperty, value);
        }

        public IDragVisualizer DragVisualizer
        {
            get => (IDragVisualizer)GetValue(DragVisualizerProperty);
            set => SetValue(DragVisualizerProperty, value);
        }

        public bool IsDragging => _isDragging;

        public Point StartDragScreenPoint => _startDragScreenPoint;

        private IDragVisualizer _currentDragVisualizer;

        private IDragVisualizer CurrentDragVisualizer => _currentDragVisualizer;

        private void TurnIsDraggingOn(Point startDragPositionScreen, DragInfo dragInfo, IDragVisualizer dragVisualizer)
        {
            _startDragScreenPoint = startDragPositionScreen;
            _currentDragVisualizer = dragVisualizer;
            _isDragging = true;
        }

        private void TurnIsDraggingOff()
        {
            _isDragging = false;
            _currentDragVisualizer = null;
            _startDragScreenPoint = _invalidPoint;
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.MouseDown += AssociatedObject_MouseDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseDown -= AssociatedObject_MouseDown;

            base.OnDetaching();
        }

        private void SubscribeCapturedElement()
        {
            AssociatedObject.PreviewMouseMove += AssociatedObject_PreviewMouseMove;
            AssociatedObject.PreviewMouseUp += AssociatedObject_PreviewMouseUp;
        }

        private void UnsubscribeCapturedElement()
        {
            AssociatedObject.PreviewMouseUp -= AssociatedObject_PreviewMouseUp;
            AssociatedObject.PreviewMouseMove -= AssociatedObject_PreviewMouseMove;
        }

        /// <summary>
        /// Reacts to any button; only the move handler checks for the left button, so a
        /// right-button press captures the mouse but starts no drag. Marking the event handled
        /// stops it from bubbling further.
        /// </summary>
        private void AssociatedObject_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _mousePressedScreenPoint =
                AssociatedObject.PointToScreen(e.GetPosition(AssociatedObject));
            SubscribeCapturedElement();
            AssociatedObject.CaptureMouse();
            e.Handled = true;
        }

        private void AssociatedObject_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            AssociatedObject.ReleaseMouseCapture();
            UnsubscribeCapturedElement();
        }

        private void AssociatedObject_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Moves without the left button, or during a drag already running, are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
                if (!IsDragging)
                {
                    var currentMousePointScreenLocation =
                        AssociatedObject.PointToScreen(Mouse.GetPosition(AssociatedObject));

                    // Check dragging
                    if (Math.Abs(currentMousePointScreenLocation.X - _mousePressedScreenPoint.X) >
                        SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(currentMousePointScreenLocation.Y - _mousePressedScreenPoint.Y) >
                        SystemParameters.MinimumVerticalDragDistance)
                    {
                        // dragging start
                        AssociatedObject.ReleaseMouseCapture();
                        // Capture and the preview handlers are dropped before DoDragDrop, which
                        // blocks until drop or cancel; the next press hooks them again.
                        UnsubscribeCapturedElement();

                        StartDrag((UIElement)e.Source, currentMousePointScreenLocation);
                    }
                }
        }

        private void StartDrag(UIElement dragElement, Point screenPoint)
        {
            // Get drag information
            var dragInfo = GetDragInfo(dragElement, screenPoint);
            // A null DragInfo refuses the drag quietly: no state changes and ReleaseDragInfo is
            // not called.
            if (dragInfo == null) return;

            // The outer finally reaches ReleaseDragInfo for every non-null DragInfo, even when
            // Verify throws before any drag state is set.
            try
            {
                Verify(dragInfo);
                // Start drag
                TurnIsDraggingOn(_mousePressedScreenPoint, dragInfo, DragVisualizer);
                try
                {
                    CurrentDragVisualizer?.Prepare(dragElement, dragInfo, StartDragScreenPoint);

                    // dragInfo.ActualDragElement is subscribed from GiveFeedback event for setting cursor
                    // ref: http://msdn.microsoft.com/en-us/library/ms748948.aspx
                    dragInfo.ActualDragElement.GiveFeedback += ActualDragElement_GiveFeedback;
                    dragInfo.ActualDragElement.QueryContinueDrag += ActualDragElement_QueryContinueDrag;

                    var result =
                        System.Windows.DragDrop.DoDragDrop(dragInfo.ActualDragElement, dragInfo.DataObject, dragInfo.AllowedEffects);
                    // Only an exact Copy, Link or Move result calls a hook; None and any other
                    // value, such as combined flags, do nothing.
                    switch (result)
                    {
                        case DragDropEffects.Copy:
                            OnDropCopy(dragInfo);
                            break;
                        case DragDropEffects.Link:
                            OnDropLink(dragInfo);
                            break;
                        case DragDropEffects.Move:
                            OnDropMove(dragInfo);
                            break;
                        case DragDropEffects.None: break;
                    }
                }
                finally
                {
                    // Runs even when a drop hook throws and undoes setup in reverse order, so no
                    // handler stays on the dragged element and the flag is off before the subclass
                    // releases its data.
                    dragInfo.ActualDragElement.QueryContinueDrag -= ActualDragElement_QueryContinueDrag;
                    dragInfo.ActualDragElement.GiveFeedback -= ActualDragElement_GiveFeedback;

                    CurrentDragVisualizer?.Release();

                    TurnIsDraggingOff();
                }
            }
            finally
            {
                ReleaseDragInfo(dragInfo);
            }
        }

        private static void Verify(DragInfo dragInfo)
        {
            if (dragInfo.ActualDragElement == null) throw new Exception("ActualDragElement is null!");

            if (dragInfo.DataObject == null) throw new Exception("DataObject is null!");
        }

        private void ActualDragElement_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            DoQueryContinueDrag((UIElement)sender, e);

            CurrentDragVisualizer?.UpdateLocation();
        }

        protected virtual void DoQueryContinueDrag(UIElement actualDragElement, QueryContinueDragEventArgs e)
        {
        }

        private void ActualDragElement_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            DoGiveFeedback((UIElement)sender, e);

            // Default cursors are used unless the visualizer reports that it set one; with no
            // visualizer the null result is not true, so defaults apply. Handled is always set.
            e.UseDefaultCursors = CurrentDragVisualizer?.SetCursor(e.Effects) != true;
            e.Handled = true;
        }

        protected virtual void DoGiveFeedback(UIElement actualDragElement, GiveFeedbackEventArgs e)
        {
        }

        /// <summary>
        /// Return null to refuse a drag; a non-null result needs ActualDragElement and DataObject
        /// set, or Verify throws.
        /// </summary>
        protected abstract DragInfo GetDragInfo(UIElement dragElement, Point mouseScreenPos);

        protected abstract void ReleaseDragInfo(DragInfo dragInfo);

        protected virtual void OnDropCopy(DragInfo dragInfo)
        {
        }

        protected abstract void OnDropLink(DragInfo dragInfo);
        protected abstract void OnDropMove(DragInfo dragInfo);
    }
}
