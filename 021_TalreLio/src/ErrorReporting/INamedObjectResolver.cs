using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ErrorReporting
{
    /// <summary>
    /// Native interface for looking up, registering, binding and resolving named objects.
    /// </summary>
    [ComImport]
    [Guid("E707DCDE-D1CD-11D2-BAB9-00C04F8ECEAE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface INamedObjectResolver
    {
        /// <summary>
        /// Methods must stay in this order because each one maps to a native vtable slot by
        /// position. PreserveSig returns the HRESULT as an int instead of throwing, so callers must
        /// check it.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Lookup(uint flags, [MarshalAs(UnmanagedType.LPWStr)] string name, IntPtr context, out uint result);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Register(uint flags, [MarshalAs(UnmanagedType.LPWStr)] string name, ref ItemRecord item);

        /// <summary>
        /// The name comes after the out catalog here, matching the native parameter order rather
        /// than the order of the other methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Resolve(uint flags, IntPtr context, out IAssemblyCatalog catalog, [MarshalAs(UnmanagedType.LPWStr)] string name);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetValue(out object value);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Bind(uint flags, [MarshalAs(UnmanagedType.LPWStr)] string name, IntPtr context);
    }
}
