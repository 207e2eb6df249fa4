using System;
using System.Runtime.InteropServices;

namespace App.PropertyFiles
{
    /// <summary>
    /// Opens compiled help files as compound storages (the InfoTech storage system's ITStorage),
    /// declared up to StgOpenStorage; the methods before it keep their slots.
    /// </summary>
    [ComImport]
    [Guid("88CC31DE-27AB-11D0-9DF9-00A0C922E6EC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IStorageFactory
    {
        IStorage StgCreateDocfile(string pwcsName, int grfMode, int reserved);

        IStorage StgCreateDocfileOnILockBytes(IntPtr plkbyt, int grfMode, int reserved);

        [PreserveSig]
        int StgIsStorageFile(string pwcsName);

        [PreserveSig]
        int StgIsStorageILockBytes(IntPtr plkbyt);

        IStorage StgOpenStorage(string pwcsName, IntPtr pstgPriority, int grfMode, IntPtr snbExclude, int reserved);
    }
}
