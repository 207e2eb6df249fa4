/*
 * Shows a preview of the XML documentation comment for the code element at the caret in the active
 * editor document. QueryStatus enables the command only when a document window is active and an
 * active document can be read. Execute calls ShowPreview, which reads fields inherited from
 * DocumentState (_projectFile, _currentObjectUnderCursor, line, column and _resolveScope) after
 * calling TryGetTextView. ShowPreview rejects unsupported targets and calls GetCompilationUnit to
 * parse the file, then asks the progress service to format or produce the preview XML and puts it
 * in the preview tool window. SetCurrentObjectUnderCursor and FirstTypeDeclaration narrow the
 * target to a type declaration that belongs to the current project file. An option context is
 * pushed on the progress service only when none is current, and the same call pops it again in a
 * finally block.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Wrappers;
using TalreLio.GhostDoc;
using TalreLio.Parser.Services;
namespace Singletons
{
    /// <summary>
    /// Command for diplaying generated XML documentation is a preview window.
    /// </summary>
    internal class ViewGeneratedXmlCommand : DocumentState
    {
        /// <summary>
        /// Only assigns the inherited CommandID; no other state is prepared until ShowPreview runs.
        /// </summary>
        public ViewGeneratedXmlCommand()
        {
            this.CommandID = 0x201D;
        }

        /// <summary>
        /// Returns SUPPORTED alone, so the command is listed but disabled, in every failing case.
        /// It returns ENABLED together with SUPPORTED only when a DTE exists, the active window is
        /// a document window and an active document is returned.
        /// </summary>
        public override OLECMDF QueryStatus()
        {
            if (GetDTE() == null)
            {
                return OLECMDF.OLECMDF_SUPPORTED;
            }

            if (DTEWrapper.GetActiveWindow(GetDTE()).Type != vsWindowType.vsWindowTypeDocument)
            {
                return OLECMDF.OLECMDF_SUPPORTED;
            }

            // Reading the active document can throw, and any exception is treated like a missing
            // document, so a status query leaves the command disabled instead of failing.
            try
            {
                if (DTEWrapper.GetActiveDocument(GetDTE()) == null)
                {
                    return OLECMDF.OLECMDF_SUPPORTED;
                }
            }
            catch (Exception)
            {
                return OLECMDF.OLECMDF_SUPPORTED;
            }

            return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
        }

        /// <summary>
        /// The pointer parameters are ignored; a user-invoked preview always shows messages and
        /// asks for a format check.
        /// </summary>
        public override void Execute(IntPtr parameterIn, IntPtr parameterOut)
        {
            this.ShowPreview(GetDTE(), false, true);
        }

        /// <summary>
        /// Builds and shows the preview for the element under the caret. The silent flag suppresses
        /// only the message for a declared namespace; the later messages are always shown. The
        /// checkFormat flag and the singleLine setting read from StartupCheck are passed through to
        /// FormatOrGetXmlDocumentPreview. Every early exit just returns, and exceptions from the
        /// main body are logged instead of propagated.
        /// </summary>
        public void ShowPreview(EnvDTE._DTE dte, bool silent, bool checkFormat)
        {
            IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            IHandledExceptionService exceptionService =
                (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            // Stays true when the startup check throws anything other than FileNotFoundException,
            // because that path only logs and continues.
            bool singleLine = true;
            try
            {
                StartupCheck.Ensure();
                singleLine = StartupCheck.GenerateSingleLine();
            }
            catch (FileNotFoundException)
            {
                // A missing file during the startup check shows the dependency dialog modally,
                // owned by GetContext(), and then ends the command without trying to build a
                // preview.
                MissingDependencyDialog form = new MissingDependencyDialog();
                try
                {
                    DialogResult result = form.ShowDialog(GetContext());
                }
                finally
                {
                    // Runs even when ShowDialog throws, so the form is always disposed.
                    if (form != null)
                    {
                        ((IDisposable)form).Dispose();
                    }
                }

                return;
            }
            catch (Exception ex)
            {
                // Other startup failures are logged only, and the preview continues with the
                // default single-line setting.
                Logger.LogError("ViewGeneratedXmlCommand", ex);
            }

            try
            {
                string filePath;
                // Runs before the inherited cursor and project-file fields are examined below.
                bool multiLine = TryGetTextView(false, out filePath);
                // With no element under the caret, C# and VB projects get one more attempt through
                // HandleUntrackedFileFromGeneratedPreview when the version value is at least 15.
                // If that returns false, the case is only logged, and execution continues to the
                // checks below either way.
                if (_currentObjectUnderCursor == null)
                {
                    if (_projectFile.Project.Language != ProjectLanguage.CPlusPlus)
                    {
                        bool isHandled = false;
                        if (_projectFile.Project.Language == ProjectLanguage.CSharp ||
                            _projectFile.Project.Language == ProjectLanguage.VisualBasic)
                        {
                            if (TalreLio.Core.Constants.VersionAsInt >= 15)
                            {
                                // The project language is mapped to a CodeLanguage: C# projects
                                // pass CSharp and the remaining case in this branch, VB, passes
                                // VB.
                                if (HandleUntrackedFileFromGeneratedPreview(false, _projectFile.Project.Language == ProjectLanguage.CSharp ? CodeLanguage.CSharp : CodeLanguage.VB))
                                {
                                    isHandled = true;
                                }
                            }
                        }

                        if (!isHandled)
                        {
                            Logger.LogInfo("ViewGeneratedXmlCommand->Execute, _currentObjectUnderCursor is null.");
                        }
                    }
                }

                // Without a project file or a project, no preview can be built, so the command
                // ends after logging.
                if (_projectFile == null)
                {
                    Logger.LogInfo("ViewGeneratedXmlCommand->Execute, _projectFile is Null");
                    return;
                }

                if (_projectFile.Project == null)
                {
                    Logger.LogInfo("ViewGeneratedXmlCommand->Execute, project is Null");
                    return;
                }

                #region FormatFiles

                // Namespaces have no previewable comment. When silent, the user message is
                // skipped, but the log entry and the early return still happen.
                if (_currentObjectUnderCursor is INamespaceDeclaration)
                {
                    if (!silent)
                    {
                        ((IMessageService2)(ServiceManager.Services.GetService(typeof(IMessageService2)))).SetText("Comment Preview is not available for the namespace, please select a member or a type.");
                    }

                    Logger.LogInfo("ViewGeneratedXmlCommand->Execute, _currentObjectUnderCursor is INamespaceDeclaration.");
                    return;
                }

                // Catches namespaces that arrive as token objects from an externally loaded
                // assembly. The check applies only when that assembly and its token base type are
                // available and the runtime type of the target derives from that base type. An
                // exact match with either namespace token type is then rejected, and here the
                // message is shown even when silent.
                if (_currentObjectUnderCursor != null)
                {
                    if (ExternalTypeLoader.GetAssembly() != null)
                    {
                        if (TypeTokenProvider.GetTokenType() != null)
                        {
                            if (_currentObjectUnderCursor.GetType().IsSubclassOf(TypeTokenProvider.GetTokenType()))
                            {
                                if (_currentObjectUnderCursor.GetType() == NamespaceTypeToken.GetTokenType() ||
                                    _currentObjectUnderCursor.GetType() == NamespaceBlockTypeToken.GetTokenType())
                                {
                                    ((IMessageService2)(ServiceManager.Services.GetService(typeof(IMessageService2)))).SetText("Comment Preview is not available for the namespace, please select a member or a type.");
                                    Logger.LogInfo("ViewGeneratedXmlCommand->Execute, _currentObjectUnderCursor is INamespaceDeclaration.");
                                    return;
                                }
                            }
                        }
                    }
                }

                // A class-level object is replaced by its declaration keyed to the current project
                // file, and this can become null when the file has none.
                if (_currentObjectUnderCursor is IClassBase)
                {
                    _currentObjectUnderCursor = FirstTypeDeclaration((IClassBase)_currentObjectUnderCursor);
                }

                // C++ projects need the CodeDom-based lookup of the element under the caret, and a
                // failed lookup ends the command.
                if (_projectFile.Project.Language == ProjectLanguage.CPlusPlus)
                {
                    string text = string.Empty;
                    if (!GetObjectUnderCursorUsingCodeDom(false, CodeLanguage.CPlusPlus, ref text))
                    {
                        Logger.LogInfo("ViewGeneratedXmlCommand->Execute, GetObjectUnderCursorUsingCodeDom is Null");
                        return;
                    }
                }

                #endregion FormatFiles

                // Remains null in this method, and every monitor block below is guarded by a null
                // check.
                IDoubleProgressMonitor monitor = null;
                IParserServiceHost parserService = (IParserServiceHost)ServiceManager.Services.GetService(typeof(ParserService));
                IProgressService xmlService = (IProgressService)ServiceManager.Services.GetService(typeof(IProgressService));
                // Records whether this call pushed the option context, so that only the call that
                // pushed it resets or pops it.
                bool pushedXmlContext = false;
                if (xmlService.GetCurrentOptionContext() == null)
                {
                    xmlService.PushOptionContext(GetContext());
                    pushedXmlContext = true;
                }
                try
                {
                    // The language comes from the active document's Language string, compared with
                    // the inherited language-name constants. A document that matches none of them
                    // and is not a script document ends the command without a message.
                    Document currentActiveDocument = DTEWrapper.GetActiveDocument(GetDTE());

                    CodeLanguage language = CodeLanguage.Unknown;
                    string documentLanguage = currentActiveDocument.Language;

                    if (documentLanguage == CSharpLanguageName)
                    {
                        language = CodeLanguage.CSharp;
                    }
                    else if (documentLanguage == CPlusPlusLanguageName)
                    {
                        language = CodeLanguage.CPlusPlus;
                    }
                    else if (documentLanguage == BasicLanguageName)
                    {
                        language = CodeLanguage.VB;
                    }
                    else if (documentLanguage == TypeScriptLanguageName)
                    {
                        language = CodeLanguage.TypeScript;
                    }
                    else
                    {
                        if (IsScriptDocument(currentActiveDocument, currentActiveDocument.Language))
                        {
                            language = CodeLanguage.Script;
                        }
                        else
                        {
                            return;
                        }
                    }

                    // Script documents reject script functions and variables. They also reject a
                    // constructor whose name equals the empty literal and that has no parameters.
                    // These cases are logged and reported to the user as unsupported.
                    if (language == CodeLanguage.Script)
                    {
                        bool isInvalidItemForCurrentlanguage = false;
                        if (_currentObjectUnderCursor is IScriptFunction || _currentObjectUnderCursor is IScriptVariable)
                        {
                            isInvalidItemForCurrentlanguage = true;
                        }

                        if (_currentObjectUnderCursor is IMethod)
                        {
                            IMethod method = (IMethod)_currentObjectUnderCursor;
                            if (method.IsConstructor)
                            {
                                if (method.Name == "")
                                {
                                    if (method.Parameters == null || method.Parameters.Count == 0)
                                    {
                                        isInvalidItemForCurrentlanguage = true;
                                    }
                                }
                            }
                        }

                        if (isInvalidItemForCurrentlanguage)
                        {
                            UnhandledExceptionManager.LogHandler("ViewGeneratedXmlCommand->Run: Javascript is not supported");
                            ((IMessageService2)(ServiceManager.Services.GetService(typeof(IMessageService2)))).SetText("Preview is not supported for Javascript.");
                            return;
                        }
                    }

                    // C++ documents are previewed only for managed projects. Otherwise a pushed
                    // context is reset and the user is told C++ preview is unavailable.
                    if (language == CodeLanguage.CPlusPlus)
                    {
                        if (_projectFile == null || _projectFile.Project == null || !_projectFile.Project.IsManaged)
                        {
                            if (pushedXmlContext)
                            {
                                xmlService.ResetOptionContext();
                            }

                            ((IMessageService2)(ServiceManager.Services.GetService(typeof(IMessageService2)))).SetText(TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " cannot generate preview for C++ project.");
                            return;
                        }
                    }

                    // Passed the null monitor. Returns null on any failure along the document,
                    // project and parse chain.
                    ICompilationUnit compilationUnit = GetCompilationUnit(monitor);
                    // Without a unit, non-C++ documents stop here unless the target is a token
                    // object from the external assembly, which counts as handled and continues.
                    // C++ documents always continue to the project-file branch further down.
                    if (compilationUnit == null)
                    {
                        if (language != CodeLanguage.CPlusPlus)
                        {
                            bool isHandled = false;

                            if (_currentObjectUnderCursor != null)
                            {
                                if (ExternalTypeLoader.GetAssembly() != null)
                                {
                                    if (TypeTokenProvider.GetTokenType() != null)
                                    {
                                        if (_currentObjectUnderCursor.GetType().IsSubclassOf(TypeTokenProvider.GetTokenType()))
                                        {
                                            isHandled = true;
                                        }
                                    }
                                }
                            }

                            if (!isHandled)
                            {
                                if (pushedXmlContext)
                                {
                                    xmlService.ResetOptionContext();
                                }

                                ((IMessageService2)(ServiceManager.Services.GetService(typeof(IMessageService2)))).SetText(TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " cannot generate preview for this file as it wasn’t open as part of a project/solution.");

                                return;
                            }
                        }
                    }

                    // Lets pending window messages be processed after progress is reported, so the
                    // UI can repaint while a monitor is active.
                    if (monitor != null)
                    {
                        monitor.TotalWorked();
                        System.Windows.Forms.Application.DoEvents();
                    }

                    // This is the main path, taken when a parsed unit with a project exists. A
                    // missing target, or a target that is the unit itself, is resolved by the
                    // caret position through SetCurrentObjectUnderCursor.
                    if (compilationUnit != null)
                    {
                        if (compilationUnit.Project != null)
                        {
                            if (_currentObjectUnderCursor == null || _currentObjectUnderCursor is ICompilationUnit)
                            {
                                SetCurrentObjectUnderCursor(compilationUnit);
                            }

                            // An enum member is replaced by its parent enum's declaration for the
                            // member's own file, so the preview is built for the enum as a whole.
                            if (_currentObjectUnderCursor is IEnumMember)
                            {
                                _currentObjectUnderCursor = ((IEnum)((IEnumMember)_currentObjectUnderCursor).Parent).TypeDeclarations[((IEnumMember)_currentObjectUnderCursor).Unit.ProjectFile.FullName];
                            }

                            // Passes the DTE, the target, the unit, the format-check flag and the
                            // single-line setting, then two false flags and a null argument. It
                            // ends with a resolve request that pairs the target with the inherited
                            // resolve scope.
                            string previewXml = xmlService.FormatOrGetXmlDocumentPreview(
                                dte,
                                _currentObjectUnderCursor,
                                compilationUnit,
                                checkFormat,
                                singleLine,
                                false,
                                false,
                                null,
                                new IObjectResolver.ResolveRequest(_currentObjectUnderCursor, _resolveScope));

                            // A null, empty or whitespace-only result ends the command without
                            // opening the preview window.
                            if (previewXml == null ||
                                previewXml.Trim().Length == 0)
                            {
                                if (monitor != null)
                                {
                                    monitor.Done();
                                    monitor.TotalDone();
                                }

                                if (pushedXmlContext)
                                {
                                    xmlService.PopOptionContext();
                                }

                                return;
                            }

                            if (monitor != null)
                            {
                                monitor.TotalWorked();
                                monitor.BeginProgress("Preparing preview...", 1);
                            }

                            if (monitor != null)
                            {
                                monitor.Done();
                                monitor.TotalDone();
                            }

                            // Without the package service there is no way to reach the tool
                            // window, so the command returns quietly.
                            IPackageService packageService =
                                (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                            if (packageService == null)
                            {
                                return;
                            }

                            // Asks for instance 0 with creation allowed, so the window is created
                            // on first use. The "as" cast yields null if the returned pane is not
                            // an IPreviewWindow.
                            IPreviewWindow toolWindow =
                                ((VsPackage)packageService.Package).FindToolWindow(
                                    typeof(IPreviewWindow),
                                    0,
                                    true) as IPreviewWindow;
                            if (toolWindow == null)
                            {
                                return;
                            }

                            // ThrowOnFailure turns a failed HRESULT from Show into an exception,
                            // which the outer catch logs. In that case the text is never added.
                            int hResult = ErrorHandler.ThrowOnFailure((toolWindow.Frame as IVsWindowFrame).Show());
                            // The text is tagged with the project language so the window can
                            // present it for that language.
                            toolWindow.AddPreviewText(compilationUnit.Project.Language, previewXml);
                            return;
                        }
                    }

                    // Reached without a usable unit. Only C++ projects are previewed here, through
                    // the project-file overload that receives the monitor. In this call the false
                    // flag comes before singleLine, unlike the order in the unit-based call above.
                    if (_projectFile.Project != null)
                    {
                        if (_projectFile.Project.Language == ProjectLanguage.CPlusPlus)
                        {
                            string previewXml = xmlService.FormatOrGetXmlDocumentPreview(
                                dte,
                                _currentObjectUnderCursor,
                                _projectFile,
                                monitor,
                                checkFormat,
                                false,
                                singleLine,
                                new IObjectResolver.ResolveRequest(_currentObjectUnderCursor, _resolveScope));

                            // As in the unit-based path, a blank result returns without opening
                            // the window.
                            if (previewXml == null ||
                                previewXml.Trim().Length == 0)
                            {
                                if (monitor != null)
                                {
                                    monitor.Done();
                                    monitor.TotalDone();
                                }

                                if (pushedXmlContext)
                                {
                                    xmlService.PopOptionContext();
                                }

                                return;
                            }

                            if (monitor != null)
                            {
                                monitor.TotalWorked();
                                monitor.BeginProgress("Preparing preview...", 1);
                            }

                            if (monitor != null)
                            {
                                monitor.Done();
                                monitor.TotalDone();
                            }

                            IPackageService packageService =
                                (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                            if (packageService == null)
                            {
                                return;
                            }

                            IPreviewWindow toolWindow =
                                ((VsPackage)packageService.Package).FindToolWindow(
                                    typeof(IPreviewWindow),
                                    0,
                                    true) as IPreviewWindow;
                            if (toolWindow == null)
                            {
                                return;
                            }

                            // The window is shown first, then filled with text tagged as C++.
                            int hResult = ErrorHandler.ThrowOnFailure((toolWindow.Frame as IVsWindowFrame).Show());
                            toolWindow.AddPreviewText(ProjectLanguage.CPlusPlus, previewXml);
                            return;
                        }
                    }

                    // Reached when neither branch produced a preview, for example a unit whose
                    // Project is null, or a non-C++ project that had no unit.
                    Logger.LogInfo("ViewGeneratedXmlCommand->Execute, unit is Null.");
                }
                finally
                {
                    // Pops the context only when this call pushed it, and runs on every return
                    // inside the try.
                    if (pushedXmlContext)
                    {
                        xmlService.PopOptionContext();
                    }
                }
            }
            catch (WarningException)
            {
            }
            catch (Exception ex)
            {
                // Any exception other than WarningException is logged through the
                // handled-exception service fetched at the start. WarningException is caught above
                // and dropped without logging.
                exceptionService.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Walks from the active document to its text document, project item and DTE project. It
        /// then finds the matching IProject in the open solution and the project file for the
        /// document, and parses that file. Each missing link returns null. The parse always
        /// requests Languages.CSharp. A unit is returned only if the text selection can also be
        /// read afterwards.
        /// </summary>
        internal static ICompilationUnit GetCompilationUnit(IDoubleProgressMonitor monitor)
        {
            ProjectItem projectItem = null;
            Project project = null;
            TextSelection textSelection = null;
            TextDocument textDocument = null;

            // The DTE here comes from the add-in service, not from the command instance, which
            // lets this static method run without one.
            EnvDTE80.DTE2 dte = ((AmbienceAddInService)(ServiceManager.Services.GetService(typeof(AmbienceAddInService)))).ApplicationObject;

            EnvDTE.Window window = DTEWrapper.GetActiveWindow(dte);

            Document activeDocument = DTEWrapper.GetActiveDocument(dte);
            if (activeDocument == null)
            {
                return null;
            }
            // For a non-text document, EnvDTE's Object("TextDocument") gives no TextDocument, so
            // the cast yields null and the method returns.
            textDocument = activeDocument.Object("TextDocument") as TextDocument;
            if (textDocument == null)
            {
                return null;
            }

            // Reading ProjectItem can throw ArgumentException, which is treated the same as a
            // document with no project item.
            try
            {
                projectItem = activeDocument.ProjectItem;
            }
            catch (ArgumentException)
            {
            }

            if (projectItem == null)
            {
                return null;
            }

            // A COMException from ContainingProject is treated as a document with no project.
            try
            {
                project = projectItem.ContainingProject;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
            }

            if (project == null)
            {
                return null;
            }

            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            IProject currentProject = null;
            if (projectService.CurrentOpenSolution != null)
            {
                // The solution's projects are looked up by the DTE project's UniqueName, and this
                // needs an open solution.
                currentProject = projectService.CurrentOpenSolution.Projects[project.UniqueName];
            }

            IProjectFile currentProjectFile = null;
            if (currentProject == null)
            {
                // A fallback for projects the solution lookup missed. It applies only when both
                // the project Kind and the item Kind equal the two constants compared
                // case-insensitively, and the item's file path exists on disk.
                if (string.Compare((project).Kind,
                        "{d954291e-2a0b-460d-934e-dc6b0785db48}", System.StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    if (string.Compare(projectItem.Kind,
                        "{6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c}", System.StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        string projectFile = FileUtilityService.GetProjectItemFilePath(projectItem);
                        if (projectFile != null)
                        {
                            if (File.Exists(projectFile))
                            {
                                ProjectFileCollection projectFilesByFileName = projectService.GetProjectFilesByFileName(projectFile);
                                if (projectFilesByFileName != null)
                                {
                                    // Here i holds the count and k the index. The loop takes the
                                    // first non-null match and stops, so with matches [null, A, B]
                                    // it takes A.
                                    for (int i = projectFilesByFileName.Count,
                                        k = 0;
                                        k < i;
                                        k++)
                                    {
                                        if (projectFilesByFileName[k] != null)
                                        {
                                            currentProjectFile = projectFilesByFileName[k];
                                            // In this fallback the project comes from the
                                            // matched file.
                                            currentProject = currentProjectFile.Project;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (currentProject == null)
            {
                return null;
            }

            // A project with no files cannot contain the document, so null is returned before any
            // lookup by name.
            if (currentProject.ProjectFiles.Count == 0)
            {
                return null;
            }

            if (currentProjectFile == null)
            {
                // Without a file from the fallback, the file is looked up in the project by the
                // document's Name.
                currentProjectFile = currentProject.ProjectFiles[activeDocument.Name];
                if (currentProjectFile == null)
                {
                    return null;
                }
            }

            bool caseSensitive = currentProjectFile.Project.CaseSensitive;

            IParserService parserService =
                (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            IParseInformation parseInformation = null;
            try
            {
                if (monitor != null)
                {
                    monitor.BeginProgress("Parsing...", 1);
                    // TextUtility.Truncate receives the full path followed by a closing quote,
                    // with a limit of 50, while the opening quote is prepended outside the call.
                    monitor.Worked("Processing \"" + TextUtility.Truncate(currentProjectFile.FullName + "\"", 50), 1);
                    monitor.TotalWorked();
                }

                // Set before parsing and not reset in this method, so later logging also goes to
                // the output window.
                UnhandledExceptionManager.IsLogToOutputWindow = true;

                // Any exception from parsing is logged, and parseInformation stays null, which
                // makes the check below return null.
                parseInformation = parserService.ParseFile(currentProjectFile, Languages.CSharp);

                if (monitor != null)
                {
                    monitor.Done();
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

            // Cleared only after a parse produced a unit.
            AmbienceAddInService.LineChanged = false;

            try
            {
                // A COMException from Selection leaves it null, and then the method returns null
                // even though parsing succeeded.
                textSelection = textDocument.Selection;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
            }

            if (textSelection == null)
            {
                return null;
            }

            // Only the unit is kept; the local parse result is dropped before returning.
            ICompilationUnit unit = parseInformation.CompilationUnit;
            parseInformation = null;
            return unit;
        }

        /// <summary>
        /// Starts with the whole unit as the target, and keeps it unless line and column are both
        /// non-negative and a types table exists. Each type's declaration for the current file is
        /// tested with IsInsideRegion, and the first one scoring 0 or more is chosen at once. If
        /// none scores that high, the last declaration tested is used. For example, with scores
        /// A=-1 and B=2, B is chosen; with A=-1 and B=-1, B is chosen as the last tested.
        /// </summary>
        private void SetCurrentObjectUnderCursor(ICompilationUnit unit)
        {
            object firstTypeDeclaration = null;
            _currentObjectUnderCursor = unit;
            if (column >= 0)
            {
                if (line >= 0)
                {
                    ClassBaseCollection typesTable = unit.TypesTable;
                    if (typesTable != null)
                    {
                        for (int i = typesTable.Count, k = 0; k < i; k++)
                        {
                            IClassBase cb = typesTable[k];
                            TalreLio.CodeObjectModel.Reflection.ITypeDeclaration td = FirstTypeDeclaration(cb);
                            if (td != null)
                            {
                                if (td.Region != null)
                                {
                                    // A non-negative score ends the search, so an earlier match
                                    // wins even if a later type would score higher.
                                    int points = td.Region.IsInsideRegion(line, column);
                                    if (points >= 0)
                                    {
                                        _currentObjectUnderCursor = td;
                                        return;
                                    }
                                    else if (points < 0)
                                    {
                                        firstTypeDeclaration = td;
                                    }
                                }
                            }
                        }

                        if (firstTypeDeclaration != null)
                        {
                            _currentObjectUnderCursor = firstTypeDeclaration;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a null class or an empty or missing declaration collection. Otherwise
        /// it indexes the declarations by the current project file's full name rather than taking
        /// the first element, and casts the class base to IType for that.
        /// </summary>
        private TalreLio.CodeObjectModel.Reflection.ITypeDeclaration FirstTypeDeclaration(IClassBase classBase)
        {
            if (classBase != null)
                if (((IType)classBase).TypeDeclarations != null)
                    if (((IType)classBase).TypeDeclarations.Count > 0)
                        return ((IType)classBase).TypeDeclarations[_projectFile.FullName];
            return null;
        }
    }
}
