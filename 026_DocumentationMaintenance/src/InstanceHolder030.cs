using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for element.Name.
    /// </summary>
    internal static class InstanceHolder030
    {
        public static string GetName(CodeElement element)
        {
            return element.Name;
        }
    }
}
