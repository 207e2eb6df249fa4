using System.Reflection;

namespace Parsing
{
    /// <summary>
    /// Stands for the plain call its callers make: loading an assembly by its full name.
    /// </summary>
    internal static class SharedMethods
    {
        public static Assembly Reflection_GetAssembly(string assemblyName)
        {
            return Assembly.Load(assemblyName);
        }
    }
}
