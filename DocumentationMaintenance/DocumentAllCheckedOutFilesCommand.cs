/*
 * Generates XML comments, after one confirmation prompt, for every solution file that
 * DocumentLocator accepts as editable, all inside one Visual Studio undo context. HandleCommand
 * collects the files, shows a cancellable progress form and loops over them. For each file,
 * DocumentFile gathers types, members, namespaces and script functions into a sorted set through
 * DocumentTypeMembers and AddAllScriptFunctions, calls DocumentMember on each entry, and then
 * calls it on the file header. The progress form and the bCurrentProcessingCancelled flag are
 * shared state: the form's cancel event sets the flag, and the per-file and per-member loops check
 * it between steps. Application.DoEvents runs between the steps so the form stays responsive on
 * the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Wrappers;
using TalreLio.LorvoLor;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.Platform;

namespace DocumentationMaintenance;

/// <summary>
/// Command handler built on DocumentTypeCommandImplementation; it overrides DocumentMember and is
/// enabled only while a solution is open.
/// </summary>
internal class DocumentAllCheckedOutFilesCommand : DocumentTypeCommandImplementation
{
  #region Constants

  /// <summary>
  /// Confirmation shown before a run starts; answering no ends HandleCommand before any file is
  /// touched.
  /// </summary>
  private const string strStartLorvoLorActionQuestionNoActionLabel =
    "You are about to start generating XML Comments for the checked out files." +
    "\n\nWarning: If your solution is not under source control, " +
    "this action will document ALL FILES in your solution." +
    "\n\nDo you want to proceed?";

  /// <summary>
  /// Asked after the cancel button was pressed mid-run; yes stops the run, no resets the cancel
  /// flag and processing continues.
  /// </summary>
  private const string strStartLorvoLorActionQuestionActionLabel =
    "You are about to stop XML Comment generation for checked out files. Do you want to stop it?";

  /// <summary>
  /// Text of the completion box shown by FinishGuardGeneration; it refers to the single undo
  /// context that the run opens.
  /// </summary>
  private const string strActionCompleted =
    "If necessary you can undo the generated comments using the Edit -> Undo command in Visual Studio.";

  /// <summary>
  /// Win32 window-long index passed to SetWindowLong in ShowProgressBar to make the host window the
  /// owner of the progress form.
  /// </summary>
  private const int GwlHwndParent = -8;

  #endregion

  #region Fields

  /// <summary>
  /// Progress form for the current run. It is created in ShowProgressBar and then unhooked,
  /// disposed and set to null, either in ShowQuestionYesNo on a confirmed stop or in the finally
  /// block of HandleCommand, which skips it when it is already null.
  /// </summary>
  private AnalysisProgressForm theAnalysisProgressForm;
  /// <summary>
  /// Set by CancelPressed from the progress form and checked after each file and after each member
  /// in DocumentFile. It is reset to false when a run starts and when the user declines to stop.
  /// </summary>
  private bool bCurrentProcessingCancelled;

  #endregion

  #region Constructors and Destructors

  public DocumentAllCheckedOutFilesCommand()
  {
    commandId = 0x00002045;
  }

  #endregion

  #region Public Methods and Operators

  /// <summary>
  /// Always reports the command as supported; it is also reported as enabled only when the project
  /// service exists and has a current open solution. For example, with no solution loaded the
  /// command appears disabled.
  /// </summary>
  public override OLECMDF CommandFlags()
  {
    {
      IProjectService svc_proj = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
      if (svc_proj != null)
      {
        if (svc_proj.CurrentOpenSolution != null)
        {
          return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
        }
      }

      return OLECMDF.OLECMDF_SUPPORTED;
    }
  }

  /// <summary>
  /// Runs the whole batch: guard checks, confirmation, undo context, documentation of each file
  /// with progress and cancellation, and then cleanup that runs even after an exception or a stop.
  /// </summary>
  public override void HandleCommand(IntPtr inValue, IntPtr outValue)
  {
    // The message service is fetched once and used for the warnings, the start question and the
    // error boxes below.
    var theMessageService =
      (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
    UnhandledExceptionManager.LogHandler("DocumentAllCheckedOutFilesCommandImplementation->Run...");

    // The command is refused with a warning while a solution load is still pending.
    if (SolutionEventListener.GetInstance().IsLoadPending())
    {
      UnhandledExceptionManager.LogHandler(
        "DocumentAllCheckedOutFilesCommandImplementation->Run: solution loading...");
      theMessageService.ShowWarningMessage(
        "The action cannot be performed at this time - Visual Studio still loading the project.");
      return;
    }

    // Without the host application object no window or undo context can be reached, so the command
    // stops here.
    if (ApplicationObject == null)
    {
      UnhandledExceptionManager.LogHandler(
        "DocumentAllCheckedOutFilesCommandImplementation->Run: Application is null");
      theMessageService.ShowWarningMessage(
        "Environment Integration error - Application object is not accessible.");
      return;
    }

    // A FileNotFoundException from LookupTables.IsReady shows the about dialog and ends the
    // command. Any other exception goes to the generic handler and the run continues.
    try
    {
      LookupTables.IsReady();
    }
    catch (FileNotFoundException)
    {
      using var theAboutDialog = new AboutDialog();
      theAboutDialog.ShowDialog(GetWinWrapper());
      return;
    }
    catch (Exception theException)
    {
      UnhandledExceptionManager.GenericExceptionHandler(
        "DocumentAllCheckedOutFilesCommandImplementation", theException);
    }

    if (
      !theMessageService.AskQuestion(GetWinWrapper(),
        strStartLorvoLorActionQuestionNoActionLabel,
        TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
    {
      UnhandledExceptionManager.LogHandler(
        "DocumentAllCheckedOutFilesCommandImplementation->Run: Documenting was cancelled by user.");
      return;
    }

    // Done once per run, before any file is parsed.
    LoadMscorlibReferences();

    // Declared outside the try so that the finally block can process the same files again after a
    // failure or a stop.
    List<IProjectFile>? theCheckedOutFiles = null;
    var isDisabledForeground = false;
    // True when an undo context was already open before the run; in that case the run neither
    // opens nor closes one, so its edits join the open context.
    var theOldDTEUndoContext =
      DTEWrapper.GetUndoContext((_DTE)ApplicationObject) != null &&
      DTEWrapper.GetUndoContext((_DTE)ApplicationObject)!.IsOpen;

    try
    {
      // disable ForegroundLocking to allow updating UI
      if (ApplicationObject.MainWindow != null)
      {
        var hWnd = WindowWrapper.GetHWnd(ApplicationObject.MainWindow);
        var result = WindowHelper2.AllowSetForegroundWindow(hWnd.ToInt32());
        // Records that the finally block must call AllowSetForegroundWindow again with 0.
        isDisabledForeground = true;
      }

      if (theOldDTEUndoContext == false)
      {
        if (DTEWrapper.GetUndoContext((_DTE)ApplicationObject) != null)
        {
          // Opens one undo context for the whole run, so a single Edit -> Undo reverts all
          // generated comments; the finally block closes it under the same condition.
          DTEWrapper.GetUndoContext((_DTE)ApplicationObject)!.Open("LorvoLor Action: Document Checked out files",
            false);
        }
      }

      // Returns an empty list, never null, when no solution is open. An empty list still shows the
      // progress form and the completion message.
      theCheckedOutFiles = GetCheckedOutFilesInSolution();

      if (theCheckedOutFiles != null)
      {
        // Stays null when no status bar service is registered; every use below goes through the
        // null-conditional operator.
        IDoubleProgressMonitor? theDoubleProgressMonitor = null;
        var theStatusBarService =
          (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
        if (theStatusBarService != null)
        {
          theDoubleProgressMonitor = theStatusBarService.ProgressMonitor;
        }

        bCurrentProcessingCancelled = false;
        // Creates theAnalysisProgressForm with cancel enabled and with the host window as its
        // owner.
        ShowProgressBar(GetWinWrapper(), true, true);
        theAnalysisProgressForm!.ShowMemory = false;

        // set the number of work items in the progress bar to the number of files we process
        theDoubleProgressMonitor?.TotalBeginProgress(theCheckedOutFiles.Count);

        // disable the "Header file contains documentation" prompt for all affected projects
        var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
        // The current setting is saved before being forced to false, so the finally block below
        // restores it even when a file throws or the user stops the run.
        var currentValue = propertyService.GetProperty("ShowExisingFileHeaderWarningMessage", true);
        propertyService.SetProperty("ShowExisingFileHeaderWarningMessage", bool.FalseString);

        try
        {
          // For each file, the total progress first advances by one and the file gets a
          // sub-progress of 1000 steps. DocumentFile later resets that sub-progress with
          // BeginProgress, sized to its entry count.
          foreach (var theCheckedOutFile in theCheckedOutFiles)
          {
            theDoubleProgressMonitor?.TotalWorked();

            // show progress during generate comments
            theDoubleProgressMonitor?.BeginProgress(
              string.Format("Documenting file \"{0}\"...",
                WindowHelper2.ShortenPath(theCheckedOutFile.Name, 30)), 1000);
            // Lets the progress form repaint and handle a pending cancel click before the file's
            // work starts.
            System.Windows.Forms.Application.DoEvents();
            DocumentFile(theCheckedOutFile, theDoubleProgressMonitor);

            // DocumentFile also returns early between members when the flag is set, so the stop
            // question is asked right after that return.
            if (bCurrentProcessingCancelled)
            {
              // On yes, the completion message is shown and the method returns; the return still
              // runs both finally blocks, which restores the header warning setting and closes the
              // undo context. On no, ShowQuestionYesNo clears the flag and the loop continues with
              // the next file.
              if (ShowQuestionYesNo(strStartLorvoLorActionQuestionActionLabel))
              {
                FinishGuardGeneration();
                return;
              }
            }
          }

          // Reached only when the loop ran to the end without a confirmed stop.
          theDoubleProgressMonitor?.TotalDone();
        }
        finally
        {
          propertyService.SetProperty("ShowExisingFileHeaderWarningMessage", currentValue.ToString());
        }

        // Not reached after an exception; the catches below report the error and no completion
        // message is shown.
        FinishGuardGeneration();
      }
    }
    catch (CorruptedConfigurationException theException)
    {
      // Appends recovery steps to the exception's message, naming the configuration file and the
      // application directory.
      theMessageService.ShowErrorMessage(theException.Message +
                                         string.Format(
                                           "\r\n\r\nPlease exit all instances of Visual Studio and create a backup\r\n" +
                                           "copy of the file \"Configuration.gdc\" in the directory\r\n" +
                                           "\"{0}\".\r\n\r\n" +
                                           "Then delete the \".gdc\" file and start Visual Studio again\r\n" +
                                           "(a new \".gdc\" file will now be created automatically).\r\n\r\n" +
                                           "After that, you can compare the new file and your backup,\r\n" +
                                           "copy changes over the new file by importing the backup, etc.",
                                           TalreLio.Core.Constants.ApplicationDirectory));
    }
    catch (DocCommentFormatException theException)
    {
      // Adds the inner exception's message after a colon and a new line, so an outer "Bad format"
      // reads "Bad format:" followed by the inner text.
      var exceptionMessage = theException.Message;
      if (theException.InnerException != null)
      {
        exceptionMessage += ":";
        exceptionMessage += Environment.NewLine;
        exceptionMessage += theException.InnerException.Message;
      }

      theMessageService.ShowErrorMessage(exceptionMessage);
    }
    catch (FileNotFoundException theException)
    {
      // A missing file is only traced, with its file name and fusion log when present and an empty
      // string otherwise; no message box is shown.
      Trace.TraceError(
        "Error documenting {0}:\n{1}\n\nStack trace:{2}\n\nFile Name:{3}\n\nFusionLog:{4}\n",
        "",
        theException.Message,
        theException.StackTrace,
        theException.FileName == null
          ? ""
          : theException.FileName,
        theException.FusionLog == null
          ? ""
          : theException.FusionLog);
    }
    catch (Exception theException)
    {
      // Any other error is traced and not rethrown, so the finally block still cleans up.
      Trace.TraceError("Error documenting {0}:\n{1}\n\nStack trace:{2}", "",
        theException.Message, theException.StackTrace);
    }
    finally
    {
      // Uses the same condition as the opening step, so only a context that this run opened is
      // closed.
      if (theOldDTEUndoContext == false)
      {
        if (DTEWrapper.GetUndoContext((_DTE)ApplicationObject) != null)
        {
          DTEWrapper.GetUndoContext((_DTE)ApplicationObject)!.Close();
        }
      }

      if (theCheckedOutFiles != null)
      {
        // Every collected file is passed to ParseProjectFile with a null selection, including
        // after a stop or an exception.
        foreach (var theCheckedOutFile in theCheckedOutFiles)
        {
          ParseProjectFile(null, theCheckedOutFile);
        }
      }

      if (isDisabledForeground)
      {
        // Reverses the earlier AllowSetForegroundWindow call on the main window.
        var result = WindowHelper2.AllowSetForegroundWindow(0);
      }

      // Already null here when ShowQuestionYesNo disposed the form after a confirmed stop.
      if (theAnalysisProgressForm != null)
      {
        theAnalysisProgressForm.CancelPressed -= CancelPressed;
        theAnalysisProgressForm.Dispose();
        theAnalysisProgressForm = null;
      }
    }

    UnhandledExceptionManager.LogHandler("DocumentAllCheckedOutFilesCommandImplementation->Finish...");
  }

  /// <summary>
  ///   Show the cancalable progress of the document generation.
  /// </summary>
  /// <param name="owner">owner window.</param>
  /// <param name="showProgress">If true will show progress.</param>
  /// <param name="enableCancel">If true enables the cancel button.</param>
  private void ShowProgressBar(IWin32Window owner, bool showProgress, bool enableCancel)
  {
    // Any failure while building or showing the form is logged through the handled-exception
    // service and is not rethrown.
    try
    {
      theAnalysisProgressForm = new AnalysisProgressForm(TalreLio.GhostDoc.VsPackage.IconResource400);
      // Subscribed here and unsubscribed everywhere the form is disposed.
      theAnalysisProgressForm.CancelPressed += CancelPressed;

      if (owner != null)
      {
        // Reading Handle creates the form's window; SetWindowLong then makes the host window its
        // owner, so the form stays above the host.
        WindowHelper2.SetWindowLong(theAnalysisProgressForm.Handle, GwlHwndParent, owner.Handle);
      }

      if (enableCancel)
      {
        theAnalysisProgressForm.EnableCancel = true;
      }

      System.Windows.Forms.Application.DoEvents();

      if (showProgress)
      {
        theAnalysisProgressForm.Show();
        var result = theAnalysisProgressForm.Focus();
      }
    }
    catch (Exception theException)
    {
      ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService)))
        .LogExceptionHandler(theException);
    }
  }

  /// <summary>
  /// Asks the stop question with the progress form as the owner. On yes, it unhooks and disposes
  /// the form and clears the field, so the later cleanup skips it. On no, it clears the cancel
  /// flag, so another cancel press is needed before the question is asked again.
  /// </summary>
  private bool ShowQuestionYesNo(string ashowMessage)
  {
    var theMessageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));

    if (
      theMessageService.AskQuestion(theAnalysisProgressForm, ashowMessage,
        TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
    {
      if (theAnalysisProgressForm != null)
      {
        theAnalysisProgressForm.CancelPressed -= CancelPressed;
        theAnalysisProgressForm.Dispose();
        theAnalysisProgressForm = null;
      }

      System.Windows.Forms.Application.DoEvents();

      return true;
    }

    bCurrentProcessingCancelled = false;
    return false;
  }

  /// <summary>
  /// Only records the request; the running loops decide when to act on it.
  /// </summary>
  private void CancelPressed(object? sender, CancelEventArgs args)
  {
    bCurrentProcessingCancelled = true;
  }

  /// <summary>
  ///   Gets the editable files of the currently open solution.
  /// </summary>
  /// <returns>
  ///   A list of the editable files in this solution; empty if no solution is open.
  /// </returns>
  private List<IProjectFile> GetCheckedOutFilesInSolution()
  {
    // Always returns this list, which stays empty when the project service, the open solution or
    // its file list is missing.
    var theFiles = new List<IProjectFile>();
    var theProjectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
    if (theProjectService != null)
    {
      if (theProjectService.CurrentOpenSolution != null)
      {
        var projectFiles = theProjectService.CurrentOpenSolution.GetAllProjectFiles();

        if (projectFiles != null)
        {
          var theCurrentFilesCount = projectFiles.Count;

          for (var i = 0; i < theCurrentFilesCount; i++)
          {
            var theCurrentFile = projectFiles[i];
            // A file is kept only when DocumentLocator.IsEditableFile accepts its full path; the
            // order follows the solution's file list.
            if (DocumentLocator.IsEditableFile(theCurrentFile.FullName))
            {
              theFiles.Add(theCurrentFile);
            }
          }
        }
      }
    }

    return theFiles;
  }

  /// <summary>
  /// Documents one file. It parses the file, picks the comment language from the compilation unit,
  /// and gathers types, members and namespaces other than the global one, then script functions and
  /// variables. Each group goes into a sorted dictionary, and its entries are documented in reverse
  /// sorted order before the file header is written. The method returns early for .xaml files and
  /// when the cancel flag is set between entries.
  /// </summary>
  private void DocumentFile(IProjectFile aFile, IDoubleProgressMonitor? monitor)
  {
    var showMessage = string.Format("Documenting file \"{0}\"...",
      WindowHelper2.ShortenPath(aFile.Name, 30));

    if (monitor != null)
    {
      monitor.Worked("Parsing...", 1);
    }

    var theStatusBar = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
    // Starts at 1 and grows by one for each documented entry; monitor.Worked receives it as the
    // running count.
    var processedElementsCount = 1;
    var helpBuilder =
      (HelpDocumentationBuilder)ServiceManager.Services.GetService(typeof(HelpDocumentationBuilder));
    var unit = (ICompilationUnit?)null;
    var theCurrentSelection = (TextSelection?)null;
    // C# is the default language. It stays in effect when no compilation unit is found or when the
    // unit's language is not one of the five mapped below.
    var language = CodeLanguage.CSharp;

    if (aFile != null)
    {
      // Sets a static logging switch for the output window; this method does not reset it.
      UnhandledExceptionManager.IsLogToOutputWindow = true;
      var parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
      var info = parser.ParseFile(aFile);

      unit = parser.GetCompilationUnitFromProjectFile(aFile);

      if (unit == null)
      {
        UnhandledExceptionManager.LogHandler("DocumentFile->unit=null for file: " + aFile.FullName);
      }

      if (unit != null)
      {
        // Maps the project language to the comment language; for example, a VisualBasic unit gives
        // CodeLanguage.Basic, and any other value keeps CSharp.
        switch (unit.Language)
        {
          case ProjectLanguage.Css:
            language = CodeLanguage.CSS;
            break;
          case ProjectLanguage.JavaScript:
            language = CodeLanguage.Javascript;
            break;
          case ProjectLanguage.CPlusPlus:
            language = CodeLanguage.CPlusPlus;
            break;
          case ProjectLanguage.TypeScript:
            language = CodeLanguage.TypeScript;
            break;
          case ProjectLanguage.VisualBasic:
            language = CodeLanguage.Basic;
            break;
        }
      }
    }

    // .xaml files are skipped after parsing, before any comment is generated. The comparison
    // ignores case, so ".XAML" is skipped as well.
    var extension = Path.GetExtension(aFile.FullName);

    if (!string.IsNullOrEmpty(extension))
    {
      if (
        extension
          .Equals(".xaml", StringComparison.CurrentCultureIgnoreCase))
      {
        return;
      }
    }

    var topicWriter = (ApiTopicWriter)ServiceManager.Services.GetService(typeof(ApiTopicWriter));
    var documentFile = new ProjectFileContext(aFile);

    if (unit != null)
    {
      if (unit.Project != null)
      {
        // Keyed with MemberComparer, so entries that compare as equal are added once; each scope
        // is documented once even when it is reached twice.
        var resultSet =
          new SortedDictionary<IScope, IScope>(new DocumentTypeCommandImplementation.MemberComparer<IScope>());

        // insert classes
        var members = unit.TypesTable;
        if (members != null)
        {
          // Types are visited from last to first; the order of the result is set by the comparer,
          // not by this loop.
          for (var i = members.Count - 1; i >= 0; i--)
          {
            var mbr = members[i];
            DocumentTypeMembers(
              aFile,
              mbr,
              resultSet,
              language
            );
          }
        }

        var theParserService =
          (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

        // insert namespaces
        var nss = unit.NamespaceDeclarations;
        if (nss != null)
        {
          for (var i = nss.Count - 1; i >= 0; i--)
          {
            var mbr = nss[i];
            // The global namespace is never added; every other namespace declaration is added
            // once.
            if (!mbr.FullyQualifiedName.Equals(theParserService.GlobalNamespace))
            {
              if (!resultSet.ContainsKey(mbr))
              {
                resultSet.Add(mbr, mbr); // insert to result
              }
            }
          }
        }

        // Copies the values in the comparer's order so they can be accessed by index.
        var scopesResult = new List<IScope>();
        foreach (var scope in resultSet.Values)
        {
          scopesResult.Add(scope);
        }

        if (monitor != null)
        {
          // Sizes the sub-progress to the entry count plus two; for example, 5 entries give 7
          // steps.
          monitor.BeginProgress(showMessage, scopesResult.Count + 2);
          monitor.Worked("Parsing...", 1);
          System.Windows.Forms.Application.DoEvents();
        }

        // Entries are documented from the end of the sorted list backwards; with three entries the
        // order is index 2, then 1, then 0.
        for (var i = scopesResult.Count - 1; i >= 0; i--)
        {
          if (theStatusBar != null)
          {
            theStatusBar.Message = showMessage;
          }
          // theCurrentSelection is null here, so DocumentMember works from the file context alone.
          DocumentMember(documentFile, theCurrentSelection, scopesResult[i], language, false);
          System.Windows.Forms.Application.DoEvents();

          if (bCurrentProcessingCancelled)
          {
            // Returns without writing the file header and without monitor.Done, so HandleCommand
            // can ask whether to stop.
            return;
          }

          processedElementsCount++;

          if (monitor != null)
          {
            var theMessage = "Generating XML comments for \"{0}\"...";

            if (scopesResult[i] is IClassContent)
            {
              monitor.Worked(
                string.Format(theMessage,
                  WindowHelper2.ShortenPath(((IClassContent)scopesResult[i]).Name, 30)), processedElementsCount);
            }
            else if (scopesResult[i] is ITypeDeclaration)
            {
              // For a type declaration, the progress text shows the name of its parent, cast to
              // IClassContent.
              monitor.Worked(
                string.Format(theMessage,
                  WindowHelper2.ShortenPath(
                    ((IClassContent)((ITypeDeclaration)scopesResult[i]).Parent).Name, 30)),
                processedElementsCount);
            }
            else
            {
              // Any other entry shows a generic label.
              monitor.Worked(string.Format(theMessage,
                WindowHelper2.ShortenPath("code element", 30)), processedElementsCount);
            }
          }
        }
      }
    }

    //Look into Members that are in script tags (attached to HTML documents)
    if (aFile != null)
    {
      // Script functions and variables, such as those in script blocks of HTML documents, go
      // through a separate sorted set and the same documenting loop. This part runs even when no
      // compilation unit was found.
      if (aFile.Script != null)
      {
        var resultSet =
          new SortedDictionary<IScope, IScope>(new DocumentTypeCommandImplementation.MemberComparer<IScope>());

        // Adds nested functions as well, at any depth.
        AddAllScriptFunctions(resultSet, aFile.Script.Functions);

        var variables = aFile.Script.Variables;
        if (variables != null)
        {
          // Each variable is added once; j holds the count, which is read once before the loop.
          for (int j = variables.Count(), i = 0; i < j; i++)
          {
            var variable = variables[i];
            if (!resultSet.ContainsKey(variable))
            {
              resultSet.Add(variable, variable); // insert to result
            }
          }
        }

        var scopesResult = new List<IScope>();
        foreach (var scope in resultSet.Values)
        {
          scopesResult.Add(scope);
        }

        if (monitor != null)
        {
          // Resets the sub-progress again, so a file with both code and script entries shows the
          // script pass as a new progress run.
          monitor.BeginProgress(showMessage, scopesResult.Count + 2);
          monitor.Worked("Parsing...", 1);
          System.Windows.Forms.Application.DoEvents();
        }

        // Same reverse-order loop and cancel check as for the code entries above.
        for (var i = scopesResult.Count - 1; i >= 0; i--)
        {
          if (theStatusBar != null)
          {
            theStatusBar.Message = showMessage;
          }
          DocumentMember(documentFile, theCurrentSelection, scopesResult[i], language, false);
          System.Windows.Forms.Application.DoEvents();

          if (bCurrentProcessingCancelled)
          {
            return;
          }

          processedElementsCount++;

          if (monitor != null)
          {
            var theMessage = "Generating XML comments for \"{0}\"...";

            if (scopesResult[i] is IClassContent)
            {
              monitor.Worked(
                string.Format(theMessage,
                  WindowHelper2.ShortenPath(((IClassContent)scopesResult[i]).Name, 30)), processedElementsCount);
            }
            else if (scopesResult[i] is ITypeDeclaration)
            {
              monitor.Worked(
                string.Format(theMessage,
                  WindowHelper2.ShortenPath(
                    ((IClassContent)((ITypeDeclaration)scopesResult[i]).Parent).Name, 30)),
                processedElementsCount);
            }
            else
            {
              monitor.Worked(string.Format(theMessage,
                WindowHelper2.ShortenPath("code element", 30)), processedElementsCount);
            }
          }
        }
      }
    }

    // The file header is written only when a monitor exists, so without a status bar service no
    // header is generated.
    if (monitor != null)
    {
      monitor.Worked("Generating XML comments for file header...", processedElementsCount);
      System.Windows.Forms.Application.DoEvents();

      CreateFileHeader(documentFile, theCurrentSelection, language);
      // Passes ActiveCodeDocument.CurrentProjectFile, not aFile, to ParseProjectFile, together
      // with the null selection.
      ParseProjectFile(theCurrentSelection, ActiveCodeDocument.CurrentProjectFile);

      monitor.Done();
    }
  }

  /// <summary>
  /// For JavaScript and TypeScript, a header is written only when the file's extension is .js,
  /// compared without regard to case, so a .ts file gets none. For every other language, the
  /// project file itself is passed to DocumentMember.
  /// </summary>
  private void CreateFileHeader(ProjectFileContext fileWithHeader, TextSelection? selection,
    CodeLanguage fileLanguage)
  {
    if (fileLanguage == CodeLanguage.Javascript || fileLanguage == CodeLanguage.TypeScript)
    {
      if (!string.Equals(Path.GetExtension(fileWithHeader.GetProjectFile().FullName), ".js",
            StringComparison.InvariantCultureIgnoreCase))
      {
        return;
      }
    }

    DocumentMember(fileWithHeader, selection, fileWithHeader.GetProjectFile(), fileLanguage, false);
  }

  /// <summary>
  /// Recursively adds each function, and then its inner functions depth first, to the shared sorted
  /// set. A function already present under the comparer is not added again, but its inner functions
  /// are still visited. A null collection adds nothing.
  /// </summary>
  private void AddAllScriptFunctions(SortedDictionary<IScope, IScope> theScriptFunctions,
    ScriptFunctionCollection theColl)
  {
    if (theColl != null)
    {
      var count = theColl.Count();
      for (var i = 0; i < count; i++)
      {
        var theFunction = theColl[i];
        if (!theScriptFunctions.ContainsKey(theFunction))
        {
          theScriptFunctions.Add(theFunction, theFunction);
        }

        if (theFunction.InnerFunctions != null)
        {
          if (theFunction.InnerFunctions.Count() > 0)
          {
            AddAllScriptFunctions(theScriptFunctions, theFunction.InnerFunctions);
          }
        }
      }
    }
  }

  /// <summary>
  /// Adds to resultMember the parts of one type that lie in projectFile, but only when the type has
  /// a declaration in that file. For a class or interface, it adds the members declared in the
  /// file, filtered by the three help-file visibility settings and skipping synthetic members and
  /// JavaScript constructors, then recurses into nested types declared in the file. For an enum, it
  /// adds every member without filtering.
  /// </summary>
  protected internal void DocumentTypeMembers(
    IProjectFile projectFile,
    IClassBase classBase,
    SortedDictionary<IScope, IScope> resultMember,
    CodeLanguage fileLanguage
  )
  {
    // Each of the three settings is read with true passed as the default argument.
    var documentationConfigService =
      (XmlUserSettingsService)ServiceManager.Services.GetService(typeof(XmlUserSettingsService));
    var documentInternals =
      documentationConfigService.GetProperty("HelpFileDocumentFileInternals", true);
    var documentProtected =
      documentationConfigService.GetProperty("HelpFileDocumentFileProtected", true);
    var documentPrivates = documentationConfigService.GetProperty("HelpFileDocumentFilePrivates", true);

    var fileTypeDcl = (ITypeDeclaration?)null;

    if (classBase.TypeDeclarations != null)
    {
      if (classBase.TypeDeclarations.Count > 0)
      {
        // The declaration is looked up by the file's full path, so for a type spread over several
        // files only the part in this file is taken.
        if (classBase.TypeDeclarations.Contains(projectFile.FullName))
        {
          fileTypeDcl = classBase.TypeDeclarations[projectFile.FullName];
        }
      }
    }

    if (fileTypeDcl != null)
    {
      if (classBase is IClassInterface)
      {
        var classInterface = (IClassInterface)classBase;
        var memberCollection =
          GetBlockMembers(projectFile, classInterface.InnerMembers);

        if (memberCollection != null)
        {
          if (memberCollection.Count > 0)
          {
            for (var i = 0; i < memberCollection.Count; i++)
            {
              var member = memberCollection[i];
              // Synthetic members are never added.
              if ((member.Modifiers & MemberModifiers.Synthetic) == MemberModifiers.Synthetic)
              {
                continue;
              }

              if (!IsAccessibleMember(member, documentInternals, documentProtected,
                    documentPrivates))
              {
                continue;
              }

              // Constructors are left out in JavaScript files; in other languages every member
              // that passes the checks is added once.
              if (!(fileLanguage == CodeLanguage.Javascript && member is IMethod && ((IMethod)member).IsConstructor))
              {
                if (!resultMember.ContainsKey(member))
                {
                  resultMember.Add(member, member);
                }
              }
            }
          }
        }

        var innerClassCollection = classInterface.InnerTypeMembers;
        if (innerClassCollection != null)
        {
          // Keeps only nested types with a declaration in this file; the Contains check below
          // repeats that test before recursing.
          innerClassCollection = GetBlockClasses(projectFile, innerClassCollection);
          for (int i = innerClassCollection.Count, j = 0; j < i; j++)
          {
            var classToUse = innerClassCollection[j];
            if (classToUse.TypeDeclarations != null)
            {
              if (classToUse.TypeDeclarations.Count > 0)
              {
                if (classToUse.TypeDeclarations.Contains(projectFile.FullName))
                {
                  DocumentTypeMembers(projectFile, classToUse, resultMember,
                    fileLanguage);
                }
              }
            }
          }
        }
      }
      else if (classBase is IEnum)
      {
        var classEnum = (IEnum)classBase;
        if (classEnum.Members != null)
        {
          if (classEnum.Members.Count > 0)
          {
            for (var i = 0; i < classEnum.Members.Count; i++)
            {
              var member = classEnum.Members[i];
              if (!resultMember.ContainsKey(member))
              {
                // Enum members skip the visibility and synthetic checks.
                resultMember.Add(classEnum.Members[i], member);
              }
            }
          }
        }
      }

      // The type's own declaration is added for any kind of type, including ones that are neither
      // IClassInterface nor IEnum, except in JavaScript.
      if (fileLanguage != CodeLanguage.Javascript)
      {
        if (!resultMember.ContainsKey(fileTypeDcl))
        {
          resultMember
            .Add(fileTypeDcl, fileTypeDcl);
        }
      }
    }
  }

  /// <summary>
  /// Takes the modifiers from IMember.Modifiers or, for other objects, from a reflected Access
  /// property converted from vsCMAccess. If neither yields modifiers, or reflection throws, the
  /// member counts as accessible. Worked case: ProtectedInternal with documentInternals false
  /// returns false even when documentProtected is true.
  /// </summary>
  private bool IsAccessibleMember(object mbr, bool documentInternals, bool documentProtected,
    bool documentPrivates)
  {
    var modifiers = MemberModifiers.Unknown;

    if (mbr is IMember)
    {
      modifiers = ((IMember)mbr).Modifiers;
    }
    else
    {
      try
      {
        var theAccess = ReflectionUtility.GetProperty("Access", mbr);

        if (theAccess != null)
        {
          modifiers = CodeDomHelper.ToMemberModifiers((vsCMAccess)theAccess);
        }
      }
      catch (Exception)
      {
      }
    }

    if (modifiers != MemberModifiers.Unknown)
    {
      if (!documentInternals)
      {
        // A protected internal member is excluded by either the internals setting or the protected
        // setting.
        if ((MemberModifiers.Internal == (modifiers & MemberModifiers.Internal)) ||
            (MemberModifiers.ProtectedInternal == (modifiers & MemberModifiers.ProtectedInternal)))
        {
          return false;
        }
      }

      if (!documentProtected)
      {
        if ((MemberModifiers.Protected == (modifiers & MemberModifiers.Protected)) ||
            (MemberModifiers.ProtectedInternal == (modifiers & MemberModifiers.ProtectedInternal)))
        {
          return false;
        }
      }

      if (!documentPrivates && (MemberModifiers.Private == (modifiers & MemberModifiers.Private)))
      {
        return false;
      }

      return true;
    }

    return true;
  }

  /// <summary>
  /// Returns a new collection of the members whose project file path equals parentFile's, ignoring
  /// case; members without a project file are dropped. Because the loop runs backwards, the result
  /// is in the reverse of mbrColl's order.
  /// </summary>
  private MemberCollection GetBlockMembers(IProjectFile parentFile, MemberCollection mbrColl)
  {
    var resultCol = new MemberCollection();

    for (var i = mbrColl.Count - 1; i >= 0; i--)
    {
      var mbr = mbrColl[i];

      if (mbr.ProjectFile != null)
      {
        if (string.Equals(mbr.ProjectFile.FullName, parentFile.FullName,
              StringComparison.CurrentCultureIgnoreCase))
        {
          resultCol.Add(mbr);
        }
      }
    }

    return resultCol;
  }

  /// <summary>
  /// Returns the nested types that have a declaration keyed by parentFile's full path, in the
  /// reverse of typeColl's order. This lookup goes through TypeDeclarations.Contains rather than a
  /// case-insensitive comparison.
  /// </summary>
  private ClassBaseCollection GetBlockClasses(IProjectFile parentFile, ClassBaseCollection typeColl)
  {
    var resultCol = new ClassBaseCollection();

    for (var i = typeColl.Count - 1; i >= 0; i--)
    {
      var mbr = typeColl[i];
      if (mbr.TypeDeclarations != null)
      {
        if (mbr.TypeDeclarations.Count > 0)
        {
          if (mbr.TypeDeclarations.Contains(parentFile.FullName))
          {
            resultCol.Add(mbr);
          }
        }
      }
    }

    return resultCol;
  }

  /// <summary>
  /// Generates and applies the comment for one code element or, when mbr is the project file, for
  /// the file header. The element is built by CodeElementFactory, and a null element ends the call.
  /// Failures are logged and not thrown, so one bad entry does not stop the batch.
  /// </summary>
  protected internal override void DocumentMember(ProjectFileContext file, TextSelection? selection, object mbr,
    CodeLanguage fileLanguage, bool forceUpdateDescriptionOnly)
  {
    // This check reads the extension of the project file being documented.
    if (mbr is IProjectFile)
    {
      if (fileLanguage == CodeLanguage.Javascript || fileLanguage == CodeLanguage.TypeScript)
      {
        if (!string.Equals(Path.GetExtension(((IProjectFile)mbr).FullName), ".js",
              StringComparison.InvariantCultureIgnoreCase))
        {
          return;
        }
      }
    }

    try
    {
      var doc = CodeElementFactory.CreateCodeElement(file, mbr, ActiveCodeDocument.LastSelectionResult,
        fileLanguage, false, false);

      if (doc == null)
      {
        return;
      }

      // Set before the template is read: in a batch run a rule that is not enabled leaves the
      // member out.
      doc.PlaceCommentMarkers(true);
      var commentString = doc.GetSummaryTemplate();

      if (!string.IsNullOrEmpty(commentString))
      {
        // Three fixed marker strings are removed from the template before it is set as the comment
        // block text; a null or empty template is passed on unchanged.
        commentString = commentString.Replace("{CC2D43FA-BBC4-448A-9D0B-7B57ADF2655C}", string.Empty);
        commentString = commentString.Replace("{35A90EBF-F421-44A3-BE3A-47C72AFE47FE}", string.Empty);
        commentString = commentString.Replace("{D255958A-8513-4226-94B9-080D98F904A1}", string.Empty);
      }

      doc.SetCommentBlockText(commentString);

      var newText = doc.GetMemberTemplate(false);
    }
    catch (BadImageFormatException biex)
    {
      // BadImageFormatException goes to the generic handler and every other exception only to the
      // log; neither is rethrown.
      UnhandledExceptionManager.GenericExceptionHandler(
        "DocumentAllCheckedOutFilesCommandImplementation.DocumentMember: ", biex);
    }
    catch (Exception theException)
    {
      UnhandledExceptionManager.LogExceptionHandler(
        "DocumentAllCheckedOutFilesCommandImplementation.DocumentMember: ", theException);
    }
  }

  /// <summary>
  /// Shows the completion box unless it was turned off earlier. Clearing its show-again box stores
  /// false in ShowDocumentProjectFinalMessage, so later runs skip the box. It is called after a
  /// full run and after a confirmed stop, but not after an exception.
  /// </summary>
  private void FinishGuardGeneration()
  {
    var propertyService =
      (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
    var showFinalMessage = propertyService.GetProperty("ShowDocumentProjectFinalMessage", true);

    if (showFinalMessage)
    {
      var icon = TalreLio.GhostDoc.VsPackage.IconResource400;

      using (var info = new CustomMessageBoxWithCheckBox(strActionCompleted,
               TalreLio.Core.Constants.ApplicationShortName,
               MessageBoxIcon.Information, icon, ControlScale.DPI(50), MessageBoxButtons.OK))
      {
        var result = info.ShowDialog(GetWinWrapper());
        showFinalMessage = info.ShowDialogAgain;

        if (!showFinalMessage)
        {
          propertyService.SetProperty("ShowDocumentProjectFinalMessage", showFinalMessage.ToString());
        }
      }
    }
  }

  #endregion
}
