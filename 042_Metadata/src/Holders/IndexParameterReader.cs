using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class IndexParameterReader
    {
        public static ParameterInfo[] Invoke(PropertyInfo property)
        {
            return property.GetIndexParameters();
        }
    }
}
