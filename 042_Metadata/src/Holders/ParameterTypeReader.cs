using System;
using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class ParameterTypeReader
    {
        public static Type Invoke(ParameterInfo parameter)
        {
            return parameter.ParameterType;
        }
    }
}
