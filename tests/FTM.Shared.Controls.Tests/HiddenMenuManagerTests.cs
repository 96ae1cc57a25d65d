/*
 * Checks that HiddenMenuManager adds a MenuStripEx to a form or control collection. Its shortcuts
 * select all, copy, cut, paste and delete in the focused TextBox, and disposing or cleaning up
 * removes the strip. Window sends a key down through ProcessCmdKey, whose return value says
 * whether a shortcut handled the key. The first test also calls the finalizer from a pool thread
 * to show that its cleanup is posted to the window's thread.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Shared.Controls;
using Xunit;

namespace FTM.Shared.Controls.Tests
{
    public class HiddenMenuManagerTests
    {
        /// <summary>
        /// A window whose key presses go through command-key processing, as a real key down does.
        /// </summary>
        private sealed class Window : Form
        {
            public bool Press(Keys keys)
            {
                // The message carries only the key code. The modifiers travel in the keys
                // argument, as ProcessCmdKey receives them.
                var msg = Message.Create(Handle, 0x100, (IntPtr)(keys & Keys.KeyCode), IntPtr.Zero);
                return ProcessCmdKey(ref msg, keys);
            }
        }

        [Fact]
        public void EditShortcuts_ActOnTheFocusedTextBox_UntilCleanup()
        {
            using (var window = new Window())
            {
                var other = new TextBox { Text = "other" };
                var box = new TextBox { Text = "Mary Smith", Top = 30 };
                window.Controls.Add(other);
                window.Controls.Add(box);
                IDisposable manager = new HiddenMenuManager(window);
                Assert.Single(window.Controls.OfType<MenuStripEx>());
                window.Show();
                box.Focus();
                box.Select(0, 0);
                Clipboard.SetText("old");

                // With an empty selection, Ctrl+C is left unhandled.
                Assert.False(window.Press(Keys.Control | Keys.C));
                Assert.True(window.Press(Keys.Control | Keys.A));
                Assert.Equal(10, box.SelectionLength);
                Assert.True(window.Press(Keys.Control | Keys.C));
                Assert.Equal("Mary Smith", Clipboard.GetText());
                // The other TextBox is untouched, so the shortcuts act only on the focused box.
                Assert.Equal("other", other.Text);

                box.Select(0, 5);
                Assert.True(window.Press(Keys.Control | Keys.X));
                Assert.Equal("Smith", box.Text);
                Assert.True(window.Press(Keys.Control | Keys.V));
                Assert.Equal("Mary Smith", box.Text);
                box.Select(4, 6);
                // Delete removes the selected " Smith", six characters from index 4.
                Assert.True(window.Press(Keys.Delete));
                Assert.Equal("Mary", box.Text);
                box.ReadOnly = true;
                box.Select(0, 2);
                // A read-only box refuses to cut, so the key is not handled.
                Assert.False(window.Press(Keys.Control | Keys.X));

                manager.Dispose();
                Assert.Empty(window.Controls.OfType<MenuStripEx>());
                // After Dispose no shortcut is handled, and a second Dispose is allowed.
                Assert.False(window.Press(Keys.Control | Keys.A));
                manager.Dispose();

                // A manager left to the finalizer thread has its cleanup run on the window's
                // thread.
                manager = new HiddenMenuManager(window);
                var finalize = typeof(HiddenMenuManager).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic);
                // Invoking Finalize by reflection on a pool thread stands in for the finalizer
                // thread. SuppressFinalize then keeps the real finalizer from running it again.
                Task.Run(() => finalize.Invoke(manager, null)).Wait();
                GC.SuppressFinalize(manager);
                // The strip stays until the message pump runs, so the cleanup was queued to the
                // window's thread.
                Assert.Single(window.Controls.OfType<MenuStripEx>());
                Application.DoEvents();
                Assert.Empty(window.Controls.OfType<MenuStripEx>());
            }
        }

        [Fact]
        public void ControlCollectionHost_GetsTheHiddenStrip()
        {
            using (var window = new Window())
            {
                var panel = new UserControl { Dock = DockStyle.Fill };
                var box = new TextBox { Text = "Kent" };
                panel.Controls.Add(box);
                window.Controls.Add(panel);
                // Given a control collection, the manager puts a hidden strip in it, and the
                // form's key processing still reaches those shortcuts.
                var manager = new HiddenMenuManager(panel.Controls);
                window.Show();
                box.Focus();

                Assert.False(panel.Controls.OfType<MenuStripEx>().Single().Visible);
                Assert.True(window.Press(Keys.Control | Keys.A));
                Assert.Equal(4, box.SelectionLength);

                manager.Cleanup();
                Assert.Empty(panel.Controls.OfType<MenuStripEx>());
            }
        }
    }
}
