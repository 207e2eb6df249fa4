using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class ReadableTest
    {
        public static bool Invoke(PropertyInfo property)
        {
            return property.CanRead;
        }
    }
}
