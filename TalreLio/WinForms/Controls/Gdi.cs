using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TalreLio.WinForms.Controls
{
    /// <summary>
    /// The GDI text calls HyperLabel draws and measures with when it does not use GDI+.
    /// </summary>
    internal static class Gdi
    {
        public static IntPtr SelectObject(IntPtr hdc, IntPtr handle)
        {
            return NativeMethods.SelectObject(hdc, handle);
        }

        public static int SetTextColor(IntPtr hdc, Color color)
        {
            return NativeMethods.SetTextColor(hdc, ColorTranslator.ToWin32(color));
        }

        public static int SetBkMode(IntPtr hdc, int mode)
        {
            return NativeMethods.SetBkMode(hdc, mode);
        }

        public static bool TextOut(IntPtr hdc, int x, int y, string text)
        {
            return NativeMethods.TextOut(hdc, x, y, text, text.Length);
        }

        public static Size GetTextExtentPoint32(IntPtr hdc, string text)
        {
            Size size;
            NativeMethods.GetTextExtentPoint32(hdc, text, text.Length, out size);
            return size;
        }

        internal static class NativeMethods
        {
            [DllImport("gdi32.dll")]
            public static extern IntPtr SelectObject(IntPtr hdc, IntPtr handle);

            [DllImport("gdi32.dll")]
            public static extern int SetTextColor(IntPtr hdc, int color);

            [DllImport("gdi32.dll")]
            public static extern int SetBkMode(IntPtr hdc, int mode);

            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
            public static extern bool TextOut(IntPtr hdc, int x, int y, string text, int length);

            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
            public static extern bool GetTextExtentPoint32(IntPtr hdc, string text, int length, out Size size);

            [DllImport("gdi32.dll")]
            public static extern bool DeleteObject(IntPtr handle);
        }
    }
}
