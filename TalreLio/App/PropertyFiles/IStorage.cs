using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace App.PropertyFiles
{
    /// <summary>
    /// A storage of a compound file (the COM IStorage), declared up to the last method the help
    /// extractor calls; the methods before it keep their slots.
    /// </summary>
    [ComImport]
    [Guid("0000000b-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IStorage
    {
        IStream CreateStream(string pwcsName, int grfMode, int reserved1, int reserved2);

        IStream OpenStream(string pwcsName, IntPtr reserved1, int grfMode, int reserved2);

        IStorage CreateStorage(string pwcsName, int grfMode, int reserved1, int reserved2);

        IStorage OpenStorage(string pwcsName, IntPtr pstgPriority, int grfMode, IntPtr snbExclude, int reserved);

        void CopyTo(int ciidExclude, IntPtr rgiidExclude, IntPtr snbExclude, IStorage pstgDest);

        void MoveElementTo(string pwcsName, IStorage pstgDest, string pwcsNewName, int grfFlags);

        void Commit(int grfCommitFlags);

        void Revert();

        [PreserveSig]
        int EnumElements(int reserved1, IntPtr reserved2, int reserved3, out IEnumStatStg ppenum);
    }
}
