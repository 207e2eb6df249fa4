using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Type.UnderlyingSystemType.
    /// </summary>
    internal static class SelfHolder101
    {
        public static Type Resolve(Type type)
        {
            return type.UnderlyingSystemType;
        }
    }
}
