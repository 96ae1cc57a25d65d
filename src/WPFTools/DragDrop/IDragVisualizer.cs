/*
 * Drag feedback sequence: Prepare with the dragged element, drag info and start screen point, then
 * UpdateLocation, then Release.
 */
using System.Windows;

namespace FTM.Shared.Controls.WPFTools.DragDrop
{
    public interface IDragVisualizer
    {
        void Prepare( UIElement dragElement, DragInfo dragInfo, Point startDragScreenPoint );
        void Release();
        bool SetCursor(DragDropEffects effects);
        void UpdateLocation();
    }
}
