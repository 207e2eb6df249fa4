using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class ParameterNameReader
    {
        public static string Invoke(ParameterInfo parameter)
        {
            return parameter.Name;
        }
    }
}
