using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for selector.SyntaxEditor = editor.
    /// </summary>
    internal static class StaticHolder82
    {
        public static void SetSyntaxEditor(NavigableSymbolSelector selector, SyntaxEditor editor)
        {
            selector.SyntaxEditor = editor;
        }
    }
}
