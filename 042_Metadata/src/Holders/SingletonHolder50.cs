using System;
using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder50
    {
        public static Type Invoke(FieldInfo field)
        {
            return field.FieldType;
        }
    }
}
