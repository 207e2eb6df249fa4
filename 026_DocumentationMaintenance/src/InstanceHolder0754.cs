using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for editor.VerticalScrollBarVisibility = visibility.
    /// </summary>
    internal static class InstanceHolder0754
    {
        public static void Apply(SyntaxEditor editor, ScrollBarVisibility visibility)
        {
            editor.VerticalScrollBarVisibility = visibility;
        }
    }
}
