/*
 * Declares a COM interface, bound by its GUID, through which managed code reads, writes and
 * removes named string properties for a given configuration and storage kind, and reads and writes
 * attributes of items addressed by item ID. Every method returns the raw HRESULT, so callers must
 * check it themselves. Input strings are passed as wide-character pointers, and output strings
 * come back as BSTRs.
 */
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ErrorReporting {
    /// <summary>
    /// The GUID must match the native interface ID. An IUnknown-based interface is called by vtable
    /// slot in declaration order, so reordering or inserting methods breaks calls.
    /// </summary>
    [ComImport, Guid("E7355FDF-A118-48F5-9655-7EFD9D2DC352"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IPersistentPropertyStore {
        /// <summary>
        /// Failures come back as the returned HRESULT rather than as exceptions, so check it before
        /// using pbstrPropValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig]
        int GetPropertyValue([ComAliasName("Microsoft.VisualStudio.OLE.Interop.LPCOLESTR"), In, MarshalAs(UnmanagedType.LPWStr)] string pszPropName, [In, MarshalAs(UnmanagedType.LPWStr), ComAliasName("Microsoft.VisualStudio.OLE.Interop.LPCOLESTR")] string pszConfigName, [ComAliasName("Microsoft.VisualStudio.Shell.Interop.PersistStorageType"), In] uint storage, [MarshalAs(UnmanagedType.BStr)] out string pbstrPropValue);
        /// <summary>
        /// The storage argument is a PersistStorageType value passed as a plain uint.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig]
        int SetPropertyValue([ComAliasName("Microsoft.VisualStudio.OLE.Interop.LPCOLESTR"), MarshalAs(UnmanagedType.LPWStr), In] string pszPropName, [In, ComAliasName("Microsoft.VisualStudio.OLE.Interop.LPCOLESTR"), MarshalAs(UnmanagedType.LPWStr)] string pszConfigName, [In, ComAliasName("Microsoft.VisualStudio.Shell.Interop.PersistStorageType")] uint storage, [MarshalAs(UnmanagedType.LPWStr), ComAliasName("Microsoft.VisualStudio.OLE.Interop.LPCOLESTR"), In] string pszPropValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig]
        int RemoveProperty([MarshalAs(UnmanagedType.LPWStr), In, ComAliasName("Microsoft.VisualStudio.OLE.Interop.LPCOLESTR")] string pszPropName, [ComAliasName("Microsoft.VisualStudio.OLE.Interop.LPCOLESTR"), In, MarshalAs(UnmanagedType.LPWStr)] string pszConfigName, [ComAliasName("Microsoft.VisualStudio.Shell.Interop.PersistStorageType"), In] uint storage);
        /// <summary>
        /// The item argument is a VSITEMID value passed as a uint.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig]
        int GetItemAttribute([In, ComAliasName("Microsoft.VisualStudio.Shell.Interop.VSITEMID")] uint item, [ComAliasName("Microsoft.VisualStudio.OLE.Interop.LPCOLESTR"), In, MarshalAs(UnmanagedType.LPWStr)] string pszAttributeName, [MarshalAs(UnmanagedType.BStr)] out string pbstrAttributeValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig]
        int SetItemAttribute([ComAliasName("Microsoft.VisualStudio.Shell.Interop.VSITEMID"), In] uint item, [MarshalAs(UnmanagedType.LPWStr), ComAliasName("Microsoft.VisualStudio.OLE.Interop.LPCOLESTR"), In] string pszAttributeName, [MarshalAs(UnmanagedType.LPWStr), In, ComAliasName("Microsoft.VisualStudio.OLE.Interop.LPCOLESTR")] string pszAttributeValue);
    }
}
