/*
 * Deletes one line of an IDE text document through SaveDocumentIDEHelper, reporting any change
 * through the ref flag.
 */
namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    using EnvDTE;
    using TalreLio.Refactoring.Utils;

    public sealed class SaveDocumentIDEHelperProxy
    {
        private SaveDocumentIDEHelperProxy()
        { }
        
        public static void DeleteLine(TextDocument textDocument, int line, ref bool documentWasChanged)
        {
            SaveDocumentIDEHelper.DeleteLine(textDocument, line, ref documentWasChanged);
        }
    }
}
