/*
 * Implements a Visual Studio command that gathers documentation maintenance items for a chosen
 * scope and shows them in a tool window pane. CommandFlags enables the command only when a
 * document window with an obtainable active document is in front. HandleCommand runs its steps in
 * a fixed order: check the environment and active document, make sure the lookup tables are ready,
 * show a wait dialog, detect the file's language, collect items from the solution, project, file
 * or open documents according to Scope, then sort them and hand them to ShowMaintenanceItems.
 * ShowMaintenanceItems marshals the items onto the user interface thread for the pane. Scope and
 * its assigned flag are shared state that is set before a run and reset after it.
 */
using Singletons;
using System.Linq;
using System;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using TalreLio.Core.ExceptionHandling;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace DocumentationMaintenance {
    internal class FindMissingDocumentationCommand : ActiveCodeDocument {
        /// <summary>
        /// Scope chosen for the next run; the main path of HandleCommand puts it back to
        /// RunState.Idle when it finishes.
        /// </summary>
        private RunState scope;
        /// <summary>
        /// True only when Scope has gone through its setter since the last completed run;
        /// HandleCommand reads it to decide whether to open the pane itself before collecting.
        /// </summary>
        private bool scopeAssigned;

        public FindMissingDocumentationCommand() {
            commandId = 8231u;
        }

        public RunState Scope {
            get {
                return scope;
            }
            // Any assignment sets the flag, including one that repeats the current value, so
            // HandleCommand then skips forwarding the scope to the pane.
            set {
                scope = value;
                scopeAssigned = true;
            }
        }

        /// <summary>
        /// The command is always reported as supported, so it stays visible, but it is enabled only
        /// when every check below passes.
        /// </summary>
        public override Microsoft.VisualStudio.OLE.Interop.OLECMDF CommandFlags() {
            {
                if (ApplicationObject == null) {
                    return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
                }
                // A tool window in front, such as Solution Explorer, leaves the command disabled
                // even if documents are open behind it.
                if (TalreLio.Core.Wrappers.DTEWrapper.GetActiveWindow((EnvDTE._DTE)ApplicationObject).Type !=
                    EnvDTE.vsWindowType.vsWindowTypeDocument) {
                    return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
                }
                try {
                    // Getting the active document can throw while the environment is busy; the
                    // catch below treats that the same as having no document.
                    if (TalreLio.Core.Wrappers.DTEWrapper.GetActiveDocument((EnvDTE._DTE)ApplicationObject) == null) {
                        return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
                    }
                }
                catch (System.Exception) {
                    return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
                }
                // Reached only with an application object, a document window in front and a
                // non-null active document.
                return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED | Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;
            }
        }

        public override void HandleCommand(System.IntPtr variantIn, System.IntPtr variantOut) {
            // Each early exit below logs its own reason and also warns the user through the
            // message service.
            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("FindMissingDocumentationCommand->Run...");
            if (ApplicationObject == null) {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("FindMissingDocumentationCommand->Run: Application is null");
                ((GrowlMessageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage("Environment Integration error - Application object is not accessible.");
                return;
            }
            // Fetched before the guarded section because the final step of the method closes its
            // wait dialog.
            HelpDocumentationBuilder helpBuilder = (HelpDocumentationBuilder)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(HelpDocumentationBuilder));
            try {
                // When Scope was not set through its setter, the current scope is forwarded to the
                // pane and the pane is shown before collection starts.
                if (!scopeAssigned) {
                    TalreLio.CodeObjectModel.Reflection.IPackageService packageService = (TalreLio.CodeObjectModel.Reflection.IPackageService)TalreLio.Core.Services.ServiceManager.Services.GetService(
                            typeof(TalreLio.CodeObjectModel.Reflection.IPackageService));
                    if (packageService != null) {
                        // The third argument true makes the Visual Studio shell create the tool
                        // window if it does not exist yet, so a null result here means the cast
                        // failed.
                        DocumentationMaintenancePane pane = (((TalreLio.GhostDoc.VsPackage)packageService.Package).FindToolWindow(typeof(DocumentationMaintenancePane), 0, true)) as
                            DocumentationMaintenancePane;
                        if (pane != null) {
                            pane.RunCommand(scope);
                            ErrorHandler.ThrowOnFailure((pane.Frame as
                                    Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame).Show());
                            // Pumps pending window messages so the pane can draw before the long
                            // synchronous work below.
                            Application.DoEvents();
                        }
                    }
                }
                // The three checks run in order because each later check reads a property of the
                // object the earlier one tested for null.
                if (TalreLio.Core.Wrappers.DTEWrapper.GetActiveDocument((EnvDTE._DTE)ApplicationObject) == null) {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(
                        "FindMissingDocumentationCommand->Run: Application ActiveDocument is null");
                    ((GrowlMessageService)TalreLio.Core.Services.ServiceManager.Services.GetService(
                            typeof(GrowlMessageService))).ShowWarningMessage(
                        "Documentation Maintenance actions are performed on an open file and you currently have no files open in the Visual Studio editor.");
                    return;
                }
                if (TalreLio.Core.Wrappers.DTEWrapper.GetActiveDocument((EnvDTE._DTE)ApplicationObject).ActiveWindow == null) {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(
                        "FindMissingDocumentationCommand->Run: Application ActiveWindow is null");
                    ((GrowlMessageService)TalreLio.Core.Services.ServiceManager.Services.GetService(
                            typeof(GrowlMessageService))).ShowWarningMessage(
                        "Environment Integration error - Active Window object is not accessible.");
                    return;
                }
                if (TalreLio.Core.Wrappers.DTEWrapper.GetActiveDocument((EnvDTE._DTE)ApplicationObject).ActiveWindow.Type !=
                    EnvDTE.vsWindowType.vsWindowTypeDocument) {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(
                        "FindMissingDocumentationCommand->Run: Application ActiveWindow type is not a document");
                    ((GrowlMessageService)TalreLio.Core.Services.ServiceManager.Services.GetService(
                            typeof(GrowlMessageService))).ShowWarningMessage(
                        "Environment Integration error - ActiveWindow type is not a document.");
                    return;
                }
            }
            catch (System.Exception exception) {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("FindMissingDocumentationCommand: ", exception);
                return;
            }
            // A false result from this check ends the run; the messages it shows, if any, are its
            // own.
            if (!ValidateActiveDocument(ApplicationObject)) {
                return;
            }
            try {
                LookupTables.IsReady();
            }
            catch (System.IO.FileNotFoundException) {
                AboutDialog aboutDialog = new AboutDialog();
                try {
                    aboutDialog.ShowDialog(GetWinWrapper());
                }
                finally {
                    if (aboutDialog != null) {
                        ((IDisposable)aboutDialog).Dispose();
                    }
                }
                return;
            }
            catch (System.Exception exception) {
                UnhandledExceptionManager.LogExceptionHandler("FindMissingDocumentationCommand: ", exception);
            }
            // The wait dialog is shown before collection starts and is closed by the last line of
            // the method, after every catch below has run.
            helpBuilder.ShowWaitDialog(GetWinWrapper());
            Application.DoEvents();
            EnvDTE.Document document = DocumentLocator.FindPeekDocument((EnvDTE._DTE)ApplicationObject);
            TalreLio.GhostDoc.CodeLanguage language = TalreLio.GhostDoc.CodeLanguage.Unknown;
            // The language name is compared against the C#, C++ and Basic constants first; the
            // script check runs only when none of them match.
            string languageName = document.Language;
            if (string.Equals(languageName, CSharpLanguageName)) {
                language = TalreLio.GhostDoc.CodeLanguage.CSharp;
            }
            else if (string.Equals(languageName, CppLanguageName)) {
                language = TalreLio.GhostDoc.CodeLanguage.CPlusPlus;
            }
            else if (string.Equals(languageName, BasicLanguageName)) {
                language = TalreLio.GhostDoc.CodeLanguage.Basic;
            }
            else if (IsScriptLanguage(document, document.Language)) {
                language = TalreLio.GhostDoc.CodeLanguage.Javascript;
            }
            else {
                // An unrecognized language ends the run here without collecting anything.
                return;
            }
            if (language == TalreLio.GhostDoc.CodeLanguage.Javascript) {
                // Only files detected as script are checked for minification; with no message
                // service available the run continues without asking.
                if (IsMinifiedScript()) {
                    GrowlMessageService messageService = (GrowlMessageService)TalreLio.Core.Services.ServiceManager.Services.GetService(
                        typeof(GrowlMessageService));
                    if (messageService != null) {
                        // Declining the question ends the run before any items are collected.
                        if (
                            !messageService.AskQuestion("It looks like this file is minified - are you sure you want to continue?",
                                TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName)) {
                            return;
                        }
                    }
                }
            }
            try {
                string objectUnderCursor;
                GetObjectUnderCursor(false, out objectUnderCursor);
                TalreLio.CodeObjectModel.Reflection.IStatusBarService statusBarService = (TalreLio.CodeObjectModel.Reflection.IStatusBarService)
                    TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IStatusBarService));
                // Progress is reported only when a status bar service exists; otherwise a null
                // monitor is passed to the collectors.
                TalreLio.CodeObjectModel.Reflection.IDoubleProgressMonitor progressMonitor = statusBarService != null ? statusBarService.ProgressMonitor : null;
                DocumentationMaintenanceService maintenanceService = (DocumentationMaintenanceService)TalreLio.Core.Services.ServiceManager.Services.GetService(
                    typeof(DocumentationMaintenanceService));
                System.Collections.Generic.IList<TalreLio.GhostDoc.DocumentationMaintenance.DocumentationMaintenanceItem> items = null;
                TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)
                    TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
                // Each scope value picks one collector, and all four get the same flag combination
                // and monitor. For any value outside these four cases, items stays null and
                // nothing is shown.
                switch (Scope) {
                    case RunState.Stopped:
                        items = maintenanceService.CollectFromSolution(projectService.CurrentOpenSolution, null,
                            HolderFlags.FirstFlag | HolderFlags.SecondFlag, progressMonitor);
                        break;
                    case RunState.Paused:
                        // The project and file scopes read the project file of the current
                        // document rather than the open solution.
                        items = maintenanceService.CollectFromProject(ActiveCodeDocument.CurrentProjectFile.Project,
                            null,
                            HolderFlags.FirstFlag | HolderFlags.SecondFlag, progressMonitor);
                        break;
                    case RunState.Idle:
                        items = maintenanceService.CollectFromFile(ActiveCodeDocument.CurrentProjectFile,
                            null,
                            HolderFlags.FirstFlag | HolderFlags.SecondFlag, progressMonitor);
                        break;
                    case RunState.Running:
                        items = maintenanceService.CollectFromOpenDocuments(projectService.CurrentOpenSolution, null,
                            HolderFlags.FirstFlag | HolderFlags.SecondFlag, progressMonitor);
                        break;
                }
                if (items != null) {
                    System.Collections.Generic.List<TalreLio.GhostDoc.DocumentationMaintenance.DocumentationMaintenanceItem> sortedItems = null;
                    switch (Scope) {
                        case RunState.Running:
                        case RunState.Stopped:
                            sortedItems = items
                                .OrderBy(item => item.Project)
                                .ThenBy(item => item.File)
                                .ThenBy(item => item.Line)
                                .ToList();
                            break;
                        case RunState.Paused:
                            sortedItems = items
                                .OrderBy(item => item.File)
                                .ThenBy(item => item.Line)
                                .ToList();
                            break;
                        case RunState.Idle:
                            sortedItems = items
                                .OrderBy(item => item.Line)
                                .ToList();
                            break;
                    }
                    // The sorted list is wrapped in a BindingList with change events raised, so a
                    // control bound to it is told when items are added or removed.
                    System.ComponentModel.BindingList<TalreLio.GhostDoc.DocumentationMaintenance.DocumentationMaintenanceItem> bindingList =
                        new System.ComponentModel.BindingList<TalreLio.GhostDoc.DocumentationMaintenance.DocumentationMaintenanceItem>(sortedItems);
                    bindingList.RaiseListChangedEvents = true;
                    ShowMaintenanceItems(bindingList);
                }
            }
            catch (TalreLio.GhostDoc.CorruptedConfigurationException configurationException) {
                ((GrowlMessageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(GrowlMessageService)))
                    .ShowErrorMessage(StringConcatenator.Concat(
                        configurationException.Message, string.Format(
                            "\r\n\r\n\t\t\t//Please exit all instances of Visual Studio and create a backup\r\n\t\t\t//copy of the file \"Configuration.gdc\" in the directory\r\n\t\t\t//\"{0}\".\r\n\r\n\t\t\t//Then delete the \".gdc\" file and start Visual Studio again\r\n\t\t\t//(a new \".gdc\" file will now be created automatically).\r\n\r\n\t\t\t//After that, you can compare the new file and your backup,\r\n\t\t\t//copy changes over the new file by importing the backup, etc.",
                            TalreLio.Core.Constants.ApplicationDirectory)));
            }
            catch (TalreLio.GhostDoc.DocCommentFormatException formatException) {
                // When there is an inner exception its message is appended after a colon and a
                // newline. For example, "Bad tag" with an inner "Unexpected end" becomes "Bad
                // tag:" followed by "Unexpected end" on the next line.
                string message = formatException.Message;
                if (formatException.InnerException != null) {
                    message = StringConcatenator.Concat(message, ":");
                    message = StringConcatenator.Concat(message, Environment.NewLine);
                    message = StringConcatenator.Concat(message,
                        formatException.InnerException.Message);
                }
                ((GrowlMessageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(GrowlMessageService)))
                    .ShowErrorMessage(message);
            }
            catch (System.IO.FileNotFoundException fileNotFoundException) {
                // The five arguments fill the five placeholders in order; the first is left as an
                // empty string, and a null file name or fusion log becomes an empty string.
                string format = "Error documenting {0}:\n{1}\n\nStack trace:{2}\n\nFile Name:{3}\n\nFusionLog:{4}\n";
                object[] arguments = new object[5];
                arguments[0] = "";
                arguments[1] = fileNotFoundException.Message;
                arguments[2] = fileNotFoundException.StackTrace;
                arguments[3] = fileNotFoundException.FileName ?? "";
                arguments[4] = fileNotFoundException.FusionLog ?? "";
                ErrorTracer.Report(format, arguments);
            }
            catch (System.Exception exception) {
                // Any other failure during collection is reported with only its message and stack
                // trace.
                ErrorTracer.Report("Error documenting {0}:\n{1}\n\nStack trace:{2}",
                    new object[] {
                "", exception.Message,
                exception.StackTrace
            });
            }
            // These three steps run after the collection either completed or failed in one of the
            // catches above, so the next run without a setter call starts from RunState.Idle and
            // the pane-forwarding path.
            scope = RunState.Idle;
            scopeAssigned = false;
            helpBuilder.CloseWaitDialog();
        }

        /// <summary>
        /// Shows the pane, creating it if needed, and adds the items to it. Every failure is logged
        /// and swallowed, so the caller never sees an exception from here.
        /// </summary>
        private void ShowMaintenanceItems(
            System.ComponentModel.BindingList<TalreLio.GhostDoc.DocumentationMaintenance.DocumentationMaintenanceItem> items) {
            try {
                TalreLio.CodeObjectModel.Reflection.IPackageService packageService = (TalreLio.CodeObjectModel.Reflection.IPackageService)
                    TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPackageService));
                if (packageService != null) {
                    TalreLio.GhostDoc.VsPackage package = (TalreLio.GhostDoc.VsPackage)packageService.Package;
                    DocumentationMaintenancePane pane =
                        package.FindToolWindow(typeof(DocumentationMaintenancePane), 0, true) as
                        DocumentationMaintenancePane;
                    if (pane != null) {
                        // ThrowOnFailure turns a failing result from Show into an exception, which
                        // the catch below logs before any items are added.
                        ErrorHandler.ThrowOnFailure((pane.Frame as
                                Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame).Show());
                        ((TalreLio.Core.Services.UserInterfaceInvokerService)TalreLio.Core.Services.ServiceManager.Services.GetService(
                                typeof(TalreLio.Core.Services.UserInterfaceInvokerService)))
                            .InvokeOnUserInterface(new TalreLio.Core.Services.UserInvocationHandler(delegate {
                                pane.AddDocumentationItems(ActiveCodeDocument.CurrentProjectFile, items);
                            }));
                    }
                }
            }
            catch (System.Exception exception) {
                // A missing invoker service or a pane error also ends up here and is only logged.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(exception);
            }
        }
    }
}
