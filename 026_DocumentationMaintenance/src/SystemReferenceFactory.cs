using ActiproSoftware.Text.Languages.DotNet.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for references.Add(assemblyName).
    /// </summary>
    internal static class SystemReferenceFactory
    {
        public static void Add(IAssemblyReferenceCollection references, string assemblyName)
        {
            references.Add(assemblyName);
        }
    }
}
