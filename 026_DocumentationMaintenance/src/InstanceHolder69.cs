using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeEnum.Access.
    /// </summary>
    internal static class InstanceHolder69
    {
        public static vsCMAccess GetAccess(CodeEnum codeEnum)
        {
            return codeEnum.Access;
        }
    }
}
