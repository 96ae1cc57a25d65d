using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace FTM.Shared.Controls.WPFControls
{
    /// <summary>
    /// A borderless, transparent, topmost window that does not take the focus, is not in the task
    /// bar, and lets the mouse through to what lies under it.
    /// </summary>
    public class TransparentWindow : Window
    {
        public TransparentWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            Topmost = true;
            ShowActivated = false;
            ShowInTaskbar = false;
            IsHitTestVisible = false;
            Focusable = false;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            IntPtr handle = new WindowInteropHelper(this).Handle;
            int style = Win32API.GetWindowLong(handle, Win32API.GWL_EXSTYLE);
            Win32API.SetWindowLong(handle, Win32API.GWL_EXSTYLE,
                style | Win32API.WS_EX_TRANSPARENT | Win32API.WS_EX_TOOLWINDOW | Win32API.WS_EX_NOACTIVATE);
        }
    }
}
