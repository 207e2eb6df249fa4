/*
 * Inserts XML documentation comment templates for a whole type in the active Visual Studio
 * document, covering its members, its nested types declared in the same file, and the type itself.
 * CommandFlags enables the command only for a non-script document window. HandleCommand checks the
 * environment and maps the document language. It resolves the target with TryGetSelection, which
 * lifts a selected member to its parent type, then dispatches on the kind of object found. Model
 * types go through DocumentModelObject and CollectScopes, TypeScript types through
 * ProcessITypeScriptType and CollectTypeScriptScopes, and EnvDTE code elements through
 * DocumentCodeElements. The object under the cursor and the current project file live in
 * ActiveCodeDocument, which all these steps read and TryGetSelection writes. The whole edit runs
 * inside one undo context with window repainting locked.
 */
namespace DocumentationMaintenance
{
  using System;
  using System.Collections.Generic;
  using System.Text;
  using System.Windows.Forms;
  using TalreLio.CodeObjectModel.Reflection;
  using TalreLio.Core;
  using TalreLio.Core.ExceptionHandling;
  using TalreLio.Core.Services;
  using TalreLio.Core.Utils;
  using TalreLio.Core.Wrappers;
  using TalreLio.GhostDoc;
  using EnvDTE;
  using EnvDTE80;
  using Microsoft.VisualStudio.OLE.Interop;

