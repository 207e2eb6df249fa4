using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for dte.MainWindow.
    /// </summary>
    internal static class WindowHandleProvider
    {
        public static Window GetMainWindow(_DTE dte)
        {
            return dte.MainWindow;
        }
    }
}
