using System;
using System.Runtime.InteropServices;

namespace Holders
{
    /// <summary>
    /// The window calls the publish screens make (the bounds of a list view subitem, LVM_GETSUBITEMRECT) and the merge screen's redraw lock.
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

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool LockWindowUpdate(IntPtr hWndLock);
    }
}
