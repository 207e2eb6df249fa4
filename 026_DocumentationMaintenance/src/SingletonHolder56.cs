using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for dte.FullName.
    /// </summary>
    internal static class SingletonHolder56
    {
        public static string GetFullName(DTE2 dte)
        {
            return dte.FullName;
        }
    }
}
