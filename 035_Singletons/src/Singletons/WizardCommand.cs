/*
 * Handles a fixed command ID, which is always reported as supported and enabled, and launches a
 * wizard through the automation object of the development environment when executed. Execute takes
 * that object from the ambience add-in service and picks a project with GetActiveProject. It then
 * fills a seven-slot context array and launches the wizard with a template path from
 * WizardTemplateProvider. Failures are reported through the handled-exception service instead of
 * being thrown, except memory exceptions.
 */
namespace Singletons
{
	#region Using Directives

	using System;
	using System.IO;
	using EnvDTE;
	using Microsoft.VisualStudio.OLE.Interop;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;

	#endregion

	/// <summary>
	/// Command that launches the add item wizard for the active project.
	/// </summary>
	internal sealed class WizardCommand : CommandStatusHandler
	{
		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="WizardCommand"/> class.
		/// </summary>
		public WizardCommand()
		{
			this.CommandId = 8726;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the command status.
		/// </summary>
		/// <returns>
		/// Always OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED.
		/// </returns>
		public override OLECMDF GetStatus()
		{
			{
				return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="inParam">The input param.</param>
		/// <param name="outParam">The out param.</param>
		public override void Execute(IntPtr inParam, IntPtr outParam)
		{
			try
			{
				// If this service is missing or of another type, Execute does nothing.
				IAmbienceAddInService ambienceAddInService = ServiceManager.Services.GetService(typeof (IAmbienceAddInService)) as IAmbienceAddInService;

				if (ambienceAddInService != null)
				{
					_DTE dte = ambienceAddInService.ApplicationObject;
					Project project = GetActiveProject(dte);

					object[] contextParams = new object[7];
					contextParams[0] = "{0F90E1D1-4999-11D1-B6D1-00A0C90F2744}";
					contextParams[1] = project.Name;
					contextParams[2] = project.ProjectItems;
					contextParams[3] = Path.GetDirectoryName(project.FullName);
					contextParams[5] = dte.Solution.Properties.Item("Name");
					contextParams[6] = false;

					// customParams refers to the same array. It is passed by ref, so LaunchWizard
					// may replace it.
					object[] customParams = contextParams;

					string templateFilePath = WizardTemplateProvider.GetTemplateFilePath(dte, project);

					try
					{
						dte.LaunchWizard(templateFilePath, ref customParams);
					}
					catch (Exception)
					{
						IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
						// Logs the template path, writing null when none was found, then rethrows
						// so the outer handler reports the exception as well.
						handledExceptionService.LogHandler("dteInstance.LaunchWizard, templateFilePath: " + (templateFilePath == null ? "null" : templateFilePath));
						throw;
					}
				}
			}
			catch (InsufficientMemoryException)
			{
				// Memory exceptions are rethrown unchanged. These clauses must come before catch
				// (Exception), or the compiler rejects them.
				throw;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(ex);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Prefers the first selected project and otherwise falls back to the solution's first
		/// project, since DTE collections are indexed from 1. For example, with nothing selected
		/// and three projects it returns Item(1). Returns null when neither source yields a
		/// project, after logging any automation error.
		/// </summary>
		private Project GetActiveProject(_DTE dte)
		{
			Array activeSolutionProjects = null;

			try
			{
				// Read inside its own try, so a failure here still lets the solution fallback run.
				activeSolutionProjects = dte.ActiveSolutionProjects as Array;
			}
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(ex);
			}

			try
			{
				if (activeSolutionProjects != null)
				{
					if (activeSolutionProjects.Length > 0)
					{
						Project project = activeSolutionProjects.GetValue(0) as Project;
						return project;
					}
				}

				if (dte.Solution != null)
				{
					if (dte.Solution.Projects != null)
					{
						if (dte.Solution.Projects.Count > 0)
						{
							return dte.Solution.Projects.Item(1);
						}
					}
				}
			}
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(ex);
			}

			return null;
		}

		#endregion
	}
}
