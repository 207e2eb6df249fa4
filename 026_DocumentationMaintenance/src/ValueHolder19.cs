using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for AssemblyName.GetAssemblyName(path).
    /// </summary>
    internal static class ValueHolder19
    {
        public static AssemblyName GetAssemblyName(string assemblyFile)
        {
            return AssemblyName.GetAssemblyName(assemblyFile);
        }

        public static AssemblyName Read(string assemblyFile)
        {
            return AssemblyName.GetAssemblyName(assemblyFile);
        }
    }
}
