/*
 * Declares two entry points of oleaut32.dll: one loads a picture from a file into a stdole.Picture
 * at a requested size with load flags, and the other saves a Picture to a file path.
 */
using System;

namespace stdole
{
    [global::System.Runtime.InteropServices.Guid("91209AC0-60F6-11CF-9C5D-00AA00C1489E")]
    public sealed class StdFunctions
    {
        /// <summary>
        /// PreserveSig false makes a failing HRESULT surface as an exception and turns the final
        /// out parameter into the return value. The file name is passed as a VARIANT.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("oleaut32.dll", 
            ExactSpelling = true,
            SetLastError = true, 
            PreserveSig = false)]
        internal static extern stdole.Picture OleLoadPictureFileEx([System.Runtime.InteropServices.In, 
            System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object varFileName, 
            [global::System.Runtime.InteropServices.In] int lWidth,
            [global::System.Runtime.InteropServices.In] int lHeight,
            [global::System.Runtime.InteropServices.In] stdole.LoadPictureConstants lFlags);


        /// <summary>
        /// The picture crosses as a COM interface pointer and the path as a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("oleaut32.dll", 
            ExactSpelling = true,
            SetLastError = true, 
            PreserveSig = false)]
        internal static extern void OleSavePictureFile([System.Runtime.InteropServices.In, 
            System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] Picture oPicture, 
            [global::System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] 
            string szFileName);
    }
}
