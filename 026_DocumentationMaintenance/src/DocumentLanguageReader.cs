using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for document.Language.
    /// </summary>
    internal static class DocumentLanguageReader
    {
        public static string GetLanguage(Document document)
        {
            return document.Language;
        }
    }
}
