using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for editor.WordWrapMode = mode.
    /// </summary>
    internal static class WordWrapModeSetter
    {
        public static void Apply(SyntaxEditor editor, WordWrapMode mode)
        {
            editor.WordWrapMode = mode;
        }
    }
}
