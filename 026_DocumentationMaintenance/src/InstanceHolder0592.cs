using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new SyntaxEditor().
    /// </summary>
    internal static class InstanceHolder0592
    {
        public static SyntaxEditor Create()
        {
            return new SyntaxEditor();
        }
    }
}
