using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for editor.IsDelimiterHighlightingEnabled = value.
    /// </summary>
    internal static class Marker123
    {
        public static void Apply(SyntaxEditor editor, bool value)
        {
            editor.IsDelimiterHighlightingEnabled = value;
        }
    }
}
