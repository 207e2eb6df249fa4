/*
 * Finds the code element the documentation commands work on: it resolves the active editor
 * document to a project file in the add-in's project model, then looks up the element under the
 * cursor or the elements inside the selection. GetDocument is the resolver that most paths build
 * on. It clears the shared static state (ObjectUnderCursor, CurrentProjectFile, cursor fields) and
 * fills CurrentProjectFile again. TryGetCompilationUnit adds a parse of that file, and
 * GetTextSelection chooses between the two and hands back the editor selection. The lookups then
 * query the parser service, the IDE code model or ApiTopicWriter and write to the static
 * ObjectUnderCursor and LastSelectionResult, which every instance shares. Failure reasons collect
 * through SetMessageIfEmpty, so the first reason recorded is the one the caller gets.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;

    using EnvDTE;
    using EnvDTE80;

    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.Shell.Interop;

    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Core.Win32;
    using TalreLio.Core.Wrappers;
    using TalreLio.GhostDoc;
    using Languages = TalreLio.CodeObjectModel.Reflection.Languages;

    using GhostDocPlatform = TalreLio.GhostDoc.Platform.GhostDoc;

    internal partial class ActiveCodeDocument : AddinAbstractCommand
    {
        /// <summary>
        /// Recorded through SetMessageIfEmpty when a lookup ends with nothing found, so it only
        /// reaches the caller if no more specific reason was stored first.
        /// </summary>
        protected internal const string NoElementFoundMessage = "No code element found at the current cursor position.";
        protected internal const string CSharpLanguageName = "CSharp";
        protected internal const string BasicLanguageName = "Basic";
        protected internal const string CppLanguageName = "C/C++";
        protected internal const string TypeScriptLanguageName = "TypeScript";
        /// <summary>
        /// Command status flags: enabled plus supported, against supported alone, which leaves the
        /// command present but disabled.
        /// </summary>
        protected internal const OLECMDF EnabledSupportedFlags = OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
        protected internal const OLECMDF SupportedFlag = OLECMDF.OLECMDF_SUPPORTED;
        /// <summary>
        /// Copied from the resolved project at the end of a successful GetDocument call.
        /// </summary>
        protected internal static bool IsProjectCaseSensitive;
        /// <summary>
        /// The cursor fields are reset to -1 by GetDocument and filled by GetObjectUnderCursor;
        /// line and column are 1-based like the editor's text points and are what the parser
        /// service is queried with.
        /// </summary>
        protected internal static int CursorLine;
        protected internal static int CursorColumn;
        protected internal static int CursorCharOffset;
        /// <summary>
        /// Result of the latest lookup; being static it is shared by every command instance, and it
        /// is cleared by GetDocument and at the start of the code-model and Roslyn lookups.
        /// </summary>
        protected internal static object ObjectUnderCursor;
        /// <summary>
        /// Set by GetDocument; it is null after a resolution that failed before a project file was
        /// found.
        /// </summary>
        protected internal static IProjectFile CurrentProjectFile;
        /// <summary>
        /// Filled as an out argument by the ApiTopicWriter calls, alongside ObjectUnderCursor or
        /// the selected objects.
        /// </summary>
        protected internal static object LastSelectionResult;
        /// <summary>
        /// Fallback used by GetDocument when no active document can be located; released as a COM
        /// object in ReleaseResources.
        /// </summary>
        protected Document OpenedDocument;

        /// <summary>
        /// IndexOf uses default string equality, so IsScriptLanguage matches these names exactly
        /// and case-sensitively.
        /// </summary>
        protected internal static readonly string[] ScriptLanguageNames = { "HTML", "HTMLX", "JavaScript", "JScript" };

        /// <summary>
        /// Accepts C#, Basic, C/C++, TypeScript and the script names, and returns false after a
        /// warning for a missing document or any other language; all comparisons are ordinal and
        /// case-sensitive.
        /// </summary>
        protected internal bool ValidateActiveDocument(DTE2 applicationObject)
        {
            var activeDocument = DocumentLocator.FindPeekDocument(applicationObject);

            if (activeDocument == null)
            {
                // Only a debug trace; the user-facing warning comes from the next check.
                Debug.WriteLine("ERR: active document is Null");
            }

            if (activeDocument == null || activeDocument.Language == null)
            {
                var messageService = (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
                messageService.ShowWarningMessage("This feature only works with source code files that are open in a VS Editor window.");
                return false;
            }

            // The three empty branches accept those languages as they are; only names outside all
            // four reach the script check.
            if (!string.Equals(activeDocument.Language, CSharpLanguageName))
            {
                if (string.Equals(activeDocument.Language, BasicLanguageName))
                {
                }
                else if (string.Equals(activeDocument.Language, CppLanguageName))
                {
                }
                else if (string.Equals(activeDocument.Language, TypeScriptLanguageName))
                {
                }
                else
                {
                    if (!this.IsScriptLanguage(activeDocument, activeDocument.Language))
                    {
                        // The unrecognised language name is logged before the warning, so the
                        // actual value can be found in the log.
                        UnhandledExceptionManager.LogHandler("ActiveDocument.Language: " + activeDocument.Language);
                        var messageService = (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
                        messageService.ShowWarningMessage(GhostDocPlatform.VersionIndependentName + " currently supports the following languages: C#, C++, VB.NET, Javascript, TypeScript");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Maps the document language to a CodeLanguage, parses the file through GetTextSelection,
        /// then asks the parser service for the object at an adjusted cursor position. Returns
        /// false for an unknown language, a failed selection or no element, with
        /// invalidDocumentationMessage holding the first recorded reason where one was set.
        /// </summary>
        protected internal virtual bool GetObjectUnderCursor(bool ignoreMemberType, out string invalidDocumentationMessage)
        {
            invalidDocumentationMessage = string.Empty;
            var activeDocument = DocumentLocator.FindPeekDocument(this.ApplicationObject);
            // Only a starting value; each branch below either sets the language or returns.
            var language = CodeLanguage.CSharp;

            string languageStr = activeDocument.Language;
            if (string.Equals(languageStr, CSharpLanguageName))
            {
                language = CodeLanguage.CSharp;
            }
            else if (string.Equals(languageStr, CppLanguageName))
            {
                language = CodeLanguage.CPlusPlus;
            }
            else if (string.Equals(languageStr, BasicLanguageName))
            {
                language = CodeLanguage.Basic;
            }
            else if (string.Equals(languageStr, TypeScriptLanguageName))
            {
                language = CodeLanguage.TypeScript;
            }
            else
            {
                if (this.IsScriptLanguage(activeDocument, activeDocument.Language))
                {
                    language = CodeLanguage.Javascript;
                }
                else
                {
                    return false;
                }
            }

            TextSelection selection;
            ICompilationUnit compilationUnit;
            // useCodeModel false makes GetTextSelection parse the file, which yields the
            // compilationUnit used by the top-of-file fallback below; for C++ it stays null.
            if (!this.GetTextSelection(language, out selection, out compilationUnit, ref invalidDocumentationMessage, false))
            {
                return false;
            }

            // GetDocument, reached through GetTextSelection, has just cleared ObjectUnderCursor,
            // so this block runs after each successful selection.
            if (ObjectUnderCursor == null)
            {
                // The position comes from the active end of the selection; DisplayColumn and
                // LineCharOffset differ when tabs precede the cursor.
                var activePoint = selection.ActivePoint;
                CursorLine = activePoint.Line;
                CursorColumn = activePoint.DisplayColumn;
                CursorCharOffset = activePoint.LineCharOffset;
                // documentEnd marks the last line of the document and bounds the search for a
                // non-blank line.
                var documentEnd = selection.TopPoint.CreateEditPoint();
                documentEnd.EndOfDocument();
                // The search works on whole lines, from the start of the selection's top line to
                // the end of its bottom line.
                var selectionStart = selection.TopPoint.CreateEditPoint();
                selectionStart.StartOfLine();
                var selectionEnd = selection.BottomPoint.CreateEditPoint();
                selectionEnd.EndOfLine();
                string text = selectionStart.GetText(selectionEnd);
                var emptyLineFound = false;

                while (string.IsNullOrEmpty(text.Trim()) && (selectionEnd.Line < documentEnd.Line))
                {
                    // No scan happens while the bottom line is within the first three lines,
                    // leaving such positions to the compilation-unit fallback further down.
                    if (selectionEnd.Line <= 3)
                    {
                        break;
                    }

                    selectionStart.LineDown(1);
                    selectionStart.StartOfLine();

                    selectionEnd.LineDown(1);
                    selectionEnd.EndOfLine();
                    emptyLineFound = true;
                    text = selectionStart.GetText(selectionEnd);
                }

                // After the scan CursorLine is the first non-blank line found, or the line the
                // scan stopped on.
                CursorLine = selectionStart.Line;
                string indent = this.GetLeadingWhitespace(text);
                // When lines were skipped, the column is placed just past the indentation of the
                // line found; a line indented by eight spaces gives CursorColumn 9.
                if (emptyLineFound)
                {
                    CursorColumn = indent.Length + 1;
                }

                // Even without a scan, a cursor inside the leading whitespace is moved to the
                // first non-white character: with four leading spaces and the cursor at column 2,
                // 2 - 1 < 4, so CursorColumn becomes 5.
                if (!string.IsNullOrEmpty(text))
                {
                    int textlength = 0;

                    while (textlength < text.Length && char.IsWhiteSpace(text[textlength]))
                    {
                        textlength++;
                    }

                    if (CursorColumn - 1 < textlength)
                    {
                        CursorColumn = textlength + 1;
                    }
                }

                // The parser service is queried with the adjusted line and column, not the raw
                // cursor position.
                ObjectUnderCursor = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).GetObjectFromCursorPosition(CurrentProjectFile, CursorLine, CursorColumn, true);
                if (ignoreMemberType && ObjectUnderCursor != null)
                {
                    var regionOwner = ObjectUnderCursor as IScope;
                    if (regionOwner != null)
                    {
                        if (regionOwner.Region != null)
                        {
                            if (CursorLine > regionOwner.Region.StartLine)
                            {
                                ObjectUnderCursor = null;
                                UnhandledExceptionManager.LogHandler(string.Format("GetObjectUnderCursor->_currentObjectUnderCursor == null; Region: {0}{1}{2}{3}", regionOwner.Region.StartLine, regionOwner.Region.StartColumn, regionOwner.Region.EndLine, regionOwner.Region.EndColumn));
                                return false;
                            }
                        }
                    }

                    // Types get the same test against their declaration in this file, looked up by
                    // the file's full path because a type can have declarations in several files.
                    var type = ObjectUnderCursor as IType;
                    if (type != null)
                    {
                        if (type.TypeDeclarations != null)
                        {
                            if (type.TypeDeclarations.Count > 0)
                            {
                                if (type.TypeDeclarations.Contains(CurrentProjectFile.FullName))
                                {
                                    var td = type.TypeDeclarations[CurrentProjectFile.FullName];
                                    if (td.Region != null)
                                    {
                                        if (CursorLine > td.Region.StartLine)
                                        {
                                            ObjectUnderCursor = null;
                                            UnhandledExceptionManager.LogHandler(string.Format("GetObjectUnderCursor->_currentObjectUnderCursor == null; TypeDeclaraion Region: {0}{1}{2}{3}", td.Region.StartLine, td.Region.StartColumn, td.Region.EndLine, td.Region.EndColumn));
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (ObjectUnderCursor == null)
                {
                    if (activePoint.Line >= 1)
                    {
                        if (activePoint.Line <= 3)
                        {
                            ObjectUnderCursor = compilationUnit;
                        }
                    }
                }

                if (ObjectUnderCursor == null)
                {
                    // The position and file are logged before the generic message is recorded for
                    // the caller.
                    var errMessage = string.Format(CultureInfo.InvariantCulture, "ExecuteWithoutCodeDOM->_currentObjectUnderCursor == null at ({0},{1}): \"{2}\" ", CursorLine, CursorColumn, CurrentProjectFile == null ? string.Empty : CurrentProjectFile.FullName);
                    UnhandledExceptionManager.LogHandler(errMessage);
                    this.SetMessageIfEmpty(ref invalidDocumentationMessage, NoElementFoundMessage);
                }
                else
                {
                    // An anonymous method is replaced by the member that contains it, so the
                    // result is always a named member.
                    var anonymousMethod = ObjectUnderCursor as IAnonymousMethod;
                    if (anonymousMethod != null)
                    {
                        ObjectUnderCursor = anonymousMethod.ParentMember;
                    }
                }
            }

            return ObjectUnderCursor != null;
        }

        /// <summary>
        /// Reloads the solution's references only when new references were added, the reference
        /// service is idle and a solution is open; in every other case it does nothing.
        /// </summary>
        protected internal void LoadNewSolutionReferences()
        {
            var referenceService = (ReferenceService)ServiceManager.Services.GetService(typeof(ReferenceService));
            if (referenceService != null)
            {
                if (referenceService.NewReferencesWereAdded)
                {
                    if (!referenceService.IsBusy)
                    {
                        var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                        if (projectService.CurrentOpenSolution != null)
                        {
                            // Progress starts in the executing state at zero.
                            referenceService.LoadSolutionReferences(projectService.CurrentOpenSolution, null, new StatusTickEventArgs(StatusTickEventArgs.ThreadState.Executing, 0));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same guards as LoadNewSolutionReferences, but only the mscorlib references are reloaded.
        /// </summary>
        protected internal void LoadMscorlibReferences()
        {
            var referenceService = (ReferenceService)ServiceManager.Services.GetService(typeof(ReferenceService));
            if (referenceService != null)
            {
                if (referenceService.NewReferencesWereAdded)
                {
                    if (!referenceService.IsBusy)
                    {
                        var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                        if (projectService.CurrentOpenSolution != null)
                        {
                            referenceService.LoadMscorlibReferences(projectService.CurrentOpenSolution);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the IDE code model instead of the parser: GetTextSelection with useCodeModel true
        /// only resolves the document, then CodeDomHelper returns the element at the active point.
        /// </summary>
        protected internal bool GetCodeElementUnderCursor(bool ignoreMemberType, CodeLanguage language, ref string invalidDocumentationMessage)
        {
            // For C++ any earlier message is cleared, so only reasons recorded from here on reach
            // the caller.
            if (language == CodeLanguage.CPlusPlus)
            {
                invalidDocumentationMessage = string.Empty;
            }

            ObjectUnderCursor = null;
            TextSelection selection = null;
            ICompilationUnit compilationUnit = null;
            if (!this.GetTextSelection(language, out selection, out compilationUnit, ref invalidDocumentationMessage, true))
            {
                return false;
            }

            try
            {
                ObjectUnderCursor = CodeDomHelper.GetCodeElementAtSelection(CurrentProjectFile, selection.ActivePoint.Line, selection.ActivePoint.DisplayColumn);

                // With ignoreMemberType, a property, function, event or variable is replaced by
                // its Parent element; other element kinds stay as returned.
                if (ignoreMemberType)
                {
                    if (ObjectUnderCursor is CodeProperty)
                    {
                        ObjectUnderCursor = ((CodeProperty)ObjectUnderCursor).Parent;
                    }
                    else if (ObjectUnderCursor is CodeFunction2)
                    {
                        ObjectUnderCursor = ((CodeFunction2)ObjectUnderCursor).Parent;
                    }
                    else if (ObjectUnderCursor is CodeEvent)
                    {
                        ObjectUnderCursor = ((CodeEvent)ObjectUnderCursor).Parent;
                    }
                    else if (ObjectUnderCursor is CodeVariable2)
                    {
                        ObjectUnderCursor = ((CodeVariable2)ObjectUnderCursor).Parent;
                    }
                }

                return ObjectUnderCursor != null;
            }
            catch (Exception ex)
            {
                // Exceptions from the code model are traced and then end in the generic not-found
                // message below.
                Trace.TraceError("Error documenting {0}:\n{1}\n\nStack trace:{2}", string.Empty, ex.Message, ex.StackTrace);
            }

            // Reached only after an exception; a plain null result has already returned false
            // without a message.
            this.SetMessageIfEmpty(ref invalidDocumentationMessage, NoElementFoundMessage);

            return false;
        }

        /// <summary>
        /// Resolves the document, then passes the active point to ApiTopicWriter, which also fills
        /// LastSelectionResult. No message leaves this method; failures go only to the log or the
        /// trace.
        /// </summary>
        protected internal virtual bool GetObjectUnderCursorUsingRoslyn(bool ignoreMemberType, CodeLanguage language)
        {
            ObjectUnderCursor = null;
            TextSelection selection = null;
            ICompilationUnit compilationUnit = null;
            string invalidDocumentationMessage = string.Empty;

            if (!this.GetTextSelection(language, out selection, out compilationUnit, ref invalidDocumentationMessage, true))
            {
                UnhandledExceptionManager.LogHandler("GetObjectUnderCursorUsingRoslyn: !GetTextSelection");
                return false;
            }

            try
            {
                TextDocument textDoc;
                // GetDocument runs a second time after GetTextSelection, clearing the cursor
                // fields and resolving CurrentProjectFile again just before the lookup reads it.
                if (this.GetDocument(out textDoc, ref invalidDocumentationMessage))
                {
                    var projectLookupService = (ProjectLookupService)ServiceManager.Services.GetService(typeof(ProjectLookupService));
                    if (projectLookupService != null)
                    {
                        // The lookup still runs when the project lookup service is not registered;
                        // only this notification is skipped.
                        projectLookupService.ReportSolutionLoad();
                    }

                    ObjectUnderCursor = ((ApiTopicWriter)ServiceManager.Services.GetService(typeof(ApiTopicWriter))).GetObjectUnderCursor(CurrentProjectFile, selection.ActivePoint.Line, selection.ActivePoint.DisplayColumn, ignoreMemberType, out LastSelectionResult);

                    return ObjectUnderCursor != null;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error documenting {0}:\n{1}\n\nStack trace:{2}", string.Empty, ex.Message, ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Collects every element that intersects the span from the selection's top point to its
        /// bottom point through ApiTopicWriter. Once the document resolves, it returns true
        /// whenever an array comes back, even an empty one, whereas GetSelectedObjects needs at
        /// least one element.
        /// </summary>
        protected internal bool GetSelectedObjectsUsingRoslyn(TextSelection selection, out object[] selectedObjects, CodeLanguage language)
        {
            selectedObjects = null;

            if (selection == null)
            {
                UnhandledExceptionManager.LogHandler("GetSelectedObjectsUsingRoslyn->selection == null: " + CurrentProjectFile.FullName);
                return false;
            }

            TextDocument textDoc;
            string invalidDocumentationMessage = string.Empty;
            // GetDocument clears and resolves CurrentProjectFile before FindIntersectingElements
            // receives it.
            if (this.GetDocument(out textDoc, ref invalidDocumentationMessage))
            {
                var selectionTop = selection.TopPoint;
                var selectionBottom = selection.BottomPoint;
                if (selectionTop != null && selectionBottom != null)
                {
                    var projectLookupService = (ProjectLookupService)ServiceManager.Services.GetService(typeof(ProjectLookupService));
                    var apiTopicWriter = (ApiTopicWriter)ServiceManager.Services.GetService(typeof(ApiTopicWriter));
                    if (projectLookupService != null)
                    {
                        projectLookupService.ReportSolutionLoad();
                    }

                    selectedObjects = apiTopicWriter.FindIntersectingElements(CurrentProjectFile, selectionTop.Line, selectionTop.DisplayColumn, selectionBottom.Line, selectionBottom.DisplayColumn, out LastSelectionResult);
                }

                return selectedObjects != null;
            }
            else
            {
                if (selectedObjects != null)
                {
                    return selectedObjects.Length > 0;
                }
            }

            return false;
        }

        /// <summary>
        /// Parser-based variant: parses the file, builds a region from both selection ends with
        /// line, display column and character offset, and asks the parser service for the objects
        /// inside it. A result that is not an object array counts as nothing found through the as
        /// cast, and only a non-empty array gives true.
        /// </summary>
        protected internal bool GetSelectedObjects(TextSelection selection, out object[] selectedObjects)
        {
            selectedObjects = null;
            if (selection == null)
            {
                UnhandledExceptionManager.LogHandler("GetSelectedObjects->selection == null: " + CurrentProjectFile.FullName);
                return false;
            }

            ICompilationUnit compilationUnit;
            TextDocument textDoc;
            string invalidDocumentationMessage = string.Empty;

            if (!this.TryGetCompilationUnit(out textDoc, out compilationUnit, ref invalidDocumentationMessage))
            {
                return false;
            }

            var selectionTop = selection.TopPoint;
            var selectionBottom = selection.BottomPoint;
            if (selectionTop != null && selectionBottom != null)
            {
                var parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                var region = parserService.CreateRegion(
                    selectionTop.Line,
                    selectionTop.DisplayColumn,
                    selectionTop.LineCharOffset,
                    selectionBottom.Line, selectionBottom.DisplayColumn, selectionBottom.LineCharOffset);
                selectedObjects = parserService.GetObjectFromSelection(CurrentProjectFile, region) as object[];
            }

            return selectedObjects != null && selectedObjects.Length > 0;
        }

        /// <summary>
        /// Code-model variant: walks the file's code elements and collects those lying between the
        /// selection's top and bottom points. It passes CurrentProjectFile as the last GetDocument
        /// call left it and does not resolve the document itself.
        /// </summary>
        protected internal bool GetSelectedObjectsUsingCodeDom(TextSelection selection, out object[] selectedObjects)
        {
            selectedObjects = null;
            if (selection == null)
            {
                UnhandledExceptionManager.LogHandler("GetSelectedObjectsUsingCodeDom->selection == null");
                return false;
            }

            var activeDocument = DocumentLocator.FindPeekDocument(this.ApplicationObject);
            // Documents without a file code model end here with false.
            if (activeDocument.ProjectItem.FileCodeModel == null)
            {
                UnhandledExceptionManager.LogHandler("GetSelectedObjectsUsingCodeDom->FileCodeModel == null");
                return false;
            }

            var objectsList = new List<object>();

            CodeDomHelper.CollectElementsInRange(
                CurrentProjectFile, selection, activeDocument.ProjectItem.FileCodeModel.CodeElements, selection.TopPoint, selection.BottomPoint, objectsList);
            // ToArray never yields null, so the result depends only on whether anything was
            // collected.
            selectedObjects = objectsList.ToArray();
            return selectedObjects != null && selectedObjects.Length > 0;
        }

        /// <summary>
        /// Parses pFile for all languages with output-window logging turned on; nothing happens
        /// when the parser service or the file is missing.
        /// </summary>
        protected internal void ParseProjectFile(TextSelection selection, IProjectFile pFile)
        {
            var parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            if (parserService != null)
            {
                if (pFile != null)
                {
                    UnhandledExceptionManager.IsLogToOutputWindow = true;
                    var parseInformation = parserService.ParseFile(pFile, Languages.All);
                }
            }
        }

        /// <summary>
        /// True only when language is one of ScriptLanguageNames, matched exactly.
        /// </summary>
        protected internal bool IsScriptLanguage(Document doc, string language)
        {
            return Array.IndexOf(ScriptLanguageNames, language) == -1 ? false : true;
        }

        /// <summary>
        /// Resolves the current document first, then checks that file on disk with IsJSMinified;
        /// false whenever the document cannot be resolved.
        /// </summary>
        protected internal bool IsMinifiedScript()
        {
            TextDocument textDoc;
            // Null is allowed because SetMessageIfEmpty treats it as empty; any failure message is
            // stored there and then discarded.
            string invalidDocumentationMessage = null;

            if (this.GetDocument(out textDoc, ref invalidDocumentationMessage))
            {
                if (CurrentProjectFile != null)
                {
                    if (FileUtilityService.IsJSMinified(CurrentProjectFile.FullName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The selection of the active document; its file is parsed too unless the IDE's code
        /// model is asked instead (C++ always goes to the code model).
        /// </summary>
        protected internal bool GetTextSelection(CodeLanguage language, out TextSelection selection, out ICompilationUnit compilationUnit, ref string invalidDocumentationMessage, bool useCodeModel)
        {
            selection = null;
            compilationUnit = null;
            TextDocument textDocument;
            // In the code-model and C++ case compilationUnit stays null; in the parsing case
            // TryGetCompilationUnit can also succeed with a null unit for script files.
            bool found = useCodeModel || language == CodeLanguage.CPlusPlus
                ? this.GetDocument(out textDocument, ref invalidDocumentationMessage)
                : this.TryGetCompilationUnit(out textDocument, out compilationUnit, ref invalidDocumentationMessage);
            // Only a null selection signals failure to the caller; the reason, if any, is in
            // invalidDocumentationMessage.
            if (found && textDocument != null)
            {
                selection = textDocument.Selection;
            }
            return selection != null;
        }

        /// <summary>
        /// Resolves the active document to an IProjectFile: document (or OpenedDocument), its text
        /// document, project item, containing project, the matching project in the open solution,
        /// and finally the file in that project. Each failed step logs, records a message if none
        /// is set yet and returns false.
        /// </summary>
        private bool GetDocument(out TextDocument textDocument, ref string invalidDocumentationMessage)
        {
            textDocument = null;
            ProjectItem projectItem = null;
            Project containingProject = null;
            Document activeDocument = null;
            // The static state is cleared before any step can fail, so a false result never leaves
            // positions or objects from an earlier call behind.
            ObjectUnderCursor = null;
            CurrentProjectFile = null;
            CursorLine = -1;
            CursorColumn = -1;
            CursorCharOffset = -1;
            // The DTE comes from the ambience service here, not from this.ApplicationObject.
            var dte = ((AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService))).ApplicationObject;
            var activeWindow = DTEWrapper.GetActiveWindow(dte);
            // Any failure while locating the document is swallowed and treated like no document,
            // which then falls back to OpenedDocument.
            try
            {
                activeDocument = DocumentLocator.FindPeekDocument(dte);
            }
            catch
            {
            }

            if (activeDocument == null)
            {
                if (this.OpenedDocument == null)
                {
                    UnhandledExceptionManager.LogHandler("GetProjectFile->activeDocument == null && _openedDocument == null");
                    this.SetMessageIfEmpty(ref invalidDocumentationMessage, "Environment Integration error - Active document is empty.");
                    return false;
                }
            }

            if (activeDocument == null)
            {
                activeDocument = this.OpenedDocument;
            }

            // The as cast yields null when the document offers no text view, which ends the
            // resolution here.
            textDocument = activeDocument.Object("TextDocument") as TextDocument;
            if (textDocument == null)
            {
                UnhandledExceptionManager.LogHandler("GetProjectFile->currentTextDocument == null");
                this.SetMessageIfEmpty(ref invalidDocumentationMessage, "Environment Integration error - Text document is empty.");
                return false;
            }

            // An ArgumentException from ProjectItem is treated as no project item and reported by
            // the check below.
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
                this.SetMessageIfEmpty(ref invalidDocumentationMessage, "Environment Integration error - Project Item is empty.");
                return false;
            }

            // A COMException from ContainingProject is treated as no containing project.
            try
            {
                containingProject = projectItem.ContainingProject;
            }
            catch (COMException)
            {
            }

            if (containingProject == null)
            {
                UnhandledExceptionManager.LogHandler("GetTextSelection->containingProject == null");
                this.SetMessageIfEmpty(ref invalidDocumentationMessage, "Environment Integration error - Containing project is empty.");
                return false;
            }

            var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            IProject pr = null;
            if (projectService.CurrentOpenSolution != null)
            {
                // Projects are matched by their project file's full path, and no match leaves pr null.
                pr = projectService.CurrentOpenSolution.Projects[containingProject.FullName];
            }

            // The file-name fallback applies only when both the containing project's Kind and the
            // item's Kind equal the given GUID strings, compared case-insensitively.
            if (pr == null)
            {
                if (string.Compare(containingProject.Kind, "{d954291e-2a0b-460d-934e-dc6b0785db48}", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    UnhandledExceptionManager.LogHandler("containingProject.Kind: " + containingProject.Kind);
                    if (string.Compare(projectItem.Kind, "{6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c}", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        UnhandledExceptionManager.LogHandler("projectItem.Kind: " + projectItem.Kind);
                        var pf = FileUtilityService.GetProjectItemFilePath(projectItem);
                        if (pf != null && File.Exists(pf))
                        {
                            // The containing project gives no access to its project file,
                            // so the project file is looked up by the item's file name.
                            var pfs = projectService.GetProjectFilesByFileName(pf);
                            if (pfs != null)
                            {
                                // The first non-null project file found supplies both
                                // CurrentProjectFile and its project.
                                for (int i = pfs.Count, j = 0; j < i; j++)
                                {
                                    if (pfs[j] != null)
                                    {
                                        CurrentProjectFile = pfs[j];
                                        pr = CurrentProjectFile.Project;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Files that are not part of a project are placed in an empty project.
            if (pr == null)
            {
                UnhandledExceptionManager.LogHandler("currentProject == null. Create an empty project");
                CurrentProjectFile = projectService.CreateProjectFileWithEmptyProject(activeDocument.FullName);
                if (CurrentProjectFile == null)
                {
                    UnhandledExceptionManager.LogHandler("_projectFile == null for an empty project");
                }

                // pr stays null only when even the empty project could not be created.
                pr = CurrentProjectFile == null ? null : CurrentProjectFile.Project;
            }

            // Each project and document property is read in its own try block so that one failing
            // COM call does not stop the rest from being logged; a failed read shows as <error>.
            if (pr == null)
            {
                string cpName;
                try
                {
                    cpName = containingProject.Name;
                }
                catch (Exception)
                {
                    cpName = "<error>";
                }

                string cpFullname;
                try
                {
                    cpFullname = containingProject.FullName;
                }
                catch (Exception)
                {
                    cpFullname = "<error>";
                }

                string cpUniqueName;
                try
                {
                    cpUniqueName = containingProject.UniqueName;
                }
                catch (Exception)
                {
                    cpUniqueName = "<error>";
                }

                string cpKind;
                try
                {
                    cpKind = containingProject.Kind;
                }
                catch (Exception)
                {
                    cpKind = "<error>";
                }

                string docName;
                try
                {
                    docName = activeDocument.Name;
                }
                catch (Exception)
                {
                    docName = "<error>";
                }

                string docProjFileName;
                try
                {
                    docProjFileName = activeDocument.FullName;
                }
                catch (Exception)
                {
                    docProjFileName = "<error>";
                }

                UnhandledExceptionManager.LogHandler(
                    string.Format(
                        CultureInfo.InvariantCulture, 
                        "GetTextSelection->currentProject == null:{0};{1};{2};{3};{4};{5}", 
                        cpName, 
                        cpFullname, 
                        cpUniqueName, 
                        cpKind, 
                        docName, 
                        docProjFileName));
                this.SetMessageIfEmpty(ref invalidDocumentationMessage, "Environment Integration error - current project is empty.");
                return false;
            }

            // When the project came from the solution lookup, the file is searched in that project
            // by the document's full path; the fallbacks above may already have set it.
            if (CurrentProjectFile == null)
            {
                CurrentProjectFile = pr.ProjectFiles[activeDocument.FullName];
                UnhandledExceptionManager.LogHandler("_projectFile == null for currentProject with name: " + activeDocument.FullName);
            }

            // A file that its project does not list is placed in an empty project as a last
            // attempt.
            if (CurrentProjectFile == null)
            {
                CurrentProjectFile = projectService.CreateProjectFileWithEmptyProject(activeDocument.FullName);
            }

            if (CurrentProjectFile == null)
            {
                UnhandledExceptionManager.LogHandler("GetTextSelection->_projectFile == null: " + activeDocument.FullName);
                this.SetMessageIfEmpty(ref invalidDocumentationMessage, "Environment Integration error - Current file is not part of the project.");
                return false;
            }

            // The project's case sensitivity is copied to the static flag for other code to read.
            IsProjectCaseSensitive = CurrentProjectFile.Project.CaseSensitive;
            return CurrentProjectFile != null;
        }

        /// <summary>
        /// Resolves the document, then parses the file with all languages plus JavaScript. Returns
        /// true with a compilation unit, true with a null unit when parsing gives none but
        /// CurrentProjectFile.Script is set, and otherwise false with a message.
        /// </summary>
        protected internal bool TryGetCompilationUnit(out TextDocument textDocument, out ICompilationUnit compilationUnit, ref string invalidDocumentationMessage)
        {
            compilationUnit = null;
            if (!this.GetDocument(out textDocument, ref invalidDocumentationMessage))
            {
                return false;
            }

            // After GetDocument succeeds these checks only log; execution continues either way.
            if (textDocument == null)
            {
                UnhandledExceptionManager.LogHandler("GetCompilationUnit->currentTextDocument == null");
            }

            if (CurrentProjectFile == null)
            {
                UnhandledExceptionManager.LogHandler("GetCompilationUnit->_projectFile == null");
            }

            var parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            IParseInformation parseInformation = null;
            try
            {
                UnhandledExceptionManager.IsLogToOutputWindow = true;
                parseInformation = parserService.ParseFile(CurrentProjectFile, Languages.All | Languages.JavaScript);
            }
            catch (Exception ex2)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex2);
            }

            if (parseInformation == null || parseInformation.CompilationUnit == null)
            {
                if (CurrentProjectFile.Script != null)
                {
                    return true;
                }

                UnhandledExceptionManager.LogHandler("GetTextSelection->parseInformation == null || parseInformation.CompilationUnit == null: " + CurrentProjectFile.FullName);
                this.SetMessageIfEmpty(ref invalidDocumentationMessage, "Environment Integration error - There is no parse information available for current file.");
                return false;
            }

            compilationUnit = parseInformation.CompilationUnit;
            // The ambience service's LineChanged flag is cleared once a fresh compilation unit is
            // in hand.
            AmbienceAddInService.LineChanged = false;
            return compilationUnit != null;
        }

        /// <summary>
        /// Reads the solution property -8005 as a bool; ThrowOnFailure turns a failing HRESULT into
        /// an exception, which is logged instead of propagated.
        /// </summary>
        private static bool GetBuiltInCommandLineSupport(IVsSolution vsSorution)
        {
            object o;
            int result = vsSorution.GetProperty(-8005, out o);
            try
            {
                ErrorHandler.ThrowOnFailure(result);
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
            }

            return (bool)o;
        }

        /// <summary>
        /// Same pattern as GetBuiltInCommandLineSupport for property -8006, read as an int.
        /// </summary>
        private static int GetSccServerMask(IVsSolution vsSorution)
        {
            object o;
            int result = vsSorution.GetProperty(-8006, out o);
            try
            {
                ErrorHandler.ThrowOnFailure(result);
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
            }

            return (int)o;
        }

        /// <summary>
        /// Keeps the first reason: once a message is set, later calls leave it unchanged, so the
        /// caller sees the earliest failure; null counts as empty.
        /// </summary>
        protected internal void SetMessageIfEmpty(ref string invalidDocumentationMessage, string message)
        {
            if (invalidDocumentationMessage == null || invalidDocumentationMessage.Length == 0)
            {
                invalidDocumentationMessage = message;
            }
        }

        /// <summary>
        /// OpenedDocument is released only on explicit disposal, after the base class has released
        /// its own resources.
        /// </summary>
        protected override void ReleaseResources(bool disposing)
        {
            base.ReleaseResources(disposing);
            if (disposing)
            {
                MemoryUtil.ReleaseComObject(ref this.OpenedDocument);
            }
        }

        /// <summary>
        /// Returns the prefix of spaces, tabs, CR and LF; for "\t  int x;" it returns "\t  " with
        /// length 3.
        /// </summary>
        private string GetLeadingWhitespace(string text)
        {
            var indx = 0;
            while (indx < text.Length && IsBlankChar(text[indx]))
            {
                indx += 1;
            }

            return text.Substring(0, indx);
        }

        /// <summary>
        /// Only these four characters count here, while the cursor adjustment in
        /// GetObjectUnderCursor uses char.IsWhiteSpace, which also accepts other Unicode
        /// whitespace.
        /// </summary>
        private static bool IsBlankChar(char s)
        {
            const char SPACE = ' ';
            const char TAB = '\t';
            const char CARRIAGE_RETURN = '\r';
            const char NEW_LINE = '\n';
            if (s == SPACE || s == TAB || s == CARRIAGE_RETURN || s == NEW_LINE)
            {
                return true;
            }

            return false;
        }
    }
}
