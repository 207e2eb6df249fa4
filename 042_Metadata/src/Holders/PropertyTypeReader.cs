using System;
using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class PropertyTypeReader
    {
        public static Type Invoke(PropertyInfo property)
        {
            return property.PropertyType;
        }
    }
}
