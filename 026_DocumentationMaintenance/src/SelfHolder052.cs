using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for codeClass.FullName.
    /// </summary>
    internal static class SelfHolder052
    {
        public static string GetFullName(CodeClass2 codeClass)
        {
            return codeClass.FullName;
        }
    }
}
