/*
 * Declares user32 caret and window-check imports through P/Invoke and groups integer constants;
 * IsWindow turns the imported bool into an int.
 */
using System.Runtime.InteropServices;

namespace DocumentationMaintenance
{
    internal class NativeMethods
    {
        public const int ResultSuccess = 0;
        public const int ResultTrue = 1;
        public const int ErrorNotImplemented = -2147467263;
        public const uint MessageCode280 = 280;
        public const uint MessageCode134 = 134;

        public const int Flag256A = 256;
        public const int Value260 = 260;
        public const int Value257 = 257;
        public const int Flag256B = 256;
        public const int Value265 = 265;
        public const int Value17 = 17;
        public const int Value86 = 86;

        /// <summary>
        /// The bool return is marshalled from the Win32 BOOL that ShowCaret returns, so true means
        /// the call succeeded.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ShowCaret")]
        public static extern bool ShowCaret(System.IntPtr p0);

        [DllImport("user32.dll", EntryPoint = "HideCaret")]
        public static extern bool HideCaret(System.IntPtr p0);

        /// <summary>
        /// 1 when the handle names an existing window (user32 IsWindow), else 0.
        /// </summary>
        public static int IsWindow(ref System.IntPtr hWnd)
        {
            // Maps true to 1 and false to 0, so the result equals ResultTrue or ResultSuccess
            // numerically; the ref handle is only read, never changed.
            return IsWindowHandle(hWnd) ? 1 : 0;
        }

        /// <summary>
        /// Being private and renamed, this import is hidden outside the class, where the only
        /// IsWindow visible is the int-returning wrapper above.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "IsWindow")]
        private static extern bool IsWindowHandle(System.IntPtr hWnd);
    }
}
