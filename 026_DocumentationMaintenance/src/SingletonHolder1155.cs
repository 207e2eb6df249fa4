using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeNamespace.Name.
    /// </summary>
    internal static class SingletonHolder1155
    {
        public static string GetName(CodeNamespace codeNamespace)
        {
            return codeNamespace.Name;
        }
    }
}
