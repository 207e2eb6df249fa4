using EnvDTE;

namespace TalreLio.Core.Wrappers
{
    /// <summary>
    /// The IDE automation object's properties, read in one place.
    /// </summary>
    public static class DTEWrapper
    {
        public static Document GetActiveDocument(_DTE dte)
        {
            return dte.ActiveDocument;
        }

        public static Window GetActiveWindow(_DTE dte)
        {
            return dte.ActiveWindow;
        }

        public static EnvDTE.Commands GetCommands(_DTE dte)
        {
            return dte.Commands;
        }

        public static Documents GetDocuments(_DTE dte)
        {
            return dte.Documents;
        }

        public static Window GetMainWindow(_DTE dte)
        {
            return dte.MainWindow;
        }

        public static Properties GetProperties(_DTE dte, string category, string page)
        {
            return dte.get_Properties(category, page);
        }

        public static Solution GetSolution(_DTE dte)
        {
            return dte.Solution;
        }

        public static UndoContext GetUndoContext(_DTE dte)
        {
            return dte.UndoContext;
        }

        public static EnvDTE.Windows GetWindows(_DTE dte)
        {
            return dte.Windows;
        }
    }
}
