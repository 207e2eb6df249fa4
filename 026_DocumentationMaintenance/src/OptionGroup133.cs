using System;
using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for ParameterInfo.ParameterType.
    /// </summary>
    internal static class OptionGroup133
    {
        public static Type GetParameterType(ParameterInfo parameter)
        {
            return parameter.ParameterType;
        }
    }
}
