using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeEnum.GetEndPoint(part).
    /// </summary>
    internal static class SelfHolder008
    {
        public static TextPoint GetEndPoint(CodeEnum codeEnum, vsCMPart part)
        {
            return codeEnum.GetEndPoint(part);
        }
    }
}
