using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeEnum.FullName.
    /// </summary>
    internal static class GlyphMarker18
    {
        public static string GetFullName(CodeEnum codeEnum)
        {
            return codeEnum.FullName;
        }
    }
}
