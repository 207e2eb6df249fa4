using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeNamespace.DocComment.
    /// </summary>
    internal static class SingletonHolder67
    {
        public static string GetDocComment(CodeNamespace codeNamespace)
        {
            return codeNamespace.DocComment;
        }
    }
}
