using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeNamespace.FullName.
    /// </summary>
    internal static class MentionResolver
    {
        public static string GetName(CodeNamespace codeNamespace)
        {
            return codeNamespace.FullName;
        }
    }
}
