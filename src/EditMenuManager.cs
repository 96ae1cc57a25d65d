/*
 * Fills an edit menu with Undo, Cut, Copy, Paste, Delete and Select All items that act on
 * whichever TextBoxBase has focus in the menu's form. Each item holds a test and an action on that
 * control. Its Enabled state is refreshed when the menu drops down and again when its shortcut key
 * arrives, and a click runs the test again before acting. The target control is looked up on every
 * use rather than stored, so the items follow focus.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>
    /// Makes a menu item's drop-down the standard edit menu. Its commands and their shortcut keys act
    /// on the focused text control of the menu's window and are enabled according to its state.
    /// </summary>
    public class EditMenuManager
    {
        private ToolStripMenuItem _editMenu;

        public void ConnectMenus(ToolStripMenuItem editMenu)
        {
            // Kept so FocusedTextControl can climb from the menu to its form; clearing the
            // drop-down first means a second call replaces the items instead of adding a second
            // set.
            _editMenu = editMenu;
            editMenu.DropDownItems.Clear();
            editMenu.DropDownItems.AddRange(new ToolStripItem[]
            {
                new EditCommandItem(this, "&Undo", Keys.Control | Keys.Z, t => t.CanUndo, t => t.Undo()),
                new ToolStripSeparator(),
                new EditCommandItem(this, "Cu&t", Keys.Control | Keys.X, t => !t.ReadOnly && t.SelectionLength > 0, t => t.Cut()),
                new EditCommandItem(this, "&Copy", Keys.Control | Keys.C, t => t.SelectionLength > 0, t => t.Copy()),
                new EditCommandItem(this, "&Paste", Keys.Control | Keys.V, t => !t.ReadOnly && Clipboard.ContainsText(), t => t.Paste()),
                new EditCommandItem(this, "&Delete", Keys.Delete, t => !t.ReadOnly && t.SelectionLength > 0, t => t.SelectedText = ""),
                new ToolStripSeparator(),
                new EditCommandItem(this, "Select &All", Keys.Control | Keys.A, t => t.TextLength > 0, t => t.SelectAll()),
            });
            editMenu.DropDownOpening += (sender, e) =>
            {
                foreach (var item in editMenu.DropDownItems.OfType<EditCommandItem>())
                {
                    item.UpdateEnabled();
                }
            };
        }

        /// <summary>
        /// Follows the active controls down from the menu's window to the focused text control.
        /// </summary>
        private TextBoxBase FocusedTextControl()
        {
            // A drop-down item's Owner is its drop-down, not the form's strip, so the walk first
            // climbs OwnerItem to the top-level item; an Edit item sitting directly on a MenuStrip
            // has no OwnerItem and is used as it is.
            ToolStripItem top = _editMenu;
            while (top.OwnerItem != null)
            {
                top = top.OwnerItem;
            }
            Control control = top.Owner?.FindForm();
            // Descends through nested ContainerControls, such as a UserControl holding the text
            // box. The result is null when the innermost active control is not a TextBoxBase or
            // when the menu has no form.
            while (control is ContainerControl container && container.ActiveControl != null)
            {
                control = container.ActiveControl;
            }
            return control as TextBoxBase;
        }

        private sealed class EditCommandItem : ToolStripMenuItem
        {
            private readonly EditMenuManager _manager;
            private readonly Func<TextBoxBase, bool> _canExecute;
            private readonly Action<TextBoxBase> _execute;

            public EditCommandItem(EditMenuManager manager, string text, Keys shortcut, Func<TextBoxBase, bool> canExecute, Action<TextBoxBase> execute)
                : base(text)
            {
                _manager = manager;
                _canExecute = canExecute;
                _execute = execute;
                ShortcutKeys = shortcut;
            }

            public void UpdateEnabled()
            {
                var target = _manager.FocusedTextControl();
                // With no focused text control, every item is disabled.
                Enabled = target != null && _canExecute(target);
            }

            protected override bool ProcessCmdKey(ref Message m, Keys keyData)
            {
                // The menu may never open, so the state is taken when the shortcut arrives.
                if (keyData == ShortcutKeys)
                {
                    // Enabled must be set before the base call, because the base only performs the
                    // click for an enabled item.
                    UpdateEnabled();
                }
                return base.ProcessCmdKey(ref m, keyData);
            }

            protected override void OnClick(EventArgs e)
            {
                base.OnClick(e);
                // Focus may have moved since Enabled was last set, so the test is repeated on the
                // control found now.
                var target = _manager.FocusedTextControl();
                if (target != null && _canExecute(target))
                {
                    _execute(target);
                }
            }
        }
    }
}
