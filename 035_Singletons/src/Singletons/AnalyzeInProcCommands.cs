/*
 * Two Visual Studio menu command handlers run code analysis: AnalyzeFileCommand on the file shown
 * in the active window, and AnalyzeSolutionCommand on the whole open solution. Every method looks
 * up its collaborators from ServiceManager.Services each time it is called. GetStatus returns
 * OLECMDF flags that decide whether a menu item is hidden, visible but disabled, or enabled. The
 * commands find each other by id through CommandHostService: the file command checks the command
 * registered as 8707, and the solution command checks the one registered as 8738, so each is
 * disabled while the other's IsAnalyzing is true.
 */
using System;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using MessageService = TalreLio.Core.Services.MessageService;

namespace Singletons
{
	/// <summary>
	/// Command 8802, enabled only when the active window's caption is accepted as a supported
	/// project file. While enabled, its menu text names that file.
	/// </summary>
	internal sealed class AnalyzeFileCommand : CommandBase
	{
		public AnalyzeFileCommand()
		{
			CommandId = 8802u;
		}

		/// <summary>
		/// No package service gives 0. No open solution or zero projects gives
		/// invisible-but-supported. A running solution analysis gives supported only, which is
		/// visible but disabled. Any other failed check or caught exception gives 0.
		/// </summary>
		public override OLECMDF GetStatus()
		{
			var packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
			if (packageService != null)
			{
				var solution = (IVsSolution)packageService.GetService(typeof(IVsSolution));
				if (SolutionHelper.IsSolutionOpen(solution))
				{
					if (SolutionHelper.GetProjectCount(solution) > 0)
					{
						var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
						if (projectService.HasProjects)
						{
							var addInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
							if (addInService != null)
							{
								if (addInService.ApplicationObject != null)
								{
									var commandHost = (CommandHostService)ServiceManager.Services.GetService(typeof(CommandHostService));
									uint solutionCommandId = 8707u;
									// The as-cast yields null if id 8707 is not registered or is
									// some other handler, and then the IsAnalyzing check is
									// skipped.
									var solutionCommand = commandHost.GetItem(solutionCommandId) as AnalyzeSolutionCommand;
									if (solutionCommand != null)
									{
										if (solutionCommand.IsAnalyzing)
										{
											return OLECMDF.OLECMDF_SUPPORTED;
										}
									}

									try
									{
										if (addInService.ApplicationObject.ActiveWindow != null)
										{
											// This inner catch swallows failures reading the
											// caption or setting the menu text, so control falls
											// through to return 0 below.
											try
											{
												String caption = addInService.ApplicationObject.ActiveWindow.Caption;
												// Only a caption for which Holder097.Call is false
												// and that the project service accepts enables the
												// command.
												if (!Holder097.Call(caption))
												{
													if (projectService.IsSupportedProjectFile(caption))
													{
														// The label becomes "Analyze File '…'" with the
														// SlotHolder080.Call(caption) result between the
														// quotes.
														ComResultChecker.SetText(MenuCommand, "Analyze File '" + SlotHolder080.Call(caption) + "'");
														return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
													}
												}
											}
											catch (Exception)
											//not required.
											{
											}
										}
									}
									catch (Exception)
									{
										return 0;
									}
								}
							}
						}

						return 0;
					}
				}

				return OLECMDF.OLECMDF_INVISIBLE | OLECMDF.OLECMDF_SUPPORTED;
			}

			return 0;
		}

