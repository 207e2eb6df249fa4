using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeDelegate.GetEndPoint(part).
    /// </summary>
    internal static class OptionGroup80
    {
        public static TextPoint GetEndPoint(CodeDelegate codeDelegate, vsCMPart part)
        {
            return codeDelegate.GetEndPoint(part);
        }
    }
}
