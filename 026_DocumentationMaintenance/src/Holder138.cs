using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeDelegate.FullName.
    /// </summary>
    internal static class Holder138
    {
        public static string GetFullName(CodeDelegate codeDelegate)
        {
            return codeDelegate.FullName;
        }
    }
}
