using System.Windows;
using System.Windows.Controls;

namespace FTM.Shared.Controls.WPFTools.DragDrop
{
    /// <summary>
    /// هدف کلاس مدیریت ایونتزهای رویداد دراپ برای لیست های یک ألمان
    /// اگر ایتم را به داخل و یا ایتم دیگری درگ کردیم باعث میشویم ایونتش فعال شود
    /// </summary>
    public class ItemDropForSameListBehavior : DropBehaviorBase
    {
        public static readonly RoutedEvent DropToSameListEvent =
    EventManager.RegisterRoutedEvent("DropToSameList", RoutingStrategy.Bubble, typeof(DropToSameListEventHandler), typeof(ItemDropForSameListBehavior));

        public static void AddDropToSameListHandler(DependencyObject d, DropToSameListEventHandler handler)
        {
            (d as UIElement)?.AddHandler(DropToSameListEvent, handler);
        }

        public static void RemoveDropToSameListHandler(DependencyObject d, DropToSameListEventHandler handler)
        {
            (d as UIElement)?.RemoveHandler(DropToSameListEvent, handler);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Drag events only reach the element when AllowDrop is set, so the behavior turns it
            // on itself.
            AssociatedObject.AllowDrop = true;
        }


        protected override void OnDrop(UIElement dropElement, DragEventArgs e)
        {
            // Assumes the behavior is attached to an ItemsControl; any other element makes this
            // cast throw.
            ItemsControl itemsControl = (ItemsControl)dropElement;

            // drag data خوانده می شود
            ItemsControlItemDragInsideOnlyBehavior.DragData data
                = (ItemsControlItemDragInsideOnlyBehavior.DragData)e.Data.GetData(typeof(ItemsControlItemDragInsideOnlyBehavior.DragData));

            // The drop is ignored when the data is not a DragData payload, for example a file or
            // text dragged from outside.
            if (data == null)
                return;

            int fromIndex = data.Source.ItemContainerGenerator.IndexFromContainer(data.ItemContainer);
            // A source container that no longer maps to an item gives -1, and the drop is dropped
            // silently.
            if (fromIndex == -1)
                return;

            int toIndex = -1;
            UIElement toItemContainer = (UIElement)itemsControl.ContainerFromElement((UIElement)e.OriginalSource);
            if (toItemContainer != null)
                toIndex = itemsControl.ItemContainerGenerator.IndexFromContainer(toItemContainer);

            // زمانی که به یکی از زیر ایتم آن درگ کرده ایم -1 را برگردانده که باعث ایجاد خطا می شود بنابر این تعداد ایتم لیست را به جای -1 فرستاده ایم
            int correctedToIndex = toIndex != -1 ? toIndex : itemsControl.Items.Count;
            // The event source is the dragged item's DataContext, not the element, so handlers
            // must read e.Source as the data item.
            dropElement.RaiseEvent(new DropToSameListEventArgs(e, fromIndex, correctedToIndex, DropToSameListEvent, (data.ItemContainer as FrameworkElement)?.DataContext));
        }
    }
}
