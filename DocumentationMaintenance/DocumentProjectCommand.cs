/*
 * Generates XML documentation comments for every file of one project in Visual Studio. The project
 * comes from the active document or from the Solution Explorer selection. HandleCommand checks the
 * preconditions and asks for confirmation. It then opens an undo context, locks redraw of the main
 * window and calls DocumentFile for each file, with a progress form and an optional status-bar
 * monitor. DocumentFile collects the file's types, members, namespaces and script items into a
 * comparer-sorted dictionary through CollectTypeScopes and DocumentScript, passes each one to
 * DocumentMember, and ends with the file header. The m_progressForm and m_cancelGeneration fields
 * carry a cancel request from the form's Cancel event to the per-member and per-file loops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Wrappers;
using TalreLio.LorvoLor;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Documents a project.
    /// </summary>
    class DocumentProjectCommand : DocumentTypeCommandImplementation
    {
        /// <summary>
        /// Confirmation text shown before a run starts; {0} receives the project's name.
        /// </summary>
        private const string DOCUMENTING_MESSAGE_FORMAT = "You are about to start generating XML Comments for the \"{0}\" project members.\n\nDo you want to proceed?";
        /// <summary>
        /// Shown by ShowFinalMessage after a run that finished or was stopped, unless the user has
        /// turned the message off.
        /// </summary>
        private const string DOCUMENTING_MESSAGE_UNDO = "If necessary you can undo the generated comments using the Edit -> Undo command in Visual Studio.";
        /// <summary>
        /// Asked through AskQuestion once the Cancel button has set m_cancelGeneration.
        /// </summary>
        private const string STOP_DOCUMENTING_MESSAGE = "You are about to stop XML Comment generation for the project. Do you want to stop it?";

        /// <summary>
        /// Progress window of the current run. It is null outside a run, and it is set back to null
        /// wherever it is closed, so the cleanup in HandleCommand never closes it twice.
        /// </summary>
        private AnalysisProgressForm m_progressForm;
        /// <summary>
        /// Set by RequestCancel from the progress form. It is read after every member in
        /// DocumentFile and after every file in HandleCommand. It is cleared when a run starts and
        /// when the user declines to stop.
        /// </summary>
        private bool m_cancelGeneration;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DocumentProjectCommand()
        {
            commandId = 8247u;
        }

        #region Command status

        /// <summary>
        /// Reports the command as enabled only when the project service exists, a solution is open
        /// and GetCurrentProject finds a project; in that case the menu text is also rewritten to
        /// name the project. In every other case the command is supported but disabled.
        /// </summary>
        public override OLECMDF CommandFlags()
        {
            {
                IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

                if (projectService != null)
                {
                    if (projectService.CurrentOpenSolution != null)
                    {
                        IProject currentProject = GetCurrentProject();

                        if (currentProject != null)
                        {
                            // For example, a project named Core makes the command read Document
                            // 'Core' Project.
                            WindowHelper2.SetCommandText(windowHandle, String.Format("Document '{0}' Project", currentProject.Name));
                            return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                        }
                    }
                }

                return OLECMDF.OLECMDF_SUPPORTED;
            }
        }
        #endregion

        /// <summary>
        /// Runs the whole documentation pass. Each early failure (solution still loading, no
        /// application object, no project) is logged and shown as a warning, and the method returns
        /// before anything in the editor is changed.
        /// </summary>
        public override void HandleCommand(IntPtr pIn, IntPtr pOut)
        {
            GrowlMessageService messageService = (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));

            UnhandledExceptionManager.LogHandler("DocumentProjectCommandImplementation->Run...");
            if (SolutionEventListener.GetInstance().IsLoadPending())
            {
                UnhandledExceptionManager.LogHandler("DocumentProjectCommandImplementation->Run: solution loading...");
                messageService.ShowWarningMessage("The action cannot be performed at this time - Visual Studio still loading the project.");
                return;
            }

            if (ApplicationObject == null)
            {
                UnhandledExceptionManager.LogHandler("DocumentProjectCommandImplementation->Run: Application is null");
                messageService.ShowWarningMessage("Environment Integration error - Application object is not accessible.");
                return;
            }

            IProject project = GetCurrentProject();

            if (project == null)
            {
                UnhandledExceptionManager.LogHandler("DocumentProjectCommandImplementation->Run: Project is null");
                messageService.ShowWarningMessage("Environment Integration error - Project is not selected.");
                return;
            }

            try
            {
                // A FileNotFoundException from this check shows the about dialog and ends the
                // command; any other exception is only logged, and the run goes on.
                LookupTables.IsReady();
            }
            catch (FileNotFoundException)
            {
                using (AboutDialog messageForm = new AboutDialog())
                {
                    messageForm.ShowDialog(GetWinWrapper());
                }

                return;
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("DocumentProjectCommandImplementation", ex);
            }

            // Declining the confirmation ends the command before any undo context, window lock or
            // progress form exists.
            if (messageService.AskQuestion(GetWinWrapper(), string.Format(DOCUMENTING_MESSAGE_FORMAT, project.Name), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName) == false)
            {
                UnhandledExceptionManager.LogHandler("DocumentProjectCommandImplementation->Run: Documenting was cancelled by user.");
                return;
            }

            LoadMscorlibReferences();

            List<IProjectFile> allFiles = null;
            bool hasParentWindow = false;
            XmlUserSettingsService config = (XmlUserSettingsService) ServiceManager.Services.GetService(typeof(XmlUserSettingsService));
            // When this setting is on, each file is saved right after it is documented; the undo
            // context below is handled the same way either way.
            bool disableUndoAndSaveDocumentProject = config.GetProperty("DisableUndoAndSaveDocumentProject", false);
            // Records whether an undo context was already open. If one was, the run joins it and
            // neither opens nor closes its own, so the generated comments undo together with the
            // surrounding work.
            bool hasUndoContext = DTEWrapper.GetUndoContext(ApplicationObject) != null ? DTEWrapper.GetUndoContext(ApplicationObject).IsOpen : false;

            try
            {
                // Locks redraw of the main window while comments are inserted; the finally block
                // unlocks it by passing 0, but only if this lock was taken.
                if (DTEWrapper.GetMainWindow(ApplicationObject) != null)
                {
                    IntPtr h = WindowWrapper.GetHWnd(DTEWrapper.GetMainWindow(ApplicationObject));

                    WindowHelper2.LockWindowUpdate(h.ToInt32());
                    hasParentWindow = true;
                }
                if (hasUndoContext == false)
                {
                    if (DTEWrapper.GetUndoContext(ApplicationObject) != null)
                    {
                        ApplicationObject.UndoContext.Open("GhostDoc Action: Document Project", false);
                    }
                }
                // GetAllProjectFiles never returns null. With no files the loop is skipped, but
                // the progress form and the final message still appear.
                allFiles = GetAllProjectFiles();
                if (allFiles != null)
                {
                    IDoubleProgressMonitor progressMonitor = null;
                    // The status-bar monitor is optional; every progress call below is guarded, so
                    // the run also works without it.
                    IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
                    if (statusBarService != null)
                    {
                        progressMonitor = statusBarService.ProgressMonitor;
                    }

                    m_cancelGeneration = false;
                    // Shows the progress form with Cancel enabled; ShowProgressForm wires its
                    // CancelPressed event to RequestCancel.
                    ShowProgressForm(GetWinWrapper(), true, true);
                    m_progressForm.ShowMemory = false;
                    if (progressMonitor != null)
                    {
                        // The overall bar counts files. TotalWorked advances it by one as each
                        // file begins, and TotalDone completes it after the last file.
                        progressMonitor.TotalBeginProgress(allFiles.Count);
                    }
                    // Turns off the existing-file-header warning for the batch, so there is no
                    // prompt per file. The inner finally restores the user's earlier value even
                    // when a file throws or the run is stopped.
                    bool oldShow = config.GetProperty("ShowExisingFileHeaderWarningMessage", true);
                    config.SetProperty("ShowExisingFileHeaderWarningMessage", bool.FalseString);
                    try
                    {
                        foreach (IProjectFile file in allFiles)
                        {
                            if (progressMonitor != null)
                            {
                                progressMonitor.TotalWorked();
                                // Each file first gets a 1000-step bar, which DocumentFile
                                // restarts with the real entry count once it knows it.
                                progressMonitor.BeginProgress(string.Format("Documenting file \"{0}\"...", StringUtility.TrimLeft(file.Name, 30)), 1000);
                            }
                            // Pumps pending window messages so the progress form repaints and a
                            // Cancel click can reach RequestCancel between files.
                            Application.DoEvents();
                            DocumentFile(file, progressMonitor);
                            if (disableUndoAndSaveDocumentProject)
                            {
                                FileUtilityService.SaveProjectFile(file);
                            }
                            // A cancel requested inside DocumentFile makes it return early, and
                            // the question is asked here. Yes shows the final message and returns,
                            // which still runs the outer finally. No clears the flag, and the next
                            // file is documented.
                            if (m_cancelGeneration == true)
                            {
                                if (AskQuestion(STOP_DOCUMENTING_MESSAGE))
                                {
                                    ShowFinalMessage();
                                    return;
                                }
                            }
                        }
                        if (progressMonitor != null)
                        {
                            progressMonitor.TotalDone();
                        }
                    }
                    finally
                    {
                        config.SetProperty("ShowExisingFileHeaderWarningMessage", oldShow.ToString());
                    }
                    // Reached only when every file was processed without the user stopping.
                    ShowFinalMessage();
                }
            }
            catch (CorruptedConfigurationException cce)
            {
                // Tells the user how to back up, delete and recreate the configuration file in the
                // application directory, whose path is inserted into the text.
                messageService.ShowErrorMessage(cce.Message + string.Format("\r\n\r\nPlease exit all instances of Visual Studio and create a backup\r\ncopy of the file \"Configuration.gdc\" in the directory\r\n\"{0}\".\r\n\r\nThen delete the \".gdc\" file and start Visual Studio again\r\n(a new \".gdc\" file will now be created automatically).\r\n\r\nAfter that, you can compare the new file and your backup,\r\ncopy changes over the new file by importing the backup, etc.", TalreLio.Core.Constants.ApplicationDirectory));
            }
            catch (DocCommentFormatException ex)
            {
                string message = ex.Message;

                // Appends the inner exception's message after a colon and a line break, so both
                // levels are shown in one dialog.
                if (ex.InnerException != null)
                {
                    message += ":";
                    message += Environment.NewLine;
                    message += ex.InnerException.Message;
                }
                messageService.ShowErrorMessage(message);
            }
            catch (FileNotFoundException ex)
            {
                // Also logs the missing file name and the fusion log, with empty strings in place
                // of null values.
                UnhandledExceptionManager.LogHandler(string.Format("Error documenting {0}:\n{1}\n\nStack trace:{2}\n\nFile Name:{3}\n\nFusionLog:{4}\n"
                                     , "", ex.Message, ex.StackTrace, ex.FileName ?? "", ex.FusionLog ?? ""));
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogHandler(string.Format("Error documenting {0}:\n{1}\n\nStack trace:{2}", "", ex.Message, ex.StackTrace));
            }
            finally
            {
                // Cleanup runs after success, after a stop and after any exception. The form is
                // detached and closed here only if AskQuestion has not already done so.
                if (m_progressForm != null)
                {
                    m_progressForm.CancelPressed -= RequestCancel;
                    m_progressForm.Close();
                    m_progressForm = null;
                }
                // Closes only an undo context that this run opened itself.
                if (hasUndoContext == false)
                {
                    if (DTEWrapper.GetUndoContext(ApplicationObject) != null)
                    {
                        ApplicationObject.UndoContext.Close();
                    }
                }
                if (allFiles != null)
                {
                    // Every collected file is passed to ParseProjectFile with no selection, even
                    // when the run ended early or failed.
                    foreach (IProjectFile file in allFiles)
                    {
                        ParseProjectFile(null, file);
                    }
                }
                if (hasParentWindow)
                {
                    // Passing 0 releases the redraw lock taken before the loop.
                    WindowHelper2.LockWindowUpdate(0);
                }
            }

            UnhandledExceptionManager.LogHandler("DocumentProjectCommandImplementation->Finish...");
        }

        /// <summary>
        /// Creates the progress form and subscribes RequestCancel to its Cancel button. When an
        /// owner is given, the form is attached to it. Any exception is logged and swallowed.
        /// </summary>
        private void ShowProgressForm(IWin32Window owner, bool center, bool enableCancel)
        {
            try
            {
                m_progressForm = new AnalysisProgressForm(TalreLio.GhostDoc.VsPackage.IconResource400);
                m_progressForm.CancelPressed += RequestCancel;

                if (owner != null)
                {
                    // Index -8 is the Win32 owner-window slot, so the form becomes owned by the
                    // given window and stays above it.
                    WindowHelper2.SetWindowLong(m_progressForm.Handle, -8, owner.Handle);
                }

                if (enableCancel)
                {
                    m_progressForm.EnableCancel = true;
                }

                Application.DoEvents();

                // The form is shown only when center is true; otherwise it is created but stays
                // hidden.
                if (center)
                {
                    m_progressForm.Show();
                }
            }
            catch (Exception exc)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(exc);
            }
        }

        /// <summary>
        /// Asks a yes/no question, with the progress form as owner. Yes detaches, closes and clears
        /// the form and returns true. No clears m_cancelGeneration and returns false, so generation
        /// continues until Cancel is pressed again.
        /// </summary>
        private bool AskQuestion(string message)
        {
            IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
            if (messageService.AskQuestion(m_progressForm, message, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
            {
                if (m_progressForm != null)
                {
                    m_progressForm.CancelPressed -= RequestCancel;
                    m_progressForm.Close();
                    m_progressForm = null;
                }
                // Pumps messages so the closed form disappears before the next dialog.
                Application.DoEvents();
                return true;
            }
            else
            {
                m_cancelGeneration = false;
                return false;
            }
        }

        /// <summary>
        /// Only sets the flag; the loops decide when to stop, so the member being processed is
        /// always finished.
        /// </summary>
        private void RequestCancel(object sender, CancelEventArgs e)
        {
            m_cancelGeneration = true;
        }

        /// <summary>
        /// Finds the project to document. Without a peek document it falls back to the Solution
        /// Explorer selection. With a text document it uses the document's containing project. Any
        /// other kind of document, or any failed lookup, gives null.
        /// </summary>
        private IProject GetCurrentProject()
        {
            ProjectItem objProjectItem = null;
            Project objProject = null;
            var app = ((AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService))).ApplicationObject;
            IProjectService reflection = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            Window window = DTEWrapper.GetActiveWindow(app);
            Document objDocument = DocumentLocator.FindPeekDocument(app);

            if (objDocument == null)
            {
                Project proj = GetCurrentProject(app);

                if (proj != null)
                {
                    // added this so you can right click on a project and generate comments for the project
                    IProject s2 = reflection.GetProjectByName(proj.UniqueName);
                    // A project not found by its unique name is tried again by its display name;
                    // null remains possible.
                    if (s2 == null)
                    {
                        s2 = reflection.GetProjectByName(proj.Name);
                    }
                    return s2;
                }
                else
                {
                    return null;
                }
            }

            // A document whose object is not a TextDocument skips this branch and gives null.
            if (objDocument.Object("TextDocument") is TextDocument)
            {
                // Reading ProjectItem may throw ArgumentException, which is treated as no item.
                try
                {
                    objProjectItem = objDocument.ProjectItem;
                }
                catch (ArgumentException)
                {
                }

                if (objProjectItem == null)
                {
                    return null;
                }

                // Any exception while reading the containing project is treated as no project.
                try
                {
                    objProject = objProjectItem.ContainingProject;
                }
                catch (Exception)
                {
                }

                if (objProject == null)
                {
                    return null;
                }

                // Without an open solution there is nothing to look the project up in, so null is
                // returned.
                if (reflection.CurrentOpenSolution != null)
                {
                    // Looks up the project in the open solution by the file of the document's
                    // containing project (the solution's projects are keyed by their file).
                    return reflection.CurrentOpenSolution.Projects[objProject.FullName];
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Copies the current project's files into a new list in index order. The list is never
        /// null; it is empty when there is no project or no file table.
        /// </summary>
        private List<IProjectFile> GetAllProjectFiles()
        {
            List<IProjectFile> files = new List<IProjectFile>();
            IProject project = GetCurrentProject();
            if (project != null)
            {
                ProjectFileListDictionary projFiles = project.ProjectFiles;
                if (projFiles != null)
                {
                    int count = projFiles.Count;
                    for (int i = 0; i < count; ++i)
                    {
                        IProjectFile file = projFiles[i];
                        files.Add(file);
                    }
                }
            }

            return files;
        }

        /// <summary>
        /// Documents one file. It parses the file, maps its language and skips XAML. It then
        /// collects and documents the compilation unit's scopes, then the script functions and
        /// variables, and finally the file header. When m_cancelGeneration is set it returns right
        /// after the current member and skips the rest, including the header.
        /// </summary>
        private void DocumentFile(IProjectFile file, IDoubleProgressMonitor progressMonitor)
        {
            string detailMessage = string.Format("Documenting file \"{0}\"...", StringUtility.TrimLeft(file.Name, 30));

            if (progressMonitor != null)
            {
                progressMonitor.Worked("Parsing...", 1);
            }

            IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
            // Running progress count. It starts at 1 for parsing and grows by one after each
            // documented member, across both the code pass and the script pass.
            int workPerformed = 1;
            HelpDocumentationBuilder helpBuilder = (HelpDocumentationBuilder)ServiceManager.Services.GetService(typeof(HelpDocumentationBuilder));
            ICompilationUnit unit = null;
            // Stays null throughout, so every DocumentMember call here gets no selection.
            TextSelection selection = null;
            // Keeps its default value when there is no compilation unit or when the unit's
            // language is not one of the four mapped here.
            CodeLanguage language = default(CodeLanguage);

            if (file != null)
            {
                // Sends logging to the output window from here on; it is not switched back
                // afterwards.
                UnhandledExceptionManager.IsLogToOutputWindow = true;

                IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                // The file is parsed first, and its compilation unit is then fetched. A null unit
                // is logged, and the code pass below is skipped.
                IParseInformation pi = parser.ParseFile(file);
                unit = parser.GetCompilationUnitFromProjectFile(file);

                if (unit == null)
                {
                    UnhandledExceptionManager.LogHandler("DocumentFile->unit=null for file: " + file.FullName);
                }

                if (unit != null)
                {
                    switch (unit.Language)
                    {
                        case ProjectLanguage.CSharp:
                            language = CodeLanguage.CSharp;
                            break;

                        case ProjectLanguage.VisualBasic:
                            language = CodeLanguage.Basic;
                            break;

                        case ProjectLanguage.CPlusPlus:
                            language = CodeLanguage.CPlusPlus;
                            break;

                        case ProjectLanguage.JavaScript:
                            language = CodeLanguage.Javascript;
                            break;
                    }
                }
            }

            // Files whose extension is .xaml, in any letter case, end here before any comment is
            // generated.
            string extension = Path.GetExtension(file.FullName);

            if (!String.IsNullOrEmpty(extension))
            {
                if (String.Compare(extension, ".xaml", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return;
                }
            }

            // One context per file is shared by every DocumentMember call for that file, including
            // the header.
            ProjectFileContext ghostDoc = new ProjectFileContext(file);

            if (unit != null)
            {
                if (unit.Project != null)
                {
                    // The comparer orders the entries and decides which count as equal. Each
                    // ContainsKey check keeps an equal entry out, because Add would throw
                    // ArgumentException on a duplicate key.
                    SortedDictionary<IScope, IScope> itemsToDocument = new SortedDictionary<IScope, IScope>(new DocumentTypeCommandImplementation.MemberComparer<IScope>());
                    string projectName = unit.Project.Name;
                    ClassBaseCollection types = unit.TypesTable;
                    if (types != null)
                    {
                        // Each top-level type contributes its members, its nested types declared
                        // in this file and its own declaration.
                        for (int i = types.Count - 1; i >= 0; i--)
                        {
                            IClassBase item = types[i];
                            CollectTypeScopes(file, item, itemsToDocument, language);
                        }
                    }

                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                    NamespaceDeclarationCollection namespaces = unit.NamespaceDeclarations;
                    if (namespaces != null)
                    {
                        for (int i = namespaces.Count - 1; i >= 0; i--)
                        {
                            INamespaceDeclaration item = namespaces[i];
                            // The global namespace is left out; every other namespace declaration
                            // in the unit becomes an entry.
                            if (item.FullyQualifiedName != parserService.GlobalNamespace)
                            {
                                if (!itemsToDocument.ContainsKey(item))
                                {
                                    itemsToDocument.Add(item, item);
                                }
                            }
                        }
                    }

                    // Copies the sorted values into a list so they can be walked by index from the
                    // last entry to the first.
                    List<IScope> values = new List<IScope>();
                    SortedDictionary<IScope, IScope>.ValueCollection valueColl = itemsToDocument.Values;
                    foreach (IScope s in valueColl)
                    {
                        values.Add(s);
                    }

                    if (progressMonitor != null)
                    {
                        // The bar gets one step per entry plus two. For example, 3 entries give 5
                        // steps; parsing reports 1, and workPerformed reaches 4 after the last
                        // member.
                        progressMonitor.BeginProgress(detailMessage, values.Count + 2);
                        progressMonitor.Worked("Parsing...", 1);
                        Application.DoEvents();
                    }

                    for (int i = values.Count - 1; i >= 0; i--)
                    {
                        if (statusBarService != null)
                        {
                            statusBarService.Message = detailMessage;
                        }
                        // Documents one entry; any exception inside DocumentMember is logged
                        // there, so the loop goes on.
                        DocumentMember(ghostDoc, selection, values[i], language, false);
                        Application.DoEvents();

                        // Returns right after the current member and leaves the header undone;
                        // HandleCommand then asks whether to stop.
                        if (m_cancelGeneration)
                        {
                            return;
                        }
                        workPerformed++;
                        if (progressMonitor != null)
                        {
                            string messagePattern = "Generating XML comments for \"{0}\"...";
                            // The progress text names a class member by its own name, a type
                            // declaration by its parent's name, and anything else as "code
                            // element", each trimmed to 30 characters.
                            if (values[i] is IClassContent)
                            {
                                progressMonitor.Worked(String.Format(messagePattern, StringUtility.TrimLeft(((IClassContent)(values[i])).Name, 30)), workPerformed);
                            }
                            else if (values[i] is ITypeDeclaration)
                            {
                                progressMonitor.Worked(String.Format(messagePattern, StringUtility.TrimLeft(((IClassContent)(((ITypeDeclaration)values[i]).Parent)).Name, 30)), workPerformed);
                            }
                            else
                            {
                                progressMonitor.Worked(String.Format(messagePattern, StringUtility.TrimLeft("code element", 30)), workPerformed);
                            }
                        }
                    }
                }
            }

            if (file != null)
            {
                if (file.Script != null)
                {
                    // Script content gets its own sorted dictionary: first every function, nested
                    // ones included, then every variable.
                    SortedDictionary<IScope, IScope> itemsToDocument = new SortedDictionary<IScope, IScope>(new DocumentTypeCommandImplementation.MemberComparer<IScope>());
                    DocumentScript(itemsToDocument, file.Script.Functions);
                    ScriptVariableCollection scriptVariables = file.Script.Variables;
                    if (scriptVariables != null)
                    {
                        for (int i = scriptVariables.Count, j = 0; j < i; ++j)
                        {
                            IScriptVariable variable = scriptVariables[j];
                            // A variable the comparer finds equal to an entry already present is
                            // skipped, so it does not abort the run.
                            if (!itemsToDocument.ContainsKey(variable))
                            {
                                itemsToDocument.Add(variable, variable);
                            }
                        }
                    }

                    List<IScope> values = new List<IScope>();
                    SortedDictionary<IScope, IScope>.ValueCollection valueColl = itemsToDocument.Values;
                    foreach (IScope s in valueColl)
                    {
                        values.Add(s);
                    }

                    if (progressMonitor != null)
                    {
                        // The bar is restarted for the script entries, while workPerformed
                        // continues from the count reached in the code pass.
                        progressMonitor.BeginProgress(detailMessage, values.Count + 2);
                        progressMonitor.Worked("Parsing...", 1);
                        Application.DoEvents();
                    }

                    for (int i = values.Count - 1; i >= 0; i--)
                    {
                        if (statusBarService != null)
                        {
                            statusBarService.Message = detailMessage;
                        }
                        DocumentMember(ghostDoc, selection, values[i], language, false);
                        Application.DoEvents();

                        if (m_cancelGeneration)
                        {
                            return;
                        }
                        workPerformed++;
                        if (progressMonitor != null)
                        {
                            string messagePattern = "Generating XML comments for \"{0}\"...";
                            if (values[i] is IClassContent)
                            {
                                progressMonitor.Worked(String.Format(messagePattern, StringUtility.TrimLeft(((IClassContent)(values[i])).Name, 30)), workPerformed);
                            }
                            else if (values[i] is ITypeDeclaration)
                            {
                                progressMonitor.Worked(String.Format(messagePattern, StringUtility.TrimLeft(((IClassContent)(((ITypeDeclaration)values[i]).Parent)).Name, 30)), workPerformed);
                            }
                            else
                            {
                                progressMonitor.Worked(String.Format(messagePattern, StringUtility.TrimLeft("code element", 30)), workPerformed);
                            }
                        }
                    }
                }
            }

            // The file header and the closing parse of the active code document's current file run
            // only when a progress monitor exists.
            if (progressMonitor != null)
            {
                progressMonitor.Worked("Generating XML comments for file header...", workPerformed);

                Application.DoEvents();
                DocumentFileHeader(ghostDoc, selection, language);
                ParseProjectFile(selection, ActiveCodeDocument.CurrentProjectFile);
                progressMonitor.Done();
            }
        }

        /// <summary>
        /// In JavaScript only files with a .js extension get a header; for other languages the file
        /// itself always goes to DocumentMember.
        /// </summary>
        private void DocumentFileHeader(ProjectFileContext ghostDoc, TextSelection selection, CodeLanguage language)
        {
            if (language == CodeLanguage.Javascript)
            {
                if (String.Compare(Path.GetExtension(ghostDoc.GetProjectFile().FullName), ".js", StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    return;
                }
            }

            DocumentMember(ghostDoc, selection, ghostDoc.GetProjectFile(), language, false);
        }

        /// <summary>
        /// Collects the given script functions and their inner functions.
        /// </summary>
        /// <param name="itemsToDocument">Collection receiving the functions.</param>
        /// <param name="functions">Functions to be collected.</param>
        private void DocumentScript(SortedDictionary<IScope, IScope> itemsToDocument, ScriptFunctionCollection functions)
        {
            // A null collection adds nothing, and the recursion only goes into functions that have
            // at least one inner function.
            if (functions != null)
            {
                int count = functions.Count;
                for (int i = 0; i < count; i++)
                {
                    IScriptFunction function = functions[i];
                    // An entry the comparer treats as already present is skipped. Inner
                    // functions are added by recursion after their parent, at any depth.
                    if (!itemsToDocument.ContainsKey(function))
                    {
                        itemsToDocument.Add(function, function);
                    }
                    if (function.InnerFunctions != null)
                    {
                        if (function.InnerFunctions.Count > 0)
                        {
                            DocumentScript(itemsToDocument, function.InnerFunctions);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the scopes of one type as declared in this file. Three settings, reread on
        /// every call including recursive ones, decide which access levels are included. A type
        /// with no declaration in this file adds nothing, so parts declared in other files are left
        /// out.
        /// </summary>
        protected internal void CollectTypeScopes(IProjectFile projectFile, IClassBase item, SortedDictionary<IScope, IScope> itemsToDocument, CodeLanguage language)
        {
            XmlUserSettingsService config = (XmlUserSettingsService) ServiceManager.Services.GetService(typeof(XmlUserSettingsService));
            bool helpFileDocumentFileInternals = config.GetProperty("HelpFileDocumentFileInternals", true);
            bool helpFileDocumentFileProtected = config.GetProperty("HelpFileDocumentFileProtected", true);
            bool helpFileDocumentFilePrivates = config.GetProperty("HelpFileDocumentFilePrivates", true);
            ITypeDeclaration typeDeclaration = null;
            if (item.TypeDeclarations != null)
            {
                if (item.TypeDeclarations.Count > 0)
                {
                    // The declaration is looked up by the file's full path.
                    if (item.TypeDeclarations.Contains(projectFile.FullName))
                    {
                        typeDeclaration = item.TypeDeclarations[projectFile.FullName];
                    }
                }
            }

            if (typeDeclaration != null)
            {
                IClassInterface cc = item as IClassInterface;
                if (cc != null)
                {
                    // Only members whose project file matches this file's path, ignoring case, are
                    // considered.
                    MemberCollection members = GetMembers(projectFile, cc.InnerMembers);

                    if (members != null)
                    {
                        if (members.Count > 0)
                        {
                            for (int i = 0; i < members.Count; i++)
                            {
                                IMember m = members[i];

                                // Members carrying the Declared modifier are skipped.
                                if ((m.Modifiers & MemberModifiers.Declared) != MemberModifiers.Declared)
                                {
                                    if (IsMember(m, helpFileDocumentFileInternals, helpFileDocumentFileProtected, helpFileDocumentFilePrivates))
                                    {
                                        // In JavaScript, constructors are left out. Every other
                                        // member that passes the access filter is added once.
                                        if (language != CodeLanguage.Javascript || !(m is IMethod) || !((IMethod)m).IsConstructor)
                                        {
                                            if (!itemsToDocument.ContainsKey(m))
                                            {
                                                itemsToDocument.Add(m, m);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    ClassBaseCollection classes = cc.InnerTypeMembers;
                    if (classes != null)
                    {
                        // Nested types are narrowed to those declared in this file, and each is
                        // recursed into, at any depth.
                        classes = GetClassBases(projectFile, classes);
                        int count = classes.Count;
                        for (int i = 0; i < count; ++i)
                        {
                            IClassBase innerClass = classes[i];
                            if (innerClass.TypeDeclarations != null)
                            {
                                if (innerClass.TypeDeclarations.Count > 0)
                                {
                                    if (innerClass.TypeDeclarations.Contains(projectFile.FullName))
                                    {
                                        CollectTypeScopes(projectFile, innerClass, itemsToDocument, language);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Enum members are added without the access filter.
                    IEnum e = item as IEnum;
                    if (e != null)
                    {
                        if (e.Members != null)
                        {
                            if (e.Members.Count > 0)
                            {
                                for (int i = 0; i < e.Members.Count; i++)
                                {
                                    IMember m = e.Members[i];

                                    if (!itemsToDocument.ContainsKey(m))
                                    {
                                        itemsToDocument.Add(e.Members[i], m);
                                    }
                                }
                            }
                        }
                    }
                }

                // The type's own declaration is added after its members, except in JavaScript.
                if (language != CodeLanguage.Javascript)
                {
                    if (!itemsToDocument.ContainsKey(typeDeclaration))
                    {
                        itemsToDocument.Add(typeDeclaration, typeDeclaration);
                    }
                }
            }
        }

        /// <summary>
        /// Decides by access level whether a member is documented. An IMember's modifiers are read
        /// directly. For any other object an Access property is read by reflection and converted,
        /// and any failure leaves None. None always passes.
        /// </summary>
        private bool IsMember(object m, bool documentInternals, bool documentProtected, bool documentPrivate)
        {
            MemberModifiers access = MemberModifiers.None;
            if (m is IMember)
            {
                access = ((IMember)m).Modifiers;
            }
            else
            {
                try
                {
                    object o = ReflectionUtility.GetProperty("Access", m);
                    if (o != null)
                    {
                        access = CodeDomHelper.ToMemberModifiers((EnvDTE.vsCMAccess)o);
                    }
                }
                catch (Exception)
                {
                }
            }
            if (access != MemberModifiers.None)
            {
                // With internals turned off, internal and protected-private members are rejected;
                // for example, Internal access gives false.
                if (!documentInternals)
                {
                    if ((access & MemberModifiers.Internal) == MemberModifiers.Internal || (access & MemberModifiers.ProtectedPrivate) == MemberModifiers.ProtectedPrivate)
                    {
                        return false;
                    }
                }

                // With protected turned off, protected and protected-private members are rejected.
                if (!documentProtected)
                {
                    if ((access & MemberModifiers.Protected) == MemberModifiers.Protected ||
                        (access & MemberModifiers.ProtectedPrivate) == MemberModifiers.ProtectedPrivate)
                    {
                        return false;
                    }
                }

                // For example, private access with documentPrivate false gives false. With all
                // three settings true, every member passes.
                if (!documentPrivate)
                {
                    if ((access & MemberModifiers.Private) == MemberModifiers.Private)
                    {
                        return false;
                    }
                }

                return true;
            }

            return true;
        }

        /// <summary>
        /// Returns a new collection with only the members whose project file matches the given
        /// file's path, ignoring case under the current culture. Members without a project file are
        /// dropped. Because the loop runs backwards, the result is in reverse input order.
        /// </summary>
        private MemberCollection GetMembers(IProjectFile projectFile, MemberCollection members)
        {
            MemberCollection result = new MemberCollection();

            for (int i = members.Count - 1; i >= 0; i--)
            {
                IMember item = members[i];

                if (item.ProjectFile != null)
                {
                    if (String.Compare(item.ProjectFile.FullName, projectFile.FullName, StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        result.Add(item);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps the nested types whose TypeDeclarations contain the file's full path, in reverse
        /// input order.
        /// </summary>
        private ClassBaseCollection GetClassBases(IProjectFile projectFile, ClassBaseCollection classes)
        {
            ClassBaseCollection result = new ClassBaseCollection();

            for (int i = classes.Count - 1; i >= 0; i--)
            {
                IClassBase item = classes[i];

                if (item.TypeDeclarations != null)
                {
                    if (item.TypeDeclarations.Count > 0)
                    {
                        if (item.TypeDeclarations.Contains(projectFile.FullName))
                        {
                            result.Add(item);
                        }
                    }
                }
            }

            return result;
        }

        #region GhostDoc

        /// <summary>
        /// Generates and inserts the comment for one scope. Exceptions are logged rather than
        /// rethrown, so one failing member does not end the file or the run.
        /// </summary>
        protected internal override void DocumentMember(ProjectFileContext ghostDoc, TextSelection selection, object obj, CodeLanguage language, bool showPreview)
        {
            if (obj is IProjectFile)
            {
                // For a project file in JScript, nothing is generated unless that file has a
                // .js extension.
                if (language == CodeLanguage.Javascript)
                {
                    if (String.Compare(Path.GetExtension(((IProjectFile)obj).FullName), ".js", StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        return;
                    }
                }
            }

            CommentGeneratorBase result = null;
            try
            {
                // A null generator means nothing is produced for this object, and it is skipped.
                result = CodeElementFactory.CreateCodeElement(ghostDoc, obj, ActiveCodeDocument.LastSelectionResult, language, false, false);
                if (result == null)
                {
                    return;
                }
                result.PlaceCommentMarkers(true);
                // Three fixed marker strings are removed from a non-empty summary template before
                // it becomes the comment block text; an empty or null template is passed on as it
                // is.
                string documentationText = result.GetSummaryTemplate();
                if (StringUtility.IsNullOrEmpty(documentationText) == false)
                {
                    documentationText = StringUtility.Replace(documentationText, "{CC2D43FA-BBC4-448A-9D0B-7B57ADF2655C}", string.Empty);
                    documentationText = StringUtility.Replace(documentationText, "{35A90EBF-F421-44A3-BE3A-47C72AFE47FE}", string.Empty);
                    documentationText = StringUtility.Replace(documentationText, "{D255958A-8513-4226-94B9-080D98F904A1}", string.Empty);
                }
                result.SetCommentBlockText(documentationText);
                string message = result.GetMemberTemplate(false);
            }
            catch (BadImageFormatException exc)
            {
                // BadImageFormatException goes to the generic handler; every other exception is
                // only logged.
                UnhandledExceptionManager.GenericExceptionHandler("DocumentProjectCommandImplementation.DocumentMember: ", exc);
            }
            catch (Exception exc)
            {
                UnhandledExceptionManager.LogExceptionHandler("DocumentProjectCommandImplementation.DocumentMember: ", exc);
            }
        }
        #endregion

        #region GetCurrentProject
        /// <summary>
        /// Returns the project of the first Solution Explorer selection that is either a project or
        /// a project item with a containing project. An exception for one item is swallowed, and
        /// the next item is tried. An exception while reaching the window is logged. With no match
        /// the result is null.
        /// </summary>
        private EnvDTE.Project GetCurrentProject(EnvDTE._DTE ide)
        {
            EnvDTE.Project proj = null;

            try
            {
                UIHierarchy hier = (UIHierarchy)DTEWrapper.GetWindows(ide).Item(EnvDTE.Constants.vsWindowKindSolutionExplorer).Object;
                if (hier != null)
                {
                    IEnumerator monitorEnum = ((IEnumerable)hier.SelectedItems).GetEnumerator();
                    try
                    {
                        while (monitorEnum.MoveNext())
                        {
                            UIHierarchyItem currItem = (UIHierarchyItem)monitorEnum.Current;
                            if (currItem != null)
                            {
                                try
                                {
                                    // if it does translate into a project then return it
                                    EnvDTE.Project project = currItem.Object as EnvDTE.Project;
                                    if (project != null)
                                    {
                                        return project;
                                    }

                                    // if it does translate into a project item then return the project
                                    EnvDTE.ProjectItem projItem = currItem.Object as EnvDTE.ProjectItem;
                                    if (projItem != null)
                                    {
                                        if (projItem.ContainingProject != null)
                                        {
                                            return projItem.ContainingProject;
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The enumerator is disposed when it implements IDisposable, also after an
                        // early return from inside the loop.
                        IDisposable disposable = monitorEnum as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(exc);
            }
            return proj;
        }
        #endregion

        /// <summary>
        /// Shows the undo hint with a "show again" check box while the
        /// ShowDocumentProjectFinalMessage property is true, which is its default. Clearing the box
        /// stores false, so later runs skip the message.
        /// </summary>
        private void ShowFinalMessage()
        {
            IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            bool showMessage = propertyService.GetProperty("ShowDocumentProjectFinalMessage", true);

            if (showMessage)
            {
                Icon icon = TalreLio.GhostDoc.VsPackage.IconResource400;
                using (CustomMessageBoxWithCheckBox messageBox = new CustomMessageBoxWithCheckBox(DOCUMENTING_MESSAGE_UNDO, TalreLio.Core.Constants.ApplicationShortName, MessageBoxIcon.Asterisk, icon, ControlScale.DPI(50), MessageBoxButtons.OK))
                {
                    messageBox.ShowDialog(GetWinWrapper());
                    showMessage = messageBox.ShowDialogAgain;
                    if (!showMessage)
                    {
                        propertyService.SetProperty("ShowDocumentProjectFinalMessage", showMessage.ToString());
                    }
                }
            }
        }
    }
}
