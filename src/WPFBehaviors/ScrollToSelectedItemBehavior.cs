/*
 * Scrolls a ListBox to its selected item on every selection change, skipping changes that leave
 * nothing selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace FTM.Shared.Controls.WPFBehaviors
{
    public class ScrollToSelectedItemBehavior : Behavior<ListBox>
    {
        protected override void OnDetaching()
        {
            AssociatedObject.SelectionChanged -= OnSelectionChanged;
        }

        protected override void OnAttached()
        {
            AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        /// <summary>
        /// A null selection is skipped, so clearing the selection does not scroll.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AssociatedObject.SelectedItem != null)
            {
                AssociatedObject.ScrollIntoView(AssociatedObject.SelectedItem);
            }
        }
    }
}
