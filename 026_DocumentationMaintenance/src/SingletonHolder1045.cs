using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeDelegate.Access.
    /// </summary>
    internal static class SingletonHolder1045
    {
        public static vsCMAccess GetAccess(CodeDelegate codeDelegate)
        {
            return codeDelegate.Access;
        }
    }
}
