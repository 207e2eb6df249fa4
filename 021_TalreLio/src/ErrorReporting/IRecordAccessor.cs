/*
 * Declares two imported COM interfaces and a marshaled record struct. IRecordAccessor.Attach
 * returns an IItemStore through an out parameter. IItemStore.Adopt takes a store, and Detach
 * returns one the same way. Every method returns its HRESULT as an int through PreserveSig, so
 * failures show up only as return codes.
 */
namespace ErrorReporting
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Text;
    using TalreLio.GhostDoc.CodeObjectModel;

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("21B8916C-F28E-11D2-A473-00C04F8EF448")]
    internal interface IRecordAccessor
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Attach([In] IntPtr p0, [Out] out IItemStore p1, [In] int p2);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Reset();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone([Out] out IRecordAccessor p0);
    }

    [ComImport]
    [Guid("CD193BC0-B4BC-11D2-9833-00C04FC31D2E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IItemStore
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetValue([In] int p0, [In] IntPtr p1, [In] int p2);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetValue([In] int p0, [In] IntPtr p1, [In] [Out] ref int p2);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Commit();

        /// <summary>
        /// The StringBuilder is marshaled as a writable character buffer. Its capacity must be set
        /// before the call so it can hold whatever text the callee writes.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ReadText(StringBuilder p0, [In] [Out] ref int p1, [In] int p2);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Register([In] [Out] ref Guid p0, [In] object p1, [In] object p2, [In] string p3, [In] long p4, [In] IntPtr p5, [In] int p6, [Out] out IntPtr p7);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ReadName([In] [Out] ref int p0, StringBuilder p1);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetSize([Out] out int p0, [Out] out int p1);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Adopt([In] IItemStore p0, [In] int p1);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Detach([Out] out IItemStore p0);
    }

    /// <summary>
    /// With no StructLayout attribute, a struct gets sequential layout, so this field order is the
    /// unmanaged layout. Path is marshaled as a pointer to a null-terminated UTF-16 string.
    /// </summary>
    internal struct ItemRecord
    {
        #region Public Fields

        public int Flags;

        public int Offset;

        public long Length;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string Path;

        public int Kind;

        #endregion
    }
}
