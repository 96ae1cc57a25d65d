/*
 * Declares a plain Control that holds an ItemsSource sequence and takes its default style from a
 * key of its own type. It creates no item containers itself, so its template must display the
 * items.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace FTM.Shared.Controls.WPFControls
{
    public class SequenceItemsControl : Control
    {
        static SequenceItemsControl()
        {
            // AddOwner shares ItemsControl's ItemsSource property and metadata rather than
            // registering a new one.
            ItemsSourceProperty = ItemsControl.ItemsSourceProperty.AddOwner(typeof(SequenceItemsControl));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SequenceItemsControl),
                new FrameworkPropertyMetadata(typeof(SequenceItemsControl)));
        }

        public static readonly DependencyProperty ItemsSourceProperty;

        public System.Collections.IEnumerable ItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
    }
}
