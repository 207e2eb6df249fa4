/*
 * Implements the Visual Studio "Document This" command, which writes an XML comment template for
 * the code element at the cursor or for each element inside a multi-line selection. CommandFlags
 * and CanDocumentThis check whether the command can run without changing anything. Run does the
 * work. It checks the environment, works out the document's language, may hand off to another
 * registered command or offer to restore a keyboard shortcut, and then resolves the selection
 * through TryGetSelection. DocumentMembers then passes each resolved object to DocumentMember
 * inside one undo context. ObjectUnderCursor, CurrentProjectFile and IsRunning are the shared
 * state that connects these steps.
 */
namespace DocumentationMaintenance
{
    #region Namespace Imports

    using System;
    using System.IO;
    using EnvDTE;
    using Microsoft.VisualStudio.OLE.Interop;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
    using TalreLio.Core.Wrappers;
    using TalreLio.GhostDoc;

    #endregion

    /// <summary>
    /// The command's state and helpers come from ActiveCodeDocument, including ApplicationObject,
    /// ObjectUnderCursor, CurrentProjectFile, commandId and the selection helpers called here.
    /// </summary>
    internal class DocumentThisCommand : ActiveCodeDocument
    {
        
        #region Fields

 
        /// <summary>
        /// Shown as the warning when the selection resolves to nothing documentable and no more
        /// specific error text is available.
        /// </summary>
        protected internal const string NoSelectionMessage = "To generate XML comment you must select a type or a member.";
        private const string ID_ERROR = "ERROR";
        /// <summary>
        /// Bit mask tested against a field's Modifiers in TryGetSelection. A field whose modifiers
        /// contain every bit of this mask is sent down the fallback path instead of being accepted
        /// directly.
        /// </summary>
        private const int ExcludedModifierMask = 0x1000000;
 
        /// <summary>
        /// Only the Enabled bit is read, in DocumentMember, where it becomes a boolean argument to
        /// CodeElementFactory.CreateCodeElement.
        /// </summary>
        protected internal FeatureFlags Flags;
        /// <summary>
        /// Set by Run, and read by DocumentMember to decide whether SummaryEditor.InsertSummary
        /// runs after the comment is inserted.
        /// </summary>
        protected internal bool IsRunning;
        protected internal string Output = String.Empty;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Starts with no feature flags and command ID 8194. Run compares commandId with this same
        /// value, so an instance that holds a different ID skips the hand-off and shortcut steps.
        /// </summary>
        public DocumentThisCommand()
        {
            Flags = FeatureFlags.None;
            commandId = 8194u;
        }

        #endregion Constructors

        /// <summary>
        /// Reads the rule configuration through the package service. Returns null, after writing a
        /// log entry, when the service, its provider or the configuration file is missing.
        /// CommandFlags treats a null result as a reason to report the command as supported but not
        /// enabled.
        /// </summary>
        internal RuleConfiguration GetConfiguration()
        {
            var packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            if (packageService != null && packageService.ServiceProvider != null)
            {
                // The service's Package is cast to VsPackage so that its RuleConfigurationFile can
                // be read.
                RuleConfigurationFile configFile = ((VsPackage)packageService.Package).RuleConfigurationFile;
                if (configFile != null)
                    return configFile.Configuration;

                UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Configuration: configFile is Null.");
                return null;
            }

            UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Configuration: packageService is Null.");
            return null;
        }

        /// <summary>
        /// Asks the selection's top point for the enclosing code element of the given scope kind. A
        /// result that is not a CodeElement comes back as null because of the "as" casts.
        /// </summary>
        protected internal EnvDTE.CodeElement GetCodeElement(TextSelection selection, vsCMElement scope)
        {
                if (selection == null)
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("GetCodeElement -> TextSelection is Null");

            // When the version constant is 17 or higher, CodeElement is read through reflection
            // with the scope as an indexer argument. Lower versions call get_CodeElement directly.
            if (TalreLio.Core.Constants.VersionAsInt >= 17)
                return ReflectionUtility.GetProperty("CodeElement", selection.TopPoint, new object[] { scope }) as CodeElement;
        
            return
                selection.TopPoint.get_CodeElement((vsCMElement)scope) as EnvDTE.
                CodeElement;
        
        }

