using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for MethodBase.GetParameters().
    /// </summary>
    internal static class OptionGroup74
    {
        public static ParameterInfo[] ReadParameters(MethodInfo method)
        {
            return method.GetParameters();
        }
    }
}
