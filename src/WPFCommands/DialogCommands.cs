/*
 * Holds shared RoutedUICommand instances for confirming a dialog and for expanding or collapsing
 * all items; each is created once and is identified by its name and owning type.
 */
using System.Windows.Input;

namespace FTM.Shared.Controls.WPFCommands
{
    public static class DialogCommands
    {
        public static ICommand OK { get; } = new RoutedUICommand("OK", "OK", typeof(DialogCommands));
    }

    public static class ItemsCommands
    {
        public static ICommand ExpandAll { get; } = new RoutedUICommand("Expand All", "ExpandAll", typeof(ItemsCommands));
        public static ICommand CollapseAll { get; } = new RoutedUICommand("Collapse All", "CollapseAll", typeof(ItemsCommands));
    }
}
