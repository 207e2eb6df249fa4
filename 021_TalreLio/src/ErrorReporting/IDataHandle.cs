/*
 * Declares an imported COM interface that lets managed code call an unmanaged object through its
 * vtable. Each method uses PreserveSig, so it returns the raw HRESULT as an int instead of
 * throwing, and callers must check that code themselves.
 */
namespace ErrorReporting
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using TalreLio.GhostDoc.CodeObjectModel;

    [ComImport]
    [Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDataHandle
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int QueryItem(
            [In] int p0,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string p1,
            [In] ItemDescriptor p2,
            [Out] out ItemStatus p3);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ReadItem(
            [In] int p0,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string p1,
            [In] ref DisplayMode p2);

        /// <summary>
        /// The two Bind overloads occupy separate vtable slots. Slot order follows declaration
        /// order, so reordering these members would send calls to the wrong unmanaged method.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Bind(
            [In] int p0,
            [In] IntPtr p1,
            [Out] out object p2,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string p3);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Bind([Out] out object p0);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int WriteItem(
            [In] int p0,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string p1,
            [In] ItemDescriptor p2);
    }
}
