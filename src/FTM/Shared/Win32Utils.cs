/*
 * Declares what a message hook on the current thread needs. SetWindowsHookEx with WH.GETMESSAGE
 * and GetCurrentThreadId installs a HookProc, which gets a MSG at lParam and passes it on through
 * CallNextHookEx. UnhookWindowsHookEx removes the hook.
 */
using System;
using System.Runtime.InteropServices;

namespace FTM.Shared
{
    /// <summary>
    /// Windows hooks (user32, kernel32); they run on Windows only.
    /// </summary>
    public static class Win32Utils
    {
        /// <summary>
        /// The delegate passed to SetWindowsHookEx must stay referenced until unhooking, or the
        /// garbage collector may free it while Windows still calls it.
        /// </summary>
        public delegate IntPtr HookProc(int nCode, UIntPtr wParam, IntPtr lParam);

        public enum WM : uint
        {
            MOUSEWHEEL = 0x020A,
        }

        public enum WH
        {
            GETMESSAGE = 3,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MSG
        {
            public IntPtr hwnd;
            public uint message;
            public UIntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public Win32API.POINT pt;
        }

        /// <summary>
        /// Bits 16 to 31 of the value.
        /// </summary>
        public static ushort HIWORD(UIntPtr value)
        {
            // Example: 0x00780000 gives 0x0078.
            return (ushort)((value.ToUInt64() >> 16) & 0xFFFF);
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        public static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, UIntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();
    }
}
