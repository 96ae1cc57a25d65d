/*
 * Routed event arguments that carry the original DragEventArgs and the source and target item
 * indexes of a drop within one list, together with the handler delegate for that event.
 */
using System.Windows;

namespace FTM.Shared.Controls.WPFTools.DragDrop
{
    public delegate void DropToSameListEventHandler(object sender, DropToSameListEventArgs e);

    public class DropToSameListEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Passes a null source, so RoutedEventArgs fills it in when the event is raised.
        /// </summary>
        public DropToSameListEventArgs(DragEventArgs dragEvent, int fromIndex, int toIndex, RoutedEvent routedEvent)
            : this(dragEvent, fromIndex, toIndex, routedEvent, null)
        {
            // Empty
        }
        public DropToSameListEventArgs(DragEventArgs dragEvent, int fromIndex, int toIndex, RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
            DragEvent = dragEvent;
            FromIndex = fromIndex;
            ToIndex = toIndex;
        }

        public DragEventArgs DragEvent { get; }
        public int FromIndex { get; }
        public int ToIndex { get; }
    }
}
