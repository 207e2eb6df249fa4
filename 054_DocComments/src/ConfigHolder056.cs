using System;
using System.Reflection;

namespace DocComments
{
    /// <summary>
    /// Stands for assembly.GetCustomAttributes(attributeType, inherit).
    /// </summary>
    internal static class ConfigHolder056
    {
        public static object[] CallVirtual(Assembly assembly, Type attributeType, bool inherit)
        {
            return assembly.GetCustomAttributes(attributeType, inherit);
        }
    }
}
