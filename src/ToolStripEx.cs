using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>
    /// A menu strip with the click-through and highlighting behaviour of <see cref="ToolStripEx"/>.
    /// </summary>
    public class MenuStripEx : MenuStrip
    {
        /// <summary>
        /// When true, a click on the strip of an inactive window both activates the window and clicks.
        /// </summary>
        [DefaultValue(false)]
        public bool ClickThrough { get; set; }

        /// <summary>
        /// When true, the mouse does not highlight items while the strip's window is inactive.
        /// </summary>
        [DefaultValue(true)]
        public bool SuppressHighlighting { get; set; } = true;

        protected override void WndProc(ref Message m)
        {
            ToolStripExBehavior.WndProc(this, ref m, ClickThrough, SuppressHighlighting, base.WndProc);
        }
    }

    /// <summary>
    /// A tool strip that can click through when its window is inactive and can leave items
    /// unhighlighted then.
    /// </summary>
    public class ToolStripEx : ToolStrip
    {
        /// <summary>
        /// When true, a click on the strip of an inactive window both activates the window and clicks.
        /// </summary>
        [DefaultValue(false)]
        public bool ClickThrough { get; set; }

        /// <summary>
        /// When true, the mouse does not highlight items while the strip's window is inactive.
        /// </summary>
        [DefaultValue(true)]
        public bool SuppressHighlighting { get; set; } = true;

        protected override void WndProc(ref Message m)
        {
            ToolStripExBehavior.WndProc(this, ref m, ClickThrough, SuppressHighlighting, base.WndProc);
        }
    }

    internal delegate void WndProcHandler(ref Message m);

    /// <summary>
    /// The message handling that MenuStripEx and ToolStripEx share.
    /// </summary>
    internal static class ToolStripExBehavior
    {
        private const int WM_MOUSEACTIVATE = 0x0021;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int MA_ACTIVATE = 1;
        private const int MA_ACTIVATEANDEAT = 2;

        public static void WndProc(Control strip, ref Message m, bool clickThrough, bool suppressHighlighting, WndProcHandler baseWndProc)
        {
            // A mouse move over the strip of an inactive window is dropped, so no item lights up.
            if (m.Msg == WM_MOUSEMOVE && suppressHighlighting && Form.ActiveForm != strip.FindForm())
            {
                return;
            }

            baseWndProc(ref m);

            // Windows eats the activating click by default; answering "activate" lets it through.
            if (m.Msg == WM_MOUSEACTIVATE && clickThrough && m.Result == (IntPtr)MA_ACTIVATEANDEAT)
            {
                m.Result = (IntPtr)MA_ACTIVATE;
            }
        }
    }
}
