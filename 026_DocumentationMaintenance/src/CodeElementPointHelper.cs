using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeNamespace.GetStartPoint(part).
    /// </summary>
    internal static class CodeElementPointHelper
    {
        public static TextPoint GetStartPoint(CodeNamespace codeNamespace, vsCMPart part)
        {
            return codeNamespace.GetStartPoint(part);
        }
    }
}
