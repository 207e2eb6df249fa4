using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for assembly.Location.
    /// </summary>
    internal static class InstanceHolder0773
    {
        public static string Get(Assembly assembly)
        {
            return assembly.Location;
        }
    }
}
