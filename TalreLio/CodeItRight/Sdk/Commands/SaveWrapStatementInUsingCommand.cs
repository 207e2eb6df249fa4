/*
 * Rewrites a single statement, usually a declaration, as the resource of a C# using or Visual
 * Basic Using block. ProcessCommand reads the statement's text, trims it, strips a trailing C#
 * semicolon or a leading Visual Basic Dim, and surrounds it with the opening for the language.
 * WrapInUsing replaces the statement's span with that opening and inserts the closing at the start
 * of the line chosen by GetUsingEndLine, so the block runs to the last line of the enclosing
 * statement or member. The changed lines are then formatted. Language falls back to C# when
 * project information is missing.
 */
using System;
using EnvDTE;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Win32;

namespace TalreLio.CodeItRight.Sdk.Commands
{
  /// <summary>
  /// Command to save code changes when a Using statement should be added to the code
  /// </summary>
  internal class SaveWrapStatementInUsingCommand : SaveSingleFileAbstractCommand
  {
    #region Local Members

    /// <summary>
    /// Statement to wrap; its region, Parent and Member decide both where the opening replaces text
    /// and where the closing goes.
    /// </summary>
    private IStatement _statement;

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
    public SaveWrapStatementInUsingCommand(IStatement statement, IProjectFile projectFile)
    {
      _projectFile = projectFile;
      _statement = statement;

      _startOutputMessage = "\n  ------ Wrap statement in using operation started: ------\n\n";
      _succeedOutputMessage = "\n  ---------------------- Done ----------------------\n  Wrap statement in using operation was done successfully.\n";
      _failedOutputMessage = "\n  ---------------------- Done ----------------------\n  Wrap statement in using operation failed\n\n";
    }
    #endregion

    #region Public and protected Methods

