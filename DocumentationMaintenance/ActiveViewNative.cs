using System;
using System.Runtime.InteropServices;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The screen rectangle of a window (user32 GetWindowRect): where the growl messages and the
    /// help builder's dialogs are placed beside the active view.
    /// </summary>
    internal static class ActiveViewNative
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct ActiveViewInfo
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public int Width
            {
                get { return Right - Left; }
            }

            public int Height
            {
                get { return Bottom - Top; }
            }
        }

        [DllImport("user32.dll", EntryPoint = "GetWindowRect", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetWindowInfo(HandleRef hWnd, out ActiveViewInfo rect);
    }
}
