using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Assembly.Load(assemblyRef).
    /// </summary>
    internal static class SingletonHolder0362
    {
        public static Assembly LoadAssembly(AssemblyName assemblyRef)
        {
            return Assembly.Load(assemblyRef);
        }

        public static Assembly Load(AssemblyName assemblyRef)
        {
            return Assembly.Load(assemblyRef);
        }
    }
}
