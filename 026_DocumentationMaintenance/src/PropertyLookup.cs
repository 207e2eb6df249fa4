using System;
using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Type.GetProperty(name).
    /// </summary>
    internal static class PropertyLookup
    {
        public static PropertyInfo GetProperty2(Type type, string name)
        {
            return type.GetProperty(name);
        }
    }
}
