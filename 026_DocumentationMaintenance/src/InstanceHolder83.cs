using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for editor.IsOutliningMarginVisible = value.
    /// </summary>
    internal static class InstanceHolder83
    {
        public static void Apply(SyntaxEditor editor, bool value)
        {
            editor.IsOutliningMarginVisible = value;
        }
    }
}
