using System;
using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Assembly.GetType(name): a Roslyn type by name from an assembly loaded by reflection.
    /// </summary>
    internal static class SelfInstanceHolder107
    {
        public static Type LoadType(Assembly assembly, string name)
        {
            return assembly.GetType(name);
        }
    }
}