		/// <summary>
		/// The file is derived again from the active window caption, using the same checks as
		/// GetStatus, rather than from anything saved earlier. Every exception is swallowed, so a
		/// failure just leaves the command doing nothing.
		/// </summary>
		public override void Execute(IntPtr variantIn, IntPtr variantOut)
		{
			var addInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			if (addInService != null)
			{
				try
				{
					if (addInService.ApplicationObject.ActiveWindow != null)
					{
						try
						{
							var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
							String caption = addInService.ApplicationObject.ActiveWindow.Caption;
							if (!Holder097.Call(caption))
							{
								if (projectService.IsSupportedProjectFile(caption))
								{
									var projectFiles = projectService.GetProjectFilesByFileName(caption);
									var files = projectService.GetProjectFilesByFileName(caption);
									if (files != null)
									{
										// The matching project files go to Exec as an array with
										// false as the second argument.
										var fileArray = files.ToArray();
										if (fileArray != null)
										{
											Exec(fileArray, false);
										}
									}
								}
							}
						}
						catch (Exception)
						{
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}
	}

	/// <summary>
	/// Command 8707 analyzes the open solution and exposes IsAnalyzing so other commands can
	/// disable themselves during a run.
	/// </summary>
	internal class AnalyzeSolutionCommand : CommandStatusHandler
	{
		public AnalyzeSolutionCommand()
		{
			CommandId = 8707u;
		}

		/// <summary>
		/// Set just before Execute's outer try and cleared in its finally block. AnalyzeFileCommand
		/// reads it through IsAnalyzing.
		/// </summary>
		bool isAnalyzing;

		public bool IsAnalyzing
		{
			get
			{
				return isAnalyzing;
			}
			set
			{
				isAnalyzing = value;
			}
		}

		/// <summary>
		/// Checks run in order: its own run, then a run by command 8738, then solution state. A
		/// dirty SolutionAnalyzer keeps the item visible but disabled.
		/// </summary>
		public override OLECMDF GetStatus()
		{
			if (isAnalyzing)
			{
				return OLECMDF.OLECMDF_SUPPORTED;
			}

			var commandHost = (CommandHostService)ServiceManager.Services.GetService(typeof(CommandHostService));
			uint persistentCommandId = 8738u;
			var analyzeCommand = commandHost.GetItem(persistentCommandId) as AnalyzeCommand;
			if (analyzeCommand != null)
			{
				if (analyzeCommand.IsAnalyzing)
				{
					return OLECMDF.OLECMDF_SUPPORTED;
				}
			}

			var packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
			if (packageService != null)
			{
				var solution = (IVsSolution)packageService.GetService(typeof(IVsSolution));
				if (SolutionHelper.IsSolutionOpen(solution))
				{
					if (SolutionHelper.GetProjectCount(solution) > 0)
					{
						var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
						if (projectService.CurrentOpenSolution != null && projectService.CurrentOpenSolution.Projects != null && projectService.CurrentOpenSolution.Projects.Count > 0)
						{
							var analyzer = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
							if (analyzer != null)
							{
								if (analyzer.GetIsDirty())
								{
									return OLECMDF.OLECMDF_SUPPORTED;
								}

								return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
							}
						}

						return 0;
					}
				}

				return OLECMDF.OLECMDF_INVISIBLE | OLECMDF.OLECMDF_SUPPORTED;
			}

			return 0;
		}

		/// <summary>
		/// A pending solution load stops the command with a log entry and a warning before the
		/// license check. A failed license check returns before isAnalyzing is set.
		/// </summary>
		public override void Execute(IntPtr variantIn, IntPtr variantOut)
		{
			if (SolutionLoadWatcher.GetInstance().IsSolutionLoadPending())
			{
				UnhandledExceptionManager.LogHandler("AnalyzeSolutionCommand->Run: solution loading...");
				var messageService = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
				messageService.ShowGrowlWarning("The action cannot be performed at this time - Visual Studio still loading the project.");
				return;
			}

			var exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
			if (!EnsureLicense())
			{
				return;
			}

			isAnalyzing = true;
			var reviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
			if (reviewService == null)
			{
				exceptionService.LogHandler("AnalyzeSolutionCommand->Run violationViewGridService == null");
			}

			var analyzer = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
			if (analyzer == null)
			{
				exceptionService.LogHandler("AnalyzeSolutionCommand->Run analyzeService == null");
			}

			try
			{
				var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				if (propertyService == null)
				{
					exceptionService.LogHandler("AnalyzeSolutionCommand->Run propertyService == null");
				}

				bool runUnitTesting = propertyService.GetProperty("RunUnitTesting", false);

				try
				{
					// Reloading stays true for the whole run. It is reset on a handled exception,
					// in the outer finally, and also in OnAnalysisCompleted.
					analyzer.SetIsReloading(true);
					if (analyzer.GetIsInteractive())
					{
						if (reviewService != null)
						{
							if (reviewService.GetViolationGrid() != null)
							{
								try
								{
									// Wraps the run together with the call in the finally block
									// below. Both take the same SlotHolder059 chain on the
									// violation grid, here with SingletonHolder072.Call() and
									// there with InstanceHolder0363.Call(). A failure of either is
									// only logged.
									InstanceHolder0323.Invoke(SlotHolder059.Invoke(SlotHolder059.Invoke(reviewService.GetViolationGrid())), SingletonHolder072.Call());
								}
								catch (Exception ex)
								{
									exceptionService.LogExceptionHandler(ex);
								}
							}
						}
					}

					var outputViewService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
					if (outputViewService == null)
					{
						exceptionService.LogHandler("AnalyzeSolutionCommand->Run outputViewService == null");
					}

					outputViewService.Clear();
					outputViewService.Activate();

					// In interactive mode, the command registered under 8758 is executed before
					// the new run starts.
					if (analyzer.GetIsInteractive())
					{
						uint stopCommandId = 8758u;
						var commandHost = (CommandHostService)ServiceManager.Services.GetService(typeof(CommandHostService));
						var stopCommand = commandHost.GetItem(stopCommandId) as CommandHandler;
						if (stopCommand != null)
						{
							stopCommand.Execute(IntPtr.Zero, IntPtr.Zero);
						}
					}

					if (reviewService != null)
					{
						if (reviewService.GetOutputView() != null)
						{
							// The output view gets null results before the new run.
							reviewService.GetOutputView().SetResults(null, false);
						}
					}

					// RunAnalysis is wrapped in a MethodInvoker and handed to FernSlot.Invoke.
					// RefreshViolations and AlderSlot.Call run once that call returns.
					var invoker = new System.Windows.Forms.MethodInvoker(RunAnalysis);
					FernSlot.Invoke(invoker);
					RefreshViolations();
					AlderSlot.Call();
				}
				catch (InsufficientMemoryException)
				{
					throw;
				}
				catch (OutOfMemoryException)
				{
					throw;
				}
				catch (Exception ex)
				{
					analyzer.SetIsReloading(false);
					exceptionService.HandledExceptionHandler(ex);
				}
				finally
				{
					if (reviewService != null)
					{
						if (reviewService.GetViolationGrid() != null)
						{
							try
							{
								InstanceHolder0323.Invoke(SlotHolder059.Invoke(SlotHolder059.Invoke(reviewService.GetViolationGrid())), InstanceHolder0363.Call());
							}
							catch (Exception ex)
							{
								exceptionService.LogExceptionHandler(ex);
							}
						}
					}
				}
			}
			finally
			{
				analyzer.SetIsReloading(false);
				isAnalyzing = false;
			}
		}

		/// <summary>
		/// Gets the invoker back from the async result through AsyncResultHelper and passes it with
		/// the result to StaticHolder15. It then refreshes violations. The finally block clears the
		/// reloading flag even when result is null.
		/// </summary>
		private void OnAnalysisCompleted(IAsyncResult result)
		{
			try
			{
				if (result != null)
				{
					var invoker = (System.Windows.Forms.MethodInvoker)AsyncResultHelper.Invoke(result);
					StaticHolder15.Invoke(invoker, result);
					RefreshViolations();
				}
			}
			finally
			{
				var analyzer = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
				analyzer.SetIsReloading(false);
			}
		}

		/// <summary>
		/// Analyzes the project service's CurrentOpenSolution. Exceptions go to
		/// GenericExceptionHandler and never reach the FernSlot caller.
		/// </summary>
		private void RunAnalysis()
		{
			try
			{
				var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				var analyzer = (SolutionAnalyzer)ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
				analyzer.AnalyzeSolution(projectService.CurrentOpenSolution);
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.GenericExceptionHandler(ex);
			}
		}

		private void RefreshViolations()
		{
			var reviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
			reviewService.RefreshViolations();
		}

		/// <summary>
		/// Returns true only when IsTrialExpired completes without throwing. A
		/// FileNotFoundException shows the license dialog and returns false whatever the user
		/// picks, so that click does not start an analysis. Any other exception is reported and
		/// returns false.
		/// </summary>
		private bool EnsureLicense()
		{
			try
			{
				LicenseFacade.IsTrialExpired();
				return true;
			}
			catch (System.IO.FileNotFoundException)
			{
				var dialog = new LicenseDialog();
				try
				{
					if (dialog.ShowDialog(GetDialogOwner()) == System.Windows.Forms.DialogResult.OK)
					{
						return false;
					}
				}
				finally
				{
					// Disposing in finally releases the dialog even if ShowDialog throws.
					if (dialog != null)
					{
						dialog.Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				var exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.HandledExceptionHandler(ex);
				return false;
			}

			return false;
		}
	}
}
