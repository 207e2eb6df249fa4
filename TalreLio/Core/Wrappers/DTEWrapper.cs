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

        internal sealed class DispReferencesEvents
        {
            private static System.Type _typeoftype;

            private static System.Reflection.EventInfo _referenceaddedevent;

            private static System.Reflection.EventInfo _referenceremovedevent;

            public static System.Type ReferencesEventsType()
            {
                if (_typeoftype is null)
                {
                    _typeoftype = ErrorReporting.VsLangProjAssembly.GetAssembly().GetType("VSLangProj._dispReferencesEvents_Event");
                }

                return _typeoftype;
            }

            public static System.Reflection.EventInfo ReferenceAddedEvent()
            {
                if (_referenceaddedevent is null)
                {
                    _referenceaddedevent = ReferencesEventsType().GetEvent("ReferenceAdded", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                }

                return _referenceaddedevent;
            }

            public static System.Reflection.EventInfo ReferenceRemovedEvent()
            {
                if (_referenceremovedevent is null)
                {
                    _referenceremovedevent = ReferencesEventsType().GetEvent("ReferenceRemoved", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                }

                return _referenceremovedevent;
            }
        }
    }
}
