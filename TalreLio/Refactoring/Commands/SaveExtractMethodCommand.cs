/*
 * Performs the text edits of an extract-method refactoring on an open document through EnvDTE edit
 * points. The constructor captures the member being refactored, the new method model, the selected
 * region, two variable lists and an optional result parameter. Run then backs the file up, removes
 * the declarations of the parent-side variables and re-reads the selection bounds, appends the new
 * method after the member, deletes the selection and the method-side declarations, and writes the
 * call where the selection began. Every editing step shares a codeInserted flag, which is passed
 * to the backup service's undo if a step throws. Output-pane entries gathered along the way are
 * flushed only on success.
 */
using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.Refactoring.Utils;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;

namespace TalreLio.Refactoring.Commands
{
  /// <summary>
  /// Command that applies one extract-method edit; a new instance is built per refactoring, since
  /// Run rewrites _region and appends to the collected lists and output items.
  /// </summary>
  public class SaveExtractMethodCommand : AbstractCommand
  {

    #region private member variables

    private IClassInterface _parent = null;
    /// <summary>
    /// Cached from the new method model, used only to fill the output-pane message.
    /// </summary>
    private string _newMethodName = string.Empty;
    /// <summary>
    /// Holds the full text of the new method as inserted, with two leading newlines; set by
    /// InsertNewMethodText.
    /// </summary>
    private string _newMethodInvokeCode = string.Empty;
    private Hashtable _definedVariableTypes = new Hashtable();
    private Hashtable _newVariableTypes = new Hashtable();
    /// <summary>
    /// Declaration text for the variables that stay in the parent method, re-emitted just before
    /// the call by GetMethodBodyText.
    /// </summary>
    private StringCollection _definedParameterNames = new StringCollection();
    /// <summary>
    /// Declaration text for the variables moved into the new method, placed at the top of its body
    /// by the signature builders.
    /// </summary>
    private StringCollection _parameterNames = new StringCollection();
    private IProjectFile _projectFile = null;
    private IMember _member = null;
    private IMethod _newMethod = null;
    /// <summary>
    /// Selected region; InsertNewMethodInvocationCode overwrites its bounds after removing
    /// parent-side declarations, and every later step reads those updated bounds.
    /// </summary>
    private IRegion _region = null;
    /// <summary>
    /// When not null, the new method's result is assigned to this parameter's name instead of being
    /// returned directly.
    /// </summary>
    private IParameter _parameter = null;
    /// <summary>
    /// When true, the assignment written at the call site is prefixed with the parameter's fully
    /// qualified type name.
    /// </summary>
    private bool _callWithDeclaration = false;
    /// <summary>
    /// Suppresses the extra newline that InsertMethodBody would otherwise insert before the call in
    /// C# projects.
    /// </summary>
    private bool _disableInsertNewLine = false;
    private MemberChildListDictionary _definedVariablesForMethod = null;
    private MemberChildListDictionary _definedVariablesForParent = null;
    private IAmbienceAddInService _ambienceAddInService = null;
    private IParserService _parserService = null;
    private OutputViewService _outputService = null;
    /// <summary>
    /// Navigable locations of inserted code, shown in the output pane only after the whole
    /// operation succeeds.
    /// </summary>
    private OutputViewItemCollection _outputViewItems = new OutputViewItemCollection();
    /// <summary>
    /// Language-specific converter used for all generated text, such as declarations, return
    /// statements, method text and invocations.
    /// </summary>
    private AmbienceReflectionDecorator _ambience = null;

    #endregion

    #region constructors
    /// <summary>
    /// Casts member.Parent to IClassInterface, so a member with any other kind of parent throws
    /// InvalidCastException here. Services and the ambience are resolved once and reused by every
    /// step of Run.
    /// </summary>
    public SaveExtractMethodCommand(IMember member,
                                    IMethod newMethod,
                                    IRegion selectedRegion,
                                    MemberChildListDictionary newMethodVariables,
                                    MemberChildListDictionary newParentVariables,
                                    IParameter returnParameter,
                                    bool callWithDeclaration,
                                    bool disableInsertNewLine)
      : base()
    {
      _parent             = (IClassInterface)member.Parent;
      _member             = member;
      _newMethod          = newMethod;
      _newMethodName      = newMethod.Name;
      _region             = selectedRegion;
      _projectFile        = member.ProjectFile;
      _definedVariablesForMethod = newMethodVariables;
      _definedVariablesForParent = newParentVariables;
      _parameter          = returnParameter;
      _callWithDeclaration = callWithDeclaration;
      _disableInsertNewLine = disableInsertNewLine;
      _parserService       = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
      _ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
      _outputService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
      _ambience = AmbienceService.CurrentAmbience(_projectFile);
    }
    #endregion

