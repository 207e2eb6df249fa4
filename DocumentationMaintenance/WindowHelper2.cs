using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The window calls the package makes (user32), the text of a menu command (the OLECMDTEXT the
    /// shell hands to QueryStatus) and shortened paths for progress messages.
    /// </summary>
    internal static class WindowHelper2
    {
        [DllImport("user32.dll")]
        public static extern bool LockWindowUpdate(int hWndLock);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll")]
        public static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll")]
        public static extern bool AllowSetForegroundWindow(int dwProcessId);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(int hWnd);

        /// <summary>
        /// Writes text into the OLECMDTEXT at commandText: at most its buffer size less one
        /// character, then the terminating zero; cwActual counts the terminator.
        /// </summary>
        public static void SetCommandText(IntPtr commandText, string text)
        {
            OLECMDTEXT cmdText = (OLECMDTEXT)Marshal.PtrToStructure(commandText, typeof(OLECMDTEXT));
            char[] chars = text.ToCharArray();
            int rgwzOffset = (int)Marshal.OffsetOf(typeof(OLECMDTEXT), "rgwz");
            int actualOffset = (int)Marshal.OffsetOf(typeof(OLECMDTEXT), "cwActual");
            int max = Math.Min((int)cmdText.cwBuf - 1, chars.Length);
            Marshal.Copy(chars, 0, new IntPtr((long)commandText + rgwzOffset), max);
            Marshal.WriteInt16(new IntPtr((long)commandText + rgwzOffset + (max * 2)), 0);
            Marshal.WriteInt32(new IntPtr((long)commandText + actualOffset), max + 1);
        }

        public static void UpdateMenuCommandText(IntPtr commandText, string text)
        {
            SetCommandText(commandText, text);
        }

        /// <summary>
        /// A text longer than maxChars keeps its end, after "...", in maxChars characters.
        /// </summary>
        public static string ShortenPath(string path, int maxChars)
        {
            if (path == null || path.Length <= maxChars)
            {
                return path;
            }
            return "..." + path.Substring(path.Length - (maxChars - 3));
        }

        public static string ShortenText(string text, int maxChars)
        {
            return ShortenPath(text, maxChars);
        }

        /// <summary>
        /// The product prefix of a licence key (the settings strip it from a stored key). It is not
        /// part of this build, so no key is stripped.
        /// </summary>
        public static string GetPrefix()
        {
            return string.Empty;
        }

        /// <summary>
        /// The machine fingerprint's encoding (HardwareIds) and the update check's signature
        /// (CheckLatestVersionCommand) belong to the licence and update servers; they are not part
        /// of this build, so both give no text.
        /// </summary>
        public static string Encode(string text)
        {
            return string.Empty;
        }

        public static string Transform(string text)
        {
            return string.Empty;
        }
    }
}
