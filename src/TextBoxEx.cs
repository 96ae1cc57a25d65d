using System.ComponentModel;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>
    /// A text box that can pass Enter on as a move to the next control.
    /// </summary>
    [ToolboxItem(false)]
    public class TextBoxEx : TextBox
    {
        /// <summary>
        /// When true, Enter moves the focus to the next control instead of reaching the text box.
        /// </summary>
        [DefaultValue(false)]
        public bool LeaveOnEnter { get; set; }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (LeaveOnEnter && e.KeyCode == Keys.Return && !e.Control && !e.Alt)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                (FindForm() ?? Parent)?.SelectNextControl(this, !e.Shift, true, true, true);
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
