/*
 * Exposes the host's EnvDTE and EnvDTE80 automation objects, along with text-editing helpers for
 * project files, open text documents and edit points. A caller first gets a TextDocument, either
 * from a file name or from an IProjectFile. It can then format, delete, insert or replace text
 * between EditPoint pairs, and it can add, open, save, close or navigate to files.
 */
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection.CompilationUnit;
using TalreLio.CodeObjectModel.Reflection.CompilationUnit.ExpressionBody;
using TalreLio.CodeObjectModel.Reflection.CompilationUnit.ExpressionBody.CreateExpression;
using TalreLio.CodeObjectModel.Reflection.CompilationUnit.ExpressionBody.InvocationExpression;
using TalreLio.CodeObjectModel.Reflection.CompilationUnit.ExpressionBody.PrimaryExpression;
using TalreLio.CodeObjectModel.Reflection.DeclarationBody;
using TalreLio.CodeObjectModel.Reflection.DeclarationBody.Members;
using TalreLio.CodeObjectModel.Reflection.Solution;

namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IAmbienceAddInService
    {
        DTE2 ApplicationObject { get; }

        AddIn AddInInstance { get; }

        string DefaultKeyboardSchema { get; set; }

        // Text documents

        TextDocument GetOpenedTextDocument(string fileName);

        TextDocument GetTextDocument(IProjectFile projectFile);

        string GetFullNameWithoutGlobal(string fullName);

        void FormatProjectFileRegion(IProjectFile projectFile, IRegion region);

        void FormatProjectFile(IProjectFile projectFile);

        /// <summary>
        /// The region is a start line and column paired with an end line and column in the given
        /// document.
        /// </summary>
        void FormatTextDocumentRegion(TextDocument textDocument, int startLine, int startColumn, int endLine, int endColumn);

        void FormatRegionInTextDocument(EditPoint startPoint, EditPoint endPoint);

        void DeleteRegionInTextDocument(EditPoint startPoint, EditPoint endPoint);

        void InsertTextInTextDocument(EditPoint startPoint, string insertedText);

        void ReplaceRegionInTextDocument(EditPoint startPoint, EditPoint endPoint, string insertedText);

        ProjectItem AddProjectItemFromFile(Project currentProjectDTE, string filePath);

        Document OpenFileInActiveDocument(string filePath);

        bool SaveAndCloseDocument(TextDocument textDocument);

        void NavigateToProjectFileLine(string fileName, int line);

        string GetIDEProjectFileName(Project projectIDE);

        int GetCSharpTabSize(int defaultValue);

        /// <summary>
        /// The language selects which setting is read, and defaultValue is the fallback;
        /// GetCSharpTabSize takes only the fallback.
        /// </summary>
        int GetTabSize(int defaultValue, string language);
    }
}