  /// <summary>
  /// Document-type command built on DocumentThisCommand; it reuses the base class helpers such as
  /// DocumentMember, GetObjectUnderCursor and ParseProjectFile.
  /// </summary>
  internal class DocumentTypeCommandImplementation : 
    DocumentThisCommand
  {
    private const string DEFAULT_ERROR =
      "To generate XML comment you must select a type.";

    /// <summary>
    /// DocumentModelObject and ProcessITypeScriptType show a wait dialog only when more than this
    /// many scopes were collected; for example 51 scopes show it and 50 do not.
    /// </summary>
    private const int MEMBERS_PROGRESS_THRESHOLD = 50;

    /// <summary>
    /// When the wait dialog is shown, its caption is refreshed only after every tenth member: after
    /// 10, 20, 30 and so on.
    /// </summary>
    private const int MEMBERS_PROGRESS_STEP = 10;

    public DocumentTypeCommandImplementation() : base()
    {
      commandId = 8208;
    }

    /// <summary>
    /// Static, so one buffer is shared by every instance of the command; its initial capacity is 2
    /// * 1024 * 1024 = 2,097,152 characters. HandleCommand passes it to DocumentCodeElements
    /// through the strPtr context.
    /// </summary>
    protected internal static StringBuilder CommentBuffer = 
        new StringBuilder(2 * 1024 * 1024);

    /// <summary>
    /// Gets a value that determines if the command is enabled in the
    /// environment.
    /// </summary>
    public override OLECMDF CommandFlags()
    {
      {
        // Without the DTE application object the command is reported as supported but not enabled,
        // and so appears disabled.
        if (this.ApplicationObject == null)
        {
          return OLECMDF.OLECMDF_SUPPORTED;
        }

        // Only document windows can enable the command; tool windows and a missing active window
        // leave it disabled.
        if (DTEWrapper.GetActiveWindow(this.ApplicationObject) == null || DTEWrapper.GetActiveWindow(this.ApplicationObject).Type != 
          vsWindowType.vsWindowTypeDocument)
        {
          return OLECMDF.OLECMDF_SUPPORTED;
        }

        // Reading the active document goes through COM and may throw; any failure, like a null
        // document, leaves the command disabled.
        try
        {
          var item = DTEWrapper.GetActiveDocument(this.ApplicationObject);
          if (item == null)
          {
            return OLECMDF.OLECMDF_SUPPORTED;
          }
        }
        catch (Exception)
        {
          return OLECMDF.OLECMDF_SUPPORTED;
        }

        // Documents in a script language stay disabled; an exception while reading the language
        // has the same result.
        try
        {
          var type = DTEWrapper.GetActiveDocument(this.ApplicationObject).Language;
          if (IsScriptLanguage(
            DTEWrapper.GetActiveDocument(this.ApplicationObject),
            type))
          {
            return OLECMDF.OLECMDF_SUPPORTED;
          }
        }
        catch (Exception)
        {
          return OLECMDF.OLECMDF_SUPPORTED;
        }

        // Every check passed, so the command is both supported and enabled.
        return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
      }
    }

    /// <summary>
    /// Executes the item command.
    /// </summary>
    /// <param name="executeOption">The execute option.</param>
    /// <param name="variantIn">The variant in.</param>
    public override void HandleCommand(IntPtr executeOption, IntPtr variantIn)
    {
      IsRunning = false;

      UnhandledExceptionManager
        .LogHandler("DocumentTypeCommandImplementation->Run...");

      // Refuses to run while a solution load is pending and warns the user instead of touching a
      // half-loaded project.
      if (SolutionEventListener.GetInstance().IsLoadPending())
      {
        UnhandledExceptionManager
          .LogHandler("DocumentThisCommandImplementation->Run: solution loading...");

        ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService)))
            .ShowWarningMessage("The action cannot be performed at this time - Visual Studio still loading the project.");
        return;
      }

      // Each guard below logs the problem, shows a warning and returns, in this order: no
      // application object, no active window, then an active window that is not a document.
      if (this.ApplicationObject == null)
      {
        UnhandledExceptionManager
          .LogHandler("DocumentThisCommandImplementation->Run: Application is null");

        ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService)))
            .ShowWarningMessage("Environment Integration error - Application object is not accessible.");
        return;
      }

      if (DTEWrapper.GetActiveWindow(this.ApplicationObject) == null)
      {
        UnhandledExceptionManager
          .LogHandler("DocumentThisCommandImplementation->Run: Application ActiveWindow is null");

        ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService)))
            .ShowWarningMessage("Environment Integration error - ActiveWindow object is not accessible.");
        return;
      }

      if (DTEWrapper.GetActiveWindow(this.ApplicationObject).Type != 
        vsWindowType.vsWindowTypeDocument)
      {
        UnhandledExceptionManager
          .LogHandler("DocumentThisCommandImplementation->Run: Application ActiveWindow type is not a document");

        ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService)))
            .ShowWarningMessage("Environment Integration error - ActiveWindow type is not a document.");
        return;
      }

      // A false result stops the command here without any further message from this method.
      if (!ValidateActiveDocument(this.ApplicationObject))
      {
        return;
      }

      // A FileNotFoundException from LookupTables.IsReady shows the AboutDialog modally and
      // aborts. Any other exception is only logged, and the command carries on.
      try
      {
        LookupTables.IsReady();
      }
      catch (System.IO.FileNotFoundException)
      {
        var backupDialog = new AboutDialog();

        try
        {
          DialogResult result = backupDialog.ShowDialog(
            GetWinWrapper());
        }
        finally
        {
          // Disposal sits in finally, so the dialog is released even if ShowDialog throws.
          if (backupDialog != null)
          {
            ((IDisposable)backupDialog).Dispose();
          }
        }

        return;
      }
      catch (Exception ex)
      {
        UnhandledExceptionManager
          .LogExceptionHandler("DocumentThisCommandImplementation", ex);
      }

      // Maps the document's language name to a CodeLanguage. Any other language ends the command,
      // and it warns only when that document is a script language.
      var doc = DocumentLocator.FindPeekDocument(this.ApplicationObject);
      var lang = default(CodeLanguage);
      var docLang = doc.Language;
      if (docLang == CSharpLanguageName)
      {
        lang = CodeLanguage.CSharp;
      }
      else if (docLang == CppLanguageName)
      {
        lang = CodeLanguage.CPlusPlus;
      }
      else if (docLang == BasicLanguageName)
      {
        lang = CodeLanguage.Basic;
      }
      else if (docLang == TypeScriptLanguageName)
      {
        lang = CodeLanguage.TypeScript;
      }
      else
      {
        if (IsScriptLanguage(doc, doc.Language))
        {
          ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService)))
              .ShowWarningMessage(
                  "Environment Integration error - Document Type not supported in JavaScript.");
        }
        return;
      }

      // For a script that looks minified, the user must confirm. Declining ends the command; if
      // the message service cannot be obtained, generation goes ahead without asking.
      if (lang == CodeLanguage.Javascript)
      {
        if (IsMinifiedScript())
        {
          var externalIntegration = (GrowlMessageService)ServiceManager.Services
              .GetService(typeof(GrowlMessageService));
          if (externalIntegration != null)
          {
            if (
              !externalIntegration.AskQuestion(
                "It looks like this file is minified - are you sure you want to continue and generate the XML Comment template?",
                TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
            {
              return;
            }
          }
        }
      }

      LoadMscorlibReferences();

      TextSelection selection = null;
      object[] tag = null;

      // A failure to read the current text selection is logged and reported as an empty selection,
      // and nothing is generated.
      try
      {
        selection = CodeDomHelper.GetCurrentTextSelection();
      }
      catch (Exception ex)
      {
        UnhandledExceptionManager.LogExceptionHandler(
          "Error determining the selection in the active window",
          ex);

        ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService)))
            .ShowWarningMessage(
                "Environment Integration error - Selection in the active window is empty.");
        return;
      }

      string commentError;
      // When TryGetSelection fails, a non-empty commentError is shown; a null or empty one falls
      // back to the generic NoSelectionMessage.
      if (
        !TryGetSelection(this.ApplicationObject, selection, lang, out tag, out commentError, false))
      {
        if (commentError != null)
        {
          if (commentError.Length > 0)
          {
            ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService)))
                .ShowWarningMessage(commentError);
            return;
          }
        }

        ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService)))
            .ShowWarningMessage(NoSelectionMessage);
        return;
      }

      // Records whether an undo context is already open. If one is, this command neither opens nor
      // closes it, so the inserted comments join that outer context. Otherwise it opens one here
      // and closes it in finally, so all inserted comments undo as a single step.
      bool undoContextClosed = DTEWrapper.GetUndoContext(this.ApplicationObject) != null ? 
        DTEWrapper.GetUndoContext(this.ApplicationObject).IsOpen : false;

      try
      {
        // Locks repainting of the active window while many comments are inserted; the finally
        // block below releases it with LockWindowUpdate(0).
        IntPtr handle = 
        WindowWrapper.GetHWnd(this.ApplicationObject.ActiveWindow);
        bool hasFocus = WindowHelper2.LockWindowUpdate(handle.ToInt32());

        if (!undoContextClosed)
        {
          if (DTEWrapper.GetUndoContext(this.ApplicationObject) != null)
          {
            DTEWrapper.GetUndoContext(this.ApplicationObject).Open("GhostDoc Action: Document Type", false);
          }
        }

        // Two contexts for the same file. strPtr carries the shared CommentBuffer and is used only
        // for DocumentCodeElements; objPassPtr has no buffer and is used for DocumentMember on the
        // container itself.
        var strPtr = new ProjectFileContext(
          ActiveCodeDocument.CurrentProjectFile,
          CommentBuffer);
        var objPassPtr = new ProjectFileContext(
            ActiveCodeDocument.CurrentProjectFile);

        // Dispatches on the kind of resolved object: a model IType, a TypeScript type, or
        // otherwise an EnvDTE code element handled under the wait dialog.
        if (ActiveCodeDocument.ObjectUnderCursor is IType)
        {
          this.DocumentModelObject(selection, ActiveCodeDocument.ObjectUnderCursor, lang);
        }
        else if (ActiveCodeDocument.ObjectUnderCursor is ITypeScriptType)
        {
          this.ProcessITypeScriptType(selection, ActiveCodeDocument.ObjectUnderCursor);
        }
        else
        {
          var managedConsoleService = (HelpDocumentationBuilder)ServiceManager.Services.GetService(typeof(HelpDocumentationBuilder));
          try
          {
            managedConsoleService.ShowWaitDialog(GetWinWrapper());

            // For enums, interfaces, classes and structs, the children are documented first and
            // then the container. Application.DoEvents lets the message loop run between these
            // long steps. A delegate has no children here, so only the delegate itself is
            // documented.
            if (ActiveCodeDocument.ObjectUnderCursor is CodeEnum)
            {
              this.DocumentCodeElements(
                        strPtr,
                        selection, ((CodeEnum)ActiveCodeDocument.ObjectUnderCursor).Children, 
                        lang);
              System.Windows.Forms.Application.DoEvents();

              DocumentMember(
                objPassPtr,
                selection,
                ActiveCodeDocument.ObjectUnderCursor,
                lang,
                true);
              System.Windows.Forms.Application.DoEvents();
            }
            else if (
              ActiveCodeDocument.ObjectUnderCursor is CodeInterface2)
            {
              this.DocumentCodeElements(
                        strPtr,
                        selection, ((CodeInterface2)ActiveCodeDocument.ObjectUnderCursor).Children, 
                        lang);
              System.Windows.Forms.Application.DoEvents();

              DocumentMember(
                objPassPtr,
                selection,
                ActiveCodeDocument.ObjectUnderCursor,
                lang,
                true);
              System.Windows.Forms.Application.DoEvents();
            }
            else if (
              ActiveCodeDocument.ObjectUnderCursor is CodeClass2)
            {
              this.DocumentCodeElements(
                        strPtr,
                        selection, ((CodeClass2)ActiveCodeDocument.ObjectUnderCursor).Children, 
                        lang);
              System.Windows.Forms.Application.DoEvents();

              DocumentMember(
                objPassPtr,
                selection,
                ActiveCodeDocument.ObjectUnderCursor,
                lang,
                true);
              System.Windows.Forms.Application.DoEvents();
            }
            else if (
              ActiveCodeDocument.ObjectUnderCursor is CodeStruct2)
            {
              this.DocumentCodeElements(
                        strPtr,
                        selection, ((CodeStruct2)ActiveCodeDocument.ObjectUnderCursor).Children, 
                        lang);
              System.Windows.Forms.Application.DoEvents();

              DocumentMember(
                objPassPtr,
                selection,
                ActiveCodeDocument.ObjectUnderCursor,
                lang,
                true);
              System.Windows.Forms.Application.DoEvents();
            }
            else if (
              ActiveCodeDocument.ObjectUnderCursor is CodeDelegate2)
            {
              DocumentMember(
                objPassPtr,
                selection,
                ActiveCodeDocument.ObjectUnderCursor,
                lang,
                true);
              System.Windows.Forms.Application.DoEvents();
            }
          }
          finally
          {
            // In finally, so the progress timer is started even when documenting throws.
            managedConsoleService.StartProgressTimer();
          }
        }
      }
      catch (CorruptedConfigurationException ex)
      {
        ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService)))
            .ShowErrorMessage(ex.Message + string.Format(
                  "\r\n\r\nPlease exit all instances of Visual Studio and create a backup\r\ncopy of the file \"Configuration.gdc\" in the directory\r\n\"{0}\".\r\n\r\nThen delete the \".gdc\" file and start Visual Studio again\r\n(a new \".gdc\" file will now be created automatically).\r\n\r\nAfter that, you can compare the new file and your backup,\r\ncopy changes over the new file by importing the backup, etc.",
                  TalreLio.Core.Constants.ApplicationDirectory));
        // A corrupted configuration shows the exception text plus recovery steps naming the
        // application directory, then aborts.
        return;
      }
      catch (DocCommentFormatException ex)
      {
        // Appends the inner exception's message after a colon and a newline; for example "Bad
        // format" with inner "Unknown tag" becomes "Bad format:", a line break, then "Unknown
        // tag".
        string msg = ex.Message;
        if (ex.InnerException != null)
        {
          msg = msg + ":";
          msg = msg + Environment.NewLine;
          msg = msg + ex.InnerException.Message;
        }
        ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService)))
            .ShowErrorMessage(msg);
        return;
      }
      catch (System.IO.FileNotFoundException fileNotFoundEx)
      {
        // A missing file is logged with its file name and fusion log, with null values replaced by
        // empty strings; the first placeholder is always filled with an empty string. No message
        // reaches the user.
        UnhandledExceptionManager.LogHandler(string.Format(
          "Error documenting {0}:\n{1}\n\nStack trace:{2}\n\nFile Name:{3}\n\nFusionLog:{4}\n",
          string.Empty,
          fileNotFoundEx.Message,
          fileNotFoundEx.StackTrace,
          fileNotFoundEx.FileName == null ? "" : fileNotFoundEx.FileName,
          fileNotFoundEx.FusionLog == null ? "" : fileNotFoundEx.FusionLog));
        return;
      }
      catch (Exception ex)
      {
        // Any other failure is logged with its message and stack trace only; the user sees no
        // message.
        UnhandledExceptionManager.LogHandler(string.Format(
          "Error documenting {0}:\n{1}\n\nStack trace:{2}",
          string.Empty,
          ex.Message,
          ex.StackTrace
          ));
        return;
      }
      finally
      {
        // Closes the undo context only when none was open at the start, that is, only the one this
        // call opened.
        if (!undoContextClosed)
        {
          if (DTEWrapper.GetUndoContext(this.ApplicationObject) != null)
          {
            DTEWrapper.GetUndoContext(this.ApplicationObject).Close();
          }
        }

        // Passing 0 releases the window update lock. This runs on every exit from the try,
        // including the returns in the catch blocks.
        bool wasActiveWindow = WindowHelper2.LockWindowUpdate(0);
      }
    }

    protected internal override bool TryGetSelection(
      _DTE application, 
      TextSelection objSel, 
      CodeLanguage language, 
      out object[] tag, 
      out string commentError, 
      bool action)
    {
      // On success ActiveCodeDocument.ObjectUnderCursor holds what will be documented. tag is
      // always null, and commentError starts empty so later steps can fill it.
      bool invalid = false;

      tag = null;
      commentError = string.Empty;

      if (objSel == null)
      {
        UnhandledExceptionManager.LogHandler("TextSelection is null.");
        SetMessageIfEmpty(ref commentError, "Environment Integration error - Selection in the active window is empty.");
        return false;
      }

      // The cursor column is taken before resolution starts; the last fallback below depends on
      // it.
      var selectionCharType = objSel.CurrentColumn;

      try
      {
        // First attempt: a false result from GetObjectUnderCursor marks the selection invalid but
        // leaves two fallbacks to try.
        invalid = !GetObjectUnderCursor(false, out commentError);

        if (!invalid)
        {
          // The nested ifs act as one AND: the object is rejected only when it is none of these
          // five kinds.
          if (!(ActiveCodeDocument.ObjectUnderCursor is IType))
          if (!(ActiveCodeDocument.ObjectUnderCursor is IMember))
          if (!(ActiveCodeDocument.ObjectUnderCursor is ITypeScriptMember))
          if (!(ActiveCodeDocument.ObjectUnderCursor is ITypeScriptType))
          if (!(ActiveCodeDocument.ObjectUnderCursor is ICompilationUnit))
          {
            UnhandledExceptionManager.LogHandler(
              "IsValid->!(_currentObjectUnderCursor is IType || _currentObjectUnderCursor is IMember || _currentObjectUnderCursor is ICompilationUnit)"
              + ActiveCodeDocument.CurrentProjectFile.FullName);
            invalid = true;
            SetMessageIfEmpty(ref commentError, NoSelectionMessage);
          }
          
          if (!invalid)
          {
            // A selected member is replaced by its parent, so the whole containing type gets
            // documented. A TypeScript member with a null parent stays as the object under the
            // cursor.
            if (ActiveCodeDocument.ObjectUnderCursor is IMember)
            {
              ActiveCodeDocument.ObjectUnderCursor =
                ((IMember)ActiveCodeDocument.ObjectUnderCursor).Parent;
            }
            else if (ActiveCodeDocument.ObjectUnderCursor is ITypeScriptMember)
            {
              if (((ITypeScriptMember)ActiveCodeDocument.ObjectUnderCursor).Parent != null)
              {
                ActiveCodeDocument.ObjectUnderCursor =
                ((ITypeScriptMember)ActiveCodeDocument.ObjectUnderCursor).Parent;
              }
            }
          }
        }

        if (!invalid)
        {
          return true;
        }

        // Second attempt through GetCodeElementUnderCursor; if it succeeds, whatever it set is
        // what will be documented.
        if (GetCodeElementUnderCursor(true, language, ref commentError))
        {
          return true;
        }

        if (objSel != null)
        {
          // Last fallback: with the cursor in columns 1 to 3 inclusive, the whole project file
          // becomes the object. For example, column 2 returns true, while column 4 falls through
          // to the log line and false.
          if (selectionCharType >= 1)
          {
            if (selectionCharType <= 3)
            {
              string error;
              bool infoAvail = GetObjectUnderCursor(false, out error);

              ActiveCodeDocument.ObjectUnderCursor = ActiveCodeDocument.CurrentProjectFile;
              return true;
            }
          }
        }

        // All three attempts failed; the method returns false with whatever message was set.
        UnhandledExceptionManager.LogHandler("There is no code element selected in active window.");

      }
      catch (Exception ex)
      {
        // Any exception during resolution is logged, its message is added to commentError, and the
        // method returns false.
        UnhandledExceptionManager.LogExceptionHandler(
          "Error determining the current code element",
          ex);
        
        SetMessageIfEmpty(ref commentError, "Environment Integration error - Error occurred when determining selected code element: " + ex.Message);
      }

      return false;
    }

    /// <summary>
    /// Processes the CodeClass
    /// </summary>
    /// <param name="selection">Selection</param>
    /// <param name="parentNode">element node</param>
    /// <param name="language">Language</param>
    protected internal void DocumentCodeElements(
        ProjectFileContext commentsParser,
        TextSelection selection,
        CodeElements parentNode, 
        CodeLanguage language)
    {
      // Three visibility switches, each true by default: whether internal, protected and private
      // elements are documented. They are read again on every call, including the recursive ones.
      var configProperties = (XmlUserSettingsService)ServiceManager.Services.GetService(typeof(XmlUserSettingsService));
      bool internals = configProperties.GetProperty(
        "HelpFileDocumentFileInternals", true);
      bool protecteds = configProperties.GetProperty(
        "HelpFileDocumentFileProtected", true);
      bool privates = configProperties.GetProperty(
        "HelpFileDocumentFilePrivates", true);

      if (
        parentNode != null)
      {
        var codeMembers = CodeDomHelper.GetCodeElementList(
          commentsParser.GetProjectFile(),
          parentNode);

        if (codeMembers != null)
        {
          var codeMembersCount = codeMembers.Count;

          var managedConsoleService = (HelpDocumentationBuilder)ServiceManager.Services.GetService(typeof(HelpDocumentationBuilder));
          bool showProgressBar = true;
          try
          {
            if (showProgressBar)
            {
              managedConsoleService.ShowWaitDialog(GetWinWrapper());
            }

            var membersProgress = 1;
            // Walks the elements from last to first. Namespaces, interfaces, enums, classes and
            // structs are recursed into before the element itself is handled, so nested members
            // get their comments before their container does.
            for (var index = (codeMembers.Count - 1); index >= 0; --index)
            {
              var codeElement = codeMembers[index];

              var codeNamespace = codeElement as CodeNamespace;
              if (codeNamespace != null)
              {
                this.DocumentCodeElements(
                  commentsParser, selection, codeNamespace.Children,
                  language);
              }

              var codeInterface = codeElement as CodeInterface2;
              if (codeInterface != null)
              {
                this.DocumentCodeElements(
                  commentsParser,
                  selection, codeInterface.Children,
                  language);
              }

              var codeEnum = codeElement as CodeEnum;
              if (codeEnum != null)
              {
                this.DocumentCodeElements(
                  commentsParser, selection, codeEnum.Children,
                  language);
              }

              var codeClass = codeElement as CodeClass2;
              if (codeClass != null)
              {
                this.DocumentCodeElements(
                  commentsParser,
                  selection, codeClass.Children,
                  language);
              }

              var codeStruct = codeElement as CodeStruct2;
              if (codeStruct != null)
              {
                this.DocumentCodeElements(
                  commentsParser,
                  selection, codeStruct.Children,
                  language);
              }

              // Elements filtered out by visibility are skipped here, but their children were
              // already handled by the recursion above. So members of a private class are still
              // documented when privates are turned off.
              if (!this.CodeElementOptionCheck(codeElement, internals, protecteds, privates))
              {
                continue;
              }

              // Each element gets a fresh ProjectFileContext. Whether the Enabled bit is set in
              // Flags is passed on to the factory; a null result means the element is skipped
              // without counting.
              CommentGeneratorBase documenter =
                CodeElementFactory.CreateCodeElement(
                  new ProjectFileContext(ActiveCodeDocument.CurrentProjectFile),
                  codeElement,
                  null,
                  language,
                  (Flags & FeatureFlags.Enabled) == FeatureFlags.Enabled,
                  false);
              if (documenter != null)
              {
                try
                {
                  // InsertComment runs in finally, so it is attempted even if building the
                  // template throws; that exception still propagates afterwards. Exceptions from
                  // the insertion itself are swallowed, so one bad element does not stop the loop.
                  string columnErrorMessage = documenter.GetMemberTemplate(false);
                }
                finally
                {
                  try
                  {
                    documenter.InsertComment(selection);
                  }
                  catch (Exception)
                  {
                  }
                }

                if (showProgressBar)
                {
                  // The count covers only elements that produced a documenter, while the total
                  // includes skipped ones; with two of five elements filtered out, the last
                  // caption reads "3 of 5".
                  managedConsoleService.SetWaitCaption(
                      string.Format("Documenting {0} of {1} members", membersProgress, codeMembersCount));
                }

                membersProgress++;
              }
            }
          }
          finally
          {
            if (showProgressBar)
            {
              managedConsoleService.StartProgressTimer();
            }
          }
        }
      }
    }

    /// <summary>
    /// Processes the CodeElement
    /// </summary>
    /// <param name="selection">Selection</param>
    /// <param name="element">element node</param>
    /// <param name="language">Language</param>
    protected internal void DocumentModelObject(
      TextSelection selection,
      object element, 
      CodeLanguage language)
    {
      // Finds the class to document. For a member it is the member's parent, for a type
      // declaration the declaration's parent, and otherwise the element itself if it is an
      // IClassBase. When an element is both a member and a type declaration, the declaration's
      // parent wins.
      IClassBase parent = null;

      IMember memberElement = element as IMember;
      if (memberElement != null)
      {
        parent = memberElement.Parent as IClassBase;
      }

      ITypeDeclaration typeDeclaration = element as ITypeDeclaration;
      if (typeDeclaration != null)
      {
        parent = typeDeclaration.Parent as IClassBase;
      }

      if (parent == null)
      {
        parent = element as IClassBase;
      }

      if (parent != null)
      {
        // Keys are ordered by source region through MemberComparer, and the values are copied out
        // in that order. Two scopes whose regions compare equal count as one key, so only the
        // first is kept.
        var memberList =
          new SortedDictionary<IScope, IScope>(
            new MemberComparer<IScope>());

        this.CollectScopes(parent, memberList, language);
        var scope = new List<IScope>();
        foreach (IScope key in memberList.Values)
        {
          scope.Add(key);
        }

        var managedConsoleService = (HelpDocumentationBuilder)ServiceManager.Services.GetService(typeof(HelpDocumentationBuilder));
        bool showProgressBar = scope.Count > MEMBERS_PROGRESS_THRESHOLD;
        try
        {
          if (showProgressBar)
          {
            managedConsoleService.ShowWaitDialog(GetWinWrapper());
          }

          var commentsParser = new ProjectFileContext(
            ActiveCodeDocument.CurrentProjectFile);

          var membersProgress = 1;
          var membersCollection = scope.ToArray();
          // Members are handled from the last in source order to the first, so text inserted for
          // one member lies below the members still waiting.
          for (var index = membersCollection.Length - 1; index >= 0; --index)
          {
            DocumentMember(
              commentsParser,
              selection,
              membersCollection[index],
              language,
              false);

            // With 120 scopes the caption is set after members 10, 20 and so on up to 120, for
            // example "Documenting 10 of 120 members".
            if (showProgressBar && 
                (membersProgress % MEMBERS_PROGRESS_STEP == 0))
            {
              managedConsoleService.SetWaitCaption(
                  string.Format("Documenting {0} of {1} members",
                                       membersProgress,
                                       membersCollection.Length));
            }

            membersProgress++;
          }

          // Runs once after all members are documented, with the same selection and current
          // project file.
          ParseProjectFile(selection, ActiveCodeDocument.CurrentProjectFile);
        }
        finally
        {
          if (showProgressBar)
          {
            managedConsoleService.StartProgressTimer();
          }
        }
      }
    }

    /// <summary>
    /// Adds to members every scope of current that is declared in the active file: filtered inner
    /// members, the enum values, nested types through recursion, and the type declaration itself.
    /// </summary>
    protected internal void CollectScopes(
        IClassBase current, 
        SortedDictionary<IScope, IScope> members, 
        CodeLanguage language)
    {
      var configProperties = (XmlUserSettingsService)ServiceManager.Services.GetService(typeof(XmlUserSettingsService));
      bool internals = configProperties.GetProperty(
        "HelpFileDocumentFileInternals", true);
      bool protecteds = configProperties.GetProperty(
        "HelpFileDocumentFileProtected", true);
      bool privates = configProperties.GetProperty(
        "HelpFileDocumentFilePrivates", true);

      // A type contributes only when it has a declaration keyed by the active file's full name; a
      // partial type declared only in other files adds nothing.
      ITypeDeclaration typeDeclaration = null;
      if (current.TypeDeclarations != null)
      {
        if (current.TypeDeclarations.Count > 0)
        {
          if (current.TypeDeclarations.Contains(ActiveCodeDocument.CurrentProjectFile.FullName))
          {
            typeDeclaration = 
              current.TypeDeclarations[ActiveCodeDocument.CurrentProjectFile.FullName];
          }
        }
      }

      if (typeDeclaration != null)
      {
        IClassInterface cinterface = current as IClassInterface;
        if (cinterface != null)
        {
          // Inner members are limited to the active file, then synthetic members and those failing
          // the visibility switches are dropped. In JavaScript, constructors are dropped too.
          var innerMembers =
            this.FilterSortCodeElements(cinterface.InnerMembers);

          if (innerMembers != null)
          {
            if (innerMembers.Count > 0)
            {
              for (var index = 0; index < innerMembers.Count; ++index)
              {
                IMember current2 = innerMembers[index];
                if ((current2.Modifiers & MemberModifiers.Synthetic) !=
                    MemberModifiers.Synthetic)
                {
                  if (this.CodeElementOptionCheck(current2, internals, protecteds, privates))
                  {
                    if (
                      !(language == CodeLanguage.Javascript 
                        && current2 is IMethod 
                        && ((IMethod)current2).IsConstructor))
                    {
                      if (!members.ContainsKey(current2))
                      {
                        members.Add(current2, current2);
                      }
                    }
                  }
                }
              }
            }
          }

          // Nested types declared in the active file are recursed into with the same dictionary,
          // so all levels end up in one region-ordered set.
          var childBases = cinterface.InnerTypeMembers;
          if (childBases != null)
          {
            childBases = this.FilterSortCodeElements(childBases);

            int childBasesCount = childBases.Count;
            for (var typeIndex = 0; typeIndex < childBasesCount; ++typeIndex)
            {
              IClassBase typeMember = childBases[typeIndex];
              if (typeMember.TypeDeclarations != null)
              {
                if (typeMember.TypeDeclarations.Count > 0)
                {
                  if (typeMember.TypeDeclarations.Contains(ActiveCodeDocument.CurrentProjectFile.FullName))
                  {
                    this.CollectScopes(
                      typeMember, members, language);
                  }
                }
              }
            }
          }
        }
        else
        {
          // Enum values are added without the synthetic or visibility checks used for class
          // members.
          var enumeration = current as IEnum;
          if (enumeration != null)
          {
            if (enumeration.Members != null)
            {
              if (enumeration.Members.Count > 0)
              {
                for (var index = 0; index < enumeration.Members.Count; ++index)
                {
                  IMember member = enumeration.Members[index];
                  if (!members.ContainsKey(member))
                  {
                    members.Add(enumeration.Members[index], member);
                  }
                }
              }
            }
          }
        }

        // Except in JavaScript, the type declaration itself is added, so it is documented in
        // region order together with its members.
        if (language != CodeLanguage.Javascript)
        {
          if (!members.ContainsKey(typeDeclaration))
          {
            members.Add(typeDeclaration, typeDeclaration);
          }
        }
      }
    }

    /// <summary>
    /// Returns false only when the element's access is excluded by one of the three switches.
    /// Modifiers come from IMember, then ITypeScriptMember, then a reflected Access property
    /// converted from vsCMAccess; a reflection failure leaves them at zero.
    /// </summary>
    private bool CodeElementOptionCheck(object codeMember, bool internals, bool protecteds, bool privates)
    {
      MemberModifiers memberModifiers = 0;

      IMember memberElement = codeMember as IMember;
      ITypeScriptMember tsMemberElement = codeMember as ITypeScriptMember;
      if (memberElement != null)
      {
        memberModifiers = memberElement.Modifiers;
      }
      else if (tsMemberElement != null)
      {
        memberModifiers = tsMemberElement.Modifiers;
      }
      else
      {
        try
        {
          object oaccess = ReflectionUtility.GetProperty("Access", codeMember);
          if (oaccess != null)
          {
            memberModifiers = CodeDomHelper.ToMemberModifiers((vsCMAccess)oaccess);
          }
        }
        catch (Exception)
        {
        }
      }

      // Zero modifiers, for example when no Access property exists, always count as included.
      if (memberModifiers != 0)
      {
        if (!internals)
        {
          // A member carrying both the Protected and Internal bits is excluded when either switch
          // is off. For instance, with internals on and protecteds off, the Protected bit alone is
          // enough to return false.
          if (((memberModifiers & MemberModifiers.Internal) == MemberModifiers.Internal)
            || ((memberModifiers & (MemberModifiers.Protected | MemberModifiers.Internal)) == (MemberModifiers.Protected | MemberModifiers.Internal)))
          {
            return false;
          }
        }

        if (!protecteds)
        {
          if (((memberModifiers & MemberModifiers.Protected) == MemberModifiers.Protected)
            || ((memberModifiers & (MemberModifiers.Protected | MemberModifiers.Internal)) == (MemberModifiers.Protected | MemberModifiers.Internal)))
          {
            return false;
          }
        }

        // Private elements are excluded only by the privates switch.
        if (!privates)
        {
          if ((memberModifiers & MemberModifiers.Private) == MemberModifiers.Private)
          {
            return false;
          }
        }

        return true;
      }

      return true;
    }

    /// <summary>
    /// Processes the CodeElement
    /// </summary>
    /// <param name="selection">Selection</param>
    /// <param name="element">element node</param>
    private void ProcessITypeScriptType(
      TextSelection selection,
      object element)
    {
      var type = element as ITypeScriptType;
      if (type != null)
      {
        var memberList =
          new SortedDictionary<IScope, IScope>(
            new MemberComparer<IScope>());

        this.CollectTypeScriptScopes(type, memberList);
        var scope = new List<IScope>();
        foreach (IScope key in memberList.Values)
        {
          scope.Add(key);
        }

        var managedConsoleService = (HelpDocumentationBuilder)ServiceManager.Services.GetService(typeof(HelpDocumentationBuilder));
        bool showProgressBar = scope.Count > MEMBERS_PROGRESS_THRESHOLD;
        try
        {
          if (showProgressBar)
          {
            managedConsoleService.ShowWaitDialog(GetWinWrapper());
          }

          var commentsParser = new ProjectFileContext(
            ActiveCodeDocument.CurrentProjectFile);

          var membersProgress = 1;
          var scopes = scope.ToArray();
          // Goes from last to first in region order, like DocumentModelObject, with the same
          // threshold and caption steps.
          for (var index = scopes.Length - 1; index >= 0; --index)
          {
            DocumentMember(
              commentsParser,
              selection,
              scopes[index],
              CodeLanguage.TypeScript,
              false);

            if (showProgressBar && 
                (membersProgress % MEMBERS_PROGRESS_STEP == 0))
            {
              managedConsoleService.SetWaitCaption(
                  string.Format("Documenting {0} of {1} members",
                                       membersProgress,
                                       scopes.Length));
            }

            membersProgress++;
          }

          ParseProjectFile(selection, ActiveCodeDocument.CurrentProjectFile);
        }
        finally
        {
          if (showProgressBar)
          {
            managedConsoleService.StartProgressTimer();
          }
        }
      }
    }

    /// <summary>
    /// Adds the type's members that pass the visibility switches, then the type itself, into the
    /// region-ordered dictionary.
    /// </summary>
    protected internal void CollectTypeScriptScopes(
        ITypeScriptType current, 
        SortedDictionary<IScope, IScope> members)
    {
      var configProperties = (XmlUserSettingsService)ServiceManager.Services.GetService(typeof(XmlUserSettingsService));
      bool internals = configProperties.GetProperty(
        "HelpFileDocumentFileInternals", true);
      bool protecteds = configProperties.GetProperty(
        "HelpFileDocumentFileProtected", true);
      bool privates = configProperties.GetProperty(
        "HelpFileDocumentFilePrivates", true);

      TypeScriptMemberCollection current2 = current.Members;
      if (current2 != null)
      {
        if (current2.Count > 0)
        {
          for (int index = 0; index < current2.Count; index++)
          {
            var current3 = current2[index];

            // SPECIAL TYPESCRIPT CASE
            // TypeScript enum is compiled as one single variable so let's check if there is previous variable with same definition in the same line
            if (index > 0
              && current3.DeclarationIdentifier != null
              && current3 is ITypeScriptMemberVariable
              && !(current is ITypeScriptEnum)
              && current2[index - 1] is ITypeScriptMemberVariable
              && current2[index - 1].DeclarationIdentifier != null
              && ((IScope) current2[index - 1].DeclarationIdentifier).Region.EndLine ==
                 ((IScope)current3.DeclarationIdentifier).Region.StartLine)
            {
              continue;
            }

            // Keys whose region equals one already present are treated as duplicates and not added
            // again.
            if (this.CodeElementOptionCheck(current3, internals, protecteds, privates))
            {
              if (!members.ContainsKey(current3))
              {
                members.Add(current3, current3);
              }
            }
          }
        }
      }

      // The type itself is added whatever its own visibility, so it always gets a comment.
      if (!members.ContainsKey(current))
      {
        members.Add(current, current);
      }
    }
    
    /// <summary>
    /// Keeps only members whose project file matches the active file by full name, ignoring case
    /// under the current culture; members without a project file are dropped. Walking backwards
    /// reverses the order, so [A, B, C] becomes [C, B, A]. That order does not matter in
    /// CollectScopes, because the dictionary sorts again.
    /// </summary>
    private MemberCollection FilterSortCodeElements(
      MemberCollection rawCodeElements)
    {
      var filteredCodeElements = new MemberCollection();
      for (int index = rawCodeElements.Count - 1; index >= 0; --index)
      {
        var member = rawCodeElements[index];

        if (member.ProjectFile != null)
        {
          if (string.Compare(
            member.ProjectFile.FullName,
            ActiveCodeDocument.CurrentProjectFile.FullName,
            StringComparison.CurrentCultureIgnoreCase) == 0)
          {
            filteredCodeElements.Add(member);
          }
        }
      }
      return filteredCodeElements;
    }

    /// <summary>
    /// Keeps nested types with a declaration keyed by the active file's full name, also in reversed
    /// order. The lookup uses TypeDeclarations.Contains, not the case-insensitive compare used
    /// above.
    /// </summary>
    private ClassBaseCollection FilterSortCodeElements(
      ClassBaseCollection rawCodeElements)
    {
      var filteredCodeElements = new ClassBaseCollection();
      for (int index = rawCodeElements.Count - 1; index >= 0; --index)
      {
        var member = rawCodeElements[index];

        if (member.TypeDeclarations != null)
        {
          if (member.TypeDeclarations.Count > 0)
          {
            if (member.TypeDeclarations.Contains(ActiveCodeDocument.CurrentProjectFile.FullName))
            {
              filteredCodeElements.Add(member);
            }
          }
        }
      }
      return filteredCodeElements;
    }

    /// <summary>
    /// Orders scopes by source region. A type declaration is placed by the region of its
    /// declaration identifier when it has one, rather than by its full body. A null member or null
    /// region is logged and sorted before the other argument.
    /// </summary>
    protected internal class MemberComparer<T> : IComparer<T>
      where T : IScope
    {
      public int Compare(T member1, T member2)
      {
        // When both arguments are null, the first check wins and -1 is returned.
        if (member1 == null)
        {
          UnhandledExceptionManager.LogHandler("MemberComparer<T>->member1 is NULL");
          return -1;
        }

        if (member2 == null)
        {
          UnhandledExceptionManager.LogHandler("MemberComparer<T>->member2 is NULL");
          return 1;
        }

        var region1 = member1.Region;
        if (member1 is ITypeDeclaration)
        {
          if (((ITypeDeclaration)member1).DeclarationIdentifier != null)
          {
            region1 = ((IScope)((ITypeDeclaration)member1).DeclarationIdentifier).Region;
          }
        }

        var region2 = member2.Region;
        if (member2 is ITypeDeclaration)
        {
          if (((ITypeDeclaration)member2).DeclarationIdentifier != null)
          {
            region2 = ((IScope)((ITypeDeclaration)member2).DeclarationIdentifier).Region;
          }
        }

        if (region1 == null)
        {
          UnhandledExceptionManager.LogHandler(
            "MemberComparer<T>->region1 is NULL, " + member1.ToString());
          return -1;
        }

        if (region2 == null)
        {
          UnhandledExceptionManager.LogHandler(
            "MemberComparer<T>->region2 is NULL, " + member2.ToString());
          return 1;
        }

        // The result depends on the region type's CompareTo; a result of 0 makes SortedDictionary
        // treat the two scopes as the same key.
        return region1.CompareTo(region2);
      }
    }
  }
}
