/*
 * Collects documentation maintenance items for a chosen scope (the whole solution, one project,
 * the current file or all open documents) and shows them in the Documentation Maintenance tool
 * window inside Visual Studio. CommandFlags enables the command only while a document window is
 * active. HandleCommand validates the environment and the document language, optionally asks about
 * minified scripts, and then collects and sorts items through DocumentationMaintenanceService. It
 * passes the sorted list to ReadOnlyResultWindow, which shows the pane and fills it on the UI
 * thread. SetScope and HandleCommand share currentScope and isMinifiedOpened, and a run that
 * reaches its end resets both.
 */
using Singletons;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Wrappers;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.DocumentationMaintenance;
using TalreLio.GhostDoc.Platform;
using IProjectService = TalreLio.CodeObjectModel.Reflection.IProjectService;
using IStatusBarService = TalreLio.CodeObjectModel.Reflection.IStatusBarService;

namespace DocumentationMaintenance
{
	internal class SyncWithMemberSignatureCommand : ActiveCodeDocument
	{
		/// <summary>
		/// Picks the collection method in HandleCommand: Stopped means the solution, Paused the
		/// project, Idle the file and Running the open documents. It keeps the enum default until
		/// SetScope is called and is set back to Idle at the end of a completed run.
		/// </summary>
		private RunState currentScope;
		/// <summary>
		/// True only after SetScope. While it is false, HandleCommand first shows the pane and
		/// calls RedoCommand with the current scope before collecting.
		/// </summary>
		private bool isMinifiedOpened;

		public SyncWithMemberSignatureCommand()
		{
			commandId = 8232u;
		}

		public RunState GetScope()
		{
			return currentScope;
		}

		public void SetScope(RunState value)
		{
			currentScope = value;
			// Setting the flag here makes the next HandleCommand skip the RedoCommand step.
			isMinifiedOpened = true;
		}

		/// <summary>
		/// Reports the command as supported but disabled unless an application object, an active
		/// document-type window and an active document all exist.
		/// </summary>
		public override OLECMDF CommandFlags()
		{
			{
				if (ApplicationObject == null)
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}

				if (DTEWrapper.GetActiveWindow(ApplicationObject) == null || DTEWrapper.GetActiveWindow(ApplicationObject).Type != vsWindowType.vsWindowTypeDocument)
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}

				// Looking up the active document can throw, so any failure is treated the same as
				// having no document: the command stays disabled.
				try
				{
					if (DTEWrapper.GetActiveDocument(ApplicationObject) == null)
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
		}

