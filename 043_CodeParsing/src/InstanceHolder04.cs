using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: whether a type is a generic parameter.
    /// </summary>
    internal static class InstanceHolder04
    {
        public static bool Invoke(Type type)
        {
            return type.IsGenericParameter;
        }
    }
}
