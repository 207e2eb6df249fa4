using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace ErrorReporting
{
    /// <summary>
    /// Native enumerator over storage element statistics.
    /// </summary>
    [ComImport]
    [SuppressUnmanagedCodeSecurity]
    [Guid("0000000D-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IStatStgEnumerator
    {
        /// <summary>
        /// Only one STATSTG is marshaled back, so count should be 1. A return of S_FALSE means the
        /// walk ended.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Next(int count, out System.Runtime.InteropServices.ComTypes.STATSTG element, out int fetched);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip(int count);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Reset();

        /// <summary>
        /// With PreserveSig, a failing HRESULT is returned rather than thrown as an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone(out IStatStgEnumerator enumerator);
    }
}
