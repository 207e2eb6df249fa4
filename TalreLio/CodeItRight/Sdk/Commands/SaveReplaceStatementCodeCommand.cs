/*
 * Replaces one statement's source text with new text and reformats the changed range. The
 * constructor takes the project file from the statement's member and clones the statement's
 * region. ProcessCommand, given non-empty text, deletes the region, inserts the new text at the
 * same place, formats between the two edit points, releases them, and records an output line at
 * the statement's original start.
 */
using EnvDTE;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Commands
{
  /// <summary>
  /// Command to save statement code changes into the given document
  /// </summary>
  internal class SaveReplaceStatementCodeCommand : SaveSingleFileAbstractCommand
  {
    #region Local Members
    private IStatement _statement;
    private string _textToInsert;
    private IRegion _regionToInsert;
    #endregion

    #region Constructor

    /// <summary>
    /// Constructor receives the statement and the text to replace it with
    /// </summary>
    public SaveReplaceStatementCodeCommand(IStatement statement, string newStatementText)
    {
      // The project file is reached through the statement's member; when the statement has no
      // member, _projectFile is not assigned here.
      if(statement != null && statement.Member != null)
      {
        _projectFile = statement.Member.ProjectFile;
      }
      _statement = statement;
      _textToInsert = newStatementText;
      // The region is cloned up front and used later as the span to delete.
      _regionToInsert = statement.Region.Clone();

      _startOutputMessage = "\n  ------ Add code into the statement operation started: ------\n\n";
      _succeedOutputMessage = "\n  ---------------------- Done ----------------------\n  Add code into the statement operation was done successfully.\n";
      _failedOutputMessage = "\n  ---------------------- Done ----------------------\n  Add code into the statement operation failed\n\n";
    }
    #endregion

    #region Public Methods

    protected internal override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
    {
      // Unlike the member replacement command, empty text is rejected here, so the statement is
      // never deleted without a replacement.
      if (_textToInsert != null && _textToInsert.Length > 0)
      {
        // replace the statement

        // remove the statement's text from the document
        IRegion region = _regionToInsert;
        if(region != null)
        {
          // determine offset for output
          int startLine = region.StartLine;
          int startColumn = region.StartColumn;
          int endLine = region.EndLine;
          int endColumn = region.EndColumn;

          EditPoint startPoint = textDocument.StartPoint.CreateEditPoint();
          startPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);
          EditPoint endPoint = textDocument.StartPoint.CreateEditPoint();
          endPoint.MoveToLineAndOffset(region.EndLine, region.EndColumn);
          try
          {
            SaveDocumentIDEHelperDecoratorProxy.DeleteTextInRegion(textDocument, startPoint, endPoint);

            // insert the new text
            SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, endPoint, _textToInsert);

            // Formatting runs after every replacement; this command has no switch to skip it.
            _ambienceAddInService.FormatRegionInTextDocument(startPoint, endPoint);
          }
          finally
          {
            // Released in finally so the COM points are freed even if an edit throws.
            MemoryUtilProxy.ReleaseComObject(ref startPoint);
            MemoryUtilProxy.ReleaseComObject(ref endPoint);
          }
          // Reports the position read before editing, the statement's original start.
          _outputStrings.Add(OutputViewService.PrepareOutputText("  Adding code into the statement ...\n", _projectFile.FullName, startLine, startColumn));
        }
      }
    }
    #endregion

    #region Dispose

    /// <summary>
    /// Free all allocated resources
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        base.Dispose(disposing);

        this._statement = null;
        this._textToInsert = null;
      }
    }
    #endregion
  }
}
