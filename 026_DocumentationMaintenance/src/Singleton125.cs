using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new NavigableSymbolSelector().
    /// </summary>
    internal static class Singleton125
    {
        public static NavigableSymbolSelector Create()
        {
            return new NavigableSymbolSelector();
        }
    }
}