		/// <summary>
		/// Runs a fixed sequence: environment checks, document validation, a lookup-table check,
		/// language detection, an optional minified prompt, then collection, sorting and display.
		/// Each early return before the final reset leaves currentScope and isMinifiedOpened
		/// unchanged.
		/// </summary>
		public override void HandleCommand(IntPtr input, IntPtr output)
		{
			UnhandledExceptionManager.LogHandler("SyncWithMemberSignatureCommand->Run...");

			if (ApplicationObject == null)
			{
				UnhandledExceptionManager.LogHandler("SyncWithMemberSignatureCommand->Run: Application is null");
				((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage("Environment Integration error - Application object is not accessible.");
				return;
			}


			try
			{
				if (!isMinifiedOpened)
				{

					var packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
					if (packageService != null)
					{
						var frame = ((VsPackage)packageService.Package).FindToolWindow(typeof(DocumentationMaintenancePane), 0, true) as DocumentationMaintenancePane;
						if (frame != null)
						{
							// Runs only when SetScope was not called beforehand. The pane is found
							// or created (the true argument) and asked to redo with the current
							// scope.
							frame.RedoCommand(currentScope);

							IVsWindowFrame f = frame.Frame as IVsWindowFrame;
							// ThrowOnFailure turns a failing HRESULT from Show into an exception,
							// which the catch below logs before the command stops.
							int result = ErrorHandler.ThrowOnFailure(f.Show());
						}
					}
				}

				// Each of these checks shows its own warning and stops the command, so the user
				// learns which part of the editor state is missing.
				if (DTEWrapper.GetActiveDocument(ApplicationObject) == null)
				{
					UnhandledExceptionManager.LogHandler("SyncWithMemberSignatureCommand->Run: Application ActiveDocument is null");
					((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage("Documentation Maintenance actions are performed on an open file and you currently have no files open in the Visual Studio editor.");
					return;
				}

				if (DTEWrapper.GetActiveDocument(ApplicationObject).ActiveWindow == null)
				{
					UnhandledExceptionManager.LogHandler("SyncWithMemberSignatureCommand->Run: Application ActiveWindow is null");
					((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage("Environment Integration error - Active Window object is not accessible.");
					return;
				}

				if (DTEWrapper.GetActiveDocument(ApplicationObject).ActiveWindow.Type != vsWindowType.vsWindowTypeDocument)
				{
					UnhandledExceptionManager.LogHandler("SyncWithMemberSignatureCommand->Run: Application ActiveWindow type is not a document");
					((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage("Environment Integration error - ActiveWindow type is not a document.");
					return;
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("SyncWithMemberSignatureCommand: ", ex);
				return;
			}

			if (!ValidateActiveDocument(ApplicationObject))
			{
				return;
			}

			try
			{
				// A FileNotFoundException here shows the AboutDialog and ends the command. Any
				// other exception is only logged, and the run continues.
				LookupTables.IsReady();
			}
			catch (FileNotFoundException)
			{
				using (var license = new AboutDialog())
				{
					DialogResult result = license.ShowDialog(GetWinWrapper());
				}
				return;
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("SyncWithMemberSignatureCommand: ", ex);
			}

			Document activeDocument = DocumentLocator.FindPeekDocument(ApplicationObject);

			// The default is always overwritten below. A language outside the three named ones and
			// outside script languages returns without collecting anything.
			CodeLanguage language = CodeLanguage.CSharp;
			string languageName = activeDocument.Language;

			if (string.Equals(languageName, CSharpLanguageName))
			{
				language = CodeLanguage.CSharp;
			}
			else if (string.Equals(languageName, BasicLanguageName))
			{
				language = CodeLanguage.Basic;
			}
			else if (string.Equals(languageName, CppLanguageName))
			{
				language = CodeLanguage.CPlusPlus;
			}
			else if (IsScriptLanguage(activeDocument, activeDocument.Language))
			{
				// Unknown marks a script document, and only this value triggers the minified-file
				// question below.
				language = CodeLanguage.Unknown;
			}
			else
			{
				return;
			}

			if (language == CodeLanguage.Unknown)
			{
				if (IsMinifiedScript())
				{
					var service = (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
					// If the service is missing, no question is asked and the run goes on.
					// Answering no cancels the run before any collection.
					if (service != null && !service.AskQuestion(
						"It looks like this file is minified - are you sure you want to continue?",
						GhostDoc.VersionIndependentName))
					{
						return;
					}
				}
			}

			try
			{
				string message;
				bool successful = GetObjectUnderCursor(false, out message);

				var statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
				IDoubleProgressMonitor progressMonitor = null;
				if (statusBarService != null)
				{
					progressMonitor = statusBarService.ProgressMonitor;
				}

				var docMaintenance = (DocumentationMaintenanceService)ServiceManager.Services.GetService(typeof(DocumentationMaintenanceService));

				IList<DocumentationMaintenanceItem> allItems = null;

				var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

				// All four collectors take a null region collection and HolderFlags.ThirdFlag, so
				// only the scope changes the result. A value outside these four cases leaves
				// allItems null.
				switch (GetScope())
				{
					case RunState.Stopped:

						allItems = docMaintenance.CollectFromSolution(projectService.CurrentOpenSolution, (RegionCollection)null,
							HolderFlags.ThirdFlag,
							progressMonitor);
						break;
					case RunState.Paused:
						allItems = docMaintenance.CollectFromProject(CurrentProjectFile.Project, (RegionCollection)null, HolderFlags.ThirdFlag, progressMonitor);
						break;
					case RunState.Idle:
						allItems = docMaintenance.CollectFromFile(CurrentProjectFile, (RegionCollection)null, HolderFlags.ThirdFlag, progressMonitor);
						break;
					case RunState.Running:
						allItems = docMaintenance.CollectFromOpenDocuments(projectService.CurrentOpenSolution, null, HolderFlags.ThirdFlag, progressMonitor);
						break;
				}

				// Both switches cover the same four scopes, so allItemsSorted is always set
				// whenever allItems is non-null.
				if (allItems != null)
				{
					List<DocumentationMaintenanceItem> allItemsSorted = null;
					switch (GetScope())
					{
						case RunState.Running:
						case RunState.Stopped:
							// Multi-project scopes sort by project, then file, then line. For
							// example, items (B, a.cs, 5) and (A, z.cs, 1) come out as A before B.
							allItemsSorted = allItems.OrderBy(item => item.Project)
							.ThenBy(item => item.File)
							.ThenBy(item => item.Line).ToList();
							break;
						case RunState.Paused:
							allItemsSorted = allItems.OrderBy(item => item.File).ThenBy(item => item.Line).ToList();
							break;

						case RunState.Idle:
							// The file scope holds items from a single file, so sorting by line
							// alone is enough.
							allItemsSorted = allItems.OrderBy(item => item.Line).ToList();
							break;
					}
					var list = new BindingList<DocumentationMaintenanceItem>(allItemsSorted);
					// AllowEdit lets the pane's bound grid edit the items in place.
					list.AllowEdit = true;
					var dataSource = list;

					ReadOnlyResultWindow(dataSource);
				}
			}
			catch (CorruptedConfigurationException ex)
			{
				((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowErrorMessage(string.Concat(ex.Message, "\r\n\r\n") +
					string.Format(
						"\t\t\t//Please exit all instances of Visual Studio and create a backup\r\n\t\t\t//copy of the file \"Configuration.gdc\" in the directory\r\n\t\t\t//\"{0}\".\r\n\r\n\t\t\t//Then delete the \".gdc\" file and start Visual Studio again\r\n\t\t\t//(a new \".gdc\" file will now be created automatically).\r\n\r\n\t\t\t//After that, you can compare the new file and your backup,\r\n\t\t\t//copy changes over the new file by importing the backup, etc.",
						TalreLio.Core.Constants.ApplicationDirectory));
			}
			catch (DocCommentFormatException ex)
			{
				// Adds the inner exception's message after a colon on a new line, so the user sees
				// both causes in one dialog.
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
				// The file name and fusion log can be null and are replaced by empty strings. The
				// first placeholder is always filled with an empty string.
				var message = string.Format(
					"Error documenting {0}:\n{1}\n\nStack trace:{2}\n\nFile Name:{3}\n\nFusionLog:{4}\n",
					"",
					ex.Message,
					ex.StackTrace,
					ex.FileName ?? "",
					ex.FusionLog ?? "");
				UnhandledExceptionManager.LogHandler(message);
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogHandler(string.Format("Error documenting {0}:\n{1}\n\nStack trace:{2}",
					"",
					ex.Message,
					ex.StackTrace));
			}

			// This is reached after a successful run and after any of the caught exceptions above.
			// Resetting here makes the next invocation default to the file scope and run
			// RedoCommand again.
			currentScope = RunState.Idle;
			isMinifiedOpened = false;
		}

		/// <summary>
		/// Finds or creates the maintenance pane, shows it, then marshals RemoveDocumentationItems
		/// onto the UI thread with the current project file and the sorted list. Any failure,
		/// including a missing pane, is logged and not shown to the user.
		/// </summary>
		private void ReadOnlyResultWindow(BindingList<DocumentationMaintenanceItem> dataSource)
		{
			try
			{
				var packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
				if (packageService != null)
				{
					var frame = ((VsPackage)packageService.Package).FindToolWindow(typeof(DocumentationMaintenancePane), 0, true) as DocumentationMaintenancePane;
					if (frame != null)
					{
						var f = frame.Frame as IVsWindowFrame;
						ErrorHandler.ThrowOnFailure(f.Show());

						((UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService))).InvokeOnUserInterface(() => frame.RemoveDocumentationItems(CurrentProjectFile, dataSource));
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
	}
}
