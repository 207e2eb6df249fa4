using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for assembly.GetName().
    /// </summary>
    internal static class InstanceHolder0110
    {
        public static AssemblyName GetName(Assembly assembly)
        {
            return assembly.GetName();
        }
    }
}
