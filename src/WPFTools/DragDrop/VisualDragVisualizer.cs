/*
 * Shows a snapshot of the dragged element in a separate transparent window that follows the cursor
 * during a drag. Prepare renders the element and opens the window, UpdateLocation moves it on each
 * continue-drag query, and Release closes it. The press offset inside the element is kept so the
 * same spot stays under the pointer.
 */
using System.Windows;
using System.Windows.Media;
using FTM.Shared.Controls.WPFUtils;
using TransparentWindow = FTM.Shared.Controls.WPFControls.TransparentWindow;

namespace FTM.Shared.Controls.WPFTools.DragDrop
{
    public class VisualDragVisualizer : DependencyObject, IDragVisualizer
    {
        public static readonly DependencyProperty VisualElementNameProperty =
            DependencyProperty.Register("VisualElementName", typeof(string), typeof(VisualDragVisualizer));

        private Point _visualElementDragPoint;
        private TransparentWindow _dragWnd;

        public string VisualElementName
        {
            get => (string)GetValue(VisualElementNameProperty);
            set => SetValue(VisualElementNameProperty, value);
        }

        public void Prepare(UIElement dragElement, DragInfo dragInfo, Point startDragScreenPoint)
        {
            // With a name set, the nearest ancestor FrameworkElement of that name is used, never
            // dragElement itself. If none is found, no window opens and later calls do nothing.
            var dragVisualElement = VisualElementName != null
                ? VisualTreeHelpers.FindVisualParent<FrameworkElement>(dragElement, VisualElementName)
                : dragInfo.ActualDragElement;
            if (dragVisualElement == null)
                return;

            // Example: a press at screen (500,300) that lies at (20,10) inside the element puts
            // the window at (480,290).
            _visualElementDragPoint = dragVisualElement.PointFromScreen(startDragScreenPoint);

            var dragVisualImage = ImageUtils.RenderToImage(dragVisualElement);
            _dragWnd = new TransparentWindow
            {
                Width = dragVisualImage.Width,
                Height = dragVisualImage.Height,
                Left = startDragScreenPoint.X - _visualElementDragPoint.X,
                Top = startDragScreenPoint.Y - _visualElementDragPoint.Y,

                Background = new ImageBrush(dragVisualImage)
                {
                    Stretch = Stretch.None,
                    AlignmentX = AlignmentX.Center,
                    AlignmentY = AlignmentY.Center
                }
            };
            _dragWnd.Show();
        }

        public void Release()
        {
            _dragWnd?.Close();
            _dragWnd = null;
        }

        public bool SetCursor(DragDropEffects effects)
        {
            return false;
        }

        public void UpdateLocation()
        {
            // GetCursorPos reports device pixels, which are turned into DIPs with the current DPI;
            // at 120 DPI a cursor x of 600 becomes 480.
            if (_dragWnd != null && Win32API.GetCursorPos(out var cursorPos))
            {
                var dpi = TransformUtils.GetDPI();
                var mouseInDips = TransformUtils.PixelsToDips(cursorPos.X, cursorPos.Y, dpi.dpiX, dpi.dpiY);
                UpdateAdornerLocation(new Point(mouseInDips.x, mouseInDips.y));
            }
        }

        /// <summary>
        /// Called only after the window check in UpdateLocation, so an override can assume a window
        /// exists.
        /// </summary>
        protected virtual void UpdateAdornerLocation(Point screenPoint)
        {
            _dragWnd.Left = screenPoint.X - _visualElementDragPoint.X;
            _dragWnd.Top = screenPoint.Y - _visualElementDragPoint.Y;
        }
    }
}
