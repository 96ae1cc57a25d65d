/*
 * Restricts item dragging to Move by coercion and packs the source ItemsControl and the item
 * container into a DragData object; its release and drop hooks do nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace FTM.Shared.Controls.WPFTools.DragDrop
{
    public class ItemsControlItemDragInsideOnlyBehavior : ItemsControlItemDragBehaviorBase
    {
        private const DragDropEffects AllowedDragDropEffect = DragDropEffects.Move;

        /// <summary>
        /// The coerce callback returns Move whatever value is set, so an AllowedEffects of Copy in
        /// markup still reads back as Move; the overridden default is Move too.
        /// </summary>
        static ItemsControlItemDragInsideOnlyBehavior()
        {
            AllowedEffectsProperty.OverrideMetadata(typeof(ItemsControlItemDragInsideOnlyBehavior),
                new PropertyMetadata(DragDropEffects.Move, null,
                    CoerceAllowedEffectsValue));
        }

        private static object CoerceAllowedEffectsValue(DependencyObject d, object baseValue)
        {
            return AllowedDragDropEffect;
        }

        protected override IDataObject GetActualDragDataObject(ItemsControl itemsControl, UIElement itemContainer)
        {
            return new DataObject(new DragData(itemsControl, itemContainer));
        }

        protected override void ReleaseActualDragDataObject(IDataObject dataObject)
        {
        }

        protected override void OnDropLink(DragInfo dragInfo)
        {
        }

        protected override void OnDropMove(DragInfo dragInfo)
        {
        }

        /// <summary>
        /// Read by a drop target to learn which control and which container the dragged item came
        /// from.
        /// </summary>
        public class DragData
        {
            public DragData(ItemsControl source, UIElement itemContainer)
            {
                Source = source;
                ItemContainer = itemContainer;
            }

            public ItemsControl Source { get; }

            public UIElement ItemContainer { get; }
        }
    }
}
