/*
 * Static helpers each return a single member of a _DTE automation object, such as its solution,
 * active document, active window or undo context, so callers reach these through one class;
 * WindowHandleHelper does the same for a Window's HWnd.
 */
using System;
using EnvDTE;

namespace ErrorReporting
{
    internal static class DteAccessors
    {
        /// <summary>
        /// get_Properties is the accessor form of the indexed Properties property, taking the
        /// category and page that identify an options page.
        /// </summary>
        public static Properties GetProperties(_DTE source, string category, string page)
        {
            return source.get_Properties(category, page);
        }

        public static Commands GetCommands(_DTE source)
        {
            return source.Commands;
        }

        public static Documents GetDocuments(_DTE source)
        {
            return source.Documents;
        }

        public static EnvDTE.Windows GetWindows(_DTE source)
        {
            return source.Windows;
        }

        public static Solution GetSolution(_DTE source)
        {
            return source.Solution;
        }

        /// <summary>
        /// Returns ActiveDocument, the document that has focus, not an entry looked up from
        /// Documents.
        /// </summary>
        public static Document GetDocument(_DTE source)
        {
            return source.ActiveDocument;
        }

        public static Window GetWindow(_DTE source)
        {
            Window window = source.ActiveWindow;
            return window;
        }

        public static UndoContext GetUndoContext(_DTE source)
        {
            return source.UndoContext;
        }

        public sealed class WindowHandleHelper
        {
            public WindowHandleHelper()
            {
            }

            public static IntPtr GetHandle(Window window)
            {
                return window.HWnd;
            }
        }
    }
}
