using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace TalreLio.Core.Utils
{
    /// <summary>
    /// The shell and kernel calls the file service makes directly.
    /// </summary>
    public static class Win32Interop
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public uint wFunc;
            public string pFrom;
            public string pTo;
            public ushort fFlags;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        public static class NativeMethods
        {
            [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
            public static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode,
                                                           uint lpSecurityAttributes, uint dwCreationDisposition,
                                                           uint dwFlagsAndAttributes, IntPtr hTemplateFile);
        }
    }
}
