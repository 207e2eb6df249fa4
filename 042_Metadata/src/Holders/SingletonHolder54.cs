using System;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder54
    {
        public static string Invoke(Type type)
        {
            return type.FullName;
        }
    }
}
