/*
 * Declares the user32 calls and constants the shared controls use to get a screen device context,
 * read the cursor position and change a window's extended style.
 */
using System;
using System.Runtime.InteropServices;

namespace FTM.Shared
{
    /// <summary>
    /// Windows API calls (user32); they run on Windows only.
    /// </summary>
    public static class Win32API
    {
        /// <summary>
        /// Index for GetWindowLong and SetWindowLong that selects the extended style. The WS_EX
        /// values below are bits of it, combined with OR.
        /// </summary>
        public const int GWL_EXSTYLE = -20;
        public const int WS_EX_TRANSPARENT = 0x00000020;
        public const int WS_EX_TOOLWINDOW = 0x00000080;
        public const int WS_EX_NOACTIVATE = 0x08000000;

        /// <summary>
        /// Sequential layout matches the native two-int point that GetCursorPos fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// A device context from GetDC is given back with ReleaseDC for the same window handle.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        /// <summary>
        /// The cursor's position on the screen, in physical pixels.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetCursorPos(out POINT point);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int index, int newLong);
    }
}
