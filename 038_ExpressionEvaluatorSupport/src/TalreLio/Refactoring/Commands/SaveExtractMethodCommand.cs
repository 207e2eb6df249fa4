using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;
using TalreLio.Refactoring.Utils;
using TalreLio.Core.Win32;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;

namespace TalreLio.Refactoring.Commands
{
  /// <summary>
  /// Command that performs an extract-method edit on one file: inserts the new method after the
  /// current member, removes the selection and moved declarations, and replaces them with a call.
  /// The file is backed up first and restored on any failure.
  /// </summary>
  public class SaveExtractMethodCommand : AbstractCommand
  {
    #region Member variables

    private IClassInterface declaringTypeParent;

    private IProjectFile file;

    private string methodStart = String.Empty;
    private string methodName = String.Empty;

    private IMember member;
    private IMethod method;

    /// <summary>
    /// The first two Hashtables and declaringTypeParent are only assigned here; they are not read
    /// in this class.
    /// </summary>
    private Hashtable locMethodLocVariables = new Hashtable();
    private Hashtable methodStartLocVariables = new Hashtable();
    /// <summary>
    /// Declarations of the parent variables, written in front of the call in the calling member.
    /// </summary>
    private StringCollection methodParameters = new StringCollection();
    /// <summary>
    /// Declarations of the new method variables, written at the top of the new method body.
    /// </summary>
    private StringCollection methodStartParameters = new StringCollection();

    private OutputViewItemCollection extractMethodItems = new OutputViewItemCollection();
    private IRegion region;
    private IParameter returnParam;

    /// <summary>
    /// When true, the call is written as a declaration with the return parameter's type, not as a
    /// plain assignment.
    /// </summary>
    private bool callWithDeclaration = false;
    /// <summary>
    /// Only consulted for Visual Basic in InsertMethodCall; it suppresses the line break before the
    /// call.
    /// </summary>
    private bool disableInsertNewLine = false;

    private MemberChildListDictionary newMethodVars;
    private MemberChildListDictionary parentVars;

    private IAmbienceAddInService ambienceAddIn;
    private IParserService parserService;
    private OutputViewService outView;
    private AmbienceReflectionDecorator ambience;

    #endregion

