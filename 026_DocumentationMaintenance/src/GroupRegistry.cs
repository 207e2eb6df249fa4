using System;
using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for assemblyName.Version.
    /// </summary>
    internal static class GroupRegistry
    {
        public static Version GetVersion(AssemblyName assemblyName)
        {
            return assemblyName.Version;
        }
    }
}
