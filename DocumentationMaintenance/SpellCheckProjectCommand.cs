using System;
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Wrappers;

namespace DocumentationMaintenance
{
	/// <summary>
	/// Provides an implementation for the "SpellCheckProjectCommand".
	/// </summary>
	internal class SpellCheckProjectCommand : AddinAbstractCommand
	{
		/// <summary>
		/// Provides an implementation for the "SpellCheckProjectCommand".
		/// </summary>
		public SpellCheckProjectCommand()
		{
			// set the command id
			commandId = 8213u;
		}

		/// <summary>
		/// Gets the commands status.
		/// </summary>
		/// <returns>The commands status.</returns>
		public override OLECMDF CommandFlags()
		{
			// Enabled only when a solution is open and the document's project is found in it.
			{
				var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

				if (projectService != null && projectService.CurrentOpenSolution != null)
				{
					if (GetCurrentProject() != null)
					{
						return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
					}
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
			// A missing file from IsReady shows the about dialog and aborts. Any other exception
			// is logged and the check continues.
			try
			{
				LookupTables.IsReady();
			}
			catch(System.IO.FileNotFoundException)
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

			// spell check project
			try
			{
				// show the spell checking tool window
				new ToolWindowCommand().HandleCommand(IntPtr.Zero, IntPtr.Zero);

				// The tool window has already been shown at this point, so it opens even when the
				// service is missing or no files are checked.
				SpellCheckerService spellCheckerService = (SpellCheckerService)ServiceManager.Services.GetService(
						typeof(SpellCheckerService));

				// get the files of the current project
				ICollection<string> projectFiles = GetProjectFiles();

				if (projectFiles != null && spellCheckerService != null)
				{
					// If a worker throws, the loop stops, the remaining files go unchecked and the
					// exception is logged once.
					foreach (string filePath in projectFiles)
					{
						// Skipped files are passed over silently, unlike in the current-file
						// command, which warns.
						if (!spellCheckerService.ShouldSkipFile(filePath))
						{
							new SpellingWorker(filePath).RunSafely();
						}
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
		/// Gets the files of the active <see cref="IProject"/>.
		/// </summary>
		/// <returns>An <see cref="ICollection{T}"/> containing the active <see cref="IProject"/>'s files.</returns>
		private ICollection<string> GetProjectFiles()
		{
			// Never returns null: the list is empty when there is no current project or its file
			// list is null or empty.
			ICollection<string> projectFiles = new List<string>();

			var currentProject = GetCurrentProject();

			if (currentProject != null)
			{
				var projectFileQueue = currentProject.ProjectFiles;

				if (projectFileQueue != null)
				{
					// Count is read once before the loop.
					for (int len = projectFileQueue.Count, i = 0; i < len; i++)
					{
						var projectFile = projectFileQueue[i];

						projectFiles.Add(projectFile.FullName);
					}
				}
			}

			return projectFiles;
		}

		/// <summary>
		/// Gets the active <see cref="IProject"/>.
		/// </summary>
		/// <returns>The active project; or <see langword="null"/>.</returns>
		private IProject GetCurrentProject()
		{
			// The project is reached through the document from FindPeekDocument. This returns null
			// without an open text document that belongs to a project, or when no solution is
			// open.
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

			var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

			if (projectService.CurrentOpenSolution != null)
			{
				return projectService.CurrentOpenSolution.Projects[project.FullName];
			}

			return null;
		}
		#endregion
	}
}
