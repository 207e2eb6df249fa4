/*
 * Wraps a run of statements, or an empty spot inside a block, in a C# lock or a Visual Basic
 * SyncLock. GetStartRegion picks the span: from the first to the last statement when statements
 * are given, otherwise a zero-width point at column 1 of the line after the block's opening.
 * GetLockText and GetEndLockText build the opening and closing for the project language, and when
 * there are no statements the opening already holds the closing so an empty lock goes in as one
 * piece. WrapInLock inserts the opening at the span start, adds the closing after the last line
 * when statements exist, then formats the affected lines.
 */
using System;
using EnvDTE;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Win32;
using System.Text;

namespace TalreLio.CodeItRight.Sdk.Commands
{
  /// <summary>
  /// Command to save code changes when a lock statement should be added into the code
  /// </summary>
  internal class SaveWrapStatementInLockCommand : SaveSingleFileAbstractCommand
  {
    #region Local Members

    /// <summary>
    /// Block used only when no statements are given; its region locates where an empty lock is
    /// inserted.
    /// </summary>
    private IBlock _outerBlock;
    /// <summary>
    /// Statements to enclose; the first item supplies the span's start and the last its end.
    /// </summary>
    private StatementCollection _statementsToWrap;
    /// <summary>
    /// Expression written as given between the lock parentheses or after SyncLock.
    /// </summary>
    private string _lockObjectName;

    /// <summary>
    /// Falls back to C# when there is no project file or project; for any other language both lock
    /// texts below hold only line breaks.
    /// </summary>
    ProjectLanguage Language
    {
      get
      {
        if(_projectFile != null && _projectFile.Project != null)
        {
          return _projectFile.Project.Language;
        }
        else
        {
          return ProjectLanguage.CSharp;
        }
      }
    }
    #endregion

    #region ContstructorMethod

    /// <summary>
    /// Constructor
    /// </summary>
    public SaveWrapStatementInLockCommand(IBlock outerBlock, StatementCollection statementsToWrap, IProjectFile projectFile, string lockObjectName)
    {
      _projectFile = projectFile;
      _outerBlock = outerBlock;
      _statementsToWrap = statementsToWrap;
      _lockObjectName = lockObjectName;

      _startOutputMessage = "\n  ------ Wrap statement in lock operation started: ------\n\n";
      _succeedOutputMessage = "\n  ---------------------- Done ----------------------\n  Wrap statement in lock operation was done successfully.\n";
      _failedOutputMessage = "\n  ---------------------- Done ----------------------\n  Wrap statement in lock operation failed\n\n";
    }
    #endregion

    #region Public and protected Methods