        /// <summary>
        /// Reports the command's menu state. Each failed precondition returns SUPPORTED alone,
        /// which leaves the command disabled. When every check passes, the result is SUPPORTED plus
        /// ENABLED.
        /// </summary>
        public override OLECMDF CommandFlags()
        {
            {
                try
                {
                    // A missing application object or a null configuration from GetConfiguration
                    // both disable the command.
                    if (this.ApplicationObject == null || this.GetConfiguration() == null)
                        return OLECMDF.OLECMDF_SUPPORTED;

                    if (DTEWrapper.GetActiveWindow(ApplicationObject).Type != EnvDTE.vsWindowType.vsWindowTypeDocument)
                        return OLECMDF.OLECMDF_SUPPORTED;

                    // The active-document lookup has its own try block, so an exception from it
                    // disables the command instead of reaching the outer handler.
                    try
                    {
                        if (DTEWrapper.GetActiveDocument(ApplicationObject) == null)
                            return OLECMDF.OLECMDF_SUPPORTED;
                    }
                    catch (Exception)
                    {
                        return OLECMDF.OLECMDF_SUPPORTED;
                    }


                }
                catch (Exception ex)
                {
                    // Any other exception is only logged. Control then falls through to the final
                    // return, so in that case the command is reported as enabled.
                    UnhandledExceptionManager.LogExceptionHandler("Document This -> QueryStatus error: ", ex);
                }
                return
 OLECMDF.OLECMDF_SUPPORTED | 
 OLECMDF.OLECMDF_ENABLED
 ;
            }
        }
        
        /// <summary>
        /// Documents a single object. CodeElementFactory builds a comment generator for it, the
        /// generator places markers and builds a template, and the comment is then inserted at the
        /// selection. Both overloads of DocumentMembers call this method once per target object.
        /// </summary>
        protected internal virtual void DocumentMember(ProjectFileContext documentContext, EnvDTE.TextSelection selection, object objectUnderCursor, CodeLanguage codeLanguageOfShellItem, bool selectedItemIsMember)
        {
            // For a whole project file in a JavaScript or TypeScript document, the method returns
            // early unless the current file's extension is ".js", compared without regard to case.
            // For example, "app.JS" continues and "app.ts" returns.
            if (objectUnderCursor is IProjectFile)
            {
                if (codeLanguageOfShellItem == CodeLanguage.Javascript
 ||
codeLanguageOfShellItem == CodeLanguage.TypeScript
)

                    if (String.Compare(Path.GetExtension(CurrentProjectFile.FullName), ".js", StringComparison.InvariantCultureIgnoreCase) != 0)
                        return;
            }

            try
            {
                // The factory may return null, and then nothing is inserted. The last argument is
                // true only when the Enabled bit is set in Flags.
                CommentGeneratorBase implementation =
                    CodeElementFactory.CreateCodeElement(documentContext, objectUnderCursor,
                                                                         LastSelectionResult, codeLanguageOfShellItem,
                                                                         (Flags & 
FeatureFlags.Enabled
)
                                                                         == 
FeatureFlags.Enabled
                                                                         ,
                                                                         false);

                if (implementation != null)
                {
                    // Markers are placed differently when the running instance is a
                    // DocumentFileCommand or a DocumentTypeCommandImplementation.
                    implementation.PlaceCommentMarkers(this is DocumentFileCommand || this is DocumentTypeCommandImplementation);
                    // This stays null if GetMemberTemplate throws. The finally block then still
                    // inserts the comment and may pass null to InsertSummary.
                    string userPassedContentInBlockStatement = null;
                    try
                    {
                         userPassedContentInBlockStatement = implementation.GetMemberTemplate(selectedItemIsMember);
                    }
                    finally
                    {
                        
                        // Exceptions from InsertComment are swallowed, so the summary step below
                        // still runs.
                        try
                        {
                            implementation.InsertComment(selection);
                        }
                        catch (Exception)
                        {
                        }


                        // The summary editor runs only while IsRunning is set, which Run does at
                        // its start.
                        if (IsRunning)
                            SummaryEditor.InsertSummary(selection, userPassedContentInBlockStatement);


                    }
                }
            }

            catch (System.BadImageFormatException e)
            {
                // BadImageFormatException goes to the generic handler. Every other exception,
                // including one from GetMemberTemplate that has passed through the finally block,
                // is only logged.
                UnhandledExceptionManager.GenericExceptionHandler("DocumentMember: ",e);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("DocumentMember: ", ex);
            }
        }

