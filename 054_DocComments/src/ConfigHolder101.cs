using EnvDTE;

namespace DocComments
{
    /// <summary>
    /// Stands for dte.ActiveWindow.
    /// </summary>
    internal static class ConfigHolder101
    {
        public static Window CallVirtual(_DTE dte)
        {
            return dte.ActiveWindow;
        }
    }
}
