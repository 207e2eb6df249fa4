/*
 * Runs one background preview pass for a single source file and sends the generated documentation
 * text to the comment preview tool window. The constructor first resolves the file's project
 * entries. Run then parses those entries, finds the code element under the cursor, works out the
 * active document's language, builds the text and hands it to the window on the UI thread. Execute
 * wraps Run with exception logging, turns off the global log-to-UI flag for the duration of the
 * pass and clears the status bar afterwards. Run ends early when no project files were found, when
 * the preview window is not on screen, after Cancel, when the active language is not recognised,
 * or when the sync state says this comment is already current.
 */
using System;
using System.IO;
using System.Linq;
using System.ComponentModel;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE80;
using EnvDTE;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core;
using TalreLio.Core.Wrappers;
using System.Diagnostics;
using Languages = TalreLio.CodeObjectModel.Reflection.Languages;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Holds the state for one preview pass over one file. The outlining regions are only stored
    /// and handed back through GetRegions.
    /// </summary>
    internal class PreviewCommentWorker
    {
        /// <summary>
        /// Leaves every field at its default, so Run logs and returns at its first check because
        /// _projectFiles is null.
        /// </summary>
        public PreviewCommentWorker()
        {
        }

        public PreviewCommentWorker(string fileName)
            :this()
        {
            // The file name must be assigned before GetProjectFiles runs, because that method
            // reads _fileName, and a null name yields a null collection.
            _fileName = fileName;
            _projectFiles = GetProjectFiles();
        }
        public PreviewCommentWorker(string fileName, RegionCollection regionCollection)
            : this(fileName)
        {
            // The collection is kept as given and is returned unchanged by GetRegions.
            _outliningRegions = regionCollection;
        }

        #region MEMBERS & PROPERTIES
        private string _fileName;
        private ProjectFileCollection _projectFiles;
        private RegionCollection _outliningRegions;
        /// <summary>
        /// Set only after Run passes its project-file check and cleared in Run's finally, so
        /// GetIsRunning reports true just for the span of an actual pass.
        /// </summary>
        private bool _isBussy = false;
        /// <summary>
        /// Set by Cancel and never reset. Run reads it once, after all files are parsed, so a
        /// cancel during parsing still lets parsing finish and then stops the pass.
        /// </summary>
        private bool _isClosed = false;

        public bool GetIsRunning()
        {
            return _isBussy;
        }


        #endregion

        #region PUBLIC METHODS

        public string GetFileName()
        {
            return _fileName;
        }

        public RegionCollection GetRegions()
        {
            return _outliningRegions;
        }

        public IProjectFile GetFirstProjectFile()
        {
            // A null collection (no file name or no project service) and an empty lookup result
            // are treated alike and give null instead of throwing.
            if (_projectFiles == null || _projectFiles.Count == 0)
            {
                return null;
            }
            return _projectFiles[0];
        }


        public void Cancel()
        {
            _isClosed = true;
        }

        public void Execute(XmlCommentService syncState)
        {
            // The current flag is saved so the finally block can restore it whether Run returns,
            // throws or exits early.
            bool logUI = UnhandledExceptionManager.IsLogToUI;
            try
            {
                UnhandledExceptionManager.IsLogToUI = false;
                Run(syncState);
            }
            catch (Exception ex)
            {
                // Any exception escaping Run is logged here instead of propagating, and it is
                // logged while UI logging is switched off.
                UnhandledExceptionManager.LogExceptionHandler("PreviewCommentWorker->Execute: ", ex);
            }
            finally
            {
                // Clearing the status bar removes the per-file parsing message that Run leaves
                // behind.
                UnhandledExceptionManager.IsLogToUI = logUI;
                ((IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService))).Message = String.Empty;
            }
        }

        public void Run(XmlCommentService syncState)
        {
            UnhandledExceptionManager.LogHandler("PreviewCommentWorker start...");
            // This check comes before the busy flag is raised, so a worker with no project files
            // never reports itself as running.
            if (_projectFiles == null || _projectFiles.Count == 0)
            {
                UnhandledExceptionManager.LogHandler("PreviewCommentWorker->Run _projectFiles not found.");
                return;
            }
            _isBussy = true;
            try
            {
                // A true result means the preview window exists but is not on screen, so the rest
                // of the work is skipped.
                if (SyncGhostDocState())
                {
                    return;
                }
                IStatusBarService sbService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                if (_projectFiles != null)
                {
                    // The count is captured once in i, and every project entry for the file is
                    // parsed with the C# language setting.
                    for (int i = _projectFiles.Count, j = 0; j < i; j++)
                    {
                        IProjectFile file = _projectFiles[j];
                        sbService.Message = String.Format("Preview comment: parsing \"{0}\" file", file.FullName);
                        UnhandledExceptionManager.LogHandler("Preview comment->Run parsing...");
                        UnhandledExceptionManager.IsLogToOutputWindow = true;
                        IParseInformation info = parserService.ParseFile(file, Languages.CSharp);
                    }
                }

                // Cancel is honoured only at this point, after parsing has finished.
                if (_isClosed)
                {
                    return;
                }
                if (!XmlCommentService.AreServicesAvailable())
                {
                    return;
                }
                // Defaults to true, so the flag stays on when the lookup fails with anything other
                // than FileNotFoundException. A missing file ends the pass without output.
                bool addResharperMarkup = true;
                try
                {
                    LookupTables.IsReady();
                    addResharperMarkup = LookupTables.GetActive();
                }
                catch (FileNotFoundException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler("ViewGeneratedXmlCommand", ex);
                }
                try
                {
                    object currentObject = GetCurrentObjectUnderCursor();
                    // A null element is only traced here. The pass continues, and the null may be
                    // replaced further down from package settings.
                    if (currentObject == null)
                    {
                        Debug.WriteLine("ViewGeneratedXmlCommand->Execute, _currentObjectUnderCursor is null.");
                    }

                    // A class-like element is swapped for its type declaration in this file. When
                    // there are no declarations this gives null, which then takes the
                    // package-settings branch below.
                    if (currentObject is IClassBase)
                    {
                        currentObject = GetCurrentIClassBase((IClassBase) currentObject);
                    }

                    // References are reloaded before documentation is built, but only when new
                    // ones were added and the reference service is idle.
                    UpdateReferencesIfAdded();

                    HelpDocumentationBuilder ctManager = (HelpDocumentationBuilder)ServiceManager.Services.GetService(typeof(HelpDocumentationBuilder));
                    ICompilationUnit classViewCompilation = ViewGeneratedXmlCommand.GetCompilationUnit(null);

                    // Nothing is built or shown unless the compilation unit and its project are
                    // both present.
                    if (classViewCompilation != null && classViewCompilation.Project != null)
                    {
                        // For example, a cursor on a class with no type declarations yields null
                        // here, and the element is looked up again through the package-settings
                        // command.
                        if (currentObject == null || currentObject is ICompilationUnit)
                        {
                            GetCurrentObjectForCompilationUnitFromPackageSettings(classViewCompilation, ref currentObject);
                        }

                        _DTE application = null;

                        IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                        if (ambienceService != null)
                        {
                            application = ambienceService.ApplicationObject;
                        }

                        // The language name is matched exactly: "CSharp", "C/C++", "Basic" and
                        // "TypeScript" map directly, and any name listed in ScriptLanguageNames
                        // maps to Javascript. Any other name ends the pass with nothing shown.
                        CodeLanguage language = CodeLanguage.Unknown;
                        string activeDocumentLanguage = DTEWrapper.GetActiveDocument(application).Language;
                        if (activeDocumentLanguage == "CSharp")
                        {
                            language = CodeLanguage.CSharp;
                        }
                        else if (activeDocumentLanguage == "C/C++")
                        {
                            language = CodeLanguage.CPlusPlus;
                        }
                        else if (activeDocumentLanguage == "Basic")
                        {
                            language = CodeLanguage.Basic;
                        }
                        else if (activeDocumentLanguage == "TypeScript")
                        {
                            language = CodeLanguage.TypeScript;
                        }
                        else if(Array.IndexOf(ActiveCodeDocument.ScriptLanguageNames, DTEWrapper.GetActiveDocument(application).Language) >= 0)
                        {
                            language = CodeLanguage.Javascript;
                        }
                        else
                        {
                            return;
                        }

                        // When the stored comment for this file, element and language is still
                        // current, the pass ends without rebuilding.
                        if (syncState.IsCommentCurrent(GetFileName(), currentObject, language))
                        {
                            return;
                        }

                        string text = ctManager.BuildDocumentation(application, currentObject,
                            classViewCompilation, false, addResharperMarkup, true, false, null, null);

                        if (!string.IsNullOrEmpty(text))
                        {
                            // Text is shown only when AreSame returns true. The key is stored
                            // before the window update is queued, so a repeated pass for the same
                            // file, element and language stops at IsCommentCurrent.
                            if (syncState.AreSame(text))
                            {                                
                                syncState.StoreComment(GetFileName(), currentObject, language);

                                // marshal to UI thread!!
                                IPackageService psn = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                                if (psn != null)
                                {
                                    UserInterfaceInvokerService userInterfaceInvoker = (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
                                    if (userInterfaceInvoker != null)
                                    {
                                        userInterfaceInvoker.InvokeOnUserInterface(delegate()
                                        {
                                            // Passing true asks the shell to create the tool
                                            // window if it does not exist yet. The language shown
                                            // comes from the compilation unit's project, not from
                                            // the language computed above.
                                            CommentPreviewToolWindow p = ((Microsoft.VisualStudio.Shell.Package)psn.ServiceProvider).FindToolWindow(typeof(CommentPreviewToolWindow), 0, true) as CommentPreviewToolWindow;
                                            if (p != null)
                                            {
                                                p.ShowComment(classViewCompilation.Project.Language, text);
                                            }
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
                catch (WarningException){
                }
                catch (Exception ex)
                {
                    // Neither this nor the silently ignored WarningException reaches Execute, so
                    // Execute only sees failures from earlier steps.
                    UnhandledExceptionManager.LogExceptionHandler("PreviewCommentWorker->Run: ", ex);
                }
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try, so the busy flag
                // cannot stay set.
                _isBussy = false;
            }
        }

        /// <summary>
        /// Finds a command by a fixed id through the rule service and returns its descriptor.
        /// Returns null when the service is missing or the item is not a RealtimePreviewCommand.
        /// </summary>
        private object GetCurrentObjectUnderCursor()
        {
            RuleService ruleService = (RuleService) ServiceManager.Services.GetService(typeof (RuleService));
            if (ruleService != null)
            {
                const int CurrentObjectUnderCursorId = 8242;
                RealtimePreviewCommand currentObject = ruleService.FindItem((uint) CurrentObjectUnderCursorId) as RealtimePreviewCommand;
                if (currentObject != null)
                {
                    return currentObject.GetDescriptor();
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing unless the reference service reports added references and is not busy.
        /// Loading also requires an open solution.
        /// </summary>
        private void UpdateReferencesIfAdded()
        {
            ReferenceService rs = (ReferenceService) ServiceManager.Services.GetService(typeof (ReferenceService));
            if (rs != null && rs.NewReferencesWereAdded == true && rs.IsBusy == false)
            {
                IProjectService projectService = (IProjectService) ServiceManager.Services.GetService(typeof (IProjectService));
                if (projectService.CurrentOpenSolution != null)
                {
                    rs.LoadSolutionReferences(projectService.CurrentOpenSolution, null,
                        new StatusTickEventArgs(StatusTickEventArgs.ThreadState.Finished, 0));
                }
            }
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Gives null when no file name is set or the project service is unavailable. Otherwise it
        /// returns the service's lookup for the name.
        /// </summary>
        private ProjectFileCollection GetProjectFiles()
        {
            ProjectFileCollection files = null;
            if (_fileName != null)
            {
                IProjectService ps = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                if(ps != null)
                {
                    files = ps.GetProjectFilesByFileName(_fileName);
                }
            }
            return files;
        }

        /// <summary>
        /// Indexes the element's type declarations by this worker's file name. Returns null for a
        /// null element, a null collection or an empty collection.
        /// </summary>
        private ITypeDeclaration GetCurrentIClassBase(IClassBase currentObject)
        {
            if (currentObject != null)
            {
                if (currentObject.TypeDeclarations != null)
                {
                    if (currentObject.TypeDeclarations.Count > 0)
                    {
                        return currentObject.TypeDeclarations[GetFileName()];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same fixed-id command as GetCurrentObjectUnderCursor and lets it replace
        /// currentObject through the ref parameter. The reference is left unchanged when the
        /// service or command is missing.
        /// </summary>
        private void GetCurrentObjectForCompilationUnitFromPackageSettings(ICompilationUnit classViewCompilation, ref object currentObject)
        {
            RuleService ruleService = (RuleService)ServiceManager.Services.GetService(typeof(RuleService));
            if (ruleService != null)
            {
                const int CurrentObjectUnderCursorId = 8242;
                RealtimePreviewCommand grdPkgController = ruleService.FindItem((uint)CurrentObjectUnderCursorId) as RealtimePreviewCommand;
                if (grdPkgController != null)
                {
                    grdPkgController.SelectTypeDeclaration(classViewCompilation, ref currentObject);
                }
            }
        }

        /// <summary>
        /// Returns true only when the preview window already exists, its frame reports S_OK and its
        /// on-screen value is zero. Passing false to FindToolWindow avoids creating the window just
        /// to check it, and a window that does not exist yields false so the pass continues.
        /// </summary>
        private bool SyncGhostDocState()
        {
            bool isHidden = false;
            IPackageService psService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            if(psService != null)
            {
                UserInterfaceInvokerService userInterfaceInvoker = (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
                if(userInterfaceInvoker != null)
                {
                    userInterfaceInvoker.InvokeOnUserInterface(delegate()
                    {
                        CommentPreviewToolWindow toolWin = ((Microsoft.VisualStudio.Shell.Package)psService.ServiceProvider).FindToolWindow(typeof(CommentPreviewToolWindow), 0, false) as CommentPreviewToolWindow;
                        if(toolWin != null)
                        {
                            IVsWindowFrame frame = toolWin.Frame as IVsWindowFrame;
                            if(frame != null)
                            {
                                int onScreen = 0;
                                if(frame.IsOnScreen(out onScreen) == VSConstants.S_OK)
                                {
                                    if(onScreen == 0)
                                    {
                                        isHidden = true;
                                        UnhandledExceptionManager.LogHandler("PreviewCommentWorker->Toolwindow is hided.");
                                    }
                                }
                            }
                        }
                    });
                }
            }
            return isHidden;
        }
        #endregion
    }
}
