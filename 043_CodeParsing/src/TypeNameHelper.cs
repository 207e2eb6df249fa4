using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the full name of a type.
    /// </summary>
    internal static class TypeNameHelper
    {
        public static string Invoke(Type type)
        {
            return type.FullName;
        }

        public static string GetTypeName(Type type)
        {
            return type.FullName;
        }
    }
}
