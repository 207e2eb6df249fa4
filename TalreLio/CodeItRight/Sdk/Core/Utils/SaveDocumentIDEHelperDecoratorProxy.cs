/*
 * Inserts, replaces and deletes text in an IDE text document, and gets the opened document for a
 * project file, by forwarding each call to SaveDocumentIDEHelperDecorator. Positions are given
 * either as edit points or as begin and end line and column numbers. The line-based overloads take
 * documentWasChanged by reference, so the helper can report whether the document was modified.
 * Arguments are passed in the same order as they arrive.
 */
namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    using EnvDTE;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Refactoring.Utils;

    public sealed class SaveDocumentIDEHelperDecoratorProxy
    {
        private SaveDocumentIDEHelperDecoratorProxy()
        { }

        public static void InsertTextInRegion(TextDocument textDocument, EditPoint startPoint, string insertedText)
        {
            SaveDocumentIDEHelperDecorator.InsertTextInRegion(textDocument, startPoint, insertedText);
        }

        public static void InsertTextInRegion(TextDocument textDocument, string newText, int beginLine,
            int beginColumn, ref bool documentWasChanged)
        {
            // This overload passes false for the format flag, which the caller cannot set here.
            SaveDocumentIDEHelperDecorator.InsertTextInRegion(textDocument, newText, beginLine, beginColumn, false, ref documentWasChanged);
        }

        public static void InsertTextInRegion(TextDocument textDocument, string newText, int beginLine,
            int beginColumn, bool format, ref bool documentWasChanged)
        {
            SaveDocumentIDEHelperDecorator.InsertTextInRegion(textDocument, newText, beginLine, beginColumn, format, ref documentWasChanged);
        }

        /// <summary>
        /// Without a format argument, this overload calls the helper's overload that also has none,
        /// rather than passing false.
        /// </summary>
        public static void ReplaceTextInRegion(TextDocument textDocument,
            string newText, int beginLine, int beginColumn, int endLine, int endColumn,
            ref bool documentWasChanged)
        {
            SaveDocumentIDEHelperDecorator.ReplaceTextInRegion(textDocument, newText, beginLine, beginColumn,
                endLine, endColumn, ref documentWasChanged);
        }

        public static void ReplaceTextInRegion(TextDocument textDocument,
            string newText, int beginLine, int beginColumn, int endLine, int endColumn,
            bool format, ref bool documentWasChanged)
        {
            SaveDocumentIDEHelperDecorator.ReplaceTextInRegion(textDocument, newText, beginLine, beginColumn,
                endLine, endColumn, format, ref documentWasChanged);
        }

        public static void DeleteTextInRegion(TextDocument textDocument, int beginLine, int beginColumn,
            int endLine, int endColumn, ref bool documentWasChanged)
        {
            SaveDocumentIDEHelperDecorator.DeleteTextInRegion(textDocument, beginLine, beginColumn, endLine, endColumn, ref documentWasChanged);
        }

        /// <summary>
        /// Deleting by edit points reports no change flag.
        /// </summary>
        public static void DeleteTextInRegion(TextDocument textDocument, EditPoint startPoint, EditPoint endPoint)
        {
            SaveDocumentIDEHelperDecorator.DeleteTextInRegion(textDocument, startPoint, endPoint);
        }

        /// <summary>
        /// Returns whatever the helper finds as the opened text document for the project file.
        /// </summary>
        public static TextDocument GetOpenedTextDocument(IProjectFile projectFile)
        {  
            return SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(projectFile);
        }
    }
}
