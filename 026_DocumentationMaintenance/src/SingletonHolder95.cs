using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for editor.IsLineNumberMarginVisible = value.
    /// </summary>
    internal static class SingletonHolder95
    {
        public static void Apply(SyntaxEditor editor, bool value)
        {
            editor.IsLineNumberMarginVisible = value;
        }
    }
}