        /// <summary>
        /// Performs the same checks as Run but has no user interaction, and reports whether
        /// anything at the cursor can be documented. TryGetSelection is called with
        /// publishErrorIfAny set to true. The result is true only when ObjectUnderCursor ends up
        /// non-null.
        /// </summary>
        public bool CanDocumentThis()
        {
            // The conditions are checked left to right and stop at the first failure. A null
            // application object therefore prevents the window lookups that follow.
            if ((ApplicationObject == null) || (DTEWrapper.GetActiveWindow(ApplicationObject) == null) ||
                (DTEWrapper.GetActiveWindow(ApplicationObject).Type != EnvDTE.vsWindowType.vsWindowTypeDocument) ||
                (!ValidateActiveDocument(ApplicationObject)
                )

                )
                return false;

            try
            {
                // A FileNotFoundException from the lookup tables means the command cannot run. Any
                // other exception is logged, and the check continues.
                LookupTables.IsReady();
            }
            catch (FileNotFoundException)
            {

                return false;
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler("DocumentThisCommandImplementation", e);
      }
 
        
            // The language mapping here has no script-language branch, unlike the one in Run. A
            // JavaScript document stays Unknown and goes to TryGetSelection in that state.
            Document actDoc = DocumentLocator.FindPeekDocument(ApplicationObject);
            var activeDocumentLanguage = 
 CodeLanguage.Unknown;


            var activeDocumentLanguageInVs = actDoc.Language;
            if (activeDocumentLanguageInVs == CSharpLanguageName)
                activeDocumentLanguage = 
 CodeLanguage.CSharp;
            else if (activeDocumentLanguageInVs == CppLanguageName)
                activeDocumentLanguage = 
 CodeLanguage.CPlusPlus;
            else if (activeDocumentLanguageInVs == BasicLanguageName)
                activeDocumentLanguage = 
 CodeLanguage.Basic;
            else if (activeDocumentLanguageInVs == TypeScriptLanguageName)
                activeDocumentLanguage =
 CodeLanguage.TypeScript;
 

            TextSelection selectedText = null;
            object[] selectedObjects = null;
            string errorText;

            // A failure to read the current text selection is treated as "cannot document" and is
            // not logged.
            try
            {

                
                selectedText = CodeDomHelper.GetCurrentTextSelection();
            }
            catch (Exception)
            {

                 return false;
            }


            if (
            !TryGetSelection(ApplicationObject, selectedText, activeDocumentLanguage, out selectedObjects, out errorText, true))
                        return false;

            return (ObjectUnderCursor != null);
        }
 

        #region IVsCommandTarget Members

        /// <summary>
        /// Both command arguments are ignored. Every invocation runs with report_as_bug_when_buggy
        /// set to true.
        /// </summary>
        public override void HandleCommand(System.IntPtr pguidCmdGroup, System.IntPtr nCmdID)
        {
            Run(true);
        }

        /// <summary>
        /// Runs the full command. Each failed environment check logs an entry, shows a warning when
        /// needed, and returns before anything is edited. Only the final documentation step runs
        /// inside an undo context.
        /// </summary>
        internal void Run(bool report_as_bug_when_buggy)
        {
            // Set before any check, so DocumentMember will insert summaries during this and later
            // runs.
            IsRunning = true;
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run...");

            // Stops with a warning while the solution listener still reports a pending load.
            if (SolutionEventListener.GetInstance().IsLoadPending())
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: solution loading...");
                ((GrowlMessageService) ServiceManager.Services.GetService(typeof (GrowlMessageService))).ShowWarningMessage(
                    "The action cannot be performed at this time - Visual Studio still loading the project.");
                return;
            }  
 
            if (ApplicationObject == null)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: Application is null");
                ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage(
                    "Environment Integration error - Application object is not accessible.");
                return;
            }

