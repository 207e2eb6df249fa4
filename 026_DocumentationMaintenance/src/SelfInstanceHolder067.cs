using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for document.ActiveWindow.
    /// </summary>
    internal static class SelfInstanceHolder067
    {
        public static Window GetActiveWindow(Document document)
        {
            return document.ActiveWindow;
        }
    }
}
