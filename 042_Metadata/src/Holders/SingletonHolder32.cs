using System;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder32
    {
        public static bool Invoke(Type type)
        {
            return type.IsArray;
        }
    }
}
