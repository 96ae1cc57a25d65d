/*
 * Lets a ListBox jump to items by typing: a key press selects an item whose NavigationField
 * property value, converted to text and upper-cased, starts with the key's name, then focuses that
 * item's container. Repeated presses cycle through the matching items in list order. The property
 * is looked up by reflection on the type of the first item and read from every item through that
 * one PropertyInfo. When there is no property, no match or no key, the selection stays as it was.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Controls;
using System.Reflection;
using System.Collections.Generic;

namespace FTM.Shared.Controls.WPFBehaviors
{
    public class NavigateToItemsByKeyboardBehavior : Behavior<ListBox>
    {
        public static readonly DependencyProperty NavigationFieldProperty =
                DependencyProperty.Register(nameof(NavigationField), typeof(string), typeof(NavigateToItemsByKeyboardBehavior),
                new PropertyMetadata(string.Empty));

        public string NavigationField
        {
            get { return (string)GetValue(NavigationFieldProperty); }
            set { SetValue(NavigationFieldProperty, value); }
        }

        protected override void OnAttached()
        {
            AssociatedObject.KeyDown += OnAssociatedObjectKeyDown;

        }

        protected override void OnDetaching()
        {
            AssociatedObject.KeyDown -= OnAssociatedObjectKeyDown;
        }

        private void OnAssociatedObjectKeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key.ToString();
            // The item type comes from the first item alone; an empty list yields null and leaves
            // the selection unchanged.
            var itemType = AssociatedObject.Items?.Count > 0 ? AssociatedObject.Items.GetItemAt(0)?.GetType() : null;
            var navField = itemType?.GetProperties().FirstOrDefault(x => x.Name.Equals(NavigationField));
            // Only the F key is marked handled; every other key continues its routing after the
            // selection change.
            e.Handled = e.Key.Equals(Key.F);
            AssociatedObject.SelectedItem = GetItemToSelect(key, navField);
            (AssociatedObject.ItemContainerGenerator.ContainerFromItem(AssociatedObject.SelectedItem) as ListBoxItem)?.Focus();
        }

        /// <summary>
        /// Returns the item to select for a key name, falling back to the current selection.
        /// </summary>
        private object GetItemToSelect(string key, PropertyInfo property)
        {
            if (null != property && !string.IsNullOrEmpty(key))
            {
                // Collects matches in item order, each with its upper-cased value, which several
                // items may share. A pressed "A" is compared as the string "A", so "Alice" and
                // "ANN" both match.
                var itemsByPropertyValues = new List<KeyValuePair<string, object>>();
                foreach (var item in AssociatedObject.Items)
                {
                    var propertyValue = property.GetValue(item)?.ToString().ToUpper();
                    if ((propertyValue?.StartsWith(key) ?? false))
                    {
                        itemsByPropertyValues.Add(new KeyValuePair<string, object>(propertyValue, item));
                    }
                }
                var selectedItemProperty = AssociatedObject.SelectedItem != null
                    ? property.GetValue(AssociatedObject.SelectedItem)?.ToString().ToUpper()
                    : null;
                // Cycles when the current item already matches. With items Alice, Bob, ANN, Alice
                // selected and A pressed, the matches are Alice and ANN, so ANN is chosen;
                // pressing A again with ANN selected finds no later match and wraps to Alice. With
                // Bob selected, the first match, Alice, is chosen instead.
                if (selectedItemProperty?.StartsWith(key) ?? false)
                {
                    var targetEnum = itemsByPropertyValues.GetEnumerator();
                    while (targetEnum.MoveNext())
                    {
                        var value = targetEnum.Current;
                        if (Equals(value.Value, AssociatedObject.SelectedItem))
                        {
                            return (!targetEnum.MoveNext()) ? itemsByPropertyValues.FirstOrDefault().Value : targetEnum.Current.Value;
                        }
                    }
                }
                else if (itemsByPropertyValues.Count > 0)
                {
                    return itemsByPropertyValues.FirstOrDefault().Value;
                }
            }
            // Reached when there is no property or no match, leaving the selection as it is.
            return AssociatedObject.SelectedItem;
        }
    }
}
