/*
 * Implements an editor command that inserts XML documentation comments for the code element at the
 * caret, or for every element in a multi-line selection. Execute checks the environment: the
 * solution must not be loading, and the automation object, the document window and a supported
 * language must all be present. It then asks for confirmation on minified script and calls
 * IsValidSelection, which fills either the selected-object array or the inherited
 * currentObjectUnderCursor. DocumentMembers then comments the elements inside one undo unit, and
 * DocumentMember runs one comment processor per element. CommandFlags and CanDocument report
 * whether the command applies without changing the document. Options, IsRunning and the inherited
 * projectFile are shared state read across these calls.
 */
using System;
using System.IO;
using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.GhostDoc.Platform;

namespace DocComments
{
    #region DocumentThisCommand

    /// <summary>
    /// This class contains the implementation for all commands that use
    /// the <see cref="DocumentMembers"/> method.
    /// </summary>
    internal class DocumentThisCommand : CursorCodeResolver
    {
        #region private fields

        /// <summary>
        /// Shown by Execute when the selection is invalid and IsValidSelection produced no message
        /// of its own.
        /// </summary>
        protected internal const string SelectionRequiredMessage = "To generate XML comment you must select a type or a member.";

        private const string ErrorText = "ERROR";

        /// <summary>
        /// Bit flags; only FeatureFlags.Enabled is tested, in DocumentMember, where it becomes the
        /// boolean passed to GetCommandProcessor.
        /// </summary>
        protected internal FeatureFlags Options;

        /// <summary>
        /// Set by Execute before any checks; DocumentMember applies the summary highlight only
        /// while this is true, so documenting through other entry points skips highlighting.
        /// </summary>
        protected internal bool IsRunning;

        protected internal string StatusText = string.Empty;

        #endregion

        #region constructor

