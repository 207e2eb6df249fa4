using System;
using System.Runtime.InteropServices;

namespace Holders
{
    /// <summary>
    /// The window calls the publish screens make: the bounds of a list view subitem (LVM_GETSUBITEMRECT).
    /// </summary>
    internal static class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        internal static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref RECT lParam);
    }
}