    #region protected members

    /// <summary>
    /// Operation tag passed to the backup service; derived commands can override this and the
    /// message properties below to report their own operation.
    /// </summary>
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

    /// <summary>
    /// {0} receives the new method's name.
    /// </summary>
    protected virtual string OutputMessageInsertMethod
    {
      get { return "  Inserted new method '{0}' ...\n"; }
    }

    /// <summary>
    /// Placeholders receive the file, line and column of the inserted method when the output item
    /// is shown.
    /// </summary>
    protected virtual string OutputMessageInsertMethodDescription
    {
      get { return "  Inserted new method in file '{0}' at line {1}, col {2} ..."; }
    }

    #endregion

    #region Run method and implementation methods

    /// <summary>
    /// Order matters: parent-side declarations are removed first so the selection bounds can be
    /// re-read, the new method goes after the member, then the selection and method-side
    /// declarations are deleted, and the call is written last at the selection start. Any exception
    /// rolls back through the backup taken at the start.
    /// </summary>
    public override void Run()
    {
      // Each run starts with an empty output pane, so messages refer only to this operation.
      _outputService.Clear();
      _outputService.AddRow(OutputMessageStart);

      bool codeInserted = false;
      IBackupService backupService = (IBackupService)ServiceManager.Services.GetService(typeof(IBackupService));
      IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

      IUndoContextService undoContext = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));

