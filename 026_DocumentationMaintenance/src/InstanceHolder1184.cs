using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeEnum.DocComment.
    /// </summary>
    internal static class InstanceHolder1184
    {
        public static string GetDocComment(CodeEnum codeEnum)
        {
            return codeEnum.DocComment;
        }
    }
}
