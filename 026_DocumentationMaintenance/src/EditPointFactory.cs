using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for textDocument.CreateEditPoint(textPoint).
    /// </summary>
    internal static class EditPointFactory
    {
        public static EditPoint Invoke(TextDocument textDocument, TextPoint textPoint)
        {
            return textDocument.CreateEditPoint(textPoint);
        }
    }
}
