/*
 * Win32 interop helper that removes a WPF window's maximize box by reading its window style and
 * writing it back with one bit cleared.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace SolriRex
{
	internal static class WindowExtensions
	{
		private const int GWL_STYLE = -16;
		private const int WS_MAXIMIZEBOX = 0x10000;

		[DllImport("user32.dll", EntryPoint = "SetWindowLong")]
		internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);

		[DllImport("user32.dll", EntryPoint = "GetWindowLong")]
		internal static extern int GetWindowLong(IntPtr hwnd, int index);

		/// <summary>
		/// Removes the maximize button from the window's title bar
		/// </summary>
		/// <param name="window">The window to change</param>
		internal static void DisableMaximizeButton(this Window window)
		{
			var hwnd = new WindowInteropHelper(window).Handle;
			var style = GetWindowLong(hwnd, GWL_STYLE);
			// GWL_STYLE (-16) selects the style word. ANDing with ~0x10000 clears only
			// WS_MAXIMIZEBOX and keeps every other bit. The handle is zero until the window's
			// source is initialized.
			SetWindowLong(hwnd, GWL_STYLE, style & ~WS_MAXIMIZEBOX);
		}
	}
}
