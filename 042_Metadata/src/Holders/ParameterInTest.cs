using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class ParameterInTest
    {
        public static bool Invoke(ParameterInfo parameter)
        {
            return parameter.IsIn;
        }
    }
}