    protected internal override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
    {
      IRegion statementRegion = GetStatementRegion(_statement, _projectFile);

      if(statementRegion != null) 
      {
        // The closing line is worked out from the code model's regions before any text is changed.
        int usingEndLine = GetUsingEndLine();

        // add output message
        _outputStrings.Add(OutputViewService.PrepareOutputText("  Wrapping statement in using ...\n" , _projectFile.FullName, statementRegion.StartLine, statementRegion.StartColumn));

        string usingText = GetUsingText();
        // The statement text is read before anything is changed so it can be put back inside the
        // opening.
        string statementText = GetStatementText(statementRegion, textDocument);
        string usingBlockText = GetUsingBlockText();
        string endUsingText = GetEndUsingText();

        if(usingText != null)
        {
          // For C# the statement "var r = Open();" becomes "using (var r = Open())", a line break
          // and "{"; for Visual Basic "Dim r As New Reader()" becomes "Using r As New Reader()".
          WrapInUsing(statementRegion, usingText + statementText + usingBlockText, 
            endUsingText, usingEndLine, 
            _projectFile, textDocument, ref documentWasChanged);
        }
      }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Returns the statement region
    /// </summary>
    private static IRegion GetStatementRegion(IStatement statement, IProjectFile projectFile)
    {
      // The statement is read as an IScope to get its region; a null statement yields null and the
      // command does nothing.
      IScope scope = statement;
      return scope != null ? scope.Region : null;
    }

    /// <summary>
    /// Insert text to make statement wraps into using
    /// </summary>
    private void WrapInUsing(IRegion statementRegion, string usingText, string endUsingText, int endUsingLine,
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
        // The start point sits at column 1 of the statement's first line so the later formatting
        // includes that whole line.
        startEditPoint.MoveToLineAndOffset(statementRegion.StartLine, 1);

        // The end point sits at the start of the closing line, so the closing text goes in ahead
        // of what that line already holds.
        endEditPoint.MoveToLineAndOffset(endUsingLine, 1);
        endEditPoint.StartOfLine();

        // replace the selected statement text with the using text
        SaveDocumentIDEHelperDecoratorProxy.ReplaceTextInRegion(textDocument, usingText, statementRegion.StartLine,
                                     statementRegion.StartColumn, statementRegion.EndLine, statementRegion.EndColumn,
                                     ref documentWasChanged);

        // insert the end using statement
        SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, endEditPoint, endUsingText);

        // format the code region
        IAmbienceAddInService ambienceAddInService =
          (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
        // Formatting covers from the statement's first line to the end edit point.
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
    /// Returns the appropriate line to place the end of the using statement
    /// </summary>
    private int GetUsingEndLine()
    {
      int usingEndLine = _statement.Region.EndLine + 1;
      IStatement parentStatement = _statement.Parent;
      if(parentStatement != null)
      {
        if(parentStatement.Region != null)
        {
          usingEndLine = parentStatement.Region.EndLine;
        }
      }
      else if(_statement.Member != null && 
        _statement.Member.Region != null)
      {
        usingEndLine = _statement.Member.Region.EndLine;
      }
      return usingEndLine;
    }

    /// <summary>
    /// Retrieves statement text
    /// </summary>
    private string GetStatementText(IRegion statementRegion, TextDocument textDocument)
    {
      string statementText = string.Empty;

      TextPoint startPoint = null;
      EditPoint startEditPoint = null;
      EditPoint endEditPoint = null;

      try
      {
        startPoint = textDocument.StartPoint;
        startEditPoint = startPoint.CreateEditPoint();
        endEditPoint = startPoint.CreateEditPoint();
        // Reading starts at column 1, so indentation is included and then removed by Trim.
        startEditPoint.MoveToLineAndOffset(statementRegion.StartLine, 1);

        endEditPoint.MoveToLineAndOffset(statementRegion.EndLine, statementRegion.EndColumn); 

        statementText = startEditPoint.GetText(endEditPoint);

        if(statementText != null)
        {
          statementText = statementText.Trim();
        }

        if(Language == ProjectLanguage.CSharp)
        {
          // Only a semicolon at the very end is dropped, and a text made of ";" alone is left as
          // it is.
          if(statementText != null && statementText.Length > 1 && statementText.EndsWith(";"))
          {
            // remove ';' character
            statementText = statementText.Substring(0, statementText.Length - 1);
          }
        }
        else if(Language == ProjectLanguage.VisualBasic)
        {
          // "Dim " is matched ignoring case; Substring(3) removes the three letters and Trim
          // removes the space that followed, while the length check ensures something comes after
          // it.
          if(statementText != null && statementText.Length > 4 && 
            statementText.StartsWith("Dim ", StringComparison.InvariantCultureIgnoreCase))
          {
            statementText = statementText.Substring(3).Trim();
          }
        }
      }
      finally
      {
        // Released in finally so the COM points are freed even if reading the text throws.
        MemoryUtil.ReleaseComObject(ref startEditPoint);
        MemoryUtil.ReleaseComObject(ref endEditPoint);
        MemoryUtil.ReleaseComObject(ref startPoint);
      }
      return statementText;
    }

    /// <summary>
    /// Retrieves the using text string
    /// </summary>
    private string GetUsingText()
    {
      // For a language other than C# or Visual Basic, this and the two methods below return empty
      // strings, so the statement is replaced by its own trimmed text and nothing is added at the
      // closing line.
      if(Language == ProjectLanguage.CSharp)
      {
        return "using (";
      }
      else if(Language == ProjectLanguage.VisualBasic)
      {
        return "Using ";
      }
      return string.Empty;
    }

    /// <summary>
    /// Retrieves the using block
    /// </summary>
    private string GetUsingBlockText()
    {
      // Visual Basic needs no block opener after the resource; C# closes the parenthesis and opens
      // a brace on the next line.
      if(Language == ProjectLanguage.CSharp)
      {
        return ")" + Environment.NewLine + "{";
      }
      return string.Empty;
    }

    /// <summary>
    /// Retrieves the end of the using statement
    /// </summary>
    private string GetEndUsingText()
    {
      // The closing ends with a line break so the text already on the closing line moves down
      // below it.
      if(Language == ProjectLanguage.CSharp)
      {
        return "}" + Environment.NewLine;
      }
      else if(Language == ProjectLanguage.VisualBasic)
      {
        return "End Using" + Environment.NewLine;
      }
      return string.Empty;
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
      }
    }
    #endregion
  }
}
