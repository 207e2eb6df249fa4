/*
 * Replaces a region of a document with new member code and can reformat the result. The
 * constructor clones the given region; ProcessCommand moves two edit points to the region's start
 * and end, deletes the text between them, inserts the new text at the end point, formats up to the
 * end of that line when ShouldFormat is set, releases both points, and adds an output line at the
 * region's start. Nothing happens when the text or the region is null.
 */
using EnvDTE;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Commands
{
  /// <summary>
  /// Command to save a given member changes into the given document
  /// </summary>
  internal class SaveReplaceMemberCodeCommand : SaveSingleFileAbstractCommand
  {
    #region Local Members

    /// <summary>
    /// Defaults to true, so a caller must set ShouldFormat to false before ProcessCommand runs to
    /// keep the inserted text as given.
    /// </summary>
    bool _shouldFormat = true;

    public bool ShouldFormat
    {
      get { return _shouldFormat; }
      set { _shouldFormat = value; }
    }

    private string _textToInsert;
    /// <summary>
    /// Clone of the region passed in, or null when none was given, in which case ProcessCommand
    /// does nothing.
    /// </summary>
    private IRegion _regionToInsert;
    #endregion

    #region Constructor

    /// <summary>
    /// Constructor receives the text to insert into the given member
    /// </summary>
    public SaveReplaceMemberCodeCommand(IProjectFile projectFile, IRegion region, string newCodeText)
    {
      _projectFile = projectFile;

      _textToInsert = newCodeText;
      if (region != null)
      {
        _regionToInsert = region.Clone();
      }

      _startOutputMessage = "\n  ------ Replace member code operation started: ------\n\n";
      _succeedOutputMessage = "\n  ---------------------- Done ----------------------\n  Replace member code operation was done successfully.\n";
      _failedOutputMessage = "\n  ---------------------- Done ----------------------\n  Replace member code operation failed\n\n";
    }
    #endregion

    #region Public Methods

    protected internal override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
    {
      // An empty string passes this check, so the command then only deletes the region.
      if (_textToInsert != null)
      {
        // replace current member

        // remove the member's text from the document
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
            // Deletion comes before insertion, so the new text lands where the old member started.
            SaveDocumentIDEHelperDecoratorProxy.DeleteTextInRegion(textDocument, startPoint, endPoint);

            // insert the new text
            SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, endPoint, _textToInsert);

            if(_shouldFormat)
            {
              // Extending to the end of the line makes the formatter cover the whole last line
              // rather than stopping partway through it.
              endPoint.EndOfLine();
              _ambienceAddInService.FormatRegionInTextDocument(startPoint, endPoint);
            }
          }
          finally
          {
            // Released in finally so the COM points are freed even if deleting, inserting or
            // formatting throws.
            MemoryUtilProxy.ReleaseComObject(ref startPoint);
            MemoryUtilProxy.ReleaseComObject(ref endPoint);
          }
          // Uses the line and column read before the edit, which are the region's original start.
          _outputStrings.Add(OutputViewService.PrepareOutputText("  Replacing member code ...\n", _projectFile.FullName, startLine, startColumn));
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

        this._textToInsert = null;
      }
    }
    #endregion
  }
}
