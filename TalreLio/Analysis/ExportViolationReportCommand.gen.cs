/*
 * Exports the violation grid's current view to an .xls file chosen by the user and offers to open
 * it. CommandStatus leaves the command disabled while the registered correct-all command reports
 * that it is correcting. Otherwise it is enabled only when a solution rule collection exists and
 * the view is either the excluded-violations layout or an analysis panel with exactly one selected
 * rule. ProcessMessage builds a default name from the solution and view, shows a save dialog owned
 * by the host window, hands the path to FilterRows and then asks whether to open the file. Memory
 * exceptions propagate, and other errors go to the handled-exception service.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeObjectModel.Reflection;
using Constants = TalreLio.Core.Constants;

#endregion

namespace Analysis
{
	/// <summary>
	/// Saves the current violation view as an Excel report.
	/// </summary>
	internal sealed class ExportViolationReportCommand : GridRuleHandlerBase
	{
		/// <summary>
		/// FormTitle captions the open-report question, and the format's {0} receives the saved
		/// path.
		/// </summary>
		const string FormTitle = "Violation Report";
		const string SaveReportSucceedFormatStr = "Violation Report was saved.\n\nFile: {0}\n\nDo you want to open it?";

		/// <summary>
		/// Constructor
		/// </summary>
		public ExportViolationReportCommand()
		{
			// Assigns the inherited windowHandleValue field; this class sets it only here.
			windowHandleValue = 8719u;
		}

		/// <summary>
		/// Gets the command status in the IDE.
		/// </summary>
		public override OLECMDF CommandStatus()
		{
			{
				CommandRegistryService commandRegistryService = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
				uint correctAllCommandId = 8738u;
				// If the id resolves to something other than a CorrectAllCommand, or to nothing,
				// this check is skipped; while correcting, the command is visible but disabled.
				if (commandRegistryService.FindCommand(correctAllCommandId) is CorrectAllCommand correctAllCommand)
				{
					if (correctAllCommand.IsCorrecting())
					{
						return OLECMDF.OLECMDF_SUPPORTED;
					}
				}

				ViolationViewGridService violationViewGridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
				if (violationViewGridService != null)
				{
					if (violationViewGridService.SolutionRuleCollection() != null)
					{
						if ((violationViewGridService.CurrentView() is AnalysisGridPanel) ||
							(violationViewGridService.CurrentView() is ExcludedViolationsLayout))
						{
							// An analysis panel needs exactly one selected rule, so zero or two
							// selected rules leave it disabled; the excluded-violations layout is
							// enabled whatever is selected.
							if (violationViewGridService.CurrentView() is AnalysisGridPanel)
							{
								RulesCollection rulesCollection = violationViewGridService.SelectedRules();
								if (rulesCollection != null)
								{
									if (rulesCollection.Count == 1)
									{
										return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
									}
								}
								return OLECMDF.OLECMDF_SUPPORTED;
							}
							return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
						}
					}
					// Any other view type, or no solution rule collection, leaves the command
					// supported but disabled; a missing service gives 0.
					return OLECMDF.OLECMDF_SUPPORTED;
				}
				return 0;
			}
		}

		/// <summary>
		/// Perform menu action.
		/// </summary>
		/// <param name="ignored1"></param>
		/// <param name="ignored2"></param>
		public override void ProcessMessage(IntPtr ignored1, IntPtr ignored2)
		{
			try
			{
				ViolationViewGridService violationViewGridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));

				if (violationViewGridService != null)
				{
					if (violationViewGridService.CurrentView() != null)
					{
						using (SaveFileDialog sfd = new SaveFileDialog())
						{
							IProjectService prjSvc = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
							// Without the project service or an open solution, no dialog is shown
							// and the command does nothing.
							if (prjSvc != null)
							{
								if (prjSvc.CurrentOpenSolution != null)
								{
									// For example, solution "Shop" and a view described as
									// "Errors" give the default name "Shop_Errors.xls".
									string fileName = prjSvc.CurrentOpenSolution.Name + "_" +
										violationViewGridService.CurrentView().GetDescription() + ".xls";

									sfd.OverwritePrompt = true;
									sfd.Filter = "Microsoft Office Excel Workbook(*.xls) | *.xls";
									sfd.RestoreDirectory = false;
									sfd.FileName = fileName;

									// The dialog starts in the solution's folder only when
									// Location is set and its directory exists; otherwise the
									// dialog picks its own start folder.
									if ((prjSvc.CurrentOpenSolution != null) && (prjSvc.CurrentOpenSolution.Location != null))
									{
										if (Directory.Exists(Path.GetDirectoryName(prjSvc.CurrentOpenSolution.Location)))
										{
											sfd.InitialDirectory = Path.GetDirectoryName(prjSvc.CurrentOpenSolution.Location);
										}
									}

									sfd.CheckPathExists = true;

									// The WinWrapper becomes the dialog owner, and its
									// applicationObject is filled only when that service is
									// available.
									WinWrapper window = new WinWrapper();
									IAmbienceAddInService ambienceAddInService =
										(IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

									if (ambienceAddInService != null)
									{
										window.applicationObject = ambienceAddInService.ApplicationObject;
									}
									DialogResult result = sfd.ShowDialog(window);
									if (result == DialogResult.OK)
									{
										IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));

										fileName = sfd.FileName;
										try
										{
											// An IOException here is reported as the file being
											// used by another process, and the command ends
											// without offering to open it.
											violationViewGridService.FilterRows(fileName);
										}
										catch (IOException)
										{
											messageService.ShowExclamation(
												string.Format(
													CultureInfo.InvariantCulture,
													"{0} cannot access the file '{1}' because it is being used by another process.",
													Constants.ApplicationShortName,
													fileName), Constants.ApplicationShortName);

											return;
										}

										// The open question is asked only after FilterRows returns
										// without an exception.
										if (messageService.AskQuestion(window, string.Format(
											CultureInfo.InvariantCulture,
											SaveReportSucceedFormatStr,
											fileName), FormTitle))
										{
											try
											{
												ProcessStartInfo psi = new ProcessStartInfo();

												// With shell execution, the .xls opens in whatever
												// program the system associates with it.
												psi.UseShellExecute = true;
												psi.FileName = fileName;
												psi.WindowStyle = ProcessWindowStyle.Normal;

												Process process = Process.Start(psi);
											}
											catch (Exception ex)
											{
												IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
												// A failure to launch is only passed to
												// LogExceptionHandler, and the saved file remains.
												handledExceptionService.LogExceptionHandler(ex);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (InsufficientMemoryException)
			{
				// Memory exceptions are rethrown unchanged.
				throw;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// Any other exception is reported and swallowed; by then the using block has
				// disposed the SaveFileDialog.
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(ex);
			}
		}
	}
}
