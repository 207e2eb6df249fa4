using System.Reflection;

namespace DocComments
{
    /// <summary>
    /// Stands for assembly.GetName().
    /// </summary>
    internal static class InstanceHolder142
    {
        public static AssemblyName CallVirtual(Assembly assembly)
        {
            return assembly.GetName();
        }
    }
}
