using EnvDTE;

namespace DocComments
{
    /// <summary>
    /// Stands for dte.MainWindow.
    /// </summary>
    internal static class JadeLynxHolder
    {
        public static Window Invoke(_DTE dte)
        {
            return dte.MainWindow;
        }
    }
}