        /// <summary>
        /// Public constructor sets the default options of the command.
        /// </summary>
        public DocumentThisCommand()
        {
            // With None the Enabled flag is off, so comment processors are requested with false
            // until a caller sets Options.
            Options = FeatureFlags.None;

            CommandId = 8194u;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Load the configuration for this execution of GhostDoc.
        /// </summary>
        internal RuleConfiguration LoadConfiguration
        {
            // Walks package service, then its service provider, then the rule configuration file.
            // Each missing link is logged with its own message and yields null. A provider that is
            // not a VsPackage makes the cast throw rather than return null.
            get
            {
                var packageService = (IPackageService) ServiceManager.Services.GetService(typeof(IPackageService));
                if (packageService != null && packageService.ServiceProvider != null)
                {
                    // load the configuration file (and update if needed)
                    var configFile = ((VsPackage) packageService.ServiceProvider).RuleConfigurationFile;
                    if (configFile != null)
                    {
                        var result = configFile.Configuration;
                        return result;
                    }
                    else
                        UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Configuration: configFile is Null.");
                }
                else
                    UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Configuration: packageService is Null.");

                return null;
            }
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Asks the selection's active point for the enclosing code element of the requested kind,
        /// through the EnvDTE code model.
        /// </summary>
        protected internal CodeElement GetCodeElement(TextSelection textSelection, vsCMElement vsCmElementType)
        {
            if (null == textSelection) EditPointUtil.LogVerbose("GetCodeElement -> TextSelection is Null");
            return textSelection.ActivePoint.get_CodeElement(vsCmElementType);
        }
        
        #endregion

        #region public methods

        /// <summary>
        /// Reports Supported without Enabled when there is no automation object or configuration,
        /// or when the active window is not a document, so the command shows but is disabled. If
        /// one of these checks throws, the error is logged and control falls through to report the
        /// command enabled.
        /// </summary>
        public override OLECMDF CommandFlags()
        {
            {
                try
                {
                    if (null == GetDte() || null == LoadConfiguration)
                        return OLECMDF.OLECMDF_SUPPORTED;

                    if (GetDte().ActiveWindow.Type != vsWindowType.vsWindowTypeDocument)
                        return OLECMDF.OLECMDF_SUPPORTED;

                    // Reading ActiveDocument can throw instead of returning null; both outcomes
                    // disable the command the same way.
                    try
                    {
                        if (GetDte().ActiveDocument == null)
                            return OLECMDF.OLECMDF_SUPPORTED;
                    }
                    catch (Exception)
                    {
                        return OLECMDF.OLECMDF_SUPPORTED;
                    }
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler("Document This -> QueryStatus error: ", ex);
                }
                return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
            }
        }

        /// <summary>
        /// Documents one element and never rethrows, so one failing element does not stop the loop
        /// in DocumentMembers. BadImageFormatException goes to the generic handler and every other
        /// exception is only logged. The selection is restored and the result highlighted even when
        /// the processor throws.
        /// </summary>
        protected internal virtual void DocumentMember(CommentContext docProcessor, TextSelection textSelection, 
            object memberObj, CodeLanguage language, bool overrideShowUserForm)
        {
            if (memberObj is IProjectFile)
            {
                // Project files in script mode are documented only with a .js extension, compared
                // ignoring case: "App.JS" continues, "app.ts" returns without doing anything.
                if (language == CodeLanguage.Javascript)
                {
                    string extension = Path.GetExtension(projectFile.FullName);
                    if (string.Compare(extension, ".js", StringComparison.InvariantCultureIgnoreCase) != 0)
                        return;
                }
            }

            try
            {
                // always get CommandProcessor for an element 
                CodeCommentBase cmd = docProcessor.GetCommandProcessor(memberObj, null, language, 
                    (Options & FeatureFlags.Enabled) == FeatureFlags.Enabled,
                    false);

                if (cmd != null)
                {
                    // Whole-element documentation is requested only when this instance is a
                    // DocumentFileCommand or DocumentTypeCommand.
                    cmd.DocumentElement = this is DocumentFileCommand || this is DocumentTypeCommand;
                    // Starts null so that, if Execute throws, the finally block still has a value
                    // to pass to the highlighter.
                    string text = null;
                    try
                    {
                        // process commands and commit resulting XML Doc Comment
                        text = cmd.Execute(overrideShowUserForm);
                    }
                    finally
                    {
                        // we can't be sure what the current selection will be after executing any commands
                        // (e.g. elements in another file might have been inserted)
                        // so we need to restore it at the end.
                        try
                        {
                            // Errors while restoring the selection are swallowed so the highlight
                            // step and the caller's flow still run.
                            cmd.FinishClear(textSelection);
                        }
                        catch (Exception)
                        {
                        }
                            
                        if (IsRunning)
                            SummaryHighlighter.ApplySummaryHighlight(textSelection, text);
                    }
                }
            }
            catch (System.BadImageFormatException ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler("DocumentMember: ", ex);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("DocumentMember: ", ex);
            }
        }

        /// <summary>
        /// Mirrors Execute's checks without showing any message. Only C#, C++ and Basic are mapped
        /// here; script documents stay Unknown but still go to IsValidSelection. The selection
        /// check runs with skipSelectionCheck set to true.
        /// </summary>
        public bool CanDocument()
        {
            if (GetDte() == null || (GetDte().ActiveWindow == null || GetDte().ActiveWindow.Type != vsWindowType.vsWindowTypeDocument || !IsActiveDocumentSupported(GetDte())))
                return false;

            CodeLanguage language = CodeLanguage.Unknown;
            string documentLanguage = GetDte().ActiveDocument.Language;
            if (documentLanguage != null)
            {
                if (documentLanguage == CSharpLanguage)
                    language = CodeLanguage.CSharp;
                else if (documentLanguage == CppLanguage)
                    language = CodeLanguage.CPlusPlus;
                else if (documentLanguage == BasicLanguage)
                    language = CodeLanguage.Basic;
            }

            TextSelection     textSelection = null;

            object[] selectedObjects;
            string lastError;
            try
            {
                textSelection = CodeModelHelper.GetCurrentTextSelection();
            }
            catch (Exception)
            {
                // A selection that cannot be read simply makes the command unavailable; nothing is
                // logged.
                return false;
            }

            if (!IsValidSelection(GetDte(), textSelection, 
                language, out selectedObjects, out lastError, true))
                return false;

            // The answer depends only on the object under the cursor, not on the selected-object
            // array filled above.
            return (currentObjectUnderCursor != null);
        }

        /// <summary>
        /// The callback method which will be called when an XML Comment command is used.
        /// </summary>
        public override void Execute(IntPtr out1, IntPtr in2)
        {
            // Set first so that DocumentMember highlights the inserted text during this run.
            IsRunning = true;

			UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run...");

		    // While the solution is still loading, the user gets a warning and nothing is
		    // documented.
		    if (DteAccessor.GetInstance().IsSolutionLoading())
			{
				UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: solution loading...");
				((NotificationService)ServiceManager.Services.GetService(typeof(NotificationService))).ShowWarningMessage("The action cannot be performed at this time - Visual Studio still loading the project.");
				return;
			}

			if (GetDte() == null)
            {
                UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: Application is null");
                ((NotificationService)ServiceManager.Services.GetService(typeof(NotificationService))).ShowWarningMessage("Environment Integration error - Application object is not accessible.");
                return;
            }
            if (GetDte().ActiveWindow == null)
            {
                UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: Application ActiveWindow is null");
                ((NotificationService)ServiceManager.Services.GetService(typeof(NotificationService))).ShowWarningMessage("Environment Integration error - ActiveWindow object is not accessible.");
                return;
            }

            if (GetDte().ActiveWindow.Type != vsWindowType.vsWindowTypeDocument)
            {
                UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: Application ActiveWindow type is not a document");
                ((NotificationService)ServiceManager.Services.GetService(typeof(NotificationService))).ShowWarningMessage("Environment Integration error - ActiveWindow type is not a document.");
                return;
            }

            if (!IsActiveDocumentSupported(GetDte()))
                return;

            // Maps the document language to a CodeLanguage in order C#, C++, Basic, then script;
            // any other language ends the command silently.
            CodeLanguage language = CodeLanguage.Unknown;
            string documentLanguage = GetDte().ActiveDocument.Language;
            if (documentLanguage == CSharpLanguage)
                language = CodeLanguage.CSharp;
            else if (documentLanguage == CppLanguage)
                language = CodeLanguage.CPlusPlus;
            else if (documentLanguage == BasicLanguage)
                language = CodeLanguage.Basic;
            else if (IsScriptLanguage(GetDte().ActiveDocument, documentLanguage))
                language = CodeLanguage.Javascript;
            else
                return;
            
            if (language == CodeLanguage.Javascript)
            {
                // If the notification service is missing, the minified-script question is skipped
                // and documenting continues.
                if (IsMinifiedScript())
                {
                    var messageService = (NotificationService) ServiceManager.Services.GetService(typeof (NotificationService));
                    if (null != messageService)
                        if (!messageService.AskQuestion(
                            "It looks like this file is minified - are you sure you want to continue and generate the XML Comment template?",
                            TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
                            return;
                }
            }

            LoadMscorlibReferencesIfNeeded();

            // get the selected element(s)
            TextSelection textSelection = null;
            object[] selectedObjects = null;
            try
            {
                textSelection = CodeModelHelper.GetCurrentTextSelection();
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler("Error determining the selection in the active window", ex);
                ((NotificationService)ServiceManager.Services.GetService(typeof(NotificationService))).ShowWarningMessage("Environment Integration error - Selection in the active window is empty.");
                return;
            }
            string errorMessage;
            // The user sees the specific error when one was produced, otherwise the generic
            // selection message.
            if (!IsValidSelection(GetDte(), textSelection, language, out selectedObjects, out errorMessage, false))
            {
                if (errorMessage != null && errorMessage.Length > 0)
                {
                    var messageService = (NotificationService)ServiceManager.Services.GetService(typeof (NotificationService));
                    messageService.ShowWarningMessage(errorMessage);
                }
                else
                {
                    var messageService = (NotificationService)ServiceManager.Services.GetService(typeof(NotificationService));
                    messageService.ShowWarningMessage(SelectionRequiredMessage);
                }

                return;
            }

            // If an undo context is already open, this command neither opens nor closes one, so
            // its edits join the caller's undo unit. Otherwise all inserted comments form a single
            // undo step, and the finally block closes that step even after an exception.
            bool undoContextAlreadyOpen = (null == GetDte().UndoContext) ? false : GetDte().UndoContext.IsOpen;
            try
            {
                if (!undoContextAlreadyOpen)
                {
                    if (GetDte().UndoContext != null)
                        GetDte().UndoContext.Open("GhostDoc Action: Document This", false);
                }

                // create the documentation and insert it
                UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->DocumentMembers...");
                    DocumentMembers(textSelection, selectedObjects, language);
            }
            catch (CorruptedConfigurationException ccEx)
            {
                var messageService = (NotificationService)ServiceManager.Services.GetService(typeof (NotificationService));
                messageService.ShowErrorMessage(ccEx.ToString() + string.Format(
                    "\r\n\r\nPlease exit all instances of Visual Studio and create a backup\r\n" +
                    "copy of the file \"Configuration.gdc\" in the directory\r\n" +
                    "\"{0}\".\r\n" +
                    "\r\n" +
                    "Then delete the \".gdc\" file and start Visual Studio again\r\n" +
                    "(a new \".gdc\" file will now be created automatically).\r\n" +
                    "\r\n" +
                    "After that, you can compare the new file and your backup,\r\n" +
                    "copy changes over the new file by importing the backup, etc.",
                    Path.GetDirectoryName(LoggingService.GetGhostDocConfigurationFolderPath())));
            }
            catch (DocCommentFormatException dcfEx)
            {
                // The inner exception, when present, is appended after a colon and a line break so
                // both traces appear in one message.
                string message = dcfEx.ToString();
                if (dcfEx.InnerException != null)
                {
                    message = message + ":";
                    message = message + Environment.NewLine;
                    message = message + dcfEx.InnerException.ToString();
                }

                var messageService = (NotificationService)ServiceManager.Services.GetService(typeof (NotificationService));
                messageService.ShowErrorMessage(message);
            }
            catch (System.IO.FileNotFoundException fnfe)
            {
                // The first placeholder receives an empty string; a null FileName or FusionLog is
                // replaced by an empty string before logging.
                const string logFormat = "Error documenting {0}:\n{1}\n\nStack trace:{2}\n\nFile Name:{3}\n\nFusionLog:{4}\n";
                EditPointUtil.
                    LogVerbose(logFormat, "", 
                        fnfe.ToString(), fnfe.StackTrace, 
                        (null == fnfe.FileName ? "" : fnfe.FileName), (null == fnfe.FusionLog ? "" : fnfe.FusionLog));
            }
            catch (Exception ex)
            {
                const string logFormat = "Error documenting {0}:\n{1}\n\nStack trace:{2}";
                EditPointUtil.LogVerbose(logFormat, "", ex.ToString(), ex.StackTrace);
            }
            finally
            {
                // Closes only a context this call opened, matching the check made before the try
                // block.
                if (!undoContextAlreadyOpen)
                {
                    if (GetDte().UndoContext != null)
                        GetDte().UndoContext.Close();
                }
            }
            UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run finished.");
		}
        #endregion

        /// <summary>
        /// Sets the project file that is used when documenting members.
        /// </summary>
        /// <param name="file">The project file.</param>
        internal void SetProjectFile(IProjectFile file)
        {
            // This project file is read by DocumentMembers to build the CommentContext and by
            // DocumentMember for the script extension check.
            projectFile = file;
        }

        /// <summary>
        /// This method does the document production, either multiple elements or in single shot.
        /// </summary>
        /// <param name="textSelection">The text selection.</param>
        /// <param name="selectedObjects">The selected objects.</param>
        /// <param name="language">The code language.</param>
        internal void DocumentMembers(TextSelection textSelection, object[] selectedObjects, CodeLanguage language)
        {
            // One CommentContext serves every element of this call.
            var docProcessor = new CommentContext(projectFile);

            // Process all selected elements:
            if (selectedObjects != null)
            {
                int intelements = selectedObjects.Length;
				// Walks from the last index down, so for three objects the order is 2, 1, 0. If
				// the array is in document order, each insertion lands below the elements still
				// waiting, so their positions do not shift.
				for (int selectedElement = intelements - 1; selectedElement >= 0; selectedElement--)
				{
					// Passing false means the override flag is not set for any element of a
					// multi-element run, unlike the single-element call below.
					DocumentMember(docProcessor, textSelection, selectedObjects[selectedElement], language, false);
				}

                // The project file is reparsed only after a multi-element run.
                ParseProjectFile(textSelection, projectFile);
                // Returning here keeps the single-element call below from also running.
                return;
            } 

            // Single element
            DocumentMember(docProcessor, textSelection, currentObjectUnderCursor, language, true);
        }

        /// <summary>
        /// Determine the element(s) for which documentation is requested.
        /// </summary>
        protected internal virtual bool IsValidSelection(_DTE dte, TextSelection textSelection,
            CodeLanguage language, out object[] selectedObjects, out string errorMessage, bool skipSelectionCheck)
        {
            // Marks that the first lookup failed or found an unsuitable object, which triggers the
            // code-model fallback further down.
            bool hookObjects = false;
            selectedObjects = null;
            errorMessage = string.Empty;

            // determine the selected element
            if (null == textSelection)
            {
                UnhandledExceptionManager.LogHandler("TextSelection is null.");
                SetDefaultMessage(ref errorMessage, "Environment Integration error - Selection in the active window is empty");
                return false;
             }

            try
            {
                // Caret and anchor on the same line, such as a plain caret or a selection within
                // one line, are treated as a single-object request.
                if (textSelection.ActivePoint.Line == textSelection.AnchorPoint.Line)
                {
                    if (!TryGetObjectUnderCursor(skipSelectionCheck, out errorMessage))
                    {
                        // When called from CanDocument, a failure without a message returns false
                        // at once. A failure with a message is logged and falls through to the
                        // fallback.
                        if (skipSelectionCheck)
                        {
                            if (string.IsNullOrEmpty(errorMessage))
                                return false;
                        }
                        UnhandledExceptionManager.LogHandler(errorMessage);
                        hookObjects = true;
                    }
                    else if (!hookObjects && !(currentObjectUnderCursor is INamespaceDeclaration) && !(currentObjectUnderCursor is IType) && !(currentObjectUnderCursor is IMember) && !(currentObjectUnderCursor is IScriptFunction) && !(currentObjectUnderCursor is IScriptVariable) && !(currentObjectUnderCursor is ICompilationUnit))
                    {
                        // The object was found but is not a namespace, type, member, script
                        // function, script variable or compilation unit, so it is rejected in
                        // favour of the fallback.
                        UnhandledExceptionManager.LogHandler(
                            "IsValid->!(_currentObjectUnderCursor is IType || _currentObjectUnderCursor is IMember || _currentObjectUnderCursor is ICompilationUnit)" +
                            projectFile.FullName);
                        hookObjects = true;
                        SetDefaultMessage(ref errorMessage, SelectionRequiredMessage);
                    }
                }
                else
                {
                    // A selection spanning lines asks for every selected object instead of the one
                    // under the cursor.
                    if (!TryGetSelectedObjects(textSelection, out selectedObjects))
                    {
                        UnhandledExceptionManager.LogHandler("IsValid->GetSelectedObjects == null: " + (projectFile == null ? string.Empty : projectFile.FullName));
                        hookObjects = true;
                    }
                }

                // Constant fields always go through the code-model fallback, even when the first
                // lookup found them.
                if (currentObjectUnderCursor is IField)
                {
                    if ((((IField) currentObjectUnderCursor).Modifiers & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Const) ==
                        TalreLio.CodeObjectModel.Reflection.MemberModifiers.Const)
                        hookObjects = true;
                }
                if (!hookObjects)
                    return true;

                // Fallback: single-line requests try one code-model object, multi-line requests
                // try a code-model list first.
                if (textSelection.ActivePoint.Line == textSelection.AnchorPoint.Line)
                {
                    if (TryGetCodeModelObject(false, language, ref errorMessage))
                        return true;
                }
                else if (TryGetSelectedObjectsFromCodeModel(textSelection, out selectedObjects))
                {
                    return true;
                }
                else
                {
                    UnhandledExceptionManager.LogHandler("IsValid->GetSelectedObjectsUsingCodeDom == null: " + (projectFile == null ? string.Empty : projectFile.FullName));
                    // Clears the failed list so the caller does not see partial results when the
                    // single-object fallback succeeds instead.
                    selectedObjects = null;

                    if (TryGetCodeModelObject(false, language, ref errorMessage))
                        return true;
                    hookObjects = true;
                }

                // No elements found.
                EditPointUtil.LogVerbose("There is no code element selected in active window.");
                SetDefaultMessage(ref errorMessage, NoCodeElementMessage);
            }
            catch (Exception ex)
            {
                // Any exception makes the selection invalid, and the exception text becomes part
                // of the error message.
                UnhandledExceptionManager.GenericExceptionHandler("Error determining the current code element", ex);
                SetDefaultMessage(ref errorMessage, "Environment Integration error - Error occurred when determining selected code element: " + ex);
            }

            return false;
        }
        #region private methods

        /// <summary>
        /// Holds a function name and a specific text. The constructor takes the function name
        /// first; GetFirst returns the function name and GetSecond returns the specific text.
        /// </summary>
        private class TextPair
        {
            private string _specificText;
            private string _functionName;

            public TextPair(string functionName, string specificText)
            {
                _functionName = functionName;
                _specificText = specificText;
            }

            public string GetFirst
            {
                get { return _functionName; }
            }

            public string GetSecond
            {
                get { return _specificText; }
            }
        }

        #endregion
    }

    #endregion
}
