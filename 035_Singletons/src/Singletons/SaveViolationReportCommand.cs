/*
 * Saves the active violation view to a file the user picks and then offers to open it. GetStatus
 * leaves the command supported but disabled while the analyze command registered under 8738
 * reports a correction in progress. Otherwise it is enabled for a pivot grid view, or for an
 * analysis-required panel that holds exactly one violation. Execute builds a default file name
 * from the solution and view title and asks the code review service to export there. A file-in-use
 * error is shown and ends the command, and after a successful export a confirmation can open the
 * file through the shell.
 */
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio;
using TalreLio.Core;
using TalreLio.Core.Utils;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeObjectModel.Reflection;
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Diagnostics;

namespace Singletons
{
	/// <summary>
	/// Saves violation list results to a report file
	/// </summary>
	internal sealed class SaveViolationReportCommand : CommandStatusHandler
	{
		#region Private constants

		private const string ReportCaption = "Violation Report";
		/// <summary>
		/// The {0} placeholder receives the full path of the saved file.
		/// </summary>
		private const string ReportSavedQuestion = "Violation Report was saved.\n\nFile: {0}\n\nDo you want" +
		" to open it?";

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <c>SaveViolationReportCommand</c> class
		/// </summary>
		public SaveViolationReportCommand()
		{
			CommandId = 8719;
		}

		#endregion

		#region CommandHandler overloads

		/// <summary>
		/// Gets the status of this command
		/// </summary>
		public override OLECMDF GetStatus()
		{
			// get command host service
			CommandHostService mService = (CommandHostService)ServiceManager
			.Services.GetService(typeof(CommandHostService));

			// check analysis command status
			uint analyzeCommandId = 8738;
			// The as-cast yields null when the registered item is not an AnalyzeCommand, which
			// skips the correction check.
			AnalyzeCommand analyzeCommand = mService.GetItem(analyzeCommandId) as AnalyzeCommand;
			if (analyzeCommand != null)
			{
				if (analyzeCommand.IsCorrecting == true)
				{
					// NOTE: correction is running, disable command
					return OLECMDF.OLECMDF_SUPPORTED;
				}
			}

			// get violation list service
			CodeReviewService service = (CodeReviewService)ServiceManager
			.Services.GetService(typeof(CodeReviewService));
			if (service != null)
			{
				if (service.ActiveTab != null)
				{
					// Only these two view types can ever be enabled; any other view falls through
					// to the disabled result further down.
					if ((service.ActiveView is AnalysisRequiredPanel) ||
					(service.ActiveView is PivotGrid))
					{
						// get violations
						if (service.ActiveView is AnalysisRequiredPanel)
						{
							RulesCollection theRules = service.AllViolations;
							if (theRules != null)
							{
								// A count of zero or of two or more leaves the command disabled.
								if (theRules.Count == 1)
								{
									// NOTE: this panel contains one violation
									return OLECMDF.OLECMDF_SUPPORTED |
									OLECMDF.OLECMDF_ENABLED;
								}
							}
							return OLECMDF.OLECMDF_SUPPORTED;
						}
						else
						{
							// NOTE: the violation grid is selected
							return OLECMDF.OLECMDF_SUPPORTED |
							OLECMDF.OLECMDF_ENABLED;
						}
					}
				}
				return OLECMDF.OLECMDF_SUPPORTED;
			}
			// No flags at all, so the command is neither supported nor enabled when the code
			// review service is missing.
			return 0;
		}

