using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the type of a type handle.
    /// </summary>
    internal static class ServiceTypeHelper
    {
        public static Type Run(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }

        public static Type FromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }

        public static Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }
    }
}
