/*
 * Opens a visual comment editor for the code element under the caret and hands any accepted text
 * on to a comment generator. CommandFlags enables the command only for an active document window,
 * and HandleCommand goes straight to Run. Run checks that the solution has loaded and reads the
 * lookup tables, then resolves ActiveCodeDocument.ObjectUnderCursor and maps the document
 * language. It rejects namespaces, some script elements and C++, then parses the file through
 * ParseActiveDocument and builds documentation with HelpDocumentationBuilder. The text is shown in
 * a CommentEditorForm that can be cached between runs. The element, project file, cursor position
 * and last selection are shared through ActiveCodeDocument members, which SelectTypeUnderCursor
 * and GetTypeDeclaration also read and write.
 */
using System;
using System.Windows.Forms;
using EnvDTE;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Wrappers;
using TalreLio.GhostDoc;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Parser.Services;
using System.IO;
using System.Runtime.InteropServices;
using Languages = TalreLio.CodeObjectModel.Reflection.Languages;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Command with the numeric id set in the constructor; it relies on the cursor and project-file
    /// state reached through its ActiveCodeDocument base.
    /// </summary>
    internal class WysiwygCommand : ActiveCodeDocument
    {
        /// <summary>
        /// Editor form kept across runs so a later Run can reuse it through Reinitialize; Run
        /// disposes and clears it first when the DontCacheCommentEditor property, which defaults to
        /// true, is set.
        /// </summary>
        private CommentEditorForm commentEditor;

        public WysiwygCommand()
        {
            this.commandId = 8243;
        }

        #region Overrides
        /// <summary>
        /// Always reports the command as supported, and as enabled only when an application object
        /// exists, the active window is a document window and an active document can be obtained.
        /// An exception during the document lookup leaves the command disabled instead of failing
        /// the status query.
        /// </summary>
        public override Microsoft.VisualStudio.OLE.Interop.OLECMDF CommandFlags()
        {
            if (this.ApplicationObject == null)
            {
                return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
            }
            if (DTEWrapper.GetActiveWindow(this.ApplicationObject).Type != vsWindowType.vsWindowTypeDocument)
            {
                return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
            }
            try
            {
                if (DTEWrapper.GetActiveDocument(this.ApplicationObject) == null)
                {
                    return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
                }
            }
            catch (Exception)
            {
                return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
            }
            return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED | Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;
        }

        /// <summary>
        /// The variant pointers are ignored; Run is called with buildOption true and both other
        /// flags false.
        /// </summary>
        public override void HandleCommand(IntPtr variantIn, IntPtr variantOut)
        {
            Run(this.ApplicationObject, false, true, false);
        }

        #endregion

        /// <summary>
        /// The reservedOption flag is not read here; buildOption is passed to BuildDocumentation
        /// and editorOption to the editor form. Every early exit shows a warning, writes a log
        /// line, or both, except the unknown-language and C++ CodeDom cases.
        /// </summary>
        public void Run(_DTE dte, bool reservedOption, bool buildOption, bool editorOption)
        {
            GrowlMessageService messageService = (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
            // Nothing can be done while a solution load is pending, so the user gets a warning and
            // the run ends before any service is used.
            if (SolutionEventListener.GetInstance().IsLoadPending())
            {
                UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: solution loading...");
                messageService.ShowWarningMessage("The action cannot be performed at this time - Visual Studio still loading the project.");
                return;
            }
            IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            // isActive stays true when the lookup tables throw anything other than
            // FileNotFoundException, because those exceptions are only logged and the run
            // continues.
            bool isActive = true;
            try
            {
                LookupTables.IsReady();
                isActive = LookupTables.GetActive();
            }
            catch (FileNotFoundException)
            {
                // A FileNotFoundException from the lookup tables shows the About dialog modally
                // instead and ends the command; the dialog is disposed even if ShowDialog throws.
                AboutDialog aboutDialog = new AboutDialog();
                try
                {
                    DialogResult dialogResult = aboutDialog.ShowDialog(GetWinWrapper());
                }
                finally
                {
                    if (aboutDialog != null)
                    {
                        ((IDisposable)aboutDialog).Dispose();
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("WYSIWYGCommand", ex);
            }
            // Tracks whether the wait dialog is open. Each path that deals with the dialog resets
            // the flag after CloseWaitDialog or StartProgressTimer, so the finally block never
            // makes that call twice.
            bool waitDialogShown = false;
            HelpDocumentationBuilder builder = (HelpDocumentationBuilder)ServiceManager.Services.GetService(typeof(HelpDocumentationBuilder));
            try
            {
                string selectionText;
                // Fills ActiveCodeDocument.ObjectUnderCursor; the returned flag and selection text
                // are not used further in this method.
                bool found = GetObjectUnderCursor(false, out selectionText);
                // A missing element ends the run for every project language except C++, which goes
                // on so the C++ branch below can try its own lookup.
                if (ActiveCodeDocument.ObjectUnderCursor == null)
                {
                    if (ActiveCodeDocument.CurrentProjectFile.Project.Language != ProjectLanguage.CPlusPlus)
                    {
                        messageService.ShowWarningMessage("There is no code element under cursor.");
                        UnhandledExceptionManager.LogHandler("WYSIWYGCommand->Execute, _currentObjectUnderCursor is null.");
                        return;
                    }
                }
                if (ActiveCodeDocument.CurrentProjectFile == null)
                {
                    messageService.ShowWarningMessage("There is no project file available.");
                    UnhandledExceptionManager.LogHandler("WYSIWYGCommand->Execute, _projectFile is Null");
                    return;
                }
                if (ActiveCodeDocument.CurrentProjectFile.Project == null)
                {
                    messageService.ShowWarningMessage("There is no project available.");
                    UnhandledExceptionManager.LogHandler("WYSIWYGCommand->Execute, project is Null");
                    return;
                }
                // Namespaces are refused; only types and members can be edited.
                if (ActiveCodeDocument.ObjectUnderCursor is INamespaceDeclaration)
                {
                    messageService.ShowWarningMessage("Visual Editing is not available for the namespace, please select a member or a type.");
                    UnhandledExceptionManager.LogHandler("WYSIWYGCommand->Execute, _currentObjectUnderCursor is INamespaceDeclaration.");
                    return;
                }
                // A type is replaced by its declaration in the current project file (see
                // GetTypeDeclaration). This can be null, which the check after the C++ branch
                // catches.
                if (ActiveCodeDocument.ObjectUnderCursor is IClassBase)
                {
                    ActiveCodeDocument.ObjectUnderCursor = GetTypeDeclaration((IClassBase)ActiveCodeDocument.ObjectUnderCursor);
                }
                if (ActiveCodeDocument.CurrentProjectFile.Project.Language == ProjectLanguage.CPlusPlus)
                {
                    string codeElementText = string.Empty;
                    // For C++ the element text must be found through GetCodeElementUnderCursor; on
                    // failure the run ends with only a log entry.
                    if (!GetCodeElementUnderCursor(false, CodeLanguage.CPlusPlus, ref codeElementText))
                    {
                        UnhandledExceptionManager.LogHandler("WYSIWYGCommand->Execute, GetObjectUnderCursorUsingCodeDom is Null");
                        return;
                    }
                }
                if (ActiveCodeDocument.ObjectUnderCursor == null)
                {
                    return;
                }
                IDoubleProgressMonitor progressMonitor = null;
                _ = (SolutionLoader)ServiceManager.Services.GetService(typeof(ParserService));
                // The wait dialog opens before language detection and parsing. DoEvents processes
                // pending window messages so the dialog can paint before the long work starts.
                builder.ShowWaitDialog(GetWinWrapper());
                waitDialogShown = true;
                Application.DoEvents();
                // The peek-aware document's language name decides the parser language. Any
                // language not matched ends the run with no message, and the finally block then
                // handles the open wait dialog.
                Document document = DocumentLocator.FindPeekDocument(this.ApplicationObject);
                CodeLanguage language = CodeLanguage.Unknown;
                string languageName = document.Language;
                if (languageName == CSharpLanguageName)
                {
                    language = CodeLanguage.CSharp;
                }
                else if (languageName == CppLanguageName)
                {
                    language = CodeLanguage.CPlusPlus;
                }
                else if (languageName == BasicLanguageName)
                {
                    language = CodeLanguage.Basic;
                }
                else if (languageName == TypeScriptLanguageName)
                {
                    language = CodeLanguage.TypeScript;
                }
                else if (IsScriptLanguage(document, document.Language))
                {
                    language = CodeLanguage.Javascript;
                }
                else
                {
                    return;
                }
                // Script functions and script variables are refused, and so is any TypeScript
                // element. The same goes for a constructor whose Name is an empty string and whose
                // parameter list is null or empty. For example, a TypeScript class member always
                // ends here with the warning, whatever its kind.
                if (language == CodeLanguage.Javascript || language == CodeLanguage.TypeScript)
                {
                    bool notSupported = false;
                    if (ActiveCodeDocument.ObjectUnderCursor is IScriptFunction || ActiveCodeDocument.ObjectUnderCursor is IScriptVariable)
                    {
                        notSupported = true;
                    }
                    if (ActiveCodeDocument.ObjectUnderCursor is IMethod)
                    {
                        IMethod method = (IMethod)ActiveCodeDocument.ObjectUnderCursor;
                        if (method.IsConstructor)
                        {
                            if (((IClassContent)method).Name == "")
                            {
                                if (((IParameters)method).Parameters == null || ((IParameters)method).Parameters.Count == 0)
                                {
                                    notSupported = true;
                                }
                            }
                        }
                    }
                    if (language == CodeLanguage.TypeScript)
                    {
                        notSupported = true;
                    }
                    if (notSupported)
                    {
                        if (waitDialogShown)
                        {
                            builder.CloseWaitDialog();
                            waitDialogShown = false;
                        }
                        UnhandledExceptionManager.LogHandler("WYSIWYGCommand->Run: TypeScript/Javascript is not supported");
                        messageService.ShowWarningMessage("Comment Editor is not supported for TypeScript/Javascript.");
                        return;
                    }
                }
                // C++ is refused at this point, after the element checks above; the wait dialog is
                // closed first so the warning is not hidden behind it.
                if (language == CodeLanguage.CPlusPlus)
                {
                    if (waitDialogShown)
                    {
                        builder.CloseWaitDialog();
                        waitDialogShown = false;
                    }
                    messageService.ShowWarningMessage(string.Concat(TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, " cannot run Comment Editor for C++ project."));
                    return;
                }
                // A null unit means the document could not be matched to a project file or could
                // not be parsed. That is reported as a file outside any project or excluded in
                // options.
                ICompilationUnit compilationUnit = ParseActiveDocument(language, progressMonitor);
                if (compilationUnit == null && language != CodeLanguage.CPlusPlus)
                {
                    if (waitDialogShown)
                    {
                        builder.CloseWaitDialog();
                        waitDialogShown = false;
                    }
                    messageService.ShowWarningMessage(string.Format("Can't open Comment Editor - this file is not part of a project/solution or is excluded in {0} options.", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName));
                    return;
                }
                // A unit whose Project is null skips the editor and falls through to the log line
                // after this block.
                if (compilationUnit != null)
                {
                    if (compilationUnit.Project != null)
                    {
                        // With no specific element, or only the whole unit, the enclosing type is
                        // chosen from the cursor position.
                        if (ActiveCodeDocument.ObjectUnderCursor == null || ActiveCodeDocument.ObjectUnderCursor is ICompilationUnit)
                        {
                            SelectTypeUnderCursor(compilationUnit);
                        }
                        // Builds the documentation text for the element. An empty or
                        // whitespace-only result ends the run without opening the editor, after
                        // passing the wait dialog to StartProgressTimer.
                        string documentation = builder.BuildDocumentation(dte, ActiveCodeDocument.ObjectUnderCursor, compilationUnit, buildOption, isActive, false, true, null, new ApiTopicWriter.MemberSource(ActiveCodeDocument.ObjectUnderCursor, ActiveCodeDocument.LastSelectionResult));
                        if (documentation == null || documentation.Trim().Length == 0)
                        {
                            if (waitDialogShown)
                            {
                                builder.StartProgressTimer();
                                waitDialogShown = false;
                            }
                            return;
                        }
                        if (waitDialogShown)
                        {
                            builder.StartProgressTimer();
                            waitDialogShown = false;
                        }
                        // With caching turned off, any earlier form is disposed and dropped, so
                        // the branch below constructs a fresh one.
                        if (propertyService.GetProperty("DontCacheCommentEditor", true) && commentEditor != null)
                        {
                            UnhandledExceptionManager.LogHandler("WYSIWYGCommand.Exeecute->reset the WysiwygForm");
                            // Exceptions from disposing are swallowed, so a broken cached form
                            // cannot stop a new one from opening.
                            try
                            {
                                commentEditor.Dispose();
                            }
                            catch (Exception)
                            {
                            }
                            commentEditor = null;
                        }
                        DialogResult editorResult = DialogResult.None;
                        if (commentEditor == null)
                        {
                            // First-time path: the form is built with the documentation, document,
                            // element, unit and preview folder, centred on its parent and shown
                            // modally.
                            commentEditor = new CommentEditorForm(documentation, dte, document, ActiveCodeDocument.ObjectUnderCursor, compilationUnit, isActive, builder.GetPreviewFolder(), editorOption);
                            commentEditor.StartPosition = FormStartPosition.CenterParent;
                            AmbienceAddInService ambienceService = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));
                            if (ambienceService != null)
                            {
                                if (ambienceService.ApplicationObject != null)
                                {
                                    // Sets a window value on the form's native handle to the IDE
                                    // main window handle through SetWindowLong before the dialog
                                    // opens. This happens only when the add-in service and its
                                    // application object are available.
                                    WindowHelper2.SetWindowLong(commentEditor.Handle, -8, WindowWrapper.GetHWnd(ambienceService.ApplicationObject.MainWindow));
                                }
                            }
                            UnhandledExceptionManager.LogHandler("WYSIWYGCommand.Exeecute->show the WysiwygForm");
                            editorResult = commentEditor.ShowDialog(GetWinWrapper());
                        }
                        else
                        {
                            // Reuse path: the cached form gets the same arguments through
                            // Reinitialize instead of a constructor, then the same owner setup and
                            // modal show.
                            commentEditor.Reinitialize(documentation, dte, document, ActiveCodeDocument.ObjectUnderCursor, compilationUnit, isActive, builder.GetPreviewFolder(), editorOption);
                            commentEditor.StartPosition = FormStartPosition.CenterParent;
                            AmbienceAddInService ambienceService = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));
                            if (ambienceService != null)
                            {
                                if (ambienceService.ApplicationObject != null)
                                {
                                    WindowHelper2.SetWindowLong(commentEditor.Handle, -8, WindowWrapper.GetHWnd(ambienceService.ApplicationObject.MainWindow));
                                }
                            }
                            UnhandledExceptionManager.LogHandler("WYSIWYGCommand.Exeecute->ShowDialog second time");
                            editorResult = commentEditor.ShowDialog(GetWinWrapper());
                        }
                        // Only an OK result with non-empty comment text goes further; cancelling
                        // or closing the editor just ends the run.
                        if (editorResult == DialogResult.OK)
                        {
                            string commentText = commentEditor.GetCommentText();
                            if (!string.IsNullOrEmpty(commentText))
                            {
                                RuleService ruleService = (RuleService)ServiceManager.Services.GetService(typeof(RuleService));
                                if (ruleService != null)
                                {
                                    uint documentThisCommandId = 8194;
                                    // The text goes to a generator only when the rule service
                                    // holds a DocumentThisCommand under that id and an element is
                                    // still selected. The generator is built for the same element,
                                    // selection and language.
                                    if (ruleService.FindItem(documentThisCommandId) is DocumentThisCommand && ActiveCodeDocument.ObjectUnderCursor != null)
                                    {
                                        try
                                        {
                                            CommentGeneratorBase generator = CodeElementFactory.CreateCodeElement(new ProjectFileContext(ActiveCodeDocument.CurrentProjectFile), ActiveCodeDocument.ObjectUnderCursor, ActiveCodeDocument.LastSelectionResult, language, true, false);
                                            generator.SetCommentBlockText(commentText);
                                            string memberTemplate = generator.GetMemberTemplate(true);
                                        }
                                        catch (BadImageFormatException ex)
                                        {
                                            UnhandledExceptionManager.GenericExceptionHandler("DocumentMember: ", ex);
                                        }
                                        catch (Exception ex)
                                        {
                                            UnhandledExceptionManager.LogExceptionHandler("DocumentMember: ", ex);
                                        }
                                    }
                                }
                            }
                        }
                        return;
                    }
                }
                // Reached when the parsed unit or its project is null; the wait dialog is handed
                // off and the case is logged.
                if (waitDialogShown)
                {
                    builder.StartProgressTimer();
                    waitDialogShown = false;
                }
                UnhandledExceptionManager.LogHandler("WYSIWYGCommand->Execute, unit is Null.");
            }
            catch (System.ComponentModel.WarningException)
            {
                return;
            }
            catch (Exception ex)
            {
                exceptionService.LogExceptionHandler(ex);
                return;
            }
            finally
            {
                // Covers exits that leave the wait dialog open, such as an unknown language or an
                // exception.
                if (waitDialogShown)
                {
                    builder.StartProgressTimer();
                    waitDialogShown = false;
                }
            }
        }

        /// <summary>
        /// Walks from the peek-aware document to its TextDocument, its ProjectItem, its containing
        /// DTE project and then to the code model's IProject and IProjectFile. It parses that file
        /// for all languages and returns its compilation unit. Each step that cannot be resolved
        /// returns null, including when no text selection is available, so callers only need a null
        /// check. ArgumentException from ProjectItem and COMException from ContainingProject count
        /// as missing values.
        /// </summary>
        internal ICompilationUnit ParseActiveDocument(CodeLanguage language, IDoubleProgressMonitor progressMonitor)
        {
            ProjectItem projectItem = null;
            TextSelection selection = null;
            Project project = null;
            TextDocument textDocument = null;
            Document document = null;
            DTE2 applicationObject = ((AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService))).ApplicationObject;
            Window activeWindow = DTEWrapper.GetActiveWindow(applicationObject);
            document = DocumentLocator.FindPeekDocument(applicationObject);
            if (document == null)
            {
                return null;
            }
            textDocument = document.Object("TextDocument") as TextDocument;
            if (textDocument == null)
            {
                return null;
            }
            try
            {
                projectItem = document.ProjectItem;
            }
            catch (ArgumentException)
            {
            }
            if (projectItem == null)
            {
                return null;
            }
            try
            {
                project = projectItem.ContainingProject;
            }
            catch (COMException)
            {
            }
            if (project == null)
            {
                return null;
            }
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            IProject codeProject = null;
            // The project is looked up in the open solution by the DTE project's full name; with
            // no open solution codeProject stays null.
            if (projectService.CurrentOpenSolution != null)
            {
                codeProject = projectService.CurrentOpenSolution.Projects[project.FullName];
            }
            IProjectFile projectFile = null;
            if (codeProject == null)
            {
                // Fallback for a project kind and an item kind given by these GUIDs. When the file
                // exists, the first non-null entry from a lookup by file path becomes the project
                // file, and the project comes from ActiveCodeDocument.CurrentProjectFile.
                if (string.Compare(project.Kind, "{d954291e-2a0b-460d-934e-dc6b0785db48}", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    if (string.Compare(projectItem.Kind, "{6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c}", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        string filePath = FileUtilityService.GetProjectItemFilePath(projectItem);
                        if (filePath != null)
                        {
                            if (File.Exists(filePath))
                            {
                                ProjectFileCollection projectFiles = projectService.GetProjectFilesByFileName(filePath);
                                if (projectFiles != null)
                                {
                                    for (int count = projectFiles.Count, index = 0; index < count; index++)
                                    {
                                        if (projectFiles[index] != null)
                                        {
                                            projectFile = projectFiles[index];
                                            codeProject = ActiveCodeDocument.CurrentProjectFile.Project;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (codeProject == null)
            {
                return null;
            }
            // A project with no files returns null before the lookup below.
            if (codeProject.ProjectFiles.Count == 0)
            {
                return null;
            }
            if (projectFile == null)
            {
                // Normal case: the file is looked up in the project by the document's full path;
                // no match returns null.
                projectFile = codeProject.ProjectFiles[document.FullName];
                if (projectFile == null)
                {
                    return null;
                }
            }
            bool caseSensitive = projectFile.Project.CaseSensitive;
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            IParseInformation parseInformation = null;
            try
            {
                // The monitor is optional, and Run passes null, so no progress is reported on that
                // path.
                if (progressMonitor != null)
                {
                    ((IProgressMonitor)progressMonitor).BeginProgress("Parsing...", 1);
                    ((IProgressMonitor)progressMonitor).Worked(string.Concat("Processing \"", WindowHelper2.ShortenText(string.Concat(projectFile.FullName, "\""), 50)), 1);
                    progressMonitor.TotalWorked();
                }
                // Output-window logging is switched on before parsing and is not reset in this
                // method.
                UnhandledExceptionManager.IsLogToOutputWindow = true;
                parseInformation = parserService.ParseFile(projectFile, Languages.All);
                if (progressMonitor != null)
                {
                    ((IProgressMonitor)progressMonitor).Done();
                }
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
            }
            if (parseInformation == null || parseInformation.CompilationUnit == null)
            {
                return null;
            }
            // LineChanged is cleared only after a parse that produced a compilation unit.
            AmbienceAddInService.LineChanged = false;
            try
            {
                // The selection is only needed to prove the document still has one; a COMException
                // turns into a null return.
                selection = textDocument.Selection;
            }
            catch (COMException)
            {
            }
            if (selection == null)
            {
                return null;
            }
            // The unit is kept and the parse information reference is dropped before returning.
            ICompilationUnit compilationUnit = parseInformation.CompilationUnit;
            parseInformation = null;
            return compilationUnit;
        }

        /// <summary>
        /// Sets the element to the whole unit first, so that stays the result when the cursor line
        /// or column is negative or no type declaration has a region. It then scans TypesTable: the
        /// first declaration whose region contains the cursor (IsInsideRegion result of zero or
        /// more) wins at once. Otherwise the last declaration examined with a region is used. With
        /// three types and the cursor inside the second, the second is returned; with the cursor
        /// outside all three, the third is chosen.
        /// </summary>
        private void SelectTypeUnderCursor(ICompilationUnit compilationUnit)
        {
            ITypeDeclaration lastDeclaration = null;
            ActiveCodeDocument.ObjectUnderCursor = compilationUnit;
            if (ActiveCodeDocument.CursorLine >= 0)
            {
                if (ActiveCodeDocument.CursorColumn >= 0)
                {
                    ClassBaseCollection types = compilationUnit.TypesTable;
                    if (types != null)
                    {
                        for (int count = types.Count, index = 0; index < count; index++)
                        {
                            IClassBase classBase = types[index];
                            ITypeDeclaration declaration = GetTypeDeclaration(classBase);
                            if (declaration != null)
                            {
                                if (declaration.Region != null)
                                {
                                    int position = declaration.Region.IsInsideRegion(ActiveCodeDocument.CursorColumn, ActiveCodeDocument.CursorLine);
                                    if (position >= 0)
                                    {
                                        ActiveCodeDocument.ObjectUnderCursor = declaration;
                                        return;
                                    }
                                    else if (position < 0)
                                    {
                                        lastDeclaration = declaration;
                                    }
                                }
                            }
                        }
                        if (lastDeclaration != null)
                        {
                            ActiveCodeDocument.ObjectUnderCursor = lastDeclaration;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks, from a type's declarations, the entry keyed by the current project file's full
        /// path. A type declared across several files therefore resolves to its declaration in this
        /// file. A null type, a null declaration collection or an empty one gives null.
        /// </summary>
        private ITypeDeclaration GetTypeDeclaration(IClassBase classBase)
        {
            if (classBase != null)
            {
                if (classBase.TypeDeclarations != null)
                {
                    if (classBase.TypeDeclarations.Count > 0)
                    {
                        return classBase.TypeDeclarations[ActiveCodeDocument.CurrentProjectFile.FullName];
                    }
                }
            }
            return null;
        }
    }
}