      TextDocument textDocument = null;
      TextPoint textPoint;
      EditPoint startEditPoint = null;
      EditPoint endEditPoint = null;
      try
      {
        // The backup is taken before any edit so UndoAndPop can restore the file if a later step
        // throws.
        backupService.Backup(_projectFile, this.CurrentOperation);

        // Both declaration lists are built before any text is deleted, while the variable models
        // still describe the original code.
        CreateDefinedParameterNames(_definedParameterNames, _definedVariablesForParent);
        CreateDefinedParameterNames(_parameterNames, _definedVariablesForMethod);

        textDocument    = _ambienceAddInService.GetTextDocument(_projectFile);
        textPoint       = DTEHelper.CreateTextPoint(textDocument);
        startEditPoint  = DTEHelper.CreateEditPoint(textPoint);
        // Both edit points start from the same text point and are moved independently below.
        endEditPoint    = DTEHelper.CreateEditPoint(textPoint);

        // this is the end of the method execution, because we want to
        // have the new method position right behind the parent method
        endEditPoint.MoveToLineAndOffset(_member.Region.EndLine,
                                           _member.Region.EndColumn);

        // Deletes the parent-side declarations and refreshes _region, which is why startEditPoint
        // is positioned only after this call.
        InsertNewMethodInvocationCode(_definedVariablesForParent, textDocument, ref codeInserted);
        startEditPoint.MoveToLineAndOffset(_region.StartLine,
                                             _region.StartColumn);

        // Inserted after the member, below the selection, so the selection lines above are not
        // shifted by the new text.
        InsertNewMethodText(endEditPoint, textDocument, ref codeInserted);

        // Region to delete may be widened to swallow a blank line that follows the selection.
        IRegion sourceRegion = GetIDEModifiedRegion(textDocument);

        SaveDocumentIDEHelper.DeleteRegion(textDocument,
                                           sourceRegion,
                                           ref codeInserted);

        // Method-side declarations are removed after the selection, since their text now lives in
        // the new method.
        DeleteVariables(_definedVariablesForMethod, textDocument, ref codeInserted);

        // A method with a return type gets an assignment or plain call built for its result; a
        // void method gets a call statement with extra newline handling.
        if (_newMethod.ReturnType != null)
          InsertResult(startEditPoint, textDocument, ref codeInserted);
        else
          InsertMethodBody(startEditPoint, textDocument, ref codeInserted);

        // we need to parse immediately to set the variables for the current node (at least, in 'FOR' statement)
        IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
        // Reparsing refreshes the code model after the edits; a ParserException is only logged and
        // does not fail the command.
        try
        {
          // The file is registered with the undo context before it is parsed.
          undoContext.AddFile(_projectFile);
          IParseInformation result = parserService.ParseFile(_projectFile);
        }
        catch (ParserException ex)
        {
          IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
          exceptionService.LogExceptionHandler(ex);
        }

        textDocument.Parent.Activate();
        _outputService.AddRow(OutputMessageSucceedDone);
        // Collected locations are written only on the success path; the catch blocks never flush
        // them.
        _outputService.FlushOutputText(_outputViewItems);
        _outputService.ActivateOutputPanes(true);
      }
      catch (SaveCanceledException ex)
      {
        IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
        messageService.ShowExclamation(ex.Message, TalreLio.Core.Constants.ApplicationName);
        _outputService.AddRow(string.Format(CultureInfo.CurrentCulture, "  warning: {0}\n", ex.Message));

        // codeInserted tells the backup service whether the document was already changed before
        // the failure.
        backupService.UndoAndPop(codeInserted);

        _outputService.AddRow(OutputMessageFailedDone);
        _outputService.ActivateOutputPanes(false);
      }
      catch (Exception ex)
      {
        IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
        exceptionService.LogExceptionHandler(ex);

        _outputService.AddRow(string.Format(CultureInfo.CurrentCulture, "  error: {0}\n", ex.Message));

        backupService.UndoAndPop(codeInserted);

        _outputService.AddRow(OutputMessageFailedDone);
        _outputService.ActivateOutputPanes(false);
      }
      finally
      {
        MemoryUtil.ReleaseComObject<EditPoint>(ref startEditPoint);
        MemoryUtil.ReleaseComObject<EditPoint>(ref endEditPoint);
        MemoryUtil.ReleaseComObject<TextDocument>(ref textDocument);
      }
    }

    /// <summary>
    /// Builds the new method's text and writes it at the end of the line holding the given edit
    /// point, which Run places at the member's end. The text starts with two newlines, leaving one
    /// blank line between the member and the new method.
    /// </summary>
    private void InsertNewMethodText(EditPoint startEditPoint, 
                                     TextDocument textDocument,
                                     ref bool codeInserted)
    {
      TextPoint tp = null;
      EditPoint ep = null;
      EditPoint ep2 = null;
      try
      {
        string newMethodSignature = string.Empty;
        // A method with a return type needs a return statement in its body; a void method just
        // gets the moved code.
        if (_newMethod.ReturnType != null)
          newMethodSignature = CreateNewMethodSignatureForReturnMethod();
        else
          newMethodSignature = CreateNewMethodSignatureForVoidMethod();

        _newMethodInvokeCode = string.Concat(Environment.NewLine,
                                             Environment.NewLine,
                                             _ambience.ConvertToMethod(_newMethod,
                                                                       newMethodSignature,
                                                                       string.Empty));

        tp = DTEHelper.CreateTextPoint(textDocument);
        ep = DTEHelper.CreateEditPoint(tp);
        ep2 = DTEHelper.CreateEditPoint(tp);

        // insert new code to the end of current method signature 
        int line = startEditPoint.Line;
        int startCol = startEditPoint.DisplayColumn;

        // DisplayColumn is used as the offset here, as in the other moves in this command.
        ep.MoveToLineAndOffset(line, startCol);

        ep.EndOfLine();

        // ep stays at the insertion point and ep2 starts there, so the pair brackets the inserted
        // method for formatting.
        ep2.MoveToPoint(ep);

        if (!codeInserted)
          codeInserted = true;

        // The flag is set before the insert so an exception during the insert still triggers an
        // undo.
        _ambienceAddInService.InsertTextInTextDocument(ep2, _newMethodInvokeCode);

        string message = string.Format(CultureInfo.CurrentCulture,
                                       OutputMessageInsertMethod,
                                       _newMethodName);
        EditPoint newMethodEditPoint = DTEHelper.CreateEditPoint(tp);
        // The two leading newlines put the new method's first line two lines below the insertion
        // line, column 1.
        newMethodEditPoint.MoveToLineAndOffset(line + 2, 1);
        _outputViewItems.Add(new OutputViewItem(message, _projectFile, OutputMessageInsertMethodDescription, newMethodEditPoint));

        // Moving ep back a character and up a line makes the formatted range start above the
        // inserted text.
        ep.CharLeft(1);
        DTEHelper.LineUp(ep);
        _ambienceAddInService.FormatRegionInTextDocument(ep, ep2);
      }
      finally
      {
        MemoryUtil.ReleaseComObject<EditPoint>(ref ep);
        MemoryUtil.ReleaseComObject<EditPoint>(ref ep2);
        MemoryUtil.ReleaseComObject<TextPoint>(ref tp);
      }
    }

    /// <summary>
    /// Writes the call for a void method at the selection start: re-emitted parent-side
    /// declarations, then the invocation, with newlines added so it sits on its own line.
    /// </summary>
    private void InsertMethodBody(EditPoint startEditPoint, 
                                  TextDocument textDocument,
                                  ref bool codeInserted)
    {
      TextPoint tp = null;
      EditPoint ep = null;
      try
      {
        tp = DTEHelper.CreateTextPoint(textDocument);
        ep = DTEHelper.CreateEditPoint(tp);

        ep.MoveToPoint(startEditPoint);

        // A newline is added only when the start line holds other code, and only in two cases: a
        // C++ edit point at the start of a method, or a C# edit point that is not at a closing
        // brace while _disableInsertNewLine is false.
        if (!SaveDocumentIDEHelper.IsLineBlank(textDocument, ep.Line))
        {
          if (_projectFile.Project.Language == ProjectLanguage.CPlusPlus &&
            DTEHelper.IsStartOfMethodEditPoint(ep) ||
            _projectFile.Project.Language == ProjectLanguage.CSharp &&
            (!DTEHelper.IsClosingBraceEditPoint(ep) &&
            !_disableInsertNewLine))
          {
            _ambienceAddInService.InsertTextInTextDocument(ep, Environment.NewLine);
            if (!codeInserted)
              codeInserted = true;
          }
        }

        // Parent-side declarations go first so the variables exist before the call uses them; this
        // text is empty when there are none.
        _ambienceAddInService.InsertTextInTextDocument(ep, GetMethodBodyText());

        // The recorded location is taken after the declarations, so it points at the call itself.
        EditPoint e = DTEHelper.CreateEditPoint(tp);
        e.MoveToLineAndOffset(ep.Line,
                              ep.DisplayColumn);
        _outputViewItems.Add(new OutputViewItem("  Inserted method invocation ...\n",
                                              _projectFile,
                                              "  Inserted method invocation in file '{0}' at line {1}, col {2} ...",
                                              e));
        _ambienceAddInService.InsertTextInTextDocument(ep, CreateMethodBody());

        // Ends the call with a newline unless the edit point is at the start of a method, where
        // none is added.
        if (!DTEHelper.IsStartOfMethodEditPoint(ep))
        {
          _ambienceAddInService.InsertTextInTextDocument(ep, Environment.NewLine);
        }

        // Formats from the selection start through the end of the inserted call.
        _ambienceAddInService.FormatRegionInTextDocument(startEditPoint, ep);
      }
      finally
      {
        MemoryUtil.ReleaseComObject<EditPoint>(ref ep);
        MemoryUtil.ReleaseComObject<TextPoint>(ref tp);
      }
    }

    /// <summary>
    /// Writes the call for a method with a return type at the selection start; unlike
    /// InsertMethodBody it adds no trailing newline and does no formatting.
    /// </summary>
    private void InsertResult(EditPoint startEditPoint, 
                              TextDocument textDocument,
                              ref bool codeInserted)
    {
      TextPoint tp = null;
      EditPoint ep = null;
      try
      {
        tp = DTEHelper.CreateTextPoint(textDocument);
        ep = DTEHelper.CreateEditPoint(tp);

        ep.MoveToPoint(startEditPoint);

        // A leading newline is added only when the result is assigned to a parameter and the line
        // is not blank.
        if (_parameter != null)
        {
          if (!SaveDocumentIDEHelper.IsLineBlank(textDocument, ep.Line))
          {
            _ambienceAddInService.InsertTextInTextDocument(ep, Environment.NewLine);
            if (!codeInserted)
            {
              codeInserted = true;
            }
          }
        }
        _ambienceAddInService.InsertTextInTextDocument(ep, GetMethodBodyText());

        EditPoint e = DTEHelper.CreateEditPoint(tp);
        e.MoveToLineAndOffset(ep.Line,
                              ep.DisplayColumn);
        _outputViewItems.Add(new OutputViewItem("  Inserted function call ...\n",
                                                _projectFile,
                                                "  Inserted function call in file '{0}' at line {1}, col {2} ...",
                                                e));

        _ambienceAddInService.InsertTextInTextDocument(ep, CreateMethodBody());
      }
      finally
      {
        MemoryUtil.ReleaseComObject<EditPoint>(ref ep);
        MemoryUtil.ReleaseComObject<TextPoint>(ref tp);
      }
    }

    /// <summary>
    /// Appends one declaration string per variable, in list order; any entry that is not an
    /// IVariable is cast to ILocalConstant, so other types throw InvalidCastException.
    /// </summary>
    private void CreateDefinedParameterNames(StringCollection definedParameterNames, 
                                             MemberChildListDictionary definedVariables)
    {
      int count = definedVariables.Count;
      for (int i = 0; i < count; i++)
      {
        IMemberChild varItem = definedVariables[i];

        if (varItem is IVariable)
          definedParameterNames.Add(_ambience.Convert((IVariable)varItem));
        else
          definedParameterNames.Add(_ambience.Convert((ILocalConstant)varItem));
      }
    }

    /// <summary>
    /// Builds the body of a void new method from the selected text. Only spaces and whole newlines
    /// are trimmed, so tabs survive: "  \r\n  x = 1;\r\n" on Windows becomes "x = 1;". With one
    /// moved declaration "int a;" the result is "int a;", a newline, a blank line, then "x = 1;".
    /// </summary>
    private string CreateNewMethodSignatureForVoidMethod()
    {
      string returnValue = FileUtilityService.GetProjectItemIDERegionContent(_projectFile, _region);
      string stringPattern = Environment.NewLine;

      returnValue = returnValue.TrimStart(new char[] { ' ' });
      // Trims leading newlines and the spaces after each one until the text starts with code.
      while (returnValue.StartsWith(stringPattern))
      {
        returnValue = returnValue.Substring(stringPattern.Length).TrimStart(new char[] { ' ' });
      }

      string signature = returnValue;

      signature = signature.TrimEnd(new char[] { ' ' });

      while (signature.EndsWith(stringPattern))
      {
        signature = signature.Substring(0, signature.Length - stringPattern.Length).TrimEnd(new char[] { ' ' });
      }

      StringBuilder strBuff = new StringBuilder();
      int count = _parameterNames.Count;
      for (int i = 0; i < count; i++)
      {
        strBuff.Append(_parameterNames[i]);
        strBuff.Append(Environment.NewLine);
      }

      if (strBuff.Length > 0)
        strBuff.Append(Environment.NewLine);

      strBuff.Append(signature);
      return strBuff.ToString();
    }

    /// <summary>
    /// Same trimming and declaration prefix as the void version, plus a return. Without a result
    /// parameter and with ";" as the end-of-statement string, selection "a + b;" becomes "return (a
    /// + b);". With a result parameter named total, the selection is kept as written and followed
    /// by a blank line and "return total;".
    /// </summary>
    private string CreateNewMethodSignatureForReturnMethod()
    {
      string returnValue = FileUtilityService.GetProjectItemIDERegionContent(_projectFile, _region);
      string endOfStatement = _ambience.GetEndOfStatement();
      string stringPattern = Environment.NewLine;

      returnValue = returnValue.TrimStart(new char[] { ' ' });
      while (returnValue.StartsWith(stringPattern))
      {
        returnValue = returnValue.Substring(stringPattern.Length).TrimStart(new char[] { ' ' });
      }

      string signature = returnValue;

      signature = signature.TrimEnd(new char[] { ' ' });

      while (signature.EndsWith(stringPattern))
      {
        signature = signature.Substring(0, signature.Length - stringPattern.Length).TrimEnd(new char[] { ' ' });
      }

      StringBuilder strBuff = new StringBuilder();
      int count = _parameterNames.Count;
      for (int i = 0; i < count; i++)
      {
        strBuff.Append(_parameterNames[i]);
        strBuff.Append(Environment.NewLine);
      }

      if (strBuff.Length > 0)
        strBuff.Append(Environment.NewLine);

      // method return with new invocation method call
      if (_parameter == null)
      {
        strBuff.Append(_ambience.ConvertToReturn());
        strBuff.Append(" ");

        // Text already wrapped in parentheses is kept as it is; otherwise it is wrapped here.
        if (signature.StartsWith("(") && signature.EndsWith(")"))
        {
          strBuff.Append(signature);
        }
        else
        {
          strBuff.Append("(");
          if (endOfStatement.Length > 0)
          {
            if (signature.EndsWith(endOfStatement))
            {
              // Drops the trailing statement terminator before the closing parenthesis, so it is
              // not left inside the parentheses; this removes exactly one character.
              signature = signature.Substring(0, signature.Length - 1);
            }
          }
          strBuff.Append(signature);
          strBuff.Append(")");
        }
      }
      else // insert new return statement with result of new invocation method call
      {
        strBuff.Append(signature);
        strBuff.Append(Environment.NewLine);
        strBuff.Append(Environment.NewLine);
        strBuff.Append(_ambience.ConvertToReturn());
        strBuff.Append(" ");
        strBuff.Append(_parameter.Name);
      }


      // Adds the terminator only when missing, so the wrapped "(a + b)" gains ";" but a text
      // already ending in it gains nothing.
      if (endOfStatement.Length > 0)
      {
        if (!strBuff.ToString().EndsWith(endOfStatement))
          strBuff.Append(_ambience.GetEndOfStatement());
      }

      return strBuff.ToString();
    }

    /// <summary>
    /// Removes the declarations of the variables moved into the new method. It walks the list
    /// backwards so that deleting a later declaration does not shift the positions of the earlier
    /// ones still to be deleted.
    /// </summary>
    private void DeleteVariables(MemberChildListDictionary definedVariablesForMethod, 
                                 TextDocument document,
                                 ref bool codeInserted)
    {
      IRegion region = null;
      int count = definedVariablesForMethod.Count;
      for (int i = count - 1; i >= 0; i--)
      {
        ILocalVariable item = definedVariablesForMethod[i] as ILocalVariable;

        // either set region or reload the new region because of deletion
        region = SaveDocumentIDEHelper.DeleteVariableRegion(item, document, ref codeInserted);

        // When the previous variable ends on the line where this one starts, the code model for
        // that line is adjusted by AssignNewRegionForVariables.
        if (i > 0)
        {
          if (item.Region.StartLine == definedVariablesForMethod[i - 1].Region.EndLine)
          {
            AssignNewRegionForVariables(item,
                                        definedVariablesForMethod[i - 1] as ILocalVariable,
                                        region);
          }
        }

        // A declaration line left blank after the deletion is removed as well.
        if (SaveDocumentIDEHelper.IsLineBlank(document, item.Region.StartLine))
        {
          SaveDocumentIDEHelper.DeleteLine(document, item.Region.StartLine, ref codeInserted);
        }
      }
    }

    /// <summary>
    /// Returns each parent-side declaration on its own line followed by one blank line, or an empty
    /// string when there are none.
    /// </summary>
    private string GetMethodBodyText()
    {
      StringBuilder strBuff = new StringBuilder();

      int count = _definedParameterNames.Count;
      for (int i = 0; i < count; i++)
      {
        strBuff.Append(_definedParameterNames[i]);
        strBuff.Append(Environment.NewLine);
      }

      if (strBuff.Length > 0)
        strBuff.Append(Environment.NewLine);

      return strBuff.ToString();
    }

    /// <summary>
    /// Produces the call text: the ambience's invocation of the new method, turned into an
    /// assignment when a result parameter exists. For a parameter total of type System.Int32 with
    /// _callWithDeclaration set, the result is "System.Int32 total = " followed by the invocation.
    /// The second argument passed to the ambience is false only when this instance is a
    /// SaveDecomposeConditionalCommand.
    /// </summary>
    private string CreateMethodBody()
    {
      string returnValue = _ambience.ConvertToMethodInvoke(_newMethod, !(this is SaveDecomposeConditionalCommand));

      if (_newMethod.ReturnType != null)
      {
        if (_parameter != null)
        {
          StringBuilder strBuff = new StringBuilder();
          if (_callWithDeclaration)
          {
            strBuff.Append(_parameter.ReturnType.FullyQualifiedName);
            strBuff.Append(" ");
          }
          strBuff.Append(_parameter.Name);
          strBuff.Append(" = ");
          strBuff.Append(returnValue);

          return strBuff.ToString();
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Despite its name, this writes no call; it deletes the parent-side declarations, keeps the
    /// method-side variable regions in step with the removed lines, and then rewrites _region from
    /// two edit points placed on the selection bounds before the deletions.
    /// </summary>
    private void InsertNewMethodInvocationCode(MemberChildListDictionary definedVariablesForParent, 
                                              TextDocument textDocument,
                                              ref bool codeInserted)
    {
      TextPoint tp = null;
      EditPoint ep = null;
      EditPoint ep2 = null;
      try
      {
        tp = DTEHelper.CreateTextPoint(textDocument);
        ep = DTEHelper.CreateEditPoint(tp);
        ep2 = DTEHelper.CreateEditPoint(tp);

        ep.MoveToLineAndOffset(_region.StartLine,
                               _region.StartColumn);
        ep2.MoveToLineAndOffset(_region.EndLine,
                               _region.EndColumn);

        IRegion oldRegion = null;
        int count = definedVariablesForParent.Count;
        // Backwards order keeps the earlier declarations' recorded positions valid while later
        // ones are deleted.
        for (int i = count - 1; i >= 0; i--)
        {
          ILocalVariable item = definedVariablesForParent[i] as ILocalVariable;

          oldRegion = SaveDocumentIDEHelper.DeleteVariableRegion(item, textDocument, ref codeInserted);
          if (i > 0)
          {
            if (item.Region.StartLine == definedVariablesForParent[i - 1].Region.EndLine)
            {
              AssignNewRegionForVariables(item,
                                          definedVariablesForParent[i - 1] as ILocalVariable,
                                          oldRegion);
            }
          }

          if (SaveDocumentIDEHelper.IsLineBlank(textDocument, item.Region.StartLine))
          {
            SaveDocumentIDEHelper.DeleteLine(textDocument, item.Region.StartLine, ref codeInserted);
            // The emptied line was deleted too, so the removed span grows by one line upward for
            // the shift below.
            oldRegion.StartLine -= 1;
          }
          
          // Shifts the method-side variables still to be deleted by DeleteVariables so their
          // regions match the edited text.
          if (oldRegion != null)
            SetRegionPosAfterVariableChanges(oldRegion);
        }

        // The selection bounds are read back from the edit points after all deletions, and every
        // later step uses them.
        _region.StartLine   = ep.Line;
        _region.StartColumn = ep.DisplayColumn;
        _region.EndLine     = ep2.Line;
        _region.EndColumn   = ep2.DisplayColumn;
      }
      finally
      {
        MemoryUtil.ReleaseComObject<EditPoint>(ref ep);
        MemoryUtil.ReleaseComObject<EditPoint>(ref ep2);
        MemoryUtil.ReleaseComObject<TextPoint>(ref tp);
      }
    }

    /// <summary>
    /// Keeps the code model of a multi-variable declaration consistent after one of its variables
    /// was deleted from a shared line. It acts only when the deleted span lies on a single line and
    /// both variables belong to the same statement; other cases return without changes.
    /// </summary>
    private void AssignNewRegionForVariables(ILocalVariable variable,
                                             ILocalVariable previousVariable,
                                             IRegion deletedRegion)
    {
      if (variable == null || previousVariable == null)
        return;

      int columnOffset = 0;
      if (deletedRegion.StartLine == deletedRegion.EndLine)
        columnOffset = deletedRegion.EndColumn - deletedRegion.StartColumn;
      else
        return;

      IStatement statement = variable.Statement;
      if (!object.Equals(statement, previousVariable.Statement))
        return;

      bool isLastItem = false;
      IRoutine routine = statement;
      IVariable localVariable = variable as IVariable;
      if (localVariable != null)
      {
        int index = routine.Variables.IndexOf(localVariable);
        if (index == routine.Variables.Count - 1)
        {
          isLastItem = true;
        }
        else
        {
          int count = routine.Variables.Count;
          // Variables after this one on the same line move left by the deleted width, for example
          // columns 19 to 24 become 12 to 17; the loop stops at the first variable on another
          // line.
          for (int i = index + 1; i < count; i++)
          {
            IMemberChild child = routine.Variables[i];
            if (child.Region.StartLine != variable.Region.StartLine)
              break;

            child.Region.StartColumn -= columnOffset;
            child.Region.EndColumn -= columnOffset;
          }
        }
        routine.Variables.Remove(variable);
      }
      else
      {
        int index = routine.Constants.IndexOf(variable as ILocalConstant);
        if (index == routine.Constants.Count - 1)
        {
          isLastItem = true;
        }
        else
        {
          int count = routine.Constants.Count;
          for (int i = index + 1; i < count; i++)
          {
            IMemberChild child = routine.Constants[i];
            if (child.Region.StartLine != variable.Region.StartLine)
              break;

            child.Region.StartColumn -= columnOffset;
            child.Region.EndColumn -= columnOffset;
          }
        }
        routine.Constants.Remove(variable);
      }

      // When the removed variable was the statement's last, the statement now ends where the
      // previous variable ends.
      if (isLastItem)
      {
        statement.Region.EndColumn = previousVariable.Region.EndColumn;
        statement.Region.EndLine = previousVariable.Region.EndLine;
        return;
      }

      // Otherwise the statement's columns move left only when it ends on the variable's line.
      if (variable.Statement.Region.EndLine == variable.Region.EndLine)
      {
        variable.Statement.Region.StartColumn -= columnOffset;
        variable.Statement.Region.EndColumn -= columnOffset;
      }
    }

    private void SetRegionPosAfterVariableChanges(IRegion deletedRegion)
    {
      int lineOffset = deletedRegion.EndLine - deletedRegion.StartLine;
      if (lineOffset > 0)
      {
        int count = _definedVariablesForMethod.Count;
        for (int i = 0; i < count; i++)
        {
          IMemberChild item = _definedVariablesForMethod[i];
          IRegion itemRegion = item.Region;
          if (itemRegion.StartLine >= deletedRegion.EndLine)
          {
            itemRegion.StartLine -= lineOffset;
            itemRegion.EndLine -= lineOffset;

            ILocalVariable variable = item as ILocalVariable;
            if (variable != null)
            {
              IStatement statement = variable.Statement;
              if (statement != null)
              {
                statement.Region.StartLine -= lineOffset;
                statement.Region.EndLine -= lineOffset;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns a copy of the selection; when the selection's end line is blank, the copy's end
    /// moves to the start of the following line so the deletion also removes that blank line.
    /// _region itself is not changed.
    /// </summary>
    private IRegion GetIDEModifiedRegion(TextDocument textDocument)
    {
      IRegion _newRegion = _region.Clone();

      if (SaveDocumentIDEHelper.IsLineBlank(textDocument, _region.EndLine))
      {
        TextPoint tp = null;
        EditPoint ep = null;
        try
        {
          tp = DTEHelper.CreateTextPoint(textDocument);
          ep = DTEHelper.CreateEditPoint(tp);

          ep.MoveToLineAndOffset(_region.EndLine, _region.EndColumn);
          ep.LineDown(1);

          DTEHelper.StartOfLine(ep);

          _newRegion.EndLine = ep.Line;
          _newRegion.EndColumn = ep.DisplayColumn;
        }
        finally
        {
          MemoryUtil.ReleaseComObject<EditPoint>(ref ep);
          MemoryUtil.ReleaseComObject<TextPoint>(ref tp);
        }
      }

      return _newRegion;
    }

    #endregion

    /// <summary>
    /// Releases references only when disposing; the base class is disposed first.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        base.Dispose(disposing);

        // remove all unmanaged objects
        _ambienceAddInService = null;
        _ambience = null;
        _parserService = null;
        _outputService = null;

        _parent = null;
        _projectFile = null;
        _member = null;
        _region = null;
      }
    }
  }
}
