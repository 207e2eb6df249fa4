using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Type.GetTypeFromHandle(handle).
    /// </summary>
    internal static class ArchiveStorageGateway
    {
        public static Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }
    }
}
