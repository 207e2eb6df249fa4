using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace DocComments
{
    /// <summary>
    /// Where the package's popups go (the active view's bounds, the caret) and the window calls
    /// that place them.
    /// </summary>
    internal static class PopupPlacement
    {
        /// <summary>A window's bounds in screen coordinates.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Rect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public int X { get { return Left; } }

            public int Y { get { return Top; } }

            public int Width { get { return Right - Left; } }

            public int Height { get { return Bottom - Top; } }
        }

        /// <summary>A point in screen coordinates.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct NativePoint
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        internal static extern bool GetWindowRect(HandleRef hWnd, out Rect rect);

        [DllImport("user32.dll")]
        internal static extern IntPtr SetWindowLong(IntPtr hWnd, int index, IntPtr value);

        [DllImport("user32.dll")]
        private static extern bool GetCaretPos(out NativePoint point);

        [DllImport("user32.dll")]
        private static extern bool ClientToScreen(HandleRef hWnd, ref NativePoint point);

        /// <summary>The caret of the owner window, in screen coordinates.</summary>
        internal static bool GetCaretPosition(HandleRef owner, out NativePoint point)
        {
            return GetCaretPos(out point) && ClientToScreen(owner, ref point);
        }

        /// <summary>The hexadecimal MD5 hash of a text (its UTF-8 bytes).</summary>
        internal static string ComputeHash(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }

        /// <summary>A text cut to its last characters, led by "...", to fit the length.</summary>
        internal static string Shorten(string text, int length)
        {
            if (text == null || text.Length <= length)
            {
                return text;
            }
            return "..." + text.Substring(text.Length - (length - 3));
        }
    }
}
