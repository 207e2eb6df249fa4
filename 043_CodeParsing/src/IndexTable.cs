using System;
using System.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the type of a property.
    /// </summary>
    internal static class IndexTable
    {
        public static Type Invoke(PropertyInfo property)
        {
            return property.PropertyType;
        }
    }
}
