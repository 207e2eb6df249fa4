using System.Runtime.InteropServices;

namespace App.PropertyFiles
{
    /// <summary>
    /// The InfoTech storage system's COM class (itss.dll) that hands out IStorageFactory.
    /// </summary>
    [ComImport]
    [Guid("5D02926A-212E-11D0-9DF9-00A0C922E6EC")]
    internal class StorageFactory
    {
    }
}
