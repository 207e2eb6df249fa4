/*
 * Declares the user32 SendMessage call and two window-message identifiers, vertical scroll and
 * activate, for sending messages to windows.
 */
using System;
using System.Runtime.InteropServices;

namespace Support
{
	internal sealed class NativeMethods
	{
		public const int WmVScroll = 277;
		public const int WmActivate = 6;

		[DllImport("User32.dll", EntryPoint = "SendMessage")]
		public static extern int SendMessage(IntPtr windowHandle, int message, int wParam, int lParam);

		private NativeMethods()
		{
		}
	}
}
