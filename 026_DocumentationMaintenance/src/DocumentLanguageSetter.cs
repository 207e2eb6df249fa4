using ActiproSoftware.Text;
using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for document.Language = language.
    /// </summary>
    internal static class DocumentLanguageSetter
    {
        public static void Set(EditorDocument document, ISyntaxLanguage language)
        {
            document.Language = language;
        }
    }
}
