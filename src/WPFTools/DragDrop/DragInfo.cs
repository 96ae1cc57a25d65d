/*
 * Immutable carrier of the element passed to DoDragDrop, its data and its allowed effects; values
 * are stored as given, and DragBehaviorBase.Verify rejects a null element or data.
 */
using System.Windows;

namespace FTM.Shared.Controls.WPFTools.DragDrop
{
    public class DragInfo
    {
        public DragInfo(UIElement actualDragElement, IDataObject dataObject, DragDropEffects allowedEffects)
        {
            ActualDragElement = actualDragElement;
            DataObject = dataObject;
            AllowedEffects = allowedEffects;
        }

        public UIElement ActualDragElement { get; }

        public IDataObject DataObject { get; }

        public DragDropEffects AllowedEffects { get; }
    }
}