		/// <summary>
		/// Executes the command
		/// </summary>
		/// <param name="inArgument">Command input variant</param>
		/// <param name="outArgument">Command output variant</param>
		public override void Execute(nint inArgument, nint outArgument)
		{
			// Errors other than the two memory exceptions are passed to the handled exception
			// service at the end.
			try
			{
				CodeReviewService service = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
				if (service != null)
				{
					if (service.ActiveView != null)
					{
						// get save file dialog
						SaveFileDialog saveDialog = new SaveFileDialog();
						try
						{
							// get project service
							IProjectService pService = (IProjectService)ServiceManager.Services.GetService(
							typeof(IProjectService));
							if (pService != null)
							{
								// Without an open solution the dialog is never shown, so the
								// command does nothing.
								if (pService.CurrentOpenSolution != null)
								{
									// set save file name
									string saveFileName = pService.CurrentOpenSolution.Name + "_" + service.ActiveView.GetTitle() + ".xls";

									// set save dialog
									saveDialog.CheckFileExists = false;
									// The text before the bar is the label the dialog shows, and
									// the part after it is the pattern it filters by.
									saveDialog.Filter = "Microsoft Office Excel Workbook(*.xls) | *.xls";
									saveDialog.RestoreDirectory = false;
									saveDialog.FileName = saveFileName;

									// set initial save directory
									if (pService.CurrentOpenSolution != null)
									{
										if (pService.CurrentOpenSolution.Location != null)
										{
											// The initial folder is the one holding the solution
											// file, for example a location of C:\src\App.sln gives
											// C:\src. It is set only when that folder exists.
											if (System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(pService.CurrentOpenSolution.Location)))
											{
												saveDialog.InitialDirectory = System.IO.Path.GetDirectoryName(pService.CurrentOpenSolution.Location);
											}
										}
									}

									// set saving properties
									saveDialog.OverwritePrompt = true;
									// ShowDialog takes this wrapper as the owner window.
									WinWrapper iwin32 = new WinWrapper();

									// get ambience service
									IAmbienceAddInService aService = (IAmbienceAddInService)ServiceManager.Services.GetService(
									typeof(IAmbienceAddInService));
									if (aService != null)
									{
										// Without the ambience service the wrapper is left without
										// an application object.
										iwin32.applicationObject = aService.ApplicationObject;
									}

									// save changes
									if (saveDialog.ShowDialog(iwin32) == DialogResult.OK)
									{
										// get message service
										IMessageService mService = (IMessageService)ServiceManager.Services.GetService(
										typeof(IMessageService));

										// get file name
										saveFileName = saveDialog.FileName;

										// save file
										try
										{
											// An IOException from the export shows a message
											// naming the file and stops before the open prompt.
											service.ExportToCsvFile(saveFileName);
										}
										catch (System.IO.IOException)
										{
											// display error
											mService.ShowExclamation(string.Format(
											CultureInfo.CurrentCulture, "{0} cannot access the" +
											" file '{1}' because it is being used by another process.",
											Constants.ApplicationShortName, saveFileName),
											Constants.ApplicationShortName);

											// exit
											return;
										}

										// check user response
										if (mService.AskQuestion(iwin32, string.Format(CultureInfo.CurrentCulture,
										SaveViolationReportCommand.ReportSavedQuestion, saveFileName),
										ReportCaption) == true)
										{
											// open file in excel
											try
											{
												// With shell execution, the program associated with
												// the file's extension opens the report.
												ProcessStartInfo pStart = new ProcessStartInfo();
												pStart.UseShellExecute = true;
												pStart.FileName = saveFileName;
												pStart.WindowStyle = ProcessWindowStyle.Normal;
												Process.Start(pStart);
											}
											catch (Exception ex)
											{
												// Failures to open the file are only logged, since
												// the report has already been saved.
												IHandledExceptionService hService = (IHandledExceptionService)ServiceManager.Services.GetService(
												typeof(IHandledExceptionService));
												hService.LogExceptionHandler(ex);
											}
										}
									}
								}
							}
						}
						finally
						{
							// The finally block disposes the dialog on every path, including the
							// early return after a failed export.
							if (saveDialog != null)
							{
								((System.IDisposable)saveDialog).Dispose();
							}
						}
					}
				}
			}
			catch (InsufficientMemoryException)
			{
				// Memory exceptions are rethrown instead of being handed to the exception service.
				throw;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// get handled exception service
				IHandledExceptionService hService = (IHandledExceptionService)ServiceManager.Services.GetService(
				typeof(IHandledExceptionService));

				// display exception
				hService.HandledExceptionHandler(ex);
			}
		}

		#endregion

	}

}
