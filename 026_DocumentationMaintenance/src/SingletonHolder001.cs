using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for document.FullName.
    /// </summary>
    internal static class SingletonHolder001
    {
        public static string GetFileName(Document document)
        {
            return document.FullName;
        }
    }
}
