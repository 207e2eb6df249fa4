/*
 * Finds the code element the user points at in the active editor document, either through the
 * add-in's own parser service or through the IDE's code model. GetProjectFile does the shared
 * setup. It clears the static cursor state, maps the active document (or the stored opened
 * document) to a parsed project file, and reports failure only by filling the caller's message
 * string if it is still empty. GetTextSelection and GetTextAndCompilationUnit build on it to get
 * the editor selection and, on the parser path, a fresh parse. TryGetObjectUnderCursor and
 * TryGetCodeModelObject then look up the single element at the cursor, while the two
 * TryGetSelected methods collect every element inside a selection. The cursor position, the found
 * object, the project file and CaseSensitive are static, so all handler instances share them and
 * each resolution replaces what the last one stored.
 */
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.GhostDoc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace DocComments
{
    /// <summary>
    /// Resolves the code elements at the cursor position or in the selection of the active document.
    /// </summary>
    internal abstract partial class CursorCodeResolver : CommandHandler
    {
        /// <summary>
        /// Error message for invalid selected code element.
        /// </summary>
        protected internal const string NoCodeElementMessage =
            "No code element found at the current cursor position.";

        /// <summary>
        /// Language name for C#.
        /// </summary>
        protected internal const string CSharpLanguage = "CSharp";
        /// <summary>
        /// Language name for VB.
        /// </summary>
        protected internal const string BasicLanguage = "Basic";
        /// <summary>
        /// Language name for VC++.
        /// </summary>
        protected internal const string CppLanguage = "C/C++";

        /// <summary>
        /// Command status for a supported and enabled command.
        /// </summary>
        protected internal const OLECMDF SupportedAndEnabled = OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
        /// <summary>
        /// Command status for a supported command.
        /// </summary>
        protected internal const OLECMDF Supported = OLECMDF.OLECMDF_SUPPORTED;

        /// <summary>
        /// Files are case sensitive or not.
        /// </summary>
        protected internal static bool CaseSensitive;
        /// <summary>
        /// Contains the active line number.
        /// </summary>
        protected internal static int cursorLine;
        /// <summary>
        /// Contains the active column number.
        /// </summary>
        protected internal static int cursorColumn;
        /// <summary>
        /// Contains the current object under the cursor position.
        /// </summary>
        protected internal static object currentObjectUnderCursor;
        /// <summary>
        /// Contains the current active project file.
        /// </summary>
        protected internal static IProjectFile projectFile;

        /// <summary>
        /// Stores the opened document.
        /// </summary>
        protected Document openedDocument;

        /// <summary>
        /// Contains the names of the script languages.
        /// </summary>
        protected internal static readonly string[] ScriptLanguageNames = new string[]
        {
            "HTML", "HTMLX", "JavaScript", "JScript"
        };

        /// <summary>
        /// Validates if the active document is written in a supported language.
        /// </summary>
        /// <returns>true if the active document is valid.</returns>
        protected internal bool IsActiveDocumentSupported(DTE2 d)
        {
            // A missing active document only writes to the trace output and returns false, with no
            // message shown to the user.
            if (d.ActiveDocument == null)
            {
                Trace.TraceError("ERR: active document is Null");
                return false;
            }

            // A null language means the IDE reports no language for the window, so the user is
            // warned that only source files open in an editor are handled.
            if (d.ActiveDocument.Language == null)
            {
                NotificationService service = (NotificationService)ServiceManager.Services.GetService(typeof(NotificationService));
                service.ShowWarningMessage("This feature only works with source code files that are open in a VS Editor window.");
                return false;
            }

            // The three language names are matched exactly with ordinal, case-sensitive equality;
            // any other name gets a second chance through IsScriptLanguage before being rejected.
            if (d.ActiveDocument.Language != CSharpLanguage
                && d.ActiveDocument.Language != BasicLanguage
                && d.ActiveDocument.Language != CppLanguage)
            {
                if (!IsScriptLanguage(d.ActiveDocument, d.ActiveDocument.Language))
                {
                    // The rejected language name is logged before the user sees the list of
                    // supported languages.
                    UnhandledExceptionManager.LogHandler("ActiveDocument.Language: " + (d.ActiveDocument.Language ?? ""));
                    NotificationService service = (NotificationService)ServiceManager.Services.GetService(typeof(NotificationService));
                    service.ShowWarningMessage(TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " currently supports the following languages: C#, C++, VB.NET, Javascript");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Method that obtains the curently selected object.
        /// </summary>
        /// <returns>true if a valid object was found at the current cursor position.</returns>
        protected internal virtual bool TryGetObjectUnderCursor(bool insertDocComment, out string file)
        {
            // The message string starts empty, so the first SetDefaultMessage call anywhere below
            // fixes the text the caller gets back.
            file = String.Empty;

            // The IDE language name picks the parser language; every script language becomes
            // Javascript, and an unknown name returns false without setting a message.
            CodeLanguage codeLanguage = CodeLanguage.Unknown;
            TextSelection selection = null;
            ICompilationUnit compilationUnit = null;

            Document activeDocument = GetDte().ActiveDocument;
            string language = activeDocument.Language;
            if (language == CSharpLanguage)
            {
                codeLanguage = CodeLanguage.CSharp;
            }
            else if (language == CppLanguage)
            {
                codeLanguage = CodeLanguage.CPlusPlus;
            }
            else if (language == BasicLanguage)
            {
                codeLanguage = CodeLanguage.Basic;
            }
            else if (IsScriptLanguage(activeDocument, activeDocument.Language))
            {
                codeLanguage = CodeLanguage.Javascript;
            }
            else
            {
                return false;
            }

            // With useCodeModel false, C#, VB and script files are parsed, while C++ only has its
            // project file resolved before the selection is read.
            if (!GetTextSelection(codeLanguage, out selection, out compilationUnit, ref file, false))
            {
                return false;
            }

            // GetProjectFile, reached through GetTextSelection, has just cleared this field, so
            // after a successful selection lookup this block runs.
            if (currentObjectUnderCursor == null)
            {
                // DisplayColumn is the visual column, so a tab counts as its displayed width
                // rather than as one character.
                VirtualPoint point = selection.ActivePoint;
                cursorLine = point.Line;
                cursorColumn = point.DisplayColumn;

                // documentEnd is used only as the lower bound for the blank-line search below.
                EditPoint documentEnd = selection.TopPoint.CreateEditPoint();
                documentEnd.EndOfDocument();
                // start is moved to the beginning of the selection's top line and end to the end
                // of its bottom line, so lineText holds whole lines.
                EditPoint start = selection.TopPoint.CreateEditPoint();
                start.StartOfLine();
                EditPoint end = selection.BottomPoint.CreateEditPoint();
                end.EndOfLine();

                string lineText = start.GetText(end);

                bool movedDown = false;
                while (String.IsNullOrEmpty(lineText.Trim()) && end.Line < documentEnd.Line)
                {
                    if (end.Line <= 3)
                    {
                        break;
                    }

                    // start and end step down together, so a multi-line selection moves as a block
                    // and keeps its height.
                    start.LineDown(1);
                    start.StartOfLine();
                    end.LineDown(1);
                    end.EndOfLine();
                    movedDown = true;
                    lineText = start.GetText(end);
                }

                // The line used for the lookup is the top line of the selection, replacing the
                // active point's line read above, so a selection made from bottom to top still
                // resolves at its top.
                cursorLine = start.Line;
                // After a move the column is put just past the indentation: a new line starting
                // with eight spaces gives column 9.
                string indentation = TrimAtBlankColumn(lineText);
                if (movedDown)
                {
                    cursorColumn = indentation.Length + 1;
                }

                // A cursor placed inside the leading whitespace is moved to the first
                // non-whitespace character. For "    int x;" with the cursor at column 2, index
                // becomes 4 and cursorColumn becomes 5; a column already past the indentation is
                // left alone.
                if (!String.IsNullOrEmpty(lineText))
                {
                    int index = 0;
                    while ((index < lineText.Length) && Char.IsWhiteSpace(lineText[index]))
                    {
                        index++;
                    }

                    if (cursorColumn - 1 < index)
                    {
                        cursorColumn = index + 1;
                    }
                }

                IParserService service = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                // The parser service maps the adjusted line and column of the resolved project
                // file to the object at that position.
                currentObjectUnderCursor = service.GetObjectFromCursorPosition(projectFile, cursorLine, cursorColumn, true);

                if (insertDocComment && currentObjectUnderCursor != null)
                {
                    // Ensure that the object found starts at the cursor line.
                    if (currentObjectUnderCursor is IScope)
                    {
                        if ((currentObjectUnderCursor as IScope).Region != null)
                        {
                            if (cursorLine > (currentObjectUnderCursor as IScope).Region.StartLine)
                            {
                                currentObjectUnderCursor = null;
                                return false;
                            }
                        }
                    }

                    // A type can be declared in several files, so only the declaration keyed by
                    // this file's full name is checked against the cursor line.
                    if (currentObjectUnderCursor is IType)
                    {
                        if ((currentObjectUnderCursor as IType).TypeDeclarations != null)
                        {
                            if ((currentObjectUnderCursor as IType).TypeDeclarations.Count > 0)
                            {
                                if ((currentObjectUnderCursor as IType).TypeDeclarations.Contains(projectFile.FullName))
                                {
                                    ITypeDeclaration tempTypeDeclaration = (currentObjectUnderCursor as IType).TypeDeclarations[projectFile.FullName];
                                    if (tempTypeDeclaration.Region != null)
                                    {
                                        if (cursorLine > tempTypeDeclaration.Region.StartLine)
                                        {
                                            currentObjectUnderCursor = null;
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (currentObjectUnderCursor == null)
                {
                    // The log records the position and the file that gave no element, and the
                    // caller receives the generic no-element message.
                    UnhandledExceptionManager.LogHandler(String.Format(CultureInfo.InvariantCulture,
                        "ExecuteWithoutCodeDOM->_currentObjectUnderCursor == null at ({0},{1}): \"{2}\" ", 
                        cursorLine, cursorColumn, projectFile == null ? String.Empty : projectFile.FullName));

                    SetDefaultMessage(ref file, NoCodeElementMessage);
                }
                else
                {
                    // An anonymous method is replaced by the member that contains it, so the
                    // caller gets a member rather than the anonymous body.
                    if (currentObjectUnderCursor is IAnonymousMethod)
                    {
                        currentObjectUnderCursor = ((IAnonymousMethod)currentObjectUnderCursor).ParentMember;
                    }
                }
            }

            return currentObjectUnderCursor != null;
        }

        /// <summary>
        /// Loads the solution references when new references were added.
        /// </summary>
        protected internal void LoadNewSolutionReferences()
        {
            // New references are loaded only when the service exists, reports added references, is
            // not already busy and a solution is open; otherwise nothing happens and nothing is
            // retried here.
            ReferenceService service = (ReferenceService)ServiceManager.Services.GetService(typeof(ReferenceService));
            if (service != null && service.NewReferencesWereAdded)
            {
                if (!service.IsBusy)
                {
                    IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                    if (projectService.CurrentOpenSolution != null)
                    {
                        // The load starts with a Ready status tick at zero progress and a null
                        // second argument.
                        service.LoadSolutionReferences(projectService.CurrentOpenSolution, null, 
                            new StatusTickEventArgs(StatusTickEventArgs.ThreadState.Ready, 0));
                    }
                }
            }
        }

        /// <summary>
        /// Loads the mscorlib references when new references were added.
        /// </summary>
        protected internal void LoadMscorlibReferencesIfNeeded()
        {
            // This uses the same gating as LoadNewSolutionReferences but loads only the mscorlib
            // references of the open solution.
            ReferenceService service = (ReferenceService)ServiceManager.Services.GetService(typeof(ReferenceService));
            if (service != null && service.NewReferencesWereAdded)
            {
                if (!service.IsBusy)
                {
                    IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                    if (projectService.CurrentOpenSolution != null)
                    {
                        service.LoadMscorlibReferences(projectService.CurrentOpenSolution);
                    }
                }
            }
        }

        /// <summary>
        /// Method that obtains the curently selected object from the code model.
        /// </summary>
        /// <returns>true if a valid object was found at the current cursor position.</returns>
        protected internal bool TryGetCodeModelObject(bool insertDocComment, CodeLanguage codeLanguage, 
            ref string file)
        {
            // For C++ any message already in file is discarded, so a message set later in this
            // call can take its place.
            if (codeLanguage == CodeLanguage.CPlusPlus)
            {
                file = String.Empty;
            }

            // The field is cleared first so a failed lookup leaves no object from an earlier call.
            currentObjectUnderCursor = null;
            TextSelection selection = null;
            ICompilationUnit compilationUnit = null;

            // useCodeModel is true here, so only the project file is resolved and the file is not
            // parsed.
            if (!GetTextSelection(codeLanguage, out selection, out compilationUnit, ref file, true))
            {
                return false;
            }

            try
            {
                // Unlike the parser path, the raw active point is used, with no skipping of blank
                // lines and no column adjustment.
                currentObjectUnderCursor = CodeModelHelper.GetPropertyOrMemberAtPosition(
                    projectFile, selection.ActivePoint.Line, selection.ActivePoint.DisplayColumn);
                // For doc comment insertion a property, function, event or variable is replaced by
                // its Parent from the code model; any other element kind is kept as found.
                if (insertDocComment)
                {
                    if (currentObjectUnderCursor is CodeProperty)
                    {
                        currentObjectUnderCursor = ((CodeProperty)currentObjectUnderCursor).Parent;
                    }
                    else if (currentObjectUnderCursor is CodeFunction2)
                    {
                        currentObjectUnderCursor = ((CodeFunction2)currentObjectUnderCursor).Parent;
                    }
                    else if (currentObjectUnderCursor is CodeEvent)
                    {
                        currentObjectUnderCursor = ((CodeEvent)currentObjectUnderCursor).Parent;
                    }
                    else if (currentObjectUnderCursor is CodeVariable2)
                    {
                        currentObjectUnderCursor = ((CodeVariable2)currentObjectUnderCursor).Parent;
                    }
                }

                // A null result returns false here without a message; only an exception thrown by
                // the lookup falls through to the default message below.
                return currentObjectUnderCursor != null;
            }
            catch (Exception)
            {
            }

            SetDefaultMessage(ref file, NoCodeElementMessage);
            return false;
        }

        /// <summary>
        /// Method that facilitates the member objects documentation.
        /// </summary>
        /// <returns>true if the selection contained any object and all selections were valid.</returns>
        protected internal bool TryGetSelectedObjects(TextSelection selection, out object[] eNewObjects)
        {
            // The out array stays null on every early return, so callers can test it as well as
            // the return value.
            eNewObjects = null;

            if (selection == null)
            {
                UnhandledExceptionManager.LogHandler("GetSelectedObjects->selection == null: " + 
                    projectFile.FullName);
                return false;
            }

            // Necessary for parsing selected objects.
            ICompilationUnit unit;
            TextDocument activeTextDocument;
            string file = String.Empty;
            // The file is resolved and parsed, but the message is written into a local string, so
            // a failure here only surfaces as false.
            if (!GetTextAndCompilationUnit(out activeTextDocument, out unit, ref file)) {
                return false;
            }

            // Top and bottom points are used instead of anchor and active, so the region does not
            // depend on the direction the selection was made.
            VirtualPoint t1 = selection.TopPoint;
            VirtualPoint t2 = selection.BottomPoint;

            if (t1 != null && t2 != null)
            {
                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                // The region carries line, display column and absolute character offset for both
                // ends.
                IRegion selectedRegion = parserService.CreateRegion(
                    t1.Line, t1.DisplayColumn, t1.AbsoluteCharOffset, 
                    t2.Line, t2.DisplayColumn, t2.AbsoluteCharOffset);

                // The result is cast with as, so anything that is not an object array counts as no
                // result.
                eNewObjects = parserService.GetObjectFromSelection(projectFile, selectedRegion) as object[];
            }

            // An empty array is treated the same as no result.
            return eNewObjects != null && eNewObjects.Length > 0;
        }

        /// <summary>
        /// Method that facilitates the member objects documentation using the code model.
        /// </summary>
        /// <returns>true if the selection contained any object and all selections were valid.</returns>
        protected internal bool TryGetSelectedObjectsFromCodeModel(TextSelection selection, out object[] eNewObjects)
        {
            eNewObjects = null;

            if (selection == null)
            {
                UnhandledExceptionManager.LogHandler("GetSelectedObjectsUsingCodeDom->selection == null");
                return false;
            }

            // Without a file code model there are no code elements to walk, so the call fails
            // after logging.
            if (GetDte().ActiveDocument.ProjectItem.FileCodeModel == null)
            {
                UnhandledExceptionManager.LogHandler("GetSelectedObjectsUsingCodeDom->FileCodeModel == null");
                return false;
            }

            List<object> designatedList = new List<object>();
            // projectFile is not refreshed here; it holds whatever the last GetProjectFile call
            // stored, so a resolution must have run first. Matching elements found among the
            // file's code elements between the top and bottom points are added to designatedList.
            CodeModelHelper.CollectElementsInRange(
                projectFile, selection, 
                GetDte().ActiveDocument.ProjectItem.FileCodeModel.CodeElements, 
                selection.TopPoint, selection.BottomPoint, 
                designatedList);
            eNewObjects = designatedList.ToArray();

            // The list is never null, so success depends only on at least one element being
            // collected.
            return eNewObjects != null && eNewObjects.Length > 0;
        }

        /// <summary>
        /// Parses the specified project file.
        /// </summary>
        protected internal void ParseProjectFile(TextSelection selection, IProjectFile projectFile)
        {
            // The projectFile parameter hides the static field, so the field is neither read nor
            // changed here; the given file is parsed for all languages when the parser service and
            // the file are present.
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            if (parserService != null)
            {
                if (projectFile != null)
                {
                    IParseInformation parseInformation = parserService.ParseFile(projectFile, TalreLio.CodeObjectModel.Reflection.Languages.All);
                }
            }
        }

        /// <summary>
        /// Validates if the document is written in a script language.
        /// </summary>
        /// <param name="ad">The document to check.</param>
        /// <param name="language">The language of the document <paramref name="ad"/>.</param>
        /// <returns>true if the document language is a script language.</returns>
        protected internal bool IsScriptLanguage(Document ad, string language)
        {
            // check in known supported languages
            bool ret = Array.IndexOf(ScriptLanguageNames, language) != -1;

            // The name list check is exact and case-sensitive, so only the four listed names match
            // directly.
            if (!ret)
            {
                // check for a js file
                if (TalreLio.Core.Constants.Version == "15.0")
                {
                    try
                    {
                        string UrlLocation = ad.FullName;
                        // The extension is compared in lower case, so ".JS" also matches. The
                        // document then counts as script only when the IDE reports the language
                        // TypeScript for it.
                        if (Path.GetExtension(UrlLocation).ToLowerInvariant() == ".js")
                        {
                            if (language == "TypeScript")
                            {
                                return true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Any exception while reading the path or extension is swallowed and the result stays
            // false.
            return ret;
        }

        /// <summary>
        /// Validates if the active document is a minified file.
        /// </summary>
        /// <returns>true if the active document is a minified js file.</returns>
        protected internal bool IsMinifiedScript()
        {
            // Resolving the project file also clears the static cursor position and found object,
            // so calling this between a lookup and its use drops the found element; the message it
            // might set is local and discarded.
            TextDocument txtDoc;
            string file = null;
            if (GetProjectFile(out txtDoc, ref file)) {
                if (projectFile != null)
                {
                    if (FileUtilityService.IsJSMinified(projectFile.FullName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Obtains a vsProjectFile from the active document.
        /// </summary>
        /// <returns>true if successful.</returns>
        bool GetProjectFile(out TextDocument currentTextDocument, ref string file)
        {
            // Every resolution starts from a clean state: no object, no project file, and -1 for
            // line and column until a lookup sets them.
            currentTextDocument = null;
            ProjectItem projectItem = null;
            Project currentProject = null;
            Document activeDocument = null;
            currentObjectUnderCursor = null;
            projectFile = null;
            cursorLine = -1;
            cursorColumn = -1;

            AmbienceAddInService eProjectManager = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));
            DTE2 d = eProjectManager.ApplicationObject;
            Window activeWindow = d.ActiveWindow;
            try
            {
                // Reading ActiveDocument can throw; any failure is treated as having no active
                // document.
                activeDocument = d.ActiveDocument;
            }
            catch { }
            // With no active document the stored openedDocument is used instead; only when both
            // are missing does the method fail.
            if (activeDocument == null)
            {
                if (openedDocument == null)
                {
                    UnhandledExceptionManager.LogHandler("GetProjectFile->activeDocument == null && _openedDocument == null");
                    SetDefaultMessage(ref file, "Environment Integration error - Active document is empty.");
                    return false;
                }
            }

            if (activeDocument == null)
            {
                activeDocument = openedDocument;
            }

            // The "TextDocument" automation object gives the editor text and selection; a document
            // without one is rejected.
            currentTextDocument = activeDocument.Object("TextDocument") as TextDocument;
            if (currentTextDocument == null)
            {
                UnhandledExceptionManager.LogHandler("GetProjectFile->currentTextDocument == null");
                SetDefaultMessage(ref file, "Environment Integration error - Text document is empty.");
                return false;
            }

            // An ArgumentException from ProjectItem is treated as the document having no project
            // item.
            try
            {
                projectItem = activeDocument.ProjectItem;
            }
            catch (ArgumentException)
            {
            }

            if (projectItem == null)
            {
                UnhandledExceptionManager.LogHandler("GetTextSelection->projectItem == null");
                SetDefaultMessage(ref file, "Environment Integration error - Project Item is empty.");
                return false;
            }

            // A COMException from ContainingProject is treated as having no containing project.
            try
            {
                currentProject = projectItem.ContainingProject;
            }
            catch (COMException)
            {
            }

            if (currentProject == null)
            {
                UnhandledExceptionManager.LogHandler("GetTextSelection->containingProject == null");
                SetDefaultMessage(ref file, "Environment Integration error - Containing project is empty.");
                return false;
            }

            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

            IProject currentCodeProject = null;
            if (projectService.CurrentOpenSolution != null)
            {
                // The parsed solution is looked up by the Visual Studio project's file (it keys its projects by file name).
                currentCodeProject = projectService.CurrentOpenSolution.Projects[currentProject.FullName];
            }

            // This fallback runs only when both the project kind and the item kind equal the two
            // fixed GUIDs, compared case-insensitively. It then looks project files up by the
            // item's file path.
            if (currentCodeProject == null)
            {
                if (String.Compare(currentProject.Kind, "{d954291e-2a0b-460d-934e-dc6b0785db48}",
                    StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    if (String.Compare(projectItem.Kind, "{6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c}",
                        StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        string path = FileUtilityService.GetProjectItemFilePath(projectItem);
                        if (path != null)
                        {
                            if (Path.HasExtension(path))
                            {
                                ProjectFileCollection projectFiles = projectService.GetProjectFilesByFileName(path);
                                if (projectFiles != null)
                                {
                                    // i holds the count and j walks the list; the first non-null
                                    // project file is taken and also fills projectFile, so the
                                    // later lookup by document path is skipped.
                                    for (int i = projectFiles.Count, j = 0; j < i; j++)
                                    {
                                        if (projectFiles[j] != null)
                                        {
                                            projectFile = projectFiles[j];
                                            currentCodeProject = projectFile.Project;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (currentCodeProject == null)
            {
                // If still no project matched, a project file with an empty project is created for
                // the document's path, and its project is used.
                projectFile = projectService.CreateProjectFileWithEmptyProject(activeDocument.FullName);
                currentCodeProject = projectFile.Project;
            }

            if (currentCodeProject == null)
            {
                // Each property is read in its own try block so one failing COM property still
                // lets the others be logged, with "<error>" in its place.
                string projName = "<error>";
                try
                {
                    projName = currentProject.Name;
                }
                catch (Exception) { }

                string projUniqueName = "<error>";
                try
                {
                    projUniqueName = currentProject.UniqueName;
                }
                catch (Exception) { }

                string projFileLocation = "<error>";
                try
                {
                    projFileLocation = currentProject.FullName;
                }
                catch (Exception) { }

                string projKind = "<error>";
                try
                {
                    projKind = currentProject.Kind;
                }
                catch (Exception) { }

                string fileName = "<error>";
                try
                {
                    fileName = activeDocument.Name;
                }
                catch (Exception) { }

                string tempFile = "<error>";
                try
                {
                    tempFile = activeDocument.FullName;
                }
                catch (Exception) { }

                UnhandledExceptionManager.LogHandler(String.Format(CultureInfo.InvariantCulture,
                    "GetTextSelection->currentProject == null:{0};{1};{2};{3};{4};{5}",
                    projName, projUniqueName, projFileLocation, projKind, fileName, tempFile));

                SetDefaultMessage(ref file, "Environment Integration error - current project is empty.");
                return false;
            }

            if (projectFile == null)
            {
                // The project file is looked up among the project's files by the document's full
                // path.
                projectFile = currentCodeProject.ProjectFiles[activeDocument.FullName];
            }

            if (projectFile == null)
            {
                // A document that the project does not list gets a project file with an empty
                // project instead.
                projectFile = projectService.CreateProjectFileWithEmptyProject(activeDocument.FullName);
            }

            if (projectFile == null)
            {
                UnhandledExceptionManager.LogHandler("GetTextSelection->_projectFile == null: " + activeDocument.FullName);
                SetDefaultMessage(ref file, "Environment Integration error - Current file is not part of the project.");
                return false;
            }

            // Case sensitivity is copied from the resolved file's project into the shared static
            // field.
            CaseSensitive = projectFile.Project.CaseSensitive;
            return projectFile != null;
        }

        /// <summary>
        /// The selection of the active document; its file is parsed too unless the IDE's code
        /// model is asked instead (C++ always goes to the code model).
        /// </summary>
        /// <returns>true if the selection was found.</returns>
        bool GetTextSelection(CodeLanguage codeLanguage, out TextSelection selection, out ICompilationUnit compilationUnit, ref string file, bool useCodeModel)
        {
            selection = null;
            compilationUnit = null;
            TextDocument textDocument;
            // The code model path and C++ only resolve the project file; every other case also
            // parses the file and returns its compilation unit.
            bool found = useCodeModel || codeLanguage == CodeLanguage.CPlusPlus
                ? GetProjectFile(out textDocument, ref file)
                : GetTextAndCompilationUnit(out textDocument, out compilationUnit, ref file);
            if (found)
            {
                selection = textDocument.Selection;
            }
            // Success is decided by whether a selection was obtained, not by the resolving call
            // alone.
            return selection != null;
        }

        /// <summary>
        /// Validates the file to document using parserService.
        /// </summary>
        /// <returns>true if the file was successfully parsed.</returns>
        bool GetTextAndCompilationUnit(out TextDocument currentTextDocument, out ICompilationUnit compilationUnit, ref string file)
        {
            compilationUnit = null;

            // GetProjectFile supplies projectFile, which the parse below reads from the static
            // field.
            if (!GetProjectFile(out currentTextDocument, ref file))
            {
                return false;
            }

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            IParseInformation parseInformation = null;
            try
            {
                // Gets a new IParseInformation or updates current one
                parseInformation = parserService.ParseFile(projectFile, TalreLio.CodeObjectModel.Reflection.Languages.All);
            }
            catch (Exception exc)
            {
                IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                service.LogExceptionHandler(exc);
            }

            if (parseInformation == null || parseInformation.CompilationUnit == null)
            {
                // A script file without parse information still returns true, with compilationUnit
                // left null, so callers on this path must allow a null unit.
                if (projectFile.Script != null)
                {
                    // can't parse this document, skip it
                    return true;
                }

                UnhandledExceptionManager.LogHandler("GetTextSelection->parseInformation == null || parseInformation.CompilationUnit == null: " +
                    projectFile.FullName);
                SetDefaultMessage(ref file, "Environment Integration error - There is no parse information available for current file.");
                return false;
            }

            compilationUnit = parseInformation.CompilationUnit;
            // The static LineChanged flag on the add-in service is cleared once a compilation unit
            // is available.
            AmbienceAddInService.LineChanged = false;

            return compilationUnit != null;
        }

        /// <summary>
        /// Determines if the solution is open.
        /// </summary>
        /// <returns>true if the solution is open.</returns>
        static bool IsSolutionOpen(IVsSolution solution)
        {
            object value;
            // A failing HRESULT is turned into an exception only so it can be logged; the method
            // then still returns the property value as bool.
            int returnCode = solution.GetProperty((int)__VSPROPID.VSPROPID_IsSolutionOpen, out value);

            try
            {
                ErrorHandler.ThrowOnFailure(returnCode);
            }
            catch (Exception ex)
            {
                IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                service.LogExceptionHandler(ex);
            }

            return (bool)value;
        }

        /// <summary>
        /// Gets the number of documents in the solution.
        /// </summary>
        /// <returns>The number of documents.</returns>
        static int GetDocumentCount(IVsSolution solution)
        {
            object value;
            // This follows the same pattern as IsSolutionOpen, using a numeric property id and
            // returning the value as int.
            int returnCode = solution.GetProperty(-8006, out value);

            try
            {
                ErrorHandler.ThrowOnFailure(returnCode);
            }
            catch (Exception ex)
            {
                IHandledExceptionService service =
                    (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                service.LogExceptionHandler(ex);
            }
            return (int)value;
        }

        /// <summary>
        /// Sets the message <paramref name="c"/> to <paramref name="d"/> when it is still empty.
        /// </summary>
        protected internal void SetDefaultMessage(ref string c, string d)
        {
            // The first message wins: an empty or null c becomes d, while a c that already holds
            // "X" stays "X".
            if (c == null || c.Length == 0)
            {
                c = d;
            }
        }

        /// <summary>
        /// Releases the opened document.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first; the opened document's COM object is released only
            // on an explicit dispose, not from a finalizer.
            base.Dispose(disposing);
            if (disposing)
            {
                MemoryUtil.ReleaseComObject<Document>(ref openedDocument);
            }
        }

        /// <summary>
        /// Gets the leading whitespace of a line of text.
        /// </summary>
        private string TrimAtBlankColumn(string line)
        {
            // Only spaces, tabs, CR and LF count as blanks: "\t  int x" gives "\t  " of length 3,
            // and an empty or all-blank line is returned whole.
            int index = 0;
            while (index < line.Length && IsTrimChar(line[index]))
            {
                index++;
            }

            return line.Substring(0, index);
        }

        /// <summary>
        /// Checks if the current char is a trim line char.
        /// </summary>
        /// <returns>true if the char is a trim char.</returns>
        static bool IsTrimChar(char ch)
        {
            // These four characters are a narrower set than Char.IsWhiteSpace, which the cursor
            // adjustment in TryGetObjectUnderCursor uses.
            return (ch == ' ' || ch == '\t' || ch == '\r' || ch == '\n');
        }
    }
}
