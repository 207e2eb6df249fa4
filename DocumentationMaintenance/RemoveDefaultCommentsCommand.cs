/*
 * Implements an editor command that gathers documentation items across a chosen scope and shows
 * them, sorted, in the documentation maintenance tool window. CommandFlags enables the command
 * only when a document window is active. HandleCommand validates the editor state, works out the
 * document's language and then asks the maintenance service to collect items. The scope comes from
 * removalScope, which SetScope fills in before the run. ShowAdvancedRemovalResultsWindow then
 * hands the items to the pane on the UI thread, and HandleCommand resets the scope and the
 * doAdvanced flag so the next run starts over at file scope.
 */
using Singletons;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Wrappers;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.DocumentationMaintenance;
using TalreLio.CodeObjectModel.Reflection;

namespace DocumentationMaintenance
{
	internal class RemoveDefaultCommentsCommand : ActiveCodeDocument
	{
		/// <summary>
		/// Chooses which collection call HandleCommand makes: Stopped means the whole solution,
		/// Paused the current project, Idle the current file and Running the open documents. It
		/// reverts to Idle after every run.
		/// </summary>
		private RunState removalScope;

		/// <summary>
		/// Set only by SetScope and cleared at the end of HandleCommand. While it is false,
		/// HandleCommand first opens the maintenance pane and calls its UndoCommand with the
		/// current scope.
		/// </summary>
		private bool doAdvanced;

		public RemoveDefaultCommentsCommand()
		{
			// Assigns the inherited command identifier for this command.
			commandId = 8230u;
		}

		/// <summary>
		/// Because HandleCommand resets the scope, this returns Idle between runs unless SetScope
		/// was called after the last run.
		/// </summary>
		public RunState GetScope()
		{
			return removalScope;
		}

		/// <summary>
		/// Also marks the next HandleCommand run as advanced, which skips the pane preparation
		/// step.
		/// </summary>
		public void SetScope(RunState removalScope)
		{
			this.removalScope = removalScope;
			doAdvanced = true;
		}

		/// <summary>
		/// Reports the command as enabled only when the application object exists, a window is
		/// active, that window is a document window and the active document can be read without
		/// throwing. In every other case the command is supported but disabled.
		/// </summary>
		public override OLECMDF CommandFlags()
		{
			{
				if (ApplicationObject == null)
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}
				if (DTEWrapper.GetActiveWindow (ApplicationObject) == null)
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}
				vsWindowType observedtype = DTEWrapper.GetActiveWindow (ApplicationObject).Type;

