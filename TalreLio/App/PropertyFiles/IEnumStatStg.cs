using System.Runtime.InteropServices;

namespace App.PropertyFiles
{
    /// <summary>
    /// Enumerates the elements of a compound file storage (IEnumSTATSTG).
    /// </summary>
    [ComImport]
    [Guid("0000000d-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IEnumStatStg
    {
        [PreserveSig]
        int Next(int celt, out System.Runtime.InteropServices.ComTypes.STATSTG rgelt, out int celtFetched);

        [PreserveSig]
        int Skip(int celt);

        [PreserveSig]
        int Reset();
    }
}
