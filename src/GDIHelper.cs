/*
 * Wraps Win32 device-context handles in SafeHandle types so they are released on disposal or
 * finalization. SafeWinDCHandle gets a window's DC through GetDC and releases it with ReleaseDC,
 * counting a return of 1 as success. SafeGraphicsDCHandle takes a Graphics object's HDC and
 * returns it through ReleaseHdc.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32.SafeHandles;

namespace FTM.Shared.Controls
{
	public sealed class SafeWinDCHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		private readonly IntPtr _hwnd;
	
		public SafeWinDCHandle(IntPtr hwnd, bool ownsHandle = true) : base(ownsHandle)
		{
			_hwnd = hwnd;
			SetHandle( Win32API.GetDC(_hwnd) );
		}

		protected override bool ReleaseHandle()
		{
			return Win32API.ReleaseDC(_hwnd, handle) == 1; //one - success
		}
	}

	public sealed class SafeGraphicsDCHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		private readonly Graphics _g;

		public SafeGraphicsDCHandle(Graphics g, bool ownsHandle = true) : base(ownsHandle)
		{
			_g = g;
			SetHandle(_g.GetHdc());
		}

		protected override bool ReleaseHandle()
		{
			_g.ReleaseHdc(handle);
			return true;
		}
	}
}