    protected internal override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
    {
      IRegion startRegion = GetStartRegion(_outerBlock, _statementsToWrap, _projectFile);

      // A null span means neither statements nor a block region were available, so nothing is
      // written or reported.
      if(startRegion != null) 
      {
        // add output message
        _outputStrings.Add(OutputViewService.PrepareOutputText("  Wrapping statement in lock ...\n" , _projectFile.FullName, startRegion.StartLine, startRegion.StartColumn));

        string lockText = GetLockText();
        string endLockText = GetEndLockText();

        if(lockText != null)
        {
          WrapInLock(startRegion, lockText, endLockText, _projectFile, textDocument, ref documentWasChanged);
        }
      }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Retrieves start region based on the block/collection of statement received
    /// </summary>
    private IRegion GetStartRegion(IBlock outerBlock, StatementCollection statementsToWrap, IProjectFile projectFile)
    {
      IRegion startRegion = null;
      // determine region
      if (statementsToWrap != null && statementsToWrap.Count > 0)
      {
        IRegion region = statementsToWrap[0].Region;
        IRegion endRegion = statementsToWrap[statementsToWrap.Count - 1].Region;

        if(region != null)
        {
          // The span starts from the first statement's region and its end is stretched to the last
          // statement's end; with one statement both are the same region, and a null last region
          // leaves the span on the first statement alone.
          startRegion = region.Clone();

          if(endRegion != null)
          {
            startRegion.EndColumn = endRegion.EndColumn;
            startRegion.EndLine = endRegion.EndLine;
            startRegion.EndOffset = endRegion.EndOffset;
          }
        }
      }
      else if(outerBlock != null && outerBlock.Region != null)
      {
        // outer block
        startRegion = outerBlock.Region.Clone();

        if(Language == ProjectLanguage.VisualBasic && 
           startRegion.StartLine == startRegion.EndLine &&
           startRegion.StartColumn == startRegion.EndColumn)
        {
          // this is matching a property lets keep it zero length by placing it 
          // at column 1 were the end of the line is.
          startRegion.StartColumn = 1;
          startRegion.EndColumn = 1;
        }
        else
        {
          // move start area to after the block opening brace
          startRegion.StartLine = startRegion.StartLine + 1;
          startRegion.StartColumn = 1;
          startRegion.EndColumn = 1;
        }
      }
      return startRegion;
    }

    /// <summary>
    /// Insert text to make statement wraps into some lock
    /// </summary>
    private void WrapInLock(IRegion statementsRegion, string lockText, string endLockText, 
      IProjectFile projectFile, TextDocument textDocument, 
      ref bool documentWasChanged)
    {
      TextPoint startPoint = null;
      EditPoint startEditPoint = null;
      EditPoint endEditPoint = null;

      try
      {
        startPoint = textDocument.StartPoint;
        startEditPoint = startPoint.CreateEditPoint();
        endEditPoint = startPoint.CreateEditPoint();
        // The start point goes to the beginning of the first line and the end point to the end of
        // the last line, so the formatting below covers whole lines rather than only the statement
        // span.
        startEditPoint.MoveToLineAndOffset(statementsRegion.StartLine, 1);
        startEditPoint.StartOfLine();

        endEditPoint.MoveToLineAndOffset(statementsRegion.EndLine, statementsRegion.EndColumn);
        endEditPoint.EndOfLine();

        // insert start statement into document
        SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, lockText, statementsRegion.StartLine,
                                     statementsRegion.StartColumn, true, ref documentWasChanged);

        // insert end statement if we have statements to wrap
        if(_statementsToWrap != null && _statementsToWrap.Count > 0)
          SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, endEditPoint, endLockText);

        // format the code region
        IAmbienceAddInService ambienceAddInService =
          (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
        // The formatter service is fetched from the service manager here and formats from the
        // start of the first wrapped line to the end edit point.
        ambienceAddInService.FormatRegionInTextDocument(startEditPoint, endEditPoint);
      }
      finally
      {
        MemoryUtil.ReleaseComObject(ref startEditPoint);
        MemoryUtil.ReleaseComObject(ref endEditPoint);
        MemoryUtil.ReleaseComObject(ref startPoint);
      }
    }

    /// <summary>
    /// Retrieves lock text
    /// </summary>
    private string GetLockText()
    {
      // For C# with lock object _sync the opening is "lock (_sync)", a line break, "{" and a line
      // break; for Visual Basic it is "SyncLock _sync" and a line break.
      StringBuilder startText = new StringBuilder();

      if(Language == ProjectLanguage.CSharp)
      {
        startText.Append("lock (");
        startText.Append(_lockObjectName);
        startText.Append(")");
        startText.Append(Environment.NewLine);
        startText.Append("{");
      }
      else if(Language == ProjectLanguage.VisualBasic)
      {
        startText.Append("SyncLock ");
        startText.Append(_lockObjectName);
      }
      startText.Append(Environment.NewLine);

      // With no statements the closing is appended here, so the single insertion produces a
      // complete empty lock and WrapInLock skips its second insertion.
      if(_statementsToWrap == null || _statementsToWrap.Count == 0)
        startText.Append(GetEndLockText());

      return startText.ToString();
    }

    /// <summary>
    /// Retrieve end lock text
    /// </summary>
    private string GetEndLockText()
    {
      StringBuilder text = new StringBuilder();

      // With statements the closing starts with a line break after the last statement's line;
      // without them it ends with one so following code keeps its own line. For C# with statements
      // this gives a line break followed by "}".
      if(_statementsToWrap != null && _statementsToWrap.Count > 0)
      {
        text.Append(Environment.NewLine);
      }
      if(Language == ProjectLanguage.CSharp)
        text.Append("}");
      else if(Language == ProjectLanguage.VisualBasic)
        text.Append("End SyncLock");
      if(_statementsToWrap == null || _statementsToWrap.Count == 0)
      {
        text.Append(Environment.NewLine);
      }

      return text.ToString();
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

        // Clearing the statements and block after the base cleanup drops this command's references
        // to the code model.
        this._statementsToWrap = null;
        this._outerBlock = null;
      }
    }
    #endregion
  }
}
