using System;
using System.Runtime.InteropServices;

namespace libthemes.Shells
{
	/// <summary>
	/// Window commands sent to a native window handle (Windows only).
	/// </summary>
	public static class SysCommands
	{
		private const int WmNcLButtonDown = 0x00A1;
		private const int HtCaption = 2;

		/// <summary>
		/// Starts moving the window with the mouse, as a press on its caption bar does.
		/// </summary>
		public static void WindowDragMove(IntPtr hwnd)
		{
			ReleaseCapture();
			SendMessage(hwnd, WmNcLButtonDown, new IntPtr(HtCaption), IntPtr.Zero);
		}

		[DllImport("user32.dll")]
		private static extern bool ReleaseCapture();

		[DllImport("user32.dll")]
		private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
	}
}
