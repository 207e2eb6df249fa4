using EnvDTE;

namespace DocComments
{
    /// <summary>
    /// Stands for dte.ActiveDocument: the document active in the environment, or null.
    /// </summary>
    internal static class MantleHolder
    {
        public static Document Invoke(_DTE dte)
        {
            return dte.ActiveDocument;
        }

        public static Document CallVirtual(_DTE dte)
        {
            return dte.ActiveDocument;
        }
    }
}
