using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeDelegate.DocComment.
    /// </summary>
    internal static class OptionGroup140
    {
        public static string GetDocComment(CodeDelegate codeDelegate)
        {
            return codeDelegate.DocComment;
        }
    }
}