            if (DTEWrapper.GetActiveWindow(ApplicationObject) == null)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: Application ActiveWindow is null");
                ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage(
                    "Environment Integration error - ActiveWindow object is not accessible.");
                return;
            }

            if (DTEWrapper.GetActiveWindow(ApplicationObject).Type != EnvDTE.vsWindowType.vsWindowTypeDocument)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run: Application ActiveWindow type is not a document");
                ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage(
                    "Environment Integration error - ActiveWindow type is not a document.");
                return;
            }

            // An invalid active document stops the command without a message from this method.
            if (!ValidateActiveDocument(ApplicationObject))
                return;  
            

            // When the lookup tables report a missing file, the About dialog is shown modally,
            // parented by GetWinWrapper, and the command stops. Other exceptions are logged, and
            // the command goes on.
            try
            {
                LookupTables.IsReady();
            }
            catch (FileNotFoundException)
            {
                using (var frm = new AboutDialog())
                {
                    frm.ShowDialog(GetWinWrapper());
                }
                return;
            }
            catch (Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler("DocumentThisCommandImplementation", e);
            }

         



            // Maps the editor's language name to a CodeLanguage. Documents in any language not
            // listed, and not recognised by IsScriptLanguage, end the command without a message.
            Document actDoc = DocumentLocator.FindPeekDocument(ApplicationObject);
            var activeDocumentLanguage = CodeLanguage.Unknown;
            
            var activeDocumentLanguageInVs = actDoc.Language;
            if (activeDocumentLanguageInVs == CSharpLanguageName)
                activeDocumentLanguage = 
 CodeLanguage.CSharp;
            else if (activeDocumentLanguageInVs == CppLanguageName)
                activeDocumentLanguage = 
 CodeLanguage.CPlusPlus;
            else if (activeDocumentLanguageInVs == BasicLanguageName)
                activeDocumentLanguage = 
 CodeLanguage.Basic;
            else if (activeDocumentLanguageInVs == TypeScriptLanguageName)
                activeDocumentLanguage = 
 CodeLanguage.TypeScript;
            else if (IsScriptLanguage(actDoc, actDoc.Language))
                activeDocumentLanguage = 
 CodeLanguage.Javascript;
            else
                return;


            // Only JavaScript documents are checked for minification. When the message service is
            // unavailable, no question is asked and the command continues.
            if (activeDocumentLanguage == CodeLanguage.Javascript)
            {
                //If the JavaScript file is minified, then the user needs to be asked whether he wants to proceed or not.
                if (IsMinifiedScript())
                {
                    GrowlMessageService iMessageService = (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
                    if (iMessageService != null)
                    {
                        if (!iMessageService.AskQuestion(
                    "It looks like this file is minified - are you sure you want to continue and generate the XML Comment template?",
                    TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName
                    
 ))
                            
                            return;
                    }   
                }
            }

            // The references are loaded before any selection is resolved, because both the
            // hand-off branch and the main path below resolve selections.
            LoadMscorlibReferences();
            
            // Hand-off path, taken only for C# or Basic documents when
            // HelpDocumentationBuilder.IsTempFolderShared() returns true. If the cursor resolves
            // to a non-namespace object, the work goes to another registered command instead of
            // this one.
            if (report_as_bug_when_buggy && (commandId == 8194u))
            {

                if (activeDocumentLanguage == CodeLanguage.CSharp
                    ||
activeDocumentLanguage == CodeLanguage.Basic
                    )



                    if (HelpDocumentationBuilder.IsTempFolderShared())
                    {
                        string errorMessage;
                        // The error text is discarded. Only the ObjectUnderCursor that this call
                        // leaves behind matters here.
                        GetObjectUnderCursor(false, out errorMessage);

 
                        if ((((
  ObjectUnderCursor != null
) && !(
  ObjectUnderCursor is INamespaceDeclaration
  ))))
 
                        {

                            var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

                            // The property defaults to true when it is not set.
                            if (propertyService.GetProperty("UseWYSIWYGForDocumentThis", true))
                            {
                                var menuService = (RuleService)ServiceManager.Services.GetService(typeof(RuleService));
                                if (menuService != null)
                                {
                                    // The command is looked up by this ID through the RuleService
                                    // and used only if it is a WysiwygCommand.
                                    int CommandOptionID = 0x2033;
                                    var mc = menuService.FindItem((uint)CommandOptionID) as WysiwygCommand;

                                    if (mc != null)
                                        mc.Run(ApplicationObject, false, true, true);

                                }
                                // Returns whenever the property is true, even when the service or
                                // the command cannot be found. In that case nothing gets
                                // documented.
                                return;
                            }

                           
                        }

                    }
            }

 
            // When no shortcut name can be found for this command, the user is offered the
            // Ctrl+Shift+D binding. This check happens on every run of the command that has this
            // ID.
            if (commandId == 8194u)
            {

                string appName = string.Empty;
                IAmbienceAddInService ambAdd =
                    (IAmbienceAddInService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (ambAdd != null)
                {
                    if (ambAdd.ApplicationObject != null)
                        appName = GeneralOptionsPanel.GetDocumentThisCommandName(ambAdd.ApplicationObject);
                }

                if (StringUtility.IsNullOrWhiteSpace(appName))
                {
                    {
                        if (((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).AskQuestion(
                                "GhostDoc noticed that you don't have a shortcut associated with Document This." +
                                 "\n\nDo you want to re-assign the Ctrl-Shift-D"
                                + " shortcut?",
                                 TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentNameShort
                                 
                              ))
                        {
                            if (ambAdd != null)
                            {
                                if (ambAdd.ApplicationObject != null)
                                {
                                    EnvDTE.Command commandObj = null;

                                    try
                                    {
                                        // Item throws when the named command does not exist. The
                                        // catch below logs the exception, and documentation then
                                        // continues.
                                        commandObj = DTEWrapper.GetCommands(ambAdd.ApplicationObject)
                                            .Item(
                                             "Tools.TalreLio.GhostDoc.DocumentThis"
                                             , -1);


                                        string kb = null;
                                        // Finds the text-editor scope name as Visual Studio
                                        // reports it in the current UI language. The name is read
                                        // from the first key binding of the Edit.DeleteBackwards
                                        // command.
                                        foreach (EnvDTE.Command c in DTEWrapper.GetCommands(ambAdd.ApplicationObject))
                                        {
                                            if (c.Name == "Edit.DeleteBackwards")
                                            {
                                                object[] objectBindingsList = (object[])c.Bindings;

                                                // With no bindings there is no scope name to read.
                                                // The exception thrown here ends up in the catch
                                                // below and is logged.
                                                if (objectBindingsList.Length == 0)
                                                    throw new ApplicationException(String.Concat(
                                                        "Couldn't determine the localized name for the \"Text Editor\" keyboard scope."

                                                        ,
Environment.NewLine,
"Please report this message by sending an email to support@vendor.example"
                                                        ));

                                                // The binding string is of the form "<scope>::<keys>", so
                                                // we keep the part before the first "::".
                                                string bindingString = (string)objectBindingsList[0];
                                                // For example, "Text Editor::Bkspce" yields "Text
                                                // Editor". A binding without "::" makes IndexOf
                                                // return -1, so Substring throws, and the catch logs
                                                // that exception.
                                                kb = bindingString.Substring(0, bindingString.IndexOf("::"));
                                                break;
                                            }
                                        }

                                        // Assigning Bindings replaces the command's existing
                                        // bindings with the single binding
                                        // "<scope>::Ctrl+Shift+D".
                                        if (commandObj != null)
                                        {
                                            if (!StringUtility.IsNullOrWhiteSpace(kb))
                                                commandObj.Bindings = kb + "::Ctrl+Shift+D";
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        UnhandledExceptionManager.LogExceptionHandler("OnShellPropertyChange->AssignShortcut", ex);
                                    }

                                }
                            }

                        }
                    }
                }
            }

            // The selection is read again here, after the steps above, because the hand-off branch
            // may also have changed ObjectUnderCursor.
            TextSelection selectedText = null;
            object[] selectedObjects = null;
            try
            {
                selectedText = CodeDomHelper.GetCurrentTextSelection();
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler( "Error determining the selection in the active window", ex);
                ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage(
                    "Environment Integration error - Selection in the active window is empty.");
                return;
            }

            string errorText;
            // Here publishErrorIfAny is false, so TryGetSelection returns its error text instead
            // of stopping early. A non-empty error text is shown as the warning. Otherwise the
            // general no-selection message is shown.
            if (
            !TryGetSelection(ApplicationObject, selectedText, activeDocumentLanguage, out selectedObjects, out errorText, false))
            {
                if (errorText != null)
                {
                    if (errorText.Length > 0)
                    
                    {
                        ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage(errorText);
                        return;
                    }
                }

                ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage(
                    NoSelectionMessage);
                return;
            }


            // Records whether an undo context was already open before this command. Only a context
            // opened here is closed in the finally block, so an outer context belonging to the
            // caller is left open.
            bool insideUndoContext = DTEWrapper.GetUndoContext(ApplicationObject) != null ? DTEWrapper.GetUndoContext(ApplicationObject).IsOpen:false ;
            try
            {
                // Let's create an undo context so we can undo it with a single call encapsulating the changes we have made
                if (!insideUndoContext)
                {
                    if (DTEWrapper.GetUndoContext(ApplicationObject) != null)
                    {
                        DTEWrapper.GetUndoContext(ApplicationObject).Open("GhostDoc Action: Document This", false);
                        
                    }
                }

                UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->DocumentMembers...");
                // Every failure below is handled inside this method, so Run never throws out of
                // its documentation step.
                DocumentMembers(selectedText, selectedObjects, activeDocumentLanguage);

            }
            catch (CorruptedConfigurationException x)
            {
                ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowErrorMessage(
                    x.Message
                    +
String.Format("\r\n\r\nPlease exit all instances of Visual Studio and create a backup" +
    "\r\ncopy of the file \"Configuration.gdc\" in the directory" +
    "\r\n\"{0}\"." +
    "\r\n\r\nThen delete the \".gdc\" file and start Visual Studio again" +
    "\r\n(a new \".gdc\" file will now be created automatically)." +
    "\r\n\r\nAfter that, you can compare the new file and your backup," +
    "\r\ncopy changes over the new file by importing the backup, etc.",
TalreLio.Core.Constants.ApplicationDirectory)
);
            }
            catch (DocCommentFormatException x)
            {
                // The inner exception's message is appended after a colon and a line break. For
                // example, "Bad format" with the inner message "Missing tag" is shown as "Bad
                // format:" followed by "Missing tag" on the next line.
                string message = x.Message;
                if (x.InnerException != null)
                {
                    message += ":";
                    message += Environment.NewLine;
                    message += x.InnerException.Message;
                }
                ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowErrorMessage(message);
            }
            catch (FileNotFoundException ex)
            {
                // The log entry also records the missing file name and the assembly-binding
                // (fusion) log, with empty strings used when either is null.
                UnhandledExceptionManager.LogHandler(string.Format(
"Error documenting {0}:\n{1}\n\nStack trace:{2}\n\nFile Name:{3}\n\nFusionLog:{4}\n",
new object[] { "", ex.Message, ex.StackTrace, ex.FileName ?? "", ex.FusionLog ?? "" }

));

            }

            catch (Exception ex)
            {
                UnhandledExceptionManager.LogHandler(string.Format("Error documenting {0}:\n{1}\n\nStack trace:{2}",
                "", ex.Message, ex.StackTrace));
            }
            finally
            {
                // Runs on success and on failure, so a context opened above is always closed.
                if (!insideUndoContext)
                {
                    if (DTEWrapper.GetUndoContext(ApplicationObject) != null)
                    {
                        DTEWrapper.GetUndoContext(ApplicationObject).Close();
                        
                    }
                }

            }
            
            UnhandledExceptionManager.LogHandler("DocumentThisCommandImplementation->Run finished.");
        }

 
 
        #endregion
 
        /// <summary>
        /// Sets the file that the DocumentMembers overload without a context parameter wraps in a
        /// new ProjectFileContext.
        /// </summary>
        internal void SetProjectFile(IProjectFile file)
        {
            CurrentProjectFile = file;
        }

        /// <summary>
        /// Documents the selected objects within the given document context.
        /// </summary>
        /// <param name="documentContext">The document context.</param>
        /// <param name="selectedText">The selected text.</param>
        /// <param name="selectedObjects">The selected objects.</param>
        /// <param name="documentLanguage">The document language.</param>
        internal void DocumentMembers(ProjectFileContext documentContext, EnvDTE.TextSelection selectedText, object[] selectedObjects, CodeLanguage documentLanguage)
        {

         
            // With a multi-line selection, each object is documented with selectedItemIsMember set
            // to false, starting from the last array element. If the array is in document order,
            // comments inserted lower in the file do not shift the positions of earlier elements.
            if (selectedObjects != null)
            {
                for (int i = (selectedObjects.Length - 1); i >= 0; i--)
                {
                    DocumentMember(documentContext, selectedText, selectedObjects[i], documentLanguage, false);
                }
                // ParseProjectFile runs once after all insertions, and only on the multi-object
                // path.
                ParseProjectFile(selectedText, documentContext.GetProjectFile());
            }
            else
            {
                // A null array means a single-line selection, so only ObjectUnderCursor is
                // documented, as a member.
                DocumentMember(documentContext, selectedText, ObjectUnderCursor, documentLanguage, true);
            }
        }

        

        /// <summary>
        /// Documents the selected objects within a new context for the current project file.
        /// </summary>
        /// <param name="selectedText">The selected text.</param>
        /// <param name="selectedObjects">The selected objects.</param>
        /// <param name="documentLanguage">The document language.</param>
        internal void DocumentMembers(EnvDTE.TextSelection selectedText, object[] selectedObjects, CodeLanguage documentLanguage)
        {
            // A new context is built for every call, from whatever CurrentProjectFile holds at
            // that moment.
            var documentContext = new ProjectFileContext(CurrentProjectFile);

            if (selectedObjects != null)
            {
                for (int i = (selectedObjects.Length - 1); i >= 0; i--)
                {
                    DocumentMember(documentContext
    

, selectedText, selectedObjects[i], documentLanguage, false);
                }
                // This overload parses CurrentProjectFile, where the other overload uses the file
                // taken from its context.
                ParseProjectFile(selectedText, CurrentProjectFile);
            }
            else
            {
                DocumentMember(documentContext
    

, selectedText, ObjectUnderCursor, documentLanguage, true);
            }
        }
 
        /// <summary>
        /// Resolves what to document, filling either ObjectUnderCursor for a single line or
        /// selectedObjects for several lines. It tries the primary lookups first and falls back to
        /// the code-model lookups. As a last resort, it targets the whole file when the selection
        /// starts in the first three lines. It returns false with errorText explaining the reason,
        /// or with errorText still empty.
        /// </summary>
        protected internal virtual bool TryGetSelection(EnvDTE._DTE application, EnvDTE.TextSelection selectedText, CodeLanguage documentLanguage, out object[] selectedObjects, out string errorText, bool publishErrorIfAny)
        {
            // Despite its name, this flag marks the primary lookup as unusable. A true value sends
            // control to the fallback lookups further down.
            bool messagePublished = false;
            selectedObjects = null;
            errorText = string.Empty;

            // A null selection returns false at once. The returned error text is the
            // environment-integration message.
            if (selectedText == null)
            {
                UnhandledExceptionManager.LogHandler("TextSelection is null.");
                SetMessageIfEmpty(ref errorText, "Environment Integration error - Selection in the active window is empty");

                return false;
            }

            // Saved before any lookup, for the file-level fallback near the end.
            int topLine = selectedText.TopLine;
            
            try
            {
                // A selection that starts and ends on the same line is handled as a cursor
                // position. A selection over several lines is resolved into multiple objects.
                if (selectedText.BottomLine == selectedText.TopLine)
                {
                    if (!GetObjectUnderCursor(publishErrorIfAny, out errorText))
                    {
                        // When the caller wants errors published and the error text is blank, the
                        // method returns false at once and skips every fallback. CanDocumentThis
                        // calls it this way.
                        if (publishErrorIfAny)
                        {
                            if (StringUtility.IsNullOrWhiteSpace(errorText))
                                return false;
                        }

                        UnhandledExceptionManager.LogHandler(errorText);
                        messagePublished = true;
                        
                    }
                    else if (
                            (!messagePublished)
                            &&
((!(ObjectUnderCursor is INamespaceDeclaration))
                            &&
(!(ObjectUnderCursor is IType))
                            &&
(!(ObjectUnderCursor is IMember))
                             &&
(!(ObjectUnderCursor is IScriptFunction))
                             &&
(!(ObjectUnderCursor is IScriptVariable))
                             &&
(!(ObjectUnderCursor is ICompilationUnit))
                             &&


                              !(ObjectUnderCursor is ITypeScriptMember)
                             && !(ObjectUnderCursor is ITypeScriptType)
                             && !(ObjectUnderCursor is ITypeScriptVariable)
                        )
                        )
                    {
                        // Reached when the object under the cursor is none of the nine accepted
                        // kinds. Examples of accepted kinds are namespace declarations, types,
                        // members, script functions and variables, compilation units, and
                        // TypeScript elements.
                        UnhandledExceptionManager.LogHandler("IsValid->!(_currentObjectUnderCursor is IType || _currentObjectUnderCursor is IMember || _currentObjectUnderCursor is ICompilationUnit)" + CurrentProjectFile.FullName);
                        messagePublished = true;
                        SetMessageIfEmpty(ref errorText, NoSelectionMessage);

                    }
                }
                else
                {
                    // When the multi-line lookup fails, selectedObjects is left as that call set
                    // it. It is then replaced by the code-model fallback below.
                    if (!GetSelectedObjects(selectedText, out selectedObjects))

                    {
                        UnhandledExceptionManager.LogHandler("IsValid->GetSelectedObjects == null: " + (CurrentProjectFile == null ? string.Empty : CurrentProjectFile.FullName));
                        
                        messagePublished = true;
                    }
                }

                if (ObjectUnderCursor is IField
            )
                {
                    // Fields that carry every bit of ExcludedModifierMask are routed to the
                    // fallback even when the lookup above succeeded.
                    if (((int)((IField)ObjectUnderCursor).Modifiers & ExcludedModifierMask) == ExcludedModifierMask)
                        messagePublished = true;
                }

                // A primary lookup without problems succeeds here. Everything after this point is
                // fallback.
                if (!messagePublished)
                    return true;

                // The single-line fallback asks the code model for the element at the cursor,
                // without publishing errors.
                if (selectedText.BottomLine == selectedText.TopLine)
                {
                    if (GetCodeElementUnderCursor(false, documentLanguage, ref errorText))
                        return true;
                }
                else if (!GetSelectedObjectsUsingCodeDom(selectedText, out selectedObjects))
                {
                    // When the multi-object code-model lookup also fails, the array is cleared and
                    // a single element at the cursor is tried. DocumentMembers then takes its
                    // single-object path.
                    UnhandledExceptionManager.LogHandler("IsValid->GetSelectedObjectsUsingCodeDom == null: " + (CurrentProjectFile == null ? string.Empty : CurrentProjectFile.FullName));
                    selectedObjects = null;
                    if (GetCodeElementUnderCursor(false, documentLanguage, ref errorText))
                        return true;
                    messagePublished = true;

                }
                else
                {
                    return true;
                }

                if (
                    (
                     selectedText != null
                     &&
topLine >= 1
                     &&
topLine <= 3
                    ))
                {

                    // This call refreshes the lookup state and errorText. Its result is then
                    // replaced by the project file.
                    GetObjectUnderCursor(false, out errorText);


                    ObjectUnderCursor = CurrentProjectFile;
                    return true;}

                // Reached only after every lookup has failed outside the first three lines.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(
("There is no code element selected in active window.")
);
                SetMessageIfEmpty(ref errorText, NoElementFoundMessage);
            }
            catch (Exception ex)
            {
                // An exception from any lookup is logged, and its message is added to the returned
                // error text. The method then returns false.
                UnhandledExceptionManager.LogExceptionHandler( "Error determining the current code element", ex);
                SetMessageIfEmpty(ref errorText, "Environment Integration error - Error occurred when determining selected code element: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Immutable pair of a summary and a details string, which are set once in the constructor
        /// and only exposed through read-only properties.
        /// </summary>
        private class ErrorReport
        {
            private string summary;
            private string details;

            public ErrorReport(string summary, string details)
            {
                this.summary = summary;
                this.details = details;
            }

            public string Summary
            {
                get { return summary; }
            }

            public string Details
            {
                get { return details; }
            }
        }
        
    }
}
