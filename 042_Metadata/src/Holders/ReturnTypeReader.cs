using System;
using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class ReturnTypeReader
    {
        public static Type Invoke(MethodInfo method)
        {
            return method.ReturnType;
        }
    }
}
