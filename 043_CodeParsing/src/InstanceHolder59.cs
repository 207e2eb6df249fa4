using System;
using System.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the type that declares a property.
    /// </summary>
    internal static class InstanceHolder59
    {
        public static Type Invoke(PropertyInfo property)
        {
            return property.DeclaringType;
        }
    }
}
