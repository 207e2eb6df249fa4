using ActiproSoftware.Text.Languages.DotNet.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for projectAssembly.AssemblyReferences.
    /// </summary>
    internal static class Marker141
    {
        public static IAssemblyReferenceCollection GetAssemblyReferences(IProjectAssembly projectAssembly)
        {
            return projectAssembly.AssemblyReferences;
        }
    }
}
