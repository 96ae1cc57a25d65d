/*
 * Adapts DragBehaviorBase to the items of an ItemsControl. The pressed element is resolved to its
 * item container, which becomes the dragged element, and subclasses supply and later release the
 * data object for it. Both base overrides are sealed, so subclasses only deal with the data.
 */
using System.Windows;
using System.Windows.Controls;
using FTM.Shared.Controls.WPFUtils;

namespace FTM.Shared.Controls.WPFTools.DragDrop
{
    public abstract class ItemsControlItemDragBehaviorBase : DragBehaviorBase
    {
        public static readonly DependencyProperty ItemsControlElementProperty =
            DependencyProperty.Register("ItemsControlElement", typeof(ItemsControl),
                typeof(ItemsControlItemDragBehaviorBase));

        public ItemsControl ItemsControlElement
        {
            get => (ItemsControl)GetValue(ItemsControlElementProperty);
            set => SetValue(ItemsControlElementProperty, value);
        }

        /// <summary>
        /// ItemsControlElement wins when set. Otherwise the search starts at dragElement's visual
        /// parent, so dragElement itself is never taken as the control; if no control is found, no
        /// drag starts.
        /// </summary>
        protected sealed override DragInfo GetDragInfo(UIElement dragElement, Point screenPoint)
        {
            // element drag 일 경우 지원

            var itemsControl = ItemsControlElement ?? VisualTreeHelpers.FindVisualParent<ItemsControl>(dragElement);
            if (itemsControl == null)
                return null;

            // ContainerFromElement gives null when dragElement is not inside an item, for example
            // on the control's empty area; then there is nothing to drag.
            var containerElement = (UIElement)itemsControl.ContainerFromElement(dragElement);
            if (containerElement == null)
                return null;

            return new DragInfo(
                containerElement,
                GetActualDragDataObject(itemsControl, containerElement),
                AllowedEffects);
        }

        /// <summary>
        /// Receives the same object that GetActualDragDataObject returned for this drag.
        /// </summary>
        protected sealed override void ReleaseDragInfo(DragInfo dragInfo)
        {
            ReleaseActualDragDataObject(dragInfo.DataObject);
        }

        protected abstract IDataObject GetActualDragDataObject(ItemsControl itemsControl, UIElement itemContainer);

        protected abstract void ReleaseActualDragDataObject(IDataObject dataObject);
    }
}
