using System;
using System.Runtime.InteropServices;

namespace FTM.Shared.Media
{
	/// <summary>
	/// Windows API calls (user32); they run on Windows only.
	/// </summary>
	public static class Win32API
	{
		[DllImport("user32.dll")]
		public static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
	}
}
