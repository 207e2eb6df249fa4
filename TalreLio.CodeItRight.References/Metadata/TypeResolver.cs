using System;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class TypeResolver
    {
        public static Type Call(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }
    }
}
