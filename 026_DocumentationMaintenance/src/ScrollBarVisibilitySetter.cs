using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for editor.HorizontalScrollBarVisibility = visibility.
    /// </summary>
    internal static class ScrollBarVisibilitySetter
    {
        public static void Apply(SyntaxEditor editor, ScrollBarVisibility visibility)
        {
            editor.HorizontalScrollBarVisibility = visibility;
        }
    }
}
