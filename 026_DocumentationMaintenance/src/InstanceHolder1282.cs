using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for editor.Document.
    /// </summary>
    internal static class InstanceHolder1282
    {
        public static EditorDocument GetDocument(SyntaxEditor editor)
        {
            return editor.Document;
        }
    }
}
