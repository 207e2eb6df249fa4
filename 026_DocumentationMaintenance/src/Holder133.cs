using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for element.FullName.
    /// </summary>
    internal static class Holder133
    {
        public static string GetFullName(CodeElement element)
        {
            return element.FullName;
        }
    }
}
