using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for editor.IsSelectionMarginVisible = value.
    /// </summary>
    internal static class EditorFlagSetter
    {
        public static void Apply(SyntaxEditor editor, bool value)
        {
            editor.IsSelectionMarginVisible = value;
        }
    }
}
