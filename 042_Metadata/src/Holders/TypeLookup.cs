using System;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class TypeLookup
    {
        public static Type Call(string typeName)
        {
            return Type.GetType(typeName);
        }
    }
}