				if (observedtype != vsWindowType.vsWindowTypeDocument )
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}
	            try
	            {
	                if(DTEWrapper.GetActiveDocument(ApplicationObject) == null)
	                    return OLECMDF.OLECMDF_SUPPORTED;
	            }
	            catch (Exception)
	            {
	                return OLECMDF.OLECMDF_SUPPORTED;
	            }
	            return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
			}
		}


		public override void HandleCommand(IntPtr variantIn, IntPtr variantOut)
		{
			UnhandledExceptionManager.LogHandler("RemoveDefaultCommentsCommand->Run...");
			if (ApplicationObject == null)
			{
				UnhandledExceptionManager.LogHandler(
					"RemoveDefaultCommentsCommand->Run: Application is null");
				((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage(
					"Environment Integration error - Application object is not accessible.");
				return;
			}
			try
			{
				// Runs when the command is invoked without SetScope. It finds instance 0 of the
				// pane (the final true lets it be created) and passes it the current scope before
				// the collection starts.
				if (!doAdvanced)
				{
					IPackageService packageService = (IPackageService)
						ServiceManager.Services.GetService(typeof(IPackageService));

					if (packageService != null)
					{
						VsPackage package = (VsPackage)packageService.Package;

                        var page = package.FindToolWindow(typeof(DocumentationMaintenancePane), 0, true) as DocumentationMaintenancePane;
                        if(page != null)
                        {
                            page.UndoCommand(removalScope);
                            ErrorHandler.ThrowOnFailure((page.Frame as IVsWindowFrame).Show());
                            // Lets pending window messages run so the newly shown pane can paint
                            // before the collection, which may take a long time, blocks this
                            // thread.
                            System.Windows.Forms.Application.DoEvents();
                        }
					}
				}

				// Each guard logs the failure, shows a warning and stops the command. An exception
				// in any of these checks is logged and also ends the run.
				if (DTEWrapper.GetActiveDocument(ApplicationObject) == null)
				{
					UnhandledExceptionManager.LogHandler(
						"RemoveDefaultCommentsCommand->Run: Application ActiveDocument is null");
					((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage(
						"Documentation Maintenance actions are performed on an open file and you currently have no files open in the Visual Studio editor.");
					return;
				}
				if (DTEWrapper.GetActiveDocument(ApplicationObject).ActiveWindow == null)
				{
					UnhandledExceptionManager.LogHandler(
						"RemoveDefaultCommentsCommand->Run: Application ActiveWindow is null");
					((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage(
						"Environment Integration error - Active Window object is not accessible.");
					return;
				}
				if (DTEWrapper.GetActiveDocument (ApplicationObject).ActiveWindow.Type != vsWindowType.vsWindowTypeDocument )
				{
					UnhandledExceptionManager.LogHandler(
						"RemoveDefaultCommentsCommand->Run: Application ActiveWindow type is not a document");
					((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage(
						"Environment Integration error - ActiveWindow type is not a document.");
					return;
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("RemoveDefaultCommentsCommand: ", ex);
				return;
			}
			if (!ValidateActiveDocument(ApplicationObject))
			{
				return;
			}
            try
            {
                // A missing file here shows the about dialog and stops the command. Any other
                // exception is only logged, and the command goes on.
                LookupTables.IsReady();
            }
            catch (FileNotFoundException)
            {
                using (AboutDialog dialog = new AboutDialog())
                {
                    dialog.ShowDialog(GetWinWrapper());
                }
                return;
            }
            catch(Exception e)
            {
                UnhandledExceptionManager.LogExceptionHandler("RemoveDefaultCommentsCommand", e);
            }

            Document doc = DocumentLocator.FindPeekDocument(ApplicationObject);
			// Maps the document's language name to a CodeLanguage value. Anything unmatched is
			// tried as a script language, and the command stops silently if that check fails too.
			CodeLanguage language = CodeLanguage.Unknown;
		    string activeDocumentLanguage = doc.Language;

		    if (activeDocumentLanguage == CppLanguageName)
		    {
		        language = CodeLanguage.CPlusPlus;
		    }
		    else if (activeDocumentLanguage == CSharpLanguageName)
		    {
		        language = CodeLanguage.CSharp;
		    }
		    else if (activeDocumentLanguage == BasicLanguageName)
		    {
		        language = CodeLanguage.Basic;
		    }

		    if (language == CodeLanguage.Unknown)
			{
				if (!IsScriptLanguage(doc, doc.Language))
				{
					return;
				}
				language = CodeLanguage.Javascript;
			}
			// For scripts that look minified, the user must confirm. If no message service is
			// available, the command goes on without asking.
			if (language == CodeLanguage.Javascript && IsMinifiedScript())
			{
				GrowlMessageService messageService = (GrowlMessageService)
					ServiceManager.Services.GetService(typeof(GrowlMessageService));

				if (messageService != null)
				{
					if (!messageService.AskQuestion("It looks like this file is minified - are you sure you want to continue?", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
					{
						return;
					}
				}
			}
            LoadMscorlibReferences();
			try
			{
				string objectName;
				bool hasChanged = GetObjectUnderCursor(false, out objectName);

                IStatusBarService statusBar = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));

                // The monitor is null when no status bar service exists, and it is passed to the
                // collection call as it is.
                IDoubleProgressMonitor monitor = statusBar != null ? statusBar.ProgressMonitor : null;

                DocumentationMaintenanceService removalService = (DocumentationMaintenanceService)ServiceManager.Services.GetService(typeof(DocumentationMaintenanceService));

                IList<DocumentationMaintenanceItem> results = null;

				IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				// Every scope passes the same flag combination and a null second argument, so only
				// the collection target differs. A scope outside these four cases leaves results
				// null, and nothing is shown.
				switch (this.removalScope)
				{
                    case RunState.Stopped:
						results = removalService.CollectFromSolution(projectService.CurrentOpenSolution, null, HolderFlags.FourthFlag |
														HolderFlags.FifthFlag, monitor);
						break;
					case RunState.Paused:
						results = removalService.CollectFromProject(CurrentProjectFile.Project, null, HolderFlags.FourthFlag |
														HolderFlags.FifthFlag, monitor);
						break;
					case RunState.Idle:
						results = removalService.CollectFromFile(CurrentProjectFile, null, HolderFlags.FourthFlag |
														HolderFlags.FifthFlag, monitor);
						break;
					case RunState.Running:
						results = removalService.CollectFromOpenDocuments(projectService.CurrentOpenSolution, null, HolderFlags.FourthFlag |
                                                        HolderFlags.FifthFlag, monitor);

						break;
				}

                if (results != null)
                {
                    List<DocumentationMaintenanceItem> items = null;
                    // The sort depth follows the scope. Solution and open-document results can
                    // span projects, so they sort by project, file and line. For example, (P2,
                    // a.cs, 5) and (P1, b.cs, 9) come out with P1 first. Project results sort by
                    // file and line, and file results by line alone.
                    switch (this.removalScope)
                    {
                        case RunState.Running:
                        case RunState.Stopped:
                            items = results.OrderBy(a => a.Project).ThenBy(a => a.File).ThenBy(a => a.Line).ToList();
                            break;
                        case RunState.Paused:
                            items = results.OrderBy(a => a.File).ThenBy(a => a.Line).ToList();
                            break;
                        case RunState.Idle:
                            items = results.OrderBy(a => a.Line).ToList();
                            break;
                    }

                    // The binding list is built with change notifications turned on, so the pane
                    // can see later edits to the list.
                    var bindingResults = new BindingList<DocumentationMaintenanceItem>(items);
                    bindingResults.RaiseListChangedEvents = true;

                    ShowAdvancedRemovalResultsWindow(bindingResults);
                }
			}
            catch (CorruptedConfigurationException ex)
            {
                // Adds instructions to the error message that name the application directory where
                // the configuration file lives.
                var configFolder = TalreLio.Core.Constants.ApplicationDirectory;
                ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowErrorMessage(ex.Message +
                    String.Format("\r\n\r\nPlease exit all instances of Visual Studio and create a backup\r\ncopy of the file \"Configuration.gdc\" in the directory\r\n\"{0}\"." +
                    "\r\n\r\nThen delete the \".gdc\" file and start Visual Studio again" +
                    "\r\n(a new \".gdc\" file will now be created automatically).\r\n\r\nAfter that, you can compare the new file and your backup,\r\ncopy changes over the new file by importing the backup, etc.", configFolder));
            }
            catch (DocCommentFormatException ex)
            {
                // Appends the inner exception's text after a colon and a newline. For example,
                // "Bad format" with inner "Missing tag" becomes "Bad format:" then "Missing tag"
                // on the next line.
                string message = ex.Message;
                if (ex.InnerException != null)
                {
                    message += ":";
                    message += Environment.NewLine;
                    message += ex.InnerException.Message;
                }
                ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowErrorMessage(message);
            }
            catch (FileNotFoundException ex)
            {
                var msg = "Error documenting {0}:" +
                           "\n{1}\n\nStack trace:{2}\n\nFile Name:{3}\n\nFusionLog:{4}\n";

                // Writes the failure to the console only. The first placeholder is always an empty
                // string, and missing file name or fusion log values print as empty.
                Console.WriteLine(msg, "", ex.Message, ex.StackTrace, ex.FileName ?? "", ex.FusionLog ?? "");
            }
            catch (Exception ex)
            {
                var msg = "Error documenting {0}:" +
                           "\n{1}\n\nStack trace:{2}";

                Console.WriteLine(msg, "", ex.Message, ex.StackTrace);
                
            }
            // Runs after every path that reaches the end of the method, including the caught
            // exceptions. This way a later invocation without SetScope uses file scope and the
            // pane preparation step again.
            removalScope = RunState.Idle;
            doAdvanced = false;
		}

	    /// <summary>
	    /// Shows the maintenance pane and loads the sorted items into it. It looks up the pane the
	    /// same way the pane preparation step does and creates it if needed.
	    /// </summary>
	    private void ShowAdvancedRemovalResultsWindow(BindingList<DocumentationMaintenanceItem> f)
	    {
	        try
	        {
	            IPackageService packageService = (IPackageService)
	                ServiceManager.Services.GetService(typeof(IPackageService));
	            if (packageService != null)
	            {
	                VsPackage package = (VsPackage)packageService.Package;

	                var page = package.FindToolWindow(typeof(DocumentationMaintenancePane), 0, true) as DocumentationMaintenancePane;
	                if (page != null)
	                {
	                    // The frame is shown first. The item update is then sent through the UI
	                    // invoker service, so the binding list is handed to the pane on the user
	                    // interface thread together with the current project file.
	                    ErrorHandler.ThrowOnFailure((page.Frame as IVsWindowFrame).Show());
	                    ((UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService)))
	                        .InvokeOnUserInterface(() => page.UpdateDocumentationItems(CurrentProjectFile, f));
	                }

	            }
	        }
	        catch (Exception exception)
	        {
	            // Any failure while finding, showing or filling the pane is logged and swallowed,
	            // so HandleCommand still resets its state afterwards.
	            UnhandledExceptionManager.LogExceptionHandler(exception);
	        }
	    }
	}
}
