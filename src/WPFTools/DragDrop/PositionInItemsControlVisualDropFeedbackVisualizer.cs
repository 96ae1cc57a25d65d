/*
 * A drop visualizer that draws a red, 2-pixel-thick line in the adorner layer of an ItemsControl
 * to mark where a dragged item will land. Prepare puts the line at the top of the item container
 * under the pointer. If the pointer is over no item, Prepare uses the bottom of the last
 * container. UpdateLocation does nothing, so the line stays where DragEnter put it, and Release
 * removes the adorner.
 */
using FTM.Shared.Controls.WPFControls;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FTM.Shared.Controls.WPFTools.DragDrop
{
    public class PositionInItemsControlVisualDropFeedbackVisualizer : IDropVisualizer
    {
        /// <summary>
        /// Prepare sets both fields and Release uses them, so one instance tracks one drop at a
        /// time.
        /// </summary>
        private AdornerLayer _adornerLayer;

        private FrameworkElementAdorner _dropAdorner;
        public void Prepare(IDropVisualizerContext context)
        {
            ItemsControl itemsControl = (ItemsControl)context.DropElement;

            _adornerLayer = AdornerLayer.GetAdornerLayer(itemsControl);
            // Without an adorner layer above the control, no feedback is drawn.
            if (_adornerLayer == null)
                return;

            bool useBottomOfListViewItem = false;
            UIElement listBoxItem = (UIElement)itemsControl.ContainerFromElement((UIElement)context.OriginalDropElement);
            if (listBoxItem == null && itemsControl.HasItems)
            {
                // استثنایی های خالی ماندن جای درگ کردن مکان درگ
                listBoxItem = (UIElement)itemsControl.ItemContainerGenerator.ContainerFromIndex(itemsControl.Items.Count - 1);

                useBottomOfListViewItem = true;
            }
            if (listBoxItem == null)
                return;

            Line dropLine = new Line();
            dropLine.HorizontalAlignment = HorizontalAlignment.Left;
            dropLine.VerticalAlignment = VerticalAlignment.Top;
            dropLine.StrokeThickness = 2;
            dropLine.Stroke = Brushes.Red;

            dropLine.X1 = 0;
            dropLine.X2 = listBoxItem.RenderSize.Width;
            // Y of 0 is the container's top edge, and its RenderSize height marks the bottom edge
            // of the last item.
            dropLine.Y1 = dropLine.Y2 = useBottomOfListViewItem ? listBoxItem.RenderSize.Height : 0;

            // The container-to-control transform moves the line, drawn in container coordinates,
            // to the container's position inside the ItemsControl.
            dropLine.RenderTransform = (Transform)listBoxItem.TransformToAncestor(itemsControl);

            _dropAdorner = new FrameworkElementAdorner(dropLine, itemsControl) { IsHitTestVisible = false };
            _adornerLayer.Add(_dropAdorner);
        }

        public void UpdateLocation(IDropVisualizerContext context)
        {
            // در حال حاضر هیچ کاری انجام نمی شود
        }

        public void Release(IDropVisualizerContext context)
        {
            if (_adornerLayer != null && _dropAdorner != null)
                _adornerLayer.Remove(_dropAdorner);
            // Clearing the adorner makes a repeated Release do nothing.
            _dropAdorner = null;
        }
    }
}
