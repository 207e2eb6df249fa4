using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for editor.IsCurrentLineHighlightingEnabled = value.
    /// </summary>
    internal static class SelfInstanceHolder075
    {
        public static void Apply(SyntaxEditor editor, bool value)
        {
            editor.IsCurrentLineHighlightingEnabled = value;
        }
    }
}
