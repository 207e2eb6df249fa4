using System;
using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Type.GetProperties().
    /// </summary>
    internal static class GlyphMarker103
    {
        public static PropertyInfo[] GetProperties(Type type)
        {
            return type.GetProperties();
        }
    }
}
