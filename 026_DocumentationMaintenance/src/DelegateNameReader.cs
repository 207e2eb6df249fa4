using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeDelegate.FullName.
    /// </summary>
    internal static class DelegateNameReader
    {
        public static string GetFullName(CodeDelegate2 codeDelegate)
        {
            return codeDelegate.FullName;
        }
    }
}