    public SaveExtractMethodCommand(
      IMember member, IMethod newMethod, IRegion selectedRegion,
      MemberChildListDictionary newMethodVariables,
      MemberChildListDictionary newParentVariables,
      IParameter returnParameter, bool callWithDeclaration,
      bool disableInsertNewLine)
    {
      // The member's parent is cast without a check, so a member whose parent is not an
      // IClassInterface throws here.
      this.declaringTypeParent = (IClassInterface)member.Parent;
      this.member = member;
      this.method = newMethod;
      this.methodName = ((IClassContent)newMethod).Name;
      this.region = selectedRegion;
      this.file = member.ProjectFile;
      this.newMethodVars = newMethodVariables;
      this.parentVars = newParentVariables;
      this.returnParam = returnParameter;
      this.callWithDeclaration = callWithDeclaration;
      this.disableInsertNewLine = disableInsertNewLine;

      parserService =
        (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
      ambienceAddIn =
        (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
      outView =
        (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
      // The ambience is chosen per file, so the generated syntax follows the file's language.
      ambience = AmbienceService.CurrentAmbience(file);
    }

    protected virtual HistoryItemOperation CurrentOperation
    {
      get { return HistoryItemOperation.ExtractMethod; }
    }

    protected virtual string OutputMessageStart
    {
      get { return "\n  ------ Extract Method operation started: ------\n\n"; }
    }

    protected virtual string OutputMessageSucceedDone
    {
      get { return "\n  ---------------------- Done ----------------------\n  Extract Method operation was done successfully.\n"; }
    }

    protected virtual string OutputMessageFailedDone
    {
      get { return "\n  ---------------------- Done ----------------------\n  Extract Method operation failed\n"; }
    }

    protected virtual string OutputMessageInsertMethod
    {
      get { return "  Inserted new method '{0}' ...\n"; }
    }

    protected virtual string OutputMessageInsertMethodDescription
    {
      get { return "  Inserted new method in file '{0}' at line {1}, col {2} ..."; }
    }

    public override void Run()
    {
      outView.Clear();
      outView.AddRow(OutputMessageStart);

      // Becomes true once any helper has changed the document. UndoAndPop receives it, so the
      // rollback can tell an untouched document from a modified one.
      bool clearStack = false;
      IBackupService backupService = (IBackupService)ServiceManager.Services.GetService(typeof(IBackupService));
      IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
      IUndoContextService undoService =
        (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));

      EnvDTE.TextDocument textDocument = null;
      EnvDTE.EditPoint methodEnd = null;
      EnvDTE.EditPoint selectedArea = null;
      try
      {
        // create backup
        backupService.Backup(this.file, this.CurrentOperation);

        // convert parent variables to StringCollection
        MethodParametersToStringCollection(this.methodParameters,
          this.parentVars);
        // convert new method variables to StringCollection
        MethodParametersToStringCollection(this.methodStartParameters,
          this.newMethodVars);

        // get document from selected file
        textDocument = ambienceAddIn.GetTextDocument(this.file);
        
        // create edit points before the declarations are removed
        TextPoint endOfMethodTextPoint = textDocument.StartPoint;
        // Both edit points are created before any text is changed, so the editor shifts them along
        // as later edits move the text.
        methodEnd = endOfMethodTextPoint.CreateEditPoint();
        selectedArea = endOfMethodTextPoint.CreateEditPoint();

        // get the location (end of member) where the new method should be inserted
        selectedArea.MoveToLineAndOffset(
          ((IScope)this.member).Region.EndLine, ((IScope)this.member).Region.EndColumn);

        // insert method parameters
        InsertMethodParameters(this.parentVars, textDocument, ref clearStack);
        // The call site is fixed only after InsertMethodParameters, which rewrites this.region to
        // the positions after the parent declarations are removed.
        methodEnd.MoveToLineAndOffset(this.region.StartLine, this.region.StartColumn);

        // insert selected text as new method
        AddRegionAndSelectedCode(selectedArea, textDocument, ref clearStack);

        // The end is computed from the updated region. A trailing whitespace-only line is left in
        // place so the call can be written there.
        IRegion endOfSelectedCode = GetEndOfSelectedCode(textDocument);
        // delete the selected code
        SaveDocumentIDEHelper.DeleteRegion(textDocument, endOfSelectedCode, ref clearStack);
        // delete separate declarations
        DeleteDeclarations(this.newMethodVars, textDocument, ref clearStack);

        // insert the method call, with a return value if the new method has one
        if (this.method.ReturnType != null)
          InsertReturnStatementAndMethodCall(methodEnd, textDocument, ref clearStack);
        else
          InsertMethodCall(methodEnd, textDocument, ref clearStack);

        // This local shadows the parserService field, which was resolved the same way in the
        // constructor.
        IParserService parserService =
          (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
        // A parse failure is only logged. The edit is kept and the command still reports success.
        try
        {
          undoService.AddFile(this.file);
          IParseInformation pi = parserService.ParseFile(this.file);
        }
        catch (ParserException pe)
        {
          ((IHandledExceptionService)ServiceManager.Services.GetService(
            typeof(IHandledExceptionService))).LogExceptionHandler(pe);
        }

        textDocument.Parent.Activate();

        outView.AddRow(OutputMessageSucceedDone);

        // flush all output messages into output view
        outView.FlushOutputText(this.extractMethodItems);

        // select output view and first label view
        outView.ActivateOutputPanes(true);
      }
      catch (SaveCanceledException saveCanceledException)
      {
        ((IMessageService)ServiceManager.Services.GetService(typeof(IMessageService))).ShowExclamation(
          saveCanceledException.Message, Constants.ApplicationName);

        // save canceled
        outView.AddRow(String.Format(CultureInfo.CurrentCulture, "  warning: {0}\n",
          saveCanceledException.Message));
        // A canceled save is a warning, not an error. The document is still rolled back.
        backupService.UndoAndPop(clearStack);
        outView.AddRow(OutputMessageFailedDone);

        // select output view
        outView.ActivateOutputPanes(false);
      }
      catch (Exception ex)
      {
        ((IHandledExceptionService)ServiceManager.Services.GetService(
          typeof(IHandledExceptionService))).LogExceptionHandler(ex);

        // some error occurred
        outView.AddRow(String.Format(CultureInfo.CurrentCulture, "  error: {0}\n",
          ex.Message));
        backupService.UndoAndPop(clearStack);
        outView.AddRow(OutputMessageFailedDone);

        // select output view
        outView.ActivateOutputPanes(false);
      }
      finally
      {
        // EnvDTE objects are COM objects. They are released in every path so the editor does not
        // keep references to them.
        MemoryUtil.ReleaseComObject(ref methodEnd);
        MemoryUtil.ReleaseComObject(ref selectedArea);
        MemoryUtil.ReleaseComObject(ref textDocument);
      }
    }

    /// <summary>Adds the method's region and code selection to the new method
    /// start point.</summary>
    /// <param name="insertPoint">The start point where the new method will be
    /// inserted.</param>
    /// <param name="textDoc">The DTE text document where the code is inserted.</param>
    /// <param name="clearBackupStack">[out] <c>True</c> if the content was modified by
    /// any internal function. <c>False</c> otherwise.</param>
    private void AddRegionAndSelectedCode(EditPoint insertPoint,
      TextDocument textDoc, ref bool clearBackupStack)
    {
      TextPoint textPoint = null;
      EditPoint selProjPoint = null;
      EditPoint editPoint = null;
      try
      {
        ParameterCollection parameters = new ParameterCollection();
        string returnType = String.Empty;
        // A method with a return type gets a body ending in a return statement; otherwise the
        // selection is copied as a block.
        if (this.method.ReturnType != null)
          returnType = ConvertStatement();
        else
          returnType = ConvertBlock();

        // create new method
        this.methodStart = String.Concat(Environment.NewLine, Environment.NewLine,
          ambience.ConvertToMethod(this.method, returnType, String.Empty));

        // get start selection of the new method
        textPoint = textDoc.StartPoint;
        selProjPoint = textPoint.CreateEditPoint();
        editPoint = textPoint.CreateEditPoint();
        int insertLine = insertPoint.Line;
        int insertColumn = insertPoint.DisplayColumn;
        selProjPoint.MoveToLineAndOffset(insertLine, insertColumn);
        // The insertion goes to the end of the member's closing line, so the closing brace is
        // never split.
        selProjPoint.EndOfLine();
        editPoint.MoveToPoint(selProjPoint);

        // The flag is set before the insert, so a failure during the insert still rolls back as a
        // modified document.
        if (clearBackupStack == false)
          clearBackupStack = true;
        // insert new method
        ambienceAddIn.InsertTextInTextDocument(editPoint, this.methodStart);
        // create output view item
        string methodName = String.Format(CultureInfo.CurrentCulture,
          OutputMessageInsertMethod, this.methodName);
        EditPoint outputViewEditPoint = textPoint.CreateEditPoint();
        // The new method's text starts two lines below the insert line because of the two leading
        // newlines, so the output item points at that line.
        outputViewEditPoint.MoveToLineAndOffset(insertLine + 2, 1);
        this.extractMethodItems.Add(new OutputViewItem(methodName,
          this.file, OutputMessageInsertMethodDescription, outputViewEditPoint));

        // format new method
        selProjPoint.LineDown(1);
        selProjPoint.StartOfLine();
        ambienceAddIn.FormatRegionInTextDocument(selProjPoint, editPoint);
      }
      finally
      {
        MemoryUtil.ReleaseComObject(ref selProjPoint);
        MemoryUtil.ReleaseComObject(ref editPoint);
        MemoryUtil.ReleaseComObject(ref textPoint);
      }
    }

    /// <summary>Creates the new method call statement and inserts it, if the new method
    /// doesn't have a return type.</summary>
    /// <param name="insertPoint">Start point where the new method call is inserted.</param>
    /// <param name="textDoc">The text document where the code is inserted.</param>
    /// <param name="clearBackupStack">[out] <c>True</c> if the content was modified by
    /// any internal function. <c>False</c> otherwise.</param>
    private void InsertMethodCall(EditPoint insertPoint, TextDocument textDoc,
      ref bool clearBackupStack)
    {
      TextPoint textPoint = null;
      EditPoint selProjPoint = null;
      try
      {
        textPoint = textDoc.StartPoint;
        selProjPoint = textPoint.CreateEditPoint();

        // move edit point to the extracted code
        selProjPoint.MoveToPoint(insertPoint);

        // insert a line break if the line is not empty
        if (SaveDocumentIDEHelper.IsLineWhitespaceOnly(textDoc, selProjPoint.Line) == false)
        {
          // C# breaks the line only when the point is at the end of a non-empty line. Visual Basic
          // breaks it when the point is not at the start of the line, unless disableInsertNewLine
          // is set. Each statement must start on its own line.
          if (this.file.Project.Language.Equals(ProjectLanguage.CSharp) && selProjPoint.AtEndOfLine ||
            this.file.Project.Language.Equals(ProjectLanguage.VisualBasic) &&
            (selProjPoint.AtStartOfLine == false && disableInsertNewLine == false))
          {
            ambienceAddIn.InsertTextInTextDocument(selProjPoint, Environment.NewLine);
            if (clearBackupStack == false)
              clearBackupStack = true;
          }
        }
        // Parent-variable declarations go in front of the call so names used after the selection
        // stay declared.
        ambienceAddIn.InsertTextInTextDocument(selProjPoint, CreateVariableDeclarations());

        // create output view item
        EditPoint outputViewEditPoint = textPoint.CreateEditPoint();
        outputViewEditPoint.MoveToLineAndOffset(selProjPoint.Line,
          selProjPoint.DisplayColumn);
        this.extractMethodItems.Add(new OutputViewItem(
          "  Inserted method invocation ...\n", this.file,
          "  Inserted method invocation in file '{0}' at line {1}, col {2} ...",
          outputViewEditPoint));

        ambienceAddIn.InsertTextInTextDocument(selProjPoint, CreateMethodInvoke());
        // The break keeps following code off the call's line.
        if (selProjPoint.AtEndOfLine == false)
          ambienceAddIn.InsertTextInTextDocument(selProjPoint, Environment.NewLine);

        // Formats from the original call point to the end of the inserted text.
        ambienceAddIn.FormatRegionInTextDocument(insertPoint, selProjPoint);
      }
      finally
      {
        MemoryUtil.ReleaseComObject(ref selProjPoint);
        MemoryUtil.ReleaseComObject(ref textPoint);
      }
    }

    /// <summary>Creates the method invoke statement and inserts it.</summary>
    /// <param name="insertPoint">The start point where the new method invoke
    /// statement should be inserted.</param>
    /// <param name="textDoc">The text document where the code is inserted.</param>
    /// <param name="clearBackupStack">[out] <c>True</c> if the content was modified by
    /// any internal function. <c>False</c> otherwise.</param>
    private void InsertReturnStatementAndMethodCall(EditPoint insertPoint, TextDocument textDoc,
      ref bool clearBackupStack)
    {
      TextPoint textPoint = null;
      EditPoint selectionPoint = null;
      try
      {
        textPoint = textDoc.StartPoint;
        selectionPoint = textPoint.CreateEditPoint();

        // move edit point to the extracted code
        selectionPoint.MoveToPoint(insertPoint);

        // The line break is only needed when a return parameter is assigned; otherwise the call is
        // written as it stands.
        if (this.returnParam != null)
        {
          // insert a line break, if the line is not empty
          if (SaveDocumentIDEHelper.IsLineWhitespaceOnly(textDoc, selectionPoint.Line) == false)
          {
            ambienceAddIn.InsertTextInTextDocument(selectionPoint, Environment.NewLine);
            if (clearBackupStack == false)
              clearBackupStack = true;
          }
        }
        ambienceAddIn.InsertTextInTextDocument(selectionPoint, CreateVariableDeclarations());

        // create output view item
        EditPoint outputViewEditPoint = textPoint.CreateEditPoint();
        outputViewEditPoint.MoveToLineAndOffset(selectionPoint.Line,
          selectionPoint.DisplayColumn);
        this.extractMethodItems.Add(new OutputViewItem(
          "  Inserted function call ...\n", this.file,
          "  Inserted function call in file '{0}' at line {1}, col {2} ...",
          outputViewEditPoint));

        ambienceAddIn.InsertTextInTextDocument(selectionPoint, CreateMethodInvoke());
      }
      finally
      {
        MemoryUtil.ReleaseComObject(ref selectionPoint);
        MemoryUtil.ReleaseComObject(ref textPoint);
      }
    }

    /// <summary>Converts the method parameters to a <c>StringCollection</c>.</summary>
    /// <param name="parameterList">[out] All found parameters.</param>
    /// <param name="parameters">All parameters.</param>
    private void MethodParametersToStringCollection(StringCollection parameterList,
      MemberChildListDictionary parameters)
    {
      for (int i = 0, totalLength = parameters.Count; i < totalLength; ++i)
      {
        IMemberChild variable = parameters[i];
        // Entries that are not IVariable are cast to ILocalConstant without a check.
        if (variable is IVariable)
          parameterList.Add(ambience.Convert((IVariable)variable));
        else
          parameterList.Add(ambience.Convert((ILocalConstant)variable));
      }
    }

    /// <summary>Converts a code block to a valid method content.</summary>
    /// <returns>A converted code block.</returns>
    protected virtual string ConvertBlock()
    {
      string retValue = FileUtilityService.GetProjectItemIDERegionContent(
        this.file, this.region);

      string endChar = Environment.NewLine;
      // Blank lines and spaces are trimmed at both ends, but tabs are not. For example, "  \r\n
      // x();\r\n  " becomes "x();".
      retValue = retValue.TrimStart(' ');
      while (retValue.StartsWith(endChar))
        retValue = retValue.Substring(endChar.Length).TrimStart(' ');
      retValue = retValue.TrimEnd(' ');
      while (retValue.EndsWith(endChar))
        retValue = retValue.Substring(0,
          retValue.Length - endChar.Length).TrimEnd(' ');

      StringBuilder retVal = new StringBuilder();
      for (int i = 0, totalLength = methodStartParameters.Count; i < totalLength; ++i)
      {
        retVal.Append(methodStartParameters[i]);
        retVal.Append(Environment.NewLine);
      }
      // One blank line separates the moved declarations from the body, and only when there are
      // declarations.
      if (retVal.Length > 0)
        retVal.Append(Environment.NewLine);
      retVal.Append(retValue);

      return retVal.ToString();
    }

    /// <summary>Converts a code statement to a valid method content.</summary>
    /// <returns>A converted code statement.</returns>
    protected virtual string ConvertStatement()
    {
      string retValue = FileUtilityService.GetProjectItemIDERegionContent(this.file,
        this.region);
      // The end-of-statement text may be empty, for example in a language with no terminator.
      // Every use is guarded by a length check.
      string endChar = ambience.GetEndOfStatement();
      string newLine = Environment.NewLine;
      retValue = retValue.TrimStart(' ');
      while (retValue.StartsWith(newLine))
        retValue = retValue.Substring(newLine.Length).TrimStart(' ');
      retValue = retValue.TrimEnd(' ');
      while (retValue.EndsWith(newLine))
        retValue = retValue.Substring(0,
          retValue.Length - newLine.Length).TrimEnd(' ');

      StringBuilder retVal = new StringBuilder();
      for (int i = 0, totalLength = methodStartParameters.Count; i < totalLength; ++i)
      {
        retVal.Append(methodStartParameters[i]);
        retVal.Append(Environment.NewLine);
      }
      if (retVal.Length > 0)
        retVal.Append(Environment.NewLine);
      if (this.returnParam == null)
      {
        retVal.Append(ambience.ConvertToReturn());
        retVal.Append(" ");
        // A selected expression becomes "return (expr)". A trailing terminator is removed first,
        // so "a + b;" gives "return (a + b)".
        if (retValue.StartsWith("(") && retValue.EndsWith(")"))
          retVal.Append(retValue);
        else
        {
          retVal.Append("(");
          if (endChar.Length > 0)
          {
            if (retValue.EndsWith(endChar))
              retValue = retValue.Substring(0, retValue.Length - 1);
          }
          retVal.Append(retValue);
          retVal.Append(")");
        }
      }
      else
      {
        // With a return parameter, the selection is kept as written and the method returns the
        // variable after one blank line.
        retVal.Append(retValue);
        retVal.Append(Environment.NewLine);
        retVal.Append(Environment.NewLine);
        retVal.Append(ambience.ConvertToReturn());
        retVal.Append(" ");
        retVal.Append(this.returnParam.Name);
      }
      if (endChar.Length > 0)
      {
        // The terminator is added only when missing, so a statement never ends with two of them.
        if (retVal.ToString().EndsWith(endChar) == false)
          retVal.Append(ambience.GetEndOfStatement());
      }
      return retVal.ToString();
    }

    /// <summary>
    /// Deletes the declarations of the given variables.
    /// </summary>
    /// <param name="locParentVars">List of variable code objects.</param>
    /// <param name="textDoc">The text document where the code is deleted.</param>
    /// <param name="clearBackupStack">[out] <c>True</c> if the content was modified by
    /// any internal function. <c>False</c> otherwise.</param>
    private void DeleteDeclarations(MemberChildListDictionary locParentVars, TextDocument textDoc,
      ref bool clearBackupStack)
    {
      IRegion tmpRegion = null;
      // The loop runs backwards so each deletion leaves earlier regions, which are higher up,
      // unchanged.
      for (int i = locParentVars.Count - 1; i >= 0; --i)
      {
        // delete variable declarations
        ILocalVariable v = locParentVars[i] as ILocalVariable;
        tmpRegion = SaveDocumentIDEHelper.DeleteLocalVariableRegion(v, textDoc,
          ref clearBackupStack);

        // Two declarations that share a line need their columns shifted after one is cut.
        // RemoveAndUpdate does that.
        if (i > 0)
        {
          // if two variables are defined in one line
          if (v.Region.StartLine == locParentVars[i - 1].Region.EndLine)
            RemoveAndUpdate(v, locParentVars[i - 1] as ILocalVariable, tmpRegion);
        }

        // A line left with only whitespace after the cut is removed entirely.
        if (SaveDocumentIDEHelper.IsLineWhitespaceOnly(textDoc, v.Region.StartLine))
          SaveDocumentIDEHelper.DeleteLine(textDoc, v.Region.StartLine,
            ref clearBackupStack);
      }
    }

    /// <summary>Removes the declarations of the given variables from the selected
    /// code area.</summary>
    /// <param name="parameterList">All variables to be removed.</param>
    /// <param name="textDoc">The text document where the code is changed.</param>
    /// <param name="clearBackupStack">[out] <c>True</c> if the content was modified by
    /// any internal function. <c>False</c> otherwise.</param>
    private void InsertMethodParameters(MemberChildListDictionary parameterList,
      TextDocument textDoc, ref bool clearBackupStack)
    {
      TextPoint textPoint = null;
      EditPoint editPoint = null;
      EditPoint selectionPoint = null;
      try
      {
        // create edit point from document
        textPoint = textDoc.StartPoint;
        editPoint = textPoint.CreateEditPoint();
        selectionPoint = textPoint.CreateEditPoint();

        // get start of method region and move selection point to area where the
        // new call has to be inserted
        editPoint.MoveToLineAndOffset(this.region.StartLine, this.region.StartColumn);
        // These two edit points follow the edits made below. Their final positions become the
        // updated selection region at the end of the method.
        selectionPoint.MoveToLineAndOffset(this.region.EndLine, this.region.EndColumn);
        IRegion selectedRegion = null;
        // remove all variables, which are defined in the selected code area
        for (int i = parameterList.Count - 1; i >= 0; --i)
        {
          ILocalVariable variable = parameterList[i] as ILocalVariable;
          selectedRegion = SaveDocumentIDEHelper.DeleteLocalVariableRegion(variable,
            textDoc, ref clearBackupStack);

          if (i > 0)
          {
            // if two variables are defined in one line
            if (variable.Region.StartLine == parameterList[i - 1].Region.EndLine)
              RemoveAndUpdate(variable, parameterList[i - 1] as ILocalVariable, selectedRegion);
          }
          if (SaveDocumentIDEHelper.IsLineWhitespaceOnly(textDoc, variable.Region.StartLine))
          {
            SaveDocumentIDEHelper.DeleteLine(textDoc, variable.Region.StartLine,
              ref clearBackupStack);
            // A whole line was removed, so the deletion region starts one line earlier. This
            // assumes DeleteLocalVariableRegion returned a region; if it returns null, this line
            // throws before the null check below.
            --selectedRegion.StartLine;
          }

          // move the variables after the deleted area
          if (selectedRegion != null)
            UpdateLocVariablesOfSelectedArea(selectedRegion);
        }

        // The selection region is written back, so later steps use the positions after the
        // declarations were deleted.
        this.region.StartLine = editPoint.Line;
        this.region.StartColumn = editPoint.DisplayColumn;
        this.region.EndLine = selectionPoint.Line;
        this.region.EndColumn = selectionPoint.DisplayColumn;
      }
      finally
      {
        MemoryUtil.ReleaseComObject(ref editPoint);
        MemoryUtil.ReleaseComObject(ref selectionPoint);
        MemoryUtil.ReleaseComObject(ref textPoint);
      }
    }

    /// <summary>Updates the columns to correct values for the two given variables
    /// (<b>NOTE</b> only if the variables are inside one line).</summary>
    /// <param name="removedVariable">The variable which should removed</param>
    /// <param name="variable">The variable on the same line, which has to be
    /// updated.</param>
    /// <param name="region">The deletion area region.</param>
    private void RemoveAndUpdate(ILocalVariable removedVariable, ILocalVariable variable,
      IRegion region)
    {
      if (removedVariable == null)
        return;
      if (variable == null)
        return;
      // get removed range
      int removedCharRange = 0;
      // Only a cut within one line is handled. A cut across lines leaves the columns as they are.
      if (region.StartLine == region.EndLine)
        removedCharRange = region.EndColumn - region.StartColumn;
      else
        return;

      // get statement of both variables
      IStatement statement = removedVariable.Statement;
      // Columns are only adjusted when both variables belong to the same declaration statement.
      if (statement.Equals(variable.Statement) == false)
        return;

      // update columns of all remaining variables
      bool isLastInLine = false;
      IVariable v = removedVariable as IVariable;
      if (v != null) // remove variable
      {
        int index = statement.Variables.IndexOf(v);
        // check if last variable in line
        if (index == statement.Variables.Count - 1)
          isLastInLine = true;
        else // updating statement
        {
          // Only siblings on the same line move left. For example, if a 6-character cut occurs, a
          // sibling at columns 20 to 25 moves to 14 to 19.
          for (int i = statement.Variables.Count, j = index + 1; j < i; ++j)
          {
            IMemberChild child = statement.Variables[j];
            if (child.Region.StartLine != removedVariable.Region.StartLine)
              break;
            child.Region.StartColumn -= removedCharRange;
            child.Region.EndColumn -= removedCharRange;
          }
        }
        statement.Variables.Remove(removedVariable);
      }
      else // remove constant
      {
        int index = statement.Constants.IndexOf(
          removedVariable as ILocalConstant);
        // check if last constant in line
        if (index == statement.Constants.Count - 1)
          isLastInLine = true;
        else // updating statement
        {
          for (int i = statement.Constants.Count, j = index + 1; j < i; ++j)
          {
            IMemberChild child = statement.Constants[j];
            if (child.Region.StartLine != removedVariable.Region.StartLine)
              break;
            child.Region.StartColumn -= removedCharRange;
            child.Region.EndColumn -= removedCharRange;
          }
        }
        statement.Constants.Remove(removedVariable);
      }

      // get last variable in statement
      if (isLastInLine)
      {
        // When the last variable is removed, the statement now ends where the preceding variable
        // ends.
        statement.Region.EndColumn = variable.Region.EndColumn;
        statement.Region.EndLine = variable.Region.EndLine;
      }
      else
      {
        // The statement's columns shift only when it ends on the line of the removed variable.
        if (removedVariable.Statement.Region.EndLine == removedVariable.Region.EndLine)
        {
          removedVariable.Statement.Region.StartColumn -= removedCharRange;
          removedVariable.Statement.Region.EndColumn -= removedCharRange;
        }
      }
    }

    /// <summary>Moves all local variables after the deleted code select.</summary>
    private void UpdateLocVariablesOfSelectedArea(IRegion selectedCodeRegion)
    {
      // The number of lines removed. For example, a region from line 10 to line 13 shifts later
      // variables up by 3.
      int marginRange = selectedCodeRegion.EndLine - selectedCodeRegion.StartLine;
      if (marginRange > 0)
      {
        for (int i = this.newMethodVars.Count, j = 0; j < i; ++j)
        {
          IMemberChild object2Edit = this.newMethodVars[j];
          IRegion member2Edit = object2Edit.Region;
          // Only variables at or below the deletion end move. Those above keep their lines.
          if (member2Edit.StartLine >= selectedCodeRegion.EndLine)
          {
            member2Edit.StartLine -= marginRange;
            member2Edit.EndLine -= marginRange;
            ILocalVariable v = object2Edit as ILocalVariable;
            if (v != null)
            {
              IStatement smt = v.Statement;
              if (smt != null)
              {
                smt.Region.StartLine -= marginRange;
                smt.Region.EndLine -= marginRange;
              }
            }
          }
        }
      }
    }

    /// <summary>Gets the end point of the selected code area, adjusted if the
    /// selected code region ends on an empty line.</summary>
    /// <param name="textDoc">Text document where the selected code is defined.</param>
    /// <returns>The end of code region point.</returns>
    private IRegion GetEndOfSelectedCode(TextDocument textDoc)
    {
      IRegion retRegion = this.region.Clone();

      // adjust the end point if the last line of the code part is empty
      if (SaveDocumentIDEHelper.IsLineWhitespaceOnly(textDoc, this.region.EndLine))
      {
        TextPoint textPoint = null;
        EditPoint codeLastLine = null;
        try
        {
          textPoint = textDoc.StartPoint;
          codeLastLine = textPoint.CreateEditPoint();
          codeLastLine.MoveToLineAndOffset(this.region.EndLine, this.region.EndColumn);
          // The end is moved to the end of the previous line, so the trailing empty line is not
          // deleted with the selection.
          codeLastLine.LineUp(1);
          codeLastLine.EndOfLine();
          retRegion.EndLine = codeLastLine.Line;
          retRegion.EndColumn = codeLastLine.DisplayColumn;
        }
        finally
        {
          MemoryUtil.ReleaseComObject(ref codeLastLine);
          MemoryUtil.ReleaseComObject(ref textPoint);
        }
      }
      return retRegion;
    }

    /// <summary>Creates the declarations of the variables that stay in the
    /// calling member.</summary>
    /// <returns>The declarations, each on its own line.</returns>
    private string CreateVariableDeclarations()
    {
      StringBuilder retVal = new StringBuilder();
      for (int i = 0, totalLength = methodParameters.Count; i < totalLength; ++i)
      {
        retVal.Append(methodParameters[i]);
        retVal.Append(Environment.NewLine);
      }
      if (retVal.Length > 0)
        retVal.Append(Environment.NewLine);

      return retVal.ToString();
    }

    /// <summary>Creates a string containing the new method call statement,
    /// assigned to the return parameter if there is one.</summary>
    /// <returns>New string containing an method call statement.</returns>
    private string CreateMethodInvoke()
    {
      // The second argument is false only for SaveDecomposeConditionalCommand.
      string retValue = ambience.ConvertToMethodInvoke(this.method,
        !(this is SaveDecomposeConditionalCommand));

      // A void method is called as a bare statement.
      if (this.method.ReturnType == null)
        return retValue;

      if (this.returnParam != null)
      {
        StringBuilder retVal = new StringBuilder();
        if (callWithDeclaration)
        {
          // The declaration uses the fully qualified type name, so the call does not depend on the
          // file's using directives.
          retVal.Append(((IClassContent)this.returnParam.ReturnType).FullyQualifiedName);
          retVal.Append(" ");
        }
        retVal.Append(this.returnParam.Name);
        retVal.Append(" = ");
        retVal.Append(retValue);
        return retVal.ToString();
      }

      return retValue;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The fields are released only when disposing is true; the base class is always disposed
        // first.
        base.Dispose(disposing);

        ambienceAddIn = null;
        ambience = null;
        parserService = null;
        outView = null;

        this.declaringTypeParent = null;
        this.file = null;
        this.member = null;
        this.region = null;
      }
    }
  }
}
