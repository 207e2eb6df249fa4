using System;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Wrappers;

namespace DocumentationMaintenance
{
	/// <summary>
	/// Provides an implementation for the "SpellCheckCurrentFileCommand".
	/// </summary>
	internal class SpellCheckCommand : AddinAbstractCommand
	{
		/// <summary>
		/// Provides an implementation for the "SpellCheckCurrentFileCommand".
		/// </summary>
		public SpellCheckCommand()
		{
			// set the command id
			commandId = 8212u;
		}

		/// <summary>
		/// Gets the commands status.
		/// </summary>
		/// <returns>The commands status.</returns>
		public override OLECMDF CommandFlags()
		{
			// The command is visible but disabled unless DTE exists, the active window is a
			// document window with an active document, and the project service has an open
			// solution.
			{
				// get the dte object
				var application = ApplicationObject;

				// accesibility checks
				if (application == null)
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}

				if (DTEWrapper.GetActiveWindow(application).Type != vsWindowType.vsWindowTypeDocument)
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}

				// try
				try
				{
					// get the active project item
					if (DTEWrapper.GetActiveDocument(application) == null)
					{
						return OLECMDF.OLECMDF_SUPPORTED;
					}
				}
				catch (Exception)
				{
					// An exception while reading the active document disables the command instead
					// of propagating.
					return OLECMDF.OLECMDF_SUPPORTED;
				}

				var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

				if (projectService != null && projectService.CurrentOpenSolution != null)
				{
					return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
				}

				return OLECMDF.OLECMDF_SUPPORTED;
			}
		}

		/// <summary>
		/// Executes the implementation of the command.
		/// </summary>
		/// <param name="vaIn">The passed arguments.</param>
		/// <param name="vaOut">The returned arguments.</param>
		public override void HandleCommand(IntPtr vaIn, IntPtr vaOut)
		{
			// A missing file from IsReady shows the about dialog and aborts the command. Any other
			// exception is logged and the spell check still runs.
			try
			{
				LookupTables.IsReady();
			}
			catch (System.IO.FileNotFoundException)
			{
				using (var aboutDialog = new AboutDialog())
				{
					aboutDialog.ShowDialog(GetWinWrapper());
				}

				return;
			}
			catch (Exception exception)
			{
				var exceptionService = ((IHandledExceptionService)ServiceManager.Services.GetService(
					typeof(IHandledExceptionService)));

				exceptionService.LogExceptionHandler(exception);
			}

			try
			{
				// spell check the current file
				// get the currently selected projectitem
				string fullFileName = GetCurrentDocumentFullFileName();

				// The name is null when there is no text document, no project item or no
				// containing project; nothing happens then.
				if (fullFileName != null)
				{
					// check the extension of the current projectitem against the supported file types
					SpellCheckerService spellCheckerService =
						((SpellCheckerService)ServiceManager.Services.GetService(
						 	typeof(SpellCheckerService)));

					// Without the spell checker service the command does nothing and shows no
					// message.
					if (spellCheckerService != null)
					{
						// The checks run in this order: unsupported extension, excluded file,
						// excluded extension. Each shows its own warning and returns before the
						// tool window is opened.
						if (!spellCheckerService.SpellKernel.IsSupportedExtension(fullFileName))
						{
							((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage("This file extension is not supported.");

							return;
						}

						if (spellCheckerService.SpellKernel.ShouldIgnoreFile(fullFileName))
						{
							((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage("The file was excluded from spell checking.");

							return;
						}

						if (spellCheckerService.SpellKernel.ShouldIgnoreExtension(System.IO.Path.GetExtension(fullFileName)))
						{
							((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowWarningMessage("The file extension was excluded from spell checking.");

							return;
						}

						// show the spell checking tool window
						new ToolWindowCommand().HandleCommand(IntPtr.Zero, IntPtr.Zero);

						// check the spelling of the file
						new SpellingWorker(fullFileName).RunSafely();
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionService = ((IHandledExceptionService)ServiceManager.Services.GetService(
					typeof(IHandledExceptionService)));

				exceptionService.LogExceptionHandler(exception);
			}
		}

		#region private methods

		/// <summary>
		/// Gets a project file that is opened in a text editor.
		/// </summary>
		/// <returns>The project file; or <see langword="null"/>.</returns>
		private IProjectFile GetCurrentProjectFile()
		{
			// Returns null at the first step that fails: no document, not a text document, no
			// project item, no containing project, no open solution, no matching project, or a
			// project with no files. The project is looked up by UniqueName and the file by the
			// document's FullName.
			ProjectItem projectItem = null;
			EnvDTE.Project project = null;

			// get the current DTE object
			DTE2 application = ((AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService))).ApplicationObject;

			// get the active Window
			EnvDTE.Window window = DTEWrapper.GetActiveWindow(application);


			Document document = DocumentLocator.FindPeekDocument(application);

			if (document == null)
			{
				return null;
			}

			// Documents that do not expose a TextDocument object are rejected.
			if (!(document.Object("TextDocument") is TextDocument))
			{
				return null;
			}

			// An ArgumentException from ProjectItem is treated as having no item; other exceptions
			// propagate.
			try
			{
				projectItem = document.ProjectItem;
			}
			catch (ArgumentException)
			{ }

			if (projectItem == null)
			{
				return null;
			}

			// Any exception from ContainingProject is treated as having no project.
			try
			{
				project = projectItem.ContainingProject;
			}
			catch (Exception)
			{ }

			if (project == null)
			{
				return null;
			}

			var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

			IProject parentProject = null;

			if (projectService.CurrentOpenSolution != null)
			{
				// by the project's file, as the solution keys its projects
				parentProject = projectService.CurrentOpenSolution.Projects[project.FullName];
			}

			if (parentProject == null)
			{
				return null;
			}

			if (parentProject.ProjectFiles.Count == 0)
			{
				return null;
			}

			return parentProject.ProjectFiles[document.FullName];
		}

		/// <summary>
		/// Determines the full file name of the currently selected file.
		/// </summary>
		/// <returns>The full file name; or <see langword="null"/>.</returns>
		private string GetCurrentDocumentFullFileName()
		{
			// Applies the same checks as GetCurrentProjectFile up to the containing project, but
			// does not require that project to be in the open solution.
			ProjectItem projectItem = null;
			EnvDTE.Project project = null;

			// get the current DTE object
			DTE2 application = ((AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService))).ApplicationObject;

			// get the active Window
			EnvDTE.Window window = DTEWrapper.GetActiveWindow(application);


			Document document = DocumentLocator.FindPeekDocument(application);

			if (document == null)
			{
				return null;
			}

			if (!(document.Object("TextDocument") is TextDocument))
			{
				return null;
			}

			try
			{
				projectItem = document.ProjectItem;
			}
			catch (ArgumentException)
			{ }

			if (projectItem == null)
			{
				return null;
			}

			try
			{
				project = projectItem.ContainingProject;
			}
			catch (Exception)
			{ }

			if (project == null)
			{
				return null;
			}

			return document.FullName;
		}

		#endregion private methods
	}
}
