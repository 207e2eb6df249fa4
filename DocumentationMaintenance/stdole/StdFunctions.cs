/*
 * Declares two P/Invoke entry points in oleaut32, one loading a picture from a file and one saving
 * a picture to a file.
 */
using System;
using System.Runtime.InteropServices;

namespace stdole
{
    [Guid("91209AC0-60F6-11CF-9C5D-00AA00C1489E")]
    public sealed class StdFunctions
    {
        /// <summary>
        /// PreserveSig false turns a failing HRESULT into an exception and returns the final out
        /// parameter as the result.
        /// </summary>
        [DllImport("oleaut32.dll", CharSet = CharSet.None, ExactSpelling = true, SetLastError = true, PreserveSig = false)]
        internal static extern Picture OleLoadPictureFileEx([In] object file, [In] int xSizeDesired, [In] int ySizeDesired, LoadPictureConstants dwFlags);

        [DllImport("oleaut32.dll", CharSet = CharSet.None, ExactSpelling = true, SetLastError = true, PreserveSig = false)]
        internal static extern void OleSavePictureFile([MarshalAs(UnmanagedType.Interface), In] Picture picture, [MarshalAs(UnmanagedType.BStr), In] string file);
    }
}
