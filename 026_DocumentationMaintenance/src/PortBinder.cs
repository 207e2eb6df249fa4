using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeDelegate.Parameters.
    /// </summary>
    internal static class PortBinder
    {
        public static CodeElements GetParameters(CodeDelegate codeDelegate)
        {
            return codeDelegate.Parameters;
        }
    }
}
