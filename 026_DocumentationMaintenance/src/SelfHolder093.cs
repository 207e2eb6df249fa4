using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeEvent.Parent.
    /// </summary>
    internal static class SelfHolder093
    {
        public static object GetCodeElementFromEvent(CodeEvent codeEvent)
        {
            return codeEvent.Parent;
        }
    }
}
